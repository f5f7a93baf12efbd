/*
 * Runs the arena home screen of a Unity scene built with NGUI. On Start it resolves panels and
 * dialogs by path and fills labels from the message JSON files. It then draws the leader fighter,
 * the skill deck, the deck bonus and the special-item row. Next it either jumps straight to the
 * Ranking scene or fetches arena data and shows rank, dan grade and notice dialogs one after
 * another. Input is gated by the static flags mPushButton, mButtonProvision and mPushBackButton,
 * which coroutines, dialog callbacks and network callbacks clear again. The battle button
 * refreshes the user, picks a random arena round, checks stamina and starts the mission with the
 * reserved special items, or offers to buy stamina.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Network;
using Tools;
using System;
using Object = UnityEngine.Object;

/// <summary>
/// MonoBehaviour whose own transform holds ArenaStartConfirm and ArenaRanking. refreshGem expects
/// TopAnchor/TopMenu/Jewel under its parent, so the component must sit at that place in the UI
/// hierarchy.
/// </summary>
public class ArenaManager : MonoBehaviour
{
	/// <summary>
	/// Parameterless callback, built only to pass OnReturnButton into CallBackReturnAdvance when
	/// the hardware back key is handled.
	/// </summary>
	private delegate void CallBackReturnButton ();
	
	/// <summary>
	/// The numeric values are cast to long and matched against the "type" field of ranking records
	/// in SetStatusDan and CheckRankingBonus, so renumbering them changes which records are found.
	/// </summary>
	public enum SubScene {
		ArenaTop		= 0,
		RankingTotal	= 1,
		RankingCombo	= 2,
		RankingDamage	= 3,
	}
	
	/// <summary>
	/// Seconds that WaitButtonProvision keeps buttons disabled, and the delay before
	/// WaitTermProvision clears the press flags.
	/// </summary>
	private const float PROVISION_WAIT 	= 0.5f;
	/// <summary>
	/// Fixed point amounts printed beside each win or loss line in CheckBonusPoint; they are
	/// constants and are not read from the history records.
	/// </summary>
	private const int POINT_WIN 		= 5;
	private const int POINT_LOSE		= 3;
	/// <summary>
	/// Roughly one frame at 60 fps (1/60 s). The deck switch buttons ignore presses until
	/// mLoadWaitCounter has grown past this since the last accepted switch.
	/// </summary>
	private const float LOAD_WAIT_TIME	= 0.016666666f;
	
	/// <summary>
	/// Found by object name in InitFirstSetUp. It carries the deck index, the skill box container,
	/// the asset id and scene changes, and the methods below use it directly, so a SceneResources
	/// object must exist when Start runs.
	/// </summary>
	private SceneResources mSceneResources;

	/// <summary>
	/// Static, so it is shared by every instance and keeps its value across scene loads. It is
	/// false while WaitButtonProvision waits; the back key handler and OnReturnButton ignore input
	/// while it is false.
	/// </summary>
	private static bool mButtonProvision;
	/// <summary>
	/// Set once a back key press has been handled, so holding the key does not repeat the action.
	/// It is cleared by WaitTermProvision, by the end of the news sequence and on each path that
	/// re-enables input.
	/// </summary>
	private static bool mPushBackButton	= false;
	
	//	ダイアログ
	private GameObject mDialogPanel;
	/// <summary>
	/// Dialogs are children of DialogPanel, resolved once in FindObject and shown or hidden with
	/// SetActive rather than created on demand.
	/// </summary>
	private GameObject mLoadingDialog;
	private GameObject mCommonOkDialog;
	private GameObject mCommonOkCancelDialog;
	private GameObject mDanListDialog;
	private GameObject mRankingRewardDialog;

	private GameObject mBottomAnchorFrame;
    private GameObject mTickerFrame;
	/// <summary>
	/// Filled asynchronously by SetTickerMessage and copied into the ticker label by Update every
	/// frame; it stays null until that coroutine finishes.
	/// </summary>
	private string		mTickerText;
	
	//	ARENAトップ
	private GameObject mArenaStartConfirm;
	
	//	ARENAランキング
	private GameObject mArenaRanking;
	
	//	ボタン連打制御
	private static bool mPushButton;
	
	//	SKILL情報ボタン連打制御
	private static int mSkillIconButtonCounter;
	/// <summary>
	/// -1 means no skill icon is held. Otherwise it holds the slot index parsed from the held
	/// icon's name, and Update counts frames only while it is 0 or more.
	/// </summary>
	private static int mSelectSkillIconNo;
	
	//	SPItem情報ボタン連打制御
	private static int mSpItemIconButtonCounter;
	/// <summary>
	/// -1 means no special-item button is held. Otherwise it holds the number parsed from the
	/// button name, which only has to be non-negative to start the hold count; the dialog itself
	/// reads selectSpItem.
	/// </summary>
	private static int mSelectSpItemIconNo;
	/// <summary>
	/// Button most recently released. setSpItemInfoDialog hides that button's icon in the info
	/// dialog before the next one is shown.
	/// </summary>
	private GameObject releaseSpItem;
	/// <summary>
	/// Button most recently pressed. Its name selects the master item record and the icon that
	/// setSpItemInfoDialog shows.
	/// </summary>
	private GameObject selectSpItem;
	/// <summary>
	/// SetSpItem runs again after every purchase. This flag keeps its press and release triggers
	/// from being attached more than once per button.
	/// </summary>
	private bool spItemEventSetFlag;
	
	//	使用キャラ変更
	private List<GameObject> mNowObjects;
	
	//	スキルアイコン
	private Object mSkillIconResouce;
	
	//	使用SP選択用イベント
	private GameObject mSkillSelect;
	
	//	SPコンボ取得 購入確認ダイアログ
	private GameObject mBuySpItemDialog;
	/// <summary>
	/// Master item record chosen in buySpItem and read later by onPressBuySPItemOk, so the purchase
	/// dialog must be opened through buySpItem before OK is pressed.
	/// </summary>
	private Dictionary<string, object> mBuySPItem;
	
	//	SPアイテム用
	private bool mSpItemInfoDialogON = false;
	
	//	ARENAトップ状態遷移
	public static SubScene mSubScene;
	
	/// <summary>
	/// Round picked at random in ButtonBattle. setBuyStaminaDialog and the stamina purchase
	/// callback read it too, so they rely on ButtonBattle having run first.
	/// </summary>
	private Dictionary<string, object> mArenaRound;
	
	//	使用キャラ変更
	private GameObject mCharacterListDialog;
	
	//	ヘルプ用
	private string mGoToURL;
	
	//	ポートレートイメージパス
	private Dictionary<string, object>	mAssetIconPath;
	
	//ランキング
	private GameObject mButtonBottom;
	private GameObject mButtonFirst;
	private GameObject mButtonBack;
	private GameObject mButtonNext;
	private GameObject mButtonLast;
	private GameObject mGridRanking;
	/// <summary>
	/// DeckBonus panel under ArenaStartConfirm. It is assigned in InitFirstSetUp before
	/// SetStatusDeck draws into it.
	/// </summary>
	private GameObject mDeckBonusObj;
	
	private long		mCurrentRankingMstId;
	private long		mCurrentPage			= 1;
	private long		mCurrentRankingType		= 1;
	/// <summary>
	/// Chooses the current (true) or previous (false) reward set table in SetRewardList.
	/// OnReturnButton sets it back to true when leaving the ranking view.
	/// </summary>
	private bool		mNewRanking				= true;
	
	private GameObject mButtonRank01;
	private bool mNoData = false;
	
	//	SPアイテム購入

	private Dictionary<string, object>						mSelectPrefabData;
	private Dictionary<string, Dictionary<string, object>>	mPrefabDataAll;
	
	//	デッキボーナス情報ダイアログ
	private GameObject mBonusInfoDialog;
	/// <summary>
	/// Deck bonus data for the current deck from ViewCommon.SetDeckBonus. It is recomputed whenever
	/// the deck changes and is handed to every ViewDeckBonusInfo tab handler.
	/// </summary>
	private Dictionary<string, Dictionary<string, object>> mDeckBonusExercise;
	
	//	SPアイテム左右ボタン用
	private float mSpItemBarStartPoint	= 0f;
	/// <summary>
	/// Scroll-bar thresholds computed in SetSpItem. At or below the start point the back arrow is
	/// hidden, at or above the end point the next arrow is hidden, and in between both show.
	/// </summary>
	private float mSpItemBarEndPoint	= 1f;
	
	/// <summary>
	/// Builds the whole screen first, then disables buttons for PROVISION_WAIT so a tap carried
	/// over from the previous scene is not taken.
	/// </summary>
	void
	Start() {
		InitFirstSetUp();

		//	システムの戻るボタン
		mPushBackButton = false;
		StartCoroutine( WaitButtonProvision( PROVISION_WAIT ) );
	}
	
	/// <summary>
	/// Starts at LOAD_WAIT_TIME and grows by deltaTime in Update, so the first deck switch is
	/// accepted after any elapsed frame time. Each accepted switch resets it to 0.
	/// </summary>
	private float mLoadWaitCounter		= LOAD_WAIT_TIME;

	void
	Update()
	{
		mLoadWaitCounter += Time.deltaTime;
		
		// The ticker text is rewritten every frame, so the label follows mTickerText as soon as
		// the ticker coroutine delivers it.
		if( null != mTickerFrame )
		{
			ViewCommon.setTickerLabel( mTickerFrame, mTickerText );
		}
		
		// The back key is polled every frame; the gates inside stop it from firing on every frame
		// the key stays down.
		AndroidCallBackReturnButton();
		
		//	スキルボタン（長押しでスキル情報表示） カウント操作処理
		if( mSelectSkillIconNo >= 0 )
		{
			// Long-press timer. A press sets the counter to 1 and each frame adds one; on the 30th
			// Update after the press it equals 30, so the dialog opens once. The counter then
			// moves to 31 so the dialog does not reopen, and counting stops at 60.
			if( mSkillIconButtonCounter == 30 )
			{
				//	スキル情報ダイアログ表示
				setSkillInfoDialog( true, mSelectSkillIconNo );
				mSkillIconButtonCounter++;
			}
			else
			if( mSkillIconButtonCounter >= 0 && mSkillIconButtonCounter < 60		)
			{
				mSkillIconButtonCounter++;
			}
		}

		// Same hold timer for special items. It also sets mSpItemInfoDialogON, so the click that
		// NGUI sends on release is swallowed once by pressSpItem or buySpItem instead of reserving
		// or buying.
		if( mSelectSpItemIconNo >= 0 )
		{
			if( mSpItemIconButtonCounter == 30 )
			{
				//	SPアイテム情報ダイアログ表示
				//	ボタン連続表示防止用
				mSpItemInfoDialogON	= true;
				
				setSpItemInfoDialog( true, mSelectSpItemIconNo );
				mSpItemIconButtonCounter++;
			}
			else
			if( mSpItemIconButtonCounter >= 0 && mSpItemIconButtonCounter < 60		)
			{
				mSpItemIconButtonCounter++;
				Debug.Log(" : mSpItemIconButtonCounter :" + mSpItemIconButtonCounter );
			}
		}
	}
	
	//Android専用処理
	private void AndroidCallBackReturnButton()
	{
		//	アンドロイド＆バックキー押下＆ダイアログタグ付きが開いている場合、ダイアログを全部閉じる
		if( mButtonProvision == false ) {
			return;
		}
		if( true == mPushBackButton ) {
			return;
		}
		
		// Android devices and the Windows editor only. Input.GetKey reports true on every frame
		// the key is held, which is why the mPushBackButton and mButtonProvision checks come
		// first.
		if( Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor)
		{
			if(Input.GetKey(KeyCode.Home) || Input.GetKey(KeyCode.Escape) || Input.GetKey(KeyCode.Menu))
			{
				Debug.Log("Back Key Button...");
				
				// Walks the direct children of DialogPanel in order, and the first active child
				// decides the outcome. SideWall is skipped, LoadingDialog swallows the key, and
				// CharacterListDialog is closed through its close handler. Any other active dialog
				// is simply hidden. Only when no dialog is open does the key act as the return
				// button.
				GameObject DialogPanel = GameObject.Find("DialogPanel");
				foreach (Transform child in DialogPanel.transform)
				{
					GameObject ChildObj = child.gameObject;
					if(true == ChildObj.activeInHierarchy || true == ChildObj.activeSelf)
					{
						switch(ChildObj.name)
						{
						case "SideWall":
							break;
						case "LoadingDialog":
							return;
						case "CharacterListDialog":
							onClickCharacterChangeCloseButton();
							// Restarting the provision wait disables the key for PROVISION_WAIT,
							// so one press closes only one dialog.
							StartCoroutine( WaitButtonProvision( PROVISION_WAIT ) );
							return;
						default:
							AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
							ChildObj.SetActive(false);
							StartCoroutine( WaitButtonProvision( PROVISION_WAIT ) );
							return;
						}
					}
				}
				
				// Marked as handled before OnReturnButton runs; WaitTermProvision clears it
				// PROVISION_WAIT seconds later.
				mPushBackButton = true;
				
				CallBackReturnButton callBackReturnButton = null;
				callBackReturnButton = new CallBackReturnButton(OnReturnButton);

				CallBackReturnAdvance( callBackReturnButton );
			}
		}
	}
	
	void
	CallBackReturnAdvance(CallBackReturnButton ReturnButton) {
		// Runs the callback at once, then schedules WaitTermProvision, which clears both
		// mPushBackButton and mPushButton after the wait.
		ReturnButton();
		StartCoroutine( WaitTermProvision( PROVISION_WAIT ) );
	}
	
	//	一定時間ボタンを無効化
	private System.Collections.IEnumerator
	WaitButtonProvision( float WaitTime ) {
		//	無効化
		mButtonProvision = false;
		
		// Several of these coroutines may overlap. Each sets the flag false when it starts and
		// true when its own wait ends, so the first one to finish re-enables input.
		yield return new WaitForSeconds( WaitTime );
		
		//	有効化
		mButtonProvision = true;
		
	}
	
	//	一定時間後に戻るボタン____有効化／無効化____
	private System.Collections.IEnumerator
		WaitTermProvision( float WaitTime ) {
		// Clears both press flags after the wait, whatever state they were put in meanwhile.
		yield return new WaitForSeconds( WaitTime );

		mPushBackButton	= false;
		mPushButton		= false;
	}

	//=================================================
	//	ArenaHome 初期化
	//=================================================
	private void
	InitFirstSetUp()
	{
		mPushBackButton	= false;
		// mPushButton starts true so every gated button stays locked until CheckNewsDisplay
		// finishes or one of the branches below clears it.
		mPushButton		= true;
		
		//	SecenResources
		GameObject sceneResourcesObject = GameObject.Find("SceneResources");
        // mSceneResources is assigned only when an object named SceneResources exists, and the
        // icon path lookup just below reads from it.
        if( null != sceneResourcesObject )	mSceneResources = sceneResourcesObject.GetComponent(typeof(SceneResources)) as SceneResources;
		
		mNowObjects		= new List<GameObject>();
		
		//Character関連
		mSkillIconResouce = Resources.Load("CharacterScene/SkillIcon");
        // JsonManager.Create runs before each group of GetDictionary lookups from a given file.
        // Here IconAssetInfo.json is loaded, and the entry keyed by the scene's asset id becomes
        // the icon path table used by every SetSkillAssetPath call.
        JsonManager.Create( "IconAssetInfo.json", "message", null );
        mAssetIconPath = JsonManager.GetDictionary( mSceneResources.GetAssetID );
		
		//	ゲームオブジェクト取得
		FindObject();
		
		//	使用キャラ変更
		mSelectPrefabData	= new Dictionary<string, object>();
		
		mPrefabDataAll		= new Dictionary<string, Dictionary<string, object>>();
		
		//	SKILL情報ボタン連打制御初期化
		mSkillIconButtonCounter	= 0;
		// The counters start at zero and the selected numbers at -1, so Update does no hold
		// counting until an icon is pressed.
		mSpItemIconButtonCounter	= 0;
		
		//	SKILL情報指定番号初期化
		mSelectSkillIconNo		= -1;
		mSelectSpItemIconNo		= -1;
		
		//	マッチワンボタン非表示
		mArenaStartConfirm.transform.FindChild("ButtonStart").gameObject.SetActive( false );
		
		
		//	メッセージ
		JsonManager.Create( "ArenaMessage.json", "message", null );
		// Each label takes the "jp" entry of its message record from ArenaMessage.json, which was
		// loaded just above.
		NGUIMisc.setLabel("UI Root/TopAnchor/TopMenuButtonBg/Header_Label", 	JsonManager.GetDictionary("ARENA_MSG_TITLE_HOME")["jp"].ToString() );
		
		NGUIMisc.setLabel("UI Root/CenterAnchor/ArenaStartConfirm/ButtonRanking/Label", 	JsonManager.GetDictionary("ARENA_MSG_BUTTON_RANKING")["jp"].ToString() );
		
		//	ARENAステータス
		NGUIMisc.setLabel("UI Root/CenterAnchor/ArenaStartConfirm/ButtonDan/Dan",	JsonManager.GetDictionary("ARENA_MSG_DAN")["jp"].ToString() );
		NGUIMisc.setLabel("UI Root/CenterAnchor/ArenaStartConfirm/ArenaStatus/Rank",		JsonManager.GetDictionary("ARENA_MSG_BUTTON_TOTAL")["jp"].ToString() + ":" );
		NGUIMisc.setLabel("UI Root/CenterAnchor/ArenaStartConfirm/ArenaStatus/Win",		JsonManager.GetDictionary("ARENA_MSG_TOTAL_RECORD")["jp"].ToString() + ":" );
		NGUIMisc.setLabel("UI Root/CenterAnchor/ArenaStartConfirm/ArenaStatus/Message1",	JsonManager.GetDictionary("ARENA_MSG_RANK_TOTALING")["jp"].ToString() );
		
		NGUIMisc.setLabel("UI Root/CenterAnchor/ArenaStartConfirm/ArenaStatus/DanPoint",	JsonManager.GetDictionary("ARENA_MSG_DAN_POINT")["jp"].ToString() + ":" );
		NGUIMisc.setLabel("UI Root/CenterAnchor/ArenaStartConfirm/ArenaStatus/NextDan",	JsonManager.GetDictionary("ARENA_MSG_NEXT_DAN")["jp"].ToString() + ":" );
		
		//	SPコンボ
		NGUIMisc.setLabel("UI Root/CenterAnchor/ArenaStartConfirm/SpecialItem/Label",	JsonManager.GetDictionary("ARENA_MSG_SPECIAL_ITEM_SELECT")["jp"].ToString() );
		
		//	バトルボタン
		NGUIMisc.setLabel("UI Root/CenterAnchor/ArenaStartConfirm/ButtonStart/Label",	JsonManager.GetDictionary("ARENA_MSG_BUTTON_BATTLE")["jp"].ToString() );
		NGUIMisc.setLabel("UI Root/CenterAnchor/ArenaStartConfirm/ButtonStart/Stamina",	JsonManager.GetDictionary("ARENA_MSG_BUTTON_BATTLE_STAMINA")["jp"].ToString() );
		
		//	段位リスト(ダイアログ
		mDanListDialog.transform.FindChild("CommonWindow/TiltleBg/HeaderText").GetComponent<UILabel>().text							= JsonManager.GetDictionary("ARENA_MSG_DIALOG_TITLE_DAN_LIST")["jp"].ToString();
		mDanListDialog.transform.FindChild("CommonWindow/Message01").GetComponent<UILabel>().text									= JsonManager.GetDictionary("ARENA_MSG_DIALOG_DAN_REWARD_MSG_01")["jp"].ToString();
		mDanListDialog.transform.FindChild("CommonWindow/Message02").GetComponent<UILabel>().text									= JsonManager.GetDictionary("ARENA_MSG_DIALOG_DAN_REWARD_MSG_02")["jp"].ToString();
		mDeckBonusObj = mArenaStartConfirm.transform.FindChild("DeckBonus").gameObject;
		
		// Draws in this order: leader fighter icon and stats, skill deck and deck bonus, the SP
		// combo button, then the special-item row. mDeckBonusObj must already be set before the
		// deck is drawn.
		SetStatusFighter();
		SetStatusDeck();
		
		setSpComboStartItem();
		
		SetSpItem();
		
		//	==================
		//	画面毎の場合分け
		//	==================
		if( ArenaSceneData.mArenaBeforeScene == ArenaSceneData.BeforeScene.UserHome )
		{
			mPushButton = false;
			ButtonRanking();
		}
		else
		if( ArenaSceneData.mArenaBeforeScene == ArenaSceneData.BeforeScene.TopMenuRanking )
		{
			mPushButton = false;
			ButtonRanking();
		}
		else
		{
			// Normal entry: fetch arena home data, load the ticker text for this scene and mark
			// the screen as ArenaTop so the return button goes back to TopMenu.
			StartCoroutine( StartArenaHome() );
			
			StartCoroutine( SetTickerMessage( Application.loadedLevelName ) );
			
			mSubScene = SubScene.ArenaTop;
			
			TopMenuHeader.CheckHint();
		}
	}
	
	/// <summary>
	/// Sets up the SP combo button SPItem07, which sits outside the special-item grid. A click
	/// always opens the purchase dialog; holding the button shows its info dialog.
	/// </summary>
	void
	setSpComboStartItem()
	{
 		//	SPコンボをセット
		refreshSpComboItem();
		
        //	SPコンボアイテムボタンイベント
        UIButton button_event = mArenaStartConfirm.transform.FindChild("SpecialItem/SPItem07").GetComponent<UIButton>();
		// The click always goes to buySpItem, whatever the stock, so extra stock of this item is
		// bought from here rather than reserved.
		EventDelegate.Add( button_event.onClick, new EventDelegate.Callback( buySpItem ) );

        //	SPコンボアイテムボタン長押しイベント
        GameObject eventObj	= mArenaStartConfirm.transform.FindChild("SpecialItem/SPItem07").gameObject;
		
        // Press and release both call onPressSpItemIconButton with this object. That method
        // toggles on mSpItemIconButtonCounter, so the press starts the hold count and the release
        // ends it and hides the dialog.
        EventDelegate onPress = new EventDelegate();
        EventDelegate.Parameter param = new EventDelegate.Parameter();
        param.obj = eventObj;
        onPress.Set(this, "onPressSpItemIconButton");
        onPress.parameters.SetValue(param, 0);
        eventObj.AddComponent<UIEventTrigger>();
        eventObj.GetComponent<UIEventTrigger>().onPress.Add(onPress);
		
        EventDelegate onRelease = new EventDelegate();
        EventDelegate.Parameter _param = new EventDelegate.Parameter();
        _param.obj = eventObj;
        onRelease.Set(this, "onPressSpItemIconButton");
        onRelease.parameters.SetValue(_param, 0);
        eventObj.AddComponent<UIEventTrigger>();
        eventObj.GetComponent<UIEventTrigger>().onRelease.Add(onRelease);
	}
	
	/**
	 * SPコンボ初期アイテム storkを更新・表示
	 */
	void
	refreshSpComboItem()
	{
		JsonManager.Create( "ArenaMessage.json", "message", null );
		
		GameObject mobj = mArenaStartConfirm.transform.FindChild( "SpecialItem/SPItem07/ButtonStock/StockVer" ).gameObject;
		
		//	持ち物
		List<object> items = NetworkTask<Item>.instance.getItems() as List<object>;
		// Looks up inventory item 2100 to fill the stock label of the SPItem07 button.
		Dictionary<string, object> item_has = Misc.recordSearch( items, "mst_item_id", 2100L ) as Dictionary<string, object>;
		// When the item is absent or its amount is zero, the button shows the "buy" message
		// instead of a number.
		if( null != item_has && (long)item_has["item_amount"] > 0 ) {
			mobj.GetComponent<UILabel>().text = ((long)item_has["item_amount"]).ToString();
		}
		
		else
		{
			mobj.GetComponent<UILabel>().text = JsonManager.GetDictionary("ARENA_MSG_BUY")["jp"].ToString();
		}
	}

	
	
	//=================================================
	//	ゲームオブジェクト 取得
	//=================================================
	void
	FindObject()
	{
		//	====================
		//	ダイアログ
		//	====================
		mDialogPanel			= GameObject.Find( "DialogPanel" );
		// Transform.FindChild searches by path and also finds inactive children, so hidden dialogs
		// resolve. GameObject.Find only finds active objects, so DialogPanel and BottomAnchor must
		// be active when this runs.
		mLoadingDialog			= mDialogPanel.transform.FindChild( "LoadingDialog" ).gameObject;
		mCommonOkDialog			= mDialogPanel.transform.FindChild( "CommonOkDialog" ).gameObject;
		mCommonOkCancelDialog	= mDialogPanel.transform.FindChild( "DialogOnOkCancelDialog" ).gameObject;
		mBuySpItemDialog		= mDialogPanel.transform.FindChild( "BuySPItemDialog" ).gameObject;
		mDanListDialog			= mDialogPanel.transform.FindChild( "DanListDialog" ).gameObject;
		mRankingRewardDialog	= mDialogPanel.transform.FindChild("RankingRewardDialog").gameObject;
		mBonusInfoDialog		= mDialogPanel.transform.FindChild("BonusInfoDialog").gameObject;
		mCharacterListDialog	= mDialogPanel.transform.FindChild("CharacterListDialog").gameObject;
		
		//	====================
		//	TickerTopFrame
		//	====================
		mBottomAnchorFrame				= GameObject.Find("BottomAnchor").gameObject;
		mTickerFrame				= mBottomAnchorFrame.transform.FindChild("BottomManu/Ticker").gameObject;
		
		// These paths are relative to this component's transform, not to the scene root.
		mArenaStartConfirm	= transform.FindChild( "ArenaStartConfirm" ).gameObject;
		mArenaRanking		= transform.FindChild( "ArenaRanking" ).gameObject;
		
		mButtonBottom	= mArenaRanking.transform.FindChild( "ButtonBottom" ).gameObject;
		mButtonFirst	= mButtonBottom.transform.FindChild( "ButtonFirst" ).gameObject;
		mButtonBack		= mButtonBottom.transform.FindChild( "ButtonBack" ).gameObject;
		mButtonNext		= mButtonBottom.transform.FindChild( "ButtonNext" ).gameObject;
		mButtonLast		= mButtonBottom.transform.FindChild( "ButtonLast" ).gameObject;
		
		mButtonRank01	= mArenaRanking.transform.FindChild( "ButtonRank01" ).gameObject;
		
		mGridRanking	= mArenaRanking.transform.FindChild( "ArenaRankList/ScrollWindow/ScrollView/GridRanking" ).gameObject;
		
	}
	
	//===================================================
	//	TopTicker Message
	//===================================================
	private IEnumerator
	SetTickerMessage( string messageName ) {
		// Runs the ticker coroutine as a nested coroutine. After it finishes, Current holds the
		// last value it yielded, and that value is taken as the ticker text.
		IEnumerator coroutine = ViewCommonMono.instance.GetTickerMessage( messageName );
		yield return StartCoroutine( coroutine );
		mTickerText = (string)coroutine.Current;
	}
	
	//	==============================================
	//	画面遷移
	//	==============================================
	public void
	OnReturnButton()
	{
		//	ボタン押下制限
		if( mButtonProvision == false ) {
			return;
		}
		// A second return press is dropped while another action holds the lock.
		if( true == mPushButton ) {
			return;
		}
		
		mPushButton = true;
		
		StartCoroutine( WaitButtonProvision( PROVISION_WAIT ) );
		
		AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
		
		// On the arena top the return button leaves to TopMenu. From the ranking view it switches
		// back to the top panel, redraws status, arena open state and the dan list, and releases
		// the locks at once.
		if( mSubScene == SubScene.ArenaTop )
		{
			//=================================================
			//		トップに帰る方のリターンボタン
			//=================================================
			mSceneResources.ChangeScene("TopMenu");
		}
		else
		{
			//=================================================
			//		ランキングから戻るリターンボタン
			//=================================================
			mNewRanking	= true;
			
			// Setting mSubScene back to ArenaTop makes the next return press leave the scene.
			mSubScene = SubScene.ArenaTop;
			
			TopMenuHeader.CheckHint();
			
			mArenaRanking.SetActive( false );
			mArenaStartConfirm.SetActive( true );
			
			JsonManager.Create( "ArenaMessage.json", "message", null );
			NGUIMisc.setLabel("UI Root/TopAnchor/TopMenuButtonBg/Header_Label", JsonManager.GetDictionary("ARENA_MSG_TITLE_HOME")["jp"].ToString() );
			
			//	ステータスを再描画
			SetStatusDan();
			//	アリーナの開始をチェック
			CheckArenaOpen();
			//	段位リストを再調整
			StartCoroutine( SetDialogMstData() );
			
			// Locks are released here directly instead of through WaitTermProvision.
			mPushButton		= false;
			mPushBackButton	= false;
		}
	}

	//	==============================================
	//	ARENAトップ出力
	//	==============================================
	IEnumerator
	StartArenaHome()
	{
		bool end = false;
        // The success flag is not used: both branches only end the wait, and SetArenaHomeStatus
        // itself decides from the cached arena user whether anything is drawn.
        yield return StartCoroutine( NetSequence.instance.arenaHome( delegate( bool success ) {
            if( success )
            {
                end = true;
            }
            else
            {
                end = true;
            }
        } , true ) );

        while( end == false ) yield return null;
        // Reached only after the callback has run, because the wait loop above spins until it sets
        // end.
        SetArenaHomeStatus();
    }
	
	private void
	SetArenaHomeStatus()
	{
		Dictionary<string,object> userArena = (Dictionary<string,object>)NetworkTask<Mission>.instance.getArenaUser() as Dictionary<string,object>;
		// With no arena user record nothing is drawn and CheckNewsDisplay is not started, so the
		// locks that it would clear keep their current values.
		if( userArena != null )
		{
			//	ステータス描画
			SetStatusDan();
			//	アリーナが開催であるかチェック
			CheckArenaOpen();
			//	お知らせをチェック
			StartCoroutine( CheckNewsDisplay() );
			
			//	アリーナ開催がありうるので、使用段位リストダイアログを再調整
			StartCoroutine( SetDialogMstData() );
		}
	}
	
	//	==============================================
	//	ARENAトップ再調整へ
	//	==============================================
	private void
	SetStatusDan()
	{
		JsonManager.Create( "ArenaMessage.json", "message", null );
		
		Dictionary<string,object> userArena		= (Dictionary<string,object>)NetworkTask<Mission>.instance.getArenaUser() as Dictionary<string,object>;
        IList ranking = NetworkTask<Mission>.instance.getArenaRankings();
		Dictionary<string,object> rankingTotal = null;
		if( ranking != null )
		{
			// The total ranking is the ranking record whose type is 1 (SubScene.RankingTotal).
			rankingTotal		= (Dictionary<string,object>)Misc.recordSearch( (IList)ranking, "type", (long)SubScene.RankingTotal ) as Dictionary<string,object>;
		}
		List<object> arenaGrades	= (List<object>)NetworkTask<Mission>.instance.getMstArenaGrades() as List<object>;
		
		// The next grade is the master record with arena_grade one above the user's grade; it is
		// null when the user already holds the top grade.
		IDictionary mstArenaGradeNext	= Misc.recordSearch( (IList)arenaGrades, "arena_grade", (long)userArena["arena_grade"] + 1 );
		
		// With no total ranking record the rank reads as the "totaling" message; otherwise the
		// rank number is formatted into ARENA_MSG_RANK.
		string rank				= (rankingTotal == null)? JsonManager.GetDictionary("ARENA_MSG_TOTALING")["jp"].ToString() : string.Format( JsonManager.GetDictionary("ARENA_MSG_RANK")["jp"].ToString(), (long)rankingTotal["rank"] );
				// A total_arena_point of 0 overrides either text with "- " in place of the rank
				// number.
				rank			= ( (long)userArena["total_arena_point"] == 0 )? string.Format( JsonManager.GetDictionary("ARENA_MSG_RANK")["jp"].ToString(), "- " ) : rank;
		
		long winCount			= (long)userArena["win_count"];
		long continueWin		= (long)userArena["consecutive_win"];
		long arenaPoint			= (long)userArena["arena_point"];
		
		string nextDanPoint		= string.Empty;
		long danPointNow		= 0;
		float barMaxDanPointVar	= 0f;
		
		// At the top grade the remaining points read "-" and the bar is full. Otherwise, with 500
		// points needed for the next grade and arena_point 320, the label reads "180 p" and the
		// bar is 320/500 = 0.64. The point label itself shows total_arena_point, not arena_point.
		if( mstArenaGradeNext == null )
		{
			nextDanPoint		= "-";
			barMaxDanPointVar	= 1f;
		}
		else
        {
			//	アリーナグレードマスターデータ
			danPointNow	= (long)mstArenaGradeNext["arena_point"];
			
			//	次の段位までの差分
			long nextDanPointVar	= danPointNow - arenaPoint;
			
			//	文字列
			nextDanPoint			= nextDanPointVar.ToString() + " p";
			
			//	バー
			barMaxDanPointVar		= (float)arenaPoint / (float)danPointNow;
		}
		
		IDictionary mstArenaGradeCur	= Misc.recordSearch( (IList)arenaGrades, "arena_grade", (long)userArena["arena_grade"] );
		
		string danPath	= string.Empty;
		// Grades 7 to 13 have their own icon children; every other grade, including 1 to 6, uses
		// Dan06.
		switch( (long)userArena["arena_grade"] )
		{
		case 7: danPath = "Dan07";		break;
		case 8: danPath = "Dan08";		break;
		case 9: danPath = "Dan09";		break;
		case 10: danPath = "Master";	break;
		case 11: danPath = "Master02";	break;
		case 12: danPath = "Master03";	break;
		case 13: danPath = "Champion";	break;
		default: danPath = "Dan06";		break;
		}
		
		// Only turns the current grade's icon on; SetDanIcon is the method that also turns the
		// previous one off.
		mArenaStartConfirm.transform.FindChild( "ButtonDan/DanIcon/" + danPath ).gameObject.SetActive( true );
		
		NGUIMisc.setLabel("UI Root/CenterAnchor/ArenaStartConfirm/ButtonDan/DanIcon/" + danPath + "/Label",	(string)mstArenaGradeCur["arena_grade_name"] );
		
		NGUIMisc.setLabel("UI Root/CenterAnchor/ArenaStartConfirm/ArenaStatus/RankVar",	rank );
		
		string winStr	= string.Empty;
		// A streak is shown only from two consecutive wins. For example, 12 wins with a streak of
		// 3 gives the win text followed by the streak text in NGUI color markup, where [FFC0CB]
		// opens the color and [-] closes it.
		if( continueWin >= 2 )
		{
			winStr = string.Format( JsonManager.GetDictionary("ARENA_MSG_WIN")["jp"].ToString(), winCount ) 
				   + " [FFC0CB]" + string.Format( JsonManager.GetDictionary("ARENA_MSG_WIN_CONTINUATION")["jp"].ToString(), continueWin ) + "[-]";
		}
		else
		{
			winStr = string.Format( JsonManager.GetDictionary("ARENA_MSG_WIN")["jp"].ToString(), winCount );
		}
		
		NGUIMisc.setLabel("UI Root/CenterAnchor/ArenaStartConfirm/ArenaStatus/WinVar",			winStr );
		
		NGUIMisc.setLabel("UI Root/CenterAnchor/ArenaStartConfirm/ArenaStatus/DanPointVar",	(long)userArena["total_arena_point"] + " p" );
		NGUIMisc.setLabel("UI Root/CenterAnchor/ArenaStartConfirm/ArenaStatus/NextDanVar",	nextDanPoint );
		
		NGUIMisc.setBar("UI Root/CenterAnchor/ArenaStartConfirm/ArenaStatus/DanPointBar",	barMaxDanPointVar );
		
		// The grade and point are stored in static ArenaSceneData so that other scenes can read
		// them.
		ArenaSceneData.mArenaGrade		= (long)userArena["arena_grade"];
		ArenaSceneData.mArenaPoint		= (long)userArena["arena_point"];
	}
	
	//	==============================================
	//	ARENAトップ開催チェック
	//	==============================================
	private void
	CheckArenaOpen()
	{
		//	開催チェック
		Dictionary<string, object> userArena	= (Dictionary<string,object>)	NetworkTask<Mission>.instance.getArenaUser() as Dictionary<string,object>;
		IList arenas							= NetworkTask<Mission>.instance.getMstArenas();
		// The open check uses the master arena record of the arena the user is currently entered
		// in.
		IDictionary mstArena					= Misc.recordSearch( arenas, "mst_arena_id", (long)userArena["mst_arena_id"] );
		
		// 開催期間情報
		DateTime startServerTime	= Convert.ToDateTime( (string)mstArena["start_at"] );
		DateTime endServerTime		= Convert.ToDateTime( (string)mstArena["end_at"] );
		DateTime nowServerTime		= Misc.getPseudoServerTime();
		
		// The battle button is always made visible here; outside the arena period the
		// ButtonStartDis overlay covers it instead.
		mArenaStartConfirm.transform.FindChild("ButtonStart").gameObject.SetActive(true);
		
		//	スタミナ数
		//	ミッションステージパック
		IList mstMissionStage					= NetworkTask<Mission>.instance.getMstMissionEventRounds();
		// The stamina cost shown is taken from the round record that Misc.recordSearch returns for
		// mission_is_arena 1.
		IDictionary mstMission					= Misc.recordSearch( mstMissionStage, "mission_is_arena", 1L );
		long stamina = (long)mstMission["mission_stamina_cost"];
		NGUIMisc.setLabel("UI Root/CenterAnchor/ArenaStartConfirm/ButtonStart/StaminaVar",	stamina );
		
		// Both bounds are strict, so at exactly start_at or end_at the arena counts as closed.
		if( startServerTime < nowServerTime && nowServerTime < endServerTime) {
			//	アリーナ開催中
			mArenaStartConfirm.transform.FindChild("ButtonStart/ButtonStartDis").gameObject.SetActive(false);
			
		} else {
			//	アリーナ未開催
			mArenaStartConfirm.transform.FindChild("ButtonStart/ButtonStartDis").gameObject.SetActive(true);
			
			JsonManager.Create( "ArenaMessage.json", "message", null );
			NGUIMisc.setLabel("UI Root/CenterAnchor/ArenaStartConfirm/ButtonStart/ButtonStartDis/Label",	JsonManager.GetDictionary("ARENA_MSG_RANKING_TOTALING")["jp"].ToString() );
		}
	}
	
	//	==============================================
	//	お知らせ出力
	//	==============================================
	private IEnumerator
	CheckNewsDisplay()
	{
		// After a short delay this shows, in order and each one waiting for the previous dialog to
		// close, the previous ranking reward notices, the bonus point history and the dan rank-up
		// rewards. The locks are released only after all three are done.
		yield return new WaitForSeconds( 0.5f );
		
		//	ELO順位報酬
		yield return StartCoroutine( CheckRankingBonus( (long)SubScene.RankingTotal ) );
		
		// The menu BGM starts only after the ranking reward notices, since CheckRankingBonus may
		// play a reward BGM of its own.
		AudioToolkitRequest.PlayBGM("MM_002", true);
		
		//	ボーナスポイント取得
		yield return StartCoroutine( CheckBonusPoint() );
		
		//	段位昇格
		yield return StartCoroutine( CheckDanRankUp() );
		
		//	出力完了、ロックを解除
		mPushButton		= false;
		// mPushEntryButton is static in MenuButtonsSceneData, so clearing it also affects other
		// scenes that read it.
		mPushBackButton	= false;
		MenuButtonsSceneData.mPushEntryButton = false;
	}
	
	//	==============================================
	//	ランキング順位報酬
	//	==============================================
	private IEnumerator
	CheckRankingBonus( long rankingType )
	{
		// Checks one ranking type and then calls itself for the next type, up to RankingDamage
		// (3), so one call from type 1 can show up to three notices.
		IList myRankingsLast				= NetworkTask<Mission>.instance.getPrevArenaRankings(); // 以前のアリーナランキング情報
		IDictionary myRankingLast			= (myRankingsLast != null) ? (IDictionary)Misc.recordSearch( myRankingsLast, "type", rankingType ) : null;
		// With no previous ranking of this type the whole chain stops here, and later types are
		// not checked.
		if( myRankingLast == null ) yield break;

		IList mstArenas						= NetworkTask<Mission>.instance.getMstArenas();
		// SaveData keeps the last arena id whose notice was confirmed, plus one flag per type. If
		// that id matches and the flag for this type is set, the coroutine ends; this also skips
		// the later types in this call.
		IDictionary mstArena				= Misc.recordSearch( mstArenas, "mst_arena_id", (long)myRankingLast["mst_arena_id"] );
		//	保存チェック 既に出力していたら次へ
		if( (SaveData.instance.isExist( "mst_arena_id" ) == true) && ( (long)SaveData.instance.read("mst_arena_id") == (long)mstArena["mst_arena_id"] ) )
		{
			if( rankingType == (long)SubScene.RankingTotal )
			{
				if( SaveData.instance.isExist("rank_in_total") == true && (bool)SaveData.instance.read("rank_in_total") == true )
				{
					yield break;
				}
			}
			else
			if( rankingType == 2 )
			{
				if( SaveData.instance.isExist("rank_in_damage") == true && (bool)SaveData.instance.read("rank_in_damage") == true )
				{
					yield break;
				}
			}
			else
			if( rankingType == 3 )
			{
				if( SaveData.instance.isExist("rank_in_combo") == true && (bool)SaveData.instance.read("rank_in_combo") == true )
				{
					yield break;
				}
			}
		}
		
		//	今回のArenaの終了かチェック
		DateTime dtNow						= Misc.getPseudoServerTime();
		// Before the arena's reward_at time nothing is shown, because the results of that arena
		// are not final yet.
		DateTime dtArenaLastRewardAt		= Convert.ToDateTime( (string)mstArena["reward_at"] );
		if( dtNow.CompareTo( dtArenaLastRewardAt ) == -1 ) {		//	次のアリーナ
			yield break;
		}
       
		IList mstRewardsAll					= NetworkTask<Mission>.instance.getPrevMstArenaRewards();
		// Narrows the previous reward rows first to this arena's reward id, then to this ranking
		// type.
		IList mstRewardsLast				= Misc.recordSearches( mstRewardsAll, "mst_arena_reward_id", (long)mstArena["mst_arena_reward_id"] );
		List<object> mstRewards			= Misc.recordSearches( mstRewardsLast, "type", rankingType ) as List<object>;
		// Sorted by ranking_max from largest to smallest, so the first row is the widest bracket.
		SortRankingMax( mstRewards );
        
		// Only the first row is checked. If the rank is worse than the widest bracket there is no
		// reward, and the chain moves on to the next type. For example, with brackets of 1000, 100
		// and 10, rank 1500 skips to the next type and rank 40 goes on to the notice. An empty
		// list skips the loop and also reaches the notice.
		foreach( Dictionary<string, object> data in mstRewards )
		{
			if( (long)myRankingLast["rank"] > (long)data["ranking_max"] )
			{
				if( rankingType < (long)SubScene.RankingDamage )
				{
					//	次ランキング順位 ランキングを高くしてもう一度差分調査
					yield return StartCoroutine( CheckRankingBonus( rankingType + 1 ) );
				}
				yield break;
			}
			break; //念のため1個だけ見たら出る
		}
		
		//
		//	お知らせ表示
		//
		//	終了日を告知
       
		string format = "{0:MM/dd}";
		string dateStart = string.Format( format, Convert.ToDateTime( (string)mstArena["start_at"] ) );
		string dateEnd = string.Format( format, Convert.ToDateTime( (string)mstArena["end_at"] ) );
		
		JsonManager.Create( "ArenaMessage.json", "message", null );
		
		string type = string.Empty;
		switch( rankingType )
		{
		case 1: type = JsonManager.GetDictionary("ARENA_MSG_BUTTON_TOTAL")["jp"].ToString(); break;
		case 2: type = JsonManager.GetDictionary("ARENA_MSG_BUTTON_DAMAGE")["jp"].ToString(); break;
		case 3: type = JsonManager.GetDictionary("ARENA_MSG_BUTTON_COMBO")["jp"].ToString(); break;
		}
		string title	= JsonManager.GetDictionary("ARENA_MSG_DIALOG_TITLE_RANKIN")["jp"].ToString();

		// The message is formatted with the start and end dates as month/day, the type label and
		// the rank. The BGM after it depends on the rank: 10 or better, 50 or better, or anything
		// worse.
		string message	= string.Format(
		                                JsonManager.GetDictionary("ARENA_MSG_DIALOG_MSG_RANKIN")["jp"].ToString(),
		dateStart, dateEnd, type, (long)myRankingLast["rank"] );
		
		// 順位に応じてBGM変更
		if( (long)myRankingLast["rank"] <= 10 ) {
			//金BGM
			AudioToolkitRequest.PlayBGM("MJ_001", true);
		} else if ( (long)myRankingLast["rank"] <= 50 ) {
			//銀BGM
			AudioToolkitRequest.PlayBGM("MJ_002", true);
		} else {
			//銅BGM
			AudioToolkitRequest.PlayBGM("MJ_004", true);
		}

		// Confirming with OK records the arena id and this type's flag and saves them, so the
		// notice is not shown again. If saving fails, an HttpException is thrown from inside the
		// dialog callback.
		ViewCommonMono.instance.CreateCommonOkDialog( title, message, delegate ( ViewCommonMono.ButtonResultId buttonId )
        {
			if ( buttonId == ViewCommonMono.ButtonResultId.ok ) {
				//	ダイアログ出力済み記録
				SaveData.instance.write( "mst_arena_id", (long)myRankingLast["mst_arena_id"] );
				
				if( rankingType == (long)SubScene.RankingTotal )
				{
					SaveData.instance.write("rank_in_total", true);
				}
				else
				if( rankingType == 2 )
				{
					SaveData.instance.write("rank_in_damage", true);
				}
				else
				if( rankingType == 3 )
				{
					SaveData.instance.write("rank_in_combo", true);
				}
				//	保存
				if ( SaveData.instance.save() == false ) {
					throw new HttpException ( new HttpError ( HttpError.ERROR.CANNOT_SAVE, "cannot save" ) );
				}
			}
		});
		
		// Polls the CommonOkDialog object found in FindObject, and moves on once it has been
		// hidden.
		while( true == mCommonOkDialog.activeSelf ) {
			yield return null;
		}
		
		// After a notice is shown, the chain continues with the next ranking type.
		if( rankingType < (long)SubScene.RankingDamage )
		{
			//	次ランキング順位 ランキングを高くしてもう一度差分調査
			yield return StartCoroutine( CheckRankingBonus( rankingType + 1 ) );
		}
    }
	
	private void
	SortRankingMax( List<object> list ) {
		// Sorts in place by ranking_max, largest first, using the difference of the two values
		// cast to int.
		list.Sort( delegate( object a, object b ) {
			Dictionary<string,object> _a = a as Dictionary<string, object>;
			Dictionary<string,object> _b = b as Dictionary<string, object>;
			return (int)((long)_b["ranking_max"] - (long)_a["ranking_max"]);
		});
	}
	
	//	==============================================
	//	ボーナスポイント獲得
	//	==============================================
	private IEnumerator
	CheckBonusPoint()
	{
		Debug.Log("CheckBonusPoint : start");
		
		// Zero or negative gained points means there is nothing to report, and no dialog opens.
		long gainBonusPoint	= NetworkTask<Mission>.instance.getGainArenaPoint();
		Debug.Log("gainBonusPoint : " + gainBonusPoint );
		if( gainBonusPoint <= 0 )
		{
			yield break;
		}
		
		List<object> historys = NetworkTask<Mission>.instance.getArenaHistorys() as List<object>;
		
		// The header is formatted with the number of history records and the total gained points.
		string message			= string.Format(
		                                        JsonManager.GetDictionary("ARENA_MSG_DIALOG_MSG_NEWS")["jp"].ToString(),
		historys.Count, gainBonusPoint );
		
		message += System.Environment.NewLine;
		
		foreach( Dictionary<string, object> userHistory in historys )
		{
			// Each history line shows the month, day, hour and minute of created_at and the
			// opponent name. A battle_result of 1 is printed as a win with POINT_WIN; any other
			// value is printed as a loss with POINT_LOSE.
			int month	= Convert.ToDateTime( (string)userHistory["created_at"] ).Month;
			int day		= Convert.ToDateTime( (string)userHistory["created_at"] ).Day;
			int hour	= Convert.ToDateTime( (string)userHistory["created_at"] ).Hour;
			int minute	= Convert.ToDateTime( (string)userHistory["created_at"] ).Minute;
			
			message		+= System.Environment.NewLine;
			
			if( (long)userHistory["battle_result"] == 1 )
			{
				message	+= string.Format(
				                            JsonManager.GetDictionary("ARENA_MSG_DIALOG_MSG_NEWS_WIN")["jp"].ToString(),
				month, day, hour, minute, (string)userHistory["user_name"], POINT_WIN );
			}
			else
			{
				message	+= string.Format(
				                            JsonManager.GetDictionary("ARENA_MSG_DIALOG_MSG_NEWS_LOSE")["jp"].ToString(),
				month, day, hour, minute, (string)userHistory["user_name"], POINT_LOSE );
			}
		}
		
		string title = JsonManager.GetDictionary("ARENA_MSG_DIALOG_TITLE_NEWS")["jp"].ToString();

        // The close callback is empty. The wait below polls the CommonScrollDialog object until it
        // is hidden.
        ViewCommonMono.instance.CreateCommonScrollDialog( title, message, delegate( ViewCommonMono.ButtonResultId buttonId ) {
        });
		
		GameObject dialog = mDialogPanel.transform.FindChild( "CommonScrollDialog" ).gameObject;
		while( true == dialog.activeSelf ) {
			yield return null;
		}
		
		yield return null;
	}
	
	//	==============================================
	//	段位昇格
	//	==============================================
	private IEnumerator
	CheckDanRankUp()
	{
		IList rewards = NetworkTask<Mission>.instance.getArenaGradeRewards();
		// Rewards exist only after a promotion; a null or empty list skips the dialog.
		if( rewards == null || rewards.Count <= 0 ) yield break;
		
		GameObject dialog = mDialogPanel.transform.FindChild( "DanRunkUpDialog" ).gameObject;
		dialog.SetActive( true );
		
		UIButton button_ok	= mDialogPanel.transform.FindChild( "DanRunkUpDialog/ButtonOk" ).GetComponent<UIButton>();
		// DialogCloseButton removes itself from this OK button when pressed, so adding it on each
		// call does not pile up handlers.
		EventDelegate.Add(button_ok.onClick, DialogCloseButton );
		
		JsonManager.Create( "ArenaMessage.json", "message", null );
		
		string title = JsonManager.GetDictionary("ARENA_MSG_DIALOG_DAN_REWARD_TITLE")["jp"].ToString();
		NGUIMisc.setLabel("DialogPanel/DanRunkUpDialog/CommonWindow/TiltleBg/HeaderText", title );
		
		// 段位アイコン
		IDictionary user = NetworkTask<Mission>.instance.getArenaUser();
		// Switches the dialog's icon to the user's current grade and hides the icon of the grade
		// below.
		SetDanIcon( mDialogPanel, "DanRunkUpDialog", (long)user["arena_grade"] );
		
		string msg = JsonManager.GetDictionary("ARENA_MSG_DIALOG_DAN_REWARD_MSG_1")["jp"].ToString() + System.Environment.NewLine;
	    
		//	報酬リスト
		List<object> mstItems = NetworkTask<Item>.instance.getMstItems() as List<object>;
		List<object> mstCards = NetworkTask<Card>.instance.getMstCards() as List<object>;
		
		foreach( Dictionary<string, object> reward in rewards )
		{
			msg		+= System.Environment.NewLine;
			
			// object_type 1 is printed with the item name, 2 with the gem label and 3 with the
			// card name, each followed by the amount. Other types add only the blank line.
			switch( (long)reward["object_type"] )
			{
			case 1:
			{
				IDictionary mstItem = Misc.recordSearch( mstItems, "mst_item_id", (long)reward["object_id"] );
				msg	+= (string)mstItem["item_name"] + " x " + (long)reward["object_amount"];
				break;
			}
			case 2:
			{
				msg	+= JsonManager.GetDictionary("ARENA_MSG_GEM_X")["jp"].ToString() + (long)reward["object_amount"];		//	ラベルを作成
				break;
			}
			case 3:
			{
				IDictionary mstCard	= Misc.recordSearch( mstCards, "mst_card_id", (long)reward["object_id"] );
				msg	+= (string)mstCard["card_name"] + " x " + (long)reward["object_amount"];
				break;
			}
			default:
				break;
			}
		}
		
		msg		+= System.Environment.NewLine + System.Environment.NewLine;
		msg		+= JsonManager.GetDictionary("ARENA_MSG_DIALOG_DAN_REWARD_MSG_2")["jp"].ToString();

		NGUIMisc.setLabel("DialogPanel/DanRunkUpDialog/Message", msg );
		
		// Waits until DialogCloseButton hides the dialog, so CheckNewsDisplay does not release the
		// locks early.
		while( true == dialog.activeSelf ) {
			yield return null;
		}
		yield return null;
    }
	
	//	段位アイコンを作る
	private void
	SetDanIcon( GameObject parentObj, string path, long grade )
	{
		List<object> arenaGrades = NetworkTask<Mission>.instance.getMstArenaGrades() as List<object>;
		IDictionary mstArenaGradeCur	= Misc.recordSearch( (IList)arenaGrades, "arena_grade", grade );
		string danPath					= string.Empty;
		string danPathPrev				= string.Empty;
		// Each grade from 7 to 13 names its own icon and the icon of the grade below, so promoting
		// from 8 to 9 hides Dan08 and shows Dan09.
		switch( grade )
		{
		case 7: danPath = "Dan07"; danPathPrev = "Dan06";		break;
		case 8: danPath = "Dan08"; danPathPrev = "Dan07";		break;
		case 9: danPath = "Dan09"; danPathPrev = "Dan08";		break;
		case 10: danPath = "Master"; danPathPrev = "Dan09";		break;
		case 11: danPath = "Master02"; danPathPrev = "Master";	break;
		case 12: danPath = "Master03"; danPathPrev = "Master02";break;
		case 13: danPath = "Champion"; danPathPrev = "Master03";break;
		default:
			danPath = "Dan06";
			// Only the Dan06 case writes the grade name from the master record; the other icons
			// keep the label they already have.
			parentObj.transform.FindChild( path + "/DanIcon/Dan06/Label" ).GetComponent<UILabel>().text = (string)mstArenaGradeCur["arena_grade_name"];
			break;
		}
		
		// The default case has no previous icon, so nothing is hidden there.
		if( danPathPrev != string.Empty )
		{
			parentObj.transform.FindChild( path + "/DanIcon/" + danPathPrev ).gameObject.SetActive( false );
		}
		
		parentObj.transform.FindChild( path + "/DanIcon/" + danPath ).gameObject.SetActive( true );
	}
	
	//	次段位報酬リストダイアログのリストを作成
	private IEnumerator
	SetDialogMstData()
	{
		List<object> mstGrades	= NetworkTask<Mission>.instance.getMstArenaGrades() as List<object>;
		List<long> danPoints	= new List<long>();
		List<long> danPointsTotal	= new List<long>();
		
		string msgPoint			= string.Empty;
		
		List<string> danRewards	= GetDanRewards();
		
		// Builds running point totals in master order. For points 0, 100 and 200 the totals are 0,
		// 100 and 300.
		foreach( Dictionary<string,object> data in mstGrades )
		{
			danPoints.Add( (long)data["arena_point"] );
			
			//	合計
			long total	= 0;
			for( int i = 0; i < danPoints.Count; ++i )
			{
				total += danPoints[i];
			}
			
			danPointsTotal.Add( total );
		}
		
		//	降順にソート
		mstGrades.Sort( delegate( object a, object b ) {
			Dictionary<string,object> _a = a as Dictionary<string, object>;
			Dictionary<string,object> _b = b as Dictionary<string, object>;
			return (int)((long)_b["arena_grade"] - (long)_a["arena_grade"]);
		});
		
		danPointsTotal.Sort( delegate( long a, long b ) {
			return (int)(b-a);
		});
		
		int cnt	= 0;
		foreach ( Dictionary<string,object> data in mstGrades ) {
			// Grade 1 gets no plate. After the descending sort it comes last, so skipping it does
			// not shift the index of the plates above.
			if( (long)data["arena_grade"] == 1 ) {
				continue;
			}
			
			// A zero total prints "-" instead of "0p".
			if( danPointsTotal[cnt] == 0 )
			{
				msgPoint += "-";
			}
			else
			{
				msgPoint += (danPointsTotal[cnt]) + "p";
			}
			// Plates are named ArenaDanPlate01, ArenaDanPlate02 and so on; ToString("00") pads the
			// index to two digits.
			mDanListDialog.transform.FindChild( "ScrollView/GridDanPlate/ArenaDanPlate" + (cnt + 1).ToString("00") + "/DanPointVar" ).GetComponent<UILabel>().text	= msgPoint;
			// danRewards is indexed the same way as the plates, so its strings must come out in
			// the same highest-grade-first order.
			mDanListDialog.transform.FindChild( "ScrollView/GridDanPlate/ArenaDanPlate" + (cnt + 1).ToString("00") + "/RewardVar" ).GetComponent<UILabel>().text		= danRewards[cnt];
			
			msgPoint = string.Empty;
			cnt++;
		}
		
		yield return null;
    }
	
	//	段位ごとの報酬を取得(ゲットして返す)
	private List<string>
	GetDanRewards()
	{
		IList mstRewardsAll			= NetworkTask<Mission>.instance.getMstArenaRewards();
		Debug.Log("mstRewardsAll.Count : " + mstRewardsAll.Count );
		IList mstArenas				= NetworkTask<Mission>.instance.getMstArenas();
		IDictionary userArena		= NetworkTask<Mission>.instance.getArenaUser();
		Dictionary<string,object> mstArena	= (Dictionary<string,object>)Misc.recordSearch( mstArenas, "mst_arena_id", (long)userArena["mst_arena_id"] ) as Dictionary<string,object>;
		
		Debug.Log("SetRewardList mst_arena_reward_id : " + (long)mstArena["mst_arena_reward_id"] );
		
		// Reward rows are filtered to the reward id of the arena the user is currently in, then to
		// type 4.
		IList mstRewardsLast = Misc.recordSearches( mstRewardsAll, "mst_arena_reward_id", (long)mstArena["mst_arena_reward_id"] );
		List<object> mstRewardsDan	= Misc.recordSearches( mstRewardsLast, "type", 4L ) as List<object>;
		
		Debug.Log("mstRewardsDan.Count : " + mstRewardsDan.Count );
		
		// After sorting, the group counts and the reward strings follow the same order as the
		// rows. SetRewardList returns one string per row.
		SortRankingMax( mstRewardsDan );
		List<long> list = CheckTypeToRank( mstRewardsDan );
		return SetRewardList( mstRewardsDan, list );
	}
	
	//	段位数を数えて配列を作る
	private List<long>
	CheckTypeToRank( List<object> list ) {
		// Counts runs of consecutive rows that share ranking_min. For example, mins 10, 10, 5, 5,
		// 5, 1 give 2, 3, 1. An empty list gives a single 0.
		List<long> temp = new List<long>();
		temp.Add( 0 );
		
		long _min	= 0;	//	現在注目しているランキング最小値
		bool first	= true;
		int cnt		= 0;
		
		foreach ( Dictionary<string,object> data in list )
		{
			// The first change of ranking_min only drops the "first" marker, so the first run is
			// counted in slot 0 even though _min starts at 0.
			if( _min != (long)data["ranking_min"] )
			{
				if( first == true )
				{
					first	= false;
				}
				else
				{
					temp.Add( 0 );
					cnt++;
				}
			}
			temp[cnt]++;
			_min	= (long)data["ranking_min"];
		}
		
		return temp;
	}
	
	/*
	 *		受け取った段位別配列を、一つ一つランキングの報酬内容で置き換える作業
	 */
	private List<string>
	SetRewardList( List<object> list, List<long> type )
	{
		IList mstRewardsAllA;
		// mNewRanking chooses between the current and the previous reward set tables.
		if( true == mNewRanking ) {
			mstRewardsAllA = NetworkTask<Mission>.instance.getMstArenaRewardSets();
		} else {
			mstRewardsAllA = NetworkTask<Mission>.instance.getPrevMstArenaRewardSets();
		}
		IList mstItems		= NetworkTask<Item>.instance.getMstItems();
		IList mstCards		= NetworkTask<Card>.instance.getMstCards();
		IList mstFighters	= NetworkTask<Fighter>.instance.getMstFighters();

		int cnt		= 0;
		string cardLabel = string.Empty;
		List<string> msg = new List<string>();
		long totalCard	= 0;
		
		foreach ( Dictionary<string,object> data in list )
		{
			// Makes sure there is a message entry for the row being processed before text is
			// appended to it.
			if ( msg.Count <= cnt ) {
				msg.Add(string.Empty);
			}
			// Every reward in one set becomes a line of text in msg[cnt].
			IList mstRewardsAll	= Misc.recordSearches( mstRewardsAllA, "mst_arena_reward_set_id", (long)data["mst_arena_reward_set_id"] ); // 今回の開催報酬
			int count				= mstRewardsAll.Count;
			
			long prevType	= 0;
			long prevId		= 0;
			bool isRepeat	= false;
			
			foreach( Dictionary<string,object> d in mstRewardsAll )
			{
				// For cards, consecutive rows with the same type and object id are merged: only
				// their amount is added. When the type or id changes, a pending card label is
				// closed with its total, and a new line starts. For example, card A with 1, card A
				// with 2, then 50 gems gives card A with 3 on one line and the gem line after it.
				if( prevType != 0 )
				{
					if( prevType == (long)d["object_type"] && prevId == (long)d["object_id"] ) {
						totalCard	+= (long)d["object_amount"];
						isRepeat	= true;
					} else {
						isRepeat	= false;
						
						if( prevType == 3 )
						{
							cardLabel += totalCard;
							msg[cnt] += cardLabel;
							cardLabel = string.Empty;
							totalCard = 0;
						}
						
						msg[cnt] += System.Environment.NewLine;
					}
				}
				
				prevType	= (long)d["object_type"];
				prevId		= (long)d["object_id"];
				
				JsonManager.Create( "ArenaMessage.json", "message", null );
				string gem	= JsonManager.GetDictionary("ARENA_MSG_GEM")["jp"].ToString();
				string amountMark	= JsonManager.GetDictionary("ARENA_MSG_LABEL_X")["jp"].ToString();
				
				// A repeated row adds no new text. A card row writes only the name and the amount
				// mark here, because its amount is appended once the run of that card ends.
				if( isRepeat == false ) {
					switch( (long)d["object_type"] )
					{
					case 1:
					{
						Dictionary<string,object> mstItem = Misc.recordSearch( mstItems, "mst_item_id", (long)d["object_id"] ) as Dictionary<string,object>;
						msg[cnt] += (string)mstItem["item_name"] + amountMark + (long)d["object_amount"] + (string)mstItem["unit_suffix"];
						break;
					}
					case 2:
					{
						msg[cnt] += gem + amountMark + (long)d["object_amount"];		//	ラベルを作成
						break;
					}
					case 3:
					{
						Dictionary<string,object> mstCard = Misc.recordSearch( mstCards, "mst_card_id", (long)d["object_id"] ) as Dictionary<string,object>;
						totalCard	+= (long)d["object_amount"];
						cardLabel	+= (string)mstCard["card_name"] + amountMark;		//	ラベルを作成
						break;
					}
					case 4:
					{
						Dictionary<string,object> mstFighter = Misc.recordSearch( mstFighters, "mst_fighter_id", (long)d["object_id"] ) as Dictionary<string,object>;
						msg[cnt] += (string)mstFighter["fighter_name"] + amountMark + (long)d["object_amount"];		//	ラベルを作成
						break;
					}
					default:
						break;
					}
				}
				
				// count reaches zero on the last reward of the set. If that reward is a card, its
				// pending label is written here, since no later row will close it.
				count--;
				
				//	最後のカード
				if( count <= 0 && (long)d["object_type"] == 3 )
				{
					cardLabel += totalCard;
					msg[cnt] += cardLabel;
				}
			}
			cnt++;
			
			// The card total and label are reset for each reward set, so nothing carries over into
			// the next string.
			totalCard = 0;
			cardLabel = string.Empty;
		}
		return msg;
	}
	
	//	==============================================
	//	使用キャラステータス
	//	==============================================
	private void
	SetStatusFighter()
	{
		// Shows the leader fighter. The icon is instantiated under CharacterIconPos and its sprite
		// is loaded asynchronously under the name "Ich" plus the fighter file name.
		Dictionary<string, object> fighter	= ViewCommon.dbGetLeaderFighter();
		
		GameObject parentObject = mArenaStartConfirm.transform.FindChild( "CharacterIconPos" ).gameObject;
		
		GameObject Prefab = Instantiate( Resources.Load( "CharacterIcon/CharacterIcon" ) ) as GameObject;
		Prefab.transform.parent			= parentObject.transform;
		Prefab.transform.localScale		= new Vector3( 1, 1, 1 );
		Prefab.transform.localPosition	= new Vector3( 0, 0, 0 );
		
		StartCoroutine( ViewCommonMono.instance.SetSkillAssetPath( Prefab, mAssetIconPath, "Ich" + (string)fighter["fighter_file_name"], "characterIconPath", mSceneResources ) );
		
		//	キャラ変更ボタンイベント
		UIButton button = Prefab.GetComponent<UIButton>();
		// Clicking the leader icon opens the character list dialog.
		EventDelegate.Add( button.onClick, onClickCharacterChangeButton );
		
		// Tracked in mNowObjects so that destroyNowObjects removes it when the leader changes.
		mNowObjects.Add( Prefab );
		
		NGUIMisc.setLabel("UI Root/CenterAnchor/ArenaStartConfirm/CharacterSpec/CharacterName",	(string)fighter["fighter_name"] );
		NGUIMisc.setLabel("UI Root/CenterAnchor/ArenaStartConfirm/CharacterSpec/LevelVar",		(long)fighter["fighter_level"] );
		
		// HP, ATK and DEF come from ViewCommon.GetFighterStatus; the three true flags are passed
		// through unchanged.
		Dictionary<string, object> status	= ViewCommon.GetFighterStatus( fighter, mSceneResources, true, true, true );
		NGUIMisc.setLabel("UI Root/CenterAnchor/ArenaStartConfirm/CharacterSpec/HpVar",		(long)status["hp"] );
		NGUIMisc.setLabel("UI Root/CenterAnchor/ArenaStartConfirm/CharacterSpec/AtkVar",	(long)status["atk"] );
		NGUIMisc.setLabel("UI Root/CenterAnchor/ArenaStartConfirm/CharacterSpec/DefVar",	(long)status["def"] );
	}
	
	//	使用キャラステータス再表示
	private void
	ResetStatusFighter()
	{
		Dictionary<string, object> fighter	= ViewCommon.dbGetLeaderFighter();
		Dictionary<string, object> status	= ViewCommon.GetFighterStatus( fighter, mSceneResources, true, true, true );
		NGUIMisc.setLabel("UI Root/CenterAnchor/ArenaStartConfirm/CharacterSpec/HpVar",		(long)status["hp"] );
		NGUIMisc.setLabel("UI Root/CenterAnchor/ArenaStartConfirm/CharacterSpec/AtkVar",	(long)status["atk"] );
		NGUIMisc.setLabel("UI Root/CenterAnchor/ArenaStartConfirm/CharacterSpec/DefVar",	(long)status["def"] );
	}
	
	//	スキルセット 前へ
	public void
	onPressSkillSetBackButton()
	{
		// A press that comes within LOAD_WAIT_TIME of the last switch is ignored.
		if( mLoadWaitCounter <= LOAD_WAIT_TIME ) {
			return;
		}
		
		// Decks are numbered 1 to 5 and wrap around, so going back from 1 gives 5.
		if( mSceneResources.mDeckIndex > 1 ) {
			mSceneResources.mDeckIndex--;
		} else {
			mSceneResources.mDeckIndex = 5;
		}
		
		// setSlotPlayerCard is called before the redraws, so they read mSkillBoxConteainer and the
		// bonus data for the newly selected deck.
		ViewCommon.setSlotPlayerCard( mSceneResources.mDeckIndex, mSceneResources );
		ResetSkillDeckIcon();
		resetDeckBonus();
		ResetStatusFighter();
		
		// Restarts the timer so a rapid second press is dropped.
		mLoadWaitCounter = 0f;
	}
	
	//	デッキボーナス再表示
	private void
	resetDeckBonus()
	{
		GameObject deckBonus	= mArenaStartConfirm.transform.FindChild( "DeckBonus" ).gameObject;
		// Recomputes the bonus for the new deck and stores it, so the deck bonus info tabs show
		// the current deck.
		mDeckBonusExercise		= ViewCommon.SetDeckBonus( mSceneResources );
		ViewCommon.ViewDeckBonusSkillSetting( mDeckBonusExercise, deckBonus );
	}
	
	//	スキルセット 次へ
	public void
	onPressSkillSetNextButton()
	{
		if( mLoadWaitCounter <= LOAD_WAIT_TIME ) {
			return;
		}
		
		// Going forward from deck 5 wraps back to deck 1.
		if( mSceneResources.mDeckIndex < 5 ) {
			mSceneResources.mDeckIndex++;
		} else {
			mSceneResources.mDeckIndex = 1;
		}
		
		ViewCommon.setSlotPlayerCard( mSceneResources.mDeckIndex, mSceneResources );
		ResetSkillDeckIcon();
		resetDeckBonus();
		ResetStatusFighter();
		
		mLoadWaitCounter = 0f;
	}
	
	//	スキルアイコン再表示
	private void
	ResetSkillDeckIcon()
	{
		// Removes the icons left under the slot positions before new ones are created.
		ViewCommon.onDestroySkillSet( transform, "ArenaStartConfirm/SkillSet/SkillSelect/SkillIconPos0" );
		
		JsonManager.Create( "BattleSelectMessage.json", "message", null );
		NGUIMisc.setLabel("UI Root/CenterAnchor/ArenaStartConfirm/SkillSet/SkillSelect/SkillSet",	string.Format( JsonManager.GetDictionary("BATTLE_SELECT_MSG_SKILL_SET")["jp"].ToString(), mSceneResources.mDeckIndex ) );
		
		List<object> decks						= NetworkTask<Deck>.instance.getDecks() as List<object>;
		// Finds the slots of the current deck; slot_id 1 is the leader, whose card provides the
		// leader skill.
		List<object> deckSlots					= Misc.recordSearches( decks, "deck_id", (long)mSceneResources.mDeckIndex ) as List<object>;
		Dictionary<string, object> leaderSlot	= Misc.recordSearch( deckSlots, "slot_id", 1L ) as Dictionary<string, object>;
		long leaderCardId						= (long)leaderSlot["card_id"];
		IList cards								= NetworkTask<Card>.instance.getCards();
		Dictionary<string, object> leaderCard	= Misc.recordSearch( cards, "card_id", leaderCardId ) as Dictionary<string, object>;
		
		//	リーダースキル
		ViewCommon.ViewLeaderSkill( mSkillSelect.transform.FindChild( "LeaderSkillAbilityVar" ).gameObject, (long)leaderCard["mst_card_leader_skill_id"], (long)leaderCard["card_grade"] );
		
		// Each slot's attack label is cleared first, so an empty slot does not keep the previous
		// deck's value.
		for( int i = 0; i < deckSlots.Count; ++i )
		{
			Dictionary<string, object> slot	= deckSlots[i] as Dictionary<string, object>;
			string attackPath	= "UI Root/CenterAnchor/ArenaStartConfirm/SkillSet/SkillSelect/SkillIconPos0" + (i + 1).ToString() + "/AttackVar";
			NGUIMisc.setLabel( attackPath, string.Empty );
			
			if( slot["card_id"] != null )
			{
				string posName		= "SkillIconPos0" + (i + 1).ToString();
				GameObject iconPos	= mSkillSelect.transform.FindChild( posName ).gameObject;
				
				GameObject skillIcon	= (GameObject)Instantiate( mSkillIconResouce );
				skillIcon.transform.parent			= iconPos.transform;
				skillIcon.transform.localPosition	= new Vector3( 0, 0, 0 );
				skillIcon.transform.localScale		= new Vector3( 1, 1, 1 );
				// The icon is named by its slot index. onPressSkillIconButton parses the name back
				// with int.Parse, and setSkillInfoDialog maps index i to slot_id i+1.
				skillIcon.name	= i.ToString();
				
				//	スキル情報（長押し）イベント
				EventDelegate onPress = new EventDelegate();
				EventDelegate.Parameter param = new EventDelegate.Parameter();
				param.obj = skillIcon;
				onPress.Set(this, "onPressSkillIconButton");
				onPress.parameters.SetValue(param, 0);
				skillIcon.AddComponent<UIEventTrigger>();
				skillIcon.GetComponent<UIEventTrigger>().onPress.Add(onPress);
				
				EventDelegate onRelease = new EventDelegate();
				EventDelegate.Parameter _param = new EventDelegate.Parameter();
				_param.obj = skillIcon;
				onRelease.Set(this, "onPressSkillIconButton");
				onRelease.parameters.SetValue(_param, 0);
				skillIcon.AddComponent<UIEventTrigger>();
				skillIcon.GetComponent<UIEventTrigger>().onRelease.Add(onRelease);
				
				// mSkillBoxConteainer is indexed by deck number minus one, then by slot index. A
				// null entry leaves the icon without a material or picture.
				if( mSceneResources.mSkillBoxConteainer[ mSceneResources.mDeckIndex - 1 ][ i ] != null )
				{
					ViewCommon.SetCardMaterialParam( mSceneResources.mSkillBoxConteainer[ mSceneResources.mDeckIndex - 1 ][ i ], skillIcon, null, true, 0L );
					string skillPrefabPath	= mSceneResources.mSkillBoxConteainer[ mSceneResources.mDeckIndex - 1 ][ i ].mPrefabName;
					StartCoroutine( ViewCommonMono.instance.SetSkillAssetPath( skillIcon.transform.FindChild( "SkillPic" ).gameObject, mAssetIconPath, skillPrefabPath, "skillIconPath", mSceneResources ) );
				}
				
				IDictionary card	= Misc.recordSearch( cards, "card_id", (long)slot["card_id"] );
				JsonManager.Create( "BattleSelectMessage.json", "message", null );
				// Slot 0 shows the bare attack value; the other slots prefix it with the
				// BATTLE_SELECT_MSG_ATTACK text.
				if( i == 0 )
				{
					NGUIMisc.setLabel( attackPath, (long)card["card_attack"] );
				}
				else
				{
					NGUIMisc.setLabel( attackPath, JsonManager.GetDictionary("BATTLE_SELECT_MSG_ATTACK")["jp"].ToString() + (long)card["card_attack"] );
				}
			}
		}
	}
	
	//	==============================================
	//	スキルデッキ表示
	//	==============================================
	private void
	SetStatusDeck()
	{
		JsonManager.Create( "BattleSelectMessage.json", "message", null );
		
		Dictionary<string, object> user	= NetworkTask<User>.instance.getUser() as Dictionary<string, object>;
		// The arena screen starts on the user's active deck, and that deck number becomes
		// mSceneResources.mDeckIndex.
		int deckId						= (int)(long)user["active_deck_id"];
		mSceneResources.mDeckIndex		= deckId;
		
		mSkillSelect	= mArenaStartConfirm.transform.FindChild( "SkillSet/SkillSelect" ).gameObject;
		
		List<object> decks						= NetworkTask<Deck>.instance.getDecks() as List<object>;
		List<object> deckSlots					= Misc.recordSearches( decks, "deck_id", (long)deckId ) as List<object>;
		Dictionary<string, object> leaderSlot	= Misc.recordSearch( deckSlots, "slot_id", 1L ) as Dictionary<string, object>;
		long leaderCardId						= (long)leaderSlot["card_id"];
		IList cards								= NetworkTask<Card>.instance.getCards();
		Dictionary<string, object> leaderCard	= Misc.recordSearch( cards, "card_id", leaderCardId ) as Dictionary<string, object>;
		
		//	リーダースキル
		ViewCommon.ViewLeaderSkill( mSkillSelect.transform.FindChild( "LeaderSkillAbilityVar" ).gameObject, (long)leaderCard["mst_card_leader_skill_id"], (long)leaderCard["card_grade"] );
		
		NGUIMisc.setLabel("UI Root/CenterAnchor/ArenaStartConfirm/SkillSet/SkillSelect/SkillSet",	string.Format( JsonManager.GetDictionary("BATTLE_SELECT_MSG_SKILL_SET")["jp"].ToString(), mSceneResources.mDeckIndex ) );
		
		//	スキルセット切替ボタン
		Transform root			= transform;
		GameObject backObj		= root.FindChild( "ArenaStartConfirm/SkillSet/ButtonBack" ).gameObject;
		GameObject nextObj		= root.FindChild( "ArenaStartConfirm/SkillSet/ButtonNext" ).gameObject;
		UIButton buttonBack		= backObj.GetComponent<UIButton>();
		UIButton buttonNext		= nextObj.GetComponent<UIButton>();
		// The deck switch buttons are wired once here; SetStatusDeck runs only from
		// InitFirstSetUp.
		EventDelegate.Add( buttonBack.onClick, onPressSkillSetBackButton );
		EventDelegate.Add( buttonNext.onClick, onPressSkillSetNextButton );
		
		for( int i = 0; i < deckSlots.Count; ++i )
		{
			Dictionary<string, object> slot	= deckSlots[i] as Dictionary<string, object>;
			if( slot["card_id"] != null )
			{
				string posName		= "SkillIconPos0" + (i + 1).ToString();
				GameObject iconPos	= mSkillSelect.transform.FindChild( posName ).gameObject;
				
				GameObject skillIcon	= (GameObject)Instantiate( mSkillIconResouce );
				skillIcon.transform.parent			= iconPos.transform;
				skillIcon.transform.localPosition	= new Vector3( 0, 0, 0 );
				skillIcon.transform.localScale		= new Vector3( 1, 1, 1 );
				skillIcon.name	= i.ToString();
				
				//	スキル情報（長押し）イベント
				EventDelegate onPress = new EventDelegate();
				EventDelegate.Parameter param = new EventDelegate.Parameter();
				param.obj = skillIcon;
				onPress.Set(this, "onPressSkillIconButton");
				onPress.parameters.SetValue(param, 0);
				skillIcon.AddComponent<UIEventTrigger>();
				skillIcon.GetComponent<UIEventTrigger>().onPress.Add(onPress);
				
				EventDelegate onRelease = new EventDelegate();
				EventDelegate.Parameter _param = new EventDelegate.Parameter();
				_param.obj = skillIcon;
				onRelease.Set(this, "onPressSkillIconButton");
				onRelease.parameters.SetValue(_param, 0);
				skillIcon.AddComponent<UIEventTrigger>();
				skillIcon.GetComponent<UIEventTrigger>().onRelease.Add(onRelease);
				
				if( mSceneResources.mSkillBoxConteainer[ deckId - 1 ][ i ] != null )
				{
					ViewCommon.SetCardMaterialParam( mSceneResources.mSkillBoxConteainer[ deckId - 1 ][ i ], skillIcon, null, true, 0L );
					string skillPrefabPath	= mSceneResources.mSkillBoxConteainer[ deckId - 1 ][ i ].mPrefabName;
					StartCoroutine( ViewCommonMono.instance.SetSkillAssetPath( skillIcon.transform.FindChild( "SkillPic" ).gameObject, mAssetIconPath, skillPrefabPath, "skillIconPath", mSceneResources ) );
				}
				
				JsonManager.Create( "BattleSelectMessage.json", "message", null );
				IDictionary card	= Misc.recordSearch( cards, "card_id", (long)slot["card_id"] );
				NGUIMisc.setLabel("UI Root/CenterAnchor/ArenaStartConfirm/SkillSet/SkillSelect/Attack",	JsonManager.GetDictionary("BATTLE_SELECT_MSG_ATTACK_POWER")["jp"].ToString() );
				
				string attackPath	= "UI Root/CenterAnchor/ArenaStartConfirm/SkillSet/SkillSelect/SkillIconPos0" + (i + 1).ToString() + "/AttackVar";
				if( i == 0 )
				{
					NGUIMisc.setLabel( attackPath, (long)card["card_attack"] );
				}
				else
				{
					NGUIMisc.setLabel( attackPath, JsonManager.GetDictionary("BATTLE_SELECT_MSG_ATTACK")["jp"].ToString() + (long)card["card_attack"] );
				}
				
				// Unlike ResetSkillDeckIcon, these first icons are tracked in mNowObjects, so a
				// leader change destroys them before ResetSkillDeckIcon draws new ones.
				mNowObjects.Add( skillIcon );
			}
		}
		
		//	デッキボーナス
		mDeckBonusExercise = ViewCommon.SetDeckBonus( mSceneResources );
		ViewCommon.ViewDeckBonusSkillSetting( mDeckBonusExercise, mDeckBonusObj );
	}
	
	//	==============================================
	//	スペシャルアイテムセット
	//	==============================================
	void
	SetSpItem()
	{
		// Resets the row to its left end with the back arrow hidden.
		mArenaStartConfirm.transform.FindChild("SpecialItem/ButtonBack").gameObject.SetActive(false);
		mArenaStartConfirm.transform.FindChild("SpecialItem/ScrollBar").GetComponent<UIScrollBar>().value = 0.0f;
		
		//	左右ボタンの有効可能範囲点
		GameObject specialItemIcon	= mArenaStartConfirm.transform.FindChild( "SpecialItem/ScrollView/GridSPItem" ).gameObject;
		int prefabCnt				= specialItemIcon.transform.childCount;
		float cellWidth				= specialItemIcon.transform.FindChild( "SPItem01" ).GetComponent<UISprite>().drawingDimensions.x;
		float gridCellWidth			= specialItemIcon.GetComponent<UIGrid>().cellWidth - cellWidth;
		
		// With n grid children, c read from SPItem01's drawingDimensions.x and gap g equal to the
		// grid cellWidth minus c, start = 50/(c·n + g·(n−1)) and end = 1 minus the same. For
		// example, n 8, c 100 and cellWidth 120 give g 20, a denominator of 940, start about 0.053
		// and end about 0.947.
		mSpItemBarStartPoint		= 0f + 50f / ( cellWidth * prefabCnt + gridCellWidth * ( prefabCnt - 1 ) );
		mSpItemBarEndPoint			= 1f - 50f / ( cellWidth * prefabCnt + gridCellWidth * ( prefabCnt - 1 ) );
		
		List<object> mstItems = NetworkTask<Item>.instance.getMstItems() as List<object>;
		// Each master item with item_genre 15 names a grid child through its item_file_name.
		List<object> mstSpItems = Misc.recordSearches( mstItems , "item_genre", 15L ) as List<object>;

		//	倉庫アイテム
		foreach( Dictionary<string,object> mstItem in mstSpItems )
		{
			IList items = NetworkTask<Item>.instance.getItems();
			IDictionary item = Misc.recordSearch( items, "mst_item_id", (long)mstItem["mst_item_id"] );
			
			//	グリッドポジションからのオブジェクト名でオブジェクト特定
			string namePath = "ArenaStartConfirm/SpecialItem/ScrollView/GridSPItem/" + (string)mstItem["item_file_name"];
			string deletePath = namePath + "/ButtonStock/StockVer";
			GameObject objDel	= GameObject.Find( namePath );
			GameObject btnObj	= mArenaStartConfirm.transform.FindChild( 
				"SpecialItem/ScrollView/GridSPItem/" + (string)mstItem["item_file_name"] ).gameObject;

            UIButton button		= btnObj.GetComponent<UIButton>();
			
			// A held item shows its amount, one less if its Disable overlay is active, meaning it
			// is reserved for the battle, and a click toggles that reservation. An item not held
			// shows the buy text, and a click opens the purchase dialog.
			if( item != null && item["item_amount"] != null && (long)item["item_amount"] > 0 )
			{
				long num	= (long)item["item_amount"];
				if( objDel.transform.FindChild("Disable").gameObject.activeInHierarchy == true )
				{
					//	予約
					num--;
				}
				NGUIMisc.setLabel( deletePath, num );
				EventDelegate.Add(button.onClick,pressSpItem);
			}
			else
			{
				JsonManager.Create( "BattleSelectMessage.json", "message", null );
				NGUIMisc.setLabel( deletePath, JsonManager.GetDictionary("BATTLE_SELECT_MSG_BUY")["jp"].ToString() );
				EventDelegate.Add(button.onClick,buySpItem);
			}
			
			// Triggers are attached only on the first call; later calls from purchases only update
			// labels and click handlers.
			if( spItemEventSetFlag == false ) {
				EventDelegate onPress = new EventDelegate();
		        EventDelegate.Parameter param = new EventDelegate.Parameter();
		        param.obj = btnObj;
		        onPress.Set(this, "onPressSpItemIconButton");
		        onPress.parameters.SetValue(param, 0);
		        btnObj.AddComponent<UIEventTrigger>();
		        btnObj.GetComponent<UIEventTrigger>().onPress.Add(onPress);
			
		        EventDelegate onRelease = new EventDelegate();
		        EventDelegate.Parameter _param = new EventDelegate.Parameter();
		        _param.obj = btnObj;
		        onRelease.Set(this, "onPressSpItemIconButton");
		        onRelease.parameters.SetValue(_param, 0);
		        btnObj.AddComponent<UIEventTrigger>();
		        btnObj.GetComponent<UIEventTrigger>().onRelease.Add(onRelease);
			}
		}
		
		spItemEventSetFlag	= true;
		
		// Lays the grid out again after the labels and children have changed.
		mArenaStartConfirm.transform.FindChild("SpecialItem/ScrollView/GridSPItem").GetComponent<UIGrid>().Reposition();
	}
	
	//	SPコンボボタンの動作を制御
	public void
	SpItemSetButtonStatus()
	{
		float _value	= mArenaStartConfirm.transform.FindChild("SpecialItem/ScrollBar").GetComponent<UIScrollBar>().value;
		
		// Compares the scroll value with the thresholds from SetSpItem to decide which arrow
		// buttons show.
		if( _value <= mSpItemBarStartPoint ) {
			mArenaStartConfirm.transform.FindChild("SpecialItem/ButtonBack").gameObject.SetActive(false);
			mArenaStartConfirm.transform.FindChild("SpecialItem/ButtonNext").gameObject.SetActive(true);
			
		} else
		if( _value >= mSpItemBarEndPoint ) {
			mArenaStartConfirm.transform.FindChild("SpecialItem/ButtonBack").gameObject.SetActive(true);
			mArenaStartConfirm.transform.FindChild("SpecialItem/ButtonNext").gameObject.SetActive(false);
			
		} else
		if( mSpItemBarStartPoint < _value && _value < mSpItemBarEndPoint ) {
			mArenaStartConfirm.transform.FindChild("SpecialItem/ButtonBack").gameObject.SetActive(true);
			mArenaStartConfirm.transform.FindChild("SpecialItem/ButtonNext").gameObject.SetActive(true);
			
		}
	}
	
	public void
	SpItemLeftButton()
	{
		GameObject specialItemIcon	= mArenaStartConfirm.transform.FindChild( "SpecialItem/ScrollView/GridSPItem" ).gameObject;
		// The step is 1/(children − 3). With 8 children each press moves the bar by 0.2, and the
		// value is clamped to 0.
		float itemPos	= 1.0f / ( specialItemIcon.transform.childCount - 3 );
		UIScrollBar scrollBar	= mArenaStartConfirm.transform.FindChild("SpecialItem/ScrollBar").GetComponent<UIScrollBar>();
		scrollBar.value	-= itemPos;
		
		if( scrollBar.value <= 0.0f )
		{
			scrollBar.value	= 0f;
		}
	}
	
	public void
	SpItemRightButton()
	{
		GameObject specialItemIcon	= mArenaStartConfirm.transform.FindChild( "SpecialItem/ScrollView/GridSPItem" ).gameObject;
		float itemPos	= 1.0f / ( specialItemIcon.transform.childCount - 3 );
		UIScrollBar scrollBar	= mArenaStartConfirm.transform.FindChild("SpecialItem/ScrollBar").GetComponent<UIScrollBar>();
		scrollBar.value	+= itemPos;
		
		if( scrollBar.value >= 1.0f )
		{
			scrollBar.value	= 1f;
		}
	}
	
	/**
	 * アイテム押下
	 */
	private void
	pressSpItem()
	{
		// Ignored while another action holds the lock.
		if( mPushButton == true ) return;
		
		// The click that follows a long press only clears the info dialog marker, so showing the
		// info does not also toggle the item.
		if( mSpItemInfoDialogON )
		{
			mSpItemInfoDialogON = false;
			return;
		}
		
		// The button name equals the item's item_file_name, which links the click to the master
		// and inventory records.
		string selectName = UIButton.current.name;
		
		List<object> mstItems		= NetworkTask<Item>.instance.getMstItems() as List<object>;
		List<object> mstSpItems		= Misc.recordSearches( mstItems , "item_genre", 15L ) as List<object>;
		Dictionary<string, object> data	= Misc.recordSearch( mstSpItems, "item_file_name", selectName ) as Dictionary<string, object>;
		
		IList items					= NetworkTask<Item>.instance.getItems();
		IDictionary item			= Misc.recordSearch( items, "mst_item_id", (long)data["mst_item_id"] );
		
		//	カウント対象のオブジェクト取得
		string namePath		= "ArenaStartConfirm/SpecialItem/ScrollView/GridSPItem/" + selectName;
		GameObject obj		= GameObject.Find( namePath );
		
		// Toggles the reservation. With 3 held, one click activates Disable and shows 2; a second
		// click clears it and shows 3 again. startMission sends the items whose Disable is active.
		if( obj.transform.FindChild( "Disable" ).gameObject.activeSelf )
		{
			obj.transform.FindChild( "Disable" ).gameObject.SetActive( false );
			NGUIMisc.setLabel( namePath + "/ButtonStock/StockVer", (long)item["item_amount"] );
		}
		else
		{
			obj.transform.FindChild( "Disable" ).gameObject.SetActive( true );
			NGUIMisc.setLabel( namePath + "/ButtonStock/StockVer", (long)item["item_amount"] - 1 );
		}
	}

	/**
	 * アイテム購入
	 */
	private void
	buySpItem()
	{
		if( mSpItemInfoDialogON )
		{
			mSpItemInfoDialogON = false;
			return;
		}
		
		//	所持ジュエル
		long Jem		= NetworkTask<User>.instance.getGoldAmount();
		// With any positive balance the purchase dialog opens; with zero or less LackGemDialog
		// opens instead.
		if( 0 < Jem )
		{
			//	今回押されたボタンのアイテム名
			string itemName		= UIButton.current.name;
			Debug.Log( "itemName : " + itemName );
			
			//	ダイアログ表示
			List<object> mstItems = NetworkTask<Item>.instance.getMstItems() as List<object>;
			List<object> mstSpItems;
			// SPItem07 is looked up among item_genre 16; every other button among item_genre 15.
			if( "SPItem07" == itemName ) {
				//	SPコンボアイテム
				mstSpItems = Misc.recordSearches( mstItems , "item_genre", 16L ) as List<object>;
			} else {
				//	抽選券
				mstSpItems = Misc.recordSearches( mstItems , "item_genre", 15L ) as List<object>;
			}
			
			//	ショップ商品のマスターデータを取得
			Dictionary<string, object> mstShopItem = Misc.recordSearch( NetworkTask<Shop>.instance.getMstShopItems(), "shop_item_file_name", itemName ) as Dictionary<string, object>;
			// The shop item matched by button name gives the item set, whose object_amount is
			// shown as the quantity being bought.
			var mstShopItemSet = Misc.recordSearch( NetworkTask<Shop>.instance.getMstShopItemSets(), "mst_shop_item_set_id", (long)mstShopItem["mst_shop_item_set_id"] ) as Dictionary<string, object>;
			
			mBuySPItem = Misc.recordSearch( mstSpItems, "item_file_name", itemName) as Dictionary<string, object>;
			
			// The icon child named like the button is turned on. OK and Cancel turn all of these
			// icons off again before closing.
			mBuySpItemDialog.transform.FindChild( "SPItemInfo/SPItemIcon/" + itemName ).gameObject.SetActive( true );
			mBuySpItemDialog.transform.FindChild( "SPItemInfo/SPItem/SPItemName" ).gameObject.GetComponent<UILabel>().text	= (string)mBuySPItem["item_name"];
			mBuySpItemDialog.transform.FindChild( "SPItemInfo/SPItem/AbilityVar" ).gameObject.GetComponent<UILabel>().text	= (string)mBuySPItem["item_explanation"];
			mBuySpItemDialog.transform.FindChild( "SPItemInfo/ItemNumber" ).gameObject.GetComponent<UILabel>().text	= ((long)mstShopItemSet["object_amount"]).ToString();
			mBuySpItemDialog.transform.FindChild( "Price/GemNowVar" ).gameObject.GetComponent<UILabel>().text	= Jem.ToString();
			
			mBuySpItemDialog.SetActive( true );
			AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
		}
		else
		{
			mDialogPanel.transform.FindChild( "LackGemDialog" ).gameObject.SetActive( true );
		}
	}
	
	//	SPコンボ購入
	public void
	onPressBuySPItemOk()
	{
		List<object> mstshopitems	= NetworkTask<Shop>.instance.getMstShopItems() as List<object>;
		// The shop item is matched by shop_item_name equal to the chosen master item's item_name.
		Dictionary<string, object> mstitem	= Misc.recordSearch( mstshopitems, "shop_item_name", (string)mBuySPItem["item_name"] ) as Dictionary<string, object>;
		
		GameObject obj	= mBuySpItemDialog.transform.FindChild( "SPItemInfo/SPItemIcon" ).gameObject;
		foreach ( GameObject child in ViewCommon.getChildren( obj, true ) ) {
			child.SetActive( false );
		}
		mBuySpItemDialog.SetActive( false );
		
		// On success SetSpItem redraws the stock and adds the reserve handler. For grid items the
		// buy handler is then removed, so the next click reserves instead of buying. SPItem07
		// keeps its buy handler and only has its stock label refreshed.
		StartCoroutine( NetSequence.instance.shopBuy( 5L, (long)mstitem["mst_shop_item_id"],
			delegate( bool success ) {
				if ( success ) {
					SetSpItem();
					
					if ( "SPItem07" != (string)mBuySPItem["item_file_name"] ) {
						GameObject btnObj	= GameObject.Find( "ArenaStartConfirm/SpecialItem/ScrollView/GridSPItem/" + (string)mBuySPItem["item_file_name"] ).gameObject;
			            UIButton button = btnObj.GetComponent<UIButton>();
						EventDelegate.Remove(button.onClick, buySpItem);
					} else {
						refreshSpComboItem();
					}
					
					refreshGem();
					AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
				}
			}
		, true ));
	}
	
	public void
	onPressBuySPItemCancel()
	{
		GameObject obj	= mBuySpItemDialog.transform.FindChild( "SPItemInfo/SPItemIcon" ).gameObject;
		foreach ( GameObject child in ViewCommon.getChildren( obj, true ) ) {
			child.SetActive( false );
		}
		mBuySpItemDialog.SetActive( false );
		AudioToolkitRequest.PlaySE("CALLERO_SE_0002");
	}
	
	//	ジェムを再取得して更新
	private void
	refreshGem()
	{
		//ジェム
		long Jem		= NetworkTask<User>.instance.getGoldAmount();
		// The gem label is reached through this object's parent, at TopAnchor/TopMenu/Jewel.
		GameObject trTopAnchor		= transform.parent.transform.FindChild( "TopAnchor/TopMenu/Jewel" ).gameObject;
		UILabel user_gem			= trTopAnchor.GetComponent<UILabel>();
		user_gem.text				= Jem.ToString();	
	}
	
	//===================================================
	//	スキル情報
	//===================================================
	//	スキル情報ボタン押下
	public void
	onPressSkillIconButton( GameObject go )
	{
		// Press and release both call this method. A call with the counter above zero is the
		// release: it resets the state and hides the dialog.
		if( mSkillIconButtonCounter > 0 )
		{
			mSkillIconButtonCounter	= 0;
			mSelectSkillIconNo		= -1;
			GameObject dialog		= mDialogPanel.transform.FindChild( "SkillInfoDialog" ).gameObject;
			dialog.SetActive( false );

		}
		else
		{
			// A call with the counter at zero is the press: it starts the hold count and stores
			// the slot index parsed from the icon name.
			mSkillIconButtonCounter	= 1;
			mSelectSkillIconNo		= int.Parse( go.name );
		}
	}

	//	リリース
	public void
	onReleaseSkillIconButton()
	{
		// Resets the same state as the release branch of onPressSkillIconButton.
		mSkillIconButtonCounter	= 0;
		mSelectSkillIconNo		= -1;

		GameObject dialog		= mDialogPanel.transform.FindChild( "SkillInfoDialog" ).gameObject;
		dialog.SetActive( false );
	}
	
	//	スキル情報表示
	public void
	setSkillInfoDialog( bool Status, int SelectNo = 0 )
	{
		Debug.Log( SelectNo + " 番のスキル情報" );
		
		GameObject dialog = mDialogPanel.transform.FindChild( "SkillInfoDialog" ).gameObject;
		
		// Shows or hides the dialog first; the content below is filled in either case.
		dialog.SetActive( Status );
		
		Dictionary<string, object> deckCard;
		Dictionary<string, object> mstCard;
		
		List<object> decks = NetworkTask<Deck>.instance.getDecks() as List<object>;
		Debug.Log("deckCards.Count : " + decks.Count );
		List<object> mstCards = NetworkTask<Card>.instance.getMstCards() as List<object>;
		
		GameObject goSkillIcon = mDialogPanel.transform.FindChild ("SkillInfoDialog/SkillInfoSet/SkillIcon").gameObject;
		List<object> playerCards = NetworkTask<Card>.instance.getCards() as List<object>;
		//		フォーカス
		List<object> decksList = Misc.recordSearches( decks, "deck_id", (long)mSceneResources.mDeckIndex ) as List<object>;
		// The slot is found by slot_id SelectNo+1 within the current deck, and its card is then
		// resolved through the player cards and the master cards.
		Dictionary<string, object> BattleSelId		= Misc.recordSearch( decksList, "slot_id", (long)(SelectNo + 1) ) as Dictionary<string, object>;
		
		deckCard			= Misc.recordSearch( playerCards, "card_id", (long)BattleSelId["card_id"] ) as Dictionary<string, object>;
		mstCard				= Misc.recordSearch( mstCards, "mst_card_id", (long)deckCard["mst_card_id"] ) as Dictionary<string, object>;
		
		ViewCommon.SetCardMaterialParam( mSceneResources.mSkillBoxConteainer[ mSceneResources.mDeckIndex - 1 ][ SelectNo ], goSkillIcon, null, false, 0L );
		string skillPrefabPath	= mSceneResources.mSkillBoxConteainer[ mSceneResources.mDeckIndex - 1 ][ SelectNo ].mPrefabName;
		StartCoroutine( ViewCommonMono.instance.SetSkillAssetPath( goSkillIcon.transform.FindChild( "SkillPic" ).gameObject, mAssetIconPath, skillPrefabPath, "skillIconPath", mSceneResources ) );
		
		//	メッセージ
		JsonManager.Create( "BattleSelectMessage.json", "message", null );
		
		string infoStr			= JsonManager.GetDictionary("BATTLE_SELECT_MSG_SKILL_INFO_TITLE")["jp"].ToString();
		NGUIMisc.setLabel("SkillInfoDialog/CommonWindow/TiltleBg/HeaderText",	infoStr );
		NGUIMisc.setLabel("SkillInfoDialog/SkillInfoSet/SkillName",		(string)mstCard["card_name"] );
		NGUIMisc.setLabel("SkillInfoDialog/SkillInfoSet/LevelVar",			(long)deckCard["card_level"] + " / " + (long)deckCard["max_card_level"] );
		NGUIMisc.setLabel("SkillInfoDialog/SkillInfoSet/AtkVar",			(long)deckCard["card_attack"] );
		NGUIMisc.setLabel("SkillInfoDialog/SkillInfoSet/SpiritsVar",		(long)deckCard["card_cost"] );
		// Critical is stored in units of 1/100000, so 15000 displays as 15%.
		NGUIMisc.setLabel("SkillInfoDialog/SkillInfoSet/CriticalVar",	(long)deckCard["card_critical"] / 100000.0f * 100 + "%"  );
		
		//	SKillAbility
		string label	= JsonManager.GetDictionary("BATTLE_SELECT_MSG_SKILL_EFFECT")["jp"].ToString();
		NGUIMisc.setLabel("SkillInfoDialog/SkillInfoSet/SkillAbility",	label );
		ViewCommon.ViewCardSkill(
		                        dialog.transform.FindChild( "SkillInfoSet/SkillAbilityVar" ).gameObject
		            , (long)deckCard["mst_card_skill_id"], (long)deckCard["card_grade"] );
		
		//	LeaderSkillAbility
		label	= JsonManager.GetDictionary("BATTLE_SELECT_MSG_LEADER_EFFECT")["jp"].ToString();
		NGUIMisc.setLabel("SkillInfoDialog/SkillInfoSet/LeaderSkillAbility",	label );
		ViewCommon.ViewLeaderSkill(
			dialog.transform.FindChild( "SkillInfoSet/LeaderSkillAbilityVar" ).gameObject
		            , (long)deckCard["mst_card_leader_skill_id"], (long)deckCard["card_grade"] );
	}
	
	//	SPアイテムボタン押下
	public void
	onPressSpItemIconButton( GameObject go )
	{
		Debug.Log("onPressSpItemIconButton : " );

		// Same press and release toggle as the skill icons; the release also remembers the button
		// so its icon can be hidden later.
		if( mSpItemIconButtonCounter > 0 )
		{
			mSpItemIconButtonCounter	= 0;
			mSelectSpItemIconNo			= -1;
			GameObject dialog			= mDialogPanel.transform.FindChild( "SPItemInfoDialog" ).gameObject;
			dialog.SetActive( false );
			releaseSpItem = go;
		}
		else
		{
			mSpItemIconButtonCounter		= 1;
			Debug.Log("int.Parse(go.name.Substring ( 7 )) : " + int.Parse(go.name.Substring ( 7 )));
			
			// Substring(7) keeps the characters after the seventh, so "SPItem03" gives 3.
			mSelectSpItemIconNo		= int.Parse( go.name.Substring ( 7 ) );
			selectSpItem = go;
		}
	}

	public void
	setSpItemInfoDialog( bool status, int selectNo = 0 )
	{
		JsonManager.Create( "BattleSelectMessage.json", "message", null );
		GameObject dialog	= mDialogPanel.transform.FindChild( "SPItemInfoDialog" ).gameObject;
		
		// Hides the icon left from the previously released button before the dialog is shown or
		// hidden.
		if( releaseSpItem != null ) {
			dialog.transform.FindChild( "SPItemInfo/SPItem/SPItemIcon/" + releaseSpItem.name ).gameObject.SetActive( false );
		}
		
		dialog.SetActive( status );
		
		// Hiding needs no data, so the method returns once the dialog is off.
		if( status == false )
		{
			return;
		}
		
		string iconName = selectSpItem.name;
		
		//	==========================================
		//	マスターデータ
		//	==========================================
		List<object> mstItems		= NetworkTask<Item>.instance.getMstItems() as List<object>;
		// Genres 15 and 16 are merged so that both the grid items and SPItem07 resolve by file
		// name.
		List<object> mstSpItem   	= Misc.recordSearches( mstItems , "item_genre", 15L ) as List<object>;
		List<object> mstSpItem07   	= Misc.recordSearches( mstItems , "item_genre", 16L ) as List<object>;
		foreach(IDictionary  item in mstSpItem07)
		{
			mstSpItem.Add( item );
		}
		Dictionary<string, object> mstSpItemCur		= Misc.recordSearch( mstSpItem, "item_file_name", iconName ) as Dictionary<string, object>;
		
		//	アイテム名
		NGUIMisc.setLabel("SPItemInfoDialog/SPItemInfo/SPItem/SPItemName",	(string)mstSpItemCur["item_name"] );
		
		//	アイテム説明
		if( mstSpItemCur["item_explanation"] != null ) {
			// A null explanation is replaced by the BATTLE_SELECT_MSG_EMPTY text.
			NGUIMisc.setLabel("SPItemInfoDialog/SPItemInfo/SPItem/AbilityVar",	(string)mstSpItemCur["item_explanation"] );
		} else {
			NGUIMisc.setLabel("SPItemInfoDialog/SPItemInfo/SPItem/AbilityVar"  ,JsonManager.GetDictionary("BATTLE_SELECT_MSG_EMPTY")["jp"].ToString() );
		}
		
		//	アイテムアイコン表示
		dialog.transform.FindChild("SPItemInfo/SPItem/SPItemIcon/" + iconName).gameObject.SetActive( true );
		
		//	SPアイテムの所持数
		long Amount					= 0;
		IList items					= NetworkTask<Item>.instance.getItems();	//	持ち物
		if( null != items )
		{
			IDictionary item		= Misc.recordSearch( items, "mst_item_id", (long)mstSpItemCur["mst_item_id"] );
			if( null != item )
			{
				// Convert.ToInt64 accepts any numeric type stored in item_amount. An item that is
				// not held shows 0.
				Amount		= Convert.ToInt64( item["item_amount"] );
			}
		}
		NGUIMisc.setLabel("SPItemInfoDialog/SPItemInfo/SPItem/ButtonStock/StockVar",	Amount );
	}
    
    
	//	==============================================
	//	段位リストボタン
	//	==============================================
	public void
	ButtonDan()
	{
		// The lock is taken and released within the same call, so this only refuses to open the
		// list while some other action holds the lock.
		if( mPushButton == true ) {
			return;
		}
		mPushButton		= true;
		AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
		mDanListDialog.SetActive( true );
		mPushButton		= false;
	}
	
	//	ダイアログ閉じるボタン
	public void
	ButtonCloseDanlList()
	{
		CloseDialog( mDanListDialog );
	}
	
	//	デッキボーナスボタン
	public void
	ButtonDeckBonus()
	{
		if( mPushButton == true ) {
			return;
		}
		mPushButton		= true;
		
		// The same lock pattern; ViewDeckBonusInfo fills the bonus dialog from the current deck's
		// data.
		ViewDeckBonusInfo.ButtonInfo( mBonusInfoDialog, mDeckBonusExercise );
		
		mPushButton		= false;
	}

	//	デッキボーナスダイアログ閉じるボタン
	public void
	ButtonDeckBonusClose()
	{
		CloseDialog( mBonusInfoDialog );
	}
	
	//	タブ：レアリティ
	public void
	ButtonTabRarelity()
	{
		ViewDeckBonusInfo.ButtonTabRarelity( mBonusInfoDialog, mDeckBonusExercise );
	}
	
	//	タブ：属性
	public void
	ButtonTabAttribute()
	{
		ViewDeckBonusInfo.ButtonTabAttribute( mBonusInfoDialog, mDeckBonusExercise );
	}
	
	//	タブ：ﾌｧｲﾀｰ
	public void
	ButtonTabFighter()
	{
		ViewDeckBonusInfo.ButtonTabFighter( mBonusInfoDialog, mDeckBonusExercise );
	}
	
	//	タブ：MP
	public void
	ButtonTabGrade()
	{
		ViewDeckBonusInfo.ButtonTabGrade( mBonusInfoDialog, mDeckBonusExercise );
	}
	
	//	タブ：LV
	public void
	ButtonTabLevel()
	{
		ViewDeckBonusInfo.ButtonTabLevel( mBonusInfoDialog, mDeckBonusExercise );
	}

	//	==============================================
	//	ランキングボタン
	//	==============================================
	public void
	ButtonRanking()
	{
		if( mPushButton == true ) {
			return;
		}
		mPushButton		= true;
		
		AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
		
		// Tells the Ranking scene it was started from the arena, and pushes the arena onto its
		// back stack so its return leads here. mPushButton stays set because the scene is
		// changing.
		RankingSceneData.mStartScene = RankingSceneData.StartScene.Arena;
		RankingSceneData.mBeforeSceneList.Add( RankingSceneData.BeforeScene.Arena );
		
		mSceneResources.ChangeScene("Ranking");
	}
	
	//	ヘルプ用ダイアログ表示
	public void
	ButtonHelp()
	{
		if( mPushButton == true ) {
			return;
		}
		mPushButton		= true;
		
		AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
		
		UIButton	btnOk	= mCommonOkCancelDialog.transform.FindChild( "ButtonOk" ).GetComponent<UIButton>();
		UIButton	btnCancel	= mCommonOkCancelDialog.transform.FindChild( "ButtonCancel" ).GetComponent<UIButton>();
		
		// The OK and Cancel handlers are added on each open and removed by ButtonConfirmOk or
		// ButtonConfirmCancel, so one pair is attached per open dialog.
		EventDelegate.Add(btnOk.onClick, ButtonConfirmOk );
		EventDelegate.Add(btnCancel.onClick, ButtonConfirmCancel );
		
		// The help URL comes from the config entry ArenaHelpURL.
		Dictionary<string, object> url	= GetURLData( "ArenaHelpURL" );
		SetUrlConfirm( (string)url["config_value"] );
	}
	
	private Dictionary<string, object>
	GetURLData (string configKey) {
		return NetworkTask<Pagedata>.instance.getMstDbConfigByPriority ( configKey ) as Dictionary<string, object>;
	}
	
	//	"外部ＵＲＬへ移動しますか？"確認
	public void
	SetUrlConfirm( string url )
	{
		JsonManager.Create("DialogMessage.json", "message",null);
		
		mCommonOkCancelDialog.transform.FindChild( "CommonWindow/TiltleBg/HeaderText" ).GetComponent<UILabel>().text	= JsonManager.GetDictionary("DIALOG_MSG_CONFIRM_TITLE")["jp"].ToString();
		mCommonOkCancelDialog.transform.FindChild( "CommonWindow/TiltleBg/Message" ).GetComponent<UILabel>().text		= JsonManager.GetDictionary("DIALOG_MSG_CONFIRM_MSG_MOVE_WEB")["jp"].ToString();
		// Stored so that ButtonConfirmOk opens the URL the dialog asked about.
		mGoToURL = url;
		mCommonOkCancelDialog.SetActive( true );
	}
	
	public void
	ButtonConfirmOk()
	{
		AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
		// Application.OpenURL hands the URL to the platform's default handler.
		Application.OpenURL( mGoToURL );
		
		UIButton	btnOk	= mCommonOkCancelDialog.transform.FindChild( "ButtonOk" ).GetComponent<UIButton>();
		UIButton	btnCancel	= mCommonOkCancelDialog.transform.FindChild( "ButtonCancel" ).GetComponent<UIButton>();
		
		EventDelegate.Remove(btnOk.onClick, ButtonConfirmOk );
		EventDelegate.Remove(btnCancel.onClick, ButtonConfirmCancel );
		
		mCommonOkCancelDialog.SetActive( false );
		mPushButton		= false;
	}
	
	public void
	ButtonConfirmCancel()
	{
		AudioToolkitRequest.PlaySE("CALLERO_SE_0002");
		UIButton	btnOk	= mCommonOkCancelDialog.transform.FindChild( "ButtonOk" ).GetComponent<UIButton>();
		UIButton	btnCancel	= mCommonOkCancelDialog.transform.FindChild( "ButtonCancel" ).GetComponent<UIButton>();
		
		EventDelegate.Remove(btnOk.onClick, ButtonConfirmOk );
		EventDelegate.Remove(btnCancel.onClick, ButtonConfirmCancel );
		
		mCommonOkCancelDialog.SetActive( false );
		mPushButton		= false;
	}

	//===================================================
	//	ARENA戦闘ボタン
	//===================================================
	public void
	ButtonBattle()
	{
		Debug.Log("ButtonBattle : push");
		// Sets every lock, including the back key, before the user refresh, so nothing else starts
		// while the battle setup runs.
		if( mPushButton == true ) return;
		mPushButton = true;
		MenuButtonsSceneData.mPushEntryButton = true;
		
		mButtonProvision = false;
		mPushBackButton = true;
		
		AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
		// Refreshes the user first, so the stamina values compared below are current.
		StartCoroutine( NetSequence.instance.updateUser( delegate( bool success ) { // ユーザー情報アップデート
			if( success ) {
				//	ミッションステージパック mission_is_arena
	            List<object> round = NetworkTask<Mission>.instance.getMstMissionEventRounds() as List<object>;
	            IList missionStage = Misc.recordSearches(round, "mission_is_arena", 1L);
	            
	            //	ステージ取得　現在はランダム
	            int ran = UnityEngine.Random.Range( 0, missionStage.Count );
	            int counter = 0;
				foreach( Dictionary<string,object> data in missionStage )
				{
					if( counter == ran ) {
						mArenaRound = data;
					}
					counter++;
				}
				
	            long currentStamina = NetworkTask<User>.instance.getUserStamina();
	            // With enough stamina the round's BGM starts and the mission request goes out.
	            if( currentStamina >= (long)mArenaRound["mission_stamina_cost"] )
				{
		            AudioToolkitRequest.PlaySE("CALLERO_SE_0072");

					//	BGMの変更
					setBattleBgm( mArenaRound );
					startMission( mArenaRound );
				}
				else
				{
					MenuButtonsSceneData.mPushEntryButton = false;
					// If the maximum stamina could cover the cost, the stamina purchase dialog is
					// offered. Otherwise the cost exceeds even the maximum, so the locks are
					// released and a dialog offers to go to BattleSelect instead.
					if( NetworkTask<User>.instance.getMaxUserStamina() >= (long)mArenaRound["mission_stamina_cost"] ) {
						setBuyStaminaDialog();
					} else {
						mButtonProvision = true;
						mPushBackButton = false;
						mPushButton = false;
						
						JsonManager.Create( "ArenaMessage.json", "message", null );
						
						Dictionary<string,object> user_msg				= new Dictionary<string, object>(){
	            			{"title",	JsonManager.GetDictionary("ARENA_MSG_DIALOG_MAX_STAMINA_TITLE")["jp"].ToString()},
	            			{"msg",		JsonManager.GetDictionary("ARENA_MSG_DIALOG_MAX_STAMINA_MSG")["jp"].ToString()},
	            			{"buttonOk",JsonManager.GetDictionary("ARENA_MSG_DIALOG_MAX_STAMINA_BUTTON_OK")["jp"].ToString()},
	            			{"buttonCancel",JsonManager.GetDictionary("ARENA_MSG_DIALOG_MAX_STAMINA_BUTTON_TO_MISSION")["jp"].ToString()}
	            		};
						
						// Both answers release the locks. Cancel also records TopMenu as the
						// arena's previous scene and changes to BattleSelect.
						ViewCommonMono.instance.CreateCommonOkCancelDialog( (string)user_msg["title"], (string)user_msg["msg"], delegate( ViewCommonMono.ButtonResultId buttonId ) {
			                if(buttonId == ViewCommonMono.ButtonResultId.ok) {
								//	開始 Ｏｋ
								mButtonProvision = true;
								mPushBackButton = false;
								mPushButton = false;
							}
							
							if(buttonId == ViewCommonMono.ButtonResultId.cancel) {
								//	キャンセル
								mButtonProvision = true;
								mPushBackButton = false;
								mPushButton = false;
								
								//	遷移
								GameObject obj = GameObject.Find( "SceneResources" );
								if( obj != null )
								{
									ArenaSceneData.mArenaBeforeScene	= ArenaSceneData.BeforeScene.TopMenu;
									SceneResources sceneResources		= obj.GetComponent( typeof( SceneResources ) ) as SceneResources;
									sceneResources.ChangeScene("BattleSelect");
								}
							}
						}, ViewCommonMono.DIALOG_TYPE.DialogOn, (string)user_msg["buttonOk"], (string)user_msg["buttonCancel"] );
					}
				}
			}
			else
			{
				// When the user refresh fails, every lock is released so the screen works again.
				mButtonProvision = true;
				mPushBackButton = false;
				mPushButton = false;
				MenuButtonsSceneData.mPushEntryButton = false;
			}
		}, true));
	}
	
	public void
	setBattleBgm( Dictionary<string, object> this_round ) {
		// arenaType is fixed at 2, so this always plays MM_007 and the boss check is not reached.
		long arenaType = 2;
		switch( arenaType ) {
		case 1:
			if( (long)this_round["mission_is_boss"] == 1) {
				AudioToolkitRequest.PlayBGM("MM_009", true);
			} else {
				AudioToolkitRequest.PlayBGM("MM_003", true);
			}
			break;
		case 2:
			AudioToolkitRequest.PlayBGM("MM_007", true);
			break;
		}
	}
	
	private void
	startMission( Dictionary<string, object> this_round )
	{
		//	end アリーナ開始
		Dictionary<string, object> user		= (Dictionary<string,object>)	NetworkTask<User>.instance.getUser() as Dictionary<string,object>;
		
		//mission_group
		long Group			= 2;
		
		
		//	アイテムのＩＤを取る処理
		List<string>	itemUseCheckEnable	= new List<string>();
		
		// Collects the names of active grid items whose Disable overlay is on, which are the ones
		// reserved with pressSpItem.
		GameObject specialItem	= mArenaStartConfirm.transform.FindChild( "SpecialItem/ScrollView/GridSPItem" ).gameObject;
		for( int i = 0; i < specialItem.transform.childCount; ++i )
		{
			GameObject prefab	= specialItem.transform.GetChild(i).gameObject;
			if( prefab.activeSelf == false )
			{
				continue;
			}
			
			UIWidget widget	= prefab.transform.FindChild( "Disable" ).GetComponent<UIWidget>();
			if( prefab.transform.FindChild( "Disable" ).gameObject.activeSelf == true ) {
				itemUseCheckEnable.Add( prefab.name );
			}
		}

		var item_mst	= NetworkTask<Item>.instance.getMstItems();
		var items	= NetworkTask<Item>.instance.getItems();
		// The request takes six item ids. Position i in the reserved list fills slot i, and 0
		// stays in any slot with no reserved item.
		long[] selectSpItemMstId = new long[6];
		for(int i = 0; i < itemUseCheckEnable.Count; ++i)
		{
			if( itemUseCheckEnable[i] != null )
			{
				var item = Misc.recordSearch( item_mst, "item_file_name", itemUseCheckEnable[i]);
				if( item["mst_item_id"] != null )
				{
					var item_has = Misc.recordSearch( items, "mst_item_id", (long)item["mst_item_id"] );
					
					// A reserved item is sent only if the inventory still holds at least one.
					if( item_has["item_amount"] != null
					&& (long)item_has["item_amount"] > 0 )
					{
						selectSpItemMstId[i]	= (long)item["mst_item_id"];
					}
				}
			}
		}
		
		//	EVENT_MISSION_STAGE_ID
		const string argment_name	= "mst_mission_event_round_id";	//	イベントステージのＩＤ（ＩＤは毎回違います)
		//
		//	startMission
		//
		StartCoroutine( NetSequence.instance.missionStart( Group, (long)this_round[argment_name],
			(long)user["mst_leader_fighter_id"], mSceneResources.mDeckIndex, 0,
			selectSpItemMstId[0], selectSpItemMstId[1], selectSpItemMstId[2], selectSpItemMstId[3], selectSpItemMstId[4], selectSpItemMstId[5],
                delegate( bool success ) {
            // On success the arena's previous scene is set to TopMenu and the Puzzle scene loads;
            // on failure every lock is released.
            if( success ) {
				GameObject obj = GameObject.Find("SceneResources");
				
				if( obj != null ) {
					ArenaSceneData.mArenaBeforeScene	= ArenaSceneData.BeforeScene.TopMenu;
	                SceneResources sceneResources		= obj.GetComponent( typeof( SceneResources ) ) as SceneResources;
	                sceneResources.ChangeScene("Puzzle");
				}
            }
            else
            {
				Debug.Log("mission start error : ");
				mButtonProvision = true;
				mPushBackButton = false;
				mPushButton = false;
				MenuButtonsSceneData.mPushEntryButton = false;
            }
        }, true ));
	}

	public void
	setBuyStaminaDialog()
	{
		// The locks are cleared so the dialog's OK button, which checks mPushButton, accepts the
		// press.
		GameObject dialog = mDialogPanel.transform.FindChild( "BuyStaminaDialog" ).gameObject;
		dialog.SetActive( true );
		mButtonProvision = true;
		mPushBackButton = false;
		mPushButton = false;
		
		//	ジェムを取ります
		long Jem		= NetworkTask<User>.instance.getGoldAmount();
		
		List<object> round = NetworkTask<Mission>.instance.getMstMissionEventRounds() as List<object>;
        Dictionary<string,object> this_round = Misc.recordSearch(round, "mission_is_arena", 1L) as Dictionary<string,object>;

		//	メッセージ
		JsonManager.Create( "BattleSelectMessage.json", "message", null );
		
		string title	= JsonManager.GetDictionary("BATTLE_SELECT_MSG_STAMINA_SHORT_TITLE")["jp"].ToString();
		NGUIMisc.setLabel("BuyStaminaDialog/CommonWindow/TiltleBg/HeaderText",	title );
		
		string msg		= JsonManager.GetDictionary("BATTLE_SELECT_MSG_01")["jp"].ToString();
		NGUIMisc.setLabel("BuyStaminaDialog/CommonWindow/TiltleBg/Message",	msg );

		string have_jem	= string.Format( JsonManager.GetDictionary("BATTLE_SELECT_MSG_GEM_POSSESSION")["jp"].ToString(), Jem );
		NGUIMisc.setLabel("BuyStaminaDialog/Price/GemNow",	have_jem );

        Debug.Log("skjdghakjghaskjhgksjdh:::::::"+(long)mArenaRound["mission_stamina_cost"]);
        
		NGUIMisc.setLabel("BuyStaminaDialog/Price/Price",	JsonManager.GetDictionary("BATTLE_SELECT_MSG_GEM_X")["jp"].ToString() );
		// The price label is set to the fixed text "1", not read from shop data.
		NGUIMisc.setLabel("BuyStaminaDialog/Price/PriceVar",	"1" );
		
	}
	
	public void
	onPressBuyStaminaDialogButtonOk()
	{
		Debug.Log("onPressBuyStaminaDialogButtonOk() ");
		
		// Locked for the duration of the purchase; every branch below clears mPushButton again.
		if( mPushButton == true ) {
			return;
		}
		mPushButton		= true;
		
		AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
		
		GameObject dialog = mDialogPanel.transform.FindChild( "BuyStaminaDialog" ).gameObject;
		dialog.SetActive( false );
		
		long Jem		= NetworkTask<User>.instance.getGoldAmount();
		// A positive gem balance is needed before any purchase is tried; otherwise LackGemDialog
		// opens.
		if( 0 < Jem )
		{
			JsonManager.Create( "BattleSelectMessage.json", "message", null );
			
			// Buys only when stamina is below the maximum; at full stamina the press just releases
			// the lock.
			if( NetworkTask<User>.instance.getUserStamina() < NetworkTask<User>.instance.getMaxUserStamina() )
			{
				IList mstShopItems = NetworkTask<Shop>.instance.getMstShopItems();
				// Buys the shop item found with mst_shop_id 4, through shop 4.
				Dictionary<string, object> mstShopItem = Misc.recordSearch( mstShopItems, "mst_shop_id", 4L ) as Dictionary<string, object>;
				
				StartCoroutine( NetSequence.instance.shopBuy( 4L, (long)mstShopItem["mst_shop_item_id"],
					delegate( bool success ) {
						if( success )
						{
							List<object> round = NetworkTask<Mission>.instance.getMstMissionEventRounds() as List<object>;
	                        Dictionary<string,object> _this_round = Misc.recordSearch(round, "mission_is_arena", 1L) as Dictionary<string,object>;
							
							// After the purchase the mission starts if the maximum stamina can
							// cover mArenaRound's cost; otherwise an error dialog releases the
							// locks on OK.
							if( NetworkTask<User>.instance.getMaxUserStamina() >= (long)mArenaRound["mission_stamina_cost"] )
							{
								setBattleBgm( mArenaRound );
								startMission( mArenaRound );
							}
							else
							{
								Dictionary<string,object> user_msg	= new Dictionary<string,object>() {
			            			{"title",	JsonManager.GetDictionary("BATTLE_SELECT_MSG_ERROR_TITLE")["jp"].ToString()},
			            			{"msg",		JsonManager.GetDictionary("BATTLE_SELECT_MSG_ERROR_01")["jp"].ToString()}
			            		};
			            		
			            		//	end バトルボタン
				                ViewCommonMono.instance.CreateCommonOkDialog(
									(string)user_msg["title"], (string)user_msg["msg"],
				                    delegate( ViewCommonMono.ButtonResultId buttonId ) {
				                        if( buttonId == ViewCommonMono.ButtonResultId.ok )
				                        {
											mButtonProvision = true;
											mPushBackButton = false;
											mPushButton = false;
				                        }
				                });
							}			
						}
						// Runs after every purchase result, so the button lock is released even
						// when the purchase fails.
						mPushButton		= false;
					}
				, true ) );
			}
			else
			{
				mPushButton		= false;
			}
		}
		else
		{
			mPushButton		= false;
			GameObject LackGemDialog = mDialogPanel.transform.FindChild( "LackGemDialog" ).gameObject;
			LackGemDialog.SetActive( true );
		}
	}

	public void
	onPressBuyStaminaDialogButtonCancel()
	{
		AudioToolkitRequest.PlaySE("CALLERO_SE_0002");
		Debug.Log("onPressBuyStaminaDialogButtonCancel() ");
		GameObject dialog = mDialogPanel.transform.FindChild( "BuyStaminaDialog" ).gameObject;
		dialog.SetActive( false );
		// Cancelling releases all three locks set by ButtonBattle.
		mButtonProvision = true;
		mPushBackButton = false;
		mPushButton = false;
	}
	
	public void
	onPressLackGemDialogOk()
	{
		// Shows BlackDialog and starts ShopData.RequestCheckProduct; the locks are left as they
		// are.
		GameObject BlackDialog	= mDialogPanel.transform.FindChild( "BlackDialog" ).gameObject;
		BlackDialog.SetActive( true );
		GameObject LackGemDialog	= mDialogPanel.transform.FindChild( "LackGemDialog" ).gameObject;
		LackGemDialog.SetActive( false );
		ShopData.RequestCheckProduct();
	}
	
	public void
	onPressLackGemDialogCancel()
	{
		GameObject LackGemDialog = mDialogPanel.transform.FindChild( "LackGemDialog" ).gameObject;
		LackGemDialog.SetActive( false );
		
		AudioToolkitRequest.PlaySE("CALLERO_SE_0002");
		// Closing the gem warning releases all three locks.
		mButtonProvision = true;
		mPushBackButton = false;
		mPushButton = false;
	}
	
	//===================================================
	//	ダイアログを閉じる
	//===================================================
	public void
	CloseDialog( GameObject dialog )
	{
		// Plays the sound and hides the dialog passed in, without touching any lock.
		AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
		dialog.SetActive(false);
	}
	
	public void DialogCloseButton()
	{
		AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
		// UIButton.current is the button being clicked, and the handler removes itself from that
		// button.
		EventDelegate.Remove( UIButton.current.onClick, DialogCloseButton );
		// Hides the button's parent, so the button must be a direct child of the dialog root, as
		// DanRunkUpDialog/ButtonOk is.
		UIButton.current.gameObject.transform.parent.gameObject.SetActive(false);
	}

	//===================================================
	//	使用キャラ
	//===================================================
	public void
	onClickCharacterChangeButton()
	{
		mCharacterListDialog.SetActive(true);
		AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
		// GameObject.Find only sees active objects, which is why the dialog is activated before
		// its Grid is looked up.
		GameObject _trGrid		= GameObject.Find( "DialogPanel/CharacterListDialog/Grid" ).gameObject;
		List <string>_PrefabData = null;
		
		_PrefabData		= ViewCommon.getFighterIconPrefabNames( "Ich", false );
		
		// Integer division makes each further group of four icons add 120 to the board height. For
		// example, 9 icons give (9−1)/4 = 2 and a height of 540, while 0 icons give (−1)/4 = 0 and
		// a height of 300.
		int _lines	= ( _PrefabData.Count - 1 ) / 4;
		GameObject grid	= mCharacterListDialog.transform.FindChild("CommonWindow/Board").gameObject;
		UIWidget _board	= grid.GetComponent<UIWidget>();
		_board.height	= _lines * 120 + 300;
		
		foreach( string prefabName in _PrefabData )
		{
			//CharacterIcon/CharacterIcon
			GameObject Prefab 	= Instantiate( Resources.Load( "CharacterIcon/CharacterIcon" ) ) as GameObject;
			// NGUITools.AddChild makes a new object from the instance just loaded, which is why
			// that temporary instance is destroyed at the end of each loop pass.
			GameObject newObject	= NGUITools.AddChild( _trGrid, Prefab );
			_trGrid.GetComponent<UIGrid>().repositionNow = true;
			
			// The icon is named after its prefab name so that the click handler can pass that name
			// to FighterSelect.
			newObject.name	= prefabName;
			newObject.transform.localPosition	= _trGrid.transform.localPosition;
			newObject.transform.localRotation	= _trGrid.transform.localRotation;
			newObject.transform.localScale		= _trGrid.transform.localScale;
			
			//	スプライトを作る
			StartCoroutine( ViewCommonMono.instance.SetSkillAssetPath( newObject, mAssetIconPath, prefabName, "characterIconPath", mSceneResources ) );
			
			//キャラ変更ボタンイベント作成
			UIButton btnEvent = newObject.GetComponent<UIButton>();
			EventDelegate.Add(btnEvent.onClick, onPressCharacterListDialog );
			
			Object.Destroy (Prefab);
		}
	}
	
	public void
	onPressCharacterListDialog()
	{
		Debug.Log (UIButton.current.name );
		// The name of the clicked icon identifies the chosen fighter.
		FighterSelect( UIButton.current.name );
	}
	 
	private void
	FighterSelect( string characterName )
	{
		// Input stays disabled until the leader change request completes, whether it succeeds or
		// fails.
		mButtonProvision = false;
		AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
		
		// Takes the three characters after the first three; for example "Ich001" gives "001",
		// which is matched against fighter_file_name.
		string shortName = characterName.Substring( 3 , 3);
		List<object> fighters = NetworkTask<Fighter>.instance.getFighters() as List<object>;
        Dictionary<string, object> data = Misc.recordSearch( fighters, "fighter_file_name", shortName ) as Dictionary<string, object>;
        
		// The list is destroyed before the request goes out, while the dialog is still active, so
		// its Grid can still be found.
		CharacterListDestroy();
		
        // On success the tracked icons are destroyed, then the leader icon, stats and skill icons
        // are drawn again. A failure only re-enables input.
        StartCoroutine( NetSequence.instance.setLeaderFighter( (long)data["mst_fighter_id"],
                delegate( bool success ) {
            if( success )
            {
				mButtonProvision = true;
                destroyNowObjects();
				 //	ステータスをセット
				SetStatusFighter();

				//	カード再描画
				ResetSkillDeckIcon();
			}
			else
			{
				//	エラーにしない
				mButtonProvision = true;
			}
		}, true));
	}
	
	public void
	onClickCharacterChangeCloseButton()
	{
		// Removes the list icons and closes the dialog; this is also the path the back key takes
		// for this dialog.
		CharacterListDestroy();
		AudioToolkitRequest.PlaySE("CALLERO_SE_0002");
	}

	//	フェードイン に参加している物体を回収
	private void
	destroyNowObjects()
	{
		// Destroys every object tracked since the last clear, then empties the list so each object
		// is destroyed only once.
		foreach( GameObject obj in mNowObjects )
		{
			Object.Destroy( obj );
		}
		mNowObjects.Clear();
		
		// Resources.UnloadUnusedAssets frees assets that are no longer referenced after the icons
		// are gone.
		Resources.UnloadUnusedAssets();
	}

	public void
	CharacterListDestroy()
	{
		// Must run while the dialog is active, because GameObject.Find does not see inactive
		// objects.
		GameObject[] _children = ViewCommon.getChildren( GameObject.Find( "DialogPanel/CharacterListDialog/Grid" ).gameObject, false);
		foreach( GameObject _child in _children )
		{
			Object.Destroy( _child );
		}
		mCharacterListDialog.SetActive( false );
		
		Resources.UnloadUnusedAssets();
	}
	
	//	==============================================
	//	主役アイコンを場から除いてしまったことへのケア
	//	==============================================
	private void
	ResetCharacterIcon()
	{
		// Draws the leader icon again from the user's mst_leader_fighter_id, and tracks it in
		// mNowObjects like the icon made in SetStatusFighter.
		Dictionary<string, object> user	= NetworkTask<User>.instance.getUser() as Dictionary<string, object>;
	    List<object> fighters			= NetworkTask<Fighter>.instance.getFighters() as List<object>;
	    Dictionary<string, object>data	= Misc.recordSearch( fighters, "mst_fighter_id", (long)user["mst_leader_fighter_id"] ) as Dictionary<string, object>;
	    

		Debug.Log("fighter_file :: " + data["fighter_file_name"] );
		
		GameObject parentObject = mArenaStartConfirm.transform.FindChild( "CharacterIconPos" ).gameObject;
		
        GameObject Prefab = Instantiate( Resources.Load( "CharacterIcon/CharacterIcon" ) ) as GameObject;
		Prefab.transform.parent			= parentObject.transform;
		Prefab.transform.localScale		= new Vector3( 1, 1, 1 );
		Prefab.transform.localPosition	= new Vector3( 0, 0, 0 ); 
		
		StartCoroutine( ViewCommonMono.instance.SetSkillAssetPath( Prefab, mAssetIconPath, "Ich" + data["fighter_file_name"], "characterIconPath", mSceneResources ) );
		
		// Tracked so that the next leader change destroys this icon as well.
		mNowObjects.Add(Prefab);
	}
}
