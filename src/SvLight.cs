/*
 * Server-side light with no members beyond SvEquipable.
 */
using UnityEngine;

public class SvLight : SvEquipable {
}
