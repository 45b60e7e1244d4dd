/// <summary>
/// Shared contact projectile type that adds nothing to ShDamage.
/// </summary>
public class ShContact : ShDamage
{
}
