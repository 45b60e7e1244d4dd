using UnityEngine;
using UnityEngine.UI;

public class TimescaleMenu : Menu
{
		public InputField inputField;

		public void SendTimescale()
		{
				float num;
				// When the text fails to parse, nothing is sent and the menu stays open.
				if (float.TryParse(this.inputField.text, out num)) {
						this.gameMan.clNetMan.SendToServer(Channel.Reliable, SvPacket.Timescale, new object[] {
								num
						});
						this.CloseMenu();
				}
		}
}
