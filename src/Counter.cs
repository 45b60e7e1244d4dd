using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// On-screen mission count, e.g. the players left in a battle royale.
/// </summary>
public class Counter : MonoBehaviour {
    [SerializeField] private Text counterText = null;

    public void UpdateCount(short count) {
        counterText.text = count.ToString();
    }
}
