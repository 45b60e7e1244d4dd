using UnityEngine;

/// <summary>
/// A server-list row. ping is in milliseconds; the servers menu fills it in after the list is read.
/// </summary>
public class ServerInfo : ButtonInfo {
    public string serverName;
    public string address;
    public byte players;
    public byte max;
    public int ping;

    public ServerInfo(GameMan gameMan, Transform parent, string serverName, string address, byte players, byte max) : base(gameMan, parent) {
        this.serverName = serverName;
        this.address = address;
        this.players = players;
        this.max = max;
    }
}
