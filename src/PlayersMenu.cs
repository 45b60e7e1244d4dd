using UnityEngine;
using UnityEngine.UI;

public class PlayersMenu : ListMenu
{
		[SerializeField]
		protected RectTransform contentPanel;

		[SerializeField]
		protected Button timescaleButton;

		[SerializeField]
		private GameObject adminPrefab;

		private AdminPanel adminPanel;

		[SerializeField]
		private GameObject missionsPrefab;

		private MissionsPanel missionsPanel;

		public override void Initialize(GameMan gameMan, params object[] args)
		{
				base.Initialize(gameMan, args);
				// Read once at initialization, so a change to admin status appears only after the
				// menu is reopened.
				this.timescaleButton.interactable = gameMan.clNetMan.myPlayer.admin;
		}

		public void AdminPanel()
		{
				// Unity's null check also treats a destroyed panel as missing, so a closed panel
				// can be reopened while an open one is never duplicated.
				if (!this.adminPanel) {
						GameObject gameObject = Object.Instantiate<GameObject>(this.adminPrefab, base.transform, false);
						this.adminPanel = gameObject.GetComponent<AdminPanel>();
						this.adminPanel.Initialize(this.gameMan);
				}
		}

		public void MissionsPanel()
		{
				if (!this.missionsPanel) {
						GameObject gameObject = Object.Instantiate<GameObject>(this.missionsPrefab, base.transform, false);
						this.missionsPanel = gameObject.GetComponent<MissionsPanel>();
						this.missionsPanel.Initialize(this.gameMan);
				}
		}

		public override void ClearButtons(params object[] args)
		{
				ShPlayer shPlayer;
				// With a player argument only that player's buttons are removed; with none, every
				// button goes.
				if (args.Length > 0) {
						shPlayer = (args[0] as ShPlayer);
				} else {
						shPlayer = null;
				}
				// Walks backwards so RemoveAt does not shift entries that are still to be visited.
				for (int i = this.buttonList.Count - 1; i >= 0; i--) {
						ClButton clButton = this.buttonList[i];
						if (shPlayer) {
								ClPlayerButton clPlayerButton = clButton as ClPlayerButton;
								ClPlayerButton clPlayerButton2 = clPlayerButton;
								if (!clPlayerButton || clPlayerButton2.playerInfo.player != shPlayer) {
										continue;
								}
						}
						Object.Destroy(clButton.gameObject);
						this.buttonList.RemoveAt(i);
				}
		}

		public override void FillButtons(params object[] args)
		{
				ShPlayer shPlayer;
				// Mirrors ClearButtons: a player argument rebuilds just that player's row.
				if (args.Length > 0) {
						shPlayer = (args[0] as ShPlayer);
				} else {
						shPlayer = null;
				}
				foreach (ShEntity current in this.gameMan.clNetMan.entities) {
						ShPlayer shPlayer2 = current as ShPlayer;
						if (shPlayer2) {
								if (!shPlayer || shPlayer2 == shPlayer) {
										this.CreateButton(new PlayerInfo(this.gameMan, this.contentPanel, shPlayer2));
								}
						}
				}
		}
}
