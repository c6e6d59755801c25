// Stand-in for the Unity engine: GameObject (name, tag, components, scene membership, Find).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal readonly bool inScene;   // false for prefabs and other objects built as resources
		readonly Transform tr;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			inScene = !Host.AssetMode;
			tr = new Transform();
			Attach(tr);
			if (inScene) Host.AddSceneObject(this);
		}

		public string tag { get; set; } = "Untagged";
		public Transform transform { get { return tr; } }
		public GameObject gameObject { get { return this; } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }

		// What a scene or prefab file gives a script: Unity's serialization leaves no public string null (it is "")
		// and no public array of serialized elements null (it is empty).
		static void SerializedDefaults(Component c)
		{
			if (!(c is MonoBehaviour)) return;
			foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				if (f.IsInitOnly || f.GetValue(c) != null) continue;
				Type e = f.FieldType.IsArray && f.FieldType.GetArrayRank() == 1 ? f.FieldType.GetElementType() : null;
				if (f.FieldType == typeof(string)) f.SetValue(c, "");
				else if (e != null && (e.IsPrimitive || e.IsEnum || e == typeof(string) || typeof(Object).IsAssignableFrom(e)
					|| (e.IsValueType && e.Namespace == "UnityEngine")))
					f.SetValue(c, Array.CreateInstance(e, 0));
			}
		}

		internal void Attach(Component c)
		{
			c.go = this;
			components.Add(c);
			if (inScene) Host.AddSceneComponent(c);
		}

		public T AddComponent<T>() where T : Component
		{
			Component c = (Component)Activator.CreateInstance(typeof(T), true);
			Attach(c);
			if (Host.AssetMode || Host.SceneBuilding) SerializedDefaults(c);
			Host.AwakeOrDefer(c);
			return (T)c;
		}

		public T GetComponent<T>() where T : Component
		{
			foreach (Component c in components) if (!c.destroyed && c is T) return (T)c;
			return null;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}

		// By class name, engine or game type (also a base class name).
		public Component GetComponent(string type)
		{
			foreach (Component c in components)
			{
				if (c.destroyed) continue;
				for (Type t = c.GetType(); t != null; t = t.BaseType) if (t.Name == type) return c;
			}
			return null;
		}

		public T[] GetComponents<T>() where T : Component
		{
			List<T> found = new List<T>();
			foreach (Component c in components) if (!c.destroyed && c is T) found.Add((T)c);
			return found.ToArray();
		}

		// The object itself first, then its children depth-first.
		public T GetComponentInChildren<T>() where T : Component
		{
			return (T)GetComponentInChildren(typeof(T));
		}

		public Component GetComponentInChildren(Type type)
		{
			Component c = GetComponent(type);
			if (c != null) return c;
			foreach (Transform child in tr.children)
			{
				c = child.gameObject.GetComponentInChildren(type);
				if (c != null) return c;
			}
			return null;
		}

		// The object itself and all its descendants (Transform includes the root).
		public T[] GetComponentsInChildren<T>() where T : Component
		{
			List<T> found = new List<T>();
			CollectInChildren(found);
			return found.ToArray();
		}

		void CollectInChildren<T>(List<T> found) where T : Component
		{
			foreach (Component c in components) if (!c.destroyed && c is T) found.Add((T)c);
			foreach (Transform child in tr.children) child.gameObject.CollectInChildren(found);
		}

		// Scene objects only (never prefabs).
		public static GameObject Find(string name)
		{
			foreach (GameObject g in Host.LiveSceneObjects()) if (g.name == name) return g;
			return null;
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (GameObject g in Host.LiveSceneObjects()) if (g.tag == tag) return g;
			return null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> found = new List<GameObject>();
			foreach (GameObject g in Host.LiveSceneObjects()) if (g.tag == tag) found.Add(g);
			return found.ToArray();
		}
	}
}
