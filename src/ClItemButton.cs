/*
 * Renders one inventory entry, showing icon, name, weight, an optional value and the count, and
 * places itself among its sibling buttons in ascending item-index order. Opening the action menu
 * spawns a copy of the item's prefab under the button, binds it to this entry's ItemInfo and
 * refreshes its actions, so the menu lists ClItem actions. Selecting the button closes any amount
 * panel before the base closes the action menu.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ClItemButton : ClButton {

    public Image image;
    public Text nameLabel, weightLabel, valueLabel, countLabel;

    public ItemInfo itemInfo;

    public override void Initialize(ButtonInfo buttonInfo) {
        base.Initialize(buttonInfo);
        itemInfo = (ItemInfo)buttonInfo;
        int i = 0;
        // Counts the siblings before the first one whose item index is at least this one's. With
        // siblings at indices 2, 5 and 9, a new index of 5 gets position 1. Children without a
        // ClItemButton still count as positions.
        foreach(Transform t in buttonInfo.parent) {
            ClItemButton other = t.GetComponent<ClItemButton>();
            if(other && other.itemInfo.invItem.item.index >= itemInfo.invItem.item.index) {
                break;
            }
            i++;
        }
        buttonTransform.SetSiblingIndex(i);
        ShItem item = itemInfo.invItem.item;
        if (item.texture) {
            // The sprite covers the whole texture and has its pivot at the bottom-left corner.
            image.sprite = Sprite.Create(item.texture, new Rect(0.0f, 0.0f, item.texture.width, item.texture.height), Vector2.zero);
        }
        nameLabel.text = item.itemName;
        weightLabel.text = item.weight.ToString() + " kg";
        if (itemInfo.showValue) {
            valueLabel.text = "$" + itemInfo.invItem.currentValue.ToString();
        }
        // A count of zero or less leaves the label as the prefab set it.
        if (itemInfo.invItem.count > 0) {
            countLabel.text = itemInfo.invItem.count.ToString();
        }
    }
    protected override ClActionable GetTargetActionable() {
        ItemInfo info = (ItemInfo)buttonInfo;
        GameObject newItem = Instantiate(info.invItem.item.gameObject, transform);
        ClItem clItem = newItem.GetComponent<ClItem>();
        clItem.InitializeButton(info);
        clItem.RefreshActions();
        return clItem;
    }

    public override void OnSelect(BaseEventData eventData) {
        (currentMenu as InventoryMenu).DestroyAmountPanel();
        base.OnSelect(eventData);
    }
}
