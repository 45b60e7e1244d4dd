/*
 * Base for instant-hit usables. A ray from the player's origin along its forward picks the hit.
 * HitComplete then either reports the hit to the server from the local client or applies HitEffect
 * on the server.
 */
using UnityEngine;
using UnityEngine.Networking;

public abstract class ShHitscan : ShUsable
{
  public override bool HitCheck(out RaycastHit hit)
  {
    if (Physics.Raycast(player.originT.position, player.originT.forward, out hit, range, -7))
    {
      ShMovable target = hit.collider.GetComponentInParent<ShMovable>();
      // A hit on the shooting player's own collider does not count.
      return (target != player);
    }
    return false;
  }

  public override void HitComplete(RaycastHit hit)
  {
    ShMovable target = hit.collider.GetComponentInParent<ShMovable>();

    if (gameMan.isClient)
    {
      if (player.clPlayer.isMain)
      {
        gameMan.clNetMan.SendToServer(Channel.Reliable, SvPacket.CheckHit, player.originT.rotation, target.ID, currentBurst, NetworkTransport.GetNetworkTimestamp());
      }
    }
    else
    {
      if (player.svPlayer.IsServerside())
      {
        HitEffect(target, player, hit.collider);
      }
    }
  }

  public abstract void HitEffect(ShMovable hitTarget, ShPlayer source, Collider collider);
}
