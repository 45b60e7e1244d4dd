/*
 * On destroy, applies effectIndex over radius, then runs the base destroy.
 */
using UnityEngine;

public class SvEffect : SvThrown
{
	public byte effectIndex;

	public float radius;

	public override void Destroy()
	{
		EffectRadius(effectIndex, radius);
		base.Destroy();
	}
}
