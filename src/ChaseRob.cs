/// <summary>
/// Chases a robbery victim along a NavMesh path; in range hands back to the robbery (11).
/// </summary>
public class ChaseRob : ChaseState {

	public ChaseRob() { }

	public override bool UpdateState() {
		if (base.UpdateState()) {
			if (player.svPlayer.TargetInRange()) {   // Rob Mode
				player.svPlayer.SetState(11);
				return false;
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Reaching the path end moves the bot to state 13.
	/// </summary>
	protected override void ReachedTarget() {
		player.svPlayer.SetState(13);
	}
}
