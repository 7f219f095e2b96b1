using System;
using System.Collections.Generic;
using UnityEngine;
using ZalmeRa;
using Braroria.Generators;

namespace Braroria.Biomes
{
    public class Biome : MonoBehaviour
    {
        public enum TemperatureCategory : int
        {
            Ocean,
            Cold,
            Medium,
            Warm
        }
        /// <summary>
        /// The type of this biome
        /// </summary>
        public BiomeType type;
        /// <summary>
        /// The block used to generate the surface
        /// </summary>
        public BlockType grassBlock = BlockType.Grass;
        /// <summary>
        /// The block used to generate sub surface layer
        /// </summary>
        public BlockType dirtBlock = BlockType.Dirt;
        /// <summary>
        /// The block used to generate the bottom layer
        /// </summary>
        public BlockType stoneBlock = BlockType.Stone;
        /// <summary>
        /// If the brush should be able to select this biome
        /// </summary>
        public bool placeable = true;
        /// <summary>
        /// how far from the layer does the surface block start, so for 0 only the top layer will receive the surface blocks
        /// </summary>
        public int SurfaceDepth = 1;

        /// <summary>
        /// How far from the top layer is the bottom layer, i.e 0 would be just below the surface layer
        /// </summary>
        public int FillerDepth = 4;
        /// <summary>
        /// the minimum height that this biome's terrain can reach
        /// </summary>
        public float minHeight = 0.1f;
        /// <summary>
        /// the maximum height that this biome's terrain can reach
        /// </summary>
        public float maxHeight = 0.3f;
        /// <summary>
        /// the minimum height that this biome's terrain can reach with maximum hills
        /// </summary>
        public float minHillyHeight = 0.3f;
        /// <summary>
        /// the minimum height that this biome's terrain can reach with maximum hills
        /// </summary>
        public float maxHillyHeight = 0.5f;
        /// <summary>
        /// the minimum depth of the sub surface layer
        /// </summary>
        public int minDirtLayerHeight = 2;

        /// <summary>
        /// the maximum depth of the sub surface layer
        /// </summary>
        public int maxDirtLayerHeight = 4;
        /// <summary>
        /// the multiplier (on top of the global terrain scale * height) used to calculate terrain height, setting to zero will make the terrain well, flat
        /// </summary>
        public double terrainScale = 0.5;
        [HideInInspector]
        public double groundHeight = double.MaxValue;
        /// <summary>
        /// The temperature of this biome used for generation. Should typically range 0 - 2
        /// </summary>
        public int temperature;
        /// <summary>
        /// This is the min temperature for this biome, should be between 0 and 2 where 0 is the coldest and 2 is hottest
        /// </summary>
        public int minTemperature;
        /// <summary>
        /// This is the maximum temperature for this biome, should be between 0 and 2 where 0 is the coldest and 2 is hottest
        /// </summary>
        public int maxTemperature;
        /// <summary>
        /// This is the min rainfall for this biome as a percentage, 0 being dry 100 being soaked
        /// </summary>
        public int minRainFall;
        /// <summary>
        /// This is the maximum rainfall for this biome as a percentage, 0 being dry 100 being soaked
        /// </summary>
        public int maxRainFall;
        /// <summary>
        /// the rainfall of this biome used for generation. Ranges from 0 -100
        /// </summary>
        public int rainfall = 30;
        /// <summary>
        /// should snow particle effects be added to this biome
        /// </summary>
        public bool enableSnow;
        /// <summary>
        /// should rain particle effects be added to this biome
        /// </summary>
        public bool enableRain = true;
        /// <summary>
        /// the lowest level that trees can spawn at, expressed as a proportion between the terrain height at x,z and the max terrain height (terrainMaxHeight)
        /// </summary>
        public int minTreeLevel = 0;

        /// <summary>
        /// the maximum level that trees can spawn at, expressed as a proportion between the terrain height at x,z and the max terrain height (terrainMaxHeight)
        /// </summary>
        public int maxTreeLevel;
        /// <summary>
        /// the number of trees in this biome, typically this value should be between 0 - 40. 
        /// </summary>
        public float treesPerChunk;
        /// <summary>
        /// This is the type of tree that spawns in this biome
        /// </summary>
        public TreeType treeType;
        /// <summary>
        /// the maximum height possible
        /// </summary>
        public double terrainMaxHeight = 128f;
        /// <summary>
        /// Stores the block that can be spawned as a decoration, its just harder to do as an array as you have to specify which spawn counts, so its easier to just empty it or do this in a list
        /// </summary>
        public BlockType[] decorationTypes;
        /// <summary>
        /// the amount of times this decorator will be spawned for each chunk
        /// </summary>
        public float[] decoratorSpawnCountPerChunk;
        /// <summary>
        /// the minimum scale of the block, should be a value between 0 - 1
        /// </summary>
        public float[] minDecorationScale;

        /// <summary>
        /// the maximum scale of the block, should be a value between 0 - 1
        /// </summary>
        public float[] maxDecorationScale;

        /// <summary>
        /// lets you distribute when a scale is selected
        /// </summary>
        public AnimationCurve[] decortionScaleDistribution;

        /// <summary>
        /// the type of herds that can be spawned in this biome
        /// </summary>
        public AnimalTypes[] herdTypes;
        /// <summary>
        /// The chance of a herd to spawn
        /// </summary>
        public float[] herdSpawnChance;
        /// <summary>
        /// The minimum number of animals in a herd
        /// </summary>
        public int[] minHerdSize;
        /// <summary>
        /// The maximum number of animals in a herd
        /// </summary>
        public int[] maxHerdSize;

        /// <summary>
        /// the type of structures that can be spawned in this biome
        /// </summary>
        public Structures[] structureTypes;
        /// <summary>
        /// The chance of a structure to spawn
        /// </summary>
        public float[] structureSpawnChance;
        /// <summary>
        /// The minimum height a structure can spawn at, can be clamped to the biome height
        /// </summary>
        public int[] minStructureSpawnHeight;
        /// <summary>
        /// The maximum height a structure can spawn at, can be clamped to the biome height
        /// </summary>
        public int[] maxStructureSpawnHeight;

        /// <summary>
        /// Returns a category depending on if this temperature is cold medium or warm
        /// </summary>
        public TemperatureCategory GetTemperatureCategory()
        {
            return GetTemperatureCategory(temperature);
        }

        /// <summary>
        /// Given the current temperature it will return a catergory for cold medium and warm
        /// </summary>
        public static TemperatureCategory GetTemperatureCategory(int temperature)
        {
            // On the 0 to 2 scale, 0 is cold, 1 is medium and 2 is warm.
            if (temperature < 0.2)
            {
                return TemperatureCategory.Cold;
            }

            if (temperature < 2)
            {
                return TemperatureCategory.Medium;
            }

            return TemperatureCategory.Warm;
        }

        public int CanSpawnDecoration(BlockType type)
        {
            for(int i = 0; i < decorationTypes.Length; i++)
            {
                if(decorationTypes[i] == type)
                {
                    return i;
                }
            }

            return -1;
        }
        public BlockType GetBlock(int worldY, System.Random randomValues)
        {
            if (worldY < WorldSettings.Instance.maxBedrockLevel)
            {
                // The bottom layer is always bedrock. Below the bedrock limit, each level has a 1
                // in maxBedrockLevel chance of bedrock.
                if (worldY < 1 || randomValues.Next(WorldSettings.Instance.maxBedrockLevel) == 0)
                {
                    return BlockType.Bedrock;
                }
            }

            // This fills water only above low ground and below sea level. It depends on
            // CalculateHeight having run first, since groundHeight starts at double.MaxValue.
            if (groundHeight < WorldSettings.Instance.seaLevel && worldY > groundHeight && worldY < WorldSettings.Instance.seaLevel)
            {
                return BlockType.Water;
            }

            // The dirt depth is re-rolled for each block, so the stone line is jagged. Random.Next
            // needs maxDirtLayerHeight to be at least minDirtLayerHeight.
            if ((groundHeight - (minDirtLayerHeight + randomValues.Next(maxDirtLayerHeight - minDirtLayerHeight))) > worldY)
            {
                return stoneBlock;
            }
            else if (groundHeight - 1 > worldY)
            {
                return dirtBlock;
            }
            else if (groundHeight > worldY)
            {
                return grassBlock;
            }

            return BlockType.Air;
        }


        public void GenerateTerrain(double x, double z)
        {
            //First sample the noise map to get the base height
            CalculateHeight(x, z);
        }

        void CalculateHeight(double x, double z)
        {
            double newHeight = TerrainGenerator.noiseValues.GetNormalisedValue(x, z, BiomeManager.Instance.terrainHeightNoise);
            // An exact zero is nudged up so later code never sees a height of zero.
            if (newHeight == 0)
            {
                newHeight = 0.0001f;
            }

            // Only biome type 0 mirrors negative noise. For other types, negative noise goes below
            // the minimum through LerpUnclamped.
            if (newHeight < 0 && (int)type == 0)
            {
                newHeight *= -1;
            }

            float hilliness;
            //if we havent manually specified rain fall ignor it
            if (minRainFall == 0 && maxRainFall == 0)
            {
                hilliness = 0;
            }
            else
            {
                // More rainfall within the biome's range gives more hilliness, which moves the
                // range toward the hilly limits.
                hilliness = LairMaths.ProportionalOffset(rainfall, minRainFall, maxRainFall);
            }
            //work out min and max from hilly and non hilly
            double maximum = Mathf.Lerp(maxHeight, maxHillyHeight, hilliness);
            double minimum = Mathf.Lerp(minHeight, minHillyHeight, hilliness);
            newHeight = Mathf.LerpUnclamped((float)minimum, (float)maximum, (float)newHeight);

            // Heights are measured up from sea level. For example, sea level 64, height 0.2 and
            // max height 100 give a ground height of 84.
            groundHeight = WorldSettings.Instance.seaLevel + (newHeight * WorldSettings.Instance.maxTerrainHeight);
        }

        /// <summary>
        /// this function uses the surrounding blocks to generate a better terrain height, basically we want to remove any cliffs which dont make the world very navigatable
        /// </summary>
        public void SmoothHeight(List<int> neighbourHeights, ref double currentHeight)
        {
            double diff = double.MaxValue;
            int blockToUse = -1;
            int currentIndex = Mathf.FloorToInt((float)currentHeight);
            for (int i = 0; i < neighbourHeights.Count; i++)
            {
                // This picks the closest neighbour that differs by more than one block.
                int difference = Mathf.Abs(neighbourHeights[i] - currentIndex);
                if (difference > 1 && difference < diff)
                {
                    diff = difference;
                    blockToUse = i;
                }
            }
            if (blockToUse > -1)
            {
                // The result lands 1.1 below a higher neighbour or 1.1 above a lower one, capping
                // the step at about one block.
                currentHeight = (neighbourHeights[blockToUse] + (neighbourHeights[blockToUse] > groundHeight ? -1.1 : 1.1));
            }
        }

        /// <summary>
        /// These lists are shared and static, so SelectBiome is not reentrant.
        /// </summary>
        static CachedList<int> validTemperatures = new CachedList<int>();
        static CachedList<int> validRainFalls = new CachedList<int>();

        /// <summary>
        /// Given the parameters for a point will provide back the biome which should be generated at it with the highest suitability
        /// THIS IS A FAIRLY SLOW OPERATION (for the machines on which this project will be built on) as it performs multiple passes, henceforth its to be run a single time per column by the chunk managers! 
        /// </summary>
        public static int SelectBiome(int temperature, int rainfall, GenerationLayer generationlayer)
        {
            int biomeID = 1;

            validTemperatures.Clear();
            validRainFalls.Clear();
            for (int i = 1; i < BiomeManager.Instance.biomes.Length; i++)
            {
                // The bounds are strict on both ends, so a temperature equal to min or max
                // excludes the biome. Index 0 is never a candidate.
                if (BiomeManager.Instance.biomes[i].placeable && BiomeManager.Instance.biomes[i].maxTemperature > temperature && BiomeManager.Instance.biomes[i].minTemperature < temperature)
                {
                    validTemperatures.Add(i);
                }
            }

            int tempLength = validTemperatures.Count;
            try
            {
                for (int i = 0; i < tempLength; i++)
                {
                    if (BiomeManager.Instance.biomes[validTemperatures[i]].maxRainFall > rainfall && BiomeManager.Instance.biomes[validTemperatures[i]].minRainFall < rainfall)
                    {
                        validRainFalls.Add(validTemperatures[i]);
                    }
                }
            }
            catch(Exception e)
            {
                Debug.LogError(e.Message + ", " + e.StackTrace);
            }

            if (validRainFalls.Count == 1)
            {
                biomeID = validRainFalls[0];
            }
            else if (validRainFalls.Count > 1)
            {
                // With several matches, the choice comes from the layer's seeded random, so the
                // same seed picks the same biome.
                biomeID = validRainFalls[generationlayer.NextInt(validRainFalls.Count)];
            }

            // When nothing matches, biome 1 is the fallback.
            return CreateRawData(biomeID, temperature, rainfall);
        }

        public static int CreateRawData(int biomeID, int temperature, int rainfall)
        {
            // Packs the values as decimal fields. The ID is in the millions, temperature in the
            // thousands, and rainfall is 0 to 999. For example, ID 3, temperature 2 and rainfall
            // 45 give 3002045. Temperature and rainfall above 999 would spill into the next field.
            return (biomeID * 1000000) + (temperature * 1000) + (rainfall);
        }

        public static int ExtractID(int rawInput)
        {
            return rawInput / 1000000;
        }

        public static int ExtractTemperature(int rawInput)
        {
            return (rawInput / 1000) % 1000;
        }

        public static int ExtractRainfall(int rawInput)
        {
            return rawInput % 1000;
        }

        public static bool IsBiomeOceanic(int rawInput)
        {
            // Any raw value below 1000000 has biome ID 0.
            return rawInput < 1000000;
        }
    }
}
