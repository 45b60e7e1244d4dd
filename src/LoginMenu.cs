/*
 * Login form. Confirm locks both buttons and sends the version, username and password to the
 * server, Fail unlocks them, and Register saves the typed credentials before opening the register
 * menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoginMenu : CredentialMenu {
    [SerializeField] private Button registerButton = null;

    public override void Confirm() {
        base.Confirm();
        registerButton.interactable = false;
        gameMan.clNetMan.SendToServer(Channel.Reliable, SvPacket.Login, gameMan.version, usernameField.text, passwordField.text);
    }
    
    public override void Fail() {
        base.Fail();
        registerButton.interactable = true;
    }
    
    public void Register() {
        SaveCredentials();
        gameMan.UI.ShowRegisterMenu();
    }
    
    public void Exit() {
        gameMan.clNetMan.DisconnectSelf();
    }
}
