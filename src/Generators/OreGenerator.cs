/*
 * Serializable per-ore settings plus a random-walk vein placer: Decorator.GenerateOre picks
 * heights and start tiles, and Generate walks patchSize steps from there, turning only
 * replacementBlock into ore.
 */
using UnityEngine;
using ZalmeRa;

namespace Braroria.Generators
{
    [System.Serializable]
    public class OreGenerator
    {
        public BlockType ore;
        public BlockType replacementBlock = BlockType.Stone;
        public int amountToGenerate;
        public float patchSize;
        public int minSpawnHeight;
        public int maxSpawnHeight;
        public bool Generate(Chunk chunk, int inputX, int inputY, int inputZ)
        {
            float angle = GameData.threadedRandom.NextFloat() * Mathf.PI * 2f;
            float currentX = inputX;
            float currentY = inputY;
            float currentZ = inputZ;
            float angleChange = 0.0f;
            // Each step moves one unit horizontally along angle, drifts y by cos(angle / 2), and
            // adds a halved turn plus a random kick, so veins curve instead of zigzagging.
            for (int step = 0; step < patchSize; ++step)
            {
                currentX += Mathf.Sin(angle);
                currentY += Mathf.Cos(angle / 2f);
                currentZ += Mathf.Cos(angle);
                angle += angleChange;
                angleChange *= 0.5f;
                angleChange += (GameData.threadedRandom.NextFloat() - GameData.threadedRandom.NextFloat()) * GameData.threadedRandom.NextFloat() * Mathf.PI;
                // Casts truncate toward zero.
                int x = (int)currentX;
                int y = (int)currentY;
                int z = (int)currentZ;
                if (chunk.GetBlock(x, y, z).type == replacementBlock)
                    chunk.SetBlock(x, y, z, ore);
            }
            return true;
        }
    }
}
