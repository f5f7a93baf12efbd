/*
 * Drives the mission and round selection screen. Start loads resources and reads weekday and
 * condition labels from the message JSON. It clears the chosen friend unless the screen is
 * re-entered at start confirmation, then builds the view named by BattleSelectSceneData.mSubScene.
 * Each frame, Update advances long-press counters that open skill and special-item info dialogs,
 * pushes the ticker text to its label, and polls the hardware back key. Back-key handling is gated
 * by static flags that coroutines re-arm after PROVISION_WAIT seconds. The remaining helpers total
 * stage ratings, check unlocks against story clear data, format date strings and fill the labels
 * on event stage plates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using Network;
using Tools;

public partial class BattleSelectManager : MonoBehaviour
{
	/** 定数 */
	private const float PROVISION_WAIT = 1f;

	/// <summary>
	/// LR equals L | R (1 | 2 = 3), so the three values can be read as bit flags.
	/// </summary>
	private const int L = 1;
	private const int R = 2;
	private const int LR = 3;
	private const int PRIORITY_NUMBERS = 3;

	private const float PREFAB_SIZE_Y = 130;
	/// <summary>
	/// One sixtieth of a second. mLoadWaitCounter starts at this value and Update adds
	/// Time.deltaTime to it every frame.
	/// </summary>
	private const float LOAD_WAIT_TIME = 0.016666666f;
	private const int DROP_ITEM_VIEW_MAX = 5;

	/** BackButton対応 */
	private static bool				mPushBackButton = false;
	/// <summary>
	/// While false, AndroidCallBackReturnButton ignores the back key. The field is static, so Start
	/// resets it, and WaitButtonProvision sets it back to true after its delay.
	/// </summary>
	private static bool				mButtonProvision = false;
	private static bool				mPushReturnMenuButton = false;

	private List<GameObject>	mNowObjects;				// 現在表示中のオブジェクト
	private SceneResources		mSceneResources;

	private GameObject			mStageSelectFrame;
	private GameObject			mRoundSelectStoryFrame;
	private GameObject			mRoundSelectEventFrame;
	private GameObject			mRoundSelectLimitFrame;

	/// <summary>
	/// Frame counter for a held skill icon. Update opens the skill info dialog when it reaches 30,
	/// and it stops counting at 60.
	/// </summary>
	private static int			mSkillIconButtonCounter;
	/// <summary>
	/// Index of the skill icon being held. -1 means none, which stops the counter in Update.
	/// </summary>
	private static int			mSelectSkillIconNo;
	private static int			mSpItemIconButtonCounter;
	private static int			mSelectSpItemIconNo;
	/// <summary>
	/// Set to true when a long press opens the special-item info dialog from Update.
	/// </summary>
	private bool				mSpItemInfoDialogON;

	private GameObject			mBuySpItemDialog;
	private GameObject			mSkillLimitOverDialog;
	private GameObject			mRoundDetailedInfoDialog;
	private GameObject			mSkillInfoDialog;
	private GameObject			mMaskClliderFrame;
	private GameObject			mSelectFriendFrame;
	private GameObject			mStartConfirmFrame;
	private GameObject			mDialogPanel;
	private GameObject			mGridFriendPlate;
	private GameObject			mBottomAnchorFrame;
	private GameObject			mTickerFrame;
	private GameObject			releaseSpItem;
	private GameObject			selectSpItem;
	private bool				spItemEventSetFlag;

	private UnityEngine.Object	mStoryStagePlateResource;
	private UnityEngine.Object	mEventStagePlateResource;
	private UnityEngine.Object	mLimitStagePlateResource;
	private UnityEngine.Object	mReleaseStagePlateResource;
	private UnityEngine.Object	mStoryRoundPlateResource;
	private UnityEngine.Object	mEventRoundPlateResource;
	private UnityEngine.Object	mLimitRoundPlateResource;
	private UnityEngine.Object	mRoundBossPlateResource;
	private UnityEngine.Object	mRoundKeyPlateResource;
	private UnityEngine.Object	mMissionFriendPlateResource;
	private UnityEngine.Object	mSkillIconResouce;

	// ミッションタイプ
	public long mMissionType;
	/// <summary>
	/// Copied from BattleSelectSceneData in Start when the screen opens directly on round select or
	/// start confirmation.
	/// </summary>
	public long mSelectStageNumber;
	public long mSelectRoundIdNumber;

	private List<object>		mStages;
	private List<object>		mRounds;
	private List<long>			missionSpItems;
	private PaymentManager		mPaymentManager;
	private Dictionary<string, object>	mBuySPItem;
	private static List<BattleFriendInfo>	mBattleFriendInfo;
	private Dictionary<string, object>	mUser;
	private MissionStartingInfo	mMissionStartingInfo;
	private Dictionary<string, object>	mAssetIconPath;
	private bool				mSelectFriend;
	private GameObject			mFriendScrollWindow;
	private GameObject			mBonusInfoDialog;
	private Dictionary<string, Dictionary<string, object>>	mDeckBonusExercise;
	private GameObject			mRoundReleaseDialog;
	private List<object>		mOpenStageTimeLimit;
	private float				mSpItemBarStartPoint;
	private GameObject			mCharacterListDialog;

	/// <summary>
	/// Stays empty until the SetTickerMessage coroutine finishes. Update writes it to the ticker
	/// label every frame.
	/// </summary>
	private string				mTickerText				= string.Empty;		// ティッカーに表示するテキスト

	private float mLoadWaitCounter = LOAD_WAIT_TIME;

	/// <summary>
	/// Weekday labels read in Start. setEventStagePlateText keys them "0" to "6" so they line up
	/// with DayOfWeek numbers.
	/// </summary>
	private string				mSanLabel				= string.Empty;
	private string				mMonLabel				= string.Empty;
	private string				mTueLabel				= string.Empty;
	private string				mWedLabel				= string.Empty;
	private string				mThuLabel				= string.Empty;
	private string				mFryLabel				= string.Empty;
	private string				mSatLabel				= string.Empty;
	private string				mWeekLabel				= string.Empty;
	private string				mConditionsTxt			= string.Empty;

	private float				mSpItemBarEndPoint		= 1f;
	private List<SkillPrefabInfo>	mPrefabInfo			= new List<SkillPrefabInfo>();

	// ビューの切り替え用
	public enum SubScene {
		StoryMissionSelect,		// ビュー：ストーリーミッション選択
		/// <summary>
		/// Init shares the value of StoryMissionSelect, so a fresh mSubScene starts on the story
		/// mission list.
		/// </summary>
		Init = StoryMissionSelect,	// 画面に入った直後の状態（mSubScene の初期値）
		EventMissionSelect,		// ビュー：イベントミッション選択
		StoryRoundSelect,		// ビュー：ストーリーラウンド選択
		EventRoundSelect,		// ビュー：イベントラウンド選択
		FriendSelect,			// ビュー：フレンド選択
		StartConfirm,			// ビュー：開始確認
		EventRanking,			// ビュー：ランキング
		LimitMissionSelect,		// ビュー：イベント限定ステージ選択
		LimitRoundSelect,		// ビュー：イベント限定ラウンド選択
		DialogType,				// ダイアログ(Begin)
		DialogBuy,				// ダイアログ(Buy)
		DialogTicker,			// ダイアログ(Ticker)
		DialogRank,				// ダイアログ(Rank)
		DialogLive,				// ダイアログ(Live)
		DialogCharacter			// ダイアログ(Character)
	};

	/// <summary>
	/// Static, so it is shared across instances and outlives the scene object. Start overwrites it
	/// from BattleSelectSceneData, and Update and the back-key handler branch on it.
	/// </summary>
	public static SubScene mSubScene;	// 現在のビューの状態

	/// <summary>
	/// ミッションタブ切り替えCollboxを表示するか否かを決める
	/// </summary>
	private int calcOpenStageNum()
	{
		// The count comes from the event stages whose mission_is_arena is 0, keeping only those
		// that pass checkVisible, have mission_type 2 and carry a limit_time key.
		List<object>	missionStages = NetworkTask<Network.Mission>.instance.getMissionEventStages() as List<object>;
		
		List<object> 	campaignStages	= Misc.recordSearches(missionStages, "mission_is_arena", 0) as List<object>;
		int numStages = 0;
		foreach (IDictionary stageData in campaignStages)
		{
			if (!checkVisible((Dictionary<string, object>)stageData))
				continue;
			// The null test runs before the unboxing cast, because (long) on a null object throws.
			// The cast also needs the value boxed as a long.
			if (stageData["mission_type"] != null && (long)stageData["mission_type"] == (long)2)
			{
				if(stageData.Contains("limit_time"))
				{
					numStages++;
				}
			}
		}
		return numStages;
	}

	/**
	 * 初期化
	 */
	void Start()
	{
		/** リソースの呼び出し */
		GameObject buf = GameObject.Find ("SceneResources");
		if(buf!=null)
		{
			mSceneResources= buf.GetComponent(typeof(SceneResources)) as SceneResources;
		}
		// Runs before the view switch below, which reads mStageSelectFrame.
		loadResources();
		findFrames();

		// When this check returns true, the skill-limit dialog is prepared before any view is
		// built.
		if (ViewCommon.CheckSkillLimit(true, true))
		{
			SetSkillLimitOverDialog();
		}

		// 曜日などのテキスト取得処理
		JsonManager.Create("BattleSelectMessage.json", "message", null);
		mSanLabel	= JsonManager.GetDictionary("BATTLE_SELECT_MSG_SAN")["jp"].ToString();
		mMonLabel	= JsonManager.GetDictionary("BATTLE_SELECT_MSG_MON")["jp"].ToString();
		mTueLabel	= JsonManager.GetDictionary("BATTLE_SELECT_MSG_TUE")["jp"].ToString();
		mWedLabel	= JsonManager.GetDictionary("BATTLE_SELECT_MSG_WED")["jp"].ToString();
		mThuLabel	= JsonManager.GetDictionary("BATTLE_SELECT_MSG_THU")["jp"].ToString();
		mFryLabel	= JsonManager.GetDictionary("BATTLE_SELECT_MSG_FRI")["jp"].ToString();
		mSatLabel	= JsonManager.GetDictionary("BATTLE_SELECT_MSG_SAT")["jp"].ToString();
		mWeekLabel	= JsonManager.GetDictionary("BATTLE_SELECT_MSG_WEEK")["jp"].ToString();

		JsonManager.Create("BattleSelectMessage.json", "message", null);
		mConditionsTxt	= JsonManager.GetDictionary("BATTLE_SELECT_MSG_OPEN_CONDITION")["jp"].ToString();

		mNowObjects		= new List<GameObject>();		// 現在のオブジェクト初期化
		mMissionStartingInfo = new MissionStartingInfo ();	// サーバ送信用ミッション開始情報保存クラスの初期化
		mOpenStageTimeLimit = new List<object>();			// 開放状態との差分チェック用リストを作成

		// アイコン取得用パスを取得
		JsonManager.Create("IconAssetInfo.json", "messege", null);
		// The icon path table is keyed by the asset ID of mSceneResources, so it needs the
		// SceneResources object found above.
		mAssetIconPath	= JsonManager.GetDictionary(mSceneResources.GetAssetID);

		// 限定メッセージコンソールスコープに持つ
		mSceneResources.initUniqueTargetMessage ();

		// フレンド選択外画面から再度選択画面に遷移してきた場合はフレンド指定を初期化する
		switch(BattleSelectSceneData.mSubScene){
			// Only a return to start confirmation keeps mSelectFriendNo. Every other entry resets
			// it to -1, meaning no friend.
			case BattleSelectSceneData.SubScene.StartConfirm:
			break;
			default:
			BattleSelectSceneData.mSelectFriendNo = -1;
			break;
		}

		// どのシーンを表示するか
		switch (BattleSelectSceneData.mSubScene) {
			
		case BattleSelectSceneData.SubScene.StoryMissionSelect:	// ストーリーミッション選択	
			mSubScene = SubScene.StoryMissionSelect;
			TopMenuHeader.CheckHint();
			setStoryStages ();
			break;
			
		case BattleSelectSceneData.SubScene.StoryRoundSelect:	// ストーリーラウンド選択
			// Story rounds set mMissionType to 1. The start-confirmation entry below sets it to 3.
			mMissionType = 1;
			mSubScene = SubScene.StoryRoundSelect;
			TopMenuHeader.CheckHint();
			mSelectStageNumber = BattleSelectSceneData.mSelectStageId;
			setStoryRounds (mSelectStageNumber);
			break;
			
		case BattleSelectSceneData.SubScene.EventMissionSelect:	// イベントミッション選択
			mSubScene = SubScene.EventMissionSelect;
			TopMenuHeader.CheckHint();
			// The tab toggles are forced to match the view being built, so only the event tab is
			// on.
			mStageSelectFrame.transform.FindChild("Tabs/TabStory").GetComponent<UIToggle> ().value = false;
			mStageSelectFrame.transform.FindChild("Tabs/TabLimited").GetComponent<UIToggle> ().value = false;
			mStageSelectFrame.transform.FindChild("Tabs/TabEvent").GetComponent<UIToggle> ().value = true;
			setEventStages ();
			break;
			
		case BattleSelectSceneData.SubScene.LimitMissionSelect:	// イベント限定ステージ
			mSubScene = SubScene.LimitMissionSelect;
			TopMenuHeader.CheckHint();
			mStageSelectFrame.transform.FindChild("Tabs/TabStory").GetComponent<UIToggle> ().value = false;
			mStageSelectFrame.transform.FindChild("Tabs/TabEvent").GetComponent<UIToggle> ().value = false;
			mStageSelectFrame.transform.FindChild("Tabs/TabLimited").GetComponent<UIToggle> ().value = true;
			setLimitStages ();
			break;

		case BattleSelectSceneData.SubScene.StartConfirm:		// 開始確認
			mSubScene = SubScene.StartConfirm;
			TopMenuHeader.CheckHint();
			mStageSelectFrame.transform.FindChild("Tabs/TabStory").GetComponent<UIToggle> ().value = false;
			mStageSelectFrame.transform.FindChild("Tabs/TabEvent").GetComponent<UIToggle> ().value = false;
			mStageSelectFrame.transform.FindChild("Tabs/TabLimited").GetComponent<UIToggle> ().value = true;
			mMissionType = 3;
			mSelectStageNumber = BattleSelectSceneData.mSelectStageId;
			mSelectRoundIdNumber = BattleSelectSceneData.mSelectRoundId;
			// A stored friend index replays the friend-select path. -1 takes the no-friend
			// confirmation path instead.
			if (BattleSelectSceneData.mSelectFriendNo != -1) {
				onPressFriendSelectButton ();
			} else {
				onPressNonFriendButtonOk ();
			}
			break;
		default:
			break;
		}
		// Counters are reset after the view is built. Selection indices of -1 keep Update from
		// counting any long press.
		mSkillIconButtonCounter = 0;
		mSpItemIconButtonCounter = 0;
		mSelectSkillIconNo = -1;
		mSelectSpItemIconNo = -1;
		// カードスロットの更新
		setSlotPlayerCard ();
		// 現在のプレイヤー情報を取得
		mUser = NetworkTask<Network.User>.instance.getUser() as Dictionary<string, object>;
		// ワンタッチ送る/もらうスロットUIの描画用DeckIndexの取得
		mSceneResources.mDeckIndex = (int)(long)mUser["active_deck_id"];

		StartCoroutine(SetTickerMessage(Application.loadedLevelName));

		// Both back-key flags are cleared here, and the coroutine below re-arms mButtonProvision
		// after PROVISION_WAIT (1 s). The back key is therefore ignored for the first second on
		// this screen.
		mButtonProvision = false;
		mPushBackButton = false;
		
		StartCoroutine (WaitButtonProvision(PROVISION_WAIT));

		mPushReturnMenuButton = false;

		StartCoroutine(UpdateOpenStageTime());
	}
	
	/// <summary>
	/// 更新
	/// </summary>
	void Update ()
	{
		mLoadWaitCounter += Time.deltaTime;
		
		// While the round detail dialog is open, the skill long-press counter is not advanced. The
		// special-item block below still runs.
		if (mRoundDetailedInfoDialog.activeInHierarchy)
		{
			UpdateRoundDetailedInfo();
		}
		else if (mSelectSkillIconNo >= 0)
		{
			// The counter rises once per frame. At 30 frames (half a second at 60 fps) the dialog
			// opens and the counter moves to 31, so it opens only once per press. The counter then
			// climbs to 60 and holds there.
			if (mSkillIconButtonCounter == 30)
			{
				setSkillInfoDialog(true, mSelectSkillIconNo);
				mSkillIconButtonCounter++;
			}
			else if (mSkillIconButtonCounter >= 0 && mSkillIconButtonCounter < 60)
			{
				mSkillIconButtonCounter++;
			}
		}

		if (mSelectSpItemIconNo >= 0)
		{
			if (mSpItemIconButtonCounter == 30)
			{
				mSpItemInfoDialogON = true;
				setSpItemInfoDialog(true, mSelectSpItemIconNo);
				mSpItemIconButtonCounter++;
			}
			else if (mSpItemIconButtonCounter >= 0 && mSpItemIconButtonCounter < 60)
			{
				mSpItemIconButtonCounter++;
				Debug.Log(" : mSpItemIconButtonCounter :" + mSpItemIconButtonCounter);
			}
		}
		
		// Runs every frame, so the label shows the ticker text once the coroutine has filled it.
		ViewCommon.setTickerLabel(mTickerFrame, mTickerText);
		
		// Every listed case is empty, so this switch does no per-view work here.
		switch (mSubScene)
		{
			case SubScene.StoryMissionSelect:		// ストーリーミッション選択
				break;
			case SubScene.EventMissionSelect:		// イベントミッション選択
				break;
			case SubScene.StoryRoundSelect:			// ストーリーラウンド選択
				break;
			case SubScene.EventRoundSelect:			// イベントラウンド選択
				break;
			case SubScene.FriendSelect:				// フレンド選択
				break;
			case SubScene.StartConfirm:				// 開始確認
				break;
			case SubScene.EventRanking:				// ランキング
				break;
		}

		AndroidCallBackReturnButton();

	}
	
	/// <summary>
	/// Three guards come first: provisioning must be re-armed, no earlier press may still be
	/// pending, and the MaskCllider child must be inactive.
	/// </summary>
	private void AndroidCallBackReturnButton()
	{
		// 表示中のBackButton対応フレームの取得
		if (!mButtonProvision)
		{
			return;
		}
		if (mPushBackButton)
		{
			return;
		}
		if (transform.FindChild("MaskCllider").gameObject.activeSelf)
		{
			return;
		}
		// The key is read only on Android or in the Windows editor. GetKey stays true while the
		// key is held, so the flags and the coroutine restarts stop one hold from firing every
		// frame.
		if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor)
		{
			if (Input.GetKey(KeyCode.Home) || Input.GetKey(KeyCode.Escape) || Input.GetKey(KeyCode.Menu))
			{
				Debug.Log("Back Key Button...");
				// スクリーン内にあるダイアログパネルに所属するダイアログを判定
				foreach(Transform buf in GameObject.Find("DialogPanel").transform)
				{
					GameObject bufFrame = buf.gameObject;
					if(bufFrame.activeInHierarchy || bufFrame.activeSelf)
					{
						AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
						// Starting the coroutine sets mButtonProvision to false at once, which
						// blocks the back key for the next PROVISION_WAIT seconds.
						StartCoroutine(WaitButtonProvision(PROVISION_WAIT));
						
						switch(bufFrame.name)
						{
						case "SideWall":
							break;
						case "LoadingDialog":		// DialogTicker
							return;
						case "BuyStaminaDialog":	// DialogBuy
							onPressBuyStaminaDialogButtonCancel();
							StartCoroutine(WaitButtonProvision(PROVISION_WAIT));
							return;
						case "RoundDetailedInfoDialog":		// DialogRank
							ButtonDetailClose();
							StartCoroutine(WaitButtonProvision(PROVISION_WAIT));
							return;
						case "CharacterListDialog":	// DialogCharacter
							onClickCharacterChangeCloseButton();
							StartCoroutine(WaitButtonProvision(PROVISION_WAIT));
							return;
						// Any active dialog not named above is simply deactivated.
						default:
							bufFrame.SetActive(false);
							return;
						}
					}
				}
				// Marks a screen-level back press as pending. CallBackReturnAdvance clears the
				// mark through WaitTermProvision.
				mPushBackButton = true;
				CallBackReturnButton RetrunButton = null;
				
				// スクリーンで場合分け
				switch (mSubScene)
				{
					case SubScene.StoryMissionSelect:   // ストーリーミッション選択
						Debug.Log("ストーリーミッション選択");
						RetrunButton = new CallBackReturnButton(onPressReturnMenuButton);
						CallBackReturnAdvance(RetrunButton);
						break;
					case SubScene.EventMissionSelect:	// イベントミッション選択
						Debug.Log("イベントミッション選択");
						RetrunButton = new CallBackReturnButton(onPressReturnMenuButton);
						CallBackReturnAdvance(RetrunButton);
						break;
					case SubScene.LimitMissionSelect:	// 期間限定イベントミッション選択
						Debug.Log("期間限定イベントミッション選択");
						RetrunButton = new CallBackReturnButton(onPressReturnMenuButton);
						CallBackReturnAdvance(RetrunButton);
						break;
					case SubScene.StoryRoundSelect:		// ストーリーラウンド選択
						Debug.Log("ストーリーラウンド選択");
						RetrunButton = new CallBackReturnButton(onPressReturnRoundSelectStoryButton);
						CallBackReturnAdvance(RetrunButton);
						break;
					case SubScene.EventRoundSelect:		// イベントラウンド選択
						Debug.Log("イベントラウンド選択");
						RetrunButton = new CallBackReturnButton(onPressReturnRoundSelectEventButton);
						CallBackReturnAdvance(RetrunButton);
						break;
					
					case SubScene.LimitRoundSelect:		// 期間限定イベントラウンド選択
						Debug.Log("期間限定イベントラウンド選択");
						RetrunButton = new CallBackReturnButton(onPressReturnRoundSelectLimitButton);
						CallBackReturnAdvance(RetrunButton);
						break;
					case SubScene.FriendSelect:			// フレンド選択
						Debug.Log("フレンド選択");
						RetrunButton = new CallBackReturnButton(onPressReturnFriendSelectButton);
						CallBackReturnAdvance(RetrunButton);
						break;
					case SubScene.StartConfirm:			// 開始確認
						Debug.Log("開始確認");
						RetrunButton = new CallBackReturnButton(onPressReturnStartConfirmButton);
						CallBackReturnAdvance(RetrunButton);
						break;
				}
			}
		}
	}
	
	/// <summary>
	/// The handler runs at once, and mPushBackButton is cleared PROVISION_WAIT seconds later.
	/// </summary>
	private void CallBackReturnAdvance(CallBackReturnButton ReturnButton){
		ReturnButton();
		StartCoroutine(WaitTermProvision(PROVISION_WAIT));
	}
	
	/// <summary>
	/// BackButtonの連続プッシュ防止
	/// </summary>
	/// <param name="WaitTime">Wait time.</param>
	private IEnumerator WaitButtonProvision(float WaitTime)
	{
		// Each call sets the flag to false for WaitTime seconds. Overlapping runs each set it back
		// to true when their own wait ends.
		mButtonProvision = false;
		yield return new WaitForSeconds(WaitTime);
		mButtonProvision = true;
	}
	
	private IEnumerator WaitTermProvision(float WaitTime)
	{
		yield return new WaitForSeconds(WaitTime);
		mPushBackButton = false;
	}
	
	/// <summary>
	/// ティッカーメッセージの取得
	/// </summary>
	/// <returns>ティッカーメッセージ</returns>
	private IEnumerator SetTickerMessage(string messageName)
	{
		// The nested coroutine is run to completion first. Its last yielded value, read through
		// Current, must be a string.
		IEnumerator coroutine = ViewCommonMono.instance.GetTickerMessage(messageName);
		yield return StartCoroutine(coroutine);
		mTickerText = (string) coroutine.Current;
	}

	// ミッション難易度取得
	private long[] calcStageValuate(IList missionRounds)
	{
		// Each round adds 3 to the maximum and its best rating to the result, with a null rating
		// counting as 0. For example, ratings 3, 2 and null give {5, 9}, which shows as "5/9".
		long max = 0;
		long result = 0;

		foreach (IDictionary ii in missionRounds)
		{
			max += 3;
			result += ii["mission_best_valuate"] != null ? (long)ii["mission_best_valuate"] : 0;
		}
		return new long[2] { result, max };
	}

	// ストーリーのクリアチェック
	private bool storyPrevCheck(long missionStageNumber, long missionRoundNumber)
	{
		// ストーリーの1ステージ目だったらそもそも選択できないので判定しない、trueで返しておく。
		if (missionStageNumber == 1 && missionRoundNumber == 1)
		{
			return true;
		}
		// もしラウンド1だったら
		if (missionRoundNumber - 1 <= 0)
		{
			// 1つ前のミッションのIDを参照し、1つ前のクリアフラグを参照、trueであれば押せるようにfalseで特定のミッションのラウンドは押せるように
			missionStageNumber -= 1;
			// ステージ群の取得
			IDictionary missionData = Misc.recordSearch(NetworkTask<Mission>.instance.getMissionStoryStages(),"mission_stage_number",missionStageNumber);
			if (missionData == null)
			{
				return false;
			}
			if (missionData["is_clear"] != null && (long)missionData["is_clear"] == 1)
			{
				return true;
			}
			return false;
		}
		
		// 同じステージ内のラウンドを参照し、クリアフラグを確認する
		missionRoundNumber -= 1;

		// ステージ群の取得
		IDictionary missionStageData = Misc.recordSearch(NetworkTask<Mission>.instance.getMissionStoryStages(),"mission_stage_number",missionStageNumber);
		if (missionStageData == null)
		{
			return false;
		}

		IList		storyRoundMst = Misc.recordSearches(NetworkTask<Mission>.instance.getMissionStoryRounds(),"mst_mission_story_stage_id",(long)missionStageData["mst_mission_story_stage_id"]);
		//ラウンドの取得
		IDictionary missionData2 = Misc.recordSearch(storyRoundMst,"mission_round_number",missionRoundNumber);
		if (missionData2 == null)
		{
			return false;
		}
		if (missionData2["mission_clear_count"] != null && (long)missionData2["mission_clear_count"] >= 1)
		{
			return true;
		}
		return false;
	}

	// yyyy-MM-dd HH:mm:ss.ffffffをyyyy/MM/ddまでに変換
	private string convertDateFormat(string date)
	{
		DateTime dt = Convert.ToDateTime(date);
		// まで is appended as literal text. In a custom format the '/' is the culture's date
		// separator, not a fixed slash.
		return String.Format("{0:yyyy/MM/ddまで}", dt);
	}

	// yyyy-MM-dd HH:mm:ss.ffffffをMM/ddまでに変換
	private string convertDateFormatMD(string date)
	{
		DateTime dt = Convert.ToDateTime(date);
		return String.Format("{0:MM/ddまで}", dt);
	}

	// yyyy-MM-dd HH:mm:ss.ffffffをHH時mm分までに変換
	private string convertTimeFormat(string date)
	{
		DateTime dt = Convert.ToDateTime(date);
		// HH is the 24-hour clock.
		return String.Format("{0:HH時mm分まで}", dt);
	}

	// イベントが新規かどうかをチェック
	private bool checkNewEvent(string date)
	{
		DateTime dt = Convert.ToDateTime(date);
		// The event is new when it started at most 3 days before the pseudo server time. A start
		// time still in the future gives a negative span, which also counts as new.
		TimeSpan ts = Misc.getPseudoServerTime () - dt;
		if (ts.TotalDays <= 3) {
			return true;
		} else {
			return false;
		}
	}

	// ストーリーが新規かどうかをチェック
	private bool checkNewStory (long stageId)
	{
		// ミッション群
		IList mstMissions = NetworkTask<Mission>.instance.getMstMissionStoryRounds ();
		// Finds the master record for round 1 of the stage, then the user's record for that round.
		// The story counts as new unless mission_play_count is above 0, and a null count also
		// counts as new.
		IList mission = Misc.recordSearches (mstMissions, "mst_mission_story_stage_id", stageId);
		
		// ミッション取得
		IDictionary mstmission = Misc.recordSearch (mission, "mission_round_number", 1);

		// プレイしていないかどうかを判定
		// 念の為ユーザミッションJSON取得
		IList mMissions = NetworkTask<Mission>.instance.getMissionStoryRounds();
		IDictionary tmpMission = Misc.recordSearch (mMissions, "mst_mission_story_round_id", (long)mstmission ["mst_mission_story_round_id"]);
		if(tmpMission ["mission_play_count"] != null)
		if ((long)tmpMission ["mission_play_count"] > 0)
		{
			return false;
		}
		return true;

	}

	// ミッション情報に応じて文字列を変えて格納
	private void setEventStagePlateText(GameObject gameObject, IDictionary missionStage)
	{
		// ミッションステージ情報がイベントだった場合
		Dictionary<string, string> dayJapanese = new Dictionary<string, string>();
		dayJapanese.Add("0",mSanLabel + mWeekLabel);
		dayJapanese.Add("1",mMonLabel + mWeekLabel);
		dayJapanese.Add("2",mTueLabel + mWeekLabel);
		dayJapanese.Add("3",mWedLabel + mWeekLabel);
		dayJapanese.Add("4",mThuLabel + mWeekLabel);
		dayJapanese.Add("5",mFryLabel + mWeekLabel);
		dayJapanese.Add("6",mSatLabel + mWeekLabel);
		
		switch(gameObject.name)
		{
			case "TimeVar":	// 終了/開始時刻
				string now = JsonManager.GetDictionary("BATTLE_SELECT_MSG_NOW")["jp"].ToString();
				string discount = JsonManager.GetDictionary("BATTLE_SELECT_MSG_DISCOUNT")["jp"].ToString();
				string limited = JsonManager.GetDictionary("BATTLE_SELECT_MSG_LIMITED")["jp"].ToString();

				UILabel timeVarLabel = gameObject.GetComponent<UILabel>();
				// Type 1 shows "now" plus the discount text when the stage is open today.
				// Otherwise it shows the first listed open weekday.
				if ((long)missionStage["mission_type"] == 1)	// 開催中
				{
					if (CheckStageLimit(missionStage))
					{
						timeVarLabel.text = now + discount;
					}
					else
					{
						// Only the first character of event_weeks is used. For "2,5" the key is
						// "2", which gives the Tuesday label plus the week suffix.
						string week = ((string)missionStage["event_weeks"]).Substring(0, 1);
						timeVarLabel.text = (string)dayJapanese[week] + discount;
					}
				}
				else	// 今後
				{
					// The fallbacks run in order: the condition end time, then today's weekday
					// name followed by the limited text, then the end_at date.
					if(missionStage["mission_condition_end_time"] != null)
					{
						timeVarLabel.text = convertTimeFormat((string)missionStage["mission_condition_end_time"]);
					}
					else if(missionStage["mission_condition_weeks"] != null)
					{
						// "dddd" with the ja-JP culture gives the full Japanese name of the
						// weekday, taken from the pseudo server time.
						timeVarLabel.text = Misc.getPseudoServerTime().ToString("dddd", new System.Globalization.CultureInfo("ja-JP")) + limited;
					}
					else
					{
						timeVarLabel.text = convertDateFormat (missionStage["end_at"].ToString());
					}
				}
				break;
			case "VVar":	// Vの値
				long[] result = calcStageValuate(Misc.recordSearches(NetworkTask<Network.Mission>.instance.getMissionEventRounds (), "mst_mission_event_stage_id", (long)missionStage["mst_mission_event_stage_id"]));
				UILabel vVarLabel = gameObject.GetComponent<UILabel>();
				vVarLabel.text = result[0] + "/" + result[1];
				break;
			case "MissionName":	// ミッション名
				UILabel missionNameLabel = gameObject.GetComponent<UILabel>();
				missionNameLabel.text = missionStage["mission_stage_name"].ToString();
				break;
			case "State":	// 各状態
				// When the stage is open today and has a stamina or drop scale, that badge is
				// shown. break then leaves the whole switch, so the Perfect and New badges are
				// skipped.
				if (CheckStageLimit(missionStage))
				{
					JsonManager.Create("BattleSelectMessage.json", "message", null);
					if (missionStage.Contains("stamina_scale"))
					{
						gameObject.transform.FindChild("Stamina").gameObject.SetActive(true);
						gameObject.transform.FindChild("Stamina/StaminaVar").GetComponent<UILabel>().text = string.Format(JsonManager.GetDictionary("BATTLE_SELECT_MSG_CAMPAIGN_STAMINA")["jp"].ToString(),1,2);
						break;
					}
					if (missionStage.Contains("drop_scale"))
					{
						gameObject.transform.FindChild("Dropped").gameObject.SetActive(true);
						gameObject.transform.FindChild("Dropped/DroppedVar").GetComponent<UILabel>().text = string.Format(JsonManager.GetDictionary("BATTLE_SELECT_MSG_CAMPAIGN_DROP")["jp"].ToString(),(long)missionStage["drop_scale"]);
						break;
					}
				}
				long[] result2 = calcStageValuate(Misc.recordSearches(NetworkTask<Network.Mission>.instance.getMissionEventRounds (), "mst_mission_event_stage_id", (long)missionStage["mst_mission_event_stage_id"]));
				// Perfect shows when every round is at the maximum. An empty round list gives 0 ==
				// 0 and also shows Perfect. Otherwise New shows when the stage started within 3
				// days.
				if(result2[0] == result2[1])
				{
					GameObject perfect = gameObject.transform.FindChild("Perfect").gameObject;
					perfect.SetActive(true);
				}
				else if (checkNewEvent(missionStage["start_at"].ToString()))
				{
					gameObject.transform.FindChild("New").gameObject.SetActive(true);
				}
				break;
			case "Conditions":
				gameObject.transform.FindChild("ConditionsTxt").GetComponent<UILabel>().text = mConditionsTxt;
				if(missionStage.Contains("price_object_type"))
				{
					// For type 1, the gold icon and amount are shown only when price_object_id is
					// 1300. Any other id shows nothing here.
					if((long)missionStage["price_object_type"] == 1)	//ゴールド
					{

						if(missionStage.Contains("price_object_id"))
						{
							if((long)missionStage["price_object_id"] == 1300)	// 限定ミッションのテケテケコインは除く
							{
								gameObject.transform.FindChild("Gold").gameObject.SetActive(true);
								gameObject.transform.FindChild("GoldVar").gameObject.SetActive(true);
								gameObject.transform.FindChild("GoldVar").GetComponent<UILabel>().text = ((long)missionStage["price_object_amount"]).ToString();
							}
						}
						break;
					}
					else if((long)missionStage["price_object_type"] == 2)	//ジュエル
					{
						gameObject.transform.FindChild("Gold").gameObject.SetActive(false);
						gameObject.transform.FindChild("GoldVar").gameObject.SetActive(false);
						gameObject.transform.FindChild("Gem").gameObject.SetActive(true);
						gameObject.transform.FindChild("GemVar").gameObject.SetActive(true);
						gameObject.transform.FindChild("GemVar").GetComponent<UILabel>().text = ((long)missionStage["price_object_amount"]).ToString();
						break;
					}
				}

				break;
			case "Conditions2":
				break;

		}
	}

	// 限定ミッションが本日開放されているかどうかをチェック
	private bool CheckStageLimit(IDictionary missionStage)
	{
		// event_weeks holds comma-separated day numbers that are compared with today's DayOfWeek
		// as text. With "0,6" the stage is open on Sunday and Saturday. An entry with a space,
		// such as " 6", never matches.
		if(missionStage.Contains("event_weeks"))
		{
			if(missionStage["event_weeks"] != null)
			{
				DateTime serverTime = Misc.getPseudoServerTime();
				int nowWeek = (int)serverTime.DayOfWeek;
				string[] openDays = ((string)missionStage["event_weeks"]).Split(',');
				foreach(string day in openDays)
				{
					if(nowWeek.ToString() == day)
					{
						return true;
					}
				}
			}
		}
		return false;
	}
}
