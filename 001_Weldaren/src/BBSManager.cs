/*
 * Runs a message board screen that shows one page of greeting messages, either the user's own
 * board or another user's. Start resolves the scene objects and sets the header, and
 * InitFirstSetUp starts the first LoadBBS. LoadBBS clears the grid with onDestroy, fetches a page
 * through NetSequence.greetingGet and builds one plate per message with CreatePrefab. Each plate's
 * data is stored in mPrefabDataAll under the plate's name, so the delete and icon taps can find it
 * again through AddSelectPrefabData and UIButton.current. The paging buttons change mCurrentPage
 * and reload, and mLoadId makes a newer load cancel an older one. The static flags
 * mButtonProvision and mPushBackButton gate button presses and the Android back key.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Tools;
using Network;

public class BBSManager : MonoBehaviour
{
    //ページに表示するプレートの最大数
    private const int PAGE_MAX_NUM = 20;
    //ボタン入力できるまでの時間
    private const float PROVISION_WAIT = 0.5f;
	
    /// <summary>
    /// Plates instantiated for the current page, destroyed and emptied by onDestroy before each
    /// load.
    /// </summary>
    private List<GameObject> mGridIconList = new List<GameObject>();
    /// <summary>
    /// Static, so the value outlives this instance; it is set after the header for own or other
    /// board is resolved.
    /// </summary>
    public static SubScene mSubScene;
	private delegate void CallBackReturnButton ();

    //シーン参照オブジェクト
    private SceneResources mSceneResources;

    //リソースオブジェクト
    private UnityEngine.Object mResBBSPlateUser;
    private UnityEngine.Object mResBBSPlateFriend;

    //ゲームオブジェクト(Dialog)
    private GameObject mDialogPanel;
    private GameObject mLoadingDialog;
    private GameObject mCommonOkCancelDialog;
    private GameObject mGetPointDialog;
    private GameObject mBottomAnchorFrame;
    private GameObject mTickerFrame;
    private string mTickerText;

    //ゲームオブジェクト(BBS)
    private GameObject mBBS;
    private GameObject mWindowBBS;
    private GameObject mScrollView;
    private GameObject mGridBBS;
    private GameObject mTopButton;
    private GameObject mButtonFirst;
    private GameObject mButtonBack;
    private GameObject mButtonNext;
    private GameObject mButtonLast;

    //選択したプレートに紐付いてるデータ
    private Dictionary<string, object> mSelectPrefabData;
    /// <summary>
    /// Plate data keyed by plate name, for example "BBSPlate023"; Dictionary.Add throws on a
    /// repeated name, so onDestroy must clear it before a page is rebuilt.
    /// </summary>
    private Dictionary<string, Dictionary<string, object>> mPrefabDataAll;

    private Int64 mMyUserId;
	/// <summary>
	/// One-based page index sent to greetingGet; the paging buttons set it and then reload.
	/// </summary>
	private Int64 mCurrentPage = 1;
    /// <summary>
    /// Count of plates built in the current load; CreatePrefab uses it for naming and for the
    /// single-plate scroll reset.
    /// </summary>
    private int mPagePrefabNum;
    //最新の掲示板読み込みの識別番号
    private int mLoadId;
	/// <summary>
	/// Friend records from the latest greeting fetch, scanned by SetFriendIcon for each plate.
	/// </summary>
	private List<object> mFriendsData;

    //ボタン入力の制御を行うBool
    private static bool mButtonProvision = false;
	/// <summary>
	/// While true, AndroidCallBackReturnButton ignores the back key; only the end of LoadBBS sets
	/// it false.
	/// </summary>
	private static bool mPushBackButton = true;

    /// <summary>
    /// InitFirstSetUp must run first, because it finds the objects that every later handler uses.
    /// </summary>
    void Start ()
    {
        InitFirstSetUp();
        //ボタン入力を制御
        StartCoroutine (WaitButtonProvision (PROVISION_WAIT));
    }

    void Update ()
    {
		//----------------------------------
		//ティッカー
		//----------------------------------
		if (mTickerFrame != null) {
			ViewCommon.setTickerLabel (mTickerFrame, mTickerText);
		}
        // Polled every frame; GetKey reports a held key on each frame, so the handler relies on
        // mPushBackButton to act once per press.
        AndroidCallBackReturnButton();
	}
	
	//Android端末でのバック（戻る）ボタンの入力制御
    private void AndroidCallBackReturnButton()
    {
        // Both gates must be open: the start-up or return wait has passed, and a load has finished
        // since the last press.
        if (!mButtonProvision || mPushBackButton)
        {
            return;
        }

        // WindowsEditor is included so the Escape key can test this path in the editor.
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor)
        {
            if (Input.GetKey(KeyCode.Home) || Input.GetKey(KeyCode.Escape) || Input.GetKey(KeyCode.Menu))
            {
            	
				// Set at once so that the next frames of the same held key do nothing.
				mPushBackButton = true;
				//ダイアログが有れば表示している物を非表示にする
                foreach(Transform child in GameObject.Find("DialogPanel").transform)
                {
                    GameObject childObject = child.gameObject;
                    if (childObject.activeInHierarchy || childObject.activeSelf)
                    {
                        //キャンセルボタン
                        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
						StartCoroutine (WaitTermProvision (PROVISION_WAIT));
						
                        // SideWall is skipped and the scan goes on, LoadingDialog swallows the
                        // press, and any other active child is hidden, after which the method
                        // returns without navigating.
                        switch (childObject.name)
						{
							case "SideWall":
                            break;

                            case "LoadingDialog":
							return;

                            default:
							childObject.SetActive(false);
							return;
                        }
                    }
                }
				
				//戻る処理
				CallBackReturnButton callBackReturnButton = null;
				// OnReturnButton also checks mButtonProvision and restarts the wait, so this path
				// and the on-screen button share one throttle.
				callBackReturnButton = OnReturnButton;
				CallBackReturnAdvance(callBackReturnButton);
            }
        }
    }
	
	private void CallBackReturnAdvance(CallBackReturnButton ReturnButton)
	{
		ReturnButton();
		//暫くバック（戻る）ボタンの入力を制御
		StartCoroutine(WaitTermProvision(PROVISION_WAIT));
	}

    //ボタン入力を一時的に制御する為の時間を稼ぐ
    private IEnumerator WaitButtonProvision (float WaitTime)
    {
        // Static flag, so every instance shares the gate; a new wait started during an old one
        // leaves it false until the later wait ends.
        mButtonProvision = false;
        yield return new WaitForSeconds (WaitTime);
        mButtonProvision = true;
    }

	//一時的に制御する為の時間を稼ぐ
    private IEnumerator WaitTermProvision (float WaitTime)
    {
        yield return new WaitForSeconds (WaitTime);
    }
	
	private void InitFirstSetUp()
	{
		// Blocks the back key until the first LoadBBS has finished filling the grid.
		mPushBackButton = true;
		//-----------------------------------------------
		//リソースオブジェクト
		//-----------------------------------------------
		GameObject resources = GameObject.Find("SceneResources");
		if(resources != null){
			// mSceneResources stays null if no SceneResources object exists; the scene changes and
			// skill icon paths depend on it.
			mSceneResources = resources.GetComponent(typeof(SceneResources)) as SceneResources;
		}
		mResBBSPlateUser = Resources.Load("Friend/BBSPlateUser");
		mResBBSPlateFriend = Resources.Load("Friend/BBSPlateFrend");

        //-----------------------------------------------
        //ゲームオブジェクト
        //-----------------------------------------------
        FindObject();

        mSelectPrefabData = new Dictionary<string, object>();
        mPrefabDataAll = new Dictionary<string, Dictionary<string, object>>();
        // The cached user record from the network layer; Convert.ToInt64 accepts any boxed numeric
        // type for user_id.
        var my_user = Network.NetworkTask<Network.User>.instance.getUser() as Dictionary<string, object>;

        mMyUserId = Convert.ToInt64(my_user["user_id"]);
        // Keeps the board this screen opened on, because SetOtherHome later overwrites
        // mSelectUserId before leaving, and OnReturnButton needs the original.
        BBSSceneData.mNowBBSUserId = SingletonMonoBehaviour<BBSSceneData>.instance.GetSelectUserId();

        // Loads the message table that the following GetDictionary lookups read from.
        JsonManager.Create("BBSMessage.json", "message", null);
        //自分の掲示板か？
        if (SingletonMonoBehaviour<BBSSceneData>.instance.GetSelectUserId() == mMyUserId)
        {
            NGUIMisc.setLabel("TopAnchor/TopMenuButtonBg/Header_Label", JsonManager.GetDictionary("BBS_MSG_07")["jp"].ToString());
            mSubScene = SubScene.MyBBS;
            // ヘッダのメッセージを取得する
            TopMenuHeader.CheckHint();
        }
        else
        {
            //相手の名前を取得しタイトルに設定
            StartCoroutine(NetSequence.instance.otherHome(BBSSceneData.mSelectUserId, (success) =>
            {
                // The header is set only when the fetch finishes; on failure it shows the
                // BBS_MSG_07 label and mSubScene keeps its previous value.
                if (success)
                {
                    var other_user = Network.NetworkTask<Network.Home>.instance.getOtherUser() as Dictionary<string, object>;
                    NGUIMisc.setLabel("TopAnchor/TopMenuButtonBg/Header_Label", Convert.ToString(other_user["user_name"]) + JsonManager.GetDictionary("BBS_MSG_02")["jp"].ToString());
                    mSubScene = SubScene.OtherBBS;
                    // ヘッダのメッセージを取得する
                    TopMenuHeader.CheckHint();
                }
                else
                {
                    NGUIMisc.setLabel("TopAnchor/TopMenuButtonBg/Header_Label", JsonManager.GetDictionary("BBS_MSG_07")["jp"].ToString());
                }
            }));
        }

        // mTickerText stays null until this finishes, and Update passes whatever value it holds to
        // the ticker label.
        StartCoroutine(SetTickerMessage(Application.loadedLevelName));
		//-----------------------------------------------
		//掲示板メッセージ
		//-----------------------------------------------
        StartCoroutine(LoadBBS());
	}

    //ゲームオブジェクトを検索し変数に格納する
	private void FindObject()
	{
        // Each FindChild result is dereferenced at once, so a renamed child throws here during
        // setup.
        mDialogPanel = GameObject.Find("DialogPanel");
        mLoadingDialog = mDialogPanel.transform.FindChild("LoadingDialog").gameObject;
        mCommonOkCancelDialog = mDialogPanel.transform.FindChild("CommonOkCancelDialog").gameObject;
        mGetPointDialog = mDialogPanel.transform.FindChild("GetPointDialog").gameObject;
        mBottomAnchorFrame = GameObject.Find("BottomAnchor").gameObject;
		mTickerFrame = mBottomAnchorFrame.transform.FindChild("BottomMenu/Ticker").gameObject;

        mBBS = this.gameObject.transform.FindChild("BBS").gameObject;
        mWindowBBS = mBBS.transform.FindChild("WindowBBS").gameObject;
        mScrollView = mWindowBBS.transform.FindChild("ScrollView").gameObject;
        mGridBBS = mScrollView.transform.FindChild("GridBBS").gameObject;

        mTopButton = mBBS.transform.FindChild("TopButton").gameObject;
        mButtonFirst = mTopButton.transform.FindChild("ButtonFirst").gameObject;
        mButtonBack = mTopButton.transform.FindChild("ButtonBack").gameObject;
        mButtonNext = mTopButton.transform.FindChild("ButtonNext").gameObject;
        mButtonLast = mTopButton.transform.FindChild("ButtonLast").gameObject;
	}

    //PageとPage用ボタンの設定
    private void SetPage()
    {
        // Read from the cache filled by the most recent greetingGet, so SetPage must run after
        // GetBBS.
        var lastPage = NetworkTask<Network.Greeting>.instance.getLastPage();
        lastPage = lastPage == 0 ? 1 : lastPage; // APIの不具合対応
        // Shows the page as, for example, "2/5".
        NGUIMisc.setLabel("CenterAnchor/BBS/Page", mCurrentPage + "/" + lastPage);
        SetButtonStatus(mCurrentPage, lastPage);
    }

    //ボタン状態設定
    private void SetButtonStatus(Int64 currentPage, Int64 lastPage)
    {
        // Activates the "Dis" children that match the position: with 1 page all four are active;
        // on page 1 of 5, First and Back; on page 5 of 5, Next and Last; on page 3 of 5, none.
        if(lastPage < 2)
        {
            mButtonFirst.transform.FindChild("ButtonFirstDis").gameObject.SetActive(true);
            mButtonBack.transform.FindChild("ButtonBackDis").gameObject.SetActive(true);
            mButtonNext.transform.FindChild("ButtonNextDis").gameObject.SetActive(true);
            mButtonLast.transform.FindChild("ButtonLastDis").gameObject.SetActive(true);
        }
        else if (currentPage == 1)
        {
            mButtonFirst.transform.FindChild("ButtonFirstDis").gameObject.SetActive(true);
            mButtonBack.transform.FindChild("ButtonBackDis").gameObject.SetActive(true);
            mButtonNext.transform.FindChild("ButtonNextDis").gameObject.SetActive(false);
            mButtonLast.transform.FindChild("ButtonLastDis").gameObject.SetActive(false);
        }
        else if (currentPage == lastPage)
        {
            mButtonFirst.transform.FindChild("ButtonFirstDis").gameObject.SetActive(false);
            mButtonBack.transform.FindChild("ButtonBackDis").gameObject.SetActive(false);
            mButtonNext.transform.FindChild("ButtonNextDis").gameObject.SetActive(true);
            mButtonLast.transform.FindChild("ButtonLastDis").gameObject.SetActive(true);
        }
        else
        {
            mButtonFirst.transform.FindChild("ButtonFirstDis").gameObject.SetActive(false);
            mButtonBack.transform.FindChild("ButtonBackDis").gameObject.SetActive(false);
            mButtonNext.transform.FindChild("ButtonNextDis").gameObject.SetActive(false);
            mButtonLast.transform.FindChild("ButtonLastDis").gameObject.SetActive(false);
        }
    }

    private IEnumerator SetTickerMessage(string messageName)
    {
		// ティッカーメッセージ設定
		IEnumerator coroutine = SingletonMonoBehaviour<ViewCommonMono>.instance.GetTickerMessage (messageName);
		// The nested coroutine runs to completion inside this one, and Current then holds the last
		// value it yielded, which is taken as the ticker text.
		yield return StartCoroutine(coroutine);
		mTickerText = (string)coroutine.Current;
    }

    //挨拶一覧取得処理
    private IEnumerator GetBBS(Int64 userId, Int64 page)
    {
        // The callback is empty; callers read the fetched messages, users, cards, friends and page
        // numbers from the NetworkTask<Greeting> cache afterwards.
        yield return StartCoroutine(NetSequence.instance.greetingGet(userId, page, (success) =>
        {
        }));
    }

    //挨拶メッセージ送信処理
    private IEnumerator WriteMessage(string message)
    {
        // The balance before sending is compared with the one after to detect a point gain.
        var befFriendPoint = GetFriendPoint();

        // Posts to BBSSceneData.mSelectUserId, the board currently shown.
        yield return StartCoroutine(NetSequence.instance.greetingAdd(BBSSceneData.mSelectUserId, message, (success) =>
        {
            if (success == true)
            {
                // Clears the UIInput value; OnSendButton has already cleared the label text.
                var MessageInput = mBBS.transform.FindChild("ButtonInPut/Message").GetComponent<UIInput>();
                MessageInput.value = string.Empty;

                //フレンドポイントが増えていたら
                var afterFriendPoint = GetFriendPoint();
                // For example, 120 before and 130 after shows a 10pt gain and a 130pt total, and
                // the dialog's OK then reloads page 1; with no gain the page reloads at once.
                if (befFriendPoint < afterFriendPoint)
                {
                    var getPoint = afterFriendPoint - befFriendPoint;
                    ViewGetFriendPoint(getPoint, afterFriendPoint);
                }
                else
                {
                    mCurrentPage = 1;
                    StartCoroutine(LoadBBS());
                }
            }
        }));
    }

    //現在のフレンドポイントを取得
    Int64 GetFriendPoint()
    {
        var items = NetworkTask<Network.Item>.instance.getItems() as IList;
        // Looks up the item record with mst_item_id 1400 in the cached item list; the cast below
        // needs item_amount to be a boxed Int64.
        var friendPointItem = Misc.recordSearch(items, "mst_item_id", 1400);
        return (Int64)friendPointItem["item_amount"];
    }

    //フレンドポイント獲得ダイアログ表示
    private void ViewGetFriendPoint(Int64 getPoint, Int64 friendPoint)
    {
        // Reloads the message table before reading BBS_MSG_03.
        JsonManager.Create("BBSMessage.json", "message", null);

        mGetPointDialog.transform.FindChild("GetPointVar").GetComponent<UILabel>().text = getPoint + "pt";
        mGetPointDialog.transform.FindChild("NowPointVar").GetComponent<UILabel>().text = JsonManager.GetDictionary("BBS_MSG_03")["jp"].ToString() + friendPoint + "pt";
        // The OK handler removes itself, so each showing leaves exactly one handler attached.
        DialogButtonEventAdd(mGetPointDialog, OnGetPointDialogOkButton);
        mGetPointDialog.SetActive(true);
    }

    private void OnGetPointDialogOkButton()
    {
        mGetPointDialog.SetActive(false);
        DialogButtonEventRemove(mGetPointDialog, OnGetPointDialogOkButton);

        // After a point gain the board goes back to page 1, where the new message is shown.
        mCurrentPage = 1;
        StartCoroutine(LoadBBS());
    }

    //最新メッセージ取得
    private IEnumerator ReadMessages()
    {
        // Fetches page 1 of the user's own board and keeps only the text of the first message,
        // through the loop and break below.
        var my_user = Network.NetworkTask<Network.User>.instance.getUser() as Dictionary<string, object>;
        Int64 myUserId = Convert.ToInt64(my_user["user_id"]);
        yield return StartCoroutine(GetBBS(myUserId, 1));

        //最新のメッセージ（先頭）を取得する
        var messages = Network.NetworkTask<Network.Greeting>.instance.getMessages() as List<object>;
        if (messages != null)
        {
            foreach (Dictionary<string, object> mes in messages)
            {
                BBSSceneData.mNewMessage = Convert.ToString(mes["greeting_message"]);

                break;
            }
        }
    }

    //挨拶メッセージ削除
    private IEnumerator DeleteMessage(Int64 targetUserId, Int64 messageId)
    {
        // On success the current page is reloaded, so the deleted plate disappears while
        // mCurrentPage stays the same.
        yield return StartCoroutine(NetSequence.instance.greetingDelete(targetUserId, messageId, (success) =>
        {
            if (success == true)
            {
                StartCoroutine(LoadBBS());
            }
        }));
        yield return null;
    }

    //掲示板読み込み
    private IEnumerator LoadBBS()
    {
        // For example, pressing Next twice quickly starts loads 1 and 2; when load 1's fetch
        // returns, mLoadId is 2, so load 1 stops before touching the grid.
        int loadId = ++mLoadId;
        // Empties the grid before the fetch, so the old page is gone while the request is pending.
        onDestroy();

        // On the user's own board the home return message starts as the "no write" text; the first
        // plate replaces it if any message exists.
        if (BBSSceneData.mSelectUserId == mMyUserId)
        {
            JsonManager.Create("TopMenuMessage.json", "message", null);
            TopMenuSceneData.mWriteMessage = JsonManager.GetDictionary("TOPMENU_MSG_BBS_NO_WRITE_MESSAGE")["jp"].ToString();
        }

        //挨拶メッセージ一覧を取得
        Int64 userId = SingletonMonoBehaviour<BBSSceneData>.instance.GetSelectUserId();
        yield return StartCoroutine(GetBBS(userId, mCurrentPage));
        if (loadId != mLoadId)
        {
            yield break;
        }

        // Only a load that is still current reaches this point, so the page label and buttons
        // match the grid being built.
        SetPage();

        // Three lists from one fetch, joined for each message through user_id.
        var messages = Network.NetworkTask<Network.Greeting>.instance.getMessages() as List<object>;
        var users = Network.NetworkTask<Network.Greeting>.instance.getUsers() as List<object>;
        var cards = Network.NetworkTask<Network.Greeting>.instance.getCards() as List<object>;

        if (messages != null)
        {
            //ローディングダイアログを開く
            var startDt = SingletonMonoBehaviour<ViewCommonMono>.instance.LoadingDialogOn(mLoadingDialog);
	        //フレンドリストを取得する
	        mFriendsData = Network.NetworkTask<Network.Greeting>.instance.getFriends() as List<object>;

            foreach (Dictionary<string, object> mes in messages)
            {
                // Checked again inside the loop because CreatePrefab yields a frame for each
                // plate, and a newer load may start in between.
                if (loadId != mLoadId)
                {
                    break;
                }
                SkillPrefabInfo skillInfo = null;
                //Users検索
                var user = Misc.recordSearch(users, "user_id", Convert.ToInt64(mes["user_id"])) as Dictionary<string, object>;
                //Cards検索
                var card = Misc.recordSearch(cards, "user_id", Convert.ToInt64(mes["user_id"])) as Dictionary<string, object>;
                //MstFighter取得
                var mstFighters = NetworkTask<Network.Fighter>.instance.getMstFighters() as List<object>;
                // Expects a card record for each poster and a matching fighter record.
                var cardFighter = Misc.recordSearch(mstFighters, "mst_fighter_id", Convert.ToInt64(card["mst_equip_fighter_id"])) as Dictionary<string, object>;
                //卡背景画像設定
                string AssetName = "Isk" + Convert.ToString(cardFighter["fighter_file_name"]) + "_" + Convert.ToString(card["card_file_name"]);

                // The direct casts require those card fields to be boxed Int64 and created_at a
                // string.
                skillInfo = new SkillPrefabInfo("BgR", (Int64)card["mst_card_id"],
                (Int64)card["card_grade"], (Int64)card["card_level"], (Int64)card["card_cost"], (Int64)card["card_attack"],
                (Int64)card["card_rarelity"], (Int64)card["card_attribute_main"], (string)card["created_at"],
                (Int64)card["is_twinkle"], (Int64)card["is_protected"], AssetName, 0);

                BBSPrefabInfo prefabInfo = new BBSPrefabInfo(
                    (Int64)mes["user_id"],
                    (string)user["user_name"],
                    Convert.ToDateTime(mes["created_at"]),
                    (Int64)mes["greeting_id"],
                    (string)mes["greeting_message"],
                    skillInfo);

                // Incremented before CreatePrefab, which reads it for the plate name and the
                // scroll reset.
                mPagePrefabNum++;
                yield return StartCoroutine(CreatePrefab(prefabInfo));

                //ホームへ戻るボタンに挨拶を表示させる
                if (BBSSceneData.mSelectUserId == mMyUserId && mPagePrefabNum == 1)
                {
                    // Only the first plate built on the user's own board sets this text.
                    TopMenuSceneData.mWriteMessage = (string)mes["greeting_message"];
                }
            }

            //たまに4件しか出ないので
            UIPanel panel = mScrollView.GetComponent<UIPanel>();
            // The visible height of the clip region, divided by the row height to count the rows
            // that fit.
            float pw = panel.baseClipRegion.w;  //View窓高さ取得

            float gridOneSize = mGridBBS.GetComponent<UIGrid>().cellHeight;
            // For example, a 500 high clip and 120 high cells give 4 + 1 = 5, so the scroll bar is
            // shown from 5 messages on.
            int viewScrollNumPrefab = (int)(pw / gridOneSize) + 1;

            //スクロールバー表示
            if (messages.Count >= viewScrollNumPrefab)
            {
                // Value 0 puts the scroll bar at its start before it is shown.
                mWindowBBS.transform.FindChild("ScrollBar").gameObject.GetComponent<UIScrollBar>().value = 0;
                mWindowBBS.transform.FindChild("ScrollBar").gameObject.SetActive(true);
            }
            else
            {
                mWindowBBS.transform.FindChild("ScrollBar").gameObject.SetActive(false);
            }

            // Layout and scroll position are reset after all plates exist, so the grid shows every
            // row from the top.
            mGridBBS.GetComponent<UIGrid>().Reposition();
            mWindowBBS.transform.FindChild("ScrollView").GetComponent<UIScrollView>().ResetPosition();

            //ローディングダイアログを閉じる
            yield return StartCoroutine(SingletonMonoBehaviour<ViewCommonMono>.instance.LoadingDialogOff(mLoadingDialog, startDt));
        }
		// A load superseded during its fetch exits earlier and leaves this flag as it was.
		mPushBackButton = false;
	}

    /// <summary>
    /// Requests each poster's home data and hides FrendIcon when no friend record comes back or
    /// when friend_status differs from 3.
    /// </summary>
    private void GetOtherHome(GameObject prefab, Int64 userId)
    {
        //もし、フレンドならフレンドマークをつける
        StartCoroutine(NetSequence.instance.otherHome(userId, (success) =>
        {
            if (success == true)
            {
                var friend = Network.NetworkTask<Network.Home>.instance.getOtherFriend() as Dictionary<string, object>;
                if (friend != null)
                {
                    if (Convert.ToInt64(friend["friend_status"]) != 3)
                    {
                        prefab.transform.FindChild("FrendIcon").gameObject.SetActive(false);
                    }
                }
                else
                {
                    //フレンドで無い場合の動作
                    prefab.transform.FindChild("FrendIcon").gameObject.SetActive(false); //フレンが無'い場合はマークを消す

                }
            }
        }));
    }

    /// <summary>
    /// Records whether the header belongs to the user's own board or to another user's.
    /// </summary>
    public enum SubScene
    {
        MyBBS,
        OtherBBS,
    }

    //戻るボタン
    public void OnReturnButton()
    {
        // Ignores presses during the start-up or post-press wait.
        if (!mButtonProvision)
        {
            return;
        }

        //暫くボタンのアクションを制御
        StartCoroutine(WaitButtonProvision(PROVISION_WAIT));
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");

        Debug.Log("--------------------------------mNowBBSUserId(ReturnButton) : " + BBSSceneData.mNowBBSUserId);

        // Uses the board this screen opened on; the own board returns to TopMenu and another board
        // returns to that user's home.
        if (BBSSceneData.mNowBBSUserId == mMyUserId)
        {
            this.mSceneResources.ChangeScene("TopMenu");
        }
        else
        {
            // The scene changes only after the user's home data loads; on failure the screen
            // stays.
            StartCoroutine(NetSequence.instance.otherHome(BBSSceneData.mNowBBSUserId, (success) =>
            {
                if (success)
                {
                    UserHomeSceneData.mSelectUserId = BBSSceneData.mNowBBSUserId;
                    this.mSceneResources.ChangeScene("FriendHome");
                }
            }));
        }
    }

    //先頭へボタン
    public void OnFirstButton()
    {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        // Taken from the latest greeting fetch's first page value.
        mCurrentPage = Network.NetworkTask<Network.Greeting>.instance.getFirstPage();
        StartCoroutine(LoadBBS());
    }

    //前ページボタン
    public void OnBackButton()
    {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        mCurrentPage--;
        StartCoroutine(LoadBBS());
    }

    //現在行とページを更新（先頭にしる）
    public void OnReloadButton()
    {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        mCurrentPage = 1;
        StartCoroutine(LoadBBS());
    }

    //次ページボタン
    public void OnNextButton()
    {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        mCurrentPage++;
        StartCoroutine(LoadBBS());
    }

    //最終行ボタン
    public void OnLastButton()
    {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        mCurrentPage = Network.NetworkTask<Network.Greeting>.instance.getLastPage();
        StartCoroutine(LoadBBS());
    }

    //書き込み
    public void OnSendButton()
    {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        // Reads the label text under ButtonInPut/Message; an empty string sends nothing.
        string message = mBBS.transform.FindChild("ButtonInPut/Message").GetComponent<UILabel>().text;

        if (!String.IsNullOrEmpty(message))
        {
            //メッセージインスタンス生成
            StartCoroutine(WriteMessage(message));
            // Cleared right after starting the send; WriteMessage clears the UIInput value only on
            // success.
            mBBS.transform.FindChild("ButtonInPut/Message").GetComponent<UILabel>().text = string.Empty;
        }
    }

    //削除ボタン
    public void OnDeleteButton()
    {
        JsonManager.Create("BBSMessage.json", "message", null);
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        //押したボタン二紐付いてるデータを辞書に格納
        AddSelectPrefabData(mPrefabDataAll);

        //ダイアログ
        mCommonOkCancelDialog.transform.FindChild("CommonWindow/TitleBg/HeaderText").gameObject.GetComponent<UILabel>().text = JsonManager.GetDictionary("BBS_MSG_04")["jp"].ToString();
        mCommonOkCancelDialog.transform.FindChild("Message").gameObject.GetComponent<UILabel>().text = JsonManager.GetDictionary("BBS_MSG_05")["jp"].ToString() + Environment.NewLine + JsonManager.GetDictionary("BBS_MSG_06")["jp"].ToString();
        // Both handlers are attached here and removed together by OK or Cancel, so repeated opens
        // do not stack them.
        DialogButtonEventAdd(mCommonOkCancelDialog, OnDeleteOKButton, OnDeleteCancelButton);
        mCommonOkCancelDialog.SetActive(true);
    }

    //削除ダイアログのOｋボタン
    public void OnDeleteOKButton()
    {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        Int64 userId = BBSSceneData.mSelectUserId;
        // Read from the selection made when the delete button was tapped; Convert handles any
        // boxed numeric id.
        Int64 messageId = Convert.ToInt64(mSelectPrefabData["message_id"]);
        StartCoroutine(DeleteMessage(userId, messageId));
        DialogButtonEventRemove(mCommonOkCancelDialog, OnDeleteOKButton, OnDeleteCancelButton);
        mCommonOkCancelDialog.SetActive(false);
    }

    //削除ダイアログのキャンセルボタン
    public void OnDeleteCancelButton()
    {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0002");
        DialogButtonEventRemove(mCommonOkCancelDialog, OnDeleteOKButton, OnDeleteCancelButton);
        mCommonOkCancelDialog.SetActive(false);
    }

    //削除時シーン戻る時の処理
    public void onDestroy()
    {
        // The lowercase name means Unity does not call it as a lifecycle message; LoadBBS calls it
        // to clear the page.
        foreach (GameObject tex in mGridIconList)
        {
            Destroy(tex);
        }

        mGridIconList.Clear();
        // Cleared with the plates, so the new page's names can be added without a key clash.
        mPrefabDataAll.Clear();
        mPagePrefabNum = 0;

        mGridBBS.GetComponent<UIGrid>().Reposition();
        mWindowBBS.transform.FindChild("ScrollView").GetComponent<UIScrollView>().ResetPosition();
        mWindowBBS.transform.FindChild("ScrollBar").gameObject.SetActive(false);
    }

    //メッセージプレートにくっついてるデータを辞書に格納
    private void AddSelectPrefabData(Dictionary<string, Dictionary<string, object>> targetDataAll)
    {
        // Cleared first so a tap that matches no plate leaves the selection empty.
        this.mSelectPrefabData.Clear();

        //複数ページの時、mPrefabDataAllのKeyは"BBSPlateXXX"になるので判定が必要
        //1ページの時はPageに、BBSPlateXXXがくっつく
        if (targetDataAll.ContainsKey(UIButton.current.gameObject.transform.parent.name) || targetDataAll.ContainsKey(UIButton.current.name))
        {
            foreach (KeyValuePair<string, Dictionary<string, object>> _data in targetDataAll)
            {
                if (_data.Key == UIButton.current.gameObject.transform.parent.name || _data.Key == UIButton.current.name)
                {
                    foreach (KeyValuePair<string, object> value in _data.Value)
                    {
                        // Copies the entries one by one, so later changes to the plate map do not
                        // alter the selection.
                        this.mSelectPrefabData.Add(value.Key, value.Value);
                    }
                }
            }
        }
    }

    //プレート動的生成テスト用
    private void TestAddPrefab()
    {
        mWindowBBS.transform.FindChild("ScrollBar").GetComponent<UIScrollBar>().value = 0;
        GameObject prefab = (GameObject)Instantiate(mResBBSPlateUser);
        // Names the plate from the resource name and a three-digit count, and adds no entry to
        // mPrefabDataAll.
        prefab.name = mResBBSPlateUser.name + String.Format("{0:D3}", mPagePrefabNum);
        prefab.transform.parent = mGridBBS.transform;
        prefab.transform.localScale = new Vector3(1, 1, 1);
        prefab.transform.localPosition = new Vector3(0, 0, 0);
        mGridBBS.GetComponent<UIGrid>().repositionNow = true;

        mPagePrefabNum++;
    }

    //プレート動的生成
    private IEnumerator CreatePrefab(BBSPrefabInfo prefabInfo)
    {
        var user = Network.NetworkTask<Network.User>.instance.getUser() as Dictionary<string, object>;
        GameObject prefab;
        // Plates for the user's own posts use the user prefab; all other posts use the friend
        // prefab.
        if (prefabInfo.mUserId == Convert.ToInt64(user["user_id"]))
        {
            //ユーザーが自分のカード情報ならマイカード
            prefab = (GameObject)Instantiate(mResBBSPlateUser);
        }
        else
        {
            prefab = (GameObject)Instantiate(mResBBSPlateFriend);
        }

        //プレートに名前付与
        string prefabName = "BBSPlate";
        // For example, the third plate on page 2 gives 3 + 1 × 20 = 23, so the name is
        // "BBSPlate023"; D3 pads to three digits, and a number above 999 gives four.
        int totalPrefabNum = mPagePrefabNum + ((int)(mCurrentPage - 1) * PAGE_MAX_NUM);
        prefab.name = prefabName + String.Format("{0:D3}", totalPrefabNum);
        // Placed under the grid with unit scale and zero position, and repositionNow asks UIGrid
        // to arrange it.
        prefab.transform.parent = mGridBBS.transform;
        prefab.transform.localScale = new Vector3(1, 1, 1);
        prefab.transform.localPosition = new Vector3(0, 0, 0);
        mGridBBS.GetComponent<UIGrid>().repositionNow = true;

        Dictionary<string, object> obj = new Dictionary<string, object>()
        {
            { "user_id", prefabInfo.mUserId },
            { "user_name", prefabInfo.mUserName },
            { "post_at", prefabInfo.mPostAt },
            { "message", prefabInfo.mMessage },
            { "message_id", prefabInfo.mGreetingId },
        };

        // Registers this plate's data under its name, which the delete and icon handlers look up
        // later.
        mPrefabDataAll.Add(prefab.name, obj);

        //プレートのスキル情報設定
        var skillIcon = prefab.transform.FindChild("SkillIcon").gameObject;
        skillIcon.SetActive(true);
        var skillPic = skillIcon.transform.FindChild("SkillPic").gameObject;

        // Applies the card's grade, rarity and other values to the skill icon.
        ViewCommon.SetCardMaterialParam(prefabInfo.mSkillInfo, skillIcon, null, false, 0);

        SingletonMonoBehaviour<ViewCommonMono>.instance.SetSkillAssetPath(skillPic, prefabInfo.mSkillInfo.mTargetPrefabName, "skillIconPath", mSceneResources);

        //フレンドアイコン設定
        if (prefabInfo.mUserId != Convert.ToInt64(user["user_id"]))
        {
            // Friend marks are checked only for other users' plates.
            SetFriendIcon(prefab, prefabInfo.mUserId);
        }

        //全体を親としコライダーをくっつける
        skillIcon.GetComponent<BoxCollider>().enabled = false;

        //プレートに表示設定
        mGridBBS.transform.FindChild(prefab.name + "/UserName").GetComponent<UILabel>().text = prefabInfo.mUserName;
        // For example, a message posted on 7 March at 14:05 shows as "03/07 14:05".
        var kuo_str = prefabInfo.mPostAt.ToString("MM/dd HH:mm");
        mGridBBS.transform.FindChild(prefab.name + "/Time").GetComponent<UILabel>().text = kuo_str;
        mGridBBS.transform.FindChild(prefab.name + "/Message").GetComponent<UILabel>().text = prefabInfo.mMessage;

        // On the user's own board every plate can be deleted; on another board only the user's own
        // posts can.
        if (BBSSceneData.mSelectUserId == mMyUserId || prefabInfo.mUserId == mMyUserId)
        {
            //マイカードボタンに削除処理追加
            UIButton buttonDelete = prefab.transform.FindChild("ButtonDelete").gameObject.GetComponent<UIButton>();
            EventDelegate.Add(buttonDelete.onClick, OnDeleteButton);
        }
        else if (prefabInfo.mUserId != mMyUserId)
        {
            //フレンドカードに削除ボタンを表示させない
            prefab.transform.FindChild("ButtonDelete").gameObject.SetActive(false);
        }

        //アイコンボタンに処理追加
        UIButton button = prefab.GetComponent<UIButton>();
        // Tapping a plate opens that poster's home through SetOtherHome.
        EventDelegate.Add(button.onClick, SetOtherHome);
        mGridIconList.Add(prefab);

        //メッセージが１件の場合なぜかスクロールできないので手動でリセット
        if (mPagePrefabNum == 1)
        {
            mWindowBBS.transform.FindChild("ScrollView").GetComponent<UIScrollView>().ResetPosition();
        }

        // Yields one frame for each plate, which lets LoadBBS check mLoadId between plates.
        yield return null;
    }

    //フレンドアイコン設置
    private void SetFriendIcon(GameObject prefab, Int64 prefabUserId)
    {
        bool isFriend = false;
        // A linear scan of the friend list; the cast needs friend_user_id to be a boxed Int64.
        foreach (Dictionary<string, object> f in mFriendsData)
        {
            if ((Int64)f["friend_user_id"] == prefabUserId)
            {
                isFriend = true;
                break;
            }
        }

        if (!isFriend)
        {
            //フレンドじゃない場合は非表示
            prefab.transform.FindChild("FrendIcon").gameObject.SetActive(false);
        }
    }

    //アイコンボタンに処理追加
    //アイコンが丸に変更される可能性があるので、押した際の判定範囲とNGUI表示部分が違う可能性があります。
    private void SetOtherHome()
    {
        AddSelectPrefabData(mPrefabDataAll);
        // Taps on the user's own plates do nothing.
        if ((Int64)mSelectPrefabData["user_id"] != mMyUserId)
        {
            AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
            //自分以外の情報を取得
            StartCoroutine(NetSequence.instance.otherHome((Int64)mSelectPrefabData["user_id"], (success) =>
            {
                if (success == true)
                {
                    BBSSceneData.mSelectUserId = (Int64)mSelectPrefabData["user_id"];
                    // Saves the page and pushes the current board id, so returning from the other
                    // user's home can reopen this board.
                    BBSSceneData.mCurrentPage = this.mCurrentPage;
                    //UserHomeSceneに送るデータを設定
                    UserHomeSceneData.mSelectUserId = (Int64)mSelectPrefabData["user_id"];
                    UserHomeSceneData.mBeforeBBSUserId = BBSSceneData.mNowBBSUserId;

                    // フレンドホームに遷移したら戻るボタンで掲示板に戻すためデータを格納
                    UserHomeSceneData.mBeforeBBSUserIds.Add(UserHomeSceneData.mBeforeBBSUserId);
                    //相手のユーザーIDを取得した後UserHomeSceneに遷移
                    mSceneResources.ChangeScene("FriendHome");
                }
            }));
        }
    }

    //ダイアログボタンにイベント追加
    private void DialogButtonEventAdd(GameObject dialogObject, EventDelegate.Callback buttonOkEvent, EventDelegate.Callback buttonCancelEvent)
    {
        // Attaches to the given dialog's buttons, then shows the OK and Cancel buttons of
        // mCommonOkCancelDialog.
        UIButton buttonOk = dialogObject.transform.FindChild("ButtonOk").gameObject.GetComponent<UIButton>();
        EventDelegate.Add(buttonOk.onClick, buttonOkEvent);

        UIButton buttonCancel = dialogObject.transform.FindChild("ButtonCancel").gameObject.GetComponent<UIButton>();
        EventDelegate.Add(buttonCancel.onClick, buttonCancelEvent);

        mCommonOkCancelDialog.transform.FindChild("ButtonOk").gameObject.SetActive(true);
        mCommonOkCancelDialog.transform.FindChild("ButtonCancel").gameObject.SetActive(true);
    }

    //ダイアログボタンにイベント追加
    private void DialogButtonEventAdd(GameObject dialogObject, EventDelegate.Callback buttonOkOnlyEvent)
    {
        UIButton buttonOk = dialogObject.transform.FindChild("ButtonOk").gameObject.GetComponent<UIButton>();
        // The one-button variant only attaches the handler and changes no button's visibility.
        EventDelegate.Add(buttonOk.onClick, buttonOkOnlyEvent);
    }
    //ダイアログボタンにイベント削除
    private void DialogButtonEventRemove(GameObject dialogObject, EventDelegate.Callback buttonOkEvent, EventDelegate.Callback buttonCancelEvent)
    {
        UIButton buttonOk = dialogObject.transform.FindChild("ButtonOk").gameObject.GetComponent<UIButton>();
        // EventDelegate.Remove needs the same callbacks that were added, or they stay attached.
        EventDelegate.Remove(buttonOk.onClick, buttonOkEvent);

        UIButton buttonCancel = dialogObject.transform.FindChild("ButtonCancel").gameObject.GetComponent<UIButton>();
        EventDelegate.Remove(buttonCancel.onClick, buttonCancelEvent);
    }

    private void DialogButtonEventRemove(GameObject dialogObject, EventDelegate.Callback buttonOkOnlyEvent)
    {
        UIButton buttonOk = dialogObject.transform.FindChild("ButtonOk").gameObject.GetComponent<UIButton>();
        EventDelegate.Remove(buttonOk.onClick, buttonOkOnlyEvent);
    }

    /// <summary>
    /// 相手情報取得コールバック
    /// </summary>
    /// <param name="success">成功可否</param>
    private static void onGetOtherHome(bool success)
    {
        // Same header logic as the lambda in InitFirstSetUp, as a static callback: the poster's
        // name and a suffix on success, and the BBS_MSG_07 label on failure.
        if (success)
        {
            var other_user = Network.NetworkTask<Network.Home>.instance.getOtherUser() as Dictionary<string, object>;
            NGUIMisc.setLabel("TopAnchor/TopMenuButtonBg/Header_Label", Convert.ToString(other_user["user_name"]) + JsonManager.GetDictionary("BBS_MSG_02")["jp"].ToString());
            mSubScene = SubScene.OtherBBS;
            // ヘッダのメッセージを取得する
            TopMenuHeader.CheckHint();
        }
        else
        {
            NGUIMisc.setLabel("TopAnchor/TopMenuButtonBg/Header_Label", JsonManager.GetDictionary("BBS_MSG_07")["jp"].ToString());
        }
    }
}
