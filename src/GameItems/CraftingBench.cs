using Braroria.Screens;
using UnityEngine;

namespace Braroria.GameItems
{
	public class CraftingBench : BlockEvents
	{
        // Max distance the player can be from the block before the crafting menu is closed (user interface)
		private const float CloseGUIDistance = 9;

		public override void OnMouseDown(int mouseButton, BlockInfo blockInfo)
		{
			if (clickingDisabled) return;

			if (mouseButton == 0)
			{
				// Left click
				Player.Instance.BlockClicked(blockInfo);
			}
			else if(mouseButton == 1)
			{
				// Right click
				UIManager.Instance.OpenGUI(UIManager.State.Crafting);
				AudioDatabase.Instance.PlayClip(blockInfo.GetBlock().onInteractionSound, blockInfo.GetPosition());
			}
		}

		public override void CheckEvents(BlockInfo blockInfo)
		{
			base.CheckEvents(blockInfo);

			// This is a squared distance, so the limit of 9 is 3 units.
			float distance = Vector3.SqrMagnitude(blockInfo.GetPosition() - Player.Instance.transform.position);

			if (distance > CloseGUIDistance && UIManager.Instance.state == UIManager.State.Crafting)
			{
				// Closes the crafting screen only; with nothing open CloseGUI would open options.
				UIManager.Instance.CloseGUI();
			}
		}
	}
}
