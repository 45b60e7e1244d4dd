/// <summary>
/// Server-side projectile; adds nothing to SvUsable.
/// </summary>
public class SvProjectile : SvUsable
{
}
