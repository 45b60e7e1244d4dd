/*
 * Panel that, once Initialize supplies gameMan, asks the server to start a Battle Royale vote and
 * then closes the current menu, or destroys itself on Cancel.
 */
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
				this.gameMan.clNetMan.SendToServer(Channel.Reliable, SvPacket.StartVote, MissionIndex.BattleRoyale);
				this.gameMan.UI.CloseCurrentMenu();
		}

		public void Cancel()
		{
				Object.Destroy(base.gameObject);
		}
}
