/*
 * Shows and edits client settings: mouse sensitivity, audio volume, four camera effect toggles and
 * a list of screen resolutions. Initialize copies the live values into the fields, and Confirm
 * writes them back, stores them in PlayerPrefs and closes through CloseSubmenu. Each screen
 * resolution gets two buttons, one built with true and one with false.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class SettingsMenu : ListMenu
{
		[SerializeField]
		protected RectTransform contentPanel;

		[SerializeField]
		private InputField sensitivityField;

		[SerializeField]
		private InputField volumeField;

		[SerializeField]
		private Toggle fogToggle;

		[SerializeField]
		private Toggle occlusionToggle;

		[SerializeField]
		private Toggle bloomToggle;

		[SerializeField]
		private Toggle sunShaftsToggle;

		public override void Initialize(GameMan gameMan, params object[] args)
		{
				base.Initialize(gameMan, args);
				this.sensitivityField.text = gameMan.sensitivity.ToString();
				// AudioListener.volume is global, so this shows the current engine volume.
				this.volumeField.text = AudioListener.volume.ToString();
				this.fogToggle.isOn = gameMan.mainCamera.fogComponent.enabled;
				this.occlusionToggle.isOn = gameMan.mainCamera.occlusionComponent.enabled;
				this.bloomToggle.isOn = gameMan.mainCamera.bloomComponent.enabled;
				this.sunShaftsToggle.isOn = gameMan.mainCamera.sunShaftsComponent.enabled;
		}

		public override void FillButtons(params object[] args)
		{
				// For example, three supported resolutions produce six buttons.
				foreach (Resolution resolution in Screen.resolutions) {
						this.CreateButton(new ResolutionInfo(this.gameMan, this.contentPanel, resolution.width, resolution.height, true));
						this.CreateButton(new ResolutionInfo(this.gameMan, this.contentPanel, resolution.width, resolution.height, false));
				}
		}

		/// <summary>
		/// Must be started with StartCoroutine; it rebuilds the list one frame after it starts
		/// rather than at once.
		/// </summary>
		public IEnumerator DelayedRefill()
		{
				yield return null;
				this.Refill();
				yield break;
		}

		public void Confirm()
		{
				float value;
				// Sensitivity is applied and saved only when the text parses.
				if (float.TryParse(this.sensitivityField.text, out value)) {
						this.gameMan.sensitivity = value;
						PlayerPrefs.SetFloat(this.gameMan.sensitivityKey, this.gameMan.sensitivity);
				}
				// As with sensitivity, text that doesn't parse under the current culture leaves
				// the old volume and the saved value untouched; no range check is made here.
				if (float.TryParse(this.volumeField.text, out value)) {
						AudioListener.volume = value;
						PlayerPrefs.SetFloat(this.gameMan.volumeKey, AudioListener.volume);
				}
				this.gameMan.mainCamera.fogComponent.enabled = this.fogToggle.isOn;
				// Each toggle is stored as 1 or 0 under the camera's key for that effect.
				PlayerPrefs.SetInt(this.gameMan.mainCamera.fogKey, System.Convert.ToInt32(this.fogToggle.isOn));
				this.gameMan.mainCamera.occlusionComponent.enabled = this.occlusionToggle.isOn;
				PlayerPrefs.SetInt(this.gameMan.mainCamera.occlusionKey, System.Convert.ToInt32(this.occlusionToggle.isOn));
				this.gameMan.mainCamera.bloomComponent.enabled = this.bloomToggle.isOn;
				PlayerPrefs.SetInt(this.gameMan.mainCamera.bloomKey, System.Convert.ToInt32(this.bloomToggle.isOn));
				this.gameMan.mainCamera.sunShaftsComponent.enabled = this.sunShaftsToggle.isOn;
				PlayerPrefs.SetInt(this.gameMan.mainCamera.sunShaftsKey, System.Convert.ToInt32(this.sunShaftsToggle.isOn));
				// Writes all the preferences set above to disk in one call.
				PlayerPrefs.Save();
				this.CloseSubmenu();
		}
}
