/// <summary>
/// Server-side item base; adds nothing to SvEntity.
/// </summary>
public abstract class SvItem : SvEntity
{
}
