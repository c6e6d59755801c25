// Stand-in for the Unity engine: Random (seeded by the host through Host.Seed).
namespace UnityEngine
{
	public static class Random
	{
		static System.Random rng = new System.Random(0);

		internal static void Seed(int seed) { rng = new System.Random(seed); }

		// Both ends included.
		public static float Range(float min, float max)
		{
			return min + (max - min) * (rng.Next(0, (1 << 24) + 1) / (float)(1 << 24));
		}

		// max excluded (min when they are equal).
		public static int Range(int min, int max)
		{
			if (min < max) return rng.Next(min, max);
			if (min > max) return rng.Next(max + 1, min + 1);
			return min;
		}
	}
}
