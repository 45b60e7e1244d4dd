/// <summary>
/// Context menu for the world entity the player aims at. The cursor is freed while it is open and
/// locked again when it closes, unless a menu has been opened meanwhile.
/// </summary>
public class EntityActionMenu : ActionMenu {
    public void InitializeEntityActionMenu(GameMan gameMan, ShEntity target) {
        gameMan.UI.SetCursorLocked(false);
        FillActions(gameMan, target.clEntity);
    }

    void OnDestroy() {
        if (!gameMan.UI.currentMenu) {
            gameMan.UI.SetCursorLocked(true);
        }
    }
}
