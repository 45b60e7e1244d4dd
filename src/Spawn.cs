using UnityEngine;

/// <summary>
/// A spawn point of a waypoint group: where a random bot appears, which way it faces, and the
/// node it heads for first.
/// </summary>
public class Spawn {
	public Vector3 position;
	public Quaternion rotation;
	public WaypointNode nextWaypoint;

	public Spawn(Vector3 position, Quaternion rotation, WaypointNode nextWaypoint) {
		this.position = position;
		this.rotation = rotation;
		this.nextWaypoint = nextWaypoint;
	}
}
