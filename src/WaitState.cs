using UnityEngine;

/// <summary>
/// Stands for 5 seconds, then returns to the default state through ResetAI. Chases end
/// here when the path runs out without the target in range.
/// </summary>
public class WaitState : State {
	float stopWaitTime;

	public override void EnterState() {
		// The chase being left has already stopped the inputs.
		stopWaitTime = Time.time + 5;
	}

	public override bool UpdateState() {
		if (Time.time > stopWaitTime) {
			player.svPlayer.ResetAI();
			return false;
		}
		return true;
	}
}
