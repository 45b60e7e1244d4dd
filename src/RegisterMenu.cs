using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Makes a new account: the credentials as on login, plus the skin the new player starts with,
/// picked from GameMan.skinPrefabs.
/// </summary>
public class RegisterMenu : CredentialMenu {
    [SerializeField] private Text skinText = null;
    private byte skinIndex;

    public override void Initialize(GameMan gameMan, params object[] args) {
        base.Initialize(gameMan, args);
        ShowSkin();
    }

    void ShowSkin() {
        skinText.text = gameMan.skinPrefabs[skinIndex].name;
    }

    public void NextSkin() {
        skinIndex = (byte)((skinIndex + 1) % gameMan.skinPrefabs.Length);
        ShowSkin();
    }

    public void PreviousSkin() {
        skinIndex = (byte)((skinIndex + gameMan.skinPrefabs.Length - 1) % gameMan.skinPrefabs.Length);
        ShowSkin();
    }

    /// <summary>
    /// The server reads version, username, password and skin index, in this order.
    /// </summary>
    public override void Confirm() {
        base.Confirm();
        gameMan.clNetMan.SendToServer(Channel.Reliable, SvPacket.Register, gameMan.version, usernameField.text, passwordField.text, skinIndex);
    }

    public void Back() {
        gameMan.UI.ShowLoginMenu();
    }
}
