// Stand-in for the Unity engine: Resources (what the host registered with Host.RegisterResource).
using System;

namespace UnityEngine
{
	public static class Resources
	{
		// null when nothing is registered under that name.
		public static Object Load(string path) { return Host.LoadResource(path, null); }

		// A registered resource of that type, else a blank placeholder of that type named after the path.
		public static Object Load(string path, Type systemTypeInstance) { return Host.LoadResource(path, systemTypeInstance); }
	}
}
