using UnityEngine;

/// <summary>
/// An inventory row. myPlayer is the client's own player, whose trade lock the item tests read.
/// </summary>
public class ItemInfo : ButtonInfo {
    public ShInventoryItem invItem;
    public bool showValue;
    public ButtonType type;
    public ShPlayer myPlayer;

    public ItemInfo(GameMan gameMan, Transform parent, ShInventoryItem invItem, bool showValue, ButtonType type) : base(gameMan, parent) {
        this.invItem = invItem;
        this.showValue = showValue;
        this.type = type;
        myPlayer = gameMan.clNetMan.myPlayer;
    }
}
