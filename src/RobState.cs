using UnityEngine;

/// <summary>
/// A criminal bot closes in on targetPlayer with its best weapon and holds it up. Two seconds
/// later, once within pathfindRange, it robs the victim of its money, lets it go and returns to
/// its default state. Out of range hands off to the chase (ChaseRob).
/// </summary>
public class RobState : CloseDistanceState {

	bool heldUp;
	float robTime;

	public override void EnterState() {
		base.EnterState();
		heldUp = false;
		player.svPlayer.SvSetEquipable(player.svPlayer.GetBestWeapon());
		if (!player.svPlayer.TargetInRange()) {
			player.svPlayer.SetState(StateIndex.ChaseRob);
		}
	}

	public override bool UpdateState() {
		if (base.UpdateState()) {

			if (!player.svPlayer.TargetInRange()) {
				player.svPlayer.SetState(StateIndex.ChaseRob);
				return false;
			}

			ShPlayer target = player.svPlayer.targetPlayer;
			player.svPlayer.LookAt(target.GetOrigin() - player.GetOrigin());

			if (!heldUp) {
				player.svPlayer.SvHandsUp(target.ID);
				heldUp = true;
				robTime = Time.time + 2;
			} else if (Time.time > robTime && Vector3.Distance(target.GetPosition(), player.GetPosition()) <= player.svPlayer.pathfindRange) {
				// The same steps a player takes: rob (view the inventory), take the money, close.
				player.svPlayer.SvRob(target.ID);
				player.svPlayer.SvTransferView(DeltaInv.OtherToMe, player.gameMan.money.index, target.playerInventory.MyMoneyCount());
				player.svPlayer.SvStopInventory();
				player.svPlayer.ResetAI();
				return false;
			}

			return true;
		}
		return false;
	}
}
