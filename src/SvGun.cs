/// <summary>
/// Server-side gun; adds nothing to SvWeapon.
/// </summary>
public class SvGun : SvWeapon
{
}
