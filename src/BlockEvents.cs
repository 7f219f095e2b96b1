/*
 * Default input and contact handler for blocks; subclasses override single hooks.
 * CameraEventsSender calls CheckEvents each frame for the block being looked at. CheckEvents first
 * runs OnLook, which moves the selector box and repeats held buttons, and then handles button
 * press, release and hold. Breaking and placing are rate-limited by static timestamps shared by
 * every handler instance and compared against Player.clickingDelay and holdingDelay. OnBlockPlace,
 * OnBlockDestroy and OnBlockChange are called from Block's editing routines.
 */
using UnityEngine;
using CnControls;

namespace Braroria {

    public class BlockEvents {

        /// <summary>
        /// Multiplier on the selector box size; CameraEventsSender replaces it at startup with the
        /// selector mesh's own x scale.
        /// </summary>
        public static float BlockSelectorScale = 1.02f;

        /// <summary>
        /// Last press times, which ReadyToPlaceAgain and ReadyToClickAgain use to decide when
        /// OnLook may repeat a held button.
        /// </summary>
        static float lastTimePlaced;
        static float lastTimeTriggeredClick;
        public static bool clickingDisabled;
        public static bool debugLogs = false;

        /// <summary>
        /// Last action times, which gate the actual break or place, so a repeat from OnLook, a
        /// press or a hold cannot act faster than the delays.
        /// </summary>
        static float placingTempTimer;
        static float clickingTempTimer;

        #region Events

        /// <summary>
        /// OnLook runs first, so a held button can reach OnMouseDown from there in the same frame
        /// as from the press checks; the action timers then block the repeat until the delay has
        /// passed.
        /// </summary>
        public virtual void CheckEvents(BlockInfo blockInfo) {
            OnLook(blockInfo);
            if (CnInputManager.GetButtonDown("Destroy")) {
                OnMouseDown(0, blockInfo);
                lastTimeTriggeredClick = Time.realtimeSinceStartup;
            }
            if (CnInputManager.GetButtonUp("Destroy")) {
                OnMouseUp(0, blockInfo);
            }
            if (CnInputManager.GetButton("Destroy")) {
                OnMouseHold(0, blockInfo);
            }
            if (CnInputManager.GetButtonDown("Build")) {
                OnMouseDown(1, blockInfo);
                lastTimePlaced = Time.realtimeSinceStartup;
            }
            if (CnInputManager.GetButtonUp("Build")) {
                OnMouseUp(1, blockInfo);
            }
            if (CnInputManager.GetButton("Build")) {
                OnMouseHold(1, blockInfo);
            }
        }

        public virtual void OnMouseDown(int mouseButton, BlockInfo blockInfo) {
            if (clickingDisabled)
                return;

            if (debugLogs)
                Debug.Log("Block Position: " + blockInfo.index);

            // Button 0 breaks and button 1 places; any other value does nothing.
            if (mouseButton == 0) {
                // breaking block
                if (Time.realtimeSinceStartup - clickingTempTimer > Player.Instance.clickingDelay) {
                    // BlockClicked runs at most once per clickingDelay, and lastTimeTriggeredClick
                    // is also set so that OnLook waits before repeating.
                    Player.Instance.BlockClicked(blockInfo);
                    clickingTempTimer = Time.realtimeSinceStartup;
                    lastTimeTriggeredClick = Time.realtimeSinceStartup;
                }
            } else if (mouseButton == 1) {
                if (Time.realtimeSinceStartup - placingTempTimer > Player.Instance.holdingDelay) {
                    // Aiming at a decoration targets the decoration's own cell instead of the cell
                    // in front of the face.
                    if (blockInfo.GetBlock().isDecoration) {
                        Screens.HUDScreen.Instance.PlaceBlock(blockInfo);
                        placingTempTimer = Time.realtimeSinceStartup;
                        return;
                    }
                    // Pushing the hit point a quarter block along the surface normal moves it into
                    // the cell in front of the struck face. For an unrotated, unscaled chunk, a
                    // hit on a top face at local (3.3, 1.5, 4.2) becomes (3.3, 1.75, 4.2), which
                    // rounds to index (3, 2, 4).
                    Vector3 weightedPosition = CameraEventsSender.Instance.lastRaycastHit.point + CameraEventsSender.Instance.lastRaycastHit.normal * 0.25f;
                    // Placement is refused when that point is within one unit of the player's
                    // position (squared distance at most 1), except when the held item is a ladder
                    // block.
                    if (Vector3.SqrMagnitude(weightedPosition - Player.Instance.transform.position) > 1 ||
                        (Screens.HUDScreen.Instance.GetCurrentItem() != null &&
                        BlockDatabase.Instance.blocks[(int)Screens.HUDScreen.Instance.GetCurrentItem().blockType].eventType == BlockEventType.Ladder)) {
                        // id the current index is also then where the player is standing, the calculation was wrong
                        weightedPosition = CameraEventsSender.Instance.lastChunkHit.transform.InverseTransformPoint(weightedPosition);
                        Index index = new Index(Mathf.RoundToInt(weightedPosition.x), Mathf.RoundToInt(weightedPosition.y), Mathf.RoundToInt(weightedPosition.z));
                        BlockInfo newBlockInfo = new BlockInfo(index, blockInfo.chunk, true);
                        Screens.HUDScreen.Instance.PlaceBlock(newBlockInfo);
                        placingTempTimer = Time.realtimeSinceStartup;
                        return;
                    }
                }
                // Reached only when nothing was placed; it restarts the wait that
                // ReadyToPlaceAgain checks.
                lastTimePlaced = Time.realtimeSinceStartup;
            }
        }

        public virtual void OnMouseUp(int mouseButton, BlockInfo blockInfo) {
            // do nothing
        }

        public virtual void OnMouseHold(int mouseButton, BlockInfo blockInfo) {
            if (clickingDisabled)
                return;

            if (mouseButton == 0) {
                // block breaking
                if (Time.realtimeSinceStartup - clickingTempTimer > Player.Instance.holdingDelay) {

                    // Holding repeats breaking every holdingDelay. It shares clickingTempTimer
                    // with OnMouseDown, so either one firing makes the other wait.
                    Player.Instance.BlockClicked(blockInfo);
                    clickingTempTimer = Time.realtimeSinceStartup;
                }
            }
        }

        public virtual void OnLook(BlockInfo blockInfo) {
            UpdateSelectedBlockVisuals(blockInfo);

            // Auto-repeated placing applies only when the held item is a block.
            if (CnInputManager.GetButton("Build") && Screens.HUDScreen.Instance.GetCurrentItem() != null && Screens.HUDScreen.Instance.GetCurrentItem().type == Enums.ItemType.Block && ReadyToPlaceAgain()) {
                OnMouseDown(1, blockInfo);
            }
            if (CnInputManager.GetButton("Destroy") && ReadyToClickAgain()) {
                OnMouseDown(0, blockInfo);
            }
        }

        protected void UpdateSelectedBlockVisuals(BlockInfo blockInfo) {
            CameraEventsSender.Instance.selectedBlockMesh.transform.position = blockInfo.chunk.BlockIndexToPosition(blockInfo.index);
            CameraEventsSender.Instance.selectedBlockMesh.enabled = true;
            CameraEventsSender.Instance.selectedBlockMesh.transform.rotation = blockInfo.chunk.transform.rotation;

            // Per-cell offset (x, y, z) and size (w); an all-zero vector means a normal full cell.
            Vector4 customParams = blockInfo.chunk.offsetsAndScale[Chunk.ConvertBlockIndex(blockInfo.index.X, blockInfo.index.Y, blockInfo.index.Z)];
            if (customParams != Vector4.zero) {
                // Shifts the box so its bottom sits at the y offset above the cell floor: with w
                // 0.5 and y 0 the centre moves down by 0.25, giving a half-size box resting on the
                // floor.
                CameraEventsSender.Instance.selectedBlockMesh.transform.position += new Vector3(customParams.x, -0.5f + customParams.y + customParams.w / 2, customParams.z);
                CameraEventsSender.Instance.selectedBlockMesh.transform.localScale = new Vector3(customParams.w, customParams.w, customParams.w) * BlockSelectorScale;
            } else {
                CameraEventsSender.Instance.selectedBlockMesh.transform.localScale = new Vector3(BlockSelectorScale, BlockSelectorScale, BlockSelectorScale);
            }
        }

        public virtual void OnBlockPlace(BlockInfo blockInfo) {
            AudioDatabase.Instance.PlayClip(blockInfo.GetBlock().onPlaceSound, blockInfo.GetPosition());
        }

        /// <summary>
        /// Called by Block.DestroyBlock before the cell is overwritten, so block is the one being
        /// broken.
        /// </summary>
        public virtual void OnBlockDestroy(BlockInfo blockInfo, Block block) {
            Vector3 position = blockInfo.GetPosition();
            block.SpawnOnDestroy(position);
            // A decoration resting on the broken block loses its support and is removed with it,
            // and its drops spawn one unit higher.
            Block aboveBlock = blockInfo.chunk.GetBlock(blockInfo.index.X, blockInfo.index.Y + 1, blockInfo.index.Z);
            if (aboveBlock.isDecoration) {
                // Neighbour updates are requested only when the cell above lies at or beyond the
                // chunk height.
                bool checkNeighbours = blockInfo.index.Y + 1 >= ChunkManager.Instance.chunkHeight;
                blockInfo.chunk.SetBlock(blockInfo.index.X, blockInfo.index.Y + 1, blockInfo.index.Z, BlockType.Air, checkNeighbours, checkNeighbours, true, false);
                aboveBlock.SpawnOnDestroy(position + Vector3.up);
            }
            AudioDatabase.Instance.PlayClip(block.onDestroySound, position);
        }

        public virtual void OnBlockChange(BlockInfo blockInfo) {
            // do nothing
        }

        public virtual void OnBlockEnter(GameObject enteringObject, BlockInfo blockInfo) {
            // Only water reacts here. Swimming starts only when the cell above the player's cell
            // is not air, so standing in the top layer of water does not count.
            if (BlockDatabase.Instance.GetBlock(blockInfo.GetBlockTypeSimple()).eventType == BlockEventType.Water) {
                var checkIndex = blockInfo.index.Clone();
                checkIndex.ModifyY(1);
                if (blockInfo.chunk.GetBlockType(checkIndex) == BlockType.Air)
                    return;

                Player.Instance.motor.SetIsSwimming(true);
                Screens.UIManager.Instance.waterOverlay.TriggerTransitionIfIdle();
            }
        }

        public virtual void OnBlockStay(GameObject stayingObject, BlockInfo blockInfo) {
            // do nothing
        }

        #endregion

        /// <summary>
        /// True once holdingDelay has passed since the last Build press or failed placement.
        /// </summary>
        static bool ReadyToPlaceAgain() {
            return Time.realtimeSinceStartup - lastTimePlaced > Player.Instance.holdingDelay;
        }

        static bool ReadyToClickAgain() {
            return Time.realtimeSinceStartup - lastTimeTriggeredClick > Player.Instance.clickingDelay;
        }

        public static void PreventBlockPlacing() {
            lastTimePlaced = 0;
        }
    }

}
