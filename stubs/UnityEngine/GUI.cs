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

		static int clickTakenFrame = -1;

		// The pointer in GUI coordinates (origin top-left).
		static Vector2 Pointer
		{
			get { return new Vector2(Input.hostMousePosition.x, Host.ScreenHeight - Input.hostMousePosition.y); }
		}

		// A click = button released this frame with the pointer inside; the first widget drawn there takes it.
		static bool Clicked(Rect r)
		{
			if (!Input.releasedThisFrame || clickTakenFrame == Input.frame || !r.Contains(Pointer)) return false;
			clickTakenFrame = Input.frame;
			return true;
		}

		static void Record(string kind, string text, Rect r)
		{
			Host.Widgets.Add(new Widget { Kind = kind, Text = text ?? "", Rect = r });
		}

		static string NameOf(Texture t) { return t != null ? t.name : ""; }

		static string TextOf(GUIContent c)
		{
			if (c == null) return "";
			return string.IsNullOrEmpty(c.text) && c.image != null ? c.image.name : c.text;
		}

		public static bool Button(Rect position, string text) { Record("Button", text, position); return Clicked(position); }
		public static bool Button(Rect position, string text, GUIStyle style) { return Button(position, text); }
		public static bool Button(Rect position, GUIContent content) { Record("Button", TextOf(content), position); return Clicked(position); }
		public static bool Button(Rect position, Texture image, GUIStyle style) { Record("Button", NameOf(image), position); return Clicked(position); }

		public static bool Toggle(Rect position, bool value, string text) { Record("Toggle", text, position); Host.Widgets[Host.Widgets.Count - 1].On = value; return Clicked(position) ? !value : value; }
		public static bool Toggle(Rect position, bool value, Texture image) { Record("Toggle", NameOf(image), position); Host.Widgets[Host.Widgets.Count - 1].On = value; return Clicked(position) ? !value : value; }

		// While the button is held inside the rect, the value follows the pointer's x.
		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue)
		{
			Vector2 p = Pointer;
			if (Input.GetMouseButton(0) && position.Contains(p) && position.width > 0f)
				value = leftValue + (rightValue - leftValue) * Mathf.Clamp((p.x - position.x) / position.width, 0f, 1f);
			Record("Slider", value.ToString("0.##", CultureInfo.InvariantCulture), position);
			return value;
		}

		// Returns the text with this frame's typed text applied ('\b' deletes the last char).
		public static string TextField(Rect position, string text)
		{
			string s = text ?? "";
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
