/*
 * Client-side effect projectile that inherits ClThrown's destroy effect without changes.
 */
using UnityEngine;

public class ClEffect : ClThrown
{
}
