/// <summary>
/// Traffic light colours; World uses them as indexes into its colorsRYG and offsetsRYG arrays.
/// </summary>
public static class LightColor {
	public const int Red 	= 0;
	public const int Yellow = 1;
	public const int Green 	= 2;
}
