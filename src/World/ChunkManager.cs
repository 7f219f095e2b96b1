/*
 * Owns every loaded chunk in a dictionary keyed by the chunk index hash and drives those chunks
 * each frame. Update loads the square of chunks around the player at a fixed ground-level chunk Y,
 * drops chunks more than one chunk beyond viewDistance, then rebuilds the queued meshes.
 * CreateChunk builds the GameObjects and fills the chunk from a save or from the generators. It
 * then meshes the chunk and queues the four horizontal neighbours so their edge faces are redone.
 * Start must run before any chunk code, since chunks read sizes and lookups through Instance.
 */
using System.Collections.Generic;
using UnityEngine;
using Braroria.Generators;

namespace Braroria
{
    /// <summary>
    /// Keeps the chunks within viewDistance of the player: each new chunk is loaded from the
    /// saved regions or else generated (terrain, caves, ravines, decorations), then meshed.
    /// Changed chunks are saved when they are let go and on quit.
    /// </summary>
    public class ChunkManager : MonoBehaviour
    {
        public static ChunkManager Instance;

        public int chunkWidth = 16;
        public int chunkHeight = 64;
        public int regionSize = 8;
        public int viewDistance = 2;
        public FallingBlocks fallingBlocksPrefab;

        [HideInInspector]
        public int squaredWidth;

        Dictionary<long, Chunk> chunks = new Dictionary<long, Chunk>();
        List<Chunk> updateQueue = new List<Chunk>();
        CaveGenerator caveGenerator;
        RavineGenerator ravineGenerator;
        bool worldShown;

        void Start()
        {
            Instance = this;
            squaredWidth = chunkWidth * chunkWidth;
            caveGenerator = new CaveGenerator();
            ravineGenerator = new RavineGenerator();
            ravineGenerator.data = new float[WorldSettings.Instance.totalWorldHeight];
        }

        void Update()
        {
            // Only X and Z of the player's chunk are used; every chunk is created at the same Y
            // from WorldSettings.
            Index centre = PositionToChunkIndex(new Index(Player.Instance.transform.position));
            int y = WorldSettings.Instance.groundLevelChunkY;
            // With viewDistance 2 the square is 5 by 5 = 25 chunks. Removal waits until a chunk is
            // more than viewDistance + 1 away, so a chunk that leaves the square stays loaded for
            // one more chunk of travel.
            for (int x = centre.X - viewDistance; x <= centre.X + viewDistance; x++)
                for (int z = centre.Z - viewDistance; z <= centre.Z + viewDistance; z++)
                    if (GetChunk(null, x, y, z) == null)
                        CreateChunk(new Index(x, y, z));

            // The values are copied first because RemoveChunk deletes from the dictionary, and
            // changing a Dictionary while enumerating it throws.
            List<Chunk> all = new List<Chunk>(chunks.Values);
            foreach (Chunk chunk in all)
                if (Mathf.Abs(chunk.chunkIndex.X - centre.X) > viewDistance + 1 || Mathf.Abs(chunk.chunkIndex.Z - centre.Z) > viewDistance + 1)
                    RemoveChunk(chunk);

            // The whole queue is processed every frame. A chunk queued twice is rebuilt only once,
            // because the first rebuild clears meshNeedsCalculated.
            for (int i = 0; i < updateQueue.Count; i++)
                if (updateQueue[i] != null && updateQueue[i].meshNeedsCalculated)
                    updateQueue[i].RebuildMeshInstantly();
            updateQueue.Clear();

            // The loading overlay starts fading after the first frame in which the chunks around
            // the player exist.
            if (!worldShown)
            {
                worldShown = true;
                Screens.UIManager.Instance.loadingWorldOverlay.TriggerFadeOut();
            }
        }

        Chunk CreateChunk(Index chunkIndex)
        {
            GameObject chunkObject = new GameObject("Chunk " + chunkIndex);
            chunkObject.layer = LayerMask.NameToLayer("World");
            chunkObject.transform.position = new Vector3(chunkIndex.X * chunkWidth, chunkIndex.Y * chunkHeight, chunkIndex.Z * chunkWidth);
            Chunk chunk = chunkObject.AddComponent<Chunk>();
            chunk.transform = chunkObject.transform;
            chunk.meshFilter = chunkObject.AddComponent<MeshFilter>();
            chunkObject.AddComponent<MeshRenderer>();
            chunk.meshCollider = chunkObject.AddComponent<MeshCollider>();

            GameObject triggerObject = new GameObject("Triggers");
            triggerObject.layer = LayerMask.NameToLayer("Triggers");
            // Passing false keeps the child at local zero, so the trigger mesh, built in
            // chunk-local coordinates, lines up with the chunk.
            triggerObject.transform.SetParent(chunkObject.transform, false);
            chunk.triggerCollider = triggerObject.AddComponent<MeshCollider>();
            chunk.triggerCollider.isTrigger = true;
            triggerObject.AddComponent<ChunkMeshTrigger>().chunk = chunk;

            chunk.chunkIndex = chunkIndex;
            // FloorDivide keeps negative chunks in the right region; for example, chunk X -1 with
            // regionSize 8 falls in region -1, not region 0.
            chunk.regionIndex = new Index(FloorDivide(chunkIndex.X, regionSize), FloorDivide(chunkIndex.Y, regionSize), FloorDivide(chunkIndex.Z, regionSize));
            chunk.indexX = chunkIndex.X * chunkWidth;
            chunk.indexY = chunkIndex.Y * chunkHeight;
            chunk.indexZ = chunkIndex.Z * chunkWidth;
            chunk.Initialise();
            // The chunk is registered before it is filled, so GetChunk lookups made while it is
            // being filled already find it.
            chunks[chunkIndex.HashIndex] = chunk;

            if (!SaveLoadChunks.Instance.Load(chunk))
            {
                TerrainGenerator.Generate(chunk);
                if (Decorator.Instance.cavesEnabled)
                    caveGenerator.Generate(chunk);
                if (Decorator.Instance.ravinesEnabled)
                    ravineGenerator.Generate(chunk);
                Decorator.Instance.Decorate(chunk);
            }
            else
            {
                TerrainGenerator.Generate(chunk, false);
            }
            chunk.RebuildMeshInstantly();

            // Left through Back are the four horizontal sides; their meshes are redone because
            // this chunk's blocks can now hide or reveal their edge faces.
            for (int d = (int)Direction.Left; d <= (int)Direction.Back; d++)
            {
                Chunk other = GetChunk(null, chunkIndex.GetAdjacentIndex((Direction)d));
                if (other != null)
                    AddToUpdateQueue(other, false);
            }
            return chunk;
        }

        void RemoveChunk(Chunk chunk)
        {
            // Only changed chunks are written back before the chunk object is destroyed.
            if (chunk.needsSaved)
                SaveLoadChunks.Instance.Save(chunk);
            chunks.Remove(chunk.chunkIndex.HashIndex);
            Destroy(chunk.gameObject);
        }

        public void AddToUpdateQueue(Chunk chunk, bool priority)
        {
            // Queuing also flags the chunk, so Update always rebuilds a queued chunk; priority
            // puts it at the front of that frame's pass.
            chunk.SetRebuildFlags();
            if (priority)
                updateQueue.Insert(0, chunk);
            else
                updateQueue.Add(chunk);
        }

        /// <summary>
        /// Chunks are found by their chunk index; the region is only how they are saved.
        /// </summary>
        public Chunk GetChunk(Index regionIndex, Index chunkIndex)
        {
            Chunk chunk;
            chunks.TryGetValue(chunkIndex.HashIndex, out chunk);
            return chunk;
        }

        public Chunk GetChunk(Index regionIndex, int x, int y, int z)
        {
            return GetChunk(regionIndex, new Index(x, y, z));
        }

        public Chunk GetChunkAtWorld(Index worldIndex)
        {
            return GetChunk(null, PositionToChunkIndex(worldIndex));
        }

        public Index PositionToChunkIndex(Index worldIndex)
        {
            return new Index(FloorDivide(worldIndex.X, chunkWidth), FloorDivide(worldIndex.Y, chunkHeight), FloorDivide(worldIndex.Z, chunkWidth));
        }

        public Chunk GetPlayersChunk()
        {
            return GetChunkAtWorld(new Index(Player.Instance.transform.position));
        }

        static int FloorDivide(int value, int divisor)
        {
            // Rounds toward negative infinity for a positive divisor: -1/16 gives (-1-16+1)/16 =
            // -1, and -17/16 gives -32/16 = -2, whereas plain integer division would give 0 and
            // -1.
            return value >= 0 ? value / divisor : (value - divisor + 1) / divisor;
        }

        void OnApplicationQuit()
        {
            // Saves every changed chunk that is still loaded, then saves the region data after
            // them.
            foreach (Chunk chunk in chunks.Values)
                if (chunk.needsSaved)
                    SaveLoadChunks.Instance.Save(chunk);
            RegionData.Instance.SaveRegions();
        }
    }
}
