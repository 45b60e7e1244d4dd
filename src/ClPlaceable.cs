/// <summary>
/// Client-side base for placeable items; adds nothing to ClUsable.
/// </summary>
public class ClPlaceable : ClUsable
{
}
