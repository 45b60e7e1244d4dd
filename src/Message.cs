/*
 * Removes its game object after the serialized lifetime in seconds, counted from Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class Message : MonoBehaviour
{
		public Transform messageTransform;

		public Text messageText;

		[SerializeField]
		protected float lifetime;

		private void Awake()
		{
				Object.Destroy(base.gameObject, this.lifetime);
		}
}
