/*
 * Breaks up open sea. A 0 cell whose four orthogonal neighbours are also 0 becomes 1 with a
 * one-in-two chance, and every other cell is copied through. The parent is queried with a one-cell
 * border so that edge cells have neighbours.
 */
namespace Braroria.Biomes {
	public class RemoveOceanExcessGenerationLayer : GenerationLayer {
		
		public RemoveOceanExcessGenerationLayer(long seed, GenerationLayer parent) : base(seed) {
			this.parent = parent;
		}
		
		public override int[] GetData(int areaX, int areaY, int areaWidth, int areaHeight) {
			 int newAreaWidth = areaWidth + 2;
			 int[] input = this.parent.GetData(areaX - 1, areaY - 1, newAreaWidth, areaHeight + 2);
			 
			 int[] output = IntCache.GetCachedArray(areaWidth * areaHeight);
			
			for (int y = 0; y < areaHeight; y++) {
				for (int x = 0; x < areaWidth; x++) {
					 int surround1 = input[x + 1 + (y + 0) * newAreaWidth];
					 int surround2 = input[x + 2 + (y + 1) * newAreaWidth];
					 int surround3 = input[x + 0 + (y + 1) * newAreaWidth];
					 int surround4 = input[x + 1 + (y + 2) * newAreaWidth];
					 int value = input[x + 1 + (y + 1) * newAreaWidth];
					// Written first so the unchanged value is the default; the branch below only
					// overwrites it.
					output[x + y * areaWidth] = value;
					 // Seeded for every cell, although only surrounded ocean cells draw a number.
					 SetChunkSeed(x + areaX, y + areaY);
					
					if (value == 0 && surround1 == 0 && surround2 == 0 && surround3 == 0 && surround4 == 0) {
						if (NextInt(2) == 0) {
							output[x + y * areaWidth] = 1;
						}
					}
				}
			}
			
			return output;
		}
	}
}
