/// <summary>
/// Server-side drug material; adds nothing to SvPlaceable.
/// </summary>
public class SvDrugMaterial : SvPlaceable
{
}
