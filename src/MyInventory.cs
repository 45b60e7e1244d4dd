/*
 * Holds the weight label and item panel that InventoryMenu fills.
 */
using UnityEngine;
using UnityEngine.UI;

public class MyInventory : MonoBehaviour{
    public Text weightText;
    public RectTransform myInventoryPanel;
}
