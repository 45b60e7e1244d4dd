/*
 * Shared inventory screen. Initialize caches the local player and spawns the panel holding the
 * player's own item list and weight label, then the base setup fills the buttons. FillButtons
 * lists the visible items the player carries and passes the same optional item filter to the
 * subclass for the other panel. ClearButtons removes all buttons, or only those for one item
 * index. Closing tells the server the inventory has stopped, and destruction empties the trade
 * lists and the other entity's item list.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class InventoryMenu : ListMenu {
    /// <summary>
    /// Panel where subclasses place their own buttons.
    /// </summary>
    [SerializeField] protected RectTransform otherPanel = null;
    public MenuType menuType;
    [SerializeField] private GameObject myInventoryPrefab = null;
    [SerializeField] private GameObject amountPanel = null;
    [SerializeField] protected ButtonType myButtonType = ButtonType.Disabled;
    private ShPlayer myPlayer;
    private MyInventory myInventory;
    private AmountPanel currentAmountPanel;

    public override void ClearButtons(params object[] args) {
        //Check to see if were looking for a specific item
        ClItemButton itemButton;
        ShItem item;
        if (args.Length > 0) { 
            // An argument that is not an ShItem becomes null, which means no filter.
            item = args[0] as ShItem;
        } else {
            item = null;
        }
        
        for (int i = buttonList.Count-1; i >= 0; i--) {
            ClButton button = buttonList[i];
            
            if (item != null) {
                //Filter out other items
                itemButton = button as ClItemButton;
                // Under a filter, non-item buttons and buttons for other item indexes are kept.
                if (!itemButton || itemButton.itemInfo.invItem.item.index != item.index) {
                    continue;
                }
            }
            
            Destroy(button.gameObject);
            buttonList.RemoveAt(i);
        }
    }
    
    public void UpdateWeightText() {
        myInventory.weightText.text = myPlayer.playerInventory.weight + "/" + myPlayer.playerInventory.weightLimit + "kg";
        // Example: a weight of 12 with a limit of 10 shows 12/10kg in red.
        if (myPlayer.playerInventory.weight > myPlayer.playerInventory.weightLimit) {
            myInventory.weightText.color = Color.red;
        } else {
            myInventory.weightText.color = Color.white;
        }
    }

    public override void FillButtons(params object[] args) { 
        //Check to see if were looking for a specific item
        ShItem item;
        if (args.Length > 0) { 
            item = args[0] as ShItem;
        } else {
            item = null;
        }
        
        UpdateWeightText();
        
        //Fill our inventory
        foreach (ShInventoryItem i in myPlayer.playerInventory.myItems.Values) {
            //Filter out buttons of other types
            if (item == null || i.item.index == item.index) {
                //Don't show hidden items
                if (i.item.clItem.showInventory) {
                    CreateButton(new ItemInfo(gameMan, myInventory.myInventoryPanel, i, false, myButtonType));
                }
            }
        }
        
        // The subclass gets the same filter, or null for everything.
        FillOtherItems(item);
    }

    protected abstract void FillOtherItems(ShItem item);

    public override void Initialize(GameMan gameMan, params object[] args) {
        myPlayer = gameMan.clNetMan.myPlayer;
        
        // This must run before base.Initialize, since that fills the buttons and updates the
        // weight label through myInventory.
        GameObject inventoryObj = Instantiate(myInventoryPrefab, transform, false);
        myInventory = inventoryObj.GetComponent<MyInventory>();
        base.Initialize(gameMan, args);
    }
    
    public void AmountPanel(UnityEngine.Events.UnityAction action) {
        if (!currentAmountPanel) {
            GameObject panelObj = Instantiate(amountPanel, transform, false);
            currentAmountPanel = panelObj.GetComponent<AmountPanel>();
            
            //Set up the okay buttons
            Button okayButton = currentAmountPanel.okayButton;
            // The listener is attached only once, when the panel is created.
            okayButton.onClick.AddListener(action);
        }
    }

    public int GetCurrentAmount() {
        int amount;
        //Check if our amount panel exists and our amount is converted from a string
        if (currentAmountPanel && int.TryParse(currentAmountPanel.inputField.text, out amount)) {
            return amount;
        }
        return 0;
    }

    public override void DestroyMenu() {
        // Unity destroys the object at the end of the frame, so the clearing below still runs.
        base.DestroyMenu();
        if (gameMan.clNetMan.myPlayer.otherEntity) {
            myPlayer.otherEntity.inventory.myItems.Clear();
            myPlayer.otherEntity.inventory.tradeItems.Clear();
        }
        gameMan.clNetMan.myPlayer.playerInventory.tradeItems.Clear();
    }

    public override void CloseMenu() {
        gameMan.clNetMan.SendToServer(Channel.Reliable, SvPacket.StopInventory);
        base.CloseMenu();
    }
    
    public void DestroyAmountPanel() {
        if (currentAmountPanel) {
            // A destroyed object compares as null in Unity, so the next AmountPanel call can
            // create a new panel.
            Destroy(currentAmountPanel.gameObject);
        }
    }
}
