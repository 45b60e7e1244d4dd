/*
 * Seed placement: the target must also be tagged as grass. The server spawns the entity through a
 * delayed call using growTime, then removes one seed.
 */
using UnityEngine;

public class ShSeed : ShPlaceable
{
  [SerializeField]
  float growTime;

  protected override bool CanPlace()
  {
    return (base.CanPlace() && hit.collider.CompareTag(gameMan.grassTag));
  }

  public override void HitComplete(RaycastHit hit)
  {
    if (gameMan.isServer)
    {
      gameMan.svNetMan.AddNewEntityDelayCaller(
        placeableEntity, player.GetParent(), hit.point, player.GetPositionT().rotation, false, false, growTime);
      RemoveAmmo(true);
    }
    else
    {
      player.clPlayer.animator.SetTrigger("fire");
    }
  }
}
