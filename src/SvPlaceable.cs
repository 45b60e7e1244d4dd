/// <summary>
/// Server-side placeable; adds nothing to SvUsable.
/// </summary>
public class SvPlaceable : SvUsable
{
}
