// Stand-in for Unity's WWW, WWWForm, AssetBundle, Caching and NetworkReachability (UnityEngine): WWW fetches
// http:// and file:// for real on a background task; bundles are named by their URL's file name and carry
// the prefab the host registered under that name. Written from the game's callers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

	public sealed class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> m_fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) { m_fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
	}

	public sealed class WWW : IDisposable, IDoneOnce
	{
		// Straight to the address (no proxy): the content server the host runs is on 127.0.0.1.
		private static readonly HttpClient s_http = new HttpClient(new SocketsHttpHandler { UseProxy = false });
		private static int s_pending;

		private readonly string m_url;
		private readonly CancellationTokenSource m_cancel = new CancellationTokenSource();
		private volatile bool m_done;
		private byte[] m_bytes = new byte[0];
		private string m_error;
		private float m_progress;
		private AssetBundle m_bundle;

		/// <summary>The stand-in's own: downloads still running (a host may wait for 0 to keep runs repeatable).</summary>
		public static int Pending { get { return Volatile.Read(ref s_pending); } }

		public WWW(string url) : this(url, null, -1) { }

		public WWW(string url, WWWForm form) : this(url, form, -1) { }

		private WWW(string url, WWWForm form, int cacheVersion)
		{
			m_url = url;
			if (cacheVersion >= 0 && Caching.IsCached(url, cacheVersion))
			{
				m_progress = 1f;
				m_done = true;
				return;
			}
			Interlocked.Increment(ref s_pending);
			Task.Run(() => Fetch(form, cacheVersion));
		}

		/// <summary>Done at once from the cache when it holds url at version; else downloads and caches it.</summary>
		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			return new WWW(url, null, Math.Max(0, version));
		}

		public string url { get { return m_url; } }
		public bool isDone { get { return m_done; } }
		bool IDoneOnce.IsDone { get { return m_done; } }
		public float progress { get { return m_done ? 1f : Volatile.Read(ref m_progress); } }
		public string error { get { return m_done ? m_error : null; } }
		public byte[] bytes { get { return m_done ? m_bytes : new byte[0]; } }

		public string text
		{
			get
			{
				if (!m_done) return "";
				string s = Encoding.UTF8.GetString(m_bytes);
				return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
			}
		}

		/// <summary>The bundle named by the URL's file name (without extension); null until a successful finish.</summary>
		public AssetBundle assetBundle
		{
			get
			{
				if (!m_done || m_error != null) return null;
				if (ReferenceEquals(m_bundle, null)) m_bundle = new AssetBundle(BundleName(m_url));
				return m_bundle;
			}
		}

		public void Dispose() { if (!m_done) m_cancel.Cancel(); }

		private async Task Fetch(WWWForm form, int cacheVersion)
		{
			try
			{
				Uri uri;
				if (!Uri.TryCreate(m_url, UriKind.Absolute, out uri)) m_error = "Malformed URL: " + m_url;
				else if (uri.IsFile)
				{
					if (File.Exists(uri.LocalPath)) m_bytes = await File.ReadAllBytesAsync(uri.LocalPath, m_cancel.Token);
					else m_error = "Couldn't open file " + uri.LocalPath;
				}
				else if (uri.Scheme == "http" || uri.Scheme == "https") await FetchHttp(uri, form);
				else m_error = "Unsupported URL: " + m_url;
				if (m_error == null && cacheVersion >= 0) Caching.Store(m_url, cacheVersion);
			}
			catch (OperationCanceledException) { m_error = "Aborted"; }
			catch (Exception e)
			{
				while (e.InnerException != null) e = e.InnerException;
				m_error = e.Message;
			}
			finally
			{
				m_done = true;
				Interlocked.Decrement(ref s_pending);
			}
		}

		private async Task FetchHttp(Uri uri, WWWForm form)
		{
			HttpRequestMessage request = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, uri);
			if (form != null) request.Content = new FormUrlEncodedContent(form.m_fields);
			using (HttpResponseMessage response = await s_http.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, m_cancel.Token))
			{
				long? length = response.Content.Headers.ContentLength;
				MemoryStream data = new MemoryStream();
				using (Stream body = await response.Content.ReadAsStreamAsync(m_cancel.Token))
				{
					byte[] buffer = new byte[16384];
					int n;
					while ((n = await body.ReadAsync(buffer, 0, buffer.Length, m_cancel.Token)) > 0)
					{
						data.Write(buffer, 0, n);
						if (length > 0) Volatile.Write(ref m_progress, Math.Min(0.99f, (float)data.Length / length.Value));
					}
				}
				m_bytes = data.ToArray();
				if (!response.IsSuccessStatusCode) m_error = (int)response.StatusCode + " " + response.ReasonPhrase;
			}
		}

		private static string BundleName(string url)
		{
			Uri uri;
			string path = Uri.TryCreate(url, UriKind.Absolute, out uri) ? Uri.UnescapeDataString(uri.AbsolutePath) : url;
			return Path.GetFileNameWithoutExtension(path);
		}
	}

	public sealed class AssetBundle : Object
	{
		private static readonly Dictionary<string, Object> s_mainAssets = new Dictionary<string, Object>();
		private readonly Object m_mainAsset;

		/// <summary>
		/// The host's: the object (a prefab) a bundle of this name carries as its mainAsset; null unregisters.
		/// The bundle file from the server only has to exist: the host holds the prefab data.
		/// </summary>
		public static void Register(string bundleName, Object mainAsset)
		{
			if (mainAsset == null) s_mainAssets.Remove(bundleName);
			else s_mainAssets[bundleName] = mainAsset;
		}

		internal AssetBundle(string bundleName)
		{
			name = bundleName;
			s_mainAssets.TryGetValue(bundleName, out m_mainAsset);
		}

		/// <summary>The registered object, or null when nothing was registered under this bundle's name.</summary>
		public Object mainAsset { get { return m_mainAsset; } }

		/// <summary>The bundle is gone (fake null); the host's registered objects stay, whatever the flag.</summary>
		public void Unload(bool unloadAllLoadedObjects) { m_destroyed = true; }
	}

	public static class Caching
	{
		private const string IndexFile = "cache.index";
		private static readonly object s_lock = new object();
		private static readonly HashSet<string> s_entries = new HashSet<string>();
		private static string s_folder;

		/// <summary>
		/// The stand-in's own: the folder of the cache's index file (null = memory only). Setting it reads the
		/// index, so a later run finds what an earlier one downloaded. One line an entry: version, space, the URL's file
		/// name escaped (as in Unity, a cached bundle is known by its file name and version; host and path are ignored).
		/// </summary>
		public static string Folder
		{
			get { return s_folder; }
			set
			{
				s_folder = value;
				Load();
			}
		}

		public static bool ready { get { return true; } }

		public static bool CleanCache()
		{
			lock (s_lock)
			{
				s_entries.Clear();
				Write();
			}
			return true;
		}

		internal static bool IsCached(string url, int version)
		{
			lock (s_lock) return s_entries.Contains(Entry(url, version));
		}

		internal static void Store(string url, int version)
		{
			lock (s_lock)
			{
				if (s_entries.Add(Entry(url, version))) Write();
			}
		}

		// Host.Reset: a memory-only cache is emptied, a folder's index is read again.
		internal static void ResetState() { Load(); }

		private static string Entry(string url, int version) { return version + " " + Uri.EscapeDataString(BundleFile(url)); }

		private static string BundleFile(string url)
		{
			Uri uri;
			return Path.GetFileName(Uri.TryCreate(url, UriKind.Absolute, out uri) ? Uri.UnescapeDataString(uri.AbsolutePath) : url);
		}

		private static void Load()
		{
			lock (s_lock)
			{
				s_entries.Clear();
				string path = s_folder == null ? null : Path.Combine(s_folder, IndexFile);
				if (path == null || !File.Exists(path)) return;
				foreach (string line in File.ReadAllLines(path)) if (line.Length > 0) s_entries.Add(line);
			}
		}

		private static void Write()
		{
			if (s_folder == null) return;
			Directory.CreateDirectory(s_folder);
			List<string> lines = new List<string>(s_entries);
			lines.Sort(StringComparer.Ordinal);
			string path = Path.Combine(s_folder, IndexFile);
			File.WriteAllLines(path + ".tmp", lines);
			File.Move(path + ".tmp", path, true);
		}
	}
}
