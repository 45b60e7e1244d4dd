using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Asks for an amount of items; InventoryMenu reads the field and wires the okay button.
/// </summary>
public class AmountPanel : MonoBehaviour {
    public InputField inputField;
    public Button okayButton;
}
