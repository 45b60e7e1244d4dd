/*
 * Client-side item that also acts as the target behind an inventory button. InitializeButton
 * attaches the ItemInfo and the current inventory menu, and the test methods decide which actions
 * the action menu shows. Give and take actions, for one, all or a chosen amount, are routed by
 * menu type to a transfer packet carrying a direction, the item's entity index and the amount.
 * While buttonInfo is null the item is a world entity: EntityTest passes and every button test
 * fails.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;

public abstract class ClItem : ClEntity {

    [System.NonSerialized]
    public ItemInfo buttonInfo;
    [System.NonSerialized]
    public InventoryMenu inventoryMenu;
    public bool showInventory = true;

    /// <summary>
    /// Searching has no case here, so giving from a search menu, like any other unlisted type,
    /// sends nothing.
    /// </summary>
    private void GiveAmount(int count) {
        switch (inventoryMenu.menuType) {
            case MenuType.View:
                ViewGiveCall(count);
                break;
            case MenuType.Trade:
                TradeGiveCall(count);
                break;
            case MenuType.Shopping:
                ShopGiveCall(count);
                break;
        }
    }

    /// <summary>
    /// Taking covers all four menu types, each mapped to one of the calls below.
    /// </summary>
    private void TakeAmount(int count) {
        switch (inventoryMenu.menuType) {
            case MenuType.View:
                ViewTakeCall(count);
                break;
            case MenuType.Trade:
                TradeTakeCall(count);
                break;
            case MenuType.Searching:
                SearchTakeCall(count);
                break;
            case MenuType.Shopping:
                ShopTakeCall(count);
                break;
        }
    }

    public void InitializeButton(ItemInfo buttonInfo) {
        this.buttonInfo = buttonInfo;
        // The cast requires the current menu to be an InventoryMenu.
        inventoryMenu = (InventoryMenu)buttonInfo.gameMan.UI.currentMenu;
        entity.DestroyExtras();
    }

    public bool ButtonTest() {
        return buttonInfo != null;
    }
    public bool EntityTest() {
        return buttonInfo == null;
    }

    public bool RemoveTest() {
        // Removing needs an item of type Mine and a trade the local player has not locked;
        // TakeTest applies the same check to Others.
        return ButtonTest() && buttonInfo.type == ButtonType.Mine && !buttonInfo.myPlayer.lockedTrade;
    }
    public bool TakeTest() {
        return ButtonTest() && buttonInfo.type == ButtonType.Others && !buttonInfo.myPlayer.lockedTrade;
    }
    public bool SellTest() {
        return ButtonTest() && buttonInfo.type == ButtonType.Sellable;
    }
    public bool BuyTest() {
        return ButtonTest() && buttonInfo.type == ButtonType.Buyable;
    }
    public void RemoveOneAction() {
        GiveAmount(1);
    }
    public void RemoveAllAction() {
        // All uses the count held on the button at this moment, so a count of 7 sends 7.
        GiveAmount(buttonInfo.invItem.count);
    }
    public void RemoveXAction() {
        // The amount panel calls RemoveXButton on confirm, which reads the entered amount, sends
        // it and then closes the panel.
        inventoryMenu.AmountPanel(new UnityAction(RemoveXButton));
    }
    private void RemoveXButton() {
        GiveAmount(inventoryMenu.GetCurrentAmount());
        inventoryMenu.DestroyAmountPanel();
    }
    public void TakeOneAction() {
        TakeAmount(1);
    }
    public void TakeAllAction() {
        TakeAmount(buttonInfo.invItem.count);
    }
    public void TakeXAction() {
        inventoryMenu.AmountPanel(new UnityAction(TakeXButton));
    }
    private void TakeXButton() {
        TakeAmount(inventoryMenu.GetCurrentAmount());
        inventoryMenu.DestroyAmountPanel();
    }
    public bool GetItemValueTest() {
        return ButtonTest() && buttonInfo.type == ButtonType.Sellable;
    }
    public void GetItemValueAction() {
        buttonInfo.gameMan.clNetMan.SendToServer(Channel.Reliable, SvPacket.GetItemValue, entity.index);
    }
    /// <summary>
    /// Each call sends the transfer type, the entity index and the amount; the packet and transfer
    /// type differ per menu type.
    /// </summary>
    public void ViewGiveCall(int amount) {
        buttonInfo.gameMan.clNetMan.SendToServer(Channel.Reliable, SvPacket.TransferView, DeltaInv.MeToOther, entity.index, amount);
    }
    public void TradeGiveCall(int amount) {
        buttonInfo.gameMan.clNetMan.SendToServer(Channel.Reliable, SvPacket.TransferTrade, DeltaInv.MeToTrade, entity.index, amount);
    }
    public void ShopGiveCall(int amount) {
        buttonInfo.gameMan.clNetMan.SendToServer(Channel.Reliable, SvPacket.TransferShop, DeltaInv.MeToOther, entity.index, amount);
    }
    public void ViewTakeCall(int amount) {
        buttonInfo.gameMan.clNetMan.SendToServer(Channel.Reliable, SvPacket.TransferView, DeltaInv.OtherToMe, entity.index, amount);
    }
    public void TradeTakeCall(int amount) {
        buttonInfo.gameMan.clNetMan.SendToServer(Channel.Reliable, SvPacket.TransferTrade, DeltaInv.TradeToMe, entity.index, amount);
    }
    public void SearchTakeCall(int amount) {
        // Searching sends a steal-from-other transfer, and it is the only menu type that uses it.
        buttonInfo.gameMan.clNetMan.SendToServer(Channel.Reliable, SvPacket.TransferSearch, DeltaInv.StealFromOther, entity.index, amount);
    }
    public void ShopTakeCall(int amount) {
        buttonInfo.gameMan.clNetMan.SendToServer(Channel.Reliable, SvPacket.TransferShop, DeltaInv.OtherToMe, entity.index, amount);
    }
}
