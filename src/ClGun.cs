using UnityEngine;

/// <summary>
/// Client side of a gun; it blocks zooming while the gun reloads.
/// </summary>
public class ClGun : ClWeapon
{
  [SerializeField]
  protected ShGun gun;

  public override void StartZoom()
  {
    if (gun.reloading)
    {
      return; // DO NOT SET 'zoomed' TO TRUE
    }
    base.StartZoom();
  }
}
