/*
 * Shows a resolution with its window mode and applies it on request, then has the settings menu
 * refill through its delayed coroutine.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClResolutionButton : ClButton {

    public Text widthLabel;
    public Text heightLabel;
    public Text fullscreenLabel;

    ResolutionInfo resolutionInfo;

    public override void Initialize(ButtonInfo buttonInfo) {
        base.Initialize(buttonInfo);
        resolutionInfo = (ResolutionInfo)buttonInfo;
        widthLabel.text = resolutionInfo.width.ToString();
        heightLabel.text = resolutionInfo.height.ToString();
        if (resolutionInfo.fullscreen) {
            fullscreenLabel.text = "Fullscreen";
        } else {
            fullscreenLabel.text = "Windowed";
        }

        // The mode already in use, where width, height and fullscreen all match, is shown
        // disabled.
        if (resolutionInfo.width == Screen.width && resolutionInfo.height == Screen.height && resolutionInfo.fullscreen == Screen.fullScreen) {
            button.interactable = false;
        }
    }

    public void SetResolutionAction() {
        Screen.SetResolution(resolutionInfo.width, resolutionInfo.height, resolutionInfo.fullscreen);
        // The refill runs as a coroutine on this button, and the cast needs the current menu to be
        // a SettingsMenu.
        StartCoroutine((resolutionInfo.gameMan.UI.currentMenu as SettingsMenu).DelayedRefill());
    }
}
