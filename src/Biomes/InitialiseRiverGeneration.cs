/*
 * Gives every cell with a value above 0 a random 2 or 3, and every other cell 0. RiverGeneration
 * later turns the boundaries of this pattern into rivers.
 */
namespace Braroria.Biomes {
	public class InitialiseRiverGeneration : GenerationLayer {

		public InitialiseRiverGeneration(long seed, GenerationLayer parent) : base(seed) {
            this.parent = parent;
        }

		public override int[] GetData(int areaX, int areaY, int areaWidth, int areaHeight) {
			 int[] input = this.parent.GetData(areaX, areaY, areaWidth, areaHeight);
			 
			int[] output = IntCache.GetCachedArray(areaWidth * areaHeight);
			
			for (int y = 0; y < areaHeight; y++) {
				for (int x = 0; x < areaWidth; x++) {
					 SetChunkSeed(x + areaX, y + areaY);
					
					// NextInt(99999) + 2 gives a value from 2 to 100000.
					output[x + y * areaWidth] = input[x + y * areaWidth] > 0 ? NextInt(99999) + 2 : 0;
					output[x + y * areaWidth] = ClampData(output[x + y * areaWidth]);
				}
			}
			
			return output;
		}

		private int ClampData(int input) {
			// Values above 3 map to 2 or 3 by parity, so 57 becomes 3; 0, 2 and 3 pass through
			// unchanged.
			return input > 3 ? 2 + (input % 2) : input;
		}
	}
}
