/// <summary>
/// Byte movement speed modes: normal is 0, slow 1, fast 2.
/// </summary>
internal static class MoveMode {
	public const byte Normal = 0;
	public const byte Slow = 1;
	public const byte Fast = 2;
}
