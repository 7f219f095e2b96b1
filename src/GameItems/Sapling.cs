/*
 * Placing a sapling starts TreeManager's Grow coroutine, which runs on TreeManager rather than on
 * this component.
 */
namespace Braroria.GameItems
{
	public class Sapling : BlockEvents
	{
		public override void OnBlockPlace(BlockInfo blockInfo)
		{
			base.OnBlockPlace(blockInfo);
				
			TreeManager.Instance.StartCoroutine(TreeManager.Instance.Grow(blockInfo));
		}
	}
}
