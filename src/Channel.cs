/// <summary>
/// Mutable static channel ids; each reads zero until something assigns it.
/// </summary>
public static class Channel {
	public static int Reliable;
	public static int Unsequenced;
	public static int Unreliable;
	public static int Fragmented;
}
