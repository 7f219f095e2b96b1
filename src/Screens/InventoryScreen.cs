/*
 * Builds and refreshes the inventory screen from ItemDatabase.Instance.inventory. Show fades the
 * screen in, InitialiseTabs makes one tab per distinct super group after a leading None tab, and
 * ClickedTab rebuilds the list for one tab. ClickedTab hides every pooled heading, slot row and
 * item icon, works out which item groups to show, then for each group reuses or makes a heading,
 * slot rows through GenerateItemSlots and icons through CreateItemIcon. Pooled objects count as
 * free when inactive, and currentItemSlots is refilled for each group in turn. StoreCraftedItem,
 * CombineExcessItems and PickUpItem handle items arriving from crafting or the world.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Objects;
using HUD;
using Enums;
namespace Braroria.Screens
{
	public class InventoryScreen : MonoBehaviour
	{
		#region Public

		/// <summary>
		/// Set in Start to the component's own transform and hides the inherited member, so it
		/// stays null until Start has run.
		/// </summary>
		[HideInInspector]
		public Transform transform;
		/// <summary>
		/// Assigned in Start; InventoryTabUI and the other callers reach the screen only through
		/// this field.
		/// </summary>
		public static InventoryScreen Instance;

		/// ------------ EDITOR SET ---------- ///

		public TransitionGroup mainTransition;
		public InventoryTabUI inventoryTabPrefab;
		public InventoryGroupHeading groupHeadingPrefab;
		public DropGridItem emptyItemSlotPrefab;
		public GameObject inventoryItemPrefab;
		public ScrollRect scrollView;
		public RectTransform tabParent;
		public RectTransform itemGroupsLayout;
		public Transform objectPoolTransform;
		/// <summary>
		/// Gap added after each tab; a tab's x position is (selected sprite texture width +
		/// tabSpacing) times its index.
		/// </summary>
		public float tabSpacing;
		public Sprite selectedTabSprite;
		public Sprite unselectedTabSprite;
		public CanvasGroup fadingLayer;
		public TransitionalObject fadingLayerTransition;
		public Transform dragginParent;

		/// ------------ RUNTIME VARIABLES ---------- ///

		[HideInInspector]
		public List<DropGridItem> currentItemSlots = new List<DropGridItem>();
		[HideInInspector]
		public List<InventoryTabUI> tabElements = new List<InventoryTabUI>();

		/// <summary>
		/// Pool of item icons, which may hold null entries; an inactive icon is reused before a new
		/// one is made.
		/// </summary>
		[HideInInspector]
		public List<InventoryUIItem> inventoryItems = new List<InventoryUIItem>();

		/// <summary>
		/// These defaults are replaced in Start by the prefabs' heights and feed the content height
		/// set at the end of ClickedTab.
		/// </summary>
		[HideInInspector]
		public float headingHeight = 50f;
		[HideInInspector]
		public float itemSlotHeight = 106f;

		#endregion

		#region Private

		/// ------------ RUNTIME VARIABLES ---------- ///

		private List<SuperGroups> superGroups = new List<SuperGroups>();
		/// <summary>
		/// Heading pool, reused in order; a heading counts as free when inactive.
		/// </summary>
		private List<InventoryGroupHeading> groupHeadings = new List<InventoryGroupHeading>();

		/// <summary>
		/// Slot row pool; every row is deactivated at the start of ClickedTab and reused when
		/// inactive.
		/// </summary>
		private List<GameObject> itemSlotRows = new List<GameObject>();

		/// <summary>
		/// Slots per new row, and the number of rows each group gets before its items are placed.
		/// </summary>
		public int itemSlotColumnCount = 9;
		public int itemSlotMinRows = 2;

		/// <summary>
		/// Tab whose items are shown; -1 until the first Show.
		/// </summary>
		private int previousTabIndex = -1;

		#endregion

		/// <summary>
		/// Initial start up function
		/// </summary>
		private void Start()
		{
			// Start hides the screen at its end, so everything that needs Instance, the cached
			// transform or the prefab heights is set before that.
			Instance = this;
			this.transform = base.transform;
			this.headingHeight = ((RectTransform)this.groupHeadingPrefab.transform).sizeDelta.y;
			this.itemSlotHeight = ((RectTransform)this.emptyItemSlotPrefab.gameObject.transform).sizeDelta.y;
			// The screen starts hidden until Show is called.
			base.gameObject.SetActive(false);
		}

		/// <summary>
		/// Hide this screen by fading it out.
		/// </summary>
		public void Hide()
		{
			this.mainTransition.TriggerGroupFadeOut();
			// Tooltips are hidden too so none stays over the faded screen.
			ToolTips.Instance.Hide();
		}


		/// <summary>
		/// Show this screen by fading it in.
		/// </summary>
		public void Show()
		{
			// The fade starts before the tabs and the list are rebuilt.
			mainTransition.TriggerGroupTransition();
			InitialiseTabs();
			// On the first Show no tab has been chosen yet, and the chosen tab may have gone with
			// its super group, so tab 0 is clicked through the tab component to give it the
			// selected sprite and transition.
			if(previousTabIndex == -1 || previousTabIndex >= superGroups.Count)
			{
				if(previousTabIndex == -1)
					previousTabIndex = 0;
				tabElements[0].ClickedTab();
			}
			// Runs on every Show, so the list is rebuilt from the current inventory even when the
			// tab is unchanged.
			ClickedTab(previousTabIndex);
		}


		/// <summary>
		/// If the close button gets clicked then tell the UIManager to close this UI.
		/// </summary>
		public void ClickedCloseButton()
		{
			UIManager.Instance.CloseGUI();
		}


		/// <summary>
		/// Initialises the tab elements.
		/// </summary>
		private void InitialiseTabs()
		{
			// Tab 0 is always the None super group, so the list of tabs always has at least one
			// entry.
			this.superGroups.Clear();
			this.superGroups.Add(SuperGroups.None);

			GameObject newInstance;
			// Adds each distinct super group in inventory order, skipping null entries; for super
			// groups [Tools, None, Blocks, Tools] the list becomes [None, Tools, Blocks], giving
			// three tabs.
			for(int i = 0; i < ItemDatabase.Instance.inventory.Count; i++)
			{
				if(ItemDatabase.Instance.inventory[i] != null && !superGroups.Contains(ItemDatabase.Instance.inventory[i].superGroup))
				{
					this.superGroups.Add(ItemDatabase.Instance.inventory[i].superGroup);
				}
			}

			for(int i = 0; i < superGroups.Count; i++)
			{
				InventoryTabUI tab;
				// Tabs already made are reused by index, and only missing ones are made.
				if(i < tabElements.Count)
				{
					tab = tabElements[i];
					tabElements[i].gameObject.SetActive(true);
				}
				else
				{
					newInstance = Instantiate(inventoryTabPrefab.gameObject);
					newInstance.transform.SetParent(tabParent);
					// Example: with a 64-pixel texture and a spacing of 4, tab 2 sits at x = 136.
					newInstance.transform.localPosition = new Vector3((selectedTabSprite.texture.width + tabSpacing) * i, 0, 0);
					newInstance.transform.localScale = Vector3.one;
					newInstance.name = "Item Row " + (i + 1);
					tab = newInstance.GetComponent<InventoryTabUI>();
					tabElements.Add(tab);
				}

				tab.tabIndex = i;
				// Icons are looked up by the super group's enum value; the icon is hidden when
				// none is set.
				if(ItemDatabase.Instance.superGroupIcons[(int)superGroups[i]] != null)
				{
					tab.icon.sprite = ItemDatabase.Instance.superGroupIcons[(int)superGroups[i]];
					tab.icon.gameObject.SetActive(true);
				}
				else
				{
					tab.icon.gameObject.SetActive(false);
				}
			}

			// Surplus tabs are kept for later reuse but hidden.
			for(int i = superGroups.Count; i < tabElements.Count; i++)
			{
				tabElements[i].gameObject.SetActive(false);
			}
		}


		/// <summary>
		/// Actions to perform when a tab gets clicked: repopulates the inventory list with the items of that tab.
		/// </summary>
		/// <param name="index">Index.</param>
		public void ClickedTab(int index)
		{
			// The scroll view is off while the content is rebuilt and is turned back on before its
			// size and position are set.
			scrollView.enabled = false;
			if(FollowMouse.Instance != null)
				FollowMouse.Instance.StopFollowing(false);

			// Any item waiting in the crafting output is destroyed before the list is rebuilt.
			if(Crafting.Instance.outputItem != null)
				Destroy(Crafting.Instance.outputItem.gameObject);

			// Only a different earlier tab is faded out and given the unselected sprite; clicking
			// the same index leaves its look unchanged.
			if(previousTabIndex != -1 && previousTabIndex != index)
			{
				tabElements[previousTabIndex].transition.TriggerFadeOut();
				tabElements[previousTabIndex].tabBacking.overrideSprite = unselectedTabSprite;
			}
			previousTabIndex = index;

			for(int i = 0; i < groupHeadings.Count; i++)
			{
				groupHeadings[i].gameObject.SetActive(false);
			}

			for(int i = 0; i < itemSlotRows.Count; i++)
			{
				itemSlotRows[i].gameObject.SetActive(false);
			}

			// Icons go back to the pool object while hidden, so only icons placed below end up in
			// slots again.
			for(int i = 0; i < inventoryItems.Count; i++)
			{
				if(inventoryItems[i] != null)
				{
					inventoryItems[i].gameObject.SetActive(false);
					inventoryItems[i].transform.SetParent(objectPoolTransform);
				}
			}

			List<ItemGroups> groupIndices = new List<ItemGroups>();
			// Tab 0 shows all items under one None group; another tab shows each distinct item
			// group from its super group. A negative index leaves the list empty, and None is
			// added below.
			if(index == 0)
			{
				groupIndices.Add(ItemGroups.None);
			}
			else if(index > 0)
			{
				for(int i = 0; i < ItemDatabase.Instance.inventory.Count; i++)
				{
					if(ItemDatabase.Instance.inventory[i] != null && superGroups[index] == ItemDatabase.Instance.inventory[i].superGroup && !groupIndices.Contains(ItemDatabase.Instance.inventory[i].group))
					{
						groupIndices.Add(ItemDatabase.Instance.inventory[i].group);
					}
				}
			}

			//Remove empty groups from being shown
			bool[] containsItems = new bool[groupIndices.Count];
			for(int j = 0; j < groupIndices.Count; j++)
			{
				for(int i = 0; i < ItemDatabase.Instance.inventory.Count; i++)
				{
					if(ItemDatabase.Instance.inventory[i] != null && ItemDatabase.Instance.inventory[i].type != ItemType.None)
					{
						// A real group is kept if any item of a type other than None belongs to
						// it; the None group is kept if any such item exists at all.
						if(ItemDatabase.Instance.inventory[i].group == groupIndices[j] ||
							groupIndices[j] == ItemGroups.None)
						{
							containsItems[j] = true;
							break;
						}
					}
				}
			}
			int k = 0;
			for(int i = 0; i < containsItems.Length; i++)
			{
				if(!containsItems[i])
				{
					// Each removal shifts later entries left, so i - k is the entry's current
					// position; for flags [true, false, false, true] it removes at 1, then at 2 -
					// 1 = 1, leaving two groups.
					groupIndices.RemoveAt(i - k);
					k++;
				}
			}

			// A heading and empty slots are still shown when no group has items.
			if(groupIndices.Count == 0)
				groupIndices.Add(ItemGroups.None);

			int nextHeading = 0;
			int visibleHeadingCount = 0;

			for(int g = 0; g < groupIndices.Count; g++)
			{
				InventoryGroupHeading newHeading = null;
				// Every heading was hidden above, so the search restarts at nextHeading and reuses
				// them in order.
				for(int i = nextHeading; i < groupHeadings.Count; i++)
				{
					if(!groupHeadings[i].gameObject.activeSelf)
					{
						newHeading = groupHeadings[i];
						newHeading.linkedItemRows.Clear();
						newHeading.gameObject.SetActive(true);
						// A reused heading has its row links cleared and is expanded before its
						// new rows are linked.
						newHeading.ExpandNow();
						nextHeading = i + 1;
						break;
					}
				}
				if(newHeading == null)
				{
					var instance = Instantiate(groupHeadingPrefab.gameObject);
					newHeading = instance.GetComponent<InventoryGroupHeading>();
					if(itemGroupsLayout == null)
						Debug.LogError("null");
					newHeading.transform.SetParent(itemGroupsLayout);
					newHeading.transform.localScale = Vector3.one;
					newHeading.transform.localPosition = Vector3.zero;
					newHeading.gameObject.SetActive(true);
					groupHeadings.Add(newHeading);
					nextHeading++;
				}
				// The label and icon are looked up by the group's enum value; the icon is hidden
				// when its sprite is null.
				newHeading.headingLabel.text = ItemDatabase.Instance.groupDescriptions[(int)groupIndices[g]];
				newHeading.icon.sprite = ItemDatabase.Instance.groupIcons[(int)groupIndices[g]];
				newHeading.icon.gameObject.SetActive(newHeading.icon.sprite != null);
				visibleHeadingCount++;
				// Moving the heading to the end puts it after the previous group's rows, and the
				// rows made next follow it.
				newHeading.transform.SetAsLastSibling();
				// Slot indices start again at 0 for each group, which is what item.gridIndex
				// stores per group.
				currentItemSlots.Clear();
				for(int i = 0; i < itemSlotMinRows; i++)
				{
					GenerateItemSlots(groupIndices[g], newHeading);
				}

				for(int i = 0; i < ItemDatabase.Instance.inventory.Count; i++)
				{
					if(ItemDatabase.Instance.inventory[i] != null && ItemDatabase.Instance.inventory[i].type != ItemType.None)
					{
						if(ItemDatabase.Instance.inventory[i].group == groupIndices[g] || groupIndices[g] == ItemGroups.None)
						{
							// The unsorted flag is set only for the None group, where every item
							// is placed together.
							CreateItemIcon(ItemDatabase.Instance.inventory[i], this.transform, i, groupIndices[g] == ItemGroups.None, newHeading);
						}
					}
				}
			}

			//Gather how many item slot rows have been used
			int rowCount = 0;
			// Every row was hidden at the start, so the active rows are exactly those used by this
			// tab.
			for(int i = 0; i < itemSlotRows.Count; i++)
			{
				if(itemSlotRows[i].activeSelf)
					rowCount++;
			}
			scrollView.enabled = true;
			// Example: 3 rows of height 106 and 2 headings of height 50 give content 418 high.
			itemGroupsLayout.sizeDelta = new Vector2(0, rowCount * itemSlotHeight + visibleHeadingCount * headingHeight);
			// A vertical normalized position of 1 scrolls to the top.
			scrollView.verticalNormalizedPosition = 1f;
		}


		/// <summary>
		/// Generates some empty item slot gameobjects for the user to place inventory items into.
		/// </summary>
		private void GenerateItemSlots(ItemGroups groupIndex, InventoryGroupHeading heading)
		{
			GameObject newObject = null;
			// The first inactive row is reused: its slots are appended to currentItemSlots, given
			// this group, detached from any earlier item and linked to the heading.
			for(int i = 0; i < itemSlotRows.Count; i++)
			{
				if(!itemSlotRows[i].activeSelf)
				{
					newObject = itemSlotRows[i];
					newObject.SetActive(true);
					heading.linkedItemRows.Add(newObject);
					for(int j = 0; j < newObject.transform.childCount; j++)
					{
						this.currentItemSlots.Add(newObject.transform.GetChild(j).gameObject.GetComponent<DropGridItem>());
						this.currentItemSlots[this.currentItemSlots.Count - 1].groupIndex = (int)groupIndex;
						this.currentItemSlots[this.currentItemSlots.Count - 1].DetachChild(this.transform);
					}
					break;
				}
			}

			// No free row exists, so a new one is made with itemSlotColumnCount empty slots and
			// added to the pool.
			if(newObject == null)
			{
				GameObject newRow = new GameObject();
				newRow.AddComponent<HorizontalLayoutGroup>();
				newRow.transform.SetParent (itemGroupsLayout);
				newRow.transform.localScale = Vector3.one;
				newRow.transform.localPosition = Vector3.zero;
				newRow.name = "Item Row";
				newRow.GetComponent<HorizontalLayoutGroup>().childForceExpandHeight = false;
				for(int i = 0; i < itemSlotColumnCount; i++)
				{
					newObject = Instantiate(emptyItemSlotPrefab.gameObject);
					newObject.transform.SetParent(newRow.transform);
					newObject.transform.localScale = Vector3.one;
					newObject.transform.localPosition = Vector3.zero;
					newObject.name = "Item Slot " + i;
					newObject.GetComponent<DropGridItem>().groupIndex = (int)groupIndex;
					this.currentItemSlots.Add(newObject.GetComponent<DropGridItem>());
				}
				this.itemSlotRows.Add(newRow);
				heading.linkedItemRows.Add(newRow);
			}

			// For a reused row this moves it to the end of the layout, after the current heading
			// and the group's earlier rows.
			newObject.transform.SetAsLastSibling();

			// Every current slot is renumbered so gridIndex matches its list position; with 9
			// columns the second row gets 9 to 17.
			for(int i = 0; i < this.currentItemSlots.Count; i++)
			{
				this.currentItemSlots[i].gridIndex = i;
			}
		}


		/// <summary>
		/// Creates the draggable icons for all the various inventory items.
		/// </summary>
		private void CreateItemIcon(ItemData item, Transform parentLayout, int inventoryIndex, bool unsorted, InventoryGroupHeading heading)
		{
			InventoryUIItem gridItemData = null;
			// Unsorted items always use group index 0; other items use their group's enum value.
			int groupIndex = (unsorted ? 0 : (int)item.group);
			int freeIndex = -1;
			// Uses the item's stored slot for this group; a negative stored slot is replaced by,
			// and stored as, a free visual index from the database. With no entry at all, a free
			// index is fetched but not stored yet.
			if(item.gridIndex.Count > groupIndex && item.gridIndex.Count > 0)
			{
				freeIndex = item.gridIndex[groupIndex];
				if(freeIndex < 0)
				{
					item.gridIndex[groupIndex] = ItemDatabase.Instance.GetFreeVisualIndex(groupIndex);
					freeIndex = item.gridIndex[groupIndex];
				}
			}
			else
			{//no visual index associated with this item! So go get a new one
				freeIndex = ItemDatabase.Instance.GetFreeVisualIndex(groupIndex);
			}
			// The first inactive pooled icon is reused; a null entry found first is filled in
			// place with a new icon, and the list grows only if neither is found.
			for(int i = 0; i < this.inventoryItems.Count; i++)
			{
				if(this.inventoryItems[i] != null)
				{
					if(!this.inventoryItems[i].gameObject.activeSelf)
					{
						gridItemData = this.inventoryItems[i];
						gridItemData.gameObject.SetActive(true);
						gridItemData.groupIndex = (int)item.group;
						break;
					}
				}
				else
				{
					gridItemData = CreateIcon();
					gridItemData.groupIndex = (int)item.group;
					this.inventoryItems[i] = gridItemData;
					break;
				}
			}
			if(gridItemData == null)
			{
				gridItemData = CreateIcon();
				gridItemData.groupIndex = (int)item.group;
				this.inventoryItems.Add(gridItemData);
			}

			//Make sure the item has a grid index entry for this group
			while(item.gridIndex.Count <= groupIndex)
			{
				item.gridIndex.Add(-1);
			}

			item.visuals = gridItemData;
			// The icon is reset with the display index, its position in the inventory and the
			// group index before its count label is set.
			gridItemData.Reset(freeIndex, inventoryIndex, groupIndex);
			gridItemData.UpdateCountLabel(item.count);
			bool foundSlot = false;

			if(unsorted)
			{
				// The slot found earlier is kept only if none is stored, and rows are added until
				// that slot exists; index 20 with 18 slots adds one row of 9, giving 27.
				if(item.gridIndex[groupIndex] == -1)
				{
					item.gridIndex[groupIndex] = freeIndex;
				}
				while(this.currentItemSlots.Count <= item.gridIndex[groupIndex])
				{
					GenerateItemSlots(ItemGroups.None, heading);
				}
				gridItemData.transform.SetParent(this.currentItemSlots[item.gridIndex[groupIndex]].transform);
			}
			else
			{
				// An item with no slot takes the first slot without children; if all are full, a
				// row is added and the item takes its first slot, at Count - itemSlotColumnCount
				// (18 slots full gives slot 18).
				if(item.gridIndex[groupIndex] < 0)
				{
					for(int i = 0; i < currentItemSlots.Count; i++)
					{
						if(currentItemSlots[i].transform.childCount == 0)
						{
							gridItemData.transform.SetParent(this.currentItemSlots[i].transform);
							item.gridIndex[groupIndex] = i;
							foundSlot = true;
							break;
						}
					}
					if(!foundSlot)
					{
						GenerateItemSlots(item.group, heading);
						gridItemData.transform.SetParent(this.currentItemSlots[this.currentItemSlots.Count - itemSlotColumnCount].transform);
						item.gridIndex[groupIndex] = this.currentItemSlots.Count - itemSlotColumnCount;
					}
				}
				else
				{
					// Rows are added until the stored slot exists.
					while(item.gridIndex[groupIndex] >= this.currentItemSlots.Count)
					{
						GenerateItemSlots(item.group, heading);
					}
					if(this.currentItemSlots[item.gridIndex[groupIndex]].transform.childCount == 0)
					{
						gridItemData.transform.SetParent(this.currentItemSlots[item.gridIndex[groupIndex]].transform);
					}
					else
					{
						//Search for an empty slot to put this item in and forward if we run out of slots to search
						while(!foundSlot)
						{
							item.gridIndex[groupIndex]++;
							if(item.gridIndex[groupIndex] == this.currentItemSlots.Count)
							{
								GenerateItemSlots(item.group, heading);
								gridItemData.transform.SetParent(this.currentItemSlots[this.currentItemSlots.Count - itemSlotColumnCount].transform);
								foundSlot = true;
							}
							else
							if(this.currentItemSlots[item.gridIndex[groupIndex]].transform.childCount == 0)
							{
								gridItemData.transform.SetParent(this.currentItemSlots[item.gridIndex[groupIndex]].transform);
								foundSlot = true;
							}
						}
					}
				}
			}
			// Each branch above leaves gridIndex[groupIndex] at the chosen slot, so the icon is
			// attached to that slot's DropGridItem.
			this.currentItemSlots[item.gridIndex[groupIndex]].AttachChild(gridItemData);
		}


		/// <summary>
		/// Create a new Gameobject and return the created Object's link to the InventoryUIItem component.
		/// </summary>
		public InventoryUIItem CreateIcon()
		{
			// The icon is made without a parent; callers place it in a slot or in inventoryItems.
			GameObject newObject = Instantiate(inventoryItemPrefab.gameObject);
			newObject.transform.localScale = Vector3.one;

			InventoryUIItem gridItemData = newObject.GetComponent<InventoryUIItem>();
			// Each icon is given the shared dragging parent.
			gridItemData.draggingParent = dragginParent;
			return gridItemData;
		}


		/// <summary>
		/// Gets the next empty grid index for our visual items so that they can be placed in an available slot 
		/// </summary>
		public int GetEmptyGridIndex()
		{
			for(int i = 0; i < this.currentItemSlots.Count; i++)
			{
				// Returns the first active slot with no attached child.
				if(this.currentItemSlots[i].gameObject.activeSelf && this.currentItemSlots[i].attachedChild == null)
					return i;
			}
			// When every slot is taken, a None row is added under the first heading, which must
			// already exist, and the search runs again over the larger list.
			this.GenerateItemSlots(ItemGroups.None, this.groupHeadings[0]);
			return GetEmptyGridIndex();
		}


		/// <summary>
		/// Will sort through the current visual items in the inventory along with the item from the crafting system by attempting to stack where possible 
		/// </summary>
		/// <returns><c>true</c> if the combination makes a new group of items, <c>false</c> otherwise.</returns>
		public bool StoreCraftedItem(InventoryUIItem uiItem, int index)
		{
			// Only an index below zero is handled; any other index returns false and changes
			// nothing.
			if(index < 0)
			{
				for(int i = 0; i < inventoryItems.Count; i++)
				{
					// The crafted item is merged into the first icon that has the recipe's output
					// type, room for the whole output count and a successful CombineObjects; a
					// merge adds no new group, so false is returned.
					if(this.inventoryItems[i] != null &&
						this.inventoryItems[i].data.type == Crafting.Instance.currentRecipe.output &&
						this.inventoryItems[i].data.FreeSlots >= Crafting.Instance.currentRecipe.outputCount &&
						inventoryItems[i].CombineObjects(uiItem))
					{
						return false;
					}
				}

				// Otherwise the item fills the first null entry or is appended, the crafting
				// output reference is cleared, and it is given the first empty slot.
				for(int i = 0; i < inventoryItems.Count; i++)
				{
					if(this.inventoryItems[i] == null)
					{
						Crafting.Instance.outputItem = null;
						this.inventoryItems[i] = uiItem;
						uiItem.gridIndex = GetEmptyGridIndex();
						return true;
					}
				}
				Crafting.Instance.outputItem = null;
				this.inventoryItems.Add(uiItem);
				uiItem.gridIndex = GetEmptyGridIndex();
				return true;
			}
			return false;
		}


		/// <summary>
		/// Sift through the inventory items and stack any identical items together where possible.
		/// </summary>
		public void CombineExcessItems()
		{
			for(int i = 0; i < inventoryItems.Count; i++)
			{
				// Each icon with room takes items from later icons, and itself, of the same type
				// and block type.
				if(this.inventoryItems[i] != null && this.inventoryItems[i].data.FreeSlots > 0)
				{
					for(int j = i; j < inventoryItems.Count; j++)
					{
						if(this.inventoryItems[j] != null &&
							this.inventoryItems[i].data.type == this.inventoryItems[j].data.type &&
							this.inventoryItems[i].data.blockType == this.inventoryItems[j].data.blockType)
						{
							// Moves as much as fits; with 5 free slots and a count of 8 it moves
							// 5.
							int moveAmount = Mathf.Min(inventoryItems[i].data.FreeSlots, inventoryItems[j].data.count);
							inventoryItems[i].UpdateCount(moveAmount);
							inventoryItems[j].UpdateCount(-moveAmount);
						}
					}
				}
			}

			for(int i = 0; i < inventoryItems.Count; i++)
			{
				// Null entries are removed, and i steps back so the entry shifted into position i
				// is also checked.
				if(this.inventoryItems[i] == null)
				{
					this.inventoryItems.RemoveAt(i);
					i--;
				}
			}
		}


		/// <summary>
		/// Tell the ItemDatabase that an item has been picked up and should be stored into the user's inventory
		/// </summary>
		/// <param name="item">Item.</param>
		public void PickUpItem(Item item)
		{
			// The item's type, subtype and count go to the database with InventoryType.None and
			// false; no UI state is touched here.
			ItemDatabase.Instance.GetItem(DraggableGridItem.InventoryType.None, item.type, item.subType, item.count, false);
		}
	}
}
