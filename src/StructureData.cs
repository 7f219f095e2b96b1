/*
 * Loads structure data from binary TextAssets under Resources/Structures, caches it by Structures
 * value, and stamps a cached structure into a chunk at an offset. ReadStructureData turns a file
 * into the same int layout that chunk saves use (five header ints, block pairs, direction pairs),
 * so SaveLoadChunks.LoadStructure can also feed it to the normal loader. Initialise has to run
 * before PlaceStructure, which reads the cached arrays.
 */
using UnityEngine;
using System;

namespace Braroria
{
    public static class StructureData
    {
        private static int[] floorLengths;
        private static int[][] structureBlockData;
        private static int[][] structureDirectionData;

        public static void Initialise()
        {
            // Four slots indexed by Structures value. Slot 0 is never read from a file, so the
            // loop starts at 1 and that slot stays null.
            floorLengths = new int[4];
            structureBlockData = new int[4][];
            structureDirectionData = new int[4][];
            for (int structure = 1; structure < structureBlockData.Length; structure++)
            {
                ReadStructureData((Structures)structure, structure);
            }
        }

        public static void PlaceStructure(Structures structure, Chunk chunk, Index position)
        {
            int structureIndex = (int)structure;
            // The slot is null for value 0 and for any structure whose file was not found.
            if (structureBlockData[structureIndex] != null)
            {
                LoadWithOffset(structureIndex, position, ref chunk);
            }
            else
            {
                Debug.LogError("Missing structure data for: " + structure);
                return;
            }
        }

        private static void ReadStructureData(Structures structure, int structureIndex)
        {
            CachedList<int> blockData = new CachedList<int>();
            int floorLength = 0;

            ReadStructureData(structure, ref blockData, ref floorLength);
            // A missing file leaves the structure's data null, which PlaceStructure reports.
            if (blockData.Count == 0)
                return;

            structureBlockData[structureIndex] = blockData.ToArray();
            // Direction pairs start at blockData[3] + 5, just past the header and the block ints.
            structureDirectionData[structureIndex] = blockData.ToArray(blockData[3] + 5);
            floorLengths[structureIndex] = floorLength;
        }

        public static void ReadStructureData(Structures structure, ref CachedList<int> blockData, ref int floorLength)
        {
            //load the block data
            string loadPath = "Structures/" + structure.ToString();
            TextAsset blockFile = Resources.Load(loadPath) as TextAsset;
            if (blockFile == null)
            {
                Debug.LogError("no structure data to load!");
                return;
            }

            // The file holds three 4-byte ints (floor length, block int count, direction int
            // count), then the block ints, then the direction ints, read by BitConverter in
            // machine byte order. With a block count of 6, block ints occupy bytes 12 to 35 and
            // direction ints start at byte 36.
            byte[] contents = blockFile.bytes;
            int IntWidth = 4;
            floorLength = System.BitConverter.ToInt32(contents, 0);
            int blockInstructions = System.BitConverter.ToInt32(contents, IntWidth);
            int directionInstructions = System.BitConverter.ToInt32(contents, IntWidth * 2);
            int index = IntWidth * 3;

            // A list that is not null is appended to, not cleared, so the header only lands at
            // index 0 when the caller passes an empty list.
            if (blockData == null)
            {
                blockData = new CachedList<int>();
            }
            // Slots 0 to 2 stay zero because a structure has no chunk index. Only the two count
            // slots are set.
            for (int i = 0; i < 5; i++)
            {
                blockData.Add(0);
            }
            blockData[3] = blockInstructions;
            blockData[4] = directionInstructions;

            for (int i = 0; i < blockInstructions; i++)
            {
                //block type
                blockData.Add(System.BitConverter.ToInt32(contents, index));
                index += IntWidth;
            }


            for (int i = 0; i < directionInstructions; i++)
            {
                blockData.Add(System.BitConverter.ToInt32(contents, index));
                index += IntWidth;
            }

        }

        /// <summary>
        /// Given an index and offset will load an existing structure and run it through the normal loading process
        /// </summary>
        private static void LoadWithOffset(int structureIndex, Index offset, ref Chunk chunk)
        {
            // Half the floor length, rounded down: 8 gives 4 and 7 gives 3. It is passed to both
            // chunk setters.
            int floorOffset = floorLengths[structureIndex] / 2;
            int position = 0;
            for (int i = 5; i < structureBlockData[structureIndex][3] + 5; i += 2)
            {
                int amount = structureBlockData[structureIndex][i];
                int blockType = structureBlockData[structureIndex][i + 1];
                // Types below 2 only advance the position, so this loop leaves those cells of the
                // chunk untouched.
                if (blockType < 2)
                {
                    position += amount;
                    continue;
                }

                for (int j = 0; j < amount; j++)
                {
                    chunk.SetBlockForStructure(position, offset, floorOffset, (BlockType)blockType);
                    position++;
                }
            }

            position = 0;
            // The position restarts at 0 for the direction pass, which reads the whole cached
            // direction array in pairs from its start.
            for (int i = 0; i < structureDirectionData[structureIndex].Length; i += 2)
            {
                int amount = structureDirectionData[structureIndex][i];
                int directionType = structureDirectionData[structureIndex][i + 1];
                if(directionType < 2)
                {
                    position += amount;
                    continue;
                }

                for (int j = 0; j < amount; j++)
                {
                    chunk.SetDirectionForStructure(position, offset, (Direction)directionType, floorOffset);
                    position++;
                }
            }
        }
    }
}
