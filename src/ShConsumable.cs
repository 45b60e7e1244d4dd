/// <summary>
/// Shared consumable data: a health boost plus per-stat boost values.
/// </summary>
public class ShConsumable : ShPlaceable
{
  public float healthBoost;
  public float[] statBoost;
}
