/*
 * Inventory view of another entity's own items, shown as buttons of the serialized type and
 * filtered by item index and inventory display flag.
 */
using UnityEngine;

public class ViewMenu : InventoryMenu
{
		[SerializeField]
		private ButtonType otherButtonType;

		protected override void FillOtherItems(ShItem item)
		{
				foreach (ShInventoryItem otherItem in this.gameMan.clNetMan.myPlayer.otherEntity.inventory.myItems.Values) {
						if (!item || otherItem.item.index == item.index) {
								if (otherItem.item.clItem.showInventory) {
										// In a shopping menu, every item except money gets true
										// for this flag; in any other menu type it is false.
										this.CreateButton(new ItemInfo(this.gameMan, this.otherPanel, otherItem, this.menuType == MenuType.Shopping && otherItem.item.index != this.gameMan.money.index, this.otherButtonType));
								}
						}
				}
		}
}
