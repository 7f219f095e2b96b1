using System.Collections.Generic;
using Braroria.Screens;
using UnityEngine;

namespace Braroria.GameItems
{
	/// <summary>
	/// Every chest's contents, keyed by the chest's world index.
	/// </summary>
	public class ChestManager : MonoBehaviour
	{
		public static ChestManager Instance;

		public int chestSize = 27;

		private Dictionary<long, ChestData> chests = new Dictionary<long, ChestData>();
		private ChestData currentChest;

		private void Start()
		{
			Instance = this;
		}

		/// <summary>
		/// Gives a newly placed chest empty contents; a chest already known keeps its own.
		/// </summary>
		public void RegisterChest(BlockInfo blockInfo)
		{
			Index worldIndex = blockInfo.worldIndex;
			if (!chests.ContainsKey(worldIndex.HashIndex))
				chests[worldIndex.HashIndex] = new ChestData(chestSize, worldIndex);
		}

		public void OpenChest(BlockInfo blockInfo)
		{
			// A chest the world already held (not placed this run) is registered on first open.
			RegisterChest(blockInfo);
			currentChest = chests[blockInfo.worldIndex.HashIndex];
			ChestScreen.Instance.Show(currentChest);
			UIManager.Instance.OpenGUI(UIManager.State.ChestInventory);
		}

		/// <summary>
		/// Copies the chest screen's slots back into the open chest.
		/// </summary>
		public void SaveCurrentChest()
		{
			if (currentChest == null)
				return;
			var slots = ChestScreen.Instance.slots;
			for (int i = 0; i < currentChest.contents.Length && i < slots.Length; i++)
				currentChest.contents[i] = slots[i].Clone();
		}

		/// <summary>
		/// The contents of the chest at worldIndex, or null when there is none.
		/// </summary>
		public ChestData GetContents(Index worldIndex)
		{
			ChestData data;
			return chests.TryGetValue(worldIndex.HashIndex, out data) ? data : null;
		}

		public void DeleteChest(BlockInfo blockInfo)
		{
			long key = blockInfo.worldIndex.HashIndex;
			ChestData data;
			if (chests.TryGetValue(key, out data) && data == currentChest)
				currentChest = null;
			chests.Remove(key);
		}
	}
}
