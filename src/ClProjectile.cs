/// <summary>
/// Client-side projectile usable, with no members of its own.
/// </summary>
public class ClProjectile : ClUsable
{
}
