/*
 * Base for menus built from a list of instantiated buttons. Subclasses supply FillButtons, and
 * Refill clears and then fills with the same arguments, so a filter applies to both steps.
 * Initialize fills once with no arguments, and destruction also removes any open action menu.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class ListMenu : SubMenu {
    [SerializeField] protected GameObject button = null;
    protected List<ClButton> buttonList = new List<ClButton>();
    [NonSerialized] public GameObject currentActionMenu;
    
    public abstract void FillButtons(params object[] args);

    protected void CreateButton(ButtonInfo buttonInfo) {
        GameObject buttonObj = Instantiate(button, buttonInfo.parent, false);
        ClButton clButton = buttonObj.GetComponent<ClButton>();
        // Every created button is tracked so ClearButtons can destroy it later.
        buttonList.Add(clButton);
            
        clButton.Initialize(buttonInfo);
    }

    public void Refill(params object[] args) {
        ClearButtons(args);
        FillButtons(args);
    }
    
    public virtual void ClearButtons(params object[] args) {
        foreach (ClButton clButton in buttonList) {
            Destroy(clButton.gameObject);
        }
        
        buttonList.Clear();
    }

    public override void Initialize(GameMan gameMan, params object[] args) {
        base.Initialize(gameMan, args);
        FillButtons();
    }

    public void DestroyActionMenu() {
        if (currentActionMenu) {
            Destroy(currentActionMenu);
        }
    }

    void OnDestroy() {
        DestroyActionMenu();
    }
}
