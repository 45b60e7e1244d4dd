/// <summary>
/// Seat indexes; the driver's seat is zero.
/// </summary>
public static class Seat {
	public const byte Driver = 0;
}
