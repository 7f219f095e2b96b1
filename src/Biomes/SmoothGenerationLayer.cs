/*
 * Removes single-cell noise by checking a cell's left/right pair and its up/down pair of
 * neighbours. If both pairs match within themselves, the cell takes one pair's value at random. If
 * only one pair matches, it takes that value; otherwise it keeps its own. Smooth stacks several
 * such layers.
 */
namespace Braroria.Biomes {
	public class SmoothGenerationLayer : GenerationLayer {

		public SmoothGenerationLayer(long seed, GenerationLayer parent) : base(seed) {
            this.parent = parent;
        }
		
		/// <summary>
		/// Pass i gets seed seedAdjustment + i, and 0 passes return the parent unchanged.
		/// </summary>
		public static GenerationLayer Smooth(long seedAdjustment, GenerationLayer parent, int passes) {
			for (int i = 0; i < passes; i++) {
				parent = new SmoothGenerationLayer(seedAdjustment + i, parent);
			}
			return parent;
		}
		
		public override int[] GetData(int areaX, int areaY, int areaWidth, int areaHeight) {
			 int newAreaWidth = areaWidth + 2;
			 int[] input = this.parent.GetData(areaX - 1, areaY - 1, newAreaWidth, areaHeight + 2);

			 int[] output = IntCache.GetCachedArray(areaWidth * areaHeight);
			
			for (int y = 0; y < areaHeight; y++) {
				for (int x = 0; x < areaWidth; x++) {
					 // surround1 and surround2 are left and right, and surround3 and surround4 are
					 // above and below, in the padded grid of stride areaWidth + 2.
					 int surround1 = input[x + (y + 1) * newAreaWidth];
					 int surround2 = input[x + 2 + (y + 1) * newAreaWidth];
					 int surround3 = input[x + 1 + y * newAreaWidth];
					 int surround4 = input[x + 1 + (y + 2) * newAreaWidth];
					 int value = input[x + 1 + (y + 1) * newAreaWidth];

					// For example, left and right at 4 with above and below at 7 gives 4 or 7 at
					// random. A number is drawn even when all four neighbours match.
					if (surround1 == surround2 && surround3 == surround4) {
						SetChunkSeed(x + areaX, y + areaY);
						
						if (NextInt(2) == 0) {
							value = surround1;
						} else {
							value = surround3;
						}
					} else {
						// The branch above has already handled both pairs matching, so at most one
						// of these two assignments applies.
						if (surround1 == surround2) {
							value = surround1;
						}
						if (surround3 == surround4) {
							value = surround3;
						}
					}
					output[x + y * areaWidth] = value;
				}
			}
			return output;
		}
	}
}
