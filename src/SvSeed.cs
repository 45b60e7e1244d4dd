/// <summary>
/// Server-side seed; adds nothing to SvPlaceable.
/// </summary>
public class SvSeed : SvPlaceable
{
}
