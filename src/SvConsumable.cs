/// <summary>
/// Server-side consumable; adds nothing to SvPlaceable.
/// </summary>
public class SvConsumable : SvPlaceable
{
}
