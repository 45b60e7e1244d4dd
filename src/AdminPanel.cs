using UnityEngine;

/// <summary>
/// Admin tools opened from the players menu.
/// </summary>
public class AdminPanel : MonoBehaviour {
    protected GameMan gameMan;

    public void Initialize(GameMan gameMan) {
        this.gameMan = gameMan;
    }

    public void Timescale() {
        gameMan.UI.ShowTimescaleMenu();
    }

    public void Cancel() {
        Destroy(gameObject);
    }
}
