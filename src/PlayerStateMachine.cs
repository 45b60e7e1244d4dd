/*
 * Server-side AI behaviours for bot players, each a State subclass that the player's svPlayer
 * enters and then drives through EnterTest, EnterState, repeated UpdateState and ExitState.
 * Behaviours are layered by inheritance: MovingState adds a stuck check that hands off to Unstuck,
 * while CloseDistanceState, WaypointState and NavmeshState add steering on top of it, and concrete
 * states only add the exit rules. A state leaves by calling SetState or ResetAI and then returning
 * false from UpdateState. TimedState variants capture whatever state was current when they were
 * tested, then switch back to it once their run time passes.
 */
using UnityEngine;
using UnityEngine.Events;

public sealed class BuyerType {
	public System.Type type;
	public string buyMessage;

	public BuyerType(System.Type type, string buyMessage) {
		this.type = type;
		this.buyMessage = buyMessage;
	}
}

public class State {
	public int index;

	protected ShPlayer player;

	/// <summary>
	/// Must run before any other member, since every override reads player; index is the value
	/// passed back to SetState when a state re-enters itself.
	/// </summary>
	public void Initialize(ShPlayer player, int index) {
		this.player = player;
		this.index = index;
	}

	public virtual bool EnterTest() { return true; }
	public virtual void EnterState() { }
	// Returns false if the state should not continue.
	public virtual bool UpdateState() { return true; }
	public virtual void ExitState() { }
}

/// <summary>
/// Every 2 seconds checks progress. Having input but moving less than 1 unit switches to Unstuck.
/// </summary>
public abstract class MovingState : State {

	Vector3 lastCheckPosition;
	float nextCheckTime;

	/// <summary>
	/// Entry needs a controlled movable, because every later step reads or steers it.
	/// </summary>
	public override bool EnterTest() {
		return player.Controlled() != null;
	}

	void UpdateChecks() {
		ShMovable movable = player.Controlled();
		if (!movable) { return; }
		lastCheckPosition = movable.GetPosition();
		nextCheckTime = Time.time + 2;
	}

	public override void EnterState() {
		UpdateChecks();
	}

	public override bool UpdateState() {
		ShMovable movable = player.Controlled();
		if (!movable) {
			player.svPlayer.ResetAI();
			return false;
		}

		if (Time.time > nextCheckTime) {
			if (movable.HasInputMovement() && Vector3.Distance(movable.GetPosition(), lastCheckPosition) < 1) {
				player.svPlayer.SetState(StateIndex.Unstuck);
				return false;
			} else {
				UpdateChecks();
			}
		}

		return true;
	}

	/// <summary>
	/// Clears inputs so the movable does not keep the last throttle and steering after the state
	/// ends.
	/// </summary>
	public override void ExitState() {
		ShMovable movable = player.Controlled();
		if (movable) { movable.StopInputs(); }
	}
}

public abstract class CloseDistanceState : MovingState {

	public override bool EnterTest() {
		return base.EnterTest() && !player.svPlayer.IsTargetInvalid();
	}

	public override void EnterState() {
		base.EnterState();
		player.svPlayer.SetAIMoveMode(AIMoveMode.Direct);
	}

	public override bool UpdateState() {
		if (base.UpdateState()) {
			if (player.svPlayer.IsTargetInvalid()) {
				player.svPlayer.ResetAI();
				return false;
			}

			// Throttle scales with the gap beyond 3 units: at 13 units input.y is (13-3)*0.05 =
			// 0.5, at 3 units it is 0, at 1 unit it is -0.1 (backing off), and from 23 units up it
			// clamps to 1.
			float distance = Vector3.Distance(player.svPlayer.targetPlayer.GetPosition(), player.GetPosition());
			player.input.y = Mathf.Clamp((distance - 3) * 0.05f, -1, 1);
			// Perlin noise seeded by player ID gives each bot its own slow weave of about ±0.5
			// steering.
			player.input.x = Mathf.PerlinNoise(Time.time * 0.25f, player.ID) - 0.5f;

			return true;
		}
		return false;
	}

	public override void ExitState() {
		base.ExitState();
		player.svPlayer.SetAIMoveMode(AIMoveMode.Pathed);
	}
}

public class WaypointState : MovingState {

	public bool onWaypoints;

	public override void EnterState() {
		base.EnterState();
		// spawnedOnWaypoints is a one-shot flag: it is consumed here, so only the first entry
		// after spawning skips the navmesh path to the waypoints.
		if (player.svPlayer.spawnedOnWaypoints) {
			player.svPlayer.spawnedOnWaypoints = false;
			onWaypoints = true;
		} else {
			onWaypoints = false;
			player.svPlayer.GetPathToWaypoints();
		}
	}

	public override bool UpdateState() {
		if (base.UpdateState()) {
			if (onWaypoints) {
				player.Controlled().svMovable.MoveWaypointPath();
			} else {
				// MoveNavPath returning false means the nav path is done, so from then on the bot
				// follows the waypoint path.
				if (!player.Controlled().svMovable.MoveNavPath()) {
					onWaypoints = true;
				}
			}
			return true;
		}
		return false;
	}

	public override void ExitState() {
		base.ExitState();
		onWaypoints = false;
	}
}

public abstract class NavmeshState : MovingState {

	protected abstract void ReachedTarget();

	public override bool UpdateState() {
		if (base.UpdateState()) {
			// The end of the nav path counts as arrival: the subclass picks the next state and
			// this one stops.
			if (!player.Controlled().svMovable.MoveNavPath()) {
				ReachedTarget();
				return false;
			}
			return true;
		}
		return false;
	}
}

public abstract class TimedState : State {
	State previousState;
	float exitTime;
	protected float runTime = 1;

	public override bool EnterTest() {
		// Recorded during the entry test, before the switch, so it holds the state to return to
		// when the timer runs out.
		previousState = player.svPlayer.currentState;
		return true;
	}

	public override void EnterState() {
		// Subclasses set runTime before calling this, because exitTime is computed from it here.
		exitTime = Time.time + runTime;
	}

	public override bool UpdateState() {
		if (Time.time > exitTime) {
			player.svPlayer.SetState(previousState.index);
			return false;
		}
		return true;
	}
}

public class UnstuckState : TimedState {

	public override void EnterState() {
		// Full reverse with random steering for 1 second, to back away from whatever blocked
		// progress.
		runTime = 1;
		ShMovable movable = player.Controlled();
		movable.input.y = -1;
		movable.input.x = Random.Range(-1.0f, 1.0f);
		base.EnterState();
	}

	public override void ExitState() {
		ShMovable movable = player.Controlled();
		if (movable) { movable.StopInputs(); }
	}
}

public class PullOverState : TimedState {

	public override void EnterState() {
		// Three seconds of half steering with no throttle.
		runTime = 3;
		ShMovable movable = player.Controlled();
		movable.input.y = 0;
		movable.input.x = 0.5f;
		base.EnterState();
	}

	public override void ExitState() {
		ShMovable movable = player.Controlled();
		if (movable) { movable.StopInputs(); }
	}
}

public class FreezeState : State {
	float stopFreezeTime;

	public override void EnterState() {
		stopFreezeTime = Time.time + 10;
		player.svPlayer.SvExitVehicle();
		player.svPlayer.SvSetEquipable(player.gameMan.surrender.index);
	}

	public override bool UpdateState() {
		// The freeze lasts at least 10 seconds and then holds for as long as anyone still has this
		// player's inventory open.
		if (Time.time > stopFreezeTime && player.playerInventory.viewers.Count == 0) {
			if (player.svPlayer.stop) {
				player.svPlayer.SetState(StateIndex.Stop);
			} else {
				player.svPlayer.SetState(StateIndex.Flee);
			}
			return false;
		}
		return true;
	}

	public override void ExitState() {
		player.svPlayer.SvSetEquipable(player.gameMan.hands.index);
	}
}

public class ArrestedState : State {
	float stopArrestTime;

	public override void EnterState() {
		// Release comes after a random 60 to 180 seconds, or sooner once the handcuffs are gone.
		stopArrestTime = Time.time + Random.Range(60f, 180f);
	}

	public override bool UpdateState() {
		if (Time.time >= stopArrestTime || !player.IsHandcuffed()) {
			player.svPlayer.SvSetEquipable(player.gameMan.hands.index);
			player.svPlayer.ResetAI();
			return false;
		}
		return true;
	}
}

public class FleeState : WaypointState {
	float stopFleeTime;

	public override void EnterState() {
		base.EnterState();
		stopFleeTime = Time.time + 10;
		player.svPlayer.SetAIMoveMode(AIMoveMode.Flee);
	}

	public override bool UpdateState() {
		if (base.UpdateState()) {
			if (Time.time > stopFleeTime) {
				player.svPlayer.ResetAI();
				return false;
			}
			return true;
		}
		return false;
	}

	public override void ExitState() {
		base.ExitState();
		player.svPlayer.SetAIMoveMode(AIMoveMode.Pathed);
	}
}

public class StopState : MovingState {

	bool onOrigin;

	public override void EnterState() {
		base.EnterState();
		// When away from the origin, the bot first paths back to it (onOrigin false), then stands
		// facing its original rotation.
		if (player.svPlayer.IsOffOrigin()) {
			player.svPlayer.ReturnToOrigin();
			onOrigin = false;
		} else {
			onOrigin = true;
		}

	}

	public override bool UpdateState() {
		if (base.UpdateState()) {

			if (onOrigin) {
				if (player.svPlayer.IsOffOrigin()) {
					// Re-entering its own state makes EnterState see it is off origin again and
					// path back.
					player.svPlayer.SetState(index);
					return false;
				}
				player.svPlayer.LookAt(player.svPlayer.originalRotation);
			} else {
				if (!player.Controlled().svMovable.MoveNavPath()) {
					player.Controlled().StopInputs();
					onOrigin = true;
				}
			}

			return true;
		}
		return false;
	}
}

public class DriveState : WaypointState {

	public override bool UpdateState() {
		if (base.UpdateState()) {
			if (player.curVehicle.IsDead()) {
				player.svPlayer.SvExitVehicle();
				player.svPlayer.ResetAI();
				return false;
			}
			return true;
		}
		return false;
	}
}

public class AttackState : CloseDistanceState {

	float aimOffset = 0.2f;

	public override void EnterState() {
		base.EnterState();
		// Arms the best weapon first, so the crouch check below sees the newly equipped item.
		player.svPlayer.SvSetEquipable(player.svPlayer.GetBestWeapon());
		if (!player.svPlayer.TargetInRange()) {
			player.svPlayer.SetState(StateIndex.ChaseAttack);
		} else {
			player.svPlayer.SvExitVehicle();
			if (player.stance.functional && player.curEquipable is ShGun && Random.value < 0.5f) {
				player.svPlayer.SvSetStance(StanceIndex.Crouch);
			}
		}
	}

	public override bool UpdateState() {
		if (base.UpdateState()) {

			if (!player.svPlayer.TargetInRange()) {
				player.svPlayer.SetState(StateIndex.ChaseAttack);
				return false;
			}

			ShUsable usable = player.curEquipable as ShUsable;
			// With no ammo for the current item, it switches weapon this frame instead of aiming.
			if (!player.playerInventory.HaveAmmo(usable)) {
				player.svPlayer.SvSetEquipable(player.svPlayer.GetBestWeapon());
			} else {
				Vector3 vectorToTarget = player.svPlayer.targetPlayer.GetOrigin() - player.GetOrigin();
				float distance = vectorToTarget.magnitude;
				// Each axis gets up to ±0.2 of error scaled by distance: at 10 units the aim point
				// can be off by up to 2 units per axis.
				Vector3 aimInaccuracy = new Vector3(Random.Range(-aimOffset, aimOffset), Random.Range(-aimOffset, aimOffset), Random.Range(-aimOffset, aimOffset));
				aimInaccuracy *= distance;
				player.svPlayer.LookAt(vectorToTarget + aimInaccuracy);

				ShGun gun = usable as ShGun;
				if (gun && gun.currentClip == 0) {
					if (gun.CanReload()) {
						player.svPlayer.SvReload();
					}
				} else if (usable.CanUse() && Vector3.Angle(player.GetRotationT().forward, vectorToTarget) < (500.0f / distance)) {
					// Guns fire only while recoil is under 1 + 0.5/distance (1.05 at 10 units);
					// usables that are not guns skip this check.
					if (!gun || gun.recoilFactor < (1.0f + 0.5f / distance)) {
						player.svPlayer.SvFire();
					}
				}
			}

			return true;
		}
		return false;
	}

	public override void ExitState() {
		base.ExitState();
		if (player.GetStance() == StanceIndex.Crouch) {
			player.svPlayer.SvSetStance(StanceIndex.Stand);
		}
	}
}

public abstract class ChaseState : NavmeshState {

	Vector3 initialPosition;

	public override bool EnterTest() {
		return base.EnterTest() && !player.svPlayer.IsTargetInvalid();
	}

	public override void EnterState() {
		// Direct mode and the siren are turned on only when a path to the target's position
		// exists; base.EnterState runs last so the stuck check starts from this moment.
		initialPosition = player.svPlayer.targetPlayer.ActiveMovable().GetPosition();
		if (player.svPlayer.GetPath(initialPosition)) {
			player.svPlayer.SetAIMoveMode(AIMoveMode.Direct);

			if (player.curVehicle) {
				player.svPlayer.SvSetSiren(true);
			}
		}
		base.EnterState();
	}

	public override bool UpdateState() {
		if (base.UpdateState()) {
			if (player.svPlayer.IsTargetInvalid()) {
				player.svPlayer.ResetAI();
				return false;
			}

			ShMovable target = player.svPlayer.targetPlayer;
			// It re-paths only when the target has moved more than pathfindRange from the last
			// path goal and is visible; if the new path fails, the state ends.
			if (Vector3.Distance(initialPosition, target.GetPosition()) > player.svPlayer.pathfindRange && player.svPlayer.CanSeeEntity(target)) {
				initialPosition = target.GetPosition();
				if (player.svPlayer.GetPath(initialPosition)) {
					return true;
				} else {
					return false;
				}
			}

			return true;
		}
		return false;
	}

	public override void ExitState() {
		base.ExitState();
		player.svPlayer.SetAIMoveMode(AIMoveMode.Pathed);
		// The siren is turned off only while still driving.
		if (player.IsDriving()) {
			player.svPlayer.SvSetSiren(false);
		}
	}
}

public class ChaseAttack : ChaseState {

	public override bool UpdateState() {
		if (base.UpdateState()) {
			if (player.svPlayer.TargetInRange()) {   // Attack Mode
				player.svPlayer.SetState(StateIndex.Attack);
				return false;
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Reaching the path end moves the bot to the Wait state.
	/// </summary>
	protected override void ReachedTarget() {
		player.svPlayer.SetState(StateIndex.Wait);
	}
}
