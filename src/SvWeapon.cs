/// <summary>
/// Server-side weapon; adds nothing to SvHitscan.
/// </summary>
public class SvWeapon : SvHitscan
{
}
