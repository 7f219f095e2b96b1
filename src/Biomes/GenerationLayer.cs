/*
 * Base class for a chain of map layers. Each layer fills an int grid for an area, usually by
 * asking its parent for data and transforming it. Randomness is deterministic: a per-layer base
 * seed is mixed with the world seed and then with a cell's coordinates, so the same cell always
 * draws the same numbers. SetWorldGenerationSeed must run on the chain before GetData, and
 * SetChunkSeed must run for a cell before NextInt draws for it.
 */
namespace Braroria.Biomes {
	public abstract class GenerationLayer {
		private const long SeedMutiplication = 7809854195907890300L;
		private const long SeedAddition = 2911695393275280293L;
		
		/// <summary>
		/// Derived once from the constructor seed, so layers built with different seed adjustments
		/// get different streams.
		/// </summary>
		protected long baseSeed;
		private long worldGenSeed;
		/// <summary>
		/// Every NextInt call advances this value, so the order of draws for a cell changes the
		/// numbers drawn.
		/// </summary>
		private long chunkSeed;
		protected GenerationLayer parent;
		/// <summary>
		/// Static, so every layer shares it. It is added to coordinates in SetChunkSeed, and the
		/// zoom layers add it to their parent coordinates.
		/// </summary>
		public static int offsetX = 0;
		public static int offsetZ;

		public GenerationLayer(long seed) {
			this.baseSeed = seed;
			this.baseSeed *= this.baseSeed * 6364136223846793005L + 1442695040888963407L;
			this.baseSeed += seed;
			this.baseSeed *= this.baseSeed * 6364136223846793005L + 1442695040888963407L;
			this.baseSeed += seed;
			this.baseSeed *= this.baseSeed * 6364136223846793005L + 1442695040888963407L;
			this.baseSeed += seed;
		}

		/// <summary>
		/// Seeds the parent first, then mixes the world seed with this layer's baseSeed three
		/// times. The result depends only on seed and baseSeed, so repeating the call gives the
		/// same state.
		/// </summary>
		public virtual void SetWorldGenerationSeed(long seed) {
			this.worldGenSeed = seed;
			if (this.parent != null) {
				this.parent.SetWorldGenerationSeed(seed);
			}
			this.worldGenSeed *= this.worldGenSeed * SeedMutiplication + SeedAddition;
			this.worldGenSeed += this.baseSeed;
			this.worldGenSeed *= this.worldGenSeed * SeedMutiplication + SeedAddition;
			this.worldGenSeed += this.baseSeed;
			this.worldGenSeed *= this.worldGenSeed * SeedMutiplication + SeedAddition;
			this.worldGenSeed += this.baseSeed;
		}

		/// <summary>
		/// Mixes the world-seeded state with x and then z, twice each, with the static offsets
		/// added. This discards any earlier draws, so the same coordinates always start the same
		/// sequence.
		/// </summary>
		public void SetChunkSeed(long x, long z) {
			this.chunkSeed = this.worldGenSeed;
			this.chunkSeed *= this.chunkSeed * SeedMutiplication + SeedAddition;
			this.chunkSeed += x + GenerationLayer.offsetX;
			this.chunkSeed *= this.chunkSeed * SeedMutiplication + SeedAddition;
			this.chunkSeed += z + GenerationLayer.offsetZ;
			this.chunkSeed *= this.chunkSeed * SeedMutiplication + SeedAddition;
			this.chunkSeed += x + GenerationLayer.offsetX;
			this.chunkSeed *= this.chunkSeed * SeedMutiplication + SeedAddition;
			this.chunkSeed += z + GenerationLayer.offsetZ;
		}

		/// <summary>
		/// Uses the state's bits from 24 upward. C#'s % keeps the dividend's sign, so a negative
		/// remainder is shifted into 0 to maxValue − 1. maxValue must be positive, because 0 throws
		/// DivideByZeroException.
		/// </summary>
		public int NextInt(int maxValue) {
			int result = (int) ((this.chunkSeed >> 24) % maxValue);

			if (result < 0) {
				result += maxValue;
			}

			this.chunkSeed *= this.chunkSeed * SeedMutiplication + SeedAddition;
			this.chunkSeed += this.worldGenSeed;
			return result;
		}

		protected int SelectRandom(int value, int value2) {
			return this.NextInt(2) == 0 ? value : value2;
		}

		protected int SelectRandom(int value, int value2, int value3, int value4) {
			int index = this.NextInt(4);
			if (index == 0) {
				return value;
			}
			if (index == 1) {
				return value2;
			}
			if (index == 2) {
				return value3;
			}
			return value4;
		}

		/// <summary>
		/// Returns a value held by at least two of the four. When two different values each appear
		/// twice, as in (5, 5, 7, 7), or all four differ, it picks one at random.
		/// </summary>
		protected virtual int SelectModeOrRandom(int x, int x2, int x3, int x4) {
			return x2 == x3 && x3 == x4 ? x2 : (x == x2 && x == x3 ? x : (x == x2 && x == x4 ? x : (x == x3 && x == x4 ? x : (x == x2 && x3 != x4 ? x : (x == x3 && x2 != x4 ? x
					: (x == x4 && x2 != x3 ? x : (x2 == x3 && x != x4 ? x2 : (x2 == x4 && x != x3 ? x2 : (x3 == x4 && x != x2 ? x3 : this.SelectRandom(x, x2, x3, x4))))))))));
		}

		/// <summary>
		/// Every layer here fills areaWidth × areaLength values, indexed x + y × areaWidth.
		/// </summary>
		public abstract int[] GetData(int areaX, int areaY, int areaWidth, int areaLength);
	}
}
