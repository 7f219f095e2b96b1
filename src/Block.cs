/*
 * Holds the data for one kind of block (how it renders, its collider, its drops and its sounds)
 * and the static routines that edit blocks in a chunk. DestroyBlock calls the old block's event
 * handler and picks Air or water as the replacement. It then rebuilds the meshes of neighbouring
 * chunks at chunk faces, turns a column of falling blocks above into one FallingBlocks object, and
 * lets adjacent natural water flow into the hole. PlaceBlock and ChangeBlock write the new type
 * and then call the new block's handler. RawBlockData and RawDirectionData each hold one cell's
 * coordinates with a block type or a facing.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Braroria {

    /// <summary>
    /// One entry of BlockDatabase.blocks; lookups index that array with the BlockType cast to int,
    /// so an entry's position must match its type.
    /// </summary>
    [System.Serializable]
    public class Block {
        public bool customMesh;         // if true, will spawn TileData.customMeshGO at position when rebuilding
        public bool customSides;        // if they are custom, top is rendered in normal way, bottom uses bottom of texture on block below, and sides use custom meshes (can create stairs)
        public bool affectedByGravity;
        public bool isDecoration;       // whether the block will be added to a block already present instead of replacing it.
        public Color mapPreviewColour; // colour when looked at from above when using new map
        public Transparency transparency;
        public BlockEventType eventType = BlockEventType.Default;
        public ColliderType colliderType;
        public bool colliderIsTrigger; // whether the collider will be a trigger
        public int materialIndex;       // used to change material mesh used, created in rendermanager.
        [SerializeField]
        public int[] texture = new int[6]; // links to textures on texture atlas. Order: Top, Bottom, Left, Right, Front, Back
        public int durability = 1;
        [SerializeField]
        public Enums.ItemGroups groupType = Enums.ItemGroups.BasicBlocks;
        public BlockType type;
        /// <summary>
        /// The spawnOnDestroy arrays below are parallel: entry i of each describes one possible
        /// drop, so each must be at least as long as spawnOnDestroy, or SpawnOnDestroy indexes past
        /// its end.
        /// </summary>
        public Enums.ItemType[] spawnOnDestroy;
        public ToolType[] spawnOnDestroyToolTypes;
        public BlockType[] spawnOnDestroySubType;
        public float[] spawnOnDestroyChances;
        public int[] minSpawnCount;
        public int[] maxSpawnCount;
        /// <summary>
        /// Evaluated on a random 0–1 value to decide where between the min and max count a drop
        /// falls; it is not read when min equals max.
        /// </summary>
        public AnimationCurve[] spawnRatios;
        /// <summary>
        /// True spawns one pickup that carries the whole count; false spawns that many pickups of
        /// one item each.
        /// </summary>
        public bool[] spawnSinglePickUp;
        public SoundEffectType onHitSound;
        public SoundEffectType onDestroySound;
        public SoundEffectType onPlaceSound;
        public SoundEffectType onInteractionSound;

        #region Static Functions

        /// <summary>
        /// With no replacement given, the cell becomes Air, unless the water check in the overload
        /// below swaps it.
        /// </summary>
        public void DestroyBlock(BlockInfo blockInfo) {
            DestroyBlock(blockInfo, BlockType.Air);
        }

        public void DestroyBlock(BlockInfo blockInfo, BlockType replacement) {
            // The handler is looked up from the type stored at the index rather than from this
            // instance. It runs before SetBlock, so it still sees the old block (the default
            // handler reads the block above and spawns drops).
            BlockEvents events = CameraEventsSender.Instance.GetEventsForBlock(BlockDatabase.Instance.GetBlock(blockInfo.GetBlockType()));
            Chunk chunk = blockInfo.chunk;

            if (events != null)
                events.OnBlockDestroy(blockInfo, this);

            // When CheckForWater reports water for this index, the chosen replacement is dropped.
            // If CheckForAir is also true, the cell becomes PlayerPlacedWater filled to the top
            // (height Y + 1) and spreading is scheduled; otherwise it becomes Water.
            if (chunk.CheckForWater(blockInfo.index)) {
                if (chunk.CheckForAir(blockInfo.index)) {
                    replacement = BlockType.PlayerPlacedWater;
                    WaterManager.Instance.SetWaterHeight(blockInfo, blockInfo.index.Y + 1, true);
                    Water.CheckIfCanExpand(blockInfo);
                } else {
                    replacement = BlockType.Water;
                }
            }

            chunk.SetBlock(blockInfo.index.X, blockInfo.index.Y, blockInfo.index.Z, replacement, true, true, true, false);

            int x = blockInfo.index.X;
            int y = blockInfo.index.Y;
            int z = blockInfo.index.Z;

            // A block on a chunk face is drawn against the neighbouring chunk, so that chunk's
            // mesh is rebuilt for each face touched; a block at x 0 and z 0 rebuilds both the Left
            // and the Back neighbour.
            if (y == 0)
                UpdateNeighbourChunk(chunk, Direction.Bottom);

            if (x == 0)
                UpdateNeighbourChunk(chunk, Direction.Left);

            if (x == ChunkManager.Instance.chunkWidth - 1)
                UpdateNeighbourChunk(chunk, Direction.Right);

            if (z == ChunkManager.Instance.chunkWidth - 1)
                UpdateNeighbourChunk(chunk, Direction.Front);

            if (z == 0)
                UpdateNeighbourChunk(chunk, Direction.Back);

            BlockType nextBlock = chunk.GetBlockType(x, y + 1, z);
            if (y == ChunkManager.Instance.chunkHeight - 1)
                UpdateNeighbourChunk(chunk, Direction.Top);

            // If the block above is affected by gravity, the whole unbroken column of such blocks
            // is lifted out into one FallingBlocks object placed at the first of them.
            if (BlockDatabase.Instance.blocks[(int)nextBlock].affectedByGravity) {
                // create gravity block
                List<BlockType> tempBlockTypes = new List<BlockType>();
                FallingBlocks fallingBlocks = (Object.Instantiate(ChunkManager.Instance.fallingBlocksPrefab.gameObject)).GetComponent<FallingBlocks>();
                fallingBlocks.transform.position = chunk.BlockIndexToPosition(x, y + 1, z);
                fallingBlocks.targetChunkX = chunk.indexX;
                fallingBlocks.targetChunkZ = chunk.indexZ;
                fallingBlocks.startingBlockX = x;
                fallingBlocks.startingBlockZ = z;
                // Each pass records the type at y+1, clears the cell at y and moves up. Example:
                // breaking y 4 under sand at 5 and 6 records both, clears 4 and 5 in the loop and
                // 6 after it, and the falling object carries two blocks.
                while (BlockDatabase.Instance.blocks[(int)nextBlock].affectedByGravity) {
                    tempBlockTypes.Add(nextBlock);
                    chunk.SetBlock(x, y, z, replacement, true);
                    y++;
                    nextBlock = chunk.GetBlockType(x, y + 1, z);
                }
                chunk.SetBlock(x, y, z, replacement, true);
                // Types are passed bottom first, in the order they were collected.
                fallingBlocks.blockRenderer.CreateMultiple(tempBlockTypes.ToArray());
            }

            // These run after all edits, so the water flow and the instant rebuild see the final
            // state of the column.
            chunk.needsSaved = true;
            ExpandWater(blockInfo);
            chunk.RebuildMeshInstantly();
        }

        /// <summary>
        /// Each drop entry is rolled on its own, so one break can yield several entries or none.
        /// </summary>
        public void SpawnOnDestroy(Vector3 position) {
            float rand;
            int spawnCount;
            for (int i=0; i<spawnOnDestroy.Length; i++) {
                // An entry applies when it needs no tool (ToolType.None) or when the player's
                // current tool matches it.
                if (!(spawnOnDestroyToolTypes[i] != ToolType.None && spawnOnDestroyToolTypes[i] != Player.Instance.currentTool.type)) {
                    rand = Random.value;
                    // Random.value lies in 0 to 1 inclusive, so a chance of 1 always passes.
                    if (rand <= spawnOnDestroyChances[i]) {

                        if (minSpawnCount[i] == maxSpawnCount[i])
                            spawnCount = minSpawnCount[i];
                        else {
                            rand = Random.value;
                            // Mathf.Lerp clamps its factor and the cast truncates: min 1 and max 3
                            // with the curve giving 0.6 yields 2.2, so 2 items.
                            spawnCount = (int)(Mathf.Lerp(minSpawnCount[i], maxSpawnCount[i], spawnRatios[i].Evaluate(rand)));
                        }

                        // Pickups are pushed apart when there are several drop entries, or when
                        // the count is split into separate pickups.
                        bool addExplodeForce = spawnOnDestroy.Length > 1 || (spawnCount > 1 && !spawnSinglePickUp[i]);

                        if (spawnSinglePickUp[i]) {
                            ItemDatabase.Instance.SpawnPickUp(spawnOnDestroy[i], spawnOnDestroySubType[i], spawnCount, position, addExplodeForce);
                        } else {
                            for (int j=0; j<spawnCount; j++)
                                ItemDatabase.Instance.SpawnPickUp(spawnOnDestroy[i], spawnOnDestroySubType[i], 1, position, addExplodeForce);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checks the six face neighbours of the broken block, in the order below, above, +X, -X,
        /// -Z, +Z, by stepping one index around. Each hit overwrites the broken cell, so the last
        /// matching neighbour decides the result.
        /// </summary>
        static void ExpandWater(BlockInfo blockInfo) {
            Index currentIndex = blockInfo.index.Clone();
            currentIndex.Y--;
            UpdateNearbyWater(currentIndex, blockInfo);
            currentIndex.Y+=2;
            UpdateNearbyWater(currentIndex, blockInfo);

            currentIndex.Y--;
            currentIndex.X++;
            UpdateNearbyWater(currentIndex, blockInfo);
            currentIndex.X-=2;
            UpdateNearbyWater(currentIndex, blockInfo);

            currentIndex.X++;
            currentIndex.Z--;
            UpdateNearbyWater(currentIndex, blockInfo);
            currentIndex.Z+=2;
            UpdateNearbyWater(currentIndex, blockInfo);
        }

        static void UpdateNearbyWater(Index currentIndex, BlockInfo blockInfo) {
            BlockType data = blockInfo.chunk.GetBlockType(currentIndex);
            Block block = BlockDatabase.Instance.blocks[(int)data];
            // Only natural water counts; player-placed water next to the hole does not flow in
            // here.
            if (block.groupType == Enums.ItemGroups.Water && data != BlockType.PlayerPlacedWater) {
                BlockType newData;
                // Water to the side or above flows into the broken block; water below does not
                // rise into it, so it stays air.
                if (currentIndex.Y < blockInfo.index.Y)
                    newData = BlockType.Air;
                else
                    newData = BlockType.PlayerPlacedWater;
                // Writes to the broken cell (blockInfo.index), not to the neighbour that was
                // found.
                blockInfo.chunk.SetBlock(blockInfo.index, newData, true);
                Debug.Log("Original: "+data.ToString()+" "+blockInfo.index.ToString()+" New: "+newData.ToString()+" "+currentIndex.ToString());
            }
        }

        /// <summary>
        /// object.ReferenceEquals is a plain reference test and bypasses Unity's overloaded null
        /// check. A chunk already flagged meshNeedsCalculated is not rebuilt here.
        /// </summary>
        static Chunk UpdateNeighbourChunk(Chunk chunk, Direction direction) {
            Chunk c = ChunkManager.Instance.GetChunk(chunk.regionIndex, chunk.chunkIndex.GetAdjacentIndex(direction));
            if (!object.ReferenceEquals(c, null)) {
                if (!c.meshNeedsCalculated)
                    c.RebuildMeshInstantly();
            }
            return c;
        }

        /// <summary>
        /// Default placement fills only empty cells and rebuilds the mesh at once.
        /// </summary>
        public static bool PlaceBlock(BlockInfo blockInfo, BlockType data) {
            return PlaceBlock(blockInfo, data, true, true);
        }

        public static bool PlaceBlock(BlockInfo blockInfo, BlockType data, bool onlyReplaceEmptyBlocks, bool updateChunk) {
            // None means there is nothing to place, and the world is left untouched.
            if (data == BlockType.None) {
                return false;
            }

            Block block = blockInfo.GetBlock();

            // A decoration in the target cell is replaced whatever onlyReplaceEmptyBlocks says.
            // This path always rebuilds, through DestroyBlock, regardless of updateChunk.
            if (block.isDecoration) {
                blockInfo.chunk.needsSaved = true;
                // Goes through DestroyBlock so the decoration drops its items and the water and
                // gravity checks run; the facing is set after it, as its SetBlock resets it.
                block.DestroyBlock(blockInfo, data);
                blockInfo.chunk.SetBlockDirection(blockInfo.index.X, blockInfo.index.Y, blockInfo.index.Z, Player.Instance.GetDirectionFacing(true));
                block = blockInfo.GetBlock();
                var events = CameraEventsSender.Instance.GetEventsForBlock(block);
                if (events != null)
                    events.OnBlockPlace(blockInfo);
                return true;
            }

            // Types ordered at or below Air count as empty; passing false for
            // onlyReplaceEmptyBlocks overwrites whatever is there.
            if (block.type <= BlockType.Air || !onlyReplaceEmptyBlocks) {
                blockInfo.chunk.SetBlock(blockInfo.index.X, blockInfo.index.Y, blockInfo.index.Z, data, true);
                blockInfo.chunk.needsSaved = true;
                block = blockInfo.GetBlock();
                // Facing always comes from the player, even when water spreading rather than the
                // player drives the placement.
                blockInfo.chunk.SetBlockDirection(blockInfo.index.X, blockInfo.index.Y, blockInfo.index.Z, Player.Instance.GetDirectionFacing(true));
                if (updateChunk)
                    blockInfo.chunk.RebuildMeshInstantly();

                // The handler comes from the newly placed block, so the placed type's OnBlockPlace
                // runs, not the old one's.
                var events = CameraEventsSender.Instance.GetEventsForBlock(block);
                if (events != null)
                    events.OnBlockPlace(blockInfo);
                return true;
            }
            return false;
        }

        /// <summary>
        /// By default this does not replace what already exists.
        /// </summary>
        public static void ChangeBlock(BlockInfo blockInfo, BlockType data) {
            ChangeBlock(blockInfo, data, false);
        }

        /// <summary>
        /// Unlike PlaceBlock, this queues the chunk through ChunkManager instead of rebuilding it
        /// now, and it fires OnBlockChange rather than OnBlockPlace.
        /// </summary>
        public static void ChangeBlock(BlockInfo blockInfo, BlockType data, bool replaceExisting) {
            blockInfo.chunk.SetBlock(blockInfo.index, data, true, true, replaceExisting);
            blockInfo.chunk.needsSaved = true;
            ChunkManager.Instance.AddToUpdateQueue(blockInfo.chunk, false);
            var events = CameraEventsSender.Instance.GetEventsForBlock(blockInfo.GetBlock());
            if (events != null)
                events.OnBlockChange(blockInfo);
        }

        #endregion

    }

    /// <summary>
    /// A plain record of one block write: the cell coordinates, the type to set and whether an
    /// existing block may be overwritten.
    /// </summary>
    public struct RawBlockData {
        public int x, y, z;
        public BlockType data;
        public bool overwriteExisting;

        public RawBlockData(int x, int y, int z, BlockType data, bool overwriteExisting) {
            this.x = x;
            this.y = y;
            this.z = z;
            this.data = data;
            this.overwriteExisting = overwriteExisting;
        }
    }

    /// <summary>
    /// Same shape as RawBlockData, but it carries a facing direction instead of a block type.
    /// </summary>
    public struct RawDirectionData {
        public int x, y, z;
        public Direction data;

        public RawDirectionData(int x, int y, int z, Direction data) {
            this.x = x;
            this.y = y;
            this.z = z;
            this.data = data;
        }
    }
}
