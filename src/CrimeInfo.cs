using UnityEngine;

/// <summary>
/// A crime-menu row: one offense of the player shown.
/// </summary>
public class CrimeInfo : ButtonInfo {
    public ShPlayer player;
    public ShOffense offense;

    public CrimeInfo(GameMan gameMan, Transform parent, ShPlayer player, ShOffense offense) : base(gameMan, parent) {
        this.player = player;
        this.offense = offense;
    }
}
