/// <summary>
/// Identifies the state or role of a button.
/// </summary>
public enum ButtonType {
	Mine,
	Others,
	Sellable,
	Buyable,
	Disabled,
	Unequipped,
	Equipped
}
