using UnityEngine;

namespace Braroria {
    // Put on the player, and will send block events to the block the player is standing on.
    public class ColliderEventsSender : MonoBehaviour {

        Index lastIndex;
        Chunk lastChunk;
        Chunk chunk;

        // Update is called once per frame
        public void Update() {
            chunk = ChunkManager.Instance.GetPlayersChunk();
            if (chunk == null)
                return;

            var currentBlockIndex = chunk.PositionToBlockIndex(transform.position);

            BlockInfo blockInfo = new BlockInfo(currentBlockIndex, chunk, true);
            if (blockInfo.chunk != null) {

                var events = CameraEventsSender.Instance.GetEventsForBlock(blockInfo.GetBlock());
                if (events != null) {
                    // A new chunk with the same local index is still a different block, so both
                    // are compared.
                    if (chunk != lastChunk || !currentBlockIndex.Equals(lastIndex))
                        events.OnBlockEnter(gameObject, blockInfo);
                    else
                        events.OnBlockStay(gameObject, blockInfo);

                    lastChunk = chunk;
                    lastIndex = currentBlockIndex;
                }
                if (events == null || blockInfo.GetBlock().eventType != BlockEventType.Water) {
                    // Outside water (or with no handler) the player has left any water, so
                    // swimming and the overlay are turned off here.
                    Player.Instance.motor.SetIsSwimming(false);
                    Screens.UIManager.Instance.waterOverlay.TriggerFadeOutIfActive();
                    lastIndex = currentBlockIndex;
                }
                if (events == null || blockInfo.GetBlock().eventType != BlockEventType.Ladder)
                    Player.Instance.motor.SetIsClimbing(false);
            }

        }
    }

}
