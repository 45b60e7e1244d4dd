/*
 * Shared base for portals, with a spawn point and server link.
 */
using UnityEngine;

public abstract class ShPortal : ShEntity
{
	public SvPortal svPortal;

	public Transform spawnPoint;
}
