/*
 * Keeps saved chunk data in memory as int lists grouped by region, and moves each region to and
 * from one binary file in the current world folder. Start loads every file whose name parses as
 * x_y_z. Other code then reads and edits chunkData, marks regions with ShowChunkNeedsSaved, and
 * calls SaveRegions to rewrite each marked region from memory. Both directions key regions by
 * Index.HashIndex and name files with Index.ToString, so a saved region comes back under the same
 * key.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Braroria
{
    /// <summary>
    /// Saved chunk data by region hash, then chunk hash. A region file holds, per chunk, its
    /// hash (low, high int), the int count, then the ints.
    /// </summary>
    public class RegionData : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Start, so it is not yet set while other scripts run their Awake.
        /// </summary>
        public static RegionData Instance;

        /// <summary>
        /// Maps region hash to chunk hash to that chunk's ints. SaveRegions writes a region's file
        /// only from this map, so a chunk absent here is absent from the rewritten file.
        /// </summary>
        public Dictionary<long, Dictionary<long, CachedList<int>>> chunkData = new Dictionary<long, Dictionary<long, CachedList<int>>>();
        Dictionary<long, Index> regionsToSave = new Dictionary<long, Index>();

        void Start()
        {
            Instance = this;
            Directory.CreateDirectory(Saving.WorldFolder());
            // Negative coordinates survive the split on '_', since '-' stays inside its part:
            // -1_0_3 gives -1, 0 and 3. Names that don't parse are skipped.
            foreach (string file in Directory.GetFiles(Saving.WorldFolder(), "*" + Saving.Extension))
            {
                string[] parts = Path.GetFileNameWithoutExtension(file).Split('_');
                int x, y, z;
                if (parts.Length == 3 && int.TryParse(parts[0], out x) && int.TryParse(parts[1], out y) && int.TryParse(parts[2], out z))
                    LoadRegion(new Index(x, y, z).HashIndex, File.ReadAllBytes(file));
            }
        }

        void LoadRegion(long regionHash, byte[] bytes)
        {
            Dictionary<long, CachedList<int>> region = new Dictionary<long, CachedList<int>>();
            int pointer = 0;
            // Each record is a 12-byte header followed by count ints. A trailing fragment under 12
            // bytes is ignored, while a count larger than the bytes left makes BitConverter throw.
            // A repeated chunk hash keeps the last record.
            while (pointer + 12 <= bytes.Length)
            {
                // Both halves are cast to uint so the low word does not sign-extend: low -1 with
                // high 0 gives 4294967295, not -1.
                long chunkHash = (long)(((ulong)(uint)System.BitConverter.ToInt32(bytes, pointer + 4) << 32) | (uint)System.BitConverter.ToInt32(bytes, pointer));
                int count = System.BitConverter.ToInt32(bytes, pointer + 8);
                pointer += 12;
                CachedList<int> data = new CachedList<int>();
                for (int i = 0; i < count; i++, pointer += 4)
                    data.Add(System.BitConverter.ToInt32(bytes, pointer));
                region[chunkHash] = data;
            }
            // Replaces any map already held for this region.
            chunkData[regionHash] = region;
        }

        public void ShowChunkNeedsSaved(Index regionIndex, Index chunkIndex)
        {
            // Marking a region twice keeps one entry, so its file is written once per SaveRegions.
            regionsToSave[regionIndex.HashIndex] = regionIndex;
        }

        /// <summary>
        /// Writes every marked region into the world folder.
        /// </summary>
        public void SaveRegions()
        {
            Directory.CreateDirectory(Saving.WorldFolder());
            foreach (KeyValuePair<long, Index> region in regionsToSave)
            {
                List<byte> bytes = new List<byte>();
                // A marked region must have an entry in chunkData, or this indexer throws
                // KeyNotFoundException.
                foreach (KeyValuePair<long, CachedList<int>> chunk in chunkData[region.Key])
                {
                    int low, high;
                    Saving.SplitLong(chunk.Key, out low, out high);
                    AddIntToByteList(low, bytes);
                    AddIntToByteList(high, bytes);
                    AddIntToByteList(chunk.Value.Count, bytes);
                    foreach (int value in chunk.Value)
                        AddIntToByteList(value, bytes);
                }
                // The Index's ToString gives the x_y_z name that Start parses back.
                File.WriteAllBytes(Path.Combine(Saving.WorldFolder(), region.Value + Saving.Extension), bytes.ToArray());
            }
            regionsToSave.Clear();
        }

        public static void AddIntToByteList(int value, List<byte> list)
        {
            // BitConverter uses the machine's byte order, the same order LoadRegion reads with.
            list.AddRange(System.BitConverter.GetBytes(value));
        }
    }

    public static class Saving
    {
        public const string Extension = ".region";

        public static string WorldFolder()
        {
            // One folder per save slot, e.g. slot 2 gives world2 under persistentDataPath;
            // GameData.Instance must exist before any call.
            return Path.Combine(Application.persistentDataPath, "world" + GameData.Instance.saveFileNumber);
        }

        /// <summary>
        /// Whether saved data exists under the key: a region file named by its index.
        /// </summary>
        public static bool HasKey(string key)
        {
            return File.Exists(Path.Combine(WorldFolder(), key + Extension));
        }

        /// <summary>
        /// The low and high ints of a long, the inverse of WaterManager.GetLong.
        /// </summary>
        public static void SplitLong(long value, out int lowBits, out int highBits)
        {
            // The low int is the bottom 32 bits reinterpreted, and the high int an arithmetic
            // shift: 0x0000000100000002 gives low 2 and high 1, and LoadRegion rebuilds the same
            // long from them.
            lowBits = (int)(value & 0xFFFFFFFFL);
            highBits = (int)(value >> 32);
        }
    }
}
