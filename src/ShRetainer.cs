using UnityEngine;
using UnityEngine.UI;

public class ShRetainer : ShHitscan {

    /// <summary>
    /// Only hits on players who are not already handcuffed count.
    /// </summary>
    public override bool HitCheck(out RaycastHit hit) {
        if (base.HitCheck(out hit)) {
            ShPlayer scriptHit = hit.collider.GetComponentInParent<ShPlayer>();
            return (scriptHit && !scriptHit.IsHandcuffed());
        }
        return false;
    }

    /// <summary>
    /// Uses one ammo item and arrests. Cuffing a player with a job commits Obstruction; otherwise a
    /// jobholder on the server side sends the target to jail.
    /// </summary>
    public override void HitEffect(ShMovable hitTarget, ShPlayer source, Collider collider) {
        ShPlayer hitPlayer = hitTarget as ShPlayer;
        player.inventory.TransferItem(DeltaInv.RemoveFromMe, ammoItem.index, 1, true);
        hitPlayer.svPlayer.Arrest();
        if (hitPlayer.hasJob) {
            player.svPlayer.CommitCrime(CrimeIndex.Obstruction);
        } else if (player.svPlayer.IsServerside() && player.hasJob) {
            hitPlayer.svPlayer.DelayPlaceInJailCaller(player);
        }
    }
}
