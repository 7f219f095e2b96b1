/*
 * Holds the block definitions, indexed by BlockType, and publishes itself as the static Instance
 * in Start, where it also initialises structure and terrain generation.
 */
using UnityEngine;

namespace Braroria {

    public class BlockDatabase : MonoBehaviour {

        // variables
        public static BlockDatabase Instance;

        // arrays
        [SerializeField]
        public Block[] blocks;
        [SerializeField]
        public CustomMeshData[] customMeshData;
        public BlockSubType[] blockSubTypes;

        // functions
        void Start() {
            Instance = this;
            StructureData.Initialise();
            Generators.TerrainGenerator.Initialise();
        }

        public Block GetBlock(BlockType blockType) {
            // An out-of-range type makes the array access throw; the error is logged and the first
            // entry is returned instead.
            try {
                return blocks[(int)blockType];
            } catch (System.Exception) {
                Debug.LogError("Invalid block type: " + blockType);
                return blocks[0];
            }
        }
    }

}
