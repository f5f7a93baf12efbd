// The stand-in game server's endpoints: each answers with the keys and types that the client reads, and changes the
// state as the call says. One partial file per part of the game API.
using System;
using System.Collections.Generic;

namespace GameServer
{
	// Error codes of the stand-in; each has an mst_error_message row in data/master.json that says how the client shows it.
	public static class Errors
	{
		public const long SYSTEM = 300000;
		public const long SESSION = 300001;
		public const long INVALID = 300002;
		public const long NO_USER = 300003;
		public const long UNKNOWN_ENDPOINT = 300004;
		public const long SERVICE_END = 300005;
	}

	public partial class Api
	{
		readonly State mState;
		readonly Dictionary<string, Func<Call, Dictionary<string, object>>> mHandlers = new Dictionary<string, Func<Call, Dictionary<string, object>>>();

		public Api(State state)
		{
			mState = state;
			RegisterAuth();
			RegisterPagedata();
			RegisterMenus();
			RegisterCharacter();
			RegisterBattle();
			RegisterGacha();
		}

		void On(string endpoint, Func<Call, Dictionary<string, object>> handler) { mHandlers[endpoint] = handler; }

		public Dictionary<string, object> Call(Call call)
		{
			if (!mHandlers.TryGetValue(call.Endpoint, out var handler)) throw new ApiError(Errors.UNKNOWN_ENDPOINT, "unknown endpoint " + call.Endpoint);
			Console.WriteLine(call.Endpoint);
			CheckServiceEnd(call);
			return handler(call);
		}

		static Dictionary<string, object> Reply(params object[] keyValues)
		{
			var d = new Dictionary<string, object>();
			for (int i = 0; i + 1 < keyValues.Length; i += 2) d[(string)keyValues[i]] = keyValues[i + 1];
			return d;
		}

		static string NewKey(int length)
		{
			const string chars = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
			var random = new Random();
			var s = new char[length];
			for (int i = 0; i < length; i++) s[i] = chars[random.Next(chars.Length)];
			return new string(s);
		}
	}
}
