// Stand-in for the Unity engine: immediate-mode GUI (GUI, GUIContent, GUIStyle, GUISkin, RectOffset, Event).
// Widgets answer this frame's host input and are recorded in Host.Widgets.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
	public class RectOffset
	{
		public int left, right, top, bottom;
	}

	public class GUIContent
	{
		public string text = "";
		public Texture image;
	}

	public class GUIStyle
	{
		public string name = "";
		public Font font;
		public float fixedWidth;
		public RectOffset padding = new RectOffset();

		// (GUIStyle)"name": the style of that name in the current GUI.skin; a blank style if there is none.
		public static implicit operator GUIStyle(string str)
		{
			return GUI.skin != null ? GUI.skin.GetStyle(str) : new GUIStyle { name = str };
		}
	}

	public class GUISkin : Object
	{
		public Font font;
		public GUIStyle[] customStyles = new GUIStyle[0];
		readonly Dictionary<string, GUIStyle> styles = new Dictionary<string, GUIStyle>();

		// Host side: the style of that name, created on first call.
		public GUIStyle AddStyle(string styleName)
		{
			GUIStyle s;
			if (!styles.TryGetValue(styleName, out s))
				styles[styleName] = s = new GUIStyle { name = styleName };
			return s;
		}

		// A missing name gives a fresh blank style (Unity logs an error there and goes on).
		public GUIStyle GetStyle(string styleName)
		{
			GUIStyle s;
			if (styleName != null && styles.TryGetValue(styleName, out s)) return s;
			if (customStyles != null)
				foreach (GUIStyle c in customStyles)
					if (c != null && c.name == styleName) return c;
			return new GUIStyle { name = styleName ?? "" };
		}
	}

	public class Event
	{
		// Always there: OnGUI code only checks it against null.
		public static Event current { get; } = new Event();
	}

	public static class GUI
	{
		public static GUISkin skin { get; set; }
		public static int depth { get; set; }

		// OnGUI runs once per event of the frame: each event (the mouse's or the keyboard's, then Repaint) comes
		// after a Layout pass. Widgets are recorded in Repaint; a press makes the control under it hot, and a button
		// answers the release only if it is that control. A control's id: the script, and its place in the script's OnGUI.
		internal enum Pass { Layout, MouseDown, MouseDrag, MouseUp, KeyDown, Repaint }
		static Pass pass;
		static bool used;
		static long script, control, hot = -1;

		internal static List<Pass> Events()
		{
			List<Pass> events = new List<Pass>();
			if (Input.GetMouseButtonDown(0)) events.Add(Pass.MouseDown);
			else if (Input.releasedThisFrame) events.Add(Pass.MouseUp);
			else if (Input.GetMouseButton(0) && Input.moved) events.Add(Pass.MouseDrag);
			if (!string.IsNullOrEmpty(Input.hostTypedText)) events.Add(Pass.KeyDown);
			events.Add(Pass.Repaint);
			return events;
		}

		internal static void BeginPass(Pass p)
		{
			pass = p;
			used = false;
			if (p == Pass.MouseDown) hot = -1;
		}

		internal static void BeginScript(Object owner)
		{
			script = (long)owner.GetInstanceID() << 20;
			control = 0;
		}

		// The pointer in GUI coordinates (origin top-left).
		static Vector2 Pointer
		{
			get { return new Vector2(Input.hostMousePosition.x, Host.ScreenHeight - Input.hostMousePosition.y); }
		}

		// A mouse control: becomes hot when the press begins inside it (the first one drawn there takes the press);
		// true for the hot control in the events that concern it (the release, for a button).
		static bool Hot(Rect r, Pass answers)
		{
			long id = script + control++;
			if (pass == Pass.MouseDown && !used && r.Contains(Pointer))
			{
				used = true;
				hot = id;
			}
			return hot == id && (pass == answers || (answers == Pass.MouseDrag && pass == Pass.MouseDown));
		}

		static bool Clicked(Rect r) { return Hot(r, Pass.MouseUp) && r.Contains(Pointer); }

		static void Record(string kind, string text, Rect r, bool on = false)
		{
			if (pass == Pass.Repaint) Host.Widgets.Add(new Widget { Kind = kind, Text = text ?? "", Rect = r, On = on });
		}

		static string NameOf(Texture t) { return t != null ? t.name : ""; }

		static string TextOf(GUIContent c)
		{
			if (c == null) return "";
			return string.IsNullOrEmpty(c.text) && c.image != null ? c.image.name : c.text;
		}

		public static bool Button(Rect position, string text) { Record("Button", text, position); return Clicked(position); }
		public static bool Button(Rect position, string text, GUIStyle style) { return Button(position, text); }
		public static bool Button(Rect position, GUIContent content) { return Button(position, TextOf(content)); }
		public static bool Button(Rect position, Texture image, GUIStyle style) { return Button(position, NameOf(image)); }

		public static bool Toggle(Rect position, bool value, string text) { Record("Toggle", text, position, value); return Clicked(position) ? !value : value; }
		public static bool Toggle(Rect position, bool value, Texture image) { return Toggle(position, value, NameOf(image)); }

		// Pressed inside the rect, the value follows the pointer's x while the press lasts.
		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue)
		{
			if (Hot(position, Pass.MouseDrag) && position.width > 0f)
				value = leftValue + (rightValue - leftValue) * Mathf.Clamp((Pointer.x - position.x) / position.width, 0f, 1f);
			Record("Slider", value.ToString("0.##", CultureInfo.InvariantCulture), position);
			return value;
		}

		// Returns the text with this frame's typed text applied ('\b' deletes the last char).
		public static string TextField(Rect position, string text)
		{
			string s = text ?? "";
			if (pass == Pass.KeyDown)
				foreach (char ch in Input.hostTypedText ?? "")
				{
					if (ch == '\b') { if (s.Length > 0) s = s.Substring(0, s.Length - 1); }
					else s += ch;
				}
			Record("TextField", s, position);
			return s;
		}

		public static void Box(Rect position, string text) { Record("Box", text, position); }
		public static void Box(Rect position, string text, GUIStyle style) { Record("Box", text, position); }
		public static void Box(Rect position, GUIContent content, GUIStyle style) { Record("Box", TextOf(content), position); }

		public static void Label(Rect position, string text) { Record("Label", text, position); }
		public static void Label(Rect position, string text, GUIStyle style) { Record("Label", text, position); }
		public static void Label(Rect position, GUIContent content, GUIStyle style) { Record("Label", TextOf(content), position); }

		public static void DrawTexture(Rect position, Texture image) { Record("Texture", NameOf(image), position); }
		public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords) { Record("Texture", NameOf(image), position); }
	}
}
