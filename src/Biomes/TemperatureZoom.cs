/*
 * Doubles the resolution of a temperature map. Each parent cell becomes a 2×2 block: the corner
 * keeps the parent value, the two edge cells blend it with the neighbour below or to the right,
 * and the diagonal cell takes the majority of four parents. Blending averages two temperatures,
 * but beside a 0 cell it usually copies the nonzero side. The doubled grid is built with a spare
 * row and column, then cropped to the requested area.
 */
using System;

namespace Braroria.Biomes {
	public class TemperatureZoom : GenerationLayer {

		public TemperatureZoom(long seed, GenerationLayer parent) : base(seed) {
            this.parent = parent;
        }

		public override int[] GetData(int areaX, int areaZ, int areaWidth, int areaHeight) {
			// Arithmetic shift rounds down, so -3 maps to parent -2 and negative areas still line
			// up with their parents.
			int parentX = areaX >> 1;
			 int parentZ = areaZ >> 1;
			 // Half the size plus 2 covers an odd start cell and the right-hand neighbour used for
			 // blending.
			 int parentWidth = (areaWidth >> 1) + 2;
			 int parentHeight = (areaHeight >> 1) + 2;
			 int[] input = this.parent.GetData(parentX, parentZ, parentWidth, parentHeight);
			
			parentX += GenerationLayer.offsetX;
			parentZ += GenerationLayer.offsetZ;
			
			int changedAreaWidth = (parentWidth - 1) << 1;
			 int changedAreaHeight = (parentHeight - 1) << 1;
			 int[] temporaryData = IntCache.GetCachedArray(changedAreaWidth * changedAreaHeight);
			
			for (int y = 0; y < parentHeight - 1; y++) {
				int startIndex = (y << 1) * changedAreaWidth;
				for (int x = 0; x < parentWidth - 1; x++) {
					// The shift binds more loosely than +, so this seeds by (x + parentX) × 2,
					// where parentX already includes the static offset.
					SetChunkSeed(x + parentX << 1, y + parentZ << 1);
					int value = input[x + (y + 0) * parentWidth];
					int value2 = input[x + (y + 1) * parentWidth];
					int value3 = input[x + 1 + (y + 0) * parentWidth];
					 int value4 = input[x + 1 + (y + 1) * parentWidth];
					temporaryData[startIndex] = value;
					temporaryData[startIndex++ + changedAreaWidth] = SelectDifference(value, value2);
					temporaryData[startIndex] = SelectDifference(value, value3);
					temporaryData[startIndex++ + changedAreaWidth] = SelectModeOrRandom(value, value3, value2, value4);
				}
			}
			
			int[] output = IntCache.GetCachedArray(areaWidth * areaHeight);
			
			for (int y = 0; y < areaHeight; y++) {
				// areaX & 1 and areaZ & 1 skip one column or row when the area starts at an odd
				// coordinate. For example, areaX 5 gives parentX 2, a grid covering x 4–9, and a
				// copy starting at column 1.
				Array.Copy(temporaryData, (y + (areaZ & 1)) * changedAreaWidth + (areaX & 1), output, y * areaWidth, areaWidth);
			}
			
			return output;
		}
		
		public static GenerationLayer Magnify(long seedAdjustment, GenerationLayer parent, int zoomLevel) {
			for (int i = 0; i < zoomLevel; ++i) {
				parent = new TemperatureZoom(seedAdjustment + i, parent);
			}
			return parent;
		}
		
		private int SelectDifference(int a, int b) {
			if(a == 0) {
				// With one side at 0, one draw in 10 keeps 0; otherwise the nonzero value is used.
				return NextInt(10) == 0 ? 0 : b;
			} else if(b == 0) {
				return NextInt(10) == 0 ? 0 : a;
			}
			// Integer division rounds toward zero, so order matters: (10, 21) gives 15, but (21,
			// 10) gives 16.
			return a + (b - a) / 2;
		}
	}
}
