/*
 * Client-side retainer tool with no members of its own beyond what ClHitscan provides.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClRetainer : ClHitscan {
}
