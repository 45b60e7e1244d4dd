/// <summary>
/// Server-side usable base; adds nothing to SvEquipable.
/// </summary>
public abstract class SvUsable : SvEquipable
{
}
