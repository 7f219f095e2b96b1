using Braroria.GameItems;
using Enums;
using HUD;
using Objects;
using UnityEngine;

namespace Braroria.Screens
{
	/// <summary>
	/// The open chest's slots. Edits stay here until ChestManager.SaveCurrentChest copies them
	/// back into the chest.
	/// </summary>
	public class ChestScreen : MonoBehaviour
	{
		public static ChestScreen Instance;

		[HideInInspector]
		public ItemData[] slots = new ItemData[0];

		private void Start()
		{
			Instance = this;
			gameObject.SetActive(false);
		}

		public void Show(ChestData data)
		{
			slots = new ItemData[data.contents.Length];
			for (int i = 0; i < slots.Length; i++)
				slots[i] = data.contents[i].Clone();
			gameObject.SetActive(true);
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}

		/// <summary>
		/// Moves inventory item inventoryIndex into the first empty slot, as dropping it there
		/// would. Returns the slot, or -1 when nothing moved.
		/// </summary>
		public int StoreItem(int inventoryIndex)
		{
			var inventory = ItemDatabase.Instance.inventory;
			if (inventoryIndex < 0 || inventoryIndex >= inventory.Count)
				return -1;
			ItemData item = inventory[inventoryIndex];
			if (item == null || item.count <= 0 || item.type == ItemType.None || item.type == ItemType.Null)
				return -1;

			for (int i = 0; i < slots.Length; i++)
			{
				if (slots[i].type != ItemType.Null)
					continue;

				slots[i] = item.Clone();
				item.Use(item.count);
				return i;
			}
			return -1;
		}

		/// <summary>
		/// Moves the stack in slot back into the inventory, as dragging it out would. Returns true
		/// when something moved.
		/// </summary>
		public bool TakeItem(int slot)
		{
			if (slot < 0 || slot >= slots.Length || slots[slot].type == ItemType.Null)
				return false;

			ItemData item = slots[slot];
			slots[slot] = ChestData.EmptySlot();
			ItemDatabase.Instance.GetItem(DraggableGridItem.InventoryType.Chest, item.type, item.blockType, item.count, true);
			return true;
		}
	}
}
