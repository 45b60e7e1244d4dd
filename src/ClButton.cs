/*
 * Base for list-menu buttons. Initialize stores the button data and the current menu cast to
 * ListMenu, then runs the reflective action refresh. On request the button spawns an action menu
 * under the UI rect at the mouse position, bound to whatever GetTargetActionable returns.
 * Selecting the button destroys any open action menu.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public abstract class ClButton : ClActionable, ISelectHandler {
    public Button button;
    public Transform buttonTransform;
    public GameObject actionMenu;
    [System.NonSerialized]
    protected ListMenu currentMenu;
    [System.NonSerialized]
    protected ButtonInfo buttonInfo;

    public virtual void Initialize(ButtonInfo buttonInfo) {
        this.buttonInfo = buttonInfo;
        // The as cast yields null when the current menu is not a ListMenu, and both ShowActionMenu
        // and OnSelect rely on this field.
        currentMenu = buttonInfo.gameMan.UI.currentMenu as ListMenu;
        Initialize();
    }

    /// <summary>
    /// Subclasses may return another object whose actions the menu lists instead; ClItemButton
    /// spawns an item for this.
    /// </summary>
    protected virtual ClActionable GetTargetActionable() {
        return this;
    }

    public void ShowActionMenu() {
        Vector3 mousePosition = Input.mousePosition;
        currentMenu.currentActionMenu = Instantiate(actionMenu, buttonInfo.gameMan.UI.UIRect, false);
        currentMenu.currentActionMenu.GetComponent<ButtonActionMenu>().InitializeButtonActionMenu(
            buttonInfo.gameMan, GetTargetActionable(), new Vector2(mousePosition.x, mousePosition.y));
    }
    public virtual void OnSelect(BaseEventData eventData) {
        currentMenu.DestroyActionMenu();
    }
}
