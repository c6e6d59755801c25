// Stand-in for the Unity engine: Input (mouse, keys, touches, scroll wheel), fed by the host once a frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode { Home, Escape, Menu }

	public enum TouchPhase { Began, Moved, Stationary, Ended }

	public struct Touch
	{
		public TouchPhase phase;
		public Vector2 position;
		public Vector2 deltaPosition;
	}

	public static class Input
	{
		// Host side: what the player does. Pixels, origin bottom-left.
		public static Vector3 hostMousePosition;
		public static bool hostMouseButton;          // held this frame
		public static HashSet<KeyCode> hostKeys = new HashSet<KeyCode>();
		public static float hostScroll;              // one frame
		public static Touch[] hostTouches = new Touch[0];
		public static string hostTypedText = "";     // one frame; '\b' deletes a char in a TextField

		static bool held, heldLastFrame;
		static Vector3 lastMousePosition;
		internal static bool moved;                  // the pointer moved since the last frame

		internal static void NewFrame()
		{
			heldLastFrame = held;
			held = hostMouseButton;
			moved = hostMousePosition.x != lastMousePosition.x || hostMousePosition.y != lastMousePosition.y;
			lastMousePosition = hostMousePosition;
		}

		internal static void EndFrame()
		{
			hostScroll = 0f;
			hostTypedText = "";
		}

		internal static void ResetAll()
		{
			hostMousePosition = Vector3.zero;
			hostMouseButton = false;
			hostKeys = new HashSet<KeyCode>();
			hostScroll = 0f;
			hostTouches = new Touch[0];
			hostTypedText = "";
			held = heldLastFrame = moved = false;
			lastMousePosition = Vector3.zero;
		}

		internal static bool releasedThisFrame { get { return heldLastFrame && !held; } }

		public static Vector3 mousePosition { get { return hostMousePosition; } }
		public static bool GetMouseButton(int button) { return button == 0 && held; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && held && !heldLastFrame; }
		public static bool GetKey(KeyCode key) { return hostKeys != null && hostKeys.Contains(key); }
		public static float GetAxis(string axisName) { return axisName == "Mouse ScrollWheel" ? hostScroll : 0f; }

		public static int touchCount { get { return hostTouches == null ? 0 : hostTouches.Length; } }
		public static Touch GetTouch(int index) { return hostTouches[index]; }
		public static Touch[] touches { get { return hostTouches == null ? new Touch[0] : (Touch[])hostTouches.Clone(); } }
	}
}
