/*
 * Takes one chat line from the player. Initialize focuses the text field and starts a per-frame
 * loop that waits for Submit, then shows and sends the text, or just closes if it is empty.
 * Closing resets the local player's typing state before the menu is destroyed, so the next chat
 * opening starts from None.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ChatMenu : Menu {
    [SerializeField] private InputField inputField = null;

    public override void Initialize(GameMan gameMan, params object[] args) {
        base.Initialize(gameMan, args);
        
        gameMan.UI.eventSystem.SetSelectedGameObject(inputField.gameObject);
        
        StartCoroutine(ChatInput());
    }

    public override void DestroyMenu() {
        gameMan.clNetMan.myPlayer.clPlayer.typingState = TypingState.None;
        base.DestroyMenu();
    }

    //Wait for input or exit
    IEnumerator ChatInput() {
        while (true) {
            // Waiting a frame before each check means Submit is first read on the frame after
            // Initialize.
            yield return null;
            if (Input.GetButtonDown("Submit")) {
                // Empty text sends nothing, but the menu still closes below.
                if (inputField.text.Length > 0) {
                //Show the message client side
                    if (gameMan.clNetMan.myPlayer.clPlayer.typingState == TypingState.Local) {
                        gameMan.UI.ShowGameMessage(inputField.text);
                        gameMan.clNetMan.SendToServer(Channel.Unsequenced, SvPacket.LocalMessage, inputField.text);
                    } else {
                        gameMan.UI.ShowChatMessage(gameMan.clNetMan.myPlayer, inputField.text);
                        gameMan.clNetMan.SendToServer(Channel.Unsequenced, SvPacket.GlobalMessage, inputField.text);
                    }
                }
                DestroyMenu();
                yield break;
            }
        }
    }
}
