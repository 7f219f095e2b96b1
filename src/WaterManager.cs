/*
 * Keeps one water height per world column in a dictionary keyed by the column's hash with Y
 * zeroed. The data is loaded from a per-save file at start and written back on quit. Start also
 * builds the shared Water.waterTimer from spawnNewWaterTime.
 */
using System.Collections.Generic;
using System.IO;

using UnityEngine;

namespace Braroria
{
    public class WaterManager : MonoBehaviour
    {
		// --- BEHAVIOUR --- //

        public static WaterManager Instance;

		public float spawnNewWaterTime; // changing water level 

		private Dictionary<long, double> waterData = new Dictionary<long, double>(100);

        private void Start()
        {
            Instance = this;

			LoadWaterData();

			Water.waterTimer = new WaitForSeconds(spawnNewWaterTime);
        }

		public void SetWaterHeight(BlockInfo blockInfo, double height, bool addNewOnly)
		{
			Index index = blockInfo.worldIndex;
			// Zeroing Y makes all blocks in a column share one entry.
			index.Y = 0;

			if (waterData.ContainsKey(index.HashIndex))
			{
				// With addNewOnly an existing entry is left alone; otherwise only a greater height
				// replaces it. For example, a stored 0.5 stays when 0.3 is set and becomes 0.8
				// when 0.8 is set.
				if (!addNewOnly)
				{
					double storedHeight;
					waterData.TryGetValue(index.HashIndex, out storedHeight);
					
					if (storedHeight < height)
					{
						waterData[index.HashIndex] = height;
					}
				}
			}
			else
			{
				waterData.Add(index.HashIndex, height);
			}
		}

		public double GetWaterHeight(int x, int z)
		{
			Index index = new Index(x, 0, z);
			
			if (waterData.ContainsKey(index.HashIndex))
			{
				return waterData[index.HashIndex];
			}
			
			// Columns with no entry read as height 0.
			return 0;
		}


		// --- SAVING AND LOADING SYSTEM --- //

		private void OnApplicationQuit()
		{
            List<byte> fileData = new List<byte>();
			foreach (KeyValuePair<long, double> entry in waterData)
			{
                int lowBits;
				int highBits;

                Saving.SplitLong(entry.Key, out lowBits, out highBits);

                RegionData.AddIntToByteList(lowBits, fileData);
                RegionData.AddIntToByteList(highBits, fileData);

                // Each record is 16 bytes: the key's low and high ints, then the height times
                // 10000 truncated to a long and split the same way. So 1.23456 is saved as 12345
                // and loads back as 1.2345.
                Saving.SplitLong((long)(entry.Value * 10000), out lowBits, out highBits);

                RegionData.AddIntToByteList(lowBits, fileData);
                RegionData.AddIntToByteList(highBits, fileData);
            }

            File.Delete(GetPath());
			File.WriteAllBytes(GetPath(), fileData.ToArray());
		}

		private void LoadWaterData()
		{
			if (File.Exists(GetPath()))
			{
				byte[] fileData = File.ReadAllBytes(GetPath());

				int intSize = sizeof(int);

				int dataPointer = 0;

				while (dataPointer < fileData.Length)
				{
					int lowBits = System.BitConverter.ToInt32(fileData, dataPointer);
					dataPointer += intSize;
					int highBits = System.BitConverter.ToInt32(fileData, dataPointer);
					dataPointer += intSize;
					
					long position = GetLong(lowBits, highBits);

					lowBits = System.BitConverter.ToInt32(fileData, dataPointer);
					dataPointer += intSize;
					highBits = System.BitConverter.ToInt32(fileData, dataPointer);
					dataPointer += intSize;

					long height = GetLong(lowBits, highBits);

					waterData.Add(position, height / 10000.0);
				}
			}	
		}

		private long GetLong(int lowBits, int highBits)
		{
			ulong result = (uint)highBits;

			result = result << sizeof(int) * 8;

			// Casting low to uint before the OR keeps its sign bits out of the high half: low -1
			// with high 0 gives 4294967295, not -1.
			result |= (uint)lowBits;

			return (long)result;
		}

		private string path;

		private string GetPath()
		{
			// The path is built once, using the saveFileNumber current at the first call.
			if (path == null || path.Length == 0)
			{
				path = Application.persistentDataPath + "/world" + GameData.Instance.saveFileNumber + "/WaterData.lcd";
			}

			return path;
		}
	}
}
