// Stand-in for the Unity engine: Application, Screen, SleepTimeout, RuntimePlatform.

namespace UnityEngine
{
	// IPhonePlayer and Android select the game's touch paths; LinuxPlayer is the desktop host.
	public enum RuntimePlatform { IPhonePlayer = 0, Android = 1, LinuxPlayer = 2 }

	public static class Application
	{
		public static RuntimePlatform platform { get { return Host.Platform; } }

		// Carried out at the end of the frame.
		public static void LoadLevel(string name) { Host.pendingLevel = name; }

		public static void Quit() { Host.QuitRequested = true; }

		public static void OpenURL(string url) { Host.OpenedUrls.Add(url); }
	}

	public static class Screen
	{
		public static int sleepTimeout { get; set; }
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
	}
}
