/// <summary>
/// Server-side wearable; adds nothing to SvItem.
/// </summary>
public class SvWearable : SvItem
{
}
