/*
 * Base for login-style forms. Initialize fills the username (NewGuy if none is saved) and the
 * password from PlayerPrefs. Confirm disables the button and saves the typed credentials, and Fail
 * re-enables it with the configured message. Subclasses add the actual server request.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class CredentialMenu : Menu {
    [SerializeField] protected InputField usernameField = null;
    [SerializeField] protected string failMessage;
    [SerializeField] protected InputField passwordField = null;
    [SerializeField] protected Text helpText = null;
    [SerializeField] protected Button confirmButton = null;

    public override void Initialize(GameMan gameMan, params object[] args) {
        base.Initialize(gameMan, args);
        
        //Set the text fields
        if (PlayerPrefs.HasKey(gameMan.usernameKey)) {
            usernameField.text = PlayerPrefs.GetString(gameMan.usernameKey);
        } else {
            usernameField.text = "NewGuy";
        }
        
        if (PlayerPrefs.HasKey(gameMan.passwordKey)) {
            // With no saved password, the field keeps whatever text it already has.
            passwordField.text = PlayerPrefs.GetString(gameMan.passwordKey);
        }
    }

    public virtual void Fail() {
        helpText.text = failMessage;
        confirmButton.interactable = true;
    }

    public virtual void Confirm() {
        helpText.text = "Please Wait...";
        confirmButton.interactable = false;
        
        SaveCredentials();
    }

    public override void CloseMenu() {
        // Before login there may be no local player, so the typing state is reset only when one
        // exists.
        if (gameMan.clNetMan.myPlayer) {
            gameMan.clNetMan.myPlayer.clPlayer.typingState = TypingState.None;
        }
        base.CloseMenu();
    }

    protected void SaveCredentials() {
        PlayerPrefs.SetString(gameMan.usernameKey, usernameField.text);
        PlayerPrefs.SetString(gameMan.passwordKey, passwordField.text);
        PlayerPrefs.Save();
    }
}
