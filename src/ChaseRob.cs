/// <summary>
/// Chases a robbery victim along a NavMesh path; in range hands back to the robbery (Rob).
/// </summary>
public class ChaseRob : ChaseState {

	public override bool UpdateState() {
		if (base.UpdateState()) {
			if (player.svPlayer.TargetInRange()) {   // Rob Mode
				player.svPlayer.SetState(StateIndex.Rob);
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
