/*
 * Combines a temperature map from the parent with a rainfall map from a second chain, both for the
 * same area, into packed biome data. A temperature of 0 gives biome ID 0 carrying the rainfall;
 * every other cell is resolved by Biome.SelectBiome.
 */
namespace Braroria.Biomes {
	public class BiomeGeneration : GenerationLayer {
		private GenerationLayer rainFallDataLayer;

		public BiomeGeneration(long seed, GenerationLayer parent, GenerationLayer rainFallDataLayer) : base(seed) {
            this.parent = parent;
            this.rainFallDataLayer = rainFallDataLayer;
        }

		public override int[] GetData(int areaX, int areaY, int areaWidth, int areaHeight) {
			 int[] input = this.parent.GetData(areaX, areaY, areaWidth, areaHeight);
			 int[] rainFallData = this.rainFallDataLayer.GetData(areaX, areaY, areaWidth, areaHeight);
			
			int[] output = IntCache.GetCachedArray(areaWidth * areaHeight);
			
			for (int y = 0; y < areaHeight; y++) {
				for (int x = 0; x < areaWidth; x++) {
					 // Seeded per cell before SelectBiome receives this layer, so any draws it
					 // makes on the layer depend on the cell's world position.
					 SetChunkSeed(x + areaX, y + areaY);
					int temperature = input[x + y * areaWidth];
					int rainFall = rainFallData[x + y * areaWidth];
					
					if (temperature == 0) {
						output[x + y * areaWidth] = Biome.CreateRawData(0, temperature, rainFall);
					} else {
						output[x + y * areaWidth] = Biome.SelectBiome(temperature, rainFall, this);
					}
				}
			}
			
			return output;
		}
	}
}
