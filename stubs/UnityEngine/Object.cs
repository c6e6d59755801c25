// Stand-in for the Unity engine: Object, the base of every engine object (null semantics, Instantiate, Destroy).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal static int lastId;
		int instanceId;
		string objectName = "";
		internal bool destroyed;        // gone (after the end of the frame it was destroyed in)
		internal bool destroyQueued;    // Destroy was called; still alive until the end of the frame

		public Object() { instanceId = ++lastId; }

		public virtual string name { get { return objectName; } set { objectName = value; } }

		public int GetInstanceID()
		{
			if (instanceId == 0) instanceId = ++lastId;
			return instanceId;
		}

		public override string ToString() { return name; }

		// Unity's null: a destroyed object equals null and is false as a bool.
		static bool IsNull(Object o) { return (object)o == null || o.destroyed; }

		public static bool operator ==(Object x, Object y)
		{
			bool xn = IsNull(x), yn = IsNull(y);
			if (xn || yn) return xn && yn;
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y) { return !(x == y); }

		public static implicit operator bool(Object exists) { return !IsNull(exists); }

		// Deferred to the end of the frame; a GameObject goes with its children.
		public static void Destroy(Object obj)
		{
			if (IsNull(obj) || obj.destroyQueued) return;
			obj.destroyQueued = true;
			Host.QueueDestroy(obj);
		}

		public static Object Instantiate(Object original)
		{
			return Clone(original, false, Vector3.zero, Quaternion.identity);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Clone(original, true, position, rotation);
		}

		// How an asset (Material, Flare, ...) is copied by Instantiate: a field copy with a new instance id.
		protected virtual Object CloneAsset() { return ShallowCopy(); }

		internal Object ShallowCopy()
		{
			Object c = (Object)MemberwiseClone();
			c.instanceId = ++lastId;
			c.destroyed = false;
			c.destroyQueued = false;
			return c;
		}

		static Object Clone(Object original, bool place, Vector3 position, Quaternion rotation)
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject go = original as GameObject;
			Component comp = original as Component;
			if (go == null && comp == null)
			{
				Object copy = original.CloneAsset();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			if (go == null) go = comp.gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject clone = CloneHierarchy(go, map);
			if (place)
			{
				clone.transform.position = position;
				clone.transform.rotation = rotation;
			}
			List<Component> made = new List<Component>();
			CollectComponents(clone.transform, made);
			foreach (Component c in made) Host.AwakeOrDefer(c);
			return comp == null ? (Object)clone : map[comp];
		}

		static void CollectComponents(Transform t, List<Component> into)
		{
			into.AddRange(t.gameObject.components);
			foreach (Transform child in t.children) CollectComponents(child, into);
		}

		// Copies the GameObjects, their Transforms (local pose) and components (all fields, private ones too);
		// references into the original hierarchy (also inside arrays and Lists) are pointed into the copy.
		static GameObject CloneHierarchy(GameObject root, Dictionary<Object, Object> map)
		{
			List<GameObject> originals = new List<GameObject>();
			CollectObjects(root.transform, originals);
			foreach (GameObject o in originals)
			{
				GameObject n = new GameObject(o.name);
				n.tag = o.tag;
				map[o] = n;
				map[o.transform] = n.transform;
			}
			foreach (GameObject o in originals)
			{
				Transform from = o.transform, to = ((GameObject)map[o]).transform;
				if (o == root)
				{
					to.localPos = from.position;
					to.localRot = from.rotation;
				}
				else
				{
					to.parentT = (Transform)map[from.parentT];
					to.parentT.children.Add(to);
					to.localPos = from.localPos;
					to.localRot = from.localRot;
				}
				to.localScl = from.localScl;
			}
			List<Component> copies = new List<Component>();
			foreach (GameObject o in originals)
			{
				GameObject n = (GameObject)map[o];
				foreach (Component c in o.components.ToArray())
				{
					if (c is Transform || c.destroyed) continue;
					Component k = (Component)c.ShallowCopy();
					k.go = null;
					k.awoken = false;
					k.started = false;
					n.Attach(k);
					map[c] = k;
					copies.Add(k);
				}
			}
			foreach (Component k in copies)
				for (Type t = k.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						object v = f.GetValue(k);
						object r = Remap(v, map);
						if (!ReferenceEquals(v, r)) f.SetValue(k, r);
					}
			GameObject clone = (GameObject)map[root];
			clone.name = root.name + "(Clone)";
			return clone;
		}

		static void CollectObjects(Transform t, List<GameObject> into)
		{
			into.Add(t.gameObject);
			foreach (Transform child in t.children) CollectObjects(child, into);
		}

		static object Remap(object v, Dictionary<Object, Object> map)
		{
			if (v == null) return null;
			Object o = v as Object;
			if ((object)o != null)
			{
				Object m;
				return map.TryGetValue(o, out m) ? m : v;
			}
			Array a = v as Array;
			if (a != null)
			{
				Array c = (Array)a.Clone();
				if (a.Rank == 1 && !a.GetType().GetElementType().IsValueType)
					for (int i = 0; i < c.Length; i++) c.SetValue(Remap(c.GetValue(i), map), i);
				return c;
			}
			Type t = v.GetType();
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList c = (IList)Activator.CreateInstance(t);
				foreach (object x in (IList)v) c.Add(Remap(x, map));
				return c;
			}
			return v;
		}
	}
}
