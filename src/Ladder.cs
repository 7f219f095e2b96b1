using UnityEngine;

namespace Braroria
{
	public class Ladder : BlockEvents
	{
		/// <summary>
		/// Entering a ladder block turns climbing on; ColliderEventsSender turns it off in any other block.
		/// </summary>
		public override void OnBlockEnter(GameObject enteringObject, BlockInfo blockInfo)
		{
			base.OnBlockEnter(enteringObject, blockInfo);
			Player.Instance.motor.SetIsClimbing(true);
		}
	}
}
