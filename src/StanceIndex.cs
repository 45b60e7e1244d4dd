/// <summary>
/// Byte stance codes, from standing (0) through recovering (4).
/// </summary>
public static class StanceIndex {
	public const byte Stand = 0;
	public const byte Crouch = 1;
	public const byte Sit = 2;
	public const byte Ragdoll = 3;
	public const byte Recovering = 4;
}
