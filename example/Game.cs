using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;

namespace PlanetsDefense
{
	// The host: registers the scenes and resources, loads the main menu, turns typed commands into input and frames,
	// and prints what the player would see.
	public class Game
	{
		public const int FramesPerSecond = 30;
		const int FramesAfterCommand = 12;   // 0.4 s: longer than the menu's 0.3 s cool-down after a tap
		// After a command the game runs on while the camera is fading (a screen change), at most this long.
		const int MaxSettleFrames = 7 * FramesPerSecond / 2;
		const int DragFrames = 10;   // a drag or pinch moves the fingers over this many frames

		// The clips played and pages opened before the last command.
		int soundsShown, urlsShown;

		public Game(string prefsFile, int seed) : this(prefsFile, seed, RuntimePlatform.LinuxPlayer)
		{
		}

		// platform: what Application.platform says (IPhonePlayer and Android take the game's touch paths).
		public Game(string prefsFile, int seed, RuntimePlatform platform)
		{
			CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
			Host.Reset();
			Host.Platform = platform;
			Host.PrefsFile = prefsFile;
			Host.Seed(seed);
			MenuScene.Register();
			LevelScenes.Register();
			Host.LoadLevel("mainmenu");
			Frames(FramesAfterCommand);
		}

		public string Do(string command)
		{
			CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
			command = (command ?? "").Trim();
			int sp = command.IndexOf(' ');
			string verb = sp < 0 ? command : command.Substring(0, sp);
			string arg = sp < 0 ? "" : command.Substring(sp + 1).Trim();
			string error = null;
			soundsShown = Host.Played.Count;
			urlsShown = Host.OpenedUrls.Count;
			switch (verb)
			{
				case "click":
					error = Click(arg);
					break;
				case "tap":
					error = Tap(arg);
					break;
				case "hold":
					error = Hold(arg);
					break;
				case "drag":
				case "pinch":
					error = Drag(verb, arg);
					break;
				case "look":
					return Look(arg);
				case "key":
					error = Key(arg);
					break;
				case "scroll":
				{
					float amount;
					if (!TryNumber(arg, out amount))
					{
						error = "scroll needs an amount";
						break;
					}
					Input.hostScroll = amount;
					Settle();
					break;
				}
				case "type":
					Input.hostTypedText = Unescape(arg);
					Settle();
					break;
				case "wait":
				{
					float seconds;
					if (!TryNumber(arg, out seconds) || seconds < 0)
					{
						error = "wait needs a number of seconds";
						break;
					}
					Frames((int)Math.Round(seconds * FramesPerSecond));
					break;
				}
				case "screen":
					break;
				case "quit":
					End();
					break;
				default:
					error = "unknown command: " + verb + " (click TEXT | click X Y | tap NAME | hold TARGET SECONDS | drag X1 Y1 X2 Y2 | pinch X1 Y1 X2 Y2 X3 Y3 X4 Y4 | look NAME | key KEYCODE | scroll AMOUNT | type TEXT | wait SECONDS | screen | quit)";
					break;
			}
			if (Host.QuitRequested) End();
			return error == null ? Screen() : error + "\n" + Screen();
		}

		// The player leaves (quit, end of input, or the game called Application.Quit): like a Unity player on quit,
		// the PlayerPrefs are written to disk.
		public void End()
		{
			PlayerPrefs.Save();
		}

		// One line per widget drawn in the last frame and per enabled GUITexture, the sounds played and the pages
		// opened since the last command, then the scene and the game time.
		public string Screen()
		{
			StringBuilder sb = new StringBuilder();
			foreach (Widget w in Host.Widgets)
			{
				sb.Append(w.Kind).Append(" \"").Append(Escape(w.Text)).Append("\" ").Append(RectText(w.Rect)).Append(w.On ? " on\n" : "\n");
			}
			foreach (GUITexture gt in GUITextures())
			{
				sb.Append("GUITexture \"").Append(Escape(gt.texture != null ? gt.texture.name : "")).Append("\" ")
					.Append(RectText(ScreenRect(gt))).Append('\n');
			}
			if (Host.Played.Count > soundsShown) sb.Append("sounds ").Append(string.Join(" ", Host.Played.Skip(soundsShown).Distinct())).Append('\n');
			for (int i = urlsShown; i < Host.OpenedUrls.Count; i++) sb.Append("url ").Append(Host.OpenedUrls[i]).Append('\n');
			sb.Append("scene ").Append(Host.SceneName).Append(" time ").Append(Time.time.ToString("0.00", CultureInfo.InvariantCulture));
			return sb.ToString();
		}

		// ---- input ----

		string Click(string arg)
		{
			Vector2 p;
			string[] parts = arg.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			float x, y;
			if (parts.Length == 2 && TryNumber(parts[0], out x) && TryNumber(parts[1], out y))
			{
				p = new Vector2(x, y);
			}
			else if (!FindWidget(arg, out p))
			{
				return "nothing on the screen reads \"" + arg + "\"";
			}
			Press(new[] { p }, new[] { p }, 1);
			return null;
		}

		string Tap(string name)
		{
			Vector2 p;
			string error = ObjectPoint(name, out p);
			if (error != null) return error;
			Press(new[] { p }, new[] { p }, 1);
			return null;
		}

		string Hold(string arg)
		{
			int sp = arg.LastIndexOf(' ');
			float seconds;
			if (sp < 0 || !TryNumber(arg.Substring(sp + 1), out seconds) || seconds < 0)
			{
				return "hold needs a target and a number of seconds";
			}
			string target = arg.Substring(0, sp).Trim();
			Vector2 p;
			if (!FindWidget(target, out p))
			{
				string error = ObjectPoint(target, out p);
				if (error != null) return "nothing on the screen reads \"" + target + "\" and " + error;
			}
			Press(new[] { p }, new[] { p }, Math.Max(1, (int)Math.Round(seconds * FramesPerSecond)));
			return null;
		}

		// drag X1 Y1 X2 Y2 (one finger) or pinch X1 Y1 X2 Y2 X3 Y3 X4 Y4 (two): pressed at the first points, moved to the last.
		string Drag(string verb, string arg)
		{
			int fingers = verb == "drag" ? 1 : 2;
			string[] parts = arg.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			float[] v = new float[4 * fingers];
			for (int i = 0; i < v.Length; i++)
			{
				if (parts.Length != v.Length || !TryNumber(parts[i], out v[i])) return verb + " needs " + v.Length + " coordinates";
			}
			Vector2[] from = new Vector2[fingers], to = new Vector2[fingers];
			for (int f = 0; f < fingers; f++)
			{
				from[f] = new Vector2(v[2 * f], v[2 * f + 1]);
				to[f] = new Vector2(v[2 * (f + fingers)], v[2 * (f + fingers) + 1]);
			}
			Press(from, to, DragFrames);
			return null;
		}

		string Key(string arg)
		{
			KeyCode key;
			if (!Enum.TryParse(arg, true, out key) || !Enum.IsDefined(typeof(KeyCode), key))
			{
				return "unknown key: " + arg + " (" + string.Join(", ", Enum.GetNames(typeof(KeyCode))) + ")";
			}
			Input.hostKeys.Add(key);
			RunFrame();
			Input.hostKeys.Remove(key);
			Settle();
			return null;
		}

		// Fingers pressed at points (GUI coordinates) and held for some frames while they move evenly to the points `to`,
		// lifted the next frame, then the game settles. The mouse button follows the first finger; on touch platforms
		// the fingers are also touches (Began, Moved by deltaPosition or Stationary, Ended).
		void Press(Vector2[] from, Vector2[] to, int heldFrames)
		{
			bool touch = Host.Platform == RuntimePlatform.IPhonePlayer || Host.Platform == RuntimePlatform.Android;
			for (int i = 0; i <= heldFrames && !Host.QuitRequested; i++)
			{
				Touch[] touches = new Touch[from.Length];
				for (int f = 0; f < from.Length; f++)
				{
					Vector2 at = At(from[f], to[f], i, heldFrames), before = At(from[f], to[f], i - 1, heldFrames);
					touches[f].position = at;
					touches[f].deltaPosition = new Vector2(at.x - before.x, at.y - before.y);
					touches[f].phase = i == 0 ? TouchPhase.Began : i == heldFrames ? TouchPhase.Ended
						: at.x != before.x || at.y != before.y ? TouchPhase.Moved : TouchPhase.Stationary;
				}
				Input.hostMousePosition = touches[0].position;
				Input.hostMouseButton = i < heldFrames;
				if (touch) Input.hostTouches = touches;
				RunFrame();
			}
			Input.hostMouseButton = false;
			Input.hostTouches = new Touch[0];
			Settle();
		}

		// A finger at frame i of n moving evenly from one GUI point to another, in screen pixels (origin bottom-left).
		static Vector2 At(Vector2 from, Vector2 to, int i, int n)
		{
			float t = n > 1 ? i / (n - 1f) : 0f;
			return new Vector2(Mathf.Lerp(from.x, to.x, t), Host.ScreenHeight - Mathf.Lerp(from.y, to.y, t));
		}

		// The centre of a widget of the last frame by its text (or texture name), else of an enabled GUITexture by
		// its texture name. Buttons, toggles, sliders and text fields win over boxes, labels and textures.
		bool FindWidget(string text, out Vector2 centre)
		{
			string wanted = Unescape(text);
			Widget found = null;
			foreach (Widget w in Host.Widgets)
			{
				if (w.Text != wanted && Escape(w.Text) != text) continue;
				if (found == null || (!Interactive(found) && Interactive(w))) found = w;
			}
			if (found != null)
			{
				centre = new Vector2(found.Rect.x + 0.5f * found.Rect.width, found.Rect.y + 0.5f * found.Rect.height);
				return true;
			}
			foreach (GUITexture gt in GUITextures())
			{
				if (gt.texture != null && gt.texture.name == wanted)
				{
					Rect r = ScreenRect(gt);
					centre = new Vector2(r.x + 0.5f * r.width, r.y + 0.5f * r.height);
					return true;
				}
			}
			centre = Vector2.zero;
			return false;
		}

		static bool Interactive(Widget w)
		{
			return w.Kind == "Button" || w.Kind == "Toggle" || w.Kind == "Slider" || w.Kind == "TextField";
		}

		// Where a scene object is on the screen (GUI coordinates), through the main camera.
		static string ObjectPoint(string name, out Vector2 p)
		{
			p = Vector2.zero;
			foreach (GameObject g in Host.SceneObjects)
			{
				if (g.name == name) return ObjectPoint(g, out p);
			}
			return "no object named \"" + name + "\" in the scene";
		}

		static string ObjectPoint(GameObject target, out Vector2 p)
		{
			p = Vector2.zero;
			string name = target.name;
			Camera cam = Camera.mainCamera;
			if (cam == null) return "no main camera to see \"" + name + "\" through";
			Vector3 s = cam.WorldToScreenPoint(target.transform.position);
			if (s.z <= 0f) return "\"" + name + "\" is behind the camera";
			p = new Vector2(s.x, Host.ScreenHeight - s.y);
			return null;
		}

		// One line per scene object of that name: its screen point, whether its renderer is enabled, and its material's
		// colour (the first of _Color, _TintColor, _EmisColor set).
		static string Look(string name)
		{
			StringBuilder sb = new StringBuilder();
			foreach (GameObject g in Host.SceneObjects)
			{
				if (g.name != name) continue;
				Vector2 p;
				string error = ObjectPoint(g, out p);
				Renderer r = g.renderer;
				Material m = r != null ? r.sharedMaterial : null;
				Color c = default(Color);
				foreach (string property in new[] { "_Color", "_TintColor", "_EmisColor" })
				{
					if (m != null && c.Equals(default(Color))) c = m.GetColor(property);
				}
				sb.Append(sb.Length > 0 ? "\n" : "").Append(error ?? "object \"" + Escape(name) + "\" (" + N(p.x) + "," + N(p.y) + ") "
					+ (r != null && r.enabled ? "shown" : "hidden") + string.Format(" color {0:0.00} {1:0.00} {2:0.00} {3:0.00}", c.r, c.g, c.b, c.a));
			}
			return sb.Length > 0 ? sb.ToString() : "no object named \"" + name + "\" in the scene";
		}

		// ---- frames ----

		static void RunFrame()
		{
			if (!Host.QuitRequested) Host.RunFrame();
		}

		static void Frames(int n)
		{
			for (int i = 0; i < n && !Host.QuitRequested; i++) RunFrame();
		}

		// A few frames, then on while the screen is fading from one view to the next; once more if a new scene
		// was loaded meanwhile, so the screen shows it.
		static void Settle()
		{
			string scene = Host.SceneName;
			for (int pass = 0; pass < 2; pass++)
			{
				Frames(FramesAfterCommand);
				for (int i = 0; i < MaxSettleFrames && !Host.QuitRequested && Fading(); i++) RunFrame();
				if (Host.SceneName == scene) break;
				scene = Host.SceneName;
			}
		}

		static bool Fading()
		{
			foreach (GameObject g in Host.SceneObjects)
			{
				cameraFade fade = g.GetComponent<cameraFade>();
				if (fade != null && !fade.finishedFade) return true;
			}
			return false;
		}

		// ---- screen ----

		// Enabled GUITextures of the scene, in draw order (transform z), then creation order.
		static List<GUITexture> GUITextures()
		{
			List<GUITexture> list = new List<GUITexture>();
			foreach (GameObject g in Host.SceneObjects)
			{
				foreach (GUITexture gt in g.GetComponents<GUITexture>())
				{
					if (gt.enabled) list.Add(gt);
				}
			}
			List<GUITexture> sorted = new List<GUITexture>(list);
			sorted.Sort((a, b) => {
				int c = a.transform.position.z.CompareTo(b.transform.position.z);
				return c != 0 ? c : list.IndexOf(a).CompareTo(list.IndexOf(b));
			});
			return sorted;
		}

		// A legacy GUITexture covers localScale (viewport units) centred at position (viewport, origin bottom-left);
		// given here in GUI pixels (origin top-left, y down) like the widgets.
		static Rect ScreenRect(GUITexture gt)
		{
			Vector3 pos = gt.transform.position;
			Vector3 scale = gt.transform.localScale;
			float w = scale.x * Host.ScreenWidth, h = scale.y * Host.ScreenHeight;
			float x = pos.x * Host.ScreenWidth - 0.5f * w;
			float yUp = pos.y * Host.ScreenHeight + 0.5f * h;
			return new Rect(x, Host.ScreenHeight - yUp, w, h);
		}

		static string RectText(Rect r)
		{
			return "(" + N(r.x) + "," + N(r.y) + "," + N(r.width) + "," + N(r.height) + ")";
		}

		static string N(float v)
		{
			return Math.Round(v).ToString("0", CultureInfo.InvariantCulture);
		}

		static string Escape(string s)
		{
			return (s ?? "").Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\n", "\\n").Replace("\r", "\\r").Replace("\b", "\\b");
		}

		static string Unescape(string s)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c == '\\' && i + 1 < s.Length)
				{
					char n = s[++i];
					sb.Append(n == 'n' ? '\n' : n == 'b' ? '\b' : n == 'r' ? '\r' : n == 't' ? '\t' : n);
				}
				else sb.Append(c);
			}
			return sb.ToString();
		}

		static bool TryNumber(string s, out float v)
		{
			return float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out v);
		}
	}
}
