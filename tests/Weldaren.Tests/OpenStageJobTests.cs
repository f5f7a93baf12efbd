using System.IO;
using Xunit;

// Job 25's limited stage, through the player and the stand-in server: quest select's limited tab lists a stage that
// must be opened first, for a price; its dialog shows the price and what the player owns; mission/open_stage spends
// the price and starts the stage's hour (a mission_open_history row from the server's time), and the reloaded list
// shows the plate open with its countdown; the open plate leads to its rounds. When the stage's time is up the
// countdown closes the plate again: a tap asks for the price anew.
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
	public void OpenALimitedStageForItsPrice()
	{
		using (var game = new PlayerSession())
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
		}
	}

	[Fact]
	public void AnOpeningPastItsLimitTimeClosesThePlate()
	{
		// the server's data with the vault open for 10 seconds instead of an hour
		string data = PlayerSession.CopyOfServerData();
		string battle = Path.Combine(data, "master/battle.json");
		File.WriteAllText(battle, File.ReadAllText(battle).Replace("\"limit_time\": 3600", "\"limit_time\": 10"));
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
