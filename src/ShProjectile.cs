/*
 * Thrown usable. It needs ammo to fire and always reports a hit. On completion the server spawns
 * the thrown entity two units ahead of the player and records the thrower. After one second the
 * physical player re-equips this item if ammo remains, and otherwise switches to the hands.
 */
using System.Collections;

using UnityEngine;

public class ShProjectile : ShUsable
{
  public GameObject thrownEntity;

  public override bool CanUse()
  {
    if (!base.CanUse())
    {
      return false;
    }
    return player.playerInventory.HaveAmmo(this);
  }

  public override bool HitCheck(out RaycastHit hit)
  {
    // No ray is cast; HitComplete never reads this empty hit.
    hit = new RaycastHit();
    return true;
  }

  public override void HitComplete(RaycastHit hit)
  {
    if (gameMan.isServer)
    {
      ShThrown thrown = gameMan.svNetMan.AddNewEntity(
        thrownEntity, player.GetParent(), player.GetOrigin() + player.GetRotationT().forward * 2f, player.originT.rotation, false, false) as ShThrown;
      thrown.svThrown.thrower = player;
    }
    else
    {
      player.clPlayer.animator.SetTrigger("fire");
    }

    if (player.IsPhysicalPlayer())
    {
      RemoveAmmo(false);
      StartCoroutine(ResetWeapon());
    }
  }

  IEnumerator ResetWeapon()
  {
    yield return new WaitForSeconds(1f);
    if (player.playerInventory.HaveAmmo(this))
    {
      if (gameMan.isServer)
      {
        player.SetEquipable(index);
      }
      else
      {
        player.clPlayer.ClSetEquipable(index);
      }
    }
    else if (gameMan.isServer)
    {
      player.svPlayer.SvSetEquipable(gameMan.hands.index);
    }
    else
    {
      player.clPlayer.ClSetEquipable(gameMan.hands.index);
    }
  }
}
