/*
 * Shared exit portal type that adds nothing to ShPortal.
 */
using UnityEngine;

public class ShExit : ShPortal
{
}
