// Stand-in for the Unity engine: Bounds, Ray, RaycastHit, Physics, Collider, MeshCollider, MeshFilter.
using System;

namespace UnityEngine
{
	public struct Bounds
	{
		public Vector3 center;
		public Vector3 size;

		internal Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }

		public Vector3 max { get { return center + 0.5f * size; } }
		internal Vector3 min { get { return center - 0.5f * size; } }
	}

	public struct Ray
	{
		internal Vector3 origin, direction;

		internal Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
	}

	public struct RaycastHit
	{
		internal Collider hitCollider;
		internal float distance;

		public Collider collider { get { return hitCollider; } }
	}

	public class Collider : Component { }

	public class MeshCollider : Collider { }

	public class MeshFilter : Component { }

	public static class Physics
	{
		// The nearest scene object with a Collider whose box the ray enters: its Renderer's bounds if it has
		// one, else a unit box scaled by its transform.
		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			hitInfo = new RaycastHit();
			float best = float.PositiveInfinity;
			foreach (GameObject g in Host.LiveSceneObjects())
			{
				Collider c = g.GetComponent<Collider>();
				if (c == null) continue;
				Renderer r = g.GetComponent<Renderer>();
				Bounds b;
				if (r != null) b = r.bounds;
				else
				{
					Vector3 s = g.transform.lossyScale;
					b = new Bounds(g.transform.position, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
				}
				float t;
				if (Hit(ray, b, out t) && t < best)
				{
					best = t;
					hitInfo.hitCollider = c;
					hitInfo.distance = t;
				}
			}
			return hitInfo.hitCollider != null;
		}

		// Slab test; t = distance along the ray to where it enters the box (0 if it starts inside).
		static bool Hit(Ray ray, Bounds b, out float t)
		{
			float[] o = { ray.origin.x, ray.origin.y, ray.origin.z };
			float[] d = { ray.direction.x, ray.direction.y, ray.direction.z };
			float[] lo = { b.min.x, b.min.y, b.min.z };
			float[] hi = { b.max.x, b.max.y, b.max.z };
			float tmin = 0f, tmax = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1e-12f)
				{
					if (o[i] < lo[i] || o[i] > hi[i]) { t = 0f; return false; }
					continue;
				}
				float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
				if (t1 > t2) { float x = t1; t1 = t2; t2 = x; }
				tmin = Math.Max(tmin, t1);
				tmax = Math.Min(tmax, t2);
				if (tmin > tmax) { t = 0f; return false; }
			}
			t = tmin;
			return true;
		}
	}
}
