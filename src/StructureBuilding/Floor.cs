/*
 * A component that also runs in the editor and builds a flat square floor of length by length unit
 * quads into one mesh, used by both its MeshFilter and its MeshCollider. Update rebuilds the floor
 * whenever length changes, after clamping length to the chunk width. Rebuild collects vertices and
 * indices in lists, copies them into reused arrays, and swaps in a new mesh. Each frame it also
 * sets mainChunk's max block height and fills in thisChunk's transform when that is null.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Braroria.StructureBuilding
{
    [ExecuteInEditMode]
    public class Floor : MonoBehaviour
    {
        public int length;
        public MeshCollider collider;
        public MeshFilter mesh;
        public Chunk mainChunk;
        public Chunk thisChunk;
        public bool showCenterPoint = true;
        /// <summary>
        /// The last length built. It starts at 0, so a nonzero length causes the first Rebuild,
        /// while a length of 0 never builds.
        /// </summary>
        int previousLength;

        List<Vector3> solidColliderVerticesList = new List<Vector3>();
        List<int> solidColliderFacesList = new List<int>();

        Vector3[] solidColliderVertices;
        int[] solidColliderFaces;

        /// <summary>
        /// Index of the first vertex of the next quad. It advances by 4 for each quad, so the face
        /// indices point into that quad's vertices.
        /// </summary>
        int SolidFaceCount = 0;
        Mesh builtMesh;

        public void Rebuild()
        {
            solidColliderVerticesList.Clear();
            solidColliderFacesList.Clear();
            SolidFaceCount = 0;
            // A length of 3 gives 9 quads, 36 vertices and 54 triangle indices.
            for(int x = 0; x < length; x++)
            {
                for (int z = 0; z < length; z++)
                {
                    //construct a surface quad
                    CreateTopFace(x, -1, z);
                }
            }


            // The arrays are sized to exactly the list counts, because the mesh takes each whole
            // array.
            if (solidColliderVertices == null)
            {
                solidColliderVertices = new Vector3[solidColliderVerticesList.Count];
            }
            else
            {
                System.Array.Resize(ref solidColliderVertices, solidColliderVerticesList.Count);
            }
            for (int i = 0; i < solidColliderVertices.Length; i++)
            {
                solidColliderVertices[i] = solidColliderVerticesList[i];
            }

            if (solidColliderFaces == null)
            {
                solidColliderFaces = new int[solidColliderFacesList.Count];
            }
            else
            {
                System.Array.Resize(ref solidColliderFaces, solidColliderFacesList.Count);
            }

            for (int i = 0; i < solidColliderFaces.Length; i++)
            {
                solidColliderFaces[i] = solidColliderFacesList[i];
            }
            // The last rebuild's mesh is destroyed, so rebuilds leave no orphaned meshes.
            if (builtMesh != null)
            {
                DestroyImmediate(builtMesh);
            }
            Mesh newMesh = new Mesh();
            builtMesh = newMesh;
            newMesh.vertices = solidColliderVertices;
            newMesh.triangles = solidColliderFaces;
            newMesh.RecalculateNormals();
            collider.sharedMesh = null;
            collider.sharedMesh = newMesh;
            mesh.mesh = newMesh;
        }

        /// <summary>
        /// Places the quad's plane at y + 0.5, so the y of -1 used by Rebuild puts the floor at
        /// -0.5, centred on (x, z). Vertices go round the square starting from the (-x, +z) corner.
        /// </summary>
        void CreateTopFace(int x, int y, int z)
        {
            //+y
            solidColliderVerticesList.Add(new Vector3(x - 0.5f, y + 0.5f, z + 0.5f));
            solidColliderVerticesList.Add(new Vector3(x + 0.5f, y + 0.5f, z + 0.5f));
            solidColliderVerticesList.Add(new Vector3(x + 0.5f, y + 0.5f, z - 0.5f));
            solidColliderVerticesList.Add(new Vector3(x - 0.5f, y + 0.5f, z - 0.5f));

            GenerateCollider();
        }

        void GenerateCollider()
        {
            // Two triangles, 0-1-3 and 1-2-3, share the diagonal from vertex 1 to vertex 3 and
            // together cover the quad.
            solidColliderFacesList.Add(SolidFaceCount + 0);
            solidColliderFacesList.Add(SolidFaceCount + 1);
            solidColliderFacesList.Add(SolidFaceCount + 3);
            solidColliderFacesList.Add(SolidFaceCount + 1);
            solidColliderFacesList.Add(SolidFaceCount + 2);
            solidColliderFacesList.Add(SolidFaceCount + 3);
            SolidFaceCount += 4;
        }

        private void Update()
        {
            if(ChunkManager.Instance != null)
            {
                if (previousLength != length)
                {
                    // A longer floor is logged and cut to the chunk width, so it is rebuilt once.
                    if(length > ChunkManager.Instance.chunkWidth)
                    {
                        Debug.LogError("Currently the max floor length can only be the same as the chunk width. If the structure builder proves useful I will return and remove this limitation (Its a complex task)");
                    }
                    // With a chunk width of 16, a length of 20 becomes 16 and -3 becomes 0.
                    // previousLength takes the clamped value so the next frame sees no change.
                    previousLength = length = Mathf.Clamp(length, 0, ChunkManager.Instance.chunkWidth);
                    Rebuild();
                }
                // Set every frame while a ChunkManager exists, not only when the floor is rebuilt.
                mainChunk.maxBlockHeight = ChunkManager.Instance.chunkHeight - 1;
            }

            // Runs even when there is no ChunkManager.
            if(thisChunk.transform == null)
            {
                thisChunk.transform = transform;
            }
        }

        private void OnDrawGizmos()
        {
            if(!showCenterPoint)
            {
                return;
            }
            Gizmos.color = Color.yellow;
        }
    }
}
