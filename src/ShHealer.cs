/*
 * Healer hitscan that counts only hits on the player layer. A hit on a target below its maximum
 * stat heals it by healAmount and removes one ammo item from the user.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShHealer : ShHitscan {

    public float healAmount;

    /// <summary>
    /// A hit counts only on player-layer colliders.
    /// </summary>
    public override bool HitCheck(out RaycastHit hit) {
        if (base.HitCheck(out hit)) {
            return (hit.collider.gameObject.layer == GameMan.playerLayer);
        }
        return false;
    }

    public override void HitEffect(ShMovable hitTarget, ShPlayer source, Collider collider) {
        // Targets already at their maximum get nothing and cost no ammo.
        if (hitTarget.health < hitTarget.maxStat) {
            hitTarget.svMovable.Heal(healAmount);
            player.inventory.TransferItem(DeltaInv.RemoveFromMe, ammoItem.index, 1, true);
        }
    }
}
