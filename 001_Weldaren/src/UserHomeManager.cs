/*
 * Shows another player's home screen and lets the viewer change their friend relationship with
 * that player. On start it fetches that player's profile, fighter and leader card, fills the
 * labels, loads the character prefab and the skill icon from asset bundles, and wires one friend
 * button whose label and click handler follow the friend status. That button opens a confirm
 * dialog. Its OK handler sends a friend request, accept or delete call, then shows an OK-only
 * result dialog. Closing that result dialog fetches the home again in Friend state, so only the
 * button is rebuilt. Two static flags gate the back key and the messenger button: mButtonProvision
 * opens 0.5 s after start, and mPushBackButton blocks input until the button is wired or a delayed
 * timer clears it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Network;
using Tools;

/// <summary>
/// Needs SceneResources, TopAnchor, BottomAnchor, CenterAnchor/FriendHome and DialogPanel objects
/// in the scene, with the child names FindObject expects; a missing one makes Start throw when
/// .gameObject is read.
/// </summary>
public class UserHomeManager : MonoBehaviour
{
	//--------------------------------------
	// 定数
	//--------------------------------------
	private const float		PROVISION_WAIT			= 0.5f;						// 最小待ち受け時間

	//--------------------------------------
	// 変数
	//--------------------------------------
	private SceneResources				mSceneResources;
	
	// フレーム取得
	private GameObject					mTopAnchorFrame;
	private GameObject					mBottomAnchorFrame;
	/// <summary>
	/// Found once in FindObject. Update then copies mTickerText into it every frame, so the label
	/// picks up the text as soon as the ticker coroutine delivers it.
	/// </summary>
	private GameObject					mTickerFrame;								// ティッカーオブジェクト
	/// <summary>
	/// Null until SetTickerMessage finishes, so the ticker shows the null text for the first
	/// frames.
	/// </summary>
	private string						mTickerText;								// ティッカーテキスト情報
	
	// ダイアログ管理用オブジェクト
	private GameObject					mDialogPanel;								// ダイアログパネルオブジェクト
	/// <summary>
	/// One dialog object is reused by all four confirm flows and by the OK-only result view; each
	/// flow rewrites its header and three message labels before showing it.
	/// </summary>
	private GameObject					mFriendDialogObject;						// 戦闘依頼ダイアログオブジェクト
	/// <summary>
	/// Header plate inside the dialog; SetDialogPlate fills it with the viewed player's skill icon,
	/// name and level.
	/// </summary>
	private GameObject					mFriendPlateObject;							// 戦闘依頼パネルオブジェクト
	
	private GameObject					mFriendHomeObject;							// ユーザーホームシーン
	private GameObject					mSkillInfoSetObject;						// 攻撃スキルオブジェクト
	private GameObject					mButtonCommonObject;						// ボタンオブジェクト
	private GameObject					mChaFrameObject;							// キャラクター管理オブジェクト
	private GameObject					mCharacterStatusObject;						// キャラクターステータスオブジェクト
	private GameObject					mFriendMessageBgObject;						// メッセージオブジェクト
	private GameObject					mFriendMessengerBgObject;					// メッセンジャーオブジェクト
	private GameObject					mRunkLabelObject;							// ランクラベルオブジェクト
	
	/// <summary>
	/// Assigned from the otherHome response in SelectUserHomeView. The dialog handlers later write
	/// friend_status into it, and read user_id and user_name from it, so it must be set before any
	/// friend button is pressed.
	/// </summary>
	private Dictionary<string, object>	mUserData;									//ユーザー情報
	private GameObject					mInstantiate;								// カード情報
	/// <summary>
	/// Instantiated character model. SetCharacter only starts a download while this is null, and
	/// UninitUserHomeView destroys it.
	/// </summary>
	private GameObject					mCharaPrefab;								// キャラクターオブジェクト
	/// <summary>
	/// Built in SelectUserHomeView, e.g. fighter file "A" and card file "B" give "IskA_B"; reused
	/// by SetDialogPlate for the dialog's icon.
	/// </summary>
	private string						mAssetName;									// レイヤーの使用類
	/// <summary>
	/// Card data passed to ViewCommon.SetCardMaterialParam for both the home screen icon and the
	/// dialog icon.
	/// </summary>
	private SkillPrefabInfo				mSkillInfo;									// スキルの情報
	/// <summary>
	/// Starts at Init, so the first successful fetch draws the full screen. CommonOkOnlyButton
	/// switches it to Friend so later fetches only rebuild the friend button.
	/// </summary>
	private State						mState;										// このシーンユーザーの状態
	
	//主に画面遷移ボタンのタイミングを合わせる為の変数//
	private static bool					mButtonProvision;							// ボタンプロビジョン
	/// <summary>
	/// Static, so the value persists across instances, but InitFirstSetUp sets it to true again.
	/// While true, the back key and the messenger button do nothing; SetFriendButton and
	/// WaitTermProvision are what set it back to false.
	/// </summary>
	private static bool					mPushBackButton = true;						// 戻るボタン押下		
	
	/// <summary>
	/// Lets AndroidCallBackReturnButton pass OnReturnButton to CallBackReturnAdvance, which runs it
	/// and then schedules the input unlock.
	/// </summary>
	private delegate void	CallBackReturnButton();

	/// <summary>
	/// Selects what a successful GetOtherHome callback redraws.
	/// </summary>
	private enum State
	{
		/// <summary>
		/// Full redraw through SelectUserHomeView.
		/// </summary>
		Init				,
		/// <summary>
		/// Button-only refresh through SetFriendButton.
		/// </summary>
		Friend				,
	}

	//--------------------------------------
	// 初回処理
	//--------------------------------------
	private void Start ()
	{
		// Runs first so fields and the lock flag are set before the warm-up coroutine begins.
		InitFirstSetUp ();
		// StartCoroutine runs the body up to its first yield at once, so mButtonProvision is
		// already false when Start returns and turns true 0.5 s later.
		StartCoroutine( WaitButtonProvision(PROVISION_WAIT) );	//何度か内部で使う為に初期化を先に行う
	}

	//--------------------------------------
	// 更新処理
	//--------------------------------------
	private void Update ()
	{
		// FindObject assigns this during Start, so the check only matters if that lookup failed to
		// produce a value.
		if (mTickerFrame != null)
		{
			ViewCommon.setTickerLabel (mTickerFrame, mTickerText);
		}

		// Polled every frame because the back key is read with Input.GetKey rather than through a
		// UI event.
		AndroidCallBackReturnButton();
	}
	
	/// <summary>
	/// Handles the hardware back key. It needs the warm-up to have ended and the lock to be open.
	/// The first active child of DialogPanel takes the key; if none does, it falls through to
	/// OnReturnButton.
	/// </summary>
	private void AndroidCallBackReturnButton()
	{
		// Ignores the key during the first 0.5 s after Start.
		if(!mButtonProvision)
		{
			return;
		}
		
		// Ignores the key while a fetch, dialog action or earlier key press still holds the lock.
		if(mPushBackButton)
		{
			return;
		}
		
		RuntimePlatform Platform = Application.platform;
		
		// WindowsEditor is included so the key path can be exercised in the editor as well.
		if( Platform == RuntimePlatform.Android || Platform == RuntimePlatform.WindowsEditor )
		{
			// GetKey stays true for every frame the key is held, so the lock is set immediately
			// below to stop repeat handling on the next frames.
			if (Input.GetKey(KeyCode.Menu) || Input.GetKey(KeyCode.Escape) || Input.GetKey(KeyCode.Home))
			{
				// Closes input until WaitTermProvision or SetFriendButton reopens it.
				mPushBackButton = true;
				
				// Looks DialogPanel up by name each time and walks only its direct children, in
				// hierarchy order.
				foreach(Transform obj in GameObject.Find("DialogPanel").transform)
				{
					GameObject Dialog = obj.gameObject;
					
					// A child counts as open if either flag is set.
					if( Dialog.activeInHierarchy || Dialog.activeSelf )
					{
						// The sound plays and the unlock timer is scheduled before the switch, so
						// every branch below reopens input after 0.5 s.
						AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
						
						// Started before the switch, so every branch, including the LoadingDialog
						// return, reopens input after 0.5 s.
						StartCoroutine( WaitTermProvision(PROVISION_WAIT) );
						
						switch( Dialog.name )
						{
						// Break leaves only the switch, so the loop goes on to later children and
						// may still reach OnReturnButton.
						case "SideWall":		
							break;
                        // The key is swallowed while loading; the dialog stays open.
                        case "LoadingDialog":		
							return;
						// Any other open dialog is just deactivated. Its button delegates stay
						// attached, and the scene is not left.
						default:;
							Dialog.SetActive( false );
							return;
						}
					}
				}
				
				// Reached when no child returned, meaning nothing was open or only SideWall was.
				CallBackReturnButton  CallBackButton = new CallBackReturnButton( OnReturnButton );
				
				// OnReturnButton changes scene. The unlock timer started afterwards runs only
				// while this component still exists.
				CallBackReturnAdvance( CallBackButton );
			}	
		}
	}
	
	/// <summary>
	/// Calls the handler first, then schedules the lock release 0.5 s later.
	/// </summary>
	private void CallBackReturnAdvance(CallBackReturnButton ReturnButton )
	{
		ReturnButton();
		StartCoroutine( WaitTermProvision(PROVISION_WAIT) );
	}
	
	/// <summary>
	/// Sets the static warm-up flag false, waits WaitTime seconds, then sets it true; only Start
	/// uses it.
	/// </summary>
	private IEnumerator WaitButtonProvision( float WaitTime )
	{
		mButtonProvision = false;
		yield return new WaitForSeconds (WaitTime);
		mButtonProvision = true;
	}
	
	/// <summary>
	/// Only ever clears the lock. Overlapping timers each clear it when they expire.
	/// </summary>
	private IEnumerator WaitTermProvision(float WaitTime )
	{
		yield return new WaitForSeconds (WaitTime);
		mPushBackButton = false;
	}

	//--------------------------------------
	// 初回設定
	//--------------------------------------
	private void InitFirstSetUp ()
	{	
		// Locked until the first fetch reaches SetFriendButton, so the back key cannot act on a
		// half-built screen.
		mPushBackButton = true;

		//シーンリソースの取得
		GameObject	SceneResource = GameObject.Find( "SceneResources" );
		// If the object is absent, mSceneResources stays null and later scene changes and asset
		// loads dereference it.
		if(SceneResource != null)
		{
			mSceneResources = SceneResource.GetComponent(typeof(SceneResources)) as SceneResources;
		}

		// Must run before GetOtherHome, because the success callback writes into the objects found
		// here.
		FindObject ();
		// The loaded scene's name is used as the key for the ticker text.
		StartCoroutine(SetTickerMessage(Application.loadedLevelName));

		TopMenuHeader.CheckHint();	

		//ユーザーホーム情報注入
		GetOtherHome();
	}
	
	/// <summary>
	/// Runs the helper coroutine to completion, then reads its last yielded value as the ticker
	/// string.
	/// </summary>
	private IEnumerator SetTickerMessage (string messageName)
	{
		// Tickerメッセージを取得
		IEnumerator coroutine = SingletonMonoBehaviour<ViewCommonMono>.instance.GetTickerMessage (messageName);
		// Yielding a started coroutine suspends this one until that coroutine ends.
		yield return StartCoroutine (coroutine);
		// Current holds the helper's last yielded object, and the cast throws if that is not a
		// string.
		mTickerText = (string)coroutine.Current;
	}

	//--------------------------------------
	// 他ユーザーのホーム画面を取得
	//--------------------------------------
	private void GetOtherHome()
	{
		// Requests the home of UserHomeSceneData.mSelectUserId. On success, Init does a full
		// redraw, which itself ends in SetFriendButton, and Friend rebuilds only the button. On
		// failure nothing runs, so mPushBackButton keeps whatever value it had.
		StartCoroutine( NetSequence.instance.otherHome(UserHomeSceneData.mSelectUserId, (success) =>
		                                              {
			if(success)
			{
				switch(mState)
				{
				case State.Init:
					SelectUserHomeView ();
					break;
				case State.Friend:
					SetFriendButton();
					break;
				}
			}
			else
			{
			}
		}, true));
	}

	//--------------------------------------
	// フレンドボタンを表示
	//--------------------------------------
	private void SetFriendButton()
	{
		// Reads the friend record held by NetworkTask<Network.Home> after the otherHome call; it
		// may be null or a non-dictionary, which both fall to the request branch.
		Dictionary<string, object> OtherFriend = NetworkTask<Network.Home>.instance.getOtherFriend() as Dictionary<string, object>;

		// The one shared button whose label and click handler change with the status.
		UIButton		Button					= mButtonCommonObject.GetComponent<UIButton> ();

		// All four possible handlers are removed first, so repeated calls after each dialog flow
		// leave exactly one handler on the button.
		EventDelegate.Remove(Button.onClick, new EventDelegate.Callback( OnFriendDeleteButton ) );
		EventDelegate.Remove(Button.onClick, new EventDelegate.Callback( OnFriendRequestCancelButton ) );
		EventDelegate.Remove(Button.onClick, new EventDelegate.Callback( OnFriendApprovalButton ) );
		EventDelegate.Remove(Button.onClick, new EventDelegate.Callback( OnFriendRequestButton ) );					
		
		//ダイアログメッセージ取得
		JsonManager.Create ("DialogMessage.json", "message", null);

		// Each indexer throws if the message key or its "jp" entry is missing from the loaded
		// JSON.
		string TextFriendCancel				= JsonManager.GetDictionary ("DIALOG_MSG_FRIEND_CANCEL_03")["jp"].ToString();
		string TextFriendDelete				= JsonManager.GetDictionary ("DIALOG_MSG_FRIEND_DELETE_02")["jp"].ToString();
		string TextFriendApproval			= JsonManager.GetDictionary ("DIALOG_MSG_FRIEND_APPROVAL_03")["jp"].ToString();
		string TextFriendApplication		= JsonManager.GetDictionary ("DIALOG_MSG_FRIEND_APPLICATION_SEND_02")["jp"].ToString();

		//ボタンの状態によって処理を変えます
		if (OtherFriend != null)
		{
			// Convert accepts any boxed numeric type; a missing key throws here.
			long FriendState	= Convert.ToInt64(OtherFriend["friend_status"]);

			// Only statuses 1 to 4 are mapped; any other value takes the request branch below.
			if( FriendState >= 1 && FriendState <= 4 )
			{
				// Shifts 1..4 to case 0..3. For example status 3 goes to case 2, which shows the
				// delete label and wires OnFriendDeleteButton.
				switch (FriendState - 1)
				{
				case 0:		//自分からリクエスト中
					mButtonCommonObject.transform.FindChild("Label").GetComponent<UILabel>().text		= TextFriendCancel;
					EventDelegate.Add(Button.onClick, new EventDelegate.Callback( OnFriendRequestCancelButton ) );
					break;
					
				case 1:		//自分が申請受け中
					mButtonCommonObject.transform.FindChild("Label").GetComponent<UILabel>().text		= TextFriendApproval;
					EventDelegate.Add(Button.onClick, new EventDelegate.Callback( OnFriendApprovalButton ) );
					break;
					
				case 2:		//フレンド
					mButtonCommonObject.transform.FindChild("Label").GetComponent<UILabel>().text		= TextFriendDelete;
					EventDelegate.Add(Button.onClick, new EventDelegate.Callback( OnFriendDeleteButton ) );
					break;
					
				case 3:		//未申請
					mButtonCommonObject.transform.FindChild("Label").GetComponent<UILabel>().text		= TextFriendApplication;
					EventDelegate.Add(Button.onClick, new EventDelegate.Callback( OnFriendRequestButton ) );
					break;
				}
			}
			else
			{
				mButtonCommonObject.transform.FindChild("Label").GetComponent<UILabel>().text		= TextFriendApplication;
				EventDelegate.Add(Button.onClick, new EventDelegate.Callback( OnFriendRequestButton ) );
			}
		}
		else
		{
			mButtonCommonObject.transform.FindChild("Label").GetComponent<UILabel>().text		= TextFriendApplication;
			EventDelegate.Add(Button.onClick, new EventDelegate.Callback( OnFriendRequestButton ) );
		}

		// Opens input only after the button has a handler, ending the lock set in InitFirstSetUp
		// or by a dialog flow.
		mPushBackButton = false;
	}
	
	//--------------------------------------
	// 全オブジェクト取得メソッド
	//--------------------------------------
	private void FindObject ()
	{
		// フレーム
		mTopAnchorFrame							= GameObject.Find( "TopAnchor" ).gameObject;
		// Direct children are then looked up by path under each frame; a missing child throws when
		// .gameObject is read.
		mBottomAnchorFrame						= GameObject.Find( "BottomAnchor" ).gameObject;
		// Direct children are then looked up by path under each frame; a missing child throws when
		// .gameObject is read.
		mTickerFrame							= mBottomAnchorFrame.transform.FindChild ("BottomMenu/Ticker").gameObject;
		
		// GameObject.Find with a slash path matches a FriendHome child under a CenterAnchor
		// object.
		mFriendHomeObject						= GameObject.Find( "CenterAnchor/FriendHome" ).gameObject;
		mSkillInfoSetObject						= mFriendHomeObject.transform.FindChild ("SkillInfoSet"			).gameObject;
		mButtonCommonObject						= mFriendHomeObject.transform.FindChild ("ButtonCommon"			).gameObject;
		mChaFrameObject							= mFriendHomeObject.transform.FindChild ("ChaFrame"				).gameObject;
		mCharacterStatusObject					= mFriendHomeObject.transform.FindChild ("CharacterStatus"		).gameObject;
		mFriendMessageBgObject					= mFriendHomeObject.transform.FindChild ("FriendMessageBg"		).gameObject;
		mFriendMessengerBgObject				= mFriendHomeObject.transform.FindChild ("FriendMessengerBg"	).gameObject;
		mRunkLabelObject						= mFriendHomeObject.transform.FindChild ("RunkLabel"			).gameObject;
		
		// The same panel that AndroidCallBackReturnButton scans for open dialogs.
		mDialogPanel							= GameObject.Find( "DialogPanel" );
		// The dialog must be a direct child of the panel and the plate a direct child of the
		// dialog.
		mFriendDialogObject						= mDialogPanel.transform.FindChild ("FriendDialog"			).gameObject;
		mFriendPlateObject						= mFriendDialogObject.transform.FindChild ("FriendPlate"	).gameObject;	
	}
	
	//--------------------------------------
	// ボタン処理
	//--------------------------------------
	public void OnReturnButton ()
	{
		// Does no lock check itself; in this file the back-key path checks and sets the lock
		// before calling it.
		AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
		// The last entry of the stack is handed to the BBS data before any branch, so it is set
		// even when the destination is Friend or Ranking.
		if(UserHomeSceneData.mBeforeBBSUserIds.Count > 0)
		{
			SingletonMonoBehaviour<BBSSceneData>.instance.SetSelectUserId(UserHomeSceneData.mBeforeBBSUserIds[UserHomeSceneData.mBeforeBBSUserIds.Count-1]);
		}
		// An empty stack means there is no earlier screen in the chain, so it returns to TopMenu.
		if(UserHomeSceneData.mBeforeBBSUserIds.Count == 0)
		{
			mSceneResources.ChangeScene( "TopMenu" );
		}
		else
		{
			// The last entry picks the destination: 0 goes to Friend, 1 to Ranking on the Arena
			// tab, 2 to Ranking on the Mission tab, and anything else goes to BBS. For example
			// [12, 0] goes to Friend and leaves [12].
			switch(UserHomeSceneData.mBeforeBBSUserIds[UserHomeSceneData.mBeforeBBSUserIds.Count-1])
			{
			case 0:
				FriendSceneData.mIsInitBeforeData			= false;	//初回シーン入場フラグを降ろす
				FriendSceneData.mIsReturnUserHome			= true;		//ユーザーホームから遷移してきた事をフレンドシーンに伝える
				mSceneResources.ChangeScene( "Friend" );
				break;
			case 1:
				RankingSceneData.mStartScene				= RankingSceneData.StartScene.Arena;
				RankingSceneData.mIsInitBeforeData			= false;	//初回シーン入場フラグを降ろす
				mSceneResources.ChangeScene( "Ranking" );
				break;
			case 2:
				RankingSceneData.mStartScene				= RankingSceneData.StartScene.Mission;
				RankingSceneData.mIsInitBeforeData			= false;	//初回シーン入場フラグを降ろす
				mSceneResources.ChangeScene( "Ranking" );
				break;
			default:
				mSceneResources.ChangeScene( "BBS" );
				break;
			}
		}
		// The pop comes after the switch because the switch reads the same last entry.
		if(UserHomeSceneData.mBeforeBBSUserIds.Count > 0)
		{
			UserHomeSceneData.mBeforeBBSUserIds.RemoveAt(UserHomeSceneData.mBeforeBBSUserIds.Count-1);
		}
	}

	/// <summary>
	/// Opens the BBS thread with the viewed user. The lock check blocks double taps and taps made
	/// before the screen is ready.
	/// </summary>
	public void OnPressButtonMessenger ()
	{
		if(mPushBackButton)
		{
			return;
		}	

		mPushBackButton = true;
		
		AudioToolkitRequest.PlaySE ("CALLERO_SE_0001");
		// Selects the viewed player so the BBS scene opens that conversation.
		SingletonMonoBehaviour<BBSSceneData>.instance.SetSelectUserId(UserHomeSceneData.mSelectUserId);
		mSceneResources.ChangeScene( "BBS" );
	}
	
	//--------------------------------------
	// ボタン処理（フレンド削除）
	//--------------------------------------
	public void OnFriendDeleteButton ()
	{
		// All four button handlers follow the same steps: play the sound, fill the plate, set the
		// texts, attach OK and Cancel, and show the dialog. Each OK or Cancel handler removes the
		// same pair again.
		AudioToolkitRequest.PlaySE ("CALLERO_SE_0001");
		// Relies on mAssetName, mSkillInfo and mUserData already set by SelectUserHomeView.
		SetDialogPlate ();

		//ダイアログメッセージ取得
		JsonManager.Create ("DialogMessage.json", "message", null);

		string TextFriendDelete				= JsonManager.GetDictionary ("DIALOG_MSG_FRIEND_DELETE_FRIEND")["jp"].ToString();
		string TextQuestion					= JsonManager.GetDictionary ("DIALOG_MSG_FRIEND_DELETE_QUESTION")["jp"].ToString();
		string TextMessage3					= JsonManager.GetDictionary ("DIALOG_MSG_FRIEND_NO_SEND")["jp"].ToString();
		
		//ダイアログ内のメッセージ
		mFriendDialogObject.transform.FindChild ("CommonWindow/TitleBg/HeaderText" ).gameObject.GetComponent<UILabel>().text = TextFriendDelete;
		mFriendDialogObject.transform.FindChild ("Message1").gameObject.GetComponent<UILabel>().text = TextQuestion;
		// Unused lines are cleared because the dialog object keeps text from the previous flow.
		mFriendDialogObject.transform.FindChild ("Message2").gameObject.GetComponent<UILabel>().text = string.Empty;
		mFriendDialogObject.transform.FindChild ("Message3").gameObject.GetComponent<UILabel>().text = TextMessage3;
		
		//ダイアログ内のボタン
		DialogButtonEventAdd (mFriendDialogObject, new EventDelegate.Callback( OnDeleteDialogOKButton ), new EventDelegate.Callback( OnDeleteDialogCancelButton ));

		// Shown only after labels and handlers are set.
		mFriendDialogObject.SetActive (true);
	}
	
	//--------------------------------------
	// ボタン処理（フレンド申請取り消し）
	//--------------------------------------
	public void OnFriendRequestCancelButton ()
	{
		// Uses the same dialog layout as deletion, with Message3 cleared instead of filled.
		AudioToolkitRequest.PlaySE ("CALLERO_SE_0001");
		SetDialogPlate ();

		//ダイアログメッセージ取得
		JsonManager.Create ("DialogMessage.json", "message", null);

		// Only two keys are needed because Message2 and Message3 are cleared below.
		string TextFriendCancel				= JsonManager.GetDictionary ("DIALOG_MSG_FRIEND_CANCEL")["jp"].ToString();
		string TextQuestion					= JsonManager.GetDictionary ("DIALOG_MSG_FRIEND_CANCEL_QUESTION")["jp"].ToString();
		
		//ダイアログ内のメッセージ
		mFriendDialogObject.transform.FindChild ("CommonWindow/TitleBg/HeaderText" ).gameObject.GetComponent<UILabel>().text = TextFriendCancel;
		mFriendDialogObject.transform.FindChild ("Message1").gameObject.GetComponent<UILabel>().text = TextQuestion;
		mFriendDialogObject.transform.FindChild ("Message2").gameObject.GetComponent<UILabel>().text = string.Empty;
		mFriendDialogObject.transform.FindChild ("Message3").gameObject.GetComponent<UILabel>().text = string.Empty;

		//ダイアログ内のボタン
		DialogButtonEventAdd (mFriendDialogObject, new EventDelegate.Callback( OnRequestCancelDialogOKButton ), new EventDelegate.Callback( OnRequestCancelDialogCancelButton ));

		mFriendDialogObject.SetActive (true);
	}
	
	//--------------------------------------
	// ボタン処理（フレンド承認）
	//--------------------------------------
	public void OnFriendApprovalButton ()
	{
		// Approval confirm; its OK path calls friendAccept rather than friendDelete.
		AudioToolkitRequest.PlaySE ("CALLERO_SE_0001");
		SetDialogPlate ();

		//ダイアログメッセージ取得
		JsonManager.Create ("DialogMessage.json", "message", null);

		// Both texts come from the dialog message table loaded just above.
		string TextFriendApproval			= JsonManager.GetDictionary ("DIALOG_MSG_FRIEND_APPROVAL")["jp"].ToString();
		string TextQuestion					= JsonManager.GetDictionary ("DIALOG_MSG_FRIEND_APPROVAL_QUESTION")["jp"].ToString();
		
		//ダイアログ内のメッセージ
		mFriendDialogObject.transform.FindChild ("CommonWindow/TitleBg/HeaderText" ).gameObject.GetComponent<UILabel>().text = TextFriendApproval;
		mFriendDialogObject.transform.FindChild ("Message1").gameObject.GetComponent<UILabel>().text = TextQuestion;
		mFriendDialogObject.transform.FindChild ("Message2").gameObject.GetComponent<UILabel>().text = string.Empty;
		mFriendDialogObject.transform.FindChild ("Message3").gameObject.GetComponent<UILabel>().text = string.Empty;

		//ダイアログ内のボタン
		DialogButtonEventAdd (mFriendDialogObject, new EventDelegate.Callback( OnApprovalDialogOKButton ), new EventDelegate.Callback( OnApprovalDialogCancelButton ));

		mFriendDialogObject.SetActive (true);
	}
	
	//--------------------------------------
	// ボタン処理（フレンド申請依頼）
	//--------------------------------------
	public void OnFriendRequestButton ()
	{
		// Used for status 4, for statuses outside 1..4 and when there is no friend record.
		AudioToolkitRequest.PlaySE ("CALLERO_SE_0001");
		SetDialogPlate ();

		//ダイアログメッセージ取得
		JsonManager.Create ("DialogMessage.json", "message", null);

		string TextFriendApplication		= JsonManager.GetDictionary ("DIALOG_MSG_FRIEND_APPLICATION")["jp"].ToString();
		string TextQuestion					= JsonManager.GetDictionary ("DIALOG_MSG_FRIEND_APPLICATION_QUESTION")["jp"].ToString();
		
		//ダイアログ内のメッセージ
		mFriendDialogObject.transform.FindChild ("CommonWindow/TitleBg/HeaderText" ).gameObject.GetComponent<UILabel>().text = TextFriendApplication;
		mFriendDialogObject.transform.FindChild ("Message1").gameObject.GetComponent<UILabel>().text = TextQuestion;
		mFriendDialogObject.transform.FindChild ("Message2").gameObject.GetComponent<UILabel>().text = string.Empty;
		mFriendDialogObject.transform.FindChild ("Message3").gameObject.GetComponent<UILabel>().text = string.Empty;

		//ダイアログ内のボタン
		DialogButtonEventAdd (mFriendDialogObject, new EventDelegate.Callback( OnRequestDialogOKButton ), new EventDelegate.Callback( OnRequestDialogCancelButton ));

		mFriendDialogObject.SetActive (true);
	}
	
	//--------------------------------------
	// ダイアログパネルの全要素を表示
	//--------------------------------------
	private void SetDialogPlate ()
	{
		//スキル画像取得
		GameObject Skill		= mFriendPlateObject.transform.FindChild ("SkillIcon").gameObject;
		// Starts an asynchronous download, so the icon appears on the plate some frames after the
		// dialog opens.
		SetSkillAssetPath( Skill, mAssetName, "skillIconPath");
		ViewCommon.SetCardMaterialParam (mSkillInfo, Skill, null, false);

		//ユーザ名・レベルを表示する
		mFriendPlateObject.transform.FindChild ("UserName"		).gameObject.GetComponent<UILabel>().text				= Convert.ToString(mUserData["user_name"]);
		mFriendPlateObject.transform.FindChild ("RunkVar"		).gameObject.GetComponent<UILabel>().text				= Convert.ToString(mUserData["user_level"]);
	}
	
	//--------------------------------------
	// フレンド解除の処理
	//--------------------------------------
	public void OnDeleteDialogOKButton ()
	{
		AudioToolkitRequest.PlaySE ("CALLERO_SE_0001");
		// Convert.ToInt32 throws if user_id does not fit in 32 bits. The callback runs after the
		// reply, by which time the dialog below is already hidden.
		StartCoroutine( NetSequence.instance.friendDelete( Convert.ToInt32(mUserData["user_id"]), (success) =>
		                                                   {
			//ダイアログメッセージ取得
			JsonManager.Create ("DialogMessage.json", "message", null);	
			
			string TextFriendDelete				= JsonManager.GetDictionary ("DIALOG_MSG_FRIEND_DELETE_FRIEND")["jp"].ToString();
			string TextQuestion					= JsonManager.GetDictionary ("DIALOG_MSG_FRIEND_DELETE_FRIEND_02")["jp"].ToString();
			string TextMessage3					= JsonManager.GetDictionary ("DIALOG_MSG_FRIEND_NO_SEND")["jp"].ToString();
			
			//ダイアログ内のメッセージ
			if(success)
			{
				//ステイタス変更
				mUserData["friend_status"]			= 4L;

				// Both sides are cast to int, which compares the same values as comparing the
				// enums directly. The saved page value is adjusted only when the remembered
				// sub-scene is Friend, the list this player leaves on deletion.
				if( (int)FriendSceneData.mBeforeSubScene == (int)FriendSceneData.BeforeSubScene.Friend)
				{
					FriendSceneData.mBeforeCurrentPageView -= 1;
				}

				// The user name is concatenated directly in front of the message text, e.g. name
				// "X" and text "Y" give "XY".
				Dictionary<string, object> dic = new Dictionary<string, object>
				{
					{ "title",		TextFriendDelete },
					{ "message1",	mUserData["user_name"] + TextQuestion },
					{ "message2",	string.Empty },
					{ "message3",	TextMessage3 }
				};
				// Reopens the same dialog in OK-only mode. Its dismissal starts the Friend-state
				// refresh that relabels the button.
				DialogButtonOkOnlyView (dic);
			}
			else
			{
			}
		}, true) );
		
		//ダイアログを非表示
		DialogButtonEventRemove (mFriendDialogObject, new EventDelegate.Callback( OnDeleteDialogOKButton ), new EventDelegate.Callback( OnDeleteDialogCancelButton ));
		// Hidden synchronously, before the server answers; the callback shows the dialog again
		// only on success.
		mFriendDialogObject.SetActive (false);
	}
	
	//--------------------------------------
	// フレンド解除の処理を取り消し
	//--------------------------------------
	public void OnDeleteDialogCancelButton ()
	{
		// Cancel handlers play a different sound id from the OK handlers, and they send no
		// request.
		AudioToolkitRequest.PlaySE ("CALLERO_SE_0002");
		//ダイアログを非表示
		DialogButtonEventRemove (mFriendDialogObject, new EventDelegate.Callback( OnDeleteDialogOKButton ), new EventDelegate.Callback( OnDeleteDialogCancelButton ));
		// Hidden after the handlers are detached, so the next flow starts with an empty OK/Cancel
		// list.
		mFriendDialogObject.SetActive (false);
	}
	
	//--------------------------------------
	// フレンド申請取り消しの処理
	//--------------------------------------
	public void OnRequestCancelDialogOKButton ()
	{
		AudioToolkitRequest.PlaySE ("CALLERO_SE_0001");
		// Cancelling a sent request uses the same friendDelete call as removing a friend, and on
		// success it also sets status 4.
		StartCoroutine( NetSequence.instance.friendDelete( Convert.ToInt32(mUserData["user_id"]), (success) =>
		                                                   {
			//ダイアログメッセージ取得
			JsonManager.Create ("DialogMessage.json", "message", null);	
			
			string TextFriendMessage			= JsonManager.GetDictionary ("DIALOG_MSG_FRIEND_CANCEL")["jp"].ToString();
			string TextQuestion					= JsonManager.GetDictionary ("DIALOG_MSG_FRIEND_CANCEL_02")["jp"].ToString();
			
			//ダイアログ内のメッセージ
			if(success)
			{
				//ステイタス変更
				mUserData["friend_status"]			= 4L;

				// Adjusts the saved page only when the remembered sub-scene is Request.
				if( FriendSceneData.mBeforeSubScene == FriendSceneData.BeforeSubScene.Request)
				{
					FriendSceneData.mBeforeCurrentPageView -= 1;
				}

				Dictionary<string, object> dic = new Dictionary<string, object>
				{
					{ "title",		TextFriendMessage },
					{ "message1",	mUserData["user_name"] + TextQuestion },
					{ "message2",	string.Empty },
					{ "message3",	string.Empty }
				};
				// Same OK-only result flow as deletion, with Message3 left empty.
				DialogButtonOkOnlyView (dic);
			}
			else
			{
			}
		}, true ));
		
		//ダイアログを非表示
		DialogButtonEventRemove (mFriendDialogObject, new EventDelegate.Callback( OnRequestCancelDialogOKButton ), new EventDelegate.Callback( OnRequestCancelDialogCancelButton ));
		// Hidden immediately, as in the delete path.
		mFriendDialogObject.SetActive (false);
	}
	
	//--------------------------------------
	// フレンド申請取り消しの処理を取消し
	//--------------------------------------
	public void OnRequestCancelDialogCancelButton ()
	{
		AudioToolkitRequest.PlaySE ("CALLERO_SE_0002");
		//ダイアログを非表示
		DialogButtonEventRemove (mFriendDialogObject, new EventDelegate.Callback( OnRequestCancelDialogOKButton ), new EventDelegate.Callback( OnRequestCancelDialogCancelButton ));
		mFriendDialogObject.SetActive (false);
	}
	
	//--------------------------------------
	// フレンド承認の処理
	//--------------------------------------
	public void OnApprovalDialogOKButton ()
	{
		AudioToolkitRequest.PlaySE ("CALLERO_SE_0001");
		// friendAccept on success sets status 3, the value SetFriendButton maps to the delete
		// label.
		StartCoroutine( NetSequence.instance.friendAccept( Convert.ToInt32(mUserData["user_id"]), (success) =>
		                                                   {
			//ダイアログメッセージ取得
			JsonManager.Create ("DialogMessage.json", "message", null);	
			
			string TextFriendAccept				= JsonManager.GetDictionary ("DIALOG_MSG_FRIEND_APPROVAL")["jp"].ToString();
			string TextTextFriendApprovalDialog	= JsonManager.GetDictionary ("DIALOG_MSG_FRIEND_APPROVAL_02")["jp"].ToString();
			
			//ダイアログ内のメッセージ
			if(success)
			{
				//ステイタス変更
				mUserData["friend_status"]			= 3L;

				// Adjusts the saved page only when the remembered sub-scene is Pending.
				if( FriendSceneData.mBeforeSubScene == FriendSceneData.BeforeSubScene.Pending)
				{
					FriendSceneData.mBeforeCurrentPageView -= 1;
				}

				Dictionary<string, object> dic = new Dictionary<string, object>
				{
					{ "title",		TextFriendAccept },
					{ "message1",	mUserData["user_name"] + TextTextFriendApprovalDialog },
					{ "message2",	string.Empty },
					{ "message3",	string.Empty }
				};
				// Same OK-only result flow; the refresh that follows rebuilds the button from the
				// server's new status.
				DialogButtonOkOnlyView (dic);
			}
			else
			{
			}
		}, true ));
		
		//ダイアログを非表示
		DialogButtonEventRemove (mFriendDialogObject, new EventDelegate.Callback( OnApprovalDialogOKButton ), new EventDelegate.Callback( OnApprovalDialogCancelButton ));
		// Hidden immediately; the callback reopens it only on success.
		mFriendDialogObject.SetActive (false);
	}
	
	//--------------------------------------
	// フレンド承認の処理を取消し
	//--------------------------------------
	public void OnApprovalDialogCancelButton ()
	{
		AudioToolkitRequest.PlaySE ("CALLERO_SE_0002");
		//ダイアログを非表示
		DialogButtonEventRemove (mFriendDialogObject, new EventDelegate.Callback( OnApprovalDialogOKButton ), new EventDelegate.Callback( OnApprovalDialogCancelButton ));
		mFriendDialogObject.SetActive (false);
	}
	
	//--------------------------------------
	// フレンド申請の処理
	//--------------------------------------
	public void OnRequestDialogOKButton ()
	{
		// Unlike the other OK handlers, this one hides the dialog before starting the request and
		// removes the handlers afterwards, and it adjusts no saved page.
		AudioToolkitRequest.PlaySE ("CALLERO_SE_0001");
		//ダイアログを非表示
		mFriendDialogObject.SetActive (false);

		// The texts are loaded inside the success branch, so a failed request loads nothing and
		// shows nothing.
		StartCoroutine( NetSequence.instance.friendRequest( Convert.ToInt32(mUserData["user_id"]), (success) =>
		                                                    {
			//戻った時にちゃんと反映されるようにステータスを変更しておく
			
			//フレンドソート条件(申請中)
			if(success)
			{
				// Status 1 means a request sent by this user, which SetFriendButton maps to the
				// cancel label.
				mUserData["friend_status"]			= 1L;

				//ダイアログメッセージ取得
				JsonManager.Create ("DialogMessage.json", "message", null);	
				string TextFriendApplication		= JsonManager.GetDictionary ("DIALOG_MSG_FRIEND_APPLICATION")["jp"].ToString();
				string TextTextFriendApplication	= JsonManager.GetDictionary ("DIALOG_MSG_FRIEND_APPLICATION_SEND")["jp"].ToString();

				Dictionary<string, object> dic = new Dictionary<string, object>
				{
					{ "title",		TextFriendApplication },
					{ "message1",	TextTextFriendApplication },
					{ "message2",	string.Empty },
					{ "message3",	string.Empty }
				};
				// Reuses the OK-only view; no user name is prefixed here, unlike the other
				// results.
				DialogButtonOkOnlyView (dic);
			}
			else
			{
			}
		}, true ));
		//ダイアログを非表示
		DialogButtonEventRemove (mFriendDialogObject, new EventDelegate.Callback( OnRequestDialogOKButton ), new EventDelegate.Callback( OnRequestDialogCancelButton ));
	}
	
	//--------------------------------------
	// フレンド申請の処理を取消し
	//--------------------------------------
	public void OnRequestDialogCancelButton ()
	{
		// Detaches the request pair and hides the dialog without sending anything.
		AudioToolkitRequest.PlaySE ("CALLERO_SE_0002");
		//ダイアログを非表示
		DialogButtonEventRemove (mFriendDialogObject, new EventDelegate.Callback( OnRequestDialogOKButton ), new EventDelegate.Callback( OnRequestDialogCancelButton ));
		// Hidden after the handlers are detached.
		mFriendDialogObject.SetActive (false);
	}
	
	//--------------------------------------
	// ユーザーホームの画面を破棄する
	//--------------------------------------
	private void UninitUserHomeView()
	{
		// Destroys the previously instantiated character so a redraw does not stack models.
		if(mCharaPrefab != null )
		{
			// Unity destroys the object at the end of the frame, not at this call.
			Destroy ( mCharaPrefab.gameObject );
		}
	}
	
	//--------------------------------------
	// ユーザーホームの画面を更新する
	//--------------------------------------
	private void SelectUserHomeView()
	{
		// Runs on each successful fetch in Init state, after the old character is cleared.
		UninitUserHomeView ();

		// ユーザー情報を保持
		mUserData														= NetworkTask<Network.Home>.instance.getOtherUser() as Dictionary<string, object>;
		Dictionary<string, object>	selectFighter						= NetworkTask<Network.Home>.instance.getOtherFighter() as Dictionary<string, object>;
		Dictionary<string, object>	selectLeaderCard					= NetworkTask<Network.Home>.instance.getOtherLeaderCard() as Dictionary<string, object>;
		
		// ヘッダーにユーザー名を表示
		mTopAnchorFrame.transform.FindChild ("TopMenuButtonBg/Header_Label").GetComponent<UILabel>().text = Convert.ToString(mUserData["user_name"]);
		
		//ランクの更新
		mRunkLabelObject.transform.FindChild ("RunkVar").GetComponent<UILabel>().text					= Convert.ToString(mUserData["user_level"]);
		
		//挨拶メッセージの更新
		JsonManager.Create ("TopMenuMessage.json", "message", null);
		string		Message												= string.Empty;
		
		// The cast throws if user_message holds a non-string; null or "" falls back to the default
		// greeting.
		if(string.IsNullOrEmpty((string)mUserData["user_message"]))
		{
			Message															= JsonManager.GetDictionary ("TOPMENU_MSG_DEFAULT_MESSAGE")["jp"].ToString();
		}
		else
		{
			Message															= (string)mUserData["user_message"];
		}
		
		mFriendMessageBgObject.transform.FindChild ("MessageText").GetComponent<UILabel>().text			= Message;
		
		//キャラのフレーム表示
		SetCharacter (selectFighter);
		
		//キャラのステイタス表示
		mCharacterStatusObject.transform.FindChild ("CharacterName").GetComponent<UILabel>().text		= Convert.ToString(selectFighter["fighter_name"]);
		mCharacterStatusObject.transform.FindChild ("LabelLevel").GetComponent<UILabel>().text			= Convert.ToString(selectFighter["fighter_level"]);
		// Each stat is base plus sub, e.g. 1200 HP plus 300 gives "1500". The values are unboxed
		// as long, so they must be boxed longs.
		mCharacterStatusObject.transform.FindChild ("CharacterPara/HpVar").GetComponent<UILabel>().text	= Convert.ToString((long)selectFighter["fighter_base_hp"]+(long)selectFighter["fighter_sub_hp"]);
		mCharacterStatusObject.transform.FindChild ("CharacterPara/AtkVar").GetComponent<UILabel>().text= Convert.ToString((long)selectFighter["fighter_base_attack"]+(long)selectFighter["fighter_sub_attack"]);
		mCharacterStatusObject.transform.FindChild ("CharacterPara/DefVar").GetComponent<UILabel>().text	= Convert.ToString((long)selectFighter["fighter_base_defence"]+(long)selectFighter["fighter_sub_defence"]);
		
		mSkillInfoSetObject.transform.FindChild ("SkillName").GetComponent<UILabel>().text				= Convert.ToString(selectLeaderCard["card_name"]);
		// Shows current and maximum level, e.g. 3 and 10 give "3 / 10".
		mSkillInfoSetObject.transform.FindChild ("LevelVar").GetComponent<UILabel>().text				= Convert.ToString(selectLeaderCard["card_level"]) + " / " + (long)selectLeaderCard["max_card_level"];
		mSkillInfoSetObject.transform.FindChild ("AtkVar").GetComponent<UILabel>().text					= Convert.ToString(selectLeaderCard["card_attack"]);
		mSkillInfoSetObject.transform.FindChild ("SpiritsVar").GetComponent<UILabel>().text				= Convert.ToString(selectLeaderCard["card_cost"]);
		// The stored value is scaled so that 100000 equals 100%, e.g. 5000 gives 0.05 × 100 =
		// "5%".
		mSkillInfoSetObject.transform.FindChild ("CriticalVar").GetComponent<UILabel>().text			= ((long)selectLeaderCard["card_critical"]/100000.0f)*100 + "%";
		
		// Both skill views use the card's grade together with their own skill ids.
		ViewCommon.ViewCardSkill (mSkillInfoSetObject.transform.FindChild ("SkillAbilityVar").gameObject, (long)selectLeaderCard["mst_card_skill_id"], (long)selectLeaderCard["card_grade"]);
        ViewCommon.ViewLeaderSkill(mSkillInfoSetObject.transform.FindChild("LeaderSkillAbilityVar").gameObject, (long)selectLeaderCard["mst_card_leader_skill_id"], (long)selectLeaderCard["card_grade"]);
		
		//キャラの情報
		List<object>				FighterList							= NetworkTask<Network.Fighter>.instance.getMstFighters() as List<object>;
		// Finds the master fighter whose mst_fighter_id equals the card's equipped fighter id; if
		// none matches, the result is null and the next line throws.
		Dictionary<string,object>	UserFighter							= Misc.recordSearch(FighterList, "mst_fighter_id", Convert.ToInt64( selectLeaderCard["mst_equip_fighter_id"] )) as Dictionary<string,object>;
		
		// The same name serves as the bundle path suffix and as the asset name inside the bundle.
		mAssetName															= "Isk" + Convert.ToString( UserFighter["fighter_file_name"] ) + "_" + Convert.ToString( selectLeaderCard["card_file_name"] );
		// Rebuilt on every redraw from the leader card fields, then used for the home icon and for
		// the dialog plate.
		mSkillInfo															= new SkillPrefabInfo("BgR",
                                                                                                  Convert.ToInt64(selectLeaderCard["mst_card_id"]),
                                                                                                  Convert.ToInt64(selectLeaderCard["card_grade"]),
                                                                                                  Convert.ToInt64(selectLeaderCard["card_level"]),
                                                                                                  Convert.ToInt64(selectLeaderCard["card_cost"]),
                                                                                                  Convert.ToInt64(selectLeaderCard["card_attack"]),
                                                                                                  Convert.ToInt64(selectLeaderCard["card_rarelity"]),
                                                                                                  Convert.ToInt64(selectLeaderCard["card_attribute_main"]),
                                                                                                  Convert.ToString(selectLeaderCard["created_at"]),
                                                                                                  Convert.ToInt64(selectLeaderCard["is_twinkle"]),
                                                                                                  Convert.ToInt64(selectLeaderCard["is_protected"]),
			                                                                          			  mAssetName,
			                                                                          			  0);
		
		//スキルアイコンの設定
		GameObject	Skill													= mSkillInfoSetObject.transform.FindChild ("SkillIcon").gameObject;
		// Both callers in this file pass "skillIconPath", so the icon is loaded as a material.
		SetSkillAssetPath( Skill, mAssetName, "skillIconPath" );
		ViewCommon.SetCardMaterialParam (mSkillInfo, Skill, null, false);

		// Runs alongside the rest of the redraw; the messenger text fills in once the BBS messages
		// are read.
		StartCoroutine(SetMessengerText());

		// Called last, so input is unlocked only after every synchronous part of the redraw has
		// finished.
		SetFriendButton ();
	}
	
	//--------------------------------------
	// メッセンジャーのメッセージを表示する
	//--------------------------------------
	private IEnumerator SetMessengerText()
	{
		// Also leaves this user selected in the BBS data, which the messenger button and BBS scene
		// read as well.
		SingletonMonoBehaviour<BBSSceneData>.instance.SetSelectUserId(UserHomeSceneData.mSelectUserId);
		// Waits until the messages are read before asking for the newest one.
		yield return StartCoroutine(SingletonMonoBehaviour<BBSSceneData>.instance.ReadMessages());
		string	messegerText = SingletonMonoBehaviour<BBSSceneData>.instance.GetNewMessage();
		
		JsonManager.Create ("TopMenuMessage.json","message",null);
		// Only an exactly empty string is replaced with the default text.
		messegerText = messegerText==string.Empty ? JsonManager.GetDictionary ( "TOPMENU_MSG_BBS_NO_WRITE_MESSAGE" )["jp"].ToString() : messegerText;
		mFriendMessengerBgObject.transform.FindChild ("MessengerText").GetComponent<UILabel>().text =  messegerText;
	}
	
	//--------------------------------------
	// キャラクターのプレハブ設定
	//--------------------------------------
	private void SetCharacter(Dictionary<string, object> fighter)
	{
		// Stores the fighter file name on SceneResources; it becomes part of the character asset
		// name below.
		mSceneResources.SelectPlayer														= (string)fighter["fighter_file_name"];
		
		// The URL list is indexed by mSceneResources.mDevelopIndex to pick the base host.
		List<string>			URLCode														= ViewCommon.getDevelopURLCode ();
		
		JsonManager.Create ("IconAssetInfo.json","message",null);
		// Asset paths and the file extension come from the entry keyed by
		// SceneResources.GetAssetID.
		mSceneResources.BattoleAssetInfo													= JsonManager.GetDictionary ( mSceneResources.GetAssetID );
		
		GameObject				frameObject													= mChaFrameObject.transform.FindChild("CharacterPos").gameObject;
		// A download starts only when no model exists, so a redraw while one is still present
		// keeps the old model.
		if( mCharaPrefab == null )
		{
			// E.g. SelectPlayer "A" gives asset name "SchA".
			string 				assetName													= "Sch" + mSceneResources.GetComponent<SceneResources>().SelectPlayer;
			string 				characterPath												= mSceneResources.BattoleAssetInfo["simpleCharacterPath"].ToString();
			string 				extension													= mSceneResources.BattoleAssetInfo["extension"].ToString();
			
			// The extension is appended only to the download URL, not to the version check or the
			// asset name.
			string 				url															= URLCode[mSceneResources.mDevelopIndex] + characterPath + assetName;
			int					version														= mSceneResources.checkAssetVersion(url);
			
			// Loading is asynchronous; the model appears after Download finishes.
			StartCoroutine(LoadAssetBundle( url + extension, version, assetName, frameObject));
		}
	}
	/// <summary>
	/// Runs Download to completion inside its own coroutine.
	/// </summary>
	private IEnumerator LoadAssetBundle( string url, int version, string assetName, GameObject frameObject)
	{
		yield return StartCoroutine (Download (url, version, assetName, frameObject));
	}
	
	/// <summary>
	/// Loads the prefab, instantiates it and parents it under CharacterPos; if the bundle yields
	/// nothing, no model is shown.
	/// </summary>
	private IEnumerator Download( string url, int version, string assetName, GameObject frameObject)
	{
		AssetBundleLoader assetBundleLoader = new AssetBundleLoader ();
		yield return StartCoroutine (assetBundleLoader.LoadBundle<GameObject> (url, version, assetName));
		
		if (assetBundleLoader.Obj != null) {
			// The spawn position is overwritten below, once the model is parented.
			mCharaPrefab				= Instantiate (assetBundleLoader.Obj, new Vector3 (1.0f, 1.0f, 1.0f), Quaternion.identity) as GameObject;
			
			if (mCharaPrefab) {
				// Setting parent keeps the world transform, so scale and position are reset
				// afterwards to sit at the slot's origin.
				mCharaPrefab.transform.parent							= mChaFrameObject.transform.FindChild("CharacterPos").gameObject.transform;
				mCharaPrefab.transform.localScale						= new Vector3 (1.0f, 1.0f, 1.0f);
				mCharaPrefab.transform.localPosition					= new Vector3 (0.0f, 0.0f, 0.0f);
			}
		}
	}
	
	//--------------------------------------
	// スキルのアセットパス設定
	//--------------------------------------
	private void SetSkillAssetPath(GameObject SkillIcon, string PrefabName, string Path)
	{
		// Builds the bundle URL from the asset-info entry named by Path, then loads a material for
		// "skillIconPath" and a texture for any other key.
		List<string>			URLCode													= ViewCommon.getDevelopURLCode();
		
		JsonManager.Create("IconAssetInfo.json","messege",null);
		Dictionary<string,object>	AssetInfo											= JsonManager.GetDictionary( mSceneResources.GetAssetID );
		string 				assetPath													= AssetInfo[Path].ToString();
		string 				extension													= AssetInfo["extension"].ToString();
		
		// E.g. base host + icon path + "IskA_B", with the extension added only when loading.
		string 				url															= URLCode[mSceneResources.mDevelopIndex] + assetPath + PrefabName;
		int					version														= mSceneResources.checkAssetVersion(url);
		
		// The key chooses both the loader type and the target: a material goes on the SkillPic
		// child, a texture goes on the given object.
		if(Path== "skillIconPath")
		{
			StartCoroutine(LoadAssetBundleMaterial(url + extension, version, PrefabName, SkillIcon));
		}
		else
		{
			StartCoroutine(LoadAssetBundleTexture( url + extension, version, PrefabName, SkillIcon ));
		}
	}
	/// <summary>
	/// The bundle is downloaded before the cache check. A cached material takes precedence over the
	/// fresh one; a miss with a failed download leaves the icon unchanged.
	/// </summary>
	private IEnumerator LoadAssetBundleMaterial( string url, int version, string assetName, GameObject skillIcon)
	{
		AssetBundleLoader assetBundleLoader = new AssetBundleLoader ();
		yield return StartCoroutine( assetBundleLoader.LoadBundle<Material>(url, version, assetName) );
		
		// The material cache lives on SceneResources and is keyed by asset name, so an icon loaded
		// once is reused.
		if( !mSceneResources.mMateriaHashlList.ContainsKey(assetName) )
		{
			if(assetBundleLoader.Obj != null)
			{
				Material		Material_		= (Material)assetBundleLoader.Obj;
				
				// SkillPic is activated only when a material is applied.
				GameObject		SkillPic		= skillIcon.transform.FindChild("SkillPic").gameObject;
				SkillPic.SetActive( true );
				UITexture		texture			= SkillPic.GetComponent<UITexture>();
				texture.material				= Material_;
				
				mSceneResources.mMateriaHashlList[assetName] = Material_;
			}
		}
		else
		{
			Material			Material_		= mSceneResources.mMateriaHashlList[assetName];
			
			GameObject			SkillPic		= skillIcon.transform.FindChild("SkillPic").gameObject;
			SkillPic.SetActive( true );
			UITexture			texture			= SkillPic.GetComponent<UITexture>();
			texture.material					= Material_;
			
			mSceneResources.mMateriaHashlList[assetName] = Material_;
		}
	}
	
	/// <summary>
	/// Same cache pattern as the material loader, but the texture goes on the UITexture of
	/// skillIcon itself, not on a child.
	/// </summary>
	private IEnumerator LoadAssetBundleTexture( string url, int version, string assetName ,GameObject skillIcon )
	{
		AssetBundleLoader assetBundleLoader = new AssetBundleLoader ();
		yield return StartCoroutine(assetBundleLoader.LoadBundle<Texture>(url, version,assetName ));
		
		// The texture cache on SceneResources is separate from the material cache.
		if(!mSceneResources.mTextureHashList.ContainsKey(assetName))
		{
			if (assetBundleLoader.Obj != null) 
			{
				Texture	Texture_		= (Texture)assetBundleLoader.Obj;
				UITexture texture		= skillIcon.GetComponent<UITexture>();
				texture.mainTexture= Texture_;
				
				mSceneResources.mTextureHashList[assetName] = Texture_;
			}	
		}
		else
		{
			Texture	Texture_		= mSceneResources.mTextureHashList[assetName];
			UITexture texture		= skillIcon.GetComponent<UITexture>();
			texture.mainTexture= Texture_;
			
			mSceneResources.mTextureHashList[assetName] = Texture_;
		}
	}

	//--------------------------------------
	// ダイアログを表示する
	//--------------------------------------
	private void DialogButtonEventAdd (GameObject dialogObject, EventDelegate.Callback buttonOkEvent, EventDelegate.Callback buttonCancelEvent)
	{
		//ダイアログ内のOKボタンを有効にする
		UIButton	ButtonOk = dialogObject.transform.FindChild ("ButtonOk").gameObject.GetComponent<UIButton>();
		// Attaches the caller's OK callback to ButtonOk's click list.
		EventDelegate.Add (ButtonOk.onClick, buttonOkEvent);
		
		//ダイアログ内のCancelボタンを有効にする
		UIButton	ButtonCancel = dialogObject.transform.FindChild ("ButtonCancel").gameObject.GetComponent<UIButton>();
		EventDelegate.Add (ButtonCancel.onClick, buttonCancelEvent);
		
		// Re-shows OK and Cancel, because the OK-only view hides them.
		dialogObject.transform.FindChild ("ButtonOk").gameObject.SetActive (true);
		dialogObject.transform.FindChild ("ButtonCancel").gameObject.SetActive (true);
	}

	/// <summary>
	/// Used only by DialogButtonOkOnlyView; CommonOkOnlyButton removes the same callback when
	/// pressed.
	/// </summary>
	private void DialogButtonEventAdd (GameObject dialogObject, EventDelegate.Callback buttonOkOnlyEvent)
	{
		UIButton	ButtonOkOnly = dialogObject.transform.FindChild ("ButtonOkOnly").gameObject.GetComponent<UIButton>();
		EventDelegate.Add (ButtonOkOnly.onClick, buttonOkOnlyEvent);
	}
	
	/// <summary>
	/// Delegates are matched by method, so passing the same pair as the Add call detaches them.
	/// </summary>
	private void DialogButtonEventRemove (GameObject dialogObject, EventDelegate.Callback buttonOkEvent, EventDelegate.Callback buttonCancelEvent)
	{
		//ダイアログ内のOKボタンを無効にする
		UIButton	ButtonOk =dialogObject.transform.FindChild ("ButtonOk").gameObject.GetComponent<UIButton>();
		EventDelegate.Remove (ButtonOk.onClick, buttonOkEvent);
		
		//ダイアログ内のCancelボタンを無効にする
		UIButton	ButtonCancel = dialogObject.transform.FindChild ("ButtonCancel").gameObject.GetComponent<UIButton>();
		EventDelegate.Remove (ButtonCancel.onClick, buttonCancelEvent );
	}

	/// <summary>
	/// Detaches the OK-only callback that DialogButtonOkOnlyView attached.
	/// </summary>
	private void DialogButtonEventRemove (GameObject dialogObject, EventDelegate.Callback buttonOkOnlyEvent)
	{
		UIButton	ButtonOkOnly = dialogObject.transform.FindChild ("ButtonOkOnly").gameObject.GetComponent<UIButton>();
		EventDelegate.Remove (ButtonOkOnly.onClick, buttonOkOnlyEvent);
	}
	
	/// <summary>
	/// Buttons the ok only view.
	/// </summary>
	/// <param name="msg">Message.</param>
	/// title / message1 / message2 / message3
	private void DialogButtonOkOnlyView (Dictionary<string, object> msg )
	{
		// msg must contain title, message1, message2 and message3, or the lookups below throw.
		mFriendDialogObject.SetActive(true);

		mFriendDialogObject.transform.FindChild ("ButtonOkOnly").gameObject.SetActive (true);
		// OK and Cancel are hidden but their delegates were already removed by the calling
		// handler.
		mFriendDialogObject.transform.FindChild ("ButtonOk").gameObject.SetActive (false);
		mFriendDialogObject.transform.FindChild ("ButtonCancel").gameObject.SetActive (false);
		// Attached every time the view opens; CommonOkOnlyButton removes it, so it does not
		// accumulate.
		DialogButtonEventAdd(mFriendDialogObject, new EventDelegate.Callback( CommonOkOnlyButton ));

		//タイトル, メッセージを表示する
		mFriendDialogObject.transform.FindChild ("CommonWindow/TitleBg/HeaderText" 		).GetComponent<UILabel>().text = Convert.ToString(msg["title"]);
		mFriendDialogObject.transform.FindChild ("Message1").GetComponent<UILabel>().text = Convert.ToString(msg["message1"]);
		mFriendDialogObject.transform.FindChild ("Message2").GetComponent<UILabel>().text = Convert.ToString(msg["message2"]);
		mFriendDialogObject.transform.FindChild ("Message3").GetComponent<UILabel>().text = Convert.ToString(msg["message3"]);
	}

	//--------------------------------------
	// システム会話をOKメッセージのみで表示する用の関数
	//--------------------------------------
	public void CommonOkOnlyButton ()
	{
		// Detaches itself first so the next OK-only view starts with one handler.
		DialogButtonEventRemove (mFriendDialogObject, new EventDelegate.Callback( CommonOkOnlyButton ));

		mFriendDialogObject.transform.FindChild ("ButtonOkOnly").gameObject.SetActive (false);
		// Hidden before the refresh so the Friend-state fetch only relabels the button.
		mFriendDialogObject.SetActive(false);

		//このシーンであることが担保されている時だけ実行させる
		mState = State.Friend;
		// The refetch runs in Friend state, so only SetFriendButton runs, using the server's
		// updated friend record, and it unlocks input when done.
		GetOtherHome();
	}
}
