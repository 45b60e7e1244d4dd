/*
 * On client destroy, spawns the optional destroyPrefab at the entity's pose, removes that copy
 * after five seconds, then runs the base destroy.
 */
using UnityEngine;

public class ClThrown : ClPhysical
{
	[SerializeField]
	private GameObject destroyPrefab;

	public override void Destroy()
	{
		if (destroyPrefab)
		{
			Object.Destroy(Object.Instantiate(destroyPrefab, entity.GetPosition(), entity.GetRotation()), 5f);
		}
		base.Destroy();
	}
}
