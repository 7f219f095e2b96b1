/*
 * Gives each nonzero cell of the parent map a random temperature and leaves zero cells at zero.
 * The parent is asked for the area plus a one-cell border, so its rows are two cells wider than
 * the output's.
 */
namespace Braroria.Biomes {
	public class AddTemperaturesGenerationLayer : GenerationLayer {
		private int temperatureRange;

		public AddTemperaturesGenerationLayer(long seed, GenerationLayer parent, int temperatureRange) : base(seed) {
			this.parent = parent;
            this.temperatureRange = temperatureRange;
        }
		
		public override int[] GetData(int areaX, int areaZ, int areaWidth, int areaLength) {
			int newAreaWidth = areaWidth + 2;
			int[] input = this.parent.GetData(areaX - 1, areaZ - 1, newAreaWidth, areaLength + 2);
			
			int[] output = IntCache.GetCachedArray(areaWidth * areaLength);
			
			for (int z = 0; z < areaLength; z++) {
				for (int x = 0; x < areaWidth; x++) {
					// Offset by one in each direction to step past the border row and column.
					int value = input[x + 1 + (z + 1) * newAreaWidth];
					
					if (value == 0) {
						output[x + z * areaWidth] = 0;
					} else {
						SetChunkSeed(x + areaX, z + areaZ);
						// Same banding as rainfall: a roll of 0 gives 30–39, 1 gives 1–9, and any
						// other roll gives 10–29.
						int temperature = NextInt(temperatureRange);
						
						if (temperature == 0) {
							temperature = 30 + NextInt(10);
						} else if (temperature == 1) {
							// Starts at 1 so a land cell never gets temperature 0, which
							// BiomeGeneration turns into biome ID 0.
							temperature = 1 + NextInt(9);
						} else {
							temperature = 10 + NextInt(20);
						}
						
						output[x + z * areaWidth] = temperature;
					}
				}
			}
			
			return output;
		}
	}
}
