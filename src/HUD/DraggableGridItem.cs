using UnityEngine;

namespace HUD
{
	/// <summary>
	/// An icon that can be dragged between grid slots.
	/// </summary>
	public class DraggableGridItem : MonoBehaviour
	{
		/// <summary>
		/// Which inventory an item belongs to; None is the player's own.
		/// </summary>
		public enum InventoryType
		{
			None,
			Chest,
			Furnace,
			Crafting
		}

		/// <summary>
		/// The transform the icon is moved under while it is dragged.
		/// </summary>
		public Transform draggingParent;
		[HideInInspector]
		public int gridIndex;
		[HideInInspector]
		public int groupIndex;
	}
}
