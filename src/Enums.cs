/*
 * Declares the shared enumerations for blocks, facing, biomes, tools, sounds and items, plus two
 * small serialisable records. Several are used as array indices or compared by numeric order
 * elsewhere, so their order carries meaning. Chunk treats every block value at or below Air as
 * empty, and it loops over the six directions by number.
 */
namespace Braroria
{
    /// <summary>
    /// Every value at or below Air counts as empty; decoration types stay below 47 (Decorator
    /// indexes its chances by type).
    /// </summary>
    public enum BlockType
    {
        None,
        Air,
        TallGrass,
        Flower,
        DeadBush,
        Grass,
        Dirt,
        Stone,
        Sand,
        Bedrock,
        Water,
        PlayerPlacedWater,
        CheckNeighbour,
        SnowGrass,
        Gravel,
        OakLog,
        OakLeaves,
        PineLog,
        PineLeaves,
        Cactus,
        CoalOre,
        IronOre,
        Planks,
        Cobblestone,
        OakChest,
        OpenedOakChest,
        StoneChest,
        OpenedStoneChest,
        Furnace,
        LitFurnace,
        CraftingBench,
        Door,
        Ladder,
        Sapling,
        WheatSeeds,
        Glass,
        Last
    }

    /// <summary>
    /// Left/Right are -x/+x, Back/Front -z/+z.
    /// </summary>
    public enum Direction
    {
        /// <summary>
        /// Chunk casts 0 to 5 to Direction and indexes its face-corner table in this order.
        /// ChunkManager walks Left through Back as the four horizontal sides, so this order must
        /// not change.
        /// </summary>
        Top,
        Bottom,
        Left,
        Right,
        Front,
        Back
    }

    public enum BlockEventType
    {
        Default,
        Chest,
        CraftingBench,
        Water,
        Sapling,
        Seed,
        Door,
        Furnace,
        Ladder,
        Last
    }

    public enum ColliderType
    {
        Solid,
        None,
        Trigger
    }

    public enum Transparency
    {
        /// <summary>
        /// Chunk hides a face only when the neighbouring block is Solid; both other values let the
        /// face show.
        /// </summary>
        Solid,
        Transparent,
        SemiTransparent
    }

    public enum ToolType
    {
        None,
        Bucket,
        Pickaxe,
        Axe,
        Shovel
    }

    public enum SoundEffectType
    {
        /// <summary>
        /// AudioDatabase plays clips[(int)type], so reordering these values changes which clip
        /// plays; None takes slot 0.
        /// </summary>
        None,
        Dig,
        Stone,
        Wood,
        Water,
        Place,
        Open
    }

    /// <summary>
    /// An index into BiomeManager.biomes; the generation layers write 7 for rivers and 8 for
    /// beaches.
    /// </summary>
    public enum BiomeType
    {
        Ocean,
        Plains,
        Forest,
        Desert,
        Snow,
        Hills,
        DeepOcean,
        River,
        Beach
    }

    public enum TreeType
    {
        None,
        Oak,
        Pine,
        Cactus
    }

    public enum AnimalTypes
    {
        None,
        Sheep,
        Cow
    }

    public enum Structures
    {
        None,
        Well,
        Hut,
        Tower
    }

    [System.Serializable]
    public class CustomMeshData
    {
        public string name;
    }

    [System.Serializable]
    public class BlockSubType
    {
        public BlockType type;
        public string name;
    }
}

namespace Enums
{
    public enum ItemType
    {
        None,
        Null,
        Block,
        Bucket,
        BucketOfWater,
        Pickaxe,
        Arrow
    }

    public enum ItemGroups
    {
        None,
        BasicBlocks,
        /// <summary>
        /// Chunk.CheckForWater treats a neighbour as water when its block's group is Water.
        /// </summary>
        Water,
        Plants,
        Containers,
        Tools
    }

    public enum SuperGroups
    {
        None,
        Blocks,
        Items
    }
}
