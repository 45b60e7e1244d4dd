/*
 * Ties one menu row to one player, passing gameMan and parent on to the ButtonInfo constructor.
 */
using UnityEngine;

/// <summary>
/// A players-menu row.
/// </summary>
public class PlayerInfo : ButtonInfo {
    public ShPlayer player;

    public PlayerInfo(GameMan gameMan, Transform parent, ShPlayer player) : base(gameMan, parent) {
        this.player = player;
    }
}
