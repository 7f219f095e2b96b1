using System.Collections.Generic;
using Braroria.Screens;
using Enums;
using HUD;
using Objects;
using UnityEngine;

namespace Braroria
{
	/// <summary>
	/// The player's items, the templates new items are made from, and the icons and texts of
	/// item groups.
	/// </summary>
	public class ItemDatabase : MonoBehaviour
	{
		public static ItemDatabase Instance;

		public List<ItemData> inventory = new List<ItemData>();
		/// <summary>
		/// How a new item of a type (and block type) is made: group, super group, stack size, tool.
		/// </summary>
		public ItemData[] itemTemplates = new ItemData[0];
		/// <summary>
		/// Indexed by (int)ItemGroups.
		/// </summary>
		public string[] groupDescriptions = new string[0];
		public Sprite[] groupIcons = new Sprite[0];
		/// <summary>
		/// Indexed by (int)SuperGroups.
		/// </summary>
		public Sprite[] superGroupIcons = new Sprite[0];
		/// <summary>
		/// Optional, indexed by (int)ItemType; items without one show their group icon.
		/// </summary>
		public Sprite[] itemIcons = new Sprite[0];
		public Item pickUpPrefab;

		/// <summary>
		/// Horizontal scatter of a pickup spawned with addExplodeForce.
		/// </summary>
		private const float ExplodeScatter = 0.4f;

		private void Start()
		{
			Instance = this;
		}

		/// <summary>
		/// Stores count items: first topping up stacks of the same type and block type, the rest
		/// as new stacks. With refreshScreen the open inventory grid is rebuilt when a new stack
		/// was made. Returns true when a new stack was made.
		/// </summary>
		public bool GetItem(DraggableGridItem.InventoryType inventoryType, ItemType type, BlockType subType, int count, bool refreshScreen)
		{
			if (type == ItemType.None || type == ItemType.Null || count <= 0)
				return false;

			for (int i = 0; i < inventory.Count && count > 0; i++)
			{
				ItemData item = inventory[i];
				if (item != null && item.type == type && item.blockType == subType && item.FreeSlots > 0)
				{
					int amount = Mathf.Min(item.FreeSlots, count);
					item.count += amount;
					count -= amount;
					if (item.visuals != null)
						item.visuals.UpdateCountLabel(item.count);
				}
			}

			bool newStack = false;
			while (count > 0)
			{
				ItemData item = NewItem(type, subType);
				item.count = Mathf.Min(Mathf.Max(1, item.stackSize), count);
				count -= item.count;
				inventory.Add(item);
				newStack = true;
			}

			// The inventory grid is shown with every open screen except Options.
			if (newStack && refreshScreen && UIManager.Instance.state != UIManager.State.None && UIManager.Instance.state != UIManager.State.Options)
				InventoryScreen.Instance.Show();

			return newStack;
		}

		/// <summary>
		/// An empty item of this type made from its template; a block without a template takes its
		/// group from the block database.
		/// </summary>
		private ItemData NewItem(ItemType type, BlockType subType)
		{
			ItemData template = null;
			for (int i = 0; i < itemTemplates.Length; i++)
			{
				if (itemTemplates[i] == null || itemTemplates[i].type != type)
					continue;
				if (itemTemplates[i].blockType == subType)
				{
					template = itemTemplates[i];
					break;
				}
				if (template == null && type != ItemType.Block)
					template = itemTemplates[i];
			}

			ItemData item;
			if (template != null)
			{
				item = template.Clone();
			}
			else
			{
				item = new ItemData();
				item.type = type;
				if (type == ItemType.Block)
				{
					item.group = BlockDatabase.Instance.GetBlock(subType).groupType;
					item.superGroup = SuperGroups.Blocks;
				}
				else
				{
					item.superGroup = SuperGroups.Items;
				}
			}
			item.blockType = subType;
			item.count = 0;
			return item;
		}

		/// <summary>
		/// The lowest slot of a group grid that no inventory item holds.
		/// </summary>
		public int GetFreeVisualIndex(int groupIndex)
		{
			for (int index = 0; ; index++)
			{
				bool used = false;
				for (int i = 0; i < inventory.Count; i++)
				{
					if (inventory[i] != null && inventory[i].gridIndex.Count > groupIndex && inventory[i].gridIndex[groupIndex] == index)
					{
						used = true;
						break;
					}
				}
				if (!used)
					return index;
			}
		}

		/// <summary>
		/// Puts a pickup into the world; with addExplodeForce it lands a little to one side.
		/// </summary>
		public Item SpawnPickUp(ItemType type, BlockType subType, int count, Vector3 position, bool addExplodeForce)
		{
			GameObject newObject = Instantiate(pickUpPrefab.gameObject);
			if (addExplodeForce)
				position += new Vector3(Random.Range(-ExplodeScatter, ExplodeScatter), 0, Random.Range(-ExplodeScatter, ExplodeScatter));
			newObject.transform.position = position;

			Item item = newObject.GetComponent<Item>();
			item.type = type;
			item.subType = subType;
			item.count = count;
			return item;
		}

		/// <summary>
		/// The item's own icon when there is one, else its group's.
		/// </summary>
		public Sprite GetIcon(ItemData data)
		{
			int typeIndex = (int)data.type;
			if (itemIcons != null && typeIndex < itemIcons.Length && itemIcons[typeIndex] != null)
				return itemIcons[typeIndex];
			int groupIndex = (int)data.group;
			if (groupIcons != null && groupIndex < groupIcons.Length)
				return groupIcons[groupIndex];
			return null;
		}
	}
}
