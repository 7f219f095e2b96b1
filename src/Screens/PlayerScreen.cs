/*
 * Player screen reached through a static Instance; it is hidden at Start and shown or hidden on
 * request.
 */
using UnityEngine;

namespace Braroria.Screens
{
	public class PlayerScreen : MonoBehaviour
	{
		public static PlayerScreen Instance;

		private void Start()
		{
			Instance = this;
			gameObject.SetActive(false);
		}

		public void Show()
		{
			gameObject.SetActive(true);
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}
	}
}
