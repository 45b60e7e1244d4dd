/// <summary>
/// Hitbox indexes: the body is zero, the head is one.
/// </summary>
public static class HitboxIndex {
	public const int Body = 0;
	public const int Head = 1;
}
