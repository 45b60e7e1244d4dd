/*
 * Pause menu whose buttons disconnect, send the server a suicide request, or open the serialized
 * controls and settings menus through the UI.
 */
using UnityEngine;

public class PauseMenu : Menu
{
		[SerializeField]
		private GameObject controlsMenu;

		[SerializeField]
		private GameObject settingsMenu;

		public void Disconnect()
		{
				this.gameMan.clNetMan.DisconnectSelf();
		}

		public void Suicide()
		{
				this.gameMan.clNetMan.SendToServer(Channel.Reliable, SvPacket.Suicide);
		}

		public void Controls()
		{
				this.gameMan.UI.ShowMenu(this.controlsMenu);
		}

		public void Settings()
		{
				this.gameMan.UI.ShowMenu(this.settingsMenu);
		}
}
