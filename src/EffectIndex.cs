/// <summary>
/// Byte codes for status effects: intoxicated is 0, flashed is 1.
/// </summary>
public static class EffectIndex {
	public const byte Intoxicated = 0;
	public const byte Flashed = 1;
}
