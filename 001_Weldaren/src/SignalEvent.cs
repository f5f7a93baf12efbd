/*
 * Runs the battle scene's overlay signals and end-of-battle flow: the fight-start sequence, the KO
 * and win/lose result sequence, skill cut-ins loaded from asset bundles, and the pause, continue,
 * gem-shortage and confirmation dialogs that end in a scene change. Dialogs are found under
 * DialogPanel, their buttons are wired with EventDelegate.Add, and their text comes from
 * JsonManager message files and from the stage and round dictionaries of NetworkTask<Mission>.
 * mButtonPush stops a second press from starting a second transition. mPause and Time.timeScale
 * track pausing. mNowObjects holds icons spawned into the current dialog so later handlers can
 * destroy them, and mDestroyObject holds result overlays that are removed when the player
 * continues. Infinity events chain InfinityEventConclusion, EnemyDownAnimation, EnemyContinue and
 * StartNextEnemy to bring in the next enemy without leaving the scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Network;
using Tools;
using System;

/// <summary>
/// Every overlay this component instantiates is parented under its transform and reset to local
/// position zero and scale one, so they all appear at the component's origin.
/// </summary>
public class SignalEvent : MonoBehaviour
{

	//====================================
	// 定数
	//====================================
	private const float WAIT_FOR_CHANGE_RESULT = 1f;	// 勝利マークと結果画面の間隔(秒数)
	/// <summary>
	/// Caps both the loop that hides the AvailableItem slots and the number of slots
	/// SetDropSkillInfo fills; the slots are found by name as SkillIcon01 to SkillIcon05, so
	/// raising this value needs matching children in the dialog.
	/// </summary>
	private const int DROP_ITEM_VIEW_MAX = 5;			// ダイアログに表示するドロップアイテムの最大数

	/// <summary>
	/// conclusion adds 1.0 s to this for a SkillKo finish and 0.5 s otherwise, giving waits of 2.0
	/// s and 1.5 s before the down sound.
	/// </summary>
	private const float CAHRA_DOWN_SE_WAIT = 1f;		// キャラクター撃破後のSE再生待ち
	private const float ENEMY_DOWN_WAIT = 2f;			// キャラクター撃破アニメ終了後の待ち
	private const float ENEMY_CONTINUE_WAIT = 1f;		// IDが変わった直後の待ち
	/// <summary>
	/// Units per second; StartNextEnemy multiplies it by Time.deltaTime, so the same distance takes
	/// the same time at any frame rate.
	/// </summary>
	private const float SCROLL_MOVE_SPEED = 300f;		// 背景スクロール時の移動速度
	/// <summary>
	/// Local x at which EnemyContinue places the next enemy; StartNextEnemy scrolls it left from
	/// here until it passes the stored battle x.
	/// </summary>
	private const float ENEMY_START_POSITION = 400f;	// スクロールで入ってくる時のキャラクターの座標

	//====================================
	// シーンのリソースを管理するクラス
	//====================================
	private SceneResources mSceneResources;

	//====================================
	// 再生成されるプレハブを保存して、消す時に使用する変数
	//====================================
	private List<GameObject> mNowObjects;

	/// <summary>
	/// onBuyGemDialogButtonOKCancel calls into this only when it is non-null.
	/// </summary>
	private MenuShopSceneManager mMenuShopSceneManager;

	//===============================
	// クリア条件にユニークターゲットがあり、条件を満たしている場合に立てるフラグ
	//===============================
	public static bool mUniqueTargetIsClear = false;

	/// <summary>
	/// CommonSetLabel sets mMissionType; GetMissionTypeName and ReconfirmationDialog read it, so
	/// they show the right plate only after CommonSetLabel has run. Before that the field holds its
	/// default, STORY.
	/// </summary>
	private enum MissionType { STORY, EVENT };
	private MissionType mMissionType;

	//===============================
	// ポーズ状態かどうか
	//===============================
	private bool mPause = false;

	//===============================
	// ボタンが押されたかどうか(連打防止)
	//===============================
	private bool mButtonPush = false;

	//====================================
	// アセットバンドルのバージョン
	//====================================
	private int version = 1;

	//====================================
	//　アセットバンドルのパス
	//====================================
	private string assetPath = string.Empty;

	//********************************
	// リザルト画面に遷移するときに削除するオブジェクト群
	//********************************
	private List<GameObject> mDestroyObject = new List<GameObject>();

	/// <summary>
	/// Static, so it is shared by every instance. Start clears it and waitGame sets it once the
	/// mask collider is found; until then OnPause returns at once, so the game cannot be paused
	/// during the opening sequence.
	/// </summary>
	private static bool mPuzzleStart = false;
	//********************************
	// アリーナかどうか
	//********************************
	bool mArena = false;

	/// <summary>
	/// Cached once in Start; ReconfirmationDialog and ArenaReconfirmationDialog use this cached
	/// panel, while the other methods look DialogPanel up again each time.
	/// </summary>
	GameObject mDialogPanel;

	private PaymentManager mPaymentManager = null;

	/// <summary>
	/// Set only by conclusion and InfinityEventConclusion. The missionContinue callback and
	/// EnemyContinue call methods on these, so they depend on one of those two having run first.
	/// </summary>
	LoadPlayer PlayerMotion;
	LoadEnemy EnemyMotion;

	//********************************
	// モブの座標
	//********************************
	private Vector3 mEnemyBattlePosition;

	//********************************
	// モブとバックグラウンドオブジェクト
	//********************************
	private GameObject mEnemyFrame;
	/// <summary>
	/// EnemyContinue fills mEnemyFrame and mBackGroundFrame, and StartNextEnemy reads them, so
	/// StartNextEnemy must run after EnemyContinue.
	/// </summary>
	private GameObject mBackGroundFrame;

	/// <summary>
	/// Start this instance.
	/// </summary>
	private void Start()
	{
		// Both lookups are by object name; if either object is absent, Find returns null and the
		// member access on it throws.
		mSceneResources = GameObject.Find("SceneResources").GetComponent<SceneResources>();
		mDialogPanel = GameObject.Find("DialogPanel").gameObject;
		// Clearing the static flag on every scene start keeps pausing blocked until LoadFight's
		// waitGame has run again.
		mPuzzleStart = false;
		mSceneResources.initUniqueTargetMessage();                                              //ユニークターゲットメッセージ初期化
	}

	/// <summary>
	/// アリーナの対戦相手の情報を取得
	/// </summary>
	/// <returns>The arena V.</returns>
	public IEnumerator LoadArenaVS()
	{
		// The Vs overlay holds two name blocks, each with a DanIcon group that SetDanIcon fills
		// in.
		GameObject vs = GameObject.Find("UIRoot/PopUpLabel/Vs");

		// The player's user record, the player's arena record and the masked opponent record
		// supply the name and grade shown on each side.
		IDictionary user = NetworkTask<User>.instance.getUser();
		IDictionary arenaUser = NetworkTask<Mission>.instance.getArenaUser();
		Dictionary<string, object> enemy = NetworkTask<Mission>.instance.getMaskedMstEnemy() as Dictionary<string, object>;

		vs.transform.FindChild("UserName1/UserNameA").GetComponent<UILabel>().text = (string)user["user_name"];
		// The player's side uses arena_grade. The opponent's side below passes enemy_level as the
		// grade, so the opponent's level picks its icon.
		SetDanIcon(vs, "UserName1/UserNameA", (long)arenaUser["arena_grade"]);
		vs.transform.FindChild("UserName2/UserNameB").GetComponent<UILabel>().text = (string)enemy["enemy_name"];
		SetDanIcon(vs, "UserName2/UserNameB", (long)enemy["enemy_level"]);

		AudioToolkitRequest.PlaySE("CALLERO_SE_0107");       //VS SE

		Animator Anim = vs.GetComponent<Animator>();
		// Starting the VsName animation and then waiting 2 s lets a caller that yields on this
		// coroutine continue only after the name display has had time to play.
		Anim.SetTrigger("VsName");
		yield return new WaitForSeconds(2f);
	}

	/// <summary>
	/// Grades 7 to 13 select a named icon child. Any other grade falls back to Dan06 and writes
	/// arena_grade_name from the master record into that icon's label. For example, grade 10 shows
	/// Master, and grade 3 shows Dan06 labelled with grade 3's master name.
	/// </summary>
	private void SetDanIcon(GameObject obj, string path, long grade)
	{
		// 段位別アイコン
		List<object> mstArenaGrades = NetworkTask<Mission>.instance.getMstArenaGrades() as List<object>;

		// The master record is looked up for every grade, but only the default branch below reads
		// it.
		IDictionary record = Tools.Misc.recordSearch(mstArenaGrades, "arena_grade", grade);
		string dan = string.Empty;
		switch (grade)
		{
			case 7:
				dan = "Dan07";
				break;
			case 8:
				dan = "Dan08";
				break;
			case 9:
				dan = "Dan09";
				break;
			case 10:
				dan = "Master";
				break;
			case 11:
				dan = "Master02";
				break;
			case 12:
				dan = "Master03";
				break;
			case 13:
				dan = "Champion";
				break;
			default:
				dan = "Dan06";
				obj.transform.FindChild(path + "/DanIcon/Dan06/Label").GetComponent<UILabel>().text = (string)record["arena_grade_name"];
				break;
		}

		// Only the chosen icon is activated; this method does not deactivate any other icon
		// already shown under DanIcon.
		obj.transform.FindChild(path + "/DanIcon/" + dan).gameObject.SetActive(true);
	}

	//////////////////////////////////////////////////////////////////////////
	// 勝利時にダイアログのメッセージをヒント集からランダムで選ぶ
	private void SetHintDialog()
	{
		Debug.Log("SetHintDialog : start");

		// Loading ArenaMessage.json first makes every following JsonManager.GetDictionary call in
		// this method read arena message keys.
		JsonManager.Create("ArenaMessage.json", "message", null);

		//-----------------------------------
		// 再生成するオブジェクトの格納場所の初期化
		//-----------------------------------
		mNowObjects = new List<GameObject>();

		// Reached from conclusion on an arena loss, in place of the continue dialog.
		GameObject DialogPanel = GameObject.Find("DialogPanel");

		GameObject dialogFrame;
		GameObject panelItem;
		string dialogName = string.Empty;
		string dialogMessageString = string.Empty;
		string dialogMessageString2 = string.Empty;
		int randType = 0;
		// Random.Range with int bounds excludes the maximum, so this yields 0 or 1: an even split
		// between the one-button CommonOkDialog and the two-button DialogOnOkCancelDialog.
		int random = UnityEngine.Random.Range(0, 2);

		if(random == 0)
		{
			dialogName = "CommonOkDialog";
			//   メッセージ
			dialogMessageString2 = string.Format("CommonOkDialog/Message");

			//   ダイアログモードの設定
			dialogFrame = DialogPanel.transform.FindChild("CommonOkDialog").gameObject;

			dialogFrame.SetActive(true);

			// randType is 1 or 2 and becomes the suffix of the message key, for example
			// ARENA_MSG_RESULT_RANDOM_DIALOG_MSG_2.
			randType = UnityEngine.Random.Range(1, 3);

			//   メッセージ
			dialogMessageString = JsonManager.GetDictionary("ARENA_MSG_RESULT_RANDOM_DIALOG_MSG_" + randType.ToString())["jp"].ToString();
		}
		else
		{
			dialogName = "DialogOnOkCancelDialog";
			//   メッセージ
			dialogMessageString2 = string.Format("DialogOnOkCancelDialog/CommonWindow/TiltleBg/Message");

			//   ダイアログモードの設定
			dialogFrame = DialogPanel.transform.FindChild("DialogOnOkCancelDialog").gameObject;

			dialogFrame.SetActive(true);

			// In the two-button variant, randType also chooses the cancel button's label key and
			// which handler it gets below, so the message, the label and the destination always
			// match.
			randType = UnityEngine.Random.Range(1, 3);

			//   メッセージ
			dialogMessageString = JsonManager.GetDictionary("ARENA_MSG_RESULT_RANDOM_DIALOG_MSG_" + randType.ToString() + "_LEAD")["jp"].ToString();

			// The cancel button leads away from the battle: case 1 goes to the gacha scene and
			// case 2 to the character scene, both through CommonButtonLead.
			panelItem = dialogFrame.transform.FindChild("ButtonCancel").gameObject;
			NGUIMisc.setLabel("DialogPanel/" + dialogName + "/ButtonCancel/Label", JsonManager.GetDictionary("ARENA_MSG_RESULT_RANDOM_DIALOG_MSG_" + randType.ToString() + "_LEAD_BUTTON")["jp"].ToString());

			UIButton button = panelItem.GetComponent<UIButton>();

			// randType is only ever 1 or 2 here, so one of the two handlers is always attached.
			switch(randType)
			{
				// --------------------ガシャへ--------------------
				case 1:
					EventDelegate.Add(button.onClick, OnPressButtonLeadGacha);
					break;
				// --------------------リーダー変更で継続--------------------
				case 2:
					EventDelegate.Add(button.onClick, OnPressButtonLeadFighter);
					break;
			}
			

		}
			

		// Both variants have a ButtonOk child, so the OK label and handler below are shared.
		panelItem = dialogFrame.transform.FindChild("ButtonOk").gameObject;

		//-----------------------------------------
		//   ダイアログタイトル
		string dialogHeaderString = JsonManager.GetDictionary("ARENA_MSG_RESULT_RANDOM_DIALOG_TITLE")["jp"].ToString();
		NGUIMisc.setLabel("DialogPanel/" + dialogName + "/CommonWindow/TiltleBg/HeaderText", dialogHeaderString);

		//-----------------------------------------
		//   メッセージ
		NGUIMisc.setLabel("DialogPanel/" + dialogMessageString2, dialogMessageString);

		//-----------------------------------------
		//   左ボタン(OKボタン)
		NGUIMisc.setLabel("DialogPanel/" + dialogName + "/ButtonOk/Label", JsonManager.GetDictionary("ARENA_MSG_RESULT_RANDOM_DIALOG_OK_BUTTON")["jp"].ToString());

		UIButton uiButton = panelItem.GetComponent<UIButton>();
		// OK uses the confirm-cancel handler. With mPause false on an arena stage, that handler
		// returns to the arena home.
		EventDelegate.Add(uiButton.onClick, onReleaseContinueConfirmDialogButtonCancel);
	}

	/// <summary>
	/// Shares mButtonPush with the other transition handlers, so only the first press of any of
	/// them changes scenes.
	/// </summary>
	private void CommonButtonLead(string scene, string bgm)
	{
		// 連打による遷移多重を防ぐ
		if (mButtonPush)
		{
			return;
		}
		mButtonPush = true;
		// Restoring timeScale to 1 keeps a paused timescale from carrying into the next scene.
		Time.timeScale = 1;
		GameObject go = GameObject.Find("SceneResources");
		if (go != null)
		{
			AudioToolkitRequest.PlaySE("CALLERO_SE_0001");

			AudioToolkitRequest.PlaySE("MV_00_003");

			ReturnToDesignation(go, scene, bgm);
		}
	}
	public void OnPressButtonLeadGacha()
	{
		// Set before the scene change so the gacha scene opens on its gem tab.
		MenuGachaGachaSceneData.mBeforeScene = MenuGachaGachaSceneData.BeforeScene.TAB_GEM;
		CommonButtonLead("GachaGacha", "MM_002");
	}
	public void OnPressButtonLeadFighter()
	{
		CommonButtonLead("Character", "MM_002");
	}

	/// <summary>
	/// アリーナチェック
	/// </summary>
	void CheckArena()
	{
		IDictionary nowStage = NetworkTask<Mission>.instance.getNowPlayMissionStage();
		// Only event stages carry mst_mission_event_stage_id; story stages fail the first test, so
		// mission_is_arena is read only for event stages. The flag is only ever set to true here.
		if (nowStage.Contains("mst_mission_event_stage_id") && (long)nowStage["mission_is_arena"] == 1)//アリーナの場合
		{
			mArena = true;
		}
	}

	/// <summary>
	/// The fight-start sequence: voices and arena or start words, the Fight overlay, the enemy's
	/// first attack, and then input is enabled.
	/// </summary>
	public IEnumerator LoadFight()
	{
		//=========================
		// prefab load
		mSceneResources = GameObject.Find("SceneResources").GetComponent(typeof(SceneResources)) as SceneResources;

		// Refreshes mArena before the two branches below read it.
		CheckArena();

		string PlayerCharaID = (string)BattleManager.instance.getPlayerFighter()["fighter_file_name"];
		// The voice ID is built from the first two characters of the fighter file name and a
		// random 201 or 202, since Range's maximum is excluded; a file name starting with 05 gives
		// MV_05_201 or MV_05_202. The file name must have at least two characters.
		string PlayerVoiceID = "MV_" + PlayerCharaID.Substring(0, 2) + "_" + UnityEngine.Random.Range(201, 203).ToString();
		AudioToolkitRequest.PlaySE(PlayerVoiceID);

		if (mArena)
		{
			// In the arena, the player's words (true) are awaited before the enemy's voice plays,
			// and the enemy's words (false) are awaited after it.
			yield return StartCoroutine(BattleMessageManager.instance.SetWordsArena(true));
		}

		string EnemyCharaID = (string)BattleManager.instance.getEnemyFighter()["enemy_file_name"];
		string EnemyVoiceID = "MV_" + EnemyCharaID.Substring(0, 2) + "_" + UnityEngine.Random.Range(201, 203).ToString();
		AudioToolkitRequest.PlaySE(EnemyVoiceID);

		if (mArena)
		{
			yield return StartCoroutine(BattleMessageManager.instance.SetWordsArena(false));
		}
		else
		{
			// Outside the arena, only the enemy's start words are shown, with 2.0 s
			// (WAIT_FOR_CHANGE_RESULT + 1) as the last argument.
			yield return StartCoroutine(BattleMessageManager.instance.CheckWordsCondition(BattleMessageManager.EnemyMessageCondition.Start, 0, (WAIT_FOR_CHANGE_RESULT + 1.0f)));
		}
		// 戦闘開始演出
		GameObject go = Instantiate(Resources.Load("BattleCharacter/Signal/Fight")) as GameObject;

		// The Fight overlay plays for 0.8 s and is then destroyed; it is not put in
		// mDestroyObject.
		if (go != null)
		{

			go.transform.parent = transform;
			go.transform.localPosition = new Vector3(0, 0, 0);
			go.transform.localScale = new Vector3(1, 1, 1);

			AudioToolkitRequest.PlaySE("CALLERO_SE_0037");

			AudioToolkitRequest.PlaySE("MV_00_002");

			yield return new WaitForSeconds(0.8f);

			Destroy(go);
		}

		// 先攻の敵に攻撃をさせる
		yield return StartCoroutine(BattleManager.instance.EnemyFirstAttack());

		// The continue flag is cleared only after the enemy's first attack finishes, and then the
		// combo button is turned on.
		BattleManager.instance.setIsContinue(false);
		// コンボ開放
		PuzzleSceneManager.instance.setComboButton(true);

		// Not awaited: after 0.5 s, waitGame disables the mask collider so the board takes taps
		// and OnPause begins to respond.
		StartCoroutine(waitGame(0.5f, false));

	}
	/// <summary>
	///  タップできないようにする
	/// </summary>
	/// <returns></returns>
	private IEnumerator waitGame(float time_,bool collider)
	{
		// The collider is set to the value passed in, and mPuzzleStart is set true whatever that
		// value is, but only when the mask object exists.
		yield return new WaitForSeconds(time_);

		GameObject MaskObjct = GameObject.Find("UIRoot/MaskCollider");

		if (MaskObjct != null)
		{
			MaskObjct.collider2D.enabled = collider;
			
			mPuzzleStart = true;
		}
	}

	private IEnumerator CheckBattleEndWords(int status)
	{
		Dictionary<string, object> nowStage = NetworkTask<Mission>.instance.getNowPlayMissionStage() as Dictionary<string, object>;

		// Arena stages show no end-of-battle words.
		if (nowStage.ContainsKey("mst_mission_event_stage_id") && (long)nowStage["mission_is_arena"] == 1)//アリーナの場合
		{
			yield break;
		}

		// Status 1 is a player win, so the enemy speaks its Lose line; any other status plays its
		// Win line. Both coroutines are started without waiting for them.
		if (status == 1)      //　勝利ポーズ
		{
			StartCoroutine(BattleMessageManager.instance.CheckWordsCondition(BattleMessageManager.EnemyMessageCondition.Lose, 0, 2.5f));
		}
		else
		{
			StartCoroutine(BattleMessageManager.instance.CheckWordsCondition(BattleMessageManager.EnemyMessageCondition.Win, 0, 2.5f));
		}
	}
	//=====================================
	// 結果表示のプレハブを生成して、リザルトシーンに画面遷移する処理
	//
	// 引数：name  ->  生成する結果表示のプレハブの名前
	// 　　　status -> リザルトシーンで表示するステータスを変えるための変数
	//=====================================
	public void LoadConclusionPrefab(string name, int status)
	{
		// Enabling the mask collider blocks board input for the whole result sequence.
		GameObject MaskObjct = GameObject.Find("UIRoot/MaskCollider");

		if (MaskObjct != null)
		{
			MaskObjct.collider2D.enabled = true;
		}

		// The overlay prefab is chosen by name; conclusion later checks for SkillKo to lengthen
		// its wait.
		GameObject go = Instantiate(Resources.Load("BattleCharacter/Signal/" + name)) as GameObject;

		if (go != null)
		{
			go.transform.parent = transform;
			go.transform.localPosition = new Vector3(0, 0, 0);
			go.transform.localScale = new Vector3(1, 1, 1);
			// Recorded so that continuing after a loss destroys this overlay.
			mDestroyObject.Add(go);

			AudioToolkitRequest.PlaySE("CALLERO_SE_0029");

			AudioToolkitRequest.PlaySE("MV_00_016");

			GameObject KoWhite = GameObject.Find("UIRoot/PopUpLabel/KoWhite");

			Animator Anim = KoWhite.GetComponent<Animator>();
			Anim.SetTrigger("KoWhite");
		}

		// The words and the result sequence run at the same time; this method returns at once.
		StartCoroutine(CheckBattleEndWords(status));
		StartCoroutine(conclusion(status, name));
	}

	//=====================================
	// 結果画面に遷移した後に行うキャラクター演出などの処理
	//
	// 引数：status-> 戦闘結果(0のとき負け、1のとき勝ち)
	//=====================================
	private IEnumerator conclusion(int status, string name)
	{
		// The two motion components are located by path each time and kept in fields for later use
		// by missionContinue and EnemyContinue.
		PlayerMotion = GameObject.Find("RootCharacter/PositionControl/Player").GetComponent(typeof(LoadPlayer)) as LoadPlayer;
		EnemyMotion = GameObject.Find("RootCharacter/PositionControl/Enemy").GetComponent(typeof(LoadEnemy)) as LoadEnemy;

		mSceneResources = GameObject.Find("SceneResources").GetComponent(typeof(SceneResources)) as SceneResources;

		// Action 4 is set on the loser: the player for status 0, the enemy otherwise.
		if (status == 0)
		{
			PlayerMotion.SetAction(4);
		}
		else
		{
			EnemyMotion.SetAction(4);
		}

		// 終了SEのウェイトが変わるので相手死亡時には長めに待つ
		if(name == "SkillKo")
		{
			// 2.0 s for a SkillKo finish and 1.5 s for any other, before the down sound plays.
			yield return new WaitForSeconds(CAHRA_DOWN_SE_WAIT+1.0f);
		}
		else
		{
			yield return new WaitForSeconds(CAHRA_DOWN_SE_WAIT+0.5f);
		}

		AudioToolkitRequest.PlaySE("CALLERO_SE_0016");

		// On a loss the player takes action 5 and the enemy action 8, with voice 205 or 206. On a
		// win the roles swap, with voice 203 or 204.
		if (status == 0)
		{
			PlayerMotion.SetAction(5);
			EnemyMotion.SetAction(8);

			string charID = (string)BattleManager.instance.getPlayerFighter()["fighter_file_name"];
			string voiceID = "MV_" + charID.Substring(0, 2) + "_" + UnityEngine.Random.Range(205, 207).ToString();
			AudioToolkitRequest.PlaySE(voiceID);
		}

		else
		{
			EnemyMotion.SetAction(5);

			PlayerMotion.SetAction(8);

			string charID = (string)BattleManager.instance.getPlayerFighter()["fighter_file_name"];
			string voiceID = "MV_" + charID.Substring(0, 2) + "_" + UnityEngine.Random.Range(203, 205).ToString();
			AudioToolkitRequest.PlaySE(voiceID);
		}

		// Indexed by status, so status must be 0 or 1 here. Earlier branches treat any nonzero
		// status as a win, but a value of 2 or more would fail at this index.
		string[] resultName = { "Lose", "Win" };

		if (status == 0)
		{
			AudioToolkitRequest.PlaySE("MV_00_006");
		}
		else
		{
			AudioToolkitRequest.PlaySE("MV_00_005");

			// The winning player gets action 6 after action 8 was set above.
			PlayerMotion.SetAction(6);
		}

		// Loads the Lose or Win overlay and records it in mDestroyObject with the KO overlay.
		GameObject go = Instantiate(Resources.Load("BattleCharacter/Signal/" + resultName[status])) as GameObject;

		if (go != null)
		{
			go.transform.parent = transform;
			go.transform.localPosition = new Vector3(0, 0, 0);
			go.transform.localScale = new Vector3(1, 1, 1);
			mDestroyObject.Add(go);
		}


		// Full HP at the end takes the Perfect path: after a 2 s wait, conclusionPerfect finishes
		// the mission and opens the result screen on its own. This check does not look at status.
		if (BattleManager.instance.getPlayerHp() >= BattleManager.instance.getMaxPlayerHp())
		{
			yield return new WaitForSeconds(2.0f);

			StartCoroutine(conclusionPerfect());

			AudioToolkitRequest.PlaySE("MV_00_004");
		}
		else
		{
			// Otherwise the sequence waits 3 s, ends the mission, and then polls
			// PuzzleSceneData.mConnectEnd once per frame until the end request has finished.
			yield return new WaitForSeconds(3.0f);

			yield return StartCoroutine(PuzzleSceneManager.instance.missionEnd());

			while (!PuzzleSceneData.mConnectEnd)
			{
				yield return null;
			}

			// 勝利時はリザルト画面へ遷移
			if (status == 1)
			{
				// A win marks the tutorial clear, shows the return-title dialog, and after 1 s
				// moves to the result screen.
				TutorialSceneData.instance.SetTutorialClear();

				PuzzleSceneManager.instance.mReturnTitleDialog.SetActive(true);

				yield return new WaitForSeconds(1.0f);

				OnPushResultScreen();
			}
			else
			{
				// --- イベントのアリーナの際はプレーヤーがやめるか、コンティニュー
				Dictionary<string, object> nowStage = NetworkTask<Mission>.instance.getNowPlayMissionStage() as Dictionary<string, object>;

				// A loss on an arena event stage shows a random hint dialog. Other event stages
				// and all story stages show the continue dialog.
				if (nowStage.ContainsKey("mst_mission_event_stage_id"))//コンティニューの分岐
				{
					if ((long)nowStage["mission_is_arena"] == 1)//アリーナの場合
					{
						SetHintDialog();
					}
					else
					{
						setContinueDialog();
					}
				}
				else
				{
					setContinueDialog();
				}
			}
		}
	}

	//=====================================
	// パーフェクトの演出の処理
	//=====================================
	private IEnumerator conclusionPerfect()
	{
		// The Perfect overlay is recorded in mDestroyObject like the other result overlays.
		GameObject go = Instantiate(Resources.Load("BattleCharacter/Signal/Perfect")) as GameObject;

		if (go != null)
		{
			go.transform.parent = transform;
			go.transform.localPosition = new Vector3(0, 0, 0);
			go.transform.localScale = new Vector3(1, 1, 1);
			mDestroyObject.Add(go);

		}

		// Waits 3 s (WAIT_FOR_CHANGE_RESULT + 2) before ending the mission. Unlike the normal win
		// path, it does not poll mConnectEnd.
		yield return new WaitForSeconds(WAIT_FOR_CHANGE_RESULT + 2.0f);

		yield return StartCoroutine(PuzzleSceneManager.instance.missionEnd());

		TutorialSceneData.instance.SetTutorialClear();

		PuzzleSceneManager.instance.mReturnTitleDialog.SetActive(true);

		yield return new WaitForSeconds(1.0f);

		OnPushResultScreen();
	}

	//=====================================
	// スキル戦闘演出表示
	//
	// 引数：skillDirectory_->　スキル演出を表示するアセットバンドル名
	// 引数：assetName_ ->　スキル演出を表示するプレハブ名
	//=====================================
	public void SetSkillAttack(string skillDirectory_, string assetName_, float time_, long card_direction)
	{
		// ドロップスキルは演出が異なるためフォルダの後半を合わせる処理
		string dropSkillNum = assetName_.Substring(assetName_.Length - 3, 3);

		// ドロップスキルは最大5枚のため6枚目以降は5枚目の演出に置き換える
		if (int.Parse(dropSkillNum) > 5)
		{
			// The last three characters are parsed as a number, so asset names must end in three
			// digits. A name ending in 007 is rewritten to end in 005.
			dropSkillNum = "005";
			assetName_ = assetName_.Substring(0, assetName_.Length - 3) + dropSkillNum;
		}

		// A list of base URLs; mSceneResources.mDevelopIndex selects which one the skill and
		// background bundles are loaded from.
		List<string> apiCodeList = ViewCommon.getDevelopURLCode();

		// Loads BattleAssetInfo.json so the GetDictionary call below reads the asset path record
		// chosen by GetAssetID.
		JsonManager.Create("BattleAssetInfo.json", "message", null);

		mSceneResources = GameObject.Find("SceneResources").GetComponent(typeof(SceneResources)) as SceneResources;

		// The record supplies skillPath, skillBackPath and extension for both downloads below.
		mSceneResources.BattoleAssetInfo = JsonManager.GetDictionary(mSceneResources.GetAssetID);

		string skillPath = mSceneResources.BattoleAssetInfo["skillPath"].ToString();
		string extension = mSceneResources.BattoleAssetInfo["extension"].ToString();

		// The first nine characters name the skill bundle, so assetName_ must have at least nine
		// characters.
		string skillOptionName = assetName_.Substring(0, 9);

		string url = apiCodeList[mSceneResources.mDevelopIndex] + skillPath + skillOptionName;

		version = mSceneResources.checkAssetVersion(url);

		// The extension is added only to the download URL; the version check above uses the URL
		// without it.
		StartCoroutine(Download(url + extension, skillOptionName, time_));

		AudioToolkitRequest.PlaySE("CALLERO_SE_0027");

		string skillBackPath = mSceneResources.BattoleAssetInfo["skillBackPath"].ToString();
		string skillBackAsset = "SkillBgAll";

		url = apiCodeList[mSceneResources.mDevelopIndex] + skillBackPath + skillBackAsset;
		// The same field now holds the background bundle's version, used by the second Download
		// started below.
		version = mSceneResources.checkAssetVersion(url);

		// card_direction must be 0, 1 or 2 to index Up, Sd or Dw.
		int dirIndex = (int)card_direction;
		string[] direction = { "Up", "Sd", "Dw" };

		// Uses the last character of the possibly rewritten asset name as the card number after a
		// G.
		string cardNum = "G" + assetName_.Substring(assetName_.Length - 1);

		string[] colorRGB = { "R", "G", "B" };
		// The fifth character from the end must be 1, 2 or 3; subtracting one gives the R, G or B
		// index.
		int colorIndex = int.Parse(assetName_.Substring(assetName_.Length - 5, 1)) - 1;

		// For card_direction 2 and an asset name ending in 10004, this gives Dw + G4 + R = DwG4R,
		// the trigger fired on the background animator.
		string skillBackTrigger = direction[dirIndex] + cardNum + colorRGB[colorIndex];


		// The background bundle always loads the SkillBgAll asset and differs only by this
		// trigger, while the skill bundle above is loaded without a trigger.
		StartCoroutine(Download(url + extension, skillBackAsset, time_, skillBackTrigger));
	}

	//====================================
	// スキル演出のプレハブをダウンロードして表示
	//====================================
	private IEnumerator Download(string url, string assetName_, float time_, string Trigger = "")
	{
		// Each call uses its own loader, so the skill and background downloads can run at the same
		// time.
		AssetBundleLoader assetBundleLoader = new AssetBundleLoader();
		yield return StartCoroutine(assetBundleLoader.LoadBundle<GameObject>(url, version, assetName_, assetPath));

		// If the bundle gives no object, nothing is shown and the coroutine ends.
		if (assetBundleLoader.Obj != null)
		{
			// The spawn position is replaced at once by the parent and local position reset below.
			GameObject SkillObj = Instantiate(assetBundleLoader.Obj, new Vector3(1, 1, 1), Quaternion.identity) as GameObject;

			if (SkillObj != null)
			{
				SkillObj.transform.parent = transform;
				SkillObj.transform.localPosition = new Vector3(0, 0, 0);
				SkillObj.transform.localScale = new Vector3(1, 1, 1);

				// The empty default argument means the object is shown with its animator's default
				// state and no trigger is fired.
				if (Trigger != string.Empty)
				{
					Animator Anim = SkillObj.GetComponent<Animator>();
					Anim.SetTrigger(Trigger);
				}

				// WaitForSeconds uses scaled time, so while timeScale is 0 the cut-in stays on
				// screen until play resumes.
				yield return new WaitForSeconds(time_);

				Destroy(SkillObj);
			}
		}
	}

	///////////////////////////////////////////////////////////////////////////
	///
	//=====================================
	// タイトル画面に戻る処理
	//=====================================
	public void OnReturnTitle()
	{
		// Goes to Title when SceneResources is found; it does nothing otherwise.
		GameObject go = GameObject.Find("SceneResources");
		if (go != null)
		{
			SceneResources resources = go.GetComponent(typeof(SceneResources)) as SceneResources;
			resources.ChangeScene("Title");
		}
	}

	//=====================================
	// リザルト画面に遷移する処理
	//=====================================
	public void OnPushResultScreen()
	{
		// 連打による遷移多重を防ぐ
		if (mButtonPush)
		{
			return;
		}
		// Set before the recording stop and the scene change, so later result-screen calls from
		// conclusion or conclusionPerfect return at the guard.
		mButtonPush = true;

		//録画中止
		GameObject KamcordPrefab = GameObject.Find("KamcordPrefab");
		// Gets the RecordingGUI from the recording object and calls its onPressRecoveryButton
		// before the scene changes.
		RecordingGUI recordingGUI = KamcordPrefab.GetComponent<RecordingGUI>();
		recordingGUI.onPressRecoveryButton();

		GameObject go = GameObject.Find("SceneResources");
		if (go != null)
		{
			SceneResources resources = go.GetComponent(typeof(SceneResources)) as SceneResources;
			// Scene changes go through SceneResources.ChangeScene by scene name.
			resources.ChangeScene("Result");
		}
	}


	//=====================================
	// ポーズボタンが押された時の処理
	//=====================================
	public void OnPause()
	{
		// 勝利演出中はスルー
		long plyHp = BattleManager.instance.getPlayerHp();
		// Either side at 0 HP means a KO sequence is running; pausing then, or while already
		// paused, is ignored.
		long enmHp = BattleManager.instance.getEnemyHp();
		if (plyHp <= 0 || enmHp <= 0 || mPause)
		{
			return;
		}

		// Blocks pausing until LoadFight's waitGame has set mPuzzleStart.
		if (!mPuzzleStart)
		{
			return;
		}
		mPause = true;
		// Flips the timescale: 1 becomes 0. The mPause guard keeps a second call from flipping it
		// back; pause handlers set it to 1 directly.
		Time.timeScale = 1.0f - Time.timeScale;
		//SE
		AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
		//ゲーム
		GameObject MaskObjct = GameObject.Find("UIRoot/MaskCollider");

		if (MaskObjct != null)
		{
			// The mask collider is enabled exactly when time is stopped, so the board takes no
			// input while paused.
			MaskObjct.collider2D.enabled = (Time.timeScale == 0) ? true : false;
		}
		//ダイアログ
		setPauseDialog();

		// When paused, this also fills the YesNoCancel buttons and texts of PuzzleSceneManager's
		// dialog and shows that variant in place of the Prompt child.
		if (MaskObjct.collider2D.enabled)
		{
			GameObject dialog = PuzzleSceneManager.instance.mDialogObject.transform.FindChild("Root").gameObject;
			GameObject prompt = dialog.transform.FindChild("Prompt").gameObject;
			GameObject yesnocancel = dialog.transform.FindChild("YesNoCancel").gameObject;

			// The labels below read DialogMessage.json keys.
			JsonManager.Create("DialogMessage.json", "message", null);
			//	左ボタン
			UILabel leftLabel = yesnocancel.transform.FindChild("LeftButton/Label").GetComponent<UILabel>();
			leftLabel.text = JsonManager.GetDictionary("DIALOG_MSG_CONTINUE_BUTTON")["jp"].ToString();
			//	中央ボタン
			UILabel centerLabel = yesnocancel.transform.FindChild("CenterButton/Label").GetComponent<UILabel>();
			centerLabel.text = JsonManager.GetDictionary("DIALOG_MSG_RESET_BUTTON")["jp"].ToString();
			//	右ボタン
			UILabel rightLabel = yesnocancel.transform.FindChild("RightButton/Label").GetComponent<UILabel>();
			rightLabel.text = JsonManager.GetDictionary("DIALOG_MSG_RETURN_MAIN_BUTTON")["jp"].ToString();
			//	内容
			UILabel messageLabel = PuzzleSceneManager.instance.mDialogObject.transform.FindChild("Message").GetComponent<UILabel>();
			messageLabel.text = JsonManager.GetDictionary("DIALOG_MSG_CONTINUE_CONTENT")["jp"].ToString();
			//	タイトル
			UILabel titleLabel = PuzzleSceneManager.instance.mDialogObject.transform.FindChild("TiltleBg/HeaderText").GetComponent<UILabel>();
			titleLabel.text = JsonManager.GetDictionary("DIALOG_MSG_PAUSE_CONTENT")["jp"].ToString();

			// Only one of Prompt and YesNoCancel is shown at a time.
			prompt.SetActive(false);
			yesnocancel.SetActive(true);
		}
	}

	//=====================================
	// ゲームオーバー時にリトライするかの確認をするダイアログを表示する
	//=====================================
	public void setContinueDialog()
	{
		// Clearing mPause makes the confirm-cancel handler change scene directly instead of
		// running the pause missionEnd path.
		mPause = false;
		//-----------------------------------
		// 再生成するオブジェクトの格納場所の初期化
		//-----------------------------------
		mNowObjects = new List<GameObject>();

		GameObject DialogPanel = GameObject.Find("DialogPanel");

		GameObject dialogFrame = DialogPanel.transform.FindChild("ContinueDialog").gameObject;

		GameObject buttonOk = dialogFrame.transform.FindChild("ButtonOk").gameObject;

		GameObject buttonCancel = dialogFrame.transform.FindChild("ButtonCancel").gameObject;

		UIButton uiButtonOk = buttonOk.GetComponent<UIButton>();

		// The OK button continues the battle and the cancel button opens the confirmation dialog.
		EventDelegate.Add(uiButtonOk.onClick, onReleaseContinueDialogButtonContinue);

		UIButton uiButtonCancel = buttonCancel.GetComponent<UIButton>();

		EventDelegate.Add(uiButtonCancel.onClick, onReleaseContinueDialogButtonStop);

		// Activated before its contents are filled, so the FindChild and setLabel calls below see
		// an active hierarchy.
		dialogFrame.SetActive(true);
		//===========================
		mSceneResources = GameObject.Find("SceneResources").GetComponent(typeof(SceneResources)) as SceneResources;
		// mSceneResources was refreshed just above because setGetItem, SetDropSkillInfo and
		// CommonSetLabel depend on it or on the stage data.
		setGetItem(dialogFrame);

		IDictionary this_round = NetworkTask<Mission>.instance.getNowPlayMissionRound();
		SetDropSkillInfo(dialogFrame, this_round);
		// Runs last; it also sets mMissionType, which the confirmation dialog later uses to pick
		// its plate.
		CommonSetLabel(dialogFrame);
	}

	public void onReleaseContinueDialogButtonStop()
	{
		GameObject DialogPanel = GameObject.Find("DialogPanel");

		GameObject dialogFrame = DialogPanel.transform.FindChild("ContinueDialog").gameObject;

		// Hides the continue dialog and opens ContinueConfirmDialog, with ButtonOk renamed
		// ContinueDialog so its OK reopens the continue dialog.
		ReconfirmationDialog(dialogFrame);
	}

	//=====================================
	// リトライするを押された時の処理
	//=====================================
	public void onReleaseContinueDialogButtonContinue()
	{
		if (mButtonPush)
		{
			return;
		}
		mButtonPush = true;

		// 手持ちがジェム0はコンティニュー出来ないように
		long HaveGoldAmount = NetworkTask<User>.instance.getGoldAmount();

		// The amount from getGoldAmount must be above zero to continue. Zero or less opens the
		// gem-shortage dialog instead.
		if (HaveGoldAmount > 0)
		{
			missionContinue();
			AudioToolkitRequest.PlaySE("MV_00_011");

			// Removes the KO, result and Perfect overlays before the revived battle resumes.
			foreach (GameObject destroyObject in mDestroyObject)
			{
				Destroy(destroyObject);
			}
		}
		// 足りない場合はジェム不足ダイアログを表示
		else
		{
			// Releases the guard so the player can retry after buying or cancelling.
			mButtonPush = false;
			setLackGemDialog();
		}
	}

	//=====================================
	//ゲームを続けるを押したときの挙動
	//=====================================
	public void missionContinue()
	{
		GameObject DialogPanel = GameObject.Find("DialogPanel");

		GameObject continueDialog = DialogPanel.transform.FindChild("ContinueDialog").gameObject;

		// The dialog is hidden before the request so it cannot be pressed again while the request
		// runs.
		continueDialog.SetActive(false);

		// The callback runs once the request finishes; the trailing true is passed to
		// NetSequence.missionContinue as given.
		StartCoroutine(
		NetSequence.instance.missionContinue(
			 (bool success) =>
			 {
				 //   レスポンス取得成功
				 if (success)
				 {

					 LogManager.instance.d("Mission Continue Success");
					 // Removes icons spawned into the continue dialog, such as those from
					 // setGetSkillEx.
					 foreach (GameObject go in mNowObjects)
					 {
						 Destroy(go);
					 }

					 LogManager.instance.d("HP PLUS");

					 // The continue flag is set before revive and the gauge update, so the revived
					 // state is counted as a continue.
					 BattleManager.instance.setIsContinue(true);

					 BattleManager.instance.revive();

					 LogManager.instance.d("HP SHOW");

					 HpGaugeManager.instance.updatePlayerGauge();

					// キャラのポーズを立ち直らせる
					PlayerMotion.SetAction(8);

					 // Restarts the puzzle after the player pose is reset, then refills the skill
					 // gauge and runs the skill slot animation.
					 PuzzleSceneManager.instance.ReStart();

	                //スキルゲージを再度満たす
	                SkillGaugeManager.instance.SetSkillGaugeMax();

                    AbsorbEffect.callSkillSlotAnimation(false);
                 }
				 //   レスポンス取得失敗
				 else
				 {
                    // NetworkTask::User::missionContinue の内部でリトライ処理を行っているので
                    // 当処理に入った場合はリトライ上限に達した場合
				 }

				 // The guard is cleared on both outcomes, so a failed continue can be tried again.
				 mButtonPush = false;
				 return;
			 },
			 true
			 )
		);
	}

	private void setLackGemDialog()
	{
		GameObject DialogPanel = GameObject.Find("DialogPanel");

		GameObject continueDialog = DialogPanel.transform.FindChild("ContinueDialog").gameObject;

		// Only one of the continue and gem-shortage dialogs is shown at a time; the cancel handler
		// reopens the continue dialog.
		continueDialog.SetActive(false);

		GameObject lackDialog = DialogPanel.transform.FindChild("LackGemDialog").gameObject;

		// This dialog's OK child is named ButtonOK, unlike the ButtonOk used by the other dialogs.
		GameObject ok = lackDialog.transform.FindChild("ButtonOK").gameObject;

		GameObject cancel = lackDialog.transform.FindChild("ButtonCancel").gameObject;

		UIButton OkButton = ok.GetComponent<UIButton>();
		UIButton CancelButton = cancel.GetComponent<UIButton>();

		EventDelegate.Add(OkButton.onClick, onPressLackGemDialogOk);
		EventDelegate.Add(CancelButton.onClick, onPressLackGemDialogCancel);

		// The OK handler asks ShopData to check products, and cancel returns to the continue
		// dialog.
		lackDialog.SetActive(true);
	}


	//=====================================
	// ポーズダイアログを表示する処理
	//=====================================
	private void setPauseDialog()
	{
		//-----------------------------------
		// 再生成するオブジェクトの格納場所の初期化
		//-----------------------------------
		mNowObjects = new List<GameObject>();

		GameObject dialogFrame;
		GameObject DialogPanel = GameObject.Find("DialogPanel");

		// Refreshes mArena, which also decides which dialog the pause OK and cancel handlers
		// close.
		CheckArena();

		// Arena stages use a separate pause dialog without mission plates or item rows.
		if (mArena)
		{
			dialogFrame = DialogPanel.transform.FindChild("ArenaPauseDialog").gameObject;
		}
		else
		{
			dialogFrame = DialogPanel.transform.FindChild("PauseDialog").gameObject;
		}

		GameObject buttonOk = dialogFrame.transform.FindChild("ButtonOk").gameObject;

		GameObject buttonCancel = dialogFrame.transform.FindChild("ButtonCancel").gameObject;

		UIButton uiButtonOk = buttonOk.GetComponent<UIButton>();

		// OK resumes play; cancel asks for confirmation before ending the mission.
		EventDelegate.Add(uiButtonOk.onClick, onReleasePauseDialogButtonOk);

		UIButton uiButtonCancel = buttonCancel.GetComponent<UIButton>();

		EventDelegate.Add(uiButtonCancel.onClick, onReleasePauseDialogButtonCancel);


		// Shown before it is filled, as in setContinueDialog.
		dialogFrame.SetActive(true);
		//===========================
		mSceneResources = GameObject.Find("SceneResources").GetComponent(typeof(SceneResources)) as SceneResources;
		// Non-arena pauses show items, drops and mission labels. The arena pause shows only the
		// title and the GetEx text.
		if (!mArena)
		{
			setGetItem(dialogFrame);

			IDictionary this_round = NetworkTask<Mission>.instance.getNowPlayMissionRound();
			SetDropSkillInfo(dialogFrame, this_round);

			CommonSetLabel(dialogFrame);
		}
		else
		{
			// Arena texts come from DialogMessage.json.
			JsonManager.Create("DialogMessage.json", "message", null);

			//-----------------------------------------
			//   ダイアログタイトル
			string dialogHeaderString = JsonManager.GetDictionary("DIALOG_MSG_PAUSE_TITLE")["jp"].ToString();
			// These paths start at the dialog name, while SetHintDialog's paths start at
			// DialogPanel; both forms are passed to NGUIMisc.setLabel as written.
			NGUIMisc.setLabel("ArenaPauseDialog/CommonWindow/TiltleBg/HeaderText", dialogHeaderString);

			//   「ゲームを終了すると○獲得できません」（EXスキル/ガチャチケ）
			string getSkillString = JsonManager.GetDictionary("DIALOG_MSG_PAUSE_GET_SKILL_EX")["jp"].ToString();
			NGUIMisc.setLabel("ArenaPauseDialog/GetEx", getSkillString);
		}
	}

	//-----------------------------------------
	// アイテムを表示する処理
	//-----------------------------------------
	private void CommonSetLabel(GameObject DialogFrame)
	{
		//-----------------------------------------
		// Jsonファイル読み込み
		//-----------------------------------------
		JsonManager.Create("DialogMessage.json", "message", null);
		// プレートの指定
		GameObject plate = null;
		// All three plates are hidden first, and exactly one is shown again further down, chosen
		// by stage type.
		GameObject cloneMissionNamePlateStory = DialogFrame.transform.FindChild("MissionNamePlateStory").gameObject;
		GameObject cloneMissionNamePlateEvent = DialogFrame.transform.FindChild("MissionNamePlateEvent").gameObject;
		GameObject cloneMissionNamePlateLimited = DialogFrame.transform.FindChild("MissionNamePlateLimited").gameObject;

		cloneMissionNamePlateStory.SetActive(false);
		cloneMissionNamePlateEvent.SetActive(false);
		cloneMissionNamePlateLimited.SetActive(false);

		string DialogName = string.Empty;
		string DialogNameJa = string.Empty;
		string DialogNameEn = string.Empty;

		// ポーズ
		if (DialogFrame.name == "PauseDialog")
		{
			// DialogName is the label path prefix, DialogNameJa the suffix of the Message child,
			// and DialogNameEn part of each JSON key. Both callers pass PauseDialog or
			// ContinueDialog.
			DialogName = "PauseDialog";
			DialogNameJa = "Pause";
			DialogNameEn = "PAUSE";
		}
		// コンティニュー
		else if (DialogFrame.name == "ContinueDialog")
		{
			DialogName = "ContinueDialog";
			DialogNameJa = "Continue";
			DialogNameEn = "CONTINUE";
			//   「○○○ジェムをもっています」ラベル
			string havegem = string.Format(JsonManager.GetDictionary("DIALOG_MSG_" + DialogNameEn + "_POSSESSION_GEM")["jp"].ToString(), NetworkTask<User>.instance.getGoldAmount());
			// The continue text is formatted with the current amount from getGoldAmount.
			NGUIMisc.setLabel(DialogName + "/Message" + DialogNameJa + "/Price/GemNow", havegem);

			//   「GGGGGGGG」ラベル(変更可能性あり)
			NGUIMisc.setLabel(DialogName + "/Message" + DialogNameJa + "/Price/GemnowVar", string.Empty);

			//   「合計○○○ジェムかかります」ラベル
			string needgem = string.Format(JsonManager.GetDictionary("DIALOG_MSG_" + DialogNameEn + "_NEED_GEM")["jp"].ToString(), 1);
			// The cost shown is fixed at 1.
			NGUIMisc.setLabel(DialogName + "/Message" + DialogNameJa + "/Price/Price", needgem);

			//   「SSSSSSSS」ラベル(変更可能性あり)
			NGUIMisc.setLabel(DialogName + "/Message" + DialogNameJa + "/Price/PriceVar", string.Empty);
		}

		// Stage and round dictionaries for the mission in play feed every label below.
		Dictionary<string, object> nowStage = NetworkTask<Mission>.instance.getNowPlayMissionStage() as Dictionary<string, object>;

		Dictionary<string, object> round = NetworkTask<Mission>.instance.getNowPlayMissionRound() as Dictionary<string, object>;

		// ストーリー
		if (nowStage.ContainsKey("mst_mission_story_stage_id"))
		{
			// A stage with mst_mission_story_stage_id is a story stage, and its plate shows the
			// round number.
			mMissionType = MissionType.STORY;
			plate = cloneMissionNamePlateStory;
			plate.SetActive(true);
			// Casting round["mission_round_number"] to long means it must be stored as a long.
			NGUIMisc.setLabel(DialogName + "/MissionNamePlateStory/RoundVar", (long)round["mission_round_number"]);
		}
		// イベント
		else
		{
			// Any stage without a story ID is treated as an event.
			mMissionType = MissionType.EVENT;
			string plateName = string.Empty;
			// 限定イベント
			if (nowStage["mission_type"] != null && (long)nowStage["mission_type"] == 2)
			{
				// mission_type 2 marks a limited event, which uses its own plate. A null
				// mission_type is checked first and falls to the normal event plate.
				plate = cloneMissionNamePlateLimited;
				plateName = "MissionNamePlateLimited";
			}
			else
			{
				plate = cloneMissionNamePlateEvent;
				plateName = "MissionNamePlateEvent";
			}
			plate.SetActive(true);
			// Event plates show the round name, not the round number.
			NGUIMisc.setLabel(DialogName + "/" + plateName + "/RoundName", (string)round["mission_round_name"]);
		}

		//   ゲーム タイトル
		string missionTypeName = GetMissionTypeName();
		// GetMissionTypeName reads the mMissionType just set above, so the plate path and the
		// chosen plate agree.
		string dialogHeaderString = JsonManager.GetDictionary("DIALOG_MSG_" + DialogNameEn + "_TITLE")["jp"].ToString();
		NGUIMisc.setLabel(DialogName + "/CommonWindow/TiltleBg/HeaderText", dialogHeaderString);

		//   ゲーム タイトル
		NGUIMisc.setLabel(DialogName + "/MissionNamePlate" + missionTypeName + "/MissionName", Convert.ToString(nowStage["mission_stage_name"]));

		//===========================
		//   ユニークターゲット
		string UniqueTargetString = Mission.MISSION_UNIQUE_TARGET[(long)round["mission_unique_target"]];

		// With a null parameter the UniqueTargetVar label is not written here; the check icon
		// below is still set.
		if (round["mission_unique_target_param"] != null)
		{
			// [赤][緑][青]ライド
			if ((long)round["mission_unique_target"] == 3)
			{
				string colorString = string.Empty;
				JsonManager.Create("DialogMessage.json", "message", null);

				string colorStringRed = JsonManager.GetDictionary("DIALOG_MSG_RED_LABEL")["jp"].ToString();
				string colorStringGreen = JsonManager.GetDictionary("DIALOG_MSG_GREEN_LABEL")["jp"].ToString();
				string colorStringBlue = JsonManager.GetDictionary("DIALOG_MSG_BLUE_LABEL")["jp"].ToString();

				// For target 3, parameter 0, 1 or 2 picks the red, green or blue label. Any other
				// value leaves the color empty before formatting.
				long setcolor = (long)round["mission_unique_target_param"];
				switch (setcolor)
				{
					case 0:
						colorString = colorStringRed;
						break;

					case 1:
						colorString = colorStringGreen;
						break;

					case 2:
						colorString = colorStringBlue;
						break;
				}
				// The colour word fills the {0} slot of the unique target format string.
				NGUIMisc.setLabel(DialogName + "/MissionNamePlate" + missionTypeName + "/UniqueTargetVar", string.Format(UniqueTargetString, colorString));
			}
			// ファイター指定
			else if ((long)round["mission_unique_target"] == 13)
			{
				// For target 13, the parameter is a fighter ID, looked up in the fighter master to
				// insert the fighter's name.
				List<object> mstFighters = NetworkTask<Fighter>.instance.getMstFighters() as List<object>;
				IDictionary result = Tools.Misc.recordSearch(mstFighters, "mst_fighter_id", (long)round["mission_unique_target_param"]);
				NGUIMisc.setLabel(DialogName + "/MissionNamePlate" + missionTypeName + "/UniqueTargetVar", string.Format(UniqueTargetString, (string)result["fighter_name"]));
			}
			//男女ライド
			else if ((long)round["mission_unique_target"] == 22)
			{

				var genderString = string.Empty;
				JsonManager.Create("DialogMessage.json", "message", null);

				var genderStringMale = JsonManager.GetDictionary("DIALOG_MSG_MALE_LABEL")["jp"].ToString();
				var genderStringFemale = JsonManager.GetDictionary("DIALOG_MSG_FEMALE_LABEL")["jp"].ToString();

				// For target 22, parameter 0 is male and 1 is female. Any other value inserts an
				// empty string.
				var setcolor = (long)round["mission_unique_target_param"];
				switch (setcolor)
				{
					case 0:
						genderString = genderStringMale;
						break;

					case 1:
						genderString = genderStringFemale;
						break;

				}
				NGUIMisc.setLabel(DialogName + "/MissionNamePlate" + missionTypeName + "/UniqueTargetVar", string.Format(UniqueTargetString, genderString));
			}
			else if ((long)round["mission_unique_target_param"] == 0)
			{
				// For other targets, a parameter of 0 shows the text without formatting. A nonzero
				// parameter is inserted as a number; for example, 5 fills {0} with "5".
				NGUIMisc.setLabel(DialogName + "/MissionNamePlate" + missionTypeName + "/UniqueTargetVar", UniqueTargetString);
			}
			else
			{
				NGUIMisc.setLabel(DialogName + "/MissionNamePlate" + missionTypeName + "/UniqueTargetVar", string.Format(UniqueTargetString, ((long)round["mission_unique_target_param"]).ToString()));
			}
		}

		// Convert.ToInt64 turns a null parameter into 0, so the target check still runs when there
		// is no parameter. The success icon is shown or hidden on every call.
		if (TargetManager.instance.checkTarget((long)round["mission_unique_target"], Convert.ToInt64(round["mission_unique_target_param"])))
			plate.transform.FindChild("Vicon/ViconTargetSuccess").gameObject.SetActive(true);
		else
			plate.transform.FindChild("Vicon/ViconTargetSuccess").gameObject.SetActive(false);

		//===========================
		NGUIMisc.setLabel(DialogName + "/MissionNamePlate" + missionTypeName + "/TargetScoreVar", Convert.ToString(round["mission_score_target"]) + " P");

		//===========================
		string msg01 = JsonManager.GetDictionary("DIALOG_MSG_" + DialogNameEn + "_MESSAGE_01")["jp"].ToString();
		// The two message lines use PAUSE or CONTINUE keys according to DialogNameEn.
		string msg02 = JsonManager.GetDictionary("DIALOG_MSG_" + DialogNameEn + "_MESSAGE_02")["jp"].ToString();

		NGUIMisc.setLabel(DialogName + "/Message" + DialogNameJa + "/Message01", msg01);
		NGUIMisc.setLabel(DialogName + "/Message" + DialogNameJa + "/Message02", msg02);

		//===========================
		DialogNameEn = "PAUSE";
		//   「獲得できるアイテム」
		string getItemString = JsonManager.GetDictionary("DIALOG_MSG_" + DialogNameEn + "_GET_ITEM")["jp"].ToString();
		// DialogNameEn was just reset to PAUSE, so the GetItem and GetEx texts come from the PAUSE
		// keys in both dialogs.
		NGUIMisc.setLabel(DialogName + "/GetItem", getItemString);

		//   「ゲームを終了すると○獲得できません」（EXスキル/ガチャチケ）
		string getSkillString = JsonManager.GetDictionary("DIALOG_MSG_" + DialogNameEn + "_GET_SKILL_EX")["jp"].ToString();
		NGUIMisc.setLabel(DialogName + "/GetEx", getSkillString);
	}

	//===========================
	//   ターゲットアイテム表示
	//   object_type
	//0が何もなしなので1以降を表示する。
	//===========================
	public void setGetItem(GameObject DialogFrame)
	{
		//-----------------------------------------
		//　レア度記憶
		//-----------------------------------------
		int[] rare = new int[5];

		//-----------------------------------------
		//　ドロップアイテムの種別ごとのプレハブ名記憶
		//-----------------------------------------
		string[] getItemIcon;

		// Only the round decides whether the event icon choice applies; the stage supplies the
		// icon prefix.
		Dictionary<string, object> nowStage = NetworkTask<Mission>.instance.getNowPlayMissionStage() as Dictionary<string, object>;
		Dictionary<string, object> round = NetworkTask<Mission>.instance.getNowPlayMissionRound() as Dictionary<string, object>;

		// ミッション毎のドロップアイテム専用アイコンが登録されているかどうかを判定し、
		// アイコンの切り替えを実施する

		if (round.ContainsKey("mst_mission_event_round_id"))
		{
			// Event rounds can replace the rarity icons. Each array is indexed by rarity 1 to 3,
			// and index 0 is an empty name.
			string dropIconPrefix = (string)nowStage["mission_drop_icon_prefix"];

			// イベントの特定の報酬種別が対象
			switch (dropIconPrefix)
			{
				// プレゼント
				case "Present":

					// Present and Noshi use one icon for all three rarities.
					getItemIcon = new string[]
					{
						string.Empty,
						"PresentBox",
						"PresentBox",
						"PresentBox"
					};
					break;

				// のし袋
				case "Noshi":

					getItemIcon = new string[]
					{
						string.Empty,
						"Noshi",
						"Noshi",
						"Noshi"
					};
					break;

				// 上記以外はデフォルトアイコン
				default:

					// Any other prefix uses the bronze, silver and gold icons, the same set used
					// outside events.
					getItemIcon = new string[]
					{
						string.Empty,
						"SpiritBronze",
						"SpiritSilver",
						"SpiritGold"
					};
					break;
			}
		}
		else
		{
			getItemIcon = new string[]
			{
				string.Empty,
				"SpiritBronze",
				"SpiritSilver",
				"SpiritGold"
			};
		}

		//-----------------------------------------
		//　今回の戦闘で取得できる報酬アイテムのデータ取得。
		//-----------------------------------------
		List<object> getItems = new List<object>();
		// The starting empty list is replaced at once; the null check below handles a result that
		// is not a List<object>.
		getItems = NetworkTask<Mission>.instance.getMstMissionDropItems() as List<object>;

		//-----------------------------------------
		//　ドロップアイテムがあれば格納しておく
		//-----------------------------------------
		if (getItems != null)
		{
			// i counts only items whose object_type is not 0, so rare holds their rarities packed
			// in order. rare has five entries.
			int i = 0;
			foreach (object item in getItems)
			{
				Dictionary<string, object> getItem = item as Dictionary<string, object>;
				if (getItem != null)
				{
					if (Convert.ToInt64(getItem["object_type"]) != 0)
					{
						// Rarity is stored as an index into getItemIcon, so it is expected to be 1
						// to 3.
						rare[i] = Convert.ToInt32(getItem["rarelity"]);
						i++;
					}
				}
			}
		}
		//描画座標のGameObject取得
		GameObject getItemPos = GameObject.Find("UIRoot/RootScore/PositionControl/TopGauge/GetItemPos");

		//取得した座標の有効なスポーン出来る場所独自に記憶
		int count = 0;
		// The number of dialog slots shown equals the number of active spawn points under
		// GetItemPos on the score gauge, not the number of drop items.
		for (int i = 0; i < getItemPos.transform.childCount; i++)
		{
			Transform trPosition = getItemPos.transform.GetChild(i);
			// activeInHierarchy also counts a point as inactive when one of its parents is
			// inactive.
			if (trPosition.gameObject.activeInHierarchy)
			{
				count++;
			}
		}
		//-----------------------------------------
		//　出現していないアイテムを消す
		//-----------------------------------------
		GameObject dropItems = DialogFrame.transform.FindChild("GetItem").gameObject;
		// Hides every descendant of GetItem, both the slots and their rarity icons, before the
		// chosen ones are turned back on.
		foreach (GameObject obj in ViewCommon.getChildren(dropItems, true))
		{
			obj.SetActive(false);
		}
		// Slot i shows the icon for rare[i]; for example, rare[0] = 2 with the default set turns
		// on SpiritSilver in the first slot.
		for (int i = 0; i < count; i++)
		{
			//-----------------------------------------
			//　アイテムの場所を取得してダイアログ上に展開
			//-----------------------------------------
			Transform getItemInfo = dropItems.transform.GetChild(i);
			getItemInfo.gameObject.SetActive(true);

			//-----------------------------------------
			//　レアリティの数字でオブジェクトを表示する。
			//-----------------------------------------
			Transform rareIcon = getItemInfo.FindChild(getItemIcon[rare[i]]);
			rareIcon.gameObject.SetActive(true);
		}
	}

	//===========================
	//   ガードスキル解放
	//===========================
	public void setGetSkillEx(GameObject DialogFrame)
	{
		// A deck slot gets an icon only when both the local flag and the server's twinkle value
		// equal 1 at the same index.
		List<long> flag = PuzzleSceneManager.instance.mTwinkleFlag;
		IList serverTwinkles = NetworkTask<Mission>.instance.getServerTwinkles();

		//-------------------------------
		//　デッキに編成しているスキルの枚数を取得しておく。
		//-------------------------------
		int deckCardNums = GetDeckCardNums();
		// slotIndex advances only for skills that match, so icons fill the GetEx slots from the
		// first one.
		int slotIndex = 0;
		// The icon prefab is loaded on the first match and reused for later matches in the same
		// call.
		UnityEngine.Object skillIconLoadFile = null;

		for (int i = 0; i < deckCardNums; i++)
		{
			// Both lists are indexed by deck position up to the count from GetDeckCardNums, so
			// each must have at least that many entries.
			if (flag[i] == 1 && (long)serverTwinkles[i] == 1)
			{
				Dictionary<string, object> fighter = new Dictionary<string, object>();
				Dictionary<string, object> fighter2 = new Dictionary<string, object>();

				// マスク処理済みのカード情報から引く
				Dictionary<string, object> maskedCard = NetworkTask<Mission>.instance.getMaskedCard((int)(i + 1)) as Dictionary<string, object>;
				List<object> mstCards = NetworkTask<Card>.instance.getMstCards() as List<object>;
				List<object> mstFighters = NetworkTask<Fighter>.instance.getMstFighters() as List<object>;
				// The masked card gives the card master record, and that record's
				// mst_equip_fighter_id gives the fighter master record.
				fighter = Tools.Misc.recordSearch(mstCards, "mst_card_id", Convert.ToInt64(maskedCard["mst_card_id"])) as Dictionary<string, object>;
				fighter2 = Tools.Misc.recordSearch(mstFighters, "mst_fighter_id", Convert.ToInt64(fighter["mst_equip_fighter_id"])) as Dictionary<string, object>;

				// The skill asset name is Isk, then the fighter file name, an underscore and the
				// card file name; it is used for the material and the picture below.
				String skillmasterName = "Isk" + Convert.ToString(fighter2["fighter_file_name"]) + "_" + Convert.ToString(fighter["card_file_name"]);
				//-------------------------------
				//スキルアイコンの発生場所を取得して移動
				//-------------------------------
				GameObject SkillTable = DialogFrame.transform.FindChild("GetEx").gameObject;
				// slotIndex is the next free slot under GetEx, so the matching skills fill the
				// slots in order, whatever their deck positions.
				Transform trPosition = SkillTable.transform.GetChild(slotIndex);
		
				//-------------------------------
				//スキルのアイコンを発生させて描画
				//-------------------------------
				if(skillIconLoadFile==null)
				{ 	
					skillIconLoadFile = Resources.Load("CharacterScene/SkillIcon");//.load 要注意
				}
				
				GameObject SkillIconObj = (GameObject)Instantiate(skillIconLoadFile); 
				
				GameObject SkillPicObj = SkillIconObj.transform.FindChild("SkillPic").gameObject;
				// Parenting under the slot first lets the local position and scale reset place the
				// icon exactly on the slot.
				SkillIconObj.transform.parent = trPosition;
				SkillIconObj.transform.localPosition = new Vector3(0, 0, 0);
				SkillIconObj.transform.localScale = new Vector3(1, 1, 1);
				//UIのDepth値を全て変更する。
				//これをしないとスキルアイコンが裏に潜ってしまう。
				//文頭のforeachは直下のオブジェクトをすべて取得するどうかのフラグ
				foreach (GameObject obj in ViewCommon.getChildren(SkillIconObj, true))
				{
					// Every descendant must have a UIWidget, because its depth is read and raised
					// by 30 with no null check.
					obj.GetComponent<UIWidget>().depth = obj.GetComponent<UIWidget>().depth + 30;
				}
				//-----------------------------------
				// スキルアイコンにパラメータを付与する
				//-----------------------------------
				SkillPrefabInfo info = new SkillPrefabInfo(
						Convert.ToString(fighter2["fighter_name"]),
						Convert.ToInt64(fighter["mst_card_id"]),
						Convert.ToInt64(maskedCard["card_grade"]),
						Convert.ToInt64(maskedCard["card_level"]),
						Convert.ToInt64(maskedCard["card_cost"]),
						Convert.ToInt64(maskedCard["card_attack"]),
						Convert.ToInt64(fighter["card_rarelity"]),
						Convert.ToInt64(fighter["card_attribute_main"]),
						string.Empty,
						Convert.ToInt64(maskedCard["is_twinkle"]),
						Convert.ToInt64(maskedCard["is_protected"]),
						skillmasterName,
						0		// fighter id (BadgeID用)
					);
				// Applies the card's grade, level, cost, attack, rarity and attribute to the
				// icon's materials.
				ViewCommon.SetCardMaterialParam(
						info,
						SkillIconObj);

				SkillPicObj.SetActive(true);
				// 共通パスを使用する
				ViewCommonMono.instance.SetSkillAssetPath(SkillPicObj, skillmasterName, "skillCardPath", mSceneResources);
				
				// Tracked so that pause OK, the confirmation dialogs and a successful continue
				// destroy these icons.
				mNowObjects.Add(SkillIconObj);
				slotIndex++;
			}
		}
	}

	/// <summary>
	/// 勝利判定じだけ
	/// レアスキル・レアアイテムの外部表示
	/// </summary>
	/// <param name="dialogFrame">Dialog frame.</param>
	/// <param name="this_round">This_round.</param>
	private void SetDropSkillInfo(GameObject dialogFrame, IDictionary this_round)
	{
		//=====================================
		// 表示一旦リセット
		//=====================================
		GameObject dropItemValue = dialogFrame.transform.FindChild("AvailableItem").gameObject;

		// トータルゲージに表示するドロップアイテムは最大5枠
		for (int i = 0; i < DROP_ITEM_VIEW_MAX; i++)
		{
			//-----------------------------------------
			// フレームのドロップアイテムを非表示
			//-----------------------------------------
			dropItemValue.transform.FindChild("SkillIcon" + (i + 1).ToString("00")).gameObject.SetActive(false);
		}

        //=====================================
        // Jsonからドロップアイテム項目情報取得
        //=====================================
        JsonManager.Create("DialogMessage.json", "message", null);
		//-----------------------------------------
        // 調査タイトル
		//-----------------------------------------
        dialogFrame.transform.FindChild("AvailableItem").GetComponent<UILabel>().text = JsonManager.GetDictionary("DIALOG_MSG_DROP_ITEM")["jp"].ToString();

        //=====================================
        // Masterから情報取得
        //=====================================
        IList mstMissDropAll = NetworkTask<Mission>.instance.getMstMissionDropItemsAll();

        // 現在の周回回数に対応したドロップ報酬グループidを取得
        long dropGroupId = (long)this_round ["mst_around_mission_drop_item_group_id"];

        // 現在の周回回数に対応したドロップ報酬グループidが一致する項目を抽出
        IList mstMissDrop = Tools.Misc.recordSearches(mstMissDropAll, "mst_mission_drop_item_group_id", dropGroupId);

        // Item and card masters are fetched once and searched for each drop entry.
        IList mstItems = NetworkTask<Item>.instance.getMstItems();
        IList mstCards = NetworkTask<Card>.instance.getMstCards();

        // max_count is both the index of the next SkillIcon slot and the number of slots filled so
        // far.
        int max_count = 0;
        foreach (IDictionary info in mstMissDrop)
        {
            // Stops after five shown entries; entries past that are not shown.
            if (max_count >= DROP_ITEM_VIEW_MAX ) break;

            string itemAssetName = string.Empty;
		    string itemAssetPath = string.Empty;

            // object_type is cast to long, so the drop data must store it as a long.
            switch ((long)info["object_type"])
            {
            // Type 0 entries are skipped with continue, so they use up no slot.
            case 0:
                continue;

            // アイテム
            case 1:
                IDictionary rec_item = Tools.Misc.recordSearch(mstItems, "mst_item_id", (long)info["object_id"]);
                // Only items of genre 100 get an icon name and path. Other items, and SP entries
                // (type 2), still take a slot with an empty asset name.
                if ((long)rec_item["item_genre"] == 100)
                {
                    itemAssetName  = (string)rec_item ["item_file_name"];
                    itemAssetPath  = "itemIconPath";
                }
                break;

            // SP
            case 2:
                break;

            // 武器
            case 3:
                IDictionary rec_card = Tools.Misc.recordSearch(mstCards, "mst_card_id", (long)info["object_id"]);
                // The prefab name comes from the card record, and card_type 1 uses the skill icon
                // path while types 2 to 4 use the item icon path.
                itemAssetName = ViewCommon.getCardPrefabName(rec_card);

                switch ((long)rec_card["card_type"])
                {
                case 1:
                    // スキル
                    itemAssetPath = "skillIconPath";
                    break;

                case 2:
                    // サポート
                    itemAssetPath = "itemIconPath";
                    break;

                case 3:
                    // 回復
                    itemAssetPath = "itemIconPath";
                    break;

                case 4:
                    // アタック
                    itemAssetPath = "itemIconPath";
                    break;
                }

                // スキルカードのアセット読み込み（小）
                SkillPrefabInfo info2 = new SkillPrefabInfo(
                        "BgR",
                        Convert.ToInt64(rec_card["mst_card_id"]),
                        0,
                        1,
                        0,
                        0,
                        Convert.ToInt64(rec_card["card_rarelity"]),
                        Convert.ToInt64(rec_card["card_attribute_main"]),
                        string.Empty,
                        0,
                        0,
                        string.Empty,
                        0        // fighter id (BadgeID用)
                    );
                // Card entries also get their rarity and attribute materials on the slot; item and
                // SP entries skip this.
                ViewCommon.SetCardMaterialParam(
                        info2,
                        dialogFrame.transform.FindChild("AvailableItem/SkillIcon" + (max_count + 1).ToString("00")).gameObject);
                break;
            }

            // The "00" format turns max_count 0 into SkillIcon01, matching the names hidden in the
            // reset loop.
            dialogFrame.transform.FindChild("AvailableItem/SkillIcon" + (max_count + 1).ToString("00")).gameObject.SetActive(true);
            // The asset path is set even when the name is empty, as it is for SP entries and items
            // not of genre 100.
            ViewCommonMono.instance.SetSkillAssetPath(dialogFrame.transform.FindChild("AvailableItem/SkillIcon" + (max_count + 1).ToString("00") + "/SkillPic").gameObject
                    , itemAssetName
                    , itemAssetPath
                    , mSceneResources);

            // Counting happens only after a slot is filled, so skipped type 0 entries leave no
            // gaps.
            max_count++;
        }
    }
	//=====================================
	// ドロップアイテムの取得可能個数の計算をして、返す
	// 
	// 戻り値：showItemNum　ドロップアイテムの取得可能個数
	//=====================================
	private int CalcLotsDropItem()
	{
		long maxEnmHp = BattleManager.instance.getMaxEnemyHp();
		long nowEnmHp = BattleManager.instance.getEnemyHp();

		// The enemy's remaining HP as a percentage of its maximum.
		float enmPer = ((float)nowEnmHp / (float)maxEnmHp) * 100.0f;

		int showItemNum = 0;

		// The thresholds add up: at or below 70 % gives 1, at or below 30 % gives 3, and at 0 % or
		// less gives 5. For example, 50 % gives 1 and 20 % gives 3.
		if (enmPer <= 70.0f)
		{
			showItemNum++;
		}
		if (enmPer <= 30.0f)
		{
			showItemNum += 2;
		}
		if (enmPer <= 0.0f)
		{
			showItemNum += 2;
		}

		return showItemNum;
	}

	//-----------------------------------------
	//　現在データに格納しているデッキの枚数を取得します。
	//-----------------------------------------
	private int GetDeckCardNums()
	{
		// Counts deck entries that have a card and whose deck_id equals the deck index in
		// SceneResources; mSceneResources must already be set.
		List<object> decks = NetworkTask<Deck>.instance.getDecks() as List<object>;
		long deckId = mSceneResources.mDeckIndex;
		int ret = 0;
		if (decks != null)
		{
			foreach (object deck in decks)
			{
				Dictionary<string, object> info = deck as Dictionary<string, object>;
				// Entries with a null card_id are empty slots and are not counted.
				if (info["card_id"] != null)
				{
					if ((long)info["deck_id"] == deckId)
					{
						ret++;
					}
				}
			}
		}
		// Returns 0 when no deck list is available.
		return ret;
	}
	//-----------------------------------------
	//　ミッションの名称を取得する
	//-----------------------------------------
	private string GetMissionTypeName()
	{
		// The returned word completes the MissionNamePlate child name used in label paths: Story,
		// Event or Limited.
		string name = string.Empty;
		switch (mMissionType)
		{
			case MissionType.STORY:
				name = "Story";
				break;
			case MissionType.EVENT:
				Dictionary<string, object> nowStage = NetworkTask<Mission>.instance.getNowPlayMissionStage() as Dictionary<string, object>;
				// Uses the same limited-event test as CommonSetLabel, so the name and the plate
				// shown agree.
				if (nowStage["mission_type"] != null && (long)nowStage["mission_type"] == 2)
				{
					name = "Limited";
				}
				else
				{
					name = "Event";
				}
				break;
			// Unreachable for the two defined values; any other value would return an empty name.
			default:
				break;
		}
		return name;
	}

	//=====================================
	// ポーズダイアログのOKボタンが押された時の処理
	//=====================================
	public void onReleasePauseDialogButtonOk()
	{
		// Resuming clears mPause so OnPause works again and sets the timescale back to 1.
		mPause = false;
		Time.timeScale = 1f;
		GameObject maskObject = GameObject.Find("UIRoot/MaskCollider");
		// Looks up the mask without a null check, unlike OnPause.
		maskObject.collider2D.enabled = false;

		GameObject DialogPanel = GameObject.Find("DialogPanel");
		GameObject dialogFrame;
		//■アリーナでのポーズ
		if (mArena)
		{
			dialogFrame = DialogPanel.transform.FindChild("ArenaPauseDialog").gameObject;
		}
		else
		{
			dialogFrame = DialogPanel.transform.FindChild("PauseDialog").gameObject;
		}
		dialogFrame.SetActive(false);
		AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
		// Destroys icons spawned while the dialog was open. The list itself is not cleared here;
		// the next dialog setup replaces it.
		foreach (GameObject go in mNowObjects)
		{
			Destroy(go);
		}
	}

	//=====================================
	// ポーズダイアログのキャンセルが押された時の処理
	//=====================================
	public void onReleasePauseDialogButtonCancel()
	{
		GameObject DialogPanel = GameObject.Find("DialogPanel");

		GameObject dialogFrame = null;

		//■通常時ゲーム終了最終確認
		if (mArena == false)
		{
			// Outside the arena, cancel asks for confirmation in ContinueConfirmDialog.
			dialogFrame = DialogPanel.transform.FindChild("PauseDialog").gameObject;
			ReconfirmationDialog(dialogFrame);
		}
		//アリーナ時ゲーム終了最終確認
		else if (mArena == true)
		{
			// In the arena, the confirmation reuses DialogOnOkCancelDialog with arena labels.
			dialogFrame = DialogPanel.transform.FindChild("ArenaPauseDialog").gameObject;
			ArenaReconfirmationDialog(dialogFrame);
		}

	}

	//---------------------------------------
	// ゲーム終了の最終確認ダイアログを表示する
	//---------------------------------------
	public void ReconfirmationDialog(GameObject DialogFrame)
	{
		// The shared confirmation dialog, used both from pause and from the continue dialog.
		GameObject dialogFrame = mDialogPanel.transform.FindChild("ContinueConfirmDialog").gameObject;

		GameObject ButtonCancel = dialogFrame.transform.FindChild("ButtonCancel").gameObject;

		//ゲームを続けるダイアログの時はOKボタンなので、オブジェクト名を合わせる（条件分岐を下したくないため）
		if (dialogFrame.transform.FindChild("PauseDialog") != null)
		{
			dialogFrame.transform.FindChild("PauseDialog").name = "ButtonOk";
		}
		if (dialogFrame.transform.FindChild("ContinueDialog") != null)
		{
			dialogFrame.transform.FindChild("ContinueDialog").name = "ButtonOk";
		}

		// The plates are hidden here, and one is shown again below according to mMissionType.
		GameObject ButtonOk = dialogFrame.transform.FindChild("ButtonOk").gameObject;
		GameObject cloneMissionNamePlateEvent = dialogFrame.transform.FindChild("MissionNamePlateEvent").gameObject;
		GameObject cloneMissionNamePlateStory = dialogFrame.transform.FindChild("MissionNamePlateStory").gameObject;
		GameObject cloneMissionNamePlateLimited = dialogFrame.transform.FindChild("MissionNamePlateLimited").gameObject;

		cloneMissionNamePlateEvent.SetActive(false);
		cloneMissionNamePlateStory.SetActive(false);
		cloneMissionNamePlateLimited.SetActive(false);

		// The source dialog is hidden before the confirmation is shown, so only one dialog is
		// visible.
		DialogFrame.SetActive(false);

		dialogFrame.SetActive(true);

		UIButton uiButtonOk = ButtonOk.GetComponent<UIButton>();

		// Renaming the button after the source dialog lets onReleaseContinueConfirmDialogButtonOk
		// read UIButton.current.name to know which dialog to reopen.
		uiButtonOk.name = DialogFrame.name;
		// The OK handler removes itself after it runs, so each call here adds it again.
		EventDelegate.Add(uiButtonOk.onClick, onReleaseContinueConfirmDialogButtonOk);

		UIButton uiButtonCancel = ButtonCancel.GetComponent<UIButton>();

		EventDelegate.Add(uiButtonCancel.onClick, onReleaseContinueConfirmDialogButtonCancel);

		//-----------------------------------------
		// ダイアログタイトル
		//-----------------------------------------
		JsonManager.Create("DialogMessage.json", "message", null);

		string dialogHeaderString;
		// The title uses the pause title for PauseDialog and the continue title otherwise.
		if (DialogFrame.name == "PauseDialog")
		{
			dialogHeaderString = JsonManager.GetDictionary("DIALOG_MSG_PAUSE_TITLE")["jp"].ToString();
		}
		else
		{
			dialogHeaderString = JsonManager.GetDictionary("DIALOG_MSG_CONTINUE_TITLE")["jp"].ToString();
		}
		NGUIMisc.setLabel("ContinueConfirmDialog/CommonWindow/TiltleBg/HeaderText", dialogHeaderString);

		Dictionary<string, object> nowStage = NetworkTask<Mission>.instance.getNowPlayMissionStage() as Dictionary<string, object>;

		Dictionary<string, object> round = NetworkTask<Mission>.instance.getNowPlayMissionRound() as Dictionary<string, object>;

		string missionTypeName = GetMissionTypeName();

		// mMissionType was last set by CommonSetLabel when the source dialog was filled.
		switch (mMissionType)
		{
			case MissionType.STORY:
				cloneMissionNamePlateStory.SetActive(true);
				NGUIMisc.setLabel("ContinueConfirmDialog/MissionNamePlateStory/RoundVar", (long)round["mission_round_number"]);
				break;

			case MissionType.EVENT:
				string plateName = string.Empty;
				if (nowStage["mission_type"] != null && (long)nowStage["mission_type"] == 2)
				{
					cloneMissionNamePlateLimited.SetActive(true);
					plateName = "MissionNamePlateLimited";
				}
				else
				{
					cloneMissionNamePlateEvent.SetActive(true);
					plateName = "MissionNamePlateEvent";
				}
				NGUIMisc.setLabel("ContinueConfirmDialog/" + plateName + "/RoundName", (string)round["mission_round_name"]);
				break;

			default:
				break;
		}

		NGUIMisc.setLabel("ContinueConfirmDialog/MissionNamePlate" + missionTypeName + "/MissionName", Convert.ToString(nowStage["mission_stage_name"]));

		// Both the pause and continue confirmations show the same third pause message.
		string msg = JsonManager.GetDictionary("DIALOG_MSG_PAUSE_MESSAGE_03")["jp"].ToString();
		NGUIMisc.setLabel("ContinueConfirmDialog/Message", msg);

		//=====================================
		// コンティニュー用確認ダイアログを表示するタイミングのSE
		//=====================================
		AudioToolkitRequest.PlaySE("CALLERO_SE_0002");

		// Destroys icons spawned into the source dialog, since that dialog is now hidden.
		foreach (GameObject go in mNowObjects)
		{
			Destroy(go);
		}
	}

	//---------------------------------------
	// ロビーの時のポーズダイアログ時の「OK」ボタンを押された時
	//---------------------------------------
	public void onReleaseContinueConfirmDialogButtonOk()
	{
		AudioToolkitRequest.PlaySE("CALLERO_SE_0001");

		GameObject DialogPanel = GameObject.Find("DialogPanel");

		GameObject dialogFrame = DialogPanel.transform.FindChild("ContinueConfirmDialog").gameObject;

		dialogFrame.SetActive(false);

		// The button name was set to PauseDialog or ContinueDialog by ReconfirmationDialog, so
		// going back refills and reopens that dialog.
		if (UIButton.current.name == "PauseDialog")
		{
			setPauseDialog();
		}
		else
		{
			setContinueDialog();
		}

		// Resets the name so the next ReconfirmationDialog can find ButtonOk again.
		UIButton.current.name = "ButtonOk";

		// Removing this handler stops a later ReconfirmationDialog from calling it a second time
		// on one press.
		EventDelegate.Remove(UIButton.current.onClick, onReleaseContinueConfirmDialogButtonOk);
	}

	//---------------------------------------
	// ロビーの時のポーズダイアログ時の「続ける」ボタンを押された時
	//---------------------------------------
	public void onReleaseContinueConfirmDialogButtonCancel()
	{
		if (mButtonPush)
		{
			return;
		}
		// This handler ends the mission, so the shared guard blocks a second scene change.
		mButtonPush = true;

		//-----------------------------------
		// 時間の停止を解除する
		//-----------------------------------
		Time.timeScale = 1f;

		GameObject go = GameObject.Find("SceneResources");
		if (go != null)
		{
			AudioToolkitRequest.PlaySE("CALLERO_SE_0001");

			AudioToolkitRequest.PlaySE("MV_00_003");


			//ポーズ中だったらポーズの表示オブジェクト消去
			if (mPause)
			{
				// When reached from pause, the confirmation is hidden and missionEnd releases the
				// mission before leaving for battle select.
				GameObject DialogPanel = GameObject.Find("DialogPanel");
				GameObject dialogFrame = DialogPanel.transform.FindChild("ContinueConfirmDialog").gameObject;
				if (dialogFrame.activeSelf)
				{
					dialogFrame.SetActive(false);
				}
				// Started on SceneResources' object; the coroutine runs on this component.
				StartCoroutine(missionEnd(go));
			}
			else
			{
				Dictionary<string, object> nowStage = NetworkTask<Mission>.instance.getNowPlayMissionStage() as Dictionary<string, object>;

				// When not paused (after a loss or from the hint dialog), the scene changes at
				// once: arena event stages go to Arena and all others go to BattleSelect.
				if (nowStage.ContainsKey("mst_mission_event_stage_id") )//アリーナの場合
				{
					if ((long)nowStage["mission_is_arena"] == 1)
					{
						ReturnArenaHome(go);
					}
					else
					{
						ReturnButtleSelect(go);
					}
				}
				else
				{
					ReturnButtleSelect(go);
				}
			}
		}
	}

	//---------------------------------------
	// アリーナの時のポーズダイアログ時の最終確認の「中止」ボタンを押された時
	//---------------------------------------
	public void ArenaReconfirmationDialog(GameObject DialogFrame)
	{
		// Builds the arena confirmation inside DialogOnOkCancelDialog, the same object
		// SetHintDialog uses.
		AudioToolkitRequest.PlaySE("CALLERO_SE_0002");

		// Uses the panel cached in Start, like ReconfirmationDialog.
		GameObject dialogFrame = mDialogPanel.transform.FindChild("DialogOnOkCancelDialog").gameObject;

		GameObject ButtonOk = dialogFrame.transform.FindChild("ButtonOk").gameObject;

		GameObject ButtonCancel = dialogFrame.transform.FindChild("ButtonCancel").gameObject;

		DialogFrame.SetActive(false);

		dialogFrame.SetActive(true);

		JsonManager.Create("DialogMessage.json", "message", null);

		//　「ゲーム終了」
		string ButtonLabel1 = JsonManager.GetDictionary("DIALOG_MSG_CONTINUE_LABEL")["jp"].ToString();

		//　「ゲームを続ける」
		string ButtonLabel2 = JsonManager.GetDictionary("DIALOG_MSG_GIVE_UP_LABEL")["jp"].ToString();

		// The OK label gets the text from DIALOG_MSG_CONTINUE_LABEL, and the cancel label below
		// gets DIALOG_MSG_GIVE_UP_LABEL.
		ButtonOk.transform.FindChild("Label").GetComponent<UILabel>().text = ButtonLabel1;

		UIButton uiButtonOk = ButtonOk.GetComponent<UIButton>();

		// As in ReconfirmationDialog, the OK button takes the source dialog's name; here that is
		// always ArenaPauseDialog.
		uiButtonOk.name = DialogFrame.name;

		EventDelegate.Add(uiButtonOk.onClick, onReleaseArenaContinueConfirmDialogButtonOk);

		// Cancel ends the arena match through missionEndArena.
		ButtonCancel.transform.FindChild("Label").GetComponent<UILabel>().text = ButtonLabel2;

		UIButton uiButtonCancel = ButtonCancel.GetComponent<UIButton>();

		EventDelegate.Add(uiButtonCancel.onClick, onReleaseArenaContinueConfirmDialogButtonCancel);

		JsonManager.Create("DialogMessage.json", "message", null);

		//-----------------------------------------
		//   ダイアログタイトル
		string dialogHeaderString = JsonManager.GetDictionary("DIALOG_MSG_PAUSE_TITLE")["jp"].ToString();

		//　「中止するとポイントは獲得できません」
		string dialogMessage = JsonManager.GetDictionary("DIALOG_MSG_PAUSE_MESSAGE_03")["jp"].ToString();

		UILabel Label = dialogFrame.transform.FindChild("CommonWindow/TiltleBg/HeaderText").GetComponent<UILabel>();
		Label.text = dialogHeaderString;
		UILabel Message = dialogFrame.transform.FindChild("CommonWindow/TiltleBg/Message").GetComponent<UILabel>();
		Message.text = dialogMessage;

		// Destroys icons from the previous dialog; the arena pause dialog spawns none itself.
		foreach (GameObject go in mNowObjects)
		{
			Destroy(go);
		}
	}

	//---------------------------------------
	// アリーナの時のポーズダイアログ時の最終確認の「ゲーム終了」ボタンを押された時
	//---------------------------------------
	public void onReleaseArenaContinueConfirmDialogButtonOk()
	{
		AudioToolkitRequest.PlaySE("CALLERO_SE_0001");

		GameObject DialogPanel = GameObject.Find("DialogPanel");

		GameObject dialogFrame = DialogPanel.transform.FindChild("DialogOnOkCancelDialog").gameObject;

		dialogFrame.SetActive(false);

		// Going back refills and reshows the arena pause dialog and wires its OK and cancel
		// buttons again.
		setPauseDialog();

		// Restores ButtonOk as the name, matching the rename in ArenaReconfirmationDialog.
		UIButton.current.name = "ButtonOk";

		// The handler removes itself so the next ArenaReconfirmationDialog adds it exactly once.
		EventDelegate.Remove(UIButton.current.onClick, onReleaseArenaContinueConfirmDialogButtonOk);
	}

	//---------------------------------------
	// アリーナの時のポーズダイアログ時の最終確認の「続ける」ボタンを押された時
	//---------------------------------------
	public void onReleaseArenaContinueConfirmDialogButtonCancel()
	{
		if (mButtonPush)
		{
			return;
		}
		// Shares the transition guard, so a second press does not start a second missionEndArena.
		mButtonPush = true;

		//-----------------------------------
		// 時間の停止を解除する
		//-----------------------------------
		Time.timeScale = 1f;

		GameObject go = GameObject.Find("SceneResources");
		if (go != null)
		{
			AudioToolkitRequest.PlaySE("CALLERO_SE_0001");

			AudioToolkitRequest.PlaySE("MV_00_003");
			GameObject DialogPanel = GameObject.Find("DialogPanel");
			GameObject dialogFrame = DialogPanel.transform.FindChild("DialogOnOkCancelDialog").gameObject;
			if (dialogFrame.activeSelf)
			{
				dialogFrame.SetActive(false);
			}
			// Ends the match and then goes to the arena home, even though mPause is still true.
			StartCoroutine(missionEndArena(go));
		}
	}

	// アセット開放して ロビー or ミッション選択　画面へ遷移する
	private IEnumerator missionEnd(GameObject go)
	{
		// The timescale was set to 1 before this was started, so the 0.4 s wait runs in real time
		// before the mission is released.
		yield return new WaitForSeconds(0.4f);
		// Waits for PuzzleSceneManager.missionEnd to finish before the scene changes.
		yield return StartCoroutine(PuzzleSceneManager.instance.missionEnd());

		// ReturnButtleSelect needs the SceneResources object passed in by the caller.
		ReturnButtleSelect(go);
	}

	// マッチリソース開放してアリーナロビー画面へ遷移する
	private IEnumerator missionEndArena(GameObject go)
	{
		// Same timing as missionEnd, but ends at the arena home.
		yield return new WaitForSeconds(0.4f);
		yield return StartCoroutine(PuzzleSceneManager.instance.missionEnd());
		ReturnArenaHome(go);
	}

	// ロビー画面へ遷移する
	private void ReturnButtleSelect(GameObject go)
	{
		// BattleSelect and Arena both loop background music MM_002, started right after the scene
		// change request.
		SceneResources resources = go.GetComponent(typeof(SceneResources)) as SceneResources;
		resources.ChangeScene("BattleSelect");
		AudioToolkitRequest.PlayBGM("MM_002", true);
	}

	// アリーナロビー画面へ遷移する
	private void ReturnArenaHome(GameObject go)
	{
		SceneResources resources = go.GetComponent(typeof(SceneResources)) as SceneResources;
		resources.ChangeScene("Arena");
		AudioToolkitRequest.PlayBGM("MM_002", true);
	}

	// 指定の画面へ遷移する
	private void ReturnToDesignation(GameObject go,string scene,string bgm)
	{
		// Used by CommonButtonLead, so the gacha and character links can set any scene and music.
		SceneResources resources = go.GetComponent(typeof(SceneResources)) as SceneResources;
		resources.ChangeScene(scene);
		AudioToolkitRequest.PlayBGM(bgm, true);
	}

	//=====================================
	// ポーズダイアログの左ボタンの処理
	//=====================================
	public void OnLeftButtonButton()
	{
		// Resumes play for PuzzleSceneManager's dialog: the timescale goes back to 1, the mask is
		// turned off, and the dialog is hidden.
		Time.timeScale = 1f;
		GameObject maskObject = GameObject.Find("UIRoot/MaskCollider");
		maskObject.collider2D.enabled = false;

		// mPause is not cleared here.
		PuzzleSceneManager.instance.mDialogObject.SetActive(false);
		AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
	}

	//=====================================
	// ポーズダイアログの中央ボタン の処理
	//=====================================
	public void OnCenterButton()
	{
		Time.timeScale = 1f;
		GameObject go = GameObject.Find("SceneResources");
		if (go != null)
		{
			SceneResources resources = go.GetComponent(typeof(SceneResources)) as SceneResources;
			// Reloads the Puzzle scene to restart the battle, after restoring the timescale so the
			// new scene is not paused.
			resources.ChangeScene("Puzzle");
			AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
		}
	}

	//=====================================
	// ポーズダイアログの右ボタンの処理
	//=====================================
	public void OnRightButton()
	{
		Time.timeScale = 1f;
		GameObject go = GameObject.Find("SceneResources");
		if (go != null)
		{
			SceneResources resources = go.GetComponent(typeof(SceneResources)) as SceneResources;
			// Goes to TopMenu and starts looping MM_002.
			resources.ChangeScene("TopMenu");
			AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
			AudioToolkitRequest.PlayBGM("MM_002", true);
		}
	}

	//===========================================
	// 若干画面を振るエフェクト
	//===========================================
	public IEnumerator CameraShake(string status)
	{
		// skill moves the UI camera; any other status shakes the character root.
		if (status == "skill")
		{
			GameObject CameraObject = GameObject.Find("UIRoot/Camera");

			// The camera moves down and up by 0.03 twice, 0.05 s each step, so the whole shake
			// takes 0.2 s of scaled time.
			CameraObject.transform.position -= new Vector3(0, 0.03f, 0);

			yield return new WaitForSeconds(0.05f);
			CameraObject.transform.position += new Vector3(0, 0.03f, 0);

			yield return new WaitForSeconds(0.05f);
			CameraObject.transform.position -= new Vector3(0, 0.03f, 0);

			yield return new WaitForSeconds(0.05f);
			CameraObject.transform.position += new Vector3(0, 0.03f, 0);

			yield return new WaitForSeconds(0.05f);

			// Ends by placing the camera at the world origin, not at its starting position.
			CameraObject.transform.position = new Vector3(0, 0f, 0);
		}
		else
		{
			GameObject CharaObject = GameObject.Find("UIRoot/RootCharacter/PositionControl");

			// Five steps of 0.01 with the sign flipping each step: +, -, +, -, +, so the net
			// offset before the reset is +0.01.
			int ShakeCount = 5;

			float ShakePos_y = 0.01f;

			while (ShakeCount > 0)
			{
				CharaObject.transform.position += new Vector3(0, ShakePos_y, 0);

				yield return new WaitForSeconds(0.05f);

				// Flipping the sign makes each step cancel the last one.
				ShakePos_y *= -1;

				ShakeCount--;
			}

			// Snaps the root to the player base position from PuzzleSceneManager, which removes
			// any leftover offset.
			CharaObject.transform.localPosition = PuzzleSceneManager.instance.mPlayerBasePos;
		}
	}

	//===========================================
	// 若干画面を震わせるエフェクト拡大処理
	//===========================================
	public IEnumerator CameraZoom()
	{
		GameObject CameraObject = GameObject.Find("UIRoot/Camera");
		Camera Camrera = CameraObject.GetComponent(typeof(Camera)) as Camera;

		// The original size is saved so the zoom can be undone at the end.
		float originSize = Camrera.orthographicSize;

		// The size steps 0.9, 0.7, 0.7, 0.5, 0.5 and then returns to the original size, over 0.3 s
		// of scaled time.
		Camrera.orthographicSize = 0.9f;

		yield return new WaitForSeconds(0.05f);
		Camrera.orthographicSize = 0.7f;

		yield return new WaitForSeconds(0.05f);
		Camrera.orthographicSize = 0.7f;

		yield return new WaitForSeconds(0.05f);
		Camrera.orthographicSize = 0.5f;

		yield return new WaitForSeconds(0.05f);
		Camrera.orthographicSize = 0.5f;

		yield return new WaitForSeconds(0.1f);
		// Restoring the saved size undoes the zoom whatever the starting value was.
		Camrera.orthographicSize = originSize;
	}
	//===========================================
	// Dialog From Shope
	//===========================================
	public void onBuyGemDialogButtonOK()
	{
	}
	//===========================================
	//ステージに戻る
	//===========================================
	public void onBuyGemDialogButtonOKCancel()
	{
		//折り紙の不整合が時たま発生しているようなのでshopにもおっかけ記述してみます。
		if (mMenuShopSceneManager != null)
		{
			// Forwards the cancel to the shop manager when one is set.
			mMenuShopSceneManager.onBuyGemDialogCancelButton();
		}

		GameObject DialogPanel = GameObject.Find("DialogPanel");
		// After cancel, both the gem purchase choice and the continue dialog are shown.
		GameObject frameBuyGem = DialogPanel.transform.FindChild("BuyGemSelectDialog").gameObject;

		// ジェム購入選択ダイアログを表示
		frameBuyGem.SetActive(true);

		// 初期値は×ボタンか継続 ジェム不足に戻す
		GameObject frameContinue = DialogPanel.transform.FindChild("ContinueDialog").gameObject;
		// The continue dialog is shown again so the player can still continue or quit.
		frameContinue.SetActive(true);
	}
	//===========================================
	//通常ダイアロ・・・グがあまりにもなさ過ぎるので追加したダイアログの処理
	//===========================================
	public void onButtonCommonOkDialog()
	{
		//表示しているままの判定
		GameObject DialogPanel = GameObject.Find("DialogPanel");
		GameObject commonOkDialog = DialogPanel.transform.FindChild("CommonOkDialog").gameObject;
		// Closing the arena hint's one-button dialog leads on to the continue dialog.
		commonOkDialog.SetActive(false);

		//コンティニューダイアログを表示
		setContinueDialog();
	}

	//===========================================
	//ジェム不足ダイアログのOKボタン
	//===========================================
	public void onPressLackGemDialogOk()
	{
		AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
		GameObject DialogPanel = GameObject.Find("DialogPanel");
		GameObject lackDialog = DialogPanel.transform.FindChild("LackGemDialog").gameObject;
		lackDialog.SetActive(false);
		// Closes the shortage dialog before the shop product check starts.
		ShopData.RequestCheckProduct();
	}
	//===========================================
	//ジェム不足ダイアログのキャンセルボタン
	//===========================================
	public void onPressLackGemDialogCancel()
	{
		AudioToolkitRequest.PlaySE("CALLERO_SE_0002");
		GameObject DialogPanel = GameObject.Find("DialogPanel");
		GameObject lackDialog = DialogPanel.transform.FindChild("LackGemDialog").gameObject;
		lackDialog.SetActive(false);

		// 初期値は×ボタンか継続 ジェム不足に戻す
		GameObject frameContinue = DialogPanel.transform.FindChild("ContinueDialog").gameObject;
		// Cancelling the shortage dialog returns to the continue dialog that setLackGemDialog hid.
		frameContinue.SetActive(true);
	}

	//================================
	public IEnumerator InfinityEventConclusion(string result, int status)
	{

		// A shorter version of LoadConclusionPrefab and conclusion for infinity events, with no
		// waits before the outcome.
		GameObject MaskObjct = GameObject.Find("UIRoot/MaskCollider");

		if (MaskObjct != null)
		{
			MaskObjct.collider2D.enabled = true;
		}

		// The result overlay is recorded in mDestroyObject, so a continue removes it.
		GameObject go = Instantiate(Resources.Load("BattleCharacter/Signal/" + result)) as GameObject;

		if (go != null)
		{
			go.transform.parent = transform;
			go.transform.localPosition = new Vector3(0, 0, 0);
			go.transform.localScale = new Vector3(1, 1, 1);
			mDestroyObject.Add(go);
			AudioToolkitRequest.PlaySE("CALLERO_SE_0029");
			AudioToolkitRequest.PlaySE("MV_00_016");
			GameObject KoWhite = GameObject.Find("UIRoot/PopUpLabel/KoWhite");
			Animator Anim = KoWhite.GetComponent<Animator>();
			Anim.SetTrigger("KoWhite");
		}

		// Sets the shared motion fields that EnemyDownAnimation and EnemyContinue use later.
		PlayerMotion = GameObject.Find("RootCharacter/PositionControl/Player").GetComponent(typeof(LoadPlayer)) as LoadPlayer;
		EnemyMotion = GameObject.Find("RootCharacter/PositionControl/Enemy").GetComponent(typeof(LoadEnemy)) as LoadEnemy;

		// Status 0 sets action 4 on the player; any other status sets it on the enemy, as in
		// conclusion.
		if (status == 0)
		{
			PlayerMotion.SetAction(4);
		}
		else
		{
			EnemyMotion.SetAction(4);
		}

		AudioToolkitRequest.PlaySE("CALLERO_SE_0016");

		if (status == 0)
		{
			PlayerMotion.SetAction(5);
			EnemyMotion.SetAction(8);

			string charID = (string)BattleManager.instance.getPlayerFighter()["fighter_file_name"];
			string voiceID = "MV_" + charID.Substring(0, 2) + "_" + UnityEngine.Random.Range(205, 207).ToString();
			AudioToolkitRequest.PlaySE(voiceID);

			// A loss opens the continue dialog straight away.
			setContinueDialog();
		}
		else
		{
			EnemyMotion.SetAction(5);

			PlayerMotion.SetAction(8);

			string charID = (string)BattleManager.instance.getPlayerFighter()["fighter_file_name"];
			string voiceID = "MV_" + charID.Substring(0, 2) + "_" + UnityEngine.Random.Range(203, 205).ToString();
			AudioToolkitRequest.PlaySE(voiceID);

			//　EnemyAnimation
			StartCoroutine(EnemyDownAnimation(EnemyMotion.mInstantiate));
			// The enemy down animation runs at the same time. CheckBattleEndWords starts its words
			// without waiting for them, so this yield ends almost at once.
			yield return StartCoroutine(CheckBattleEndWords(status)); 
		}
	}

	//===========================================
	// Enemyのダウンアニメ
	// 縦回転をし画面端に吹き出すアニメを作成
	//===========================================
	public IEnumerator EnemyDownAnimation(GameObject EnemyMotion)
	{
		// After 0.2 s, setting the animator speed to 0 freezes the enemy pose while it is thrown
		// off.
		yield return new WaitForSeconds(0.2f);
		EnemyMotion.GetComponent<Animator>().speed = 0.0f;
		GameObject Image = EnemyMotion.transform.FindChild("Image").gameObject;

		// The moving frame is the Enemy position node; the model passed in is destroyed at the
		// end.
		mEnemyFrame        = GameObject.Find("UIRoot/RootCharacter/PositionControl/Enemy");

		// The start position is saved so the frame can be put back for the next enemy.
		Vector3    InitPotision  = mEnemyFrame.transform.localPosition;
		Vector3    MovePotision  = mEnemyFrame.transform.localPosition;
		Quaternion InitRotation  = Image.transform.localRotation;
		Quaternion MoveRotation  = Image.transform.localRotation;

		//===================
		// アニメーション用
		//===================
		int   AnimaFrame   = 0;
		// AnimaFrame counts the 14 steps, and AnimaDegrees is the rotation built up over the first
		// seven.
		float AnimaDegrees = 0;

		//===================
		// 14フレームで消えるが、7フレームで斜めに
		// 飛んでいって7フレームで地面に衝突させる。
		//===================
		while (14 > AnimaFrame)
		{
			//===============================
			// 斜めへ飛んでいく7フレーム
			// 地面に衝突して画面端へ飛んでいく7フレーム
			//===============================
			if (7 > AnimaFrame)
			{
				// Over the first seven frames x and y each rise about 14.29 per frame (200/14),
				// 100 in total.
				MovePotision.x += (200.0f / 14.0f);
				MovePotision.y += (200.0f / 14.0f);
				// About 8.57 degrees per frame (360/42), or 60 degrees after seven frames.
				AnimaDegrees += (360.0f / 42.0f);
			}
			else
			{
				// The last seven frames keep moving x by about 14.29 and lower y by about 10.29
				// (144/14), 72 in total. Overall the frame moves 200 in x and 28 in y.
				MovePotision.x += (200.0f / 14.0f);
				//14の値に合わせる事!!!!!!!!!
				MovePotision.y -= (144.0f / 14.0f);
			}
			// The position is assigned in full each frame, starting from the saved start position.
			mEnemyFrame.transform.localPosition = new Vector3(MovePotision.x, MovePotision.y, MovePotision.z);
			//===============================
			// 回転処理
			//===============================
			MoveRotation.z = ((float)Math.PI * AnimaDegrees) / 180.0f;
			// Each frame rotates the image about z by pi times AnimaDegrees divided by 180; after
			// frame 7 that value stays the same, so the last seven steps are equal.
			Image.transform.Rotate(MoveRotation.x, MoveRotation.y, MoveRotation.z);
			AnimaFrame++;
			// One step per rendered frame, so the throw takes 14 frames whatever the frame rate.
			yield return 0;
		}
		// Destroys the old enemy model, then frees assets that are no longer in use.
		Destroy(EnemyMotion);
		Resources.UnloadUnusedAssets();
		yield return new WaitForSeconds(1.0f);
		// The empty frame goes back to its start position before EnemyContinue moves it off-screen
		// again.
		mEnemyFrame.transform.localPosition = InitPotision;
		StartCoroutine(EnemyContinue());
	}

	//==============================================
	// 次の敵を読み込んで戦闘を再開する
	//==============================================
	public IEnumerator EnemyContinue()
	{
		// 次の敵の情報を取得
		IList NextEnemy = NetworkTask<Mission>.instance.getAdditionalMstEnemys();

		// EnemyClearCount is read and then increased: the first call uses entry 0 and leaves the
		// count at 1. The list must have an entry for each enemy cleared.
		Dictionary<string, object> EnemyID = NextEnemy[mSceneResources.EnemyClearCount++] as Dictionary<string, object>;

		//// 敵情報取得
		EnemyMotion.LoadEnemyNext((string)EnemyID["enemy_file_name"]);

		// 敵ステータス更新
		BattleManager.instance.resetEnemy((long)EnemyID["mst_enemy_id"]);

		// 敵のゲージを更新
		HpGaugeManager.instance.resetEnemyGauge();

		// ターンをリセットする
		PuzzleSceneManager.instance.resetTurn();

		// 敵数を更新
		PuzzleSceneManager.instance.setBattleNum();

		// 現在の敵の座標を参照				    UIRoot/RootCharacter/PositionControl/Enemy
		mEnemyFrame = GameObject.Find("UIRoot/RootCharacter/PositionControl/Enemy");
		// The frame's current position, restored after the down animation, is kept as the spot
		// where the next enemy stops.
		mEnemyBattlePosition = mEnemyFrame.transform.localPosition;

		// 敵が取る座標を次に来る座標に変更
		mEnemyFrame.transform.localPosition = new Vector3(ENEMY_START_POSITION, mEnemyBattlePosition.y, mEnemyBattlePosition.z);

		// 背景のスクロールに必要になるのでBackgroundFrameを参照
		mBackGroundFrame = GameObject.Find("UIRoot/RootBackground/PositionControl");

		// 属性の設定をして敵のスクロールのアニメーションを開始
		yield return StartCoroutine(PuzzleSceneManager.instance.puzzleSequenceEnemyAttributeReset());
		// The attribute reset finishes before the scroll-in starts.
		StartCoroutine(StartNextEnemy());
	}

	//==================================
	// 敵を右から流してきて、バックグラウンドも連動させる
	//==================================
	public IEnumerator StartNextEnemy()
	{
		// Starts from ENEMY_START_POSITION on x, set by EnemyContinue.
		Vector3 EnemyPos = mEnemyFrame.transform.localPosition;
		BackgroundManager BackManager = mBackGroundFrame.GetComponent<BackgroundManager>();
		// Ends once x drops below the battle x. For example, from 400 to a battle x of 0 at 60
		// fps, each frame moves 5, so it takes about 80 frames.
		while (EnemyPos.x >= mEnemyBattlePosition.x)
		{
			//============================
			// 300/FPSで敵を移動させ
			// 背景のオブジェクトもその分ずらす
			//============================
			EnemyPos.x -= (SCROLL_MOVE_SPEED * Time.deltaTime);
			mEnemyFrame.transform.localPosition = new Vector3(EnemyPos.x, EnemyPos.y, EnemyPos.z);
			// The background shifts by the same per-frame distance, so the enemy and the scenery
			// move together.
			BackManager.SetBackGroundPosition(SCROLL_MOVE_SPEED * Time.deltaTime);
			yield return 0;
		}
		//=========================================
		// 敵の停止する座標を移動する座標に代入
		// プレイヤが操作し、行動できるようになる
		//=========================================
		EnemyPos = mEnemyBattlePosition;
		// The last step usually overshoots, so the frame is snapped back to the exact battle
		// position.
		mEnemyFrame.transform.localPosition = new Vector3(EnemyPos.x, EnemyPos.y, EnemyPos.z);
		// Play restarts only once the enemy is in place.
		PuzzleSceneManager.instance.ReStart();

		//スキルボタンは使用できるようにする
		PuzzleSceneManager.instance.setComboButton(false);
	}
}
