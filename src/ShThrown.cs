/*
 * On server spawn, launches the rigidbody along its forward at svThrown.velocity, after Reset has
 * zeroed its velocities.
 */
using UnityEngine;

public class ShThrown : ShPhysical
{
	public SvThrown svThrown;

	public override void Spawn(Vector3 position, Quaternion rotation, ShPlace place)
	{
		base.Spawn(position, rotation, place);
		if (gameMan.isServer)
		{
			positionRB.velocity = GetPositionT().forward * svThrown.velocity;
		}
	}
}
