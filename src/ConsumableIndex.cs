/// <summary>
/// Categories of consumable item, numbered 0 to 3 in declared order.
/// </summary>
public enum ConsumableIndex {
	Food,
	Drink,
	Drug,
	Medical
}
