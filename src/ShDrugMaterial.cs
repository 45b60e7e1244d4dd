/// <summary>
/// Shared placeable for drug materials, with no members of its own.
/// </summary>
public class ShDrugMaterial : ShPlaceable
{
}
