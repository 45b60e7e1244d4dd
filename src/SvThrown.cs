/*
 * Holds the launching player and the launch speed that ShThrown.Spawn applies.
 */
using System;
using UnityEngine;

public class SvThrown : SvPhysical
{
	[NonSerialized]
	public ShPlayer thrower;

	public float velocity;
}
