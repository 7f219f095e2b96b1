/*
 * Event handler for water blocks, plus the spreading logic. Placing water sets the column height
 * to the top of the cell and starts Expand. Expand is a coroutine run on WaterManager that waits
 * for waterTimer, reads the column height and offers shallower PlayerPlacedWater to all eight
 * horizontal neighbours, stepping down a level where the ground drops away. A bucket click removes
 * water and refills the gap from one adjacent natural water block.
 */
using UnityEngine;
using System.Collections;
using Braroria.Screens;

namespace Braroria {

    public class Water : BlockEvents {

        bool isWaterFall;
        /// <summary>
        /// Height lost per step outward from a source, a third of a block.
        /// </summary>
        const double WaterSegmentHeight = 0.333333;
        /// <summary>
        /// Floor for a spread height, so a spread cell always gets some depth above its base.
        /// </summary>
        const double MinimumHeight = 0.001;
        public static WaitForSeconds waterTimer;

        #region BlockEvents implementation

        public override void OnBlockPlace(BlockInfo info) {
            // Full height: the surface sits at the top of the placed cell, Y + 1.
            WaterManager.Instance.SetWaterHeight(info, info.index.Y + 1, true);
            CheckIfCanExpand(info);
        }

        public override void OnMouseDown(int mouseButton, BlockInfo blockInfo) {
            if (mouseButton == 0) {
                // Left-clicking with an empty bucket scoops the water up: the cell becomes Air,
                // the bucket becomes a bucket of water, and one adjacent natural water block is
                // converted to refill the area.
                if (Player.Instance.currentTool.type == ToolType.Bucket && HUDScreen.Instance.GetCurrentItem().type == Enums.ItemType.Bucket) {
                    Block.ChangeBlock(blockInfo, BlockType.Air, true);
                    HUDScreen.Instance.GetCurrentItem().ChangeType(Enums.ItemType.BucketOfWater);
                    FillWaterGaps(blockInfo);
                }
            } else if (mouseButton == 1) {

                BlockType blocktype = blockInfo.GetBlockTypeSimple();
                // Right-click acts only on player-placed water: it tops the water back up to full
                // height and spreads it again before passing the click to the HUD's placement.
                if (blocktype == BlockType.PlayerPlacedWater) {
                    WaterManager.Instance.SetWaterHeight(blockInfo, blockInfo.index.Y + 1, false);
                    blockInfo.chunk.SetBlock(blockInfo.index.X, blockInfo.index.Y, blockInfo.index.Z, BlockType.PlayerPlacedWater, true, true, true, false);
                    CheckIfCanExpand(blockInfo);
                    HUDScreen.Instance.PlaceBlock(blockInfo);
                }
            }
        }

        #endregion


        /// <summary>
        /// Stops at the first side that holds natural Water, checked front, back, left, right;
        /// cells above and below are not checked.
        /// </summary>
        void FillWaterGaps(BlockInfo blockInfo) {
            if (CheckForWaterGaps(blockInfo, Direction.Front))
                return;
            if (CheckForWaterGaps(blockInfo, Direction.Back))
                return;
            if (CheckForWaterGaps(blockInfo, Direction.Left))
                return;
            if (CheckForWaterGaps(blockInfo, Direction.Right))
                return;
        }

        bool CheckForWaterGaps(BlockInfo blockInfo, Direction direction) {
            if (blockInfo.chunk.GetBlockType(blockInfo.index.GetAdjacentIndex(direction)) == BlockType.Water) {
                // The neighbour becomes PlayerPlacedWater at full height and spreads from there.
                blockInfo.chunk.SetBlock(blockInfo.index.GetAdjacentIndex(direction), BlockType.PlayerPlacedWater, true);
                BlockInfo neighbour = new BlockInfo(blockInfo.index.GetAdjacentIndex(direction), blockInfo.chunk, true);
                WaterManager.Instance.SetWaterHeight(neighbour, neighbour.index.Y + 1, false);
                CheckIfCanExpand(neighbour);
                return true;
            }

            return false;
        }

        public static void CheckIfCanExpand(BlockInfo info) {
            WaterManager.Instance.StartCoroutine(Expand(info));
        }

        static IEnumerator Expand(BlockInfo info) {
            // Waits before spreading, so each step outward happens after waterTimer.
            yield return waterTimer;

            Index worldIndex = info.worldIndex;
            // Height is stored per world column; subtracting the cell's Y gives the depth within
            // this cell, 1 for a full cell.
            double waterHeight = WaterManager.Instance.GetWaterHeight(worldIndex.X, worldIndex.Z);
            waterHeight -= info.index.Y;

            // Just above MinimumHeight, so water left at the minimum does not spread further.
            if (waterHeight > 0.0011f) {
                CheckAndPlaceWater(new BlockInfo(-1 + info.index.X, info.index.Y, info.index.Z, info.chunk, false), waterHeight);
                CheckAndPlaceWater(new BlockInfo(1 + info.index.X, info.index.Y, info.index.Z, info.chunk, false), waterHeight);
                CheckAndPlaceWater(new BlockInfo(info.index.X, info.index.Y, -1 + info.index.Z, info.chunk, false), waterHeight);
                CheckAndPlaceWater(new BlockInfo(info.index.X, info.index.Y, 1 + info.index.Z, info.chunk, false), waterHeight);
                CheckAndPlaceWater(new BlockInfo(-1 + info.index.X, info.index.Y, 1 + info.index.Z, info.chunk, false), waterHeight);
                CheckAndPlaceWater(new BlockInfo(1 + info.index.X, info.index.Y, 1 + info.index.Z, info.chunk, false), waterHeight);
                CheckAndPlaceWater(new BlockInfo(-1 + info.index.X, info.index.Y, -1 + info.index.Z, info.chunk, false), waterHeight);
                CheckAndPlaceWater(new BlockInfo(1 + info.index.X, info.index.Y, -1 + info.index.Z, info.chunk, false), waterHeight);
            }
        }

        static void CheckAndPlaceWater(BlockInfo info, double waterHeight) {
            int x = info.index.X;
            int y = info.index.Y;
            int z = info.index.Z;

            var block = info.GetBlock();
            if (block.type == BlockType.PlayerPlacedWater) {
                // Existing player water only has its height set and is not placed again. A full
                // cell (1) gives 0.666667; that gives 0.001, because 0.333334 minus a third falls
                // below the floor.
                WaterManager.Instance.SetWaterHeight(info, info.index.Y + (waterHeight > WaterSegmentHeight ? Mathf.Max((float)(waterHeight - WaterSegmentHeight), (float)MinimumHeight) : MinimumHeight), false);
            } else if (block.type == BlockType.Air || block.isDecoration) {
                block = info.chunk.GetBlock(x, y - 1, z);
                // With nothing below either, the water drops a level: the side cell is cleared
                // first, then the index moves down one and the water is placed there.
                if (block.type == BlockType.Air || block.isDecoration) {
                    info.CheckForOverflows();
                    Block.PlaceBlock(info, BlockType.Air, false, false);
                    info.index.Y--;
                    info.CheckForOverflows();
                    WaterManager.Instance.SetWaterHeight(info, info.index.Y + (waterHeight > WaterSegmentHeight ? Mathf.Max((float)(waterHeight - WaterSegmentHeight), (float)MinimumHeight) : MinimumHeight), false);
                    Block.PlaceBlock(info, BlockType.PlayerPlacedWater, true, false);
                    UpdateChunk(info.chunk);
                } else if (block.type > BlockType.Air && block.eventType != BlockEventType.Water){
                    info.CheckForOverflows();
                    WaterManager.Instance.SetWaterHeight(info, info.index.Y + (waterHeight > WaterSegmentHeight ? Mathf.Max((float)(waterHeight - WaterSegmentHeight), (float)MinimumHeight) : MinimumHeight), false);
                    Block.PlaceBlock(info, BlockType.PlayerPlacedWater, true, false);
                    UpdateChunk(info.chunk);
                }
            }
        }

        /// <summary>
        /// PlaceBlock was called without an instant rebuild, so the chunk is flagged and queued
        /// instead.
        /// </summary>
        static void UpdateChunk(Chunk chunk) {
            chunk.SetRebuildFlags();
            ChunkManager.Instance.AddToUpdateQueue(chunk, true);
        }
    }

}
