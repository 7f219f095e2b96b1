using System;

namespace Braroria.Biomes {
	public class ZoomGenerationLayer : GenerationLayer {

		public ZoomGenerationLayer(long seed, GenerationLayer parent) : base(seed) {
			this.parent = parent;
		}

		/// <summary>
		/// Same doubling as TemperatureZoom, but edge cells pick either parent at random and the
		/// far corner uses the overridable majority vote. Width 16 asks for 10 parent cells and
		/// fills 18.
		/// </summary>
		public override int[] GetData(int areaX, int areaZ, int areaWidth, int areaLength) {
			int areaX1 = areaX >> 1;
			int areaZ1 = areaZ >> 1;
			int areaWidth1 = (areaWidth >> 1) + 2;
			int areaLength1 = (areaLength >> 1) + 2;
			int[] input = this.parent.GetData(areaX1, areaZ1, areaWidth1, areaLength1);
			areaX1 += GenerationLayer.offsetX;
			areaZ1 += GenerationLayer.offsetZ;
			int areaWidth2 = areaWidth1 - 1 << 1;
			int areaLength2 = areaLength1 - 1 << 1;
			int[] temporaryData = IntCache.GetCachedArray(areaWidth2 * areaLength2);

			for (int z = 0; z < areaLength1 - 1; ++z) {
				int startIndex = (z << 1) * areaWidth2;
				int x = 0;

				for (x = 0; x < areaWidth1 - 1; ++x) {
					// Seeding at the doubled world position keeps picks repeatable across
					// requests.
					this.SetChunkSeed((long)(x + areaX1 << 1), z + areaZ1 << 1);
					int value = input[x + (z + 0) * areaWidth1];
					int value2 = input[x + (z + 1) * areaWidth1];
					int value3 = input[x + 1 + (z + 0) * areaWidth1];
					int value4 = input[x + 1 + (z + 1) * areaWidth1];
					temporaryData[startIndex] = value;
					temporaryData[startIndex++ + areaWidth2] = SelectRandom(value, value2);
					temporaryData[startIndex] = SelectRandom(value, value3);
					temporaryData[startIndex++ + areaWidth2] = this.SelectModeOrRandom(value, value3, value2, value4);
					value = value3;
					value2 = value4;
				}
			}

			int[] outputs = IntCache.GetCachedArray(areaWidth * areaLength);

			for (int i = 0; i < areaLength; ++i) {
				// An odd areaX or areaZ starts the copy one cell in, to match the rounded-down
				// parent request.
				Array.Copy(temporaryData, (i + (areaZ & 1)) * areaWidth2 + (areaX & 1), outputs, i * areaWidth, areaWidth);
			}

			return outputs;
		}

		/// <summary>
		/// Zoom level n scales by 2^n. Each layer's seed differs by i.
		/// </summary>
		public static GenerationLayer Magnify(long seedAdjustment, GenerationLayer parent, int zoomLevel) {
            for (int i = 0; i < zoomLevel; ++i) {
                parent = new ZoomGenerationLayer(seedAdjustment + i, parent);
			}
            return parent;
		}
	}
}
