using System;

namespace Braroria.Biomes {
	public class TemperatureZoom : GenerationLayer {

		public TemperatureZoom(long seed, GenerationLayer parent) : base(seed) {
            this.parent = parent;
        }

		/// <summary>
		/// Doubles resolution: each parent cell expands into a 2×2 block, read from the half-size
		/// area plus a margin. For example, width 16 asks the parent for 10 and fills a temporary
		/// grid 18 wide.
		/// </summary>
		public override int[] GetData(int areaX, int areaZ, int areaWidth, int areaHeight) {
			int areaX1 = areaX >> 1;
			 int areaY1 = areaZ >> 1;
			 int newAreaWidth = (areaWidth >> 1) + 2;
			 int newAreaHeight = (areaHeight >> 1) + 2;
			 int[] input = this.parent.GetData(areaX1, areaY1, newAreaWidth, newAreaHeight);
			
			areaX1 += GenerationLayer.offsetX;
			areaY1 += GenerationLayer.offsetZ;
			
			int changedAreaWidth = (newAreaWidth - 1) << 1;
			 int changedAreaHeight = (newAreaHeight - 1) << 1;
			 int[] temporaryData = IntCache.GetCachedArray(changedAreaWidth * changedAreaHeight);
			
			for (int y = 0; y < newAreaHeight - 1; y++) {
				int startIndex = (y << 1) * changedAreaWidth;
				int v11 = 0;
				for (v11 = 0; v11 < newAreaWidth - 1; v11++) {
					// Seeding at the doubled world position makes repeated or overlapping requests
					// pick the same values.
					SetChunkSeed((long)(v11 + areaX1 << 1), y + areaY1 << 1);
					int v1 = input[v11 + (y + 0) * newAreaWidth];
					int v2 = input[v11 + (y + 1) * newAreaWidth];
					int v3 = input[v11 + 1 + (y + 0) * newAreaWidth];
					 int v4 = input[v11 + 1 + (y + 1) * newAreaWidth];
					temporaryData[startIndex] = v1;
					temporaryData[startIndex++ + changedAreaWidth] = SelectDifference(v1, v2);
					temporaryData[startIndex] = SelectDifference(v1, v3);
					temporaryData[startIndex++ + changedAreaWidth] = SelectModeOrRandom(v1, v3, v2, v4);
					v1 = v3;
					v2 = v4;
				}
			}
			
			int[] output = IntCache.GetCachedArray(areaWidth * areaHeight);
			
			for (int y = 0; y < areaHeight; y++) {
				// An odd areaX or areaZ shifts the copy by one cell, because the parent was asked
				// for the rounded-down half coordinate.
				Array.Copy(temporaryData, (y + (areaZ & 1)) * changedAreaWidth + (areaX & 1), output, y * areaWidth, areaWidth);
			}
			
			return output;
		}
		
		/// <summary>
		/// Each layer doubles resolution, so zoomLevel 3 scales by 8.
		/// </summary>
		public static GenerationLayer Magnify(long seedAdjustment, GenerationLayer parent, int zoomLevel) {
			for (int i = 0; i < zoomLevel; ++i) {
				parent = new TemperatureZoom(seedAdjustment + i, parent);
			}
			return parent;
		}
		
		/// <summary>
		/// When one side is 0, the result stays 0 with a 1 in 10 chance and otherwise takes the
		/// other side. Two non-zero values average toward a: (10, 15) gives 12 and (15, 10) gives
		/// 13.
		/// </summary>
		private int SelectDifference(int a, int b) {
			if(a == 0) {
				return NextInt(10) == 0 ? 0 : b;
			} else if(b == 0) {
				return NextInt(10) == 0 ? 0 : a;
			}
			return a + (b - a) / 2;
		}
	}
}
