/*
 * Exercises block handling through the game's scripted commands. Each test restarts the game, then
 * drives it with select, look, press, hold, move and wait strings through Game.Run and checks the
 * text that comes back or the block reported at a world position. Start resets the world before
 * each test, At turns a world position into a chunk-local BlockInfo for direct calls such as
 * Block.PlaceBlock, and PickUps counts the dropped items lying in the scene. A few tests skip the
 * commands and call BlockDatabase, CameraEventsSender or Block directly to check lookups, drops
 * and placing rules.
 */
using Braroria;
using UnityEngine;
using Xunit;
using Index = Braroria.Index;

namespace Tests
{
    public class BlockTests
    {
        /// <summary>
        /// The start, then a second so the click and place delays of the last test have run out.
        /// </summary>
        internal static void Start()
        {
            Game.Start();
            Game.Run("wait 1");
        }

        /// <summary>
        /// The chunk's indexX, indexY and indexZ are subtracted, so the BlockInfo holds coordinates
        /// local to the chunk that contains the world position.
        /// </summary>
        internal static BlockInfo At(int x, int y, int z)
        {
            Chunk chunk = ChunkManager.Instance.GetChunkAtWorld(new Index(x, y, z));
            return new BlockInfo(x - chunk.indexX, y - chunk.indexY, z - chunk.indexZ, chunk, false);
        }

        /// <summary>
        /// Counts every Item component in the scene, so any item spawned earlier in the same test
        /// is included.
        /// </summary>
        internal static int PickUps()
        {
            return Object.FindObjectsOfType<Item>().Length;
        }

        [Fact]
        public void LookingSelectsTheBlockTheDoorBelowItsTopHalfAndWaterOnlyWithABucket()
        {
            Start();
            // Aiming at height 24.4 lands inside the grass block whose index is 24.
            Assert.Contains("looking at: Grass 8 24 9", Game.Run("look 8 24.4 9"));
            // Slot 4 places a door on top of the block at 7 24 10, so the door's lower half is at
            // 7 25 10.
            Game.Run("select 4", "look 7 24.5 10", "press Build");
            // Aiming at y 26, in the door's top half, still reports the door at 25.
            Assert.Contains("looking at: Door 7 25 10", Game.Run("look 7 26 10"));
            // With slot 9 in hand, the sea water at -26 23 20 cannot be selected.
            Assert.Contains("looking at: none", Game.Run("move -24 24 20", "select 9", "look -26 23.4 20"));
            // Switching to slot 0, the bucket, makes the same water selectable without moving the
            // aim.
            Assert.Contains("looking at: Water -26 23 20", Game.Run("select 0"));
        }

        [Fact]
        public void HitsShowDamageStagesAndTheLastBreaksTheBlockIntoItsDrop()
        {
            Start();
            Game.Run("look 8 24.4 9", "press Destroy");
            BlockDamageEffect effect = Object.FindObjectOfType<BlockDamageEffect>();
            // The first hit shows damageSprites[2] on the effect, and the grass is still there
            // afterwards.
            Assert.Same(Example.Scene.player.damageSprites[2], effect.sprites[0].sprite);
            Assert.Contains("Grass", Game.Run("block 8 24 9"));
            // The 0.3 second wait lets the click delay pass, so the second hit breaks the grass
            // into one Dirt.
            Assert.Contains("Dirt x1", Game.Run("wait 0.3", "press Destroy"));
            Assert.Contains("Air", Game.Run("block 8 24 9"));
            // Once the block is gone, the damage effect object is switched off.
            Assert.False(effect.gameObject.activeSelf);
        }

        [Fact]
        public void BreakingBesideWaterFloodsTheHoleAndAboveWaterLeavesAir()
        {
            Start();
            // The block at -24 23 20 borders the sea, so once it is broken the hole fills with
            // water whose top is at 24.
            Game.Run("move -22 24 20", "select 9", "look -24 23.4 20", "hold Destroy 1");
            Assert.Contains("PlayerPlacedWater facing Top state 0 water height 24", Game.Run("block -24 23 20"));
            // This stone sits above the water rather than beside it, so breaking it leaves Air and
            // the water below stays where it was.
            Block.PlaceBlock(At(-25, 24, 20), BlockType.Stone);
            Game.Run("look -25 24.3 20", "hold Destroy 1.2");
            Assert.Contains("Air", Game.Run("block -25 24 20"));
            // With the bucket in hand, the water below the broken stone can still be selected.
            Assert.Contains("looking at: Water -25 23 20", Game.Run("select 0", "look -25 23.4 20"));
        }

        [Fact]
        public void BreakingAtAChunkEdgeShowsTheNeighbourChunksFace()
        {
            Start();
            // Going by the test name, x 15 and x 16 lie on either side of a chunk border.
            Game.Run("move 13 25 8", "look 15 24.4 8", "hold Destroy 0.4");
            Assert.Contains("Air", Game.Run("block 15 24 8"));
            // The aim passes through the emptied block and hits the grass at x 16, so that block's
            // face must have been built once its neighbour was removed.
            Assert.Contains("looking at: Grass 16 24 8", Game.Run("look 15.5 24.1 8"));
        }

        [Fact]
        public void PlacingReplacesADecorationIsRefusedAtThePlayerButNotForALadder()
        {
            Start();
            // The tall grass at 7 25 11 can be selected even though it is only a decoration.
            Assert.Contains("looking at: TallGrass 7 25 11", Game.Run("select 9", "look 7 25 11"));
            // Stone goes from 32 to 31, so placing onto the tall grass replaced it.
            Assert.Contains("Stone x31", Game.Run("press Build"));
            Assert.Contains("Stone facing Back", Game.Run("block 7 25 11"));
            // The aim is now at the block the player stands in, so placing is refused and the
            // count stays at 31.
            Assert.Contains("Stone x31", Game.Run("look 8 24.5 8.6", "wait 0.3", "press Build"));
            Assert.Contains("Air", Game.Run("block 8 25 9"));
            // A ladder may go where the player stands, so one of the eight ladders is used.
            Assert.Contains("Ladder x7", Game.Run("select 5", "wait 0.3", "press Build"));
            Assert.Contains("Ladder", Game.Run("block 8 25 9"));
        }

        [Fact]
        public void DropsLieUntilThePlayerComesThenStackInTheInventory()
        {
            Start();
            // Two dirt blocks are broken one block apart, giving two drops on the ground.
            Game.Run("select 9", "look 8 24.4 11", "hold Destroy 0.4", "look 9 24.4 11", "hold Destroy 0.4");
            Assert.Equal(2, PickUps());
            // After one frame the player, still at a distance, has not collected either drop.
            Assert.DoesNotContain("Dirt", Game.Run("frames 1"));
            // Walking onto them collects both into a single stack of two.
            Assert.Contains("Dirt x2", Game.Run("move 8 25 11"));
            Assert.Equal(0, PickUps());
        }

        [Fact]
        public void BreakingTheBlockUnderSandMakesTheSandLandLower()
        {
            Start();
            // Stone is placed at 8 25 10 and then sand (slot 8) on top of it at 8 26 10.
            Game.Run("select 9", "look 8 24.5 10", "press Build", "select 8", "look 8 25.5 10", "wait 0.3", "press Build");
            Assert.Contains("Sand", Game.Run("block 8 26 10"));
            // Breaking the stone underneath and waiting a second lets the sand drop by one block.
            Game.Run("look 8 25 9.5", "hold Destroy 1", "wait 1");
            Assert.Contains("Sand", Game.Run("block 8 25 10"));
            Assert.Contains("Air", Game.Run("block 8 26 10"));
        }

        [Fact]
        public void GetBlockFallsBackOnABadTypeAndLastHasNoEvents()
        {
            Start();
            // Casting 9999 to BlockType gives a value outside the table, and GetBlock answers with
            // a block whose type is None.
            Assert.Equal(BlockType.None, BlockDatabase.Instance.GetBlock((BlockType)9999).type);
            Block last = BlockDatabase.Instance.GetBlock(BlockType.Last);
            // Last has no camera events while a normal block such as Stone has some.
            Assert.Null(CameraEventsSender.Instance.GetEventsForBlock(last));
            Assert.NotNull(CameraEventsSender.Instance.GetEventsForBlock(BlockDatabase.Instance.GetBlock(BlockType.Stone)));
        }

        [Fact]
        public void DropsNeedTheirToolAndComeAtTheirChance()
        {
            Start();
            // A fixed seed makes the drop chances below give the same results on every run.
            Random.InitState(1);
            // With no tool in hand, coal ore drops nothing.
            Player.Instance.currentTool.type = ToolType.None;
            BlockDatabase.Instance.GetBlock(BlockType.CoalOre).SpawnOnDestroy(Vector3.zero);
            Assert.Equal(0, PickUps());
            Player.Instance.currentTool.type = ToolType.Pickaxe;
            BlockDatabase.Instance.GetBlock(BlockType.CoalOre).SpawnOnDestroy(Vector3.zero);
            Item ore = Object.FindObjectOfType<Item>();
            // With a pickaxe it drops one stack of coal ore holding 1 to 3.
            Assert.True(ore.subType == BlockType.CoalOre && ore.count >= 1 && ore.count <= 3);
            for (int i = 0; i < 200; i++)
                BlockDatabase.Instance.GetBlock(BlockType.OakLeaves).SpawnOnDestroy(Vector3.zero);
            // The ore from above is subtracted, so 200 leaf breaks are expected to give 20 to 60
            // drops, which is a chance of 10% to 30% each.
            Assert.InRange(PickUps() - 1, 20, 60);
        }

        [Fact]
        public void QuickClicksAndHoldsHitOncePerDelay()
        {
            Start();
            // Two presses in the same frame count as one hit, and grass needs two hits, so it
            // survives.
            Game.Run("look 8 24.4 9", "press Destroy", "press Destroy");
            Assert.Contains("Grass", Game.Run("block 8 24 9"));
            // A stone is placed at 8 25 10 and held on for 0.5 seconds, which is not long enough
            // to break it.
            Game.Run("select 9", "look 8 24.5 10", "press Build", "look 8 25 9.5", "wait 0.3", "hold Destroy 0.5");
            Assert.Contains("Stone", Game.Run("block 8 25 10"));
            // Another 0.5 seconds of holding adds enough hits to break the stone.
            Game.Run("hold Destroy 0.5");
            Assert.Contains("Air", Game.Run("block 8 25 10"));
        }

        [Fact]
        public void PlaceBlockRefusesNoneAndAFullBlockUnlessToldToReplace()
        {
            Start();
            BlockInfo grass = At(8, 24, 9);
            // None is refused even when the fourth argument allows replacing.
            Assert.False(Block.PlaceBlock(grass, BlockType.None, false, true));
            // Without the replace flag, a block that is already full is kept.
            Assert.False(Block.PlaceBlock(grass, BlockType.Stone));
            Assert.Equal(BlockType.Grass, grass.GetBlockType());
            Assert.True(Block.PlaceBlock(grass, BlockType.Stone, false, true));
            Assert.Equal(BlockType.Stone, grass.GetBlockType());
        }
    }
}
