/// <summary>
/// Byte vehicle states: unlocked is 0, locked 1, for sale 2.
/// </summary>
public static class VehicleState {
	public const byte Unlocked = 0;
	public const byte Locked = 1;
	public const byte ForSale = 2;
}
