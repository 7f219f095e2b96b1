using System.Collections.Generic;
using Braroria.Screens;
using UnityEngine;

namespace Braroria.GameItems
{
	/// <summary>
	/// Every furnace, keyed by its world index.
	/// </summary>
	public class FurnaceManager : MonoBehaviour
	{
		public static FurnaceManager Instance;

		/// <summary>
		/// The open furnace's world index, or null.
		/// </summary>
		[HideInInspector]
		public Index currentFurnace;

		/// <summary>
		/// World index hash to whether the furnace was placed by the player.
		/// </summary>
		private Dictionary<long, bool> furnaces = new Dictionary<long, bool>();

		private void Start()
		{
			Instance = this;
		}

		public void RegisterFurnace(BlockInfo blockInfo, bool placedByPlayer)
		{
			furnaces[blockInfo.worldIndex.HashIndex] = placedByPlayer;
		}

		public bool HasFurnace(Index worldIndex)
		{
			return furnaces.ContainsKey(worldIndex.HashIndex);
		}

		public void OpenFurnace(BlockInfo blockInfo)
		{
			// A furnace the world already held (not placed this run) is registered on first open.
			if (!HasFurnace(blockInfo.worldIndex))
				RegisterFurnace(blockInfo, false);
			currentFurnace = blockInfo.worldIndex;
			FurnaceUI.Instance.Show();
			UIManager.Instance.OpenGUI(UIManager.State.Smelting);
		}

		public void CloseGUI()
		{
			FurnaceUI.Instance.Hide();
			currentFurnace = null;
		}

		public void DeleteFurnace(BlockInfo blockInfo)
		{
			Index worldIndex = blockInfo.worldIndex;
			furnaces.Remove(worldIndex.HashIndex);
			if (worldIndex.Equals(currentFurnace))
				currentFurnace = null;
		}
	}
}
