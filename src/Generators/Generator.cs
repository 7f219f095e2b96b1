/*
 * Base for chunk carvers: Generate reseeds from the chunk's indices, derives a new shared
 * System.Random from the X and Z indices and the world seed, then calls the overridable
 * RecursiveGenerate, which does nothing here.
 */
using System;
using ZalmeRa;

namespace Braroria.Generators
{
    public class Generator
    {
        private const int GeneratorSeed = 65265811;
        protected int range;

        public Generator()
        {
        }

        /// <summary>
        /// Call function for generation
        /// </summary>
        /// <param name="chunk">Chunk to be filled</param>
        public void Generate(Chunk chunk)
        {
            GameData.ChangeRandomSeed(chunk.indexX, chunk.indexY, chunk.indexZ, GeneratorSeed);
            long xMagic = GameData.threadedRandom.NextLong();
            long zMagic = GameData.threadedRandom.NextLong();
            long x = chunk.indexX * xMagic;
            long z = chunk.indexZ * zMagic;
            // Replaces the shared stream object, so later code reading threadedRandom uses this
            // one until it is reseeded.
            GameData.threadedRandom = new System.Random((int)(x ^ z ^ GameData.Instance.worldSeed));
            RecursiveGenerate(chunk);
        }

        protected virtual void RecursiveGenerate(Chunk chunk)
        {

        }

        protected virtual void CalculateRange()
        {

        }
    }
}
