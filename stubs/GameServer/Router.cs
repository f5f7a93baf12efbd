// The stand-in game server's wire format, as the client code writes it (Tools.Misc, Network.NetworkTask):
// a form POST with "s" (session key) or "t" (temporary session key), "c" = Base64(Aes128(key, MessagePack(params))),
// "ec" = the same with Misc.ERROR_CRYPT_KEY, and plain fields before login. Replies are MessagePack maps carrying
// server_time and supported_version, sent as the X-BINARY-STATUS header says: "None", "Crypted",
// "Crypted And Compressed" (zlib, then Aes128) or "Error Crypted" (an error map under ERROR_CRYPT_KEY).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Ionic.Zlib;
using Microsoft.AspNetCore.Http;
using MiniJSON;
using Tools;

namespace GameServer
{
	// An error reply in the code's form: the code is the client's HttpError.ERROR / mst_error_message_id.
	public class ApiError : Exception
	{
		public readonly long Code;
		// more keys of the error reply (the service-end notice)
		public Dictionary<string, object> Extra;
		public ApiError(long code, string message) : base(message) { Code = code; }
	}

	public class Call
	{
		public string Endpoint;
		public Dictionary<string, object> Params = new Dictionary<string, object>();
		public Session Session;
		public byte[] Key;
		// what the reply is encrypted with, where it is not the request's key
		public byte[] ReplyKey;
		public bool Compress;
		public Dictionary<string, object> Player { get { return Session?.Player; } }
		public Dictionary<string, object> User { get { return State.User(Session.Player); } }
		public long Long(string name) { return Convert.ToInt64(Params[name]); }
		public string Str(string name) { return Params.TryGetValue(name, out object v) ? v as string : null; }
		public List<long> Longs(string name)
		{
			return Params.TryGetValue(name, out object v) && v is IEnumerable<object> l ? l.Select(Convert.ToInt64).ToList() : new List<long>();
		}
	}

	public class Router
	{
		public const int SUPPORTED_VERSION = 1;
		readonly State mState;
		readonly Api mApi;
		readonly string mAssets;
		readonly Partner mPartner;

		public Router(State state, string dataDir)
		{
			mState = state;
			mApi = new Api(state);
			mAssets = Path.Combine(dataDir, "assets");
			mPartner = new Partner(state, dataDir);
		}

		public async Task Handle(HttpContext ctx)
		{
			string path = ctx.Request.Path.Value.TrimStart('/');
			if (ctx.Request.Method == "GET" && path == "state")
			{
				string json;
				lock (mState.Lock) json = Json.Serialize(new Dictionary<string, object> { { "players", mState.Players }, { "unity_logs", mState.UnityLogs } });
				ctx.Response.ContentType = "application/json";
				await ctx.Response.WriteAsync(json);
				return;
			}
			if (path.StartsWith("v1/") || path == "gold/android_payment")
			{
				await mPartner.Handle(ctx, path);
				return;
			}
			if (ctx.Request.Method == "GET")
			{
				await Asset(ctx, path);
				return;
			}
			IFormCollection form = await ctx.Request.ReadFormAsync();
			byte[] body;
			string status;
			lock (mState.Lock) body = Api(path, form, out status);
			ctx.Response.Headers["X-BINARY-STATUS"] = status;
			ctx.Response.ContentType = "application/octet-stream";
			await ctx.Response.Body.WriteAsync(body, 0, body.Length);
		}

		// The asset server: files under data/assets by the URL's path; a missing one is a 404.
		async Task Asset(HttpContext ctx, string path)
		{
			string file = Path.GetFullPath(Path.Combine(mAssets, path));
			if (!file.StartsWith(Path.GetFullPath(mAssets)) || !File.Exists(file))
			{
				ctx.Response.StatusCode = 404;
				return;
			}
			await ctx.Response.SendFileAsync(file);
		}

		byte[] Api(string endpoint, IFormCollection form, out string status)
		{
			var call = new Call { Endpoint = endpoint };
			try
			{
				if (form.TryGetValue("s", out var s))
				{
					if (!mState.Sessions.TryGetValue(s, out call.Session)) throw new ApiError(Errors.SESSION, "session expired");
					call.Key = call.Session.Key;
				}
				else if (form.TryGetValue("t", out var t))
				{
					if (!mState.TmpKeys.TryGetValue(t, out call.Key)) throw new ApiError(Errors.SESSION, "temporary session expired");
				}
				foreach (var field in form)
				{
					if (field.Key == "c")
					{
						object c = Misc.decodeMessagePack(Misc.decryptAes(Misc.decodeBase64(field.Value), call.Key));
						if (c is Dictionary<string, object> map) foreach (var kv in map) call.Params[kv.Key] = kv.Value;
					}
					else if (field.Key != "s" && field.Key != "ec") call.Params[field.Key] = (string)field.Value;
				}

				Dictionary<string, object> reply = mApi.Call(call);
				reply["server_time"] = State.Now();
				reply["supported_version"] = (long)SUPPORTED_VERSION;
				byte[] packed = Misc.encodeMessagePack(reply);
				byte[] key = call.ReplyKey ?? call.Key;
				if (key == null) { status = call.Compress ? "Compressed" : "None"; return call.Compress ? ZlibStream.CompressBuffer(packed) : packed; }
				if (call.Compress) { status = "Crypted And Compressed"; return Misc.encryptAes(ZlibStream.CompressBuffer(packed), key); }
				status = "Crypted";
				return Misc.encryptAes(packed, key);
			}
			catch (Exception e)
			{
				ApiError error = e as ApiError ?? new ApiError(Errors.SYSTEM, e.Message);
				if (!(e is ApiError)) Console.Error.WriteLine(endpoint + ": " + e);
				Console.WriteLine(endpoint + " → error " + error.Code + " " + error.Message);
				var reply = new Dictionary<string, object> { { "error", error.Code }, { "error_message", error.Message } };
				if (error.Extra != null) foreach (var kv in error.Extra) reply[kv.Key] = kv.Value;
				status = "Error Crypted";
				return Misc.encryptAes(Misc.encodeMessagePack(reply), Misc.stringToByte(Misc.ERROR_CRYPT_KEY));
			}
		}
	}
}
