/*
 * Shared enterable place whose interior transform becomes the parent of entities inside.
 */
using UnityEngine;

public class ShPlace : ShPortal
{
	public ClPlace clPlace;

	public SvPlace svPlace;

	public Transform interior;
}
