/// <summary>
/// Kinds of inventory menu, from equipment through trade.
/// </summary>
public enum MenuType {
	Equipment,
	View,
	Shopping,
	Searching,
	Searched,
	Trade
}
