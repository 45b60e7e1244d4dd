/// <summary>
/// Byte mission ids; BattleRoyale is the only one and is zero.
/// </summary>
public static class MissionIndex {
	public const byte BattleRoyale = 0;
}
