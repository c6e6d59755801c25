// Stand-in for the Unity engine: Host, the surface the host program drives (scenes, resources, the frame loop).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	// One thing GUI drew in the last frame. Kind: Button, Box, Label, Toggle, Slider, TextField, Texture.
	public class Widget
	{
		public string Kind;
		public string Text;
		public Rect Rect;   // GUI coordinates: origin top-left, y down
		public bool On;     // a Toggle's state as drawn
	}

	public static class Host
	{
		public static int ScreenWidth = 960, ScreenHeight = 640;
		public static string SceneName;
		public static bool QuitRequested;
		public static List<string> OpenedUrls = new List<string>();
		public static List<string> Played = new List<string>();   // clip names, oldest first
		public static List<Widget> Widgets = new List<Widget>();
		public static RuntimePlatform Platform = RuntimePlatform.LinuxPlayer;

		static string prefsFile;

		// PlayerPrefs are loaded from this file when it is set, and written to it by PlayerPrefs.Save.
		public static string PrefsFile
		{
			get { return prefsFile; }
			set { prefsFile = value; PlayerPrefs.LoadFile(value); }
		}

		public static void Seed(int seed) { Random.Seed(seed); }

		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly Dictionary<string, Func<Object>> resources = new Dictionary<string, Func<Object>>();
		static readonly Dictionary<string, Object> resourceCache = new Dictionary<string, Object>();
		static readonly Dictionary<string, Object> placeholders = new Dictionary<string, Object>();

		static int assetDepth;          // > 0 while a resource is built: new GameObjects are prefabs
		static bool sceneBuilding;      // while a scene builder runs, Awake waits for the end of the build
		static readonly List<Component> pendingAwake = new List<Component>();
		static readonly List<GameObject> sceneObjects = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();   // creation order
		static readonly List<Object> pendingDestroy = new List<Object>();
		internal static string pendingLevel;

		internal static bool AssetMode { get { return assetDepth > 0; } }
		internal static bool SceneBuilding { get { return sceneBuilding; } }

		// Live GameObjects of the current scene, in creation order.
		public static IEnumerable<GameObject> SceneObjects { get { return LiveSceneObjects(); } }

		internal static List<GameObject> LiveSceneObjects()
		{
			List<GameObject> live = new List<GameObject>();
			foreach (GameObject g in sceneObjects) if (!g.destroyed) live.Add(g);
			return live;
		}

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }

		public static void RegisterResource(string name, Func<Object> build)
		{
			resources[name] = build;
			resourceCache.Remove(name);
		}

		// The registered resource, built once in asset mode (null if none is registered under that name).
		internal static Object LoadResource(string name, Type type)
		{
			Object o;
			if (resources.ContainsKey(name))
			{
				if (!resourceCache.TryGetValue(name, out o))
				{
					assetDepth++;
					try { o = resources[name](); }
					finally { assetDepth--; }
					resourceCache[name] = o;
				}
				if (type == null || (o != null && type.IsInstanceOfType(o))) return o;
			}
			// A missing name, or one whose resource has another type, gives a placeholder of the
			// requested type named after it. This differs from Unity's Resources.Load, which gives
			// null; here only a null type gives null.
			if (type == null) return null;
			string key = type.FullName + ":" + name;
			if (!placeholders.TryGetValue(key, out o))
			{
				assetDepth++;
				try { o = (Object)Activator.CreateInstance(type, true); }
				finally { assetDepth--; }
				o.name = name;
				placeholders[key] = o;
			}
			return o;
		}

		internal static void AddSceneObject(GameObject g) { sceneObjects.Add(g); }

		internal static void AddSceneComponent(Component c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null) behaviours.Add(b);
		}

		// Awake now, or after the scene builder finished; never for prefabs.
		internal static void AwakeOrDefer(Component c)
		{
			if (!(c is MonoBehaviour))
			{
				c.awoken = true;
				return;
			}
			if (c.go == null || !c.go.inScene) return;
			if (sceneBuilding) pendingAwake.Add(c);
			else Awake(c);
		}

		static void Awake(Component c)
		{
			if (c.awoken || c.destroyed) return;
			c.awoken = true;
			Send(c, "Awake");
		}

		// Loads a scene now: the current one ends (OnDestroy on everything), the builder runs, then every Awake.
		public static void LoadLevel(string name)
		{
			Action build;
			if (!scenes.TryGetValue(name, out build)) throw new ArgumentException("Scene '" + name + "' is not registered.");
			UnloadScene();
			SceneName = name;
			pendingLevel = null;
			sceneBuilding = true;
			try { build(); }
			finally { sceneBuilding = false; }
			for (int i = 0; i < pendingAwake.Count; i++) Awake(pendingAwake[i]);
			pendingAwake.Clear();
		}

		static void UnloadScene()
		{
			ProcessDestroys();
			// Roots first (children go with them); also whatever OnDestroy creates meanwhile.
			for (GameObject g = FirstLive(); g != null; g = FirstLive())
			{
				Transform t = g.transform;
				while ((object)t.parentT != null && !t.parentT.destroyed) t = t.parentT;
				DestroyNow(t.gameObject);
			}
			sceneObjects.Clear();
			behaviours.Clear();
			pendingAwake.Clear();
			pendingDestroy.Clear();
		}

		static GameObject FirstLive()
		{
			foreach (GameObject g in sceneObjects) if (!g.destroyed) return g;
			return null;
		}

		// One frame: Start (once, before the first Update), Update, OnGUI per GUI event, then the end of the frame.
		public static void RunFrame()
		{
			Input.NewFrame();
			Time.Advance();
			foreach (MonoBehaviour b in behaviours.ToArray())
				if (Ready(b) && !b.started)
				{
					b.started = true;
					Send(b, "Start");
				}
			foreach (MonoBehaviour b in behaviours.ToArray()) if (Ready(b) && b.started) Send(b, "Update");
			Widgets.Clear();
			foreach (GUI.Pass e in GUI.Events())
			{
				OnGUI(GUI.Pass.Layout);
				OnGUI(e);
			}
			ProcessDestroys();
			if (pendingLevel != null)
			{
				string level = pendingLevel;
				pendingLevel = null;
				if (scenes.ContainsKey(level)) LoadLevel(level);
				else Debug.Log("Level '" + level + "' couldn't be loaded: it is not registered.");
			}
			Input.EndFrame();
		}

		static void OnGUI(GUI.Pass pass)
		{
			GUI.BeginPass(pass);
			foreach (MonoBehaviour b in behaviours.ToArray())
				if (Ready(b) && b.started)
				{
					GUI.BeginScript(b);
					Send(b, "OnGUI");
				}
		}

		static bool Ready(MonoBehaviour b) { return !b.destroyed && b.awoken && b.enabled; }

		internal static void QueueDestroy(Object o) { pendingDestroy.Add(o); }

		static void ProcessDestroys()
		{
			while (pendingDestroy.Count > 0)
			{
				Object o = pendingDestroy[0];
				pendingDestroy.RemoveAt(0);
				DestroyNow(o);
			}
		}

		static void DestroyNow(Object o)
		{
			if (o.destroyed) return;
			GameObject g = o as GameObject;
			if (g != null)
			{
				foreach (Component c in g.components.ToArray()) CallOnDestroy(c);
				foreach (Transform child in g.transform.children.ToArray()) DestroyNow(child.gameObject);
				foreach (Component c in g.components) Kill(c);
				g.components.Clear();
				Transform t = g.transform;
				if ((object)t.parentT != null) t.parentT.children.Remove(t);
				t.parentT = null;
				g.destroyed = true;
				sceneObjects.Remove(g);
				return;
			}
			Component k = o as Component;
			if (k is Transform)
			{
				Debug.Log("Destroying the transform component is not allowed.");
				o.destroyQueued = false;
				return;
			}
			if (k != null)
			{
				CallOnDestroy(k);
				Kill(k);
				if (k.go != null) k.go.components.Remove(k);
				return;
			}
			o.destroyed = true;
		}

		static void CallOnDestroy(Component c)
		{
			SendToLive(c, "OnDestroy");
		}

		internal static void Disabled(Behaviour b) { SendToLive(b, "OnDisable"); }

		// To a script of the scene that is awake and not destroyed.
		static void SendToLive(Component c, string message)
		{
			if (c is MonoBehaviour && c.awoken && !c.destroyed && c.go != null && c.go.inScene) Send(c, message);
		}

		static void Kill(Component c)
		{
			c.destroyed = true;
			MonoBehaviour b = c as MonoBehaviour;
			if ((object)b != null) behaviours.Remove(b);
		}

		// The message methods looked up so far, by script type and message name (null: the script has none).
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		// Calls a parameterless message method by name, public or private, declared anywhere up the class chain.
		// As in Unity, an exception in one script is logged and the frame goes on.
		static void Send(Component c, string message)
		{
			Type type = c.GetType();
			(Type, string) key = (type, message);
			MethodInfo m;
			if (!methods.TryGetValue(key, out m))
			{
				for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
					m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
						null, Type.EmptyTypes, null);
				methods[key] = m;
			}
			if (m == null) return;
			try { m.Invoke(c, null); }
			catch (TargetInvocationException e)
			{
				Exception inner = e.InnerException ?? e;
				Errors.Add(inner);
				Console.Error.WriteLine(inner);
			}
		}

		// Exceptions thrown by scripts' messages (logged to stderr too), for tests to check.
		public static List<Exception> Errors = new List<Exception>();

		// For tests: back to a fresh start (no scene, no registrations, no prefs in memory, time and input at zero).
		public static void Reset()
		{
			UnloadScene();
			scenes.Clear();
			resources.Clear();
			resourceCache.Clear();
			placeholders.Clear();
			assetDepth = 0;
			sceneBuilding = false;
			SceneName = null;
			pendingLevel = null;
			QuitRequested = false;
			OpenedUrls.Clear();
			Played.Clear();
			Widgets.Clear();
			Errors.Clear();
			ScreenWidth = 960;
			ScreenHeight = 640;
			Platform = RuntimePlatform.LinuxPlayer;
			prefsFile = null;
			PlayerPrefs.Clear();
			Random.Seed(0);
			Time.Reset();
			Screen.sleepTimeout = 0;
			RenderSettings.ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
			Input.ResetAll();
			Object.lastId = 0;
		}
	}
}
