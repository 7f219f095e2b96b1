/*
 * Marks interior ocean. A cell whose value is 0 and whose four orthogonal neighbours are all
 * oceanic is rebuilt as biome 0, with a high rainfall taken from the range of biomes[0]. All other
 * cells, including ocean cells on a coast, are copied unchanged. The parent area is padded by one
 * cell on each side for the neighbour lookup.
 */
namespace Braroria.Biomes {
	public class DeepOceanGeneration : GenerationLayer {

		public DeepOceanGeneration(long seed, GenerationLayer parent) : base(seed) {
            this.parent = parent;
        }
		
		public override int[] GetData(int areaX, int areaY, int areaWidth, int areaHeight) {
			 int newAreaWidth = areaWidth + 2;
			 int[] input = this.parent.GetData(areaX - 1, areaY - 1, newAreaWidth, areaHeight + 2);
			 
			int[] output = IntCache.GetCachedArray(areaWidth * areaHeight);
			
			for (int y = 0; y < areaHeight; y++) {
				for (int x = 0; x < areaWidth; x++) {
					 int surround1 = input[x + 1 + (y + 0) * newAreaWidth];
					 int surround2 = input[x + 2 + (y + 1) * newAreaWidth];
					 int surround3 = input[x + 0 + (y + 1) * newAreaWidth];
					 int surround4 = input[x + 1 + (y + 2) * newAreaWidth];
					 int value = input[x + 1 + (y + 1) * newAreaWidth];
					
					// Counts the oceanic neighbours, from 0 to 4.
					int sum = 0;
					
					if (Biome.IsBiomeOceanic(surround1)) {
						sum++;
					}
					
					if (Biome.IsBiomeOceanic(surround2)) {
						sum++;
					}
					
					if (Biome.IsBiomeOceanic(surround3)) {
						sum++;
					}
					
					if (Biome.IsBiomeOceanic(surround4)) {
						sum++;
					}
					
					// sum > 3 means all four neighbours are oceanic, so a cell with one land
					// neighbour stays as it is. The centre is tested with value == 0, not
					// IsBiomeOceanic.
					if (value == 0 && sum > 3) {
 						int maxRain = BiomeManager.Instance.biomes[0].maxRainFall;
 						int minRain = BiomeManager.Instance.biomes[0].minRainFall;
 						int diff = maxRain - minRain;
						
						// Rainfall is min plus 0.9 × diff plus up to diff / 10 − 1. For example, min 0
						// and max 100 give 90–99. The span must be at least 10, or NextInt gets 0 and
						// divides by zero.
						output[x + y * areaWidth] = Biome.CreateRawData(0, Biome.ExtractTemperature(value), minRain + (int) ((diff * 0.9F) + NextInt(diff / 10)));
					} else {
						output[x + y * areaWidth] = value;
					}
				}
			}
			
			return output;
		}
	}
}
