/// <summary>
/// Client-side weapon, a hitscan with no members of its own.
/// </summary>
public class ClWeapon : ClHitscan
{
}
