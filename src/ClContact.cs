/// <summary>
/// Client-side contact projectile with no members of its own beyond ClDamage.
/// </summary>
public class ClContact : ClDamage
{
}
