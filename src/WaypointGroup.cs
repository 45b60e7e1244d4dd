using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A route network for bots: the WaypointNode children of waypointT, and pools of random bots
/// spawned at its nodes around real players. This base group spawns walking bots;
/// VehicleWaypointGroup adds the vehicles they drive.
/// </summary>
[System.Serializable]
public class WaypointGroup {

	public Transform waypointT;
	// Distance at which a node, path corner or origin counts as reached.
	public float range;
	// NavMesh area mask for paths to and from the route.
	public int layerMask;
	// Chance that a spawn point of an empty sector gets a bot each time the sector is spawned.
	public float spawnRate;

	protected GameMan gameMan;
	/// <summary>
	/// Spawn points by space and sector coordinates; only the outdoor space (spaces[0]) has any.
	/// </summary>
	[System.NonSerialized] protected MultiDictionary<Transform, int, int, List<Spawn>> spawns = new MultiDictionary<Transform, int, int, List<Spawn>>();
	/// <summary>
	/// Three pools indexed by (int)SpawnType, with sizes 32, 8 and 8. Each pool index wraps modulo
	/// its size.
	/// </summary>
	protected int[] playerPoolIndex = new int[3];
	protected int[] playerPoolSize = new int[] { 32, 8, 8 };
	[System.NonSerialized] public List<ShPlayer>[] randomPlayers = new List<ShPlayer>[3];

	/// <summary>
	/// Server only: one spawn point per node, facing a neighbor and heading for it, then the pools.
	/// </summary>
	public void Initialize(GameMan gameMan) {
		this.gameMan = gameMan;
		Transform space = gameMan.spaces[0];

		foreach (WaypointNode node in waypointT.GetComponentsInChildren<WaypointNode>()) {
			WaypointNode next = node.GetRandomNeighbor();
			Vector3 position = node.t.position;
			Sector sector = gameMan.svNetMan.GetSector(space, position);
			if (!spawns.ContainsKey(space, sector.x, sector.z)) {
				spawns[space, sector.x, sector.z] = new List<Spawn>();
			}
			spawns[space, sector.x, sector.z].Add(new Spawn(position, Quaternion.LookRotation(next.t.position - position), next));
		}

		InitializeRandomEntities();
	}

	protected virtual void InitializeRandomEntities() {
		for (int i = 0; i < randomPlayers.Length; i++) {
			randomPlayers[i] = new List<ShPlayer>();
		}

		for (int typeIndex = 0; typeIndex < playerPoolSize.Length; typeIndex++) {
			for (int i = 0; i < playerPoolSize[typeIndex]; i++) {
				ShEntity spawn = gameMan.svNetMan.AddRandomSpawn(gameMan.skinPrefabs[Random.Range(0, gameMan.skinPrefabs.Length)]);
				randomPlayers[typeIndex].Add(spawn as ShPlayer);
			}
		}
	}

	public virtual void SpawnRandom(int x, int z, float policeRatio, float criminalRatio) {
		if (!spawns.ContainsKey(gameMan.spaces[0], x, z)) { return; }

		foreach (Spawn s in spawns[gameMan.spaces[0], x, z]) {
			if (Random.value < AdjustedSpawnRate(x, z, typeof(ShPlayer), 10)) {
				int attempts = 10;
				SpawnType spawnType = GetRandomType(policeRatio, criminalRatio);
				int index = (int)spawnType;
				// Looks for an inactive pool entry, as the vehicle group does; if none is found the
				// rest of this cell's spawns are skipped too.
				while (randomPlayers[index][playerPoolIndex[index]].isActiveAndEnabled) {
					if (attempts < 0) { return; }
					attempts--;
					playerPoolIndex[index] = (playerPoolIndex[index] + 1) % playerPoolSize[index];
				}
				ShPlayer player = randomPlayers[index][playerPoolIndex[index]];

				player.svPlayer.SpawnBot(s.position, s.rotation, s.nextWaypoint, null, spawnType);
			}
		}
	}

	/// <summary>
	/// spawnRate, lowered in a straight line by the entities of the given type centred in the
	/// sector: none leaves it whole, limit or more bring it to zero or below.
	/// </summary>
	protected float AdjustedSpawnRate(int x, int z, System.Type type, int limit) {
		int count = 0;
		foreach (ShEntity entity in gameMan.svNetMan.sectors[gameMan.spaces[0], x, z].centered) {
			if (type.IsInstanceOfType(entity)) {
				count++;
			}
		}
		return spawnRate * (1 - (float)count / limit);
	}

	/// <summary>
	/// Police with policeRatio, criminal with criminalRatio, citizen otherwise.
	/// </summary>
	protected SpawnType GetRandomType(float policeRatio, float criminalRatio) {
		float value = Random.value;
		if (value < policeRatio) {
			return SpawnType.Police;
		}
		if (value < policeRatio + criminalRatio) {
			return SpawnType.Criminal;
		}
		return SpawnType.Citizen;
	}
}
