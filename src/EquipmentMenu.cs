using UnityEngine;
using UnityEngine.UI;

public class EquipmentMenu : InventoryMenu {
    [SerializeField] private Text armorText = null;

    /// <summary>
    /// Equipment shares the open inventory, so closing sends no close message.
    /// </summary>
    public override void CloseMenu() { DestroyMenu(); /*No server call since we never left the inventory*/ }
    
    public void DropInventory() {
        gameMan.clNetMan.SendToServer(Channel.Reliable, (byte)SvPacket.Drop, new object[0]);
        DestroyMenu();
    }
    
    public void UpdateArmorText() {
        armorText.text = "Armor: " + Mathf.CeilToInt(gameMan.clNetMan.myPlayer.armorLevel) + "%";
    }
    
    protected override void FillOtherItems(ShItem item) {
        UpdateArmorText();
        //Equipped items
        foreach (ShEquipable e in gameMan.clNetMan.myPlayer.clPlayer.equipable) {
            //Filter out buttons of other types
            if (item == null || e.index == item.index) {
                //Don't show hidden items
                if (e.clItem.showInventory) {
                    CreateButton(new ItemInfo(gameMan, otherPanel, new ShInventoryItem(e), false, ButtonType.Equipped));
                }
            }
        }
        //Wearable items
        foreach (ShWearable w in gameMan.clNetMan.myPlayer.curWearables) {
            //Filter out buttons of other types
            if (item == null || w.index == item.index) {
                if (w.clItem.showInventory) {
                    CreateButton(new ItemInfo(gameMan, otherPanel, new ShInventoryItem(w), false, ButtonType.Equipped));
                }
            }
        }
    }
}
