/*
 * After the base entity data, reads a Vector3 and applies it as the local scale of the entity's
 * position transform.
 */
using UnityEngine;
using UnityEngine.Networking;

public abstract class ClPortal : ClEntity
{
	public override void ClEntityData(NetworkReader reader)
	{
		base.ClEntityData(reader);
		entity.GetPositionT().localScale = reader.ReadVector3();
	}
}
