/*
 * Runs the character menu scene: the top menu, the sub-screens it opens (character select,
 * evolution and boost, skill list, skill setting, skill power-up and skill collection) and the
 * dialogs shown over them. Start caches SceneResources and every dialog under DialogPanel, hides
 * most dialogs, fills the menu labels from the message JSON and, when MenuCharacterSceneData asks
 * for it, reopens a skill sub-screen directly. Each Push* handler sets the static mSubScene, hides
 * the Menu child, shows one named child and calls that screen's start routine. Update pushes the
 * ticker text each frame, polls the back key, and runs per-frame skill list work. Static flags
 * (mButtonProvision, mPushBackButton, mPushReturnMenuButton) block repeated input; the
 * WaitButtonProvision and WaitTermProvision coroutines clear them again after a delay.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// Menu character scene manager.
/// </summary>
public partial class MenuCharacterSceneManager : MonoBehaviour
{
	///////////// Define /////////////
	/// <summary>
	/// The Menu.
	/// </summary>
	private GameObject mMenu;

	/// <summary>
	/// The Character List Dialog.
	/// </summary>
	private GameObject mCharacterListDialog;

	/// <summary>
	/// BoostItemList Dialog.
	/// </summary>
	private GameObject mBoostItemListDialog;

	/// <summary>
	/// Sale Dialog.
	/// </summary>
	private GameObject mSaleDialog;
	/// <summary>
	/// The Skill Info Dialog.
	/// </summary>
	public GameObject mSkillInfoDialog;
	/// <summary>
	/// The Skill Info Button Dialog.
	/// </summary>
	public GameObject mSkillInfoButtonDialog;

	/// <summary>
	/// The Skill Power Up Dialog.
	/// </summary>
	public GameObject mSkillPowerUpDialog;
	/// <summary>
	/// The Sort List Dialog.
	/// </summary>
	private GameObject mSortListDialog;
	/// <summary>
	/// The Dialog panel.
	/// </summary>
	private GameObject mDialogPanel;
	/// <summary>
	/// The Common ok dialog.
	/// </summary>
	private GameObject mCommonOkDialog;
	/// <summary>
	/// The common ok cancel dialog.
	/// </summary> 
	private GameObject mCommonOkCancelDialog;
	/// <summary>
	/// The equipmentPowerUpItem Dialog.
	/// </summary>
	private GameObject mEquipmentPowerUpItemDialog;
	/// <summary>
	/// The SaleEquipmentPowerUpItem Dialog.
	/// </summary>
	private GameObject mSaleEquipmentPowerUpItemDialog;
	/// <summary>
	/// The powerUpItemSortList Dialog.
	/// </summary>
	private GameObject mPowerUpItemSortListDialog;
	/// <summary>
	/// The destroy targets.
	/// </summary>
	private List<GameObject> mDestroyTargets = new List<GameObject>();
	/// <summary>
	/// The scene resource.
	/// </summary>
	private SceneResources mSceneResources;
	/// <summary>
	/// The b bottom anchor.
	/// </summary>
	private GameObject mBottomAnchorFrame;
	/// <summary>
	/// The b ticker.
	/// </summary>
	private GameObject mTickerFrame;
	/// <summary>
	/// The m Ticker text.
	/// </summary>
	private string mTickerText = string.Empty;
	/// <summary>
	/// The DragDropRoot.
	/// </summary>
	private DragDropRoot mDragDropRoot;
	/// <summary>
	/// SetSkillPowerUp destroys this component and adds a new one each time, so each visit to skill
	/// power-up starts from a fresh SkillPowerUp.
	/// </summary>
	private SkillPowerUp mSkillPowerUp;
	/// <summary>
	/// The m is Touchable.
	/// </summary>
	static private bool mButtonStatus = false;
	///////////// Animation Manager /////////////
	/// <summary>
	/// The PROVISION_WAIT.
	/// </summary>
	private const float PROVISION_WAIT = 1.0f;

	//bulk sale 用追加
	private bool mBulkSaleProvision = false;

	/////////////ボタンプロビジョン/////////////

	private static bool mPushBackButton;
	/// <summary>
	/// Back key is ignored while this is false; WaitButtonProvision sets it false and turns it back
	/// to true only after its delay, so input opens one PROVISION_WAIT after entering a screen.
	/// </summary>
	private static bool mButtonProvision;
	/// <summary>
	/// Set by onButtonReturnHomeButton so a second press cannot request the TopMenu scene change
	/// again; in this code only Start clears it.
	/// </summary>
	private static bool mPushReturnMenuButton;


	///////////// キャラ強化画面 /////////////
	/// <summary>
	/// The b select character.
	/// </summary>
	private GameObject mCharacterBoost;
	private GameObject mCharaPrefab;
	private UnityEngine.Object mResBoostItem;
	private UnityEngine.Object mResPowerUpItem;
	private GameObject mWindowBoost;
	private GameObject mGridBoost;
	private GameObject mWindowPowerUp;
	private GameObject mGridPowerUp;
	// const
	const long ITEM_TYPE_BOOST = 100;
	private long mSelectBoostBox;
	private Dictionary<string, object> mSelectFighter;
	private long mSelectFighterMstId;
	private long mSelectItemAmount;
	private string mSelectFighterFileName = string.Empty;
	private string mSelectPlateName = string.Empty;
	private List<GameObject> mGridBoostList = new List<GameObject>();
	private List<GameObject> mGridPowerUpList = new List<GameObject>();
	private static int mSortTypePowerUp;
	private static int mSortOrderPowerUp;
	IList selectBoostItem = new List<Dictionary<string, object>>();
	IList selectPowerupItem = new List<Dictionary<string, object>>();
	private List<object> mBoostItems = new List<object>();
	private List<object> mPowerUpItems = new List<object>();
	private long mMstSelectFighterId;
	bool mIsPowerUpSortButtonFirst = true;
	private bool mPowerUpButtonStatus;


	///////////// キャラ売却画面 /////////////
	private GameObject mSkillListFream;
	private GameObject mItemStorageFream;
	private GameObject mGridPosFream;
	private GameObject mButtonNextFream;
	private GameObject mButtonBackFream;
	string mSelectCharacterName = string.Empty;
	private bool mBulkStatus;
	private List<GameObject> mSaleDialogIcon = new List<GameObject>();
	/// <summary>
	/// Composite format that zero-pads an integer to three digits, e.g.
	/// string.Format(mExchangeName, 7) gives "007".
	/// </summary>
	const string mExchangeName = "{0:d3}";
	const float START_POS = 640.0f;
	private static int mSortType;
	private static int mSortOrder;
	private float mSpeedAdd;
	private int mSkillBuyPage;			// 販売中スキルのページ数
	private bool mPageUpdate = false;
	private float MOVE_SPEED = 2000.0f;

	private List<SkillPrefabInfo> mPrefabInfo = new List<SkillPrefabInfo>();
	private List<SkillPrefabInfo> mFilteringList = new List<SkillPrefabInfo>();
	private List<SkillPrefabInfo> mBuleSaleList = new List<SkillPrefabInfo>();
	string mCharSelcetID = string.Empty;

	List<GameObject> mGridIconList = new List<GameObject>();
	private GameObject mMaskCllider;
	private GameObject mSkillPreviewDialog;
	private GameObject mSkillPanel;
	/// <summary>
	/// The screen currently on show; Update and the back-key handler both switch on it. It is a
	/// separate field from MenuCharacterSceneData.mSubScene, which only carries a requested screen
	/// into Start.
	/// </summary>
	public static MenuCharacterSceneManager.SubScene mSubScene = 0;
	private bool mAccessing = true;
	private bool mAnimationWait = false; 
	private static int mSelectSkillIconNo;
	public static bool mSkillIconButtonDialog;
	private const int ICON_MAX = 20;
	//////////// スキル強化画面 //////////
	static private float mSkillIconButtonCounter;
	private bool mSkillInfoDialogON;
	private int mSelectIndex;
	const float PROVISION_WAIT_SKILL_ANIMATION = 1.0f;
	private GameObject mSkillCollection;
	private GameObject mCharacterInfo;
	private GameObject mCharacterIcon;
	private GameObject mCharacterName;
	private GameObject mSkillBox;
	private UILabel mCharacterRedSkill;
	private UILabel mCharacterGreenSkill;
	private UILabel mCharacterBlueSkill;
	private UILabel mSkillMessage;
	/// <summary>
	/// ロード中画面
	/// </summary>
	private GameObject mLoadingDialog;
	/// <summary>
	/// ヘッダーメッセージ
	/// </summary>
	private UILabel mHeaderLabel;
	/// <summary>
	/// 所持してるキャラ
	/// </summary>
	private List<object> mMstFighterList;
	/// <summary>
	/// 最大所持可能なキャラ数
	/// </summary>
	private int mMaxFighters;
	/// <summary>
	/// 現在使用中のキャラ位置
	/// </summary>
	private int mUsingFighterIndex;
	/// <summary>
	/// 使用可なキャラ一覧
	/// </summary>
	private List<int> mUserFighterList;
	/// <summary>
	/// キャラ使用可なスキル
	/// </summary>
	private List<object> mMstSkillList;
	private List<long> mFighterHistorySkillList;
	/// <summary>
	/// 全キャラの全スキル(報酬受け取りで使用)
	/// </summary>
	private List<object> mMstFigtherSkills;
	/// <summary>
	/// 現在のスキル属性
	/// </summary>
	private int mUsingAttribute = 0;
	/// <summary>
	/// 全スキルの合計赤スキル
	/// </summary>
	private int mTotalRedAttribute = 0;
	/// <summary>
	/// 全スキルの合計緑スキル
	/// </summary>
	private int mTotalGreenAttribute = 0;
	/// <summary>
	/// 全スキルの合計青スキル
	/// </summary>
	private int mTotalBlueAttribute = 0;

	/// <summary>
	/// 画面変更フラグ(連打防止用)
	/// </summary>
	private bool mChangingScene = false;
	/// <summary>
	/// 計測開始時間
	/// </summary>
	private DateTime startDt;
	/// <summary>
	/// 全報酬取得ボタンを判断するカウント
	/// </summary>
	private int mToGetPrizeAchievementCount;
	private bool mShowGetAllInOnceButton;
	/// <summary>
	/// 受け取るダイアログ
	/// </summary>
	private GameObject mSkillCollectionReceive;
	/// <summary>
	/// 報酬一覧のグリッド
	/// </summary>
	private GameObject mSkillRewardGrid;
	/// <summary>
	/// 全報酬取得ボタン
	/// </summary>
	private GameObject mGetAllRewardsButton;
	/// <summary>
	/// 最初に戻るボタン
	/// </summary>
	private GameObject mPageButtonFirst;
	/// <summary>
	/// 前に戻るボタン
	/// </summary>
	private GameObject mPageButtonBack;
	/// <summary>
	/// 次に進むボタン
	/// </summary>
	private GameObject mPageButtonNext;
	/// <summary>
	/// 最後に進むボタン
	/// </summary>
	private GameObject mPageButtonLast;
	/// <summary>
	/// 現在のページ表示
	/// </summary>
	private UILabel mNowPage;
	/// <summary>
	/// マスターから取得した報酬一覧
	/// </summary>
	private List<object> mMstBookRewards;
	private List<object> mMstFigtherSkillReward;
	/// <summary>
	/// 受け取った報酬一覧
	/// </summary>
	private List<int> mHistoryFighterReward;
	/// <summary>
	/// マスターから取得した報酬の総数
	/// </summary>
	private int mTotalMstRewards = 0;
	/// <summary>
	/// 現在の報酬一覧のページ数(0ページスタート)
	/// </summary>
	private int mRewardPage = 0;
	/// <summary>
	/// 報酬一覧のページ総数
	/// </summary>
	private int mRewardTotalPages;
	private List<object> mMstItemList;
	public const int TOTAL_PAGE_SKILL = 15;
	public const int TOTAL_PAGE_REWARD = 10;

	/// <summary>
	/// エラーで「OKか」ダイアログから受け取りボタンを押した時、受け取りができなかった場合のコールバック
	/// </summary>
	private bool onOkCancelDialogGoToGetAllRewardsCancel = false;

	///////////// Funcs /////////////

	/// <summary>
	/// Start this instance.
	/// </summary>	
	private void Start()
	{
		Debug.Log("MenuCharacterSceneManager");
		
		// Retrieve a script, which is belong with GameObject.
		GameObject scene_resources = GameObject.Find("SceneResources");
		if(scene_resources != null)
		{
			// Cached for the scene's lifetime; the deck index, scene changes and the
			// returnFromSkillInfo check below all go through this reference.
			mSceneResources = scene_resources.GetComponent(typeof(SceneResources)) as SceneResources;
		}
		
		// The static fields keep their values between loads of this scene, so Start resets them
		// here.
		mButtonStatus = false;
		var user = Network.NetworkTask<Network.User>.instance.getUser() as Dictionary<string, object>;
		// JSON numbers are stored boxed as long, so the value is unboxed to long first; a direct
		// (int) cast on the boxed object would throw InvalidCastException.
		mSceneResources.mDeckIndex = (int)(long)user["active_deck_id"];
		
		// All dialogs are children of DialogPanel; the back-key handler walks these same children
		// to find which dialog is open.
		mDialogPanel = GameObject.Find("DialogPanel");
		mCharacterListDialog = mDialogPanel.transform.FindChild("CharacterListDialog").gameObject;
		mSaleDialog = mDialogPanel.transform.FindChild("SaleDialog").gameObject;
		mSkillInfoDialog = mDialogPanel.transform.FindChild("SkillInfoDialog").gameObject;
		mSkillInfoButtonDialog = mDialogPanel.transform.FindChild("SkillInfoButtonDialog").gameObject;
		mSkillPowerUpDialog = mDialogPanel.transform.FindChild("SkillPowerUpDialog").gameObject;
		mSortListDialog = mDialogPanel.transform.FindChild("SortListDialog").gameObject;
		mCommonOkDialog = mDialogPanel.transform.FindChild("CommonOkDialog").gameObject;
		mCommonOkCancelDialog = mDialogPanel.transform.FindChild("CommonOkCancelDialog").gameObject;
		mEquipmentPowerUpItemDialog = mDialogPanel.transform.FindChild("EquipmentPowerUpItemDialog").gameObject;
		mSaleEquipmentPowerUpItemDialog = mDialogPanel.transform.FindChild("SaleEquipmentPowerUpItemDialog").gameObject;
		mBoostItemListDialog = mDialogPanel.transform.FindChild("BoostItemListDialog").gameObject;
		mPowerUpItemSortListDialog = mDialogPanel.transform.FindChild("PowerUpItemSortListDialog").gameObject;
		
		// Only these dialogs are hidden at start; the common OK, OK/cancel, equipment power-up and
		// power-up sort dialogs keep the active state they have in the scene.
		mCharacterListDialog.SetActive(false);
		mSaleDialog.SetActive(false);
		mSkillInfoDialog.SetActive(false);
		mSkillInfoButtonDialog.SetActive(false);
		mSkillPowerUpDialog.SetActive(false);
		mSortListDialog.SetActive(false);
		mBoostItemListDialog.SetActive(false);

		mBottomAnchorFrame = GameObject.Find("BottomAnchor").gameObject;
		mTickerFrame = mBottomAnchorFrame.transform.FindChild("BottomMenu/Ticker").gameObject;
		
		mMenu = this.transform.FindChild("Menu").gameObject;

		// ボタン連打対策 
		mPushReturnMenuButton = false;
		// Order matters: the flags are cleared, then WaitButtonProvision keeps mButtonProvision
		// false for PROVISION_WAIT (1.0 s) before the back key is accepted.
		mButtonProvision = false;
		mPushBackButton = false;
		StartCoroutine(WaitButtonProvision(PROVISION_WAIT));
		mBulkSaleProvision = false;

		// カテゴリタイトル
		SetCharacterTitle();

		// スキル強化から戻ってきたときは、スキル情報を最新化する
		if (mSceneResources.returnFromSkillInfo)
		{
			// キャラスキル情報受け取り
			PushSkillCollection();
		}
		// A requested sub-screen (SkillList or SkillPowerUp) is opened straight away instead of
		// the top menu; any other value leaves the menu shown by SetCharacterTitle.
		switch (MenuCharacterSceneData.mSubScene)
		{
			case MenuCharacterSceneData.SubScene.SkillList:
				SetSkillList();
				break;
			case MenuCharacterSceneData.SubScene.SkillPowerUp :
				SetSkillPowerUp();
				break;
		}
		// The request is used once; resetting it to Home makes the next entry to the scene open on
		// the top menu.
		if (MenuCharacterSceneData.mSubScene != MenuCharacterSceneData.SubScene.Home)
		{
			MenuCharacterSceneData.mSubScene = MenuCharacterSceneData.SubScene.Home;
		}
	}
	/// <summary>
	/// Update this instance.
	/// </summary>
	private void Update()
	{
		// Ticker
		ViewCommon.setTickerLabel( mTickerFrame, mTickerText );

		// Android Back Button
		AndroidCallBackReturnButton();

		// Only the skill list has per-frame work; the other cases do nothing here.
		switch (mSubScene)
		{
			case SubScene.CharacterSelect :
				break;
			case SubScene.CharacterEvolution:
				break;
			case SubScene.CharacterPowerUp:
				break;
			case SubScene.PowerUpItem:
				break;
			case SubScene.SkillList:
				SkillListUpdate();
				break;
			case SubScene.SkillSetting:
				break;
			case SubScene.SkillPowerUp:
				break;
			case SubScene.SkillCollection:
				break;
		}
	}
	
	/// <summary>
	/// バックボタンのアクションコールバック処理 
	/// </summary>
	private void AndroidCallBackReturnButton()
	{
		//クエスト開始演出エフェクトが映っている時,動作しない
		if(this.transform.FindChild("StageEffects").gameObject.activeSelf == true)
		{
			// While the quest start effect (StageEffects) is showing, the back key does nothing.
			// The next guards also drop the key while input is still blocked, while a press is
			// already being handled, and while MaskCllider is active during a sale.
			return;
		}

		// ボタンプロビジョンが利用できる状態でないのなら何もしない
		if(!mButtonProvision || mPushBackButton)
		{
			return;
		}

		// 売却処理にボタンプロビジョン設定
		if(this.transform.FindChild("MaskCllider").gameObject.activeSelf == true)
		{
			return;
		}

		// Platform judgement
		if(Application.platform == RuntimePlatform.Android
		   || Application.platform == RuntimePlatform.WindowsEditor)
		{
			// Retrieve a press-down of the back-key.
			if(Input.GetKey(KeyCode.Home)
			   || Input.GetKey(KeyCode.Escape)
			   || Input.GetKey(KeyCode.Menu))
			{
				// Escape is the key Unity reports for the Android back button. mPushBackButton is
				// set at once because GetKey stays true for each frame the key is held; without it
				// one press would run several frames in a row until WaitTermProvision clears it.
				Debug.Log("Back Key Button...");
				mPushBackButton = true;
				
				// ダイアログが表示されていたらダイアログの処理とする
				foreach(Transform tf in mDialogPanel.transform)
				{
					// The first active child of DialogPanel, in hierarchy order, takes the back
					// press; the sub-screen handler below runs only when none is active.
					if(tf.gameObject.activeInHierarchy || tf.gameObject.activeSelf)
					{
						// The sound and the 1 s re-enable run for every active child reached,
						// including SideWall, which then moves on to the next child.
						AudioToolkitRequest.PlaySE("CALLERO_SE_0001");

						// 1秒待機して、ボタンが連打できるようにする。
						StartCoroutine(WaitTermProvision(PROVISION_WAIT));
						
						// Cases that return leave closing the dialog to the called handler. Cases
						// that break fall through to the SetActive(false) below, which just hides
						// the dialog. LoadingDialog returns without hiding, so back cannot dismiss
						// loading.
						switch(tf.gameObject.name)
						{
							case "SideWall":	// 別ダイアログに移動した時のでreturn
								continue;
							case "LoadingDialog":
								return;
							case "CharacterListDialog":
								onClickCharacterChangeCloseButton();
								break;
							case "SortListDialog":
								break;
							case "PowerUpItemSortListDialog":
								PushSortButtonClose();
								return;
							case "EquipmentPowerUpItemDialog"://アイテム強化セットダイアログ
								PushBoostItemSetCancelButton();
								return;
							case "SaleEquipmentPowerUpItemDialog"://強化素材売却ダイアログ
								PushPowerUpItemSellCancelButton();
								return;
							case "BoostItemListDialog"://ブースト使用ダイアログ
								PushBoostDialogBackButton();
								return;
							case "SkillPreviewDialog":
								ButtonSkillPreviewReturn();
								return;
							// On the skill collection screen with the receive dialog open, the OK
							// dialog is closed by the reward-prize handler instead of by simply
							// hiding it.
							case "CommonOkDialog":
								// スキル受取正常処理アイテムがなかったダイアログ
								if (mSubScene == SubScene.SkillCollection && mSkillCollectionReceive.activeSelf)
								{
									// スキル受け取り正常処理
									CallBackReturnAdvance(new CallBackReturnButton(hideOkDialogAfterGetRewardPrize));
									return;
								}
								break;
							case "CommonOkCancelDialog":
								// スキル受取処理アイテムがなかったダイアログ
								if (mSubScene == SubScene.SkillCollection && mSkillCollectionReceive.activeSelf)
								{
									// The flag records which action opened the OK/cancel dialog:
									// the get-all-rewards path runs its cancel handler, any other
									// path runs the prize-error handler.
									if (onOkCancelDialogGoToGetAllRewardsCancel)
									{
										// 全報酬受取処理(キャンセルボタンを押した時は画面遷移をしないので呼び出し)
										CallBackReturnAdvance(new CallBackReturnButton(getAllRewardsCancel));
									}
									else
									{
										// 報酬受取失敗時の処理
										CallBackReturnAdvance(new CallBackReturnButton(hideOkCancelDialogWhenPrizeError));
									}
									return;
								}
								break;
						}
						
						// The default action for a dialog: hide it and consume the press.
						tf.gameObject.SetActive(false);
						return;
					}
				}
				// ダイアログの処理じゃないのならば表示されている画面で処理を変える
				// キャラ情報も合わせて表示されているもはSceneに合わせて処理すること
				switch( mSubScene )
				{
					// With no dialog open, the back press acts like that screen's own return
					// button.
					case MenuCharacterSceneManager.SubScene.Home:
						CallBackReturnAdvance(new CallBackReturnButton(onButtonReturnHomeButton));
						break;
					case MenuCharacterSceneManager.SubScene.CharacterSelect:
						CallBackReturnAdvance(new CallBackReturnButton(onCharacterSelectReturnButton));
						break;
					case MenuCharacterSceneManager.SubScene.CharacterPowerUp:
						CallBackReturnAdvance(new CallBackReturnButton(onCharacterBoostReturnButton));
						break;
					case MenuCharacterSceneManager.SubScene.SkillList:
						CallBackReturnAdvance(new CallBackReturnButton(onSkillListReturnButton));
						break;
					case MenuCharacterSceneManager.SubScene.SkillSetting:
						CallBackReturnAdvance(new CallBackReturnButton(onSkillSettingReturnButton));
						break;
					case MenuCharacterSceneManager.SubScene.SkillPowerUp:
						// スキル強化完了画面の時は、強化トップへ戻る
						if(this.transform.FindChild("SkillResult").gameObject.activeSelf)
						{
							//強化結果表示
							this.transform.FindChild("SkillResult").gameObject.SetActive( false );
							//スキル強化
							this.transform.FindChild("SkillPowerUp").gameObject.SetActive( true );
							// When the result panel is shown, it is swapped back to the power-up
							// panel before the handler runs, so back returns to the power-up top
							// instead of leaving the screen.
							CallBackReturnAdvance(new CallBackReturnButton(onSkillResultReturnButton));
						}
						else
						{
							CallBackReturnAdvance(new CallBackReturnButton(onSkillPowerUpReturnButton));
						}
						break;
					case MenuCharacterSceneManager.SubScene.SkillCollection:
						// An open receive dialog is closed first; only a second press leaves skill
						// collection.
						if(mSkillCollectionReceive.activeSelf)
						{
							CallBackReturnAdvance(new CallBackReturnButton(onClickSkillRewardReturnButton));
						}
						else
						{
							CallBackReturnAdvance(new CallBackReturnButton(onSkillCollectionReturnButton));
						}
						break;
					default:
						// Screens with no return handler here (for example CharacterEvolution or
						// PowerUpItem) only re-enable the back key after the delay.
						StartCoroutine(WaitTermProvision(PROVISION_WAIT));
						break;
				}
			}
		}
	}

	/// <summary>
	/// 遅延かけてコールバック 
	/// かけないとボタンプロビジョンがきれずおかしなことになる
	/// </summary>
	/// <param name="ReturnButton">戻るボタンが押された時の処理</param>
	private void CallBackReturnAdvance(CallBackReturnButton ReturnButton)
	{
		// コールバック
		ReturnButton();

		// 遅延コール
		StartCoroutine (WaitTermProvision (1.0f));
	}

	/// <summary>
	/// Sets mButtonProvision false at once and true after WaitTime seconds; the callers use it to
	/// block the back key just after a screen change.
	/// </summary>
	private IEnumerator WaitButtonProvision( float WaitTime )
	{
		mButtonProvision = false;	// 使用不可
		yield return new WaitForSeconds( WaitTime );
		mButtonProvision = true;	// 使用許可
	}
	
	/// <summary>
	/// Waits the term provision.
	/// </summary>
	/// <returns>The term provision.</returns>
	private IEnumerator WaitTermProvision( float WaitTime )
	{
		// Clears the back-press and bulk-sale guards after the wait, so both kinds of press are
		// accepted again.
		yield return new WaitForSeconds( WaitTime );
		mPushBackButton = false;
		//売却処理が回る場合は、再度押せるように
		mBulkSaleProvision = false;
	}
	
	/// <summary>
	/// Destroy the targets.
	/// </summary>
	private void destroyTargets()
	{
		// Destroys every tracked object, then empties the list so the same objects are not
		// destroyed again on a later call.
		foreach( GameObject obj in mDestroyTargets )
		{
			UnityEngine.Object.Destroy( obj );
		}
			
		mDestroyTargets.Clear();
		// Asks Unity to free assets that nothing references any more, such as ones only the
		// destroyed objects used.
		Resources.UnloadUnusedAssets();
	}
	//============================================================
	// タイトル設定
	//------------------------------------------------------------
	private void SetCharacterTitle()
	{
		//JSON読み込み
		JsonManager.Create ("CharacterMenuMessage.json","message", null);
		
		//ヘッダータイトル設定
		UILabel title = GameObject.Find("TopAnchor/TopMenuButtonBg/Header_Label").GetComponent<UILabel>();
		// Each message key maps to a dictionary of languages; the "jp" entry is the text that is
		// shown.
		title.text = JsonManager.GetDictionary("CHARA_MENU_MSG_TOP_HEADER_TITLE")["jp"].ToString();
		
		// The ticker text arrives asynchronously; until the coroutine finishes mTickerText stays
		// empty, and Update shows whatever value it holds each frame.
		StartCoroutine( SetTickerMessage( Application.loadedLevelName ) );

		Debug.Log ("JsonManager : " + JsonManager.GetDictionary ("CHARA_MENU_MSG_BOOST_HEADER_TITLE") ["jp"].ToString ());

		// タイトル設定
		NGUIMisc.setLabel("UI Root/CenterAnchor/Menu/01/MenuPlate/Label", JsonManager.GetDictionary ("CHARA_MENU_MSG_TOP_MENU_TITLE_01") ["jp"].ToString ());
		// Menu slots are found by path, so slot numbers 01, 05, 02, 06, 04, 07 take titles 01 to
		// 06 in that order.
		NGUIMisc.setLabel ("UI Root/CenterAnchor/Menu/05/MenuPlate/Label", JsonManager.GetDictionary ("CHARA_MENU_MSG_TOP_MENU_TITLE_02") ["jp"].ToString ());
		NGUIMisc.setLabel ("UI Root/CenterAnchor/Menu/02/MenuPlate/Label", JsonManager.GetDictionary ("CHARA_MENU_MSG_TOP_MENU_TITLE_03") ["jp"].ToString ());
		NGUIMisc.setLabel ("UI Root/CenterAnchor/Menu/06/MenuPlate/Label", JsonManager.GetDictionary ("CHARA_MENU_MSG_TOP_MENU_TITLE_04") ["jp"].ToString ());
		NGUIMisc.setLabel ("UI Root/CenterAnchor/Menu/04/MenuPlate/Label", JsonManager.GetDictionary ("CHARA_MENU_MSG_TOP_MENU_TITLE_05") ["jp"].ToString ());
		NGUIMisc.setLabel ("UI Root/CenterAnchor/Menu/07/MenuPlate/Label", JsonManager.GetDictionary ("CHARA_MENU_MSG_TOP_MENU_TITLE_06") ["jp"].ToString ());

		// メッセージ設定
		NGUIMisc.setLabel ("UI Root/CenterAnchor/Menu/FighterSelect/Message", JsonManager.GetDictionary ("CHARA_MENU_MSG_TOP_MENU_MSG_01") ["jp"].ToString ());
		NGUIMisc.setLabel ("UI Root/CenterAnchor/Menu/FighterPowerUp/Message", JsonManager.GetDictionary ("CHARA_MENU_MSG_TOP_MENU_MSG_02") ["jp"].ToString ());
		NGUIMisc.setLabel ("UI Root/CenterAnchor/Menu/FighterCollection/Message", JsonManager.GetDictionary ("CHARA_MENU_MSG_TOP_MENU_MSG_03") ["jp"].ToString ());

		// 現在の画面情報設定
		mSubScene = SubScene.Home;

		// Each screen change calls CheckHint after setting mSubScene, so the header can react to
		// the new screen.
		TopMenuHeader.CheckHint();
	}

	private IEnumerator SetTickerMessage(string messageName)
	{
		// Runs the ticker coroutine to completion, then reads the last value it yielded through
		// Current and stores it as the ticker text.
		IEnumerator coroutine = ViewCommonMono.instance.GetTickerMessage(messageName);
		yield return StartCoroutine(coroutine);
		mTickerText = (string)coroutine.Current;	// valueで帰ってきた値				
	}

	public void PushCharacterSelect()
	{
		// Ignored while a back press is still being handled.
		if(mPushBackButton)
		{
			return;
		}
		// ボタン連打回避
		StartCoroutine(WaitButtonProvision(PROVISION_WAIT));
		//画面を遷移
		mSubScene = SubScene.CharacterSelect;

		TopMenuHeader.CheckHint();

		// メニューを消す
		MenuSetActive( false );

		// 画面を表示
		RootChildSetActive( "CharacterSelect", true );
		
		// 初期化
		startCharacterSelect();
		AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
	}

	public void PushCharacterEvolution()
	{
		//画面を遷移
		mSubScene = SubScene.CharacterEvolution;

		TopMenuHeader.CheckHint();

		// メニューを消す
		MenuSetActive( false );

		// 画面を表示
		RootChildSetActive( "CharacterEvolutionResult", true );
		
		// 初期化
		startCharacterEvolution();
		AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
	}

	public void PushCharacterPowerUp()
	{
		mSubScene = MenuCharacterSceneManager.SubScene.CharacterPowerUp;
		
		TopMenuHeader.CheckHint();
		
		// メニューを消す
		MenuSetActive( false );
		
		// 画面を表示
		RootChildSetActive( "CharacterBoost", true );
		
		// 初期化
		startCharacterPowerUp();
		AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
	}

	public void PushPowerUpItem()
	{
		Debug.Log("PushPowerUpItem");
		//シーン移動
		mSceneResources.ChangeScene("PowerUpItem");
		AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
	}

	public void PushSkillList()
	{
		if(mPushBackButton)
		{
			return;
		}
		AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
		
		StartCoroutine(WaitButtonProvision(PROVISION_WAIT));
		
		// スキル一覧表示
		SetSkillList();
	}
	
	/// <summary>
	/// Shared by the button and by Start's restore. Sound and the double-press guard are only in
	/// PushSkillList, so reopening the list on scene entry makes no sound.
	/// </summary>
	private void SetSkillList()
	{
		mSubScene = MenuCharacterSceneManager.SubScene.SkillList;
		
		TopMenuHeader.CheckHint();
		
		//画面を遷移
		MenuSetActive( false );
		RootChildSetActive ("SkillList", true);
		StartCoroutine( startSkillList());
	}

	public void PushSKillSetting()
	{
		if(mPushBackButton)
		{
			return;
		}
		StartCoroutine(WaitButtonProvision(PROVISION_WAIT));

		mSubScene = MenuCharacterSceneManager.SubScene.SkillSetting;
		
		TopMenuHeader.CheckHint();

		Debug.Log("PushSKillSetting ");
		//メニューを消す
		MenuSetActive( false );
		//画面を表示
		RootChildSetActive( "SkillSetting", true );
		//初期化
		startSkillSetting();
		//初期化
		mDragDropRoot = this.gameObject.AddComponent<DragDropRoot>();

		AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
	}
	
	//============================================================
	// トップメニューに戻る
	//------------------------------------------------------------
	public void onButtonReturnHomeButton()
	{
		// Guards against a second tap while the TopMenu scene is loading.
		if(mPushReturnMenuButton)
		{
			return;
		}
		
		mPushReturnMenuButton = true;
		// Blocks the back key while the scene change is in progress.
		mButtonProvision = false;
		// オブジェクトを取得
		GameObject s_res = GameObject.Find("SceneResources");
		SceneResources scene_res= s_res.GetComponent(typeof(SceneResources)) as SceneResources;
		scene_res.ChangeScene( "TopMenu" );
		AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
	}
	
	//skill reinforce
	// Sets the skill power up. 
	private void setSkillPowerUp()
	{
		GameObject price = GameObject.Find("CenterAnchor/SkillPowerUp/PriceVar").gameObject;
		if( price != null )
		{
			// Resets the shown skill power-up price to "0" each time the screen opens.
			price.GetComponent<UILabel>().text = "0";
		}
	}

	public void PushSkillPowerUp()
	{
		if(mPushBackButton)
		{
			return;
		}
		Debug.Log("PushSkillPowerUp ");
		AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
		
		StartCoroutine(WaitButtonProvision(PROVISION_WAIT));
		
		SetSkillPowerUp();
	}

	private void SetSkillPowerUp()
	{
		mSubScene = MenuCharacterSceneManager.SubScene.SkillPowerUp;
		
		TopMenuHeader.CheckHint();
		
		//メニューを消す
		MenuSetActive( false );
		//画面を表示
		RootChildSetActive( "SkillPowerUp", true );
		//初期化
		startSkillPowerUp();
		setSkillPowerUp();
		// The old SkillPowerUp component is removed before a new one is added, so this object
		// never has two at once.
		Destroy(mSkillPowerUp);
		mSkillPowerUp = this.gameObject.AddComponent<SkillPowerUp>();
	}
	
	//Skill Reception
	public void PushSkillCollection()
	{
		if(mPushBackButton)
		{
			return;
		}
		// スキル強化から戻ってきたときは音を流さない
		if (!mSceneResources.returnFromSkillInfo) {
			AudioToolkitRequest.PlaySE ("CALLERO_SE_0001");
		}
		
		//画面を遷移
		mSubScene = SubScene.SkillCollection;
		
		TopMenuHeader.CheckHint();
		
		//メニューを消す
		MenuSetActive( false );
		//画面を表示
		RootChildSetActive( "SkillCollection", true );
		//マスタデータにある報酬一覧を取得
		StartCoroutine( startSkillCollection() );

		// ボタン連打対策 
		StartCoroutine(WaitButtonProvision(PROVISION_WAIT));
	}
	
	//============================================================
	// Menu 表示非表示
	//------------------------------------------------------------
	private void MenuSetActive( bool status )
	{
		// メニューを消す
		this.gameObject.transform.FindChild( "Menu" ).gameObject.SetActive( status );
	}
	
	//============================================================
	// Menu 内 Child 表示非表示
	//------------------------------------------------------------
	private void RootChildSetActive( string menuName, bool status )
	{
		// メニューを消す
		this.gameObject.transform.FindChild( menuName ).gameObject.SetActive( status );
	}
	//------------------------------------------------------------
	#region キャラ強化
	public void startCharacterPowerUp()
	{
		// Boost state is reset first, then the leader fighter is shown as the boost target; its
		// file name is kept for later use by the boost screen.
		InitSetUpBoost();
		Dictionary<string, object> leader_fighter = ViewCommon.dbGetLeaderFighter();
		mSelectFighterFileName = (string)leader_fighter["fighter_file_name"];
		SetBoostCharacter(leader_fighter);
		
		// Loads the background and the ticker message for this screen in parallel coroutines.
		StartCoroutine( LoadBackground() );
		
		StartCoroutine( SetTickerMessage( "CharacterPowerUp" ) );
	}
	#endregion
	//------------------------------------------------------------
}
