/*
 * Displays the string passed as the first Initialize argument; args must be non-empty, and a
 * non-string value fails the cast.
 */
using UnityEngine;
using UnityEngine.UI;

public class ServerInfoMenu : Menu
{
		[SerializeField]
		private Text infoText;

		public override void Initialize(GameMan gameMan, params object[] args)
		{
				base.Initialize(gameMan, args);
				string text = (string)args[0];
				this.infoText.text = text;
		}
}
