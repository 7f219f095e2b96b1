/*
 * Lays the river chain over the biome chain. Where a cell's biome ID is nonzero and the river
 * chain gives River, the cell becomes River with the biome's temperature and rainfall; every other
 * cell keeps its biome value. Both chains are queried for the same area, so their flat indexes
 * line up.
 */
namespace Braroria.Biomes {
	public class MergeRivers : GenerationLayer {
		private GenerationLayer riverPatternGeneratorChain;

		public MergeRivers(long seed, GenerationLayer biomePatternGeneratorChain, GenerationLayer riverPatternGeneratorChain) : base(seed) {
            this.parent = biomePatternGeneratorChain;
            this.riverPatternGeneratorChain = riverPatternGeneratorChain;
        }
		
		/// <summary>
		/// Both chains are seeded here because the base method only follows parent. The parent is
		/// seeded twice as a result, and both calls give the same state.
		/// </summary>
		public override void SetWorldGenerationSeed(long seed) {
			this.parent.SetWorldGenerationSeed(seed);
			this.riverPatternGeneratorChain.SetWorldGenerationSeed(seed);
			base.SetWorldGenerationSeed(seed);
		}

		public override int[] GetData(int areaX, int areaY, int areaWidth, int areaHeight) {
			 int[] biomes = this.parent.GetData(areaX, areaY, areaWidth, areaHeight);
			 int[] rivers = this.riverPatternGeneratorChain.GetData(areaX, areaY, areaWidth, areaHeight);
			
			int[] data = IntCache.GetCachedArray(areaWidth * areaHeight);
			
			for (int i = 0; i < areaWidth * areaHeight; i++) {
				if (Biome.ExtractID(biomes[i]) != 0) {
					if (rivers[i] == (int)BiomeType.River) {
						data[i] = Biome.CreateRawData(rivers[i], Biome.ExtractTemperature(biomes[i]), Biome.ExtractRainfall(biomes[i]));
					} else {
						data[i] = biomes[i];
					}
				} else {
					data[i] = biomes[i];
				}
			}
			
			return data;
		}
	}
}
