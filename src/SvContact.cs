/*
 * Destroys the physical entity on any collision it receives.
 */
using UnityEngine;

public class SvContact : SvDamage
{
	protected void OnCollisionEnter()
	{
		physical.Destroy();
	}
}
