using UnityEngine;

/// <summary>
/// Context menu for a list row, placed at the given screen position.
/// </summary>
public class ButtonActionMenu : ActionMenu {
    public void InitializeButtonActionMenu(GameMan gameMan, ClActionable target, Vector2 position) {
        transform.position = position;
        FillActions(gameMan, target);
    }
}
