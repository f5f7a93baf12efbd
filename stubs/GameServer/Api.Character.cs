// The stand-in game server's endpoints for characters and cards: the leader, boosts and power-up items, the card box
// (protect, sale), decks, fusion and the skill collection (book).
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public partial class Api
	{
		void RegisterCharacter()
		{
			On("fighter/set_leader", c =>
			{
				long id = c.Long("mst_fighter_id");
				Fighter(c.Player, id);
				State.User(c.Player)["mst_leader_fighter_id"] = id;
				return Reply("user", State.User(c.Player));
			});

			// boost: each boost item (one of its amount) goes into a box of the fighter's boost deck and adds its gains; each
			// power-up item not in use goes into its box, in use from then, and adds its stats. What the box held comes out:
			// its gains are taken off (a power-up item is free again)
			On("fighter/boost", c =>
			{
				long fighterId = c.Long("mst_fighter_id");
				var fighter = Fighter(c.Player, fighterId);
				var changed = new List<object>();
				var powerups = State.List(c.Player, "fighter_powerup_item").Cast<Dictionary<string, object>>();
				Dictionary<string, object> Box(long deckId)
				{
					var deck = State.List(c.Player, "fighter_boost_deck").Cast<Dictionary<string, object>>()
						.FirstOrDefault(d => (long)d["mst_fighter_id"] == fighterId && (long)d["boost_deck_id"] == deckId);
					if (deck == null) State.List(c.Player, "fighter_boost_deck").Add(deck = new Dictionary<string, object> { { "mst_fighter_id", fighterId }, { "boost_deck_id", deckId } });
					else if (deck.TryGetValue("mst_item_id", out object old) && old != null && (long)old != 0) Gain(fighter, mState.Table("mst_fighter_boost_item").Cast<Dictionary<string, object>>()
						.First(b => (long)b["mst_fighter_id"] == fighterId && Equals(b["mst_item_id"], old)), -1);
					else if (deck.TryGetValue("fighter_powerup_item_id", out object oldPowerup) && oldPowerup != null && (long)oldPowerup != 0)
					{
						var powerup = powerups.First(i => Equals(i["fighter_powerup_item_id"], oldPowerup));
						Gain(fighter, powerup, -1, "");
						powerup["is_use"] = 0L;
					}
					return deck;
				}
				foreach (Dictionary<string, object> info in (List<object>)c.Params["boost_item_infos"])
				{
					long itemId = Convert.ToInt64(info["mst_item_id"]), deckId = Convert.ToInt64(info["boost_deck_id"]);
					var gain = mState.Table("mst_fighter_boost_item").Cast<Dictionary<string, object>>()
						.FirstOrDefault(b => (long)b["mst_fighter_id"] == fighterId && (long)b["mst_item_id"] == itemId) ?? throw new ApiError(Errors.INVALID, "not a boost item of this fighter");
					var item = Item(c.Player, itemId);
					if (item == null || (long)item["item_amount"] < 1) throw new ApiError(Errors.INVALID, "boost item not owned");
					item["item_amount"] = (long)item["item_amount"] - 1;
					changed.Add(item);
					var deck = Box(deckId);
					deck["mst_item_id"] = itemId;
					deck["fighter_powerup_item_id"] = 0L;
					Gain(fighter, gain, 1);
				}
				foreach (Dictionary<string, object> info in (List<object>)c.Params["powerup_item_infos"])
				{
					long id = Convert.ToInt64(info["fighter_powerup_item_id"]);
					var powerup = powerups.FirstOrDefault(i => (long)i["fighter_powerup_item_id"] == id && (long)i["is_use"] == 0) ?? throw new ApiError(Errors.INVALID, "no such power-up item free");
					var deck = Box(Convert.ToInt64(info["boost_deck_id"]));
					deck["mst_item_id"] = 0L;
					deck["fighter_powerup_item_id"] = id;
					powerup["is_use"] = 1L;
					Gain(fighter, powerup, 1, "");
				}
				return Reply("new", Fighters(new[] { fighter })[0], "item", changed, "fighter_boost_deck", State.List(c.Player, "fighter_boost_deck"),
					"fighter_powerup_items", State.List(c.Player, "fighter_powerup_item"));
			});

			// power-up items: made from cards (gone) for the cost the maker shows (DragDropPowerUpItem.calcGenerateSalePrice:
			// 5000, and 300 per 0.01 % of the legend chance, the points / 2.5 up to 99 %), refused when the coins are short;
			// the stand-in makes the likeliest kind, a warrior's charm, or a brave's one when a rarity-5 card is among them,
			// with the cards' points (as the maker counts them) in its stats
			On("fighter/powerup_generate", c =>
			{
				var ids = c.Longs("card_ids");
				if (ids.Count == 0 || ids.Count > 5) throw new ApiError(Errors.INVALID, "one to five cards");
				var cards = ids.Select(id => Card(c.Player, id)).ToList();
				foreach (var card in cards)
					if ((long)card["is_protected"] != 0 || InDeck(c.Player, (long)card["card_id"])) throw new ApiError(Errors.INVALID, "card is protected or in a deck");
				long points = 0;
				bool rarityS = false;
				foreach (Dictionary<string, object> card in Cards(cards))
				{
					var rate = mState.Table("mst_fighter_powerup_point").Cast<Dictionary<string, object>>().First(r => Equals(r["card_rarelity"], card["card_rarelity"]));
					points += (long)((long)rate["rate_point"] * (1f + ((long)card["card_grade"] - 1) * 60f / 100));
					rarityS |= (long)card["card_rarelity"] == 5;
				}
				long cost = 5000 + Math.Min((long)(points / 2.5f), 9900) * 300;
				var coin = PayCoins(c.Player, cost);
				var kind = mState.Table("mst_fighter_powerup_item").Cast<Dictionary<string, object>>().First(k => (long)k["rarelity"] == (rarityS ? 2 : 1));
				var item = kind.ToDictionary(kv => kv.Key, kv => kv.Value);
				item["fighter_powerup_item_id"] = mState.NextId("fighter_powerup_item", "fighter_powerup_item_id");
				item["hp"] = points * 10;
				item["attack"] = points;
				item["defence"] = points / 2;
				item["price"] = points * 25;
				item["is_use"] = 0L;
				item["is_box"] = 0L;
				State.List(c.Player, "fighter_powerup_item").Add(item);
				foreach (var card in cards) State.List(c.Player, "card").Remove(card);
				return Reply("fighter_powerup_items", State.List(c.Player, "fighter_powerup_item"), "fighter_powerup_items_in_box", State.List(c.Player, "fighter_powerup_item_in_box"),
					"fighter_powerup_item", item, "cards", new List<object>(), "item", new List<object> { coin }, "unreceived_count", (long)State.List(c.Player, "box").Count);
			});

			// a power-up item not in use is sold for its price in coins
			On("fighter/powerup_sale", c =>
			{
				long id = c.Long("fighter_powerup_item_id");
				var items = State.List(c.Player, "fighter_powerup_item");
				var item = items.Cast<Dictionary<string, object>>().FirstOrDefault(i => (long)i["fighter_powerup_item_id"] == id) ?? throw new ApiError(Errors.INVALID, "no such power-up item");
				if ((long)item["is_use"] != 0) throw new ApiError(Errors.INVALID, "power-up item in use");
				items.Remove(item);
				var coin = AddItem(c.Player, ITEM_COIN, (long)item["price"]);
				return Reply("fighter_powerup_items", items, "item", new List<object> { coin });
			});

			On("card/protect", c =>
			{
				var card = Card(c.Player, c.Long("card_id"));
				card["is_protected"] = c.Long("is_protected") != 0 ? 1L : 0L;
				return Reply("new", Cards(new[] { card })[0]);
			});

			On("card/sale", c =>
			{
				var ids = c.Longs("card_ids");
				var cards = ids.Select(id => Card(c.Player, id)).ToList();
				foreach (var card in cards)
				{
					if ((long)card["is_protected"] != 0) throw new ApiError(Errors.INVALID, "card is protected");
					if (InDeck(c.Player, (long)card["card_id"])) throw new ApiError(Errors.INVALID, "card is in a deck");
				}
				long total = Cards(cards).Cast<Dictionary<string, object>>().Sum(SalePrice);
				foreach (var card in cards) State.List(c.Player, "card").Remove(card);
				var coin = AddItem(c.Player, ITEM_COIN, total);
				return Reply("card_ids", ids.Cast<object>().ToList(), "item", new List<object> { coin });
			});

			On("deck/set_deck", c =>
			{
				long deckId = c.Long("deck_id");
				var decks = State.List(c.Player, "deck").Cast<Dictionary<string, object>>().Where(d => (long)d["deck_id"] == deckId).ToList();
				if (decks.Count == 0) throw new ApiError(Errors.INVALID, "no such deck");
				foreach (var slot in decks) slot["card_id"] = null;
				foreach (Dictionary<string, object> info in (List<object>)c.Params["slot_infos"])
				{
					long slotId = Convert.ToInt64(info["slot_id"]), cardId = Convert.ToInt64(info["card_id"]);
					Card(c.Player, cardId);
					var slot = decks.FirstOrDefault(d => (long)d["slot_id"] == slotId) ?? throw new ApiError(Errors.INVALID, "no such slot");
					slot["card_id"] = cardId;
				}
				foreach (Dictionary<string, object> card in State.List(c.Player, "card"))
					card["deck_enrollment"] = (long)State.List(c.Player, "deck").Cast<Dictionary<string, object>>().Where(d => d["card_id"] != null && Convert.ToInt64(d["card_id"]) == (long)card["card_id"]).Select(d => d["deck_id"]).Distinct().Count();
				State.User(c.Player)["active_deck_id"] = deckId;
				return Reply("deck", State.List(c.Player, "deck"), "card", Cards(State.List(c.Player, "card")), "user", State.User(c.Player));
			});

			On("card/composite", c =>
			{
				var target = Card(c.Player, c.Long("target_card_id"));
				var ids = c.Longs("material_card_ids");
				if (ids.Count == 0 || ids.Contains((long)target["card_id"])) throw new ApiError(Errors.INVALID, "no materials");
				var materials = ids.Select(id => Card(c.Player, id)).ToList();
				foreach (var m in materials)
					if ((long)m["is_protected"] != 0 || InDeck(c.Player, (long)m["card_id"])) throw new ApiError(Errors.INVALID, "material is protected or in a deck");
				var joined = (Dictionary<string, object>)Cards(new[] { target })[0];
				var joinedMaterials = Cards(materials).Cast<Dictionary<string, object>>().ToList();
				var (exp, price) = CompositeGain(joined, joinedMaterials);
				var (grade, gradePrice) = LimitBreak(joined, joinedMaterials);
				price += gradePrice;
				var coin = PayCoins(c.Player, price);
				long before = (long)target["card_level"], gradeBefore = (long)target["card_grade"];
				LevelUp(target, joined, exp);
				target["card_grade"] = grade;
				target["card_attack"] = (long)target["card_attack"] + GainedAttack("mst_card_level_gain", joined, "card_level", before, (long)target["card_level"])
					+ GainedAttack("mst_card_grade", joined, "card_grade", gradeBefore, grade);
				foreach (var m in materials) State.List(c.Player, "card").Remove(m);
				long success = 1; // 1 a success (2 and 3 the greater ones): the stand-in rolls no greater success
				Console.WriteLine("composite: level " + before + " -> " + target["card_level"] + ", grade " + grade + ", exp +" + exp + ", price " + price);
				return Reply("success_level", success, "card_ids", ids.Cast<object>().ToList(), "new", Cards(new[] { target })[0], "item", new List<object> { coin });
			});

			// the skill collection: the cards of a fighter the player has had, the rewards received, and receiving them
			On("book/get_book", c => Reply("book_card", BookCards(c.Player, c.Long("mst_fighter_id"))));
			On("book/get_reward_history", c => Reply("book_reward_history", RewardHistory(c.Player, c.Long("mst_fighter_id"))));
			On("book/receive_reward", c =>
			{
				long id = c.Long("mst_book_reward_id");
				var reward = mState.Table("mst_book_reward").Cast<Dictionary<string, object>>().FirstOrDefault(r => (long)r["mst_book_reward_id"] == id)
					?? throw new ApiError(Errors.INVALID, "no such reward");
				if (!Receivable(c.Player, reward)) throw new ApiError(Errors.INVALID, "reward not reached or already received");
				Receive(c.Player, reward);
				return Reply("fighter", Fighters(State.List(c.Player, "fighter")), "unreceived_count", (long)State.List(c.Player, "box").Count);
			});
			On("book/receive_rewards", c =>
			{
				long fighterId = c.Long("mst_fighter_id");
				foreach (var reward in mState.Table("mst_book_reward").Cast<Dictionary<string, object>>().Where(r => (long)r["mst_fighter_id"] == fighterId).ToList())
					if (Receivable(c.Player, reward)) Receive(c.Player, reward);
				return Reply("fighter", Fighters(State.List(c.Player, "fighter")), "unreceived_count", (long)State.List(c.Player, "box").Count);
			});
		}

		// The book: each master card of the fighter that the player has had (the cards owned now and the ones recorded).
		List<object> BookCards(Dictionary<string, object> player, long mstFighterId)
		{
			var had = State.List(player, "card").Cast<Dictionary<string, object>>().Select(r => (long)r["mst_card_id"])
				.Concat(State.List(player, "book").Cast<Dictionary<string, object>>().Select(r => (long)r["mst_card_id"])).Distinct();
			return mState.Table("mst_card").Cast<Dictionary<string, object>>()
				.Where(m => (long)m["mst_equip_fighter_id"] == mstFighterId && had.Contains((long)m["mst_card_id"]))
				.Select(m => (object)new Dictionary<string, object> { { "mst_card_id", m["mst_card_id"] }, { "mst_fighter_id", mstFighterId } }).ToList();
		}

		List<object> RewardHistory(Dictionary<string, object> player, long mstFighterId)
		{
			return State.List(player, "book_reward_history").Cast<Dictionary<string, object>>().Where(h => (long)h["mst_fighter_id"] == mstFighterId).Cast<object>().ToList();
		}

		// A reward is reached when the fighter's book holds card_count cards of its colours, as the collection counts them.
		bool Receivable(Dictionary<string, object> player, Dictionary<string, object> reward)
		{
			long fighterId = (long)reward["mst_fighter_id"];
			if (RewardHistory(player, fighterId).Cast<Dictionary<string, object>>().Any(h => Equals(h["mst_book_reward_id"], reward["mst_book_reward_id"]))) return false;
			var colours = ((List<object>)reward["card_attribute"]).Select(Convert.ToInt64).ToList();
			long have = BookCards(player, fighterId).Cast<Dictionary<string, object>>()
				.Select(b => mState.Table("mst_card").Cast<Dictionary<string, object>>().First(m => Equals(m["mst_card_id"], b["mst_card_id"])))
				.Count(m => colours.Contains((long)m["card_attribute_main"]));
			return have >= (long)reward["card_count"];
		}

		// A received reward goes to the present box, and into the history.
		void Receive(Dictionary<string, object> player, Dictionary<string, object> reward)
		{
			State.List(player, "book_reward_history").Add(new Dictionary<string, object> {
				{ "mst_book_reward_id", reward["mst_book_reward_id"] }, { "mst_fighter_id", reward["mst_fighter_id"] }, { "created_at", State.Now() } });
			AddToBox(player, (long)reward["object_type"], (long)reward["object_id"], (long)reward["object_amount"], 0, (string)reward["reward_explanation"]);
		}

		// ---- rules ----

		// The sale price as the card box works it out (MenuCharacterSceneManager.CalcSale): the master's card_sale_price
		// plus 100 a level above 1, times the grade's multiplier.
		public static long SalePrice(Dictionary<string, object> card)
		{
			double[] multipliers = { 1.0, 1.5, 2.0, 2.5, 3.0, 3.5 };
			int grade = Math.Min(Convert.ToInt32(card["card_grade"]) - 1, multipliers.Length - 1);
			double sale = Convert.ToDouble(card["card_sale_price"]) + 100 * (Convert.ToInt32(card["card_level"]) - 1);
			return (long)(sale * multipliers[grade]);
		}

		// The exp a fusion gives and the price of it, as the fusion screen works them out (SkillPowerUp.calcPowerUp); the
		// price of a grade raised is LimitBreak's.
		public (long exp, long price) CompositeGain(Dictionary<string, object> target, IEnumerable<Dictionary<string, object>> materials)
		{
			float[] gradeCorrections = { 1.0f, 1.1f, 1.2f, 1.4f, 1.6f, 1.8f, 2.0f };
			float[] rarityCorrections = { 1.0f, 1.2f, 1.3f, 1.4f, 1.5f };
			long exp = 0, price = 0;
			foreach (var m in materials)
			{
				int grade = Math.Min((int)(long)m["card_grade"], 7);
				float matExp = (int)Math.Round(((long)m["card_material_exp"] + TotalExp(m) * 0.2f) * gradeCorrections[grade - 1] * rarityCorrections[(int)(long)m["card_rarelity"] - 1]);
				price += (int)(matExp * 1.2f);
				if ((long)target["card_attribute_main"] == (long)m["card_attribute_main"]) matExp *= 1.5f;
				exp += (int)matExp;
			}
			return (exp, price);
		}

		// The grade a fusion reaches and its price, as the fusion screen works them out (SkillPowerUp.calcLimitBreak): a
		// material of the base's master card raises the grade by its own grade, an evolution material (card_type 4) of the
		// base's rarity or above by one, up to the cap (the client's own, with no mst_card_grade_max rows); each step costs
		// the new grade (6 at most) x the base's rarity x 3000.
		(long grade, long price) LimitBreak(Dictionary<string, object> target, IEnumerable<Dictionary<string, object>> materials)
		{
			long grade = (long)target["card_grade"], price = 0;
			foreach (var m in materials)
			{
				long steps = (long)m["mst_card_id"] == (long)target["mst_card_id"] ? (long)m["card_grade"]
					: (long)m["card_type"] == 4 && (long)m["card_rarelity"] >= (long)target["card_rarelity"] ? 1 : 0;
				for (; steps > 0 && grade < ViewCommonMono.CARD_GRADE_NODATA_LIMIT; steps--)
					price += Math.Min(++grade, 6) * (long)target["card_rarelity"] * 3000;
			}
			return (grade, price);
		}

		IEnumerable<Dictionary<string, object>> LevelRows(Dictionary<string, object> joined)
		{
			return mState.Table("mst_card_level").Cast<Dictionary<string, object>>()
				.Where(r => Equals(r["mst_card_level_id"], joined["mst_card_level_id"])).OrderBy(r => (long)r["card_level"]);
		}

		long TotalExp(Dictionary<string, object> card)
		{
			return LevelRows(card).Where(r => (long)r["card_level"] <= (long)card["card_level"]).Sum(r => (long)r["card_exp"]) + (long)card["card_exp"];
		}

		// Raises the card's level and exp by the gained exp, as SkillPowerUp.setGainLevel counts it: each next level
		// costs its table exp (less the exp held, for the first); the level stops at max_card_level.
		void LevelUp(Dictionary<string, object> card, Dictionary<string, object> joined, long gain)
		{
			var rows = LevelRows(joined).ToList();
			long level = (long)card["card_level"], exp = (long)card["card_exp"] + gain, max = (long)joined["max_card_level"];
			while (level < max)
			{
				var next = rows.FirstOrDefault(r => (long)r["card_level"] == level + 1);
				if (next == null || exp < (long)next["card_exp"]) break;
				exp -= (long)next["card_exp"];
				level++;
			}
			var following = rows.FirstOrDefault(r => (long)r["card_level"] == level + 1);
			if (level >= max || following == null) exp = 0;
			card["card_level"] = level;
			card["card_exp"] = exp;
			card["max_card_exp"] = following == null || level >= max ? 0L : (long)following["card_exp"];
		}

		// The attack that the levels (or grades) past `from` up to `to` add, as the card screens sum them: each row of the
		// card's mst_card_level_gain (or mst_card_grade) table in that span adds its gain_card_attack.
		long GainedAttack(string table, Dictionary<string, object> joined, string column, long from, long to)
		{
			return mState.Table(table).Cast<Dictionary<string, object>>()
				.Where(r => Equals(r[table + "_id"], joined[table + "_id"]) && (long)r[column] > from && (long)r[column] <= to).Sum(r => (long)r["gain_card_attack"]);
		}

		// Adds (sign 1) or takes off (-1) a boost item's gains (gain_fighter_hp, ...) or a power-up item's stats (prefix "": hp, ...).
		static void Gain(Dictionary<string, object> fighter, Dictionary<string, object> gain, long sign, string prefix = "gain_fighter_")
		{
			foreach (string k in new[] { "hp", "attack", "defence" })
				fighter["fighter_sub_" + k] = (long)fighter["fighter_sub_" + k] + sign * (long)gain[prefix + k];
		}

		// ---- the player's records ----

		static Dictionary<string, object> Card(Dictionary<string, object> player, long cardId)
		{
			return State.List(player, "card").Cast<Dictionary<string, object>>().FirstOrDefault(r => (long)r["card_id"] == cardId)
				?? throw new ApiError(Errors.INVALID, "card not owned: " + cardId);
		}

		// A new card of a master card for the player (a draw, a present), with every field the player's cards have: level 1,
		// grade 1, in no deck, the cost of grade 1 (its mst_card_grade row's, the master's least at the least, as the card
		// screens count it), and the exp to level 2 from the level table. The collection ("book") records its master card.
		Dictionary<string, object> NewCard(Dictionary<string, object> player, long mstCardId)
		{
			var mst = Row("mst_card", "mst_card_id", mstCardId);
			var grade = mState.Table("mst_card_grade").Cast<Dictionary<string, object>>().First(g => Equals(g["mst_card_grade_id"], mst["mst_card_grade_id"]) && (long)g["card_grade"] == 1);
			var card = new Dictionary<string, object>
			{
				{ "card_id", mState.NextId("card", "card_id") }, { "deck_enrollment", 0L }, { "mst_card_id", mstCardId }, { "card_grade", 1L },
				{ "card_level", 1L }, { "card_exp", 0L }, { "max_card_exp", LevelRows(mst).Where(r => (long)r["card_level"] == 2).Select(r => r["card_exp"]).FirstOrDefault() ?? 0L },
				{ "card_cost", Math.Max((long)grade["gain_card_cost"], (long)mst["card_cost_min"]) }, { "card_attack", 100L }, { "is_twinkle", 0L }, { "is_protected", 0L }, { "created_at", State.Now() },
			};
			State.List(player, "card").Add(card);
			var book = State.List(player, "book");
			if (!book.Cast<Dictionary<string, object>>().Any(b => (long)b["mst_card_id"] == mstCardId))
				book.Add(new Dictionary<string, object> { { "mst_card_id", mstCardId } });
			return card;
		}

		// Takes a price in coins from the player, refused when the coins are short; the coin item, as it is then.
		Dictionary<string, object> PayCoins(Dictionary<string, object> player, long price)
		{
			var coin = Item(player, ITEM_COIN);
			if ((long)coin["item_amount"] < price) throw new ApiError(Errors.INVALID, "not enough coins");
			coin["item_amount"] = (long)coin["item_amount"] - price;
			return coin;
		}

		static Dictionary<string, object> Fighter(Dictionary<string, object> player, long mstFighterId)
		{
			return State.List(player, "fighter").Cast<Dictionary<string, object>>().FirstOrDefault(r => (long)r["mst_fighter_id"] == mstFighterId)
				?? throw new ApiError(Errors.INVALID, "fighter not owned: " + mstFighterId);
		}

		static bool InDeck(Dictionary<string, object> player, long cardId)
		{
			return State.List(player, "deck").Cast<Dictionary<string, object>>().Any(d => d["card_id"] != null && Convert.ToInt64(d["card_id"]) == cardId);
		}

	}
}
