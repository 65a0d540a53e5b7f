// Stand-in for the game's server (not rebuilt): serves the content folder (asset.tbd and one file per asset
// bundle) over HTTP on 127.0.0.1 at a free port, and records the push tokens TbGCMManager posts.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace GameServer
{
	public sealed class ContentServer : IDisposable
	{
		private readonly HttpListener m_listener = new HttpListener();
		private readonly string m_folder;

		/// <summary>The version string and number asset.tbd announces (from the content folder unless set).</summary>
		public string Version;
		public string VersionNumber;

		/// <summary>Bundle names whose download fails (answered 500); "asset" fails asset.tbd.</summary>
		public readonly HashSet<string> FailingBundles = new HashSet<string>();

		/// <summary>Every token post received: token, param, app, os (the fields sent).</summary>
		public readonly List<Dictionary<string, string>> Tokens = new List<Dictionary<string, string>>();

		/// <summary>Paths requested, in order.</summary>
		public readonly List<string> Requests = new List<string>();

		public string BaseUrl { get; private set; }
		public string TokenReceiverUrl { get { return BaseUrl + "token"; } }

		public ContentServer(string contentFolder = null)
		{
			m_folder = contentFolder ?? Path.Combine(AppContext.BaseDirectory, "content");
			string[] info = File.ReadAllText(Path.Combine(m_folder, "asset.tbd")).Split('|');
			Version = info[0];
			VersionNumber = info[1];
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			BaseUrl = "http://127.0.0.1:" + port + "/";
			m_listener.Prefixes.Add(BaseUrl);
			m_listener.Start();
			new Thread(Serve) { IsBackground = true }.Start();
		}

		private void Serve()
		{
			while (m_listener.IsListening)
			{
				HttpListenerContext ctx;
				try { ctx = m_listener.GetContext(); }
				catch (Exception) { return; }
				try { Answer(ctx); }
				catch (Exception) { }
				finally { ctx.Response.Close(); }
			}
		}

		private void Answer(HttpListenerContext ctx)
		{
			string path = ctx.Request.Url.AbsolutePath.TrimStart('/');
			lock (Requests) Requests.Add(path);
			if (path == "token" && ctx.Request.HttpMethod == "POST")
			{
				string body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
				Dictionary<string, string> fields = new Dictionary<string, string>();
				foreach (string pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
				{
					int eq = pair.IndexOf('=');
					string key = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
					fields[key] = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
				}
				lock (Tokens) Tokens.Add(fields);
				Write(ctx, 200, "registered " + (fields.ContainsKey("token") ? fields["token"] : ""));
				return;
			}
			if (FailingBundles.Contains(Path.GetFileNameWithoutExtension(path))) { Write(ctx, 500, "failed"); return; }
			if (path == "asset.tbd")
			{
				Write(ctx, 200, Version + "|" + VersionNumber + "|x|" + BaseUrl);
				return;
			}
			string file = Path.Combine(m_folder, path);
			if (path.Contains("..") || !File.Exists(file)) { Write(ctx, 404, "not found"); return; }
			byte[] data = File.ReadAllBytes(file);
			ctx.Response.StatusCode = 200;
			ctx.Response.OutputStream.Write(data, 0, data.Length);
		}

		private static void Write(HttpListenerContext ctx, int status, string text)
		{
			byte[] data = Encoding.UTF8.GetBytes(text);
			ctx.Response.StatusCode = status;
			ctx.Response.OutputStream.Write(data, 0, data.Length);
		}

		/// <summary>One line of what the server received: asset.tbd reads, bundle downloads, token posts.</summary>
		public string Report()
		{
			List<string> requests, tokens = new List<string>();
			lock (Requests) requests = new List<string>(Requests);
			lock (Tokens)
				foreach (Dictionary<string, string> t in Tokens)
				{
					List<string> fields = new List<string>();
					foreach (KeyValuePair<string, string> f in t) fields.Add(f.Key + "=" + f.Value);
					tokens.Add("{" + string.Join(", ", fields) + "}");
				}
			return "server: asset.tbd " + requests.FindAll(r => r == "asset.tbd").Count + ", bundles " + requests.FindAll(r => r.EndsWith(".assetbundle")).Count
				+ ", token posts " + tokens.Count + (tokens.Count > 0 ? " " + string.Join(" ", tokens) : "");
		}

		/// <summary>Stops answering (connections to it are refused); a second call does nothing.</summary>
		public void Dispose()
		{
			if (m_listener.IsListening) m_listener.Stop();
			m_listener.Close();
		}
	}
}
