using HUD;
using UnityEngine;

namespace Braroria.Screens
{
	/// <summary>
	/// What one recipe makes.
	/// </summary>
	[System.Serializable]
	public class Recipe
	{
		public Enums.ItemType output;
		public BlockType outputBlock;
		public int outputCount = 1;
	}

	public class Crafting : MonoBehaviour
	{
		public static Crafting Instance;

		public Recipe[] recipes = new Recipe[0];

		[HideInInspector]
		public InventoryUIItem outputItem;
		[HideInInspector]
		public Recipe currentRecipe;
		/// <summary>
		/// True when a crafting bench opened this screen, false for the C key or button.
		/// </summary>
		[HideInInspector]
		public bool fromBench;

		private void Start()
		{
			Instance = this;
			gameObject.SetActive(false);
		}

		public void Show(bool fromBench)
		{
			this.fromBench = fromBench;
			currentRecipe = recipes.Length > 0 ? recipes[0] : null;
			gameObject.SetActive(true);
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}
	}
}
