using UnityEngine;

namespace Braroria
{
	public class Ladder : BlockEvents
	{
		/// <summary>
		/// Entering a ladder block turns climbing on. Nothing here turns it off.
		/// </summary>
		public override void OnBlockEnter(GameObject enteringObject, BlockInfo blockInfo)
		{
			base.OnBlockEnter(enteringObject, blockInfo);
			Player.Instance.motor.SetIsClimbing(true);
		}
	}
}
