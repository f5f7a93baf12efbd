// The stand-in game server's endpoints for home and menus: home, user settings, login board, news, present box,
// friends, greetings (the board), push settings, campaign codes, purchase history and the account transfer keys.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public partial class Api
	{
		// friend_status as Network.Friend names them, seen from the record's owner
		const long FRIEND_REQUEST = 1, FRIEND_WAIT = 2, FRIEND_ACCEPTED = 3;
		// players shown on one page of the friend list (the client shows at most 10) and of a board
		const int FRIEND_PAGE = 10, GREETING_PAGE = 5;
		// the most gems a player holds (MenuPresentSceneManager.MAX_GEM); friend points for a post on a friend's board
		const long MAX_GEM = 9999, GREETING_FRIEND_POINT = 10;

		void RegisterMenus()
		{
			On("home/access", c => Reply(
				"news", State.List(c.Player, "news"),
				"unreceived_count", (long)State.List(c.Player, "box").Count,
				"friend_notify_count", (long)State.List(c.Player, "friend").Cast<Dictionary<string, object>>().Count(f => (long)f["friend_status"] == FRIEND_WAIT),
				"message", Board(c.Player).FirstOrDefault()));
			On("home/other", c =>
			{
				var other = OtherPlayer(c.Long("user_id"));
				return Reply("user", UserView(other), "fighter", LeaderFighter(other), "card", LeaderCard(other),
					"friend", FriendOf(c.Player, c.Long("user_id")));
			});

			// ---- the player's own record ----
			On("user/agreement", c => { c.User["agreement_state"] = c.Long("agreement_state"); return Reply("user", c.User); });
			On("user/tutorial", c => { c.User["tutorial_state"] = c.Long("tutorial_state"); return Reply("user", c.User); });
			On("user/message", c => { c.User["user_message"] = c.Str("message") ?? ""; return Reply("user", c.User); });
			On("user/name", c =>
			{
				string name = c.Str("user_name");
				if (string.IsNullOrEmpty(name)) throw new ApiError(Errors.INVALID, "user_name is empty");
				c.User["user_name"] = name;
				return Reply("user", c.User);
			});

			// ---- login board: one stamp a day on the board running now ----
			On("loginboard/stamp", c =>
			{
				var board = mState.Table("mst_login_board").Cast<Dictionary<string, object>>()
					.Where(b => Running(b)).OrderByDescending(b => (long)b["priority"]).FirstOrDefault();
				var none = Reply("object_type", 0L, "object_id", 0L, "object_amount", 0L);
				if (board == null) return Reply("reward", none, "unreceived_count", (long)State.List(c.Player, "box").Count);
				long boardId = (long)board["mst_login_board_id"];
				var mine = State.List(c.Player, "login_board").Cast<Dictionary<string, object>>().FirstOrDefault(b => (long)b["mst_login_board_id"] == boardId);
				if (mine == null) State.List(c.Player, "login_board").Add(mine = new Dictionary<string, object> { { "mst_login_board_id", boardId }, { "login_count", 0L }, { "stamped_at", "" } });
				string today = DateTime.Now.ToString("yyyy-MM-dd");
				object reward = none;
				var rewards = mState.Table("mst_login_board_reward").Cast<Dictionary<string, object>>().Where(r => (long)r["mst_login_board_id"] == boardId).OrderBy(r => (long)r["login_count"]).ToList();
				if ((string)mine["stamped_at"] != today && (long)mine["login_count"] < rewards.Count)
				{
					// today's reward goes to the present box; login_count is the number of stamps before today's
					var r = rewards[(int)(long)mine["login_count"]];
					reward = r;
					AddToBox(c.Player, (long)r["object_type"], (long)r["object_id"], (long)r["object_amount"], 4 /* LOGINBOARD */, "");
					mine["login_count"] = (long)mine["login_count"] + 1;
					mine["stamped_at"] = today;
				}
				return Reply("reward", reward, "unreceived_count", (long)State.List(c.Player, "box").Count);
			});

			// ---- news ----
			On("news/read", c =>
			{
				long id = c.Long("mst_news_id");
				foreach (Dictionary<string, object> n in State.List(c.Player, "news"))
					if ((long)n["mst_news_id"] == id && n["readed_at"] == null) n["readed_at"] = State.Now();
				return Reply("news_details", mState.Table("mst_news_detail").Cast<Dictionary<string, object>>().Where(d => (long)d["mst_news_id"] == id).ToList<object>());
			});
			On("news/read_all", c =>
			{
				foreach (Dictionary<string, object> n in State.List(c.Player, "news"))
					if (n["readed_at"] == null) n["readed_at"] = State.Now();
				return Reply("news", State.List(c.Player, "news"));
			});

			// ---- present box ----
			On("box/get", c => Reply("box", BoxRecords(c.Player), "unreceived_count", (long)State.List(c.Player, "box").Count));
			On("box/receive", c =>
			{
				var ids = c.Longs("box_ids");
				var box = State.List(c.Player, "box");
				var fighters = new List<object>(); var items = new List<object>(); var cards = new List<object>();
				foreach (Dictionary<string, object> b in box.Cast<Dictionary<string, object>>().Where(b => ids.Contains((long)b["box_id"])).ToList())
				{
					switch ((long)b["box_type"])
					{
						case 1: // an item, up to its mst_item max_item_amount; what does not fit stays in the box
							{
								var item = Item(c.Player, (long)b["mst_item_id"]);
								long max = MaxItemAmount((long)b["mst_item_id"]);
								if ((long)item["item_amount"] + (long)b["item_amount"] > max) continue;
								item["item_amount"] = (long)item["item_amount"] + (long)b["item_amount"];
								if (!items.Contains(item)) items.Add(item);
								break;
							}
						case 2: // gems, up to MAX_GEM
							{
								long gold = (long)c.Player.GetValueOrDefault("gold_amount", 0L);
								if (gold + (long)b["gold_amount"] > MAX_GEM) continue;
								c.Player["gold_amount"] = gold + (long)b["gold_amount"];
								break;
							}
						case 3: // a card
							{
								cards.Add(NewCard(c.Player, (long)b["mst_card_id"]));
								break;
							}
						case 4: // a fighter not held yet
							{
								long id = (long)b["mst_fighter_id"];
								if (!State.List(c.Player, "fighter").Cast<Dictionary<string, object>>().Any(f => (long)f["mst_fighter_id"] == id))
								{
									var f = new Dictionary<string, object> { { "mst_fighter_id", id }, { "fighter_level", 1L }, { "fighter_exp", 0L }, { "fighter_grade", 1L } };
									State.List(c.Player, "fighter").Add(f);
									fighters.Add(f);
								}
								break;
							}
					}
					box.Remove(b);
				}
				return Reply("fighter", Fighters(fighters), "item", Items(items), "card", Cards(cards),
					"gold", (long)c.Player.GetValueOrDefault("gold_amount", 0L), "fighter_powerup_item", new List<object>(),
					"unreceived_count", (long)box.Count);
			});

			// ---- friends ----
			On("friend/list", c =>
			{
				long status = c.Long("friend_status"), page = Math.Max(1, c.Long("now_page"));
				var all = State.List(c.Player, "friend").Cast<Dictionary<string, object>>().Where(f => (long)f["friend_status"] == status).ToList();
				all = Sorted(all, c.Long("list_type"));
				long last = Math.Max(1, (all.Count + FRIEND_PAGE - 1) / FRIEND_PAGE);
				var shown = all.Skip((int)(page - 1) * FRIEND_PAGE).Take(FRIEND_PAGE).ToList();
				var others = shown.Select(f => OtherPlayer((long)f["friend_user_id"])).ToList();
				return Reply("friend", shown.ToList<object>(), "user", others.Select(UserView).ToList<object>(),
					"card", others.Select(LeaderCard).ToList<object>(), "first_page", 1L, "last_page", last, "total", (long)all.Count,
					"arena_rankings", new List<object>(), "arena_users", new List<object>());
			});
			On("friend/search", c =>
			{
				var found = mState.Players.Cast<Dictionary<string, object>>().FirstOrDefault(p => (string)p.GetValueOrDefault("user_public_id") == c.Str("user_public_id"));
				if (found == null) throw new ApiError(Errors.INVALID, "no player with this id");
				return Reply("found_user", UserView(found), "found_user_card", LeaderCard(found), "found_friend", FriendOf(c.Player, UserId(found)));
			});
			On("friend/request", c =>
			{
				long other = c.Long("friend_user_id");
				var player = OtherPlayer(other);
				if (other == UserId(c.Player) || FriendOf(c.Player, other) != null) throw new ApiError(Errors.INVALID, "already in the friend list");
				SetFriend(c.Player, other, FRIEND_REQUEST);
				SetFriend(player, UserId(c.Player), FRIEND_WAIT);
				return Reply();
			});
			On("friend/accept", c =>
			{
				long other = c.Long("friend_user_id");
				var mine = FriendOf(c.Player, other);
				if (mine == null || (long)mine["friend_status"] != FRIEND_WAIT) throw new ApiError(Errors.INVALID, "no request from this player");
				SetFriend(c.Player, other, FRIEND_ACCEPTED);
				SetFriend(OtherPlayer(other), UserId(c.Player), FRIEND_ACCEPTED);
				return Reply();
			});
			On("friend/delete", c =>
			{
				long other = c.Long("friend_user_id");
				State.List(c.Player, "friend").RemoveAll(f => (long)((Dictionary<string, object>)f)["friend_user_id"] == other);
				var player = mState.PlayerById(other);
				if (player != null) State.List(player, "friend").RemoveAll(f => (long)((Dictionary<string, object>)f)["friend_user_id"] == UserId(c.Player));
				return Reply();
			});

			// ---- greetings: each player's board, newest first ----
			On("greeting/get", c =>
			{
				var owner = OtherPlayer(c.Long("friend_user_id"));
				var board = Board(owner);
				long page = Math.Max(1, c.Long("now_page"));
				long last = Math.Max(1, (board.Count + GREETING_PAGE - 1) / GREETING_PAGE);
				var shown = board.Skip((int)(page - 1) * GREETING_PAGE).Take(GREETING_PAGE).ToList();
				var posters = shown.Select(m => (long)m["user_id"]).Distinct().Select(mState.PlayerById).Where(p => p != null).ToList();
				return Reply("first_page", 1L, "last_page", last, "messages", shown.ToList<object>(),
					"users", posters.Select(UserView).ToList<object>(), "cards", posters.Select(LeaderCard).ToList<object>(),
					"friends", State.List(c.Player, "friend"));
			});
			On("greeting/add", c =>
			{
				string message = c.Str("message");
				if (string.IsNullOrEmpty(message)) throw new ApiError(Errors.INVALID, "message is empty");
				long ownerId = c.Long("friend_user_id");
				var owner = OtherPlayer(ownerId);
				State.List(owner, "greeting").Add(new Dictionary<string, object> {
					{ "greeting_id", mState.NextId("greeting", "greeting_id") }, { "user_id", UserId(c.Player) }, { "friend_user_id", ownerId },
					{ "greeting_message", message }, { "created_at", State.Now() } });
				var items = new List<object>();
				var friend = FriendOf(c.Player, ownerId);
				if (friend != null && (long)friend["friend_status"] == FRIEND_ACCEPTED)
				{
					var point = Item(c.Player, FRIEND_POINT_ITEM);
					point["item_amount"] = Math.Min(MaxItemAmount(FRIEND_POINT_ITEM), (long)point["item_amount"] + GREETING_FRIEND_POINT);
					items.Add(point);
				}
				return Reply("items", Items(items));
			});
			On("greeting/delete", c =>
			{
				var owner = OtherPlayer(c.Long("friend_user_id"));
				long id = c.Long("message_id"), me = UserId(c.Player);
				var message = Board(owner).FirstOrDefault(m => (long)m["greeting_id"] == id);
				// the board's owner deletes any message on it, others only their own
				if (message == null || (owner != c.Player && (long)message["user_id"] != me)) throw new ApiError(Errors.INVALID, "no such message");
				State.List(owner, "greeting").Remove(message);
				return Reply();
			});

			// ---- push notifications ----
			// one row per device: a device registered again keeps its latest key
			On("push/register", c =>
			{
				var devices = State.List(c.Player, "push_device");
				devices.RemoveAll(d => Equals(((Dictionary<string, object>)d)["device_id"], c.Str("device_id")));
				devices.Add(new Dictionary<string, object> { { "device_id", c.Str("device_id") }, { "device_key", c.Str("device_key") }, { "platform_id", c.Params.GetValueOrDefault("platform_id") } });
				return Reply();
			});
			On("push/setting_get", c => Reply("all", (long)c.Player.GetValueOrDefault("push_all", 1L)));
			On("push/setting_modify", c => { c.Player["push_all"] = c.Long("push"); return Reply(); });

			// ---- campaign codes: each code once per player, its present into the box ----
			On("campaigncode/enter", c =>
			{
				string code = c.Str("serial_code");
				var row = mState.Table("mst_campaign_code").Cast<Dictionary<string, object>>().FirstOrDefault(r => (string)r["serial_code"] == code);
				var used = State.List(c.Player, "campaign_code");
				if (row == null || used.Contains(code)) throw new ApiError(Errors.INVALID, "no such campaign code");
				used.Add(code);
				AddToBox(c.Player, (long)row["object_type"], (long)row["object_id"], (long)row["object_amount"], 0, (string)row["box_message"]);
				return Reply("code_type", (long)row["code_type"], "unreceived_count", (long)State.List(c.Player, "box").Count);
			});
			On("gold/get_history", c => Reply("gold", State.List(c.Player, "gold_history")));

			// ---- account transfer: a key issued on the old device takes the account over on a new one ----
			On("auth/issue_update_key", c =>
			{
				string key = NewKey(12).ToUpperInvariant();
				c.Player["update_key"] = key;
				return Reply("update_key", key);
			});
			On("auth/update_user", c =>
			{
				string key = c.Str("update_key");
				var player = mState.Players.Cast<Dictionary<string, object>>().FirstOrDefault(p => !string.IsNullOrEmpty(key) && (string)p.GetValueOrDefault("update_key") == key);
				if (player == null) throw new ApiError(Errors.INVALID, "no account with this transfer code");
				// the code is used once; the old device's key no longer logs in
				player.Remove("update_key");
				player["user_key"] = NewKey(40);
				return Reply("user_key", player["user_key"], "user_public_id", player["user_public_id"]);
			});
		}

		// The service-end notice: with a "service_end" map in the data ({"end_message": ..., "end_refund_url": ...},
		// e.g. data/master/service_end.json), every call but the key exchange and the error messages is answered
		// with an error reply carrying it, which the client keeps for the title's service-end dialog.
		void CheckServiceEnd(Call c)
		{
			if (!mState.Master.TryGetValue("service_end", out object end) || c.Endpoint == "auth/common_key" || c.Endpoint == "auth/error_message") return;
			throw new ApiError(Errors.SERVICE_END, "the service has ended") { Extra = (Dictionary<string, object>)end };
		}

		// ---- helpers ----
		static long UserId(Dictionary<string, object> player) { return (long)State.User(player)["user_id"]; }
		Dictionary<string, object> OtherPlayer(long userId)
		{
			return mState.PlayerById(userId) ?? throw new ApiError(Errors.NO_USER, "no player " + userId);
		}
		static Dictionary<string, object> FriendOf(Dictionary<string, object> player, long other)
		{
			return State.List(player, "friend").Cast<Dictionary<string, object>>().FirstOrDefault(f => (long)f["friend_user_id"] == other);
		}
		static void SetFriend(Dictionary<string, object> player, long other, long status)
		{
			var f = FriendOf(player, other);
			if (f == null) State.List(player, "friend").Add(f = new Dictionary<string, object> { { "user_id", UserId(player) }, { "friend_user_id", other }, { "created_at", State.Now() } });
			f["friend_status"] = status;
			f["updated_at"] = State.Now();
		}
		// list_type as FriendManager.SORT_TYPE numbers it: 0 as held, 1/2 friends since old/new, 3/4 last login old/new, 5/6 rank low/high
		List<Dictionary<string, object>> Sorted(List<Dictionary<string, object>> friends, long type)
		{
			Func<Dictionary<string, object>, object> since = f => (string)f["updated_at"];
			Func<Dictionary<string, object>, object> login = f => (string)State.User(OtherPlayer((long)f["friend_user_id"])).GetValueOrDefault("login_at", "");
			Func<Dictionary<string, object>, object> rank = f => (long)State.User(OtherPlayer((long)f["friend_user_id"]))["user_level"];
			switch (type)
			{
				case 1: return friends.OrderBy(since).ToList();
				case 2: return friends.OrderByDescending(since).ToList();
				case 3: return friends.OrderBy(login).ToList();
				case 4: return friends.OrderByDescending(login).ToList();
				case 5: return friends.OrderBy(rank).ToList();
				case 6: return friends.OrderByDescending(rank).ToList();
				default: return friends;
			}
		}
		// A player's leader: the card in slot 1 of the active deck, as the client reads it, with its owner's user_id.
		Dictionary<string, object> LeaderCard(Dictionary<string, object> player)
		{
			long deckId = Convert.ToInt64(State.User(player).GetValueOrDefault("active_deck_id", 1L));
			var slot = State.List(player, "deck").Cast<Dictionary<string, object>>().FirstOrDefault(d => (long)d["deck_id"] == deckId && (long)d["slot_id"] == 1);
			var card = State.List(player, "card").Cast<Dictionary<string, object>>().FirstOrDefault(x => slot != null && Equals(x["card_id"], slot["card_id"]))
				?? State.List(player, "card").Cast<Dictionary<string, object>>().FirstOrDefault();
			if (card == null) return null;
			var joined = (Dictionary<string, object>)Cards(new[] { card })[0];
			joined["user_id"] = UserId(player);
			foreach (string key in new[] { "card_attribute_sub", "mst_card_leader_skill_id", "mst_card_skill_id", "card_critical" })
				if (!joined.ContainsKey(key)) joined[key] = 0L;
			if (!joined.ContainsKey("max_card_level")) joined["max_card_level"] = 50L;
			return joined;
		}
		// Another player's user record as lists of players show it: with the card_id of the leader card.
		Dictionary<string, object> UserView(Dictionary<string, object> player)
		{
			var user = new Dictionary<string, object>(State.User(player));
			user["leader_card_id"] = LeaderCard(player)?["card_id"];
			return user;
		}
		Dictionary<string, object> LeaderFighter(Dictionary<string, object> player)
		{
			long id = Convert.ToInt64(State.User(player)["mst_leader_fighter_id"]);
			var f = State.List(player, "fighter").Cast<Dictionary<string, object>>().FirstOrDefault(x => (long)x["mst_fighter_id"] == id);
			return f == null ? null : (Dictionary<string, object>)Fighters(new[] { f })[0];
		}
		static List<Dictionary<string, object>> Board(Dictionary<string, object> player)
		{
			return State.List(player, "greeting").Cast<Dictionary<string, object>>().OrderByDescending(m => (long)m["greeting_id"]).ToList();
		}
		long MaxItemAmount(long mstItemId)
		{
			var row = mState.Table("mst_item").Cast<Dictionary<string, object>>().FirstOrDefault(i => (long)i["mst_item_id"] == mstItemId);
			return row != null && row.TryGetValue("max_item_amount", out object m) ? Convert.ToInt64(m) : long.MaxValue;
		}
		static bool Running(Dictionary<string, object> row)
		{
			string now = State.Now();
			return string.CompareOrdinal((string)row["start_at"], now) <= 0 && string.CompareOrdinal(now, (string)row["end_at"]) < 0;
		}
		// A present into the box: box_type = object_type (1 item, 2 gems, 3 card, 4 fighter), kept 90 days.
		void AddToBox(Dictionary<string, object> player, long type, long id, long amount, long receiveType, string message)
		{
			var b = new Dictionary<string, object> { { "box_id", mState.NextId("box", "box_id") }, { "box_type", type }, { "box_receive_type", receiveType },
				{ "box_message", message }, { "created_at", State.Now() }, { "end_at", DateTime.Now.AddDays(90).ToString("yyyy-MM-dd HH:mm:ss") },
				{ "mst_item_id", type == 1 ? (object)id : null }, { "item_amount", type == 1 ? amount : 0L }, { "gold_amount", type == 2 ? amount : 0L },
				{ "mst_card_id", type == 3 ? (object)id : null }, { "mst_fighter_id", type == 4 ? (object)id : null } };
			State.List(player, "box").Add(b);
		}
		// The box as the client reads it: item presents carry their item's max_item_amount.
		List<object> BoxRecords(Dictionary<string, object> player)
		{
			return State.List(player, "box").Cast<Dictionary<string, object>>().Select(b =>
			{
				var r = new Dictionary<string, object>(b);
				if (b["mst_item_id"] != null) r["max_item_amount"] = MaxItemAmount((long)b["mst_item_id"]);
				return (object)r;
			}).ToList();
		}
	}
}
