/*
 * Melee weapon: a hit counts only when the ray finds a movable. Clients play that movable's hit
 * effect, and HitEffect applies Melee damage on the server.
 */
using UnityEngine;

public class ShWeapon : ShHitscan
{
  public float damage;

  public override bool HitCheck(out RaycastHit hit)
  {
    if (base.HitCheck(out hit))
    {
      ShMovable target = hit.collider.GetComponentInParent<ShMovable>();
      if (target)
      {
        if (gameMan.isClient)
        {
          target.clMovable.PlayHitEffect(hit);
        }
        return true;
      }
    }
    return false;
  }

  public override void HitEffect(ShMovable hitTarget, ShPlayer source, Collider collider)
  {
    hitTarget.svMovable.Damage(DamageIndex.Melee, damage, player, collider);
  }
}
