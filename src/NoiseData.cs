/*
 * Serializable value type that groups six noise settings.
 */
using System;

namespace Braroria {
	[Serializable]
	public struct NoiseData {
		public double frequency;
		public double amplitude;
		public double persistence;
		public int octaves;
		public float scale;
		public float givenMax;

		/// <summary>
		/// scale and givenMax are not parameters, so both start at 1.
		/// </summary>
		public NoiseData(double frequency, double amplitude, double persistence, int octaves) {
			this.frequency = frequency;
			this.amplitude = amplitude;
			this.persistence = persistence;
			this.octaves = octaves;
			this.scale = 1.0F;
			this.givenMax = 1.0F;
		}
	}
}
