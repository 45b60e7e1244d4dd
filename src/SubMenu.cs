/*
 * Closes the submenu in a client session; otherwise it returns to the main menu instead.
 */
using UnityEngine;

public class SubMenu : Menu
{
		public virtual void CloseSubmenu()
		{
				if (this.gameMan.isClient) {
						this.CloseMenu();
				} else {
						this.gameMan.UI.StartMainMenu();
				}
		}
}
