/*
 * Handles a click on one inventory tab: unless the tab matches the static last-clicked index that
 * all tabs share, it makes the screen show its items and marks itself selected.
 */
using UnityEngine;
using UnityEngine.UI;
namespace Braroria
{
	public class InventoryTabUI : MonoBehaviour
	{
		public Image tabBacking;
		public Image icon;
		public TransitionalObject transition;

		[HideInInspector]
		public int tabIndex;

		private static int lastClickedTab = -1;

		public void ClickedTab()
		{
			if(this.tabIndex == lastClickedTab) return;
			
			Braroria.Screens.InventoryScreen.Instance.ClickedTab(this.tabIndex);
			this.tabBacking.overrideSprite = Braroria.Screens.InventoryScreen.Instance.selectedTabSprite;
			this.transition.TriggerTransition();
			lastClickedTab = this.tabIndex;
		}
	}
}
