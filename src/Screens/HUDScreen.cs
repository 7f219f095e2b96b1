using Enums;
using Objects;
using UnityEngine;

namespace Braroria.Screens
{
	/// <summary>
	/// The in-game HUD: which inventory item is held, and placing its block.
	/// </summary>
	public class HUDScreen : MonoBehaviour
	{
		public static HUDScreen Instance;

		/// <summary>
		/// Index into ItemDatabase.inventory of the item held at start.
		/// </summary>
		public int selectedIndex;

		private ItemData held;

		private void Start()
		{
			Instance = this;
			Select(selectedIndex);
		}

		/// <summary>
		/// Holds inventory item index; the same stack stays held when others come and go.
		/// </summary>
		public void Select(int index)
		{
			selectedIndex = index;
			var inventory = ItemDatabase.Instance.inventory;
			held = index >= 0 && index < inventory.Count ? inventory[index] : null;
		}

		/// <summary>
		/// The held item, or null when nothing is held or the stack is gone.
		/// </summary>
		public ItemData GetCurrentItem()
		{
			if (held == null || held.count <= 0 || held.type == ItemType.None || held.type == ItemType.Null || !ItemDatabase.Instance.inventory.Contains(held))
				return null;
			return held;
		}

		/// <summary>
		/// Places the held item's block and uses one. A bucket of water places water (or is
		/// emptied into the water it is aimed at) and becomes a bucket.
		/// </summary>
		public void PlaceBlock(BlockInfo blockInfo)
		{
			ItemData item = GetCurrentItem();
			if (item == null)
				return;

			if (item.type == ItemType.BucketOfWater)
			{
				bool holdsWater = blockInfo.GetBlock().eventType == BlockEventType.Water;
				if (Block.PlaceBlock(blockInfo, BlockType.PlayerPlacedWater) || holdsWater)
					item.ChangeType(ItemType.Bucket);
				return;
			}

			if (item.type != ItemType.Block)
				return;

			if (Block.PlaceBlock(blockInfo, item.blockType))
				item.Use(1);
		}
	}
}
