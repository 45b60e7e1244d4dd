/*
 * Base for all menus. Initialize stores the game manager and the current event system, Update adds
 * Tab and Shift+Tab focus movement, and DestroyMenu relocks the cursor on clients before removing
 * the menu object.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Menu : MonoBehaviour {
    protected GameMan gameMan;
    private EventSystem system;

    /// <summary>
    /// Update reads system, so it relies on Initialize having run first.
    /// </summary>
    protected virtual void Update() {
        if (system.currentSelectedGameObject == null || !Input.GetKeyDown(KeyCode.Tab))
            return;
        
        Selectable selectable = system.currentSelectedGameObject.GetComponent<Selectable>();
        if (selectable == null)
            return;

        bool shift = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
        Selectable next = shift ? selectable.FindSelectableOnUp() : selectable.FindSelectableOnDown();
        
        //Wrap around
        if (next == null) {
            // When nothing lies further in the travel direction, the loop walks the opposite way
            // to the last element, so Tab from the bottom field reaches the top one.
            next = selectable;
            Selectable newSelectable;
            while ((newSelectable = shift ? next.FindSelectableOnDown() : next.FindSelectableOnUp()) != null)
                next = newSelectable;
        }
        
        // An input field is sent a simulated click so that it starts taking text, not just gains
        // selection.
        InputField inputfield = next.GetComponent<InputField>();
        if (inputfield != null)
            inputfield.OnPointerClick(new PointerEventData(system));

        system.SetSelectedGameObject(next.gameObject);
    }

    public virtual void Initialize(GameMan gameMan, params object[] args) {
        this.gameMan = gameMan;
        system = EventSystem.current;
    }
    
    public virtual void DestroyMenu() {
        if (gameMan.isClient) {
            gameMan.UI.SetCursorLocked(true);
        }

        Destroy(gameObject);
    }

    //Default close menu method (override for different/more behavior)
    public virtual void CloseMenu() {
        DestroyMenu();
    }
}
