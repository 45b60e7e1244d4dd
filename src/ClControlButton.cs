/*
 * Shows one key binding as a function name and a key, and disables the button when the binding is
 * not editable. Its actions either hand the binding to the controls menu for remapping, or reset
 * it from the default map and then refill the menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClControlButton : ClButton {
    public Text functionLabel;
    public Text keyLabel;
    ControlInfo controlInfo;

    public override void Initialize(ButtonInfo buttonInfo) {
        base.Initialize(buttonInfo);
        controlInfo = (ControlInfo)buttonInfo;
        functionLabel.text = controlInfo.keyInput.functionName;
        keyLabel.text = controlInfo.keyInput.key.ToString();
        if (!controlInfo.keyInput.editable) {
            button.interactable = false;
        }
    }

    public void RemapAction() {
        ((ControlsMenu)buttonInfo.gameMan.UI.currentMenu).RemapPanel(controlInfo.keyInput);
    }
    public void SetDefaultAction() {
        controlInfo.keyInput.SetDefault(buttonInfo.gameMan.defaultMap);
        ((ControlsMenu)buttonInfo.gameMan.UI.currentMenu).Refill();

    }
}
