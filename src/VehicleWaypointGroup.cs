/*
 * Pooled random traffic for a waypoint group: at initialisation, vehicles for each of the three
 * spawn types are created up front from that type's prefab array. SpawnRandom then reuses inactive
 * pool entries. For each spawn point in a grid cell that passes the rate roll, it picks a type,
 * finds a free vehicle and a free driver, checks the vehicle's bounds for overlaps, and spawns the
 * vehicle with a bot driving it.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable] public class PrefabArray { public GameObject[] prefabArray; }

[System.Serializable]
public class VehicleWaypointGroup : WaypointGroup {

	public PrefabArray[] vehiclePrefabs;
	protected int[] vehiclePoolIndex = new int[3];
	/// <summary>
	/// Pool sizes per spawn-type index; SpawnRandom's wrap-around uses these same sizes.
	/// </summary>
	protected int[] vehiclePoolSize = new int[] { 32, 8, 8 };
	[System.NonSerialized] public List<ShVehicle>[] randomVehicles = new List<ShVehicle>[3];

	protected override void InitializeRandomEntities() {
		base.InitializeRandomEntities();

		for (int i = 0; i < randomVehicles.Length; i++) {
			randomVehicles[i] = new List<ShVehicle>();
		}

		for (int typeIndex = 0; typeIndex < playerPoolSize.Length; typeIndex++) {
			for (int i = 0; i < vehiclePoolSize[typeIndex]; i++) {
				// Each pooled vehicle is a random prefab from its type's array, registered as a
				// random spawn.
				ShEntity spawn = gameMan.svNetMan.AddRandomSpawn(vehiclePrefabs[typeIndex].prefabArray[Random.Range(0, vehiclePrefabs[typeIndex].prefabArray.Length)]);
				randomVehicles[typeIndex].Add(spawn as ShVehicle);
			}
		}
	}

	public override void SpawnRandom(int x, int z, float policeRatio, float criminalRatio) {
		if (!spawns.ContainsKey(gameMan.spaces[0], x, z)) { return; }

		foreach (Spawn s in spawns[gameMan.spaces[0], x, z]) {
			if (Random.value < AdjustedSpawnRate(x, z, typeof(ShVehicle),10)) {
				int attempts = 10;
				SpawnType spawnType = GetRandomType(policeRatio, criminalRatio);
				int index = (int)spawnType;
				// Advances round-robin past active vehicles, wrapping modulo the pool size (31 to
				// 0 in a pool of 32). After 11 advances it gives up and leaves the whole cell.
				while (randomVehicles[index][vehiclePoolIndex[index]].isActiveAndEnabled) {
					if (attempts < 0) { return; }
					attempts--;
					vehiclePoolIndex[index] = (vehiclePoolIndex[index] + 1) % vehiclePoolSize[index];
				}
				ShVehicle vehicle = randomVehicles[index][vehiclePoolIndex[index]];

				Bounds bounds = vehicle.svVehicle.meshFilter.mesh.bounds;
				// Only the physical layer counts. Any overlap with the vehicle's mesh bounds at the
				// spawn pose skips the rest of this cell.
				if (Physics.CheckBox(s.position + bounds.center, bounds.extents, s.rotation, GameMan.physicalMask)) {
					return;
				}

				attempts = 10;
				// The driver comes from the same type index in the player pool, with the same
				// bounded search.
				while (randomPlayers[index][playerPoolIndex[index]].isActiveAndEnabled) {
					if (attempts < 0) { return; }
					attempts--;
					playerPoolIndex[index] = (playerPoolIndex[index] + 1) % playerPoolSize[index];
				}
				ShPlayer player = randomPlayers[index][playerPoolIndex[index]];

				vehicle.Spawn(s.position, s.rotation, null);
				player.svPlayer.SpawnBot(s.position, s.rotation, s.nextWaypoint, vehicle, spawnType);
			}
		}
	}
}
