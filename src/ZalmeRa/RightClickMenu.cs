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
	}
}
