/*
 * Root layer with no parent. Each cell becomes 1 with a chance of 1 in islandSpawnChance and 0
 * otherwise, seeded by its world position.
 */
namespace Braroria.Biomes {
	public class IslandGenerationLayer : GenerationLayer {
        private int islandSpawnChance;

        public IslandGenerationLayer(long seed, int islandSpawnChance) : base(seed) {
            this.islandSpawnChance = islandSpawnChance;
        }
		
		public override int[] GetData(int areaX, int areaZ, int areaWidth, int areaLength) {
			int[] output = IntCache.GetCachedArray(areaWidth * areaLength);
			
			for (int z = 0; z < areaLength; z++) {
				for (int x = 0; x < areaWidth; x++) {
					 SetChunkSeed(areaX + x, areaZ + z);
					// islandSpawnChance must be positive. Since parent is null, the world-seed
					// recursion stops at this layer.
					output[x + z * areaWidth] = NextInt(islandSpawnChance) == 0 ? 1 : 0;
				}
			}
			
			return output;
		}
	}
}
