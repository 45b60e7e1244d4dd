/*
 * Adds colliders and a rigidbody to the shared entity. Initialize gathers mainT's colliders before
 * the base runs, because the base may Spawn. Reset pushes a hard state update on the server, and
 * SetTransform clears both velocities when asked.
 */
using UnityEngine;

public class ShPhysical : ShEntity
{
	public ClPhysical clPhysical;
	public SvPhysical svPhysical;
	[System.NonSerialized]
	public Collider[] colliders;
	public Rigidbody positionRB;

	protected virtual void GetMainColliders()
	{
		colliders = mainT.GetComponents<Collider>();
	}

	/// <summary>
	/// Needs colliders from Initialize first. Disabling the colliders also makes the body
	/// kinematic, and enabling them makes it dynamic again.
	/// </summary>
	public void SetCollidersEnabled(bool setting)
	{
		foreach (Collider col in colliders)
		{
			col.enabled = setting;
		}
		positionRB.isKinematic = !setting;
	}

	public override void Initialize()
	{
		GetMainColliders();
		base.Initialize();
	}

	public virtual byte GetStance()
	{
		return 0;
	}

	public override void Reset(Vector3 position, Quaternion rotation, ShPlace place)
	{
		base.Reset(position, rotation, place);
		if (gameMan.isServer)
		{
			svPhysical.PushStateUpdate(true);
		}
	}

	public override void SetTransform(Vector3 position, Quaternion rotation, bool zeroVelocity)
	{
		base.SetTransform(position, rotation, zeroVelocity);
		if (zeroVelocity)
		{
			positionRB.velocity = (positionRB.angularVelocity = Vector3.zero);
		}
	}
}
