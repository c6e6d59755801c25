// Stand-in for the Unity engine: PlayerPrefs (ints, floats, strings; Save writes Host.PrefsFile).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		// Kept per key with its type; a missing key (or one of another type) reads as 0, 0f or "".
		static readonly Dictionary<string, object> values = new Dictionary<string, object>();

		public static int GetInt(string key) { object v; return values.TryGetValue(key, out v) && v is int ? (int)v : 0; }
		public static float GetFloat(string key) { object v; return values.TryGetValue(key, out v) && v is float ? (float)v : 0f; }
		public static string GetString(string key) { object v; return values.TryGetValue(key, out v) && v is string ? (string)v : ""; }

		public static void SetInt(string key, int value) { values[key] = value; }
		public static void SetFloat(string key, float value) { values[key] = value; }
		public static void SetString(string key, string value) { values[key] = value ?? ""; }

		// File format: one "i|f|s <tab> key <tab> value" a line, with \\, \t, \n, \r escaped.
		public static void Save()
		{
			// Unlike Unity, which saves to a per-platform store, Save here writes only the file
			// named by Host.PrefsFile. It writes nothing when that name is null or empty.
			string file = Host.PrefsFile;
			if (string.IsNullOrEmpty(file)) return;
			List<string> keys = new List<string>(values.Keys);
			keys.Sort(StringComparer.Ordinal);
			StringBuilder sb = new StringBuilder();
			foreach (string k in keys)
			{
				object v = values[k];
				string kind = v is int ? "i" : v is float ? "f" : "s";
				string text = v is float ? ((float)v).ToString("R", CultureInfo.InvariantCulture)
					: v is int ? ((int)v).ToString(CultureInfo.InvariantCulture) : (string)v;
				sb.Append(kind).Append('\t').Append(Escape(k)).Append('\t').Append(Escape(text)).Append('\n');
			}
			File.WriteAllText(file, sb.ToString());
		}

		internal static void Clear() { values.Clear(); }

		internal static void LoadFile(string file)
		{
			values.Clear();
			if (string.IsNullOrEmpty(file) || !File.Exists(file)) return;
			foreach (string line in File.ReadAllLines(file))
			{
				string[] p = line.Split('\t');
				if (p.Length != 3) continue;
				string key = Unescape(p[1]), text = Unescape(p[2]);
				int i;
				float f;
				if (p[0] == "i" && int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) values[key] = i;
				else if (p[0] == "f" && float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out f)) values[key] = f;
				else if (p[0] == "s") values[key] = text;
			}
		}

		static string Escape(string s)
		{
			return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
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
					sb.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
				}
				else sb.Append(c);
			}
			return sb.ToString();
		}
	}
}
