using System.Collections;
using UnityEngine;
using Braroria.Biomes;

namespace Braroria
{
    /// <summary>
    /// Grows a trunk with leaves around its top, the blocks chosen by tree type (indexed by
    /// TreeType).
    /// </summary>
    public class TreeGenerator : MonoBehaviour
    {
        public static TreeGenerator Instance;

        public BlockType[] trunkBlocks;
        public BlockType[] leafBlocks;
        public int minHeight = 4;
        public int maxHeight = 7;

        void Start()
        {
            Instance = this;
        }

        /// <summary>
        /// Trees stand only on the grass of the column's biome.
        /// </summary>
        public void Generate(int x, int y, int z, ref Chunk chunk, Biome biome)
        {
            if (biome.treeType == TreeType.None || y < 1 || y >= ChunkManager.Instance.chunkHeight || chunk.GetBlockType(x, y - 1, z) != biome.grassBlock)
                return;
            Generate(x, y, z, chunk, biome.treeType);
        }

        public void Generate(int x, int y, int z, Chunk chunk, TreeType treeType)
        {
            BlockType trunk = trunkBlocks[(int)treeType];
            BlockType leaves = leafBlocks[(int)treeType];
            int height = minHeight + GameData.threadedRandom.Next(maxHeight - minHeight);
            if (leaves != BlockType.None)
            {
                // Leaves: a wider layer under the top, a narrower one at and above it.
                for (int ly = height - 2; ly <= height; ly++)
                {
                    int radius = ly < height - 1 ? 2 : 1;
                    for (int lx = -radius; lx <= radius; lx++)
                        for (int lz = -radius; lz <= radius; lz++)
                            chunk.SetBlock(x + lx, y + ly, z + lz, leaves, true, true, false);
                }
            }
            for (int ty = 0; ty < height; ty++)
                chunk.SetBlock(x, y + ty, z, trunk, true, true);
        }
    }

    /// <summary>
    /// Saplings grow into trees after growTime.
    /// </summary>
    public class TreeManager : MonoBehaviour
    {
        public static TreeManager Instance;

        public float growTime = 30;
        public TreeType saplingTree = TreeType.Oak;

        void Start()
        {
            Instance = this;
        }

        /// <summary>
        /// After the growing time, a sapling still standing becomes a tree.
        /// </summary>
        public IEnumerator Grow(BlockInfo blockInfo)
        {
            yield return new WaitForSeconds(growTime);
            if (blockInfo.chunk == null || blockInfo.GetBlockType() != BlockType.Sapling)
                yield break;
            blockInfo.chunk.SetBlock(blockInfo.index.X, blockInfo.index.Y, blockInfo.index.Z, BlockType.Air, true);
            TreeGenerator.Instance.Generate(blockInfo.index.X, blockInfo.index.Y, blockInfo.index.Z, blockInfo.chunk, saplingTree);
            blockInfo.chunk.needsSaved = true;
            blockInfo.chunk.RebuildMeshInstantly();
        }
    }

    /// <summary>
    /// A herd: an object under its chunk with its member animals under it.
    /// </summary>
    public class Herd : MonoBehaviour
    {
        public AnimalTypes animalType;
        public System.Collections.Generic.List<GameObject> members = new System.Collections.Generic.List<GameObject>();
    }

    public class HerdManager : MonoBehaviour
    {
        public static HerdManager Instance;

        /// <summary>
        /// Indexed by AnimalTypes; a missing prefab gives a plain object.
        /// </summary>
        public GameObject[] animalPrefabs;

        void Start()
        {
            Instance = this;
        }

        public Herd Generate(int x, int y, int z, Chunk chunk, AnimalTypes animal, int count)
        {
            GameObject herdObject = new GameObject("Herd " + animal);
            herdObject.transform.SetParent(chunk.transform, false);
            herdObject.transform.localPosition = new Vector3(x, y, z);
            Herd herd = herdObject.AddComponent<Herd>();
            herd.animalType = animal;
            for (int i = 0; i < count; i++)
            {
                GameObject prefab = animalPrefabs != null && (int)animal < animalPrefabs.Length ? animalPrefabs[(int)animal] : null;
                GameObject member = prefab != null ? Instantiate(prefab) : new GameObject(animal.ToString());
                member.transform.SetParent(herdObject.transform, false);
                member.transform.localPosition = new Vector3(i % 2, 0, i / 2);
                herd.members.Add(member);
            }
            chunk.herds.Add(herd);
            return herd;
        }
    }
}
