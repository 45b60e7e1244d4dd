/// <summary>
/// Shared damage projectile type that adds nothing to ShThrown.
/// </summary>
public class ShDamage : ShThrown
{
}
