/*
 * Shows a mission vote with a whole-second countdown and lets the local player vote yes with F1 or
 * dismiss the vote with F2. Initialize must be called first, because it sets the gameMan reference
 * that the vote coroutine uses and then starts both coroutines. Either coroutine may destroy the
 * object, and once it is destroyed both coroutines stop.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class MissionVote : MonoBehaviour
{
		private GameMan gameMan;

		[SerializeField]
		private Text missionText;

		[SerializeField]
		private Text timerText;

		[SerializeField]
		private Text resultText;

		private float timeOut;

		public void Initialize(GameMan gameMan, byte missionIndex)
		{
				this.gameMan = gameMan;
				this.missionText.text = gameMan.missions[missionIndex].name;
				this.timeOut = Time.time + gameMan.voteTime;
				base.StartCoroutine(this.UpdateTimer());
				base.StartCoroutine(this.GetVote());
		}

		public IEnumerator GetVote()
		{
				while (true) {
						yield return null;
						// A yes vote is sent once and the panel stays until the timer destroys it;
						// F2 sends nothing and removes the panel at once.
						if (Input.GetKeyDown(KeyCode.F1)) {
								this.gameMan.clNetMan.SendToServer(Channel.Reliable, SvPacket.VoteYes);
								this.missionText.color = Color.green;
								yield break;
						}
						if (Input.GetKeyDown(KeyCode.F2)) {
								break;
						}
				}
				Object.Destroy(base.gameObject);
				yield break;
		}

		private IEnumerator UpdateTimer()
		{
				while (Time.time < this.timeOut) {
						// The cast truncates toward zero, so 4.7 seconds left shows 4.
						this.timerText.text = ((int)(this.timeOut - Time.time)).ToString();
						yield return new WaitForSeconds(1f);
				}
				Object.Destroy(base.gameObject);
				yield break;
		}

		/// <summary>
		/// Shows the given count, e.g. 3 becomes "3 player(s)".
		/// </summary>
		public void UpdateResult(short result)
		{
				this.resultText.text = result.ToString() + " player(s)";
		}
}
