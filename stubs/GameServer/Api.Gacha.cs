// The stand-in game server's endpoints for gacha and the partner account.
// gacha/*: a draw takes its price (friend points, item 1400, or gems) from the player, adds the drawn cards and answers
// with them, the items, the gems, the gauge, and the collection ("book") as it was before the draw; the gauge draw
// needs a full gauge and empties it. gold/*: nothing is ever bought here (receipts are never valid; PaymentManager's
// own form of the purchase, which reads JSON text, is answered by Partner below). The partner account's side of the
// game API: the saved sign-in, the first-login bonus (achievement 33 of the account's bitset), the account transfer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public partial class Api
	{
		public const long FRIEND_POINT_ITEM = 1400;
		public const long PRICE_FRIEND_POINT = 1, PRICE_GEM = 2;
		// the partner account's first-login bonus: its achievement id and the friend points it gives
		public const int WELDAREN_LOGIN_ACHIEVEMENT = 33;
		public const long WELDAREN_LOGIN_REWARD = 100;
		// each card of a gauge schedule's draw adds this to the gauge
		public const long GAUGE_POINT_PER_CARD = 10;
		static readonly Random sRandom = new Random();

		void RegisterGacha()
		{
			On("gacha/lottery", c =>
			{
				var schedule = ActiveSchedule(c.Long("gacha_type"));
				if (schedule == null) throw new ApiError(Errors.INVALID, "no such gacha now");
				var gacha = Row("mst_gacha", "mst_gacha_id", schedule["mst_gacha_id"]);
				Pay(c.Player, (long)gacha["price_object_type"], (long)gacha["price_object_amount"]);
				var book = Book(c.Player);
				var cards = Draw(c.Player, (long)gacha["mst_gacha_card_id"], (long)gacha["card_amount"]);
				var gauge = c.Player.TryGetValue("gacha_gauge", out object g) ? g as Dictionary<string, object> : null;
				if (gauge != null && schedule.TryGetValue("mst_gacha_gauge_id", out object gid) && Equals(gid, gauge["mst_gacha_gauge_id"]))
					gauge["gacha_gauge_point"] = Math.Min((long)gauge["max_gauge_point"], (long)gauge["gacha_gauge_point"] + GAUGE_POINT_PER_CARD * cards.Count);
				return Reply("card", Cards(cards), "book", book, "item", Items(State.List(c.Player, "item")),
					"gold_amount", Gold(c.Player), "gacha_gauge", gauge);
			});
			On("gacha/lottery_gauge", c =>
			{
				var gauge = c.Player.TryGetValue("gacha_gauge", out object g) ? g as Dictionary<string, object> : null;
				if (gauge == null || !Equals(gauge["mst_gacha_gauge_id"], c.Long("mst_gacha_gauge_id"))) throw new ApiError(Errors.INVALID, "no such gauge");
				if ((long)gauge["gacha_gauge_point"] < (long)gauge["max_gauge_point"]) throw new ApiError(Errors.INVALID, "the gauge is not full");
				var mst = Row("mst_gacha_gauge", "mst_gacha_gauge_id", gauge["mst_gacha_gauge_id"]);
				var gacha = Row("mst_gacha", "mst_gacha_id", mst["mst_gacha_id"]);
				var book = Book(c.Player);
				var cards = Draw(c.Player, (long)gacha["mst_gacha_card_id"], (long)gacha["card_amount"]);
				gauge["gacha_gauge_point"] = 0L;
				return Reply("card", Cards(cards), "book", book, "gacha_gauge", gauge);
			});
			On("gacha/get_mst_gacha_cards", c =>
			{
				object mstGachaId = c.Long("gacha_type") != 0 ? ActiveSchedule(c.Long("gacha_type"))?["mst_gacha_id"] : c.Long("mst_gacha_id");
				var gacha = mstGachaId == null ? null : Row("mst_gacha", "mst_gacha_id", mstGachaId);
				if (gacha == null) throw new ApiError(Errors.INVALID, "no such gacha");
				return Reply("mst_gacha_card", GachaCards((long)gacha["mst_gacha_card_id"]).Cast<object>().ToList());
			});

			// gems: what the player has paid this month (nothing: nothing can be bought here)
			On("gold/get_total_payment", c => Reply("total_payment", c.Player.TryGetValue("total_payment", out object t) ? t : 0L));
			// the partner account, as the game server keeps it
			On("user/set_weldaren", c =>
			{
				string id = c.Str("weldaren_id"), password = c.Str("weldaren_password");
				if (Partner.Current?.Account(id, password) == null) throw new ApiError(Errors.INVALID, "not a partner account");
				c.Player["weldaren_id"] = id;
				c.Player["weldaren_password"] = password;
				return Reply();
			});
			On("achievement/check", c =>
			{
				if (Partner.Current?.AccountByUniqueId(c.Str("id")) == null) throw new ApiError(Errors.INVALID, "no such partner account");
				return Reply();
			});
			On("achievement/weldaren_login", c =>
			{
				var account = Partner.Current?.AccountByUniqueId(c.Str("id"));
				if (account == null) throw new ApiError(Errors.INVALID, "no such partner account");
				if (!Partner.SetAchievement(account, WELDAREN_LOGIN_ACHIEVEMENT)) throw new ApiError(Errors.INVALID, "the bonus was already given");
				AddItem(c.Player, FRIEND_POINT_ITEM, WELDAREN_LOGIN_REWARD);
				return Reply("reward", WELDAREN_LOGIN_REWARD, "gold_amount", Gold(c.Player));
			});
			// account transfer through the partner account: the device takes the player that the account signed in with
			On("auth/update_key_and_user", c =>
			{
				string userId = c.Str("content_user_id");
				if (Partner.Current?.AccountByContentUserId(userId) == null || !long.TryParse(userId, out long id)) throw new ApiError(Errors.NO_USER, "no linked player");
				var player = mState.PlayerById(id) ?? throw new ApiError(Errors.NO_USER, "no such user");
				return Reply("user_key", player["user_key"], "user_public_id", player["user_public_id"]);
			});
		}


		// the schedule of a gacha type that is on now
		Dictionary<string, object> ActiveSchedule(long gachaType)
		{
			string now = State.Now();
			return mState.Table("mst_gacha_schedule").Cast<Dictionary<string, object>>().FirstOrDefault(s =>
				(long)s["gacha_type"] == gachaType && string.CompareOrdinal((string)s["start_at"], now) <= 0 && string.CompareOrdinal(now, (string)s["end_at"]) <= 0);
		}

		IEnumerable<Dictionary<string, object>> GachaCards(long mstGachaCardId)
		{
			return mState.Table("mst_gacha_card").Cast<Dictionary<string, object>>().Where(r => (long)r["mst_gacha_card_id"] == mstGachaCardId);
		}

		static long Gold(Dictionary<string, object> player) { return player.TryGetValue("gold_amount", out object g) && g != null ? (long)g : 0L; }

		// The price of a draw or a purchase: friend points (item 1400) or gems; too few is refused.
		public static void Pay(Dictionary<string, object> player, long priceType, long amount)
		{
			if (priceType == PRICE_FRIEND_POINT)
			{
				var item = State.List(player, "item").Cast<Dictionary<string, object>>().FirstOrDefault(i => (long)i["mst_item_id"] == FRIEND_POINT_ITEM);
				long have = item == null ? 0 : (long)item["item_amount"];
				if (have < amount) throw new ApiError(Errors.INVALID, "not enough friend points");
				item["item_amount"] = have - amount;
			}
			else if (priceType == PRICE_GEM)
			{
				if (Gold(player) < amount) throw new ApiError(Errors.INVALID, "not enough gems");
				player["gold_amount"] = Gold(player) - amount;
			}
		}


		// The player's collection: every card id they have owned ("book"), as records {mst_card_id}.
		static List<object> Book(Dictionary<string, object> player)
		{
			var ids = State.List(player, "book").Cast<Dictionary<string, object>>().Select(b => (long)b["mst_card_id"])
				.Concat(State.List(player, "card").Cast<Dictionary<string, object>>().Select(r => (long)r["mst_card_id"]));
			return ids.Distinct().Select(id => (object)new Dictionary<string, object> { { "mst_card_id", id } }).ToList();
		}

		// Draws cards by weight from a gacha's card set and gives them to the player.
		List<object> Draw(Dictionary<string, object> player, long mstGachaCardId, long count)
		{
			var set = GachaCards(mstGachaCardId).ToList();
			long total = set.Sum(r => (long)r["weight"]);
			var drawn = new List<object>();
			for (long n = 0; n < count; n++)
			{
				long pick = sRandom.NextInt64(total);
				var row = set.First(r => (pick -= (long)r["weight"]) < 0);
				drawn.Add(NewCard(player, (long)row["mst_card_id"]));
			}
			return drawn;
		}
	}

	// The partner account service (WeldarenApi, under /v1/ on its own host): its own JSON, encrypted with
	// Weldaren.CryptManager under a common key handed out by /crypt/commonkey/https; it signs in the accounts of
	// data/partner.json and refuses any other id or password; each account keeps its achievement bitset (URL-safe
	// Base64, bit n = bit n%8 of byte n/8, as WeldarenCommon.checkNotActiveAchievement reads it) and the game key that
	// /user/content/setgamekey stores.
	// It also answers PaymentManager's own purchase post (gold/android_payment as JSON text): never valid.
	public class Partner
	{
		public const int CODE_SUCCESS = 20000, CODE_AUTH_FAILURE = 53001;
		public static Partner Current;
		readonly State mState;
		readonly List<Dictionary<string, object>> mAccounts = new List<Dictionary<string, object>>();
		// temp_key → common key; access key → (common key, account)
		readonly Dictionary<string, byte[]> mTempKeys = new Dictionary<string, byte[]>();
		readonly Dictionary<string, (byte[] Key, Dictionary<string, object> Account)> mSessions = new Dictionary<string, (byte[], Dictionary<string, object>)>();

		public Partner(State state, string dataDir)
		{
			mState = state;
			string file = System.IO.Path.Combine(dataDir, "partner.json");
			if (System.IO.File.Exists(file))
				foreach (Dictionary<string, object> a in (List<object>)((Dictionary<string, object>)MiniJSON.Json.Deserialize(System.IO.File.ReadAllText(file)))["accounts"])
					mAccounts.Add(a);
			Current = this;
		}

		public Dictionary<string, object> Account(string loginId, string password)
		{
			return mAccounts.FirstOrDefault(a => (string)a["login_id"] == loginId && (string)a["password"] == password);
		}
		public Dictionary<string, object> AccountByUniqueId(string uniqueId) { return mAccounts.FirstOrDefault(a => (string)a["unique_id"] == uniqueId); }
		public Dictionary<string, object> AccountByContentUserId(string userId)
		{
			return mAccounts.FirstOrDefault(a => a.TryGetValue("content_user_id", out object u) && (string)u == userId);
		}

		// Sets an achievement's bit; false when it was set already.
		public static bool SetAchievement(Dictionary<string, object> account, int achievement)
		{
			var bits = new List<byte>(Weldaren.WeldarenBase64.SafeBase64Decode((string)account["achievement"]));
			while (bits.Count <= achievement / 8) bits.Add(0);
			byte mask = (byte)(1 << (achievement % 8));
			if ((bits[achievement / 8] & mask) != 0) return false;
			bits[achievement / 8] |= mask;
			account["achievement"] = Weldaren.WeldarenBase64.SafeBase64Encode(bits.ToArray());
			return true;
		}

		// "a=1&b=2" → map (values as sent)
		static Dictionary<string, string> Query(string text)
		{
			var d = new Dictionary<string, string>();
			foreach (string part in (text ?? "").Split('&', StringSplitOptions.RemoveEmptyEntries))
			{
				int eq = part.IndexOf('=');
				if (eq > 0) d[part.Substring(0, eq)] = part.Substring(eq + 1);
			}
			return d;
		}

		static string Encrypt(byte[] key, Dictionary<string, object> reply)
		{
			var crypt = new Weldaren.CryptManager();
			crypt.SetKey(key);
			return crypt.Encrypt(MiniJSON.Json.Serialize(reply));
		}
		static string Decrypt(byte[] key, string text)
		{
			var crypt = new Weldaren.CryptManager();
			crypt.SetKey(key);
			return crypt.Decrypt(text);
		}

		// One request (the router hands over /v1/... and gold/android_payment): fields from the query and the form.
		public async System.Threading.Tasks.Task Handle(Microsoft.AspNetCore.Http.HttpContext ctx, string path)
		{
			var fields = ctx.Request.Query.ToDictionary(kv => kv.Key, kv => (string)kv.Value);
			if (ctx.Request.HasFormContentType) foreach (var kv in await ctx.Request.ReadFormAsync()) fields[kv.Key] = kv.Value;
			var (status, body) = Answer(path, fields);
			ctx.Response.StatusCode = status;
			ctx.Response.ContentType = "application/json";
			await Microsoft.AspNetCore.Http.HttpResponseWritingExtensions.WriteAsync(ctx.Response, body);
		}

		(int Status, string Body) Answer(string path, Dictionary<string, string> fields)
		{
			lock (mState.Lock)
			{
				if (path == "gold/android_payment")
					return (400, MiniJSON.Json.Serialize(new Dictionary<string, object> { { "error", Errors.INVALID }, { "error_message", "the receipt is not valid" } }));
				switch (path)
				{
					case "v1/crypt/commonkey/https":
					{
						var key = new byte[16];
						System.Security.Cryptography.RandomNumberGenerator.Fill(key);
						string temp = Guid.NewGuid().ToString("N");
						mTempKeys[temp] = key;
						return (200, MiniJSON.Json.Serialize(new Dictionary<string, object> { { "code", (long)CODE_SUCCESS }, { "common_key", Weldaren.WeldarenBase64.SafeBase64Encode(key) }, { "temp_key", temp } }));
					}
					case "v1/account/auth":
					{
						if (!fields.TryGetValue("temp_key", out string temp) || !mTempKeys.TryGetValue(temp, out byte[] key)) return (200, "");
						var p = Query(Decrypt(key, fields.TryGetValue("e", out string e) ? e : ""));
						var account = Account(p.GetValueOrDefault("login_id"), p.GetValueOrDefault("password"));
						if (account == null) return (200, Encrypt(key, new Dictionary<string, object> { { "code", (long)CODE_AUTH_FAILURE } }));
						mTempKeys.Remove(temp);
						if (!string.IsNullOrEmpty(p.GetValueOrDefault("content_user_id"))) account["content_user_id"] = p["content_user_id"];
						string access = Guid.NewGuid().ToString("N");
						mSessions[access] = (key, account);
						return (200, Encrypt(key, new Dictionary<string, object> { { "code", (long)CODE_SUCCESS }, { "key", access }, { "cog_key", Guid.NewGuid().ToString("N") }, { "unique_id", account["unique_id"] } }));
					}
				}
				// the signed-in calls: key=ACCESS&e=ENC(query); an unknown key gets an empty answer (the client reads it as an expired key)
				if (!fields.TryGetValue("key", out string accessKey) || !mSessions.TryGetValue(accessKey, out var session)) return (200, "");
				switch (path)
				{
					case "v1/content/achievement":
						return (200, Encrypt(session.Key, new Dictionary<string, object> { { "code", (long)CODE_SUCCESS }, { "achievement", session.Account["achievement"] } }));
					// the account keeps the game's update key, which a restore on another device looks up
					case "v1/user/content/setgamekey":
						session.Account["game_key"] = Query(Decrypt(session.Key, fields.GetValueOrDefault("e"))).GetValueOrDefault("game_key");
						return (200, Encrypt(session.Key, new Dictionary<string, object> { { "code", (long)CODE_SUCCESS } }));
					default:
						return (404, "");
				}
			}
		}
	}
}
