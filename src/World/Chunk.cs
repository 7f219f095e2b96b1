/*
 * Stores one chunk's blocks in flat arrays and turns them into a render mesh, a solid collider and
 * a trigger collider. Reads and writes take local coordinates. Positions inside the chunk hit the
 * arrays directly, and positions outside are rebased through Neighbour onto the loaded chunk that
 * holds them; the Simple variants skip all of these checks. Initialise must run before any access,
 * and it reads sizes from ChunkManager.Instance. Edits only set flags or queue chunks, and
 * RebuildMeshInstantly later scans up to maxBlockHeight and emits one quad for each visible face.
 */
using System.Collections.Generic;
using UnityEngine;
using Braroria.Biomes;

namespace Braroria
{
    /// <summary>
    /// A chunkWidth x chunkHeight x chunkWidth block of the world. Blocks sit on integer local
    /// positions; the flat index is (y * width + z) * width + x. Reads and writes outside the
    /// chunk go to the neighbour chunk that holds them.
    /// </summary>
    public class Chunk : MonoBehaviour
    {
        /// <summary>
        /// Hides the inherited transform property. ChunkManager fills it in when it creates the
        /// chunk, and the position conversions below depend on it.
        /// </summary>
        [HideInInspector]
        public new Transform transform;

        public Index chunkIndex = new Index(0, 0, 0);
        public Index regionIndex = new Index(0, 0, 0);
        /// <summary>
        /// World block coordinates of local (0,0,0), which are chunk index times chunk size; for
        /// example, chunk X -1 with width 16 gives indexX -16. Neighbour adds these to local
        /// coordinates to reach world positions.
        /// </summary>
        public int indexX, indexY, indexZ;

        public BlockType[] blocks;
        /// <summary>
        /// Per-block facing, state, and decoration offset (xyz) plus scale (w); SetBlock resets all
        /// three unless keepBlockData is set.
        /// </summary>
        public Direction[] blockDirections;
        public int[] blockStates;
        public Vector4[] offsetsAndScale;
        public Biome[] biomeData;
        /// <summary>
        /// One entry per column, indexed z * width + x.
        /// </summary>
        public int[] groundHeights;
        public List<Herd> herds = new List<Herd>();

        /// <summary>
        /// ChunkManager saves the chunk on removal or on quit only while this is set.
        /// </summary>
        public bool needsSaved;
        /// <summary>
        /// Set by SetRebuildFlags and cleared by RebuildMeshInstantly; ChunkManager rebuilds a
        /// queued chunk only while this is true.
        /// </summary>
        public bool meshNeedsCalculated;
        /// <summary>
        /// Highest local y written through SetBlock, or through SetBlockSimple with updateHeight;
        /// the code here only ever raises it, and the mesh scan stops just above it.
        /// </summary>
        public int maxBlockHeight;

        public MeshFilter meshFilter;
        public MeshCollider meshCollider;
        public MeshCollider triggerCollider;

        public void Initialise()
        {
            // With width 16 and height 64 this gives 16*16*64 = 16384 block slots and 256 column
            // slots. Blocks start as Air rather than the default None; both count as empty.
            int width = ChunkManager.Instance.chunkWidth;
            int size = width * width * ChunkManager.Instance.chunkHeight;
            blocks = new BlockType[size];
            for (int i = 0; i < size; i++)
                blocks[i] = BlockType.Air;
            blockDirections = new Direction[size];
            blockStates = new int[size];
            offsetsAndScale = new Vector4[size];
            biomeData = new Biome[width * width];
            groundHeights = new int[width * width];
        }

        public static int ConvertBlockIndex(int x, int y, int z)
        {
            int width = ChunkManager.Instance.chunkWidth;
            // x varies fastest, then z, then y, so each horizontal layer is contiguous. With width
            // 16, (3, 2, 5) gives (2*16+5)*16+3 = 595. There is no bounds check.
            return (y * width + z) * width + x;
        }

        public bool Contains(int x, int y, int z)
        {
            int width = ChunkManager.Instance.chunkWidth;
            return x >= 0 && z >= 0 && y >= 0 && x < width && z < width && y < ChunkManager.Instance.chunkHeight;
        }

        /// <summary>
        /// The chunk holding a position given in this chunk's coordinates, which are moved into
        /// that chunk's; null when it is not loaded.
        /// </summary>
        public Chunk Neighbour(ref int x, ref int y, ref int z)
        {
            Chunk other = ChunkManager.Instance.GetChunkAtWorld(new Index(indexX + x, indexY + y, indexZ + z));
            if (other != null)
            {
                // Rebases the coordinates onto the other chunk. For example, with indexX 32 and x
                // = -1 the world x is 31, which lies in a chunk with indexX 16, so x becomes -1 +
                // 32 - 16 = 15.
                x += indexX - other.indexX;
                y += indexY - other.indexY;
                z += indexZ - other.indexZ;
            }
            return other;
        }

        public BlockType GetBlockType(int x, int y, int z)
        {
            if (Contains(x, y, z))
                return blocks[ConvertBlockIndex(x, y, z)];
            // Positions outside this chunk recurse into the holding chunk; an unloaded chunk reads
            // as Air, so faces at the edge of the loaded world are drawn.
            Chunk other = Neighbour(ref x, ref y, ref z);
            if (other == null)
                return BlockType.Air;
            return other.GetBlockType(x, y, z);
        }

        public BlockType GetBlockType(Index index)
        {
            return GetBlockType(index.X, index.Y, index.Z);
        }

        public BlockType GetBlockTypeSimple(int position)
        {
            // No bounds or neighbour handling; position must already be a valid flat index.
            return blocks[position];
        }

        public Block GetBlock(int x, int y, int z)
        {
            return BlockDatabase.Instance.GetBlock(GetBlockType(x, y, z));
        }

        public void SetBlock(int x, int y, int z, BlockType type)
        {
            SetBlock(x, y, z, type, true);
        }

        public void SetBlock(Index index, BlockType type, bool checkNeighbours)
        {
            SetBlock(index.X, index.Y, index.Z, type, checkNeighbours);
        }

        public void SetBlock(Index index, BlockType type, bool checkNeighbours, bool updateNeighbours, bool replaceExisting)
        {
            SetBlock(index.X, index.Y, index.Z, type, checkNeighbours, updateNeighbours, replaceExisting);
        }

        /// <summary>
        /// checkNeighbours sends a position outside the chunk to the neighbour chunk (dropped
        /// otherwise); updateNeighbours queues the neighbour's mesh when the block is on an edge;
        /// replaceExisting false only fills empty blocks; keepBlockData keeps the direction,
        /// state and offset of the position.
        /// </summary>
        public void SetBlock(int x, int y, int z, BlockType type, bool checkNeighbours, bool updateNeighbours = false, bool replaceExisting = true, bool keepBlockData = false)
        {
            if (!Contains(x, y, z))
            {
                if (!checkNeighbours)
                    return;
                Chunk other = Neighbour(ref x, ref y, ref z);
                if (other == null)
                    return;
                // The neighbour receives checkNeighbours false, so the write is never forwarded
                // again. The neighbour is flagged and queued for a rebuild because the change lies
                // in its mesh, not this one.
                other.SetBlock(x, y, z, type, false, false, replaceExisting, keepBlockData);
                other.SetRebuildFlags();
                ChunkManager.Instance.AddToUpdateQueue(other, false);
                return;
            }

            int i = ConvertBlockIndex(x, y, z);
            // Values above Air are real blocks, so with replaceExisting false only None or Air
            // slots get written.
            if (!replaceExisting && blocks[i] > BlockType.Air)
                return;
            blocks[i] = type;
            if (!keepBlockData)
            {
                blockDirections[i] = Direction.Top;
                blockStates[i] = 0;
                offsetsAndScale[i] = Vector4.zero;
            }
            if (y > maxBlockHeight)
                maxBlockHeight = y;

            // Only x and z edges are checked, because a block on a chunk side can hide or reveal a
            // face in the adjacent chunk's mesh; a corner block queues two neighbours. This method
            // never flags its own chunk for a rebuild.
            if (updateNeighbours)
            {
                int width = ChunkManager.Instance.chunkWidth;
                if (x == 0) QueueNeighbour(x - 1, y, z);
                if (x == width - 1) QueueNeighbour(x + 1, y, z);
                if (z == 0) QueueNeighbour(x, y, z - 1);
                if (z == width - 1) QueueNeighbour(x, y, z + 1);
            }
        }

        void QueueNeighbour(int x, int y, int z)
        {
            Chunk other = Neighbour(ref x, ref y, ref z);
            if (other != null)
            {
                other.SetRebuildFlags();
                ChunkManager.Instance.AddToUpdateQueue(other, false);
            }
        }

        /// <summary>
        /// Writes straight into the arrays; updateHeight raises maxBlockHeight to the block.
        /// </summary>
        public void SetBlockSimple(int position, BlockType type, bool updateHeight)
        {
            // Leaves direction, state and offset untouched. y is recovered as position /
            // (width*width); with width 16, 595 / 256 gives y 2.
            blocks[position] = type;
            int y = position / (ChunkManager.Instance.chunkWidth * ChunkManager.Instance.chunkWidth);
            if (updateHeight && y > maxBlockHeight)
                maxBlockHeight = y;
        }

        public void SetBlockSimple(int x, int y, int z, BlockType type, bool updateHeight)
        {
            SetBlockSimple(ConvertBlockIndex(x, y, z), type, updateHeight);
        }

        public Direction GetBlockDirection(int x, int y, int z)
        {
            if (Contains(x, y, z))
                return blockDirections[ConvertBlockIndex(x, y, z)];
            Chunk other = Neighbour(ref x, ref y, ref z);
            return other == null ? Direction.Top : other.GetBlockDirection(x, y, z);
        }

        public void SetBlockDirection(int x, int y, int z, Direction direction)
        {
            if (Contains(x, y, z))
            {
                blockDirections[ConvertBlockIndex(x, y, z)] = direction;
                return;
            }
            Chunk other = Neighbour(ref x, ref y, ref z);
            if (other != null)
                other.SetBlockDirection(x, y, z, direction);
        }

        public void SetBlockDirectionSimple(int x, int y, int z, Direction direction)
        {
            // No bounds check and no forwarding to neighbours.
            blockDirections[ConvertBlockIndex(x, y, z)] = direction;
        }

        public void SetDecorationOffsetAndScale(int x, int y, int z, Vector3 offset, float scale)
        {
            // Stored as (offset, scale); RebuildMeshInstantly draws any non-zero value as a custom
            // box instead of a full cube.
            offsetsAndScale[ConvertBlockIndex(x, y, z)] = new Vector4(offset.x, offset.y, offset.z, scale);
        }

        /// <summary>
        /// position is a flat index into a chunk-shaped volume; the structure is centred on
        /// offset by floorOffset in x and z.
        /// </summary>
        public void SetBlockForStructure(int position, Index offset, int floorOffset, BlockType type)
        {
            int width = ChunkManager.Instance.chunkWidth;
            // The flat position decodes as x = position % width, z = (position / width) % width
            // and y = position / (width*width). With width 16, 595 gives (3, 2, 5); the offset is
            // then added, and floorOffset is subtracted from x and z. SetBlock forwards parts that
            // fall outside this chunk to loaded neighbours, and drops them when no neighbour is
            // loaded.
            SetBlock(position % width + offset.X - floorOffset, position / (width * width) + offset.Y, (position / width) % width + offset.Z - floorOffset, type);
        }

        public void SetDirectionForStructure(int position, Index offset, Direction direction, int floorOffset)
        {
            int width = ChunkManager.Instance.chunkWidth;
            SetBlockDirection(position % width + offset.X - floorOffset, position / (width * width) + offset.Y, (position / width) % width + offset.Z - floorOffset, direction);
        }

        /// <summary>
        /// The world Y of the top ground block of the column, as generated.
        /// </summary>
        public int GetGroundPosition(int x, int z)
        {
            // Indexed z * width + x, with no bounds check.
            return groundHeights[z * ChunkManager.Instance.chunkWidth + x];
        }

        public bool CheckForWater(Index index)
        {
            return CheckNeighbours(index, true);
        }

        public bool CheckForAir(Index index)
        {
            return CheckNeighbours(index, false);
        }

        bool CheckNeighbours(Index index, bool water)
        {
            // Tests the six face-adjacent blocks and crosses chunk borders through GetBlockType.
            // Water mode matches any block in the Water group; air mode matches only exact Air, so
            // None does not count. An unloaded neighbour reads as Air, so air mode returns true
            // there.
            for (int d = 0; d < 6; d++)
            {
                BlockType type = GetBlockType(index.GetAdjacentIndex((Direction)d));
                if (water ? BlockDatabase.Instance.GetBlock(type).groupType == Enums.ItemGroups.Water : type == BlockType.Air)
                    return true;
            }
            return false;
        }

        public Color GetTopBlockColor(int x, int z)
        {
            int width = ChunkManager.Instance.chunkWidth;
            // Out-of-range columns are forwarded with y fixed at 0, so Neighbour looks only
            // sideways within this chunk's layer. The result is black when the neighbour is not
            // loaded or the column holds no block above Air.
            if (x < 0 || z < 0 || x >= width || z >= width)
            {
                int y = 0;
                Chunk other = Neighbour(ref x, ref y, ref z);
                return other == null ? Color.black : other.GetTopBlockColor(x, z);
            }
            for (int y = ChunkManager.Instance.chunkHeight - 1; y >= 0; y--)
            {
                BlockType type = blocks[ConvertBlockIndex(x, y, z)];
                if (type > BlockType.Air)
                    return BlockDatabase.Instance.GetBlock(type).mapPreviewColour;
            }
            return Color.black;
        }

        public Vector3 BlockIndexToPosition(int x, int y, int z)
        {
            // Block centres sit on integer local coordinates, because the mesh builds each cube as
            // a 0.5 half-extent around (x, y, z).
            return transform.TransformPoint(new Vector3(x, y, z));
        }

        public Vector3 BlockIndexToPosition(Index index)
        {
            return BlockIndexToPosition(index.X, index.Y, index.Z);
        }

        public Index PositionToBlockIndex(Vector3 position)
        {
            return new Index(transform.InverseTransformPoint(position));
        }

        /// <summary>
        /// A point on a face, nudged just behind it, gives the block the face belongs to.
        /// </summary>
        public Index PositionToBlockIndex(Vector3 position, Vector3 normal)
        {
            return PositionToBlockIndex(position - normal * 0.01f);
        }

        public void SetRebuildFlags()
        {
            meshNeedsCalculated = true;
        }

        /// <summary>
        /// One row per Direction in enum order, each holding four unit-cube corners. A corner is
        /// scaled by the block's half-extent and added to its centre. Corner order matters because
        /// each quad is split into the triangles (0,1,2) and (0,2,3).
        /// </summary>
        static readonly Vector3[][] FaceCorners = new Vector3[][]
        {
            new Vector3[] { new Vector3(-1, 1, -1), new Vector3(-1, 1, 1), new Vector3(1, 1, 1), new Vector3(1, 1, -1) },
            new Vector3[] { new Vector3(-1, -1, -1), new Vector3(1, -1, -1), new Vector3(1, -1, 1), new Vector3(-1, -1, 1) },
            new Vector3[] { new Vector3(-1, -1, 1), new Vector3(-1, 1, 1), new Vector3(-1, 1, -1), new Vector3(-1, -1, -1) },
            new Vector3[] { new Vector3(1, -1, -1), new Vector3(1, 1, -1), new Vector3(1, 1, 1), new Vector3(1, -1, 1) },
            new Vector3[] { new Vector3(1, -1, 1), new Vector3(1, 1, 1), new Vector3(-1, 1, 1), new Vector3(-1, -1, 1) },
            new Vector3[] { new Vector3(-1, -1, -1), new Vector3(-1, 1, -1), new Vector3(1, 1, -1), new Vector3(1, -1, -1) }
        };

        /// <summary>
        /// A quad for each face of a non-empty block that borders an empty or see-through block;
        /// trigger blocks such as water go to the trigger mesh.
        /// </summary>
        public void RebuildMeshInstantly()
        {
            // The flag is cleared first, so the chunk leaves the rebuild set even though it is
            // only queued again by later edits.
            meshNeedsCalculated = false;
            List<Vector3> vertices = new List<Vector3>(), triggerVertices = new List<Vector3>();
            List<int> triangles = new List<int>(), triggerTriangles = new List<int>();
            int width = ChunkManager.Instance.chunkWidth;
            // For example, maxBlockHeight 20 scans y from 0 to 21, and the scan is clamped to the
            // top row of the chunk.
            int top = Mathf.Min(maxBlockHeight + 1, ChunkManager.Instance.chunkHeight - 1);
            for (int y = 0; y <= top; y++)
                for (int z = 0; z < width; z++)
                    for (int x = 0; x < width; x++)
                    {
                        int i = ConvertBlockIndex(x, y, z);
                        if (blocks[i] <= BlockType.Air)
                            continue;
                        Block block = BlockDatabase.Instance.GetBlock(blocks[i]);
                        bool trigger = block.colliderIsTrigger;
                        Vector4 custom = offsetsAndScale[i];
                        Vector3 centre = new Vector3(x, y, z);
                        Vector3 half = new Vector3(0.5f, 0.5f, 0.5f);
                        // A non-zero offset/scale turns the cube into a smaller box. Its bottom
                        // sits at y - 0.5 + offset.y and its height is scale, and each horizontal
                        // half-width shrinks by the offset but never below 0.05. For example,
                        // scale 0.6 with offset (0.1, 0, 0) gives centre (x+0.1, y-0.2, z) and
                        // half (0.2, 0.3, 0.3).
                        if (custom != Vector4.zero)
                        {
                            centre += new Vector3(custom.x, -0.5f + custom.y + custom.w / 2, custom.z);
                            half = new Vector3(Mathf.Max(custom.w / 2 - Mathf.Abs(custom.x), 0.05f), custom.w / 2, Mathf.Max(custom.w / 2 - Mathf.Abs(custom.z), 0.05f));
                        }
                        for (int d = 0; d < 6; d++)
                        {
                            Index next = new Index(x, y, z).GetAdjacentIndex((Direction)d);
                            BlockType nextType = GetBlockType(next);
                            // Custom-sized boxes and decorations always emit all six faces; full
                            // cubes emit only the faces ShowsFace allows.
                            if (custom == Vector4.zero && !block.isDecoration && !ShowsFace(block, nextType))
                                continue;
                            List<Vector3> v = trigger ? triggerVertices : vertices;
                            List<int> t = trigger ? triggerTriangles : triangles;
                            // Each quad adds four new vertices and two triangles indexed from this
                            // start, so no vertex is shared between faces.
                            int start = v.Count;
                            foreach (Vector3 corner in FaceCorners[d])
                                v.Add(centre + Vector3.Scale(corner, half));
                            t.Add(start); t.Add(start + 1); t.Add(start + 2);
                            t.Add(start); t.Add(start + 2); t.Add(start + 3);
                        }
                    }
            // The render mesh reuses the solid collider's mesh, so trigger blocks never appear in
            // the rendered mesh built here.
            meshCollider.sharedMesh = BuildMesh(vertices, triangles);
            if (meshFilter != null)
                meshFilter.mesh = meshCollider.sharedMesh;
            if (triggerCollider != null)
                triggerCollider.sharedMesh = BuildMesh(triggerVertices, triggerTriangles);
        }

        static bool ShowsFace(Block block, BlockType nextType)
        {
            // A face against an empty block always shows. A trigger block shows a face only
            // against a non-solid, non-trigger neighbour, so touching trigger blocks draw no faces
            // between them. A normal block shows a face against anything non-solid, any
            // decoration, or any trigger block. For example, a cube beside a trigger block draws
            // its face, while the trigger block's matching face is hidden when the cube is Solid.
            if (nextType <= BlockType.Air)
                return true;
            Block next = BlockDatabase.Instance.GetBlock(nextType);
            if (block.colliderIsTrigger)
                return next.transparency != Transparency.Solid && !next.colliderIsTrigger;
            return next.transparency != Transparency.Solid || next.isDecoration || next.colliderIsTrigger;
        }

        static Mesh BuildMesh(List<Vector3> vertices, List<int> triangles)
        {
            Mesh mesh = new Mesh();
            mesh.vertices = vertices.ToArray();
            mesh.triangles = triangles.ToArray();
            // Normals come from triangle winding, and because quads share no vertices each face
            // stays flat-shaded.
            mesh.RecalculateNormals();
            return mesh;
        }
    }

    /// <summary>
    /// Sits on a chunk's trigger mesh (water and other trigger blocks) and points at its chunk.
    /// </summary>
    public class ChunkMeshTrigger : MonoBehaviour
    {
        /// <summary>
        /// Set by ChunkManager when it builds the trigger child object.
        /// </summary>
        public Chunk chunk;
    }
}
