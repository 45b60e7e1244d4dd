/*
 * Shared effect projectile that adds only a SplashEffect method to ShThrown.
 */
using UnityEngine;

public class ShEffect : ShThrown
{
	public void SplashEffect()
	{
	}
}
