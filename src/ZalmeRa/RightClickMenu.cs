using UnityEngine;

namespace ZalmeRa
{
	public class RightClickMenu : MonoBehaviour
	{
		public static RightClickMenu Instance;

		/// <summary>
		/// Set while a screen is open so the right-click menu does not show.
		/// </summary>
		public bool supressMenu;

		private void Start()
		{
			Instance = this;
		}

		private void Update()
		{
			// UIManager suppresses the menu when a screen opens; it comes back once all are closed.
			if (supressMenu && Braroria.Screens.UIManager.Instance.state == Braroria.Screens.UIManager.State.None)
				supressMenu = false;
		}
	}
}
