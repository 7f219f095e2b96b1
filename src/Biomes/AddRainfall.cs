/*
 * Fills an area with rainfall values drawn per world cell, without reading any parent data, so a
 * cell's value depends only on its position and the seeds.
 */
namespace Braroria.Biomes {
	public class AddRainfall : GenerationLayer {
        private int rainfallRange;

		public AddRainfall(long seed, GenerationLayer parent, int rainfallRange) : base(seed) {
            this.parent = parent;
            this.rainfallRange = rainfallRange;
        }
		
		public override int[] GetData(int areaX, int areaZ, int areaWidth, int areaLength) {
			int[] output = IntCache.GetCachedArray(areaWidth * areaLength);
			
			for (int z = 0; z < areaLength; z++) {
				for (int x = 0; x < areaWidth; x++) {
					 SetChunkSeed(x + areaX, z + areaZ);
					 // A roll of 0 gives 30–39, 1 gives 0–9, and any other roll gives 10–29.
					 // rainfallRange must be positive, and with a value of 2 the 10–29 band never
					 // appears.
					 int value = NextInt(rainfallRange);
					
					if (value == 0) {
						value = 30 + NextInt(10);
					} else if (value == 1) {
						value = 0 + NextInt(10);
					} else {
						value = 10 + NextInt(20);
					}
					
					output[x + z * areaWidth] = value;
				}
			}
			
			return output;
		}
	}
}
