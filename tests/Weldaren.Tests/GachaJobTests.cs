using System;
using System.Linq;
using System.Text.Json;
using Xunit;

// Jobs 30, 31 and 17 from the start, through the player and the stand-in server: the gacha screen's draws (the cards
// drawn then listed in the card box and on the deck screen), the shop with the gem purchase that billing leaves unpaid,
// and the partner account's sign-in to the "WeldaRen" screen.
public class GachaJobTests
{
	static JsonElement Player(PlayerSession game)
	{
		return JsonDocument.Parse(game.ServerState()).RootElement.GetProperty("players").EnumerateArray().Last();
	}
	static long FriendPoints(JsonElement player)
	{
		return player.GetProperty("item").EnumerateArray().First(i => i.GetProperty("mst_item_id").GetInt64() == 1400).GetProperty("item_amount").GetInt64();
	}

	// one draw from the confirmation to the reveal; returns what the reveal shows
	static string Draw(PlayerSession game, string button, string anim)
	{
		game.Send("click " + button);
		game.Send("click DialogOnOkCancelDialog/ButtonOk");
		game.Send("wait 1.5");
		game.Send("click " + anim + "/GacyaTouch/TouchColl");
		game.Send("wait 0.5");
		return game.Send("dump UI Root/CenterAnchor/" + anim);
	}

	[Fact]
	public void GachaDrawsByFriendPointsGemsAndTheFullGaugeThenTheOlderScreen()
	{
		using (var game = new PlayerSession())
		{
			game.NewPlayerAtHome();
			game.Send("call UI Root/BottomAnchor ButtonLot");
			game.WaitForScene("GachaGacha");
			game.Send("wait 1.5");

			// friend points: 100 at the start, a draw of 1 for 20, of 5 for 80
			game.Send("call UI Root/CenterAnchor OnPushFriendTab");
			Assert.Contains("FriendPointVar  \"100 pt\"", game.Send("dump FriendGacha/Button/Info"));
			int cards = Player(game).GetProperty("card").GetArrayLength();
			Assert.Contains("Got ", Draw(game, "FriendGacha/Button/ButtonFriend01", "GachaAnim01"));
			Assert.Equal(80, FriendPoints(Player(game)));
			Assert.Equal(cards + 1, Player(game).GetProperty("card").GetArrayLength());
			game.Send("click GachaAnim01/GacyaOk");
			game.Send("wait 1.5");

			game.Send("call UI Root/CenterAnchor OnPushFriendTab");
			Draw(game, "FriendGacha/Button/ButtonFriend05", "GachaAnim05");
			game.Send("click GachaAnim05/GacyaSkip");
			string grid = game.Send("dump UI Root/CenterAnchor/GachaResult05");
			Assert.Equal(5, grid.Split('\n').Count(l => l.Trim().StartsWith("SkillIcon00")));
			Assert.Equal(0, FriendPoints(Player(game)));
			Assert.Equal(cards + 6, Player(game).GetProperty("card").GetArrayLength());
			game.Send("click GachaResult05/GacyaOk");
			game.Send("wait 1.5");

			// too few points: the code's dialog, and nothing is asked of the server
			game.Send("call UI Root/CenterAnchor OnPushFriendTab");
			game.Send("click FriendGacha/Button/ButtonFriend01");
			Assert.Contains("You do not have enough friend points.", game.Send("dump DialogPanel/CommonOkDialog"));
			game.Send("click DialogPanel/CommonOkDialog/ButtonOk");
			Assert.Equal(cards + 6, Player(game).GetProperty("card").GetArrayLength());

			// gems: the card list with the rates from the weights (S 10 of 100, A 30), then a draw for 5 of the 50
			game.Send("call UI Root/CenterAnchor OnPushGemTab");
			game.Send("click GemGacha/Button/ButtonCardList");
			game.Send("wait 1");
			string rates = game.Send("dump DialogPanel/CardListDialog/CommonWindow/CardProbability");
			Assert.Contains("CardProbabilityMessage01  \"10%\"", rates);
			Assert.Contains("CardProbabilityMessage02  \"30%\"", rates);
			Assert.Contains("SkillName  \"Sun Blade\"", game.Send("dump DialogPanel/CardListDialog/WindowFeature"));
			game.Send("call UI Root/CenterAnchor OnPushButtonCardListClose");
			Assert.Contains("Got ", Draw(game, "GemGacha/Button/ButtonGem01", "GachaAnim01"));
			Assert.Equal(45, Player(game).GetProperty("gold_amount").GetInt64());
			game.Send("click GachaAnim01/GacyaOk");
			game.Send("wait 1.5");

			// the campaign tab's draw fills the gauge (40 + 10 of 50); the full gauge gives a bonus draw and empties
			game.Send("call UI Root/CenterAnchor OnPushCampaignTab");
			Draw(game, "CampaignScrollView/Grid/0/ButtonCampaign01", "GachaAnim01");
			Assert.Equal(50, Player(game).GetProperty("gacha_gauge").GetProperty("gacha_gauge_point").GetInt64());
			game.Send("click GachaAnim01/GacyaOk");
			game.Send("wait 1.5");
			game.Send("wait 1.5");
			Assert.Contains("SRareButton", game.Send("dump UI Root/CenterAnchor/GachaMenu/CampaignScrollView"));
			game.Send("click GaugeGachaMaxAnimDialog/GacyaOk");
			Assert.Contains("Got ", Draw(game, "SuperRareGachaButton/SRareButton", "GaugeGachaAnim"));
			Assert.Equal(0, Player(game).GetProperty("gacha_gauge").GetProperty("gacha_gauge_point").GetInt64());
			Assert.Equal(40, Player(game).GetProperty("gold_amount").GetInt64());

			// ten draws for 50 gems with 40: the shortage dialog; buying gems goes to billing, which answers unpaid
			game.Send("click GaugeGachaAnim/GacyaOk");
			game.Send("wait 1.5");
			game.Send("call UI Root/CenterAnchor OnPushGemTab");
			game.Send("click GemGacha/Button/ButtonGem10");
			Assert.Contains("LackGemDialog", game.Send("dump DialogPanel"));
			game.Send("call UI Root/CenterAnchor onReleaseLackGemDialogButtonOK");
			game.Send("wait 0.5");
			Assert.Contains("ジェムリストの取得に失敗しました。", game.Send("dump DialogPanel/CommonOkDialog"));
			Assert.Equal(40, Player(game).GetProperty("gold_amount").GetInt64());
			game.Send("click DialogPanel/CommonOkDialog/ButtonOk");

			// the older screen ("Gacha", reached through a link): a gem draw of 1 by its own buttons
			game.Send("call SceneResources ChangeScene Gacha");
			game.WaitForScene("Gacha");
			game.Send("wait 1.5");
			Assert.Contains("TimesVar  \"あと 8回\"", game.Send("dump GachaMenu/GemGacha"));
			game.Send("click GachaMenu/GemGacha/ButtonGem01");
			game.Send("click DialogOnOkCancelDialog/ButtonOk");
			game.Send("click GachaAnim/GacyaSpiri1");
			game.Send("wait 1.5");
			string drawn = System.Text.RegularExpressions.Regex.Match(game.Send("dump UI Root/CenterAnchor/GachaAnim"), "Got (.+)!").Groups[1].Value;
			Assert.NotEmpty(drawn);
			Assert.Equal(35, Player(game).GetProperty("gold_amount").GetInt64());

			// the drawn cards in the card box (15 of 50), the newest first: its info names the last draw; and on the deck
			// screen: its first page's ten icons all hold a card in no deck (the new player had five)
			game.Send("call UI Root/BottomAnchor ButtonCharacter");
			game.WaitForScene("Character");
			game.Send("wait 1");
			game.Send("call UI Root/CenterAnchor PushSkillList");
			game.Send("wait 1");
			Assert.Contains("PossessionVar  \"15/50\"", game.Send("dump UI Root/CenterAnchor/SkillList/ItemStorage"));
			game.Send("click UI Root/CenterAnchor/SkillList/GridPos/GridIconList/001");
			Assert.Contains("SkillName  \"" + drawn + "\"", game.Send("dump DialogPanel/SkillInfoButtonDialog"));
			game.Send("click DialogPanel/SkillInfoButtonDialog/ButtonCancel");
			game.Send("call UI Root/BottomAnchor ButtonCharacter");
			game.WaitForScene("Character");
			game.Send("wait 1");
			game.Send("call UI Root/CenterAnchor PushSKillSetting");
			game.Send("wait 1");
			Assert.Matches("SkillIcon010  at=\\S+\\s+SkillPic", game.Send("dump UI Root/CenterAnchor/SkillSetting/ItemStorage/GridIconList"));
		}
	}

	[Fact]
	public void CampaignPageTenDrawsGachaTypesFrom100()
	{
		string data = PlayerSession.CopyOfServerData();
		foreach (string n in new[] { "0", "1", "2" }) PlayerSession.Change(data, "master/gacha.json", ": 11" + n + ",", ": 10" + n + ",");
		using (var game = new PlayerSession(data))
		{
			game.NewPlayerAtHome();
			game.Send("call UI Root/BottomAnchor ButtonLot");
			game.WaitForScene("GachaGacha");
			game.Send("wait 1.5");
			game.Send("call UI Root/CenterAnchor OnPushCampaignTab");
			Assert.Contains("Got ", Draw(game, "CampaignScrollView/Grid/0/ButtonCampaign01", "GachaAnim01"));
			Assert.Equal(45, Player(game).GetProperty("gold_amount").GetInt64());
		}
	}

	[Fact]
	public void ShopChangesTheCharacterAndBillingLeavesTheGemPurchaseUnpaid()
	{
		using (var game = new PlayerSession())
		{
			game.NewPlayerAtHome();
			game.Send("wait 1.5");
			game.Send("call UI Root/BottomAnchor ButtonShop");
			game.WaitForScene("Shop");
			game.Send("wait 1.5");

			// the character to buy: the leader (Beryl) at the start, the next one, then one picked in the change dialog
			Assert.Contains("CharacterName  \"Beryl\"", game.Send("dump BuyCharacterSelect/CharacterSpec"));
			game.Send("call UI Root/CenterAnchor onCharacterBuyRightButton");
			Assert.Contains("CharacterName  \"Corin\"", game.Send("dump BuyCharacterSelect/CharacterSpec"));
			game.Send("call UI Root/CenterAnchor/BuyCharacterSelect SelectCharacterDialog");
			game.Send("click CharacterListDialog/Grid/Ich141");
			Assert.Contains("CharacterName  \"Dalia\"", game.Send("dump BuyCharacterSelect/CharacterSpec"));
			Assert.DoesNotContain("CharacterListDialog", game.Send("dump DialogPanel"));

			// gems: billing answers that no product can be bought
			game.Send("call UI Root/CenterAnchor startGemBuy");
			game.Send("wait 0.5");
			Assert.Contains("ジェムリストの取得に失敗しました。", game.Send("dump DialogPanel/CommonOkDialog"));
			game.Send("click DialogPanel/CommonOkDialog/ButtonOk");
			Assert.Equal(50, Player(game).GetProperty("gold_amount").GetInt64());
		}
	}

	[Fact]
	public void PartnerAccountSignsInOnlyWithItsPasswordGivesTheBonusOnceAndReachesWeldaRen()
	{
		using (var game = new PlayerSession())
		{
			game.NewPlayerAtHome();
			// back to the top menu once the login-time effects are over
			game.Send("call UI Root/BottomAnchor ButtonLot");
			game.WaitForScene("GachaGacha");
			game.Send("wait 1.5");
			game.Send("call UI Root/CenterAnchor onPressButtonReturnMenu");
			game.WaitForScene("TopMenu");
			game.Send("wait 1.5");

			game.Send("call UI Root/CenterAnchor buttonWeldaRen");
			Assert.Contains("InvitationWeldaRenDialog", game.Send("dump DialogPanel"));
			game.Send("call UI Root/CenterAnchor buttonWeldaRen");
			game.Send("input DialogPanel/WeldaRenLoginDialog/IdUserVar weldaren-taro");
			// no password: refused before any request
			game.Send("call UI Root/CenterAnchor buttonWeldaRenLogin");
			Assert.Contains("ID/パスワードが間違っています。", game.Send("dump DialogPanel/CommonOkDialog"));
			game.Send("call UI Root/CenterAnchor buttonErrorDialogOk");
			// a wrong password: the partner service refuses it
			game.Send("input DialogPanel/WeldaRenLoginDialog/PassWordVar capsule-41");
			game.Send("call UI Root/CenterAnchor buttonWeldaRenLogin");
			game.Send("wait 1.5");
			Assert.Contains("ID/パスワードが間違っています。", game.Send("dump DialogPanel/CommonOkDialog"));
			Assert.False(Player(game).TryGetProperty("weldaren_id", out _));
			game.Send("call UI Root/CenterAnchor buttonErrorDialogOk");

			game.Send("input DialogPanel/WeldaRenLoginDialog/PassWordVar capsule-42");
			game.Send("call UI Root/CenterAnchor buttonWeldaRenLogin");
			game.Send("wait 2.5");
			Assert.Contains("BonusDialog", game.Send("dump DialogPanel"));
			JsonElement player = Player(game);
			Assert.Equal("weldaren-taro", player.GetProperty("weldaren_id").GetString());
			Assert.Equal(200, FriendPoints(player));
			game.Send("click DialogPanel/BonusDialog/ButtonOK");
			game.WaitForScene("WeldaRen");

			// leaving closes the partner socket; coming back signed in goes straight to the screen, with no second bonus
			game.Send("call UI Root/BottomAnchor ButtonHome");
			game.WaitForScene("TopMenu");
			game.Send("wait 1.5");
			game.Send("call UI Root/CenterAnchor buttonWeldaRen");
			game.WaitForScene("WeldaRen");
			Assert.Equal(200, FriendPoints(Player(game)));
		}
	}
}
