/*
 * Fills and switches the two windows of the battle result scene. Start fills the user info window
 * first and the result window second, each while it is the one shown, so the scene opens on the
 * result window. The figures come from PuzzleSceneData (score, unique target, twinkles, and the
 * user and leader fighter from before the battle) and from the current user and leader records.
 * The first Next swaps windows. A later Next, or Home, leaves through changeScene, which lets only
 * the first request through.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Result scene ("Result"), reached after a won battle once mission/end has answered. It shows what
/// PuzzleSceneData kept for it in two windows, the result (score, unique target, twinkles) and then
/// the user info (user and leader fighter before the update and now), and goes back to quest select
/// (the arena for arena stages) or home.
/// </summary>
public class ResultSceneManager : MonoBehaviour
{
	public enum SubScene
	{
		ResultWindow	= 0,	// スコア
		UserInfoWindow	= 1,	// ユーザー情報
	}

	public static SubScene mSubScene;

	private const string ROOT = "UI Root/CenterAnchor/";

	private SceneResources mSceneResources;

	// 連打による遷移多重を防ぐ
	private bool mButtonPush = false;

	void Start()
	{
		// SceneResources is found once here, and changeScene relies on this field being set before
		// any button press.
		mSceneResources = GameObject.Find("SceneResources").GetComponent(typeof(SceneResources)) as SceneResources;

		// 各ウィンドウは表示中に値を入れる（非表示のラベルは GameObject.Find で見つからない）
		setSubScene(SubScene.UserInfoWindow);
		setUserInfoWindow();
		setSubScene(SubScene.ResultWindow);
		setResultWindow();
	}

	private void setSubScene(SubScene subScene)
	{
		mSubScene = subScene;
		// Both windows are set from the same comparison, so exactly one is active afterwards.
		// mSubScene records which one for onPressButtonNext.
		GameObject.Find("UI Root/CenterAnchor").transform.FindChild("ResultWindow").gameObject.SetActive(subScene == SubScene.ResultWindow);
		GameObject.Find("UI Root/CenterAnchor").transform.FindChild("UserInfoWindow").gameObject.SetActive(subScene == SubScene.UserInfoWindow);
	}

	//-------------------------------------------------
	// スコア、ユニークターゲット、きらめき
	private void setResultWindow()
	{
		PuzzleSceneData puzzleSceneData = SingletonMonoBehaviour<PuzzleSceneData>.instance;
		string window = ROOT + "ResultWindow/";

		// Each score entry is unboxed as long, so the stored values must be longs. A boxed int
		// here would throw on the cast.
		Dictionary<string, object> score = puzzleSceneData.GetScore();
		NGUIMisc.setLabel(window + "KillEnemyVar",	(long)score["killEnemy"]);
		NGUIMisc.setLabel(window + "SpiritsVar",	(long)score["spirits"]);
		NGUIMisc.setLabel(window + "ComboVar",		(long)score["combo"]);
		NGUIMisc.setLabel(window + "DamageVar",		(long)score["damage"]);
		NGUIMisc.setLabel(window + "OverKillVar",	(long)score["overKill"]);
		NGUIMisc.setLabel(window + "HpVar",			(long)score["hp"]);
		NGUIMisc.setLabel(window + "TurnVar",		(long)score["turn"]);
		NGUIMisc.setLabel(window + "TotalVar",		(long)score["total"]);

		GameObject uniqueTarget = GameObject.Find(window + "UniqueTarget");
		uniqueTarget.transform.FindChild("ViconTargetSuccess").gameObject.SetActive(puzzleSceneData.GetUniqueTargetIsClear());

		// きらめきを獲得したデッキのスロット
		List<long> twinkles = puzzleSceneData.GetTwinkleList();
		GameObject twinkleRoot = GameObject.Find(window + "Twinkle");
		for (int i = 0; i < twinkles.Count; ++i) {
			// Child names are numbered from 01: entry 0 drives Twinkle01 and entry 5 drives
			// Twinkle06. A slot lights only when its flag equals MissionGetGem.ON (1). Children
			// beyond the list's length are left as they were.
			twinkleRoot.transform.FindChild("Twinkle" + string.Format("{0:D2}", i + 1)).gameObject.SetActive(twinkles[i] == (long)MissionGetGem.ON);
		}
	}

	//-------------------------------------------------
	// ユーザー情報（更新前 → 今）
	private void setUserInfoWindow()
	{
		PuzzleSceneData puzzleSceneData = SingletonMonoBehaviour<PuzzleSceneData>.instance;
		string window = ROOT + "UserInfoWindow/";

		Dictionary<string, object> beforeUser = puzzleSceneData.GetBeforeUpdateUser();
		Dictionary<string, object> user = Network.NetworkTask<Network.User>.instance.getUser() as Dictionary<string, object>;
		NGUIMisc.setLabel(window + "UserName",				(string)user["user_name"]);
		NGUIMisc.setLabel(window + "RankBeforeVar",			(long)beforeUser["user_level"]);
		NGUIMisc.setLabel(window + "RankVar",				(long)user["user_level"]);
		// The label shows the gain, current minus before: 1500 experience now and 1200 before
		// shows 300. The fighter experience below is worked out the same way.
		NGUIMisc.setLabel(window + "ExpVar",				(long)user["user_exp"] - (long)beforeUser["user_exp"]);

		Dictionary<string, object> beforeFighter = puzzleSceneData.GetBeforeUpdateFighter();
		Dictionary<string, object> fighter = ViewCommon.dbGetLeaderFighter();
		NGUIMisc.setLabel(window + "FighterLevelBeforeVar",	(long)beforeFighter["fighter_level"]);
		NGUIMisc.setLabel(window + "FighterLevelVar",		(long)fighter["fighter_level"]);
		NGUIMisc.setLabel(window + "FighterExpVar",			(long)fighter["fighter_exp"] - (long)beforeFighter["fighter_exp"]);
	}

	//-------------------------------------------------
	// 次へ：スコア → ユーザー情報 → クエスト選択
	public void onPressButtonNext()
	{
		AudioToolkitRequest.PlaySE("CALLERO_SE_0001");

		// A press while the result window is shown only swaps windows. Leaving the scene happens
		// on a press made while the user info window is shown.
		if (mSubScene == SubScene.ResultWindow) {
			setSubScene(SubScene.UserInfoWindow);
			return;
		}

		// アリーナのステージはアリーナへ、それ以外はバトル前に PuzzleSceneManager が選んだクエスト選択画面へ
		Dictionary<string, object> stage = Network.NetworkTask<Network.Mission>.instance.getNowPlayMissionStage() as Dictionary<string, object>;
		// Because of &&, mission_is_arena is read only for event stages. Any stage without
		// mst_mission_event_stage_id goes to battle select, whatever its arena flag.
		if (stage.ContainsKey("mst_mission_event_stage_id") && (long)stage["mission_is_arena"] == (long)MissionIsArena.ON) {
			changeScene(SceneResources.SceneArena);
		} else {
			changeScene(SceneResources.SceneBattleSelect);
		}
	}

	// ホームへ
	public void onPressButtonHome()
	{
		AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
		changeScene(SceneResources.SceneTopMenu);
	}

	private void changeScene(string sceneName)
	{
		// mButtonPush is never cleared, so after the first scene change is requested, every later
		// Next or Home press is ignored for the rest of this scene.
		if (mButtonPush) {
			return;
		}
		mButtonPush = true;

		mSceneResources.ChangeScene(sceneName);
	}
}
