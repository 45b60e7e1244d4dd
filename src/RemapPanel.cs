/*
 * Waits for the next key press, binds it to the given KeyInput, refreshes the controls menu and
 * closes. Initialize must run before the first frame, because Start launches polling that uses
 * keyInput and the shared key list.
 */
using System;
using System.Collections;
using UnityEngine;

public class RemapPanel : MonoBehaviour
{
		private static KeyCode[] validKeyCodes;

		private ControlsMenu controlsMenu;

		private KeyInput keyInput;

		public void Cancel()
		{
				UnityEngine.Object.Destroy(base.gameObject);
		}

		private void Start()
		{
				base.StartCoroutine(this.GetInput());
		}

		public void Initialize(ControlsMenu controlsMenu, KeyInput keyInput)
		{
				this.controlsMenu = controlsMenu;
				this.keyInput = keyInput;
				if (RemapPanel.validKeyCodes == null) {
						// Filled on first use and shared by all panels; it holds every KeyCode
						// value.
						RemapPanel.validKeyCodes = (KeyCode[])Enum.GetValues(typeof(KeyCode));
				}
		}

		private IEnumerator GetInput()
		{
				while (true) {
						foreach (KeyCode keyCode in RemapPanel.validKeyCodes) {
								// Mouse0 never binds, so a left click, such as one on the Cancel
								// button, is not taken as the new key.
								if (Input.GetKeyDown(keyCode) && keyCode != KeyCode.Mouse0) {
										this.keyInput.SetKey(keyCode);
										this.controlsMenu.Refill();
										// Destroy takes effect at the end of the frame, so any
										// other keys pressed in the same frame are still passed to
										// SetKey in enum order.
										this.Cancel();
								}
						}
						yield return null;
				}
		}
}
