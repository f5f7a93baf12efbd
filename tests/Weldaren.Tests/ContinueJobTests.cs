using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

// Job 26's loss through the player and the server: a story round lost to the boss, the continue dialog, a continue
// for a gem (mission/continue: the server spends it, the dialog's count falls, the fight goes on), lost again,
// retired to quest select with the round not cleared.
public class ContinueJobTests
{
	static readonly Regex CellLine = new Regex(@"SpiritCell  anim=([RGB]\d+) at=(-?\d+),(-?\d+)");

	// A cell with a neighbour of the same colour and level (the same animation), or null.
	static string ChainAt(string board)
	{
		var cells = new Dictionary<(int, int), string>();
		foreach (Match m in CellLine.Matches(board)) cells[(int.Parse(m.Groups[2].Value), int.Parse(m.Groups[3].Value))] = m.Groups[1].Value;
		foreach (var cell in cells)
		{
			var (x, y) = cell.Key;
			foreach (var next in new[] { (x + 90, y), (x, y - 90) })
				if (cells.TryGetValue(next, out string anim) && anim == cell.Value) return x + " " + y;
		}
		return null;
	}

	// Chains tapped until the player falls, then the continue dialog; each tap is a player turn the boss answers.
	static string LoseTheFight(PlayerSession game)
	{
		string turns = "";
		for (int i = 0; i < 8 && !Regex.IsMatch(game.Send("dump PlayerHp"), @"value=0\s*$"); i++)
		{
			string chain = ChainAt(game.Send("dump PrefabPoolManager"));
			Assert.NotNull(chain);
			turns += game.Send("tapat PrefabPoolManager " + chain) + game.Send("wait 4");
		}
		Assert.Contains("attack:900", turns);	// the Forest Guard's blow
		string dialog = "";
		for (int i = 0; i < 20 && !dialog.Contains("Message02"); i++) { game.Send("wait 1"); dialog = game.Send("dump DialogPanel"); }
		return dialog;
	}

	[Fact]
	public void LostRoundContinuedWithAGemThenRetired()
	{
		// a player past stage 1 and the first round of stage 2: the boss round (5) is open
		string data = Directory.CreateTempSubdirectory("weldaren-server").FullName;
		foreach (string f in Directory.GetFiles(PlayerSession.ServerData, "*", SearchOption.AllDirectories))
		{
			string to = Path.Combine(data, Path.GetRelativePath(PlayerSession.ServerData, f));
			Directory.CreateDirectory(Path.GetDirectoryName(to));
			File.Copy(f, to);
		}
		string progress = Path.Combine(data, "new_player/battle.json");
		File.WriteAllText(progress, File.ReadAllText(progress)
			.Replace("{\"mst_mission_story_stage_id\": 1, \"is_clear\": 0}", "{\"mst_mission_story_stage_id\": 1, \"is_clear\": 1}")
			.Replace("\"mst_mission_story_round_id\": 4, \"mst_mission_story_stage_id\": 2, \"is_clear\": 0, \"mission_best_valuate\": 0, \"mission_clear_count\": 0",
				"\"mst_mission_story_round_id\": 4, \"mst_mission_story_stage_id\": 2, \"is_clear\": 1, \"mission_best_valuate\": 1, \"mission_clear_count\": 1"));

		using (var game = new PlayerSession(data))
		{
			game.NewPlayerAtHome();
			game.Send("call UI Root/BottomAnchor ButtonBattle");
			game.WaitForScene("BattleSelect");
			game.Send("wait 2");
			game.Send("click DialogPanel/CommonOkDialog/ButtonOk");	// "A new stage has opened."
			game.Send("click GridStory/002");
			game.Send("click RoundPlate/5/RoundPlateStoryBtn");
			game.Send("wait 2");
			game.Send("click GridFriendPlate/1");
			game.Send("call UI Root/CenterAnchor onPressGameStartButton");
			game.WaitForScene("Puzzle");
			game.Send("wait 5");	// the fight's opening

			// lost: mission/end, then the continue dialog with the round, its drops and the price
			string dialog = LoseTheFight(game);
			Assert.Contains("You have 50 gems", dialog);
			Assert.Contains("SkillIcon01", dialog);	// the round's drop group
			Assert.Contains("MissionName  \"Forest Road\"", dialog);

			// continue: one gem spent on the server, full HP, the fight goes on
			game.Send("click DialogPanel/ContinueDialog/ButtonOk");
			game.Send("wait 3");
			Assert.Matches("\"gold_amount\":49[,}]", game.ServerState());
			Assert.Matches("\"round_id\":5,[^}]*\"continues\":1", game.ServerState());
			Assert.Contains("value=1", game.Send("dump PlayerHp"));
			Assert.DoesNotContain("ContinueDialog", game.Send("dump DialogPanel"));

			// lost again: the dialog counts the gems left; retire, confirmed → quest select, the round not cleared
			Assert.Contains("You have 49 gems", LoseTheFight(game));
			game.Send("click DialogPanel/ContinueDialog/ButtonCancel");
			Assert.Contains("Message  \"If you quit now, you get no points.\"", game.Send("dump DialogPanel/ContinueConfirmDialog"));
			game.Send("click DialogPanel/ContinueConfirmDialog/ButtonCancel");
			game.WaitForScene("BattleSelect");
			game.Send("wait 1");
			Assert.Matches("5\\s+RoundPlateStoryBtn\\s+Vicon\\s+Vicon0", game.Send("dump UI Root/CenterAnchor/RoundSelectStory"));
			Assert.Matches("\"mst_mission_story_round_id\":5,[^}]*\"is_clear\":0", game.ServerState());
			Assert.Matches("\"gold_amount\":49[,}]", game.ServerState());
		}
	}
}
