using UnityEngine;

namespace Braroria.Biomes
{
    /// <summary>
    /// Wraps the final generation layer and turns its packed values into Biome references.
    /// </summary>
    [System.Serializable]
    public class BiomeMap
    {
        public GenerationLayer generatedBiomes;

        public void Initialise(GenerationLayer generatedBiomes)
        {
            this.generatedBiomes = generatedBiomes;
        }

        public Biome[] GetBiomesForGeneration(ref Biome[] biomes, ref int[] heights, int x, int z, int width, int height)
        {
            // The cache is reset before GetData, because the layer arrays are presumably drawn
            // from IntCache and get reused.
            IntCache.ResetCache();
            // The arrays only grow. Longer arrays keep stale entries past width * height.
            if (biomes == null || biomes.Length < width * height)
            {
                biomes = new Biome[width * height];
            }
            if (heights == null || heights.Length < width * height)
            {
                heights = new int[width * height];
            }
            int[] newBiomes = generatedBiomes.GetData(x, z, width, height);

            for (int i = 0; i < width * height; i++)
            {
                biomes[i] = GetBiomeFromBiomeList(newBiomes[i], BiomeManager.Instance.biomes[0]);
                //Because we are going to iterate over all this data anyway, we might as well assign heights here 
                heights[i] = biomes[i].rainfall;
            }

            return biomes;
        }
        //Same as the above function however the list which was passed into here is re-used rather than collecting new blocks, to save memory
        public Biome[] GetBiomeGenAt(ref Biome[] listToReuse, int x, int z, int width, int length)
        {
            IntCache.ResetCache();

            if (listToReuse == null || listToReuse.Length < width * length)
            {
                listToReuse = new Biome[width * length];
            }
            int[] newBiomes = generatedBiomes.GetData(x, z, width, length);

            for (int i = 0; i < width * length; i++)
            {
                listToReuse[i] = GetBiomeFromBiomeList(newBiomes[i], BiomeManager.Instance.biomes[0]);
            }

            return listToReuse;
        }

        public Biome GetBiomeFromBiomeList(int rawData, Biome defaultBiome)
        {
            //Down the road when we add a decorator pallete we must add the idea of rainfall and temperature assessment
            int index = Biome.ExtractID(rawData);
            int temperature = Biome.ExtractTemperature(rawData);
            int rainfall = Biome.ExtractRainfall(rawData);
            if (index >= 0 && index < BiomeManager.Instance.biomes.Length)
            {
                Biome b = BiomeManager.Instance.biomes[index];
                if (b == null)
                {
                    return defaultBiome;
                }
                // This writes the temperature and rainfall into the shared Biome object, so the
                // last column looked up wins for every caller.
                b.temperature = temperature;
                b.rainfall = rainfall;
                return b;
            }

            Debug.LogError("Invalid biome ID: " + index);

            // An out-of-range ID falls back to biome 0.
            return BiomeManager.Instance.biomes[0];
        }
    }
}
