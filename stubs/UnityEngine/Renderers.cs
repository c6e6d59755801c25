// Stand-in for the Unity engine: renderers (Renderer, MeshRenderer, SkinnedMeshRenderer, LineRenderer).
using System;

namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;

		// Arrays are replaced, never edited in place, so a cloned renderer never shares them with its source.
		Material[] shared = new Material[0];
		int instancedFor;   // instance id of the renderer that owns per-renderer copies in `shared` (0 = none)

		// Host side: the asset materials (what the prefab is made with).
		public Material sharedMaterial
		{
			get { return shared.Length > 0 ? shared[0] : null; }
			set { sharedMaterials = new Material[] { value }; }
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])shared.Clone(); }
			set { shared = value == null ? new Material[0] : (Material[])value.Clone(); instancedFor = 0; }
		}

		// Per-renderer copies: the first access copies the shared materials ("name (Instance)"); a copy of the array.
		public Material[] materials
		{
			get
			{
				if (instancedFor != GetInstanceID())
				{
					Material[] m = new Material[shared.Length];
					for (int i = 0; i < m.Length; i++)
						m[i] = shared[i] != null ? shared[i].Copy(shared[i].name + " (Instance)") : null;
					shared = m;
					instancedFor = GetInstanceID();
				}
				return (Material[])shared.Clone();
			}
		}

		public Material material
		{
			get { Material[] m = materials; return m.Length > 0 ? m[0] : null; }
			set
			{
				Material[] m = (Material[])shared.Clone();
				if (m.Length == 0) m = new Material[1];
				m[0] = value;
				shared = m;
			}
		}

		// An axis-aligned box around a unit mesh: centre at the object, size its world scale.
		public Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return new Bounds(transform.position, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer
	{
		public Transform[] bones { get; set; } = new Transform[0];
	}

	public class LineRenderer : Renderer
	{
		Vector3[] points = new Vector3[2];   // a new line has two points

		public int positionCount { get { return points.Length; } }
		public Vector3 GetPosition(int index) { return points[index]; }

		public void SetVertexCount(int count)
		{
			Vector3[] p = new Vector3[count > 0 ? count : 0];
			Array.Copy(points, p, Math.Min(points.Length, p.Length));
			points = p;
		}

		public void SetPosition(int index, Vector3 position)
		{
			if (index < 0 || index >= points.Length) return;   // Unity logs an error and ignores it
			Vector3[] p = (Vector3[])points.Clone();
			p[index] = position;
			points = p;
		}

		public void SetWidth(float start, float end) { }
	}
}
