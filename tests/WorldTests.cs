/*
 * Checks world generation against the chunks loaded around the start. It covers the biome layer
 * stack and how raw biome values are packed, the terrain each biome lays down, caves, and
 * decoration with plants, ores, structures and herds. It also checks lookups that cross chunk
 * edges. Count totals matching blocks over the 25 view chunks, and Type pulls the block name out
 * of a block query's reply. Several tests change biome, layer or generator settings on the live
 * singletons, then decorate or regenerate to observe the effect.
 */
using System.Collections.Generic;
using System.Linq;
using Braroria;
using Braroria.Biomes;
using Xunit;

namespace Tests
{
    public class WorldTests
    {
        /// <summary>
        /// The chunks in the player's view from the start: chunks -2..2 around (8, 8).
        /// </summary>
        static IEnumerable<Chunk> View()
        {
            for (int x = -2; x <= 2; x++)
                for (int z = -2; z <= 2; z++)
                    yield return ChunkManager.Instance.GetChunk(null, x, 0, z);
        }

        static int Count(params BlockType[] types)
        {
            return View().Sum(c => c.blocks.Count(types.Contains));
        }

        static string Type(string at)
        {
            // The third space-separated word of the reply is taken as the block name.
            return Game.Run("block " + at).Split(' ')[2];
        }

        [Fact]
        public void TheBiomeMapGivesSeaBeachAndTwoLandBiomesInView()
        {
            Game.Start();
            // 80 by 80 cells from -32, -32 cover the view's world columns -32 to 47.
            int[] raw = BiomeManager.Instance.biomeMap.generatedBiomes.GetData(-32, -32, 80, 80);
            // Only biome ids 0, 1, 2 and 8 occur in that area.
            Assert.Equal(new[] { 0, 1, 2, 8 }, raw.Select(Biome.ExtractID).Distinct().OrderBy(i => i));
            foreach (Chunk chunk in View())
                for (int i = 0; i < 256; i++)
                    Assert.Equal((BiomeType)Biome.ExtractID(raw[(chunk.indexZ + 32 + i / 16) * 80 + chunk.indexX + 32 + i % 16]), chunk.biomeData[i].type);
        }

        [Fact]
        public void LayersReadTheirOwnCellsAndAPreviewFromAnOffsetBuildsTheSameMap()
        {
            Game.Start();
            BiomeManager manager = BiomeManager.Instance;
            GenerationLayer parent = manager.generatedLayers[1];
            // The parent is read one cell wider on each side, 34 by 34 from -1, -1, so every cell
            // of the 32 by 32 island output has all its diagonal neighbours; a copy of the values
            // is kept.
            int[] around = (int[])parent.GetData(-1, -1, 34, 34).Clone();
            foreach (bool simple in new[] { true, false })
            {
                int[] islands = new AddIslandGenerationLayer(3, parent, simple).GetData(0, 0, 32, 32);
                for (int i = 0; i < 32 * 32; i++)
                {
                    // Cell i sits one row and one column in from the border: i = 0 maps to 35,
                    // whose diagonals are 0, 2, 68 and 70.
                    int centre = (i / 32 + 1) * 34 + i % 32 + 1;
                    // Where a cell and its four diagonals are all non-zero, the island layer in
                    // both modes must pass the value through unchanged.
                    if (new[] { centre, centre - 35, centre - 33, centre + 33, centre + 35 }.All(c => around[c] != 0))
                        Assert.Equal(around[centre], islands[i]);
                }
            }
            // Every river cell must be either -1 or the River id.
            Assert.All(new RiverGeneration(5, parent, 2).GetData(0, 0, 8, 8), value => Assert.Contains(value, new[] { -1, (int)BiomeType.River }));
            // A slot whose biome is gone reads as unset, and its columns fall back on biome 0.
            UnityEngine.Object.Destroy(manager.biomes[1]);
            Biome[] biomes = null;
            int[] rainfall = null;
            manager.biomeMap.GetBiomesForGeneration(ref biomes, ref rainfall, 8, 8, 1, 1);
            Assert.Same(manager.biomes[0], biomes[0]);

            // Appends two layers through the parallel lists of type, seed, parent and extra
            // parameter.
            manager.generationTypes.AddRange(new[] { BiomeManager.LayerType.IslandGeneration, BiomeManager.LayerType.FuzzyZoom });
            manager.generationSeeds.AddRange(new[] { 14, 15 });
            manager.parentLayer.AddRange(new[] { 0, 13 });
            manager.otherParameters.AddRange(new[] { 2, 0 });
            manager.GenerateBiomes(0, 15);
            int[] full = (int[])manager.biomeMap.generatedBiomes.GetData(0, 0, 8, 8).Clone();
            // Generating again from 13 instead of 0 must give the same 8 by 8 map.
            manager.GenerateBiomes(13, 15);
            Assert.Equal(full, manager.biomeMap.generatedBiomes.GetData(0, 0, 8, 8));
        }

        [Fact]
        public void TerrainIsFilledFromTheBiomesAndTheSameSeedGivesTheSameWorld()
        {
            Game.Start();
            string[] land = { "8 0 8", "8 20 8", "8 23 8", "8 24 8", "8 25 8" };
            // Column 8, 8 on land: bedrock at 0, stone at 20, dirt at 23, grass at 24 and air
            // above.
            Assert.Equal(new[] { "Bedrock", "Stone", "Dirt", "Grass", "Air" }, land.Select(Type));
            string[] ocean = { "-28 10 17", "-28 11 17", "-28 23 17", "-28 24 17" };
            // A sea column: grass floor at 10, water from 11 up to 23, air at 24.
            Assert.Equal(new[] { "Grass", "Water", "Water", "Air" }, ocean.Select(Type));
            BlockType[] first = View().SelectMany(c => c.blocks).ToArray();
            // A second start with the same settings must produce identical blocks in every view
            // chunk.
            Game.Start();
            Assert.True(first.SequenceEqual(View().SelectMany(c => c.blocks)));
        }

        [Fact]
        public void CavesAndRavinesCarveAirBelowTheGround()
        {
            Game.Start();
            // Starts at index 256 to skip layer 0; index i is y = i / 256, x = i % 16, z = i / 16
            // % 16, and only air under that column's ground height counts.
            int carved = View().Sum(c => Enumerable.Range(256, c.blocks.Length - 256)
                .Count(i => c.blocks[i] == BlockType.Air && i / 256 < c.GetGroundPosition(i % 16, i / 16 % 16)));
            Assert.True(carved > 0);
        }

        [Fact]
        public void PlantsStructuresTreesHerdsAndOresAreFoundInView()
        {
            Game.Start();
            Assert.True(Count(BlockType.TallGrass, BlockType.Flower) > 0);
            Assert.True(Count(BlockType.Cobblestone, BlockType.Planks) > 0);
            Assert.True(Count(BlockType.OakLog, BlockType.PineLog) > 0);
            Assert.True(Count(BlockType.CoalOre, BlockType.IronOre) > 0);
            // A herd must have more than one member and be listed by the chunk it is parented to.
            Assert.Contains(View().SelectMany(c => c.herds), h => h.members.Count > 1 && h.transform.parent.GetComponent<Chunk>().herds.Contains(h));
            Braroria.Generators.OreGenerator coal = Decorator.Instance.oreGenerators[0];
            // Squeezes the first ore generator onto the top layer; after decorating, its range is
            // expected to read 62 to 63.
            coal.minSpawnHeight = coal.maxSpawnHeight = WorldSettings.Instance.totalWorldHeight - 1;
            Decorator.Instance.Decorate(ChunkManager.Instance.GetChunk(null, 0, 0, 0));
            Assert.Equal((62, 63), (coal.minSpawnHeight, coal.maxSpawnHeight));
        }

        [Fact]
        public void StructureFilesAreReadAndStamped()
        {
            Game.Start();
            Chunk chunk = ChunkManager.Instance.GetChunk(null, 0, 0, 0);
            // Stamps the well with its origin at 8, 30, 8 in chunk 0, 0.
            StructureData.PlaceStructure(Structures.Well, chunk, new Index(8, 30, 8));
            string[] well = { "7 30 7", "8 30 8", "9 31 9", "8 31 8", "8 33 8" };
            Assert.Equal(new[] { "Cobblestone", "Water", "OakLog", "Air", "Planks" }, well.Select(Type));
            // The test expects 5 back from loading the hut into this chunk, and planks at 4, 3, 4.
            Assert.Equal(5, SaveLoadChunks.Instance.LoadStructure(ref chunk, Structures.Hut));
            Assert.Equal("Planks", Type("4 3 4"));
        }

        [Fact]
        public void BiomesAreSelectedStrictlyInsideTheirTemperatureAndRainfallBounds()
        {
            Game.Start();
            GenerationLayer layer = BiomeManager.Instance.generatedLayers.Last();
            // Results pack as id * 1000000 + temperature * 1000 + rainfall: temperature 19 gives
            // id 1 but 20 gives id 2, so an edge value falls outside a biome's bounds; 40, and
            // rainfall 100, still give id 1.
            Assert.Equal(1019050, Biome.SelectBiome(19, 50, layer));
            Assert.Equal(2020050, Biome.SelectBiome(20, 50, layer));
            Assert.Equal(1040050, Biome.SelectBiome(40, 50, layer));
            Assert.Equal(1030100, Biome.SelectBiome(30, 100, layer));
        }

        [Fact]
        public void RawBiomeDataPacksAndUnpacksIdTemperatureAndRainfall()
        {
            int raw = Biome.CreateRawData(3, 2, 45);
            // 3, 2 and 45 pack to 3 * 1000000 + 2 * 1000 + 45.
            Assert.Equal(3002045, raw);
            Assert.Equal((3, 2, 45), (Biome.ExtractID(raw), Biome.ExtractTemperature(raw), Biome.ExtractRainfall(raw)));
            // Id 0 counts as oceanic whatever the temperature and rainfall; id 1 does not.
            Assert.True(Biome.IsBiomeOceanic(Biome.CreateRawData(0, 39, 999)));
            Assert.False(Biome.IsBiomeOceanic(Biome.CreateRawData(1, 0, 0)));
            Assert.Equal(new[] { Biome.TemperatureCategory.Cold, Biome.TemperatureCategory.Medium, Biome.TemperatureCategory.Warm }, new[] { 0, 1, 2 }.Select(Biome.GetTemperatureCategory));
        }

        [Fact]
        public void GetBlockLaysBedrockStoneDirtGrassAndWaterUpToSeaLevel()
        {
            Game.Start();
            Biome biome = BiomeManager.Instance.GetBiome(BiomeType.Plains);
            // A fixed seed keeps GetBlock's random choices repeatable.
            System.Random random = new System.Random(1);
            biome.groundHeight = 20.5;
            int[] low = { 0, 3, 19, 20, 21, 23, 24 };
            // With ground at 20.5: bedrock at 0, stone at 3, dirt at 19, grass at 20, then water
            // up to 23 and air from 24.
            Assert.Equal(new[] { BlockType.Bedrock, BlockType.Stone, BlockType.Dirt, BlockType.Grass, BlockType.Water, BlockType.Water, BlockType.Air }, low.Select(y => biome.GetBlock(y, random)));
            biome.groundHeight = 26.5;
            // Raising the ground to 26.5 puts grass at 26 with dirt under it and air above.
            Assert.Equal(new[] { BlockType.Dirt, BlockType.Grass, BlockType.Air }, new[] { 25, 26, 27 }.Select(y => biome.GetBlock(y, random)));
        }

        [Fact]
        public void PositionsPastAChunkEdgeReachTheNeighbourChunk()
        {
            Game.Start();
            Index wrapped = new Index(-1, 5, 33);
            // Wraps each coordinate into 0..15: -1 becomes 15, 33 becomes 1 and 5 stays.
            wrapped.NegativeClamp(16);
            Assert.Equal(new Index(15, 5, 1), wrapped);
            Chunk chunk = ChunkManager.Instance.GetChunk(null, 0, 0, 0);
            // Local x -1 of chunk 0 lies in chunk -1 at local 15; both the world query and the
            // chunk it was set through must see the stone.
            chunk.SetBlock(-1, 30, 8, BlockType.Stone);
            Assert.Equal("Stone", Type("-1 30 8"));
            Assert.Equal(BlockType.Stone, chunk.GetBlockType(-1, 30, 8));
            BlockInfo info = new BlockInfo(-1, 30, 8, chunk, true);
            Assert.Same(ChunkManager.Instance.GetChunk(null, -1, 0, 0), info.chunk);
            Assert.Equal(new Index(15, 30, 8), info.index);
        }

        [Fact]
        public void DecoratorTakesStructureAndHerdSettingsOnlyFromTheChunksOwnBiomes()
        {
            Game.Start();
            Biome plains = BiomeManager.Instance.GetBiome(BiomeType.Plains), forest = BiomeManager.Instance.GetBiome(BiomeType.Forest);
            forest.structureTypes = new[] { Structures.Well };
            forest.herdTypes = new[] { AnimalTypes.Sheep };
            forest.structureSpawnChance = forest.herdSpawnChance = new[] { 40f };
            forest.minStructureSpawnHeight = new[] { 40 };
            forest.maxStructureSpawnHeight = new[] { 41 };
            forest.minHerdSize = new[] { 9 };
            forest.maxHerdSize = new[] { 10 };
            Chunk chunk = ChunkManager.Instance.GetChunk(null, 0, 0, 0);
            // Decorates first with every cell set to Plains, then re-initialises the chunk, clears
            // its herds and decorates again as Forest, so only Forest's settings may show.
            System.Array.Fill(chunk.biomeData, plains);
            Decorator.Instance.Decorate(chunk);
            chunk.Initialise();
            chunk.herds.Clear();
            System.Array.Fill(chunk.biomeData, forest);
            Decorator.Instance.Decorate(chunk);
            Assert.NotEmpty(chunk.herds);
            // Herd sizes are set with 9 as minimum and 10 as maximum, and every herd comes out at
            // 9.
            Assert.All(chunk.herds, h => Assert.Equal(9, h.members.Count));
            Assert.Contains(BlockType.Cobblestone, chunk.blocks);
            // No cobblestone may appear below layer 40, the structures' minimum spawn height.
            Assert.DoesNotContain(BlockType.Cobblestone, chunk.blocks.Take(40 * 256));
        }
    }
}
