using UnityEngine;
using UnityEngine.UI;

public class EquipmentMenu : InventoryMenu {
    [SerializeField] private Text armorText = null;

    /// <summary>
    /// Equipment shares the open inventory, so closing sends no close message.
    /// </summary>
    public override void CloseMenu() { DestroyMenu(); /*No server call since we never left the inventory*/ }
    
    public void DropInventory() {
        gameMan.clNetMan.SendToServer(Channel.Reliable, SvPacket.Drop);
        DestroyMenu();
    }
    
    public void UpdateArmorText() {
        armorText.text = "Armor: " + Mathf.CeilToInt(gameMan.clNetMan.myPlayer.armorLevel) + "%";
    }
    
    protected override void FillOtherItems(ShItem item) {
        UpdateArmorText();
        //Equipped items
        foreach (ShEquipable equipable in gameMan.clNetMan.myPlayer.clPlayer.equipable) {
            //Filter out buttons of other types
            if (item == null || equipable.index == item.index) {
                //Don't show hidden items
                if (equipable.clItem.showInventory) {
                    CreateButton(new ItemInfo(gameMan, otherPanel, new ShInventoryItem(equipable), false, ButtonType.Equipped));
                }
            }
        }
        //Wearable items
        foreach (ShWearable wearable in gameMan.clNetMan.myPlayer.curWearables) {
            //Filter out buttons of other types
            if (item == null || wearable.index == item.index) {
                if (wearable.clItem.showInventory) {
                    CreateButton(new ItemInfo(gameMan, otherPanel, new ShInventoryItem(wearable), false, ButtonType.Equipped));
                }
            }
        }
    }
}
