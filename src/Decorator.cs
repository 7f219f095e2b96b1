/*
 * Populates a generated chunk after its terrain exists. Decorate reseeds the shared
 * GameData.threadedRandom from the chunk's indices, runs GenerateDecorations only for the
 * ground-level chunk row, then runs every configured OreGenerator over the chunk.
 * GenerateDecorations sums per-column biome data into reused arrays and lists, then places bushes,
 * structures, trees and herds in that fixed order from the same random stream. The public ravine
 * and cave fields are tuning values that RavineGenerator and CaveGenerator read through the static
 * Instance, so Start must have run before any decoration or carving.
 */
using UnityEngine;
using Braroria.Generators;
using System.Collections.Generic;
using Braroria.Biomes;

namespace Braroria
{
    /// <summary>
    /// Decorator class that contains singular Decorate call. Used for decorating the terrain with structures, trees and bushes after initialization.
    /// </summary>
    public class Decorator : MonoBehaviour
    {
        /// <summary>
        /// Set in Start; CaveGenerator and RavineGenerator read every tuning value through it, so
        /// it is null until Start has run.
        /// </summary>
        public static Decorator Instance;

        /// <summary>
        /// Fixed constant mixed with the chunk indices when Decorate reseeds; it differs from the
        /// constant Generator.Generate passes for carving.
        /// </summary>
        private const int DeocrationsRandomSeed = 8077938;

        /// <summary>
        /// Chunk being decorated; set first in Decorate and read by GenerateDecorations and
        /// GenerateOre.
        /// </summary>
        private Chunk chunk;
        /// <summary>
        /// Distinct decoration block types across the chunk's biomes in first-seen order; the bush
        /// loop visits them in this order, which fixes the order of random draws.
        /// </summary>
        private List<BlockType> decorationTypes = new List<BlockType>();
        /// <summary>
        /// Run in array order for every decorated chunk, after any decorations.
        /// </summary>
        public OreGenerator[] oreGenerators;

        #region Decoration Variables
        /// <summary>
        /// Attempt counts indexed by (int)BlockType; sized 47 in Start, so a decoration type whose
        /// value is 47 or more would throw IndexOutOfRangeException.
        /// </summary>
        private float[] decorationChances;

        /// <summary>
        /// Summed herd chance indexed by (int)AnimalTypes; slot 0 is filled but never drawn for.
        /// </summary>
        private float[] herdsChance;

        /// <summary>
        /// Summed structure chance indexed by (int)Structures, four slots; slot 0 is filled but
        /// never drawn for.
        /// </summary>
        private float[] structuresChance;

        /// <summary>
        /// For each herd type, every column's biome that lists it, duplicates included, so a biome
        /// covering more columns is picked more often.
        /// </summary>
        private List<Biome>[] herdBiomes;
        private List<Biome>[] structureBiomes;
        #endregion

        public bool ravinesEnabled = true;
        public int ravineSpawnChance = 50; // The higher the value, the less likely it is to spawn
        /// <summary>
        /// GenerateRavine adds this to the curve-scaled width, so it is the radius at a ravine's
        /// ends and the floor of its peak radius.
        /// </summary>
        public double ravineMinWidth = 1.5f;
        public double ravineMaxWidth = 4;
        public AnimationCurve ravineWidthCurve = AnimationCurve.Linear(0, 0, 1, 1);
        public AnimationCurve ravineLengthCurve = AnimationCurve.Linear(0, 0, 1, 1);
        /// <summary>
        /// Sets the vertical radius as a multiple of the horizontal one and also divides the
        /// vertical term in the carve test.
        /// </summary>
        public double ravineHeightRatio = 3;
        public float ravineWidthDeviation = .25f;
        public float ravineDirectionDeviation = 4;
        public float ravineHeightDeviation = 2f;
        public int ravineDirectionSmoothing = 15;
        public int ravineMinLength = 90;
        public int ravineMaxLength = 120;

        public bool cavesEnabled = true;
        public AnimationCurve cavesWidthCurve = AnimationCurve.Linear(0, 0, 1, 1);
        public AnimationCurve cavesLengthCurve = AnimationCurve.Linear(0, 0, 1, 1);
        public AnimationCurve cavernWidthCurve = AnimationCurve.Linear(0, 0, 1, 1);
        public float cavesMinWidth = 1.5f;
        public float cavesMaxWidth = 4;
        /// <summary>
        /// A cave is thickened when 1 + Next(99) is at most this, so 10 passes on 10 of 99 rolls.
        /// </summary>
        public int thickerCaveChance = 10;
        public int thickerCavesMaxScale = 4;
        public int cavesMinLength = 90;
        public int cavesMaxLength = 120;
        public int cavesMinSpawnHeight = 5;
        public int caveSpawnChance = 90; // The higher the value, the less likely caves are going to spawn
        public int caveLowerDecayChance = 6;
        public float cavesDirectionDeviation = 4;
        public float caveDirectionDeviationStrength = .1f;
        public float cavesDepthScale = 1f;
        public float cavesDirectionDeviationDecay = .75f;
        public float cavesDepthDeviationSmoothing = .9f;
        public float cavesLowDepthDecay = .9f;
        public float cavesNormalDepthDecay = .7f;
        /// <summary>
        /// Half-range of the random depth kick added each step; it has no initializer, so unless
        /// set the depth only decays and never wanders.
        /// </summary>
        public float cavesDepthRange;
        public bool enableCaverns = true;
        public int cavernSpawnChance = 4; // The higher the value, the less likely caverns are going to spawn
        public int cavernMinWidth = 1;
        public int cavernMaxWidth = 6;
        #region Monobehaviour Functions
        /// <summary>
        /// Allocates the reused arrays once; their sizes must exceed the largest BlockType,
        /// AnimalTypes and Structures values used as indices.
        /// </summary>
        void Start()
        {
            Instance = this;

            decorationChances = new float[47];

            herdsChance = new float[3];
            herdBiomes = new List<Biome>[3];

            structuresChance = new float[4];
            structureBiomes = new List<Biome>[4];

            for (int i = 0; i < herdBiomes.Length; i++)
                herdBiomes[i] = new List<Biome>();

            for (int i = 0; i < structureBiomes.Length; i++)
                structureBiomes[i] = new List<Biome>();
        }
        #endregion

        #region Decoration Functions
        /// <summary>
        /// General Decorate function that's called from generator
        /// </summary>
        /// <param name="chunk"></param>
        public void Decorate(Chunk chunk)
        {
            this.chunk = chunk;
            // Every draw below, including ore placement, comes from GameData.threadedRandom after
            // this reseed with the chunk's indices and DeocrationsRandomSeed.
            GameData.ChangeRandomSeed(chunk.indexX, chunk.indexY, chunk.indexZ, DeocrationsRandomSeed);

            // Bushes and such need to be only generated in the lowest chunk (otherwise fire around the base would create plants over it)
            if (chunk.chunkIndex.Y == WorldSettings.Instance.groundLevelChunkY)
                GenerateDecorations();

            // Ores share the stream with decorations, so in ground-level chunks any change in how
            // many decoration draws are made shifts where ores land.
            for (int i = 0; i < oreGenerators.Length; i++)
                GenerateOre(oreGenerators[i]);
        }

        /// <summary>
        /// Called to generate decorations, biome-based and structures
        /// </summary>
        void GenerateDecorations()
        {
            // Reset per call because these are fields shared across chunks.
            for (int i = 0; i < decorationChances.Length; i++)
                decorationChances[i] = 0;

            decorationTypes.Clear();
            /* Type of biomes in the chunk are required 
             * for correct decoration generation based on each column (tile column has its own biome) */
            Biome chunkBiome;

            // biomeData holds one Biome per tile column, indexed z * chunkWidth + x, so each
            // column adds its own counts.
            for (int i = 0; i < chunk.biomeData.Length; i++)
            {
                // Populate info about needed spawn chances
                for (int j = 0; j < chunk.biomeData[i].decorationTypes.Length; j++)
                {
                    if (!decorationTypes.Contains(chunk.biomeData[i].decorationTypes[j]))
                        decorationTypes.Add(chunk.biomeData[i].decorationTypes[j]);

                    // Example: 256 columns each adding 0.01 of one type sum to 2.56, and the loop
                    // below then tries j = 0, 1 and 2, three placements.
                    decorationChances[(int)chunk.biomeData[i].decorationTypes[j]] += chunk.biomeData[i].decoratorSpawnCountPerChunk[j];
                }
            }

            for (int i = 0; i < decorationTypes.Count; i++)
            {
                // The float total is compared directly, so a fractional sum rounds up to the next
                // whole number of attempts.
                for (int j = 0; j < decorationChances[(int)decorationTypes[i]]; j++)
                {
                    int currentTileX = GameData.threadedRandom.Next(ChunkManager.Instance.chunkWidth);
                    int currentTileZ = GameData.threadedRandom.Next(ChunkManager.Instance.chunkWidth);

                    chunkBiome = chunk.biomeData[currentTileZ * ChunkManager.Instance.chunkWidth + currentTileX];
                    // A result above -1 is used as the index into the biome's scale curve and min
                    // and max scale arrays below.
                    int spawnable = chunkBiome.CanSpawnDecoration(decorationTypes[i]);
                    if (spawnable > -1)
                    {
                        // Ground height is in world units; adding 1 and subtracting chunk.indexY
                        // gives the chunk-local y of the tile above ground, negative when the
                        // ground lies below this chunk.
                        int YPosition = chunk.GetGroundPosition(currentTileX, currentTileZ) + 1 - chunk.indexY;
                        // Decorations go only on top of the column biome's grass block.
                        if (YPosition > -1 && chunk.GetBlockType(currentTileX, YPosition - 1, currentTileZ) == chunkBiome.grassBlock)
                        {
                            chunk.SetBlockSimple(
                            currentTileX,
                            YPosition,
                            currentTileZ,
                            decorationTypes[i],
                            true);
                            chunk.SetBlockDirectionSimple(currentTileX, YPosition, currentTileZ, Direction.Front);

                            // The biome's curve shapes where in the min to max scale range the
                            // draw lands.
                            float scaleKey = chunkBiome.decortionScaleDistribution[spawnable].Evaluate(GameData.threadedRandom.NextFloat());
                            float scale = Mathf.Lerp(chunkBiome.minDecorationScale[spawnable], chunkBiome.maxDecorationScale[spawnable], scaleKey);

                            // A scale of exactly 1 stores no offset or scale.
                            if (scale != 1)
                            {
                                // Based on difference, resize should be positional offset
                                float diff = (1 - scale) * .5f;
                                // Example: scale 0.6 gives diff 0.2 and an x and z offset anywhere
                                // in [-0.2, 0.2]; scale 1.4 gives diff -0.2 and the same range, so
                                // the shift is at most half the size change.
                                chunk.SetDecorationOffsetAndScale(
                                currentTileX,
                                YPosition,
                                currentTileZ,
                                new Vector3(Mathf.Lerp(-diff, diff, GameData.threadedRandom.NextFloat()), 0, Mathf.Lerp(-diff, diff, GameData.threadedRandom.NextFloat())),
                                scale);
                            }
                        }
                    }
                }
            }

            // Fill structures
            for (int i = 0; i < structuresChance.Length; i++)
                structuresChance[i] = 0;

            // Cleared and refilled so each chunk picks only from its own biomes.
            for (int i = 0; i < structureBiomes.Length; i++)
                structureBiomes[i].Clear();

            for (int i = 0; i < chunk.biomeData.Length; i++)
            {
                for (int j = 0; j < chunk.biomeData[i].structureTypes.Length; j++)
                {
                    structuresChance[(int)chunk.biomeData[i].structureTypes[j]] += chunk.biomeData[i].structureSpawnChance[j];
                    structureBiomes[(int)chunk.biomeData[i].structureTypes[j]].Add(chunk.biomeData[i]);
                }
            }

            float decimalCount;
            float achiveChance;

            int instanceCount;
            // Starts at 1, so the structure type with value 0 is never placed.
            for (int i = 1; i < structuresChance.Length; i++)
            {
                decimalCount = GameData.threadedRandom.Next(ChunkManager.Instance.squaredWidth);
                achiveChance = GameData.threadedRandom.Next((int)structuresChance[i]);
                instanceCount = 0;
                // Each pass compares a draw in [0, chance) with one in [0, squaredWidth) and
                // lowers the chance by squaredWidth on success. Example with squaredWidth 256 and
                // chance 600: the chance steps through 344, 88 and -168, so up to three instances;
                // a chance of 0 draws 0 and places none.
                while (achiveChance > decimalCount)
                {
                    instanceCount++;
                    structuresChance[i] -= ChunkManager.Instance.squaredWidth;
                    if (structuresChance[i] > 0)
                    {
                        decimalCount = GameData.threadedRandom.Next(ChunkManager.Instance.squaredWidth);
                        achiveChance = GameData.threadedRandom.Next((int)structuresChance[i]);
                    }
                    else
                        break;
                }

                for (int j = 0; j < instanceCount; j++)
                {
                    int currentTileX = GameData.threadedRandom.Next(ChunkManager.Instance.chunkWidth);
                    int currentTileZ = GameData.threadedRandom.Next(ChunkManager.Instance.chunkWidth);

                    // Picks one biome entry that lists this type, then scans its slots for the
                    // matching height settings.
                    chunkBiome = structureBiomes[i][GameData.threadedRandom.Next(structureBiomes[i].Count)];
                    for (int k = 0; k < chunkBiome.structureTypes.Length; k++)
                    {
                        if ((int)chunkBiome.structureTypes[k] == i)
                        {
                            int spawnHeight;

                            // A negative minimum means surface placement on the chosen column; a
                            // chunk-local y below 0 skips this instance, otherwise the height is
                            // drawn from the biome's range as is.
                            if (chunkBiome.minStructureSpawnHeight[k] < 0)
                            {
                                spawnHeight = chunk.GetGroundPosition(currentTileX, currentTileZ) + 1 - chunk.indexY;
                                if (spawnHeight < 0)
                                    break;
                            }
                            else
                                spawnHeight = chunkBiome.minStructureSpawnHeight[k] + GameData.threadedRandom.Next(chunkBiome.maxStructureSpawnHeight[k] - chunkBiome.minStructureSpawnHeight[k]);

                            StructureData.PlaceStructure((Structures)i, chunk, new Index(currentTileX, spawnHeight, currentTileZ));
                            k = 4; // Structure was spawned, break a loop
                        }
                    }
                }
            }

            // Sum of per-column tree rates; like the bush counts, a fractional total rounds up in
            // the loop below.
            float expectedTreesPerChunk = 0;
            for (int i = 0; i < chunk.biomeData.Length; i++)
                expectedTreesPerChunk += chunk.biomeData[i].treesPerChunk;

            for (int i = 0; i < expectedTreesPerChunk; i++)
            {
                int x = GameData.threadedRandom.Next(ChunkManager.Instance.chunkWidth);
                int z = GameData.threadedRandom.Next(ChunkManager.Instance.chunkWidth);

                chunkBiome = chunk.biomeData[z * ChunkManager.Instance.chunkWidth + x];
                // The y passed is the chunk-local tile above ground and is not range-checked here;
                // the chunk is passed by ref.
                TreeGenerator.Instance.Generate(x, chunk.GetGroundPosition(x, z) + 1 - chunk.indexY, z, ref chunk, chunkBiome);
            }

            /* Fill herds */
            for (int i = 0; i < herdsChance.Length; i++)
                herdsChance[i] = 0;

            for (int i = 0; i < herdBiomes.Length; i++)
                herdBiomes[i].Clear();

            for (int i = 0; i < chunk.biomeData.Length; i++)
            {
                for (int j = 0; j < chunk.biomeData[i].herdTypes.Length; j++)
                {
                    herdsChance[(int)chunk.biomeData[i].herdTypes[j]] += chunk.biomeData[i].herdSpawnChance[j];
                    // Same per-column collection as for structures, so larger biomes weigh more in
                    // the pick below.
                    herdBiomes[(int)chunk.biomeData[i].herdTypes[j]].Add(chunk.biomeData[i]);
                }
            }

            // Same success-count scheme as structures; herd type 0 is skipped.
            for (int i = 1; i < herdsChance.Length; i++)
            {
                decimalCount = GameData.threadedRandom.Next(ChunkManager.Instance.squaredWidth);
                achiveChance = GameData.threadedRandom.Next((int)herdsChance[i]);
                instanceCount = 0;
                while (achiveChance > decimalCount)
                {
                    instanceCount++;
                    herdsChance[i] -= ChunkManager.Instance.squaredWidth;
                    if (herdsChance[i] > 0)
                    {
                        decimalCount = GameData.threadedRandom.Next(ChunkManager.Instance.squaredWidth);
                        achiveChance = GameData.threadedRandom.Next((int)herdsChance[i]);
                    }
                    else
                        break;
                }

                for (int j = 0; j < instanceCount; j++)
                {
                    int currentTileX = GameData.threadedRandom.Next(ChunkManager.Instance.chunkWidth);
                    int currentTileZ = GameData.threadedRandom.Next(ChunkManager.Instance.chunkWidth);

                    int YPosition = chunk.GetGroundPosition(currentTileX, currentTileZ) + 1 - chunk.indexY;

                    // Herds are only placed when the ground is inside or above this chunk.
                    if (YPosition > -1)
                    {
                        chunkBiome = herdBiomes[i][GameData.threadedRandom.Next(herdBiomes[i].Count)];
                        for (int k = 0; k < chunkBiome.herdTypes.Length; k++)
                        {
                            if ((int)chunkBiome.herdTypes[k] == i)
                            {
                                // Example: minHerdSize 2 and maxHerdSize 5 give sizes 2, 3 or 4;
                                // equal bounds give exactly the minimum.
                                int herdSize = chunkBiome.minHerdSize[k] + GameData.threadedRandom.Next(chunkBiome.maxHerdSize[k] - chunkBiome.minHerdSize[k]);
                                HerdManager.Instance.Generate(currentTileX, YPosition, currentTileZ, chunk, (AnimalTypes)i, herdSize);
                                k = 3;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Ore generator that determines portions of each ore for a chunk and where they are going to be spawned
        /// </summary>
        /// <param name="generator"></param>
        void GenerateOre(OreGenerator generator)
        {
            // The range is corrected in place, so the generator keeps the new values for later
            // chunks; afterwards maxSpawnHeight is always above minSpawnHeight.
            if (generator.maxSpawnHeight < generator.minSpawnHeight)
            {
                int i = generator.minSpawnHeight;
                generator.minSpawnHeight = generator.maxSpawnHeight;
                generator.maxSpawnHeight = i;
            }
            else if (generator.maxSpawnHeight == generator.minSpawnHeight)
            {
                // Widen upward unless already at the world's top row, in which case widen
                // downward.
                if (generator.minSpawnHeight < WorldSettings.Instance.totalWorldHeight - 1)
                    generator.maxSpawnHeight += 1;
                else
                    generator.minSpawnHeight -= 1;
            }

            int currentHeight;
            for (int i = 0; i < generator.amountToGenerate; i++)
            {
                // World height in [min, max); e.g. 10 and 40 give 10 to 39.
                currentHeight = GameData.threadedRandom.Next(generator.maxSpawnHeight - generator.minSpawnHeight) + generator.minSpawnHeight;
                // Only heights within this chunk's span [indexY, indexY + chunkHeight) are used,
                // converted to local y; the x and z draws happen only for those.
                if (currentHeight < chunk.indexY + ChunkManager.Instance.chunkHeight && currentHeight >= chunk.indexY)
                    generator.Generate(chunk, GameData.threadedRandom.Next(ChunkManager.Instance.chunkWidth), currentHeight - chunk.indexY, GameData.threadedRandom.Next(ChunkManager.Instance.chunkWidth));
            }
        }
        #endregion

    }
}
