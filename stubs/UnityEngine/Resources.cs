// Stand-in for Unity's Resources (UnityEngine): assets read from a folder the host names, typed by file
// extension (.wav audio, .png/.jpg texture, .ttf/.otf/.fontsettings font, .anim animation clip). Written from
// the game's callers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class Resources
	{
		private static readonly Dictionary<string, Object> s_loaded = new Dictionary<string, Object>();
		private static string s_folder;

		/// <summary>The stand-in's own: the folder that stands for the game's Resources folder (null = none).</summary>
		public static string Folder
		{
			get { return s_folder; }
			set
			{
				s_folder = value;
				s_loaded.Clear();
			}
		}

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		/// <summary>The first file (by name) at path, extension aside, that gives an object of the type.</summary>
		public static Object Load(string path, Type systemTypeInstance)
		{
			if (s_folder == null) return null;
			string dir = Path.Combine(s_folder, Path.GetDirectoryName(path) ?? "");
			string file = Path.GetFileName(path);
			foreach (string f in Files(dir))
			{
				if (!string.Equals(Path.GetFileNameWithoutExtension(f), file, StringComparison.OrdinalIgnoreCase)) continue;
				Object obj = LoadFile(f);
				if (obj != null && systemTypeInstance.IsInstanceOfType(obj)) return obj;
			}
			return null;
		}

		public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }

		/// <summary>Every file of the folder at path (not its subfolders), by name, that gives an object of the type.</summary>
		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			List<Object> list = new List<Object>();
			if (s_folder == null) return list.ToArray();
			foreach (string f in Files(Path.Combine(s_folder, path)))
			{
				Object obj = LoadFile(f);
				if (obj != null && systemTypeInstance.IsInstanceOfType(obj)) list.Add(obj);
			}
			return list.ToArray();
		}

		internal static void ResetState() { s_loaded.Clear(); }

		private static List<string> Files(string dir)
		{
			List<string> files = Directory.Exists(dir) ? new List<string>(Directory.GetFiles(dir)) : new List<string>();
			files.Sort(StringComparer.Ordinal);
			return files;
		}

		private static Object LoadFile(string file)
		{
			Object obj;
			if (s_loaded.TryGetValue(file, out obj) && obj) return obj;
			string name = Path.GetFileNameWithoutExtension(file);
			switch (Path.GetExtension(file).ToLowerInvariant())
			{
				case ".wav": obj = LoadWav(file, name); break;
				case ".png":
				case ".jpg":
				case ".jpeg": obj = LoadImage(file, name); break;
				case ".ttf":
				case ".otf":
				case ".fontsettings": obj = new Font(name); break;
				case ".anim": obj = LoadAnimation(file, name); break;
				default: return null;
			}
			if (obj != null) s_loaded[file] = obj;
			else Debug.LogWarning("Resources: cannot read " + file);
			return obj;
		}

		// RIFF/WAVE: the "fmt " chunk gives channels, rate and sample size; the "data" chunk's size the length.
		private static AudioClip LoadWav(string file, string name)
		{
			byte[] b = File.ReadAllBytes(file);
			if (b.Length < 12 || Encoding.ASCII.GetString(b, 0, 4) != "RIFF" || Encoding.ASCII.GetString(b, 8, 4) != "WAVE") return null;
			int channels = 0, frequency = 0, bytesPerSample = 0, dataBytes = -1;
			for (int pos = 12; pos + 8 <= b.Length; )
			{
				string id = Encoding.ASCII.GetString(b, pos, 4);
				int size = BitConverter.ToInt32(b, pos + 4);
				if (id == "fmt " && pos + 24 <= b.Length)
				{
					channels = BitConverter.ToUInt16(b, pos + 10);
					frequency = BitConverter.ToInt32(b, pos + 12);
					bytesPerSample = (BitConverter.ToUInt16(b, pos + 22) + 7) / 8;
				}
				else if (id == "data") dataBytes = Math.Min(size, b.Length - pos - 8);
				if (size < 0) break;
				pos += 8 + size + (size & 1);
			}
			if (channels <= 0 || frequency <= 0 || bytesPerSample <= 0 || dataBytes < 0) return null;
			return AudioClip.Create(name, dataBytes / (channels * bytesPerSample), channels, frequency, false, false);
		}

		// PNG: width and height in the IHDR chunk; JPEG: in the first start-of-frame segment.
		private static Texture2D LoadImage(string file, string name)
		{
			byte[] b = File.ReadAllBytes(file);
			int width = 0, height = 0;
			if (b.Length >= 24 && b[0] == 0x89 && Encoding.ASCII.GetString(b, 12, 4) == "IHDR")
			{
				width = BigEndian(b, 16, 4);
				height = BigEndian(b, 20, 4);
			}
			else if (b.Length > 4 && b[0] == 0xFF && b[1] == 0xD8)
			{
				for (int pos = 2; pos + 9 < b.Length && b[pos] == 0xFF; pos += 2 + BigEndian(b, pos + 2, 2))
				{
					int marker = b[pos + 1];
					if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
					{
						height = BigEndian(b, pos + 5, 2);
						width = BigEndian(b, pos + 7, 2);
						break;
					}
				}
			}
			if (width <= 0 || height <= 0) return null;
			Texture2D tex = new Texture2D(width, height);
			tex.name = name;
			return tex;
		}

		// An animation clip placeholder: the file holds its length in seconds (empty: 1 second).
		private static AnimationClip LoadAnimation(string file, string name)
		{
			float length;
			if (!float.TryParse(File.ReadAllText(file).Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out length)) length = 1f;
			return AnimationClip.Blank(name, length);
		}

		private static int BigEndian(byte[] b, int pos, int count)
		{
			int v = 0;
			for (int i = 0; i < count; i++) v = (v << 8) | b[pos + i];
			return v;
		}
	}
}
