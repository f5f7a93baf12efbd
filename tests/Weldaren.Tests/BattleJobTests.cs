using Xunit;

// Jobs 5, 25-27 from the start, through the player and the stand-in server: the tutorial battle after a new player,
// led step by step (chains of two colours, a skill, a rainbow combo kept going, the win; a press off the step is
// refused), its result and the round cleared on the server; quest select to a story round with a helper, its
// stamina, and that battle (damage by colour, the enemy's turn, a skill).
// The rules they rest on: spirits fill only the gauges of their colour (a skill fires only from a full gauge),
// damage follows the colours, the tapped gem levels up while its chain is erased.
public class BattleJobTests
{
	// a finger on the puzzle cell at board point (x, y) (PuzzleView: pitch 90 from (-270, -69), y downwards)
	internal static string Tap(int x, int y) { return "tapat PrefabPoolManager " + (-270 + 90 * x) + " " + (-69 - 90 * y); }

	[Fact]
	public void TutorialBattleThenAStoryRoundFromQuestSelect()
	{
		using (var game = new PlayerSession())
		{
			// job 4 to the tutorial, then its pages to the battle (TutorialManager → mission/start → "Puzzle")
			game.WaitForScene("Title");
			game.Send("call UIRoot/AnimRoot TitleStartSetting");
			game.Send("click UIRoot/AnimRoot/Title/StartButtonCollider");
			game.WaitForScene("CreateUser");
			game.Send("call UI Root/CenterAnchor onClickFighter2");
			game.Send("input UI Root/CenterAnchor/UserNameInput/InputFormBg Alice");
			game.Send("call UI Root/CenterAnchor buttonInputName");
			game.WaitForScene("Tutorial");
			game.Send("call UI Root/CenterAnchor CommonOkButtonTutorial");
			game.Send("call UI Root/CenterAnchor CommonOkButtonTutorial");
			game.WaitForScene("Puzzle");

			// the fixed board's bottom row: R R G G B B R; the deck: a red, a green and a blue card of cost 3
			Assert.Contains("SpiritCell  anim=R100 at=-270,-519", game.Send("dump PrefabPoolManager"));
			// the partner's greeting (the new player's Beryl) under a mask: a tap goes on to the first step
			Assert.Contains("I'm Beryl.", game.Send("dump DialogPanel/EnemySkillName"));
			game.Send("tap UIRoot/AllMask");
			Assert.Contains("Tap the two red spirits.", game.Send("dump DialogPanel/EnemySkillName"));
			// the board takes taps once the fight's opening is over; spirits go at once to the gauges of their colour
			// (the gauges shown follow when the absorb particles arrive)
			string tapped = "";
			for (int i = 0; i < 10 && !tapped.Contains("damage:"); i++) tapped = game.Send(Tap(0, 5)) + game.Send("wait 2");
			Assert.Contains("skillquant:2", tapped);	// two red spirits
			Assert.Contains("anim=R130 at=-270,-519", game.Send("dump PrefabPoolManager"));	// the tapped gem levelled up and stayed
			// the next step is the green pair: the blue pair beside it is refused, the green one goes on
			Assert.DoesNotContain("damage:", game.Send(Tap(4, 5)) + game.Send("wait 3"));
			tapped = "";
			for (int i = 0; i < 10 && !tapped.Contains("damage:"); i++) tapped = game.Send(Tap(2, 5)) + game.Send("wait 2");
			Assert.Contains("skillquant:3", tapped);	// three green spirits
			// the red gauge (cost 3) holds two: its skill does not fire; the green one is full: its skill fires
			Assert.DoesNotContain("damage:", game.Send("tap SkillGauge01/Button") + game.Send("wait 3"));
			Assert.Contains("damage:", game.Send("tap SkillGauge02/Button") + game.Send("wait 3"));
			Assert.DoesNotContain("damage:", game.Send("tap SkillGauge02/Button") + game.Send("wait 3"));	// spent

			// two rainbow gems start a combo; its timer waits for the step that keeps it going (the blue pair), then the
			// combo ends the slime (300 HP) → mission/end → "Result"
			game.Send(Tap(6, 0));
			for (int i = 0; i < 20 && !game.Send("dump DialogPanel/EnemySkillName").Contains("blue pair"); i++) game.Send("wait 0.5");
			game.Send(Tap(4, 5));
			game.WaitForScene("Result", 40);
			game.Send("wait 1");
			string result = game.Send("dump UI Root/CenterAnchor/ResultWindow");
			Assert.Contains("KillEnemyVar  \"1000\"", result);
			Assert.Contains("HpVar  \"1000\"", result);
			string state = game.ServerState();
			Assert.Matches("\"mst_mission_story_round_id\":1,[^}]*\"is_clear\":1", state);
			// valued 3: cleared, its score target (1000) and its unique target (a combo of 2) met
			Assert.Matches("\"mst_mission_story_round_id\":1,[^}]*\"mission_best_valuate\":3", state);
			Assert.Contains("\"user_exp\":10", state);
			Assert.Matches("\"max_combo\":2,[^}]*\"user_name\":\"Alice\"", state);	// the player's best combo, which home shows
			Assert.Matches("\\{\"mst_item_id\":1300,[^}]*\"item_amount\":1100[,}]", state);	// the round's 100 coins

			game.Send("call UI Root/CenterAnchor onPressButtonNext");
			Assert.Contains("ExpVar  \"10\"", game.Send("dump UI Root/CenterAnchor/UserInfoWindow"));

			// quest select: back to the stages, stage 2's first round, a helper, start (user/get_user, mission/start)
			game.Send("call UI Root/CenterAnchor onPressButtonNext");
			game.WaitForScene("BattleSelect");
			// back at the tutorial's stage: its valuation (3 of the 2 that its EX round needs) unlocks the EX round,
			// whose key goes once its animation has played
			string rounds = "UI Root/CenterAnchor/RoundSelectStory/WindowRoundStory";
			Assert.Matches("Vicon3[\\s\\S]*VKey0\\s+Key00  anim=Unlocking", game.Send("dump " + rounds));
			game.Send("wait 2");
			Assert.DoesNotContain("VKey0", game.Send("dump " + rounds));
			game.Send("call UI Root/CenterAnchor onPressReturnRoundSelectStoryButton");
			game.Send("click GridStory/002");
			Assert.Contains("MissionName  \"Forest Road\"", game.Send("dump UI Root/CenterAnchor/RoundSelectStory"));
			game.Send("click RoundPlate/4/RoundPlateStory");
			game.Send("wait 2");
			Assert.Contains("UserName  \"Helper Ivo\"", game.Send("dump UI Root/CenterAnchor/FriendSelect"));
			game.Send("click GridFriendPlate/1");
			game.Send("call UI Root/CenterAnchor onPressGameStartButton");
			game.WaitForScene("Puzzle");
			game.Send("wait 6");	// the fight's opening
			Assert.Contains("\"user_stamina\":15", game.ServerState());	// the round's 5 stamina

			// red on the green wolf is strong (×2), green on it even (×1); the wolf acts every second turn
			string turn = "";
			for (int i = 0; i < 10 && !turn.Contains("damage:"); i++) turn = game.Send(Tap(0, 5)) + game.Send("wait 3");
			Assert.Contains("weakcor:2", turn);
			turn = game.Send(Tap(2, 5)) + game.Send("wait 4");
			Assert.Contains("weakcor:1", turn);
			// the deck's bonus (two rarity-1 skills: spirits ×1.2, mission/start's deck_bonuses) in a story round: the same
			// three green spirits as in the tutorial's practice round, which applies none, count 4 (3.6 rounded)
			Assert.Contains("skillquant:4 weakcor:1", turn);
			Assert.Contains("defence:50", turn);	// the wolf's attack on the fighter's defence
			Assert.Contains("damage:", game.Send("tap SkillGauge02/Button") + game.Send("wait 4"));	// the full green gauge's skill
		}
	}

	// Jobs 28 and 29: the arena's home with the player's record from the server, its ranking with the seeded players
	// in order of their points, the event ranking, a ranked player's home (the match: ArenaJobTests).
	[Fact]
	public void ArenaHomeAndRankings()
	{
		using (var game = new PlayerSession())
		{
			game.NewPlayerAtHome();
			game.Send("call UI Root/CenterAnchor onPressButtonArena");
			game.WaitForScene("Arena");
			game.Send("wait 2");
			string status = game.Send("dump UI Root/CenterAnchor/ArenaStartConfirm/ArenaStatus");
			Assert.Contains("DanPointVar  \"0 p\"", status);
			Assert.Contains("NextDanVar  \"100 p\"", status);	// grade 2 from 100 points
			Assert.Contains("Novice", game.Send("dump UI Root/CenterAnchor/ArenaStartConfirm/ButtonDan"));

			// the ranking opens at the player's own page (sixth of six); the first page holds the best five
			game.Send("call UI Root/CenterAnchor ButtonRanking");
			game.WaitForScene("Ranking");
			game.Send("wait 2");
			string grid = "UI Root/CenterAnchor/ArenaRanking/RankList/ScrollWindow/ScrollView/GridRanking";
			Assert.Contains("UserName  \"Alice\"", game.Send("dump " + grid));
			game.Send("call UI Root/CenterAnchor OnFirstButton");
			game.Send("wait 2");
			string first = game.Send("dump " + grid);
			Assert.Matches("RankPlate01[\\s\\S]*\"Veteran\"[\\s\\S]*UserName  \"Bram\"[\\s\\S]*420\\[-\\] p[\\s\\S]*RankPlate02[\\s\\S]*\"Cora\"", first);
			// the event ranking, by event points; a tap on a player opens their home
			game.Send("call UI Root/CenterAnchor ButtonMissionRanking");
			game.Send("wait 2");
			game.Send("call UI Root/CenterAnchor OnFirstButton");
			game.Send("wait 2");
			string events = game.Send("dump UI Root/CenterAnchor/MissionRanking/RankList");
			Assert.Matches("RankPlate01[\\s\\S]*\"Bram\"[\\s\\S]*1500\\[-\\] p[\\s\\S]*RankPlate02[\\s\\S]*\"Cora\"[\\s\\S]*1200\\[-\\] p", events);
			game.Send("click UI Root/CenterAnchor/MissionRanking/RankList/ScrollWindow/ScrollView/GridRanking/RankPlate02");
			game.WaitForScene("FriendHome");
			game.Send("wait 1");
			Assert.Contains("Hello from Cora!", game.Send("dump UI Root/CenterAnchor"));
		}
	}
}
