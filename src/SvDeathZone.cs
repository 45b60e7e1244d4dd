/*
 * Server side of the death zone. Once enabled, every 3 seconds it deals 10 damage to each mission
 * player who is farther from the zone's position than the shared radius.
 */
using System.Collections;
using UnityEngine;

public class SvDeathZone : SvEntity {

    public ShDeathZone deathZone;

    protected override void OnEnable() {
        base.OnEnable();
        StartCoroutine(DamageOutside());
    }
	IEnumerator DamageOutside() {
        while (true) {
            yield return new WaitForSeconds(3.0f);
            foreach (ShPlayer player in netMan.missionPlayers) {
                // Distance is measured in 3D, so height counts toward it.
                if (Vector3.Distance(player.GetPosition(), entity.GetPosition()) > deathZone.radius) {
                    player.svPlayer.Damage(DamageIndex.Null, 10.0f, null, player.colliders[0]);
                }
            }
        }
    }
}
