// Stand-in for the Unity engine: Camera (perspective projection over the whole host screen).
using System;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		// Vertical field of view in degrees; `fov` is the old name of the same value.
		public float fieldOfView { get; set; } = 60f;
		public float fov { get { return fieldOfView; } }
		public float nearClipPlane { get; set; } = 0.3f;

		// The first enabled camera of the scene on a GameObject tagged "MainCamera".
		public static Camera mainCamera
		{
			get
			{
				foreach (GameObject g in Host.LiveSceneObjects())
				{
					if (g.tag != "MainCamera") continue;
					foreach (Camera c in g.GetComponents<Camera>()) if (c.enabled) return c;
				}
				return null;
			}
		}

		public float GetScreenWidth() { return Host.ScreenWidth; }
		public float GetScreenHeight() { return Host.ScreenHeight; }

		float TanHalf { get { return (float)Math.Tan(fieldOfView * Math.PI / 360.0); } }
		float Aspect { get { return Host.ScreenHeight > 0 ? (float)Host.ScreenWidth / Host.ScreenHeight : 1f; } }

		// Pixels, origin bottom-left; z = depth in front of the camera along its forward axis.
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float w = Host.ScreenWidth / 2f, h = Host.ScreenHeight / 2f;
			float d = Math.Abs(v.z) < 1e-6f ? 1e-6f : v.z;
			float sx = v.x / (d * TanHalf * Aspect), sy = v.y / (d * TanHalf);
			return new Vector3(w + sx * w, h + sy * h, v.z);
		}

		// position: pixels (origin bottom-left), z = depth in front of the camera.
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float w = Host.ScreenWidth / 2f, h = Host.ScreenHeight / 2f, d = position.z;
			Vector3 v = new Vector3((position.x - w) / w * d * TanHalf * Aspect, (position.y - h) / h * d * TanHalf, d);
			return transform.position + transform.rotation * v;
		}

		// From the near plane through the given pixel.
		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 near = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			Vector3 far = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane + 1f));
			return new Ray(near, far - near);
		}
	}
}
