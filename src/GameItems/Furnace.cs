/*
 * Furnace block behaviour: a left click goes to the player's block click and a right click opens
 * the furnace UI. Placing or destroying the block registers or removes it with FurnaceManager.
 */
using Braroria.GameItems;
using UnityEngine;

namespace Braroria.GameItems
{
	public class Furnace : BlockEvents
	{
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
				FurnaceManager.Instance.OpenFurnace(blockInfo);
			}
		}

		public override void OnBlockPlace(BlockInfo blockInfo)
		{
			base.OnBlockPlace(blockInfo);

			FurnaceManager.Instance.RegisterFurnace(blockInfo, true);
		}

		public override void OnBlockDestroy(BlockInfo blockInfo, Block block)
		{
			// Setting the type to Furnace first means the base destroy handling sees
			// BlockType.Furnace.
			blockInfo.SetBlock(BlockType.Furnace, false, false);

			base.OnBlockDestroy(blockInfo, block);

			FurnaceManager.Instance.DeleteFurnace(blockInfo);
		}
	}
}
