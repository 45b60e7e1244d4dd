/// <summary>
/// How a bot moves; the value is the speed mode passed to GetSpeedLimit (MoveMode).
/// </summary>
public static class AIMoveMode {
	public const byte Direct = 0;
	public const byte Pathed = 1;
	public const byte Flee = 2;
}
