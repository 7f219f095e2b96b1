/*
 * Options screen reached through a static Instance; Open first switches UIManager to the Options
 * state, then shows the panel.
 */
using UnityEngine;

namespace Braroria.Screens
{
	public class OptionsScreen : MonoBehaviour
	{
		public static OptionsScreen Instance;

		private void Start()
		{
			Instance = this;
			gameObject.SetActive(false);
		}

		public void Open()
		{
			UIManager.Instance.OpenGUI(UIManager.State.Options);
			gameObject.SetActive(true);
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}
	}
}
