using System.Collections.Generic;
using Braroria;
using Enums;

namespace Objects
{
	/// <summary>
	/// One stack of items, in the inventory, a chest slot or a template.
	/// </summary>
	[System.Serializable]
	public class ItemData
	{
		public ItemType type;
		public BlockType blockType;
		public int count;
		public int stackSize = 64;
		public ItemGroups group;
		public SuperGroups superGroup;
		public ToolType toolType;
		/// <summary>
		/// The slot this item sits in for each group grid, indexed by group value; -1 when none.
		/// </summary>
		public List<int> gridIndex = new List<int>();

		[System.NonSerialized]
		public HUD.InventoryUIItem visuals;

		public int FreeSlots => stackSize - count;

		/// <summary>
		/// Turns a bucket into a bucket of water and back; the icon follows.
		/// </summary>
		public void ChangeType(ItemType newType)
		{
			type = newType;
			if (visuals != null && visuals.icon != null)
				visuals.icon.sprite = ItemDatabase.Instance.GetIcon(this);
		}

		/// <summary>
		/// Takes amount from the stack, through its icon when it has one; an emptied stack leaves
		/// the inventory.
		/// </summary>
		public void Use(int amount)
		{
			if (visuals != null)
			{
				visuals.UpdateCount(-amount);
				return;
			}
			count -= amount;
			if (count <= 0)
				ItemDatabase.Instance.inventory.Remove(this);
		}

		/// <summary>
		/// A copy with no grid places and no visuals.
		/// </summary>
		public ItemData Clone()
		{
			ItemData copy = (ItemData)MemberwiseClone();
			copy.gridIndex = new List<int>();
			copy.visuals = null;
			return copy;
		}
	}
}
