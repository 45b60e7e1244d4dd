/// <summary>
/// Wearable slots with explicit values 0 to 7, so each slot can serve as a dense index.
/// </summary>
public enum WearableType {
	Head = 0,
	Face = 1,
	Body = 2,
	Back = 3,
	Armor = 4,
	Legs = 5,
	Feet = 6,
	Hands = 7
}
