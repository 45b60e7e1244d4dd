using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base of the context menus: one button per action of the target whose test passes. A click runs
/// the action and then closes the menu.
/// </summary>
public class ActionMenu : MonoBehaviour {
    [SerializeField] protected GameObject actionButton = null;
    protected GameMan gameMan;

    /// <summary>
    /// Buttons are made under this menu in the order of the target's actions.
    /// </summary>
    protected void FillActions(GameMan gameMan, ClActionable target) {
        this.gameMan = gameMan;
        foreach (Action action in target.actions) {
            if (action.testMethod != null && ((System.Func<bool>)action.testMethod)()) {
                GameObject buttonObj = Instantiate(actionButton, transform, false);
                buttonObj.GetComponentInChildren<Text>().text = action.label;
                System.Action actionMethod = (System.Action)action.actionMethod;
                buttonObj.GetComponent<Button>().onClick.AddListener(() => {
                    actionMethod();
                    CloseMenu();
                });
            }
        }
    }

    public void CloseMenu() {
        Destroy(gameObject);
    }
}
