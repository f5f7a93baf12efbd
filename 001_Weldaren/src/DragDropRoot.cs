/*
 * Runs a skill-card deck editing screen: a paged grid of owned skill icons, five deck slots, a
 * long-press detail dialog, page sliding, character filtering, sorting, saving to the server and a
 * deck bonus display. Start builds the first page with LoadGridIconList, which first runs
 * CreateGridIconList to refetch, sort and filter mPrefabInfo; it then fills the slots with
 * SetSkillSlot and computes bonuses. The static jagged array mSkillSetBox holds slot contents per
 * deck and is rebuilt from server decks by setSkillBoxContainer. Static press flags link the icon
 * event handler to FixedUpdate, and Update slides two grids during a page turn. Icon materials
 * load through SetSkillIconPath and LoadAssetBundle, cached by asset name in SceneResources.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Network;

public class DragDropRoot : MonoBehaviour
{
	/// <summary>
	/// Seconds a press must last before FixedUpdate opens the skill info dialog; the counter is
	/// compared with &gt;=, so exactly 0.25 s counts as a long press.
	/// </summary>
	private const float LONG_PRESS_TIME = 0.25f;			//! 長押しと判定する時間
	/// <summary>
	/// Horizontal offset for a new grid on a forward slide: CreateGridIconList places it at -205 +
	/// 640 = 435, and a backward slide uses -640, giving -845. Update moves it back to the rest
	/// position at -205.
	/// </summary>
	private const float START_POS = 640f;					//! スクロールの初期オフセット値
	/// <summary>
	/// Delay in the slide coroutines between building the incoming grid and letting Update move it.
	/// </summary>
	private const float MOVE_WAIT = 0f;					//! ページ送りの待ち時間
	/// <summary>
	/// Icons per page. Every GridIconList gets exactly this many children, including placeholders
	/// past the end of the card list, and SetActiveSkillIcon depends on that count.
	/// </summary>
	private const int ICON_MAX = 10;						//! アイコン最大数
	private GameObject mSkillSettingFrame = null;			//! スキルセット枠画面
	private GameObject mItemStorageFrame = null;			//! 持ってるスキル一覧
	private SceneResources mSceneResources = null;			//! シーンリソース
	/// <summary>
	/// Holds the icon asset info read in Start; SetSkillIconPath reads its "skillIconPath" and
	/// "extension" entries to build bundle URLs.
	/// </summary>
	private Dictionary<string, System.Object> mAssetIconPath;
	private GameObject mMaskCllider = null;					//! アイコンスクロール用のマスク
	private GameObject mSortListDialog = null;				//! ソート用のダイアログ
	/// <summary>
	/// Owned skill cards after sorting and character filtering, rebuilt by each CreateGridIconList
	/// call. Card n of this list, counting from zero, is shown by the icon named SkillIcon followed
	/// by n+1 as three digits.
	/// </summary>
	public List<SkillPrefabInfo> mPrefabInfo=new List<SkillPrefabInfo>();			//! スキルカードのキャラごとのプレハブ名登録
	/// <summary>
	/// Every owned card from the last rebuild, before the filter is applied. ReSetSkillSlot
	/// searches this list, so slotted cards hidden by the filter still appear in their slots.
	/// </summary>
	private List<SkillPrefabInfo> mSkillSetBoxList = new List<SkillPrefabInfo>();	//! キャラ選択後のプレハブ名登録
	/// <summary>
	/// Slot contents indexed as [deck number - 1][slot number - 1]. Server deck_id and slot_id
	/// values therefore have to stay within 1 to 5. Null means an empty slot.
	/// </summary>
	public static SkillPrefabInfo[][] mSkillSetBox = new SkillPrefabInfo[5][];		//! スキルカードのデッキセットを行う箱
	/// <summary>
	/// Grid icons grayed out because their card already sits in a slot of the current deck.
	/// SetSkillSlot and SetActiveSkillIcon clear it before they refill it.
	/// </summary>
	public static List<GameObject> mCloneConteainer=new List<GameObject>();			//! スキルカードのアイコン複製用のリスト
	private bool mButtonStatus;			//! ページ送りボタン中フラグ
	/// <summary>
	/// Character id set by the picker callback. CreateGridIconList treats "000" and empty the same
	/// way, as no filter.
	/// </summary>
	private string mCharSelcetID = string.Empty;						//! キャラ選択用のID
	/// <summary>
	/// Icon under the current press. setSkillInfoDialog reads its name, or its parent's name, to
	/// find the card it shows.
	/// </summary>
	private static GameObject mSelectSkillIcon = null;					//! 選択したオブジェクトの情報を保存する
	public static bool mSkillIconButtonMove = false;					//!	アイコンスキル押しているフラグ
	public static bool mSkillIconButtonDialog = false;					//!	アイコンスキャルウィンドウの起動フラグ
	/// <summary>
	/// Zero while no press is active. The press handler tests whether it is above zero to tell a
	/// release from a new press.
	/// </summary>
	private static float mSkillIconButtonCounter = 0.0f;				//!	押しているカウンター
	private GameObject mDialogPanel = null;								//! ダイアログを格納しているパネル
	private GameObject mCommonOkDialog = null;							//! 保存ボタンを押した後のダイアログ
	private GameObject mSkillInfoDialog = null;							//! スキルカードダイアログ
	/// <summary>
	/// Zero-based page of the icon grid. Multiplied by ICON_MAX, it gives the index of the page's
	/// first card.
	/// </summary>
	private int mSkillBoxPage = 0;										//! カーソルボタンを押した際の数値。
	/// <summary>
	/// Static, so the chosen sort survives a reload of this screen, and Start uses it to label the
	/// sort button.
	/// </summary>
	private static int mSortType = 0;									//! スキルアイコンのソートの種類
	private static int mSortOrder = 0;									//! スキルアイコンのソートの順番
	public static bool mDecisionButton = false;							//! 決定ボタンのフラグ
	public static bool mPageUpdate = false;								//! ページアップ時にUpdateを回す
	/// <summary>
	/// Normally holds one grid. During a page slide it holds two: index 0 is the outgoing grid and
	/// index 1 the incoming one, which Update relies on.
	/// </summary>
	private List<GameObject> mGridIconList = new List<GameObject>();	//! 削除するGridIconListのリスト
	/// <summary>
	/// Signed slide speed used by Update: -MOVE_SPEED on a forward slide, moving grids left, and
	/// +MOVE_SPEED on a backward slide.
	/// </summary>
	private static float mSpeedAdd = 0;									//! ページ移動の速度
	/// <summary>
	/// At 2000 units per second, a 640-unit slide takes about 0.32 s.
	/// </summary>
	private float MOVE_SPEED = 2000f;									//! ページ移動の速度
	private enum SlideType
	{
			NEXT,
			BACK,
	};
	private static GameObject mButtonBack = null;						//! 前のページへ戻るボタン
	private static GameObject mButtonNext = null;						//! 次のページへ進むボタン
	private static GameObject mDeckBonus = null;						//! デッキボーナスの表示枠
	private GameObject mBonusInfoDialog = null;							//! デッキボーナスの情報のダイアログ
	/// <summary>
	/// Deck bonuses that pass for the current deck, keyed by category name ("Rarelity",
	/// "Attribute", "Fighter", "Grade" or "Level"). Each value holds the matched master condition
	/// and amount; SetDeckBonus fills it and the display and info-dialog methods read it.
	/// </summary>
	private static Dictionary<string, Dictionary<string, System.Object>> mDeckBonusExercise
		= new Dictionary<string, Dictionary<string, System.Object>>();	//! 現在のデッキボーナスの状態。

	void Awake()
	{
	}

	// Use this for initialization
	void Start ()
	{
		Debug.Log("<color=yellow>#########Start#########</color> [" + GetType().FullName + "]");
		// All later lookups of slot grids and the item storage go through these two cached
		// children.
		mSkillSettingFrame = transform.FindChild("SkillSetting").gameObject;
		mItemStorageFrame = mSkillSettingFrame.transform.FindChild("ItemStorage").gameObject;

		//シーンリソース
		GameObject sourceObj = GameObject.Find("SceneResources");
		if (sourceObj != null)
		{
			mSceneResources = sourceObj.GetComponent(typeof(SceneResources)) as SceneResources;
		}
		System.Array.Clear(mSkillSetBox, 0, mSkillSetBox.Length);
		for(int j = 0;j < 5;j++)
		{
			mSkillSetBox[j] = new SkillPrefabInfo[5];
		}
		// From here mSkillSetBox refers to the array that SceneResources holds. Slot reads and
		// writes on this screen, and deck switches made elsewhere through mDeckIndex, all go
		// through that array.
		mSkillSetBox = mSceneResources.mSkillBoxConteainer;

		// スキルアイコンのパス情報取得
		JsonManager.Create("IconAssetInfo.json" ,"message" , null);
		// Reads the entry named by mSceneResources.GetAssetID from the icon asset info that was
		// just loaded.
		mAssetIconPath = JsonManager.GetDictionary(mSceneResources.GetAssetID);

		// These references are static, so they survive a scene reload while their objects do not.
		// Unity's == null is also true for a destroyed object, so these checks look the objects up
		// again when needed.
		if( mButtonBack == null )
		{
			mButtonBack = GameObject.Find("ItemStorage/ButtonBack");
		}
		if( mButtonNext == null )
		{
			mButtonNext = GameObject.Find("ItemStorage/ButtonNext");
		}
		if( mDialogPanel == null )
		{
			mDialogPanel = GameObject.Find("DialogPanel");
		}
		if( mMaskCllider == null )
		{
			mMaskCllider = gameObject.transform.FindChild("MaskCllider").gameObject;
			// The mask stays hidden until SlideGridIconList shows it for a page slide; Update
			// hides it again.
			mMaskCllider.SetActive(false);
		}
		if( mSortListDialog == null )
		{
			mSortListDialog = mDialogPanel.transform.FindChild("SortListDialog").gameObject;
		}
		if( mCommonOkDialog == null )
		{
			mCommonOkDialog = mDialogPanel.transform.FindChild("CommonOkDialog").gameObject;
		}
		// While this flag is true, ButtonNext and ButtonBack ignore clicks. Update clears it when
		// a slide ends.
		mButtonStatus = false; //ページ切り替えが終了している
		// Both paging buttons start hidden. CreateGridIconList, run through LoadGridIconList
		// below, shows Next again when there is more than one page.
		mButtonBack.SetActive(false);
		mButtonNext.SetActive(false);
		// The static save lock may still be set from an earlier visit, so it is cleared here.
		mDecisionButton = false;


		//従業員のキャラクター所有情報
		ViewCommon.SetSkillPossession(mItemStorageFrame);

		// スキルアイコンの表示アイコン生成
		StartCoroutine( LoadGridIconList(0,0.0f) );

		//スキルボックスの初期化
		mSkillBoxPage = 0;
		// With no argument, SetSkillSlot loads the user's active deck.
		SetSkillSlot();

		if( mSkillInfoDialog == null )
		{
			mSkillInfoDialog = mDialogPanel.transform.FindChild("SkillInfoDialog").gameObject;
		}
		// Clears any press state left in the static fields by a previous visit.
		mSkillIconButtonCounter = 0.0f;
		mSkillIconButtonMove = false;
		mSkillIconButtonDialog = false;

		//ソートボタンのテキストの変更
		string SortName = string.Empty;
		JsonManager.Create("DialogMessage.json" ,"message" , null);
		// The sort labels below are read from the "jp" entry of each message.
		string str_ID = JsonManager.GetDictionary("DIALOG_MSG_GET_LABEL")["jp"].ToString();
		string str_Rarity = JsonManager.GetDictionary("DIALOG_MSG_RARE_LABEL")["jp"].ToString();
		string str_Attri = JsonManager.GetDictionary("DIALOG_MSG_ATTRI_LABEL")["jp"].ToString();
		string str_Grade = JsonManager.GetDictionary("DIALOG_MSG_GRADE_LABEL")["jp"].ToString();
		string str_Attack = JsonManager.GetDictionary("DIALOG_MSG_ATTACK_LABEL")["jp"].ToString();
		string str_Level = JsonManager.GetDictionary("DIALOG_MSG_LEVEL_LABEL")["jp"].ToString();
		string str_Spirit = JsonManager.GetDictionary("DIALOG_MSG_SPIRIT_LABEL")["jp"].ToString();

		Debug.Log("mSortType_setting : " + mSortType);

		// A sort type value not listed in these cases leaves the label empty.
		switch((MenuCharacterSceneManager.SORT_TYPE)mSortType)
		{
			case MenuCharacterSceneManager.SORT_TYPE.ID:
				SortName = str_ID;
				break;
			case MenuCharacterSceneManager.SORT_TYPE.RARITY:
				SortName = str_Rarity;
				break;
			case MenuCharacterSceneManager.SORT_TYPE.ATTRIBUTE:
				SortName = str_Attri;
				break;
			case MenuCharacterSceneManager.SORT_TYPE.GRADE:
				SortName = str_Grade;
				break;
			case MenuCharacterSceneManager.SORT_TYPE.ATTACK:
				SortName = str_Attack;
				break;
			case MenuCharacterSceneManager.SORT_TYPE.LEVEL:
				SortName = str_Level;
				break;
			case MenuCharacterSceneManager.SORT_TYPE.SPIRIT:
				SortName = str_Spirit;
				break;
		}
		NGUIMisc.setLabel("CenterAnchor/SkillSetting/ItemStorage/SortButton2/Label", SortName);

		// デッキボーナス
		if( mDeckBonus == null )
		{
			mDeckBonus = GameObject.Find("CenterAnchor/SkillSetting/DeckBonus");
		}
		if( mBonusInfoDialog == null )
		{
			mBonusInfoDialog = mDialogPanel.transform.FindChild("BonusInfoDialog").gameObject;
		}
		// SetDeckBonus has to fill mDeckBonusExercise before ViewDeckBonusSkillSetting can turn on
		// the earned bonus panels.
		SetDeckBonus();
		ViewDeckBonusSkillSetting();

		Resources.UnloadUnusedAssets(); //不要なアセットを開放
	}

	/**
	 * スキルアイコンの表示アイコン生成
	 * @param[in] OffsetCount アイコンの表示順番を飛び飛びでスタートするためのスタート値
	 */
	private IEnumerator LoadGridIconList(int OffsetCount, float StartOffset)
	{
		// Builds one page of ICON_MAX icons in a new grid. OffsetCount is the index of the page's
		// first card, for example 20 on page 2, and StartOffset shifts the grid sideways for
		// sliding. Each icon gets drag support and press/release handlers, shows its card or stays
		// an inert placeholder, and is grayed if its card is already slotted in the current deck.
		GameObject ItemStorage = GameObject.Find("ItemStorage");
		GameObject GridIcon = (GameObject)Instantiate(Resources.Load("CharacterScene/GridIconList"));

		// CreateGridIconList has no yield before its end, so it finishes inside this call.
		// mPrefabInfo is therefore already refreshed, sorted and filtered when the loop below
		// reads it.
		StartCoroutine(CreateGridIconList(ItemStorage, GridIcon, StartOffset));


		for (int i = 0; i < ICON_MAX; ++i)
		{
			//スキルアイコンの表示アイコン生成
			GameObject SkillIcon = (GameObject)Instantiate(Resources.Load("CharacterScene/SkillIcon"));
			// Example: with OffsetCount 10 and i 3 the name is SkillIcon014. This matches the
			// mTargetPrefabName that CreateGridIconList gave card index 13. setSkillInfoDialog
			// parses this number back, and SetSkillSlot searches for the same name.
			SkillIcon.name = string.Format("SkillIcon{0:D3}", i + 1 + OffsetCount);
			SkillIcon.transform.parent = GridIcon.transform;
			SkillIcon.transform.localScale = new Vector3(1, 1, 1);
			SkillIcon.transform.localPosition = new Vector3(0, 0, 0);
			//スキルカードのドラッグドロップタグをつける
			SkillDragDropItem DragDropItem = SkillIcon.AddComponent<SkillDragDropItem>();
			DragDropItem.mDragDropRoot = this;

			// Asks the grid to lay out its children again, so each icon lands in its cell.
			GridIcon.GetComponent<UIGrid>().repositionNow = true;

			//onPressで押している間の処理 : onPressSkillIconButtonメソットを起動。
			{
				// Press and release both call the same handler; that handler tells them apart by
				// the state of mSkillIconButtonCounter.
				EventDelegate Delegate = new EventDelegate();
				{
					EventDelegate.Parameter Parameter = new EventDelegate.Parameter();
					Parameter.obj = SkillIcon;
					Delegate.Set(this, "onPressSkillIconButton");
					Delegate.parameters[0] = Parameter;
				}
				SkillIcon.AddComponent<UIEventTrigger>();
				SkillIcon.GetComponent<UIEventTrigger>().onPress.Add(Delegate);
			}

			//onReleaseで離したときの処理 : onPressSkillIconButtonメソットを起動。
			{
				EventDelegate Delegate = new EventDelegate();
				{
					EventDelegate.Parameter Parameter = new EventDelegate.Parameter();
					Parameter.obj = SkillIcon;
					Delegate.Set(this, "onPressSkillIconButton");
					Delegate.parameters[0] = Parameter;
				}
				SkillIcon.AddComponent<UIEventTrigger>();
				SkillIcon.GetComponent<UIEventTrigger>().onRelease.Add(Delegate);
			}

			// カードパラメータ
			if (i + OffsetCount < mPrefabInfo.Count)
			{
				ViewCommon.SetCardMaterialParam(mPrefabInfo[i + OffsetCount], SkillIcon, null);
				StartCoroutine(SetSkillIconPath(SkillIcon, mPrefabInfo[i + OffsetCount].mPrefabName, mPrefabInfo[i + OffsetCount].mPrefabName));
			}
			else
			{
				// With the collider off, an empty placeholder cannot be pressed or dragged.
				SkillIcon.GetComponent<BoxCollider>().enabled = false;
				SkillIcon.transform.FindChild("SkillPic").gameObject.SetActive(false);
			}

			// アイコンをdisableにする
			foreach (var item in mSkillSetBox[mSceneResources.mDeckIndex - 1])
			{
				// Leaves early for placeholders, which have no card to compare.
				if (mPrefabInfo.Count <= i + OffsetCount)
				{
					break;
				}
				// A card already in one of the current deck's slots is shown grayed and made
				// inert, so it cannot be placed twice.
				if (item != null && item.mCardId == mPrefabInfo[i + OffsetCount].mCardId)
				{
					SkillIcon.transform.FindChild("Disable").gameObject.SetActive(true);
					mCloneConteainer.Add(SkillIcon);
					SkillIcon.GetComponent<BoxCollider>().enabled = false;
				}
			}
		}

		// At Start this makes the list hold one grid; during a page slide it becomes index 1, the
		// incoming grid.
		mGridIconList.Add(GridIcon);

		yield break;
	}

	/**
	 * スキルボタンアイコンのボタンを押したときの動作
	 *	@param go 現在処理中のオブジェクト
	 */
	public void onPressSkillIconButton(GameObject go)
	{
		//	押していたら押しをキャンセルしてボタンを離した動作
		if (mSkillIconButtonCounter > 0)
		{
			// A press is already being counted, so this call is the release. It clears the press
			// state and hides the dialog whether or not the dialog had opened.
			Debug.Log("ボタン離した" + go.name + "  親: " + go.transform.parent);
			mSkillIconButtonCounter = 0.0f;
			mSelectSkillIcon = null;
			mSkillIconButtonDialog = false; // 押されているフラグを解除
			setSkillInfoDialog(false);
		}
		else
		{
			// Starts a press. The counter is seeded with the frame time so that it is above zero
			// and the next call is read as the release. FixedUpdate then adds to it until it
			// reaches LONG_PRESS_TIME.
			Debug.Log("ボタン押された" + go.name + "  親: " + go.transform.parent);
			mSkillIconButtonDialog = true;  // 押されているフラグ起動
			mSkillIconButtonCounter = Time.deltaTime;
			mSelectSkillIcon = go;
		}
	}

	/**
	 * スキルアイコンの表示アイコン生成のリスト作成
	 *	@param[in]		ItemStorage		GridIconListの親となるGameObject
	 *	@param[in]		GridIcon		Instantiate生成のリソース
	 *	@param[in]		OffSet			スクロールしたときの初期オフセット
	 */
	private IEnumerator CreateGridIconList(GameObject ItemStorage, GameObject GridIcon, float OffSet)
	{
		// Places the grid, reloads owned skill cards, sorts them with the static sort settings and
		// keeps only those whose prefab name starts with the filter prefix. It also updates the
		// Next button and numbers the kept cards to match icon names.
		GridIcon.name = "GridIconList";
		GridIcon.transform.parent = ItemStorage.transform;
		GridIcon.transform.localScale = new Vector3(1, 1, 1);
		// The rest position is x = -205. An offset of 640 gives 435 for a forward slide and -640
		// gives -845 for a backward one.
		GridIcon.transform.localPosition = new Vector3(-205 + OffSet, 27, 0);
		// Items dropped on the item storage are placed into this newest grid.
		ItemStorage.GetComponent<UIDragDropContainer>().reparentTarget = GridIcon.transform;

		// 自分のスキルカードのプレハブ名だけ取得する
		mPrefabInfo = ViewCommon.getSkillIconPrefabNames("Isk", 1);

		//	ソート
		ViewCommon.SkillInfoSort(mPrefabInfo, mSortType, (MenuCharacterSceneManager.SORT_ORDER)mSortOrder);

		List<SkillPrefabInfo> FilteringCharacterList = new List<SkillPrefabInfo>();
		mSkillSetBoxList.Clear();
		// "000" is turned into empty, so the prefix is just "Isk" and every card passes.
		if (mCharSelcetID == "000")
		{
			mCharSelcetID = string.Empty;
		}
		string CharactorID = "Isk" + mCharSelcetID;
		foreach (var charNameInfo in mPrefabInfo)
		{
			if (charNameInfo.mPrefabName.StartsWith(CharactorID))
			{
				FilteringCharacterList.Add(charNameInfo);
			}
			// Added before any filtering, so ReSetSkillSlot can still find slotted cards the
			// filter hides.
			mSkillSetBoxList.Add(charNameInfo); // オブジェクトをセットする為に元のデータ取得
		}

		mPrefabInfo.Clear();
		mPrefabInfo = FilteringCharacterList;

		// Works out whether a page follows the current one. With 25 cards, Rest is 0 and 25/10 - 0
		// = 2, so Next shows on pages 0 and 1. With 20 cards, Rest is 1 and the limit is 1, so
		// Next shows only on page 0. With 0 cards the limit is -1 and Next stays hidden.
		int Rest = mPrefabInfo.Count % ICON_MAX > 0 ? 0 : 1;
		mButtonNext.SetActive((mSkillBoxPage < mPrefabInfo.Count / ICON_MAX - Rest));

		//スキルアイコンの表示順番を決める
		int index = 1;
		// Numbers the kept cards from 1 in sorted order. Card index k gets SkillIcon(k+1), the
		// same name LoadGridIconList gives that card's icon.
		foreach (var info in mPrefabInfo)
		{
			info.mTargetPrefabName = string.Format("SkillIcon{0:D3}", index++);
		}

		yield break;
	}

	/**
	 * スキルスロット情報を組み込む
	 * @param[in] deckId デッキの番号
	 */
	public void SetSkillSlot(long deckId = 0)
	{
		// A deckId of 0 means the user's active deck, read from the user record's active_deck_id.
		if (deckId == 0)
		{
			System.Collections.Generic.Dictionary<string, object> user
				= Network.NetworkTask<Network.User>.instance.getUser() as System.Collections.Generic.Dictionary<string, object>;
			deckId = (long)user["active_deck_id"];
		}
		System.Collections.Generic.List<object> origDecks
			= Network.NetworkTask<Network.Deck>.instance.getDecks() as System.Collections.Generic.List<object>;
		List<object> decks = Tools.Misc.recordSearches(origDecks, "deck_id", deckId) as List<object>;

		// The grayed list is rebuilt from the slots that follow.
		mCloneConteainer.Clear();

		foreach (Dictionary<string, object> data in decks)
		{
			// Rows for empty slots have a null card_id and are skipped.
			if (data["card_id"] == null)
			{
				continue;
			}
			// Server slot ids count from 1 and the array from 0. For example, slot_id 3 becomes
			// index 2 and the objects Box03/Grid03.
			long Slot_id = (long)data["slot_id"] - 1;
			long CardId = (long)data["card_id"];

			Debug.Log("++++++++++ slotIndex: " + Slot_id + " cardId: " + CardId);

			//何番目のカード情報のIDと一致しているか確認
			foreach (var item in mPrefabInfo)
			{
				if (item.mCardId == CardId)
				{
					Debug.Log("ID: " + item.mTargetPrefabName + " / " + item.mPrefabName);
					GameObject SkillSet = GameObject.Find("SkillSet");
					string BoxIndex = string.Format("Box{0:D2}", Slot_id + 1);
					string GridIndex = string.Format("Grid{0:D2}", Slot_id + 1);
					GameObject Grid = SkillSet.transform.FindChild(BoxIndex + "/" + GridIndex).gameObject;

					///スキルアイコンの表示アイコン生成
					GameObject SkillIcon = (GameObject)Instantiate(Resources.Load("CharacterScene/SkillIcon"));
					// The slot icon takes the same name as the card's grid icon, which the search
					// below relies on.
					SkillIcon.name = item.mTargetPrefabName;
					SkillIcon.transform.parent = Grid.transform;
					SkillIcon.transform.localScale = new Vector3(1, 1, 1);
					SkillIcon.transform.localPosition = new Vector3(0f, 0f, 0f);
					//スキルカードのドラッグドロップタグをつける
					SkillDragDropItem DragDropItem = SkillIcon.AddComponent<SkillDragDropItem>();
					DragDropItem.mDragDropRoot = this;

					//onPressで押している間の処理 : onPressSkillIconButtonメソットを起動。
					{
						EventDelegate Delegate = new EventDelegate();
						{
							EventDelegate.Parameter Parameter = new EventDelegate.Parameter();
							Parameter.obj = SkillIcon;
							Delegate.Set(this, "onPressSkillIconButton");
							Delegate.parameters[0] = Parameter;
						}
						SkillIcon.AddComponent<UIEventTrigger>();
						SkillIcon.GetComponent<UIEventTrigger>().onPress.Add(Delegate);
					}

					//onReleaseで離したときの処理 : onPressSkillIconButtonメソットを起動。
					{
						EventDelegate Delegate = new EventDelegate();
						{
							EventDelegate.Parameter Parameter = new EventDelegate.Parameter();
							Parameter.obj = SkillIcon;
							Delegate.Set(this, "onPressSkillIconButton");
							Delegate.parameters[0] = Parameter;
						}
						SkillIcon.AddComponent<UIEventTrigger>();
						SkillIcon.GetComponent<UIEventTrigger>().onRelease.Add(Delegate);
					}

					//カードパラメータ
					ViewCommon.SetCardMaterialParam(item, SkillIcon, null);
					StartCoroutine(SetSkillIconPath(SkillIcon, item.mPrefabName, item.mPrefabName));

					//アイコンをdisableにする処理

					GameObject gobj = GameObject.Find("ItemStorage/GridIconList").gameObject;
					for (int Index = 0; Index < gobj.transform.GetChildCount(); Index++)
					{
						GameObject IconObj = gobj.transform.GetChild(Index).gameObject;

						if (IconObj.name == item.mTargetPrefabName)
						{
							IconObj.transform.FindChild("Disable").gameObject.SetActive(true);
							mCloneConteainer.Add(IconObj);
							IconObj.GetComponent<BoxCollider>().enabled = false;
							break;
						}
					}

					//スキルボックスの箱にアイコンを当てはめる
					mSkillSetBox[deckId - 1][Slot_id] = item;
					break;
				}
			}
		}
	}

	/**
	 * スキルスロット情報をコピーし入れ替え
	 * @param[in] deckId デッキの番号
	 */
	public void ReSetSkillSlot(long deckId = 0)
	{
		// Unlike SetSkillSlot, this searches the unfiltered mSkillSetBoxList and does not gray
		// grid icons. It relabels the deck and rebuilds only the slot icons and row deckId of
		// mSkillSetBox.
		GameObject SkillSet = GameObject.Find("SkillSet");
		if (deckId == 0)
		{
			System.Collections.Generic.Dictionary<string, object> user
				= Network.NetworkTask<Network.User>.instance.getUser() as System.Collections.Generic.Dictionary<string, object>;
			deckId = (long)user["active_deck_id"];
		}
		System.Collections.Generic.List<object> origDecks
			= Network.NetworkTask<Network.Deck>.instance.getDecks() as System.Collections.Generic.List<object>;
		List<object> decks = Tools.Misc.recordSearches(origDecks, "deck_id", deckId) as List<object>;

		//デッキのラベルを変更する。
		JsonManager.Create("DialogMessage.json" ,"message" , null);
		string str_deck = JsonManager.GetDictionary("DIALOG_MSG_DECK")["jp"].ToString();
		UILabel LableSet = SkillSet.transform.FindChild("LabelSkillSet").GetComponent<UILabel>();
		// The label is the message text followed by the deck number, for example the text plus
		// "2".
		LableSet.text = str_deck + deckId.ToString();

		// The row is emptied first, so slots with no server card end up null.
		System.Array.Clear(mSkillSetBox[deckId - 1], 0, mSkillSetBox[deckId - 1].Length);

		foreach (Dictionary<string, object> data in decks)
		{
			if (data["card_id"] == null)
			{
				continue;
			}

			foreach (var item in mSkillSetBoxList)
			{
				if ((long)data["card_id"] == item.mCardId)
				{
					// slot_id is used as stored, counting from 1, for object names, and reduced by
					// 1 only for the array index.
					string BoxIndex = string.Format("Box{0:D2}", (long)data["slot_id"]);
					string GridIndex = string.Format("Grid{0:D2}", (long)data["slot_id"]);

					Debug.Log("BoxIndex:  " + BoxIndex);
					Debug.Log("GridIndex::  " + GridIndex);

					GameObject Grid = SkillSet.transform.FindChild(BoxIndex + "/" + GridIndex).gameObject;

					///スキルアイコンの表示アイコン生成
					GameObject SkillIcon = (GameObject)Instantiate(Resources.Load("CharacterScene/SkillIcon"));
					SkillIcon.name = item.mTargetPrefabName;
					SkillIcon.transform.parent = Grid.transform;
					SkillIcon.transform.localScale = new Vector3(1, 1, 1);
					SkillIcon.transform.localPosition = new Vector3(0, 0, 0);
					//スキルカードのドラッグドロップタグをつける
					SkillDragDropItem DragDropItem = SkillIcon.AddComponent<SkillDragDropItem>();
					DragDropItem.mDragDropRoot = this;

					//onPressで押している間の処理 : onPressSkillIconButtonメソットを起動。
					{
						EventDelegate Delegate = new EventDelegate();
						{
							EventDelegate.Parameter Parameter = new EventDelegate.Parameter();
							Parameter.obj = SkillIcon;
							Delegate.Set(this, "onPressSkillIconButton");
							Delegate.parameters[0] = Parameter;
						}
						SkillIcon.AddComponent<UIEventTrigger>();
						SkillIcon.GetComponent<UIEventTrigger>().onPress.Add(Delegate);
					}

					//onReleaseで離したときの処理 : onPressSkillIconButtonメソットを起動。
					{
						EventDelegate Delegate = new EventDelegate();
						{
							EventDelegate.Parameter Parameter = new EventDelegate.Parameter();
							Parameter.obj = SkillIcon;
							Delegate.Set(this, "onPressSkillIconButton");
							Delegate.parameters[0] = Parameter;
						}
						SkillIcon.AddComponent<UIEventTrigger>();
						SkillIcon.GetComponent<UIEventTrigger>().onRelease.Add(Delegate);
					}

					//カードパラメータ
					ViewCommon.SetCardMaterialParam(item, SkillIcon, null);
					StartCoroutine(SetSkillIconPath(SkillIcon, item.mPrefabName, item.mPrefabName));

					//スキルボックスの箱にアイコンを当てはめる
					mSkillSetBox[deckId - 1][(long)data["slot_id"] - 1] = item;
					break;
				}
			}
		}
	}

	/**
	 * スキルセット保存
	 * @param[in] deckId デッキの番号
	 */
	public void ButtonSkillDecision(long deckId = 1)
	{
		// This method is protected against re-entry: once mDecisionButton is set, calls return at
		// once until a failed save or the OK button clears it.
		Debug.Log("&%($(%&(&(&'(%('&'( set active deck_id to " + deckId + "(&)'&)%'()'&)'('(&(%(&'(&'(");

		//1回押したら動作終了するようにする
		if (mDecisionButton == true)
		{
			return;
		}
		mDecisionButton = true;

		//保存用のデッキ戦
		int SlodID = 0;
		// Request body: one entry per filled slot, with slot_id counting from 1 and card_id.
		List<object> decks = new List<object>();

		Debug.Log(mSkillSetBox);

		// SlodID advances on empty slots too, so each entry keeps its slot's position. For
		// example, [A, null, B, null, null] sends slot 1 for A and slot 3 for B.
		foreach (var item in mSkillSetBox[deckId - 1])
		{
			if (item != null)
			{
				Debug.Log("ID: " + item.mTargetPrefabName);

				decks.Add(new Dictionary<string, object>
							{
								{"slot_id", SlodID + 1},
								{"card_id", item.mCardId}
							});

				// Also stores the card in SceneResources' container for this deck.
				mSceneResources.mSkillBoxConteainer[deckId - 1][SlodID] = item;
			}
			SlodID++;
		}

		// On success the order matters. The dialog opens, mSkillSetBox is rebuilt from server
		// decks, the old slot icons are destroyed, and then ReSetSkillSlot creates new ones.
		// Recreating them before clearSlot would leave both sets.
		StartCoroutine(NetSequence.instance.setDecks(deckId, decks
						, (bool success) => {
							if (success) {
								saveDeckDialog();
								setSkillBoxContainer();
								clearSlot();
								ReSetSkillSlot(deckId);
							} else
							{
								// On failure only the lock is released, so the user can press save
								// again.
								mDecisionButton = false; //決定ボタン解除
							}
						}, true));
	}

	/**
	 * スキルスロットの初期化
	 */
	public void clearSlot()
	{
		// Destroys every icon in the five slot grids, Box01/Grid01 through Box05/Grid05.
		GameObject Windows = transform.FindChild("SkillSetting").gameObject;
		for (int ii = 0; ii < 5; ii++)
		{
			string num = (ii + 1).ToString();
			string SkillSetGridName = "SkillSet/Box0" + num + "/Grid0" + num;
			GameObject SkillSetObject = Windows.transform.FindChild(SkillSetGridName).gameObject;
			// Destroy takes effect only after the current frame, so the child count and indexes
			// stay stable while this loop runs.
			for (int ji = 0; ji < SkillSetObject.transform.GetChildCount(); ji++)
			{
				Transform child = SkillSetObject.transform.GetChild(ji);
				Destroy(child.gameObject);
			}
		}
		Resources.UnloadUnusedAssets();
	}

	/**
	 * スキルスロットのコンテナ情報を作る
	 */
	public void setSkillBoxContainer()
	{
		// Rebuilds mSkillSetBox for all decks from the server deck rows. Each slotted card is
		// turned into a SkillPrefabInfo through the card, its master card and the master fighter
		// it equips.
		List<object> decks = Network.NetworkTask<Network.Deck>.instance.getDecks() as List<object>;
		List<object> cards = Network.NetworkTask<Network.Card>.instance.getCards() as List<object>;
		System.Collections.IList mstCards = Network.NetworkTask<Network.Card>.instance.getMstCards();
		System.Collections.IList mstFighters = Network.NetworkTask<Network.Fighter>.instance.getMstFighters();
		// The outer array keeps its length of five and gets fresh five-slot rows, so only the
		// server rows decide what each slot holds.
		System.Array.Clear(mSkillSetBox, 0, mSkillSetBox.Length);
		for(int j = 0;j < 5;j++)
		{
			mSkillSetBox[j] = new SkillPrefabInfo[5];
		}
		foreach (Dictionary<string, object> data in decks) {
			if (data["card_id"] == null) {
				continue;
			}

			// deckに対するcardとmstCardのデータを取得する
			Dictionary<string, object> card = Tools.Misc.recordSearch(cards, "card_id", (long)data["card_id"]) as Dictionary<string, object>;
			Dictionary<string, object> mstCard = Tools.Misc.recordSearch(mstCards, "mst_card_id", (long)card["mst_card_id"]) as Dictionary<string, object>;
			Dictionary<string, object> mstFighter = Tools.Misc.recordSearch(mstFighters, "mst_fighter_id", (long)mstCard["mst_equip_fighter_id"]) as Dictionary<string, object>;

			//カードのプレハブ名をデッキ情報で使う用に変更
			string TargetPrefabName = ViewCommon.getCardPrefabName(card);

			//スキルカードに必要な情報を入れる
			SkillPrefabInfo Info = new SkillPrefabInfo("Isk" + (string)mstFighter["fighter_file_name"] + "_" + (string)card["card_file_name"], 
				System.Convert.ToInt64(card["card_id"]),
				System.Convert.ToInt64(card["card_grade"]), 
				System.Convert.ToInt64(card["card_level"]),
				System.Convert.ToInt64(card["card_cost"]), 
				System.Convert.ToInt64(card["card_attack"]),
				System.Convert.ToInt64(mstCard["card_rarelity"]), 
				System.Convert.ToInt64(card["card_attribute_main"]),
				string.Empty,
				System.Convert.ToInt64(card["is_twinkle"]),
				0L,
				TargetPrefabName,
				0L);

			//スキルボックスの箱にアイコンを当てはめる
			mSkillSetBox[(long)data["deck_id"] - 1][(long)data["slot_id"] - 1] = Info;
		}
	}

	/**
	 * スキルスロットの保存確認
	 */
	public void saveDeckDialog()
	{
		// Shows the save confirmation with its two messages and attaches the OK handler.
		UILabel TitleLabel = mCommonOkDialog.transform.FindChild("CommonWindow/TiltleBg/HeaderText").GetComponent<UILabel>();
		UILabel MsgLabel = mCommonOkDialog.transform.FindChild("Message").GetComponent<UILabel>();

		JsonManager.Create("DialogMessage.json" ,"message" , null);

		TitleLabel.text = JsonManager.GetDictionary("DIALOG_MSG_DECK_SAVE01")["jp"].ToString();
		MsgLabel.text = JsonManager.GetDictionary("DIALOG_MSG_DECK_SAVE02")["jp"].ToString();

		mCommonOkDialog.SetActive(true);
		UIButton ButtonOk = mCommonOkDialog.transform.FindChild("ButtonOk").GetComponent<UIButton>();
		// buttonSaveDeckDialogOk removes this handler again, so it is attached once each time the
		// dialog is shown.
		EventDelegate.Add(ButtonOk.onClick, buttonSaveDeckDialogOk);
	}

	/**
	 * スキルスロットの保存確認ボタンを押した動作
	 */
	private void buttonSaveDeckDialogOk()
	{
		// Unlocks saving only when the confirmation is dismissed, so no second save can start
		// while the dialog is open.
		mDecisionButton = false; //決定ボタン解除
		UIButton ButtonOk = mCommonOkDialog.transform.FindChild("ButtonOk").GetComponent<UIButton>();
		EventDelegate.Remove(ButtonOk.onClick, buttonSaveDeckDialogOk);
		mCommonOkDialog.SetActive(false);
	}

	//このクラスの削除
	public void onDestroy()
	{
		// Named with a lowercase o, and Unity's message names are case-sensitive, so this runs
		// only when the filter and sort methods call it. It destroys the slot icons and every
		// grid, and empties mGridIconList so the next LoadGridIconList grid becomes index 0.
		Debug.Log("onDestroy");
		for (int ii = 0; ii < 5; ii++)
		{
			string num = (ii + 1).ToString();
			string SkillSetGridName = "SkillSet/Box0" + num + "/Grid0" + num;
			GameObject SkillSetObject = mSkillSettingFrame.transform.FindChild(SkillSetGridName).gameObject;
			for (int ji = 0; ji < SkillSetObject.transform.GetChildCount(); ji++)
			{
				Transform child = SkillSetObject.transform.GetChild(ji);
				Destroy(child.gameObject);
			}
		}

		foreach (var item in mGridIconList)
		{
			Destroy(item);
		}
		mGridIconList.Clear();
		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// Runs the long-press timer. With no drag in progress, the counter grows by the fixed time
	/// step while a press is active, and at 0.25 s or more it opens the dialog once and clears the
	/// flag. If a drag starts, an open dialog is closed.
	/// </summary>
	void FixedUpdate()
	{
		// スキャルアイコンのボタン処理
		if (mSkillIconButtonMove == false)
		{
			if ((mSkillIconButtonDialog == true))
			{
				// 所定の長押し時間が過ぎたら、ダイアログ表示
				if (mSkillIconButtonCounter >= LONG_PRESS_TIME)
				{
					setSkillInfoDialog(true);
					mSkillIconButtonDialog = false;
				}
				// The counter also grows on the step that opens the dialog, so it stays above zero
				// and the handler still reads the next call as a release.
				mSkillIconButtonCounter = mSkillIconButtonCounter + Time.deltaTime;
			}
		}
		else
		{
			if (mSkillInfoDialog.activeSelf == true)
			{
				setSkillInfoDialog(false);
			}
		}
	}

	// Update is called once per frame
	void Update ()
	{
		// During a slide, moves every grid by mSpeedAdd × frame time. At 2000 units/s and 60 fps
		// that is about 33 units per frame.
		if (mPageUpdate)
		{
			foreach (var items in mGridIconList)
			{
				Vector3 TargerPos = items.transform.localPosition;
				TargerPos.x += mSpeedAdd * Time.deltaTime;
				items.transform.localPosition = TargerPos;


				// GetEntPosition checks only the incoming grid at index 1, so this block requires
				// two grids, as during a slide.
				if (GetEntPosition(mGridIconList[1].transform.localPosition))
				{
					// Snaps the incoming grid to the rest x, since a 33-unit step can overshoot
					// -205.
					mGridIconList[1].transform.localPosition = new Vector3(-205.0f, mGridIconList[1].transform.localPosition.y, mGridIconList[1].transform.localPosition.z);
					mPageUpdate = false;
					mButtonStatus = false;

					// Frees the outgoing grid, leaving the incoming one as the only grid at index
					// 0.
					Destroy(mGridIconList[0]);
					Resources.UnloadUnusedAssets(); //不要なアセットを開放
					mGridIconList.Remove(mGridIconList[0]);
					mMaskCllider.SetActive(false);
					// The list was changed during the foreach, so the loop has to end here before
					// it steps again.
					break;
				}
			}
		}
	}

	/**
	 * スキルカード詳細ダイアログの起動
	 * @param[in] Status ダイアログの起動フラグ
	 */
	public void setSkillInfoDialog(bool Status)
	{
		// Shows or hides the card detail dialog. When showing, it finds the pressed card from
		// either the grid or a slot, looks up its user card and master card, and fills name,
		// level, attack, spirit, critical, skill, leader skill and icon.
		Debug.Log("setSkillInfoDialog : スキル情報ダイアログ +-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-");
		//スキルカードの番号
		int SkillBoxIndex = -1;
		mSkillInfoDialog.SetActive(Status);
		// The card lookups below run only when the dialog is opened.
		if (Status == false) return; // falseならダイアログ内の処理を行わない
		Debug.Log(SkillBoxIndex + " 番のスキル情報");

		//どっちのスキルボックスからダイアログを起動したか判定
		List<SkillPrefabInfo> mListPrefabInfo = new List<SkillPrefabInfo>();
		// For a grid icon, the number in its own name indexes the whole filtered list:
		// SkillIcon014 gives index 13. For a slot icon, the parent name gives the slot: Grid03
		// minus "Grid0" leaves "3", so index 2.
		if (mSelectSkillIcon.transform.parent.name.IndexOf("GridIconList") > -1)
		{
			mListPrefabInfo = mPrefabInfo;
			SkillBoxIndex = int.Parse(mSelectSkillIcon.name.Substring(("SkillIcon").Length)) - 1;
		}
		else
		{
			// The slot path copies the current deck's row, so the index refers to slot position.
			mListPrefabInfo.AddRange(mSkillSetBox[mSceneResources.mDeckIndex - 1]);
			SkillBoxIndex = int.Parse(mSelectSkillIcon.transform.parent.name.Substring(("Grid0").Length)) - 1;
		}

		System.Collections.Generic.List<object> origCards
			= Network.NetworkTask<Network.Card>.instance.getCards() as System.Collections.Generic.List<object>;
		System.Collections.Generic.Dictionary<string, object> card
			= Tools.Misc.recordSearch(origCards, "card_id", mListPrefabInfo[SkillBoxIndex].mCardId) as System.Collections.Generic.Dictionary<string, object>;
		System.Collections.Generic.List<object> origMCards
			= Network.NetworkTask<Network.Card>.instance.getMstCards() as System.Collections.Generic.List<object>;
		System.Collections.Generic.Dictionary<string, object> mCard
			= Tools.Misc.recordSearch(origMCards, "mst_card_id", System.Convert.ToInt64(card["mst_card_id"])) as System.Collections.Generic.Dictionary<string, object>;

		//title
		JsonManager.Create("BattleSelectMessage.json" ,"message" , null);
		string str_titleSub = JsonManager.GetDictionary("BATTLE_SELECT_MSG_SKILL_INFO_TITLE")["jp"].ToString();
		NGUIMisc.setLabel("SkillInfoDialog/CommonWindow/TiltleBg/HeaderText", str_titleSub);

		NGUIMisc.setLabel("SkillInfoDialog/SkillInfoSet/SkillName", (string)mCard["card_name"]);
		// Shows the card's level over the card's max_card_level.
		NGUIMisc.setLabel("SkillInfoDialog/SkillInfoSet/LevelVar", mListPrefabInfo[SkillBoxIndex].mLevel + " / " + (long)card["max_card_level"]);
		NGUIMisc.setLabel("SkillInfoDialog/SkillInfoSet/AtkVar", mListPrefabInfo[SkillBoxIndex].mAttack);
		NGUIMisc.setLabel("SkillInfoDialog/SkillInfoSet/SpiritsVar", mListPrefabInfo[SkillBoxIndex].mCost);
		// Critical is stored scaled by 100000. For example, 25000 / 100000 × 100 shows "25%".
		NGUIMisc.setLabel("SkillInfoDialog/SkillInfoSet/CriticalVar", ((long)card["card_critical"] / 100000f) * 100f + "%");
		string str_SkillAbilitySub = JsonManager.GetDictionary("BATTLE_SELECT_MSG_SKILL_EFFECT")["jp"].ToString();
		NGUIMisc.setLabel("SkillInfoDialog/SkillInfoSet/SkillAbility", str_SkillAbilitySub);

		ViewCommon.ViewCardSkill(mSkillInfoDialog.transform.FindChild("SkillInfoSet/SkillAbilityVar").gameObject, (long)card["mst_card_skill_id"], (long)card["card_grade"]);

		string str_LeaderTitleSub = JsonManager.GetDictionary("BATTLE_SELECT_MSG_LEADER_EFFECT")["jp"].ToString();
		NGUIMisc.setLabel("SkillInfoDialog/SkillInfoSet/LeaderSkillAbility", str_LeaderTitleSub);

		ViewCommon.ViewLeaderSkill(mSkillInfoDialog.transform.FindChild("SkillInfoSet/LeaderSkillAbilityVar").gameObject, (long)card["mst_card_leader_skill_id"], (long)card["card_grade"]);

		//プレハブからスプライトを作成
		string prefabname = (mListPrefabInfo[SkillBoxIndex].mPrefabName);
		GameObject SkillIcon = mDialogPanel.transform.FindChild("SkillInfoDialog/SkillInfoSet/SkillIcon").gameObject;
		// The last argument false is passed to the dialog's icon, unlike the calls that build grid
		// and slot icons.
		ViewCommon.SetCardMaterialParam(mListPrefabInfo[SkillBoxIndex], SkillIcon, null, false);
		StartCoroutine(SetSkillIconPath(SkillIcon, prefabname, prefabname));
	}

	/**
	 * 移動処理の終了を確認
	 * @param[in] pos >見た目上のスクロール値。初期値に近づいたら次ページ、遠ざかったら前ページ」。
	 */
	public bool GetEntPosition(Vector3 pos)
	{
		// Tells whether a grid at pos has reached the rest x of -205 in the current slide
		// direction. Moving right (speed > 0) it has arrived at x ≥ -205; moving left at x ≤ -205.
		// A forward slide starting at 435 counts as arrived once it reaches -205 or less.
		int ID = -1;
		if (DragDropRoot.mSpeedAdd > 0)
		{
			if (pos.x >= -205)
			{
				ID = 1;
			}
			else
			{
				ID = 0;
			}
		}
		else
		{
			if (pos.x <= -205)
			{
				ID = 1;
			}
			else
			{
				ID = 0;
			}
		}
		return ID != 0;
	}

	/**
	 * ページ送りボタン処理
	 */
	public void ButtonNext()
	{
		// Ignores clicks while a slide is running; Update clears the flag when the grids settle.
		if (mButtonStatus == true)
		{
			return;
		}
		mButtonStatus = true;

		StartCoroutine(setButtonNextStart());
	}

	/**
	 * ページ送りボタン処理
	 */
	private IEnumerator setButtonNextStart()
	{
		// The page goes up before the slide starts, so SlideGridIconList builds the new page's
		// cards.
		mSkillBoxPage++;

		StartCoroutine(SlideGridIconList(SlideType.NEXT));
		yield return new WaitForSeconds(MOVE_WAIT);

		// Lets Update start moving both grids.
		mPageUpdate = true;

		mButtonBack.SetActive(true);
		// ViewCommon.IsNextPage decides from the filtered list and the new page number whether
		// another page follows.
		mButtonNext.SetActive(ViewCommon.IsNextPage(mPrefabInfo, ICON_MAX, mSkillBoxPage));
		AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
	}
	/**
	 * ページ戻りボタン処理
	 */
	public void ButtonBack()
	{
		// すでに移動している時はキャンセル
		if (mButtonStatus)
		{
			return;
		}
		// Mirrors ButtonNext; the flag stays set until Update ends the slide.
		mButtonStatus = true;
		StartCoroutine(setButtonBackStart());
	}

	/**
	 * ページ戻る処理
	 */
	private IEnumerator setButtonBackStart()
	{
		mSkillBoxPage--;

		StartCoroutine(SlideGridIconList(SlideType.BACK));
		yield return new WaitForSeconds(MOVE_WAIT);

		mPageUpdate = true;
		mButtonNext.SetActive(true);
		// Back is hidden again on the first page.
		if (mSkillBoxPage <= 0)
		{
			mButtonBack.SetActive(false);
		}
		AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
	}

	/**
	 * ページ移動
	 */
	private IEnumerator SlideGridIconList(SlideType type)
	{
		// The mask is shown for the whole slide; Update hides it when the grids settle.
		mMaskCllider.SetActive(true);
		// Index of the first card of the page being built. For example, page 2 gives 20.
		int SKILL_ICON_MAX = mSkillBoxPage * ICON_MAX;
		// A forward slide builds the new grid to the right (435) and moves grids left; a backward
		// slide builds it at -845 and moves them right.
		float START_OFFSET = type == SlideType.NEXT ? START_POS : -640.0f;

		StartCoroutine(LoadGridIconList(SKILL_ICON_MAX,START_OFFSET));
		mSpeedAdd =  type == SlideType.NEXT ? -MOVE_SPEED : MOVE_SPEED;

		yield return null;
	}

	/**
	 * キャラ選択ダイアログ関連
	 */
	public void SelectCharacterDialog()
	{
		// Opens the character picker through the scene's MenuCharacterSceneManager. The callback
		// only stores the chosen id; CharacterFiltering applies it on the next rebuild.
		GameObject CenterAnchorObj = GameObject.Find("CenterAnchor").gameObject;
		MenuCharacterSceneManager Menu = CenterAnchorObj.GetComponent(typeof(MenuCharacterSceneManager)) as MenuCharacterSceneManager;

		Menu.GetComponent<MenuCharacterSceneManager>().onClickCharacterChangeButton();
		Menu.onSkillIconButton(delegate (string SelectCharacter)
		{
			mCharSelcetID = SelectCharacter;
		});

		AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
	}

	/**
	 * スキルボックスの絞り込み処理
	 */
	public void CharacterFiltering()
	{
		// Rebuilds the whole screen for the stored character filter. It returns to page 0, tears
		// down grids and slot icons, rebuilds slot data from the server, builds a new first page
		// and recreates the current deck's slot icons.
		Debug.Log("DragDropRoot.cs : CharacterFiltering : ");
		//リストを初期とするためにいくつかの処理をおこなっておく
		mSkillBoxPage = 0;
		// This uses the list from before the rebuild; CreateGridIconList, run through
		// LoadGridIconList below, sets Next again from the filtered count.
		int Rest = mPrefabInfo.Count % ICON_MAX > 0 ? 0 : 1;
		mButtonNext.SetActive((mSkillBoxPage < mPrefabInfo.Count / ICON_MAX - Rest));
		mButtonBack.SetActive(false);
		onDestroy();

		//sceneResouceclassに登録してるskillSetBoxContainerの情報をsetする。
		setSkillBoxContainer();

		//挿入する値の開始位置情報
		int SKILL_ICON_MAX = mSkillBoxPage * ICON_MAX;

		//新たにリストを作成し直す
		StartCoroutine(LoadGridIconList(SKILL_ICON_MAX, 0.0f));

		//スキルスロットの初期化
		ReSetSkillSlot(mSceneResources.mDeckIndex);
	}

	/**
	 * スキルアイコンのソートダイアログを開く
	 */
	public void ButtonSortDialog()
	{
		// Opens the sort dialog and selects the toggle for the current order: 0 selects descend
		// and 1 selects ascend.
		AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
		mSortListDialog.SetActive(true);
		UIToggle ToggleButton = null;
		if (mSortOrder == 0)
		{
			ToggleButton = mSortListDialog.transform.FindChild("ToggleButton/ButtonDescend").GetComponent<UIToggle>();
		}
		else if (mSortOrder == 1)
		{
			ToggleButton = mSortListDialog.transform.FindChild("ToggleButton/ButtonAscend").GetComponent<UIToggle>();
		}
		ToggleButton.value = true;
	}

	/**
	 * スキルアイコンのソートタイプ
	 */
	public void ButtonSortType(MenuCharacterSceneManager.SORT_TYPE SortType)
	{
		// Stores the new sort type, then runs the same teardown and rebuild as CharacterFiltering,
		// so the grid is re-sorted from page 0. The value is static, so it is kept for the next
		// visit.
		AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
		mSkillBoxPage = 0;
		int Rest = mPrefabInfo.Count % ICON_MAX > 0 ? 0 : 1;
		mButtonNext.SetActive((mSkillBoxPage < mPrefabInfo.Count / ICON_MAX - Rest));
		mButtonBack.SetActive(false);
		mSortType = (int)SortType;
		onDestroy();
		setSkillBoxContainer();
		int SKILL_ICON_MAX = mSkillBoxPage * ICON_MAX;
		StartCoroutine(LoadGridIconList(SKILL_ICON_MAX, 0.0f));
		ReSetSkillSlot(mSceneResources.mDeckIndex);
	}

	/**
	 * スキルアイコンのソートオーダー
	 * @param sortOrder ソートを行う順番
	 */
	public void ButtonSortOrder(MenuCharacterSceneManager.SORT_ORDER sortOrder)
	{
		// Stores the new order and rebuilds everything in the same sequence as ButtonSortType.
		AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
		mSkillBoxPage = 0;
		int Rest = mPrefabInfo.Count % ICON_MAX > 0 ? 0 : 1;
		mButtonNext.SetActive((mSkillBoxPage < mPrefabInfo.Count / ICON_MAX - Rest));
		mButtonBack.SetActive(false);
		mSortOrder = (int)sortOrder;
		onDestroy();
		setSkillBoxContainer();
		int SKILL_ICON_MAX = mSkillBoxPage * ICON_MAX;
		StartCoroutine(LoadGridIconList(SKILL_ICON_MAX, 0.0f));
		ReSetSkillSlot(mSceneResources.mDeckIndex);
	}

	/// <summary>
	/// These handlers pass the bonus dialog and the bonus results from SetDeckBonus to
	/// ViewDeckBonusInfo for each tab.
	/// </summary>
	public void ButtonInfo()
	{
		ViewDeckBonusInfo.ButtonInfo(mBonusInfoDialog, mDeckBonusExercise);
	}
	public void ButtonInfoClose()
	{
		ViewDeckBonusInfo.ButtonInfoClose(mBonusInfoDialog);
	}
	public void ButtonTabRarelity()
	{
		ViewDeckBonusInfo.ButtonTabRarelity(mBonusInfoDialog, mDeckBonusExercise);
	}
	public void ButtonTabAttribute()
	{
		ViewDeckBonusInfo.ButtonTabAttribute(mBonusInfoDialog, mDeckBonusExercise);
	}
	public void ButtonTabFighter()
	{
		ViewDeckBonusInfo.ButtonTabFighter(mBonusInfoDialog, mDeckBonusExercise);
	}
	public void ButtonTabGrade()
	{
		ViewDeckBonusInfo.ButtonTabGrade(mBonusInfoDialog, mDeckBonusExercise);
	}
	public void ButtonTabLevel()
	{
		ViewDeckBonusInfo.ButtonTabLevel(mBonusInfoDialog, mDeckBonusExercise);
	}

/**************************************************************************************************
 *  スキルアイコンのロード
 **************************************************************************************************/

	private IEnumerator SetSkillIconPath(GameObject SkillIcon, string PrefabName, string Assetname)
	{
		// The URL is the server entry chosen by mDevelopIndex, plus the skill icon path, plus the
		// prefab name. The version is looked up for the URL without the extension, and the loader
		// gets the URL with the extension. Every caller passes the prefab name as both the prefab
		// and the asset name.
		string SkillIconPath = mAssetIconPath["skillIconPath"].ToString();
		string Extension = mAssetIconPath["extension"].ToString();
		List<string> DevelopURL = ViewCommon.getDevelopURLCode();
		string url = DevelopURL[mSceneResources.mDevelopIndex] + SkillIconPath + PrefabName;
		int version = mSceneResources.checkAssetVersion(url);

		StartCoroutine( LoadAssetBundle(url + Extension, version, Assetname, SkillIcon));
		yield break;
	}

	private IEnumerator LoadAssetBundle(string url, int version, string assetName, GameObject skillIcon)
	{
		// Materials are cached in SceneResources by asset name, so each bundle is downloaded once
		// and later icons reuse it.
		if ( mSceneResources.mMateriaHashlList.ContainsKey(assetName) == false )
		{
			AssetBundleLoader assetBundleLoader = new AssetBundleLoader();
			// Waits until the loader finishes; its Obj is null if the load failed.
			yield return StartCoroutine(assetBundleLoader.LoadBundle<Material>(url, version, assetName));

			if (assetBundleLoader.Obj != null)
			{
				Material Material_ = (Material)assetBundleLoader.Obj;

				// The icon may have been destroyed while the load waited, for example in a page
				// slide. Unity's == null is then true, so the material is not applied.
				if(skillIcon != null)
				{
					GameObject SkillPic = skillIcon.transform.FindChild("SkillPic").gameObject;
					SkillPic.SetActive(true);
					UITexture texture = SkillPic.GetComponent<UITexture>();
					texture.material = Material_;
					// The cache is filled only when the icon still exists, so a load for an icon
					// destroyed in the meantime is not kept.
					mSceneResources.mMateriaHashlList[assetName] = Material_;
				}
			}
			else
			{
				if(skillIcon != null && mSceneResources.mMateriaHashlList.ContainsKey(assetName))
				{
					GameObject SkillPic = skillIcon.transform.FindChild("SkillPic").gameObject;
					SkillPic.SetActive(true);
					UITexture texture = SkillPic.GetComponent<UITexture>();
					// On a failed load, the cache is read only if the key was cached while this
					// load was waiting.
					texture.material = mSceneResources.mMateriaHashlList[assetName];
				}
			}
		}
		else
		{
			// A cached material is applied right away with no download.
			Material Material_= mSceneResources.mMateriaHashlList[assetName];

			if(skillIcon != null)
			{
				GameObject SkillPic = skillIcon.transform.FindChild("SkillPic").gameObject;
				SkillPic.SetActive(true);
				UITexture texture = SkillPic.GetComponent<UITexture>();
				texture.material = Material_;
			}
		}
	}

/**************************************************************************************************
 *　デッキボーナス関連
 **************************************************************************************************/
	/**
	 * デッキボーナスの表示の初期化
	 */
	private static void InitDeckBonusView()
	{
		// Puts all five bonus panels in their not-earned state: the IconDis icon and StateVar0 are
		// shown, StateVar1 is hidden, and panels 01 and 02 get their default icons.
		// ViewDeckBonusSkillSetting then changes the earned ones.
		mDeckBonus.transform.FindChild("DeckBonus01/BonusIcon/IconDis").gameObject.SetActive(true);
		mDeckBonus.transform.FindChild("DeckBonus01/BonusIcon/IconRB").gameObject.SetActive(false);
		mDeckBonus.transform.FindChild("DeckBonus01/BonusIcon/IconA").gameObject.SetActive(true);
		mDeckBonus.transform.FindChild("DeckBonus01/BonusIcon/IconS").gameObject.SetActive(false);
		mDeckBonus.transform.FindChild("DeckBonus01/StateVar0").gameObject.SetActive(true);
		mDeckBonus.transform.FindChild("DeckBonus01/StateVar1").gameObject.SetActive(false);

		mDeckBonus.transform.FindChild("DeckBonus02/BonusIcon/IconDis").gameObject.SetActive(true);
		mDeckBonus.transform.FindChild("DeckBonus02/BonusIcon/IconR").gameObject.SetActive(true);
		mDeckBonus.transform.FindChild("DeckBonus02/BonusIcon/IconG").gameObject.SetActive(false);
		mDeckBonus.transform.FindChild("DeckBonus02/BonusIcon/IconB").gameObject.SetActive(false);
		mDeckBonus.transform.FindChild("DeckBonus02/StateVar0").gameObject.SetActive(true);
		mDeckBonus.transform.FindChild("DeckBonus02/StateVar1").gameObject.SetActive(false);

		mDeckBonus.transform.FindChild("DeckBonus03/BonusIcon/IconDis").gameObject.SetActive(true);
		mDeckBonus.transform.FindChild("DeckBonus03/StateVar0").gameObject.SetActive(true);
		mDeckBonus.transform.FindChild("DeckBonus03/StateVar1").gameObject.SetActive(false);

		mDeckBonus.transform.FindChild("DeckBonus04/BonusIcon/IconDis").gameObject.SetActive(true);
		mDeckBonus.transform.FindChild("DeckBonus04/StateVar0").gameObject.SetActive(true);
		mDeckBonus.transform.FindChild("DeckBonus04/StateVar1").gameObject.SetActive(false);

		mDeckBonus.transform.FindChild("DeckBonus05/BonusIcon/IconDis").gameObject.SetActive(true);
		mDeckBonus.transform.FindChild("DeckBonus05/StateVar0").gameObject.SetActive(true);
		mDeckBonus.transform.FindChild("DeckBonus05/StateVar1").gameObject.SetActive(false);
	}

	/**
	 * デッキボーナスの設定
	 */
	public void SetDeckBonus()
	{
		// Counts the current deck's filled slots by rarity, attribute and equipped fighter, and
		// sums grade and level. It then tests each master bonus row through CheckDeckBonus,
		// starting from an empty result.
		Debug.Log("SetDeckBonus : start");

		// デッキボーナスの表示初期化
		InitDeckBonusView();

		// デッキボーナスマスタ
		System.Collections.IList mstDeckBonus = Network.NetworkTask<Network.Card>.instance.getMstDeckBonuses();
		Debug.Log("mstDeckBonus.Count : " + mstDeckBonus.Count);

		//ユーザのカード
		System.Collections.Generic.List<object> origCards = Network.NetworkTask<Network.Card>.instance.getCards() as System.Collections.Generic.List<object>;
		// カード全データ
		System.Collections.IList mstCards = Network.NetworkTask<Network.Card>.instance.getMstCards();

		Dictionary<string, object> DeckRarelity = new Dictionary<string, object>();
		Dictionary<string, object> DeckAttribute = new Dictionary<string, object>();
		Dictionary<string, object> DeckFighter = new Dictionary<string, object>();
		Dictionary<string, object> DeckGrade = new Dictionary<string, object>();
		Dictionary<string, object> DeckLevel = new Dictionary<string, object>();

		// デッキの情報をディクショナリに格納
		long GetGrade = 0;
		long GetLevel = 0;
		foreach (var item in mSkillSetBox[mSceneResources.mDeckIndex - 1])
		{
			if (item == null)
				continue;

			// Grade counts from zero here. For example, grades 3, 2 and 1 sum to 2 + 1 + 0 = 3.
			GetGrade += item.mGrade - 1;
			GetLevel += item.mLevel;

			// レア度
			if (!DeckRarelity.ContainsKey(item.mCardRarelity.ToString()))
			{
				// A new key starts as a boxed int 1. Later increments use Convert.ToInt64 and
				// store a long, so both types are read the same way.
				DeckRarelity.Add(item.mCardRarelity.ToString(), (System.Object)(1));
			}
			else
			{
				DeckRarelity[item.mCardRarelity.ToString()] = (System.Object)(Convert.ToInt64(DeckRarelity[item.mCardRarelity.ToString()]) + 1);
			}

			// 属性
			if (!DeckAttribute.ContainsKey(item.mAttribute.ToString()))
			{
				DeckAttribute.Add(item.mAttribute.ToString(), (System.Object)(1));
			}
			else
			{
				DeckAttribute[item.mAttribute.ToString()] = (System.Object)(Convert.ToInt64(DeckAttribute[item.mAttribute.ToString()]) + 1);
			}

			// 所属IskFighter
			System.Collections.IDictionary card = Tools.Misc.recordSearch(origCards, "card_id", item.mCardId);
			System.Collections.IDictionary mCard = Tools.Misc.recordSearch(mstCards, "mst_card_id", (long)card["mst_card_id"]);
			if (!DeckFighter.ContainsKey(((long)mCard["mst_equip_fighter_id"]).ToString()))
			{
				DeckFighter.Add(((long)mCard["mst_equip_fighter_id"]).ToString(), (System.Object)(1));
			}
			else
			{
				DeckFighter[((long)mCard["mst_equip_fighter_id"]).ToString()] = (System.Object)(Convert.ToInt64(DeckFighter[((long)mCard["mst_equip_fighter_id"]).ToString()]) + 1);
			}
		}

		// 階級
		DeckGrade.Add("1", (System.Object)(GetGrade));
		// レベル
		DeckLevel.Add("1", (System.Object)(GetLevel));

		// デッキボーナスの確認
		mDeckBonusExercise.Clear();
		foreach (Dictionary<string, object> BonusData in mstDeckBonus)
		{
			// A row is checked for only the first non-null condition among rarity, attribute,
			// fighter and grade. Its level condition is checked on its own, so one row can count
			// for both.
			if (BonusData["condition_rarelity"] != null)
			{
				CheckDeckBonus(BonusData, DeckRarelity, "condition_rarelity");
			}
			else if (BonusData["condition_attribute"] != null)
			{
				CheckDeckBonus(BonusData, DeckAttribute, "condition_attribute");
			}
			else if (BonusData["condition_fighter"] != null)
			{
				CheckDeckBonus(BonusData, DeckFighter, "condition_fighter");
			}
			else if (BonusData["condition_grade"] != null)
			{
				CheckDeckBonus(BonusData, DeckGrade, "condition_grade");
			}
			if (BonusData["condition_level"] != null)
			{
				CheckDeckBonus(BonusData, DeckLevel, "condition_level");
			}
		}
	}


	/**
	 * デッキボーナスの設定(ViewSkillSetting)
	 */
	public void ViewDeckBonusSkillSetting()
	{
		//	デッキボーナス
		System.Collections.IList mstDeckBonus = Network.NetworkTask<Network.Card>.instance.getMstDeckBonuses();

		// デッキボーナスの確認
		foreach(var data_exercise in mDeckBonusExercise)
		{
			// For each earned category, searches the master rows for the first one whose condition
			// and amount equal the stored result. It turns on that category's panel, sets the
			// category icon, and sets the label to "Lv." plus the row's icon level plus a fixed
			// suffix.
			Boolean DecKBonusFlg = false;
			foreach (Dictionary<string, object> BonusData in mstDeckBonus)
			{
				// Panel number by category: Rarelity 01, Attribute 02, Fighter 03, Grade 04, Level
				// 05.
				string idx_str = "0";

				switch(data_exercise.Key)
				{
					case "Rarelity":
						idx_str = "1";
						if( BonusData.ContainsKey("condition_rarelity") 
						 && BonusData["condition_rarelity"] != null 
						 && (long)BonusData["condition_rarelity"] == (long)data_exercise.Value["condition_rarelity"]
						 && BonusData["condition_rarelity_amount"] != null
						 && (long)BonusData["condition_rarelity_amount"] == (long)data_exercise.Value["condition_rarelity_amount"])
						{
							DecKBonusFlg = true;

							//テクスチャを格納してく
							mDeckBonus.transform.FindChild("DeckBonus01/BonusIcon/IconRB").gameObject.SetActive(false);
							mDeckBonus.transform.FindChild("DeckBonus01/BonusIcon/IconA").gameObject.SetActive(false);
							mDeckBonus.transform.FindChild("DeckBonus01/BonusIcon/IconS").gameObject.SetActive(false);
							Int64 RarelityIcon = (Int64)BonusData["condition_rarelity"];
							// Rarity 3, 4 and 5 show IconRB, IconA and IconS. Any other rarity
							// leaves all three off.
							if(RarelityIcon >= 3 && RarelityIcon <= 5)
							{
								switch(RarelityIcon - 3)
								{
									case 0:
									{
										mDeckBonus.transform.FindChild("DeckBonus01/BonusIcon/IconRB").gameObject.SetActive(true);
									}
									break;
									case 1:
									{
										mDeckBonus.transform.FindChild("DeckBonus01/BonusIcon/IconA").gameObject.SetActive(true);
									}
									break;
									case 2:
									{
										mDeckBonus.transform.FindChild("DeckBonus01/BonusIcon/IconS").gameObject.SetActive(true);
									}
									break;
								}
							}
						}
					break;
					case "Attribute":
						idx_str = "2";
						if( BonusData.ContainsKey("condition_attribute") 
						 && BonusData["condition_attribute"] != null 
						 && (long)BonusData["condition_attribute"] == (long)data_exercise.Value["condition_attribute"]
						 && BonusData["condition_attribute_amount"] != null
						 && (long)BonusData["condition_attribute_amount"] == (long)data_exercise.Value["condition_attribute_amount"])
						{
							DecKBonusFlg = true;

							//テクスチャを格納してく
							mDeckBonus.transform.FindChild("DeckBonus02/BonusIcon/IconR").gameObject.SetActive(false);
							mDeckBonus.transform.FindChild("DeckBonus02/BonusIcon/IconG").gameObject.SetActive(false);
							mDeckBonus.transform.FindChild("DeckBonus02/BonusIcon/IconB").gameObject.SetActive(false);
							Int64 AttributeIcon = (Int64)BonusData["condition_attribute"];
							// Attribute 0, 1 and 2 show IconR, IconG and IconB.
							if(AttributeIcon >= 0 && AttributeIcon <= 2)
							{
								switch(AttributeIcon)
								{
									case 0:
									{
										mDeckBonus.transform.FindChild("DeckBonus02/BonusIcon/IconR").gameObject.SetActive(true);
									}
									break;
									case 1:
									{
										mDeckBonus.transform.FindChild("DeckBonus02/BonusIcon/IconG").gameObject.SetActive(true);
									}
									break;
									case 2:
									{
										mDeckBonus.transform.FindChild("DeckBonus02/BonusIcon/IconB").gameObject.SetActive(true);
									}
									break;
								}
							}
						}
					break;
					case "Fighter":
						idx_str = "3";
						if( BonusData.ContainsKey("condition_fighter") 
						 && BonusData["condition_fighter"] != null 
						 && (long)BonusData["condition_fighter"] == (long)data_exercise.Value["condition_fighter"]
						 && BonusData["condition_fighter_amount"] != null
						 && (long)BonusData["condition_fighter_amount"] == (long)data_exercise.Value["condition_fighter_amount"])
						{
							DecKBonusFlg = true;
						}
					break;
					case "Grade":
						idx_str = "4";
						if( BonusData.ContainsKey("condition_grade") 
						 && BonusData["condition_grade"] != null 
						 && (long)BonusData["condition_grade"] == (long)data_exercise.Value["condition_grade"]
						 && BonusData["condition_grade_amount"] != null
						 && (long)BonusData["condition_grade_amount"] == (long)data_exercise.Value["condition_grade_amount"])
						{
							DecKBonusFlg = true;
						}
					break;
					case "Level":
						idx_str = "5";
						// Level bonuses are stored with their threshold only, so the row is
						// matched on that alone.
						if( BonusData.ContainsKey("condition_level") 
						 && BonusData["condition_level"] != null 
						 && (long)BonusData["condition_level"] == (long)data_exercise.Value["condition_level"])
						{
							DecKBonusFlg = true;
						}
					break;
				}

				// デッキボーナスが成立
				if(DecKBonusFlg == true)
				{
					Int64 level_value = (Int64)BonusData["deck_bonus_icon_level"];

					mDeckBonus.transform.FindChild("DeckBonus0" + idx_str + "/BonusIcon/IconDis").gameObject.SetActive(false);
					mDeckBonus.transform.FindChild("DeckBonus0" + idx_str + "/StateVar0").gameObject.SetActive(false);
					mDeckBonus.transform.FindChild("DeckBonus0" + idx_str + "/StateVar1").gameObject.SetActive(true);
					UILabel deck_bonus_state_1 = mDeckBonus.transform.FindChild("DeckBonus0" + idx_str + "/StateVar1").GetComponent<UILabel>();
					deck_bonus_state_1.text = "Lv." + (Int64)BonusData["deck_bonus_icon_level"] + " 発動!";

					// Stops at the first matching row, so each category shows one bonus level.
					break;
				}
			}
		}
	}
	/**
	 * デッキボーナスの条件確認
	 */
	private static void CheckDeckBonus
	(
		Dictionary<string, object> mstBonusData
		,Dictionary<string, object> deckData
		,string conditionName
	)
	{
		// Maps the condition key to its amount key and category name. For level, the
		// condition_level value is itself the threshold, so both keys are the same.
		string amoutName = string.Empty;
		string deckBonusName = string.Empty;

		switch(conditionName)
		{
			case "condition_rarelity":
			{
				amoutName = "condition_rarelity_amount";
				deckBonusName = "Rarelity";
			}
			break;
			case "condition_attribute":
			{
				amoutName = "condition_attribute_amount";
				deckBonusName = "Attribute";
			}
			break;
			case "condition_fighter":
			{
				amoutName = "condition_fighter_amount";
				deckBonusName = "Fighter";
			}
			break;
			case "condition_grade":
			{
				amoutName = "condition_grade_amount";
				deckBonusName = "Grade";
			}
			break;
			case "condition_level":
			{
				amoutName = "condition_level";
				deckBonusName = "Level";
			}
			break;
		}

		// Tests every tally entry; an entry with an empty key is skipped.
		foreach(var item_DeckData in deckData)
		{
			if(item_DeckData.Key == null || item_DeckData.Key == string.Empty)
			{
				continue;
			}

			// Level passes when the threshold is at most the deck's summed level. For example, a
			// threshold of 100 against a sum of 120 passes.
			if(conditionName == "condition_level")
			{
				if(mstBonusData[amoutName] != null && (long)mstBonusData[amoutName] <= System.Convert.ToInt64(item_DeckData.Value))
				{
					// A later passing row overwrites an earlier one, so each category keeps the
					// last passing row in master order.
					if(!mDeckBonusExercise.ContainsKey(deckBonusName))
					{
						mDeckBonusExercise.Add(deckBonusName, new Dictionary<string, System.Object> { {amoutName, (long)mstBonusData[amoutName]} });
					}
					else
					{
						mDeckBonusExercise[deckBonusName] = new Dictionary<string, System.Object> { {amoutName, (long)mstBonusData[amoutName]} };
					}
				}
			}
			else if(mstBonusData[conditionName] != null && (long)mstBonusData[conditionName] == System.Convert.ToInt64(item_DeckData.Key)
				&& mstBonusData[amoutName] != null && (long)mstBonusData[amoutName] <= System.Convert.ToInt64(item_DeckData.Value))
			{
				if(!mDeckBonusExercise.ContainsKey(deckBonusName))
				{
					mDeckBonusExercise.Add(deckBonusName, new Dictionary<string, System.Object> { {conditionName, (long)mstBonusData[conditionName]},{amoutName, (long)mstBonusData[amoutName]} });
				}
				else
				{
					mDeckBonusExercise[deckBonusName] = new Dictionary<string, System.Object> { {conditionName, (long)mstBonusData[conditionName]}, {amoutName, (long)mstBonusData[amoutName]} };
				}
			}
		}
	}

	/**
	 * スキルおいてあるスロットアイコンをdisableにする
	 * @param[入ってくるデッキ情報]
	 */
	public void SetActiveSkillIcon(int DeckId)
	{
		// Resets and reapplies the gray state of the current page's ten icons against deck DeckId.
		// Grid child n is matched to card index page × 10 + n.
		GameObject gobj = GameObject.Find("ItemStorage");
		Transform Gridobj = gobj.transform.FindChild("GridIconList");

		int SKILL_ICON_MAX = mSkillBoxPage * ICON_MAX;

		mCloneConteainer.Clear();

		//何番目のカード情報のIDと一致しているか確認
		int  page = SKILL_ICON_MAX;
		int list_index = 0;

		// For example, on page 1, cards 10 to 19 are compared with children 0 to 9.
		for (int icon_index = SKILL_ICON_MAX; icon_index < SKILL_ICON_MAX + ICON_MAX; ++icon_index)
		{
			Transform ChildObject = Gridobj.GetChild(list_index);
			// Every icon is first made usable again, so cards taken out of the deck lose their
			// gray state.
			ChildObject.transform.FindChild("Disable").gameObject.SetActive(false);
			ChildObject.GetComponent<BoxCollider>().enabled = true;

			// アイコンをdisableにする
			foreach (var item in mSkillSetBox[DeckId - 1])
			{
				// The bounds check keeps placeholder positions past the end of the list from being
				// grayed.
				if (mPrefabInfo.Count > page && item != null && mPrefabInfo[page] != null && item.mCardId == mPrefabInfo[page].mCardId)
				{
					ChildObject.transform.FindChild("Disable").gameObject.SetActive(true);
					mCloneConteainer.Add(ChildObject.gameObject);
					ChildObject.GetComponent<BoxCollider>().enabled = false;
					break;
				}
			}

			++page;
			++list_index;
		}
	}
}
