/*
 * Casts a ray from the main camera every frame and passes the block it hits to that block's event
 * handler. Handlers live in one array indexed by BlockEventType, built in Start. The last raycast
 * hit and its chunk are kept on the instance, and BlockEvents reads them back to work out where to
 * place a block.
 */
using UnityEngine;

namespace Braroria {

    public class CameraEventsSender : MonoBehaviour {

        public static CameraEventsSender Instance;
        public Renderer selectedBlockMesh;
        public BlockEvents[] eventData;
        [HideInInspector]
        public RaycastHit lastRaycastHit;
        [HideInInspector]
        public Chunk lastChunkHit;
        ChunkMeshTrigger lastMeshTriggerHit;
        public float interactionRange = 4;

        void Start() {
            Instance = this;
            BlockEvents.BlockSelectorScale = selectedBlockMesh.transform.localScale.x;

            // Sized Last + 1 so that every BlockEventType value up to Last indexes a slot; any
            // type not assigned here stays null.
            eventData = new BlockEvents[(int)BlockEventType.Last+1];
            eventData[(int)BlockEventType.Default] = new BlockEvents();
            eventData[(int)BlockEventType.Chest] = new GameItems.Chest();
            eventData[(int)BlockEventType.CraftingBench] = new GameItems.CraftingBench();
            eventData[(int)BlockEventType.Water] = new Water();
            eventData[(int)BlockEventType.Sapling] = new GameItems.Sapling();
            eventData[(int)BlockEventType.Seed] = new GameItems.Seed();
            eventData[(int)BlockEventType.Door] = new Door();
            eventData[(int)BlockEventType.Furnace] = new GameItems.Furnace();
            eventData[(int)BlockEventType.Ladder] = new Ladder();
            eventData[(int)BlockEventType.Last] = new BlockEvents();
        }

        void Update() {
            CameraLookEvents();
        }

        public BlockEvents GetEventsForBlock(Block data) {
            // Blocks whose type is BlockType.Last get no handler.
            if (data.type != BlockType.Last)
                return eventData[(int)data.eventType];
            else
                return null;
        }

        void CameraLookEvents() {
            BlockInfo blockInfo = RayCastBlocks(Camera.main.transform.position, Camera.main.transform.forward, interactionRange, false);
            if (blockInfo != null) {
                blockInfo.CheckForOverflows();

                // A CheckNeighbour cell redirects to the adjacent cell in its stored direction, so
                // the look events act on that cell.
                if (blockInfo.GetBlockType() == BlockType.CheckNeighbour)
                    blockInfo.index = blockInfo.index.GetAdjacentIndex(blockInfo.GetDirection());

                var hitBlock = BlockDatabase.Instance.GetBlock(blockInfo.GetBlockTypeSimple());
                // Water can be targeted only with an empty or full bucket; otherwise the selector
                // is hidden and no handler runs.
                if (hitBlock.eventType == BlockEventType.Water) {
                    var item = Screens.HUDScreen.Instance.GetCurrentItem();
                    if (item == null || (item.type != Enums.ItemType.Bucket && item.type != Enums.ItemType.BucketOfWater)) {
                        selectedBlockMesh.enabled = false;
                        return;
                    }
                }

                var events = GetEventsForBlock(hitBlock);
                if (events != null)
                    events.CheckEvents(blockInfo);
            } else {
                selectedBlockMesh.enabled = false;
            }
        }

        public BlockInfo RayCastBlocks(Vector3 origin, Vector3 direction, float range, bool ignoreTransparent) {
            // Cleared first so that a miss leaves a default hit rather than the previous one.
            lastRaycastHit = new RaycastHit();
            RaycastHit hit;

            int layerMask;
            // Ignoring transparent blocks means only the World layer is hit; otherwise colliders
            // on the Triggers layer are hit as well.
            if (ignoreTransparent)
                layerMask = LayerMask.GetMask("World");
            else
                layerMask = LayerMask.GetMask("World", "Triggers");

            if (Physics.Raycast(origin, direction, out hit, range, layerMask)) {
                // A trigger mesh points back to its chunk, while a solid chunk collider carries
                // the Chunk component directly.
                lastMeshTriggerHit = hit.collider.GetComponent<ChunkMeshTrigger>();
                if (lastMeshTriggerHit != null)
                    lastChunkHit = lastMeshTriggerHit.chunk;
                else
                    lastChunkHit = hit.collider.GetComponent<Chunk>();

                lastRaycastHit = hit;

                if (lastChunkHit != null) {
                    Index index = lastChunkHit.PositionToBlockIndex(hit.point, hit.normal);
                    return new BlockInfo(index, lastChunkHit, true);
                }
            }

            return null;
        }

        public BlockInfo RayCastBlocks(Ray ray, float range, bool ignoreTransparent) {
            return RayCastBlocks(ray.origin, ray.direction, range, ignoreTransparent);
        }
    }

}
