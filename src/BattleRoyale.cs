using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Last player standing among the mission players. The server puts a shrinking death zone over the
/// outdoor map as a mission entity, so only mission players get it; it hurts those outside it. A
/// mission player who dies is out, and the players left are counted on their screens. The mission
/// ends when one player or none is left.
/// </summary>
public class BattleRoyale : Mission {

	ShEntity zone;
	int playersLeft;
	List<ShPlayer> eliminated = new List<ShPlayer>();

	public BattleRoyale(GameMan gameMan, byte index, string name) : base(gameMan, index, name) { }

	public override void EnterMission() {
		if (gameMan.isServer) {
			// Centred on the outdoor area, at its floor.
			Bounds bounds = gameMan.exteriorCollider.bounds;
			Vector3 center = new Vector3(bounds.center.x, bounds.min.y, bounds.center.z);
			// Flags: not respawnable, mission entity.
			zone = gameMan.svNetMan.AddNewEntity(gameMan.deathZonePrefab, gameMan.spaces[0], center, Quaternion.identity, false, true);
			// The first update sends the count.
			playersLeft = 0;
		}
	}

	public override void UpdateMission() {
		if (gameMan.isServer) {
			eliminated.Clear();
			foreach (ShPlayer player in gameMan.svNetMan.missionPlayers) {
				if (player.IsDead()) {
					eliminated.Add(player);
				}
			}

			foreach (ShPlayer player in eliminated) {
				gameMan.svNetMan.missionPlayers.Remove(player);
				// No longer a mission player, so the zone's own destroy packet will pass it by.
				player.svPlayer.SendToSelf(Channel.Reliable, ClPacket.DestroyEntity, zone.ID);
				player.svPlayer.SendToSelf(Channel.Reliable, ClPacket.CounterUpdate, (short)0);
				player.svPlayer.SendToSelf(Channel.Reliable, ClPacket.EndMission);
			}

			if (gameMan.svNetMan.missionPlayers.Count != playersLeft) {
				playersLeft = gameMan.svNetMan.missionPlayers.Count;
				SendToMissionPlayers(ClPacket.CounterUpdate, (short)playersLeft);
			}

			if (playersLeft <= 1) {
				gameMan.currentMission = null;
			}
		}
	}

	public override void ExitMission() {
		if (gameMan.isServer) {
			// Destroyed while the players are still mission players, so its destroy packet reaches
			// them.
			zone.Destroy();
			SendToMissionPlayers(ClPacket.CounterUpdate, (short)0);
			SendToMissionPlayers(ClPacket.EndMission);
			gameMan.svNetMan.missionPlayers.Clear();
		} else {
			gameMan.UI.UpdateCounter(0);
		}
	}

	void SendToMissionPlayers(byte packet, params object[] args) {
		foreach (ShPlayer player in gameMan.svNetMan.missionPlayers) {
			player.svPlayer.SendToSelf(Channel.Reliable, packet, args);
		}
	}
}
