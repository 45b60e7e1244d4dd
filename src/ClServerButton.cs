/*
 * Shows one server's name, player count, maximum and ping, and joins that server by its address on
 * request.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClServerButton : ClButton {

    public Text serverNameLabel, playersLabel, maxLabel, pingLabel;

    ServerInfo serverInfo;

    public override void Initialize(ButtonInfo buttonInfo) {
        base.Initialize(buttonInfo);
        serverInfo = (ServerInfo)buttonInfo;
        serverNameLabel.text = serverInfo.serverName;
        playersLabel.text = serverInfo.players.ToString();
        maxLabel.text = serverInfo.max.ToString();
        pingLabel.text = serverInfo.ping.ToString();

        // Inserts the row before the first sibling whose ping is equal or higher, keeping
        // ascending ping order; with pings 20, 50 and 80, a new 50 goes to index 1.
        int i = 0;
        foreach (Transform t in buttonInfo.parent) {
            ClServerButton other = t.GetComponent<ClServerButton>();
            if (other && other.serverInfo.ping >= serverInfo.ping) {
                break;
            }
            i++;
        }
        buttonTransform.SetSiblingIndex(i);
    }

    public void JoinServerAction() {
        string address = serverInfo.address;
        buttonInfo.gameMan.clNetMan.ConnectToServer(address);
    }
}
