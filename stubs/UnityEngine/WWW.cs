// Stand-in for Unity's WWW, WWWForm, AssetBundle and Caching: real HTTP(S) through HttpClient.
// Setting UNITY_HOST_MAP points the host names that the code uses at this machine, as a hosts file would:
//   UNITY_HOST_MAP="api.example:80=127.0.0.1:18080,api.example:443=127.0.0.1:18443,assets.example=127.0.0.1"
// The URL keeps its host, port and scheme; only the connection goes to the mapped address, and the TLS
// certificate is trusted for mapped hosts alone. Without the setting, names resolve as usual.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public partial class WWWForm
	{
		readonly List<KeyValuePair<string, string>> mFields = new List<KeyValuePair<string, string>>();
		public WWWForm() { headers["Content-Type"] = "application/x-www-form-urlencoded"; }
		public Hashtable headers { get; } = new Hashtable();
		public void AddField(string name, string value) { mFields.Add(new KeyValuePair<string, string>(name, value ?? "")); }
		public byte[] data
		{
			get { return Encoding.UTF8.GetBytes(string.Join("&", mFields.Select(f => WWW.EscapeURL(f.Key) + "=" + WWW.EscapeURL(f.Value)))); }
		}
	}

	public partial class WWW : IDisposable
	{
		static readonly HttpClient sClient = MakeClient();
		readonly CancellationTokenSource mCancel = new CancellationTokenSource();
		volatile bool mDone;
		byte[] mBytes = new byte[0];
		string mError;
		Dictionary<string, string> mHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			if (url != null && url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
			{
				try { mBytes = File.ReadAllBytes(new Uri(url).LocalPath); }
				catch (Exception e) { mError = e.Message; }
				mDone = true;
				return;
			}
			Task.Run(() => Send(url, postData, headers));
		}
		/// <summary>
		/// The version is ignored and nothing is cached, so each call downloads anew, unlike Unity,
		/// which keeps the bundle cached under that version.
		/// </summary>
		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }

		async Task Send(string url, byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
				if (postData != null) request.Content = new ByteArrayContent(postData);
				if (headers != null)
					foreach (var h in headers)
					{
						if (request.Content != null && h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
						{
							request.Content.Headers.Remove(h.Key);
							request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
						}
						else request.Headers.TryAddWithoutValidation(h.Key, h.Value);
					}
				using (HttpResponseMessage response = await sClient.SendAsync(request, mCancel.Token))
				{
					mBytes = await response.Content.ReadAsByteArrayAsync();
					var hs = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
					hs["STATUS"] = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
					foreach (var h in response.Headers.Concat(response.Content.Headers)) hs[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					mHeaders = hs;
					if (!response.IsSuccessStatusCode) mError = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				mError = e is OperationCanceledException ? "aborted" : (e.InnerException ?? e).Message;
			}
			finally { mDone = true; }
		}

		public string url { get; private set; }
		public bool isDone { get { return mDone; } }
		public string error { get { return mDone ? mError : null; } }
		/// <summary>
		/// Stays 0 until the request ends and then jumps to 1, unlike Unity, which reports the
		/// download's progress between them; uploadProgress below does the same.
		/// </summary>
		public float progress { get { return mDone ? 1f : 0f; } }
		public float uploadProgress { get { return mDone ? 1f : 0f; } }
		public byte[] bytes { get { return mDone ? mBytes : new byte[0]; } }
		public string text
		{
			get
			{
				if (!mDone) return "";
				string s = Encoding.UTF8.GetString(mBytes);
				return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
			}
		}
		public Dictionary<string, string> responseHeaders { get { return mDone ? mHeaders : new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase); } }
		/// <summary>
		/// Always a new blank 2×2 texture, whatever was downloaded, unlike Unity, which builds the
		/// texture from the downloaded image.
		/// </summary>
		public Texture2D texture { get { return new Texture2D(2, 2); } }
		public AssetBundle assetBundle { get { return mDone && mError == null ? new AssetBundle(mBytes, url) : null; } }
		public void Dispose() { if (!mDone) mCancel.Cancel(); }

		public static string EscapeURL(string s) { return Uri.EscapeDataString(s ?? "").Replace("%20", "+"); }

		// ---- the host setting ----
		static readonly Dictionary<string, string> sHostMap = ReadHostMap();
		static Dictionary<string, string> ReadHostMap()
		{
			var map = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			string s = Environment.GetEnvironmentVariable("UNITY_HOST_MAP") ?? "";
			foreach (string entry in s.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string[] kv = entry.Split('=');
				if (kv.Length == 2) map[kv[0].Trim()] = kv[1].Trim();
			}
			return map;
		}
		// host:port → the address to connect to, or null where the setting names neither.
		internal static string MappedAddress(string host, int port)
		{
			if (sHostMap.TryGetValue(host + ":" + port, out string to)) return to.Contains(":") ? to : to + ":" + port;
			if (sHostMap.TryGetValue(host, out to)) return to.Contains(":") ? to : to + ":" + port;
			return null;
		}
		static bool IsMappedHost(string host)
		{
			return host != null && sHostMap.Keys.Any(k => k.Split(':')[0].Equals(host, StringComparison.OrdinalIgnoreCase));
		}
		static HttpClient MakeClient()
		{
			var handler = new SocketsHttpHandler
			{
				UseCookies = false,
				ConnectCallback = async (context, token) =>
				{
					string host = context.DnsEndPoint.Host;
					int port = context.DnsEndPoint.Port;
					string mapped = MappedAddress(host, port);
					if (mapped != null)
					{
						int colon = mapped.LastIndexOf(':');
						host = mapped.Substring(0, colon);
						port = int.Parse(mapped.Substring(colon + 1));
					}
					var socket = new Socket(SocketType.Stream, ProtocolType.Tcp) { NoDelay = true };
					try { await socket.ConnectAsync(host, port, token); }
					catch { socket.Dispose(); throw; }
					return new NetworkStream(socket, true);
				},
			};
			handler.SslOptions.RemoteCertificateValidationCallback = (sender, cert, chain, errors) =>
				errors == System.Net.Security.SslPolicyErrors.None || IsMappedHost((sender as System.Net.Security.SslStream)?.TargetHostName);
			return new HttpClient(handler) { Timeout = Timeout.InfiniteTimeSpan };
		}
	}

	// A bundle over the downloaded bytes: a TextAsset loaded from it holds them as text; anything else is blank.
	public partial class AssetBundle : Object
	{
		readonly byte[] mBytes;
		public AssetBundle(byte[] bytes, string url) { mBytes = bytes; name = url; }
		public Object mainAsset { get { return Load(name, typeof(TextAsset)); } }
		public Object Load(string assetName, Type type)
		{
			if (type == typeof(TextAsset) || type == typeof(Object))
				return new TextAsset(Encoding.UTF8.GetString(mBytes)) { name = assetName };
			return Resources.Blank(assetName, type);
		}
		public AssetBundleRequest LoadAsync(string assetName, Type type) { return new AssetBundleRequest { asset = Load(assetName, type), isDone = true }; }
		/// <summary>
		/// Does nothing in this stub, unlike Unity, which frees the bundle and, when asked, the
		/// objects loaded from it.
		/// </summary>
		public void Unload(bool unloadAllLoadedObjects) { }
	}
	public partial class AssetBundleRequest : AsyncOperation { public Object asset { get; internal set; } }
	public static partial class Caching
	{
		public static bool enabled { get { return true; } }
		public static bool ready { get { return true; } }
	}
}
