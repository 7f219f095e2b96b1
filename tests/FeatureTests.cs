/*
 * Checks whole features by playing them through Game.Run commands. The features covered are
 * buckets and spreading water, doors, ladders, swimming, chests, the crafting bench, furnaces and
 * saplings. Most tests place an item on top of the block at 8 24 10 with PlaceAt8_25_10. They then
 * check the block text reported at a position, the current screen, or the state of a manager such
 * as ChestManager or FurnaceManager. Toggle reads a door's panel offset from its chunk, so a click
 * lands on the panel wherever it has swung to.
 */
using System.Linq;
using Braroria;
using Braroria.GameItems;
using Braroria.Screens;
using Enums;
using UnityEngine;
using Xunit;
using Index = Braroria.Index;

namespace Tests
{
    public class FeatureTests
    {
        /// <summary>
        /// Selects the slot, aims at the top of the block at 8 24 10 and builds, so the item lands
        /// at 8 25 10. It then aims at the placed block's middle height, so the next press or hold
        /// hits that block.
        /// </summary>
        static string[] PlaceAt8_25_10(int item)
        {
            return new[] { "select " + item, "look 8 24.5 10", "press Build", "look 8 25.2 10" };
        }

        [Fact]
        public void ABucketTakesSeaWaterAndItsWaterSpreadsLowerEachStepAndFallsIntoAHole()
        {
            BlockTests.Start();
            Game.Run("move -24 24 20", "look -26 23.4 20");
            // Scooping sea water turns the held empty bucket into a BucketOfWater and removes the
            // source block.
            Assert.Contains("held: BucketOfWater", Game.Run("press Destroy"));
            Assert.Contains("Air", Game.Run("block -26 23 20"));
            // A hole is dug at 10 24 7, then the bucket is emptied onto the block at 8 24 7, which
            // puts water at 8 25 7.
            Game.Run("move 8 25 8", "select 9", "look 10 24.4 7", "hold Destroy 0.4", "select 0", "look 8 24.5 7");
            Assert.Contains("held: Bucket x1", Game.Run("press Build"));
            // Poured water starts a full block high, with its top at 26.
            Assert.Contains("water height 26", Game.Run("block 8 25 7"));
            // Right after pouring, nothing has spread to the neighbour yet, because spreading
            // happens over time.
            Assert.Contains("Air", Game.Run("block 9 25 7"));
            Game.Run("wait 0.5");
            // After half a second, water has reached 9 25 8 with its top a third of a block lower,
            // at 25.667.
            Assert.Contains("water height 25.667", Game.Run("block 9 25 8"));
            Game.Run("wait 0.5");
            // The water runs into the hole at 10 24 7 and sits at 24.333 there, below the level it
            // came from.
            Assert.Contains("water height 24.333", Game.Run("block 10 24 7"));
        }

        [Fact]
        public void SpreadingWaterEndsAtTheMinimumHeightWithoutRaisingColumnsItReached()
        {
            BlockTests.Start();
            // Water is placed directly here, without a bucket, at 8 25 7.
            Block.PlaceBlock(BlockTests.At(8, 25, 7), BlockType.PlayerPlacedWater);
            Game.Run("wait 1.7");
            // Going by these heights, each column further out is a third lower. 26 at the source
            // becomes 25.333 two columns out.
            Assert.Contains("water height 25.333", Game.Run("block 10 25 7"));
            // Three columns out, 26 minus three thirds would be 25.0, but the column is kept just
            // above the floor, at 25.001, the minimum height.
            Assert.Contains("water height 25.001", Game.Run("block 11 25 7"));
            Game.Run("wait 1");
            // Spreading stops at the minimum height, so the next column stays Air even after
            // another second.
            Assert.Contains("Air", Game.Run("block 12 25 7"));
        }

        [Fact]
        public void ADoorHasItsTopHalfAndAClickOpensItAndASecondClosesIt()
        {
            BlockTests.Start();
            Game.Run(PlaceAt8_25_10(4));
            // A closed door facing Back has its panel offset by -0.4 on z.
            Assert.Contains("Door facing Back state 0 offset (0.0, 0.0, -0.4, 1.0)", Game.Run("block 8 25 10"));
            // The upper half at 8 26 10 is a CheckNeighbour block facing down toward the door.
            Assert.Contains("CheckNeighbour facing Bottom", Game.Run("block 8 26 10"));
            Game.Run("wait 0.5", "press Build");
            // One click turns the door a quarter turn to Right with state 1, and the panel moves
            // to an x offset of 0.4.
            Assert.Contains("Door facing Right state 1 offset (0.4, 0.0, 0.0, 1.0)", Game.Run("block 8 25 10"));
            // The aim moves to x 8.4, where the open panel now sits, before clicking again.
            Game.Run("look 8.4 25.2 10", "wait 0.5", "press Build");
            Assert.Contains("Door facing Back state 0", Game.Run("block 8 25 10"));
            // Breaking the lower half also clears the CheckNeighbour block above it.
            Game.Run("hold Destroy 1");
            Assert.Contains("Air", Game.Run("block 8 26 10"));
        }

        [Fact]
        public void EachDoorFacingOpensAQuarterTurnAndClosesBackButNotWithAScreenOpen()
        {
            BlockTests.Start();
            // Asks ItemDatabase for two more doors, so that three doors can be placed below.
            ItemDatabase.Instance.GetItem(HUD.DraggableGridItem.InventoryType.None, ItemType.Block, BlockType.Door, 2, false);
            // The doors go on the east, west and south sides of the block at 8 24 8.
            Game.Run("select 4", "look 10 24.5 8", "press Build", "look 6 24.5 8", "wait 0.3", "press Build", "look 8 24.5 6", "wait 0.3", "press Build");
            // Each pair is the x and z of one of the three doors, all standing at height 25.
            int[][] doors = { new[] { 10, 8 }, new[] { 6, 8 }, new[] { 8, 6 } };
            // The first three entries are the closed facings of those doors in order, and entry i
            // + 3 is the open facing of the same door.
            string[] facings = { "Left state 0", "Right state 0", "Front state 0", "Back state 1", "Front state 1", "Left state 1" };
            for (int i = 0; i < 3; i++)
            {
                string block = "block " + doors[i][0] + " 25 " + doors[i][1];
                Assert.Contains(facings[i], Game.Run(block));
                Toggle(doors[i][0], doors[i][1]);
                Assert.Contains(facings[i + 3], Game.Run(block));
                Toggle(doors[i][0], doors[i][1]);
                Assert.Contains(facings[i], Game.Run(block));
            }
            // Q toggles a screen on before the Build press, so the door at 10 25 8 stays closed,
            // and the second Q toggles the screen off.
            Game.Run("look 9.61 25.2 8", "key Q", "press Build", "key Q");
            Assert.Contains("Left state 0", Game.Run("block 10 25 8"));
        }

        /// <summary>
        /// Aims at the door's panel where its offset puts it and right-clicks.
        /// </summary>
        static void Toggle(int x, int z)
        {
            BlockInfo door = BlockTests.At(x, 25, z);
            // The door's offset and scale are looked up by its flattened chunk-local index. x and
            // z of that offset give the panel's shift, for example -0.4 on z for a closed door
            // facing Back.
            Vector4 offset = door.chunk.offsetsAndScale[Chunk.ConvertBlockIndex(door.index.X, door.index.Y, door.index.Z)];
            // Invariant formatting keeps a decimal point in the coordinates whatever the current
            // culture.
            Game.Run(System.FormattableString.Invariant($"look {x + offset.x} 25.2 {z + offset.z}"), "wait 0.3", "press Build");
        }

        [Fact]
        public void EnteringALadderStartsClimbingAndLeavingItStops()
        {
            BlockTests.Start();
            Game.Run(PlaceAt8_25_10(5));
            Assert.Contains("Ladder", Game.Run("block 8 25 10"));
            // Standing in the ladder's block starts climbing at once.
            Assert.Contains("climbing: yes", Game.Run("move 8 25 10"));
            // Climbing stays on over the following frames while the player remains in the ladder.
            Assert.Contains("climbing: yes", Game.Run("frames 2"));
            Assert.Contains("climbing: no", Game.Run("move 8 25 8"));
            Assert.Contains("climbing: yes", Game.Run("move 8 25 10"));
        }

        [Fact]
        public void WaterWithWaterAboveStartsSwimmingAndLeavingStopsIt()
        {
            BlockTests.Start();
            // At height 23, at the sea's surface, the player does not count as swimming.
            Assert.Contains("swimming: no | climbing: no | water overlay: off", Game.Run("move -28 23 17"));
            // Two blocks deeper, water lies above the player, so swimming and the water overlay
            // both turn on.
            Assert.Contains("swimming: yes | climbing: no | water overlay: on", Game.Run("move -28 20 17"));
            Assert.Contains("swimming: no | climbing: no | water overlay: off", Game.Run("move 8 25 8"));
        }

        [Fact]
        public void AChestOpensKeepsWhatIsStoredAndDropsItWhenBroken()
        {
            BlockTests.Start();
            Game.Run(PlaceAt8_25_10(1));
            // Building on a placed chest opens its inventory screen, and the block becomes an
            // OpenedOakChest.
            Assert.Contains("screen: ChestInventory", Game.Run("press Build"));
            Assert.Contains("OpenedOakChest facing Back", Game.Run("block 8 25 10"));
            // StoreItem moves inventory slot 8, the sand, into the chest and returns 0.
            Assert.Equal(0, ChestScreen.Instance.StoreItem(8));
            Assert.Contains("screen: None", Game.Run("key Q"));
            // The stored sand is kept by ChestManager under the chest's world index after the
            // screen closes.
            Assert.Equal(BlockType.Sand, ChestManager.Instance.GetContents(new Index(8, 25, 10)).contents[0].blockType);
            // Breaking the chest drops its contents on the ground, so the sand is no longer in the
            // inventory.
            Assert.DoesNotContain("Sand", Game.Run("hold Destroy 1"));
            // After the chest is broken, ChestManager holds nothing for that position.
            Assert.Null(ChestManager.Instance.GetContents(new Index(8, 25, 10)));
            // Walking onto the drops collects the chest and the sand back, giving this full
            // inventory list.
            Assert.Contains("OakChest x2, StoneChest x1, Furnace x1, Door x2, Ladder x8, Sapling x4, CraftingBench x1, Stone x32, Sand x16", Game.Run("move 8 25 10"));
        }

        [Fact]
        public void BreakingAChestDropsOnlyItsOwnContents()
        {
            BlockTests.Start();
            Game.Run(PlaceAt8_25_10(1));
            Game.Run("press Build");
            ChestScreen.Instance.StoreItem(8);
            // A second chest, a StoneChest from slot 2, is placed at 9 25 10 and opened.
            Game.Run("key Q", "select 2", "look 9 24.5 10", "wait 0.3", "press Build", "look 9 25.2 10", "press Build");
            // The stone stack is stored in the second chest, found by its slot rather than a fixed
            // index.
            ChestScreen.Instance.StoreItem(ItemDatabase.Instance.inventory.FindIndex(i => i.blockType == BlockType.Stone));
            // The aim is still on the second chest, so that is the one broken.
            Game.Run("key Q", "hold Destroy 1");
            // The first chest at 8 25 10 still holds its sand.
            Assert.Equal(BlockType.Sand, ChestManager.Instance.GetContents(new Index(8, 25, 10)).contents[0].blockType);
            // Only the stone chest itself and its stone lie on the ground, compared as sorted
            // lists.
            Assert.Equal(new[] { BlockType.StoneChest, BlockType.Stone }.OrderBy(t => t), Object.FindObjectsOfType<Item>().Select(i => i.subType).OrderBy(t => t));
        }

        [Fact]
        public void ABenchOpensCraftingAndWalkingAwayClosesItWithoutOpeningOptions()
        {
            BlockTests.Start();
            Game.Run(PlaceAt8_25_10(7));
            Assert.Contains("screen: Crafting", Game.Run("press Build"));
            // Moving about 3.5 blocks away closes the crafting screen.
            Assert.Contains("screen: None", Game.Run("move 8 25 6.5"));
            // Half a second later the bench is still selected and no screen has opened.
            Assert.Contains("looking at: CraftingBench 8 25 10 | screen: None", Game.Run("wait 0.5"));
            // Closing by walking away must not open the options screen.
            Assert.False(OptionsScreen.Instance.gameObject.activeSelf);
        }

        [Fact]
        public void AFurnaceRegistersOpensClosesWithQAndALitOneDropsAPlainFurnace()
        {
            BlockTests.Start();
            Game.Run(PlaceAt8_25_10(3));
            // Placing a furnace registers it with FurnaceManager at its world index.
            Assert.True(FurnaceManager.Instance.HasFurnace(new Index(8, 25, 10)));
            Assert.Contains("screen: Smelting", Game.Run("press Build"));
            Assert.True(FurnaceUI.Instance.gameObject.activeSelf);
            Assert.Contains("screen: None", Game.Run("key Q"));
            Assert.False(FurnaceUI.Instance.gameObject.activeSelf);
            // Closing with Q also clears the current furnace.
            Assert.Null(FurnaceManager.Instance.currentFurnace);
            // The furnace is turned into a lit one directly, without smelting anything.
            BlockTests.At(8, 25, 10).SetBlock(BlockType.LitFurnace, false, false);
            // Breaking the lit furnace removes its registration and drops a plain Furnace, which
            // is collected on the next move.
            Game.Run("hold Destroy 1.2");
            Assert.False(FurnaceManager.Instance.HasFurnace(new Index(8, 25, 10)));
            Assert.Contains("Furnace x1", Game.Run("move 8 25 10"));
        }

        [Fact]
        public void ASaplingStillStandingGrowsIntoATree()
        {
            BlockTests.Start();
            Game.Run(PlaceAt8_25_10(6));
            // A second sapling is placed at 9 25 10 and knocked out with a single hit, so only the
            // first one is left standing.
            Game.Run("look 9 24.5 10", "wait 0.3", "press Build", "look 9 25.2 10", "press Destroy");
            Assert.Contains("Sapling", Game.Run("block 8 25 10"));
            // Eleven seconds is enough for the standing sapling to become a tree with an OakLog at
            // its base, while the cleared spot stays Air.
            Game.Run("wait 11");
            Assert.Contains("OakLog", Game.Run("block 8 25 10"));
            Assert.Contains("Air", Game.Run("block 9 25 10"));
        }
    }
}
