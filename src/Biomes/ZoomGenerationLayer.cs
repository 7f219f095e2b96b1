/*
 * Doubles the resolution of any parent map. Each parent cell becomes a 2×2 block: the corner keeps
 * its value, the edge cells pick at random between it and the neighbour below or to the right, and
 * the diagonal cell takes the majority of the four parents. The doubled grid has a spare row and
 * column and is cropped so that odd start coordinates line up. Magnify stacks several layers with
 * consecutive seeds.
 */
using System;

namespace Braroria.Biomes {
	public class ZoomGenerationLayer : GenerationLayer {

		public ZoomGenerationLayer(long seed, GenerationLayer parent) : base(seed) {
			this.parent = parent;
		}

		public override int[] GetData(int areaX, int areaZ, int areaWidth, int areaLength) {
			int parentX = areaX >> 1;
			int parentZ = areaZ >> 1;
			// For example, areaWidth 4 gives parentWidth 4 and changedAreaWidth 6, enough for an
			// odd offset plus the blending neighbour.
			int parentWidth = (areaWidth >> 1) + 2;
			int parentLength = (areaLength >> 1) + 2;
			int[] input = this.parent.GetData(parentX, parentZ, parentWidth, parentLength);
			parentX += GenerationLayer.offsetX;
			parentZ += GenerationLayer.offsetZ;
			int changedAreaWidth = parentWidth - 1 << 1;
			int changedAreaLength = parentLength - 1 << 1;
			int[] temporaryData = IntCache.GetCachedArray(changedAreaWidth * changedAreaLength);

			for (int z = 0; z < parentLength - 1; ++z) {
				int startIndex = (z << 1) * changedAreaWidth;
				for (int x = 0; x < parentWidth - 1; ++x) {
					// Seeded once per block by the doubled parent coordinate, so the three random
					// cells in a block share one sequence.
					this.SetChunkSeed(x + parentX << 1, z + parentZ << 1);
					int value = input[x + (z + 0) * parentWidth];
					int value2 = input[x + (z + 1) * parentWidth];
					int value3 = input[x + 1 + (z + 0) * parentWidth];
					int value4 = input[x + 1 + (z + 1) * parentWidth];
					temporaryData[startIndex] = value;
					// The post-increment moves startIndex to the block's right column after the
					// left column is filled.
					temporaryData[startIndex++ + changedAreaWidth] = SelectRandom(value, value2);
					temporaryData[startIndex] = SelectRandom(value, value3);
					temporaryData[startIndex++ + changedAreaWidth] = this.SelectModeOrRandom(value, value3, value2, value4);
				}
			}

			int[] outputs = IntCache.GetCachedArray(areaWidth * areaLength);

			for (int i = 0; i < areaLength; ++i) {
				// Row i of the output starts areaZ & 1 rows and areaX & 1 columns into the doubled
				// grid.
				Array.Copy(temporaryData, (i + (areaZ & 1)) * changedAreaWidth + (areaX & 1), outputs, i * areaWidth, areaWidth);
			}

			return outputs;
		}

		public static GenerationLayer Magnify(long seedAdjustment, GenerationLayer parent, int zoomLevel) {
            // A zoomLevel of n multiplies the resolution by 2^n, and 0 returns the parent
            // unchanged.
            for (int i = 0; i < zoomLevel; ++i) {
                parent = new ZoomGenerationLayer(seedAdjustment + i, parent);
			}
            return parent;
		}
	}
}
