/*
 * Sends the typed timescale to the server and closes; text that doesn't parse keeps the menu open
 * and sends nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class TimescaleMenu : Menu
{
		public InputField inputField;

		public void SendTimescale()
		{
				float timescale;
				if (float.TryParse(this.inputField.text, out timescale)) {
						this.gameMan.clNetMan.SendToServer(Channel.Reliable, SvPacket.Timescale, timescale);
						this.CloseMenu();
				}
		}
}
