/*
 * Shows a countdown as hours, minutes and seconds, refreshed about once a second, and destroys its
 * object when time runs out; Initialize sets the deadline and starts it.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Timer : MonoBehaviour
{
		[SerializeField]
		private Text timerText;

		private float timeOut;

		public void Initialize(float time)
		{
				this.timeOut = Time.time + time;
				base.StartCoroutine(this.UpdateTimer());
		}

		public IEnumerator UpdateTimer()
		{
				while (Time.time < this.timeOut) {
						// Rounds up, so 59.2 seconds left shows 00:01:00; days aren't shown, so
						// Hours wraps past 24.
						TimeSpan timeSpan = TimeSpan.FromSeconds(Mathf.CeilToInt(this.timeOut - Time.time));
						this.timerText.text = string.Format("{0:D2}:{1:D2}:{2:D2}", timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
						yield return new WaitForSeconds(1f);
				}
				UnityEngine.Object.Destroy(base.gameObject);
				yield break;
		}
}
