using UnityEngine;

/// <summary>
/// A give-way crossing. A vehicle bot facing the same way as this transform waits while any
/// vehicle is inside this object's collider.
/// </summary>
public class Junction : MonoBehaviour {
	Collider area;

	void Awake() {
		area = GetComponent<Collider>();
	}

	public bool HasTraffic() {
		Bounds bounds = area.bounds;
		// Vehicles are on the physical layer; anything else on it inside the area counts too.
		return Physics.CheckBox(bounds.center, bounds.extents, Quaternion.identity, GameMan.physicalMask);
	}
}
