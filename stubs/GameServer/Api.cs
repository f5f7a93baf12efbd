// The stand-in game server's endpoints: each answers with the keys and types that the client reads, and changes the
// state as the call says. One partial file per part of the game API.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	// Error codes of the stand-in; each has an mst_error_message row in data/master/common.json that says how the client shows it.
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

		// A master row by a column's value, and all rows with it (numbers compare by value).
		Dictionary<string, object> Row(string table, string key, object value)
		{
			return mState.Table(table).Cast<Dictionary<string, object>>().FirstOrDefault(r => r.TryGetValue(key, out object v) && Same(v, value));
		}
		List<object> Rows(string table, string key, object value)
		{
			return mState.Table(table).Cast<Dictionary<string, object>>().Where(r => r.TryGetValue(key, out object v) && Same(v, value)).ToList<object>();
		}
		static bool Same(object a, object b)
		{
			return a is IConvertible && b is IConvertible && !(a is string) && !(b is string) ? Convert.ToDouble(a) == Convert.ToDouble(b) : Equals(a, b);
		}

		// The player's record of an item, made with amount 0 (and its master's columns, as the player's item records
		// carry them) when the player has none; and adding to it.
		Dictionary<string, object> Item(Dictionary<string, object> player, long mstItemId)
		{
			var items = State.List(player, "item");
			var item = items.Cast<Dictionary<string, object>>().FirstOrDefault(i => (long)i["mst_item_id"] == mstItemId);
			if (item == null)
			{
				var master = mState.Table("mst_item").Cast<Dictionary<string, object>>().FirstOrDefault(m => (long)m["mst_item_id"] == mstItemId);
				item = master == null ? new Dictionary<string, object>() : master.Where(kv => kv.Key != "max_item_amount").ToDictionary(kv => kv.Key, kv => kv.Value);
				item["mst_item_id"] = mstItemId;
				item["item_amount"] = 0L;
				items.Add(item);
			}
			return item;
		}
		Dictionary<string, object> AddItem(Dictionary<string, object> player, long mstItemId, long amount)
		{
			var item = Item(player, mstItemId);
			item["item_amount"] = (long)item["item_amount"] + amount;
			return item;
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
