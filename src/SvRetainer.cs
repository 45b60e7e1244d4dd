/*
 * Server-side retainer with no members beyond SvHitscan.
 */
using UnityEngine;
using UnityEngine.UI;

public class SvRetainer : SvHitscan {
}
