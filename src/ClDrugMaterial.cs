/// <summary>
/// Client-side placeable for drug materials; adds nothing to ClPlaceable.
/// </summary>
public class ClDrugMaterial : ClPlaceable
{
}
