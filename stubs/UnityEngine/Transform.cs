// Stand-in for the Unity engine: Transform, a real parent/child hierarchy with local pose.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space { World = 0, Self = 1 }

	public class Transform : Component
	{
		internal Transform parentT;
		internal readonly List<Transform> children = new List<Transform>();
		internal Vector3 localPos;
		internal Quaternion localRot = Quaternion.identity;
		internal Vector3 localScl = new Vector3(1f, 1f, 1f);

		internal Transform() { }

		public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
		public Vector3 localScale { get { return localScl; } set { localScl = value; } }

		public Vector3 position
		{
			get { return (object)parentT == null ? localPos : parentT.TransformPoint(localPos); }
			set { localPos = (object)parentT == null ? value : parentT.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return (object)parentT == null ? localRot : parentT.rotation * localRot; }
			set { localRot = (object)parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
		}

		// World scale (rotation ignored): the product of the local scales up the hierarchy.
		internal Vector3 lossyScale
		{
			// Internal here, whereas Unity makes lossyScale public.
			get { return (object)parentT == null ? localScl : Vector3.Scale(parentT.lossyScale, localScl); }
		}

		// Setting the parent keeps the world pose.
		public Transform parent
		{
			get { return parentT; }
			set
			{
				if (ReferenceEquals(value, parentT)) return;
				for (Transform t = value; (object)t != null; t = t.parentT) if (ReferenceEquals(t, this)) return;
				Vector3 p = position, s = lossyScale;
				Quaternion r = rotation;
				if ((object)parentT != null) parentT.children.Remove(this);
				parentT = value;
				if ((object)value != null) value.children.Add(this);
				position = p;
				rotation = r;
				localScl = (object)value == null ? s : Vector3.Scale(s, Inverse(value.lossyScale));
			}
		}

		public Vector3 forward { get { return rotation * new Vector3(0f, 0f, 1f); } }
		public Vector3 up { get { return rotation * new Vector3(0f, 1f, 0f); } }

		public void Translate(Vector3 translation) { Translate(translation, Space.Self); }

		public void Translate(Vector3 translation, Space relativeTo)
		{
			position = position + (relativeTo == Space.World ? translation : rotation * translation);
		}

		public void Rotate(Vector3 eulerAngles) { Rotate(eulerAngles, Space.Self); }

		public void Rotate(Vector3 eulerAngles, Space relativeTo)
		{
			Quaternion q = Quaternion.Euler(eulerAngles);
			if (relativeTo == Space.Self) localRot = localRot * q;
			else rotation = q * rotation;
		}

		// Legacy form: turns the object in place about a world axis; the angle is in radians.
		public void RotateAround(Vector3 axis, float angle)
		{
			rotation = Quaternion.AngleAxis(angle * 57.29578f, axis) * rotation;
		}

		public void LookAt(Transform target) { LookAt(target.position, Vector3.up); }
		public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }

		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 d = worldPosition - position;
			if (d.sqrMagnitude < 1e-12f) return;
			rotation = Quaternion.LookRotation(d, worldUp);
		}

		/// <summary>
		/// Scales by the world scale and then turns by the world rotation. Unity multiplies the
		/// full matrices down the hierarchy, so its result differs where a rotated child sits under
		/// a non-uniformly scaled parent; this stub never shears. The method is internal here but
		/// public in Unity.
		/// </summary>
		internal Vector3 TransformPoint(Vector3 p)
		{
			return position + rotation * Vector3.Scale(lossyScale, p);
		}

		internal Vector3 InverseTransformPoint(Vector3 p)
		{
			return Vector3.Scale(Quaternion.Inverse(rotation) * (p - position), Inverse(lossyScale));
		}

		static Vector3 Inverse(Vector3 s)
		{
			return new Vector3(s.x == 0f ? 0f : 1f / s.x, s.y == 0f ? 0f : 1f / s.y, s.z == 0f ? 0f : 1f / s.z);
		}
	}
}
