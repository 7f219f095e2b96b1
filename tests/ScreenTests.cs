/*
 * Drives the HUD screens through scripted input and reads back both the status text Game.Run
 * returns and the singletons behind each screen. Keys Q, C and Escape open, close and swap the
 * inventory, crafting, chest, furnace and options screens; the tests check that an open screen
 * stops block clicks, mouse look and the right-click menu, and that closing a chest or furnace
 * stores or releases it. Further tests cover how the inventory grid lays out tabs, slots and
 * icons, how crafted and combined items stack, the interstitial timer, the mini-map and camera
 * turning.
 */
using System.Linq;
using Braroria;
using Braroria.GameItems;
using Braroria.Screens;
using Enums;
using Example;
using HUD;
using Objects;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class ScreenTests
    {
        /// <summary>
        /// Every MouseLook under the player; the tests expect all of them to be switched off and on
        /// together with the screens.
        /// </summary>
        static ZalmeRa.MouseLook[] Looks()
        {
            return Scene.player.GetComponentsInChildren<ZalmeRa.MouseLook>();
        }

        static InventoryGroupHeading[] Headings()
        {
            return InventoryScreen.Instance.itemGroupsLayout.GetComponentsInChildren<InventoryGroupHeading>();
        }

        /// <summary>
        /// Places the item in slot 1 on top of 8 24 10, then aims at the placed block and uses it;
        /// the assertion fails the calling test unless a chest screen opens.
        /// </summary>
        static void OpenChestAt8_25_10()
        {
            Game.Run("wait 1", "select 1", "look 8 24.5 10", "press Build", "look 8 25 10");
            Assert.Contains("screen: ChestInventory", Game.Run("press Build"));
        }

        [Fact]
        public void QOpensTheInventoryAndClosesItAgain()
        {
            Game.Start();
            Game.Run("look 8 24.4 9");
            Assert.Contains("inventory screen: 3 tabs", Game.Run("key Q"));
            // Holding Destroy for three seconds with the inventory open must leave the grass that
            // is aimed at unbroken.
            string open = Game.Run("hold Destroy 3");
            Assert.Contains("cross-hair: off | loading: off | cursor: None", open);
            Assert.True(PlayerScreen.Instance.gameObject.activeSelf);
            Assert.Contains("Grass", Game.Run("block 8 24 9"));
            Assert.True(ZalmeRa.RightClickMenu.Instance.supressMenu);
            Assert.All(Looks(), look => Assert.False(look.enabled));

            string closed = Game.Run("key Q");
            Assert.Contains("screen: None", closed);
            Assert.Contains("cross-hair: on | loading: off | cursor: Locked", closed);
            Assert.DoesNotContain("inventory screen", closed);
            Assert.False(PlayerScreen.Instance.gameObject.activeSelf);
            Assert.False(BlockEvents.clickingDisabled);
            Assert.False(ZalmeRa.RightClickMenu.Instance.supressMenu);
            Assert.All(Looks(), look => Assert.True(look.enabled));
        }

        [Fact]
        public void COpensCraftingAndEscapeOrPauseCloseItOrOpenOptions()
        {
            Game.Start();
            Assert.Contains("screen: Crafting", Game.Run("key C"));
            // Opened by key, so not counted as coming from a bench.
            Assert.False(Crafting.Instance.fromBench);
            Assert.Contains("screen: None", Game.Run("key C"));
            // Reopens crafting so Escape can be seen closing it.
            Game.Run("key C");
            Assert.Contains("screen: None", Game.Run("key Escape"));
            Assert.False(Crafting.Instance.gameObject.activeSelf);

            string options = Game.Run("click Canvas ButtonPause");
            Assert.Contains("screen: Options", options);
            // Opening options leaves the camera unturned and no interstitial asked for yet.
            Assert.Contains("cursor: None | camera: yaw 0 pitch 0 | ads: interstitial 0 banner 1", options);
            Assert.DoesNotContain("inventory screen", options);
            Assert.True(OptionsScreen.Instance.gameObject.activeSelf);
            Assert.Contains("screen: None", Game.Run("key Escape"));
            Assert.False(OptionsScreen.Instance.gameObject.activeSelf);
        }

        [Fact]
        public void QClosesCraftingAndAFurnaceAndSwapsOptionsForTheInventory()
        {
            Game.Start();
            // Q with crafting open closes it instead of opening the inventory.
            Assert.Contains("screen: None", Game.Run("key C", "key Q"));
            // Escape with no screen open is expected to bring up options, which Q then replaces
            // with the inventory.
            Assert.Contains("screen: Inventory", Game.Run("key Escape", "key Q"));
            Assert.False(OptionsScreen.Instance.gameObject.activeSelf);

            // The item in slot 3 is placed on 9 24 10 and then used, which must open the smelting
            // screen.
            Game.Run("key Q", "wait 1", "select 3", "look 9 24.5 10", "press Build", "look 9 25 10");
            Assert.Contains("screen: Smelting", Game.Run("press Build"));
            Assert.Contains("screen: None", Game.Run("key Q"));
            Assert.Null(FurnaceManager.Instance.currentFurnace);
            Assert.False(FurnaceUI.Instance.gameObject.activeSelf);
        }

        [Fact]
        public void EscapeAlsoSavesTheOpenChestAndLetsTheFurnaceGo()
        {
            Game.Start();
            OpenChestAt8_25_10();
            // Moves inventory entry 8 into the chest; the test expects it to be Sand once stored.
            ChestScreen.Instance.StoreItem(8);
            Assert.Contains("screen: None", Game.Run("key Escape"));
            // The contents are read from ChestManager at the chest's world index, so this only
            // passes if closing wrote them back.
            Assert.Equal(BlockType.Sand, ChestManager.Instance.GetContents(new Index(8, 25, 10)).contents[0].blockType);

            Game.Run("select 3", "look 9 24.5 10", "wait 0.3", "press Build", "look 9 25 10");
            Assert.Contains("screen: Smelting", Game.Run("press Build"));
            Assert.Contains("screen: None", Game.Run("key Escape"));
            Assert.Null(FurnaceManager.Instance.currentFurnace);
        }

        [Fact]
        public void QSavesTheOpenChestAndTabsAreReusedWhenAGroupHasGone()
        {
            Game.Start();
            OpenChestAt8_25_10();
            // Switches to the third tab and stores its first item, a bucket, which leaves that
            // group empty.
            Game.Run("click Item_Row_3 ClickedTab", "click ChestScreen StoreItem 0");
            Assert.Contains("screen: None", Game.Run("key Q"));
            Assert.Equal(ItemType.Bucket, ChestManager.Instance.GetContents(new Index(8, 25, 10)).contents[0].type);

            string reopened = Game.Run("key Q");
            Assert.Contains("inventory: OakChest x1, StoneChest x1", reopened);
            // With the emptied group gone only two tabs remain, and the tab objects already built
            // are reused for them.
            Assert.Contains("inventory screen: 2 tabs, 18 slots, 9 icons, 1 headings", reopened);
        }

        [Fact]
        public void AnInterstitialIsAskedForOnceAt5_10_15And20MinutesOnly()
        {
            Game.Start();
            // Timeline: nothing at 299 s, one request at 301 s and no more by 309 s, then one more
            // each 300 s up to four at 1209 s; a further 600 s adds no fifth and the banner count
            // drops to 0.
            Assert.Contains("interstitial 0", Game.Run("wait 299"));
            Assert.Contains("interstitial 1", Game.Run("wait 2"));
            Assert.Contains("interstitial 1", Game.Run("wait 8"));
            Assert.Contains("interstitial 2", Game.Run("wait 300"));
            Assert.Contains("interstitial 3", Game.Run("wait 300"));
            Assert.Contains("interstitial 4", Game.Run("wait 300"));
            Assert.Contains("interstitial 4 banner 0", Game.Run("wait 600"));
        }

        [Fact]
        public void NothingCountsWhileThePlayerIsDisabled()
        {
            Game.Start();
            Scene.player.enabled = false;
            // With the player component disabled, keys open nothing and 400 s pass with no
            // interstitial and no mini-map.
            string status = Game.Run("key Q", "key C", "wait 400");
            Assert.Contains("screen: None", status);
            Assert.Contains("interstitial 0", status);
            Assert.Contains("map: none", status);
            Scene.player.enabled = true;
            // After re-enabling, 299 s more still gives no interstitial although 699 s have passed
            // in all, so the disabled time was not counted.
            Assert.Contains("interstitial 0", Game.Run("wait 299"));
            Assert.Contains("screen: Inventory", Game.Run("key Q"));
        }

        [Fact]
        public void TheInventoryScreenShowsATabPerGroupWithHeadingsSlotsAndIcons()
        {
            Game.Start();
            Assert.Contains("inventory screen: 3 tabs, 18 slots, 10 icons, 1 headings", Game.Run("key Q"));
            Assert.Equal("All items", Headings()[0].headingLabel.text);
            Assert.True(Headings()[0].icon.gameObject.activeSelf);
            // Entry 9 is expected to be the Stone stack of 32, shown in slot 9 of the first tab.
            ItemData stone = ItemDatabase.Instance.inventory[9];
            Assert.Same(stone.visuals, InventoryScreen.Instance.currentItemSlots[9].attachedChild);
            Assert.Equal("32", stone.visuals.countLabel.text);
            // The third tab shows the Blocks super-group icon.
            Assert.Same(ItemDatabase.Instance.superGroupIcons[(int)SuperGroups.Blocks], InventoryScreen.Instance.tabElements[2].icon.sprite);

            Assert.Contains("3 tabs, 54 slots, 9 icons, 3 headings", Game.Run("click Item_Row_3 ClickedTab"));
            Assert.Equal(new[] { "Containers", "Basic blocks", "Plants" }, Headings().Select(h => h.headingLabel.text));
            // The group layout's children are counted so that switching back can prove they were
            // reused rather than added to.
            int parts = InventoryScreen.Instance.itemGroupsLayout.childCount;
            Assert.Contains("3 tabs, 18 slots, 10 icons, 1 headings", Game.Run("click Item_Row_1 ClickedTab"));
            Assert.Equal(parts, InventoryScreen.Instance.itemGroupsLayout.childCount);
            Assert.Equal(10, InventoryScreen.Instance.inventoryItems.Count);
        }

        [Fact]
        public void AnItemKeepsItsStoredSlotAndAPickUpTakesTheFirstFreeSlot()
        {
            Game.Start();
            Game.Run("key Q", "key Q");
            ItemData stone = ItemDatabase.Instance.inventory[9];
            // Gives stone a stored slot of 15 in the first tab; removing entry 1 frees slot 1 for
            // the dirt picked up next.
            stone.gridIndex[0] = 15;
            ItemDatabase.Instance.inventory.RemoveAt(1);
            ItemDatabase.Instance.SpawnPickUp(ItemType.Block, BlockType.Dirt, 2, Scene.player.transform.position, false);
            // One frame lets the pick-up reach the inventory, which then lists the new dirt after
            // the stone.
            Assert.Contains("Stone x32, Dirt x2", Game.Run("frames 1", "key Q"));
            ItemData dirt = ItemDatabase.Instance.inventory.Last();
            Assert.Same(dirt.visuals, InventoryScreen.Instance.currentItemSlots[1].attachedChild);
            Assert.Equal("2", dirt.visuals.countLabel.text);
            Assert.Same(stone.visuals, InventoryScreen.Instance.currentItemSlots[15].attachedChild);

            Game.Run("click Item_Row_3 ClickedTab");
            stone.gridIndex[(int)ItemGroups.BasicBlocks] = 40;
            // A stored index of 40 in the Basic blocks group makes that tab grow to 81 slots when
            // it is shown again.
            Assert.Contains("3 tabs, 81 slots", Game.Run("click Item_Row_1 ClickedTab", "click Item_Row_3 ClickedTab"));
        }

        /// <summary>
        /// Builds a crafting result as both the current recipe and the output icon: blocks stack to
        /// 64, any other item to 1.
        /// </summary>
        static InventoryUIItem Crafted(ItemType type, BlockType block, int count)
        {
            Crafting.Instance.currentRecipe = new Recipe { output = type, outputBlock = block, outputCount = count };
            InventoryUIItem icon = InventoryScreen.Instance.CreateIcon();
            icon.data = new ItemData { type = type, blockType = block, count = count, stackSize = type == ItemType.Block ? 64 : 1 };
            Crafting.Instance.outputItem = icon;
            return icon;
        }

        [Fact]
        public void ACraftedItemStacksOntoItsKindOrTakesAnEmptySlot()
        {
            Game.Start();
            Game.Run("key C");
            // Four stone stack onto the existing 32, giving 36; the call is expected to return
            // false when it stacks and true when it takes a slot.
            Assert.False(InventoryScreen.Instance.StoreCraftedItem(Crafted(ItemType.Block, BlockType.Stone, 4), -1));
            Assert.Contains("Sand x16, Stone x36 |", Game.Run("frames 1"));
            InventoryUIItem pickaxe = Crafted(ItemType.Pickaxe, BlockType.None, 1);
            Assert.True(InventoryScreen.Instance.StoreCraftedItem(pickaxe, -1));
            // The pickaxe takes slot 10, the first after the ten starting items, and the crafting
            // output is cleared.
            Assert.Equal(10, pickaxe.gridIndex);
            Assert.Null(Crafting.Instance.outputItem);
        }

        [Fact]
        public void CombineExcessItemsMergesStacksUpToTheStackSize()
        {
            Game.Start();
            // Adds Sand stacks of 60 and 40 beside the starting 16, 116 sand in all.
            ItemDatabase.Instance.inventory.Add(new ItemData { type = ItemType.Block, blockType = BlockType.Sand, count = 60 });
            ItemDatabase.Instance.inventory.Add(new ItemData { type = ItemType.Block, blockType = BlockType.Sand, count = 40 });
            Game.Run("key Q");
            InventoryScreen.Instance.CombineExcessItems();
            // The 116 sand merge into a full stack of 64 plus 52, so the list drops from 12
            // entries to 11.
            Assert.Contains("Sand x64, Stone x32, Sand x52 |", Game.Run("frames 1"));
            Assert.Equal(11, InventoryScreen.Instance.inventoryItems.Count);
        }

        [Fact]
        public void TheMiniMapShowsTheTopBlocksAroundThePlayerEveryUpdateTime()
        {
            Game.Start();
            // No map is drawn by 1.5 s; by 2.5 s there is one, 32 by 32 around the player.
            Assert.Contains("map: none", Game.Run("wait 1.5"));
            Assert.Contains("map: 32x32 centre (0.20, 0.60, 0.20)", Game.Run("wait 1"));
            Sprite shown = MiniMap.Instance.mapImage.sprite;
            Game.Run("wait 2");
            Assert.NotSame(shown, MiniMap.Instance.mapImage.sprite);
            shown = MiniMap.Instance.mapImage.sprite;
            // Zoom level 0 is expected to stop redrawing: 4 s later the sprite is still the same
            // object.
            MiniMap.Instance.zoomLevel = 0;
            Game.Run("wait 4");
            Assert.Same(shown, MiniMap.Instance.mapImage.sprite);
        }

        [Fact]
        public void TheMiniMapReadsAcrossChunkBorders()
        {
            Game.Start();
            Game.Run("move 3 25 13", "wait 2");
            Texture2D map = MiniMap.Instance.mapImage.sprite.texture;
            for (int x = 0; x < 32; x++)
            {
                for (int z = 0; z < 32; z++)
                {
                    // Pixel (x, z) maps to the column 16 back from the player plus that offset:
                    // pixel 0, 0 is column -13, -3, which lies in chunk -1, -1 at local 3, 13, so
                    // the map has to read neighbouring chunks.
                    Index column = new Index(3 + x - 16, 0, 13 + z - 16);
                    Chunk chunk = ChunkManager.Instance.GetChunkAtWorld(column);
                    Assert.Equal(chunk.GetTopBlockColor(column.X - chunk.indexX, column.Z - chunk.indexZ), map.GetPixel(x, z));
                }
            }
        }

        [Fact]
        public void MouseXTurnsThePlayerAndMouseYTiltsTheCameraUnlessAScreenIsOpen()
        {
            Game.Start();
            // Each unit of Mouse X turns 15 degrees of yaw and each unit of Mouse Y gives 15 of
            // pitch: 3 gives 45 and 2 gives 30.
            Assert.Contains("camera: yaw 45 pitch 0", Game.Run("axis Mouse X 3"));
            Assert.Contains("camera: yaw 45 pitch 30", Game.Run("axis Mouse Y 2"));
            Game.Run("key Q");
            // With the inventory open, neither axis changes the camera.
            Assert.Contains("camera: yaw 45 pitch 30", Game.Run("axis Mouse X 3", "axis Mouse Y 2"));
        }

        [Fact]
        public void ThePitchStaysWithinTheCameraLimits()
        {
            Game.Start();
            // Large inputs are clamped to plus or minus 80 degrees of pitch.
            Assert.Contains("pitch 80", Game.Run("axis Mouse Y 100"));
            Assert.Contains("pitch -80", Game.Run("axis Mouse Y -100"));
        }
    }
}
