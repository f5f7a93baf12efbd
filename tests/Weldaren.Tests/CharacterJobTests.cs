using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Xunit;

// Jobs 19-24 from the start, through the player and the stand-in server: the leader, a boost, a power-up item refused for
// too few coins, then made and sold, the card box (sort, filter, protect, refused and done sales), fusion (with a material
// of the base's own card: a grade up), deck edit and the skill collection; and the rules they rest on (the sale price, the
// fusion's exp, price and level).
public class CharacterJobTests
{
	const string Center = "UI Root/CenterAnchor";

	// A new player (job 4), back on the same device to the top menu, then the character menu from its bottom button.
	static void ToCharacterMenu(PlayerSession game)
	{
		game.NewPlayerAtHome();
		OpenCharacterMenu(game);
	}

	// The bottom bar's character button, from the menu scene the player is in.
	static void OpenCharacterMenu(PlayerSession game)
	{
		game.Send("call UI Root/BottomAnchor ButtonCharacter");
		game.WaitForScene("Character");
		game.Send("wait 1");
	}

	static long Coins(string state) { return long.Parse(Regex.Match(state, "\"mst_item_id\":1300,\"item_amount\":(\\d+)").Groups[1].Value); }

	// A copy of the server's data where a new player has 4000 coins and a Tide Lance among the presents (an Ember Fist in
	// the shipped data).
	static string ServerData()
	{
		string data = PlayerSession.Change(PlayerSession.CopyOfServerData(), "new_player/items.json", "\"mst_item_id\": 1300, \"item_amount\": 1000", "\"mst_item_id\": 1300, \"item_amount\": 4000");
		return PlayerSession.Change(data, "new_player/menus.json", "\"mst_card_id\": 301, \"mst_fighter_id\"", "\"mst_card_id\": 201, \"mst_fighter_id\"");
	}

	// On that data: a new player at home receives all presents (job 12): 8000 coins with the login bonus's, and a second
	// Tide Lance, in no deck, whose icon comes first on the card screens (SkillIcon001), the new player's cards after it;
	// then the character menu.
	static void RichPlayerToCharacterMenu(PlayerSession game)
	{
		game.NewPlayerAtHome();
		game.Send("call " + Center + " onPressButtonPresent");
		game.WaitForScene("Present");
		game.Send("wait 0.5");
		game.Send("click " + Center + "/PresentList/ButtonAllReceive");
		game.Send("wait 1");
		game.Send("click DialogPanel/CommonOkDialog/ButtonOk");
		Assert.Equal(8000, Coins(game.ServerState()));
		OpenCharacterMenu(game);
	}

	[Fact]
	public void LeaderThenCardBoxSortFilterProtectAndSale()
	{
		using (var game = new PlayerSession())
		{
			ToCharacterMenu(game);

			// leader: the partner (Beryl) is shown; one to the right is Corin; decide → the top menu
			game.Send("call " + Center + " PushCharacterSelect");
			Assert.Contains("CharacterName  \"Beryl\"", game.Send("dump " + Center + "/CharacterSelect/CharacterSpec"));
			game.Send("call " + Center + " onCharacterSelectRightButton");
			Assert.Contains("CharacterName  \"Corin\"", game.Send("dump " + Center + "/CharacterSelect/CharacterSpec"));
			game.Send("call " + Center + " onCharacterSelectDecisionButton");
			game.WaitForScene("TopMenu");
			Assert.Contains("\"mst_leader_fighter_id\":3", game.ServerState());
			game.Send("wait 1");
			Assert.Contains("CharacterName  \"Corin\"", game.Send("dump UI Root/CenterAnchor/CharacterStatus"));
			OpenCharacterMenu(game);

			// card box: 5 cards, newest first; filter to Aran's two, sort by rarity, back to all
			string grid = Center + "/SkillList/GridPos/GridIconList";
			game.Send("call " + Center + " PushSkillList");
			Assert.Contains("PossessionVar  \"5/50\"", game.Send("dump " + Center + "/SkillList/ItemStorage"));
			game.Send("click " + Center + "/SkillList/ItemStorage/SortButton1");
			game.Send("click DialogPanel/CharacterListDialog/Grid/Ich111");
			string filtered = game.Send("dump " + grid);
			Assert.Contains("002", filtered);
			Assert.DoesNotContain("003", filtered);
			game.Send("click " + Center + "/SkillList/ItemStorage/SortButton2");
			game.Send("call " + Center + " onSkillSortRarelityButton");
			Assert.Contains("Label  \"Rarity\"", game.Send("dump " + Center + "/SkillList/ItemStorage/SortButton2"));
			game.Send("click " + Center + "/SkillList/ItemStorage/SortButton1");
			game.Send("click DialogPanel/CharacterListDialog/Grid/Ich000");
			game.Send("call " + Center + " onSkillSortGetButton");
			Assert.Contains("005", game.Send("dump " + grid));

			// protect card 4 (Ember Fist), then selling it is refused
			string dialog = "DialogPanel/SkillInfoButtonDialog";
			game.Send("click " + grid + "/002");
			Assert.Contains("SkillName  \"Ember Fist\"", game.Send("dump " + dialog));
			game.Send("click " + dialog + "/ButtonProtection");
			game.Send("wait 0.5");
			Assert.Contains("ButtonProtectionCancel", game.Send("dump " + dialog));
			Assert.Matches("\"card_id\":4,[^}]*\"is_protected\":1", game.ServerState());
			game.Send("click " + dialog + "/ButtonSale");
			Assert.Contains("This skill cannot be sold.", game.Send("dump DialogPanel/CommonOkDialog"));
			game.Send("click DialogPanel/CommonOkDialog/ButtonOk");

			// a card of the deck (Flame Strike, the oldest) is refused too
			game.Send("click " + grid + "/005");
			Assert.Contains("SkillName  \"Flame Strike\"", game.Send("dump " + dialog));
			game.Send("click " + dialog + "/ButtonSale");
			Assert.Contains("This skill cannot be sold.", game.Send("dump DialogPanel/CommonOkDialog"));
			game.Send("click DialogPanel/CommonOkDialog/ButtonOk");

			// unprotect card 4, then sell it and card 5 together: 300 each at level 1, grade 1
			game.Send("click " + grid + "/002");
			game.Send("click " + dialog + "/ButtonProtectionCancel");
			game.Send("wait 0.5");
			game.Send("click " + dialog + "/ButtonCancel");
			long before = Coins(game.ServerState());
			game.Send("click " + Center + "/SkillList/ItemStorage/ButtonBulkSale");
			game.Send("click " + grid + "/001");
			game.Send("click " + grid + "/002");
			game.Send("click " + Center + "/SkillList/ItemStorage/ButtonSale");
			Assert.Contains("Price  \"Sale price: 600\"", game.Send("dump DialogPanel/SaleDialog"));
			game.Send("click DialogPanel/SaleDialog/ButtonOk");
			game.Send("wait 1");
			string state = game.ServerState();
			Assert.Equal(before + 600, Coins(state));
			Assert.DoesNotContain("\"card_id\":4,", state);
			Assert.DoesNotContain("\"card_id\":5,", state);
			Assert.Contains("PossessionVar  \"3/50\"", game.Send("dump " + Center + "/SkillList/ItemStorage"));
			Assert.Contains("Cash  \"" + (before + 600) + "\"", game.Send("dump UI Root/TopAnchor"));

			// back from the card box, the deck screen of the same visit lists the three cards left
			game.Send("call " + Center + " onSkillListReturnButton");
			game.Send("call " + Center + " PushSKillSetting");
			game.Send("wait 0.5");
			Assert.Matches("SkillIcon003  at=[^\\n]*\\n\\s+SkillPic", game.Send("dump " + Center + "/SkillSetting/ItemStorage/GridIconList"));
		}
	}

	[Fact]
	public void FusionRaisesTheBaseCardThenDeckTwoIsSavedWithItsBonus()
	{
		using (var game = new PlayerSession(ServerData()))
		{
			RichPlayerToCharacterMenu(game);

			// fusion: Tide Lance (card 3) as the base, Wave Song (same colour, x1.5) and Ember Fist as materials:
			// 150 + 100 exp, 240 coins; level 1 → 3 (100 and 150 exp), attack 110 → 130 (levels 2 and 3 add 10 each)
			string powerUp = Center + "/SkillPowerUp";
			string box = powerUp + "/ItemStorage/GridIconList";
			game.Send("call " + Center + " PushSkillPowerUp");
			game.Send("drag " + box + "/SkillIcon004 " + powerUp + "/BaseSkill/Box00/Grid00");
			// a card of the deck (Leaf Guard) as material is refused; it goes back to the box
			game.Send("drag " + box + "/SkillIcon005 " + powerUp + "/ItemBoxs/Box01/Grid01");
			game.Send("call " + Center + " onSkillPowerUpDecisionButton");
			Assert.Contains("Skills in a deck or protected skills cannot be used as material.", game.Send("dump DialogPanel/CommonOkDialog"));
			game.Send("click DialogPanel/CommonOkDialog/ButtonOk");
			game.Send("drag " + powerUp + "/ItemBoxs/Box01/Grid01/SkillIcon005 " + powerUp + "/ItemStorage");
			Assert.DoesNotContain("SkillIcon005", game.Send("dump " + powerUp + "/ItemBoxs"));
			game.Send("drag " + box + "/SkillIcon002 " + powerUp + "/ItemBoxs/Box01/Grid01");
			game.Send("drag " + box + "/SkillIcon003 " + powerUp + "/ItemBoxs/Box02/Grid02");
			Assert.Contains("PriceVar  \"240\"", game.Send("dump " + powerUp + "/PriceVar"));
			long before = Coins(game.ServerState());
			game.Send("call " + Center + " onSkillPowerUpDecisionButton");
			string confirm = game.Send("dump DialogPanel/SkillPowerUpDialog");
			Assert.Contains("LevelAfterVar  \"3\"", confirm);
			Assert.Contains("ExpValue  \"+250\"", confirm);
			game.Send("call " + Center + " onSkillPowerUpDialogOkButton");
			game.Send("wait 3");
			game.Send("call " + Center + " onSkillPowerUpResult");
			string result = game.Send("dump " + Center + "/SkillResult");
			Assert.Contains("LevelVar  \"3 / 10\"", result);
			Assert.Contains("ExpVar  \"0 / 200\"", result);
			Assert.Contains("AtkVar  \"130\"", result);
			string state = game.ServerState();
			Assert.Equal(before - 240, Coins(state));
			Assert.Matches("\"card_id\":3,[^}]*\"card_level\":3,[^}]*\"card_attack\":130,", state);
			Assert.DoesNotContain("\"card_id\":4,", state);
			Assert.DoesNotContain("\"card_id\":5,", state);

			// the second Tide Lance as the material of the first: a grade up (1 → 2) for 2 x 1 x 3000 on top of the level
			// part (120; 150 exp, short of level 4), 6120 in all, as the screen and the dialog show it
			OpenCharacterMenu(game);
			game.Send("call " + Center + " PushSkillPowerUp");
			game.Send("drag " + box + "/SkillIcon002 " + powerUp + "/BaseSkill/Box00/Grid00");
			game.Send("drag " + box + "/SkillIcon001 " + powerUp + "/ItemBoxs/Box01/Grid01");
			Assert.Contains("PriceVar  \"6120\"", game.Send("dump " + powerUp + "/PriceVar"));
			before = Coins(game.ServerState());
			game.Send("call " + Center + " onSkillPowerUpDecisionButton");
			Assert.Contains("PriceVer  \"6120\"", game.Send("dump DialogPanel/SkillPowerUpDialog"));
			game.Send("call " + Center + " onSkillPowerUpDialogOkButton");
			game.Send("wait 3");
			game.Send("call " + Center + " onSkillPowerUpResult");
			Assert.Contains("anim=Grade2", game.Send("dump " + Center + "/SkillResult"));
			state = game.ServerState();
			Assert.Equal(before - 6120, Coins(state));
			Assert.Matches("\"card_id\":3,[^}]*\"card_grade\":2,[^}]*\"card_level\":3,", state);
			Assert.DoesNotContain("\"deck_enrollment\":0,\"mst_card_id\":201,", state);

			// deck edit: deck 2, Tide Lance (now level 3) and Leaf Guard into its first two slots; the level bonus
			// (levels adding up to 2 or more) shows, the server holds the deck
			OpenCharacterMenu(game);
			string setting = Center + "/SkillSetting";
			game.Send("call " + Center + " PushSKillSetting");
			game.Send("call " + Center + " buttonRightDeck");
			Assert.Contains("LabelSkillSet  \"Deck 2\"", game.Send("dump " + setting + "/SkillSet"));
			Assert.DoesNotContain("発動", game.Send("dump " + setting + "/DeckBonus"));
			game.Send("drag " + setting + "/ItemStorage/GridIconList/SkillIcon001 " + setting + "/SkillSet/Box01/Grid01");
			game.Send("drag " + setting + "/ItemStorage/GridIconList/SkillIcon002 " + setting + "/SkillSet/Box02/Grid02");
			Assert.Contains("StateVar1  \"Lv.1 発動!\"", game.Send("dump " + setting + "/DeckBonus/DeckBonus05"));
			game.Send("call " + Center + " onSkillSettingDecisionButton");
			game.Send("wait 1");
			Assert.Contains("Save Deck", game.Send("dump DialogPanel/CommonOkDialog"));
			state = game.ServerState();
			Assert.Contains("{\"deck_id\":2,\"slot_id\":1,\"card_id\":3}", state);
			Assert.Contains("{\"deck_id\":2,\"slot_id\":2,\"card_id\":2}", state);
			Assert.Contains("\"active_deck_id\":2", state);
		}
	}

	[Fact]
	public void PowerUpItemFromTwoCardsThenSoldFromTheBoostList()
	{
		using (var game = new PlayerSession(ServerData()))
		{
			RichPlayerToCharacterMenu(game);

			// the maker: Wave Song and Ember Fist (rarity D, 10 points each) into the material boxes
			string maker = Center + "/MakePowerUpItemWindow";
			game.Send("call " + Center + " PushPowerUpItem");
			game.WaitForScene("PowerUpItem");
			game.Send("wait 1");
			// a card of the deck (the first Tide Lance) is refused as material; it goes back to the box
			game.Send("drag " + maker + "/ItemStorage/GridIconList/SkillIcon004 " + maker + "/ItemBoxs/Box01/Grid01");
			game.Send("click " + maker + "/PowerUpButton");
			Assert.Contains("Skills in a deck or protected skills cannot be used as material.", game.Send("dump DialogPanel/CommonOkDialog"));
			game.Send("click DialogPanel/CommonOkDialog/ButtonOk");
			game.Send("drag " + maker + "/ItemBoxs/Box01/Grid01/SkillIcon004 " + maker + "/ItemStorage");
			Assert.DoesNotContain("SkillIcon004", game.Send("dump " + maker + "/ItemBoxs"));
			// with the second Tide Lance too (30 points: 0.12 % legend) it costs 8600 of the 8000 coins: the server refuses,
			// nothing is spent or made
			game.Send("drag " + maker + "/ItemStorage/GridIconList/SkillIcon001 " + maker + "/ItemBoxs/Box03/Grid03");
			game.Send("drag " + maker + "/ItemStorage/GridIconList/SkillIcon002 " + maker + "/ItemBoxs/Box01/Grid01");
			game.Send("drag " + maker + "/ItemStorage/GridIconList/SkillIcon003 " + maker + "/ItemBoxs/Box02/Grid02");
			Assert.Contains("PriceVar  \"8600\"", game.Send("dump " + maker + "/PriceVar"));
			game.Send("click " + maker + "/PowerUpButton");
			game.Send("click DialogPanel/MakePowerUpItemuDialog/ButtonOk");
			game.Send("wait 2");
			Assert.Contains("That input cannot be used.", game.Send("dump DialogPanel/CommonOkDialog"));
			game.Send("click DialogPanel/CommonOkDialog/ButtonOk");
			string state = game.ServerState();
			Assert.Equal(8000, Coins(state));
			Assert.Contains("\"deck_enrollment\":0,\"mst_card_id\":201,", state);
			Assert.DoesNotContain("Warrior Charm", state);
			// without it, 7400
			game.Send("drag " + maker + "/ItemBoxs/Box03/Grid03/SkillIcon001 " + maker + "/ItemStorage");
			Assert.Contains("Num  \"96.96%\"", game.Send("dump " + maker + "/Probability"));
			Assert.Contains("PriceVar  \"7400\"", game.Send("dump " + maker + "/PriceVar"));
			game.Send("click " + maker + "/PowerUpButton");
			Assert.Contains("Make a power-up item from these skills?", game.Send("dump DialogPanel/MakePowerUpItemuDialog"));
			game.Send("click DialogPanel/MakePowerUpItemuDialog/ButtonOk");
			game.Send("wait 2");
			string made = game.Send("dump " + Center + "/PowerUpItemForm");
			Assert.Contains("PowerUpItemName  \"Warrior\"", made);
			Assert.Contains("HpVar  \"200\"", made);
			state = game.ServerState();
			Assert.Equal(600, Coins(state));
			Assert.Contains("\"item_name\":\"Warrior Charm\"", state);
			Assert.DoesNotContain("\"card_id\":4,", state);
			Assert.DoesNotContain("\"card_id\":5,", state);

			// back to the boost screen: the charm is in the power-up tab; sell it for 500
			game.Send("click " + Center + "/PowerUpItemForm/PowerUpItemOk");
			game.WaitForScene("PowerUpItem");
			game.Send("wait 1");
			game.Send("call " + Center + " onPressButtonReturnMenu");
			game.WaitForScene("Character");
			game.Send("wait 1");
			long before = Coins(game.ServerState());
			game.Send("call " + Center + " PushCharacterPowerUp");
			game.Send("wait 0.5");
			game.Send("click " + Center + "/CharacterBoost/BoostBoxs/Box02");
			game.Send("call " + Center + " TabButtonPowerUp");
			game.Send("click DialogPanel/BoostItemListDialog/WindowPowerUp/ScrollView/Grid/001");
			Assert.Contains("ItemName  \"Warrior Charm\"", game.Send("dump DialogPanel/EquipmentPowerUpItemDialog"));
			game.Send("call " + Center + " PushPowerUpItemSellButton");
			Assert.Contains("Price  \"Sale value: 500\"", game.Send("dump DialogPanel/SaleEquipmentPowerUpItemDialog"));
			game.Send("call " + Center + " PushPowerUpItemSellOkButton");
			game.Send("wait 1");
			state = game.ServerState();
			Assert.Equal(before + 500, Coins(state));
			Assert.DoesNotContain("Warrior Charm", state);
			Assert.Contains("Cash  \"" + (before + 500) + "\"", game.Send("dump UI Root/TopAnchor/TopMenu/Cash"));
		}
	}

	[Fact]
	public void BoostThenSkillCollectionBrowseSkillInfoAndRewards()
	{
		using (var game = new PlayerSession())
		{
			ToCharacterMenu(game);

			// boost the leader (Beryl) with a Power Tonic in her first box: HP +100, ATK +10, DEF +5; 2 tonics left
			string boost = Center + "/CharacterBoost";
			game.Send("call " + Center + " PushCharacterPowerUp");
			game.Send("wait 0.5");
			game.Send("click " + boost + "/BoostBoxs/Box01");
			Assert.Contains("Number  \"x3\"", game.Send("dump DialogPanel/BoostItemListDialog/WindowNormal"));
			game.Send("click DialogPanel/BoostItemListDialog/WindowNormal/ScrollView/Grid/001");
			Assert.Contains("Equip this boost item?", game.Send("dump DialogPanel/CommonOkCancelDialog"));
			game.Send("click DialogPanel/CommonOkCancelDialog/ButtonOk");
			game.Send("wait 1");
			string status = game.Send("dump " + boost + "/CharacterStatus");
			Assert.Contains("HpVarPlus  \"+100\"", status);
			Assert.Contains("AtkVarPlus  \"+10\"", status);
			Assert.Contains("DefVarPlus  \"+5\"", status);
			string state = game.ServerState();
			Assert.Contains("\"mst_item_id\":3001,\"item_amount\":2", state);
			Assert.Contains("{\"mst_fighter_id\":2,\"boost_deck_id\":1,\"mst_item_id\":3001", state);
			Assert.Matches("\"mst_fighter_id\":2,[^}]*\"fighter_sub_hp\":100,", state);
			game.Send("call " + Center + " onCharacterBoostReturnButton");

			// Aran's book: his red and green skill; Beryl's: her blue one
			string book = Center + "/SkillCollection";
			game.Send("call " + Center + " PushSkillCollection");
			game.Send("wait 1");
			string aran = game.Send("dump " + book);
			Assert.Contains("CharacterName  \"Aran\"", aran);
			Assert.Contains("RedVar  \"1\"", aran);
			Assert.Contains("GreenVar  \"1\"", aran);
			Assert.Contains("101", game.Send("dump " + book + "/SkillBox"));
			game.Send("call " + Center + " onCharacterChangeNext");
			game.Send("wait 1");
			Assert.Contains("BlueVar  \"1\"", game.Send("dump " + book + "/CharacterInfo"));
			game.Send("call " + Center + " onCharacterChangeBack");
			game.Send("wait 1");

			// rewards: one red skill and two skills reached, three not; receive the first, then all
			string rewards = Center + "/SkillCollectionReceive/ScrollWindow/ScrollView/GridRewardPanel";
			game.Send("call " + Center + " onClickRewardButton");
			game.Send("wait 1");
			string list = game.Send("dump " + rewards);
			Assert.Matches("1\\s+AttributesIcon[\\s\\S]*?ButtonGet[\\s\\S]*?2\\s+AttributesIcon[\\s\\S]*?ButtonGet[\\s\\S]*?NotAchieved", list);
			game.Send("click " + rewards + "/1/State/ButtonGet");
			game.Send("wait 1");
			Assert.Contains("You received a collection reward.", game.Send("dump DialogPanel/CommonOkDialog"));
			game.Send("click DialogPanel/CommonOkDialog/ButtonOk");
			game.Send("wait 1");
			Assert.Contains("\"mst_book_reward_id\":1,", game.ServerState());
			Assert.DoesNotContain("\"mst_book_reward_id\":2,", game.ServerState());
			game.Send("call " + Center + " onPressSkillRewardGetAllPrizeButton");
			game.Send("click DialogPanel/CommonOkCancelDialog/ButtonOk");
			game.Send("wait 1");
			game.Send("click DialogPanel/CommonOkDialog/ButtonOk");
			game.Send("wait 1");
			list = game.Send("dump " + rewards);
			Assert.Matches("1\\s+AttributesIcon[\\s\\S]*?Already[\\s\\S]*?2\\s+AttributesIcon[\\s\\S]*?Already[\\s\\S]*?NotAchieved", list);
			state = game.ServerState();
			Assert.Contains("\"mst_book_reward_id\":2,", state);
			Assert.DoesNotContain("\"mst_book_reward_id\":3,", state);
			Assert.Matches("\"box_type\":1,[^}]*\"box_message\":\"A red skill collected\",[^}]*\"mst_item_id\":1300,\"item_amount\":500,", state); // the rewards wait in the present box

			game.Send("call " + Center + " onClickSkillRewardReturnButton");
			game.Send("wait 1");

			// the green tab, Leaf Guard's info scene, and back to the collection on the green tab
			game.Send("click " + book + "/Tabs/TabGreen");
			game.Send("click " + book + "/SkillBox/Box01/102");
			game.WaitForScene("SkillInfo");
			game.Send("wait 0.5");
			Assert.Contains("Leaf Guard", game.Send("dump UI Root/TopAnchor"));
			Assert.Contains("AtkVar  \"190\"", game.Send("dump " + Center + "/SkillInfo"));
			game.Send("call " + Center + " onClickReturnButton");
			game.WaitForScene("Character");
			game.Send("wait 1");
			string back = game.Send("dump " + book);
			Assert.Contains("CharacterName  \"Aran\"", back);
			Assert.Contains("TabGreen  toggle=True", back);
		}
	}
}

// The rules the character jobs rest on: the card box's sale price, the fusion's exp, price and level.
[Collection("engine")]
public class CharacterRuleTests
{
	// The card box's sale price: the master price plus 100 a level above 1, times 1.0 to 3.5 by grade (6 and above
	// 3.5), the fraction dropped.
	[Fact]
	public void SalePriceGrowsWithLevelAndGrade()
	{
		var box = (MenuCharacterSceneManager)RuntimeHelpers.GetUninitializedObject(typeof(MenuCharacterSceneManager));
		MethodInfo calc = typeof(MenuCharacterSceneManager).GetMethod("CalcSale", BindingFlags.NonPublic | BindingFlags.Instance);
		Func<long, long, long, long> price = (sale, level, grade) => (long)calc.Invoke(box, new object[] { 0L,
			new System.Collections.Generic.Dictionary<string, object> { { "card_grade", grade }, { "card_level", level } },
			new System.Collections.Generic.Dictionary<string, object> { { "card_sale_price", sale } } });
		Assert.Equal(3000, price(500, 11, 3));
		Assert.Equal(1050, price(300, 1, 9));
	}

	static System.Collections.Generic.Dictionary<string, object> Card(long mstCardId, long level, long exp, long grade, long rarity, long attribute)
	{
		return new System.Collections.Generic.Dictionary<string, object> { { "mst_card_id", mstCardId }, { "card_level", level }, { "card_exp", exp },
			{ "card_grade", grade }, { "card_rarelity", rarity }, { "card_attribute_main", attribute }, { "card_type", 1L },
			{ "card_material_exp", 100L }, { "mst_card_level_id", 1L } };
	}

	// The fusion's exp and price (material exp plus a fifth of the material's total exp, by grade and rarity; x1.5
	// for the base's colour, which the price does not count) and the levels that exp buys from the level table.
	[Fact]
	public void FusionExpPriceAndLevelFollowTheTables()
	{
		var levels = new System.Collections.Generic.List<object>();
		long[] table = { 0, 100, 150, 200, 250 };
		for (int i = 0; i < table.Length; i++)
			levels.Add(new System.Collections.Generic.Dictionary<string, object> { { "mst_card_level_id", 1L }, { "card_level", (long)(i + 1) }, { "card_exp", table[i] } });
		typeof(Network.Card).GetField("mMstCardLevels", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Network.NetworkTask<Network.Card>.instance, levels);

		var fusion = new UnityEngine.GameObject("fusion").AddComponent<SkillPowerUp>();
		var after = (System.Collections.Generic.Dictionary<string, int>)typeof(SkillPowerUp).GetField("AfterInfo", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(fusion);
		var target = Card(201, 1, 0, 1, 1, 2);
		// a blue level-1 material (100, x1.5 = 150) and a red level-3 one of grade 2 and rarity 2
		// (round((100 + (0 + 100 + 150 + 20) x 0.2) x 1.1 x 1.2) = 203)
		fusion.calcPowerUp(target, new System.Collections.Generic.List<object> { Card(401, 1, 0, 1, 1, 2), Card(301, 3, 20, 2, 2, 0) });
		Assert.Equal(150 + 203, after["gain_exp"]);
		Assert.Equal(120 + 243, after["price"]);
		Assert.Equal(1, after["card_grade"]);

		fusion.setGainLevel(target, 5, levels);
		Assert.Equal(2, after["gain_level"]); // 100 to level 2, 150 to level 3, 103 left short of 200
		target["card_level"] = 4L;
		target["card_exp"] = 240L;
		fusion.setGainLevel(target, 5, levels);
		Assert.Equal(1, after["gain_level"]); // the max level stops it
	}
}
