// Stand-in for Unity's PlayerPrefs (UnityEngine): typed values by key, kept in a file the host names and
// written on Save and on Application.Quit. Written from the game's callers.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		private static readonly Dictionary<string, object> s_values = new Dictionary<string, object>();
		private static string s_filePath;

		/// <summary>
		/// The stand-in's own: the file the values live in (null = memory only). Setting it replaces the values
		/// with the file's, or with none if there is no file yet. One line a value: type (i, f, s), key and value
		/// separated by tabs, escaped (see Escape).
		/// </summary>
		public static string FilePath
		{
			get { return s_filePath; }
			set
			{
				s_filePath = value;
				Load();
			}
		}

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { object v; return s_values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue; }
		public static void SetInt(string key, int value) { s_values[key] = value; }

		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { object v; return s_values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue; }
		public static void SetFloat(string key, float value) { s_values[key] = value; }

		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { object v; return s_values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue; }
		public static void SetString(string key, string value) { s_values[key] = value ?? ""; }

		public static bool HasKey(string key) { return s_values.ContainsKey(key); }
		public static void DeleteKey(string key) { s_values.Remove(key); }
		public static void DeleteAll() { s_values.Clear(); }

		public static void Save()
		{
			if (s_filePath == null) return;
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, object> pair in s_values)
			{
				string type, text;
				if (pair.Value is int) { type = "i"; text = ((int)pair.Value).ToString(CultureInfo.InvariantCulture); }
				else if (pair.Value is float) { type = "f"; text = ((float)pair.Value).ToString("R", CultureInfo.InvariantCulture); }
				else { type = "s"; text = (string)pair.Value; }
				sb.Append(type).Append('\t').Append(Escape(pair.Key)).Append('\t').Append(Escape(text)).Append('\n');
			}
			string dir = Path.GetDirectoryName(Path.GetFullPath(s_filePath));
			Directory.CreateDirectory(dir);
			string temp = s_filePath + ".tmp";
			File.WriteAllText(temp, sb.ToString(), new UTF8Encoding(false));
			File.Move(temp, s_filePath, true);
		}

		// Host.Reset: memory-only values are gone, the file's are read again.
		internal static void ResetState() { Load(); }

		private static void Load()
		{
			s_values.Clear();
			if (s_filePath == null || !File.Exists(s_filePath)) return;
			foreach (string line in File.ReadAllText(s_filePath, Encoding.UTF8).Split('\n'))
			{
				string[] parts = line.Split('\t');
				if (parts.Length != 3) continue;
				string key = Unescape(parts[1]), text = Unescape(parts[2]);
				int i;
				float f;
				if (parts[0] == "i" && int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) s_values[key] = i;
				else if (parts[0] == "f" && float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out f)) s_values[key] = f;
				else if (parts[0] == "s") s_values[key] = text;
			}
		}

		// Backslash doubled; control characters and surrogates as \uXXXX, so any string survives.
		private static string Escape(string s)
		{
			StringBuilder sb = new StringBuilder(s.Length);
			foreach (char c in s)
			{
				if (c == '\\') sb.Append("\\\\");
				else if (c < ' ' || char.IsSurrogate(c)) sb.Append("\\u").Append(((int)c).ToString("x4"));
				else sb.Append(c);
			}
			return sb.ToString();
		}

		private static string Unescape(string s)
		{
			StringBuilder sb = new StringBuilder(s.Length);
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] == '\\' && i + 5 < s.Length && s[i + 1] == 'u')
				{
					sb.Append((char)int.Parse(s.Substring(i + 2, 4), NumberStyles.HexNumber));
					i += 5;
				}
				else if (s[i] == '\\' && i + 1 < s.Length) sb.Append(s[++i]);
				else sb.Append(s[i]);
			}
			return sb.ToString();
		}
	}
}
