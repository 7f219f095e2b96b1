using UnityEngine;

namespace Braroria
{
    /// <summary>
    /// A block seen through its chunk: the chunk-local index, the chunk, and the world index.
    /// </summary>
    public class BlockInfo
    {
        public Index index;
        public Chunk chunk;

        public BlockInfo(Index index, Chunk chunk, bool checkForOverflows)
        {
            this.index = index;
            this.chunk = chunk;
            if (checkForOverflows)
                CheckForOverflows();
        }

        public BlockInfo(int x, int y, int z, Chunk chunk, bool checkForOverflows)
            : this(new Index(x, y, z), chunk, checkForOverflows)
        {
        }

        public Index worldIndex
        {
            get { return new Index(chunk.indexX + index.X, chunk.indexY + index.Y, chunk.indexZ + index.Z); }
        }

        /// <summary>
        /// Moves an index outside the chunk into the neighbour chunk that holds it; with no such
        /// chunk loaded, nothing changes.
        /// </summary>
        public void CheckForOverflows()
        {
            if (chunk == null || chunk.Contains(index.X, index.Y, index.Z))
                return;
            int x = index.X, y = index.Y, z = index.Z;
            Chunk other = chunk.Neighbour(ref x, ref y, ref z);
            if (other == null)
                return;
            index = new Index(x, y, z);
            chunk = other;
        }

        public Block GetBlock()
        {
            return BlockDatabase.Instance.GetBlock(GetBlockType());
        }

        public BlockType GetBlockType()
        {
            return chunk.GetBlockType(index);
        }

        public BlockType GetBlockTypeSimple()
        {
            return chunk.GetBlockTypeSimple(Chunk.ConvertBlockIndex(index.X, index.Y, index.Z));
        }

        public void SetBlock(BlockType type, bool checkNeighbours, bool updateNeighbours)
        {
            chunk.SetBlock(index.X, index.Y, index.Z, type, checkNeighbours, updateNeighbours);
            chunk.needsSaved = true;
            // Meshed in the next update, so handlers that change blocks after a rebuild show.
            ChunkManager.Instance.AddToUpdateQueue(chunk, false);
        }

        public Direction GetDirection()
        {
            return chunk.GetBlockDirection(index.X, index.Y, index.Z);
        }

        public void SetDirection(Direction direction)
        {
            chunk.SetBlockDirection(index.X, index.Y, index.Z, direction);
            chunk.needsSaved = true;
        }

        public int GetState()
        {
            return chunk.blockStates[Chunk.ConvertBlockIndex(index.X, index.Y, index.Z)];
        }

        public void SetState(int state)
        {
            chunk.blockStates[Chunk.ConvertBlockIndex(index.X, index.Y, index.Z)] = state;
        }

        /// <summary>
        /// Keeps the scale already set, or 1 when there is none.
        /// </summary>
        public void SetOffset(Vector3 offset)
        {
            int i = Chunk.ConvertBlockIndex(index.X, index.Y, index.Z);
            float scale = chunk.offsetsAndScale[i].w == 0 ? 1 : chunk.offsetsAndScale[i].w;
            chunk.offsetsAndScale[i] = new Vector4(offset.x, offset.y, offset.z, scale);
        }

        public Vector3 GetPosition()
        {
            return chunk.BlockIndexToPosition(index);
        }
    }
}
