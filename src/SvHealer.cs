/*
 * Server-side healer with no members beyond SvHitscan.
 */
using UnityEngine;
using UnityEngine.UI;

public class SvHealer : SvHitscan {
}
