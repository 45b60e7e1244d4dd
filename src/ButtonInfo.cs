using UnityEngine;

/// <summary>
/// What a list menu needs to make one button: the game and the panel the button goes under.
/// </summary>
public class ButtonInfo {
    public GameMan gameMan;
    public Transform parent;

    public ButtonInfo(GameMan gameMan, Transform parent) {
        this.gameMan = gameMan;
        this.parent = parent;
    }
}
