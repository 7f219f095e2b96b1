/*
 * Chest block behaviour: placing a chest registers it with ChestManager. A right click opens its
 * contents and swaps the block to the opened variant. Destroying it spills every occupied slot as
 * pickups before ChestManager forgets it.
 */
using Braroria.Screens;
using Enums;
using UnityEngine;

namespace Braroria.GameItems
{
	public class Chest : BlockEvents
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
				ChestManager.Instance.OpenChest(blockInfo);

				BlockType blockType = blockInfo.GetBlockType();
				// The direction is read before SetBlock and reapplied after it, so the opened
				// variant faces the same way as the closed chest.
				Direction direction = blockInfo.GetDirection();

				if (blockType == BlockType.OakChest)
				{
					blockInfo.SetBlock(BlockType.OpenedOakChest, false, false);
				}
				else if(blockType == BlockType.StoneChest)
				{
					blockInfo.SetBlock(BlockType.OpenedStoneChest, false, false);
				}

				blockInfo.SetDirection(direction);
				blockInfo.chunk.RebuildMeshInstantly();
			}
		}

		public override void OnBlockPlace(BlockInfo blockInfo) //ставим блок
		{
			base.OnBlockPlace(blockInfo);

			ChestManager.Instance.RegisterChest(blockInfo);
		}

		public override void OnBlockDestroy(BlockInfo blockInfo, Block block) //уничтожаем блок
		{
			base.OnBlockDestroy(blockInfo, block);

		    // Contents must be read before DeleteChest; null means there is no stored data and
		    // nothing drops.
		    ChestData cData = ChestManager.Instance.GetContents(blockInfo.worldIndex);

			if (cData != null)
			{
				for (int i = 0; i < cData.contents.Length; i++)
				{
					if (cData.contents[i].type != ItemType.Null)
					{
						ItemDatabase.Instance.SpawnPickUp(cData.contents[i].type, cData.contents[i].blockType, cData.contents[i].count, blockInfo.worldIndex.ToVector3(), true);
					}
				}
			}

			ChestManager.Instance.DeleteChest(blockInfo);
		}

		public override void OnLook(BlockInfo blockInfo)
		{
			UpdateSelectedBlockVisuals(blockInfo);
		}
	}
}
