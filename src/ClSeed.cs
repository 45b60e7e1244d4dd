/// <summary>
/// Client-side seed, a placeable with no members of its own.
/// </summary>
public class ClSeed : ClPlaceable
{
}
