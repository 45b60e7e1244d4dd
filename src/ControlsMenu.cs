/*
 * Lists one button per configured key binding and lets the player remap, save or reset them.
 * Changes are written with PlayerPrefs.Save when the player confirms or resets.
 */
using UnityEngine;

public class ControlsMenu : ListMenu {
    [SerializeField] protected RectTransform contentPanel = null;
    [SerializeField] private GameObject remapPanel = null;
    private RemapPanel currentRemapPanel;

    public override void FillButtons(params object[] args) {
        foreach (KeyInput keyInput in gameMan.keyInput) {
            CreateButton(new ControlInfo(gameMan, contentPanel, keyInput));
        }
    }
    
    public void RemapPanel(KeyInput keyInput) {
        // Only one remap panel exists at a time; further requests are ignored until it is
        // destroyed.
        if (!currentRemapPanel) {
            GameObject panelObj = Instantiate(remapPanel, transform, false);
            currentRemapPanel = panelObj.GetComponent<RemapPanel>();
            currentRemapPanel.Initialize(this, keyInput);
        }
    }

    public void Confirm() {
        PlayerPrefs.Save();
        CloseSubmenu();
    }

    public void Defaults() {
        foreach (KeyInput keyInput in gameMan.keyInput) {
            keyInput.SetDefault(gameMan.defaultMap);
        }
        PlayerPrefs.Save();
        // Refill rebuilds every button so each shows its default binding.
        Refill();
    }
}
