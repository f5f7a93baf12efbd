using Xunit;

// Job 25's limited stage, through the player and the stand-in server: quest select's limited tab lists a stage that
// must be opened first, for a price; its dialog shows the price and what the player owns; mission/open_stage spends
// the price and starts the stage's hour (a mission_open_history row from the server's time), and the reloaded list
// shows the plate open with its countdown; the open plate leads to its rounds, and a player short of stamina buys it
// back for a gem (shop/buy) before the round starts. When the stage's time is up the countdown closes the plate
// again: a tap asks for the price anew.
public class OpenStageJobTests
{
	const string List = "UI Root/CenterAnchor/MissionSelect/WindowLimited";

	// A new player from home to quest select's limited stages.
	static void ToTheLimitedStages(PlayerSession game)
	{
		game.NewPlayerAtHome();
		game.Send("call UI Root/BottomAnchor ButtonBattle");
		game.WaitForScene("BattleSelect");
		game.Send("wait 1");
		game.Send("call UI Root/CenterAnchor setLimitStages");
	}

	[Fact]
	public void OpenALimitedStageForItsPriceThenBuyStaminaForItsRound()
	{
		// a new player with no stamina left
		string data = PlayerSession.Change(PlayerSession.CopyOfServerData(), "new_player/user.json", "\"user_stamina\": 20", "\"user_stamina\": 0");
		using (var game = new PlayerSession(data))
		{
			ToTheLimitedStages(game);
			string closed = game.Send("dump " + List);
			Assert.Contains("MissionName  \"Sunken Vault\"", closed);
			Assert.Contains("GoldVar  \"300\"", closed);	// the price in coins
			Assert.DoesNotContain("Conditions2", closed);

			// the closed plate opens the dialog: 300 coins of the 1000 owned, for 60 minutes
			game.Send("click GridLimited/001_201");
			string dialog = game.Send("dump DialogPanel/RoundReleaseDialog");
			Assert.Contains("60 minutes", dialog);
			Assert.Contains("PriceNowVar  \"1000\"", dialog);
			Assert.Contains("PriceVar  \"300\"", dialog);

			// OK → mission/open_stage, the scene again on the limited list: the plate open, its countdown running
			game.Send("call UI Root/CenterAnchor onPressOpenStageOkButton");
			game.Send("wait 3");
			string open = game.Send("dump " + List);
			Assert.Contains("MinuteVar  \"59\"", open);
			Assert.DoesNotContain("GoldVar", open);
			Assert.Contains("Cash  \"700\"", game.Send("dump UI Root/TopAnchor"));
			string state = game.ServerState();
			Assert.Matches("\\{\"mst_item_id\":1300,[^}]*\"item_amount\":700[,}]", state);
			Assert.Matches("\"mission_open_history\":\\[\\{[^}]*\"mst_mission_event_stage_id\":201,\"created_at\":\"\\d{4}-\\d\\d-\\d\\d \\d\\d:\\d\\d:\\d\\d\"", state);

			// the open plate leads to the stage's rounds; a round's details: its target score and its enemy
			game.Send("click GridLimited/001_201");
			Assert.Contains("RoundName  \"Vault Keeper\"", game.Send("dump UI Root/CenterAnchor/RoundSelectLimited"));
			game.Send("click GridRoundPlate/2001");
			game.Send("call UI Root/CenterAnchor ButtonDetail");
			string detail = game.Send("dump DialogPanel/RoundDetailedInfoDialog");
			Assert.Contains("TargetScoreVar  \"1000\"", detail);
			Assert.Contains("EnemyName  \"Slime\"", detail);

			// a helper, start: the round's 3 stamina are short (0 of 20): the buy dialog for 1 gem of the 50; OK → shop/buy
			// refills it, and the round starts (mission/start takes its 3)
			game.Send("call UI Root/CenterAnchor ButtonDetailClose");
			game.Send("click GridFriendPlate/1");
			game.Send("call UI Root/CenterAnchor onPressGameStartButton");
			game.Send("wait 1");
			Assert.Contains("You have 50 gems.", game.Send("dump DialogPanel/BuyStaminaDialog"));
			game.Send("call UI Root/CenterAnchor onPressBuyStaminaDialogButtonOk");
			game.WaitForScene("Puzzle");
			state = game.ServerState();
			Assert.Contains("\"user_stamina\":17,", state);
			Assert.Matches("\"gold_amount\":49[,}]", state);
		}
	}

	[Fact]
	public void AnOpeningPastItsLimitTimeClosesThePlate()
	{
		// the server's data with the vault open for 10 seconds instead of an hour
		string data = PlayerSession.Change(PlayerSession.CopyOfServerData(), "master/battle.json", "\"limit_time\": 3600", "\"limit_time\": 10");
		using (var game = new PlayerSession(data))
		{
			ToTheLimitedStages(game);
			game.Send("click GridLimited/001_201");
			game.Send("call UI Root/CenterAnchor onPressOpenStageOkButton");
			game.Send("wait 3");
			string open = game.Send("dump " + List);
			Assert.Contains("MinuteVar  \"0\"", open);
			Assert.DoesNotContain("GoldVar", open);

			game.Send("wait 9");
			string closed = game.Send("dump " + List);
			Assert.Contains("ConditionsTxt", closed);
			Assert.DoesNotContain("Conditions2", closed);
			game.Send("click GridLimited/001_201");
			Assert.Contains("PriceNowVar  \"700\"", game.Send("dump DialogPanel/RoundReleaseDialog"));
		}
	}
}
