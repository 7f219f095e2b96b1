/*
 * Turns each non-oceanic cell that has an oceanic cell on any of its four sides into Beach,
 * keeping that cell's temperature and rainfall. Oceanic cells and inland cells pass through
 * unchanged. The parent area is padded by one cell on each side so that edge cells have
 * neighbours.
 */
namespace Braroria.Biomes {
	public class BeachGenerationLayer : GenerationLayer {

		public BeachGenerationLayer(long seed, GenerationLayer parent) : base(seed) {
            this.parent = parent;
        }
		
		public override int[] GetData(int areaX, int areaY, int areaWidth, int areaHeight) {
			 int[] input = this.parent.GetData(areaX - 1, areaY - 1, areaWidth + 2, areaHeight + 2);
			 
			int[] output = IntCache.GetCachedArray(areaWidth * areaHeight);
			
			for (int y = 0; y < areaHeight; y++) {
				for (int x = 0; x < areaWidth; x++) {
					 SetChunkSeed(x + areaX, y + areaY);
					int id = input[x + 1 + (y + 1) * (areaWidth + 2)];
					
					if (!Biome.IsBiomeOceanic(id)) {
						 // These are the neighbours above, right, left and below in the padded
						 // grid, whose stride is areaWidth + 2.
						 int otherID = input[x + 1 + (y + 0) * (areaWidth + 2)];
						 int otherID1 = input[x + 2 + (y + 1) * (areaWidth + 2)];
						 int otherID2 = input[x + 0 + (y + 1) * (areaWidth + 2)];
						 int otherID3 = input[x + 1 + (y + 2) * (areaWidth + 2)];
						
						if (!Biome.IsBiomeOceanic(otherID) && !Biome.IsBiomeOceanic(otherID1) && !Biome.IsBiomeOceanic(otherID2) && !Biome.IsBiomeOceanic(otherID3)) {
							output[x + y * areaWidth] = id;
						} else {
							// Rebuilt from its parts so that only the biome ID changes.
							output[x + y * areaWidth] = Biome.CreateRawData((int)BiomeType.Beach, Biome.ExtractTemperature(id), Biome.ExtractRainfall(id));
						}
					} else {
						output[x + y * areaWidth] = id;
					}
				}
			}
			
			return output;
		}
	}
}
