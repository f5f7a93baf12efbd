/*
 * Drives the home screen after each scene load. InitSetUp fills the leader fighter, deck slots,
 * badges, story ratio, max combo, arena rank and message board from records already held in the
 * NetworkTask caches, and loads the character and banner asset bundles. It then either plays a
 * greeting voice at once or, when arriving from login or on a new day, runs the
 * setStartEffectFrame chain of policy consent, login bonus, helper bonus and tutorial, where each
 * step waits for its dialog to close. Most buttons share the mPushEntryButton guard, which
 * InitSetUp sets and each flow clears when it ends, is cancelled or fails. Update feeds the ticker
 * label and polls the back key every frame. The Weldaren flow keeps its session keys on
 * SceneResources and moves among the invitation, login, loading, error and bonus dialogs through
 * nested callbacks that end either in the WeldaRen scene or in an error dialog.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Tools;
using Network;
using Weldaren;
using LitJson;

/// <summary>
/// Home screen controller: builds the lead character, banners, badges and message board on entry,
/// runs the login-time dialog chain, and drives the back key and the Weldaren account-link flow.
/// </summary>
public class TopMenuManager : MonoBehaviour
{
	/// <summary>
	/// A speech line of this many characters or more that has no newline is split after this many
	/// characters (see SetVoiceMessage).
	/// </summary>
	const int VOICE_MAX_LENGTH = 22;
	/// <summary>
	/// Seconds a greeting or tap animation runs before the Reset trigger fires and character taps
	/// are accepted again.
	/// </summary>
	const float END_ANIMATION_TIME = 2.5f;
	/// <summary>
	/// Seconds used both to throttle the back key and to delay the start of the login-time dialog
	/// chain.
	/// </summary>
	const float PROVISION_WAIT = 0.5f;
	const int MAX_GEM = 9999;
	const int BBS_GET_TIME = 10;

	/// <summary>
	/// Skill icon prefab info filled by setSlotPlayerCard and matched by card id against the deck
	/// slots.
	/// </summary>
	public List<SkillPrefabInfo> mPrefabInfo = new List<SkillPrefabInfo>();
	public FontManager FontManagerPrefab;
	SceneResources mSceneResources;
    public GameObject mCharacterPos;
	/// <summary>
	/// Last object instantiated by Download. setCharacter loads the character only while this is
	/// still null, and a later banner download also sets it.
	/// </summary>
	GameObject mInstantiate;
    protected GameObject mAttributeChange;
	/// <summary>
	/// Set while a greeting or tap voice is playing, so onPressCharacter ignores taps until the
	/// animation time has passed.
	/// </summary>
	bool mOnTapStatus;
	/// <summary>
	/// Re-entry guard shared by most buttons: a handler returns at once while it is true and sets
	/// it before starting work. Each flow must clear it on completion, cancel or error, or every
	/// guarded button stays inactive.
	/// </summary>
	bool mPushEntryButton;
	/// <summary>
	/// Cleared only by OnButtonDisAgree; setStartEffectFrame stops after the policy step when it is
	/// false.
	/// </summary>
	private bool mConsent = true;
	GameObject mTopButtonFrame;
	GameObject mTopAnchorFrame;
	GameObject mBottomAnchorFrame;
	GameObject mMessengerFrame;
	GameObject mCharacterStatus;
	GameObject mButtonArena;
	GameObject mTickerFrame;
	/// <summary>
	/// Ticker text fetched once by SetTickerMessage and written to the ticker label on every
	/// Update.
	/// </summary>
	private string mTickerText;
	/// <summary>
	/// Banner record chosen by setBanner; onPressBannerButton reads its next_scene.
	/// </summary>
	Dictionary<string, object> mTopBanner;
	Dictionary<string, object> mLogBoBanner;
	private FlickBannerManager mFlickBannerManager;
	private GameObject dialogPanel;
	private GameObject weldarenLoginDialog;
	private GameObject mBonusDialog;
	private GameObject weldarenLoadingDialog;
	private GameObject commonOkDialog;
    private GameObject mUserPolicyDialog;
	private UILabel errorMsg;
	private UILabel errorTitle;
	private UIInput userId;
	private UIInput userPassword;
	private WeldarenApi weldaren;
	/// <summary>
	/// Set once the Weldaren invitation dialog has been shown, so the next buttonWeldaRen call opens
	/// the login dialog instead of the invitation again.
	/// </summary>
	private bool mWeldaRenLead = false;
    /// <summary>
    /// Decides what the error dialog's OK button does: true reopens the Weldaren login dialog, false
    /// releases the button guard.
    /// </summary>
    private bool onErrorShowLogin = false;
	/// <summary>
	/// Leader fighter record, refreshed by each getLeaderFigherInfo call.
	/// </summary>
	private Dictionary<string, object> mLeaderFighter;
    /// <summary>
    /// Id of the current master agreement, read by setUserPolicy and sent by UserPolicyConcent on
    /// consent.
    /// </summary>
    private long mAgreementId;
	/// <summary>
	/// Icon kinds for login-bonus plates. setLoginBonus collects one per reward and
	/// setLoginBoardIcon casts the int back to choose which child of IconPos to show.
	/// </summary>
	enum ICON_TYPE
	{
		SkillIcon = 0,
		SkillItemIcon = 1,
		ItemIcon = 2,
		SpItemIcon = 3,
		GemIcon = 4,
		CoinIcon = 5,
		LogoIcon = 6,
		CharaIcon = 7,
		FriendIcon = 8
	};
	private GameObject mLoginBonusDialog;
	/// <summary>
	/// Days already stamped on the active login board, read from the user's board record; the plate
	/// at mLoginCount + 1 is the one stamped today.
	/// </summary>
	private int mLoginCount;
    private GameObject mFighterInfoDialog;
    private bool mPicDialog = false;

	/// <summary>
	/// Back-key guard. Being static, it is shared by every instance and kept across scene loads,
	/// and only WaitTermProvision clears it, after PROVISION_WAIT seconds.
	/// </summary>
	private static bool mPushBackButton = false;
	/// <summary>
	/// Polled every frame from Update. On Android or in the Windows editor, a Home, Escape or Menu
	/// key closes the first active child of DialogPanel other than SideWall, or asks whether to
	/// quit when none is active. Input.GetKey stays true while the key is held, so the guard is set
	/// and released by a delayed coroutine so that one press acts only once.
	/// </summary>
	void AndroidCallBackReturnButton()
	{
		// No back handling during a scene fade or within PROVISION_WAIT seconds of the last press.
		if( mSceneResources.IsFading() || mPushBackButton )
		{
			return;
		}
		if( Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor )
		{
			if( Input.GetKey ( KeyCode.Home ) ||
				Input.GetKey ( KeyCode.Escape ) ||
				Input.GetKey ( KeyCode.Menu ) )
			{
				Debug.Log( "Back Key Button..." );
				mPushBackButton = true;
				// Children are checked in hierarchy order, and only the first active child other
				// than SideWall is handled.
				foreach(Transform child in GameObject.Find ( "DialogPanel" ).transform )
				{
					GameObject targetChild = child.gameObject;
					if( targetChild.activeInHierarchy || targetChild.activeSelf )
					{
						// Each active child reached, SideWall included, starts its own coroutine
						// that releases the back-key guard.
						StartCoroutine( WaitTermProvision(PROVISION_WAIT) );
						switch( targetChild.name )
						{
						case "SideWall":
							continue;
						case "CommonOkDialog":
							break;
						// The bonus, login bonus, loading, tutorial and policy dialogs swallow the
						// back key: the press does nothing and the dialog stays open until its own
						// button closes it.
						case "BonusDialog":
							return;
						case "LoginBonusWindow":
							return;
						case "LoadingDialog":
							return;
						case "Tutorial00":
							return;
						case "UserPolicy":
							return;
						// Dialogs with their own cancel logic are closed through that logic, so
						// guards and Weldaren flags are reset the same way as a tap on Cancel.
						case "WeldaRenLoginDialog":
							mPushBackButton = true;
							buttonWeldarenCancel();
							StartCoroutine( WaitTermProvision(PROVISION_WAIT) );
							return;
						case "InvitationWeldaRenDialog":
							mPushBackButton = true;
							buttonInvitationWeldarenCancel();
							StartCoroutine( WaitTermProvision(PROVISION_WAIT) );
							return;
                        case "CharacterInfoDialog":
                            mPushBackButton = true;
                            ButtonFighterInfoClose();
                            StartCoroutine(WaitTermProvision(PROVISION_WAIT));
                            return;
						default:
							break;
						}
						// CommonOkDialog and any other active child not named above are only
						// hidden, and none of their button handlers run.
						AudioToolkitRequest.PlaySE( AudioTable.PlayLists.CALLERO_SE_0001,
						                           null,
						                           null);
						targetChild.SetActive(false);
						return;
					}
				}
				// Reached only when no dialog other than SideWall is active. OK in the
				// confirmation quits the application; Cancel leaves everything as it is.
				JsonManager.Create( "TitleMessage.json", "message", null );
				string title = JsonManager.GetDictionary("BACK_KEY_MESS_TITLE")["jp"].ToString();
				string text = JsonManager.GetDictionary("BACK_KEY_MESS_01")["jp"].ToString();
				StartCoroutine( WaitTermProvision(PROVISION_WAIT) );
				ViewCommonMono.instance.CreateCommonOkCancelDialog(title,
				                                                   text,
				                                                   (ViewCommonMono.ButtonResultId buttonId) => 
				{
					if(buttonId == ViewCommonMono.ButtonResultId.ok)
					{
						Application.Quit();
					}
				},
				                                                   ViewCommonMono.DIALOG_TYPE.Common,
				                                                   null,
				                                                   null );
			}
		}
		
	}
	/// <summary>
	/// Clears the static back-key guard after the given delay. Several of these can run at once,
	/// and the first to finish releases the guard.
	/// </summary>
	IEnumerator WaitTermProvision(float WaitTime)
    {
		yield return new WaitForSeconds( WaitTime );
		mPushBackButton = false;
		yield break;
    }

	/// <summary>
	/// The ticker label is rewritten every frame from mTickerText, which stays null until
	/// SetTickerMessage has finished, and then the back key is polled.
	/// </summary>
	void Update()
	{
		if(mTickerFrame != null)
		{
			ViewCommon.setTickerLabel( mTickerFrame, mTickerText );
		}

		AndroidCallBackReturnButton();

	}
	void Start () 
	{
		InitSetUp();
	}

	/// <summary>
	/// Builds the home screen in a fixed order, then chooses between the login-time dialog chain
	/// and a plain greeting.
	/// </summary>
	void InitSetUp()
	{
		// Both the local and the shared menu guards start set, so no button works until the
		// greeting or the dialog chain has run.
		mPushEntryButton = true;
		MenuButtonsSceneData.mPushEntryButton = true;

		mSceneResources = GameObject.Find ( "SceneResources" ).GetComponent(typeof(SceneResources)) as SceneResources;

		// Must run first: it caches the dialog objects and creates the Weldaren client that the
		// later steps use.
		setStartResources();
		// The user record must already be in the NetworkTask cache. Its user_id becomes the
		// Weldaren content user id passed to every Auth call.
		Dictionary<string, object> user = NetworkTask<User>.instance.getUser() as Dictionary<string, object>;
		WeldarenCommon.weldarenContentUserId = user["user_id"].ToString();
		// Deck slots are filled before setCharacter, which sets SelectPlayer, the value the voice
		// ids are built from.
		setSlotPlayerCard();
		setCharacter();

		// The home refresh runs in the background. waitBBS and setBannerButton wait for
		// TopMenuSceneData.mUpdateHome before they read its results.
		StartCoroutine( NetSequence.instance.updateHome(null) );

		GameObject BannerPosFrame = GameObject.Find("UI Root/BottomAnchor/BottomObj/BannerPos");
		// The flick banner manager is attached to the banner frame at runtime and kept for
		// onPressBannerButton2.
		BannerPosFrame.AddComponent<FlickBannerManager>();
		mFlickBannerManager = BannerPosFrame.GetComponent<FlickBannerManager>();


		setNewsUnread();
		setPresentIcon ();
		setStoryAchievementRatio();
		setMaxCombo();
		setArenaStatus();
		setBBS();
		StartCoroutine(SetTickerMessage(Application.loadedLevelName));
		// A day change since the last recorded login time is treated like arriving from login. The
		// day-of-month values are compared: a login time on the 3rd and a server time on the 4th
		// differ by 1, and the chain starts.
		if(!TopMenuSceneData.mBeforeSceneIsLogin)
		{
			DateTime now = Misc.getPseudoServerTime();
			if(now.Day - TopMenuSceneData.mLoginTime.Day != 0)
			{
				TopMenuSceneData.mBeforeSceneIsLogin = true;
			}
		}
		// The flag is cleared before setStartEffectFrame runs, so later visits on the same day
		// take the greeting path.
		if(TopMenuSceneData.mBeforeSceneIsLogin)
		{
			TopMenuSceneData.mBeforeSceneIsLogin = false;
			StartCoroutine (setStartEffectFrame());
		}
		else
		{
			// Greeting path: the voice starts and both guards are released at once.
			StartCoroutine(SetVoiceFirst());
			mPushEntryButton = false;
			MenuButtonsSceneData.mPushEntryButton = false;
		}
		// Push registration runs only while WeldarenCommon.pushRegistered is false.
		if(!WeldarenCommon.pushRegistered)
		{
			WeldarenPushFunc.InitFunc();
			WeldarenPushFunc.RegisterDevice();
		}
		// Gauge data is optional. When it is present, the current and base gauge points both start
		// at the same server value.
		IDictionary GachaGaugeData = Network.NetworkTask<Gacha>.instance.getGachaGauge();
		if( GachaGaugeData != null )
		{
			mSceneResources.GaugeGachaPoint = (long)GachaGaugeData["gacha_gauge_point"];
			mSceneResources.GaugeGachaBasePoint = (long)GachaGaugeData["gacha_gauge_point"];
		}
	}
	public void onPressButtonPictureDialogTest()
	{
		ViewCommonMono.instance.SetCommonPictureDialog( Application.loadedLevelName, mSceneResources, 1 );
	}
	/// <summary>
	/// Creates one numbered label for a picture dialog and returns the next number. With msgNumber
	/// 4 the label is named 04 and 5 is returned.
	/// </summary>
	private int SetPictureDialogText(List<GameObject> gameObjList, UnityEngine.Object resCommonLabel,
		int msgNumber, string text)
	{
		GameObject messageLabel = null;
		messageLabel = GameObject.Instantiate (resCommonLabel) as GameObject;
		messageLabel.GetComponent<UILabel> ().text = text;
		messageLabel.name = msgNumber.ToString ("00");
		msgNumber++;
		gameObjList.Add (messageLabel);
		return msgNumber;
	}
	/// <summary>
	/// Works like SetPictureDialogText but for an image, whose texture loads asynchronously. The
	/// name is the two-digit number with an underscore and nextScene appended when one is given,
	/// for example 03_Arena. A UIButton on the prefab, if present, is wired to ViewCommonMono's
	/// texture handler.
	/// </summary>
	private int SetPictureDialogTexture(List<GameObject> gameObjList, UnityEngine.Object resCommonPic,
		int msgNumber, string texName, string nextScene = null)
	{
		GameObject messageLabel = null;
		messageLabel = GameObject.Instantiate (resCommonPic) as GameObject;
		JsonManager.Create( "OtherAssetInfo.json", "message", null );
		Dictionary<string, object> OtherAssetInfoJsonData = JsonManager.GetDictionary(mSceneResources.GetAssetID);
		StartCoroutine(ViewCommonMono.instance.SetSkillAssetPath(messageLabel, OtherAssetInfoJsonData, texName, "dialogPicturePath", mSceneResources));
		messageLabel.name = msgNumber.ToString ("00");
		msgNumber++;
		if (nextScene != null && nextScene != string.Empty)
		{
			messageLabel.name = messageLabel.name + "_" + nextScene;
		}
		UIButton button = messageLabel.GetComponent<UIButton>();
		if( button != null )
		{
			EventDelegate.Add( button.onClick, ViewCommonMono.instance.onPress_Texture_Button );
		}
		// A name with no scene appended is only two characters long, so the log prints the part
		// after the underscore only when nextScene was appended: 03_Arena gives Arena.
		if (messageLabel.name.Length >= 3)
		{
			Debug.Log ("messageLabel.name.Substring(3) : "+ messageLabel.name.Substring (3));
		}
		gameObjList.Add (messageLabel);
		return msgNumber;
	}
	//お知らせ・投稿・設定・メッセンジャー-----------------------------
	public void onPressButtonMessage()
	{
		// Saves the message board text; SaveMessage clears the guard itself.
		if(mPushEntryButton)
		{
			return;
		}
		mPushEntryButton = true;
		AudioToolkitRequest.PlaySE( AudioTable.PlayLists.CALLERO_SE_0001,
		                           null,
		                           null);
		SaveMessage();
	}
	public void onPressButtonNews()
	{
		// The News, Present, Setting and Messenger handlers leave the guard set, because each of
		// them leaves the scene.
		if(mPushEntryButton)
		{
			return;
		}
		mPushEntryButton = true;
		mSceneResources.ChangeScene("News");
		AudioToolkitRequest.PlaySE( AudioTable.PlayLists.CALLERO_SE_0001,
		                           null,
		                           null);
	}
	public void onPressButtonPresent()
	{
		if(mPushEntryButton)
		{
			return;
		}
		mPushEntryButton = true;
		mSceneResources.ChangeScene("Present");
		AudioToolkitRequest.PlaySE( AudioTable.PlayLists.CALLERO_SE_0001,
		                           null,
		                           null);
	}
	public void onPressButtonSetting()
	{
		if(mPushEntryButton)
		{
			return;
		}
		mPushEntryButton = true;
		mSceneResources.ChangeScene("Setting");
		AudioToolkitRequest.PlaySE( AudioTable.PlayLists.CALLERO_SE_0001,
		                           null,
		                           null);
	}
	public void onPressButtonMessenger()
	{
		if(mPushEntryButton)
		{
			return;
		}
		mPushEntryButton = true;
		mSceneResources.ChangeScene("BBS");
		AudioToolkitRequest.PlaySE( AudioTable.PlayLists.CALLERO_SE_0001,
		                           null,
		                           null);
	}

	//キャラクタ・情報・プレイヤーカード関連 ------------------------------
	/************************************************************
	指定されたファイター情報をリーダー情報として取得する
	************************************************************/
	private Dictionary<string, object> getLeaderFigherInfo()
	{
		// The leader is found by matching the user's mst_leader_fighter_id against each owned
		// fighter's mst_fighter_id, and the result is also kept in mLeaderFighter.
		Dictionary<string, object> user = NetworkTask<User>.instance.getUser() as Dictionary<string, object>;
		long mstLeaderFighterId = (long)user["mst_leader_fighter_id"];
		
		List<object> mFighters  = NetworkTask<Fighter>.instance.getFighters() as List<object>;
		mLeaderFighter = Misc.recordSearch(mFighters, "mst_fighter_id", mstLeaderFighterId) as Dictionary<string, object>;
		return mLeaderFighter;
	}
	
	/// <summary>
	/// Fills the home status panel with the name, the level, localized captions and the HP, attack
	/// and defence totals from ViewCommon.GetFighterStatus.
	/// </summary>
	private void setCharacterStatus( Dictionary<string, object> leaderFighterInfo )
	{
		JsonManager.Create( "TopMenuMessage.json", "message", null );
		NGUIMisc.setLabel("CenterAnchor/CharacterStatus/Status/CharacterName", (string)leaderFighterInfo["fighter_name"] );
		NGUIMisc.setLabel("CenterAnchor/CharacterStatus/Status/LabelLevel" , (long)leaderFighterInfo["fighter_level"] );
		NGUIMisc.setLabel("CenterAnchor/CharacterStatus/Status/Hp", JsonManager.GetDictionary("TOPMENU_MSG_HP")["jp"].ToString() );
		NGUIMisc.setLabel("CenterAnchor/CharacterStatus/Status/Atk", JsonManager.GetDictionary("TOPMENU_MSG_ATTACK")["jp"].ToString() );
		NGUIMisc.setLabel("CenterAnchor/CharacterStatus/Status/Def", JsonManager.GetDictionary("TOPMENU_MSG_DEFENCE")["jp"].ToString() );
		
		
		Dictionary<string, object> fighterStaus = ViewCommon.GetFighterStatus(leaderFighterInfo, mSceneResources, true, true, true);
		NGUIMisc.setLabel("CenterAnchor/CharacterStatus/Status/HpVar", (long)fighterStaus["hp"] );
		NGUIMisc.setLabel("CenterAnchor/CharacterStatus/Status/AtkVar", (long)fighterStaus["atk"] );
		NGUIMisc.setLabel("CenterAnchor/CharacterStatus/Status/DefVar", (long)fighterStaus["def"] );
		
		NGUIMisc.setLabel("CenterAnchor/CharacterStatus/Status/ButtonInfo/Label", JsonManager.GetDictionary("TOPMENU_MSG_BUTTON_INFO")["jp"].ToString() );
	}

	/// <summary>
	/// Fetches the banner list for bannerName, drops the link banner that WeldaRenBannerCheck
	/// selects, picks one banner at random and loads its asset bundle under BannerPosFrame.
	/// </summary>
	public IEnumerator setBanner( string bannerName, GameObject BannerPosFrame)
	{
		List<string> DevelopURL = ViewCommon.getDevelopURLCode();
		JsonManager.Create( "OtherAssetInfo.json", "message", null );
		// BattoleAssetInfo is replaced with the OtherAssetInfo entry, which supplies bannerPath
		// and extension. setCharacter fills it from BattleAssetInfo instead, so whichever of them
		// ran last decides the value.
		mSceneResources.BattoleAssetInfo = JsonManager.GetDictionary( mSceneResources.GetAssetID );
		
		IEnumerator coroutine = ViewCommonMono.instance.GetBanner(bannerName, true);
		yield return StartCoroutine( coroutine );
		// GetBanner's last yielded value is read from coroutine.Current after it finishes, and a
		// null list ends the method with nothing shown.
		List<Dictionary<string, object>> topBannerList = coroutine.Current as List<Dictionary<string, object>>;
		if( topBannerList == null )
		{
			yield break;
		}
		WeldaRenBannerCheck(topBannerList);
		int index = 0;
		// Random.Range with int bounds excludes the upper bound: with 3 banners the index is 0, 1
		// or 2, and a single banner always gives 0.
		if (topBannerList.Count >= 2)
		{
			index = UnityEngine.Random.Range(0,topBannerList.Count);
		}
		mTopBanner = topBannerList[index];

		string prefabName = (string)mTopBanner["file_name"];
		string BattleCharacterPath = mSceneResources.BattoleAssetInfo["bannerPath"].ToString();
		string Extension = mSceneResources.BattoleAssetInfo["extension"].ToString();
		// The version is looked up with the URL without the extension, and the extension is
		// appended only for the download.
		string url = DevelopURL[mSceneResources.mDevelopIndex] + BattleCharacterPath+ prefabName ;
		
		int version = mSceneResources.checkAssetVersion(url);
		StartCoroutine( LoadAssetBundle( url + Extension, version, prefabName, BannerPosFrame ) );
		// The banner is clickable only when it has a next_scene.
		if(!string.IsNullOrEmpty((string)mTopBanner["next_scene"]))
		{
			UIButton BannerButton = BannerPosFrame.GetComponent<UIButton>();
			EventDelegate.Add( BannerButton.onClick, onPressBannerButton );
		}
	}
	/// <summary>
	/// Same click wiring as setBanner, deferred until the home refresh has finished. mTopBanner
	/// must already hold a record with a next_scene key.
	/// </summary>
	private IEnumerator setBannerButton( string bannerName, GameObject BannerPosFrame)
	{
		while(!TopMenuSceneData.mUpdateHome)
		{
			yield return null;
		}

		if(!string.IsNullOrEmpty((string)mTopBanner["next_scene"]))
		{
			UIButton BannerButton = BannerPosFrame.GetComponent<UIButton>();
			EventDelegate.Add( BannerButton.onClick, onPressBannerButton );
		}
	}

	/// <summary>
	/// Removes at most one banner: the first whose next_scene matches. With no saved Weldaren
	/// credentials the CapTrophy banner is dropped; when a session or saved credentials exist, the
	/// WeldaRen banner is dropped. removeCount ends up as that banner's index, and the list is left
	/// untouched when nothing matches.
	/// </summary>
	public void WeldaRenBannerCheck(List<Dictionary<string, object>> topBannerList)
	{
		// Example: with next_scene values Arena, WeldaRen and Shop on the session path, the loop
		// breaks at the second entry with removeCount 1, and that entry is the one removed.
		int removeCount = 0;
		bool LinkBannerFlag = false;
		// A session needs both a non-empty access key and a non-null common key; lacking either,
		// the saved credentials decide which banner goes.
		if(string.IsNullOrEmpty(mSceneResources.weldarenAccessKey) || mSceneResources.weldarenCommonKey == null )
		{
			string userId = Network.NetworkTask<Auth>.instance.getWeldarenId();
			string userPassword = Network.NetworkTask<Auth>.instance.getWeldarenPassword();
			if(string.IsNullOrEmpty(userId) || string.IsNullOrEmpty(userPassword))
			{
				foreach(Dictionary<string, object> banner in topBannerList)
				{
					// Casting a null next_scene to string gives null, which IsNullOrEmpty tests
					// before the comparison.
					if(!string.IsNullOrEmpty((string)banner["next_scene"])
					   && (string)banner["next_scene"] == "CapTrophy" )
					{
						LinkBannerFlag = true;
						break;
					}
					removeCount++;
				}
			}
			else
			{
				foreach(Dictionary<string, object> banner in topBannerList)
				{
					if(!string.IsNullOrEmpty((string)banner["next_scene"])
					   && (string)banner["next_scene"] == "WeldaRen" )
					{
						LinkBannerFlag = true;
						break;
					}
					removeCount++;
				}
			}
		}
		else
		{
			foreach(Dictionary<string, object> banner in topBannerList)
			{
				if(!string.IsNullOrEmpty((string)banner["next_scene"])
				   && (string)banner["next_scene"] == "WeldaRen" )
				{
					LinkBannerFlag = true;
					break;
				}
				removeCount++;
			}
		}
		
		// When nothing matched, removeCount equals the list count, but the flag is still false and
		// nothing is removed.
		if(LinkBannerFlag)
		{
			topBannerList.RemoveAt (removeCount);
		}
	}

	/// <summary>
	/// Same lookup as setBanner, but for a single record (GetBanner called with false), and its
	/// bundle is applied as a material on BannerTex instead of being instantiated.
	/// </summary>
	public IEnumerator setBannerMaterial(GameObject BannerTex, string bannerName, GameObject BannerPosFrame)
	{
		List<string> DevelopURL = ViewCommon.getDevelopURLCode();
		JsonManager.Create( "OtherAssetInfo.json", "message", null );
		mSceneResources.BattoleAssetInfo = JsonManager.GetDictionary( mSceneResources.GetAssetID );
		
		IEnumerator coroutine = ViewCommonMono.instance.GetBanner(bannerName, false);
		yield return StartCoroutine( coroutine );
		mLogBoBanner = coroutine.Current as Dictionary<string, object>;
		if( mLogBoBanner == null )
		{
			yield break;
		}
		string prefabName = (string)mLogBoBanner["file_name"];
		string BattleCharacterPath = mSceneResources.BattoleAssetInfo["bannerPath"].ToString();
		string Extension = mSceneResources.BattoleAssetInfo["extension"].ToString();
		string url = DevelopURL[mSceneResources.mDevelopIndex] + BattleCharacterPath+ prefabName ;
		
		int version = mSceneResources.checkAssetVersion(url);
		StartCoroutine( ViewCommonMono.instance.LoadAssetBundleMaterial( url + Extension, version, prefabName, BannerTex ) );		
	}

	/// <summary>
	/// Handles a tap on the banner chosen in setBanner. ChangeNextSceneCheck may rewrite the
	/// target, and names missing from SceneResources.sceneNameList are handled here instead of
	/// being loaded as scenes.
	/// </summary>
	public void onPressBannerButton()
	{
		if(mPushEntryButton)
		{
			return;
		}
		mPushEntryButton = true;
		AudioToolkitRequest.PlaySE( AudioTable.PlayLists.CALLERO_SE_0001,
		                           null,
		                           null);
		string nextScene = (string)mTopBanner["next_scene"];
		Debug.Log ("nextScene : "+nextScene);
		nextScene = ViewCommonMono.ChangeNextSceneCheck(nextScene,mSceneResources);
		if(!string.IsNullOrEmpty(nextScene))
		{
			if(!SceneResources.sceneNameList.Contains(nextScene))
			{
				// CapTrophy goes through LeadCapTrophy, which clears the guard before calling
				// buttonWeldaRen; URL only clears the guard.
				switch(nextScene)
				{
				case "CapTrophy":
					LeadCapTrophy();
					break;
				case "URL":
					mPushEntryButton = false;
					break;
				default:
					break;
				}
				return;
			}
			// WeldaRen is a listed scene, but it is entered through the invitation dialog instead
			// of a direct scene change.
			if(nextScene == "WeldaRen")
			{
				LeadWeldaRen();
				return;
			}
		}
	}
	/// <summary>
	/// Same routing for the flick banner, reading the record at the manager's selected index. There
	/// is no guard check here, and the local mTopBanner hides the field of the same name.
	/// </summary>
	public void onPressBannerButton2()
	{
		Dictionary<string, object> mTopBanner = mFlickBannerManager.mTopBannerList[mFlickBannerManager.mSlectIndex];
		string nextScene = (string)mTopBanner["next_scene"];
		Debug.Log ("nextScene : "+nextScene);
		nextScene = ViewCommonMono.ChangeNextSceneCheck(nextScene,mSceneResources);
		if(!string.IsNullOrEmpty(nextScene))
		{
			if(!SceneResources.sceneNameList.Contains(nextScene))
			{
				switch(nextScene)
				{
				case "CapTrophy":
					LeadCapTrophy();
					break;
				case "URL":
					break;
				default:
					break;
				}
				return;
			}
			if(nextScene == "WeldaRen")
			{
				LeadWeldaRen();
				return;
			}
		}
	}
	/// <summary>
	/// Asks before opening url in the external browser; OK and Cancel both release the guard.
	/// </summary>
	public void SetUrlConfirm(string url)
	{
		JsonManager.Create( "DialogMessage.json", "message", null );
		
		string title = JsonManager.GetDictionary("DIALOG_MSG_CONFIRM_TITLE")["jp"].ToString();
		string text = JsonManager.GetDictionary("DIALOG_MSG_CONFIRM_MSG_MOVE_WEB")["jp"].ToString();
		ViewCommonMono.instance.CreateCommonOkCancelDialog(title,
		                                                   text,
		                                                   (ViewCommonMono.ButtonResultId buttonId) => 
		{
			if(buttonId == ViewCommonMono.ButtonResultId.ok)
			{
				Application.OpenURL(url);
				mPushEntryButton = false;
			}
			else if(buttonId == ViewCommonMono.ButtonResultId.cancel)
			{
				mPushEntryButton = false;
			}
		},
		                                                   ViewCommonMono.DIALOG_TYPE.Common,
		                                                   null,
		                                                   null );
	}
	/// <summary>
	/// Opens the invitation dialog and sets mWeldaRenLead, so the next buttonWeldaRen call goes
	/// straight to the login dialog.
	/// </summary>
	private void LeadWeldaRen()
	{
		AudioToolkitRequest.PlaySE( AudioTable.PlayLists.CALLERO_SE_0001,
		                           null,
		                           null);
		dialogPanel.transform.FindChild("InvitationWeldaRenDialog").gameObject.SetActive(true);
		mPushEntryButton = false;
		mWeldaRenLead = true;
	}
	/// <summary>
	/// Marks direct trophy access and clears the guard first, because buttonWeldaRen returns at once
	/// while the guard is set.
	/// </summary>
	private void LeadCapTrophy()
	{
		AudioToolkitRequest.PlaySE( AudioTable.PlayLists.CALLERO_SE_0001,
		                           null,
		                           null);
		mSceneResources.weldarenTrophyDirectAccess = true;
		mPushEntryButton = false;
		buttonWeldaRen();
	}

	/// <summary>
	/// A tap is ignored while the previous voice and animation are still running.
	/// </summary>
	public void onPressCharacter()
	{
		if( mOnTapStatus == true )
		{
			return;
		}
		mOnTapStatus = true;
		StartCoroutine( setCharacterAnimation() );
	}

	/// <summary>
	/// Voice and action are paired by index, and index 4 or 5 plays a voice with no animation. The
	/// voice id joins the first two characters of SelectPlayer with the number, so a SelectPlayer
	/// starting with 12 and index 2 gives MV_12_907.
	/// </summary>
	private IEnumerator setCharacterAnimation()
	{
		int index =  UnityEngine.Random.Range(0, 8);		
		string[] voice = new string[]
		{
			"905",
			"906",
			"907",
			"908",
			"909",
			"910",
			"911",
			"912"
		};
		string[] action = new string[]
		{
			"Win",
			"Win",
			"Damage01",
			"Damage01",
			string.Empty,
			string.Empty,
			"AttackB",
			"AttackB"
		};

		string PlayerId =  mSceneResources.GetComponent<SceneResources>().SelectPlayer.Substring( 0, 2 );
		string voiceId = "MV_" + PlayerId + "_" + voice[ index ];

		string CharacterName = "Cha";
        GameObject CharacterAnim = null;
		// Looks for the child named Cha. If none matches, CharacterAnim is left as the last child;
		// it stays null only when CharacterPos has no children.
		for (int i = 0; i < mCharacterPos.transform.childCount; i++)
        {
			CharacterAnim = mCharacterPos.transform.GetChild (i).gameObject;
            if (CharacterName.Substring(0, 3) ==  CharacterAnim.name )
            {
                break;
            }
        }

		AudioToolkitRequest.PlaySE( voiceId, null, null);
		SetVoiceMessage( PlayerId, voice[ index ] );
		Animator animator = null;
		if( ( action[ index ] != string.Empty ) && ( CharacterAnim != null ) )
		{
			animator = CharacterAnim.GetComponent<Animator>();
			animator.SetTrigger( action[ index ] );
		}
		// The Reset trigger and the tap unlock both come after END_ANIMATION_TIME, even when no
		// animation was started.
		yield return new WaitForSeconds( END_ANIMATION_TIME );
		if(animator != null)
		{
			animator.SetTrigger("Reset");
		}
		mOnTapStatus = false;
	}

	/// <summary>
	/// Shows the voice line for playerId and voiceNumber in the speech bubble. A line of
	/// VOICE_MAX_LENGTH or more characters with no newline is split once: a 30-character line
	/// becomes 22 characters, a newline and the last 8. Shorter lines, and lines that already
	/// contain a newline, are shown as they are.
	/// </summary>
	private void SetVoiceMessage( string playerId, string voiceNumber )
	{
		JsonManager.Create( "CharacterVoice.json", "message", null );
		string chara_voice = JsonManager.GetDictionary( "CHARA_VOICE_" + playerId + "_" + voiceNumber )[ "jp" ].ToString();
		
		int textLength = chara_voice.Length;
		if(textLength >= VOICE_MAX_LENGTH)
		{
			if(chara_voice.IndexOf( "\n" ) >= 0)
			{
				NGUIMisc.setLabel( "UI Root/CenterAnchor/CharacterStatus/CharaSpeech", chara_voice );
			}
			else
			{
				NGUIMisc.setLabel( "UI Root/CenterAnchor/CharacterStatus/CharaSpeech", chara_voice.Substring(0,VOICE_MAX_LENGTH) 
				                  + System.Environment.NewLine + chara_voice.Substring(VOICE_MAX_LENGTH) );
			}
		}
		else
		{
			NGUIMisc.setLabel( "UI Root/CenterAnchor/CharacterStatus/CharaSpeech", chara_voice );
		}
	}
	
	/// <summary>
	/// Wrapper that lets the caller wait for Download to finish.
	/// </summary>
	private IEnumerator LoadAssetBundle( string url , int version, string assetName, GameObject frameObject )
	{
		yield return StartCoroutine( Download( url, version, assetName, frameObject ) );
	}
	
	/// <summary>
	/// Loads the named prefab from the bundle. On success it is instantiated, parented under
	/// frameObject and given a zero local position and unit scale, so it sits at the frame's
	/// origin. A failed load leaves mInstantiate unchanged.
	/// </summary>
	private IEnumerator Download( string url, int version, string assetName, GameObject frameObject )
	{
		AssetBundleLoader loader = new AssetBundleLoader();
		yield return StartCoroutine(loader.LoadBundle<GameObject>(url, version, assetName, string.Empty));
		
		if (loader.Obj != null) 
		{
			mInstantiate = GameObject.Instantiate(loader.Obj, new Vector3(1f,1f,1f), Quaternion.identity) as GameObject;
            if (mInstantiate != null)
            {
                mInstantiate.transform.parent = frameObject.transform;
                mInstantiate.transform.localPosition = new Vector3(0f, 0f, 0f);
                mInstantiate.transform.localScale = new Vector3(1f, 1f, 1f);
            }
		}
		
	}

	/// <summary>
	/// Finds the leader, records its file name as SelectPlayer, fills the status panel, wires
	/// character taps and loads the Cha prefab from the character path.
	/// </summary>
	void setCharacter()
	{
		Dictionary<string, object> leaderFighterInfo = getLeaderFigherInfo();
		mSceneResources.SelectPlayer = (string)leaderFighterInfo[ "fighter_file_name"];
		setCharacterStatus( leaderFighterInfo );

		List<string> DevelopURL = ViewCommon.getDevelopURLCode();
		JsonManager.Create( "BattleAssetInfo.json", "message", null );
		mSceneResources.BattoleAssetInfo = JsonManager.GetDictionary( mSceneResources.GetAssetID );
		mOnTapStatus = false;
		
		GameObject CharacterPosFrame = GameObject.Find("UI Root/CenterAnchor/CharacterPos").gameObject;
		UIButton CharacterButton = CharacterPosFrame.AddComponent<UIButton>();
		EventDelegate.Add( CharacterButton.onClick, onPressCharacter );
		// Loads the character only if nothing has been instantiated yet on this instance.
		if( mInstantiate == null )
		{
			string prefabName = "Cha" + mSceneResources.GetComponent<SceneResources>().SelectPlayer;
			string BattleCharacterPath = mSceneResources.BattoleAssetInfo["characterPath"].ToString();
			string Extension = mSceneResources.BattoleAssetInfo["extension"].ToString();
			string url = DevelopURL[mSceneResources.mDevelopIndex] + BattleCharacterPath+ prefabName ;
			
			int version = 1;
			version = mSceneResources.checkAssetVersion(url);

            StartCoroutine(LoadAssetBundle(url + Extension, version, prefabName, mCharacterPos));
		}
	}

	/// <summary>
	/// Opens the leader detail dialog; ViewFighterInfoDialog releases the guard when it has
	/// finished filling it.
	/// </summary>
	public void ButtonFighterInfo()
	{
		if (mPushEntryButton)
		{
			return;
		}
		mPushEntryButton = true;
		AudioToolkitRequest.PlaySE(AudioTable.PlayLists.CALLERO_SE_0001, null, null);

        ViewFighterInfoDialog();
	}

    /// <summary>
    /// Guarded like the other buttons and released at once, since the dialog only hides.
    /// </summary>
    public void ButtonFighterInfoClose()
    {
        if (mPushEntryButton)
        {
            return;
        }
        mPushEntryButton = true;
        AudioToolkitRequest.PlaySE(AudioTable.PlayLists.CALLERO_SE_0001, null, null);
        mFighterInfoDialog.SetActive(false);
        mPushEntryButton = false;
    }

	/// <summary>
	/// Fills the detail dialog from the leader record, its master record and the deck bonus, then
	/// releases the guard.
	/// </summary>
	private void ViewFighterInfoDialog()
	{
        mFighterInfoDialog.SetActive( true );

		// リーダー情報を取得する
        Dictionary< string, object > leaderInfo = getLeaderFigherInfo();
        IList mstFighters  = NetworkTask<Fighter>.instance.getMstFighters();
        Dictionary<string,object> mstleaderInfo = Misc.recordSearch(mstFighters, "mst_fighter_id", (long)leaderInfo["mst_fighter_id"]) as Dictionary<string,object>;
		string BasePosPath = "DialogPanel/CharacterInfoDialog/";
        Dictionary<string, object> fighterBonus = ViewCommon.GetFighterDeckBonus( leaderInfo, mSceneResources );

        // キャラ画像
        GameObject CharacterIcon = mFighterInfoDialog.transform.FindChild("CharacterIcon").gameObject;
        ViewCommonMono.instance.SetSkillAssetPath( CharacterIcon, "Ich" + (string)mstleaderInfo["fighter_file_name"],
                                                    "characterIconPath", mSceneResources);

        // ラベルにテキストを設定
        JsonManager.Create("TopMenuMessage.json", "message", null);
        NGUIMisc.setLabel(BasePosPath + "CommonWindow/TiltleBg/HeaderText"      , JsonManager.GetDictionary("TOPMENU_MSG_FIGHTER_INFO")["jp"].ToString());
        NGUIMisc.setLabel(BasePosPath + "CharacterSpec/CharacterName"           , (string)leaderInfo["fighter_name"]);
        NGUIMisc.setLabel(BasePosPath + "CharacterSpec/Level/LevelVar"          , (long)leaderInfo["fighter_level"] + "/" + (long)leaderInfo["max_fighter_level"]);
        NGUIMisc.setLabel(BasePosPath + "Exp/ExpVar"                            , (long)leaderInfo["fighter_exp"] + "/" + (long)leaderInfo["max_fighter_exp"]);

        // ゲージ
        UIProgressBar levelGuage = mFighterInfoDialog.transform.FindChild("Exp/ExpBar").GetComponent<UIProgressBar>();
        // Exp bar fraction: 150 exp of a 600 maximum gives 0.25. A maximum of zero makes the float
        // division give an infinite or NaN value.
        levelGuage.value = ( ((float)((long)leaderInfo["fighter_exp"])) / ((float)((long)leaderInfo["max_fighter_exp"])) );

        NGUIMisc.setLabel(BasePosPath + "CharaPara/Hp"                          , JsonManager.GetDictionary("TOPMENU_MSG_HP")["jp"].ToString());
        NGUIMisc.setLabel(BasePosPath + "CharaPara/Hp/HpBase"                   , JsonManager.GetDictionary("TOPMENU_MSG_BASE")["jp"].ToString());
        NGUIMisc.setLabel(BasePosPath + "CharaPara/Hp/HpPowerUp"                , JsonManager.GetDictionary("TOPMENU_MSG_POWER_UP")["jp"].ToString());
        NGUIMisc.setLabel(BasePosPath + "CharaPara/Hp/HpCollection"             , JsonManager.GetDictionary("TOPMENU_MSG_COLLECTION")["jp"].ToString());
        NGUIMisc.setLabel(BasePosPath + "CharaPara/Hp/HpBaseVar"                , (long)leaderInfo["fighter_base_hp"]);
        NGUIMisc.setLabel(BasePosPath + "CharaPara/Hp/HpPowerUpVar"             , "+" + (long)leaderInfo["fighter_sub_hp"]);
        NGUIMisc.setLabel(BasePosPath + "CharaPara/Hp/HpCollectionVar"          , "+" + (long)leaderInfo["fighter_collect_hp"]);

        NGUIMisc.setLabel(BasePosPath + "CharaPara/Atk"                         , JsonManager.GetDictionary("TOPMENU_MSG_ATTACK")["jp"].ToString());
        NGUIMisc.setLabel(BasePosPath + "CharaPara/Atk/AtkBase"                 , JsonManager.GetDictionary("TOPMENU_MSG_BASE")["jp"].ToString());
        NGUIMisc.setLabel(BasePosPath + "CharaPara/Atk/AtkPowerUp"              , JsonManager.GetDictionary("TOPMENU_MSG_POWER_UP")["jp"].ToString());
        NGUIMisc.setLabel(BasePosPath + "CharaPara/Atk/AtkCollection"           , JsonManager.GetDictionary("TOPMENU_MSG_COLLECTION")["jp"].ToString());
        NGUIMisc.setLabel(BasePosPath + "CharaPara/Atk/AtkDeck"                 , JsonManager.GetDictionary("TOPMENU_MSG_DECK_BONUS")["jp"].ToString());
        NGUIMisc.setLabel(BasePosPath + "CharaPara/Atk/AtkBaseVar"              , (long)leaderInfo["fighter_base_attack"]);
        NGUIMisc.setLabel(BasePosPath + "CharaPara/Atk/AtkPowerUpVar"           , "+" + (long)leaderInfo["fighter_sub_attack"]);
        NGUIMisc.setLabel(BasePosPath + "CharaPara/Atk/AtkCollectionVar"        , "+" + (long)leaderInfo["fighter_collect_attack"]);
        NGUIMisc.setLabel(BasePosPath + "CharaPara/Atk/AtkDeckVar"              , "+" + (long)fighterBonus["deckBonusAtk"]);

        NGUIMisc.setLabel(BasePosPath + "CharaPara/Def"                         , JsonManager.GetDictionary("TOPMENU_MSG_DEFENCE")["jp"].ToString());
        NGUIMisc.setLabel(BasePosPath + "CharaPara/Def/DefBase"                 , JsonManager.GetDictionary("TOPMENU_MSG_BASE")["jp"].ToString());
        NGUIMisc.setLabel(BasePosPath + "CharaPara/Def/DefPowerUp"              , JsonManager.GetDictionary("TOPMENU_MSG_POWER_UP")["jp"].ToString());
        NGUIMisc.setLabel(BasePosPath + "CharaPara/Def/DefCollection"           , JsonManager.GetDictionary("TOPMENU_MSG_COLLECTION")["jp"].ToString());
        NGUIMisc.setLabel(BasePosPath + "CharaPara/Def/DefDeck"                 , JsonManager.GetDictionary("TOPMENU_MSG_DECK_BONUS")["jp"].ToString());
        NGUIMisc.setLabel(BasePosPath + "CharaPara/Def/DefBaseVar"              , (long)leaderInfo["fighter_base_defence"]);
        NGUIMisc.setLabel(BasePosPath + "CharaPara/Def/DefPowerUpVar"           , "+" + (long)leaderInfo["fighter_sub_defence"]);
        NGUIMisc.setLabel(BasePosPath + "CharaPara/Def/DefCollectionVar"        , "+" + (long)leaderInfo["fighter_collect_defence"]);
        NGUIMisc.setLabel(BasePosPath + "CharaPara/Def/DefDeckVar"              , "+" + (long)fighterBonus["deckBonusDef"]);


        // ファイターのステータスを取得
        Dictionary<string, object> fighterStaus = ViewCommon.GetFighterStatus( leaderInfo, mSceneResources, true, true, true);
        NGUIMisc.setLabel(BasePosPath + "CharaPara/Hp/HpVar"                    , (long)fighterStaus["hp"] );
        NGUIMisc.setLabel(BasePosPath + "CharaPara/Atk/AtkVar"                  , (long)fighterStaus["atk"] );
        NGUIMisc.setLabel(BasePosPath + "CharaPara/Def/DefVar"                  , (long)fighterStaus["def"] );
        // The effect texts show atk and def divided by 100 with one decimal place, so an atk of
        // 1234 shows 12.3.
        NGUIMisc.setLabel(BasePosPath + "CharaPara/Atk/EffectDisplayAtk"        , string.Format(JsonManager.GetDictionary("TOPMENU_MSG_ADD_CRITICAL")["jp"].ToString(), ((long)fighterStaus["atk"] / 100f).ToString("f1")));
        NGUIMisc.setLabel(BasePosPath + "CharaPara/Def/EffectDisplayDef"        , string.Format(JsonManager.GetDictionary("TOPMENU_MSG_ADD_AVOID")["jp"].ToString(),((long)fighterStaus["def"] / 100f).ToString("f1")));
		
		NGUIMisc.setLabel(BasePosPath + "ButtonOk/Label"    , JsonManager.GetDictionary("TOPMENU_MSG_BUTTON_CLOSE")["jp"].ToString());

		mPushEntryButton = false;
	}

    /// <summary>
    /// True when at least one non-arena event mission is running now. A mission counts when now is
    /// strictly between start_at and end_at and, where these are set, inside its daily time window
    /// and on one of its listed weekdays. Any condition left null is not checked.
    /// </summary>
    bool CheckEventPeriod()
    {
        List<object> mMissions = NetworkTask<Mission>.instance.getMissionEventStages() as List<object>;
        if (mMissions != null)
        {
            foreach (object mission in mMissions)
            {
                Dictionary<string, object> missionData = mission as Dictionary<string, object>;
                DateTime startAt = Convert.ToDateTime(missionData["start_at"]);
                DateTime endAt = Convert.ToDateTime(missionData["end_at"]);
                DateTime now = Misc.getPseudoServerTime();
                if ((long)missionData["mission_is_arena"] == 1)
                {
                    continue;
                }
                if (startAt < now && now < endAt)
                {
                    if (missionData["mission_condition_start_time"] != null && missionData["mission_condition_end_time"] != null)
                    {
                        DateTime startTime = Convert.ToDateTime(missionData["mission_condition_start_time"]);
                        DateTime endTime = Convert.ToDateTime(missionData["mission_condition_end_time"]);
                        // Only the time of day is compared, strictly, so a window from 10:00 to
                        // 12:00 excludes both bounds.
                        if (startTime.TimeOfDay < now.TimeOfDay && now.TimeOfDay < endTime.TimeOfDay)
                        {
                            if (missionData["mission_condition_weeks"] != null)
                            {
                                if (CheckDayOfTheWeek((string)missionData["mission_condition_weeks"]))
                                {
                                    return true;
                                }
                            }
                            else
                            {
                                return true;
                            }
                        }
                    }
                    else if (missionData["mission_condition_weeks"] != null)
                    {
                        if (CheckDayOfTheWeek((string)missionData["mission_condition_weeks"]))
                        {
                            return true;
                        }
                    }
                    else
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }


    /// <summary>
    /// Matches a comma-separated list of weekday numbers against DayOfWeek, where Sunday is 0, so
    /// 0,6 matches Saturday and Sunday. Each entry must parse as an int.
    /// </summary>
    bool CheckDayOfTheWeek(string data)
    {
        DateTime now = Misc.getPseudoServerTime();
        string[] dataWeeks = data.Split(new char[] { ',' });
        for (int i = 0; i < dataWeeks.Length; i++)
        {
            if (Convert.ToInt32(dataWeeks[i]) == ((int)(now.DayOfWeek)))
            {
                return true;
            }
        }
        return false;
    }

	/// <summary>
	/// Plays the greeting voice. Four voices are always candidates, and 904, with no animation, is
	/// added during an event; the pick is random. When mBeforeSceneIsLogin is set and the day
	/// reached is a multiple of seven, the first slot is replaced with 903 and chosen.
	/// </summary>
	IEnumerator SetVoiceFirst()
	{
		mOnTapStatus = true;
		yield return new WaitForSeconds( 0.0f );
		List<string> voiceList = new List<string>()
		{
			"905",
			"906",
            "911",
            "912",
		};
		List<string> actionList = new List<string>()
		{
			"Win",
			"Win",
            "AttackB",
            "AttackB",
		};
		int index = 0;
        if( CheckEventPeriod())
        {
            voiceList.Add("904");
            actionList.Add(string.Empty);
        }
		index =  UnityEngine.Random.Range(0, voiceList.Count);
		// mLoginCount + 1 is the day reached. mLoginCount 6 gives day 7, which forces voice 903;
		// mLoginCount 7 gives day 8, and the random pick stands.
		if( TopMenuSceneData.mBeforeSceneIsLogin && ( mLoginCount + 1 ) % 7 == 0 )
		{
			voiceList[ 0 ] = "903";
			actionList[ 0 ] = string.Empty;
			index = 0;
		}

		string PlayerId =  mSceneResources.GetComponent<SceneResources>().SelectPlayer.Substring( 0, 2 );
		string voiceId = "MV_" + PlayerId + "_" + voiceList[ index ];
		AudioToolkitRequest.PlaySE( voiceId, null, null);
		SetVoiceMessage( PlayerId, voiceList[ index ] );
		string CharacterName = "Cha";
        GameObject CharacterAnim = null;
		for (int i = 0; i < mCharacterPos.transform.childCount; i++)
		{
			CharacterAnim = mCharacterPos.transform.GetChild (i).gameObject;
			if (CharacterName.Substring(0, 3) ==  CharacterAnim.name)
			{
				break;
			}
		}

		// The Reset trigger follows only when an animation was started, and taps stay blocked
		// until then.
		if( ( actionList[ index ] != string.Empty ) && ( CharacterAnim != null ) )
		{
			Animator animator = CharacterAnim.GetComponent<Animator>();
			animator.SetTrigger( actionList[ index ] );
			yield return new WaitForSeconds( END_ANIMATION_TIME );
			animator.SetTrigger("Reset");
		}
		mOnTapStatus = false;
		yield break;
	}

	/// <summary>
	/// Fills SceneResources' skill box container from the five decks and records the active deck
	/// index.
	/// </summary>
	void setSlotPlayerCard()
	{
		List<string> works = new List<string>();
		Hashtable skilllv = new Hashtable();
		GameObject wfind = GameObject.Find("SceneResources");
		if(wfind != null)
		{
			mSceneResources = wfind.GetComponent(typeof(SceneResources)) as SceneResources;
			// The container is reset before it is filled, so slots with no card keep their reset
			// value.
			mSceneResources.InitSkillBoxConteainer();
		}
		mPrefabInfo = ViewCommon.getSkillIconPrefabNames( "Isk", 1 );
		
		List<object> mDecks = NetworkTask<Deck>.instance.getDecks() as List<object>;
		Dictionary<string, object> user = NetworkTask<User>.instance.getUser() as Dictionary<string, object>;
		long deckIndex = (long)user["active_deck_id"];
		mSceneResources.mDeckIndex = (int)deckIndex;
		
		// Deck ids 1 to 5 map to rows 0 to 4, and slot_id 1 upward maps to columns from 0, so deck
		// 2 slot 3 goes to [1][2]. When several prefab entries share a card id, the last one wins.
		for( int i = 1; i <= 5; i++ )
		{
			IList deckSlots = Misc.recordSearches( mDecks, "deck_id", (long)i );
			foreach( Dictionary<string, object> deckSlotData in deckSlots )
			{
				if( deckSlotData["card_id"] == null )
				{
					continue;
				}
				long index = (long)deckSlotData["slot_id"] - 1;
				foreach(SkillPrefabInfo info in mPrefabInfo)
				{
					if((long)deckSlotData["card_id"] == info.mCardId)
					{
						mSceneResources.mSkillBoxConteainer[i - 1][index] = info;
					}
				}
			}
		}
	}

	
	//開始前起動エフェクト-------------------------------------------------
	void setStartResources()
	{
		// Caches every dialog and frame that later steps use. A missing child makes FindChild
		// return null and the .gameObject access throw, so the scene layout must contain all of
		// them.
		dialogPanel = GameObject.Find("DialogPanel");
		weldarenLoginDialog = dialogPanel.transform.FindChild ("WeldaRenLoginDialog").gameObject;
		mBonusDialog = dialogPanel.transform.FindChild ("BonusDialog").gameObject;
		weldarenLoadingDialog = dialogPanel.transform.FindChild("LoadingDialog").gameObject;
		commonOkDialog = dialogPanel.transform.FindChild ("CommonOkDialog").gameObject;
        mUserPolicyDialog = dialogPanel.transform.FindChild("UserPolicy").gameObject;

		errorMsg = commonOkDialog.transform.FindChild ("Message").gameObject.GetComponent<UILabel>();
		errorTitle = commonOkDialog.transform.FindChild ("CommonWindow/TiltleBg/HeaderText" ).gameObject.GetComponent<UILabel>();

        mFighterInfoDialog = dialogPanel.transform.FindChild("CharacterInfoDialog").gameObject;

		// The login id field is kept to a single line.
		weldarenLoginDialog.transform.FindChild ("IdUserVar").gameObject.GetComponent<UILabel>().multiLine = false;
		
		mTopButtonFrame = transform.FindChild("TopButton").gameObject;
		mTopAnchorFrame = GameObject.Find("TopAnchor").gameObject;
		mBottomAnchorFrame = GameObject.Find("BottomAnchor").gameObject;
		mCharacterStatus = transform.FindChild("CharacterStatus").gameObject;
		mMessengerFrame = mBottomAnchorFrame.transform.FindChild( "BottomObj/Messenger" ).gameObject;
		mTickerFrame = mBottomAnchorFrame.transform.FindChild( "BottomMenu/Ticker" ).gameObject;
		mCharacterPos = transform.FindChild("CharacterPos").gameObject;
		mButtonArena = transform.FindChild("ButtonArena").gameObject;

		mLoginBonusDialog = dialogPanel.transform.FindChild("LoginBonusWindow").gameObject;

		mTopBanner = new Dictionary<string, object>();
		mLogBoBanner = new Dictionary<string, object>();

		// The Weldaren client is created only once for this instance.
		if (weldaren == null)
		{
			weldaren = new WeldarenApi(WeldarenCommon.weldarenPlatformId);
			weldaren.SetContentId(WeldarenCommon.weldarenContentId);
			weldaren.SetVersion("0.0.0", "0.0.0");
			weldaren.SetEndpoint(WeldarenCommon.weldarenHost, 80, 443, true);
		}
	}
	
	//commonOkDialogの設定-----------------------------------------------
	void setCommonOkDialogOkButton()
	{
		UIButton okButton = commonOkDialog.transform.FindChild("ButtonOk").GetComponent<UIButton>();
		EventDelegate.Add( okButton.onClick, onCommonOkDialogOkButton );
	}
	
	void onCommonOkDialogOkButton()
	{
		AudioToolkitRequest.PlaySE( AudioTable.PlayLists.CALLERO_SE_0001,
		                           null,
		                           null);
		UIButton okButton = commonOkDialog.transform.FindChild("ButtonOk").GetComponent<UIButton>();
		EventDelegate.Remove( okButton.onClick, onCommonOkDialogOkButton );
		commonOkDialog.SetActive( false );
	}

	//伝言板の保存---------------------------------------------------------
	void SaveMessage()
	{
		// Posts the message only when it is not empty and differs from the stored user_message.
		// Success shows a saved notice in the common OK dialog; failure shows nothing.
		Dictionary<string, object> user = NetworkTask<User>.instance.getUser() as Dictionary<string, object>;
		string message = mTopAnchorFrame.transform.FindChild("Message/MessengerText" ).GetComponent<UILabel>().text;
		if(!string.IsNullOrEmpty(message) && (string)user["user_message"] != message)
        {
            StartCoroutine( NetSequence.instance.userMessage(message, (bool success) =>
			{
				if(success)
				{
					JsonManager.Create( "DialogMessage.json", "message", null );
					string wTitle   = JsonManager.GetDictionary("DIALOG_MSG_COMMENT")["jp"].ToString();
					string wMessage = JsonManager.GetDictionary("DIALOG_MSG_SAVE")["jp"].ToString();
					commonOkDialog.SetActive( true );
					commonOkDialog.transform.FindChild("CommonWindow/TiltleBg/HeaderText").GetComponent<UILabel>().text = wTitle;
					commonOkDialog.transform.FindChild("Message").GetComponent<UILabel>().text = wMessage;
					setCommonOkDialogOkButton();
				}
				else
				{

				}
			},true) );
		}
		
		// The guard is released at once, without waiting for the request.
		mPushEntryButton = false;
	}

	/// <summary>
	/// Chooses the message board text: a locally written message first, then the server greeting,
	/// then the default no-message text.
	/// </summary>
	IEnumerator SetMessengerText()
	{
		string messageText = string.Empty;
		if(TopMenuSceneData.mBeforeSceneIsLogin)
		{
			TopMenuSceneData.mBbsGet = false;
		}
		if(string.IsNullOrEmpty(TopMenuSceneData.mWriteMessage) == false)
		{
			messageText = TopMenuSceneData.mWriteMessage;
		}
		else
		{
			IDictionary greetingData = Network.NetworkTask<Home>.instance.getGreeting();
			if(greetingData != null)
			{
				messageText = (string)greetingData["greeting_message"];
            }
        }
		JsonManager.Create( "TopMenuMessage.json", "message", null );
		messageText = (messageText == string.Empty)?JsonManager.GetDictionary("TOPMENU_MSG_BBS_NO_WRITE_MESSAGE")["jp"].ToString():messageText;
		NGUIMisc.setLabel("BottomAnchor/BottomObj/Messenger/MessengerText", messageText);
		
		yield return null;
		
	}
	
	/// <summary>
	/// Login-time dialog chain. Each step waits for its dialog to close before the next begins, so
	/// the order matters: policy comes first so that a refusal stops everything, then the login
	/// bonus, the helper bonus, an achievement step that ends at once, and the tutorial.
	/// </summary>
	IEnumerator setStartEffectFrame()
	{
		yield return new WaitForSeconds(PROVISION_WAIT);

		yield return StartCoroutine( setUserPolicy() );
		// After a refusal both guards stay set, because OnButtonDisAgree has already changed the
		// scene to Title.
		if(!mConsent)
		{
			yield break;
		}
		yield return StartCoroutine(CheckLoginBonus());
		yield return StartCoroutine( setHelperBonus() );
		yield return StartCoroutine( setWeldarenAchievement() );
        // setTutorial does not wait for its dialog, so the greeting and the guard release follow
        // as soon as the tutorial is shown.
        yield return StartCoroutine(setTutorial());

		StartCoroutine(SetVoiceFirst());
		mPushEntryButton = false;
		MenuButtonsSceneData.mPushEntryButton = false;

		yield break;
	}
    /// <summary>
    /// Shows the policy dialog when the master agreement id is higher than the user's
    /// agreement_state: master 3 against a stored 2 shows it, and 3 against 3 skips it. It then
    /// waits until consent or refusal hides the dialog.
    /// </summary>
    private IEnumerator setUserPolicy()
    {
        IDictionary mstAgreement = NetworkTask<Pagedata>.instance.getMstAgreement();
        if (mstAgreement == null)
        {
            yield break;
        }

        mAgreementId = (long)mstAgreement["mst_agreement_id"];
        IDictionary user = NetworkTask<User>.instance.getUser();

        if( mAgreementId <=  (long)user["agreement_state"])
        {
            yield break;
        }

		mUserPolicyDialog.SetActive( true );
        NGUIMisc.setLabel("DialogPanel/UserPolicy/ButtonUserPolicy/Day", (string)mstAgreement["agreement_message"]);

        while (mUserPolicyDialog.activeSelf)
        {
            yield return null;
        }
        yield break;

    }
    /// <summary>
    /// Consent sends the agreement through UserPolicyConcent. mConsent stays true, so the chain
    /// continues once the dialog closes.
    /// </summary>
    public void OnButtonConsent()
    {
        AudioToolkitRequest.PlaySE(AudioTable.PlayLists.CALLERO_SE_0001, null, null);
        StartCoroutine( UserPolicyConcent() );
    }
    /// <summary>
    /// Refusal marks mConsent false, hides the dialog so setUserPolicy stops waiting, and returns
    /// to Title.
    /// </summary>
    public void OnButtonDisAgree()
    {
        AudioToolkitRequest.PlaySE(AudioTable.PlayLists.CALLERO_SE_0002, null, null);
        mConsent = false;
        mUserPolicyDialog.SetActive(false);
        mSceneResources.ChangeScene("Title");
    }
    public void OnButtonUserPolicy()
    {
        AudioToolkitRequest.PlaySE(AudioTable.PlayLists.CALLERO_SE_0001, null, null);
        Dictionary<string, object> urlData = GetURLData("AgreementURL");
        Application.OpenURL((string)urlData["config_value"]);
    }
	/// <summary>
	/// Reads a config record by key; callers take the URL from its config_value.
	/// </summary>
	private Dictionary<string, object> GetURLData(string configKey)
	{
		Dictionary<string,object> url_info = NetworkTask<Pagedata>.instance.getMstDbConfigByPriority(configKey) as Dictionary<string,object>;
		return url_info;
	}
    /// <summary>
    /// Sends mAgreementId and hides the dialog whether the request succeeds or fails, so
    /// setUserPolicy stops waiting in both cases.
    /// </summary>
    private IEnumerator UserPolicyConcent()
    {
		yield return StartCoroutine( NetSequence.instance.userAgreement(mAgreementId, (bool success) =>
		                                                {
			if(success)
			{
            	mUserPolicyDialog.SetActive(false);
			}
			else
			{
				mUserPolicyDialog.SetActive(false);
			}

        }, true));
        while (mUserPolicyDialog.activeSelf)
        {
            yield return null;
        }
        yield break;
    }
	//マスター入手--------------------------------
	IEnumerator CheckLoginBonus()
	{
		// The stamp time is stored so that InitSetUp on a later visit can detect a day change.
		TopMenuSceneData.mLoginTime = Misc.getPseudoServerTime();
		// On success setLoginBonus starts. StartCoroutine runs it up to its first yield, which
		// comes after the dialog is activated, so the wait loop below holds while the dialog is
		// open.
		yield return StartCoroutine(NetSequence.instance.loginboardStamp((bool success) =>
		{
			if(success)
			{
				StartCoroutine(setLoginBonus());
			}
			else
			{
			}
		}, true));
		
		while( mLoginBonusDialog.activeSelf )
		{
			yield return null;
		}
		// Refreshes the present badge once the bonus dialog has closed.
		setPresentIcon ();

		yield break;
	}
	/// <summary>
	/// Builds and animates the login bonus board. It returns at once when no reward was given, that
	/// is, a null reward or an object_type of 0.
	/// </summary>
	IEnumerator setLoginBonus()
	{
		Dictionary<string,object> reward = NetworkTask<Loginboard>.instance.getReward() as Dictionary<string,object>;
		if(reward == null) 
		{
			yield break;
		}
		if((long)reward["object_type"] == 0)
		{
			yield break;
		}
		mLoginBonusDialog.SetActive(true);
		GameObject BannerPosFrame = mLoginBonusDialog.transform.FindChild("BannerPos").gameObject;

		StartCoroutine( setBannerMaterial( BannerPosFrame.transform.FindChild("Banner03Tex").gameObject, "LoginBonus", BannerPosFrame ) );

		JsonManager.Create( "TopMenuMessage.json", "message", null );
		string message = string.Empty;
		message = JsonManager.GetDictionary("DIALOG_MSG_CONGRATULATION")["jp"].ToString() + System.Environment.NewLine
			+ JsonManager.GetDictionary("TOPMENU_MSG_LOGIN_BONUS_DEFAULT")["jp"].ToString();
		
		NGUIMisc.setLabel("DialogPanel/LoginBonusWindow/Message", message );
		
		// Keeps the boards active now, and shows the rewards of the first one after sorting. At
		// least one board must be active, since loginBoards[0] is read.
		IList mstLoginBoards = NetworkTask<Loginboard>.instance.getMstLoginBoards();
		List<Dictionary<string, object>> loginBoards = new List<Dictionary<string, object>>();
		if(mstLoginBoards != null)
		{
			foreach(Dictionary<string,object> data in mstLoginBoards)
			{
				DateTime startAt = Convert.ToDateTime(data["start_at"]);
				DateTime endAt = Convert.ToDateTime(data["end_at"]);
				DateTime now = Misc.getPseudoServerTime();
				if(startAt < now && now < endAt)
				{
					loginBoards.Add(data);
				}
			}
		}

		if(loginBoards != null)
		{
			// Sorts by priority, highest first: priorities 1, 5 and 3 end up as 5, 3, 1.
			loginBoards.Sort((obj1,obj2)=>Convert.ToInt32(obj2["priority"]) - Convert.ToInt32(obj1["priority"]));
		}

		List<object> mstRewardsAll = NetworkTask<Loginboard>.instance.getMstLoginBoardRewards() as List<object> ;
		IList mstRewardsList = Misc.recordSearches( mstRewardsAll, "mst_login_board_id", (long)loginBoards[0]["mst_login_board_id"] );
		int bonusNum = mstRewardsList.Count;
			
		List<object> mstItems = NetworkTask<Item>.instance.getMstItems() as List<object>;
		List<object> mstFighters = NetworkTask<Fighter>.instance.getMstFighters() as List<object>;
		List<object> mstCards = NetworkTask<Card>.instance.getMstCards() as List<object>;
		List<ICON_TYPE> iconArray = new List<ICON_TYPE>();
		List<string> iconNameArray = new List<string>();
		Dictionary<string,object> mstFighter = null;
		Dictionary<string,object> mstCard = null;
		SkillPrefabInfo SkillInfo = null;

        // One plate per reward is shown and numbered from 1, under the names LogBoIcon01,
        // LogBoIcon02 and so on.
        for (int j = 0; j < bonusNum; j++)
        {
            GameObject plate = mLoginBonusDialog.transform.FindChild("GridDay/LogBoIcon" + string.Format("{0:D2}", (j + 1))).gameObject;
            plate.SetActive(true);
            NGUIMisc.setLabel("DialogPanel/LoginBonusWindow/GridDay/LogBoIcon" + string.Format("{0:D2}", (j + 1)) + "/Number", (long)(j + 1));
        }

		IList userLoginBoards = NetworkTask<Loginboard>.instance.getLoginBoards();
		if(userLoginBoards != null)
		{
			Dictionary<string,object> userLoginBoard = Misc.recordSearch(userLoginBoards, "mst_login_board_id", (long)loginBoards[0]["mst_login_board_id"]) as Dictionary<string,object>;
			if(userLoginBoard != null)
			{
				// login_count comes from the user's record for the same board.
				mLoginCount = Convert.ToInt32(userLoginBoard["login_count"]);
			}
		}

		int numPlate = 0;
		// Maps each reward to an icon type and an asset name, kept in two lists indexed by plate.
		// SkillInfo is built only for cards, and only the skill icon cases read it.
		foreach(Dictionary<string,object> mstReward in mstRewardsList)
		{
            if (mstReward == null)
            {
                continue;
            }
			GameObject plate = mLoginBonusDialog.transform.FindChild("GridDay/LogBoIcon" + string.Format("{0:D2}", (numPlate + 1))).gameObject;

			switch(Convert.ToInt64( mstReward["object_type"] ) )
			{
			case (long)DropArea.DROP_ITEM:
				Dictionary<string,object> mstItem = Misc.recordSearch(mstItems, "mst_item_id", (long)mstReward["object_id"]) as Dictionary<string,object>;
				// Skill-card items show their own item icon. Other items pick a fixed icon by
				// object_id, with LogoIcon for ids that are not listed.
				if((long)mstItem["item_genre"] == (long)ItemMaster.ITEM_GENRE.SKILL_CARD) 
				{
					iconArray.Add(ICON_TYPE.ItemIcon);
					iconNameArray.Add((string)mstItem["item_file_name"]);
				}
				else
				{
					switch((long)mstReward["object_id"])
					{
					case 1300: // コイン
						iconArray.Add(ICON_TYPE.CoinIcon);
						iconNameArray.Add(string.Empty);
						break;
					case 1400: // 助っ人ポイント
						iconArray.Add(ICON_TYPE.FriendIcon);
						iconNameArray.Add(string.Empty);
						break;
					case 2000:
						iconArray.Add(ICON_TYPE.SpItemIcon);
						iconNameArray.Add("SpItem01");
						break;
					case 2001:
						iconArray.Add(ICON_TYPE.SpItemIcon);
						iconNameArray.Add("SpItem02");
						break;
					case 2002:
						iconArray.Add(ICON_TYPE.SpItemIcon);
						iconNameArray.Add("SpItem03");
						break;
					case 2003:
						iconArray.Add(ICON_TYPE.SpItemIcon);
						iconNameArray.Add("SpItem04");
						break;
					case 2004:
						iconArray.Add(ICON_TYPE.SpItemIcon);
						iconNameArray.Add("SpItem05");
						break;
					case 2005:
						iconArray.Add(ICON_TYPE.SpItemIcon);
						iconNameArray.Add("SpItem06");
						break;
					case 2100:
						iconArray.Add(ICON_TYPE.SpItemIcon);
						iconNameArray.Add("SpItem07");
						break;
					default:
						iconArray.Add(ICON_TYPE.LogoIcon);
						iconNameArray.Add(string.Empty);
						break;
					}
				}
				break;
			case (long)DropArea.DROP_GEM:
				iconArray.Add(ICON_TYPE.GemIcon);
				iconNameArray.Add(string.Empty);
				break;
			case (long)DropArea.DROP_CARD:
				// Card rewards take their asset name from the card prefab and their icon type from
				// card_type: skills use SkillIcon and the three item types use SkillItemIcon.
				mstCard = Misc.recordSearch(mstCards, "mst_card_id", (long)mstReward["object_id"]) as Dictionary<string,object>;
				string AssetName = ViewCommon.getCardPrefabName( mstCard );
				iconNameArray.Add( AssetName ) ; 
				switch((long)mstCard["card_type"])
				{
				case (long)CardMaster.CARD_TYPE.SKILL:
					iconArray.Add(ICON_TYPE.SkillIcon);
					break;
				case (long)CardMaster.CARD_TYPE.ATTACK_ITEM:
					iconArray.Add(ICON_TYPE.SkillItemIcon);
					break;
				case (long)CardMaster.CARD_TYPE.RECOVER_ITEM:
					iconArray.Add(ICON_TYPE.SkillItemIcon);
					break;
				case (long)CardMaster.CARD_TYPE.DISABLE_ITEM:
					iconArray.Add(ICON_TYPE.SkillItemIcon);
					break;
				default:
					break;
				}
				// Frame parameters for the card icon: background BgR, card id, rarity, main
				// attribute and the asset name added just above, with the other fields fixed.
				SkillInfo = new SkillPrefabInfo("BgR", Convert.ToInt64(mstCard["mst_card_id"]), 0, 1, 0, 0, Convert.ToInt64(mstCard["card_rarelity"]), 
				                                Convert.ToInt64(mstCard["card_attribute_main"]), string.Empty, 0, 0,
				                                iconNameArray[numPlate], 0);
				
				break;
			case (long)DropArea.DROP_FIGHTER:
				// Fighter rewards use the Ich icon built from the fighter's file name.
				mstFighter = Misc.recordSearch(mstFighters,"mst_fighter_id" ,(long)mstReward["object_id"]) as Dictionary<string,object>;
				string prefabname = string.Empty;
				prefabname = "Ich" + (string)mstFighter["fighter_file_name"];
				string AssetName2 = prefabname;
				iconArray.Add(ICON_TYPE.CharaIcon);
				iconNameArray.Add(AssetName2);
				break;
			default:
				break;
			}
			setLoginBoardIcon( plate, iconNameArray[ numPlate ], (int)iconArray[ numPlate ], SkillInfo );
			// Plates before today's are shown as already stamped: with mLoginCount 3, plates 1 to
			// 3 get Already and plate 4 is stamped next.
			if( numPlate + 1 < mLoginCount + 1 )
			{
				plate.GetComponent<Animator>().SetTrigger("Already");
			}
			numPlate++;
		}

		// mLoginCount + 1 is the 1-based plate for today.
		yield return StartCoroutine( StartAnimationStamp( mLoginCount + 1 ) );
		
		// Reaching the last plate, for example day 7 of 7, also shows the completion panel for one
		// second.
		if( mLoginCount + 1 == bonusNum )
		{
			mLoginBonusDialog.transform.FindChild("CompPanel").gameObject.SetActive( true );
			AudioToolkitRequest.PlaySE( AudioTable.PlayLists.CALLERO_SE_0098,
			                           null,
			                           null);
			yield return new WaitForSeconds( 1.0f );
			mLoginBonusDialog.transform.FindChild("CompPanel").gameObject.SetActive( false );
		}
		// The ButtonOkDis cover is hidden only after all the animations have finished.
		mLoginBonusDialog.transform.FindChild("ButtonOk/ButtonOkDis").gameObject.SetActive( false );
		yield break;
	}

	/// <summary>
	/// Closing the dialog ends the wait loop in CheckLoginBonus.
	/// </summary>
	public void OnPressLoginBonusButtonOk()
	{
		AudioToolkitRequest.PlaySE( AudioTable.PlayLists.CALLERO_SE_0001,
		                           null,
		                           null);
		mLoginBonusDialog.SetActive (false);
	}
	
	/// <summary>
	/// Waits one second, plays the stamp animation and sound on the plate for loginCount, then
	/// waits another second.
	/// </summary>
	IEnumerator StartAnimationStamp( int loginCount )
	{
		yield return new WaitForSeconds( 1.0f );
		GameObject plate = mLoginBonusDialog.transform.FindChild("GridDay/LogBoIcon" + string.Format("{0:D2}", loginCount)).gameObject;
		plate.GetComponent<Animator>().SetTrigger("LogBoGet");
		AudioToolkitRequest.PlaySE( AudioTable.PlayLists.CALLERO_SE_0097,
		                           null,
		                           null);
		yield return new WaitForSeconds( 1.0f );
		yield return null;
	}
	/// <summary>
	/// Shows the child of Plate's IconPos that matches IconType. Skill and skill-item icons also
	/// take card frame parameters from SkillInfo, and each image icon loads from its own path key.
	/// </summary>
	public void setLoginBoardIcon( GameObject Plate, string IconName, int IconType, SkillPrefabInfo SkillInfo )
	{
		GameObject IconFrame = Plate.transform.FindChild( "IconPos" ).gameObject;
		switch( (ICON_TYPE)IconType )
		{
		case ICON_TYPE.CoinIcon:
			IconFrame.transform.FindChild( "CoinIcon" ).gameObject.SetActive( true );
			break;
		case ICON_TYPE.FriendIcon:
			IconFrame.transform.FindChild( "FriendIcon" ).gameObject.SetActive( true );
			break;
		case ICON_TYPE.GemIcon:
			IconFrame.transform.FindChild( "GemIcon" ).gameObject.SetActive( true );
			break;
		case ICON_TYPE.LogoIcon:
			IconFrame.transform.FindChild( "LogoIcon" ).gameObject.SetActive( true );
			break;
		case ICON_TYPE.CharaIcon:
			GameObject CharaIcon = IconFrame.transform.FindChild( "CharacterIcon" ).gameObject;
			CharaIcon.SetActive( true );
			ViewCommonMono.instance.SetSkillAssetPath( CharaIcon, IconName, "characterIconPath", mSceneResources);
			break;
		case ICON_TYPE.SkillIcon:
			GameObject SkillObj = IconFrame.transform.FindChild( "SkillIcon" ).gameObject;
			GameObject SkillPic = SkillObj.transform.FindChild( "SkillPic" ).gameObject;
			SkillObj.SetActive(true);
			ViewCommon.SetCardMaterialParam(SkillInfo, SkillObj, null, false, 0);
			ViewCommonMono.instance.SetSkillAssetPath( SkillPic, IconName, "skillIconPath", mSceneResources);
			break;
		case ICON_TYPE.SkillItemIcon:
			GameObject SkillObj2 = IconFrame.transform.FindChild( "SkillIcon" ).gameObject;
			GameObject SkillPic2 = SkillObj2.transform.FindChild( "SkillPic" ).gameObject;
			SkillObj2.SetActive(true);
			ViewCommon.SetCardMaterialParam(SkillInfo, SkillObj2, null, false, 0);
			ViewCommonMono.instance.SetSkillAssetPath( SkillPic2, IconName, "itemIconPath", mSceneResources);
			break;
		case ICON_TYPE.ItemIcon:
			GameObject SkillObj3 = IconFrame.transform.FindChild( "SkillIcon" ).gameObject;
			GameObject SkillPic3 = SkillObj3.transform.FindChild( "SkillPic" ).gameObject;
			SkillObj3.SetActive(true);
			ViewCommonMono.instance.SetSkillAssetPath( SkillPic3, IconName, "itemIconPath", mSceneResources);
			break;
		case ICON_TYPE.SpItemIcon:
			IconFrame.transform.FindChild( "SpItem" ).gameObject.SetActive( true );
			IconFrame.transform.FindChild( "SpItem/" + IconName ).gameObject.SetActive( true );
			break;
		default:
			break;
		}
	}
//ユーザ告知----------------------------------------------------------
	IEnumerator setNews()
	{
		// Shows the common OK dialog with whatever text it currently holds and waits until it is
		// closed.
		commonOkDialog.SetActive( true );
		setCommonOkDialogOkButton();
		while( commonOkDialog.activeSelf )
		{
			yield return null;
		}
	}

	IEnumerator setHelperBonus()
	{
		// Sums object_amount over the login box entries with object_type ITEM and object_id 1400:
		// amounts of 10 and 5 give a dialog line ending in +15p!!. With no such entries the step
		// is skipped.
		List<object> mLoginBoxes = NetworkTask<Auth>.instance.getLoginBoxes() as List<object>;
		List<object> mLoginBoxesHelpersItems = Misc.recordSearches( mLoginBoxes, "object_type" , (long)ItemMaster.OBJECT_TYPE.ITEM ) as List<object>;
		List<object> mLoginBoxesHelpers = Misc.recordSearches( mLoginBoxesHelpersItems, "object_id" , 1400 ) as List<object>;

		long getFriendPoint = 0;
		foreach(Dictionary<string,object> fp in mLoginBoxesHelpers)
		{
			getFriendPoint += (long)fp["object_amount"];
		}
		if(getFriendPoint <= 0)
		{
			yield break;
		}
		commonOkDialog.SetActive( true );
		JsonManager.Create( "DialogMessage.json", "message", null );
		string pointLavel = JsonManager.GetDictionary("DIALOG_MSG_FRIEND_POINT")["jp"].ToString();
		string boadLavel  = JsonManager.GetDictionary("DIALOG_MSG_FRIEND_BULLENTIN_BOARD")["jp"].ToString();

		NGUIMisc.setLabel("DialogPanel/CommonOkDialog/CommonWindow/TiltleBg/HeaderText",pointLavel);
		string message = boadLavel + System.Environment.NewLine
			+ pointLavel + " +" + getFriendPoint + "p!!";
		NGUIMisc.setLabel("DialogPanel/CommonOkDialog/Message",message);

		setCommonOkDialogOkButton();
		while( commonOkDialog.activeSelf )
		{
			yield return null;
		}
	}

	/// <summary>
	/// Finishes at once, so this step adds no wait to the chain.
	/// </summary>
	IEnumerator setWeldarenAchievement()
	{
		yield break;
	}

	/// <summary>
	/// Hides the common OK dialog and removes itself from the OK button.
	/// </summary>
	private void onWeldarenAchievementDialogOk()
	{
		UIButton okButton = commonOkDialog.transform.FindChild("ButtonOk").GetComponent<UIButton>();
		EventDelegate.Remove( okButton.onClick, onWeldarenAchievementDialogOk );
		commonOkDialog.SetActive( false );
	}

	//チュートリアル用マスター返却処理
	IEnumerator setTutorial()
	{
        // Only a user whose tutorial_state is 0 sees the tutorial. The picture is instantiated
        // from the Home/HomeTutorial resource under Picture00.
        IDictionary user = NetworkTask<User>.instance.getUser();
        if ((long)user["tutorial_state"] != 0)
        {
            yield break;
        }

        GameObject tutorial = dialogPanel.transform.FindChild("Tutorial00").gameObject;
        tutorial.SetActive(true);
        GameObject picture = tutorial.transform.FindChild("Picture00").gameObject;

		UnityEngine.Object mResFriendPlate = UnityEngine.Resources.Load( "Home/HomeTutorial" );
		GameObject pictureChild = GameObject.Instantiate(mResFriendPlate) as GameObject;
		pictureChild.name = mResFriendPlate.name;
		pictureChild.transform.parent = picture.transform;
		pictureChild.transform.localScale = new Vector3(1f,1f,1f);
		pictureChild.transform.localPosition = new Vector3(0f,0f,0f);
	}

	/// <summary>
	/// Hides the tutorial and keeps both guards set until the tutorial state update returns, then
	/// releases them whether it succeeded or not.
	/// </summary>
	public void onPressOkButtonTutorialDialog()
	{
        AudioToolkitRequest.PlaySE(AudioTable.PlayLists.CALLERO_SE_0001, null, null);
		dialogPanel.transform.FindChild("Tutorial00").gameObject.SetActive(false);
		mPushEntryButton = true;
		MenuButtonsSceneData.mPushEntryButton = true;
        StartCoroutine(NetSequence.instance.userTutorial(1, (bool success) =>
		{
            if (success)
			{
                mPushEntryButton = false;
                MenuButtonsSceneData.mPushEntryButton = false;
			}
			else
			{
                mPushEntryButton = false;
                MenuButtonsSceneData.mPushEntryButton = false;
			}
		}, true));
	}

	private void setNewsUnread()
	{
		// The exclamation badge shows only for a positive count; the present badge below follows
		// the same rule.
		long notReadExist = NetworkTask<News>.instance.countNewsUnread();
		if(notReadExist > 0)
		{
			mTopButtonFrame.transform.FindChild( "ButtonNews/Exclamation" ).gameObject.SetActive( true );
		}
		else
		{
			mTopButtonFrame.transform.FindChild( "ButtonNews/Exclamation" ).gameObject.SetActive( false );
		}
	}
	private void setPresentIcon()
	{
		long boxExist = NetworkTask<Box>.instance.getUnreceivedCount();
		if(boxExist > 0)
		{
			mTopButtonFrame.transform.FindChild( "ButtonPresent/Exclamation" ).gameObject.SetActive(true);
		}
		else
		{
			mTopButtonFrame.transform.FindChild( "ButtonPresent/Exclamation" ).gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Percentage of stars earned: each master story round is worth 3, and the earned part is the
	/// sum of mission_best_valuate over the user's rounds. 10 rounds with 12 earned give 30
	/// possible points and 40%, and the cast to long truncates any fraction.
	/// </summary>
	private void setStoryAchievementRatio()
	{
		JsonManager.Create( "TopMenuMessage.json", "message", null );
		NGUIMisc.setLabel("UI Root/CenterAnchor/ButtonStory/Attainment", JsonManager.GetDictionary("TOPMENU_MSG_ACHIEVEMENT_RATIO")["jp"].ToString());
		List<object> mstRounds = NetworkTask<Mission>.instance.getMstMissionStoryRounds() as List<object>;
		long allPoint = mstRounds.Count*3;
		long[] score = calcStageValuate( NetworkTask<Mission>.instance.getMissionStoryRounds() );
		long achievePoint = score[0];
		float ratio = ((float)achievePoint / (float)allPoint) * 100;
		NGUIMisc.setLabel("UI Root/CenterAnchor/ButtonStory/AttainmentVar",((long)ratio)+"%");
	}

	private void setMaxCombo()
	{
		JsonManager.Create( "TopMenuMessage.json", "message", null );
		NGUIMisc.setLabel	( "UI Root/CenterAnchor/ButtonStory/MaxCombo", JsonManager.GetDictionary("TOPMENU_MSG_MAX_COMBO")["jp"].ToString() );
		
		IDictionary user = NetworkTask<User>.instance.getUser();
		NGUIMisc.setLabel	( "UI Root/CenterAnchor/ButtonStory/MaxComboVar", (long)user["max_combo"] );
	}

	/// <summary>
	/// Shows the global arena rank, or a dash when the user has no rankings.
	/// </summary>
	private void setArenaStatus()
	{
		JsonManager.Create( "TopMenuMessage.json", "message", null );
		IList arenaRankings = NetworkTask<Mission>.instance.getArenaRankings();
        if (arenaRankings.Count == 0)
        {
	        NGUIMisc.setLabel("UI Root/CenterAnchor/ButtonArena/RankVar", 
                String.Format( JsonManager.GetDictionary("TOPMENU_MSG_ARENA_RANK")["jp"].ToString() , "- "));
			return;
		}
		// recordSearch picks the global entry among the ranking types.
		IDictionary arenaRank = Misc.recordSearch(arenaRankings, "type", (long)Mission.RankingTypes.ARENA_RANKING_GLOBAL);
		NGUIMisc.setLabel("UI Root/CenterAnchor/ButtonArena/RankVar", 
	                  String.Format( JsonManager.GetDictionary("TOPMENU_MSG_ARENA_RANK")["jp"].ToString() , (long)arenaRank["rank"]));
	}

	//-----------------------------------------------------
	public void ButtonStory()
	{
		// Uses the shared MenuButtonsSceneData guard instead of mPushEntryButton. The sub-scene is
		// set before the scene change, so BattleSelect opens on story mission selection.
		if( MenuButtonsSceneData.mPushEntryButton == false )
		{
			MenuButtonsSceneData.mPushEntryButton = true;
			GameObject wfind01 = GameObject.Find("SceneResources");
			if(wfind01 != null)
			{
				AudioToolkitRequest.PlaySE( AudioTable.PlayLists.CALLERO_SE_0001,
				                           null,
				                           null);
				BattleSelectSceneData.mSubScene = BattleSelectSceneData.SubScene.StoryMissionSelect;
				SceneResources wresources = wfind01.GetComponent(typeof(SceneResources)) as SceneResources;
				wresources.ChangeScene("BattleSelect");
			}
		}
	}
	public void onPressButtonArena()
	{
		if(mPushEntryButton)
		{
			return;
		}
		mPushEntryButton = true;
		GameObject wfind01 = GameObject.Find("SceneResources");
		if(wfind01 != null)
		{
			// Records TopMenu as the scene that Arena returns to.
			ArenaSceneData.mArenaBeforeScene = ArenaSceneData.BeforeScene.TopMenu;
			SceneResources wresources = wfind01.GetComponent(typeof(SceneResources)) as SceneResources;
			wresources.ChangeScene("Arena");
			AudioToolkitRequest.PlaySE( AudioTable.PlayLists.CALLERO_SE_0001,
			                           null,
			                           null);
		}
	}
	public void onPressButtonRanking()
	{
		// Opening and closing the ranking dialog release the guard at once; the arena and mission
		// choices keep it set, because the scene changes.
		if(mPushEntryButton)
		{
			return;
		}
		mPushEntryButton = true;
		AudioToolkitRequest.PlaySE( AudioTable.PlayLists.CALLERO_SE_0001,
		                           null,
		                           null);
		dialogPanel.transform.FindChild("BattleRankingDialog").gameObject.SetActive(true);
		mPushEntryButton = false;
	}
	
	public void onPressButtonArenaRanking()
	{
		if(mPushEntryButton)
		{
			return;
		}
		mPushEntryButton = true;
		AudioToolkitRequest.PlaySE( AudioTable.PlayLists.CALLERO_SE_0001,
		                           null,
		                           null);
		StartRankingScene( true );
	}
	
	public void onPressButtonMissionRanking()
	{
		if(mPushEntryButton)
		{
			return;
		}
		mPushEntryButton = true;
		AudioToolkitRequest.PlaySE( AudioTable.PlayLists.CALLERO_SE_0001,
		                           null,
		                           null);
		StartRankingScene( false );
	}
	
	public void onPressButtonRankingClose()
	{
		if(mPushEntryButton)
		{
			return;
		}
		mPushEntryButton = true;
		AudioToolkitRequest.PlaySE( AudioTable.PlayLists.CALLERO_SE_0001,
		                           null,
		                           null);
		dialogPanel.transform.FindChild("BattleRankingDialog").gameObject.SetActive(false);
		mPushEntryButton = false;
	}

	/// <summary>
	/// Hides the ranking dialog, shows BlackDialog during the change, and appends TopMenu to the
	/// before-scene list used on return.
	/// </summary>
	private void StartRankingScene( bool isArena )
	{
		dialogPanel.transform.FindChild("BattleRankingDialog").gameObject.SetActive(false);
		GameObject wfind01 = GameObject.Find("SceneResources");
		if(wfind01 != null)
		{
			dialogPanel.transform.FindChild("BlackDialog").gameObject.SetActive(true);
			if( isArena )
			{
				RankingSceneData.mStartScene = RankingSceneData.StartScene.Arena;
				RankingSceneData.mBeforeSceneList.Add(RankingSceneData.BeforeScene.TopMenu);
			}
			else
			{
				RankingSceneData.mStartScene = RankingSceneData.StartScene.Mission;
				RankingSceneData.mBeforeSceneList.Add(RankingSceneData.BeforeScene.TopMenu);
			}
			SceneResources wresources = wfind01.GetComponent(typeof(SceneResources)) as SceneResources;
			wresources.ChangeScene("Ranking");
		}
	}

	public void setBBS()
	{
		// Defers message board setup until the home refresh has finished.
		StartCoroutine( waitBBS () );
	}
	private IEnumerator waitBBS()
	{
		// After the refresh, selects the user's own id for the BBS scene, wires the messenger
		// button and fills its text.
		while(!TopMenuSceneData.mUpdateHome)
		{
			yield return null;
		}
		Dictionary<string,object> myUser = NetworkTask<User>.instance.getUser() as Dictionary<string,object>;
		if(myUser != null)
		{
			long myUserId = Convert.ToInt64(myUser["user_id"]);
			BBSSceneData.instance.SetSelectUserId(myUserId);
		}
		UIButton button = mMessengerFrame.transform.FindChild( "Button" ).GetComponent<UIButton>();
		EventDelegate.Add(button.onClick, onPressButtonMessenger);
		
		StartCoroutine( SetMessengerText() );
		yield return null;
	}
	/// <summary>
	/// Stores the last value that GetTickerMessage yielded; Update shows it from then on.
	/// </summary>
	private IEnumerator SetTickerMessage( string messageName )
	{
		IEnumerator coroutine = ViewCommonMono.instance.GetTickerMessage(messageName);
		yield return StartCoroutine( coroutine );
		mTickerText = (string)coroutine.Current;

	}

	/// <summary>
	/// Counts 3 possible points per round and adds each round's mission_best_valuate, with null
	/// counted as 0. Returns earned first, then possible.
	/// </summary>
	private long[] calcStageValuate( IList missionRounds )
	{
		long allPoint = 0;
		long achievePoint = 0;
		         
		foreach( IDictionary missionRound in missionRounds )
		{
			allPoint += 3;
			achievePoint += (missionRound["mission_best_valuate"] != null) ? (long)missionRound["mission_best_valuate"] : 0;
		}
		return new long[] { achievePoint, allPoint };
	}

	/// <summary>
	/// Without a session key: saved credentials trigger a silent login; without them, the first
	/// call shows the invitation and the next shows the login dialog. With a session, the trophy
	/// state is checked and the scene changes to WeldaRen.
	/// </summary>
	public void buttonWeldaRen()
	{
		if(mPushEntryButton)
		{
			return;
		}
		mPushEntryButton = true;
		AudioToolkitRequest.PlaySE( AudioTable.PlayLists.CALLERO_SE_0001,
		                           null,
		                           null);
		// An open invitation dialog is closed first, because this method is also its confirm
		// action.
		if( dialogPanel.transform.FindChild("InvitationWeldaRenDialog").gameObject.activeInHierarchy)
		{
			dialogPanel.transform.FindChild("InvitationWeldaRenDialog").gameObject.SetActive(false);
		}
		if( string.IsNullOrEmpty(mSceneResources.weldarenAccessKey) || mSceneResources.weldarenCommonKey == null )
		{
			string userid = Network.NetworkTask<Auth>.instance.getWeldarenId();
			string password = Network.NetworkTask<Auth>.instance.getWeldarenPassword();
			if(string.IsNullOrEmpty(userid) || string.IsNullOrEmpty(password))
			{
				if(!mWeldaRenLead)
				{
					LeadWeldaRen();
				}
				else
				{
					weldarenLoginDialog.SetActive(true);
					mWeldaRenLead = false;
				}
			}
			else
			{
				silentLogin(userid, password);
			}
		} 
		else
		{
			// With a session, the trophy state is checked first. Success hides the loading dialog
			// and opens WeldaRen; failure shows the generic error.
			weldarenLoadingDialog.SetActive(true);
			StartCoroutine ( NetSequence.instance.achievementCheck(1, mSceneResources.weldarenUniqueId,
			(bool success) =>
			{
				if(success)
				{
					weldarenLoadingDialog.SetActive(false);
					mSceneResources.ChangeScene("WeldaRen");
				}
				else
				{
					errorHandling(-1,false);
				}
			})


			);
		}
	}
	
	/// <summary>
	/// Reads the id and password fields from the login dialog and hands them to login.
	/// </summary>
	public void buttonWeldaRenLogin ()
	{
		AudioToolkitRequest.PlaySE( AudioTable.PlayLists.CALLERO_SE_0001,
		                           null,
		                           null);
		userId = weldarenLoginDialog.transform.FindChild("IdUserVar").gameObject.GetComponent<UIInput>();
		userPassword = weldarenLoginDialog.transform.FindChild("PassWordVar").gameObject.GetComponent<UIInput>();
		login (userId.value, userPassword.value);
	}
	
	/// <summary>
	/// Authenticates with the saved credentials. HTTP 200 with response code 20000 stores the
	/// access key, common key and unique id on SceneResources, then checks trophies before opening
	/// WeldaRen. Any other code goes to errorHandling with silentLogin true, so a 53001 also clears
	/// the saved credentials.
	/// </summary>
	public void silentLogin(string userId, string userPassword)
	{
		weldarenLoadingDialog.SetActive(true);
		weldaren.Auth(userId, userPassword, WeldarenCommon.weldarenContentUserId, WeldarenCommon.weldarenDeviceId, (WeldarenResult result) =>
		{
			if (result.Code == 200)
			{
				LitJson.JsonData data = LitJson.JsonMapper.ToObject(result.Response);
				if ((int)data["code"] == 20000)
				{
					mSceneResources.weldarenAccessKey = weldaren.GetAccessKey();
					mSceneResources.weldarenCommonKey = weldaren.GetCommonKey();
					mSceneResources.weldarenUniqueId = (string)data["unique_id"];
					StartCoroutine(NetSequence.instance.achievementCheck(1, mSceneResources.weldarenUniqueId,
					                                                     (bool success) =>
					{
						if(success)
						{
							mSceneResources.ChangeScene("WeldaRen");
						}
						else
						{
							errorHandling(-1,false);
						}
					}));
				}
				else
				{
					errorHandling((int)data["code"],true);
				}
			}
			else
			{
				errorHandling(result.Code,true);
			}
		});

	}
	
	/// <summary>
	/// Interactive login chain, where each step starts from the previous step's success callback:
	/// Auth, storing the credentials with setWeldaren, the trophy check, reading and then writing
	/// the push setting, and fetching the achievement string.
	/// </summary>
	public void login(string userId, string userPassword)
	{
		// An empty id or password is reported as 53001 without any request, which reopens the
		// login dialog.
		if(!string.IsNullOrEmpty(userId) && !string.IsNullOrEmpty(userPassword))
		{
			weldarenLoadingDialog.SetActive(true);
			// The login dialog hides during the request, and errorHandling decides whether it
			// reopens.
			weldarenLoginDialog.SetActive(false);
			weldaren.Auth(userId, userPassword, WeldarenCommon.weldarenContentUserId, WeldarenCommon.weldarenDeviceId, (WeldarenResult result) =>
			{
				if (result.Code == 200)
				{
					LitJson.JsonData data = LitJson.JsonMapper.ToObject(result.Response);
					if ((int)data["code"] == 20000)
					{
						mSceneResources.weldarenAccessKey = weldaren.GetAccessKey();
						mSceneResources.weldarenCommonKey = weldaren.GetCommonKey();
						mSceneResources.weldarenUniqueId = (string)data["unique_id"];
						// The entered credentials are stored through NetSequence.setWeldaren
						// before the remaining steps run.
						StartCoroutine(NetSequence.instance.setWeldaren(userId, userPassword, (bool success) =>
						{
							if(success)
							{
								StartCoroutine(NetSequence.instance.achievementCheck(1, mSceneResources.weldarenUniqueId,
								               (bool successAchievementCheck) =>
								{
									if(successAchievementCheck)
									{
										StartCoroutine(NetSequence.instance.settingGet(1, mSceneResources.weldarenUniqueId,
										                                               (bool successSetting) =>
										{
											if(successSetting)
											{
												// The cached push value is written back for this
												// device id.
												long pushValue = NetworkTask<Push>.instance.getPush();
												StartCoroutine(NetSequence.instance.settingModify(WeldarenCommon.weldarenDeviceId,pushValue,1,null,(bool successModify) =>
												{
													if(successModify)
													{
														Dictionary<string,object> params01 = new Dictionary<string, object>()
														{
															{ "content_id", "APP_CALLERO" }
														};
														weldaren.Get("/content/achievement", params01, (WeldarenResult result2) =>
														            {
															if(result2.Code == 200)
															{
																LitJson.JsonData data2 = LitJson.JsonMapper.ToObject(result2.Response);
																if ((int)data2["code"] == 20000)
																{
																	string userAchievement = (string)data2["achievement"];
																	// When achievement 33 is still inactive, the login
																	// bonus is granted and its dialog shown; otherwise
																	// the scene goes straight to WeldaRen.
																	bool notBonus = WeldarenCommon.checkNotActiveAchievement(33, userAchievement);
																	if (notBonus)
																	{
																		StartCoroutine(NetSequence.instance.achievementWeldarenLogin(1, mSceneResources.weldarenUniqueId,
																		                                                            (bool successAchievementWeldarenLogin) =>
																		{
																			if(successAchievementWeldarenLogin)
																			{
																				mBonusDialog.SetActive(true);
																				weldarenLoadingDialog.SetActive(false);
																				UIButton OKButton = mBonusDialog.transform.FindChild("ButtonOK").GetComponent<UIButton>();
																				EventDelegate.Add( OKButton.onClick, buttonBonusOk );
																			}
																			else
																			{
																				mSceneResources.weldarenAccessKey = null;
																				mSceneResources.weldarenCommonKey = null;
																				NetworkTask<Auth>.instance.setWeldaren(null, null);
																				errorHandling(-1,false);
																			}
																		}, true));
																	}
																	else
																	{
																		mSceneResources.ChangeScene("WeldaRen");
																	}
																}
																else
																{
																	mSceneResources.weldarenAccessKey = null;
																	mSceneResources.weldarenCommonKey = null;
																	NetworkTask<Auth>.instance.setWeldaren(null, null);
																	errorHandling((int)data["code"],false);
																}
															}
															else
															{
																mSceneResources.weldarenAccessKey = null;
																mSceneResources.weldarenCommonKey = null;
																NetworkTask<Auth>.instance.setWeldaren(null, null);
																errorHandling(result2.Code,false);
															}
														});
													}
													else
													{
														mSceneResources.weldarenAccessKey = null;
														mSceneResources.weldarenCommonKey = null;
														NetworkTask<Auth>.instance.setWeldaren(null, null);
														errorHandling(-1,false);
													}
												}, true));
											}
											else
											{
												mSceneResources.weldarenAccessKey = null;
												mSceneResources.weldarenCommonKey = null;
												NetworkTask<Auth>.instance.setWeldaren(null, null);
												errorHandling(-1,false);
											}
										}, true));
									}
									else
									{
										// Each failure after the credentials are stored clears the
										// session keys and the stored credentials, so the next
										// buttonWeldaRen takes the login path again.
										mSceneResources.weldarenAccessKey = null;
										mSceneResources.weldarenCommonKey = null;
										NetworkTask<Auth>.instance.setWeldaren(null, null);
										errorHandling(-1,false);
									}
								})
								);
							}
							else
							{
								// When storing the credentials fails, only the session keys are
								// cleared.
								mSceneResources.weldarenAccessKey = null;
								mSceneResources.weldarenCommonKey = null;
								errorHandling(-1,false);
							}
						}, true));
					}
					else
					{
						errorHandling((int)data["code"],false);
					}
				}
				else
				{
					errorHandling(result.Code,false);
				}
			});
		}
		else
		{
			errorHandling(53001,false);
		}
	}
	
	/// <summary>
	/// Maps an error code to a title and a message, and sets onErrorShowLogin for the OK button.
	/// 53001 and 41008 lead back to the login dialog; 291 and every other code release the guard
	/// instead. A 53001 from a silent login also drops the stored credentials.
	/// </summary>
	public void errorHandling(int errorCode, bool silentLogin)
	{
		string displayMsg;
		string displayTitle;
		switch(errorCode)
		{
		case 53001: // 認証失敗 / セッション失敗
			if(silentLogin)
			{
				NetworkTask<Auth>.instance.setWeldaren(null, null);
				onErrorShowLogin = true;
				displayTitle = "セッションエラー";
				displayMsg = "パスワードが変更されています。" + System.Environment.NewLine +
				                    System.Environment.NewLine + "確認して再度ご入力下さい。";
			}
			else
			{
				onErrorShowLogin = true;
				displayTitle = "認証エラー";
				displayMsg = "ID/パスワードが間違っています。" + System.Environment.NewLine +
				                        System.Environment.NewLine + "確認して再度ご入力下さい。";
			}
			break;
		case 291: // メンテナンス中
			onErrorShowLogin = false;
			displayTitle = "メンテナンス中";
			displayMsg = "カプリンクメンテナンス中です。" + System.Environment.NewLine + 
		                        System.Environment.NewLine + "ホーム画面に戻ります。";
			break;
		case 41008: // ID紐付け済み
			onErrorShowLogin = true;
			displayTitle = "認証エラー";
			displayMsg = "ご入力のCOG-IDは" + System.Environment.NewLine
							+ System.Environment.NewLine
							+ "すでに別の端末に紐付けられています。";
			break;
		default:
			onErrorShowLogin = false;
			displayTitle = "エラー";
			displayMsg = "エラーが発生しました。";
			break;
		}
		displayErrorDialog(displayMsg, displayTitle);
	}
	
	/// <summary>
	/// Hides the loading dialog and shows the common OK dialog with the given texts.
	/// </summary>
	public void displayErrorDialog(string msg, string title)
	{
		errorTitle.text = title;
		errorMsg.text = msg;
		weldarenLoadingDialog.SetActive(false);
		commonOkDialog.SetActive(true);
	}
	
	/// <summary>
	/// The guard is released only when the login dialog is not reopened, so other buttons stay
	/// blocked during a retry.
	/// </summary>
	public void buttonErrorDialogOk()
	{
		AudioToolkitRequest.PlaySE( AudioTable.PlayLists.CALLERO_SE_0001,
		                           null,
		                           null);
		commonOkDialog.SetActive(false);
		if(onErrorShowLogin)
		{
			weldarenLoginDialog.SetActive(true);
		}
		else
		{
			mPushEntryButton = false;
		}
	}

	/// <summary>
	/// Cancel on the login dialog releases the guard; the back key also reaches this method.
	/// </summary>
	public void buttonWeldarenCancel()
	{
		AudioToolkitRequest.PlaySE( AudioTable.PlayLists.CALLERO_SE_0002,
		                           null,
		                           null);
		weldarenLoginDialog.SetActive(false);
		mPushEntryButton = false;
	}
	/// <summary>
	/// Also clears the trophy direct-access flag and the lead flag, so the next buttonWeldaRen
	/// shows the invitation again.
	/// </summary>
	public void buttonInvitationWeldarenCancel()
	{
		AudioToolkitRequest.PlaySE( AudioTable.PlayLists.CALLERO_SE_0002,
		                           null,
		                           null);
		dialogPanel.transform.FindChild("InvitationWeldaRenDialog").gameObject.SetActive(false);
		mPushEntryButton = false;
		mSceneResources.weldarenTrophyDirectAccess = false;
		mWeldaRenLead = false;
	}
	
	/// <summary>
	/// This handler and the next two each open the external URL held in config_value of the config
	/// record for their key.
	/// </summary>
	public void buttonWeldarenCOG()
	{
		AudioToolkitRequest.PlaySE( AudioTable.PlayLists.CALLERO_SE_0001,
		                           null,
		                           null);
		Dictionary<string, object> urlData = NetworkTask<Pagedata>.instance.getMstDbConfigByPriority("CapentryURL") as Dictionary<string, object>;
		Application.OpenURL((string)urlData["config_value"]);
	}
	
	public void buttonWeldarenHelp()
	{
		AudioToolkitRequest.PlaySE( AudioTable.PlayLists.CALLERO_SE_0001,
		                           null,
		                           null);
		Dictionary<string, object> urlData = NetworkTask<Pagedata>.instance.getMstDbConfigByPriority("CapforgotURL") as Dictionary<string, object>;
		Application.OpenURL((string)urlData["config_value"]);
	}
	
	public void buttonWeldarenAbout()
	{
		AudioToolkitRequest.PlaySE( AudioTable.PlayLists.CALLERO_SE_0001,
		                           null,
		                           null);
		Dictionary<string, object> urlData = NetworkTask<Pagedata>.instance.getMstDbConfigByPriority("WeldarenURL") as Dictionary<string, object>;
		Application.OpenURL((string)urlData["config_value"]);
	}

	/// <summary>
	/// OK on the bonus dialog opens WeldaRen; login adds this handler to the button when it shows
	/// the dialog.
	/// </summary>
	public void buttonBonusOk()
	{
		AudioToolkitRequest.PlaySE( AudioTable.PlayLists.CALLERO_SE_0001,
		                           null,
		                           null);
		mSceneResources.ChangeScene("WeldaRen");
	}
}
