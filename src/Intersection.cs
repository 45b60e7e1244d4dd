using UnityEngine;

/// <summary>
/// A traffic-light crossing. World switches the flares' colours, and vehicle bots whose brake ray
/// hits this object's collider stop unless the light for their heading is green.
/// </summary>
public class Intersection : MonoBehaviour {
	public Light[] lonFlares;
	public Light[] latFlares;
}
