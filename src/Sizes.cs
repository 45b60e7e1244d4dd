/// <summary>
/// Field widths: ids and indexes take 2, counts and values take 4.
/// </summary>
public static class Sizes {
	public const int IDSize = 2;
	public const int IndexSize = 2;
	public const int CountSize = 4;
	public const int ValueSize = 4;
}
