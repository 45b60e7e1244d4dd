/*
 * Lists one player by ID and username, and colours the local player's row yellow. Kick and ban
 * send the player's ID to the server. AdminTest shows these actions only to an admin looking at
 * another player.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClPlayerButton : ClButton {

    public Text IDLabel, nameLabel;

    public PlayerInfo playerInfo;

    public override void Initialize(ButtonInfo buttonInfo) {
        base.Initialize(buttonInfo);
        playerInfo = (PlayerInfo)buttonInfo;
        IDLabel.text = playerInfo.player.ID.ToString();
        nameLabel.text = playerInfo.player.username;

        // Compares against the client's own player object.
        if (playerInfo.player == playerInfo.gameMan.clNetMan.myPlayer) {
            IDLabel.color = Color.yellow;
            nameLabel.color = Color.yellow;
        }
    }

    public bool AdminTest() {
        return buttonInfo.gameMan.clNetMan.myPlayer.admin && 
               playerInfo.player != buttonInfo.gameMan.clNetMan.myPlayer;
    }

    public void KickPlayerAction() {
        buttonInfo.gameMan.clNetMan.SendToServer(Channel.Reliable, SvPacket.KickPlayer, playerInfo.player.ID);
    }

    public void BanPlayerAction() {
        buttonInfo.gameMan.clNetMan.SendToServer(Channel.Reliable, SvPacket.BanPlayer, playerInfo.player.ID);
    }
    
}
