using UnityEngine;

namespace HUD
{
	/// <summary>
	/// A grid slot an inventory icon can sit in.
	/// </summary>
	public class DropGridItem : MonoBehaviour
	{
		public int groupIndex;
		public int gridIndex;
		[HideInInspector]
		public InventoryUIItem attachedChild;

		public void AttachChild(InventoryUIItem child)
		{
			attachedChild = child;
			child.gridIndex = gridIndex;
		}

		/// <summary>
		/// Moves everything under this slot to newParent, leaving the slot empty.
		/// </summary>
		public void DetachChild(Transform newParent)
		{
			while (transform.childCount > 0)
				transform.GetChild(0).SetParent(newParent);
			attachedChild = null;
		}
	}
}
