/*
 * Drives the ranking screen, which shows either an arena ranking or a mission ranking in its own
 * child frame and forwards tab, paging, latest/previous and button-wiring calls to the ranking
 * component on that frame. Start chooses the view from RankingSceneData, runs InitFirstSetUp to
 * find objects and restore stored state, and then runs StartRanking, which activates the frame,
 * clears the list, waits for the network home request, writes labels, reopens the stored tab and
 * rewires the rank button. Much of the state is static and is mirrored into RankingSceneData,
 * which holds the last tab, the page, the latest/previous flag and a stack of earlier scenes that
 * the return button pops. Input handlers share the mPushButton lock, and mButtonProvision blocks
 * the return button for half a second after each press.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Network;
using Tools;

/// <summary>
/// Static fields keep their values for as long as the process runs, so they carry over between
/// loads of this scene; Start and InitFirstSetUp overwrite the ones that matter.
/// </summary>
public class RankingManager : MonoBehaviour
{
	/// <summary>
	/// The numeric values are cast directly to and from RankingSceneData.BeforeSubScene in
	/// SetSubScene and InitFirstSetUp, so both enums must keep the same numbers in the same order.
	/// </summary>
	public enum SubScene : int
	{
		ArenaRankingTotal = 0,
		ArenaRankingCombo = 1,
		ArenaRankingDamage = 2,
		MissionRankingTotal = 3,
		MissionRankingCombo = 4,
		MissionRankingDamage = 5
	}

	/// <summary>
	/// Selects which frame and which ranking component receives the forwarded calls; each switch on
	/// it in this class handles both members.
	/// </summary>
	private enum SubSceneRoot : int
	{
		Arena,
		Mission
	}

	/// <summary>
	/// The delay in seconds used by WaitButtonProvision, WaitTermProvision and
	/// ButtonRankingTypeReset.
	/// </summary>
	private const float PROVISION_WAIT				= 0.5f;
	/// <summary>
	/// The number of RankPlate rows that InitRankingList hides. The names are built as "RankPlate0"
	/// plus the index, so they match two-digit names only while this stays below 10.
	/// </summary>
	protected const int PAGE_VIEW					= 5;
	/// <summary>
	/// The number of RankNN label rows in each reward list of the dialog;
	/// SetRewardListDialogLabelOff blanks the rows up to this number.
	/// </summary>
	private const int RANKING_REWARD_FRAME_MAX		= 10;
	
	private static SubSceneRoot mSubSceneRoot		= (SubSceneRoot)0;
	
	/// <summary>
	/// Set only through SetSubScene, which writes the same value into
	/// RankingSceneData.mBeforeSubScene.
	/// </summary>
	public static SubScene mSubScene; 
	private long mCurrentPage						= 1;
	private long mCurrentRankingType				= 1;
	
	private static SceneResources mSceneResources		= null;
	
	private static ArenaRanking mArenaRanking			= null;
	private static MissionRanking mMissionRanking		= null;
	
	protected static RankingManager mRankingManager		= null;
	
	/// <summary>
	/// Set once the back key has been handled, so that a key held over several frames does not act
	/// twice; WaitTermProvision clears it.
	/// </summary>
	private static bool mPushBackButton								= false;
	/// <summary>
	/// True while the latest ranking is shown and false for the previous one; ButtonNewRanking and
	/// ButtonLastRanking return early when it already has the value they would set.
	/// </summary>
	private static bool mNewRanking									= true;
	
	/// <summary>
	/// False during the PROVISION_WAIT window after a press; OnReturnButton and the back key are
	/// ignored while it is false.
	/// </summary>
	private static bool mButtonProvision							= false;
	
	private static GameObject mDialogPanel							= null;
	private static GameObject mLoadingDialog						= null;
	private static GameObject mRankingRewardDialog					= null;
	private GameObject mBottomAnchorFrame							= null;
	private GameObject mTickerFrame									= null;
	/// <summary>
	/// Filled in asynchronously by SetTickerMessage and pushed into the ticker label on every frame
	/// by Update.
	/// </summary>
	private static string mTickerText								= null;
	
	/// <summary>
	/// A lock shared by all button handlers. It is set on entry and cleared by the tab setters,
	/// SetRankingList, ButtonReward or WaitTermProvision.
	/// </summary>
	protected static bool mPushButton								= false;
	
	/// <summary>
	/// Points to the frame of the current view. It is set in StartRanking, ArenaRankingSet and
	/// MissionRankingSet, and every path lookup that paging and the list helpers make goes through
	/// it.
	/// </summary>
	private static GameObject mNowRankingFrame						= null;
	private GameObject mArenaRankingFrame							= null;
	private GameObject mMissionRankingFrame							= null;
	private GameObject mGridRanking									= null;
	private GameObject mDeckBonusObj								= null;
	
	private long mCurrentRankingMstId								= 0;
	
	private GameObject mButtonRank01								= null;
	
	/// <summary>
	/// Loaded from IconAssetInfo.json using the asset ID from SceneResources.
	/// </summary>
	private Dictionary<string,object> mAssetIconPath						= null;
	
	private delegate void CallBackReturnButton();
	
	
	
   /**
	 * ゲームメインプロセスを構築
	 * 初期化〜コルーチンの起動
	 **/
	void Start()
	{
		// Any mStartScene value other than 0 or Mission leaves mSubSceneRoot at the value it had
		// from the previous visit.
		if(RankingSceneData.mStartScene == 0)
		{
			mSubSceneRoot = SubSceneRoot.Arena;
		}
		else if(RankingSceneData.mStartScene == RankingSceneData.StartScene.Mission)
		{
			mSubSceneRoot = SubSceneRoot.Mission;
		}
		
		// Must run before StartRanking, because StartRanking uses the frames and components that
		// FindObject caches.
		InitFirstSetUp();
		mPushBackButton = false;
		StartCoroutine(WaitButtonProvision(PROVISION_WAIT));
		StartCoroutine( StartRanking() );
	}
	
	void Update()
	{
		// Rewritten on every frame because the ticker text arrives later from a coroutine.
		if(mTickerFrame != null)
		{
			ViewCommon.setTickerLabel(mTickerFrame, mTickerText);
		}
		
		AndroidCallBackReturnButton();
	}
	
	private void AndroidCallBackReturnButton()
	{
		// The key is handled only when the provision gate is open and no earlier press is still
		// being processed.
		if(mButtonProvision == false || mPushBackButton == true)
		{
			return;
		}
		
		// The Windows editor is accepted alongside Android, so the back key also works in the
		// editor.
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor)
		{
			if(Input.GetKey(KeyCode.Home) || Input.GetKey(KeyCode.Escape) || Input.GetKey(KeyCode.Menu))
			{
				Debug.Log("Back Key Button...");
				// The active children of DialogPanel are checked first. SideWall is skipped, an
				// open LoadingDialog swallows the key, and any other open dialog is closed instead
				// of leaving the scene. Only when no dialog is open does control reach
				// OnReturnButton.
				foreach(Transform nowCanvas in GameObject.Find("DialogPanel").transform)
				{
					var nowFrame = nowCanvas.gameObject;
					// activeSelf also counts a child whose own flag is set even when its parent is
					// inactive.
					if(nowFrame.activeInHierarchy || nowFrame.activeSelf)
					{
						switch(nowFrame.name)
						{
						case "SideWall":break;
						case "LoadingDialog":return;
						default:
							AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
							nowFrame.SetActive(false);
							StartCoroutine(WaitButtonProvision(PROVISION_WAIT));
							return;
						}
					}
				}
				
				// Input.GetKey stays true on every frame while the key is held, so this flag is
				// set before the return call to block repeats until WaitTermProvision clears it.
				mPushBackButton = true;
				
				CallBackReturnButton callBackReturn = OnReturnButton;
				CallBackReturnAdvance(callBackReturn);
			}
		}
	}
	
	/// <summary>
	/// Invokes the callback and then, after PROVISION_WAIT, clears both mPushBackButton and
	/// mPushButton.
	/// </summary>
	private void CallBackReturnAdvance(CallBackReturnButton ReturnButton)
	{
		ReturnButton.Invoke();
		StartCoroutine(WaitTermProvision(PROVISION_WAIT));
	}
	
	/// <summary>
	/// Closes the gate for WaitTime seconds. When two of these run at once, the earlier one reopens
	/// the gate when its own wait ends, even if the later one is still waiting.
	/// </summary>
	private IEnumerator WaitButtonProvision(float WaitTime)
	{
		mButtonProvision = false;
		yield return new WaitForSeconds(WaitTime);
		mButtonProvision = true;
	}
	
	private IEnumerator WaitTermProvision(float WaitTime)
	{
		yield return new WaitForSeconds(WaitTime);
		mPushBackButton = false;
		mPushButton = false;
	}
	
	
	
	
		
  /**
	 * メッセージ読込＆表示
	 **/
	protected virtual IEnumerator SetTickerMessage(string messageName)
	{
		// Runs GetTickerMessage as a nested coroutine, then reads the value it last yielded
		// through Current and casts it to a string.
		IEnumerator coroutine = ViewCommonMono.instance.GetTickerMessage(messageName);
		yield return StartCoroutine(coroutine);
		
		mTickerText = (string)coroutine.Current;
	}
	
   /**
	 * ボタン押下時の処理
	 * 他のシーンへ移動する
	 **/
	public void OnReturnButton()
	{
		// Unlike the other handlers, this one also needs the provision gate to be open.
		if(mButtonProvision == false || mPushButton == true)
		{
			return;
		}
		mPushButton = true;
		
		StartCoroutine(WaitButtonProvision(PROVISION_WAIT));
		
		// サウンド再生
		AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
		
		// With no recorded history, the button goes to TopMenu.
		if(RankingSceneData.mBeforeSceneList.Count == 0)
		{
			mSceneResources.ChangeScene("TopMenu");
		}
		else
		{
			// The top of the history stack decides where to go. Scene entries change scenes, while
			// ArenaRanking and MissionRanking entries switch the view in place.
			switch(RankingSceneData.mBeforeSceneList[RankingSceneData.mBeforeSceneList.Count - 1])
			{
			case RankingSceneData.BeforeScene.TopMenu:
				mSceneResources.ChangeScene("TopMenu");
				break;
			
			case RankingSceneData.BeforeScene.Arena:
				// Tells the Arena scene that it is being entered from the ranking screen.
				ArenaSceneData.mArenaBeforeScene = ArenaSceneData.BeforeScene.Ranking;
				mSceneResources.ChangeScene("Arena");
				break;
			
			case RankingSceneData.BeforeScene.BattleSelect:
				BattleSelectSceneData.mSubScene = BattleSelectSceneData.SubScene.LimitMissionSelect;
				mSceneResources.ChangeScene("BattleSelect");
				break;
			
			case RankingSceneData.BeforeScene.BattleSelectStartConfirm:
				BattleSelectSceneData.mSubScene = BattleSelectSceneData.SubScene.StartConfirm;
				mSceneResources.ChangeScene("BattleSelect");
				break;
			
			case RankingSceneData.BeforeScene.ArenaRanking:
				ArenaRankingSet();
				break;
			
			case RankingSceneData.BeforeScene.MissionRanking:
				MissionRankingSet();
				break;
			}
		}

		// Pops the entry just used, so the stack shrinks by one for each return; an empty list is
		// left as it is.
		if(RankingSceneData.mBeforeSceneList.Count > 0 && RankingSceneData.mBeforeSceneList.Count >= RankingSceneData.mBeforeSceneList.Count )
		{
			RankingSceneData.mBeforeSceneList.RemoveAt(RankingSceneData.mBeforeSceneList.Count - 1);
		}
	}
	
   /**
	 * アリーナランキングボタン押下時の処理
	 **/
	public void ButtonArenaRanking()
	{
		// Only mPushButton is checked here. The lock stays set until StartRanking reaches a tab
		// setter after the new view has loaded.
		if(mPushButton == true)
		{
			return;
		}
		
		StartCoroutine(WaitButtonProvision(PROVISION_WAIT));
		mPushButton = true;
		
		// サウンド再生
		AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
		
		ArenaRankingSet();
		// Pushes MissionRanking, so the next return press calls MissionRankingSet and switches
		// back to the mission view.
		RankingSceneData.mBeforeSceneList.Add(RankingSceneData.BeforeScene.MissionRanking);
	}
	
	/// <summary>
	/// The order matters. The root is set first because SetHeaderStatus and SetTabStatus choose the
	/// frame from it, and SetSubScene runs before SetTabStatus because the tabs are read from
	/// RankingSceneData.mBeforeSubScene. The view is reset to the total tab, the latest ranking and
	/// page 0 before StartRanking reloads it.
	/// </summary>
	private void ArenaRankingSet()
	{
		mSubSceneRoot = SubSceneRoot.Arena;
		
		SetSubScene(SubScene.ArenaRankingTotal);
		TopMenuHeader.CheckHint();
		
		mNowRankingFrame = mArenaRankingFrame;
		mNewRanking = true;
		RankingSceneData.mIsNewRanking = mNewRanking;
		RankingSceneData.mBeforeCurrentPage = 0;
		SetHeaderStatus();
		SetTabStatus();
		
		StartCoroutine( StartRanking() );
	}
	
   /**
	 * ミッションランキングボタン押下時の処理
	 **/
	public void ButtonMissionRanking()
	{
		if(mPushButton == true)
		{
			return;
		}
		
		StartCoroutine(WaitButtonProvision(PROVISION_WAIT));
		mPushButton = true;
		
		// サウンド再生
		AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
		
		MissionRankingSet();
		// Pushes ArenaRanking, so the next return press switches back to the arena view.
		RankingSceneData.mBeforeSceneList.Add(RankingSceneData.BeforeScene.ArenaRanking);
	}
	
	/// <summary>
	/// Mirrors ArenaRankingSet for the mission frame and the MissionRankingTotal tab.
	/// </summary>
	private void MissionRankingSet()
	{
		mSubSceneRoot = SubSceneRoot.Mission;
		
		SetSubScene(SubScene.MissionRankingTotal);
		TopMenuHeader.CheckHint();
		
		mNowRankingFrame = mMissionRankingFrame;
		mNewRanking = true;
		RankingSceneData.mIsNewRanking = mNewRanking;
		RankingSceneData.mBeforeCurrentPage = 0;
		SetHeaderStatus();
		SetTabStatus();
		
		StartCoroutine( StartRanking() );
	}
	
   /**
	 * 初期画面に必要な物をつかむ
	 **/
	private void InitFirstSetUp()
	{
		mPushBackButton		= false;
		// Starts locked. The lock is released only when StartRanking ends in a tab setter, so
		// buttons cannot act before the ranking data has loaded.
		mPushButton			= true;
		
		GameObject obj	= GameObject.Find("SceneResources");
		if(obj != null)
		{
			mSceneResources	= obj.GetComponent(typeof(SceneResources)) as SceneResources;
		}
		
		mRankingManager = GetComponent(typeof(RankingManager)) as RankingManager; 
		JsonManager.Create("IconAssetInfo.json", "message");
		mAssetIconPath = JsonManager.GetDictionary( mSceneResources.GetAssetID );
		FindObject();
		
		// Max marks that no tab is stored; any other value is restored into mSubScene.
		if(RankingSceneData.mBeforeSubScene != RankingSceneData.BeforeSubScene.Max)
		{
			SetSubScene((SubScene)RankingSceneData.mBeforeSubScene);
		}
		
		TopMenuHeader.CheckHint();
		
		// When the flag is already set, the stored tab, page and latest flag are cleared, so
		// SetTabStatus and StartRanking fall back to the total tab. When it is not set, the stored
		// values are kept for this load and the flag is set, so the next load clears them.
		if(RankingSceneData.mIsInitBeforeData == true)
		{
			RankingSceneData.mBeforeSubScene = RankingSceneData.BeforeSubScene.Max;
			RankingSceneData.mBeforeCurrentPage = 0;
			RankingSceneData.mIsNewRanking = true;
		}
		else
		{
			RankingSceneData.mIsInitBeforeData = true;
		}
		
		SetHeaderStatus();
		SetTabStatus();
		// The ticker message is looked up by the name of the loaded scene.
		StartCoroutine( SetTickerMessage(Application.loadedLevelName));
	}
	
	/// <summary>
	/// Each lookup uses a fixed hierarchy path; if a child is missing, the .gameObject access
	/// throws.
	/// </summary>
	private void FindObject()
	{
		mDialogPanel		= GameObject.Find ("DialogPanel");
		mLoadingDialog		= mDialogPanel.transform.FindChild("LoadingDialog").gameObject;
		mRankingRewardDialog		= mDialogPanel.transform.FindChild("RankingRewardDialog").gameObject;
		mBottomAnchorFrame	= GameObject.Find ("BottomAnchor").gameObject;
		mTickerFrame		= mBottomAnchorFrame.transform.FindChild ("BottomManu/Ticker").gameObject;
		mArenaRankingFrame	= gameObject.transform.FindChild("ArenaRanking").gameObject;
		mMissionRankingFrame= gameObject.transform.FindChild("MissionRanking").gameObject;
		mArenaRanking		= mArenaRankingFrame.GetComponent(typeof(ArenaRanking)) as ArenaRanking; 
		mMissionRanking		= mMissionRankingFrame.GetComponent(typeof(MissionRanking)) as MissionRanking; 
	}
	
   /**
	 * サーバーからのランキングデータ受信を待ち
	 * ランキング表示を開始する
	 **/
	private IEnumerator StartRanking()
	{
		Debug.Log("StartRanking : ");
		
		bool end = false;
		
		switch ( mSubSceneRoot )
		{
		case SubSceneRoot.Arena:
			mMissionRankingFrame.SetActive(false);
			mArenaRankingFrame.SetActive(true);
			
			mNowRankingFrame = mArenaRankingFrame;
			
			InitRankingList();
			// The callback sets end to true on success and on failure alike, so the wait below
			// finishes either way.
			yield return StartCoroutine(NetSequence.instance.arenaHome((success) => { end = (success) ? true : true; }, true));
			break;
		
		case SubSceneRoot.Mission:
			mArenaRankingFrame.SetActive(false);
			mMissionRankingFrame.SetActive(true);
			
			mNowRankingFrame = mMissionRankingFrame;
			
			InitRankingList();
			yield return StartCoroutine(NetSequence.instance.missionRankingHome((success) => { end = (success) ? true : true; }, true));
			break;
		}
		
		// Covers a callback that fires after the nested coroutine has returned.
		while(end == false)
		{
			yield return null;
		}
		
		// These lookups wait until the data has arrived and mNowRankingFrame points at the frame
		// that was just activated.
		mButtonRank01	= mNowRankingFrame.transform.FindChild("ButtonRank01").gameObject;
		mGridRanking	= mNowRankingFrame.transform.FindChild("RankList/ScrollWindow/ScrollView/GridRanking").gameObject;
		
		InitSetUpRankingPage();
		
		switch ( mSubSceneRoot )
		{
		case SubSceneRoot.Arena:
			mArenaRanking.SetArena();
			break;
		
		case SubSceneRoot.Mission:
			mMissionRanking.SetMission();
			break;
		}
		
		// Reopens the stored tab, and any other value falls back to total. Each setter also clears
		// mPushButton, which releases the lock set in InitFirstSetUp or by the button handlers.
		switch(RankingSceneData.mBeforeSubScene)
		{
		case RankingSceneData.BeforeSubScene.ArenaRankingTotal:
			SetRankingTotal();
			break;
		
		case RankingSceneData.BeforeSubScene.MissionRankingTotal:
			SetRankingTotal();
			break;
		
		case RankingSceneData.BeforeSubScene.ArenaRankingCombo:
			SetRankingCombo();
			break;
		
		case RankingSceneData.BeforeSubScene.MissionRankingCombo:
			SetRankingCombo();
			break;
		
		case RankingSceneData.BeforeSubScene.ArenaRankingDamage:
			SetRankingDamage();
			break;
		
		case RankingSceneData.BeforeSubScene.MissionRankingDamage:
			SetRankingDamage();
			break;
		
		default:
			SetRankingTotal();
			break;
		}
		
		// Started without waiting for it; it rewires ButtonRank01 after a PROVISION_WAIT delay.
		StartCoroutine( SetButtonStatusRanking() );
	}
	
   /**
	 * ヘッダーの表示項目をセット
	 **/
	private void SetHeaderStatus()
	{
		JsonManager.Create("ArenaMessage.json", "message");
		if(RankingSceneData.mIsNewRanking == true)
		{
			NGUIMisc.setLabel("UI Root/TopAnchor/TopMenuButtonBg/Header_Label", JsonManager.GetDictionary("ARENA_MSG_TITLE_RANKING_NEW")["jp"].ToString());
			
			switch ( mSubSceneRoot )
			{
			case SubSceneRoot.Arena:
				mArenaRankingFrame.transform.FindChild("ButtonRank01/Label").GetComponent<UILabel>().text = JsonManager.GetDictionary("ARENA_MSG_BUTTON_VIEW_LAST")["jp"].ToString();
				break;
			
			case SubSceneRoot.Mission:
				mMissionRankingFrame.transform.FindChild("ButtonRank01/Label").GetComponent<UILabel>().text = JsonManager.GetDictionary("ARENA_MSG_BUTTON_VIEW_LAST")["jp"].ToString();
				break;
			}
		}
		else
		{
			NGUIMisc.setLabel("UI Root/TopAnchor/TopMenuButtonBg/Header_Label", JsonManager.GetDictionary("ARENA_MSG_TITLE_RANKING_LAST")["jp"].ToString());
			
			switch ( mSubSceneRoot )
			{
			case SubSceneRoot.Arena:
				mArenaRankingFrame.transform.FindChild("ButtonRank01/Label").GetComponent<UILabel>().text = JsonManager.GetDictionary("ARENA_MSG_BUTTON_VIEW_NEW")["jp"].ToString();
				break;
			
			case SubSceneRoot.Mission:
				mMissionRankingFrame.transform.FindChild("ButtonRank01/Label").GetComponent<UILabel>().text = JsonManager.GetDictionary("ARENA_MSG_BUTTON_VIEW_NEW")["jp"].ToString();
				break;
			}
		}
	}
	
	/// <summary>
	/// Maps the stored tab onto Total, Combo and Damage toggle values. Arena and mission tabs give
	/// the same pattern, and Max or any other value selects Total.
	/// </summary>
	private void SetTabStatus()
	{
		switch(RankingSceneData.mBeforeSubScene)
		{
		case RankingSceneData.BeforeSubScene.ArenaRankingTotal:
			SetTabStatus(new List<bool>(){true, false, false});
			break;
		
		case RankingSceneData.BeforeSubScene.MissionRankingTotal:
			SetTabStatus(new List<bool>(){true, false, false});
			break;
		
		case RankingSceneData.BeforeSubScene.ArenaRankingCombo:
			SetTabStatus(new List<bool>(){false, true, false});
			break;
		
		case RankingSceneData.BeforeSubScene.MissionRankingCombo:
			SetTabStatus(new List<bool>(){false, true, false});
			break;
		
		case RankingSceneData.BeforeSubScene.ArenaRankingDamage:
			SetTabStatus(new List<bool>(){false, false, true});
			break;
		
		case RankingSceneData.BeforeSubScene.MissionRankingDamage:
			SetTabStatus(new List<bool>(){false, false, true});
			break;
		
		default:
			SetTabStatus(new List<bool>(){true, false, false});
			break;
		}
	}
	
	/// <summary>
	/// Expects at least three entries, in the order Total (Synthesis), Combo, Damage. It also
	/// activates the frame of the current root.
	/// </summary>
	private void SetTabStatus(List<bool> isStatus)
	{
		GameObject nowFrame = null;
		switch(mSubSceneRoot)
		{
		case SubSceneRoot.Arena:
			nowFrame = mArenaRankingFrame;
			break;
		
		case SubSceneRoot.Mission:
			nowFrame = mMissionRankingFrame;
			break;
		}
		
		nowFrame.SetActive(true);
		nowFrame.transform.FindChild("RankList/Tabs/Synthesis").GetComponent<UIToggle>().value = isStatus[0];
		nowFrame.transform.FindChild("RankList/Tabs/Combo").GetComponent<UIToggle>().value = isStatus[1];
		nowFrame.transform.FindChild("RankList/Tabs/Damage").GetComponent<UIToggle>().value = isStatus[2];
	}
	
   /**
	 * ランキング(総合)をセット
	 **/
	private void SetRankingTotal()
	{
		switch(mSubSceneRoot)
		{
		case SubSceneRoot.Arena:
			SetSubScene(SubScene.ArenaRankingTotal);
			mArenaRanking.SetRankingTotal();
			break;
		
		case SubSceneRoot.Mission:
			SetSubScene(SubScene.MissionRankingTotal);
			mMissionRanking.SetRankingTotal();
			break;
		}
		
		TopMenuHeader.CheckHint();
		mPushButton = false;
	}
	
   /**
	 * ランキング(コンボ)をセット
	 **/
	private void SetRankingCombo()
	{
		switch(mSubSceneRoot)
		{
		case SubSceneRoot.Arena:
			SetSubScene(SubScene.ArenaRankingCombo);
			mArenaRanking.SetRankingCombo();
			break;
		
		case SubSceneRoot.Mission:
			SetSubScene(SubScene.MissionRankingCombo);
			mMissionRanking.SetRankingCombo();
			break;
		}
		
		TopMenuHeader.CheckHint();
		mPushButton = false;
	}
	
   /**
	 * ランキング(ダメージ)をセット
	 **/
	private void SetRankingDamage()
	{
		switch(mSubSceneRoot)
		{
		case SubSceneRoot.Arena:
			SetSubScene(SubScene.ArenaRankingDamage);
			mArenaRanking.SetRankingDamage();
			break;
		
		case SubSceneRoot.Mission:
			SetSubScene(SubScene.MissionRankingDamage);
			mMissionRanking.SetRankingDamage();
			break;
		}
		
		TopMenuHeader.CheckHint();
		mPushButton = false;
	}
	
   /**
	 * mSubSceneのセット
	 **/
	private void SetSubScene(SubScene subScene)
	{
		// The cast below keeps the numeric value: ArenaRankingDamage, which is 2, becomes
		// BeforeSubScene value 2.
		mSubScene = subScene;
		RankingSceneData.mBeforeSubScene = (RankingSceneData.BeforeSubScene)mSubScene;
	}
	
   /**
	 * 初期表示のラベルセット
	 **/
	private void InitSetUpRankingPage()
	{
		// Each label path here points at the ArenaRanking frame or at the reward dialog.
		NGUIMisc.setLabel("CenterAnchor/ArenaRanking/ButtonBottom/NowPage", 1L);
		
		JsonManager.Create("ArenaMessage.json", "message");
		NGUIMisc.setLabel("UI Root/CenterAnchor/ArenaRanking/RankList/Tabs/Synthesis/SynthesisAct/Label", JsonManager.GetDictionary("ARENA_MSG_BUTTON_TOTAL")["jp"].ToString());
		NGUIMisc.setLabel("UI Root/CenterAnchor/ArenaRanking/RankList/Tabs/Synthesis/SynthesisDis/Label", JsonManager.GetDictionary("ARENA_MSG_BUTTON_TOTAL")["jp"].ToString());
		NGUIMisc.setLabel("UI Root/CenterAnchor/ArenaRanking/RankList/Tabs/Combo/ComboAct/Label", JsonManager.GetDictionary("ARENA_MSG_BUTTON_COMBO")["jp"].ToString());
		NGUIMisc.setLabel("UI Root/CenterAnchor/ArenaRanking/RankList/Tabs/Combo/ComboDis/Label", JsonManager.GetDictionary("ARENA_MSG_BUTTON_COMBO")["jp"].ToString());
		NGUIMisc.setLabel("UI Root/CenterAnchor/ArenaRanking/RankList/Tabs/Damage/DamageAct/Label", JsonManager.GetDictionary("ARENA_MSG_BUTTON_DAMAGE")["jp"].ToString());
		NGUIMisc.setLabel("UI Root/CenterAnchor/ArenaRanking/RankList/Tabs/Damage/DamageDis/Label", JsonManager.GetDictionary("ARENA_MSG_BUTTON_DAMAGE")["jp"].ToString());
		NGUIMisc.setLabel("UI Root/CenterAnchor/ArenaRanking/RankList/Message1", JsonManager.GetDictionary("ARENA_MSG_RANK_TOTALING")["jp"].ToString());
		NGUIMisc.setLabel("UI Root/CenterAnchor/ArenaRanking/RankList/ScrollWindow/Rank00/Label", JsonManager.GetDictionary("ARENA_MSG_RANKING_TOTALING")["jp"].ToString());
		
		NGUIMisc.setLabel("UI Root/CenterAnchor/ArenaRanking/ButtonReward/Label", JsonManager.GetDictionary("ARENA_MSG_BUTTON_REWARD_LIST")["jp"].ToString());
		mRankingRewardDialog.transform.FindChild("CommonWindow/TiltleBg/HeaderText").GetComponent<UILabel>().text					= JsonManager.GetDictionary("ARENA_MSG_DIALOG_TITLE_REWARD")["jp"].ToString();
		mRankingRewardDialog.transform.FindChild("ScrollView/RewardList/RewardListAll/Title").GetComponent<UILabel>().text			= JsonManager.GetDictionary("ARENA_MSG_DIALOG_REWARD_LIST_TITLE_TOTAL")["jp"].ToString();
		mRankingRewardDialog.transform.FindChild("ScrollView/RewardList/RewardListCombo/Title").GetComponent<UILabel>().text		= JsonManager.GetDictionary("ARENA_MSG_DIALOG_REWARD_LIST_TITLE_COMBO")["jp"].ToString();
		mRankingRewardDialog.transform.FindChild("ScrollView/RewardList/RewardListDamage/Title").GetComponent<UILabel>().text		= JsonManager.GetDictionary("ARENA_MSG_DIALOG_REWARD_LIST_TITLE_DAMAGE")["jp"].ToString();
	}
	
   /**
	 * 総計中の表示
	 **/
	private void SetTotaling()
	{
		// Shows the Rank00 row of the current frame.
		mNowRankingFrame.transform.FindChild("RankList/ScrollWindow/Rank00").gameObject.SetActive(true);
	}
	
   /**
	 * (総合)ボタン押下時の処理
	 **/
	public void ButtonRankingTotal()
	{
		if(mPushButton == true)
		{
			return;
		}
		mPushButton = true;
		
		// サウンド再生
		AudioToolkitRequest.PlaySE("CALLERO_SE_0070");
		
		// A tab change restarts at page 0 before the new tab is loaded.
		RankingSceneData.mBeforeCurrentPage = 0;
		SetRankingTotal();
	}
	
   /**
	 * (コンボ)ボタン押下時の処理
	 **/
	public void ButtonRankingCombo()
	{
		if(mPushButton == true)
		{
			return;
		}
		mPushButton = true;
		
		// サウンド再生
		AudioToolkitRequest.PlaySE("CALLERO_SE_0070");
		
		RankingSceneData.mBeforeCurrentPage = 0;
		SetRankingCombo();
	}
	
   /**
	 * (ダメージ)ボタン押下時の処理
	 **/
	public void ButtonRankingDamage()
	{
		if(mPushButton == true)
		{
			return;
		}
		mPushButton = true; 
		
		// サウンド再生
		AudioToolkitRequest.PlaySE("CALLERO_SE_0070");
		
		RankingSceneData.mBeforeCurrentPage = 0;
		SetRankingDamage();
	}
	
   /**
	 * (最新)ボタン押下時の処理
	 **/
	public void ButtonNewRanking()
	{
		// Ignored when the latest ranking is already shown. Otherwise the flag is flipped, the
		// list and page are cleared and the component loads the data.
		if(mPushButton == true || mNewRanking == true)
		{
			return;
		}
		mPushButton = true;
		
		// サウンド再生
		AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
		
		mNewRanking = true;
		RankingSceneData.mIsNewRanking = mNewRanking;
		
		InitRankingList();
		RankingSceneData.mBeforeCurrentPage = 0;
		switch(mSubSceneRoot)
		{
		case SubSceneRoot.Arena:
			mArenaRanking.ButtonNewRanking();
			break;
		
		case SubSceneRoot.Mission:
			mMissionRanking.ButtonNewRanking();
			break;
		}
	}
	
   /**
	 * (前回)ボタン押下時の処理
	 **/
	public void ButtonLastRanking()
	{
		// The opposite of ButtonNewRanking: ignored when the previous ranking is already shown.
		if(mPushButton == true || mNewRanking == false)
		{
			return;
		}
		mPushButton = true;
		
		// サウンド再生
		AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
		
		mNewRanking = false;
		RankingSceneData.mIsNewRanking = mNewRanking;
		
		InitRankingList();
		RankingSceneData.mBeforeCurrentPage = 0;
		switch(mSubSceneRoot)
		{
		case SubSceneRoot.Arena:
			mArenaRanking.ButtonLastRanking();
			break;
		
		case SubSceneRoot.Mission:
			mMissionRanking.ButtonLastRanking();
			break;
		}
	}
	
   /**
	 * 先頭ボタン押下処理
	 **/
	public void OnFirstButton()
	{
		if(mPushButton == true)
		{
			return;
		}
		// This method does not clear mPushButton. In the code shown here, only the tab setters,
		// SetRankingList, ButtonReward and WaitTermProvision clear it.
		mPushButton = true;
		
		// サウンド再生
		AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
		
		switch(mSubSceneRoot)
		{
		case SubSceneRoot.Arena:
			mArenaRanking.OnFirstButton();
			break;
		
		case SubSceneRoot.Mission:
			mMissionRanking.OnFirstButton();
			break;
		}
	}
	
   /**
	 * 前のページへ押下処理
	 **/
	public void OnBackButton()
	{
		if(mPushButton == true)
		{
			return;
		}
		mPushButton = true;
		
		// サウンド再生
		AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
		
		switch(mSubSceneRoot)
		{
		case SubSceneRoot.Arena:
			mArenaRanking.OnBackButton();
			break;
		
		case SubSceneRoot.Mission:
			mMissionRanking.OnBackButton();
			break;
		}
	}
	
   /**
	 * 次のページへ押下処理
	 **/
	public void OnNextButton()
	{
		if(mPushButton == true)
		{
			return;
		}
		mPushButton = true;
		
		// サウンド再生
		AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
		
		switch(mSubSceneRoot)
		{
		case SubSceneRoot.Arena:
			mArenaRanking.OnNextButton();
			break;
		
		case SubSceneRoot.Mission:
			mMissionRanking.OnNextButton();
			break;
		}
	}
	
   /**
	 * 最後尾ボタン押下処理
	 **/
	public void OnLastButton()
	{
		if(mPushButton == true)
		{
			return;
		}
		mPushButton = true;
		
		// サウンド再生
		AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
		
		switch(mSubSceneRoot)
		{
		case SubSceneRoot.Arena:
			mArenaRanking.OnLastButton();
			break;
		
		case SubSceneRoot.Mission:
			mMissionRanking.OnLastButton();
			break;
		}
	}
	
   /**
	 * (報酬一覧)ボタン押下時の処理
	 **/
	public void ButtonReward()
	{
		if(mPushButton == true)
		{
			return;
		}
		mPushButton = true;
		
		// サウンド再生
		AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
		
		mRankingRewardDialog.SetActive(true);
		// The scroll bar is reset to 0 each time the dialog opens.
		mDialogPanel.transform.FindChild("RankingRewardDialog/ScrollBar").GetComponent<UIScrollBar>().value = 0f;
		
		// Releases the lock at once, since opening the dialog does not wait for anything.
		mPushButton = false;
	}
	
   /**
	 *	ダイアログを閉じるボタンを押した時の処理
	 **/
	public void ButtonCloseRewardDialog()
	{
		CloseDialog(mRankingRewardDialog);
	}
	
   /**
	 *	ダイアログを閉じる処理
	 **/
	public void CloseDialog(GameObject dialog)
	{
		// サウンド再生
		AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
		
		// ダイアログを閉じる
		dialog.SetActive(false);
	}
	
   /**
	 * ダイアログ閉じるボタン押下時の処理
	 **/
	public void DialogCloseButton()
	{
		// サウンド再生
		AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
		
		// UIButton.current is the button whose click is being handled. This handler removes itself
		// from that button and hides the button's parent.
		EventDelegate.Remove(UIButton.current.onClick, DialogCloseButton);
		UIButton.current.gameObject.transform.parent.gameObject.SetActive(false);
	}
	
   /**
	 * 報酬開始終了時間のセット
	 **/
	public static void SetDate(DateTime datetime)
	{
		JsonManager.Create("ArenaMessage.json", "message");
		
		// For example, 2 March at 14:05 becomes "03/02 14:05", which is then inserted as {0} into
		// the ARENA_MSG_TIME_LIMIT text.
		string labelDate = string.Format("{0:MM/dd HH:mm}", datetime);
		
		Debug.Log("date : " + labelDate);
		
		string labelTime = string.Format(JsonManager.GetDictionary("ARENA_MSG_TIME_LIMIT")["jp"].ToString(), labelDate);
		
		NGUIMisc.setLabel("UI Root/CenterAnchor/ArenaRanking/RankList/Message1", JsonManager.GetDictionary("ARENA_MSG_RANK_TOTALING")["jp"].ToString());
		NGUIMisc.setLabel("UI Root/CenterAnchor/ArenaRanking/RankList/Message2", labelTime);
	}
	
   /**
	 * ページ数のセット
	 **/
	public void SetPage(long currentPage)
	{
		// The last page is read from the mission network task for both views; 0 is treated as 1,
		// which disables all paging buttons.
		long lastPage = Network.NetworkTask<Network.Mission>.instance.getLastPage();
		lastPage = (lastPage == 0) ? 1 : lastPage;
		
		mNowRankingFrame.transform.FindChild("ButtonBottom/NowPage").GetComponent<UILabel>().text = Convert.ToString(currentPage);
		
		SetButtonStatus(currentPage, lastPage);
	}
	
   /**
	 * ページ送りボタン状態のセット
	 **/
	private void SetButtonStatus(long currentPage, long lastPage)
	{
		Debug.Log("currentPage : " + currentPage);
		Debug.Log("lastPage : " + lastPage);
		
		var obj1 = mNowRankingFrame.transform.FindChild("ButtonBottom/ButtonFirst").gameObject;
		var obj2 = mNowRankingFrame.transform.FindChild("ButtonBottom/ButtonBack").gameObject;
		var obj3 = mNowRankingFrame.transform.FindChild("ButtonBottom/ButtonNext").gameObject;
		var obj4 = mNowRankingFrame.transform.FindChild("ButtonBottom/ButtonLast").gameObject;
		
		// Each "Dis" child is a disabled overlay, and activating it shows that button as
		// unavailable. For example, with page 3 of 3 the first case fails, current is not 1, and
		// current equals last, so only Next and Last are disabled.
		if(lastPage < 2)
		{
			obj1.transform.FindChild("ButtonFirstDis").gameObject.SetActive(true);
			obj2.transform.FindChild("ButtonBackDis").gameObject.SetActive(true);
			obj3.transform.FindChild("ButtonNextDis").gameObject.SetActive(true);
			obj4.transform.FindChild("ButtonLastDis").gameObject.SetActive(true);
		}
		else if(currentPage == 1)
		{
			obj1.transform.FindChild("ButtonFirstDis").gameObject.SetActive(true);
			obj2.transform.FindChild("ButtonBackDis").gameObject.SetActive(true);
			obj3.transform.FindChild("ButtonNextDis").gameObject.SetActive(false);
			obj4.transform.FindChild("ButtonLastDis").gameObject.SetActive(false);
		}
		else if(currentPage == lastPage)
		{
			obj1.transform.FindChild("ButtonFirstDis").gameObject.SetActive(false);
			obj2.transform.FindChild("ButtonBackDis").gameObject.SetActive(false);
			obj3.transform.FindChild("ButtonNextDis").gameObject.SetActive(true);
			obj4.transform.FindChild("ButtonLastDis").gameObject.SetActive(true);
		}
		else
		{
			obj1.transform.FindChild("ButtonFirstDis").gameObject.SetActive(false);
			obj2.transform.FindChild("ButtonBackDis").gameObject.SetActive(false);
			obj3.transform.FindChild("ButtonNextDis").gameObject.SetActive(false);
			obj4.transform.FindChild("ButtonLastDis").gameObject.SetActive(false);
		}
	}
	

	
   /**
	 * ボタンのEvent削除
	 **/
	private void onClickRemove(UIButton button)
	{
		Debug.Log("onClickRemove : Start");
		EventDelegate ED1;
		EventDelegate ED2;
		switch(mSubSceneRoot)
		{
		case SubSceneRoot.Arena:
			ED1 = new EventDelegate(mArenaRanking.ButtonNewRanking);
			ED2 = new EventDelegate(mArenaRanking.ButtonLastRanking);
			
			if(button.onClick.Contains(ED1) == true)
			{
				Debug.Log("ButtonNewRanking : true");
				EventDelegate.Remove(button.onClick, mArenaRanking.ButtonNewRanking);
			}
			else
			{
				Debug.Log("ButtonNewRanking : false");
			}
			
			if(button.onClick.Contains(ED2) == true)
			{
				Debug.Log("ButtonLastRanking : true");
				EventDelegate.Remove(button.onClick, mArenaRanking.ButtonLastRanking);
			}
			else
			{
				Debug.Log("ButtonLastRanking : false");
			}
			break;
		
		case SubSceneRoot.Mission:
			ED1 = new EventDelegate(mMissionRanking.ButtonNewRanking);
			ED2 = new EventDelegate(mMissionRanking.ButtonLastRanking);
			
			if(button.onClick.Contains(ED1) == true)
			{
				Debug.Log("ButtonNewRanking : true");
				EventDelegate.Remove(button.onClick, mMissionRanking.ButtonNewRanking);
			}
			else
			{
				Debug.Log("ButtonNewRanking : false");
			}
			
			if(button.onClick.Contains(ED2) == true)
			{
				Debug.Log("ButtonLastRanking : true");
				EventDelegate.Remove(button.onClick, mMissionRanking.ButtonLastRanking);
			}
			else
			{
				Debug.Log("ButtonLastRanking : false");
			}
			break;
		}
	}
	
	/// <summary>
	/// Strips the old handlers and then waits PROVISION_WAIT before SetButtonStatusRanking
	/// continues.
	/// </summary>
	private IEnumerator ButtonRankingTypeReset()
	{
		mButtonRank01 = mNowRankingFrame.transform.FindChild("ButtonRank01").gameObject;
		
		var rank01 = mButtonRank01.GetComponent<UIButton>();
		
		onClickRemove(rank01);
		
		yield return new WaitForSeconds(PROVISION_WAIT);
	}
	
   /**
	 * ボタンのEventを登録
	 **/
	public IEnumerator SetButtonStatusRanking()
	{
		// Waits for the reset and then hands the UIButton to the current component, which
		// registers its own handlers.
		yield return StartCoroutine( ButtonRankingTypeReset() );
		
		mButtonRank01 = mNowRankingFrame.transform.FindChild("ButtonRank01").gameObject;
		
		var rank01 = mButtonRank01.GetComponent<UIButton>();
		
		switch(mSubSceneRoot)
		{
		case SubSceneRoot.Arena:
			mArenaRanking.SetButtonStatusRanking(rank01);
			break;
		
		case SubSceneRoot.Mission:
			mMissionRanking.SetButtonStatusRanking(rank01);
			break;
		}
		
		yield return null;
	}
	
   /**
	 * ランキング表示リストの初期化
	 **/
	private void InitRankingList()
	{
		// mNowRankingFrame must already point at the current frame; StartRanking sets it before
		// the first call.
		switch ( mSubSceneRoot )
		{
		case SubSceneRoot.Arena:
			mArenaRanking.InitRankingData();
			break;
		
		case SubSceneRoot.Mission:
			mMissionRanking.InitRankingData();
			break;
		}
		
		mNowRankingFrame.transform.FindChild("RankList/ScrollWindow/ScrollBar").gameObject.SetActive(false);
		
		for(int i = 0; i < PAGE_VIEW; i++)
		{
			// Builds RankPlate01 to RankPlate05 and hides each child of its DanIcon before hiding
			// the plate itself.
			var obj = mNowRankingFrame.transform.FindChild("RankList/ScrollWindow/ScrollView/GridRanking/RankPlate0" + (i+1) + "/DanIcon").gameObject;
			
			for(int j = 0; j < obj.transform.childCount; j++)
			{
				var child = obj.transform.GetChild(j);
				child.gameObject.SetActive(false);
			}
			
			mNowRankingFrame.transform.FindChild("RankList/ScrollWindow/ScrollView/GridRanking/RankPlate0" + (i+1)).gameObject.SetActive(false);
		}
	}
	
   /**
	 * ランキング表示リストのセット
	 **/
	protected virtual IEnumerator	SetRankingList()
	{
		Debug.Log("SetRankingList : start");
		
		// The start time returned here is passed back to LoadingDialogOff below.
		System.DateTime	startDt = ViewCommonMono.instance.LoadingDialogOn(mLoadingDialog);
		InitRankingList();
		
		switch ( mSubSceneRoot )
		{
		case SubSceneRoot.Arena:
			yield return StartCoroutine(mArenaRanking.ViewRanking());
			break;
		
		case SubSceneRoot.Mission:
			yield return StartCoroutine(mMissionRanking.ViewRanking());
			break;
		}
		
		// The scroll view returns to its start after new rows are filled in.
		mNowRankingFrame.transform.FindChild("RankList/ScrollWindow/ScrollView").GetComponent<UIScrollView>().ResetPosition();
		
		yield return StartCoroutine( ViewCommonMono.instance.LoadingDialogOff(mLoadingDialog, startDt) );
		
		// Releases the button lock only after the list and the loading dialog have finished.
		mPushButton = false;
	}

	
   /**
	 * 報酬一覧のラベルセット
	 **/
	public IEnumerator SetRewardList(long mstId)
	{
		JsonManager.Create("ArenaMessage.json", "message");
		mNowRankingFrame.transform.FindChild("ButtonReward").gameObject.SetActive(true);
		IList mstRewards = null;
		switch(mSubSceneRoot)
		{
		case SubSceneRoot.Arena:	mstRewards = mArenaRanking.GetArenaRewards(mstId); break;
		case SubSceneRoot.Mission:	mstRewards = mMissionRanking.GetMissionRewards(mstId); break;
		}
		
		// The type numbers are 1 for total, 3 for combo and 2 for damage.
		List<object> mstRewardsTotal = Tools.Misc.recordSearches(mstRewards, "type", 1L) as List<object>;
		List<object> mstRewardsCombo = Tools.Misc.recordSearches(mstRewards, "type", 3L) as List<object>;
		List<object> mstRewardsDamage = Tools.Misc.recordSearches(mstRewards, "type", 2L) as List<object>;
		
		Debug.Log("mstRewardsTotal.Count : " + mstRewardsTotal.Count);
		Debug.Log("mstRewardsCombo.Count : " + mstRewardsCombo.Count);
		Debug.Log("mstRewardsDamage.Count : " + mstRewardsDamage.Count);
		
		// Each list is sorted by ranking_min before grouping, because CheckTypeToRank counts only
		// neighbouring entries with equal values.
		SortRankingMin(mstRewardsTotal);
		SortRankingMin(mstRewardsCombo);
		SortRankingMin(mstRewardsDamage);
		
		List<long> typeTotal = CheckTypeToRank(mstRewardsTotal);
		List<long> typeCombo = CheckTypeToRank(mstRewardsCombo);
		List<long> typeDamage = CheckTypeToRank(mstRewardsDamage);
		
		SetRewardListDialogLabel(mstRewardsTotal, typeTotal, "RewardListAll");
		SetRewardListDialogLabel(mstRewardsCombo, typeCombo, "RewardListCombo");
		SetRewardListDialogLabel(mstRewardsDamage, typeDamage, "RewardListDamage");
		
		yield return null;
	}
	
	/// <summary>
	/// Sorts by ranking_min in ascending order. For example, 1 against 11 gives -10, so 1 comes
	/// first.
	/// </summary>
	private void SortRankingMin(List<object> list)
	{
		list.Sort(delegate(object a, object b)
		{
			Dictionary<string, object> dicA = a as Dictionary<string, object>;
			Dictionary<string, object> dicB = b as Dictionary<string, object>;
			
			return (int)((long)dicA["ranking_min"] - (long)dicB["ranking_min"]);
		});
	}
	
	/// <summary>
	/// Sorts by ranking_max in descending order, from the difference b minus a.
	/// </summary>
	private void SortRankingMax(List<object> list)
	{
		list.Sort(delegate(object a, object b)
		{
			Dictionary<string, object> dicA = a as Dictionary<string, object>;
			Dictionary<string, object> dicB = b as Dictionary<string, object>;
			
			return (int)((long)dicB["ranking_max"] - (long)dicA["ranking_max"]);
		});
	}
	
	/// <summary>
	/// Counts runs of equal ranking_min in a sorted list. For [1, 1, 2, 5] it returns [2, 1, 1],
	/// and an empty list returns [0]. The result's Count is the number of groups, with at least 1,
	/// which SetRewardListDialogLabelOff uses to decide which rows to blank.
	/// </summary>
	private List<long> CheckTypeToRank(List<object> list)
	{
		List<long> result = new List<long>();
		result.Add(0);
		
		long oldTypeId = 0;
		bool isFirst = true;
		int idx = 0;
		
		foreach(Dictionary<string, object> dic in list)
		{
			if(oldTypeId != (long)dic["ranking_min"])
			{
				// isFirst keeps the first entry in bucket 0 even when its ranking_min differs from
				// the starting value 0.
				if(isFirst == true)
				{
					isFirst = false;
				}
				else
				{
					result.Add(0);
					idx++;
				}
			}
			
			result[idx]++;
			oldTypeId = (long)dic["ranking_min"];
		}
		
		return result;
	}
	
   /**
	 * 報酬一覧のTable１行にラベルをセット
	 **/
	private void SetRewardListDialogLabel(List<object> list, List<long> type, string path)
	{
		IList mstRewardSets = null;
		string mstRewardSetIdName = string.Empty;
		
		switch(mSubSceneRoot)
		{
		case SubSceneRoot.Arena:
			mstRewardSets = mArenaRanking.GetMstArenaRewardSets();
			mstRewardSetIdName = "mst_arena_reward_set_id";
			break;
		
		case SubSceneRoot.Mission:
			mstRewardSets = mMissionRanking.GetMstMissionRewardSets();
			mstRewardSetIdName = "mst_mission_event_reward_set_id";
			break;
		}
		
		IList mstItems		= Network.NetworkTask<Network.Item>.instance.getMstItems();
		IList mstCards		= Network.NetworkTask<Network.Card>.instance.getMstCards();
		IList mstFighters	= Network.NetworkTask<Network.Fighter>.instance.getMstFighters();
		
		int count = 0;
		string nowLabel = string.Empty;
		string totalLabel = string.Empty;
		long sumCard = 0;
		
		foreach(Dictionary<string, object> dic in list)
		{
			IList rewards = Tools.Misc.recordSearches(mstRewardSets, mstRewardSetIdName, (long)dic[mstRewardSetIdName]);
			
			int cnt = rewards.Count;
			long oldType = 0;
			long oldId = 0;
			bool isOld = false;
			
			foreach(Dictionary<string, object> dic2 in rewards)
			{
				// Consecutive entries with the same type and id are merged into one line. For
				// example, card A x1, then card A x2, then a gem x50 gives the card name, the
				// amount text and 3, then a line break, then the gem text with 50.
				if(oldType != 0)
				{
					if(oldType == (long)dic2["object_type"] && oldId == (long)dic2["object_id"])
					{
						sumCard += (long)dic2["object_amount"];
						isOld = true;
					}
					else
					{
						isOld = false;
						// A pending card line is written out with its total only when the entry
						// that follows differs.
						if(oldType == 3)
						{
							nowLabel += sumCard;
							totalLabel += nowLabel;
							nowLabel = string.Empty;
							sumCard = 0;
						}
						totalLabel += Environment.NewLine;
					}
				}
				
				oldType = (long)dic2["object_type"];
				oldId = (long)dic2["object_id"];
				
				// Reloaded for every entry; the Arena messages are loaded again further down,
				// before the rank labels are read.
				JsonManager.Create("ShopMessage.json", "message");
				string GEM_SET = JsonManager.GetDictionary("SHOP_MSG_GEM_NAME")["jp"].ToString();
				string MSG_AMOUNT = JsonManager.GetDictionary("SHOP_MSG_GEM_BUYGEMDIALOG_15")["jp"].ToString();
				if(isOld == false)
				{
					// Type 1 is an item with its unit suffix, 2 is a gem, 3 is a card whose amount
					// is added up until the run ends, and 4 is a fighter.
					switch(oldType)
					{
					case 1:
						var work0 = Tools.Misc.recordSearch(mstItems, "mst_item_id", (long)dic2["object_id"]) as Dictionary<string, object>;
						totalLabel += (string)work0["item_name"] + MSG_AMOUNT + (long)dic2["object_amount"] + " " + (string)work0["unit_suffix"];
						break;
					
					case 2:
						totalLabel += (GEM_SET + MSG_AMOUNT + (long)dic2["object_amount"]);
						break;
					
					case 3:
						var work2 = Tools.Misc.recordSearch(mstCards, "mst_card_id", (long)dic2["object_id"]) as Dictionary<string, object>;
						sumCard += (long)dic2["object_amount"];
						nowLabel = nowLabel + (string)work2["card_name"] + MSG_AMOUNT;
						break;
					
					case 4:
						var work3 = Tools.Misc.recordSearch(mstFighters, "mst_fighter_id", (long)dic2["object_id"]) as Dictionary<string, object>;
						totalLabel += (string)work3["fighter_name"] + MSG_AMOUNT + (long)dic2["object_amount"];
						break;
					}
				}
				
				--cnt;
				// cnt counts down the entries. When the last one is a card, the pending card text
				// is written out with its total here, because no later entry would do it.
				if(cnt <= 0 && (long)dic2["object_type"] == 3)
				{
					nowLabel += sumCard;
					totalLabel += nowLabel;
				}
			}
			
			count++;
			JsonManager.Create("ArenaMessage.json", "message");
			
			// A single rank is formatted once, for example 4. A range such as 4 to 10 is the
			// formatted minimum, then MARK01, then the formatted maximum.
			if((long)dic["ranking_min"] == (long)dic["ranking_max"])
			{
				// count.ToString("00") maps 1 to Rank01.
				mRankingRewardDialog.transform.FindChild("ScrollView/RewardList/" + path + "/Labels/Rank" + count.ToString("00")).GetComponent<UILabel>().text = string.Format(JsonManager.GetDictionary("ARENA_MSG_RANK")["jp"].ToString(), (long)dic["ranking_min"]);
			}
			else
			{
				string MARK01 = JsonManager.GetDictionary("DIALOG_MSG_MARK_01")["jp"].ToString();
				
				mRankingRewardDialog.transform.FindChild("ScrollView/RewardList/" + path + "/Labels/Rank" + count.ToString("00")).GetComponent<UILabel>().text = 
					string.Format(JsonManager.GetDictionary("ARENA_MSG_RANK")["jp"].ToString(), (long)dic["ranking_min"]) +
					MARK01 +
					string.Format(JsonManager.GetDictionary("ARENA_MSG_RANK")["jp"].ToString(), (long)dic["ranking_max"]);
			}
			
			mRankingRewardDialog.transform.FindChild("ScrollView/RewardList/" + path + "/Labels/Rank" + count.ToString("00") + "Reward").GetComponent<UILabel>().text = totalLabel;
			
			// The text buffers are reset so that the next rank row starts empty.
			sumCard = 0;
			nowLabel = string.Empty;
			totalLabel = string.Empty;
		}
		
		SetRewardListDialogLabelOff(type, path);
	}
	
	private void SetRewardListDialogLabelOff(List<long> type, string path)
	{
		// Blanks the rows from Rank10 down to the row after type.Count with "-". For example, a
		// type.Count of 3 blanks Rank10 to Rank04, and a count of 10 or more blanks nothing.
		if(type.Count < RANKING_REWARD_FRAME_MAX)
		{
			for(int i = RANKING_REWARD_FRAME_MAX; i > type.Count; i--)
			{
				mRankingRewardDialog.transform.FindChild("ScrollView/RewardList/" + path + "/Labels/Rank" + i.ToString("00")).GetComponent<UILabel>().text = "-";
				mRankingRewardDialog.transform.FindChild("ScrollView/RewardList/" + path + "/Labels/Rank" + i.ToString("00") + "Reward").GetComponent<UILabel>().text = "-";
			}
		}
	}
	
   /**
	 * SceneResourcesの取得
	 **/
	protected SceneResources GetSceneResources()
	{
		// Gives subclasses access to the static SceneResources found in InitFirstSetUp.
		return mSceneResources;	
	}
	
	protected RankingManager GetRankingManager()
	{
		// Returns the static component reference cached in InitFirstSetUp.
		return mRankingManager;	
	}
}
