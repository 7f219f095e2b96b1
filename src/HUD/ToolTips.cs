/*
 * Tooltip panel reached through a static Instance; Start hides it, and Show sets the label text
 * before showing the panel.
 */
using UnityEngine;
using UnityEngine.UI;

namespace HUD
{
	public class ToolTips : MonoBehaviour
	{
		public static ToolTips Instance;

		public Text label;

		private void Start()
		{
			Instance = this;
			gameObject.SetActive(false);
		}

		public void Show(string text)
		{
			label.text = text;
			gameObject.SetActive(true);
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}
	}
}
