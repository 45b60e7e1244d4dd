/*
 * Declares two empty abstract layers, ClUsable over ClEquipable and ClHitscan over ClUsable, that
 * the client tools derive from.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class ClUsable : ClEquipable {

}

public abstract class ClHitscan : ClUsable {

}
