// The stand-in game server's endpoints for battle: the player's user record, a mission's start
// (the round's enemies and fixed puzzle from the master tables), its end (exp, coins, drops, cleared rounds) and
// continue (gems), quest select's helper list, stage opening and shop, the arena and the rankings.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public partial class Api
	{
		const long ITEM_COIN = 1300;			// coins are item 1300 (PuzzleSceneManager.missionEnd)
		const long CONTINUE_GEMS = 1;			// gems one continue costs
		const long ARENA_WIN_POINTS = 30;		// arena points a won match gains
		const long RANKING_PAGE = 5;			// players a ranking page shows (ArenaRanking: five plates)

		void RegisterBattle()
		{
			On("user/get_user", c => Reply("user", c.User));

			// the event ranking: the running event and its rewards, the player's event record and ranks; a page of five like the arena's
			On("mission/event_ranking_home", c => Reply("mst_mission_event", mState.Table("mst_mission_event").Cast<object>().FirstOrDefault(),
				"prev_mst_mission_event_reward", new List<object>(), "prev_mst_mission_event_reward_set", new List<object>(),
				"mst_mission_event_reward", mState.Table("mst_mission_event_reward"), "mst_mission_event_reward_set", mState.Table("mst_mission_event_reward_set"),
				"mission_user", MissionUser(c.Player), "prev_mission_ranking", new List<object>(), "mission_ranking", Ranks(c.Player, "mission_user")));
			On("mission/event_ranking", c =>
			{
				var page = RankingPage("mission_user", c.Long("type"), c.Long("now_page"));
				return Reply("mission_rankings", page["ranks"], "mission_users", page["records"], "user", page["user"], "card", page["card"],
					"first_page", 1L, "last_page", page["last_page"]);
			});

			// an arena ranking's page of five: the ranks, the ranked players' arena records, users and leader cards
			On("mission/arena_ranking", c =>
			{
				var page = RankingPage("arena_user", c.Long("type"), c.Long("now_page"));
				return Reply("arena_ranking", page["ranks"], "arena_user", page["records"], "user", page["user"], "card", page["card"],
					"first_page", 1L, "last_page", page["last_page"]);
			});


			// the arena: the season's masters, the player's arena record (made at the first visit) and its ranks
			On("mission/arena_home", c => Reply("mst_arena", mState.Table("mst_arena").Cast<object>().FirstOrDefault(), "mst_arenas", mState.Table("mst_arena"),
				"mst_arena_point", mState.Table("mst_arena_point"), "mst_arena_grade", mState.Table("mst_arena_grade"),
				"prev_mst_arena_reward", new List<object>(), "prev_mst_arena_reward_set", new List<object>(),
				"mst_arena_reward", mState.Table("mst_arena_reward"), "mst_arena_reward_set", mState.Table("mst_arena_reward_set"),
				"arena_user", ArenaUser(c.Player), "arena_historys", new List<object>(), "gain_arena_point", 0L,
				"total_win_count", (long)ArenaUser(c.Player)["win_count"], "prev_arena_ranking", new List<object>(),
				"arena_ranking", Ranks(c.Player, "arena_user"), "arena_grade_rewards", Taken(c.Player, "arena_grade_rewards"), "unreceived_count", (long)State.List(c.Player, "box").Count));

			On("mission/start", c =>
			{
				long type = c.Long("mission_type");
				string kind = type == 1 ? "story" : "event";
				var round = Row("mst_mission_" + kind + "_round", "mst_mission_" + kind + "_round_id", c.Long("mission_round_id"));
				if (round == null) throw new ApiError(Errors.INVALID, "no such round");
				var stage = Row("mst_mission_" + kind + "_stage", "mst_mission_" + kind + "_stage_id", round["mst_mission_" + kind + "_stage_id"]);
				var user = c.User;
				long cost = Stamina(stage, round);
				long stamina = RecoverStamina(user);
				if (stamina < cost) throw new ApiError(Errors.INVALID, "not enough stamina");
				user["user_stamina"] = stamina - cost;

				// the deck's cards in slot order, and the helper's leader card in the sixth slot
				var cards = new object[6];
				long deckId = c.Long("deck_id");
				foreach (Dictionary<string, object> slot in State.List(c.Player, "deck"))
				{
					if ((long)slot["deck_id"] != deckId || slot["card_id"] == null) continue;
					var card = State.List(c.Player, "card").Cast<Dictionary<string, object>>().FirstOrDefault(x => Equals(x["card_id"], slot["card_id"]));
					if (card != null) cards[(long)slot["slot_id"] - 1] = Cards(new[] { card })[0];
				}
				long helperId = c.Long("select_user_id");
				var helper = helperId != 0 ? mState.PlayerById(helperId) : null;
				if (helper != null) cards[5] = HelperCard(helper);
				bool isFriend = helper != null && IsFriend(c.Player, helperId);

				var fighter = Fighters(State.List(c.Player, "fighter").Cast<Dictionary<string, object>>().Where(f => Equals(f["mst_fighter_id"], c.Long("mst_fighter_id")))).FirstOrDefault();
				if (fighter == null) throw new ApiError(Errors.INVALID, "no such fighter");

				// the round's enemies: the first one, then those that follow it
				var enemyIds = ((List<object>)round["mst_enemy_ids"]).Select(Convert.ToInt64).ToList();
				var enemies = enemyIds.Select(id => Row("mst_enemy", "mst_enemy_id", id)).ToList();
				var skills = enemyIds.Select(id => Rows("mst_enemy_skill", "mst_enemy_id", id)).ToList();
				var lotterys = enemyIds.Select(id => Rows("mst_enemy_skill_lottery", "mst_enemy_id", id)).ToList();
				var fixedPuzzle = round.TryGetValue("mst_fixed_puzzle_id", out object fp) && fp != null ? Row("mst_fixed_puzzle", "mst_fixed_puzzle_id", fp) : null;

				long progressId = (long)c.Player.GetValueOrDefault("mission_play_progress_count", 0L) + 1;
				c.Player["mission_play_progress_count"] = progressId;
				c.Player["mission_play"] = new Dictionary<string, object>
				{
					{ "mission_play_progress_id", progressId }, { "mission_play_progress_key", NewKey(16) }, { "mission_type", type },
					{ "kind", kind }, { "round_id", round["mst_mission_" + kind + "_round_id"] }, { "stage_id", stage["mst_mission_" + kind + "_stage_id"] },
					{ "continues", 0L },
				};
				var play = (Dictionary<string, object>)c.Player["mission_play"];

				return Reply("user", user, "items", Items(State.List(c.Player, "item")), "mission_type", type,
					"mission_stage", Progress(c.Player, kind, "stage", stage), "mission_round", Progress(c.Player, kind, "round", round),
					"mission_play_progress_id", progressId, "mission_play_progress_key", play["mission_play_progress_key"],
					"masked_fighter", fighter,
					"masked_card1", cards[0], "masked_card2", cards[1], "masked_card3", cards[2], "masked_card4", cards[3], "masked_card5", cards[4], "masked_card6", cards[5],
					"masked_mst_enemy", enemies[0], "masked_mst_enemy_skills", skills[0], "mst_enemy_skill_lotterys", lotterys[0],
					"additional_mst_enemys", enemies.Skip(1).ToList<object>(), "additional_mst_enemy_skills", skills.Skip(1).SelectMany(x => x).ToList(),
					"additional_mst_enemy_skill_lotterys", lotterys.Skip(1).SelectMany(x => x).ToList(),
					"mst_mission_drop_items", Rows("mst_mission_drop_item", "mst_mission_" + kind + "_round_id", round["mst_mission_" + kind + "_round_id"]),
					"fixed_puzzle", fixedPuzzle, "select_user", helper != null ? State.User(helper) : null, "is_friend", isFriend ? 1L : 0L,
					"server_twinkles", new List<object> { 0L, 0L, 0L, 0L, 0L, 0L }, "mst_tutorial_scenarios", Rows("mst_tutorial_scenario", "mst_mission_" + kind + "_round_id", round["mst_mission_" + kind + "_round_id"]),
					"deck_bonuses", DeckBonuses(cards.Take(5)), "mission_user", c.Player.GetValueOrDefault("mission_user"));
			});

			// the helpers on offer: the other players, each with their leader card
			On("mission/friend", c =>
			{
				var users = new List<object>();
				var cards = new List<object>();
				foreach (Dictionary<string, object> other in mState.Players)
				{
					if (ReferenceEquals(other, c.Player)) continue;
					var card = HelperCard(other);
					if (card == null) continue;
					var user = State.User(other);
					long id = (long)user["user_id"];
					users.Add(new Dictionary<string, object> { { "user_id", id }, { "user_name", user["user_name"] }, { "user_level", user["user_level"] },
						{ "leader_card_id", card["card_id"] }, { "is_friend", IsFriend(c.Player, id) ? 1L : 0L } });
					cards.Add(card);
				}
				return Reply("user", users, "card", cards);
			});

			// a purchase for its price (gems): the item's set gives items (object_type 1) or refills stamina (object_type 4)
			On("shop/buy", c =>
			{
				var shopItem = Row("mst_shop_item", "mst_shop_item_id", c.Long("mst_shop_item_id"));
				if (shopItem == null || (long)shopItem["mst_shop_id"] != c.Long("mst_shop_id")) throw new ApiError(Errors.INVALID, "no such shop item");
				Pay(c.Player, (long)shopItem["price_object_type"], (long)shopItem["price_object_amount"]);
				foreach (Dictionary<string, object> set in Rows("mst_shop_item_set", "mst_shop_item_set_id", shopItem["mst_shop_item_set_id"]))
				{
					if ((long)set["object_type"] == 1) AddItem(c.Player, (long)set["object_id"], (long)set["object_amount"]);
					else if ((long)set["object_type"] == 4)
					{
						c.User["user_stamina"] = c.User["max_user_stamina"];
						c.User["stamina_updated_at"] = State.Now();
					}
				}
				return Reply("user", c.User, "fighters", Fighters(State.List(c.Player, "fighter")), "items", Items(State.List(c.Player, "item")),
					"cards", Cards(State.List(c.Player, "card")), "gold_amount", c.Player["gold_amount"], "unreceived_count", (long)State.List(c.Player, "box").Count);
			});

			// a limited stage opened for its limit_time: its price spent (price_object_type 1 an item, 2 gems), a history row
			// from now (a stage opened again starts a new one); the item paid with, the gems, all the history
			On("mission/open_stage", c =>
			{
				var stage = Row("mst_mission_event_stage", "mst_mission_event_stage_id", c.Long("mst_mission_event_stage_id"));
				if (stage == null || !stage.ContainsKey("limit_time")) throw new ApiError(Errors.INVALID, "no such limited stage");
				long type = (long)stage["price_object_type"], price = (long)stage["price_object_amount"];
				var paid = new List<object>();
				if (type == 1)
				{
					var item = Item(c.Player, (long)stage["price_object_id"]);
					if ((long)item["item_amount"] < price) throw new ApiError(Errors.INVALID, "not enough items");
					paid.Add(AddItem(c.Player, (long)stage["price_object_id"], -price));
				}
				else
				{
					if ((long)c.Player["gold_amount"] < price) throw new ApiError(Errors.INVALID, "not enough gems");
					c.Player["gold_amount"] = (long)c.Player["gold_amount"] - price;
				}
				var history = State.List(c.Player, "mission_open_history");
				history.RemoveAll(h => Equals(((Dictionary<string, object>)h)["mst_mission_event_stage_id"], stage["mst_mission_event_stage_id"]));
				history.Add(new Dictionary<string, object> { { "mst_mission_event_stage_id", stage["mst_mission_event_stage_id"] }, { "created_at", State.Now() } });
				return Reply("mission_open_history", history, "item", Items(paid), "gold", c.Player["gold_amount"]);
			});

			On("mission/continue", c =>
			{
				var play = Play(c);
				long gems = (long)c.Player["gold_amount"];
				if (gems < CONTINUE_GEMS) throw new ApiError(Errors.INVALID, "not enough gems");
				c.Player["gold_amount"] = gems - CONTINUE_GEMS;
				play["continues"] = (long)play["continues"] + 1;
				play["mission_play_progress_key"] = NewKey(16);
				return Reply("gold_amount", c.Player["gold_amount"], "mission_play_progress_key", play["mission_play_progress_key"]);
			});

			On("mission/end", c =>
			{
				var play = Play(c);
				if (!Equals(play["mission_play_progress_key"], c.Str("mission_play_progress_key"))) throw new ApiError(Errors.INVALID, "stale progress key");
				string kind = (string)play["kind"];
				var round = Row("mst_mission_" + kind + "_round", "mst_mission_" + kind + "_round_id", play["round_id"]);
				var stage = Row("mst_mission_" + kind + "_stage", "mst_mission_" + kind + "_stage_id", play["stage_id"]);
				bool win = c.Long("enemy_hp") <= 0 && c.Long("user_hp") > 0;
				// a cleared round is valued 1, and 1 more for each target met: the round's score and its unique target
				bool scoreTarget = win && c.Long("score") >= (long)round["mission_score_target"];
				long valuate = win ? 1 + (scoreTarget ? 1 : 0) + c.Long("is_unique_target") : 0;
				var user = c.User;
				var dropItems = new List<object>();
				// a lost play stays open: the player may continue it (mission/continue) and end it again
				if (win) c.Player.Remove("mission_play");
				if (win)
				{
					long exp = (long)round.GetValueOrDefault("exp", 0L);
					user["user_exp"] = (long)user["user_exp"] + exp;
					foreach (Dictionary<string, object> level in mState.Table("mst_user_level"))
						if ((long)user["user_exp"] >= (long)level["user_exp"] && (long)level["user_level"] > (long)user["user_level"]) user["user_level"] = level["user_level"];
					var leader = State.List(c.Player, "fighter").Cast<Dictionary<string, object>>().FirstOrDefault(f => Equals(f["mst_fighter_id"], user["mst_leader_fighter_id"]));
					if (leader != null) leader["fighter_exp"] = (long)leader["fighter_exp"] + exp;
					user["max_combo"] = Math.Max((long)user["max_combo"], c.Long("combo_count"));
					AddItem(c.Player, ITEM_COIN, (long)round.GetValueOrDefault("coin", 0L));
					foreach (Dictionary<string, object> drop in Rows("mst_mission_drop_item", "mst_mission_" + kind + "_round_id", play["round_id"]))
					{
						AddItem(c.Player, (long)drop["object_id"], (long)drop["amount"]);
						dropItems.Add(drop);
					}
					var progress = ProgressRecord(c.Player, kind, "round", round);
					progress["is_clear"] = 1L;
					progress["mission_clear_count"] = (long)progress.GetValueOrDefault("mission_clear_count", 0L) + 1;
					progress["mission_best_valuate"] = Math.Max((long)progress.GetValueOrDefault("mission_best_valuate", 0L), valuate);
					// the next round of the stage opens (an EX round opens by the stage's valuation instead)
					var next = mState.Table("mst_mission_" + kind + "_round").Cast<Dictionary<string, object>>()
						.Where(r => Equals(r["mst_mission_" + kind + "_stage_id"], stage["mst_mission_" + kind + "_stage_id"]) && (long)r["mission_round_number"] > (long)round["mission_round_number"]
							&& (long)r["mission_is_ex"] == 0)
						.OrderBy(r => (long)r["mission_round_number"]).FirstOrDefault();
					if (next != null) ProgressRecord(c.Player, kind, "round", next);
					if (next == null) ProgressRecord(c.Player, kind, "stage", stage)["is_clear"] = 1L;
				}
				// an arena match: a win gains points (and the grades they reach) and counts; a loss ends the run of wins
				bool arena = Equals(round.GetValueOrDefault("mission_is_arena"), 1L);
				long gain = 0;
				if (arena)
				{
					var record = ArenaUser(c.Player);
					if (win)
					{
						gain = ARENA_WIN_POINTS;
						record["arena_point"] = (long)record["arena_point"] + gain;
						record["total_arena_point"] = (long)record["total_arena_point"] + gain;
						record["win_count"] = (long)record["win_count"] + 1;
						record["consecutive_win"] = (long)record["consecutive_win"] + 1;
						// a grade's arena_point is the step from the grade below (ArenaManager sums them for the grade list and
						// shows the next grade's step less arena_point): a grade reached starts the points of the next anew
						foreach (Dictionary<string, object> grade in mState.Table("mst_arena_grade"))
							if ((long)grade["arena_grade"] == (long)record["arena_grade"] + 1 && (long)record["arena_point"] >= (long)grade["arena_point"])
							{
								record["arena_point"] = (long)record["arena_point"] - (long)grade["arena_point"];
								record["arena_grade"] = grade["arena_grade"];
								// the grade's rewards go to the present box; the arena's home shows them once
								foreach (Dictionary<string, object> set in GradeRewards((long)grade["arena_grade"]))
								{
									AddToBox(c.Player, (long)set["object_type"], (long)set["object_id"], (long)set["object_amount"], 0, (string)grade["arena_grade_name"]);
									State.List(c.Player, "arena_grade_rewards").Add(set);
								}
							}
						// the best combo and hit of a won match, for the combo and damage rankings
						record["max_combo"] = Math.Max((long)record["max_combo"], c.Long("combo_count"));
						record["max_damage"] = Math.Max((long)record["max_damage"], c.Long("max_damage"));
					}
					else record["consecutive_win"] = 0L;
				}
				return Reply("user", user, "fighters", Fighters(State.List(c.Player, "fighter")), "items", Items(State.List(c.Player, "item")),
					"cards", Cards(State.List(c.Player, "card")), "gold_amount", c.Player["gold_amount"], "unreceived_count", (long)State.List(c.Player, "box").Count,
					"mission_stage", Progress(c.Player, kind, "stage", stage), "mission_round", Progress(c.Player, kind, "round", round),
					"is_win", win ? 1L : 0L, "is_score_target", scoreTarget ? 1L : 0L, "is_clear", win ? 1L : 0L, "valuate", valuate, "is_complete", valuate == 3 ? 1L : 0L,
					"mst_mission_achievement_item_clears", new List<object>(), "mst_mission_achievement_item_completes", new List<object>(),
					"mission_items", new List<object>(), "drop_items", dropItems, "twinkle_card_ids", new List<object>(), "books", new List<object>(),
					"arena_user", arena ? ArenaUser(c.Player) : null, "gain_arena_point", gain, "arena_point_bonus_win", 0L, "arena_point_bonus_combo", 0L, "arena_point_bonus_damage", 0L,
					"arena_point_bonus_perfect", 0L, "total_win_count", arena ? ArenaUser(c.Player)["win_count"] : 0L, "arena_grade_rewards", null,
					"gain_event_point", 0L, "ranking_score", 0L, "ranking_combo", 0L, "ranking_damage", 0L, "mission_user", c.Player.GetValueOrDefault("mission_user"));
			});
		}

		// The season's reward set rows for reaching a grade (its mst_arena_reward rows of type 4 whose range holds the grade).
		IEnumerable<object> GradeRewards(long grade)
		{
			var rewardId = mState.Table("mst_arena").Cast<Dictionary<string, object>>().First()["mst_arena_reward_id"];
			var setIds = mState.Table("mst_arena_reward").Cast<Dictionary<string, object>>()
				.Where(r => Equals(r["mst_arena_reward_id"], rewardId) && (long)r["type"] == 4 && (long)r["ranking_min"] <= grade && grade <= (long)r["ranking_max"])
				.Select(r => r["mst_arena_reward_set_id"]).ToList();
			return mState.Table("mst_arena_reward_set").Cast<Dictionary<string, object>>().Where(r => setIds.Contains(r["mst_arena_reward_set_id"]));
		}

		// A list of the player's, handed on once and emptied.
		static List<object> Taken(Dictionary<string, object> player, string name)
		{
			var list = new List<object>(State.List(player, name));
			State.List(player, name).Clear();
			return list;
		}

		Dictionary<string, object> Play(Call c)
		{
			var play = c.Player.GetValueOrDefault("mission_play") as Dictionary<string, object>;
			if (play == null || (long)play["mission_play_progress_id"] != c.Long("mission_play_progress_id")) throw new ApiError(Errors.INVALID, "no mission in progress");
			return play;
		}

		// The stamina a round costs: its stamina times the stage's scale.
		static long Stamina(Dictionary<string, object> stage, Dictionary<string, object> round)
		{
			if (!round.ContainsKey("mst_mission_event_stage_id")) return (long)round["mission_stamina_cost"];
			return (long)Math.Ceiling((long)round["mission_stamina_cost"] * (double)stage.GetValueOrDefault("stamina_scale", 1.0));
		}

		// The player's stamina now, by the client's rule (Network.User.getUserStamina): a point back every 180 seconds since
		// stamina_updated_at, up to the max. The points come into user_stamina; the time moves on to the last point's (to now
		// at the max), so that what was spent recovers from then.
		static long RecoverStamina(Dictionary<string, object> user)
		{
			var at = DateTime.ParseExact((string)user["stamina_updated_at"], "yyyy-MM-dd HH:mm:ss", null);
			long points = Math.Max(0, (long)((DateTime.Now - at).TotalSeconds / 180));
			long max = (long)user["max_user_stamina"], stamina = Math.Min((long)user["user_stamina"] + points, max);
			user["user_stamina"] = stamina;
			user["stamina_updated_at"] = stamina >= max ? State.Now() : at.AddSeconds(points * 180).ToString("yyyy-MM-dd HH:mm:ss");
			return stamina;
		}


		// The player's record of a stage or round (mission_story_stage, mission_event_round, ...), made when first reached.
		static Dictionary<string, object> ProgressRecord(Dictionary<string, object> player, string kind, string level, Dictionary<string, object> master)
		{
			string key = "mst_mission_" + kind + "_" + level + "_id";
			var list = State.List(player, "mission_" + kind + "_" + level);
			var record = list.Cast<Dictionary<string, object>>().FirstOrDefault(r => Equals(r[key], master[key]));
			if (record == null)
			{
				record = new Dictionary<string, object> { { key, master[key] }, { "is_clear", 0L }, { "mission_best_valuate", 0L }, { "mission_clear_count", 0L } };
				if (level == "round") record["mst_mission_" + kind + "_stage_id"] = master["mst_mission_" + kind + "_stage_id"];
				list.Add(record);
			}
			return record;
		}
		// The same record with its master row's columns, as the client reads the stage and round being played.
		static Dictionary<string, object> Progress(Dictionary<string, object> player, string kind, string level, Dictionary<string, object> master)
		{
			var row = new Dictionary<string, object>(master);
			foreach (var kv in ProgressRecord(player, kind, level, master)) row[kv.Key] = kv.Value;
			return row;
		}


		// The player's arena record, made at grade 1 with no points at the first visit.
		Dictionary<string, object> ArenaUser(Dictionary<string, object> player)
		{
			if (!(player.GetValueOrDefault("arena_user") is Dictionary<string, object> arena))
				player["arena_user"] = arena = new Dictionary<string, object> { { "user_id", State.User(player)["user_id"] },
					{ "mst_arena_id", mState.Table("mst_arena").Cast<Dictionary<string, object>>().Select(a => (long)a["mst_arena_id"]).FirstOrDefault() },
					{ "arena_grade", 1L }, { "arena_point", 0L }, { "total_arena_point", 0L }, { "win_count", 0L }, { "consecutive_win", 0L },
					{ "max_combo", 0L }, { "max_damage", 0L }, { "enemy_attack", 0L }, { "enemy_defence", 0L }, { "enemy_hp", 0L }, { "enemy_skill_puzzle", 0L } };
			return arena;
		}

		// The player's event record, made with no score at the first visit of the event's ranking.
		Dictionary<string, object> MissionUser(Dictionary<string, object> player)
		{
			if (!(player.GetValueOrDefault("mission_user") is Dictionary<string, object> mission))
				player["mission_user"] = mission = new Dictionary<string, object> { { "user_id", State.User(player)["user_id"] },
					{ "mst_mission_event_id", mState.Table("mst_mission_event").Cast<Dictionary<string, object>>().Select(a => (long)a["mst_mission_event_id"]).FirstOrDefault() },
					{ "event_point", 0L }, { "max_combo", 0L }, { "max_damage", 0L } };
			return mission;
		}

		// Every player with a record of the kind ("arena_user", "mission_user"), ordered by a ranking type's score
		// (1 total points, 2 damage, 3 combo).
		List<Dictionary<string, object>> RankOrder(string kind, long type)
		{
			string score = Score(kind, type);
			return mState.Players.Cast<Dictionary<string, object>>().Where(p => p.GetValueOrDefault(kind) is Dictionary<string, object>)
				.OrderByDescending(p => (long)((Dictionary<string, object>)p[kind])[score]).ToList();
		}
		static string Score(string kind, long type) { return type == 2 ? "max_damage" : type == 3 ? "max_combo" : kind == "arena_user" ? "total_arena_point" : "event_point"; }

		Dictionary<string, object> RankRow(Dictionary<string, object> p, string kind, long type, int at)
		{
			var record = (Dictionary<string, object>)p[kind];
			var row = new Dictionary<string, object> { { "type", type }, { "number", (long)at + 1 }, { "rank", (long)at + 1 }, { "user_id", State.User(p)["user_id"] },
				{ "rank_score", record[Score(kind, type)] } };
			if (record.ContainsKey("arena_grade")) row["arena_grade"] = record["arena_grade"];
			return row;
		}

		// The player's rank in each ranking type.
		List<object> Ranks(Dictionary<string, object> player, string kind)
		{
			var ranks = new List<object>();
			foreach (long type in new[] { 1L, 2L, 3L })
			{
				int at = RankOrder(kind, type).IndexOf(player);
				if (at >= 0) ranks.Add(RankRow(player, kind, type, at));
			}
			return ranks;
		}

		// A page of a ranking: its rows, the ranked players' records, users and leader cards (with their user_id).
		Dictionary<string, object> RankingPage(string kind, long type, long nowPage)
		{
			var order = RankOrder(kind, type);
			long pages = Math.Max(1, (order.Count + RANKING_PAGE - 1) / RANKING_PAGE);
			long page = Math.Min(Math.Max(1, nowPage), pages);
			var shown = order.Skip((int)((page - 1) * RANKING_PAGE)).Take((int)RANKING_PAGE).ToList();
			var cards = new List<object>();
			foreach (var p in shown)
			{
				var card = HelperCard(p) ?? Cards(State.List(p, "card")).Cast<Dictionary<string, object>>().FirstOrDefault();
				if (card != null) { card = new Dictionary<string, object>(card); card["user_id"] = State.User(p)["user_id"]; cards.Add(card); }
			}
			return new Dictionary<string, object> { { "ranks", shown.Select(p => (object)RankRow(p, kind, type, order.IndexOf(p))).ToList() },
				{ "records", shown.Select(p => p[kind]).ToList() }, { "user", shown.Select(p => (object)State.User(p)).ToList() }, { "card", cards },
				{ "last_page", pages } };
		}

		// A helper's leader card: the first card of their active deck.
		Dictionary<string, object> HelperCard(Dictionary<string, object> helper)
		{
			var user = State.User(helper);
			long deckId = (long)user.GetValueOrDefault("active_deck_id", 1L);
			foreach (Dictionary<string, object> slot in State.List(helper, "deck"))
				if ((long)slot["deck_id"] == deckId && (long)slot["slot_id"] == 1 && slot["card_id"] != null)
					return Cards(State.List(helper, "card").Cast<Dictionary<string, object>>().Where(x => Equals(x["card_id"], slot["card_id"]))).Cast<Dictionary<string, object>>().FirstOrDefault();
			return null;
		}

		static bool IsFriend(Dictionary<string, object> player, long userId)
		{
			return State.List(player, "friend").Cast<Dictionary<string, object>>().Any(f => Equals(f.GetValueOrDefault("user_id"), userId) && Equals(f.GetValueOrDefault("friend_status", 1L), 1L));
		}
	}
}
