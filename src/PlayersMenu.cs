/*
 * Lists one button per ShPlayer entity the client knows of, built from PlayerInfo. ClearButtons
 * and FillButtons each take an optional ShPlayer as their first argument. When a player is given,
 * only that player's button is removed or added, so a single row can be refreshed; without one,
 * the whole list is handled. The admin and missions panels are created as children on first use
 * and reused while they exist.
 */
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
				// The timescale button is clickable only for admins, and the admin flag is read
				// once, here.
				this.timescaleButton.interactable = gameMan.clNetMan.myPlayer.admin;
		}

		public void AdminPanel()
		{
				// Unity's null check treats a destroyed panel as missing, so a new one is created
				// after the old one is gone.
				if (!this.adminPanel) {
						GameObject gameObject = Object.Instantiate<GameObject>(this.adminPrefab, base.transform, false);
						this.adminPanel = gameObject.GetComponent<AdminPanel>();
						this.adminPanel.Initialize(this.gameMan);
				}
		}

		public void MissionsPanel()
		{
				// MissionsPanel.Cancel destroys the panel, and the next call then creates a fresh
				// one.
				if (!this.missionsPanel) {
						GameObject gameObject = Object.Instantiate<GameObject>(this.missionsPrefab, base.transform, false);
						this.missionsPanel = gameObject.GetComponent<MissionsPanel>();
						this.missionsPanel.Initialize(this.gameMan);
				}
		}

		public override void ClearButtons(params object[] args)
		{
				ShPlayer onlyPlayer;
				if (args.Length > 0) {
						// A first argument that is not an ShPlayer becomes null here, so the call
						// clears every button.
						onlyPlayer = (args[0] as ShPlayer);
				} else {
						onlyPlayer = null;
				}
				// Walking backwards means RemoveAt never shifts entries that are still to be
				// visited.
				for (int i = this.buttonList.Count - 1; i >= 0; i--) {
						ClButton clButton = this.buttonList[i];
						if (onlyPlayer) {
								ClPlayerButton clPlayerButton = clButton as ClPlayerButton;
								// With a target player, buttons that aren't player buttons or that
								// belong to someone else are kept.
								if (!clPlayerButton || clPlayerButton.playerInfo.player != onlyPlayer) {
										continue;
								}
						}
						Object.Destroy(clButton.gameObject);
						this.buttonList.RemoveAt(i);
				}
		}

		public override void FillButtons(params object[] args)
		{
				ShPlayer onlyPlayer;
				if (args.Length > 0) {
						onlyPlayer = (args[0] as ShPlayer);
				} else {
						onlyPlayer = null;
				}
				foreach (ShEntity entity in this.gameMan.clNetMan.entities) {
						ShPlayer player = entity as ShPlayer;
						if (player) {
								// Without a target player, every player entity gets a button.
								if (!onlyPlayer || player == onlyPlayer) {
										this.CreateButton(new PlayerInfo(this.gameMan, this.contentPanel, player));
								}
						}
				}
		}
}
