using UnityEngine;

public class MissionsPanel : MonoBehaviour
{
		protected GameMan gameMan;

		public void Initialize(GameMan gameMan)
		{
				this.gameMan = gameMan;
		}

		public void BattleRoyale()
		{
				// Requests the mission at index 0.
				this.gameMan.clNetMan.SendToServer(Channel.Reliable, SvPacket.StartVote, new object[] {
						(byte)0
				});
				this.gameMan.UI.CloseCurrentMenu();
		}

		public void Cancel()
		{
				Object.Destroy(base.gameObject);
		}
}
