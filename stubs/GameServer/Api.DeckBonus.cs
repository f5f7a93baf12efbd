// The stand-in game server's deck bonuses: the mst_deck_bonus rows that a deck's cards meet, by the rule of the
// client's deck screen (DragDropRoot.SetDeckBonus / CheckDeckBonus), answered by mission/start as "deck_bonuses".
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public partial class Api
	{
		// The deck's cards (joined with mst_card) counted by rarity, attribute and fighter, their grades above 1 and levels
		// summed; each condition a row sets is met when the deck holds at least its amount of cards of its value (grade:
		// the value 1 and the summed grade at least its amount; level: the summed level at least it). Per condition kind
		// one row is kept, the last met in master order, as the deck screen shows it.
		List<object> DeckBonuses(IEnumerable<object> deckCards)
		{
			var counts = new Dictionary<string, Dictionary<long, long>>
			{
				{ "condition_rarelity", new Dictionary<long, long>() }, { "condition_attribute", new Dictionary<long, long>() },
				{ "condition_fighter", new Dictionary<long, long>() }, { "condition_grade", new Dictionary<long, long> { { 1, 0 } } },
				{ "condition_level", new Dictionary<long, long> { { 1, 0 } } },
			};
			foreach (Dictionary<string, object> card in deckCards.Where(x => x != null))
			{
				foreach (var (condition, column) in new[] { ("condition_rarelity", "card_rarelity"), ("condition_attribute", "card_attribute_main"), ("condition_fighter", "mst_equip_fighter_id") })
					counts[condition][(long)card[column]] = counts[condition].GetValueOrDefault((long)card[column]) + 1;
				counts["condition_grade"][1] += (long)card["card_grade"] - 1;
				counts["condition_level"][1] += (long)card["card_level"];
			}

			var kept = new Dictionary<string, object>();
			foreach (Dictionary<string, object> bonus in mState.Table("mst_deck_bonus"))
				foreach (var condition in counts.Keys)
				{
					if (bonus.GetValueOrDefault(condition) == null) continue;
					bool met = condition == "condition_level"
						? (long)bonus[condition] <= counts[condition][1]
						: bonus.GetValueOrDefault(condition + "_amount") != null && counts[condition].TryGetValue((long)bonus[condition], out long n) && (long)bonus[condition + "_amount"] <= n;
					if (met) kept[condition] = bonus;
				}
			return kept.Values.Distinct().ToList();
		}
	}
}
