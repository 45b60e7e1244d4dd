/*
 * Inventory menu whose other-side list shows the local player's trade items as buttons of the
 * serialized type, skipping items not marked for inventory display.
 */
using UnityEngine;

public class SearchedMenu : InventoryMenu
{
		[SerializeField]
		private ButtonType otherButtonType;

		protected override void FillOtherItems(ShItem item)
		{
				foreach (ShInventoryItem tradeItem in this.gameMan.clNetMan.myPlayer.playerInventory.tradeItems.Values) {
						// A null item fills every entry; otherwise only entries with that item's
						// index are filled.
						if (!item || tradeItem.item.index == item.index) {
								if (tradeItem.item.clItem.showInventory) {
										this.CreateButton(new ItemInfo(this.gameMan, this.otherPanel, tradeItem, false, this.otherButtonType));
								}
						}
				}
		}
}
