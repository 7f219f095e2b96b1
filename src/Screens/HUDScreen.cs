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
		/// Index into ItemDatabase.inventory of the held item.
		/// </summary>
		public int selectedIndex;

		private void Start()
		{
			Instance = this;
		}

		/// <summary>
		/// The held item, or null when the index is out of range or the stack is gone.
		/// </summary>
		public ItemData GetCurrentItem()
		{
			var inventory = ItemDatabase.Instance.inventory;
			if (selectedIndex < 0 || selectedIndex >= inventory.Count)
				return null;
			ItemData item = inventory[selectedIndex];
			if (item == null || item.count <= 0 || item.type == ItemType.None || item.type == ItemType.Null)
				return null;
			return item;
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
				UseOne(item);
		}

		private void UseOne(ItemData item)
		{
			if (item.visuals != null)
			{
				item.visuals.UpdateCount(-1);
			}
			else
			{
				item.count--;
				if (item.count <= 0)
					ItemDatabase.Instance.inventory.Remove(item);
			}
		}
	}
}
