/*
 * Server-side equipable with no members beyond SvItem.
 */
using UnityEngine;

public class SvEquipable : SvItem {

}
