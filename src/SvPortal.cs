/*
 * Allocates 6 slots when none are given, lets the base fill its slots, then puts the portal's
 * local scale in slot 5.
 */
using UnityEngine;

public abstract class SvPortal : SvEntity
{
	public ShEntity key;

	public ShPortal other;

	public override object[] InitializeParameters(ref object[] args, bool isPlayer)
	{
		if (args == null)
		{
			args = new object[6];
		}
		base.InitializeParameters(ref args, isPlayer);
		args[5] = entity.GetPositionT().localScale;
		return args;
	}
}
