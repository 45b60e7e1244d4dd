/*
 * Client-side healer tool; all of its behaviour comes through ClHitscan from ClEquipable.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClHealer : ClHitscan {

}
