using UnityEngine;

namespace Braroria
{
    public class GameData : MonoBehaviour
    {
        public static GameData Instance;
        public static System.Random threadedRandom = new System.Random();

        public int worldSeed;
        public int saveFileNumber;

        void Awake()
        {
            Instance = this;
        }

        /// <summary>
        /// Seeds the shared random from a position, a salt and the world seed, so the same
        /// place always draws the same numbers.
        /// </summary>
        public static void ChangeRandomSeed(int x, int y, int z, int salt)
        {
            int seed = salt;
            seed = seed * 31 + x;
            seed = seed * 31 + y;
            seed = seed * 31 + z;
            seed = seed * 31 + Instance.worldSeed;
            threadedRandom = new System.Random(seed);
        }
    }

    public class WorldSettings : MonoBehaviour
    {
        public static WorldSettings Instance;

        public int seaLevel = 24;
        public int maxTerrainHeight = 24;
        public int totalWorldHeight = 64;
        public int groundLevelChunkY = 0;
        public int maxBedrockLevel = 3;

        void Awake()
        {
            Instance = this;
        }
    }
}
