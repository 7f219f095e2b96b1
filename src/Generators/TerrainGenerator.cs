using System.Collections.Generic;
using UnityEngine;
using Braroria.Biomes;

namespace Braroria.Generators
{
    /// <summary>
    /// Fills a chunk column by column: the biome from the biome map, its height from the noise,
    /// smoothed against the neighbouring columns, then Biome.GetBlock for every block.
    /// </summary>
    public static class TerrainGenerator
    {
        public static FractalNoise noiseValues;

        static Biome[] biomes;
        static int[] rainfall;

        public static void Initialise()
        {
            noiseValues = new FractalNoise(GameData.Instance.worldSeed);
        }

        /// <summary>
        /// fillBlocks false gives a chunk loaded from a save its biomes and ground heights only.
        /// </summary>
        public static void Generate(Chunk chunk, bool fillBlocks = true)
        {
            int width = ChunkManager.Instance.chunkWidth;
            int paddedWidth = width + 2;
            // One column of border on each side, so smoothing sees the neighbour chunks'
            // heights and the terrain meets at chunk edges.
            BiomeManager.Instance.biomeMap.GetBiomesForGeneration(ref biomes, ref rainfall, chunk.indexX - 1, chunk.indexZ - 1, paddedWidth, paddedWidth);
            double[] heights = new double[paddedWidth * paddedWidth];
            for (int z = 0; z < paddedWidth; z++)
                for (int x = 0; x < paddedWidth; x++)
                {
                    Biome biome = biomes[z * paddedWidth + x];
                    // The biome object is shared by its columns; each column's own rainfall is in
                    // the array.
                    biome.rainfall = rainfall[z * paddedWidth + x];
                    biome.GenerateTerrain(chunk.indexX + x - 1, chunk.indexZ + z - 1);
                    heights[z * paddedWidth + x] = biome.groundHeight;
                }

            List<int> neighbourHeights = new List<int>(4);
            for (int z = 0; z < width; z++)
                for (int x = 0; x < width; x++)
                {
                    int centre = (z + 1) * paddedWidth + x + 1;
                    Biome biome = biomes[centre];
                    neighbourHeights.Clear();
                    neighbourHeights.Add(Mathf.FloorToInt((float)heights[centre - 1]));
                    neighbourHeights.Add(Mathf.FloorToInt((float)heights[centre + 1]));
                    neighbourHeights.Add(Mathf.FloorToInt((float)heights[centre - paddedWidth]));
                    neighbourHeights.Add(Mathf.FloorToInt((float)heights[centre + paddedWidth]));
                    double height = heights[centre];
                    biome.groundHeight = height;
                    biome.SmoothHeight(neighbourHeights, ref height);
                    biome.groundHeight = height;

                    chunk.biomeData[z * width + x] = biome;
                    chunk.groundHeights[z * width + x] = Mathf.CeilToInt((float)height) - 1;
                    if (!fillBlocks)
                        continue;
                    System.Random random = new System.Random(GameData.Instance.worldSeed ^ ((chunk.indexX + x) * 73856093) ^ ((chunk.indexZ + z) * 19349663));
                    for (int y = 0; y < ChunkManager.Instance.chunkHeight; y++)
                    {
                        BlockType type = biome.GetBlock(chunk.indexY + y, random);
                        if (type != BlockType.Air)
                            chunk.SetBlockSimple(x, y, z, type, true);
                    }
                }
        }
    }

    /// <summary>
    /// Seeded gradient noise summed over octaves: each octave doubles the frequency and scales
    /// the amplitude by the persistence.
    /// </summary>
    public class FractalNoise
    {
        int[] permutation = new int[512];

        public FractalNoise(int seed)
        {
            System.Random random = new System.Random(seed);
            for (int i = 0; i < 256; i++)
                permutation[i] = i;
            for (int i = 255; i > 0; i--)
            {
                int j = random.Next(i + 1);
                int swap = permutation[i];
                permutation[i] = permutation[j];
                permutation[j] = swap;
            }
            for (int i = 0; i < 256; i++)
                permutation[i + 256] = permutation[i];
        }

        /// <summary>
        /// The octaves' sum divided by the sum of their amplitudes (times givenMax), in -1..1.
        /// </summary>
        public double GetNormalisedValue(double x, double z, NoiseData data)
        {
            double total = 0, max = 0;
            double frequency = data.frequency * data.scale;
            double amplitude = data.amplitude;
            for (int i = 0; i < data.octaves; i++)
            {
                total += Noise(x * frequency, z * frequency) * amplitude;
                max += amplitude;
                frequency *= 2;
                amplitude *= data.persistence;
            }
            if (max == 0)
                return 0;
            double value = total / (max * (data.givenMax == 0 ? 1 : data.givenMax));
            return value < -1 ? -1 : (value > 1 ? 1 : value);
        }

        double Noise(double x, double z)
        {
            int xi = (int)System.Math.Floor(x) & 255, zi = (int)System.Math.Floor(z) & 255;
            double xf = x - System.Math.Floor(x), zf = z - System.Math.Floor(z);
            double u = Fade(xf), v = Fade(zf);
            int a = permutation[xi] + zi, b = permutation[xi + 1] + zi;
            double bottom = Lerp(u, Gradient(permutation[a], xf, zf), Gradient(permutation[b], xf - 1, zf));
            double top = Lerp(u, Gradient(permutation[a + 1], xf, zf - 1), Gradient(permutation[b + 1], xf - 1, zf - 1));
            return Lerp(v, bottom, top);
        }

        static double Fade(double t)
        {
            return t * t * t * (t * (t * 6 - 15) + 10);
        }

        static double Lerp(double t, double a, double b)
        {
            return a + t * (b - a);
        }

        static double Gradient(int hash, double x, double z)
        {
            switch (hash & 7)
            {
                case 0: return x + z;
                case 1: return -x + z;
                case 2: return x - z;
                case 3: return -x - z;
                case 4: return x;
                case 5: return -x;
                case 6: return z;
                default: return -z;
            }
        }
    }
}
