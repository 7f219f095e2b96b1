/*
 * Marks rivers where the parent pattern changes value. A cell equal to all four orthogonal
 * neighbours becomes -1, and any other cell becomes River. Extra passes then widen the rivers
 * according to thickness. The parent area is padded by one cell for the neighbour test.
 */
namespace Braroria.Biomes {
	public class RiverGeneration : GenerationLayer {
		private int thickness;

		public RiverGeneration(long seed, GenerationLayer parent, int thickness) : base(seed) {
            this.parent = parent;
            this.thickness = thickness;
        }
		
		public override int[] GetData(int areaX, int areaY, int areaWidth, int areaHeight) {
			 int newAreaWidth = areaWidth + 2;
			 int[] input = this.parent.GetData(areaX - 1, areaY - 1, newAreaWidth, areaHeight + 2);
			
			int[] output = IntCache.GetCachedArray(areaWidth * areaHeight);
			
			for (int y = 0; y < areaHeight; y++) {
				for (int x = 0; x < areaWidth; x++) {
					 // Left, right, above and below in the padded grid.
					 int surround1 = input[x + (y + 1) * newAreaWidth];
					 int surround2 = input[x + 2 + (y + 1) * newAreaWidth];
					 int surround3 = input[x + 1 + y * newAreaWidth];
					 int surround4 = input[x + 1 + (y + 2) * newAreaWidth];
					 int value = input[x + 1 + (y + 1) * newAreaWidth];
					
					if (value == surround1 && value == surround3 && value == surround2 && value == surround4) {
						output[x + y * areaWidth] = -1;
					} else {
						output[x + y * areaWidth] = (int)BiomeType.River;
					}
				}
			}
			
			// A thickness of 1 or less skips widening; a thickness of 3 runs two widening passes.
			for (int i = 0; i < (this.thickness - 1); i++) {
				for (int j = 0; j < output.Length; j++) {
					// The larger input array is reused as a snapshot of output and read with
					// stride areaWidth. Because each pass reads the snapshot, rivers spread by
					// only one cell per pass even though output changes in place.
					input[j] = output[j];
				}
				for (int y = 0; y < areaHeight; y++) {
					for (int x = 0; x < areaWidth; x++) {
						 // Cells past the area's edge are not river output and count as no river.
						 int surround1 = y + 1 < areaHeight ? input[x + (y + 1) * areaWidth] : -1;
						 int surround2 = x + 1 < areaWidth ? input[x + 1 + y * areaWidth] : -1;
						 int surround3 = x + 1 < areaWidth && y + 1 < areaHeight ? input[x + 1 + (y + 1) * areaWidth] : -1;
						
						// A cell turns to River if the next cell in x, the next in z, or the
						// diagonal one is River, so rivers grow toward lower x and z.
						if (surround1 == (int)BiomeType.River || surround2 == (int)BiomeType.River || surround3 == (int)BiomeType.River) {
							output[x + y * areaWidth] = (int)BiomeType.River;
						}
					}
				}
			}
			
			return output;
		}
	}
}
