// Stand-in for UnityEngine.Random (Unity engine): a deterministic System.Random the host can seed.
namespace UnityEngine
{
	public sealed class Random
	{
		const int DefaultSeed = 12345;

		static int currentSeed = DefaultSeed;
		static System.Random generator = new System.Random(DefaultSeed);

		/// <summary>Setting the seed restarts the sequence (host: Random.seed = n, or InitState(n)).</summary>
		public static int seed {
			get { return currentSeed; }
			set {
				currentSeed = value;
				generator = new System.Random(value);
			}
		}

		public static void InitState(int newSeed) {
			seed = newSeed;
		}

		/// <summary>A float in [0, 1].</summary>
		public static float value {
			get { return (float)generator.NextDouble(); }
		}

		/// <summary>A float between min and max (inclusive, as Unity).</summary>
		public static float Range(float min, float max) {
			return min + (max - min) * (float)generator.NextDouble();
		}

		/// <summary>An int in [min, max); min when they are equal; in (max, min] when max is below min, as Unity.</summary>
		public static int Range(int min, int max) {
			if (max == min)
				return min;
			if (max < min)
				return max + 1 + generator.Next(min - max);
			return generator.Next(min, max);
		}
	}
}
