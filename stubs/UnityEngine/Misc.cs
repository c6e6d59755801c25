// Stand-in for the Unity engine: Debug (to stderr) and RenderSettings.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message) { Console.Error.WriteLine(message); }
	}

	public static class RenderSettings
	{
		// The scene's ambient light; a scene builder may set it.
		public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
	}
}
