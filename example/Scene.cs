/*
 * Builds the game scene in code, the way a loaded scene would stand, for Program and the tests.
 * Build resets the Engine and defines two layers. It then puts managers and databases on a "Game"
 * object, creates the player and camera, the chunk manager, the UI canvas and the arrow prefab,
 * and runs a first frame that generates the world. Helpers fill inspector-style fields: Blocks,
 * Set and Drops make one Block per BlockType with parallel drop arrays; NewBiome, Land, Plants and
 * Layer configure biomes and the generation-layer chain; FillItems sets the starting inventory.
 * Objects passed to Engine.MarkPrefab serve as prefabs. The static player, camera and arrowPrefab
 * are read after Build returns.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Braroria;
using Braroria.Biomes;
using Braroria.Generators;
using Braroria.GameItems;
using Braroria.Screens;
using Enums;
using HUD;
using Objects;
using LayerType = Braroria.Biomes.BiomeManager.LayerType;

namespace Example
{
    /// <summary>
    /// The game scene, built in code as Unity would load it: the objects, their components and
    /// their inspector values. The tests build it through this same code.
    /// </summary>
    public static class Scene
    {
        /// <summary>
        /// Set by BuildPlayer and moved onto the ground at the end of Build.
        /// </summary>
        public static Player player;
        /// <summary>
        /// The camera that BuildPlayer parents to the player, 0.8 above its origin.
        /// </summary>
        public static Camera camera;

        public static void Build()
        {
            // Every Build starts with Engine.Reset before any object is created.
            Engine.Reset();
            LayerMask.Define(8, "World");
            LayerMask.Define(9, "Triggers");

            GameObject game = new GameObject("Game");
            GameData gameData = game.AddComponent<GameData>();
            // A fixed seed, the same on every build.
            gameData.worldSeed = 1234;
            game.AddComponent<WorldSettings>();
            BlockDatabase blockDatabase = game.AddComponent<BlockDatabase>();
            // Indexed by BlockType value; see Blocks.
            blockDatabase.blocks = Blocks();
            BuildBiomes(game);
            Decorator decorator = game.AddComponent<Decorator>();
            // Coal: 20 patches of size 6 between heights 2 and 40. Iron: 10 patches of size 4
            // between 2 and 20.
            decorator.oreGenerators = new OreGenerator[]
            {
                new OreGenerator { ore = BlockType.CoalOre, amountToGenerate = 20, patchSize = 6, minSpawnHeight = 2, maxSpawnHeight = 40 },
                new OreGenerator { ore = BlockType.IronOre, amountToGenerate = 10, patchSize = 4, minSpawnHeight = 2, maxSpawnHeight = 20 }
            };
            game.AddComponent<SaveLoadChunks>();
            game.AddComponent<RegionData>();
            WaterManager waterManager = game.AddComponent<WaterManager>();
            waterManager.spawnNewWaterTime = 0.5f;
            game.AddComponent<TreeManager>().growTime = 10;
            TreeGenerator trees = game.AddComponent<TreeGenerator>();
            // The trunk and leaf arrays line up by position. The first entry is None in both, and
            // the Cactus trunk is paired with no leaves.
            trees.trunkBlocks = new BlockType[] { BlockType.None, BlockType.OakLog, BlockType.PineLog, BlockType.Cactus };
            trees.leafBlocks = new BlockType[] { BlockType.None, BlockType.OakLeaves, BlockType.PineLeaves, BlockType.None };
            game.AddComponent<HerdManager>();
            game.AddComponent<ChestManager>();
            game.AddComponent<FurnaceManager>();
            game.AddComponent<ArrowManager>();
            AudioDatabase audio = game.AddComponent<AudioDatabase>();
            // One slot per SoundEffectType value. Slot 0 is left null, and every other slot holds
            // a clip named after its effect.
            audio.clips = new AudioClip[System.Enum.GetValues(typeof(SoundEffectType)).Length];
            for (int i = 1; i < audio.clips.Length; i++)
                audio.clips[i] = new AudioClip { name = ((SoundEffectType)i).ToString() };
            ItemDatabase items = game.AddComponent<ItemDatabase>();
            FillItems(items);

            BuildPlayer();
            ChunkManager chunkManager = game.AddComponent<ChunkManager>();
            // The falling-blocks prefab gets its renderer and that renderer's mesh filter on the
            // same object.
            chunkManager.fallingBlocksPrefab = Prefab("Falling Blocks", typeof(FallingBlocks)).GetComponent<FallingBlocks>();
            chunkManager.fallingBlocksPrefab.blockRenderer = chunkManager.fallingBlocksPrefab.gameObject.AddComponent<FallingBlocksRenderer>();
            chunkManager.fallingBlocksPrefab.blockRenderer.meshFilter = chunkManager.fallingBlocksPrefab.gameObject.AddComponent<MeshFilter>();
            BuildScreens();
            arrowPrefab = BuildArrow();
            Engine.MarkPrefab(arrowPrefab);

            // The first frame starts everything and generates the world; the player then stands
            // on the ground of the spawn column.
            Engine.Frame();
            // The chunk holding column (8, 8) exists only after the first frame has generated the
            // world. The player is placed one unit above that column's ground, and a second frame
            // runs with the player there.
            Chunk spawn = chunkManager.GetChunkAtWorld(new Index(8, 0, 8));
            player.transform.position = new Vector3(8, spawn.GetGroundPosition(8, 8) + 1, 8);
            Engine.Frame();
        }

        static GameObject Prefab(string name, params System.Type[] components)
        {
            // The object is created with the given components and marked as a prefab before it is
            // returned.
            GameObject prefab = new GameObject(name, components);
            Engine.MarkPrefab(prefab);
            return prefab;
        }

        static Sprite BlankSprite()
        {
            // A 64×64 texture used whole, with its pivot at the bottom-left corner, standing in
            // wherever an icon is required.
            return Sprite.Create(new Texture2D(64, 64), new Rect(0, 0, 64, 64), Vector2.zero);
        }

        static Block NewBlock(BlockType type, int durability, Color colour, ItemGroups group, SoundEffectType sound)
        {
            // The given sound is used for both hit and destroy. Place and interaction sounds are
            // always Place and Open.
            Block block = new Block { type = type, durability = durability, mapPreviewColour = colour, groupType = group, onHitSound = sound, onDestroySound = sound, onPlaceSound = SoundEffectType.Place, onInteractionSound = SoundEffectType.Open };
            for (int i = 0; i < 6; i++)
                block.texture[i] = (int)type;
            // With no drops the arrays are zero-length rather than null, so every block starts
            // with no drops.
            Drops(block);
            return block;
        }

        /// <summary>
        /// Fills eight parallel arrays of equal length, one slot per drop tuple. Each call replaces
        /// all of a block's drops, so a later call overrides an earlier one. Every drop gets a
        /// linear 0-to-1 spawn curve and spawns as a single pick-up.
        /// </summary>
        static void Drops(Block block, params (ItemType item, BlockType sub, ToolType tool, float chance, int min, int max)[] drops)
        {
            block.spawnOnDestroy = new ItemType[drops.Length];
            block.spawnOnDestroySubType = new BlockType[drops.Length];
            block.spawnOnDestroyToolTypes = new ToolType[drops.Length];
            block.spawnOnDestroyChances = new float[drops.Length];
            block.minSpawnCount = new int[drops.Length];
            block.maxSpawnCount = new int[drops.Length];
            block.spawnRatios = new AnimationCurve[drops.Length];
            block.spawnSinglePickUp = new bool[drops.Length];
            for (int i = 0; i < drops.Length; i++)
            {
                block.spawnOnDestroy[i] = drops[i].item;
                block.spawnOnDestroySubType[i] = drops[i].sub;
                block.spawnOnDestroyToolTypes[i] = drops[i].tool;
                block.spawnOnDestroyChances[i] = drops[i].chance;
                block.minSpawnCount[i] = drops[i].min;
                block.maxSpawnCount[i] = drops[i].max;
                block.spawnRatios[i] = AnimationCurve.Linear(0, 0, 1, 1);
                block.spawnSinglePickUp[i] = true;
            }
        }

        /// <summary>
        /// An entry per BlockType: durability, preview colour, drops, sounds and events.
        /// </summary>
        static Block[] Blocks()
        {
            // Sized BlockType.Last + 1, so every value up to Last has an entry. Each entry first
            // gets the defaults: durability 3, gray, BasicBlocks, Stone sound. Every type above
            // Air except CheckNeighbour also drops one of itself with chance 1. Specific blocks
            // are overridden afterwards.
            Block[] blocks = new Block[(int)BlockType.Last + 1];
            for (int i = 0; i < blocks.Length; i++)
            {
                BlockType type = (BlockType)i;
                blocks[i] = NewBlock(type, 3, Color.gray, ItemGroups.BasicBlocks, SoundEffectType.Stone);
                if (type > BlockType.Air && type != BlockType.CheckNeighbour)
                    Drops(blocks[i], (ItemType.Block, type, ToolType.None, 1f, 1, 1));
            }
            // None and Air keep the empty drops from NewBlock and are made transparent.
            blocks[(int)BlockType.None].transparency = blocks[(int)BlockType.Air].transparency = Transparency.Transparent;
            foreach (BlockType plant in new[] { BlockType.TallGrass, BlockType.Flower, BlockType.DeadBush })
            {
                Block block = blocks[(int)plant];
                block.isDecoration = true;
                block.transparency = Transparency.Transparent;
                block.durability = 1;
                block.groupType = ItemGroups.Plants;
                block.mapPreviewColour = new Color(0.3f, 0.7f, 0.2f);
            }
            // Replaces TallGrass's default self-drop, so it drops wheat seeds half the time and
            // otherwise nothing.
            Drops(blocks[(int)BlockType.TallGrass], (ItemType.Block, BlockType.WheatSeeds, ToolType.None, 0.5f, 1, 1));
            // Set keeps existing drops, so Grass needs its own Drops call to give Dirt instead of
            // itself.
            Set(blocks, BlockType.Grass, 2, new Color(0.2f, 0.6f, 0.2f), SoundEffectType.Dig);
            Drops(blocks[(int)BlockType.Grass], (ItemType.Block, BlockType.Dirt, ToolType.None, 1f, 1, 1));
            Set(blocks, BlockType.SnowGrass, 2, Color.white, SoundEffectType.Dig);
            Set(blocks, BlockType.Dirt, 2, new Color(0.5f, 0.35f, 0.2f), SoundEffectType.Dig);
            // Sand and Gravel are the only blocks marked affectedByGravity.
            Set(blocks, BlockType.Sand, 2, new Color(0.9f, 0.85f, 0.6f), SoundEffectType.Dig).affectedByGravity = true;
            Set(blocks, BlockType.Gravel, 2, Color.gray, SoundEffectType.Dig).affectedByGravity = true;
            Set(blocks, BlockType.Stone, 4, Color.gray, SoundEffectType.Stone);
            Drops(blocks[(int)BlockType.Stone], (ItemType.Block, BlockType.Cobblestone, ToolType.None, 1f, 1, 1));
            Set(blocks, BlockType.Bedrock, 100000, Color.black, SoundEffectType.Stone);
            // Calling Drops with nothing clears the default, so Bedrock drops nothing. Its
            // durability is 100000.
            Drops(blocks[(int)BlockType.Bedrock]);
            Set(blocks, BlockType.CoalOre, 5, new Color(0.2f, 0.2f, 0.2f), SoundEffectType.Stone);
            // Coal ore drops 1 to 3 of itself with a pickaxe as the drop tool.
            Drops(blocks[(int)BlockType.CoalOre], (ItemType.Block, BlockType.CoalOre, ToolType.Pickaxe, 1f, 1, 3));
            // Both water kinds use the Water event, a trigger collider and no drops; ShowBlock
            // checks for this event to print the water height.
            foreach (BlockType water in new[] { BlockType.Water, BlockType.PlayerPlacedWater })
            {
                Block block = Set(blocks, water, 1, new Color(0.2f, 0.3f, 0.9f), SoundEffectType.Water);
                block.groupType = ItemGroups.Water;
                block.eventType = BlockEventType.Water;
                block.colliderIsTrigger = true;
                block.colliderType = ColliderType.Trigger;
                block.transparency = Transparency.Transparent;
                Drops(block);
            }
            Set(blocks, BlockType.OakLog, 4, new Color(0.4f, 0.3f, 0.1f), SoundEffectType.Wood);
            Set(blocks, BlockType.PineLog, 4, new Color(0.3f, 0.2f, 0.1f), SoundEffectType.Wood);
            Set(blocks, BlockType.OakLeaves, 1, new Color(0.1f, 0.5f, 0.1f), SoundEffectType.Dig).transparency = Transparency.SemiTransparent;
            Set(blocks, BlockType.PineLeaves, 1, new Color(0.1f, 0.4f, 0.2f), SoundEffectType.Dig).transparency = Transparency.SemiTransparent;
            // Only OakLeaves drops saplings (chance 0.2); PineLeaves keeps the default self-drop.
            Drops(blocks[(int)BlockType.OakLeaves], (ItemType.Block, BlockType.Sapling, ToolType.None, 0.2f, 1, 1));
            Set(blocks, BlockType.Glass, 1, Color.white, SoundEffectType.Stone).transparency = Transparency.Transparent;
            // All four chest states share the Chest event and the Containers group.
            foreach (BlockType chest in new[] { BlockType.OakChest, BlockType.OpenedOakChest, BlockType.StoneChest, BlockType.OpenedStoneChest })
            {
                Block block = Set(blocks, chest, 3, new Color(0.6f, 0.4f, 0.2f), SoundEffectType.Wood);
                block.eventType = BlockEventType.Chest;
                block.groupType = ItemGroups.Containers;
            }
            // The opened chests drop their closed kind, while the closed ones keep the self-drop.
            Drops(blocks[(int)BlockType.OpenedOakChest], (ItemType.Block, BlockType.OakChest, ToolType.None, 1f, 1, 1));
            Drops(blocks[(int)BlockType.OpenedStoneChest], (ItemType.Block, BlockType.StoneChest, ToolType.None, 1f, 1, 1));
            // Both furnace states drop a plain Furnace, so breaking a lit one gives back an unlit
            // one.
            foreach (BlockType furnace in new[] { BlockType.Furnace, BlockType.LitFurnace })
            {
                Block block = Set(blocks, furnace, 4, Color.gray, SoundEffectType.Stone);
                block.eventType = BlockEventType.Furnace;
                block.groupType = ItemGroups.Containers;
                Drops(block, (ItemType.Block, BlockType.Furnace, ToolType.None, 1f, 1, 1));
            }
            Block bench = Set(blocks, BlockType.CraftingBench, 3, new Color(0.6f, 0.4f, 0.2f), SoundEffectType.Wood);
            bench.eventType = BlockEventType.CraftingBench;
            bench.groupType = ItemGroups.Containers;
            Block door = Set(blocks, BlockType.Door, 3, new Color(0.6f, 0.4f, 0.2f), SoundEffectType.Wood);
            door.eventType = BlockEventType.Door;
            door.transparency = Transparency.Transparent;
            // CheckNeighbour was skipped by the default drop loop and gets no drop here either.
            Block top = blocks[(int)BlockType.CheckNeighbour];
            top.transparency = Transparency.Transparent;
            // A decoration, so breaking the door below takes its upper half with it.
            top.isDecoration = true;
            Drops(top);
            Block ladder = Set(blocks, BlockType.Ladder, 1, new Color(0.6f, 0.4f, 0.2f), SoundEffectType.Wood);
            ladder.eventType = BlockEventType.Ladder;
            ladder.transparency = Transparency.Transparent;
            Block sapling = Set(blocks, BlockType.Sapling, 1, new Color(0.3f, 0.7f, 0.2f), SoundEffectType.Dig);
            sapling.eventType = BlockEventType.Sapling;
            sapling.transparency = Transparency.Transparent;
            sapling.groupType = ItemGroups.Plants;
            Block seeds = Set(blocks, BlockType.WheatSeeds, 1, new Color(0.3f, 0.7f, 0.2f), SoundEffectType.Dig);
            seeds.eventType = BlockEventType.Seed;
            seeds.transparency = Transparency.Transparent;
            seeds.groupType = ItemGroups.Plants;
            return blocks;
        }

        /// <summary>
        /// Changes only durability, preview colour and the hit and destroy sounds. Group, drops,
        /// transparency and events stay as they were, and the block is returned for further
        /// changes.
        /// </summary>
        static Block Set(Block[] blocks, BlockType type, int durability, Color colour, SoundEffectType sound)
        {
            Block block = blocks[(int)type];
            block.durability = durability;
            block.mapPreviewColour = colour;
            block.onHitSound = block.onDestroySound = sound;
            return block;
        }

        /// <summary>
        /// Each biome sits on its own child object named after its type. It is not placeable, and
        /// uses one height range for both normal and hilly terrain. All per-entry arrays are
        /// zero-length, so the decoration, herd and structure lists agree until a biome fills them.
        /// </summary>
        static Biome NewBiome(GameObject parent, BiomeType type, float min, float max)
        {
            GameObject biomeObject = new GameObject(type.ToString());
            biomeObject.transform.SetParent(parent.transform);
            Biome biome = biomeObject.AddComponent<Biome>();
            biome.type = type;
            biome.placeable = false;
            biome.minHeight = biome.minHillyHeight = min;
            biome.maxHeight = biome.maxHillyHeight = max;
            biome.decorationTypes = new BlockType[0];
            biome.decoratorSpawnCountPerChunk = biome.minDecorationScale = biome.maxDecorationScale = new float[0];
            biome.decortionScaleDistribution = new AnimationCurve[0];
            biome.herdTypes = new AnimalTypes[0];
            biome.herdSpawnChance = new float[0];
            biome.minHerdSize = biome.maxHerdSize = new int[0];
            biome.structureTypes = new Structures[0];
            biome.structureSpawnChance = new float[0];
            biome.minStructureSpawnHeight = biome.maxStructureSpawnHeight = new int[0];
            return biome;
        }

        /// <summary>
        /// Marks the biome placeable and sets its temperature range, a rainfall range of -1 to 100,
        /// and its tree type and trees per chunk.
        /// </summary>
        static void Land(Biome biome, int minTemperature, int maxTemperature, TreeType tree, float trees)
        {
            biome.placeable = true;
            biome.minTemperature = minTemperature;
            biome.maxTemperature = maxTemperature;
            biome.minRainFall = -1;
            biome.maxRainFall = 100;
            biome.treeType = tree;
            biome.treesPerChunk = trees;
        }

        /// <summary>
        /// counts must have one entry per type. The scale arrays are sized to match, with every
        /// decoration scaled between 0.6 and 1 on a linear curve.
        /// </summary>
        static void Plants(Biome biome, BlockType[] types, float[] counts)
        {
            biome.decorationTypes = types;
            biome.decoratorSpawnCountPerChunk = counts;
            biome.minDecorationScale = new float[types.Length];
            biome.maxDecorationScale = new float[types.Length];
            biome.decortionScaleDistribution = new AnimationCurve[types.Length];
            for (int i = 0; i < types.Length; i++)
            {
                biome.minDecorationScale[i] = 0.6f;
                biome.maxDecorationScale[i] = 1f;
                biome.decortionScaleDistribution[i] = AnimationCurve.Linear(0, 0, 1, 1);
            }
        }

        /// <summary>
        /// The biomes by BiomeType index and the generation-layer chain: islands zoomed up, given
        /// temperatures and rainfall, turned into biomes, zoomed again and edged with beaches.
        /// </summary>
        static void BuildBiomes(GameObject game)
        {
            // One BiomeManager per scene, with terrain height noise, nine biomes by BiomeType
            // index, and the layer chain below.
            BiomeManager manager = game.AddComponent<BiomeManager>();
            manager.terrainHeightNoise = new NoiseData(0.03, 1, 0.5, 3);
            Biome[] biomes = new Biome[9];
            biomes[0] = NewBiome(game, BiomeType.Ocean, -0.6f, -0.2f);
            biomes[1] = NewBiome(game, BiomeType.Plains, 0.05f, 0.2f);
            // Only Plains and Forest call Land, so they are the only biomes marked placeable here.
            // Their temperature ranges, 0 to 20 and 19 to 40, overlap at 19 and 20.
            Land(biomes[1], 0, 20, TreeType.Oak, 0.004f);
            Plants(biomes[1], new[] { BlockType.TallGrass, BlockType.Flower }, new[] { 0.1f, 0.03f });
            biomes[1].herdTypes = new[] { AnimalTypes.Sheep };
            biomes[1].herdSpawnChance = new[] { 0.8f };
            biomes[1].minHerdSize = new[] { 2 };
            biomes[1].maxHerdSize = new[] { 5 };
            biomes[1].structureTypes = new[] { Structures.Well, Structures.Hut };
            biomes[1].structureSpawnChance = new[] { 0.6f, 0.4f };
            // Both Plains structures use a spawn height range of -1 to 0, as does the Forest tower
            // below.
            biomes[1].minStructureSpawnHeight = new[] { -1, -1 };
            biomes[1].maxStructureSpawnHeight = new[] { 0, 0 };
            biomes[2] = NewBiome(game, BiomeType.Forest, 0.1f, 0.3f);
            Land(biomes[2], 19, 40, TreeType.Pine, 0.02f);
            Plants(biomes[2], new[] { BlockType.TallGrass }, new[] { 0.05f });
            biomes[2].herdTypes = new[] { AnimalTypes.Cow };
            biomes[2].herdSpawnChance = new[] { 0.8f };
            biomes[2].minHerdSize = new[] { 2 };
            biomes[2].maxHerdSize = new[] { 4 };
            biomes[2].structureTypes = new[] { Structures.Tower };
            biomes[2].structureSpawnChance = new[] { 0.4f };
            biomes[2].minStructureSpawnHeight = new[] { -1 };
            biomes[2].maxStructureSpawnHeight = new[] { 0 };
            biomes[3] = NewBiome(game, BiomeType.Desert, 0.05f, 0.15f);
            biomes[4] = NewBiome(game, BiomeType.Snow, 0.1f, 0.3f);
            biomes[5] = NewBiome(game, BiomeType.Hills, 0.2f, 0.5f);
            biomes[6] = NewBiome(game, BiomeType.DeepOcean, -0.8f, -0.4f);
            biomes[7] = NewBiome(game, BiomeType.River, -0.2f, -0.05f);
            biomes[8] = NewBiome(game, BiomeType.Beach, 0.0f, 0.04f);
            // Desert and Beach use sand for both grass and dirt. Snow changes only its grass
            // block.
            foreach (Biome sandy in new[] { biomes[3], biomes[8] })
                sandy.grassBlock = sandy.dirtBlock = BlockType.Sand;
            biomes[4].grassBlock = BlockType.SnowGrass;
            manager.biomes = biomes;

            // Each Layer call adds one row, and a row's number is its position: this is row 0.
            // Parents point to rows by that number. Row 0 names itself, and each later row up to
            // AddRainfall (row 6) takes the row just before it. The seeds run 1 to 13, one more
            // than the row number.
            Layer(manager, LayerType.IslandGeneration, 1, 0, 2);
            Layer(manager, LayerType.FuzzyZoom, 2, 0, 0);
            Layer(manager, LayerType.AddIslands, 3, 1, 1);
            Layer(manager, LayerType.Zoom, 4, 2, 0);
            Layer(manager, LayerType.RemoveExcessOcean, 5, 3, 0);
            Layer(manager, LayerType.AddTemperatures, 6, 4, 4);
            Layer(manager, LayerType.AddRainfall, 7, 5, 4);
            // BiomeGeneration (row 7) takes row 5, AddTemperatures, as its parent, not the
            // rainfall row before it; its parameter, 6, is AddRainfall's row number.
            Layer(manager, LayerType.BiomeGeneration, 8, 5, 6);
            // From here on each row again takes the one before it: magnify, smooth, beaches, zoom
            // and a final smooth, ending at row 12.
            Layer(manager, LayerType.MagnifyZoom, 9, 7, 3);
            Layer(manager, LayerType.Smooth, 10, 8, 2);
            Layer(manager, LayerType.Beaches, 11, 9, 0);
            Layer(manager, LayerType.Zoom, 12, 10, 0);
            Layer(manager, LayerType.Smooth, 13, 11, 1);
        }

        static void Layer(BiomeManager manager, LayerType type, int seed, int parent, int parameter)
        {
            // The four lists grow in step, so one index reads a whole row.
            manager.generationTypes.Add(type);
            manager.generationSeeds.Add(seed);
            manager.parentLayer.Add(parent);
            manager.otherParameters.Add(parameter);
        }

        static ItemData NewItem(ItemType type, BlockType block, int count, ItemGroups group, SuperGroups superGroup, ToolType tool)
        {
            // Blocks stack to 64 and every other item to 1.
            return new ItemData { type = type, blockType = block, count = count, group = group, superGroup = superGroup, toolType = tool, stackSize = type == ItemType.Block ? 64 : 1 };
        }

        /// <summary>
        /// The starting inventory, the item templates, group texts and blank icons.
        /// </summary>
        static void FillItems(ItemDatabase items)
        {
            // The templates have count 0: an empty bucket, a bucket of water and a pickaxe.
            items.itemTemplates = new[]
            {
                NewItem(ItemType.Bucket, BlockType.None, 0, ItemGroups.Tools, SuperGroups.Items, ToolType.Bucket),
                NewItem(ItemType.BucketOfWater, BlockType.None, 0, ItemGroups.Tools, SuperGroups.Items, ToolType.Bucket),
                NewItem(ItemType.Pickaxe, BlockType.None, 0, ItemGroups.Tools, SuperGroups.Items, ToolType.Pickaxe)
            };
            // The starting inventory: a bucket, containers, doors, ladders, saplings, a crafting
            // bench, sand and stone.
            items.inventory = new List<ItemData>
            {
                NewItem(ItemType.Bucket, BlockType.None, 1, ItemGroups.Tools, SuperGroups.Items, ToolType.Bucket),
                NewItem(ItemType.Block, BlockType.OakChest, 2, ItemGroups.Containers, SuperGroups.Blocks, ToolType.None),
                NewItem(ItemType.Block, BlockType.StoneChest, 1, ItemGroups.Containers, SuperGroups.Blocks, ToolType.None),
                NewItem(ItemType.Block, BlockType.Furnace, 1, ItemGroups.Containers, SuperGroups.Blocks, ToolType.None),
                NewItem(ItemType.Block, BlockType.Door, 2, ItemGroups.BasicBlocks, SuperGroups.Blocks, ToolType.None),
                NewItem(ItemType.Block, BlockType.Ladder, 8, ItemGroups.BasicBlocks, SuperGroups.Blocks, ToolType.None),
                NewItem(ItemType.Block, BlockType.Sapling, 4, ItemGroups.Plants, SuperGroups.Blocks, ToolType.None),
                NewItem(ItemType.Block, BlockType.CraftingBench, 1, ItemGroups.Containers, SuperGroups.Blocks, ToolType.None),
                NewItem(ItemType.Block, BlockType.Sand, 16, ItemGroups.BasicBlocks, SuperGroups.Blocks, ToolType.None),
                NewItem(ItemType.Block, BlockType.Stone, 32, ItemGroups.BasicBlocks, SuperGroups.Blocks, ToolType.None)
            };
            items.groupDescriptions = new[] { "All items", "Basic blocks", "Water", "Plants", "Containers", "Tools" };
            // One icon per group description, so both arrays keep the same length; there are three
            // super-group icons.
            items.groupIcons = new Sprite[items.groupDescriptions.Length];
            for (int i = 0; i < items.groupIcons.Length; i++)
                items.groupIcons[i] = BlankSprite();
            items.superGroupIcons = new[] { BlankSprite(), BlankSprite(), BlankSprite() };
            items.pickUpPrefab = Prefab("Pick Up", typeof(Item)).GetComponent<Item>();
        }

        static void BuildPlayer()
        {
            // The player object carries its motor and a collider events sender. The Player
            // component is linked to that motor.
            GameObject playerObject = new GameObject("Player", typeof(PlayerMotor), typeof(ColliderEventsSender));
            player = playerObject.AddComponent<Player>();
            player.motor = playerObject.GetComponent<PlayerMotor>();
            player.damageSprites = new[] { BlankSprite(), BlankSprite(), BlankSprite(), BlankSprite() };
            // The damage effect prefab gets six face sprite renderers as children, one per block
            // face, handed over as its sprites.
            GameObject damage = Prefab("Block Damage Effect", typeof(BlockDamageEffect));
            List<SpriteRenderer> faces = new List<SpriteRenderer>();
            for (int i = 0; i < 6; i++)
            {
                GameObject face = new GameObject("Face " + i, typeof(SpriteRenderer));
                face.transform.SetParent(damage.transform, false);
                faces.Add(face.GetComponent<SpriteRenderer>());
            }
            Engine.MarkPrefab(damage);
            player.blockDamageEffectPrefab = damage.GetComponent<BlockDamageEffect>();
            player.blockDamageEffectPrefab.sprites = faces.ToArray();
            // This yaw look is added to the player before the camera's pitch look, the order
            // Program.Look relies on when it reads the looks.
            playerObject.AddComponent<ZalmeRa.MouseLook>().axes = ZalmeRa.MouseLook.RotationAxes.MouseX;

            GameObject cameraObject = new GameObject("Main Camera");
            cameraObject.tag = "MainCamera";
            cameraObject.transform.SetParent(playerObject.transform, false);
            // The camera sits 0.8 above the player's origin, and its pitch look is clamped to
            // -80..80 degrees.
            cameraObject.transform.localPosition = new Vector3(0, 0.8f, 0);
            camera = cameraObject.AddComponent<Camera>();
            ZalmeRa.MouseLook lookY = cameraObject.AddComponent<ZalmeRa.MouseLook>();
            lookY.axes = ZalmeRa.MouseLook.RotationAxes.MouseY;
            lookY.minimumY = -80;
            lookY.maximumY = 80;
            CameraEventsSender sender = cameraObject.AddComponent<CameraEventsSender>();
            // The selection box is not parented to the camera, so its position is the targeted
            // block's world position. Scale 1.02 makes it slightly larger than one block.
            GameObject selection = new GameObject("Selection Box", typeof(MeshRenderer));
            selection.transform.localScale = new Vector3(1.02f, 1.02f, 1.02f);
            sender.selectedBlockMesh = selection.GetComponent<MeshRenderer>();

            // The held bucket is a child of the camera. It uses the stone texture for the bucket
            // and the water texture for its contents, with two child mesh renderers.
            GameObject bucket = new GameObject("Bucket");
            bucket.transform.SetParent(cameraObject.transform, false);
            Bucket model = bucket.AddComponent<Bucket>();
            model.bucketTexture = BlockType.Stone;
            model.contentTexture = BlockType.Water;
            model.bucketObject = new GameObject("Bucket Mesh", typeof(MeshRenderer)).GetComponent<MeshRenderer>();
            model.contentObject = new GameObject("Bucket Contents", typeof(MeshRenderer)).GetComponent<MeshRenderer>();
            model.bucketObject.transform.SetParent(bucket.transform, false);
            model.contentObject.transform.SetParent(bucket.transform, false);
        }

        static T Screen<T>(GameObject canvas, string name) where T : Component
        {
            GameObject screen = new GameObject(name);
            // Parented without keeping its world position, so the new object takes the canvas's
            // layout. The added component is returned.
            screen.transform.SetParent(canvas.transform, false);
            return screen.AddComponent<T>();
        }

        static TransitionalObject Overlay(GameObject canvas, string name)
        {
            return Screen<TransitionalObject>(canvas, name);
        }

        /// <summary>
        /// A UI rect 100 wide and the given height, with the extra components added in order.
        /// </summary>
        static RectTransform Rect(string name, float height, params System.Type[] components)
        {
            GameObject rectObject = new GameObject(name);
            RectTransform rect = rectObject.AddComponent<RectTransform>();
            rect.sizeDelta = new Vector2(100, height);
            foreach (System.Type component in components)
                rectObject.AddComponent(component);
            return rect;
        }

        /// <summary>
        /// The canvas: UIManager with its overlays and ad wrapper, the inventory screen with its
        /// prefabs, the other screens, the HUD and the minimap.
        /// </summary>
        static void BuildScreens()
        {
            GameObject canvas = new GameObject("Canvas");
            UIManager ui = canvas.AddComponent<UIManager>();
            ui.crossHair = Overlay(canvas, "Cross Hair");
            ui.waterOverlay = Overlay(canvas, "Water Overlay");
            ui.loadingWorldOverlay = Overlay(canvas, "Loading World");
            // The ad component whose counts Status prints.
            ui.appodeal = canvas.AddComponent<AppodealControlAdvertise>();

            InventoryScreen inventory = Screen<InventoryScreen>(canvas, "InventoryScreen");
            inventory.mainTransition = inventory.gameObject.AddComponent<TransitionGroup>();
            // The tab prefab has an Image backing, an inactive highlight and an icon child.
            RectTransform tab = Rect("Tab", 64, typeof(InventoryTabUI), typeof(Image));
            InventoryTabUI tabUI = tab.GetComponent<InventoryTabUI>();
            tabUI.tabBacking = tab.GetComponent<Image>();
            // The selected highlight fades, not the tab itself, so unselected tabs stay clickable.
            tabUI.transition = Rect("Highlight", 64, typeof(TransitionalObject)).GetComponent<TransitionalObject>();
            tabUI.transition.transform.SetParent(tab, false);
            tabUI.transition.gameObject.SetActive(false);
            tabUI.icon = Rect("Icon", 32, typeof(Image)).GetComponent<Image>();
            tabUI.icon.transform.SetParent(tab, false);
            Engine.MarkPrefab(tab.gameObject);
            inventory.inventoryTabPrefab = tabUI;
            // The heading prefab is 50 tall with a Text label and a 32-high icon.
            RectTransform heading = Rect("Heading", 50, typeof(InventoryGroupHeading), typeof(Text));
            InventoryGroupHeading headingUI = heading.GetComponent<InventoryGroupHeading>();
            headingUI.headingLabel = heading.GetComponent<Text>();
            headingUI.icon = Rect("Icon", 32, typeof(Image)).GetComponent<Image>();
            headingUI.icon.transform.SetParent(heading, false);
            Engine.MarkPrefab(heading.gameObject);
            inventory.groupHeadingPrefab = headingUI;
            // Empty slots are 106 tall and item icons 100 tall, with a 20-high count label on each
            // icon.
            RectTransform slot = Rect("Slot", 106, typeof(DropGridItem));
            Engine.MarkPrefab(slot.gameObject);
            inventory.emptyItemSlotPrefab = slot.GetComponent<DropGridItem>();
            RectTransform icon = Rect("Item", 100, typeof(InventoryUIItem), typeof(Image));
            InventoryUIItem iconUI = icon.GetComponent<InventoryUIItem>();
            iconUI.icon = icon.GetComponent<Image>();
            iconUI.countLabel = Rect("Count", 20, typeof(Text)).GetComponent<Text>();
            iconUI.countLabel.transform.SetParent(icon, false);
            Engine.MarkPrefab(icon.gameObject);
            inventory.inventoryItemPrefab = icon.gameObject;
            inventory.scrollView = Screen<ScrollRect>(inventory.gameObject, "Scroll View");
            inventory.tabParent = Rect("Tabs", 64);
            inventory.tabParent.SetParent(inventory.transform, false);
            // The item groups hang under the scroll view, starting 0 high. Status counts headings
            // and slots inside it.
            inventory.itemGroupsLayout = Rect("Item Groups", 0);
            inventory.itemGroupsLayout.SetParent(inventory.scrollView.transform, false);
            // Pooled objects and dragged icons live directly on the canvas, outside the scroll
            // view.
            inventory.objectPoolTransform = new GameObject("Object Pool").transform;
            inventory.objectPoolTransform.SetParent(canvas.transform, false);
            inventory.dragginParent = canvas.transform;
            inventory.tabSpacing = 8;
            inventory.selectedTabSprite = BlankSprite();
            inventory.unselectedTabSprite = BlankSprite();
            // The CanvasGroup on the inventory screen is its fading layer.
            inventory.fadingLayer = inventory.gameObject.AddComponent<CanvasGroup>();

            // The only recipe makes one pickaxe; no ingredients are set.
            Screen<Crafting>(canvas, "Crafting").recipes = new[] { new Recipe { output = ItemType.Pickaxe, outputCount = 1 } };
            Screen<PlayerScreen>(canvas, "PlayerScreen");
            Screen<FurnaceUI>(canvas, "FurnaceUI");
            Screen<ChestScreen>(canvas, "ChestScreen");
            Screen<OptionsScreen>(canvas, "OptionsScreen");
            Screen<HUDScreen>(canvas, "HUD");
            Screen<ToolTips>(canvas, "ToolTips");
            Screen<FollowMouse>(canvas, "FollowMouse");
            Screen<ZalmeRa.RightClickMenu>(canvas, "RightClickMenu");
            // The minimap's Image sits on its own object; Status reads its sprite.
            MiniMap map = Screen<MiniMap>(canvas, "MiniMap");
            map.mapImage = map.gameObject.AddComponent<Image>();
        }

        static GameObject BuildArrow()
        {
            // The arrow object carries a Rigidbody and a BoxCollider, which are wired into its
            // Arrow component.
            GameObject arrowObject = new GameObject("Arrow", typeof(Rigidbody), typeof(BoxCollider));
            Arrow arrow = arrowObject.AddComponent<Arrow>();
            arrow.rigidBody = arrowObject.GetComponent<Rigidbody>();
            arrow.collider = arrowObject.GetComponent<BoxCollider>();
            return arrowObject;
        }

        /// <summary>
        /// Set and marked as a prefab by Build; null before Build runs.
        /// </summary>
        public static GameObject arrowPrefab;
    }
}
