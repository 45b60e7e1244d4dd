/*
 * Trade screen that lists the local player's offered items in their own panel and the other
 * party's offered items in the other panel. Confirming locks the player's buttons and then tells
 * the server, while finalizing sends a separate packet. Closing first calls FinishTrade(false) on
 * the player and then runs the base close.
 */
using UnityEngine;
using UnityEngine.UI;

public class TradeMenu : InventoryMenu
{
		[SerializeField]
		private RectTransform myTradePanel;

		public Button confirmButton;

		public Text confirmButtonText;

		public void FinalizeTrade()
		{
				this.gameMan.clNetMan.SendToServer(Channel.Reliable, SvPacket.FinalizeTrade);
		}

		public void ConfirmTrade()
		{
				this.gameMan.clNetMan.myPlayer.clPlayer.ClLockButtons();
				this.gameMan.clNetMan.SendToServer(Channel.Reliable, SvPacket.ConfirmTrade);
		}

		public override void CloseMenu()
		{
				// Runs on every close of this menu, before the base class closes it.
				this.gameMan.clNetMan.myPlayer.FinishTrade(false);
				base.CloseMenu();
		}

		protected override void FillOtherItems(ShItem item)
		{
				// Both loops filter the same way: a null item shows everything, otherwise only
				// entries matching its index, and only items marked for inventory display.
				foreach (ShInventoryItem myTradeItem in this.gameMan.clNetMan.myPlayer.playerInventory.tradeItems.Values) {
						if (!item || myTradeItem.item.index == item.index) {
								if (myTradeItem.item.clItem.showInventory) {
										// The local player's own items use ButtonType.Others,
										// while the other party's items below use
										// ButtonType.Disabled.
										this.CreateButton(new ItemInfo(this.gameMan, this.myTradePanel, myTradeItem, false, ButtonType.Others));
								}
						}
				}
				// Reads the trade items of myPlayer.otherEntity, so that entity must be set while
				// this menu fills.
				foreach (ShInventoryItem otherTradeItem in this.gameMan.clNetMan.myPlayer.otherEntity.inventory.tradeItems.Values) {
						if (!item || otherTradeItem.item.index == item.index) {
								if (otherTradeItem.item.clItem.showInventory) {
										this.CreateButton(new ItemInfo(this.gameMan, this.otherPanel, otherTradeItem, false, ButtonType.Disabled));
								}
						}
				}
		}
}
