/// <summary>
/// Adds nothing to ClThrown, so it keeps ClThrown's destroy effect unchanged.
/// </summary>
public class ClDamage : ClThrown
{
}
