using Enums;
using UnityEngine;

namespace Braroria
{
	/// <summary>
	/// A pickup lying in the world; taken into the inventory once the player is within reach.
	/// </summary>
	public class Item : MonoBehaviour
	{
		public ItemType type;
		public BlockType subType;
		public int count;
		public float pickUpRange = 1.5f;

		private void Update()
		{
			if (Player.Instance == null || !Player.Instance.enabled)
				return;

			if (Vector3.Distance(transform.position, Player.Instance.transform.position) <= pickUpRange)
			{
				Screens.InventoryScreen.Instance.PickUpItem(this);
				Destroy(gameObject);
			}
		}
	}
}
