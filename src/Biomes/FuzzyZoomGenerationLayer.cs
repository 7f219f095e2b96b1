/*
 * A zoom layer that picks each diagonal cell uniformly from the four corners instead of by
 * majority.
 */
namespace Braroria.Biomes {
	public class FuzzyZoomGenerationLayer : ZoomGenerationLayer {

		public FuzzyZoomGenerationLayer(long seed, GenerationLayer parent) : base(seed, parent) {
		}

		/// <summary>
		/// Ignores any agreement between the corners, so (3, 3, 3, 9) can still give 9.
		/// </summary>
		protected override int SelectModeOrRandom(int value1, int value2, int value3, int value4) {
			return base.SelectRandom(value1, value2, value3, value4);
		}
	}
}
