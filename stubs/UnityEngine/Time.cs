// Stand-in for the Unity engine: Time (a fixed step of 1/30 s per frame the host runs).
namespace UnityEngine
{
	public static class Time
	{
		static long frames;

		public static float deltaTime { get { return 1f / 30f; } }
		public static float time { get { return frames / 30f; } }
		public static float realtimeSinceStartup { get { return frames / 30f; } }

		internal static void Advance() { frames++; }
		internal static void Reset() { frames = 0; }
	}
}
