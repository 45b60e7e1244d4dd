/*
 * On destroy, calls ExplosionDamage with range, damage and thrower, then runs the base destroy.
 */
using UnityEngine;

public class SvDamage : SvThrown
{
	[SerializeField]
	protected float damage;

	[SerializeField]
	protected float range;

	public override void Destroy()
	{
		ExplosionDamage(range, damage, thrower);
		base.Destroy();
	}
}
