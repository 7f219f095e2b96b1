using Braroria;
using Objects;
using UnityEngine;
using UnityEngine.UI;

namespace HUD
{
	/// <summary>
	/// The icon of one inventory stack.
	/// </summary>
	public class InventoryUIItem : DraggableGridItem
	{
		public ItemData data;
		[HideInInspector]
		public int inventoryIndex;
		public Image icon;
		public Text countLabel;

		public void Reset(int gridIndex, int inventoryIndex, int groupIndex)
		{
			ItemData previous = data;
			this.gridIndex = gridIndex;
			this.inventoryIndex = inventoryIndex;
			this.groupIndex = groupIndex;
			data = ItemDatabase.Instance.inventory[inventoryIndex];
			// A pooled icon handed to another item no longer stands for its previous one.
			if (previous != null && previous != data && previous.visuals == this)
				previous.visuals = null;
			if (icon != null)
				icon.sprite = ItemDatabase.Instance.GetIcon(data);
		}

		public void UpdateCountLabel(int count)
		{
			if (countLabel != null)
				countLabel.text = count.ToString();
		}

		/// <summary>
		/// Adds delta to the stack; an emptied stack leaves the inventory and its icon is destroyed.
		/// </summary>
		public void UpdateCount(int delta)
		{
			data.count += delta;
			UpdateCountLabel(data.count);
			if (data.count <= 0)
			{
				ItemDatabase.Instance.inventory.Remove(data);
				data.visuals = null;
				Destroy(gameObject);
			}
		}

		/// <summary>
		/// Moves what fits of other's stack onto this one; true when something moved.
		/// </summary>
		public bool CombineObjects(InventoryUIItem other)
		{
			if (other == null || other == this || data == null || other.data == null)
				return false;
			if (data.type != other.data.type || data.blockType != other.data.blockType)
				return false;

			int amount = Mathf.Min(data.FreeSlots, other.data.count);
			if (amount <= 0)
				return false;

			UpdateCount(amount);
			other.UpdateCount(-amount);
			return true;
		}
	}
}
