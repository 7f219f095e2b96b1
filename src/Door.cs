/*
 * Door block behaviour: on placement the door is pushed 0.39 toward its facing edge and a
 * CheckNeighbour block is set in the cell above it. A right click swings the door a quarter turn
 * between two positions and toggles its state.
 */
using UnityEngine;

namespace Braroria
{
	public class Door : BlockEvents
	{
		private const float DoorWidth = 0.11f;

		public override void OnBlockPlace(BlockInfo blockInfo)
		{
			base.OnBlockPlace(blockInfo);
			
			switch (blockInfo.GetDirection())
			{
				case Direction.Back:
					blockInfo.SetOffset(new Vector3(0, 0, -0.39f));
					break;
				case Direction.Front:
					blockInfo.SetOffset(new Vector3(0, 0, 0.39f));
					break;
				case Direction.Left:
					blockInfo.SetOffset(new Vector3(-0.39f, 0, 0));
					break;
				case Direction.Right:
					blockInfo.SetOffset(new Vector3(0.39f, 0, 0));
					break;
			}

			// Raising index makes the SetBlock and SetDirection below address the cell above the
			// door.
			blockInfo.index.Y += 1;
			blockInfo.SetBlock(BlockType.CheckNeighbour, true, true);
			blockInfo.SetDirection(Direction.Bottom);
		}

		/// <summary>
		/// Only the selection: the base hold-repeat of Build would toggle the door again.
		/// </summary>
		public override void OnLook(BlockInfo blockInfo)
		{
			UpdateSelectedBlockVisuals(blockInfo);
		}

		public override void OnMouseDown(int mouseButton, BlockInfo blockInfo)
		{
			if (clickingDisabled) return;

			if(mouseButton == 1) // right click
			{
				Direction direciton = blockInfo.GetDirection();
				// Only state 1 counts as open; any other value is treated as closed.
				bool state = blockInfo.GetState() == 1; // bool because int can be more than 1
				
				switch(direciton)
				{
					// Example: a door facing Back with state 0 turns to Right, with offset +0.39 x
					// and state 1. The next click, from Right with state 1, returns it to Back
					// with -0.39 z. Top and Bottom match no case, so the direction is unchanged
					// but the state still flips.
					case Direction.Back:
						blockInfo.SetDirection((state) ? Direction.Left : Direction.Right);
						blockInfo.SetOffset((state) ? new Vector3(-0.39f, 0, 0) : new Vector3(0.39f, 0, 0));
						break;
					case Direction.Front:
						blockInfo.SetDirection((state) ? Direction.Right : Direction.Left);
						blockInfo.SetOffset((state) ? new Vector3(0.39f, 0, 0) : new Vector3(-0.39f, 0, 0));
						break;
					case Direction.Left:
						blockInfo.SetDirection((state) ? Direction.Front : Direction.Back);
						blockInfo.SetOffset((state) ? new Vector3(0, 0, 0.39f) : new Vector3(0, 0, -0.39f));
						break;
					case Direction.Right:
						blockInfo.SetDirection((state) ? Direction.Back : Direction.Front);
						blockInfo.SetOffset((state) ? new Vector3(0, 0, -0.39f) : new Vector3(0, 0, 0.39f));
						break;
				}

				blockInfo.SetState((state) ? 0 : 1);

				blockInfo.chunk.RebuildMeshInstantly();
			}
			else
			{
				base.OnMouseDown(mouseButton, blockInfo);
			}
		}
	}
}
