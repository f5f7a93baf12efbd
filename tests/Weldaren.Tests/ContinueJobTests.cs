using System.Collections.Generic;
using System.Text.RegularExpressions;
using Xunit;

// Job 26's loss through the player and the server: a story round lost to the boss, the continue dialog, a continue
// for a gem (mission/continue: the server spends it, the dialog's count falls, the fight goes on), lost again,
// retired to quest select with the round not cleared. On the way, the battle rules only the scene reaches: the
// refill from the fixed puzzle's drop columns, the enemy's turn counter, the combo window, the loss at HP 0.
public class ContinueJobTests
{
	// a cell's last animation (Cell.cs): colour, level, what it did: R100 stands, R110 fell, R130 levelled up to 2, R200...
	static readonly Regex CellLine = new Regex(@"SpiritCell  anim=([RGB])([12])([0-3])0 at=(-?\d+),(-?\d+)");

	// A cell with a neighbour of the same colour and level below 3, of the colour given first if there is one
	// ('R', 'G', 'B'), or null.
	internal static string ChainAt(string board, char colour = ' ')
	{
		var cells = new Dictionary<(int, int), string>();
		foreach (Match m in CellLine.Matches(board))
		{
			int level = m.Groups[2].Value[0] - '0' + (m.Groups[3].Value == "3" ? 1 : 0);
			if (level < 3) cells[(int.Parse(m.Groups[4].Value), int.Parse(m.Groups[5].Value))] = m.Groups[1].Value + level;
		}
		string found = null;
		foreach (var cell in cells)
		{
			var (x, y) = cell.Key;
			foreach (var next in new[] { (x + 90, y), (x, y - 90) })
				if (cells.TryGetValue(next, out string anim) && anim == cell.Value)
				{
					if (anim[0] == colour) return x + " " + y;
					found = found ?? x + " " + y;
				}
		}
		return found;
	}


	// What the game printed until the continue dialog stood open, and the dialog.
	static string UntilTheContinueDialog(PlayerSession game)
	{
		string log = "";
		for (int i = 0; i < 60 && !log.Contains("Message02"); i++) log += game.Send("wait 1") + game.Send("dump DialogPanel");
		return log;
	}

	// What the game printed until the boss's blow.
	static string UntilTheBossStrikes(PlayerSession game, string log)
	{
		for (int i = 0; i < 30 && !log.Contains("attack:900 "); i++) log += game.Send("wait 1");
		return log;
	}

	// The boss's turn counter once it is back at 1 (its turn over), or as it stands when the player has fallen.
	static string UntilTheCounterIsReset(PlayerSession game)
	{
		string counter = "";
		for (int i = 0; i < 16 && !counter.Contains("AttackCount  \"1\"") && !Regex.IsMatch(game.Send("dump PlayerHp"), @"value=0\s*$"); i++)
			counter = game.Send("wait 0.5") + game.Send("dump EnemyAttackCount");
		return counter;
	}

	// Plain chains tapped until the player falls: each is a turn without a combo, and the boss strikes after each.
	static void LoseWithPlainChains(PlayerSession game)
	{
		for (int i = 0; i < 8 && !Regex.IsMatch(game.Send("dump PlayerHp"), @"value=0\s*$"); i++)
		{
			string chain = ChainAt(game.Send("dump PrefabPoolManager"));
			Assert.NotNull(chain);
			string turn = UntilTheBossStrikes(game, game.Send("tapat PrefabPoolManager " + chain));
			UntilTheCounterIsReset(game);
			Assert.DoesNotContain("cmbcor:1.1", turn);
			Assert.Single(Regex.Matches(turn, "attack:900 "));
		}
	}

	// A copy of the server's data where a new player has cleared stage 1 (stage 2 open), and round 4 if asked.
	internal static string ServerData(bool round4Cleared)
	{
		string data = PlayerSession.Change(PlayerSession.CopyOfServerData(), "new_player/battle.json",
			"{\"mst_mission_story_stage_id\": 1, \"is_clear\": 0}", "{\"mst_mission_story_stage_id\": 1, \"is_clear\": 1}");
		if (!round4Cleared) return data;
		return PlayerSession.Change(data, "new_player/battle.json",
			"\"mst_mission_story_round_id\": 4, \"mst_mission_story_stage_id\": 2, \"is_clear\": 0, \"mission_best_valuate\": 0, \"mission_clear_count\": 0",
			"\"mst_mission_story_round_id\": 4, \"mst_mission_story_stage_id\": 2, \"is_clear\": 1, \"mission_best_valuate\": 1, \"mission_clear_count\": 1");
	}

	// From home to a round of stage 2 with the second helper, into the puzzle.
	internal static void StartStage2Round(PlayerSession game, string plate)
	{
		game.Send("call UI Root/BottomAnchor ButtonBattle");
		game.WaitForScene("BattleSelect");
		game.Send("wait 2");
		game.Send("click DialogPanel/CommonOkDialog/ButtonOk");	// "A new stage has opened."
		game.Send("click GridStory/002");
		game.Send("click RoundPlate/" + plate);
		game.Send("wait 2");
		game.Send("click GridFriendPlate/1");
		game.Send("call UI Root/CenterAnchor onPressGameStartButton");
		game.WaitForScene("Puzzle");
	}

	[Fact]
	public void LostRoundContinuedWithAGemThenRetired()
	{
		// a player past stage 1 and the first round of stage 2: the boss round (5) is open
		string data = ServerData(true);
		using (var game = new PlayerSession(data))
		{
			game.NewPlayerAtHome();
			StartStage2Round(game, "5/RoundPlateStoryBtn");
			game.Send("wait 4");	// the fight's opening

			// turn 1: the red chain at the bottom left (the tapped gem stays, levelled up); column 1 falls two and is
			// refilled from the fixed puzzle's drop column 1 (green, blue, red, ... from the bottom up); the boss acts
			// every turn: its counter falls to 0, it strikes once, and the counter is back at 1
			string turn = "";
			for (int i = 0; i < 10 && !turn.Contains("damage:"); i++) turn += game.Send(BattleJobTests.Tap(0, 5)) + game.Send("wait 2");
			turn = UntilTheBossStrikes(game, turn);
			string board = game.Send("dump PrefabPoolManager");
			Assert.Contains("anim=G110 at=-180,-519", board);	// fell from (1, 3)
			Assert.Contains("anim=G110 at=-180,-159", board);	// new
			Assert.Contains("anim=B110 at=-180,-69", board);	// new
			Assert.Single(Regex.Matches(turn, "attack:900 "));
			Assert.Contains("AttackCount  \"0\"", game.Send("dump EnemyAttackCount"));	// it acts at zero
			Assert.Contains("anim=Default", UntilTheCounterIsReset(game));	// then counts from 1 again

			// turn 2: the two rainbow spirits at the top right start a combo; the green pair tapped inside its window
			// counts it up to two (the combo's second sound); the window runs out: the blows land with the combo bonus
			// of two (x1.1), and the whole combo is one turn: the boss strikes once, and the player falls (HP 0 → loss)
			string combo = game.Send(BattleJobTests.Tap(6, 0));
			for (int i = 0; i < 12 && !combo.Contains("CALLERO_SE_0054"); i++)
			{
				combo += game.Send("wait 0.5");
				if (!combo.Contains("CALLERO_SE_0054")) combo += game.Send(BattleJobTests.Tap(2, 5));
			}
			Assert.Contains("CALLERO_SE_0054", combo);
			// lost: mission/end, then the continue dialog with the round, its drops and the price
			string dialog = UntilTheContinueDialog(game);
			Assert.Contains("cmbcor:1.1 ", combo + dialog);
			Assert.Single(Regex.Matches(combo + dialog, "attack:900 "));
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

			// plain chains again (the combo is over: no bonus), each a turn the boss answers, until the player falls;
			// the dialog counts the gems left; retire, confirmed → quest select, the round not cleared
			LoseWithPlainChains(game);
			Assert.Contains("You have 49 gems", UntilTheContinueDialog(game));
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

// Job 26's win of a round of two enemies, through the player and the server: the first wolf down, the fight goes on
// with the second; both down → mission/end as a win → "Result", the round cleared on the server. On the way, the
// turn counter of an enemy that acts every second turn: 2, 1, it strikes at 0, back at 2. Then job 25's event round,
// won through the enemy's turn.
public class TwoEnemyRoundJobTests
{
	[Fact]
	public void BothWolvesDownWinTheRound()
	{
		using (var game = new PlayerSession(ContinueJobTests.ServerData(false)))
		{
			game.NewPlayerAtHome();
			ContinueJobTests.StartStage2Round(game, "4/RoundPlateStory");
			game.Send("wait 4");	// the fight's opening
			Assert.Contains("AttackCount  \"2\"", game.Send("dump EnemyAttackCount"));

			// turn 1: the red pair at the bottom left on the green wolf; the counter falls to 1, no blow
			string turn = "";
			for (int i = 0; i < 10 && !turn.Contains("damage:"); i++) turn += game.Send(BattleJobTests.Tap(0, 5)) + game.Send("wait 2");
			turn += game.Send("wait 1");
			Assert.DoesNotContain("defence:50", turn);
			Assert.Contains("AttackCount  \"1\"", game.Send("dump EnemyAttackCount"));

			// then chains of the colour strong on the enemy's (red on green, green on blue, blue on red) until the round
			// ends; after the wolf's first blow (on the fighter's defence) its counter is back at 2
			string log = "";
			bool struck = false;
			for (int i = 0; i < 40 && game.Send("scene").Trim() == "Puzzle"; i++)
			{
				log += StrongChain(game);
				if (!struck && log.Contains("defence:50"))
				{
					struck = true;
					for (int w = 0; w < 10 && !game.Send("dump EnemyAttackCount").Contains("AttackCount  \"2\""); w++) log += game.Send("wait 1");
					Assert.Contains("AttackCount  \"2\"", game.Send("dump EnemyAttackCount"));
				}
			}
			Assert.True(struck);
			Assert.Contains("EnemyClearCount : 1", log);	// the second wolf came on
			Assert.Equal("Result", game.Send("scene").Trim());
			Assert.Matches("\"mst_mission_story_round_id\":4,[^}]*\"is_clear\":1", game.ServerState());

			// on to quest select's event stage: Frost Hollow's round, a wolf, fought through its blow to the result
			game.Send("wait 1");
			game.Send("call UI Root/CenterAnchor onPressButtonNext");
			game.Send("call UI Root/CenterAnchor onPressButtonNext");
			game.WaitForScene("BattleSelect");
			game.Send("wait 1");
			game.Send("call UI Root/CenterAnchor setEventStages");
			game.Send("click GridEvent/001_301");
			game.Send("click GridRoundPlate/3001");
			game.Send("wait 2");
			game.Send("click GridFriendPlate/1");
			game.Send("call UI Root/CenterAnchor onPressGameStartButton");
			game.WaitForScene("Puzzle");
			game.Send("wait 4");
			log = "";
			for (int i = 0; i < 40 && game.Send("scene").Trim() == "Puzzle"; i++) log += StrongChain(game);
			Assert.Contains("defence:50", log);
			Assert.Equal("Result", game.Send("scene").Trim());
			Assert.Matches("\"mst_mission_event_round_id\":3001,[^}]*\"is_clear\":1", game.ServerState());
		}
	}

	// A chain of the colour strong on the enemy's (red on green, green on blue, blue on red), or of any colour, tapped
	// where the board holds one; what the battle printed meanwhile.
	static string StrongChain(PlayerSession game)
	{
		Match attribute = Regex.Match(game.Send("dump EnemyAttribute"), @"EnemyAttribute_(\d)");
		char strong = attribute.Success ? "BRG"[int.Parse(attribute.Groups[1].Value)] : ' ';
		string chain = ContinueJobTests.ChainAt(game.Send("dump PrefabPoolManager"), strong);
		return (chain == null ? "" : game.Send("tapat PrefabPoolManager " + chain)) + game.Send("wait 2");
	}
}
