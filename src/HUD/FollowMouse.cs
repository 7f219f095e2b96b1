using Braroria.Screens;
using UnityEngine;

namespace HUD
{
	/// <summary>
	/// Holds the icon being dragged.
	/// </summary>
	public class FollowMouse : MonoBehaviour
	{
		public static FollowMouse Instance;

		[HideInInspector]
		public InventoryUIItem following;

		private void Start()
		{
			Instance = this;
		}

		/// <summary>
		/// Lets go of the dragged icon; with returnToSlot it goes back into the slot it came from.
		/// </summary>
		public void StopFollowing(bool returnToSlot)
		{
			if (following != null && returnToSlot)
			{
				var slots = InventoryScreen.Instance.currentItemSlots;
				if (following.gridIndex >= 0 && following.gridIndex < slots.Count)
				{
					following.transform.SetParent(slots[following.gridIndex].transform);
					slots[following.gridIndex].AttachChild(following);
				}
			}
			following = null;
		}
	}
}
