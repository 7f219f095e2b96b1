/*
 * Lowers a column of blocks one world cell at a time and, once the cell below is solid or the
 * chunk floor is reached, writes the blocks back into the chunk and destroys itself. FallingBlocks
 * finds its cell each frame from the spawn fields and its rounded height. It takes the block types
 * from FallingBlocksRenderer, so CreateMultiple must have run before landing or nothing is
 * written.
 */
using UnityEngine;

namespace Braroria
{
    /// <summary>
    /// A column of gravity blocks taken out of the world: it falls until the block below it is
    /// solid, then puts its blocks back there.
    /// </summary>
    public class FallingBlocks : MonoBehaviour
    {
        public FallingBlocksRenderer blockRenderer;
        public float fallSpeed = 10;
        [HideInInspector]
        public int targetChunkX, targetChunkZ, startingBlockX, startingBlockZ;

        void Update()
        {
            // The cell is found again every frame from these sums and the rounded height; the
            // transform's y is the column's only moving state.
            Index world = new Index(targetChunkX + startingBlockX, Mathf.RoundToInt(transform.position.y), targetChunkZ + startingBlockZ);
            Chunk chunk = ChunkManager.Instance.GetChunkAtWorld(world);
            // While the chunk is not loaded the column neither falls nor lands; it waits in place.
            if (chunk == null)
                return;
            int x = world.X - chunk.indexX, y = world.Y - chunk.indexY, z = world.Z - chunk.indexZ;
            Block below = chunk.GetBlock(x, y - 1, z);
            bool solid = below.type > BlockType.Air && !below.isDecoration && !below.colliderIsTrigger;
            if (!solid && y > 0)
            {
                transform.position += Vector3.down * fallSpeed * Time.deltaTime;
                // Not yet past the next block's centre: keep falling.
                if (transform.position.y > y - 1)
                    return;
                // Snapping to exactly y - 1 limits the column to one cell per frame, even when
                // fallSpeed * deltaTime exceeds 1, so no solid cell is skipped; at 10 per second
                // and 1/30 s frames, 10.0 goes to 9.67, then 9.33, then about 9.0 and snaps to 9.
                transform.position = new Vector3(transform.position.x, y - 1, transform.position.z);
                return;
            }
            // Block i goes to y + i, so the first entry is the lowest cell, as the renderer stacks
            // them; an empty array writes nothing before the object is destroyed.
            for (int i = 0; i < blockRenderer.blocks.Length; i++)
                chunk.SetBlock(x, y + i, z, blockRenderer.blocks[i], true, true);
            chunk.needsSaved = true;
            chunk.RebuildMeshInstantly();
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Shows the falling column: one cube per block, stacked upward.
    /// </summary>
    public class FallingBlocksRenderer : MonoBehaviour
    {
        public MeshFilter meshFilter;
        [HideInInspector]
        public BlockType[] blocks = new BlockType[0];

        public void CreateMultiple(BlockType[] types)
        {
            blocks = types;
            Mesh mesh = new Mesh();
            // Eight corners and 36 triangle indices (six faces of two triangles) per block.
            Vector3[] vertices = new Vector3[types.Length * 8];
            int[] triangles = new int[types.Length * 36];
            int[] cube = { 0, 2, 1, 0, 3, 2, 4, 5, 6, 4, 6, 7, 0, 1, 5, 0, 5, 4, 2, 3, 7, 2, 7, 6, 1, 2, 6, 1, 6, 5, 0, 4, 7, 0, 7, 3 };
            for (int i = 0; i < types.Length; i++)
            {
                for (int c = 0; c < 8; c++)
                    vertices[i * 8 + c] = new Vector3((c & 1) - 0.5f, (c >> 2) - 0.5f + i, (c >> 1 & 1) - 0.5f);
                for (int t = 0; t < 36; t++)
                    triangles[i * 36 + t] = i * 8 + cube[t];
            }
            mesh.vertices = vertices;
            mesh.triangles = triangles;
            // Without a MeshFilter the mesh is still built and blocks stored, but nothing is
            // shown.
            if (meshFilter != null)
                meshFilter.mesh = mesh;
        }
    }
}
