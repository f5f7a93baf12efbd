using Xunit;

// Job 28 from the start, through the player and the stand-in server: an arena match from the arena's home, its battle
// won by a combo, mission/end with the arena points, the result, and back at the arena's home the points, wins and
// next grade from the server; the grade reached by the match, its reward in the present box and its dialog; the grade
// list with the points and rewards of each grade.
public class ArenaJobTests
{
	// the board's cells now (what the battle printed meanwhile is kept in the log)
	static string Board(PlayerSession game, ref string log) { string board = game.Send("dump PrefabPoolManager"); log += board; return board; }

	[Fact]
	public void ArenaMatchWonToItsPointsAndGrades()
	{
		// the server's data with grade 2 ("Fighter") reached at 30 points, one match's win, instead of 100
		string data = PlayerSession.Change(PlayerSession.CopyOfServerData(), "master/arena.json", "\"Fighter\", \"arena_point\": 100", "\"Fighter\", \"arena_point\": 30");
		using (var game = new PlayerSession(data))
		{
			game.NewPlayerAtHome();
			game.Send("call UI Root/CenterAnchor onPressButtonArena");
			game.WaitForScene("Arena");
			game.Send("wait 2");

			// a match: the arena round (mission type 2) → "Puzzle", on the fixed board with the rainbow pair at the top right
			game.Send("call UI Root/CenterAnchor ButtonBattle");
			game.WaitForScene("Puzzle");
			Assert.Matches("\"mission_type\":2,[^}]*\"round_id\":1001", game.ServerState());

			// the rainbow pair starts a combo (taps count once the fight's opening is over) ...
			string battle = "";
			for (int i = 0; i < 15 && Board(game, ref battle).Contains("anim=L300 at=270,-69"); i++)
				battle += game.Send(BattleJobTests.Tap(6, 0)) + game.Send("wait 1");
			// ... a red pair continues it while its time runs (the tapped gem levels up and stays) ...
			for (int i = 0; i < 15 && !Board(game, ref battle).Contains("anim=R130 at=-270,-519"); i++)
				battle += game.Send(BattleJobTests.Tap(0, 5)) + game.Send("wait 0.5");
			// ... and when it ends both hit: 262, then 108 with the combo's ×1.1 — past the slime's 300 HP (their spirits ×1.2
			// by the deck's bonus)
			battle += game.WaitForScene("Result", 40);
			Assert.Contains("damage:262", battle);
			Assert.Contains("cmbcor:1.1", battle);

			// mission/end: a won match gains 30 arena points and a win, grade 2 reached (its points start anew) and its 5 gems
			// in the present box; the match's best combo and hit are kept for the rankings
			Assert.Matches("\\{\"box_id\":\\d+,\"box_type\":2,[^}]*\"box_message\":\"Fighter\",[^}]*\"gold_amount\":5,", game.ServerState());
			Assert.Matches("\"arena_user\":\\{[^}]*\"arena_grade\":2,\"arena_point\":0,\"total_arena_point\":30,\"win_count\":1,\"consecutive_win\":1,\"max_combo\":2,\"max_damage\":262,", game.ServerState());

			// the result, the user info, then back to the arena (not quest select) with its record from mission/arena_home, and
			// once the grade reached with its reward
			game.Send("wait 1");
			Assert.Contains("ComboVar  \"20\"", game.Send("dump UI Root/CenterAnchor/ResultWindow"));
			game.Send("call UI Root/CenterAnchor onPressButtonNext");
			game.Send("call UI Root/CenterAnchor onPressButtonNext");
			game.WaitForScene("Arena");
			game.Send("wait 2");
			Assert.Contains("Gems x 5", game.Send("dump DialogPanel/DanRunkUpDialog"));
			game.Send("click DialogPanel/DanRunkUpDialog/ButtonOk");
			game.Send("wait 1");
			string status = game.Send("dump UI Root/CenterAnchor/ArenaStartConfirm/ArenaStatus");
			Assert.Contains("WinVar  \"1 wins\"", status);
			Assert.Contains("DanPointVar  \"30 p\"", status);	// all points
			Assert.Contains("NextDanVar  \"300 p\"", status);	// grade 3's step, from none
			Assert.Contains("value=0\n", status);

			// the grade list, highest first: the points each grade needs (the grades' steps summed) and its reward
			game.Send("call UI Root/CenterAnchor ButtonDan");
			string grades = game.Send("dump DialogPanel/DanListDialog");
			Assert.Matches("ArenaDanPlate01\\s+DanPointVar  \"330p\"\\s+RewardVar  \"Gems x 10\"\\s+ArenaDanPlate02\\s+DanPointVar  \"30p\"\\s+RewardVar  \"Gems x 5\"", grades);
		}
	}
}
