using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Heads-up display of the local player: health, the stats, the ammo of the equipped item, wanted
/// stars and the crosshairs.
/// </summary>
public class HUD : MonoBehaviour {
    [SerializeField] private Text healthText = null;
    [SerializeField] private Text[] statTexts = null; // one per stat, in stat index order
    [SerializeField] private Text ammoText = null;
    [SerializeField] private Text wantedText = null;
    [SerializeField] private RectTransform crosshairs = null;
    private ShPlayer player;

    public void Initialize(ShPlayer player) {
        this.player = player;
        UpdateHUDAll();
    }

    /// <summary>
    /// Health changes reach the client without a HUD call, so it is read every frame.
    /// </summary>
    void Update() {
        UpdateHealth();
    }

    public void Show(bool show) {
        gameObject.SetActive(show);
    }

    void UpdateHealth() {
        healthText.text = Mathf.CeilToInt(player.health).ToString();
    }

    public void UpdateStat(byte index, float value) {
        statTexts[index].text = Mathf.CeilToInt(value).ToString();
    }

    /// <summary>
    /// The stats are not redrawn: the client keeps no copy of them, each change arrives through
    /// UpdateStat.
    /// </summary>
    public void UpdateHUDAll() {
        UpdateHealth();
        UpdateHUDAmmo();
        UpdateWantedStars();
    }

    /// <summary>
    /// Items that are not usable, and an empty hand, show no ammo.
    /// </summary>
    public void UpdateHUDAmmo() {
        ShUsable usable = player.curEquipable as ShUsable;
        if (usable) {
            ammoText.text = usable.GetAmmoString();
        } else {
            ammoText.text = string.Empty;
        }
    }

    /// <summary>
    /// One star per wanted level, which the player works out from its offenses.
    /// </summary>
    public void UpdateWantedStars() {
        wantedText.text = new string('*', player.wantedLevel);
    }

    /// <summary>
    /// A factor of 1 is the resting size; recoil widens the crosshairs with the spread.
    /// </summary>
    public void ScaleCrosshairs(float factor) {
        crosshairs.localScale = new Vector3(factor, factor, 1);
    }
}
