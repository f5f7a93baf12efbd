// pagedata/*: the master tables by category, and the player's own records by category, as Network.Pagedata reads them.
using System.Collections.Generic;

namespace GameServer
{
	public partial class Api
	{
		static readonly Dictionary<string, string[]> MasterCategories = new Dictionary<string, string[]>
		{
			{ "common", new[] { "mst_db_config", "mst_assetbundle_version", "mst_flow_message", "mst_banner", "mst_agreement", "mst_dialog", "mst_dialog_set", "mst_service" } },
			{ "card", new[] { "mst_card", "mst_card_grade", "mst_card_grade_max", "mst_card_grade_pattern", "mst_card_level", "mst_card_level_gain", "mst_card_leader_skill", "mst_card_leader_skill_grade", "mst_card_skill", "mst_card_skill_grade", "mst_card_twinkle", "mst_card_twinkle_ratio", "mst_deck_bonus" } },
			{ "item", new[] { "mst_item" } },
			{ "fighter", new[] { "mst_fighter", "mst_fighter_grade", "mst_fighter_level", "mst_fighter_level_gain", "mst_fighter_gradeup_item", "mst_fighter_boost_item", "mst_fighter_powerup_point", "mst_fighter_powerup_item" } },
			{ "user", new[] { "mst_user_level" } },
			{ "mission", new[] { "mst_mission_story_stage", "mst_mission_story_round", "mst_mission_event_stage", "mst_mission_event_round", "mst_enemy", "mst_enemy_skill", "mst_enemy_skill_lottery", "mst_arena", "mst_arena_grade", "mst_mission_drop_item", "mst_enemy_message", "mst_enemy_message_condition", "mst_mission_event" } },
			{ "shop", new[] { "mst_shop", "mst_shop_item", "mst_shop_item_set" } },
			{ "gacha", new[] { "mst_gacha_schedule", "mst_gacha", "mst_gacha_gauge" } },
			{ "gold", new[] { "mst_gold" } },
			{ "loginboard", new[] { "mst_login_board", "mst_login_board_reward" } },
			{ "book", new[] { "mst_book_reward" } },
		};

		static readonly Dictionary<string, string[]> UserCategories = new Dictionary<string, string[]>
		{
			{ "card", new[] { "card" } },
			{ "deck", new[] { "deck" } },
			{ "item", new[] { "item" } },
			{ "fighter", new[] { "fighter", "fighter_boost_deck", "fighter_powerup_item", "fighter_powerup_item_in_box" } },
			{ "user", new[] { "user" } },
			{ "gold", new[] { "gold_amount" } },
			{ "mission", new[] { "mission_story_stage", "mission_story_round", "mission_event_stage", "mission_event_round", "mission_open_history", "arena_ranking", "arena_user" } },
			{ "news", new[] { "news" } },
			{ "loginboard", new[] { "login_board" } },
			{ "box", new[] { "unreceived_count" } },
			{ "gacha", new[] { "gacha_gauge" } },
		};

		// the records that are one map, not a list of maps
		static readonly HashSet<string> Maps = new HashSet<string> { "mst_agreement", "mst_service", "user", "arena_user", "gacha_gauge", "gold_amount" };

		void RegisterPagedata()
		{
			On("pagedata/get_master", c =>
			{
				c.Compress = true;
				var reply = Reply();
				foreach (string category in (List<object>)c.Params["requests"])
					foreach (string table in MasterCategories[category])
						reply[table] = mState.Master.TryGetValue(table, out object t) ? t : (Maps.Contains(table) ? null : new List<object>());
				return reply;
			});
			On("pagedata/get_user", c =>
			{
				c.Compress = true;
				var reply = Reply();
				foreach (string category in (List<object>)c.Params["requests"])
					foreach (string key in UserCategories[category])
						reply[key] = PlayerValue(c.Player, key);
				return reply;
			});
		}

		// The player's cards as the client reads them: each with its master card's columns.
		public List<object> Cards(IEnumerable<object> cards) { return Joined(cards, "mst_card", "mst_card_id"); }
		// The player's fighters as the client reads them: each with its master fighter's columns.
		public List<object> Fighters(IEnumerable<object> fighters) { return Joined(fighters, "mst_fighter", "mst_fighter_id"); }
		// The player's items as the client reads them: each with its master item's columns (max_item_amount, ...).
		public List<object> Items(IEnumerable<object> items) { return Joined(items, "mst_item", "mst_item_id"); }
		List<object> Joined(IEnumerable<object> records, string table, string key)
		{
			var result = new List<object>();
			foreach (Dictionary<string, object> r in records)
			{
				var row = new Dictionary<string, object>();
				foreach (Dictionary<string, object> m in mState.Table(table))
					if (Equals(m[key], r[key])) foreach (var kv in m) row[kv.Key] = kv.Value;
				foreach (var kv in r) row[kv.Key] = kv.Value;
				result.Add(row);
			}
			return result;
		}

		// A player's record by the name the client reads; counts are worked out from the state.
		object PlayerValue(Dictionary<string, object> player, string key)
		{
			switch (key)
			{
				case "unreceived_count": return (long)State.List(player, "box").Count;
				case "card": return Cards(State.List(player, "card"));
				case "fighter": return Fighters(State.List(player, "fighter"));
				case "item": return Items(State.List(player, "item"));
				// the player's quest progress, each record with its stage's or round's master columns
				case "mission_story_stage": case "mission_story_round": case "mission_event_stage": case "mission_event_round":
					return Joined(State.List(player, key), "mst_" + key, "mst_" + key + "_id");
				default: return player.TryGetValue(key, out object v) ? v : (Maps.Contains(key) ? null : new List<object>());
			}
		}
	}
}
