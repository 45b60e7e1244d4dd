/// <summary>
/// Shared jail entity holding both team scores; it registers itself as the game manager's jail.
/// </summary>
public class ShJail : ShEntity
{
  public SvJail svJail;
  public ClJail clJail;

  [System.NonSerialized]
  public byte whiteScore;
  [System.NonSerialized]
  public byte blackScore;

  public override void Initialize()
  {
    gameMan.jail = this;
    base.Initialize();
  }
}
