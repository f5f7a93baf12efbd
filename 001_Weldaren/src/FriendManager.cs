/*
 * Runs a paged friends screen with four toggle tabs: accepted friends, incoming requests, pending
 * entries and a search by public ID. Selecting a list tab records the tab in SetTabName, picks the
 * page in SetCurrentPage and asks NetSequence.friendList for that page; on success SetUserListView
 * rebuilds mUserInfo in BeforeSort, optionally sorts it and builds up to ten plates with
 * CreatePrefab. Each plate's data is registered in userDataAll under the plate's name. Later taps
 * look that record up through UIButton.current in AddSelectUserData and copy it into
 * selectUserData, which the dialog OK handlers send to the server. Static flags (mPushButton,
 * mPushBackButton, mButtonProvision) gate repeated input, and FriendSceneData carries the tab and
 * page across scene changes.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Network;
using Tools;
using System.Linq;

/// <summary>
/// Unity calls Start once, to build references and restore the tab state, and Update every frame,
/// to refresh the ticker and poll the hardware back keys. Everything else runs from NGUI button and
/// toggle callbacks, or from coroutines that those callbacks start.
/// </summary>
public class FriendManager : MonoBehaviour
{
    /// <summary>
    /// ローディングダイアログ表示時間
    /// </summary>
    private const double LOADING_DIALOG_TIME = 0.5;

    /// <summary>
    /// ボタン制御時間
    /// </summary>
    private const float PROVISION_WAIT = 0.5f;

    /// <summary>
    /// センターアンカー
    /// </summary>
    GameObject mCenterAnchorFrame;

    /// <summary>
    /// ボトムアンカー
    /// </summary>
    GameObject mBottomAnchorFrame;

    /// <summary>
    /// ティッカー表示エリア
    /// </summary>
    GameObject mTickerFrame;

    /// <summary>
    /// ティッカーに表示する文言
    /// </summary>
    string mTickerText = string.Empty;

    /// <summary>
    /// シーンデータ
    /// </summary>
    private SceneResources mSceneResources;

    /// <summary>
    ///  フレンドリストフレーム
    /// </summary>
    GameObject mSelectFriendFrame;

    /// <summary>
    /// 1行目のフレンド数・リクエスト数・フレンド招待数と2行目のフレンド数・申請待ち件数を表示するオブジェクト
    /// </summary>
    protected GameObject mFriendBoxLine2;

    /// <summary>
    /// スクロールバーオブジェクト
    /// </summary>
    GameObject mScrollBar;

    /// <summary>
    /// フレンド盤格納用オブジェクト
    /// </summary>
    GameObject mGrid;

    /// <summary>
    /// フレンド盤のプレハブファイル
    /// </summary>
    UnityEngine.Object mResFriendPlate;

    /// <summary>
    /// トップアンカー
    /// </summary>
    GameObject topAnchor;

    /// <summary>
    /// 画面タイトル
    /// </summary>
    GameObject mHeaderLabel;

    /// <summary>
    /// 表示ランク
    /// </summary>
    GameObject mRankLabel;

    /// <summary>
    /// おすすめ表示オブジェクト
    /// </summary>
    GameObject mFriendMessageBg;

    /// <summary>
    /// レンダリングテクスチャ格納用オブジェクト
    /// </summary>
    GameObject mChaFrame;

    /// <summary>
    /// キャラプレハブファイル
    /// </summary>
    GameObject mCharaPrefab;

    /// <summary>
    /// number表示用オブジェクト
    /// </summary>
    GameObject mCharacterStatus;

    /// <summary>
    /// スキルステータス表示用プレハブ格納クラス
    /// </summary>
    GameObject mSkillInfoSet;

    /// <summary>
    /// スキルアイコン
    /// </summary>
    GameObject mSkillIcon;

    /// <summary>
    /// 共通用ボタン
    /// </summary>
    GameObject mButtonCommon;

    /// <summary>
    /// ボトムボタンのページ数
    /// </summary>
    GameObject mButtonBottom;

    /// <summary>
    /// フレンド数
    /// </summary>
    private int mNumFriend = 0;

    /// <summary>
    /// リクエスト数
    /// </summary>
    private int mNumRequest = 0;

    /// <summary>
    /// ペンディング数
    /// </summary>
    private int mNumPending = 0;

    /// <summary>
    /// フレンドのユーザ情報リスト
    /// </summary>
    public List<UserInfo> mUserInfo = new List<UserInfo>();

    /// <summary>
    /// 自身の公開ID
    /// </summary>
    private string mMyPublicId;

    /// <summary>
    /// 選択したフレンドデータ
    /// </summary>
    private Dictionary<string, object> selectUserData;

    /// <summary>
    /// タッチしたフレンドデータ
    /// </summary>
    private Dictionary<string, Dictionary<string, object>> userDataAll;

    /// <summary>
    /// ローディング開始時間
    /// </summary>
    private DateTime startDt;

    /// <summary>
    /// ローディング終了時間
    /// </summary>
    private DateTime endDt;

    /// <summary>
    /// ローディング画面格納オブジェクト
    /// </summary>
    GameObject mLoadingDialog;

    /// <summary>
    /// ダイアログパネル格納オブジェクト
    /// </summary>
    GameObject mDialogPanel;

    /// <summary>
    ///  フレンドダイアログ格納オブジェクト
    /// </summary>
    protected GameObject mFriendDialog;

    /// <summary>
    ///  フレンドダイアログのフレンド表示オブジェクト
    /// </summary>
    protected GameObject mFriendDialogPlate;

    /// <summary>
    ///  ソートダイアログ格納オブジェクト
    /// </summary>
    protected GameObject mSortListDialog;

    /// <summary>
    /// 現在表示ページのUI情報
    /// </summary>
    public enum SubScene
    {
        /// <summary>
        /// SetTabName converts TabName to SubScene by integer value, and SetOtherHome converts
        /// SubScene to FriendSceneData.BeforeSubScene the same way. These members must therefore
        /// stay in the same order as TabName, and in the order that the cast to BeforeSubScene
        /// expects.
        /// </summary>
        Friend,
        Request,
        Pending,
        Search,
    }

    /// <summary>
    /// 現在表示ページのUI情報
    /// </summary>
    public static SubScene mSubScene;

    /// <summary>
    /// タブ名
    /// </summary>
    private enum TabName
    {
        /// <summary>
        /// The integer values (Friend 0 through Search 3) are used as indexes into the flag list
        /// that SetTabStatus(List&lt;bool&gt;) reads, and they are cast to SubScene. Any reordering
        /// must be mirrored in both places.
        /// </summary>
        Friend,
        Request,
        Pending,
        Search,
    }

    /// <summary>
    /// 選択ページ
    /// </summary>
    private TabName mTab;

    /// <summary>
    /// Lets AndroidCallBackReturnButton hand ButtonReturnMenu to CallBackReturnAdvance.
    /// CallBackReturnAdvance then starts the timer that clears the back-key latch.
    /// </summary>
    private delegate void CallBackReturnButton();
    /// <summary>
    /// Latch for the back key. Input.GetKey stays true on every frame the key is held, so
    /// AndroidCallBackReturnButton sets this flag and ignores the key until WaitTermProvision
    /// clears it PROVISION_WAIT seconds later. The flag is static, so Start resets it when the
    /// scene loads again.
    /// </summary>
    private static bool mPushBackButton = false; // 戻すボタンFlag用
    /// <summary>
    /// Stays false for PROVISION_WAIT seconds after Start and after each ButtonReturnMenu. While it
    /// is false, both the back key and ButtonReturnMenu do nothing.
    /// </summary>
    private static bool mButtonProvision = false; // 他ページ遷移後の戻すボタン反応を調整

    /// <summary>
    /// フレンド選択済みフラグ
    /// </summary>
    private bool friendClicked;
    // 操作ボタン制御用
    private static bool mPushButton = false;
    private Rect mSwipeArea;

    /// <summary>
    /// 初回タブ表示フラグ
    /// </summary>
    private bool mFirst = true;

    /// <summary>
    /// タッチ位置リスト
    /// </summary>
    private IList<Vector2> mPressPosList = new List<Vector2>();

    /// <summary>
    /// 現在ページ
    /// </summary>
    private long mCurrentPage = 1;

    /// <summary>
    /// ソートタイプ
    /// </summary>
    private static int mSortType = (int)SORT_TYPE.FRIEND_ENTRY_NEW;

    /// <summary>
    /// フレンド変更ダイアログボタン格納
    /// </summary>
    private enum Button
    {
        /// <summary>
        /// SetFriendDialog reads the boxed value stored under the "button" key and switches on it,
        /// which picks the OK/Cancel handler pair to attach. Each Button* method that opens a
        /// dialog stores exactly one of these members.
        /// </summary>
        Delete,
        RequestCancel,
        Approval,
        Refusal,
        Request,
    }

    /// <summary>
    /// ソートパターン
    /// </summary>
    public enum SORT_TYPE
    {
        /// <summary>
        /// The integer value of each member is stored in mSortType and passed to friendList as the
        /// sort parameter. ExecutionSort applies the same order locally. NONE is 0, and the request
        /// and pending fetches send that value.
        /// </summary>
        NONE, // なし
        FRIEND_ENTRY_OLD, // フレンド古い順
        FRIEND_ENTRY_NEW, // フレンド新しい順
        LOGIN_OLD, // ログイン古い順
        LOGIN_NEW, // ログイン新しい順
        RANK_LOW, // ランク低い順
        RANK_HIGH, // ランク高い順
    }

    // フレンド表示処理

    /// <summary>
    /// Start 関数
    /// 初期化
    /// </summary>
    void Start()
    {
        // InitFirstSetUp must run first, because every later call relies on the objects that
        // FindObject looks up. WaitButtonProvision then blocks the back key and the return button
        // for the first PROVISION_WAIT seconds.
        InitFirstSetUp();
        mPushBackButton = false;
        StartCoroutine(WaitButtonProvision(PROVISION_WAIT));
    }

    /// <summary>
    /// Update 関数
    /// 毎フレーム処理
    /// </summary>
    void Update()
    {
        // mTickerText starts empty and is filled asynchronously by SetTickerMessage. Rewriting the
        // label every frame lets the message appear once that coroutine finishes, with no separate
        // notification.
        if (mTickerFrame != null)
        {
            ViewCommon.setTickerLabel(mTickerFrame, mTickerText);
        }
        AndroidCallBackReturnButton();
    }

    /// <summary>
    /// AndroidBackButtonFunction
    /// Androidバックボタン
    /// </summary>
    private void AndroidCallBackReturnButton()
    {
        // バックボタン制御
        if (mButtonProvision == false)
        {
            // Back input is ignored during the provision window that opens after Start and after
            // each return to the menu.
            return;
        }
        // friendClicked stays true while SetOtherHome waits for the other user's home data, so the
        // back key cannot leave the scene during that request.
        if ((mPushBackButton == true) || (friendClicked == true))
        {
            return;
        }
        // for Android
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor)
        {
            if (Input.GetKey(KeyCode.Menu) || Input.GetKey(KeyCode.Escape) || Input.GetKey(KeyCode.Home))
            {
                mPushBackButton = true;
                // Walks the direct children of DialogPanel in hierarchy order and acts on the
                // first visible dialog it meets. Only when no child stops the loop does the key
                // fall through to returning to the menu.
                foreach (Transform dialog in GameObject.Find("DialogPanel").transform)
                {
                    GameObject obj = dialog.gameObject;
                    if (obj.activeInHierarchy == true || obj.activeSelf == true)
                    {
                        // 描画中のダイアログがあればダイアログを消す
                        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
                        // The latch is released after PROVISION_WAIT on every path through this
                        // branch, including the loading-dialog case, which returns without closing
                        // anything.
                        StartCoroutine(WaitTermProvision(PROVISION_WAIT));
                        switch (obj.name)
                        {
                            // break leaves only the switch, so a visible SideWall is skipped and
                            // the loop goes on to the next child. If nothing else is visible, the
                            // back key still returns to the menu.
                            case "SideWall": // プレステータスダイアログ
                                break;
                            case "LoadingDialog": // ローディングダイアログ
                                // A visible loading dialog swallows the key entirely: nothing is
                                // closed and no scene change happens.
                                return; // ダイアログの処理をしないようにする
                            default: // その他ダイアログ
                                // Closing the friend dialog by back key skips its OK/Cancel
                                // handlers, so every handler pair is removed here. Otherwise the
                                // next SetFriendDialog would add a second set to the same buttons.
                                if (obj == mFriendDialog)
                                {
                                    RemoveAllDialogButtonEvents();
                                }
                                obj.SetActive(false);
                                return;
                        }
                    }
                }
                // No dialog was open, so the key acts as the return button. ButtonReturnMenu
                // applies its own mButtonProvision check before changing scene.
                CallBackReturnButton callBackReturnButton;
                callBackReturnButton = ButtonReturnMenu; // メインページ遷移
                CallBackReturnAdvance(callBackReturnButton);
            }
        }
    }

    /// <summary>
    /// Runs the given action, then starts the timer that clears mPushBackButton. The back key
    /// therefore becomes usable again after PROVISION_WAIT if the scene has not changed by then.
    /// </summary>
    private void CallBackReturnAdvance(CallBackReturnButton ReturnButton)
    {
        ReturnButton();
        StartCoroutine(WaitTermProvision(PROVISION_WAIT));
    }

    /// <summary>
    /// Shared by Start and ButtonReturnMenu. Because the flag is static, one instance of this
    /// coroutine can clear it again while another is still waiting.
    /// </summary>
    private IEnumerator WaitButtonProvision(float WaitTime)
    {
        mButtonProvision = false;
        yield return new WaitForSeconds(WaitTime);
        mButtonProvision = true;
    }

    /// <summary>
    /// Only clears the back-key latch. It does not touch mButtonProvision.
    /// </summary>
    private IEnumerator WaitTermProvision(float WaitTime)
    {
        yield return new WaitForSeconds(WaitTime);
        mPushBackButton = false;
    }

    /// <summary>
    /// 各ページオブジェクト格納
    /// </summary>
    private void FindObject()
    {
        // GameObject.Find returns only active objects, so CenterAnchor, BottomAnchor, TopAnchor
        // and DialogPanel must be active when Start runs. Each FindChild path must exist, because
        // .gameObject is read from every result.
        mCenterAnchorFrame = GameObject.Find("CenterAnchor").gameObject;
        mBottomAnchorFrame = GameObject.Find("BottomAnchor").gameObject;
        mTickerFrame = mBottomAnchorFrame.transform.FindChild("BottomMenu/Ticker").gameObject;
        topAnchor = GameObject.Find("TopAnchor").gameObject;
        mHeaderLabel = topAnchor.transform.FindChild("TopMenuButtonBg/Header_Label").gameObject;
        // FriendList is looked up under this component's own GameObject. The tab toggles, the
        // grid, the paging buttons and the ID search panel all hang below it.
        mSelectFriendFrame = gameObject.transform.FindChild("FriendList").gameObject;
        mFriendBoxLine2 = mSelectFriendFrame.transform.FindChild("FriendBoxLine2").gameObject;
        mScrollBar = mSelectFriendFrame.transform.FindChild("ScrollWindow/ScrollBar").gameObject;
        mGrid = mSelectFriendFrame.transform.FindChild("ScrollWindow/ScrollView/Grid").gameObject;
        mButtonBottom = mSelectFriendFrame.transform.FindChild("ButtonBottom").gameObject;
        mDialogPanel = GameObject.Find("DialogPanel");
        mLoadingDialog = mDialogPanel.transform.FindChild("LoadingDialog").gameObject;
        mFriendDialog = mDialogPanel.transform.FindChild("FriendDialog").gameObject;
        mFriendDialogPlate = mFriendDialog.transform.FindChild("FriendPlate").gameObject;
        mSortListDialog = mDialogPanel.transform.FindChild("SortListDialog").gameObject;
    }

    /// <summary>
    /// InitializeFriend
    /// フレンドページ初期設定
    /// </summary>
    private void InitFriend()
    {
        // JsonManager.Create loads DialogMessage.json before any GetDictionary lookup; each lookup
        // then takes the "jp" entry. The counters and the page label are set to zero-state text
        // until the first list reply arrives.
        JsonManager.Create("DialogMessage.json", "message", null);
        string friendNum = JsonManager.GetDictionary("DIALOG_MSG_FRIEND_NUM")["jp"].ToString();
        mFriendBoxLine2.transform.FindChild("LabelFriend1").GetComponent<UILabel>().text = string.Empty;
        mFriendBoxLine2.transform.FindChild("LabelFriend2").GetComponent<UILabel>().text = friendNum + " 0/0";
        string sortType = string.Empty;
        // mSortType is static, so it keeps the sort chosen on a previous visit, and the label is
        // restored to match it. NONE has no case and leaves the label empty.
        switch ((SORT_TYPE)mSortType)
        {
            case SORT_TYPE.FRIEND_ENTRY_NEW:
                sortType = JsonManager.GetDictionary("DIALOG_MSG_FRIEND_NEW_FRIEND")["jp"].ToString();
                break;
            case SORT_TYPE.FRIEND_ENTRY_OLD:
                sortType = JsonManager.GetDictionary("DIALOG_MSG_FRIEND_OLD_FRIEND")["jp"].ToString();
                break;
            case SORT_TYPE.LOGIN_NEW:
                sortType = JsonManager.GetDictionary("DIALOG_MSG_LATEST_LOGIN")["jp"].ToString();
                break;
            case SORT_TYPE.LOGIN_OLD:
                sortType = JsonManager.GetDictionary("DIALOG_MSG_FRIEND_NO_LOGIN")["jp"].ToString();
                break;
            case SORT_TYPE.RANK_HIGH:
                sortType = JsonManager.GetDictionary("DIALOG_MSG_RANK_DOWN_LABEL")["jp"].ToString();
                break;
            case SORT_TYPE.RANK_LOW:
                sortType = JsonManager.GetDictionary("DIALOG_MSG_RANK_UP_LABEL")["jp"].ToString();
                break;
        }
        mFriendBoxLine2.transform.FindChild("SortButton2/Label").GetComponent<UILabel>().text = sortType;
        mButtonBottom.transform.FindChild("NowPage").GetComponent<UILabel>().text = "1/1";
    }

    /// <summary>
    /// PreviewSelectedTab
    /// 前回選択していたタブを表示
    /// </summary>
    private void SetTabStatus()
    {
        // Converts the saved tab into a one-hot list of flags. Any value not listed falls back to
        // the Friend tab.
        switch (FriendSceneData.mBeforeSubScene)
        {
            case FriendSceneData.BeforeSubScene.Friend:
                SetTabStatus(new List<bool>() { true, false, false, false });
                break;
            case FriendSceneData.BeforeSubScene.Request:
                SetTabStatus(new List<bool>() { false, true, false, false });
                break;
            case FriendSceneData.BeforeSubScene.Pending:
                SetTabStatus(new List<bool>() { false, false, true, false });
                break;
            case FriendSceneData.BeforeSubScene.Search:
                SetTabStatus(new List<bool>() { false, false, false, true });
                break;
            default:
                SetTabStatus(new List<bool>() { true, false, false, false });
                break;
        }
    }

    /// <summary>
    /// SetTabStatus
    ///  前回選択していたタブを表示するフラグのセット
    /// </summary>
    /// <param name="isStatus"></param>
    private void SetTabStatus(List<bool> isStatus)
    {
        // No list is fetched here. TabFriend, TabRequest, TabPending and TabIdSearch read
        // UIToggle.current, so they run when these toggle values change, and they start the fetch.
        mSelectFriendFrame.SetActive(true);
        // The list is indexed by TabName, so its entries must follow the enum's order: Friend,
        // Request, Pending, Search.
        mSelectFriendFrame.transform.FindChild("Tabs/TadFriendList").GetComponent<UIToggle>().value = isStatus[(int)TabName.Friend];
        mSelectFriendFrame.transform.FindChild("Tabs/TadFriendRequest").GetComponent<UIToggle>().value = isStatus[(int)TabName.Request];
        mSelectFriendFrame.transform.FindChild("Tabs/TadFriendPending").GetComponent<UIToggle>().value = isStatus[(int)TabName.Pending];
        mSelectFriendFrame.transform.FindChild("Tabs/TadFriendSearch").GetComponent<UIToggle>().value = isStatus[(int)TabName.Search];
    }

    /// <summary>
    /// InitFirstSetUp
    /// 初回初期設定
    /// </summary>
    private void InitFirstSetUp()
    {
        // Clearing friendClicked reopens plate taps and the back key on each scene load.
        friendClicked = false;
        // If no SceneResources object is found, mSceneResources stays null.
        GameObject objRes = GameObject.Find("SceneResources");
        if (objRes != null)
        {
            mSceneResources = objRes.GetComponent(typeof(SceneResources)) as SceneResources;
        }
        // CreatePrefab names each plate after this resource plus a three-digit index.
        // DeleteUserPrefab searches for the literal "FriendPlate" with the same suffix, so the
        // resource name and that literal must agree.
        mResFriendPlate = Resources.Load("Friend/FriendPlate");

        // 押したフレンドデータ用
        selectUserData = new Dictionary<string, object>();
        userDataAll = new Dictionary<string, Dictionary<string, object>>();
        FindObject();
        InitFriend();
        // When mIsInitBeforeData is already true, the saved tab and page are discarded and the
        // Friend tab is shown. When it is false, the saved values are kept for this visit and the
        // flag is set, so a later entry that does not clear it again starts on Friend.
        if (FriendSceneData.mIsInitBeforeData == true)
        {
            FriendSceneData.mBeforeSubScene = FriendSceneData.BeforeSubScene.Friend;
            // Page 0 is harmless, because SetCurrentPage reads mBeforeCurrentPage only when
            // mIsReturnUserHome is set; otherwise it starts at page 1.
            FriendSceneData.mBeforeCurrentPage = 0;
        }
        else
        {
            FriendSceneData.mIsInitBeforeData = true;
        }

        // UIの初期化
        SetTabStatus();

        // 文言取得
        StartCoroutine(SetTickerMessage(Application.loadedLevelName));

        // The player's own public ID, shown on the search tab by TabIdSearch. The cast requires
        // the saved value to be a string.
        mMyPublicId = (string)SaveData.instance.read("user_public_id");

    }

    /// <summary>
    /// Starting the inner enumerator with StartCoroutine and yielding on it waits until it
    /// finishes. Its Current then holds the last value it yielded, which the cast expects to be the
    /// ticker string.
    /// </summary>
    private IEnumerator SetTickerMessage(string messageName)
    {
        IEnumerator coroutine = SingletonMonoBehaviour<ViewCommonMono>.instance.GetTickerMessage(messageName);
        yield return StartCoroutine(coroutine);
        mTickerText = (string)coroutine.Current;
    }

    /// <summary>
    /// InitSkillIconProperties
    /// スキルアイコンを初期状態にする
    /// </summary>
    /// <param name="skillIcon">スキルアイコン</param>
    private void InitSkillIconProperties(GameObject skillIcon)
    {
        // Hides every background colour, effect, rarity badge and star on the icon. Values left
        // over from an earlier record cannot then show through when the icon is reused for another
        // user.
        skillIcon.transform.FindChild("BgR").gameObject.SetActive(false);
        skillIcon.transform.FindChild("BgG").gameObject.SetActive(false);
        skillIcon.transform.FindChild("BgB").gameObject.SetActive(false);
        skillIcon.transform.FindChild("KiraKira").gameObject.SetActive(false);
        skillIcon.transform.FindChild("Key").gameObject.SetActive(false);
        skillIcon.transform.FindChild("RareS").gameObject.SetActive(false);
        skillIcon.transform.FindChild("RareA").gameObject.SetActive(false);
        skillIcon.transform.FindChild("RareB").gameObject.SetActive(false);
        skillIcon.transform.FindChild("RareC").gameObject.SetActive(false);
        skillIcon.transform.FindChild("RareD").gameObject.SetActive(false);
        // i runs from 0 to 4, which gives the names Star01 to Star05.
        for (int i = 0; i < 5; i++)
        {
            skillIcon.transform.FindChild("Star0" + (i + 1)).gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// SetSkillIcon
    /// SkillIconにスキルアイコンを設定
    /// </summary>
    /// <returns></returns>
    private IEnumerator SetSkillIcon(GameObject setPlaceObjParent, Dictionary<string, object> userData)
    {
        // Shared by the list plates, the search plate and the friend dialog's plate. Each passes a
        // record in the flat format built by CreateSaveData.
        GameObject SkillIcon = setPlaceObjParent.transform.FindChild("SkillIcon").gameObject;
        InitSkillIconProperties(SkillIcon);

        // The asset name joins a prefix, the fighter file name and the card file name. For
        // example, a fighter file "12" with a card file "c05" gives "Isk12_c05". card_file_name is
        // cast directly, so it must be a string.
        var AssetName = "Isk" + Convert.ToString(userData["card_fighter_file_name"]) + "_" + (string)userData["card_file_name"];
        GameObject SkillPic = SkillIcon.transform.FindChild("SkillPic").gameObject;

        // 属性アイコン設定
        SkillPrefabInfo skillInfo = new SkillPrefabInfo(
            "BgR",
            0,
            Convert.ToInt64(userData["card_grade"]),
            1,
            1,
            1,
            Convert.ToInt64(userData["card_rarelity"]),
            Convert.ToInt64(userData["card_attribute_main"]),
            string.Empty,
            Convert.ToInt64(userData["is_twinkle"]),
            0,
            AssetName,
            0
            );
        ViewCommon.SetCardMaterialParam(skillInfo, SkillIcon);

        // スキルアイコン設定
        SkillPic.SetActive(true);
        // The same asset name is used here to load the icon picture that SetCardMaterialParam
        // decorated above.
        SingletonMonoBehaviour<ViewCommonMono>.instance.SetSkillAssetPath(SkillPic, AssetName, "skillIconPath", mSceneResources);
        // With its collider off, the icon cannot take the touch itself.
        SkillIcon.GetComponent<BoxCollider>().enabled = false;
        // Yielding one frame means callers that wait on this coroutine resume on the next frame.
        yield return null;
    }

    /// <summary>
    /// UninitSkillIcon
    /// スキルアイコンの初期化
    /// </summary>
    private void UninitSkillIcon()
    {
        // Only turns off the collider of the icon held in mSkillIcon.
        mSkillIcon.GetComponent<BoxCollider>().enabled = false;
    }

    /// <summary>
    /// CreateSaveData
    /// フレンド盤の生成
    /// </summary>
    /// <param name="prefab">プレハブ</param>
    /// <param name="userInfo">ユーザ情報</param>
    /// <param name="friendCard">フレンドのカード情報</param>
    /// <param name="leaderSkill">リーダースキル情報</param>
    /// <param name="leaderFighter">リーダーのファイター情報</param>
    /// <param name="cardFighter">カードのファイター情報</param>
    /// <param name="friend">フレンドステータス</param>
    /// <returns></returns>
    private Dictionary<string, object> CreateSaveData(GameObject prefab, Dictionary<string, object> userInfo,
        Dictionary<string, object> friendCard, Dictionary<string, object> leaderSkill,
        Dictionary<string, object> leaderFighter, Dictionary<string, object> cardFighter, Dictionary<string, object> friend)
    {
        // This overload copies fields from the raw search records into the same flat keys that the
        // UserInfo overload uses. AddSelectUserData, SetSkillIcon and the dialogs can then read
        // either kind of plate alike. The leaderSkill and leaderFighter arguments are not read.
        Dictionary<string, object> data = new Dictionary<string, object>
        {

            { "user_id", userInfo["user_id"] }, // friend_user_id
            { "user_name", userInfo["user_name"] }, // user_name
            { "user_level", userInfo["user_level"] }, // level
            { "friend_status", friend["friend_status"] }, // friend_user_id status
            { "equip_fighter_id", friendCard["mst_equip_fighter_id"] }, // card list mst_card_id
            { "card_fighter_file_name", cardFighter["fighter_file_name"] }, // card [mst_card_id] -> card fighter fighter_file_name
            { "card_file_name", friendCard["card_file_name"] }, // card card_file_name
            { "card_attribute_main", friendCard["card_attribute_main"] }, // card card_attribute_main
            { "card_attribute_sub", friendCard["card_attribute_sub"] }, // card card_attribute_sub
            { "card_grade", friendCard["card_grade"] }, // card card_grade
            { "card_rarelity", friendCard["card_rarelity"] }, // card card_rarelity
            { "is_twinkle", friendCard["is_twinkle"] }, // card is_twinkle
            { "is_protected", friendCard["is_protected"] } // card is_protected
        };
        // Dictionary.Add throws ArgumentException on a duplicate key, so userDataAll must be
        // cleared before a plate name is registered again. SetUserListView and SetSearchFriend
        // both clear it first.
        userDataAll.Add(prefab.name, data);
        return data;
    }

    /// <summary>
    /// CreateSaveData
    /// フレンド盤の生成
    /// </summary>
    /// <param name="prefab">プレハブ</param>
    /// <param name="userInfo">ユーザ情報</param>
    /// <param name="cardFighter">カードのファイター情報</param>
    /// <returns></returns>
    private Dictionary<string, object> CreateSaveData(GameObject prefab, UserInfo userInfo, Dictionary<string, object> cardFighter)
    {
        // Builds the flat record from a UserInfo. The only extra lookup is the fighter file name
        // taken from the matched master fighter row.
        Dictionary<string, object> data = new Dictionary<string, object>
        {
            { "user_id", userInfo.mUserId }, // friend_user_id
            { "user_name", userInfo.mUserName }, // user_name
            { "user_level", userInfo.mLevel }, // level
            { "friend_status", userInfo.mFriendStatus }, // friend_user_id status
            { "equip_fighter_id", userInfo.mEquipFighterId }, // card list mst_card_id
            { "card_fighter_file_name", cardFighter["fighter_file_name"] }, // card [mst_card_id] -> card fighter fighter_file_name
            { "card_file_name", userInfo.mCardFileName }, // card card_file_name
            { "card_attribute_main", userInfo.mCardAttributeMain }, // card card_attribute_main
            { "card_attribute_sub", userInfo.mCardAttributeSub }, // card card_attribute_sub
            { "card_grade", userInfo.mCardGrade }, // card card_grade
            { "card_rarelity", userInfo.mCardRarelity }, // card card_rarelity
            { "is_twinkle", userInfo.mCardIsTwinkle }, // card is_twinkle
            { "is_protected", userInfo.mCardIsProtected } // card is_protected
        };
        // The key is the plate's GameObject name, such as the resource name plus "003". This is
        // how a later tap on the plate or on one of its child buttons finds the record.
        userDataAll.Add(prefab.name, data);
        return data;
    }

    /// <summary>
    /// SetCommonPlateLabel
    ///  Boxのレベル・ランク・時間のデータを生成する
    /// </summary>
    /// <param name="plateObj">PrefabObject</param>
    /// <param name="userInfo">InformationData</param>
    private void SetCommonPlateLabel(GameObject plateObj, Dictionary<string, object> userInfo)
    {
        // Fills the name, the rank caption, the level and a login-age label. The age is now minus
        // login_at, both in local time.
        JsonManager.Create("DialogMessage.json", "message", null);
        string rank = JsonManager.GetDictionary("DIALOG_MSG_RANK")["jp"].ToString();
        plateObj.transform.FindChild("UserName").gameObject.GetComponent<UILabel>().text = (string)userInfo["user_name"];
        plateObj.transform.FindChild("Runk").gameObject.GetComponent<UILabel>().text = rank;
        plateObj.transform.FindChild("RunkVar").gameObject.GetComponent<UILabel>().text = Convert.ToString(userInfo["user_level"]);
        DateTime logInAt = Convert.ToDateTime(userInfo["login_at"]);
        DateTime now = DateTime.Now;
        TimeSpan span = now - logInAt;
        JsonManager.Create("DialogMessage.json", "message", null);
        string friendTimeWithin = JsonManager.GetDictionary("DIALOG_MSG_FRIEND_TIME_WITHIN")["jp"].ToString();
        string friendWithinDays = JsonManager.GetDictionary("DIALOG_MSG_FRIEND_WITHIN_DAYS")["jp"].ToString();
        string friendMoreDays = JsonManager.GetDictionary("DIALOG_MSG_FRIEND_MORE_DAYS")["jp"].ToString();
        // Under one day, the label shows hours plus one: 5 h 30 min gives 6 plus the hours text.
        // The int addition runs before the string concatenation, so the result is 6 and not "51".
        if (span.Days < 1)
        {
            plateObj.transform.FindChild("PlayTime").gameObject.GetComponent<UILabel>().text = span.Hours + 1 + friendTimeWithin;
        }
        else if (span.Days < 7)
        {
            plateObj.transform.FindChild("PlayTime").gameObject.GetComponent<UILabel>().text = span.Days + 1 + friendWithinDays;
        }
        else
        {
            plateObj.transform.FindChild("PlayTime").gameObject.GetComponent<UILabel>().text = friendMoreDays;
        }
    }

    /// <summary>
    /// SetCommonPlateLabel
    ///  Boxのレベル・ランク・時間のデータを生成する
    /// </summary>
    /// <param name="plateObj">PrefabObject</param>
    /// <param name="userInfo">InformationData</param>
    private void SetCommonPlateLabel(GameObject plateObj, UserInfo userInfo)
    {
        // Same labels as the dictionary overload, read from UserInfo fields. Unlike that overload,
        // this one also shows the leader skill through ViewCommon.ViewLeaderSkill.
        JsonManager.Create("DialogMessage.json", "message", null);
        string rank = JsonManager.GetDictionary("DIALOG_MSG_RANK")["jp"].ToString();
        plateObj.transform.FindChild("UserName").gameObject.GetComponent<UILabel>().text = userInfo.mUserName;
        plateObj.transform.FindChild("Runk").gameObject.GetComponent<UILabel>().text = rank;
        plateObj.transform.FindChild("RunkVar").gameObject.GetComponent<UILabel>().text = Convert.ToString(userInfo.mLevel);
        DateTime logInAt = Convert.ToDateTime(userInfo.mLoginAt);
        DateTime now = DateTime.Now;
        TimeSpan span = now - logInAt;
        string friendTimeWithin = JsonManager.GetDictionary("DIALOG_MSG_FRIEND_TIME_WITHIN")["jp"].ToString();
        string friendWithinDays = JsonManager.GetDictionary("DIALOG_MSG_FRIEND_WITHIN_DAYS")["jp"].ToString();
        string friendMoreDays = JsonManager.GetDictionary("DIALOG_MSG_FRIEND_MORE_DAYS")["jp"].ToString();
        // Worked example: 20 hours gives Days 0 and Hours 20, so the label is 21 plus the hours
        // text. A gap of 6 days 23 hours gives 7 plus the days text.
        if (span.Days < 1)
        {
            plateObj.transform.FindChild("PlayTime").gameObject.GetComponent<UILabel>().text = span.Hours + 1 + friendTimeWithin;
        }
        else if (span.Days < 7)
        {
            plateObj.transform.FindChild("PlayTime").gameObject.GetComponent<UILabel>().text = span.Days + 1 + friendWithinDays;
        }
        else
        {
            plateObj.transform.FindChild("PlayTime").gameObject.GetComponent<UILabel>().text = friendMoreDays;
        }
        ViewCommon.ViewLeaderSkill(plateObj.transform.FindChild("LeaderSkillAbilityVar").gameObject,
            userInfo.mCardLeaderSkillId, userInfo.mCardGrade);
    }

    /// <summary>
    /// Sort
    /// ソートを行う
    /// </summary>
    /// <param name="datas">フレンドリスト</param>
    private void BeforeSort(List<object> friends)
    {
        // ユーザデータ格納クリア
        mUserInfo.Clear();

        // Rebuilds mUserInfo in the order of the friend rows. Each row is joined to its user
        // record by friend_user_id, and that user to a card by leader_card_id. When friends is
        // null, mUserInfo is left empty.
        List<DateTime> friendAtList = new List<DateTime>();
        if (friends != null)
        {
            List<object> users = Friend.instance.getUsers() as List<object>;
            List<object> cards = Friend.instance.getCards() as List<object>;
            foreach (object data in friends)
            {
                Dictionary<string, object> friend = data as Dictionary<string, object>;
                friendAtList.Add(Convert.ToDateTime(friend["updated_at"]));
                // The casts require the ids to be boxed as long. recordSearch must find both the
                // user and the card, because user and card are indexed right away.
                IDictionary user = Tools.Misc.recordSearch(users, "user_id", (long)friend["friend_user_id"]);
                IDictionary card = Tools.Misc.recordSearch(cards, "card_id", (long)user["leader_card_id"]);
                mUserInfo.Add(
                    new UserInfo(
                        (long)user["user_id"],
                        (string)user["user_name"],
                        (long)user["user_level"],
                        Convert.ToDateTime(user["login_at"]),
                        Convert.ToDateTime(friend["updated_at"]),
                        (long)friend["friend_status"],
                        (long)card["mst_equip_fighter_id"],
                        (string)card["card_file_name"],
                        (long)card["card_attribute_main"],
                        (long)card["card_attribute_sub"],
                        (long)card["card_grade"],
                        (long)card["card_rarelity"],
                        Convert.ToBoolean(card["is_twinkle"]),
                        Convert.ToBoolean(card["is_protected"]),
                        (long)card["mst_card_leader_skill_id"]
                    )
                );
            }
        }
    }

    /// <summary>
    /// SetSortType
    /// ソートパターンをセットし、ソートする。
    /// </summary>
    /// <param name="sortType">ソートパターン</param>
    private void SetSortType(SORT_TYPE sortType)
    {
        // mSortType is static and persists across scene loads. The current friend plates are
        // removed and the same page is fetched again with the new sort value, which is also
        // applied locally in ExecutionSort.
        mSortType = (int)sortType;
        UninitFriend();
        StartCoroutine(SetFriend());
    }

    /// <summary>
    /// ExecutionSort
    /// ソートパターンからソートする
    /// </summary>
    private void ExecutionSort()
    {
        // Sorts mUserInfo in place by the static mSortType. List.Sort is not stable, so entries
        // with equal keys may change order between refreshes.
        switch (mSortType)
        {
            case (int)SORT_TYPE.FRIEND_ENTRY_NEW:
                // Arguments are swapped for newest first. When obj2 is later, Compare returns a
                // positive value, so obj2 sorts ahead of obj1.
                mUserInfo.Sort((obj1, obj2) => DateTime.Compare(obj2.mFriendAt, obj1.mFriendAt));
                break;
            case (int)SORT_TYPE.FRIEND_ENTRY_OLD:
                mUserInfo.Sort((obj1, obj2) => DateTime.Compare(obj1.mFriendAt, obj2.mFriendAt));
                break;
            case (int)SORT_TYPE.LOGIN_NEW:
                mUserInfo.Sort((obj1, obj2) => DateTime.Compare(obj2.mLoginAt, obj1.mLoginAt));
                break;
            case (int)SORT_TYPE.LOGIN_OLD:
                mUserInfo.Sort((obj1, obj2) => DateTime.Compare(obj1.mLoginAt, obj2.mLoginAt));
                break;
            case (int)SORT_TYPE.RANK_HIGH:
                // Example: with levels 30 and 12, obj2 minus obj1 is -18, so the level-30 entry
                // comes first. The long difference is cast to int and keeps its sign while it
                // stays within the int range.
                mUserInfo.Sort((obj1, obj2) => (int)(obj2.mLevel - obj1.mLevel));
                break;
            case (int)SORT_TYPE.RANK_LOW:
                mUserInfo.Sort((obj1, obj2) => (int)(obj1.mLevel - obj2.mLevel));
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// SetFriend
    /// フレンドリスト取得
    /// </summary>
    public IEnumerator SetFriend()
    {
        // Fetches one page of accepted friends, using the current sort and page. On success the
        // list is drawn by a separate coroutine, so this coroutine ends before the plates exist;
        // mPushButton is released later by SetUserListView.
        yield return StartCoroutine(SingletonMonoBehaviour<NetSequence>.instance.friendList((int)FriendStatus.FriendStatusAccepted, mSortType, mCurrentPage,
            (success) =>
            {
                if (success == true)
                {
                    StartCoroutine(SetUserListView());
                }
                else
                {
                    // NetSequenceでAPIエラーは表示するので、ボタン制御の解除のみ行う
                    mPushButton = false;
                }
            }));
    }

    /// <summary>
    /// SetRequest
    /// リクエストリスト取得
    /// </summary>
    public IEnumerator SetRequest()
    {
        // Incoming requests are fetched with sort 0 (NONE). ExecutionSort also runs only on the
        // Friend tab, so this list keeps the server's order.
        yield return StartCoroutine(SingletonMonoBehaviour<NetSequence>.instance.friendList((int)FriendStatus.FriendStatusRequested, 0, mCurrentPage,
            (success) =>
            {
                if (success == true)
                {
                    StartCoroutine(SetUserListView());
                }
                else
                {
                    // NetSequenceでAPIエラーは表示するので、ボタン制御の解除のみ行う
                    mPushButton = false;
                }
            }));
    }

    /// <summary>
    /// SetPending
    /// ペンディングリスト取得
    /// </summary>
    public IEnumerator SetPending()
    {
        // Same as SetRequest, but for the pending status. Rendering also goes through
        // SetUserListView, which updates the pending-icon flag on page 1.
        yield return StartCoroutine(SingletonMonoBehaviour<NetSequence>.instance.friendList((int)FriendStatus.FriendStatusPended, 0, mCurrentPage,
            (success) =>
            {
                if (success == true)
                {
                    StartCoroutine(SetUserListView());
                }
                else
                {
                    // NetSequenceでAPIエラーは表示するので、ボタン制御の解除のみ行う
                    mPushButton = false;
                }
            }));
    }

    /// <summary>
    /// SetOtherHome
    /// 相手のホーム情報取得
    /// </summary>
    private void SetOtherHome()
    {
        // friendClicked blocks repeated taps until the scene changes. On failure the entry
        // flag and friendClicked are both cleared.
        if (friendClicked == false)
        {
            // Set before the request so that repeated taps and the back key are ignored while it
            // is in flight.
            friendClicked = true;
            MenuButtonsSceneData.mPushEntryButton = true;
            // SE再生
            AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
            // AddSelectUserData runs while UIButton.current is still the tapped plate, so
            // selectUserData holds that plate's record.
            AddSelectUserData(userDataAll);
            long rivalId = (long)selectUserData["user_id"];
            StartCoroutine(SingletonMonoBehaviour<NetSequence>.instance.otherHome(rivalId,
                (success) =>
                {
                    if (success == true)
                    {
                        // Saves the current tab and page for the return trip. SetCurrentPage
                        // restores the page only when FriendSceneData.mIsReturnUserHome is set on
                        // the way back.
                        FriendSceneData.mBeforeSubScene = (FriendSceneData.BeforeSubScene)mSubScene;
                        FriendSceneData.mBeforeCurrentPage = mCurrentPage;
                        UserHomeSceneData.mSelectUserId = (long)selectUserData["user_id"];
                        // The value 0 is appended to the list. The scene then changes to
                        // FriendHome with the selected user id.
                        UserHomeSceneData.mBeforeBBSUserIds.Add(0);
                        mSceneResources.ChangeScene("FriendHome");
                    }
                    else
                    {
                        MenuButtonsSceneData.mPushEntryButton = false;
                        friendClicked = false;
                    }
                }));
        }
    }

    /// <summary>
    /// SetUserListView
    /// フレンド検索結果表示
    /// </summary>
    private IEnumerator SetUserListView()
    {
        // The page label and the paging buttons are refreshed before the rows are examined. An
        // empty page still shows, for example, "1/1".
        SetPage(mButtonBottom, mCurrentPage);
        // A null list leaves the screen as it was: no loading dialog is shown and no plate is
        // built.
        List<object> friends = Friend.instance.getFriends() as List<object>;
        if (friends != null)
        {
            // プログレス表示
            DateTime startDt = SingletonMonoBehaviour<ViewCommonMono>.instance.LoadingDialogOn(mLoadingDialog);
            // プレハブ作成前にソート
            BeforeSort(friends);
            // Only the Friend tab re-sorts locally. Request and Pending keep the order of the
            // reply.
            if (mTab == TabName.Friend)
            {
                ExecutionSort();
            }
            int numViewUser = 0;
            JsonManager.Create("DialogMessage.json", "message", null);
            string friendNum = JsonManager.GetDictionary("DIALOG_MSG_FRIEND_NUM")["jp"].ToString();
            string friendMatter = JsonManager.GetDictionary("DIALOG_MSG_FRIEND_MATTER")["jp"].ToString();
            switch (mTab)
            {
                case TabName.Friend:
                    mNumFriend = friends.Count;
                    // At most ten plates are built. A reply of 23 rows builds 10 and one of 4
                    // builds 4, but mNumFriend keeps the full count, which UninitFriend later uses
                    // for deletion.
                    numViewUser = mNumFriend > 10 ? 10 : mNumFriend;
                    Dictionary<string, object> myInfo = User.instance.getUser() as Dictionary<string, object>;
                    // The label becomes the prefix, then the server total, "/" and the friend
                    // limit. A total of 37 with a limit of 50 gives prefix + "37/50".
                    int limitFriend = Convert.ToInt16(myInfo["max_friend"]);
                    mFriendBoxLine2.transform.FindChild("LabelFriend2").GetComponent<UILabel>().text = friendNum + Friend.instance.getTotal() + "/" + limitFriend;
                    break;
                case TabName.Request:
                    mNumRequest = friends.Count;
                    numViewUser = mNumRequest > 10 ? 10 : mNumRequest;
                    mFriendBoxLine2.transform.FindChild("LabelFriend1").GetComponent<UILabel>().text = Friend.instance.getTotal() + friendMatter;
                    break;
                case TabName.Pending:
                    mNumPending = friends.Count;
                    numViewUser = mNumPending > 10 ? 10 : mNumPending;
                    mFriendBoxLine2.transform.FindChild("LabelFriend1").GetComponent<UILabel>().text = Friend.instance.getTotal() + friendMatter;
                    // Only the first page decides the pending-icon flag. A later page with zero
                    // rows does not clear it.
                    if (mCurrentPage == 1) // 登録して最初の画面が0かどうかの判定
                    {
                        if (mNumPending > 0) // 登録されてない場合を判定する
                        {
                            MenuButtonsSceneData.mIsPending = true; // 申請が来た時にアイコンを表示する処理
                        }
                        else
                        {
                            MenuButtonsSceneData.mIsPending = false; // 申請が来てない時にアイコンを表示させない処理
                        }
                    }
                    break;
                case TabName.Search:
                    // 処理しない
                    break;
            }
            // The scroll window stays hidden while the plates are built, and is shown again only
            // after the grid has been laid out.
            mSelectFriendFrame.transform.FindChild("ScrollWindow").gameObject.SetActive(false);
            Debug.Log("numViewUser : " + numViewUser);
            // The number of plates on this page. SubViewUserList decrements it after a removal,
            // and SetCurrentPage steps back a page when it reaches zero.
            FriendSceneData.mBeforeCurrentPageView = numViewUser;
            // With zero rows no plate is built and the scroll window stays hidden, but the loading
            // dialog is still closed below.
            if (numViewUser != 0)
            {
                // userDataAll is cleared because plate names repeat on every page ("...000",
                // "...001", ...) and CreateSaveData uses Add, which rejects duplicate keys.
                userDataAll.Clear();
                // スクロールバーのポジションを初期化
                mScrollBar.GetComponent<UIScrollBar>().value = 0;
                List<object> mstFighters = Fighter.instance.getMstFighters() as List<object>;
                for (int i = 0; i < numViewUser; i++)
                {
                    // Plates are built one at a time. Each CreatePrefab call waits for its skill
                    // icon coroutine, so building ten plates takes at least ten frames.
                    yield return StartCoroutine(CreatePrefab(i, mstFighters, friends[i] as Dictionary<string, object>));
                }
                if (mTab == TabName.Search)
                {
                    // For Search the coroutine ends here, before the scroll setup and before
                    // LoadingDialogOff.
                    yield break; // IDサーチの場合は表示領域外
                }
                UIPanel panel = mSelectFriendFrame.transform.FindChild("ScrollWindow/ScrollView").GetComponent<UIPanel>();
                float pw = panel.baseClipRegion.w;
                float gridOneSize = mGrid.GetComponent<UIGrid>().cellHeight;
                // Plates visible at once equals the clip height (the w component of
                // baseClipRegion) divided by the cell height, truncated, plus one. A height of 600
                // with cells of 140 gives 4 + 1 = 5, so the scrollbar appears from five plates up.
                int viewScrollNumPrefab = (int)(pw / gridOneSize) + 1;
                Debug.Log("viewScrollNumPrefab : " + viewScrollNumPrefab);
                if (numViewUser >= viewScrollNumPrefab)
                {
                    mScrollBar.SetActive(true);
                }
                else
                {
                    mScrollBar.SetActive(false);
                }
                // Reposition and ResetPosition run after the window is re-enabled, so they work on
                // the active hierarchy with all plates present.
                mSelectFriendFrame.transform.FindChild("ScrollWindow").gameObject.SetActive(true);
                mGrid.GetComponent<UIGrid>().Reposition();
                mSelectFriendFrame.transform.FindChild("ScrollWindow/ScrollView").GetComponent<UIScrollView>().ResetPosition();
            }
            yield return StartCoroutine(SingletonMonoBehaviour<ViewCommonMono>.instance.LoadingDialogOff(mLoadingDialog, startDt));
            // On success the page buttons are released only after the list has finished rendering.
            mPushButton = false;
        }
    }

    /// <summary>
    /// CreatePrefab
    /// プレハブ生成
    /// </summary>
    /// <param name="friend">フレンド情報</param>
    /// <returns></returns>
    private IEnumerator CreatePrefab(int i, List<object> mstFighters, Dictionary<string, object> friend)
    {
        // Builds a plate only when the row's friend_status matches the tab. The Search tab, and
        // any other value, builds nothing.
        switch (mTab)
        {
            case TabName.Friend:
                if ((long)friend["friend_status"] != (long)FriendStatus.FriendStatusAccepted)
                {
                    yield break;
                }
                break;
            case TabName.Request:
                if ((long)friend["friend_status"] != (long)FriendStatus.FriendStatusRequested)
                {
                    yield break;
                }
                break;
            case TabName.Pending:
                if ((long)friend["friend_status"] != (long)FriendStatus.FriendStatusPended)
                {
                    yield break;
                }
                break;
            case TabName.Search:
                yield break;
            default:
                yield break;
        }

        // プレハブ生成
        GameObject prefab = Instantiate(mResFriendPlate) as GameObject;
        // The name is the resource name plus the index padded to three digits: i = 7 gives name +
        // "007". The same name becomes the userDataAll key and is what DeleteUserPrefab searches
        // for.
        prefab.name = mResFriendPlate.name + string.Format("{0:D3}", i);
        // AddChild parents the plate under the grid. Scale and position are reset because the
        // instance keeps the prefab's transform values, and repositionNow asks the grid to lay the
        // plates out again.
        mGrid.GetComponent<UIGrid>().AddChild(prefab.transform);
        prefab.transform.localScale = new Vector3(1f, 1f, 1f);
        prefab.transform.localPosition = new Vector3(0, 0, 0);
        mGrid.GetComponent<UIGrid>().repositionNow = true;
        // Looks up the master fighter by the equipped fighter id, only to read its
        // fighter_file_name in CreateSaveData.
        Dictionary<string, object> cardFighter = Tools.Misc.recordSearch(mstFighters, "mst_fighter_id", mUserInfo[i].mEquipFighterId) as Dictionary<string, object>;

        Dictionary<string, object> saveData = CreateSaveData(prefab, mUserInfo[i], cardFighter);
        if (prefab == null)
        {
            yield break;
        }

        SetCommonPlateLabel(prefab, mUserInfo[i]);

        // A tap on the plate itself opens the other player's home. Its child buttons get their own
        // handlers below and find the same record through their parent's name.
        EventDelegate.Add(prefab.GetComponent<UIButton>().onClick, SetOtherHome);

        UIButton buttonDelete = prefab.transform.FindChild("ButtonDelete").gameObject.GetComponent<UIButton>();

        switch (mTab)
        {
            case TabName.Friend:
                prefab.transform.FindChild("ButtonApproval").gameObject.SetActive(false);
                // Friend tab: the approval button is hidden and the remaining button opens the
                // delete confirmation.
                EventDelegate.Add(buttonDelete.onClick, ButtonDelete);
                break;
            case TabName.Request:
                // Request tab: the same button is relabelled and opens the confirmation that
                // cancels the request.
                prefab.transform.FindChild("ButtonApproval").gameObject.SetActive(false);
                JsonManager.Create("DialogMessage.json", "message", null);
                string ignoreLabel = JsonManager.GetDictionary("DIALOG_MSG_FRIEND_IGNORE")["jp"].ToString();
                prefab.transform.FindChild("ButtonDelete/Label").GetComponent<UILabel>().text = ignoreLabel;
                EventDelegate.Add(buttonDelete.onClick, ButtonRequestCancel);
                break;
            case TabName.Pending:
                // Pending tab: both buttons stay. One opens the approval confirmation and the
                // other opens the refusal confirmation.
                UIButton buttonApproval = prefab.transform.FindChild("ButtonApproval").gameObject.GetComponent<UIButton>();
                EventDelegate.Add(buttonApproval.onClick, ButtonApproval);
                EventDelegate.Add(buttonDelete.onClick, ButtonRefusal);
                break;
            case TabName.Search:
                // 処理しない
                break;
        }
        // スキルアイコン
        yield return StartCoroutine(SetSkillIcon(prefab, saveData));
    }

    /// <summary>
    /// SetSearchFriend
    /// フレンドIDで検索
    /// </summary>
    /// <returns></returns>
    private IEnumerator SetSearchFriend()
    {
        // Reads the search result that friendSearch cached in Friend.instance. The user and card
        // records must both be present, since fields are read from them without checks.
        Dictionary<string, object> foundUser = Friend.instance.getFoundUser() as Dictionary<string, object>;
        Dictionary<string, object> leaderCard = Friend.instance.getFoundCard() as Dictionary<string, object>;
        Dictionary<string, object> friend = Friend.instance.getFoundFriend() as Dictionary<string, object>;
        // No relation record exists, so one is made with the pending status. The status test below
        // then treats the user as not yet requested and offers the request button.
        if (friend == null)
        {
            friend = new Dictionary<string, object>();
            friend["friend_status"] = (int)FriendStatus.FriendStatusPending;
        }
        List<object> mstFighters = Fighter.instance.getMstFighters() as List<object>;
        Dictionary<string, object> leaderCardFighter = Tools.Misc.recordSearch(mstFighters, "mst_fighter_id", (long)leaderCard["mst_equip_fighter_id"]) as Dictionary<string, object>;
        Dictionary<string, object> leaderFighter = Tools.Misc.recordSearch(mstFighters, "mst_fighter_id", (long)foundUser["mst_leader_fighter_id"]) as Dictionary<string, object>;
        Dictionary<string, object> leaderSkill = Tools.Misc.recordSearch(Network.Card.instance.getMstCardLeaderSkills(), "mst_card_leader_skill_id", (long)leaderCard["mst_card_leader_skill_id"]) as Dictionary<string, object>;
        // The search tab reuses one fixed plate instead of instantiating one, so its record key is
        // that plate's name.
        GameObject friendPlate = mSelectFriendFrame.transform.FindChild("IdSearch/FriendPlate").gameObject;
        friendPlate.SetActive(true);
        // The plate's name is the same on every search, so the old entry must be removed before
        // CreateSaveData adds it again.
        userDataAll.Clear();
        Dictionary<string, object> saveData = CreateSaveData(friendPlate, foundUser, leaderCard, leaderSkill, leaderFighter, leaderCardFighter, friend);
        InitSkillIconProperties(friendPlate.transform.FindChild("SkillIcon").gameObject);
        yield return StartCoroutine(SetSkillIcon(friendPlate, saveData));
        SetCommonPlateLabel(friendPlate, foundUser);
        EventDelegate.Add(friendPlate.GetComponent<UIButton>().onClick, SetOtherHome);
        JsonManager.Create("DialogMessage.json", "message", null);
        string pending = JsonManager.GetDictionary("DIALOG_MSG_PENDING")["jp"].ToString();
        string petition = JsonManager.GetDictionary("DIALOG_MSG_PETITION")["jp"].ToString();
        // Convert.ToInt64 accepts both the int put in the made-up record above and a server value.
        // A requested status shows the disabled overlay and the pending label, and detaches
        // ButtonRequest.
        if (Convert.ToInt64(friend["friend_status"]) == (int)FriendStatus.FriendStatusRequested)
        {
            friendPlate.transform.FindChild("ButtonApproval/ButtonApprovalDis").gameObject.SetActive(true);
            friendPlate.transform.FindChild("ButtonApproval/Label").GetComponent<UILabel>().text = pending;
            UIButton buttonApproval = friendPlate.transform.FindChild("ButtonApproval").gameObject.GetComponent<UIButton>();
            EventDelegate.Remove(buttonApproval.onClick, ButtonRequest);
        }
        else
        {
            // Any other status enables the button, labels it for sending a request and attaches
            // ButtonRequest. Repeated searches therefore switch the handler on and off as the
            // status changes.
            friendPlate.transform.FindChild("ButtonApproval/ButtonApprovalDis").gameObject.SetActive(false);
            friendPlate.transform.FindChild("ButtonApproval/Label").GetComponent<UILabel>().text = petition;
            UIButton buttonApproval = friendPlate.transform.FindChild("ButtonApproval").gameObject.GetComponent<UIButton>();
            EventDelegate.Add(buttonApproval.onClick, ButtonRequest);
        }
    }

    //get/friends
    /// <summary>
    /// DumpFriends
    /// フレンドのデバック表示
    /// ソートのためのユーザ情報がここの取得結果で存在する
    /// </summary>
    private void DumpFriends()
    {
        // Logs each cached friend row through ViewCommon.DebugForEach. Rows that are not
        // dictionaries become null before the call.
        List<object> friends = Friend.instance.getFriends() as List<object>;
        if (friends != null)
        {
            foreach (object data in friends)
            {
                Dictionary<string, object> friend = data as Dictionary<string, object>;
                ViewCommon.DebugForEach(friend, "getFriends フレンド情報");
            }
        }
    }

    //get/<user_id>
    /// <summary>
    /// DumpUsers
    /// フレンドのユーザのデバック表示
    /// </summary>
    private void DumpUsers()
    {
        // Logs each cached user record of the current friend list.
        List<object> users = Friend.instance.getUsers() as List<object>;
        if (users != null)
        {
            foreach (object data in users)
            {
                Dictionary<string, object> user = data as Dictionary<string, object>;
                ViewCommon.DebugForEach(user, "getUsers フレンドのユーザ情報");
            }

        }
    }

    //get/<user_id>
    /// <summary>
    /// DumpCards
    /// フレンドのカードのデバック表示
    /// </summary>
    private void DumpCards()
    {
        // Logs each cached card record of the current friend list.
        List<object> cards = Friend.instance.getCards() as List<object>;
        if (cards != null)
        {
            foreach (object data in cards)
            {
                Dictionary<string, object> card = data as Dictionary<string, object>;
                ViewCommon.DebugForEach(card, "getCards フレンドのカード情報");
            }

        }
    }
    /// <summary>
    /// DumpMstFighters
    /// ファイターのデバック表示
    /// </summary>
    private void DumpMstFighters()
    {
        // Logs every master fighter row.
        List<object> fighters = Fighter.instance.getMstFighters() as List<object>;
        if (fighters != null)
        {
            foreach (object data in fighters)
            {
                Dictionary<string, object> fighter = data as Dictionary<string, object>;
                ViewCommon.DebugForEach(fighter, "getMstFighters マスターファイター情報");
            }

        }
    }

    /// <summary>
    /// DumpFoundUser
    /// 検索したユーザのデバック表示
    /// </summary>
    private void DumpFoundUser()
    {
        // Logs the user found by the last ID search, if there is one.
        Dictionary<string, object> user = Friend.instance.getFoundUser() as Dictionary<string, object>;

        if (user != null)
        {
            ViewCommon.DebugForEach(user, "getFoundUser 検索ユーザ情報");
        }
    }

    /// <summary>
    /// DumpMyInfo
    /// 自分のデバック表示
    /// </summary>
    private void DumpMyInfo()
    {
        // The casts require user_id, user_level and max_friend to be boxed as long and user_name
        // as string.
        Dictionary<string, object> info = User.instance.getUser() as Dictionary<string, object>;
        if (info != null)
        {
            Debug.Log("user_id : " + (long)info["user_id"]);
            Debug.Log("user_name : " + (string)info["user_name"]);
            Debug.Log("user_level : " + (long)info["user_level"]);
            Debug.Log("max_friend : " + (long)info["max_friend"]);
        }
    }

    /// <summary>
    /// SetCurrentPage
    /// 前回表示していたページ番号をセットする
    /// </summary>
    private void SetCurrentPage()
    {
        // Outside a return from a user's home, every tab starts at page 1.
        mCurrentPage = 1;
        if (FriendSceneData.mIsReturnUserHome)
        {
            // The page shown before leaving may have been emptied by a removal. If its plate count
            // dropped to zero or less, one page back is used, never going below 1: saved page 3
            // becomes 2, and saved page 1 stays 1.
            if (FriendSceneData.mBeforeCurrentPageView <= 0)
            {
                FriendSceneData.mBeforeCurrentPage = Math.Max(1, FriendSceneData.mBeforeCurrentPage - 1);
            }
            mCurrentPage = FriendSceneData.mBeforeCurrentPage;
            // The flag is cleared so the restore happens only once, on the first tab shown after
            // returning.
            FriendSceneData.mIsReturnUserHome = false;
        }
    }

    /// <summary>
    /// TabFriend
    /// フレンドタブを選択
    /// </summary>
    public void TabFriend()
    {
        // The handler fires on both selection and deselection. A false value means another tab
        // took over, so this tab's plates are removed.
        if (UIToggle.current.value == true)
        {
            // No sound plays for the first selection, which comes from SetTabStatus during startup
            // rather than from a tap.
            if (mFirst == false)
            {
                AudioToolkitRequest.PlaySE("CALLERO_SE_0070");
            }
            mFirst = false;
            SetTabName(TabName.Friend);
            // Only records the start time in the startDt field. The dialog itself is shown by
            // SetUserListView.
            LoadingDialogOn();
            JsonManager.Create("DialogMessage.json", "message", null);
            string freindNum = JsonManager.GetDictionary("DIALOG_MSG_FRIEND_NUM")["jp"].ToString();
            mFriendBoxLine2.transform.FindChild("LabelFriend1").GetComponent<UILabel>().text = string.Empty;
            // Placeholder counts until the reply arrives. SetUserListView then writes the real
            // total and the limit.
            mFriendBoxLine2.transform.FindChild("LabelFriend2").GetComponent<UILabel>().text = freindNum + " 0/0";
            // The sort button is shown only on the Friend tab. Request and Pending hide it,
            // because they are not sorted.
            mFriendBoxLine2.transform.FindChild("SortButton2").gameObject.SetActive(true);
            mScrollBar.SetActive(false);
            mSelectFriendFrame.transform.FindChild("ScrollWindow").gameObject.SetActive(false);
            SetCurrentPage();
            StartCoroutine(SetFriend());
        }
        else
        {
            // mNumFriend still holds the row count of the last render, which bounds how many plate
            // names DeleteUserPrefab tries.
            UninitFriend();
        }
    }

    /// <summary>
    /// TabRequest
    /// リクエストタブを選択
    /// </summary>
    public void TabRequest()
    {
        if (UIToggle.current.value == true)
        {
            AudioToolkitRequest.PlaySE("CALLERO_SE_0070");
            SetTabName(TabName.Request);
            LoadingDialogOn();
            JsonManager.Create("DialogMessage.json", "message", null);
            string request = JsonManager.GetDictionary("DIALOG_MSG_FRIEND_MATTER")["jp"].ToString();
            // Placeholder count of zero until SetUserListView writes the total. The second line is
            // blank on this tab.
            mFriendBoxLine2.transform.FindChild("LabelFriend1").GetComponent<UILabel>().text = "0" + request;
            mFriendBoxLine2.transform.FindChild("LabelFriend2").GetComponent<UILabel>().text = string.Empty;
            mFriendBoxLine2.transform.FindChild("SortButton2").gameObject.SetActive(false);
            SetCurrentPage();
            StartCoroutine(SetRequest());
        }
        else
        {
            // Removes as many plate names as the last request reply had rows.
            UninitRequest();
        }
    }

    /// <summary>
    /// TabPending
    /// 申請待ちタブを選択
    /// </summary>
    public void TabPending()
    {
        if (UIToggle.current.value == true)
        {
            AudioToolkitRequest.PlaySE("CALLERO_SE_0070");
            SetTabName(TabName.Pending);
            LoadingDialogOn();
            JsonManager.Create("DialogMessage.json", "message", null);
            string request = JsonManager.GetDictionary("DIALOG_MSG_FRIEND_MATTER")["jp"].ToString();
            // Same placeholder layout as the Request tab.
            mFriendBoxLine2.transform.FindChild("LabelFriend1").GetComponent<UILabel>().text = "0" + request;
            mFriendBoxLine2.transform.FindChild("LabelFriend2").GetComponent<UILabel>().text = string.Empty;
            mFriendBoxLine2.transform.FindChild("SortButton2").gameObject.SetActive(false);
            SetCurrentPage();
            StartCoroutine(SetPending());
        }
        else
        {
            // Removes as many plate names as the last pending reply had rows.
            UninitPending();
        }
    }

    /// <summary>
    /// TabIdSearch
    /// IDサーチタブを選択
    /// </summary>
    public void TabIdSearch()
    {
        if (UIToggle.current.value == true)
        {
            AudioToolkitRequest.PlaySE("CALLERO_SE_0070");
            SetTabName(TabName.Search);
            LoadingDialogOn();
            // Shows the player's own public ID and clears the input, so every visit to the tab
            // starts with an empty search.
            mSelectFriendFrame.transform.FindChild("IdSearch/IdUser").GetComponent<UILabel>().text = mMyPublicId;
            mSelectFriendFrame.transform.FindChild("IdSearch/IdFriend").GetComponent<UILabel>().text = string.Empty;
            GameObject buttonSearch = mSelectFriendFrame.transform.FindChild("IdSearch/ButtonSearch").gameObject;
            UIButton searchButton = buttonSearch.GetComponent<UIButton>();
            // The search handler is attached each time the tab is selected. No list is fetched and
            // no page is set on this tab.
            EventDelegate.Add(searchButton.onClick, ButtonSearch);
            // The result label is hidden until ButtonSearch has a result to report.
            mSelectFriendFrame.transform.FindChild("IdSearch/found").gameObject.SetActive(false);
        }
        else
        {
            // Hides both the result plate and the whole search panel.
            UninitSearch();
        }
    }

    #region ViewChange
    /// <summary>
    /// ButtonReturnMenu
    /// メインページに戻る
    /// </summary>
    public void ButtonReturnMenu()
    {
        // Presses are ignored during the provision window. Restarting the window right away blocks
        // further presses while the scene change runs.
        if (mButtonProvision == false)
        {
            return;
        }
        StartCoroutine(WaitButtonProvision(PROVISION_WAIT));
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        mSceneResources.ChangeScene("TopMenu");
    }

    /// <summary>
    /// ButtonSort
    /// ソートダイアログ表示
    /// </summary>
    public void ButtonSort()
    {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        // Only opens the dialog. The sort changes when one of the ButtonRank, ButtonLogin or
        // ButtonFriend handlers runs.
        mSortListDialog.SetActive(true);
    }

    /// <summary>
    /// ButtonRankAscending
    /// ソートパターンをランク低い順にセット
    /// </summary>
    public void ButtonRankAscending()
    {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        // SetSortType starts the fetch, which completes later in a callback. Setting the label
        // after it, or before it as some of these handlers do, gives the same result.
        SetSortType(SORT_TYPE.RANK_LOW);
        JsonManager.Create("DialogMessage.json", "message", null);
        string rankUp = JsonManager.GetDictionary("DIALOG_MSG_RANK_UP_LABEL")["jp"].ToString();
        mFriendBoxLine2.transform.FindChild("SortButton2/Label").GetComponent<UILabel>().text = rankUp;
        mSortListDialog.SetActive(false);
    }

    /// <summary>
    /// ButtonRankDescending
    /// ソートパターンをランク高い順にセット
    /// </summary>
    public void ButtonRankDescending()
    {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        // The label for the highest-rank-first sort comes from the RANK_DOWN key, the same pairing
        // InitFriend uses.
        SetSortType(SORT_TYPE.RANK_HIGH);
        JsonManager.Create("DialogMessage.json", "message", null);
        string rankDown = JsonManager.GetDictionary("DIALOG_MSG_RANK_DOWN_LABEL")["jp"].ToString();
        mFriendBoxLine2.transform.FindChild("SortButton2/Label").GetComponent<UILabel>().text = rankDown;
        mSortListDialog.SetActive(false);
    }

    /// <summary>
    /// ButtonLoginNew
    /// ソートパターンをログイン新しい順にセット
    /// </summary>
    public void ButtonLoginNew()
    {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        // Stores LOGIN_NEW, refetches the page and shows the matching label.
        SetSortType(SORT_TYPE.LOGIN_NEW);
        JsonManager.Create("DialogMessage.json", "message", null);
        string loginNew = JsonManager.GetDictionary("DIALOG_MSG_LATEST_LOGIN")["jp"].ToString();
        mFriendBoxLine2.transform.FindChild("SortButton2/Label").GetComponent<UILabel>().text = loginNew;
        mSortListDialog.SetActive(false);
    }

    /// <summary>
    /// ButtonLoginOld
    /// ソートパターンをログイン古い順にセット
    /// </summary>
    public void ButtonLoginOld()
    {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        JsonManager.Create("DialogMessage.json", "message", null);
        string loginOld = JsonManager.GetDictionary("DIALOG_MSG_FRIEND_NO_LOGIN")["jp"].ToString();
        // Same steps as ButtonLoginNew, with the label read before the fetch starts.
        SetSortType(SORT_TYPE.LOGIN_OLD);
        mFriendBoxLine2.transform.FindChild("SortButton2/Label").GetComponent<UILabel>().text = loginOld;
        mSortListDialog.SetActive(false);
    }

    /// <summary>
    /// ButtonFriendNew
    /// ソートパターンをフレンド登録新しい順にセット
    /// </summary>
    public void ButtonFriendNew()
    {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        JsonManager.Create("DialogMessage.json", "message", null);
        string friendNew = JsonManager.GetDictionary("DIALOG_MSG_FRIEND_NEW_FRIEND")["jp"].ToString();
        // FRIEND_ENTRY_NEW is also the static default of mSortType.
        SetSortType(SORT_TYPE.FRIEND_ENTRY_NEW);
        mFriendBoxLine2.transform.FindChild("SortButton2/Label").GetComponent<UILabel>().text = friendNew;
        mSortListDialog.SetActive(false);
    }

    /// <summary>
    /// ButtonFriendOld
    /// ソートパターンをフレンド登録古い順にセット
    /// </summary>
    public void ButtonFriendOld()
    {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        // Stores FRIEND_ENTRY_OLD, refetches and updates the label.
        SetSortType(SORT_TYPE.FRIEND_ENTRY_OLD);
        JsonManager.Create("DialogMessage.json", "message", null);
        string friendOld = JsonManager.GetDictionary("DIALOG_MSG_FRIEND_OLD_FRIEND")["jp"].ToString();
        mFriendBoxLine2.transform.FindChild("SortButton2/Label").GetComponent<UILabel>().text = friendOld;
        mSortListDialog.SetActive(false);
    }

    #endregion

    #region SortCancelButton
    /// <summary>
    /// ButtonCancel
    /// ソートダイアログを閉じる
    /// </summary>
    public void ButtonCancel()
    {
        // Closes the dialog and leaves the sort unchanged.
        AudioToolkitRequest.PlaySE("CALLERO_SE_0002");
        mSortListDialog.SetActive(false);
    }
    #endregion

    #region Dialog
    /// <summary>
    /// SetFriendDialog
    /// ダイアログのセットアップ
    /// </summary>
    /// <param name="msg">ダイアログメッセージ</param>
    /// <returns></returns>
    private IEnumerator SetFriendDialog(Dictionary<string, object> msg)
    {
        // This must stay before the first yield. The coroutine runs synchronously up to that point
        // inside the click handler, while UIButton.current is still the tapped button whose parent
        // plate names the record.
        AddSelectUserData(userDataAll);
        // The dialog's own plate shows the selected user's skill icon, and the texts are filled
        // after it has been set.
        yield return StartCoroutine(SetSkillIcon(mFriendDialogPlate, selectUserData));
        // タイトル設定
        mFriendDialog.transform.FindChild("CommonWindow/TitleBg/HeaderText").gameObject.GetComponent<UILabel>().text = (string)msg["title"];
        // メッセージ設定
        mFriendDialog.transform.FindChild("Message1").gameObject.GetComponent<UILabel>().text = (string)msg["msg1"];
        mFriendDialog.transform.FindChild("Message2").gameObject.GetComponent<UILabel>().text = (string)msg["msg2"];
        mFriendDialog.transform.FindChild("Message3").gameObject.GetComponent<UILabel>().text = (string)msg["msg3"];

        mFriendDialogPlate.transform.FindChild("UserName").gameObject.GetComponent<UILabel>().text = Convert.ToString(selectUserData["user_name"]);
        mFriendDialogPlate.transform.FindChild("RunkVar").gameObject.GetComponent<UILabel>().text = Convert.ToString(selectUserData["user_level"]);
        // Attaches the OK/Cancel pair for this kind of dialog. Each handler in the pair removes
        // both, and closing by back key removes all pairs through RemoveAllDialogButtonEvents.
        switch ((Button)(int)msg["button"])
        {
            case Button.Delete:
                DialogButtonEventAdd(DeleteOKButton, DeleteCancelButton);
                break;
            case Button.RequestCancel:
                DialogButtonEventAdd(RequestCancelOKButton, RequestCancelCancelButton);
                break;
            case Button.Approval:
                DialogButtonEventAdd(ApprovalOKButton, ApprovalCancelButton);
                break;
            case Button.Refusal:
                DialogButtonEventAdd(RefusalOKButton, RefusalCancelButton);
                break;
            case Button.Request:
                DialogButtonEventAdd(RequestOKButton, RequestCancelButton);
                break;
            default:
                break;
        }
        // The dialog becomes visible only after the icon, texts and handlers are set, one frame
        // after the tap because of SetSkillIcon's yield.
        mFriendDialog.SetActive(true);
    }

    /// <summary>
    /// ButtonDelete
    /// 削除ダイアログを表示
    /// </summary>
    public void ButtonDelete()
    {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        JsonManager.Create("DialogMessage.json", "message", null);
        string deleteFriend = JsonManager.GetDictionary("DIALOG_MSG_FRIEND_DELETE_FRIEND")["jp"].ToString();
        string deleteQuestion = JsonManager.GetDictionary("DIALOG_MSG_FRIEND_DELETE_QUESTION")["jp"].ToString();
        string noSend = JsonManager.GetDictionary("DIALOG_MSG_FRIEND_NO_SEND")["jp"].ToString();
        // SetFriendDialog reads the keys title, msg1, msg2, msg3 and button. The OK-only result
        // dialog uses message1 to message3 instead, so the two formats are not interchangeable.
        Dictionary<string, object> msg = new Dictionary<string, object>()
        {
            { "title", deleteFriend },
            { "msg1", deleteQuestion },
            { "msg2", string.Empty },
            { "msg3", noSend },
            { "button", Button.Delete }
        };
        StartCoroutine(SetFriendDialog(msg));
    }

    /// <summary>
    /// ButtonSearch
    /// ID検索を実行
    /// </summary>
    public void ButtonSearch()
    {
        // The previous result plate is hidden first, so a failed or empty search shows no stale
        // user.
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        GameObject FriendPlate = mSelectFriendFrame.transform.FindChild("IdSearch/FriendPlate").gameObject;
        FriendPlate.SetActive(false);
        string friendId = mSelectFriendFrame.transform.FindChild("IdSearch/IdFriend").GetComponent<UILabel>().text;
        // An empty input does nothing: no request, and no result label.
        if (friendId != string.Empty)
        {
            StartCoroutine(SingletonMonoBehaviour<NetSequence>.instance.friendSearch(friendId,
                (success) =>
                {
                    // The texts are loaded inside the callback because it runs after the request
                    // completes.
                    JsonManager.Create("DialogMessage.json", "message", null);
                    string foundUser = JsonManager.GetDictionary("DIALOG_MSG_FRIEND_FOUND_USER")["jp"].ToString();
                    string notFound = JsonManager.GetDictionary("DIALOG_MSG_FRIEND_NOT_FOUND_USER")["jp"].ToString();
                    if (success == true)
                    {
                        mSelectFriendFrame.transform.FindChild("IdSearch/found").GetComponent<UILabel>().text = foundUser;
                        mSelectFriendFrame.transform.FindChild("IdSearch/found").gameObject.SetActive(true);
                        // The plate is filled by SetSearchFriend from the cached result, and is
                        // shown again there.
                        StartCoroutine(SetSearchFriend());
                    }
                    else
                    {
                        mSelectFriendFrame.transform.FindChild("IdSearch/found").GetComponent<UILabel>().text = notFound;
                        mSelectFriendFrame.transform.FindChild("IdSearch/found").gameObject.SetActive(true);
                    }
                }));
        }
    }

    /// <summary>
    /// ButtonRequestCancel
    /// リクエストキャンセルダイアログを表示
    /// </summary>
    private void ButtonRequestCancel()
    {
        // Used on the Request tab. The confirmation leads to RequestCancelOKButton, which calls
        // friendDelete.
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        JsonManager.Create("DialogMessage.json", "message", null);
        string requestCancel = JsonManager.GetDictionary("DIALOG_MSG_FRIEND_CANCEL")["jp"].ToString();
        string cancelQuestion = JsonManager.GetDictionary("DIALOG_MSG_FRIEND_CANCEL_QUESTION")["jp"].ToString();
        Dictionary<string, object> msg = new Dictionary<string, object>()
        {
            { "title",  requestCancel },
            { "msg1", cancelQuestion },
            { "msg2", string.Empty },
            { "msg3", string.Empty },
            { "button", Button.RequestCancel }
        };
        StartCoroutine(SetFriendDialog(msg));
    }

    /// <summary>
    /// ButtonApproval
    /// リクエスト承認ダイアログを表示
    /// </summary>
    private void ButtonApproval()
    {
        // Used on the Pending tab. The confirmation leads to ApprovalOKButton, which calls
        // friendAccept.
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        JsonManager.Create("DialogMessage.json", "message", null);
        string approval = JsonManager.GetDictionary("DIALOG_MSG_FRIEND_APPROVAL")["jp"].ToString();
        string approvalQusetion = JsonManager.GetDictionary("DIALOG_MSG_FRIEND_APPROVAL_QUESTION")["jp"].ToString();
        Dictionary<string, object> msg = new Dictionary<string, object>() {
            { "title",  approval },
            { "msg1", approvalQusetion },
            { "msg2", string.Empty },
            { "msg3", string.Empty },
            { "button", Button.Approval }
        };
        StartCoroutine(SetFriendDialog(msg));
    }

    /// <summary>
    /// ButtonRefusal
    /// リクエスト拒否ダイアログを表示
    /// </summary>
    public void ButtonRefusal()
    {
        // Also used on the Pending tab. Its OK handler calls friendDelete, the same call that
        // delete and request-cancel use.
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        JsonManager.Create("DialogMessage.json", "message", null);
        string petitionDelete = JsonManager.GetDictionary("DIALOG_MSG_PETITION_DELETE")["jp"].ToString();
        string deleteQuestion = JsonManager.GetDictionary("DIALOG_MSG_PETITION_DELETE_QUESTION")["jp"].ToString();
        string noSend = JsonManager.GetDictionary("DIALOG_MSG_FRIEND_NO_SEND")["jp"].ToString();
        Dictionary<string, object> msg = new Dictionary<string, object>()
        {
            { "title", petitionDelete },
            { "msg1", deleteQuestion },
            { "msg2",  string.Empty },
            { "msg3", noSend },
            { "button", Button.Refusal }
        };
        StartCoroutine(SetFriendDialog(msg));
    }

    /// <summary>
    /// ButtonRequest
    /// 申請ダイアログを表示
    /// </summary>
    private void ButtonRequest()
    {
        // Attached only to the search plate's button, and only when no request has been sent yet.
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        JsonManager.Create("DialogMessage.json", "message", null);
        string application = JsonManager.GetDictionary("DIALOG_MSG_FRIEND_APPLICATION")["jp"].ToString();
        string applicationQuest = JsonManager.GetDictionary("DIALOG_MSG_FRIEND_APPLICATION_QUESTION")["jp"].ToString();
        Dictionary<string, object> msg = new Dictionary<string, object>()
        {
            { "title", application },
            { "msg1", applicationQuest },
            { "msg2", string.Empty },
            { "msg3", string.Empty },
            { "button", Button.Request }
        };
        StartCoroutine(SetFriendDialog(msg));
    }


    /// <summary>
    /// DialogButtonEventAdd
    /// OKボタンとCANCELボタンのイベントの追加
    /// </summary>
    /// <param name="buttonOkEvent">OKのイベント</param>
    /// <param name="buttonCancelEvent">キャンセルのイベント</param>
    private void DialogButtonEventAdd(EventDelegate.Callback buttonOkEvent, EventDelegate.Callback buttonCancelEvent)
    {
        // OKボタン登録
        UIButton buttonOk = mFriendDialog.transform.FindChild("ButtonOk").gameObject.GetComponent<UIButton>();
        // Handlers accumulate on the button's onClick list, so each pair must be removed after
        // use. Every OK and Cancel handler below removes its own pair first.
        EventDelegate.Add(buttonOk.onClick, buttonOkEvent);
        // CANCELボタン登録
        UIButton buttonCancel = mFriendDialog.transform.FindChild("ButtonCancel").gameObject.GetComponent<UIButton>();
        EventDelegate.Add(buttonCancel.onClick, buttonCancelEvent);
        // Switches the dialog to the two-button layout, since the OK-only button may still be
        // visible from a previous result dialog.
        mFriendDialog.transform.FindChild("ButtonOkOnly").gameObject.SetActive(false);
        mFriendDialog.transform.FindChild("ButtonOk").gameObject.SetActive(true);
        mFriendDialog.transform.FindChild("ButtonCancel").gameObject.SetActive(true);
    }

    /// <summary>
    /// DialogButtonEventAdd
    /// OKボタンのイベントの追加
    /// </summary>
    /// <param name="buttonOkOnlyEvent">OKのイベント</param>
    private void DialogButtonEventAdd(EventDelegate.Callback buttonOkOnlyEvent)
    {
        // Only attaches the handler. DialogButtonOkOnlyView also switches the layout.
        UIButton buttonOkOnly = mFriendDialog.transform.FindChild("ButtonOkOnly").gameObject.GetComponent<UIButton>();
        EventDelegate.Add(buttonOkOnly.onClick, buttonOkOnlyEvent);
    }

    /// <summary>
    /// DialogButtonEventRemove
    /// OKボタンとCANCELボタンのイベントの削除
    /// </summary>
    /// <param name="buttonOkEvent">OKのイベント</param>
    /// <param name="buttonCancelEvent">キャンセルのイベント</param>
    private void DialogButtonEventRemove(EventDelegate.Callback buttonOkEvent, EventDelegate.Callback buttonCancelEvent)
    {
        // OKボタン登録
        UIButton buttonOk = mFriendDialog.transform.FindChild("ButtonOk").gameObject.GetComponent<UIButton>();
        // Removes the pair that DialogButtonEventAdd attached. A handler that is not in the list
        // leaves it unchanged.
        EventDelegate.Remove(buttonOk.onClick, buttonOkEvent);
        // CANCELボタン登録
        UIButton buttonCancel = mFriendDialog.transform.FindChild("ButtonCancel").gameObject.GetComponent<UIButton>();
        EventDelegate.Remove(buttonCancel.onClick, buttonCancelEvent);
    }

    /// <summary>
    /// DialogButtonEventRemove
    /// OKボタンのイベントの削除
    /// </summary>
    /// <param name="buttonOkOnlyEvent">OKのイベント</param>
    private void DialogButtonEventRemove(EventDelegate.Callback buttonOkOnlyEvent)
    {
        UIButton buttonOkOnly = mFriendDialog.transform.FindChild("ButtonOkOnly").gameObject.GetComponent<UIButton>();
        // Counterpart of the single-argument DialogButtonEventAdd.
        EventDelegate.Remove(buttonOkOnly.onClick, buttonOkOnlyEvent);
    }

    /// <summary>
    /// RemoveAllDialogButtonEvents
    /// OKボタンとCANCELボタンの全イベントの削除
    /// </summary>
    private void RemoveAllDialogButtonEvents()
    {
        // Removes every pair SetFriendDialog can attach, because the back-key path does not know
        // which kind of dialog is open.
        DialogButtonEventRemove(DeleteOKButton, DeleteCancelButton);
        DialogButtonEventRemove(RequestCancelOKButton, RequestCancelCancelButton);
        DialogButtonEventRemove(ApprovalOKButton, ApprovalCancelButton);
        DialogButtonEventRemove(RefusalOKButton, RefusalCancelButton);
        DialogButtonEventRemove(RequestOKButton, RequestCancelButton);
    }

    /// <summary>
    /// DialogButtonOkOnlyView
    /// OKだけのダイアログ表示
    /// </summary>
    /// <param name="msg">ダイアログメッセージ</param>
    private void DialogButtonOkOnlyView(Dictionary<string, object> msg)
    {
        // Reuses the same friend dialog for the result message. After an OK handler hides it, this
        // shows it again with only the OK button, whose handler is CommonOKOnlyButton.
        mFriendDialog.SetActive(true);
        mFriendDialog.transform.FindChild("ButtonOkOnly").gameObject.SetActive(true);
        mFriendDialog.transform.FindChild("ButtonOk").gameObject.SetActive(false);
        mFriendDialog.transform.FindChild("ButtonCancel").gameObject.SetActive(false);
        DialogButtonEventAdd(CommonOKOnlyButton);
        // Convert.ToString lets the message values be any type. The message1 key is built from the
        // user name plus a text.
        mFriendDialog.transform.FindChild("CommonWindow/TitleBg/HeaderText").GetComponent<UILabel>().text = Convert.ToString(msg["title"]);
        mFriendDialog.transform.FindChild("Message1").GetComponent<UILabel>().text = Convert.ToString(msg["message1"]);
        mFriendDialog.transform.FindChild("Message2").GetComponent<UILabel>().text = Convert.ToString(msg["message2"]);
        mFriendDialog.transform.FindChild("Message3").GetComponent<UILabel>().text = Convert.ToString(msg["message3"]);
    }
    #endregion

    #region LoadingDialogOnOff
    /// <summary>
    /// LoadingDialogOn
    /// ローディングオンダイアログの表示
    /// </summary>
    private void LoadingDialogOn()
    {
        // Stores the time in the startDt field, which LoadingDialogOff measures from.
        startDt = DateTime.Now;
    }

    /// <summary>
    /// LoadingDialogOff
    /// オフ表示処理
    /// </summary>
    private IEnumerator LoadingDialogOff()
    {
        // Waits until LOADING_DIALOG_TIME seconds have passed since LoadingDialogOn. Example: 0.2
        // s elapsed gives a 0.3 s wait plus one frame, then the loop checks again and ends.
        while (true)
        {
            endDt = DateTime.Now;
            // 経過時間の算出
            double time = (endDt - startDt).TotalSeconds;
            // ダイアログの表示を 0.5 秒以上する
            if (time >= LOADING_DIALOG_TIME)
            {
                yield break;
            }
            else
            {
                double sleepTime = LOADING_DIALOG_TIME - time;
                yield return new WaitForSeconds((float)sleepTime);
                yield return null;
            }
        }
    }
    #endregion

    #region DialogApishell
    /// <summary>
    /// DeleteOKButton
    /// 解除ダイアログのOkボタンが押された場合の処理
    /// </summary>
    public void DeleteOKButton()
    {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        // The pair is removed before anything else so that a second tap, or the next dialog,
        // cannot run this handler again.
        DialogButtonEventRemove(DeleteOKButton, DeleteCancelButton);
        mFriendDialog.SetActive(false);
        // The user_id is converted to int for friendDelete. The value comes from selectUserData,
        // which was filled when the dialog opened.
        StartCoroutine(SingletonMonoBehaviour<NetSequence>.instance.friendDelete(Convert.ToInt32(selectUserData["user_id"]),
            (success) =>
            {
                if (success == true)
                {
                    // Only the copied record in selectUserData is updated. userDataAll keeps its
                    // own dictionary, which the refresh after CommonOKOnlyButton rebuilds.
                    selectUserData["friend_status"] = (long)FriendStatus.FriendStatusNone;
                    // Counts the removed plate off the page, so the refresh may go back a page if
                    // this was the last row on it.
                    SubViewUserList();
                    JsonManager.Create("DialogMessage.json", "message", null);
                    string deleteFriend = JsonManager.GetDictionary("DIALOG_MSG_FRIEND_DELETE_FRIEND")["jp"].ToString();
                    string deleteFriend2 = JsonManager.GetDictionary("DIALOG_MSG_FRIEND_DELETE_FRIEND_02")["jp"].ToString();
                    string noSend = JsonManager.GetDictionary("DIALOG_MSG_FRIEND_NO_SEND")["jp"].ToString();
                    Dictionary<string, object> msg = new Dictionary<string, object>()
                    {
                        { "title", deleteFriend },
                        { "message1", selectUserData["user_name"] + deleteFriend2 },
                        { "message2", string.Empty },
                        { "message3", noSend }
                    };
                    // The result dialog's OK button runs CommonOKOnlyButton, which reloads the
                    // current tab.
                    DialogButtonOkOnlyView(msg);
                }
                else
                {
                    // NetSequenceでAPIエラーは表示するので、処理しない
                }
            }));
    }

    /// <summary>
    /// DeleteCancelButton
    /// 解除ダイアログのCancelボタンが押された場合の処理
    /// </summary>
    public void DeleteCancelButton()
    {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0002");
        // Cancel removes the same pair as OK, so no handler stays on the buttons.
        DialogButtonEventRemove(DeleteOKButton, DeleteCancelButton);
        mFriendDialog.SetActive(false);
    }

    /// <summary>
    /// RequestCancelOKButton
    /// 申請キャンセルダイアログのOkボタンが押された場合の処理
    /// </summary>
    public void RequestCancelOKButton()
    {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        DialogButtonEventRemove(RequestCancelOKButton, RequestCancelCancelButton);
        mFriendDialog.SetActive(false);
        // Cancelling an incoming request uses the same delete call as removing a friend.
        StartCoroutine(SingletonMonoBehaviour<NetSequence>.instance.friendDelete(Convert.ToInt32(selectUserData["user_id"]),
            (success) =>
            {
                if (success == true)
                {
                    // Same bookkeeping as DeleteOKButton: the copied status is set to none and one
                    // plate is counted off the page.
                    selectUserData["friend_status"] = (long)FriendStatus.FriendStatusNone;
                    SubViewUserList();
                    JsonManager.Create("DialogMessage.json", "message", null);
                    string requestCancel = JsonManager.GetDictionary("DIALOG_MSG_FRIEND_CANCEL")["jp"].ToString();
                    string requestCancel2 = JsonManager.GetDictionary("DIALOG_MSG_FRIEND_CANCEL_02")["jp"].ToString();
                    Dictionary<string, object> msg = new Dictionary<string, object>()
                    {
                        { "title",  requestCancel },
                        { "message1", selectUserData["user_name"] + requestCancel2 },
                        { "message2", string.Empty },
                        { "message3", string.Empty }
                    };
                    DialogButtonOkOnlyView(msg);
                }
                else
                {
                    // NetSequenceでAPIエラーは表示するので、処理しない
                }
            }));
    }

    /// <summary>
    /// RequestCancelCancelButton
    /// 申請キャンセルダイアログのCancelボタンが押された場合の処理
    /// </summary>
    public void RequestCancelCancelButton()
    {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0002");
        // Removes the request-cancel pair and closes the dialog without a request.
        DialogButtonEventRemove(RequestCancelOKButton, RequestCancelCancelButton);
        mFriendDialog.SetActive(false);
    }

    /// <summary>
    /// ApprovalOKButton
    /// 承認ダイアログのOkボタンが押された場合の処理
    /// </summary>
    public void ApprovalOKButton()
    {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        DialogButtonEventRemove(ApprovalOKButton, ApprovalCancelButton);
        mFriendDialog.SetActive(false);
        // Accepts the pending user whose record was copied when the dialog opened.
        StartCoroutine(SingletonMonoBehaviour<NetSequence>.instance.friendAccept(Convert.ToInt32(selectUserData["user_id"]),
            (success) =>
            {
                if (success == true)
                {
                    // The accepted user leaves the pending list, so the page count drops here too.
                    selectUserData["friend_status"] = (long)FriendStatus.FriendStatusAccepted;
                    SubViewUserList();
                    JsonManager.Create("DialogMessage.json", "message", null);
                    string approval = JsonManager.GetDictionary("DIALOG_MSG_FRIEND_APPROVAL")["jp"].ToString();
                    string approval2 = JsonManager.GetDictionary("DIALOG_MSG_FRIEND_APPROVAL_02")["jp"].ToString();
                    Dictionary<string, object> msg = new Dictionary<string, object>()
                    {
                        { "title", approval },
                        { "message1", selectUserData["user_name"] + approval2 },
                        { "message2", string.Empty },
                        { "message3", string.Empty }
                    };
                    DialogButtonOkOnlyView(msg);
                }
                else
                {
                    // NetSequenceでAPIエラーは表示するので、処理しない
                }
            }));
    }

    /// <summary>
    /// ApprovalCancelButton
    /// 承認ダイアログのCancelボタンが押された場合の処理
    /// </summary>
    public void ApprovalCancelButton()
    {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0002");
        // Removes the approval pair and closes the dialog without a request.
        DialogButtonEventRemove(ApprovalOKButton, ApprovalCancelButton);
        mFriendDialog.SetActive(false);
    }

    /// <summary>
    /// ApprovalOKOnlyButton
    /// 承認ダイアログのメッセージ表示のOKボタンが押された時の処理
    /// </summary>
    public void ApprovalOKOnlyButton()
    {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        // Removes itself from the OK-only button and closes the dialog without reloading.
        DialogButtonEventRemove(ApprovalOKOnlyButton);
        mFriendDialog.SetActive(false);
    }

    /// <summary>
    /// RefusalOKButton
    /// 拒否ダイアログのOkボタンが押された場合の処理
    /// </summary>
    public void RefusalOKButton()
    {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        DialogButtonEventRemove(RefusalOKButton, RefusalCancelButton);
        mFriendDialog.SetActive(false);
        // Refusing a pending user also uses friendDelete.
        StartCoroutine(SingletonMonoBehaviour<NetSequence>.instance.friendDelete(Convert.ToInt32(selectUserData["user_id"]),
            (success) =>
            {
                if (success == true)
                {
                    selectUserData["friend_status"] = (long)FriendStatus.FriendStatusNone;
                    SubViewUserList();
                    JsonManager.Create("DialogMessage.json", "message", null);
                    string petitionDelete = JsonManager.GetDictionary("DIALOG_MSG_PETITION_DELETE")["jp"].ToString();
                    string petitionDelete2 = JsonManager.GetDictionary("DIALOG_MSG_PETITION_DELETE_02")["jp"].ToString();
                    string noSend = JsonManager.GetDictionary("DIALOG_MSG_FRIEND_NO_SEND")["jp"].ToString();
                    Dictionary<string, object> msg = new Dictionary<string, object>()
                    {
                        { "title", petitionDelete },
                        { "message1", selectUserData["user_name"] + petitionDelete2 },
                        { "message2",  string.Empty },
                        { "message3", noSend }
                    };
                    DialogButtonOkOnlyView(msg);
                }
                else
                {
                    // NetSequenceでAPIエラーは表示するので、処理しない
                }
            }));
    }

    /// <summary>
    /// RefusalCancelButton
    /// 拒否ダイアログのCancelボタンが押された場合の処理
    /// </summary>
    public void RefusalCancelButton()
    {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0002");
        // Removes the refusal pair and closes the dialog without a request.
        DialogButtonEventRemove(RefusalOKButton, RefusalCancelButton);
        mFriendDialog.SetActive(false);
    }

    /// <summary>
    /// RequestOKButton
    /// 申請ダイアログのOKボタンが押された場合の処理
    /// </summary>
    public void RequestOKButton()
    {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        DialogButtonEventRemove(RequestOKButton, RequestCancelButton);
        mFriendDialog.SetActive(false);
        // Sends the request for the user shown on the search plate.
        StartCoroutine(SingletonMonoBehaviour<NetSequence>.instance.friendRequest(Convert.ToInt32(selectUserData["user_id"]),
            (success) =>
            {
                if (success == true)
                {
                    JsonManager.Create("DialogMessage.json", "message", null);
                    string application = JsonManager.GetDictionary("DIALOG_MSG_FRIEND_APPLICATION")["jp"].ToString();
                    string application2 = JsonManager.GetDictionary("DIALOG_MSG_FRIEND_APPLICATION_SEND")["jp"].ToString();
                    // There is no SubViewUserList call here: the search plate is not part of the
                    // paged list. CommonOKOnlyButton reruns the search, which then shows the
                    // pending state.
                    selectUserData["friend_status"] = (long)FriendStatus.FriendStatusRequested;
                    Dictionary<string, object> msg = new Dictionary<string, object>()
                    {
                        { "title", application },
                        { "message1", application2 },
                        { "message2", string.Empty },
                        { "message3", string.Empty }
                    };
                    DialogButtonOkOnlyView(msg);
                }
                else
                {
                    // NetSequenceでAPIエラーは表示するので、処理しない
                }
            }));
    }

    /// <summary>
    /// RequestCancelButton
    /// 申請ダイアログのCancelボタンが押された場合の処理
    /// </summary>
    public void RequestCancelButton()
    {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0002");
        // Removes the request pair and closes the dialog without a request.
        DialogButtonEventRemove(RequestOKButton, RequestCancelButton);
        mFriendDialog.SetActive(false);
    }

    /// <summary>
    /// CommonOKOnlyButton
    /// </summary>
    public void CommonOKOnlyButton()
    {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        DialogButtonEventRemove(CommonOKOnlyButton);
        mFriendDialog.SetActive(false);
        // Reloads whatever tab is active so the list reflects the change. List tabs drop their old
        // plates and fetch mCurrentPage, which SubViewUserList may have lowered. Search reruns the
        // ID search with the text still in the input.
        switch (mTab)
        {
            case TabName.Friend:
                UninitFriend();
                StartCoroutine(SetFriend());
                break;
            case TabName.Request:
                UninitRequest();
                StartCoroutine(SetRequest());
                break;
            case TabName.Pending:
                UninitPending();
                StartCoroutine(SetPending());
                break;
            case TabName.Search:
                ButtonSearch();
                break;
            default:
                break;
        }
    }
    #endregion

    #region UnInit
    /// <summary>
    /// DeleteUserPrefab
    /// フレンド表示領域のネームプレートを消す
    /// </summary>
    /// <param name="numUser">表示ユーザ数</param>
    private void DeleteUserPrefab(int numUser)
    {
        // Tries names with suffixes 0 through numUser-1. numUser is the full row count of the last
        // reply, which is at least the number of plates built (ten at most), so every built plate
        // is covered. Destroy takes effect at the end of the frame.
        for (int i = 0; i < numUser; i++)
        {
            if (mGrid && mGrid.transform.FindChild("FriendPlate" + string.Format("{0:D3}", i)))
            {
                Destroy(mGrid.transform.FindChild("FriendPlate" + string.Format("{0:D3}", i)).gameObject);
            }
        }
    }

    /// <summary>
    /// UninitFriend
    /// フレンド選択タブの終了処理
    /// </summary>
    private void UninitFriend()
    {
        // mNumFriend is the row count of the last Friend render.
        DeleteUserPrefab(mNumFriend);
    }

    /// <summary>
    /// UninitRequest
    /// リクエスト選択タブの終了処理
    /// </summary>
    private void UninitRequest()
    {
        // mNumRequest is the row count of the last Request render.
        DeleteUserPrefab(mNumRequest);
    }

    /// <summary>
    /// UninitPending
    /// 申請待ち選択タブの終了処理
    /// </summary>
    private void UninitPending()
    {
        // mNumPending is the row count of the last Pending render.
        DeleteUserPrefab(mNumPending);
    }

    /// <summary>
    /// UninitSearch
    /// IDサーチ選択タブの終了処理
    /// </summary>
    private void UninitSearch()
    {
        // Hides the result plate and then the whole ID search panel.
        GameObject friendPlate = mSelectFriendFrame.transform.FindChild("IdSearch/FriendPlate").gameObject;
        friendPlate.SetActive(false);
        mSelectFriendFrame.transform.FindChild("IdSearch").gameObject.SetActive(false);
    }
    #endregion

    #region UnInitUserHomeView
    /// <summary>
    /// UnInitUserHomeView
    /// ユーザホームから遷移してきた時、初期に戻す
    /// </summary>
    private void UninitUserHomeView()
    {
        // Destroys the held character prefab if one exists, then resets the skill icon and turns
        // off its collider.
        if (mCharaPrefab != null)
        {
            Destroy(mCharaPrefab.gameObject);
        }
        InitSkillIconProperties(mSkillIcon);
        UninitSkillIcon();
    }
    #endregion

    /// <summary>
    /// AddSelectUserData
    /// 選択されたフレンドを格納する
    /// </summary>
    /// <param name="targetDataAll"></param>
    private void AddSelectUserData(Dictionary<string, Dictionary<string, object>> targetDataAll)
    {
        // The previous selection is cleared first. If neither name below matches, selectUserData
        // stays empty, and callers that then read user_id get a KeyNotFoundException.
        selectUserData.Clear();
        // Accepts the tapped object's own name, as when the plate itself is tapped, or its
        // parent's name, as for the delete and approval buttons inside a plate. A delete button
        // under a plate named with "003" finds that plate's record.
        if (targetDataAll.ContainsKey(UIButton.current.gameObject.transform.parent.name) || targetDataAll.ContainsKey(UIButton.current.name))
        {
            foreach (KeyValuePair<string, Dictionary<string, object>> outer in targetDataAll)
            {
                if (outer.Key == UIButton.current.gameObject.transform.parent.name || outer.Key == UIButton.current.name)
                {
                    foreach (KeyValuePair<string, object> inner in outer.Value)
                    {
                        // Entries are copied one by one into selectUserData. Later status changes
                        // made there do not alter the dictionary held in userDataAll.
                        selectUserData.Add(inner.Key, inner.Value);
                    }
                }
            }
        }
    }

    /// <summary>
    /// DebugForEach
    /// 引数のデータの内容を表示する
    /// 主にネットワーク通信する前の情報をリストに載せているかどうか
    /// の確認用に使う
    /// </summary>
    /// <param name="datas"></param>
    /// <param name="msg"></param>
    public void DebugForEach(List<UserInfo> datas, string msg)
    {
        // Concatenating the list prints its type name, not its contents. The loop below logs five
        // fields of each entry with a running index.
        Debug.Log("+-+-+-+-+-+-+-+-+-+-+-+-+- " + msg + " << Start >> +-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-");
        Debug.Log("!!!!!!!!!! <<<<< " + datas + " >>>>> のデバッグ表示開始!!");
        int counter = 0;
        foreach (UserInfo userInfo in datas)
        {
            Debug.Log("userId  " + counter + " : " + userInfo.mUserId);
            Debug.Log("name    " + counter + " : " + userInfo.mUserName);
            Debug.Log("level   " + counter + " : " + userInfo.mLevel);
            Debug.Log("loginAt " + counter + " : " + userInfo.mLoginAt);
            Debug.Log("friendAt" + counter + " : " + userInfo.mFriendAt);
            counter++;
        }
        Debug.Log("+-+-+-+-+-+-+-+-+-+-+-+-+- " + msg + " << End >> +-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-");
    }

    /// <summary>
    /// Swipe
    /// フリックの処理
    /// </summary>
    private void Swipe(long status)
    {
        // 横方向の移動量
        if (status == -1)
        {
            // -1 moves back a page and 1 moves forward; any other value does nothing. The
            // FriendManager is looked up on CenterAnchor, so one must be attached to that object.
            Debug.Log("Swipe Left");
            GameObject bottomSprite = GameObject.Find("CenterAnchor");
            bottomSprite.GetComponent<FriendManager>().OnBackButton();
        }
        else if (status == 1)
        {
            Debug.Log("Swipe Right");
            GameObject bottomSprite = GameObject.Find("CenterAnchor");
            bottomSprite.GetComponent<FriendManager>().OnNextButton();
        }
    }

    /// <summary>
    /// 1ページ目表示
    /// </summary>
    public void OnFirstButton()
    {
        // mPushButton is static and set until SetUserListView finishes or the list request fails,
        // so only one page change runs at a time.
        if (mPushButton == true)
        {
            // Other page requests are ignored while one is in progress.
            return;
        }
        mPushButton = true;
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        // Sets mCurrentPage to 1 and starts ChangePage, which drops the old plates and fetches
        // that page.
        mCurrentPage = 1;
        ChangePage();
    }

    /// <summary>
    /// 戻るボタン
    /// </summary>
    public void OnBackButton()
    {
        if (mPushButton == true)
        {
            return;
        }
        mPushButton = true;
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        // No lower-bound check here. On page 1, SetButtonStatus shows the ButtonBackDis overlay on
        // this button.
        mCurrentPage--;
        ChangePage();
    }

    /// <summary>
    /// 次へボタン
    /// </summary>
    public void OnNextButton()
    {
        if (mPushButton == true)
        {
            return;
        }
        mPushButton = true;
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        // No upper-bound check here. On the last page, SetButtonStatus shows the ButtonNextDis
        // overlay.
        mCurrentPage++;
        ChangePage();
    }

    /// <summary>
    /// 最終ページ表示
    /// </summary>
    public void OnLastButton()
    {
        if (mPushButton == true)
        {
            return;
        }
        mPushButton = true;
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        // The last page comes from the previous list reply held by Friend.instance.
        mCurrentPage = Friend.instance.getLastPage();
        ChangePage();
    }

    /// <summary>
    /// ページ切り替え
    /// </summary>
    private void ChangePage()
    {
        // Resets the loading timer and hides the list before the old plates are removed and the
        // new page is fetched. A tab with no case here (Search) fetches nothing.
        LoadingDialogOn();
        mScrollBar.SetActive(false);
        mSelectFriendFrame.transform.FindChild("ScrollWindow").gameObject.SetActive(false);
        switch (mTab)
        {
            case TabName.Friend:
                UninitFriend();
                StartCoroutine(SetFriend());
                break;
            case TabName.Request:
                UninitRequest();
                StartCoroutine(SetRequest());
                break;
            case TabName.Pending:
                UninitPending();
                StartCoroutine(SetPending());
                break;
        }
    }

    /// <summary>
    /// SetPage
    /// ページネーション表示と、移動ボタン活性・非活性設定
    /// </summary>
    /// <param name="currentPage">現在ページ数</param>
    private void SetPage(GameObject parentObj, long currentPage)
    {
        // A last page of 0 from an empty reply is shown as 1. An empty list reads "1/1", and page
        // 2 of 5 reads "2/5".
        long lastPage = Friend.instance.getLastPage();
        lastPage = lastPage == 0 ? 1 : lastPage;
        Debug.Log("lastPage : " + lastPage);
        parentObj.transform.FindChild("NowPage").GetComponent<UILabel>().text = currentPage + "/" + lastPage;
        SetButtonStatus(parentObj, currentPage, lastPage);
    }

    /// <summary>
    /// SetButtonStatus
    /// 移動ボタン活性・非活性設定
    /// </summary>
    /// <param name="currentPage">現在ページ</param>
    /// <param name="lastPage">最終ページ</param>
    private void SetButtonStatus(GameObject parentObj, long currentPage, long lastPage)
    {
        Debug.Log("currentPage : " + currentPage);
        Debug.Log("lastPage : " + lastPage);
        // １ページのみの場合は全て比活性
        if (lastPage < 2)
        {
            // Active "Dis" children mark a button as disabled. With fewer than two pages, all four
            // are disabled.
            parentObj.transform.FindChild("ButtonFirst/ButtonFirstDis").gameObject.SetActive(true);
            parentObj.transform.FindChild("ButtonBack/ButtonBackDis").gameObject.SetActive(true);
            parentObj.transform.FindChild("ButtonNext/ButtonNextDis").gameObject.SetActive(true);
            parentObj.transform.FindChild("ButtonLast/ButtonLastDis").gameObject.SetActive(true);
        }
        else if (currentPage == 1)
        {
            // Page 1 of 5 disables first and back, and enables next and last.
            parentObj.transform.FindChild("ButtonFirst/ButtonFirstDis").gameObject.SetActive(true);
            parentObj.transform.FindChild("ButtonBack/ButtonBackDis").gameObject.SetActive(true);
            parentObj.transform.FindChild("ButtonNext/ButtonNextDis").gameObject.SetActive(false);
            parentObj.transform.FindChild("ButtonLast/ButtonLastDis").gameObject.SetActive(false);
        }
        else if (currentPage == lastPage)
        {
            // Page 5 of 5 disables next and last, and enables first and back.
            parentObj.transform.FindChild("ButtonFirst/ButtonFirstDis").gameObject.SetActive(false);
            parentObj.transform.FindChild("ButtonBack/ButtonBackDis").gameObject.SetActive(false);
            parentObj.transform.FindChild("ButtonNext/ButtonNextDis").gameObject.SetActive(true);
            parentObj.transform.FindChild("ButtonLast/ButtonLastDis").gameObject.SetActive(true);
        }
        else
        {
            // A middle page, such as 3 of 5, enables all four buttons.
            parentObj.transform.FindChild("ButtonFirst/ButtonFirstDis").gameObject.SetActive(false);
            parentObj.transform.FindChild("ButtonBack/ButtonBackDis").gameObject.SetActive(false);
            parentObj.transform.FindChild("ButtonNext/ButtonNextDis").gameObject.SetActive(false);
            parentObj.transform.FindChild("ButtonLast/ButtonLastDis").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// SetTabName
    /// 引数のシーン名を現在表示ページのセット
    /// </summary>
    /// <param name="tabName">タブ名</param>
    private void SetTabName(TabName tabName)
    {
        // mTab drives this instance's tab switches. The static mSubScene is also updated, and
        // SetOtherHome copies it into FriendSceneData.
        mTab = tabName;
        mSubScene = (SubScene)tabName;
        Debug.Log("mSubScene : " + mSubScene);

        // ヘッダーのヒント表示切替拡張
        TopMenuHeader.CheckHint();
    }

    /// <summary>
    /// SubViewUserList
    /// 表示ユーザ数減算
    /// </summary>
    private void SubViewUserList()
    {
        // Example: page 3 shows 1 plate, and one removal brings the count to 0, so mCurrentPage
        // becomes 2. With 4 plates the count becomes 3 and the page stays. Page 1 never goes below
        // 1.
        FriendSceneData.mBeforeCurrentPageView--;
        if (FriendSceneData.mBeforeCurrentPageView <= 0)
        {
            mCurrentPage = Math.Max(1, mCurrentPage - 1);
        }
    }
}
