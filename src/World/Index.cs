/*
 * Holds a mutable integer position and gives it value equality, a packed 64-bit key and a string
 * form. Equals and GetHashCode both go through the coordinates, so two instances at one position
 * match as dictionary keys. RegionData uses HashIndex as a region key, and uses ToString's x_y_z
 * form as the file name that it later parses back.
 */
using UnityEngine;

namespace Braroria
{
    /// <summary>
    /// A block or chunk position. HashIndex packs the three values into one long, unique per
    /// position; ToString is the save key.
    /// </summary>
    public class Index
    {
        public int X;
        public int Y;
        public int Z;

        public Index(int x, int y, int z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        /// <summary>
        /// Mathf.RoundToInt sends halves to the even integer: 2.5 gives 2, 3.5 gives 4.
        /// </summary>
        public Index(Vector3 position)
            : this(Mathf.RoundToInt(position.x), Mathf.RoundToInt(position.y), Mathf.RoundToInt(position.z))
        {
        }

        public long HashIndex
        {
            // Each coordinate keeps its low 21 bits in its own field (X in bits 42-62, Y in 21-41,
            // Z in 0-20), so the result is never negative. Keys are distinct only for coordinates
            // in -1048576..1048575; X = -1 becomes 0x1FFFFF.
            get { return ((long)(X & 0x1FFFFF) << 42) | ((long)(Y & 0x1FFFFF) << 21) | (long)(Z & 0x1FFFFF); }
        }

        public Index Clone()
        {
            return new Index(X, Y, Z);
        }

        /// <summary>
        /// Changes the hash, so an instance already used as a dictionary or set key must not be
        /// modified.
        /// </summary>
        public void ModifyY(int amount)
        {
            Y += amount;
        }

        public Index GetAdjacentIndex(Direction direction)
        {
            switch (direction)
            {
                case Direction.Top: return new Index(X, Y + 1, Z);
                case Direction.Bottom: return new Index(X, Y - 1, Z);
                case Direction.Left: return new Index(X - 1, Y, Z);
                case Direction.Right: return new Index(X + 1, Y, Z);
                case Direction.Front: return new Index(X, Y, Z + 1);
                // Any direction other than the five above gives Z - 1.
                default: return new Index(X, Y, Z - 1);
            }
        }

        /// <summary>
        /// Wraps a world X and Z into 0..width-1, the position inside its chunk.
        /// </summary>
        public void NegativeClamp(int width)
        {
            // The second modulo undoes C#'s negative remainder: X = -1 with width 16 gives -1,
            // then 15, then 15, and X = 17 gives 1. Y is left unchanged, and a width of 0 throws
            // DivideByZeroException.
            X = ((X % width) + width) % width;
            Z = ((Z % width) + width) % width;
        }

        public Vector3 ToVector3()
        {
            return new Vector3(X, Y, Z);
        }

        public override bool Equals(object obj)
        {
            Index other = obj as Index;
            return other != null && other.X == X && other.Y == Y && other.Z == Z;
        }

        public override int GetHashCode()
        {
            // Equal positions share HashIndex, so equal instances hash alike, as Equals requires.
            return HashIndex.GetHashCode();
        }

        public override string ToString()
        {
            return X + "_" + Y + "_" + Z;
        }
    }
}
