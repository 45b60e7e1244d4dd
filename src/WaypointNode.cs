using UnityEngine;

/// <summary>
/// A node of a waypoint route. Bots go on to one of its neighbors at random, so every node needs
/// at least one.
/// </summary>
public class WaypointNode : MonoBehaviour {
	public WaypointNode[] neighbors;
	[System.NonSerialized]
	public Transform t;

	void Awake() {
		t = transform;
	}

	public WaypointNode GetRandomNeighbor() {
		return neighbors[Random.Range(0, neighbors.Length)];
	}
}
