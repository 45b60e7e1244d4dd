/*
 * Allocates 7 slots when none are given, so SvPortal skips its own allocation, and places
 * interiorIndex in slot 6, after the scale.
 */
using System;
using UnityEngine;

public class SvPlace : SvPortal
{
	[NonSerialized]
	public byte interiorIndex;

	public override object[] InitializeParameters(ref object[] args, bool isPlayer)
	{
		if (args == null)
		{
			args = new object[7];
		}
		base.InitializeParameters(ref args, isPlayer);
		args[6] = interiorIndex;
		return args;
	}
}
