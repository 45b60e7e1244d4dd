using UnityEngine;

public class SearchedMenu : InventoryMenu
{
		[SerializeField]
		private ButtonType otherButtonType;

		protected override void FillOtherItems(ShItem item)
		{
				// Lists the local player's own trade items; a null item shows all of them,
				// otherwise only entries with the same index.
				foreach (ShInventoryItem current in this.gameMan.clNetMan.myPlayer.playerInventory.tradeItems.Values) {
						if (!item || current.item.index == item.index) {
								if (current.item.clItem.showInventory) {
										this.CreateButton(new ItemInfo(this.gameMan, this.otherPanel, current, false, this.otherButtonType));
								}
						}
				}
		}
}
