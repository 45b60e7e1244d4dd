/*
 * Shared data for equipable items: a link to the client part, a grip, a needItem flag and a move
 * speed that defaults to 1.
 */
using UnityEngine;
using UnityEngine.Networking;

public class ShEquipable : ShItem {

    public ClEquipable clEquipable; 

    public bool needItem;
    public Grip grip;
    public float moveSpeed = 1.0f;
}
