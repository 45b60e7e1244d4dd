/// <summary>
/// Server-side hitscan base; adds nothing to SvUsable.
/// </summary>
public abstract class SvHitscan : SvUsable
{
}
