/*
 * Encodes a chunk as a flat list of ints, stores it in RegionData's dictionary of regions and
 * chunks, and decodes it back into the chunk. The list has five header ints (chunk X, Y and Z,
 * then the number of block ints, then the number of direction ints). These are followed by
 * run-length (amount, type) pairs for blocks, then pairs for directions, then a herd count with
 * five ints per herd. Save builds the sections in that order in the shared saveData list. Load
 * copies a stored list into loadData, and LoadBlockData and LoadHerdData read it using the header
 * counts to find each section. Structures go through the same block reader.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace Braroria
{
    public class SaveLoadChunks : MonoBehaviour
    {
        public static SaveLoadChunks Instance;
        /// <summary>
        /// Header slot holding the number of ints, not pairs, in the block section.
        /// </summary>
        private const int InstructionCount = 3;
        /// <summary>
        /// Header slot holding the number of ints in the direction section.
        /// </summary>
        private const int DirectionCount = 4;
        /// <summary>
        /// Index of the first block pair, right after the five header ints.
        /// </summary>
        private const int StartingIndex = 5;
        [HideInInspector]
        public CachedList<int> loadData = new CachedList<int>();

        [HideInInspector]
        public CachedList<int> saveData = new CachedList<int>();

        void Start()
        {
            Instance = this;
        }

        public bool DataExists(Index index)
        {
            // Checks the Saving store with the index's string form as key, which is a different
            // store from the RegionData dictionary that Load reads.
            return Saving.HasKey(index.ToString());
        }


        public bool LoadBlockData(ref Chunk chunk, bool ignoreHerds)
        {
        	// Declared outside the try so the catch can report the position where reading failed.
        	int index = 0;
            try
            {
                int position = 0;
                int blockInstructions = loadData[InstructionCount];
                index = StartingIndex;
                // Steps one pair at a time, but the bound is a count of ints. A block count of 4
                // reads pairs at indices 5 and 7.
                for ( ; index < blockInstructions + StartingIndex; index += 2)
                {

                    int amount = loadData[index];
                    int blockType = loadData[index + 1];
                    // Runs of type 0 place nothing and only move the position forward, so those
                    // cells keep whatever the chunk already holds.
                    if (blockType == 0)
                    {
                        position += amount;
                        continue;
                    }

                    for (int j = 0; j < amount; j++)
                    {
                        chunk.SetBlockSimple(position, (BlockType)blockType, true);
                        position++;
                    }
                }

                int directionPosition = 0;
                // Direction pairs begin right after the block ints, whatever index the block loop
                // stopped at.
                index = blockInstructions + StartingIndex;
                for (; index < blockInstructions + StartingIndex + loadData[DirectionCount]; index += 2)
                {
                    int amount = loadData[index];
                    int directionType = loadData[index + 1];
                    // As with blocks, a direction of 0 only skips cells.
                    if(directionType == 0)
                    {
                        directionPosition += amount;
                        continue;
                    }

                    for (int j = 0; j < amount; j++)
                    {
                        chunk.blockDirections[directionPosition] = (Direction)directionType;
                        directionPosition++;
                    }
                }
                // Structure data built by StructureData.ReadStructureData has no herd section, so
                // LoadStructure passes true to skip it.
                if (!ignoreHerds)
                {
                    LoadHerdData(chunk);
                }
            }
            catch(Exception E)
            {
                // The pair at the failing index is printed only when both of its ints exist, so
                // building the message cannot itself index past the list.
                if (loadData.Count > index + 1)
                {
                    Debug.LogError("Corrupt chunk data for chunk: " + chunk.chunkIndex.ToString() + " Length: " + loadData.Count + " Data Length: " + chunk.blocks.Length + "\n Index: " + index + " " + loadData[index] + ", " + loadData[index+1]);
                }
                else
                {
                    Debug.LogError("Corrupt chunk data for chunk: " + chunk.chunkIndex.ToString() + " Length: " + loadData.Count + " Data Length: " + chunk.blocks.Length + "\n Index: " + index);
                }
                Debug.LogError(E.Message + E.StackTrace);
                return false;
            }

            return true;
        }



        /// <summary>
        /// Returns false when either the region or the chunk has no stored entry. Otherwise the
        /// stored ints are copied into loadData before decoding, and the method returns true.
        /// </summary>
        public bool Load(Chunk chunk)
        {
            try
            {
                if(!RegionData.Instance.chunkData.ContainsKey(chunk.regionIndex.HashIndex))
                {
                    return false;
                }
                if (RegionData.Instance.chunkData[chunk.regionIndex.HashIndex].ContainsKey(chunk.chunkIndex.HashIndex))
                {
                    loadData.Clear();
                    loadData.AddRange(RegionData.Instance.chunkData[chunk.regionIndex.HashIndex][chunk.chunkIndex.HashIndex]);
                    LoadBlockData(ref chunk, false);
                    return true;
                }

                return false;
            }
            catch(Exception E)
            {
                Debug.LogError(E.Message + E.StackTrace);
                return false;
            }
        }


        /// <summary>
        /// Loads the given structure into the chunk through the normal loading process and returns its floor length
        /// </summary>
        public int LoadStructure(ref Chunk chunk, Structures structure)
        {
            int floorLength = 0;
            // A fresh list is needed because ReadStructureData appends to whatever list it gets,
            // and the header must land at index 0.
            loadData = new CachedList<int>();
            StructureData.ReadStructureData(structure, ref loadData, ref floorLength);
            LoadBlockData(ref chunk, true);
            return floorLength;
        }

        private void SaveBlockData(Chunk chunk)
        {
            // The header occupies indices 0 to 4. The two count slots start as the zeros added
            // below and are filled in once each section's length is known.
            saveData.Clear();
            saveData.Add(chunk.chunkIndex.X);
            saveData.Add(chunk.chunkIndex.Y);
            saveData.Add(chunk.chunkIndex.Z);
            saveData.Add(0);
            saveData.Add(0);

            int loops = chunk.blocks.Length;

            ushort numberOfInstances = 0;
            ushort previousType = 0;
            // Run-length encoding. For types 0, 0, 3, the first two cells grow one run to 2, the
            // change at cell 2 writes (2, 0), and the last cell writes (1, 3). That gives four
            // ints after the header.
            for (int i = 0; i < loops; i++)
            {
                ushort currentType = (ushort)chunk.GetBlockTypeSimple(i);
                if (currentType != previousType)
                {
                    if (i != 0)
                    {
                        saveData.Add(numberOfInstances);
                        saveData.Add(previousType);
                    }
                    numberOfInstances = 1;
                    previousType = currentType;
                }
                else
                {
                    numberOfInstances++;
                }

                // The last run never meets a type change, so it is written when the final cell is
                // reached.
                if (i == loops - 1)
                {
                    saveData.Add(numberOfInstances);
                    saveData.Add(previousType);
                }
            }
            // Everything after the header is block data at this point. In the example above, a
            // 9-int list stores 4.
            saveData[InstructionCount] = saveData.Count - StartingIndex;
        }
        private void SaveDirectionData(Chunk chunk)
        {
            int loops = chunk.blockDirections.Length;

            ushort numberOfInstances = 0;
            ushort previousType = 0;
            for (int i = 0; i < loops; i++)
            {
                ushort currentType = (ushort)chunk.blockDirections[i];
                if (currentType != previousType)
                {
                    if (i != 0)
                    {
                        saveData.Add(numberOfInstances);
                        saveData.Add(previousType);
                    }
                    numberOfInstances = 1;
                    previousType = currentType;
                }
                else
                {
                    numberOfInstances++;
                }

                if (i == loops - 1)
                {
                    saveData.Add(numberOfInstances);
                    saveData.Add(previousType);
                }
            }
            // Direction ints are whatever follows the header and the block ints. For example, a
            // 15-int list with 4 block ints stores 6.
            saveData[DirectionCount] = saveData.Count - saveData[InstructionCount] - StartingIndex;
        }
        private void SaveHerdData(Chunk chunk)
        {
            //first save the number of herds
            int herdCount = chunk.herds.Count;
            // Null or empty herds are left out of the count, so it matches the number of five-int
            // records written below.
            for(int i = 0; i < chunk.herds.Count; i++)
            {
                if(chunk.herds[i] == null || chunk.herds[i].members.Count == 0)
                {
                    herdCount--;
                }
            }


            saveData.Add(herdCount);

            //we want to store the animal, the number of animals in the herd and its position
            for (int i = 0; i < chunk.herds.Count; i++)
            {
                if (chunk.herds[i] == null || chunk.herds[i].members.Count == 0)
                {
                    continue;
                }
                saveData.Add((int)chunk.herds[i].animalType);
                saveData.Add(chunk.herds[i].members.Count);

                // Each herd becomes five ints: animal type, member count, and the X, Y and Z of
                // its local position. LoadHerdData reads the same order.
                Index position = new Index(chunk.herds[i].transform.localPosition);
                saveData.Add(position.X);
                saveData.Add(position.Y);
                saveData.Add(position.Z);
            }
        }
        private void LoadHerdData(Chunk chunk)
        {
            // The herd section starts after the header and both pair sections. With counts 4 and
            // 6, the herd count is at index 15.
            int index = loadData[InstructionCount] + loadData[DirectionCount] + StartingIndex;

            int numberOfHerds = loadData[index];
            // Reads numberOfHerds records of five ints each, starting just after the count.
            for(int i = index + 1; i < index + 1 + (numberOfHerds * 5); i += 5)
            {
                AnimalTypes animal = (AnimalTypes)loadData[i];
                int numberOfAnimals = loadData[i+1];
                Index position = new Index(loadData[i + 2], loadData[i + 3], loadData[i + 4]);
                HerdManager.Instance.Generate(position.X, position.Y, position.Z, chunk, animal, numberOfAnimals);
            }
        }
        void SaveCurrentData(Chunk chunk)
        {
            if(!RegionData.Instance.chunkData.ContainsKey(chunk.regionIndex.HashIndex))
            {
                RegionData.Instance.chunkData.Add(chunk.regionIndex.HashIndex, new Dictionary<long, CachedList<int>>());
            }

            // An existing entry's list is refilled in place. A new entry is added from
            // saveData.Clone() rather than saveData itself, because the next save clears and
            // refills saveData.
            if (RegionData.Instance.chunkData[chunk.regionIndex.HashIndex].ContainsKey(chunk.chunkIndex.HashIndex))
            {
                RegionData.Instance.chunkData[chunk.regionIndex.HashIndex][chunk.chunkIndex.HashIndex].Clear();
                RegionData.Instance.chunkData[chunk.regionIndex.HashIndex][chunk.chunkIndex.HashIndex].AddRange(saveData);
            }
            else
            {
                RegionData.Instance.chunkData[chunk.regionIndex.HashIndex].Add(chunk.chunkIndex.HashIndex, saveData.Clone());
            }
        }
        public void Save(Chunk chunk)
        {
            // The order matters. SaveBlockData clears saveData and writes the header,
            // SaveDirectionData needs the block count it stored, and herds are appended last. Only
            // then is the list stored and the chunk passed to ShowChunkNeedsSaved.
            SaveBlockData(chunk);
            SaveDirectionData(chunk);
            SaveHerdData(chunk);
            SaveCurrentData(chunk);
            RegionData.Instance.ShowChunkNeedsSaved(chunk.regionIndex, chunk.chunkIndex);
        }
    }
}
