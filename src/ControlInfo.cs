using UnityEngine;

/// <summary>
/// A controls-menu row: one key binding.
/// </summary>
public class ControlInfo : ButtonInfo {
    public KeyInput keyInput;

    public ControlInfo(GameMan gameMan, Transform parent, KeyInput keyInput) : base(gameMan, parent) {
        this.keyInput = keyInput;
    }
}
