/*
 * Builds a chain of biome generation layers from four parallel inspector lists and hands the last
 * one to the biome map, which other generation code samples for biome data. Each entry i picks a
 * layer type, a seed, the index of an earlier layer to use as input, and an optional extra value.
 * GenerateBiomes constructs the layers in list order, so a layer can only take inputs built before
 * it. The final layer gets the world seed and becomes the map's source. The remaining methods look
 * up a biome's settings by ID or enum value.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ZalmeRa;
using System.Linq;

namespace Braroria.Biomes
{
    public class BiomeManager : MonoBehaviour
    {
        /// <summary>
        /// Each value selects one constructor in the GenerateBiomes switch; a value with no case
        /// there reaches the default branch, which logs and stops the build.
        /// </summary>
        public enum LayerType
        {
            IslandGeneration,
            FuzzyZoom,
            AddIslands,
            Zoom,
            RemoveExcessOcean,
            AddTemperatures,
            DeepOcean,
            InitialiseRivers,
            BiomeGeneration,
            MagnifyZoom,
            RiverGeneration,
            Smooth,
            Beaches,
            MergeRivers,
            TemperatureZoom,
            AddRainfall
        }


        /// <summary>
        /// Set in Start before Initialise runs; Biome and BiomeMap read biomes and
        /// terrainHeightNoise through this static, so whichever instance starts last is the one
        /// they see.
        /// </summary>
        public static BiomeManager Instance;

        /// <summary>
        /// Indexed by biome ID: BiomeType values cast straight to indices in GetBiome,
        /// Biome.SelectBiome starts its search at slot 1, and BiomeMap falls back to slot 0.
        /// </summary>
        public Biome[] biomes;

        public NoiseData terrainHeightNoise;

        /// <summary>
        /// Read together at the same index i: generationTypes picks the layer, generationSeeds its
        /// seed, parentLayer its input, otherParameters its extra value. Each list needs an entry
        /// at every index whose layer type reads it.
        /// </summary>
        public List<LayerType> generationTypes = new List<LayerType>();
        public List<int> generationSeeds = new List<int>();
        public List<int> parentLayer = new List<int>(); //for layers which can be re-used i.e sometimes you need 2 zoom layers with different input data, the other layer sorts this thru
        public List<int> otherParameters = new List<int>(); //some layers need an extra parameter to help them differentiate functionality, instead of setting up one class for every layer type we just hit them up with params

        //used by the generation managers to determine biome information
        public BiomeMap biomeMap = new BiomeMap();

        /// <summary>
        /// Holds one slot per position in generationTypes, up to the last layer built, so
        /// parentLayer and otherParameters values can address it directly by position.
        /// </summary>
        public List<GenerationLayer> generatedLayers = new List<GenerationLayer>();

        void Start()
        {
            Instance = this;
            Initialise();
        }

        public void Initialise()
        {
            if (biomeMap == null)
            {
                biomeMap = new BiomeMap();
            }
            GenerateBiomes();
        }

        public void GenerateBiomes()
        {
            // Passing the full count as the end index builds every configured layer.
            GenerateBiomes(0, generationTypes.Count);
        }
        //Given the above parameters will generate a landmass 

        public void GenerateBiomes(int offset, int previewCount)
        {
            // A count below 1 returns before the clear, so the previous layers and the biome map
            // stay as they were.
            if (previewCount < 1)
            {
                return;
            }
            generatedLayers.Clear();
            // The offset only skips building layers. Their slots stay empty, so parentLayer
            // indices still refer to the positions in generatedLayers.
            for (int i = 0; i < offset; i++)
                generatedLayers.Add(null);
            // previewCount is an end index, not a count from offset: with offset 2 and
            // previewCount 5, layers 2, 3 and 4 are built. Each parentLayer[i] must be below i,
            // because only slots 0 to i-1 exist when layer i is made.
            for (int i = offset; i < generationTypes.Count && i < previewCount; i++)
            {
                switch (generationTypes[i])
                {
                    case LayerType.IslandGeneration:
                        generatedLayers.Add(new IslandGenerationLayer(generationSeeds[i], otherParameters[i]));
                        break;
                    case LayerType.FuzzyZoom:
                        generatedLayers.Add(new FuzzyZoomGenerationLayer(generationSeeds[i], generatedLayers[parentLayer[i]]));
                        break;
                    case LayerType.AddIslands:
                        // Here otherParameters is a flag, true only when it equals 1.
                        generatedLayers.Add(new AddIslandGenerationLayer(generationSeeds[i], generatedLayers[parentLayer[i]], otherParameters[i] == 1));
                        break;
                    case LayerType.Zoom:
                        generatedLayers.Add(new ZoomGenerationLayer(generationSeeds[i], generatedLayers[parentLayer[i]]));
                        break;
                    case LayerType.RemoveExcessOcean:
                        generatedLayers.Add(new RemoveOceanExcessGenerationLayer(generationSeeds[i], generatedLayers[parentLayer[i]]));
                        break;
                    case LayerType.AddTemperatures:
                        generatedLayers.Add(new AddTemperaturesGenerationLayer(generationSeeds[i], generatedLayers[parentLayer[i]], otherParameters[i]));
                        break;
                    case LayerType.DeepOcean:
                        generatedLayers.Add(new DeepOceanGeneration(generationSeeds[i], generatedLayers[parentLayer[i]]));
                        break;
                    case LayerType.InitialiseRivers:
                        generatedLayers.Add(new InitialiseRiverGeneration(generationSeeds[i], generatedLayers[parentLayer[i]]));
                        break;
                    case LayerType.BiomeGeneration:
                        // BiomeGeneration and MergeRivers take a second input layer, whose slot
                        // index comes from otherParameters rather than parentLayer.
                        generatedLayers.Add(new BiomeGeneration(generationSeeds[i], generatedLayers[parentLayer[i]], generatedLayers[otherParameters[i]]));
                        break;
                    case LayerType.MagnifyZoom:
                        generatedLayers.Add(ZoomGenerationLayer.Magnify(generationSeeds[i], generatedLayers[parentLayer[i]], otherParameters[i]));
                        break;
                    case LayerType.RiverGeneration:
                        generatedLayers.Add(new RiverGeneration(generationSeeds[i], generatedLayers[parentLayer[i]], otherParameters[i]));
                        break;
                    case LayerType.Smooth:
                        generatedLayers.Add(SmoothGenerationLayer.Smooth(generationSeeds[i], generatedLayers[parentLayer[i]], otherParameters[i]));
                        break;
                    case LayerType.Beaches:
                        generatedLayers.Add(new BeachGenerationLayer(generationSeeds[i], generatedLayers[parentLayer[i]]));
                        break;
                    case LayerType.MergeRivers:
                        generatedLayers.Add(new MergeRivers(generationSeeds[i], generatedLayers[parentLayer[i]], generatedLayers[otherParameters[i]]));
                        break;
                    case LayerType.TemperatureZoom:
                        generatedLayers.Add(TemperatureZoom.Magnify(generationSeeds[i], generatedLayers[parentLayer[i]], otherParameters[i]));
                        break;
                    case LayerType.AddRainfall:
                        generatedLayers.Add(new AddRainfall(generationSeeds[i], generatedLayers[parentLayer[i]], otherParameters[i]));
                        break;

                    default:
                        Debug.LogError("Unknown layer type detected! If you made a new one add it to this switch statement so it is run properly");
                        // Returning here skips seeding and the map update, so biomeMap keeps its
                        // old layer while generatedLayers holds only the layers built so far.
                        return;
                }
            }

            // Only the last built layer is given the world seed and passed to the map. With
            // previewCount 3, that is layer 2.
            generatedLayers[generatedLayers.Count - 1].SetWorldGenerationSeed(GameData.Instance.worldSeed);
            biomeMap.Initialise(generatedLayers[generatedLayers.Count - 1]);
        }

        public Biome GetBiome(BiomeType type)
        {
            return biomes[(int)type];
        }

        public Biome.TemperatureCategory GetTemperatureCategory(BiomeType biome)
        {
            return biomes[(int)biome].GetTemperatureCategory();
        }

        public Biome.TemperatureCategory GetTemperatureCategory(int biomeID)
        {
            // IDs past the end of the array fall back to Medium. For example, with 8 biomes, ID 8
            // returns Medium instead of indexing out of range.
            if (biomeID < biomes.Length)
            {
                return biomes[biomeID].GetTemperatureCategory();
            }
            return Biome.TemperatureCategory.Medium;
        }

        public bool IsBiomeSnowy(int biomeID)
        {
            // IDs greater than the array length are shifted down by 128 before the lookup. For
            // example, with 10 biomes, 130 reads slot 2.
            if (biomeID > biomes.Length)
            {
                biomeID -= 128;
            }
            return biomes[biomeID].enableSnow;
        }
    }
}
