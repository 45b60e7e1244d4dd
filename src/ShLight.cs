/*
 * Light equipable whose light component is destroyed on plain initialization and enabled when it
 * is initialized on a player.
 */
using UnityEngine;

public class ShLight : ShEquipable {
    [SerializeField]
    Light lightSource;

    public override void Initialize() {
        base.Initialize();
        Destroy(lightSource);
    }

    public override void InitializeOnPlayer(ShPlayer player) {
        base.InitializeOnPlayer(player);
        lightSource.enabled = true;
    }
}
