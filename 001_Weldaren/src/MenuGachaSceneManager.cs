/*
 * Runs the gacha menu scene: Start loads message and icon tables, finds the UI frames, shows the
 * banner, the ticker and how many friend-point and gem draws the current balances cover, and arms
 * the back key after a short delay. A draw goes confirmDialog (campaign or normal dialog),
 * runGacha, one of the four onPressButton handlers, checkGachaPoint (balance check and switch to
 * the animation frame), a tap on the spirit, setSpiritTouch, GachaSchedulesAdvance (server
 * lottery) and GachaAdvance (cards, animator trigger, skip and OK wiring). mButtonGacha carries
 * the chosen button from the dialog to the draw, mGiftInfo carries the lottery result to the
 * display coroutines, and boolean flags stop repeated presses. Pressing OK, a failed lottery or
 * cancelling the gem shortage dialog all reload the "Gacha" scene, which runs Start again and
 * resets those flags.
 */
using Network;
using UnityEngine;
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using Tools;
using GachaGiftInfo = GachaGiftInfoEX;
using SubScene = MenuGachaGachaSceneManager.SubScene;

public class MenuGachaSceneManager : MonoBehaviour {
    /// <summary>
    /// Seconds the back key stays disabled after Start and after each back-key action; passed to
    /// setButtonProvision.
    /// </summary>
    private const float PROVISION_WAIT = 0.5f;

    // 共通メッセージ用番号
    private const int CARD_AMOUNT_TYPE_ONE = 1;
    /// <summary>
    /// Both values are matched against the master gacha "card_amount" column: ONE picks the
    /// single-draw record, MANY picks the multi-draw record shown in the GachaAnim10 frame.
    /// </summary>
    private const int CARD_AMOUNT_TYPE_MANY = 5;


    // シーン
    private SceneResources mSceneResources;
    private SubScene mSubScene;

    // DialogPanel
    private GameObject mDialogPanel;

    // Windowフレーム
    private GameObject mGachaMenuFrame;
    /// <summary>
    /// Child frames of this object, set in findFrames: GachaAnim plays a single draw, GachaAnim10
    /// the multi draw, and Gacha10Result holds the icon grid shown after the multi-draw animation
    /// ends or is skipped.
    /// </summary>
    private GameObject mGachaAnimFrame;
    private GameObject mGachaAnim10Frame;
    private GameObject mGacha10ResultFrame;

    /// <summary>
    /// Panels inside GachaMenu; the friend panel's "Number" label shows the friend-point balance.
    /// </summary>
    private GameObject mFriendGachaFrame;
    private GameObject mGemGachaFrame;

    /// <summary>
    /// Holds the leader fighter icon; setSelectFighterIcon turns it on in place of the gem icon
    /// while a campaign is running.
    /// </summary>
    private GameObject mCharacterIconPosFrame;

    /// <summary>
    /// Campaign version of the confirm dialog, a child of DialogPanel named "DialogGacya".
    /// </summary>
    private GameObject mGachaCampaignDialog;

    /// <summary>
    /// Shown by checkGachaPoint when friend points are short.
    /// </summary>
    private GameObject mCommonOkDialogFrame;

    /// <summary>
    /// Both anchors are cached once in findFrames and hidden together by setAnchor(false) when an
    /// animation frame opens.
    /// </summary>
    private GameObject mTopAnchor;        // TopAnchor用
    private GameObject mBottomAnchor;     // BottomAnchor用

    /// <summary>
    /// Created on demand by setLackGemDialog, which adds it as a component on this object.
    /// </summary>
    MenuShopSceneManager mMenuShopSceneManager;

    /// <summary>
    /// Set by the first onPressButtonGachOk call so the scene change to "Gacha" is requested once.
    /// </summary>
    private bool mGachOkButton = false;

    private Dictionary<string, object> mUser;   // 管理者

    /// <summary>
    /// Icon asset table read in Start; SetSkillAssetPath takes the folder under the key it is given
    /// and the "extension" entry from it.
    /// </summary>
    private Dictionary<string, object> mAssetIconPath = null;

    /// <summary>
    /// Reloaded from the item list on every getFriendPoint call.
    /// </summary>
    private List<object> mItems;

    /// <summary>
    /// Master gacha list, fetched again by each method that searches it.
    /// </summary>
    private List<object> mstGacha;

    // ボタンクリック済みかの判別
    private bool mButtonClicked = false;
    /// <summary>
    /// Guards the spirit tap; only Start clears it, so a second tap in the same scene load does
    /// nothing until the scene is reloaded.
    /// </summary>
    private bool mTouchButtonClicked = false;

    /// <summary>
    /// FRIEND maps to price_object_type 1 and GEM to price_object_type 2 when a master gacha record
    /// is looked up.
    /// </summary>
    public enum GachaMode
    {
        FRIEND,
        GEM
    }

    // BottomAnchorフレーム
    private GameObject mBottomAnchorFrame;
    /// <summary>
    /// Ticker label under BottomAnchor; Update writes mTickerText into it every frame, so it stays
    /// empty until SetTickerMessage finishes.
    /// </summary>
    private GameObject mTickerFrame;
    private string mTickerText = string.Empty;

    // ガチャランダム結果
    private List<GachaGiftInfo> mGiftInfo;

    /// <summary>
    /// Set by the first return-menu press so only one scene change to "TopMenu" is requested.
    /// </summary>
    private bool mPressButton = false;

    /// <summary>
    /// Name of the button that opened the confirmation ("ButtonFriend01", "ButtonFriend10",
    /// "ButtonGem01" or "ButtonGem10"); setGachaCampaignDialog and runGacha switch on it, and any
    /// other name makes them return without acting.
    /// </summary>
    private string mButtonGacha;

    /// <summary>
    /// Static, so the value is shared by every instance and outlives a scene reload until Start
    /// clears it; the back key is ignored while it is false.
    /// </summary>
    static bool mButtonProvision = false;

    /// <summary>
    /// Pushes the ticker text and polls the back key each frame.
    /// </summary>
    private void Update() {
        if( null != mTickerFrame ) {
            ViewCommon.setTickerLabel( mTickerFrame, mTickerText );
        }
        AndroidCallBackReturnButton();
    }

    // Use this for initialization
    void Start() {
        // Each GetDictionary in this class comes after a Create of the JSON file whose keys it
        // reads, so the icon table is read before the message file is created for the header text.
        Debug.Log("MenuGachaSceneManager");

        // シーン
        mSceneResources = GameObject.Find("SceneResources").GetComponent(typeof(SceneResources)) as SceneResources;

        JsonManager.Create("IconAssetInfo.json", "message");
        Dictionary<string, object> dic = JsonManager.GetDictionary(mSceneResources.GetAssetID);
        mAssetIconPath = dic;

        JsonManager.Create("GachMessage.json", "message");

        UILabel HeaderLabel = GameObject.Find( "TopAnchor/TopMenuButtonBg/Header_Label" ).GetComponent<UILabel>();
        HeaderLabel.text = JsonManager.GetDictionary("GACHA_MSG_GACHA_TITLE")["jp"].ToString();

        // Clears every press guard because reloading the scene is how this class returns to a
        // fresh menu.
        this.mButtonClicked = false;
        this.mTouchButtonClicked = false;
        mButtonProvision = false;
        this.mPressButton = false;
        // findFrames must run before the setters below, since setFriendPoint and the others write
        // into the frames it finds.
        this.findFrames();

        // バナー画像表示
        StartCoroutine(setBunner(Application.loadedLevelName));

        // setFriendGacha and setGemGacha write the "あと N回" draw counts; setFriendPoint writes the
        // balance itself.
        setFriendGacha();
        setGemGacha();
        setFriendPoint();
        StartCoroutine(this.SetTickerMessage( Application.loadedLevelName));

        // Keeps the back key inert for PROVISION_WAIT seconds after the scene opens.
        StartCoroutine(setButtonProvision(PROVISION_WAIT));

        mGachOkButton = false;
    }

    /// <summary>
    /// Clears the flag, then sets it after WaitTime. Calls can overlap, and the first one to finish
    /// sets the flag back to true.
    /// </summary>
    IEnumerator setButtonProvision( float WaitTime ) {
        mButtonProvision = false;
        yield return new WaitForSeconds( WaitTime );
        mButtonProvision = true;
    }

    /// <summary>
    /// Acts only after the provision delay and only while the GachaMenu frame is active, so the
    /// back key does nothing during animations. GetKey reports a held key every frame, and
    /// restarting the provision delay keeps one long press from acting again within 0.5 s.
    /// </summary>
    void AndroidCallBackReturnButton() {
        if( false == mButtonProvision ) {
            return;
        }

        if( this.gameObject.transform.FindChild( "GachaMenu" ).gameObject.activeSelf == false ) {
            return;
        }

        // Runs on Android and in the Windows editor; Home, Escape and Menu are all treated as
        // back.
        if( Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor ) {
            if( Input.GetKey( KeyCode.Home ) || Input.GetKey( KeyCode.Escape ) || Input.GetKey( KeyCode.Menu ) ) {
                Debug.Log( "Back Key Button..." );
                // Walks DialogPanel's children in order and handles the first active one:
                // "LoadingDialog" blocks the key, "SideWall" is passed over so the walk continues,
                // and any other active dialog is hidden and ends the handling.
                foreach( Transform obj in GameObject.Find( "DialogPanel" ).transform ) {
                    GameObject go = obj.gameObject;

                    if(go.activeInHierarchy || go.activeSelf) {
                        AudioToolkitRequest.PlaySE( "CALLERO_SE_0001" );

                        StartCoroutine(setButtonProvision(PROVISION_WAIT));
                        switch( go.name ) {
                            case "SideWall":
                                break;
                            case "LoadingDialog":
                                return;
                            default:
                                go.SetActive( false );
                                return;
                        }
                    }
                }

                // Reached only when no dialog was closed or blocking, so the back key leaves for
                // TopMenu.
                StartCoroutine(setButtonProvision(PROVISION_WAIT));

                AudioToolkitRequest.PlaySE( "CALLERO_SE_0001" );
                mSceneResources.ChangeScene( "TopMenu" );
            }


        }
    }

    /// <summary>
    /// Runs the shared ticker coroutine to completion, then takes its last yielded value as the
    /// ticker text that Update displays.
    /// </summary>
    IEnumerator SetTickerMessage(string messageName)
    {
        IEnumerator coroutine = ViewCommonMono.instance.GetTickerMessage( messageName );
        yield return StartCoroutine( coroutine );
        mTickerText = (string)coroutine.Current;
    }

    // フレンドポイント
    void setFriendPoint()
    {
        // Writes the balance followed by "p"; for 250 points the label reads "250p".
        UILabel Message = mFriendGachaFrame.transform.FindChild("Number").GetComponent<UILabel>();
        // フレンドポイントの更新
        Message.text = getFriendPoint() + "p";
    }

    private long getFriendPoint()
    {
        // Refreshes mItems and looks for the item whose mst_item_id is 1400; its item_amount is
        // the friend-point balance used throughout this class.
        mItems = (List<object>)NetworkTask<Network.Item>.instance.getItems();

        Dictionary<string, object> FriendPoint = (Dictionary<string, object>)Misc.recordSearch((IList)mItems, "mst_item_id", ((long)1400));

        // Returns 0 when there is no such record or its amount is null, so a player without the
        // item reads as having no points.
        if(FriendPoint != null && FriendPoint["item_amount"] != null) {
            return (long)FriendPoint["item_amount"];
        } else {
            return (long)(0);
        }
    }

    void findFrames()
    {
        // Looks the frames up by child name; a renamed child makes its FindChild return null, and
        // the following .gameObject access fails.
        mDialogPanel = GameObject.Find("DialogPanel").gameObject;
        mGachaMenuFrame = this.gameObject.transform.FindChild("GachaMenu").gameObject;
        mGachaAnimFrame = this.gameObject.transform.FindChild("GachaAnim").gameObject;
        mGachaAnim10Frame = this.gameObject.transform.FindChild("GachaAnim10").gameObject;
        mGacha10ResultFrame = this.gameObject.transform.FindChild("Gacha10Result").gameObject;

        mFriendGachaFrame = mGachaMenuFrame.transform.FindChild("FriendGacha").gameObject;
        mGemGachaFrame = mGachaMenuFrame.transform.FindChild("GemGacha").gameObject;
        mCharacterIconPosFrame = mGemGachaFrame.transform.FindChild("CharacterIconPos").gameObject;
        mGachaCampaignDialog = mDialogPanel.transform.FindChild("DialogGacya").gameObject;

        // ガチャキャンペーン表示判定
        IDictionary campaign = NetworkTask<Pagedata>.instance.getMstDbConfigByPriority("gacha_event_info");
        if(campaign != null) {
            campaign = (IDictionary)Misc.decodeJson((string)campaign["config_value"]);

            if(campaign["start_at"] != null && campaign["end_at"] != null) {
                DateTime now = Misc.getPseudoServerTime();
                DateTime startAt = DateTime.Parse((string)campaign["start_at"]);
                DateTime endAt = DateTime.Parse((string)campaign["end_at"]);

                // Both ends are inclusive against the pseudo server time, so a now equal to end_at
                // still counts as inside the campaign.
                if(startAt <= now && now <= endAt) {
                    // ガチャキャンペーン表示用
                    setSelectFighterIcon();
                }
            }
        }

        mCommonOkDialogFrame = mDialogPanel.transform.FindChild("CommonOkDialog").gameObject;
        
        // BottomAnchor
        mBottomAnchorFrame = GameObject.Find( "BottomAnchor" ).gameObject;
        if( null != mBottomAnchorFrame ) {
            mTickerFrame = mBottomAnchorFrame.transform.FindChild("BottomManu/Ticker").gameObject;
        }
        // Filled only if not already set, so repeated calls keep the first objects found.
        if( null == mTopAnchor ) {
            mTopAnchor = GameObject.Find( "TopAnchor" ); // 非表示用
        }
        if( null == mBottomAnchor ) {
            mBottomAnchor = GameObject.Find( "BottomAnchor" ); // 非表示用
        }

        // 戻る
        GameObject ButtonReturnMenuFrame = this.gameObject.transform.FindChild("GachaMenu").transform.FindChild("ButtonReturnMenu").gameObject;
        UIButton ButtonReturnMenu = ButtonReturnMenuFrame.GetComponent<UIButton>();
        EventDelegate.Add(ButtonReturnMenu.onClick, this.onPressButtonReturnMenu);
    }

    void setSelectFighterIcon()
    {
        // Swaps the gem panel's icon for the leader fighter's icon, whose asset name is "Ich"
        // followed by the fighter's fighter_file_name.
        GameObject GemIcon = mGemGachaFrame.transform.FindChild("GemIcon").gameObject;
        GemIcon.SetActive(false);
        mCharacterIconPosFrame.SetActive(true);

        Dictionary<string, object> SelectFighter = ViewCommon.dbGetLeaderFighter();

        JsonManager.Create("IconAssetInfo.json", "messege");
        Dictionary<string, object> dic = JsonManager.GetDictionary (mSceneResources.GetAssetID);
        GameObject CharacterIcon = mCharacterIconPosFrame.transform.FindChild("CharacterIcon").gameObject;
        StartCoroutine (ViewCommonMono.instance.SetSkillAssetPath(CharacterIcon, dic, ("Ich" + (string) SelectFighter["fighter_file_name"]), "characterIconPath", mSceneResources));

        JsonManager.Create("GachMessage.json", "message");
        // The message comes from GachMessage.json, so that file is created again after the icon
        // table was read.
        string Message = JsonManager.GetDictionary("GACHA_MSG_SELECT_FIGHTER")["jp"].ToString();
        NGUIMisc.setLabel ( "GachaMenu/GemGacha/CharacterIconPos/Message", Message );
    }

    //ガチャキャンペーン用ダイアログ
    void setGachaCampaignDialog()
    {
        //キャラクターのアイコン指定
        GameObject TargetChara = mGachaCampaignDialog.transform.FindChild("CharacterIconPos").gameObject;

		// ガチャキャンペーンメッセージの用意
		string dialogMessage = string.Empty;
		// Builds the campaign confirmation: the cost line matches mButtonGacha (100 or 500 friend
		// points, 5 or 25 gems), names the leader fighter in a colour tag, and adds a fixed note
		// that changing the selected fighter changes the gacha.
		string metaMessage = ""
            + "選択中のファイターを更新することで\n"
            + "ガチャを変えることができます。"
            + "";	// 指定確認とお知らせ

        // The leader fighter is read again here, so the dialog reflects the selection at the
        // moment of the press.
        Dictionary<string, object> SelectFighter = ViewCommon.dbGetLeaderFighter();
        string SelectFighterName = (string)SelectFighter["fighter_name"];

        switch(this.mButtonGacha) {
            case "ButtonFriend01":
                dialogMessage = ""
                    + "フレンドpを100p消費して\n[ffaaaa]" + SelectFighterName + "[-]の確率5倍ガチャをひきます。\n"
                    + "\n"
                    + "よろしいですか?"
                    + "";
                break;
            case "ButtonFriend10":
                dialogMessage = ""
                    + "フレンドpを500p消費して\n[ffaaaa]" + SelectFighterName + "[-]の確率5倍ガチャをひきます。\n"
                    + "\n"
                    + "よろしいですか?"
                    + "";
                break;
            case "ButtonGem01":
                dialogMessage = ""
                    + "ジェムを5個消費して\n[ffaaaa]" + SelectFighterName + "[-]の確率5倍ガチャをひきます。\n"
                    + "\n"
                    + "よろしいですか?"
                    + "";
                break;
            case "ButtonGem10":
                dialogMessage = ""
                    + "ジェムを25個消費して\n[ffaaaa]" + SelectFighterName + "[-]の確率5倍ガチャをひきます。\n"
                    + "\n"
                    + "よろしいですか?"
                    + "";
                break;
            // An unknown button name leaves the dialog hidden and attaches no handlers.
            default:
                return;
        }

        // Loads the same "Ich" fighter icon into the dialog's own CharacterIcon slot.
        JsonManager.Create("IconAssetInfo.json", "message");
        Dictionary<string, object> dic = JsonManager.GetDictionary (mSceneResources.GetAssetID);
        GameObject CharacterIcon = TargetChara.transform.FindChild("CharacterIcon").gameObject;
        StartCoroutine (ViewCommonMono.instance.SetSkillAssetPath(CharacterIcon, dic, ("Ich" + (string) SelectFighter["fighter_file_name"]), "characterIconPath", mSceneResources));

        // dialog
        UILabel DialogMessage = mGachaCampaignDialog.transform.FindChild("CommonWindow/TiltleBg/Message").GetComponent<UILabel>();
        DialogMessage.text = dialogMessage;

        // metaメッセージ
        UILabel MetaMessage = mGachaCampaignDialog.transform.FindChild("Message2/Message").GetComponent<UILabel>();
        MetaMessage.text = metaMessage;

        //ボタン有効
        UIButton Yes = mGachaCampaignDialog.transform.FindChild("ButtonOK").gameObject.GetComponent<UIButton>();
        UIButton No = mGachaCampaignDialog.transform.FindChild("ButtonCancel").gameObject.GetComponent<UIButton>();
        // OK runs the draw through runGacha, the same path as the normal dialog; Cancel only hides
        // this dialog.
        EventDelegate.Add(Yes.onClick, runGacha);
        EventDelegate.Add(No.onClick, confirmCampaignDialogClose);

        // ガチャキャンペーンダイアログ表示
		mGachaCampaignDialog.SetActive(true);
    }

    //ガチャキャンペーンダイアログクローズ用
    public void confirmCampaignDialogClose()
    {
        // Hides the campaign dialog without starting a draw; mButtonGacha keeps its value until
        // the next confirmDialog.
        AudioToolkitRequest.PlaySE("CALLERO_SE_0002");

        mGachaCampaignDialog.SetActive(false);
    }

    // フレンドガチャの値を書き換え
    public void setFriendGacha()
    {
        // フレンドポイント
        long friendPoint = getFriendPoint();

        // フレンドガチャ情報
        mstGacha = (List<object>)NetworkTask<Gacha>.instance.getMstGacha();
        // Narrows the master list to friend-point gachas (price_object_type 1), then takes the
        // single-draw record (card_amount 1).
        List<object> gachas = (List<object>)Misc.recordSearches((IList)mstGacha, "price_object_type", ((long)1));
        Dictionary<string, object> gacha = (Dictionary<string, object>)Misc.recordSearch((IList)gachas, "card_amount", ((long)1));
        // Integer division gives the number of whole single draws the balance covers: 250 points
        // at a price of 100 shows "あと 2回".
        long ticket = friendPoint / ((long)gacha["price_object_amount"]);
        NGUIMisc.setLabel("GachaMenu/FriendGacha/ButtonFriend01/Next", "あと " + ticket + "回");
    }

    // フレンドで1回ガチャボタンクリック
    public void onPressButtonFriend01()
    {
        // ボタン押した時に1回だけ走るようにする
        if(false == mButtonClicked) {
            // Set before checkGachaPoint so a second press during the same frame or animation is
            // ignored. GachaSchedulesAdvance or the gem shortage buttons clear it again.
            mButtonClicked = true;

            // :DEBUG
            Debug.Log(" -- onPressButtonFriend01 --");

            // 画面遷移設定
            checkGachaPoint(mGachaAnimFrame, GachaMode.FRIEND, CARD_AMOUNT_TYPE_ONE);

            // The spirit tap handler is attached even when checkGachaPoint stopped for missing
            // points; the animation frame then stays hidden, so the tap cannot be reached.
            GameObject GacyaSpiriFrame = mGachaAnimFrame.transform.FindChild("GacyaSpiri1").gameObject;

            UIButton ButtonSpiri = GacyaSpiriFrame.GetComponent<UIButton>();
            EventDelegate.Add(ButtonSpiri.onClick, this.onPressButtonFriendTouch01);

            AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        }
    }

    // フレンドで10連ガチャボタンクリック
    public void onPressButtonFriend10()
    {
        // ボタン押した時に1回だけ走るようにする
        if(false == mButtonClicked) {
            // Same flow as the single friend draw, but with the multi-draw frame and the
            // card_amount 5 record.
            mButtonClicked = true;

            // :DEBUG
            Debug.Log(" -- onPressButtonFriend10 --");

            // 画面遷移設定
            checkGachaPoint(mGachaAnim10Frame, GachaMode.FRIEND, CARD_AMOUNT_TYPE_MANY);

            GameObject GacyaSpiriFrame = mGachaAnim10Frame.transform.FindChild("GacyaSpiri1").gameObject;
            UIButton ButtonSpiri = GacyaSpiriFrame.GetComponent<UIButton>();
            EventDelegate.Add(ButtonSpiri.onClick, this.onPressButtonFriendTouch10);

            AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        }
    }

    public void onPressButtonFriendTouch01()
    {
        // Starts the lottery coroutine once; every later tap in this scene load is ignored.
        if(false == mTouchButtonClicked) {
            mTouchButtonClicked = true;
            StartCoroutine(setSpiritTouch(mGachaAnimFrame, GachaMode.FRIEND, CARD_AMOUNT_TYPE_ONE));
        }
    }

    public void onPressButtonFriendTouch10()
    {
        if(false == mTouchButtonClicked) {
            mTouchButtonClicked = true;
            StartCoroutine(setSpiritTouch(mGachaAnim10Frame, GachaMode.FRIEND, CARD_AMOUNT_TYPE_MANY));
        }
    }

    // ジェムガチャの値を書き換え
    public void setGemGacha()
    {

        // ジェムガチャ情報
        mstGacha = (List<object>)NetworkTask<Gacha>.instance.getMstGacha();
        // Same lookup as setFriendGacha but for gem gachas (price_object_type 2), priced against
        // the gem balance.
        List<object> gachas = (List<object>)Misc.recordSearches((IList)mstGacha, "price_object_type", ((long)2));
        Dictionary<string, object> gacha = (Dictionary<string, object>)Misc.recordSearch((IList)gachas, "card_amount", ((long)1));
        // Example: 27 gems with a single-draw price of 5 gives 5 draws, because integer division
        // drops the remainder.
        long ticket = NetworkTask<User>.instance.getGoldAmount() / ((long)gacha["price_object_amount"]);

        NGUIMisc.setLabel("GachaMenu/GemGacha/ButtonGem01/TimesVar", "あと " + ticket + "回");

    }

	// ガチャ忠告用ダイアログ
    public void confirmDialog()
	{
        // Entry point for the four draw buttons: it records which one was pressed and opens either
        // the campaign dialog or the normal confirmation.
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");

		//最終的な指定用の変数
		string dialogMessage = "ジェムを5個消費して\n"
			+ "ガチャをひきます。\n"
			+ "よろしいですか?";

        // UIButton.current is the button whose click is being handled, so its name identifies the
        // draw kind for the later steps.
        this.mButtonGacha = UIButton.current.name;

        // ガチャキャンペーンかどうか判別
        Boolean campaign = false;
        // Same inclusive start_at/end_at test as findFrames, repeated so a campaign that starts or
        // ends while the scene is open is taken into account.
        IDictionary campaignInfo = NetworkTask<Pagedata>.instance.getMstDbConfigByPriority("gacha_event_info");
        if(campaignInfo != null) {
            campaignInfo = (IDictionary)Misc.decodeJson((string)campaignInfo["config_value"]);

            if(campaignInfo["start_at"] != null && campaignInfo["end_at"] != null) {
                DateTime now = Misc.getPseudoServerTime();
                DateTime startAt = DateTime.Parse((string)campaignInfo["start_at"]);
                DateTime endAt = DateTime.Parse((string)campaignInfo["end_at"]);

                if(startAt <= now && now <= endAt) {
                    campaign = true;
                }
            }
        }

        if(campaign) {
            setGachaCampaignDialog();
        } else {
            // Picks the cost line for the pressed button; any other name returns without showing a
            // dialog.
            switch(this.mButtonGacha) {
                case "ButtonFriend01":
                    dialogMessage = "フレンドpを100p消費して\n"
                        + "ガチャをひきます。\n"
                        + "\n"
                        + "よろしいですか?";
                    break;
                case "ButtonFriend10":
                    dialogMessage = "フレンドpを500p消費して\n"
                        + "ガチャをひきます。\n"
                        + "\n"
                        + "よろしいですか?";
                    break;
                case "ButtonGem01":
                    dialogMessage = "ジェムを5個消費して\n"
                        + "ガチャをひきます。\n"
                        + "\n"
                        + "よろしいですか?";
                    break;
                case "ButtonGem10":
                    dialogMessage = "ジェムを25個消費して\n"
                        + "ガチャをひきます。\n"
                        + "\n"
                        + "よろしいですか?";
                    break;
                default:
                    return;
            }

            //親ゲームオブジェクト取得
            GameObject ConfirmPanel = mDialogPanel.transform.FindChild("DialogOnOkCancelDialog").gameObject;

            //ボタン取得
            UIButton Yes = ConfirmPanel.transform.FindChild("ButtonOk").gameObject.GetComponent<UIButton>();
            UIButton No = ConfirmPanel.transform.FindChild("ButtonCancel").gameObject.GetComponent<UIButton>();

            //Label取得
            UILabel Title = ConfirmPanel.transform.FindChild("CommonWindow/TiltleBg/HeaderText").GetComponent<UILabel>();
            UILabel Message = ConfirmPanel.transform.FindChild("CommonWindow/TiltleBg/Message").GetComponent<UILabel>();

            //Label指定
            Title.text = "確認";	// 確認
            Message.text = dialogMessage;

            //ボタン有効
            EventDelegate.Add(Yes.onClick, runGacha);
            EventDelegate.Add(No.onClick, confirmDialogClose);

            //ダイアログを表示
            ConfirmPanel.SetActive(true);
        }
    }

    /// <summary>
    /// Hides whichever confirmation dialog is open, then starts the draw that matches mButtonGacha.
    /// Hiding first keeps the dialog from staying over the animation frame.
    /// </summary>
    private void runGacha()
    {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");

        GameObject ConfirmPanel = mDialogPanel.transform.FindChild("DialogOnOkCancelDialog").gameObject;
        //最初にダイアログを消す
        if(ConfirmPanel.activeSelf) {
            ConfirmPanel.SetActive(false);
        }

        GameObject CampaignPanel = mDialogPanel.transform.FindChild("DialogGacya").gameObject;
        //最初にダイアログを消す
        if(CampaignPanel.activeSelf) {
            CampaignPanel.SetActive(false);
        }

        // mButtonGacha was set by confirmDialog; the called handlers ignore the call if
        // mButtonClicked is still set from an earlier draw.
        switch(this.mButtonGacha) {
            case "ButtonFriend01":
                onPressButtonFriend01();
                break;
            case "ButtonFriend10":
                onPressButtonFriend10();
                break;
            case "ButtonGem01":
                onPressButtonGem01();
                break;
            case "ButtonGem10":
                onPressButtonGem10();
                break;
            default:
                return;
        }
    }

    //ガチャ忠告用ダイアログクローズ用
    public void confirmDialogClose()
    {
        // Hides the normal confirmation without drawing.
        AudioToolkitRequest.PlaySE("CALLERO_SE_0002");

        //親ゲームオブジェクト取得
        GameObject ConfirmPanel = mDialogPanel.transform.FindChild("DialogOnOkCancelDialog").gameObject;
        //ダイアログを消す
        ConfirmPanel.SetActive(false);
    }

    /// <summary>
    /// Gem draws also swap the UI Root background for the gem version before the animation frame is
    /// shown.
    /// </summary>
    public void onPressButtonGem01()
    {
        // ボタン押した時に1回だけ走るようにする
        if(false == mButtonClicked) {
            mButtonClicked = true;

            // :DEBUG
            Debug.Log("onPressButtonGem01 ");

            // 背景を専用の物へ差し替え
            GameObject UiRootObj = GameObject.Find("UI Root");
            GameObject StandardBgObj = UiRootObj.transform.FindChild("StandardBg").gameObject;
            GameObject StandardBgGemObj = UiRootObj.transform.FindChild("StandardBgGem").gameObject;
            // The background swap happens before checkGachaPoint, so it already applies if the gem
            // shortage dialog opens instead of the animation.
            StandardBgObj.SetActive(false);
            StandardBgGemObj.SetActive(true);

            // 画面遷移設定
            checkGachaPoint(mGachaAnimFrame, GachaMode.GEM, CARD_AMOUNT_TYPE_ONE);


            // Uses the single-draw frame's spirit, whose tap starts a GEM lottery.
            GameObject GacyaSpiriFrame = mGachaAnimFrame.transform.FindChild("GacyaSpiri1").gameObject;
            UIButton ButtonSpiri = GacyaSpiriFrame.GetComponent<UIButton>();
            EventDelegate.Add(ButtonSpiri.onClick, this.onPressButtonGemTouch01);

            AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        }
    }
    /// <summary>
    /// Multi-draw counterpart of onPressButtonGem01, using mGachaAnim10Frame and the card_amount 5
    /// gem record.
    /// </summary>
    public void onPressButtonGem10()
    {
        // ボタン押した時に1回だけ走るようにする
        if(false == mButtonClicked) {
            mButtonClicked = true;

            // :DEBUG
            Debug.Log("onPressButtonGem10 ");

            // 背景を専用の物へ差し替え
            GameObject UiRootObj = GameObject.Find("UI Root");
            GameObject StandardBgObj = UiRootObj.transform.FindChild("StandardBg").gameObject;
            GameObject StandardBgGemObj = UiRootObj.transform.FindChild("StandardBgGem").gameObject;
            StandardBgObj.SetActive(false);
            StandardBgGemObj.SetActive(true);

            // 画面遷移設定
            checkGachaPoint(mGachaAnim10Frame, GachaMode.GEM, CARD_AMOUNT_TYPE_MANY);


            GameObject GacyaSpiriFrame = mGachaAnim10Frame.transform.FindChild("GacyaSpiri1").gameObject;
            UIButton ButtonSpiri = GacyaSpiriFrame.GetComponent<UIButton>();
            EventDelegate.Add(ButtonSpiri.onClick, this.onPressButtonGemTouch10);

            AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        }
    }

    /// <summary>
    /// Same single-use guard as the friend touch handlers, shared with them through
    /// mTouchButtonClicked.
    /// </summary>
    public void onPressButtonGemTouch01()
    {
        if(false == mTouchButtonClicked) {
            mTouchButtonClicked = true;
            StartCoroutine(setSpiritTouch(mGachaAnimFrame, GachaMode.GEM, CARD_AMOUNT_TYPE_ONE));
        }
    }
    public void onPressButtonGemTouch10()
    {
        if(false == mTouchButtonClicked) {
            mTouchButtonClicked = true;
            StartCoroutine(setSpiritTouch(mGachaAnim10Frame, GachaMode.GEM, CARD_AMOUNT_TYPE_MANY));
        }
    }

    /// <summary>
    /// Checks the balance against the chosen gacha record and, only if it is enough, swaps the menu
    /// for the animation frame. A shortage opens a dialog instead and leaves the menu showing.
    /// </summary>
    public void checkGachaPoint(GameObject GachaAnim, GachaMode Mode, long cardAmount)
    {
        // フレンドガチャを調べる
        long GachaType = 1;
        // ジェムガチャを調べる
        if(Mode == GachaMode.GEM) {
            GachaType = 2;
        }

        mstGacha = (List<object>)NetworkTask<Gacha>.instance.getMstGacha();
        Debug.Log(mstGacha);
        List<object> gachas = (List<object>)Misc.recordSearches((IList)mstGacha, "price_object_type", ((long)GachaType));
        // cardAmount selects between single and multi records among the gachas of the chosen price
        // type.
        Dictionary<string, object> gacha = (Dictionary<string, object>)Misc.recordSearch((IList)gachas, "card_amount", cardAmount);

        // フレンドガチャの場合
        // 現在の所持数が必要なFP数未満の時エラー
        if(Mode == GachaMode.FRIEND && getFriendPoint() < (long)gacha["price_object_amount"]) {
            // Not enough friend points: the common OK dialog opens, and its OK button reloads the
            // scene through onPressButtonCommonOKDialog.
            mCommonOkDialogFrame.SetActive(true);

            JsonManager.Create("GachMessage.json", "message");
            UILabel Title = mDialogPanel.transform.FindChild("CommonOkDialog/CommonWindow/TiltleBg/HeaderText").GetComponent<UILabel>();
            Title.text = JsonManager.GetDictionary("GACHA_MSG_FRIEND_POINT_SHORT_TITLE")["jp"].ToString();
            UILabel Message = mDialogPanel.transform.FindChild("CommonOkDialog/Message").GetComponent<UILabel>();
            Message.text = JsonManager.GetDictionary("GACHA_MSG_FRIEND_POINT_SHORT_MESSAGE")["jp"].ToString();

            GameObject ButtonOkFrame = mCommonOkDialogFrame.transform.FindChild("ButtonOk").gameObject;
            UIButton ButtonOk = ButtonOkFrame.GetComponent<UIButton>();

            EventDelegate.Add(ButtonOk.onClick, this.onPressButtonCommonOKDialog);
            return;
        }

        // ジェム不足チェック
        if(Mode == GachaMode.GEM && NetworkTask<User>.instance.getGoldAmount() < (long)gacha["price_object_amount"]) {
            // Not enough gems: the shop's shortage dialog takes over, and its buttons clear
            // mButtonClicked.
            setLackGemDialog();
            return;
        }

        // ガチャスピリットシーン呼び出し
        mGachaMenuFrame.SetActive(false);
        // The frame must be active before the header lookup below, because GameObject.Find only
        // returns active objects.
        GachaAnim.SetActive(true);

        // TopAnchor非表示
        setAnchor(false);

        JsonManager.Create("GachMessage.json", "message");
        UILabel HeaderLabel = GameObject.Find("SimpleTopBottom/Header_Label").GetComponent<UILabel>();
        // The multi-draw frame gets the GACHA5 title key; any other frame gets the plain gacha
        // title.
        String gachaAnimKey = "GachaAnim10" == GachaAnim.name ? "GACHA_MSG_GACHA5_TITLE" : "GACHA_MSG_GACHA_TITLE";
        HeaderLabel.text = JsonManager.GetDictionary(gachaAnimKey)["jp"].ToString();
    }


    /// <summary>
    /// Looks up the record of the given price type whose price_object_amount equals amount, then
    /// returns that field; when such a record exists the result is amount itself, so getPrice(2, 5)
    /// returns 5 if a gem gacha costs 5.
    /// </summary>
    public long getPrice(int type, int amount)
    {
        mstGacha = (List<object>)NetworkTask<Gacha>.instance.getMstGacha();
        List<object> gachas = (List<object>)Misc.recordSearches((IList)mstGacha, "price_object_type", ((long)type));
        Dictionary<string, object> gacha = (Dictionary<string, object>)Misc.recordSearch((IList)gachas, "price_object_amount", ((long)amount));
        if(gacha["price_object_amount"] != null) {
            return (long)gacha["price_object_amount"];
        } else {
            return (long)(0);
        }
    }

    /// <summary>
    /// Runs after the spirit tap: it finds the gacha record, waits for the server lottery, and
    /// hands the result to GachaAdvance.
    /// </summary>
    IEnumerator setSpiritTouch(GameObject GachaAnim, GachaMode Mode, long cardAmount)
    {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0046");

        // フレンドガチャを調べる
        long GachaType = 1;
        // ジェムガチャを調べる
        if(Mode == GachaMode.GEM) {
            GachaType = 2;
        }

        mstGacha = (List<object>)NetworkTask<Gacha>.instance.getMstGacha();
        Debug.Log(mstGacha);
        List<object> gachas = (List<object>)Misc.recordSearches((IList)mstGacha, "price_object_type", ((long)GachaType));
        Dictionary<string, object> gacha = (Dictionary<string, object>)Misc.recordSearch((IList)gachas, "card_amount", cardAmount);

        // ガチャランダム結果
        IEnumerator<List<GachaGiftInfo>> coroutine = GachaSchedulesAdvance( mGiftInfo,(long) gacha["mst_gacha_id"]);
        // The lottery is started with the record's mst_gacha_id; mGiftInfo is passed in, but only
        // the yielded value replaces it.
        yield return StartCoroutine(coroutine as IEnumerator);
        // Current holds the last value yielded by GachaSchedulesAdvance: the filled list, or null
        // when the lottery request failed.
        mGiftInfo = (List<GachaGiftInfo>)coroutine.Current;
        if(mGiftInfo == null) {
            // A failed lottery reloads the scene, so the animation frame never shows cards.
            onPressButtonGachOk();
            yield break;
        }

        // GoogleAcheivement
        List<object> cards = (List<object>)NetworkTask<Card>.instance.getCards();
        // Achievement progress is checked against the card count after the lottery, so it includes
        // the new cards.
        GooglePlayGameServiceManagerCommon.instance.CheckGoogleAcheivementSkill(cards.Count);

        // ガチャ実行処理
        // サーバー側から結果を貰った
        StartCoroutine(GachaAdvance(GachaAnim, Mode));
    }

    /// <summary>
    /// OK on the friend-point shortage dialog reloads the scene rather than only hiding the dialog.
    /// </summary>
    public void onPressButtonCommonOKDialog()
    {
        onPressButtonGachOk();
    }

    // ジェムの所持数を書き換え
    private void refreshGem()
    {
        // Rewritten after a successful lottery so the gem count shows the spent amount.
        long gemNum = NetworkTask<User>.instance.getGoldAmount();
        // The label is found through the parent object's TopAnchor/TopMenu/Jewel path.
        UILabel Jewel = transform.parent.transform.FindChild("TopAnchor/TopMenu/Jewel").gameObject.GetComponent<UILabel>();
        Jewel.text = gemNum.ToString();
    }

    /// <summary>
    /// Fills the animation frame with the drawn cards, starts the rarity-based animation, and wires
    /// the skip and OK buttons. It reads mGiftInfo as set by setSpiritTouch.
    /// </summary>
    IEnumerator GachaAdvance(GameObject GachaAnim, GachaMode Mode)
    {
        // :DEBUG
        if(Mode == GachaMode.FRIEND) {
            Debug.Log("フレンドガチャ実行");
        } else {
            Debug.Log("ジェムガチャ実行");
        }

        // Animator trigger indexed by the highest rarity drawn; the array covers rarity values 0
        // through 5, so rarity 3 plays "Push_Silver" and 4 or 5 play "Push_Gold".
        string[] TriggerName = {
            string.Empty,
            "Push_Blonze",
            "Push_Blonze",
            "Push_Silver",
            "Push_Gold",
            "Push_Gold",
        };

        GameObject GacyaSkillCard = GachaAnim.transform.FindChild("GacyaSkillCard").gameObject;
        string GetSkillName = (string.Empty);
        // The single-draw frame shows only the first card; every other frame shows each card in a
        // SkillCardNN slot.
        if((GachaAnim.name).Equals("GachaAnim")) {
            GetSkillName = (string)(mGiftInfo[0].mCardName);
            // Card art assets are named "Csk" + fighter file name + "_" + card file name.
            string AssetName = ("Csk" + mGiftInfo[0].mFighterFileName + "_" + mGiftInfo[0].mCardFileName);

            // スキル情報
            SkillPrefabInfo SkillInfo = new SkillPrefabInfo("BgR", (long)(1), (long)(1), (long)(1), (long)(1), (long)(1), mGiftInfo[0].mCardRarelity, mGiftInfo[0].mCardAttribute, "", (long)(0), (long)(0), AssetName, (long)(0));

            GameObject SkillCard = GacyaSkillCard.transform.FindChild("SkillCard").gameObject;
            GameObject SkillPic = SkillCard.transform.FindChild("SkillPic").gameObject;

            StartCoroutine(setGachaEffectSkill(1, SkillInfo, SkillCard, SkillPic, AssetName, GetSkillName));

            if(mGiftInfo[0].mNewCard) {
                GameObject NewFrame = SkillCard.transform.FindChild("New00").gameObject;
                NewFrame.SetActive(true);
            }
        } else {
            int index = 1;
            foreach(GachaGiftInfo info in mGiftInfo) {
                GetSkillName = (string)info.mCardName;
                string AssetName = ("Csk" + info.mFighterFileName + "_" + info.mCardFileName);
                
                // スキル情報
                SkillPrefabInfo SkillInfo = new SkillPrefabInfo("BgR", (long)(1), (long)(1), (long)(1), (long)(1), (long)(1), info.mCardRarelity, info.mCardAttribute, "", (long)(0), (long)(0), AssetName, (long)(0));

                // Slots are numbered from 01 with two digits, so the fifth card goes to
                // "SkillCard05/".
                string SkillCardFormat = string.Format("SkillCard{0:D2}/", index);

                GameObject SkillCard = GacyaSkillCard.transform.FindChild(SkillCardFormat).gameObject;
                GameObject SkillPic = SkillCard.transform.FindChild("SkillPic").gameObject;
                StartCoroutine(setGachaEffectSkill(index, SkillInfo, SkillCard, SkillPic, AssetName, GetSkillName));

                if(info.mNewCard) {
                    string NewFormat = string.Format("New{0:D2}", index);
                    GameObject NewFrame = SkillCard.transform.FindChild(NewFormat).gameObject;
                    NewFrame.SetActive(true);
                }
                
                index++;
            }
        }
        // A copy is sorted so the display order in mGiftInfo stays as the server returned it while
        // [0] of the copy has the highest rarity.
        List<GachaGiftInfo> copyGiftInfo = new List<GachaGiftInfo>(mGiftInfo);
        copyGiftInfo.Sort(CompareByID);
        StartCoroutine(setResultEffectAnimator(GachaAnim, TriggerName[copyGiftInfo[0].mCardRarelity]));
        
        // スキップ処理
        GameObject GacyaSkipFrame = GachaAnim.transform.FindChild("GacyaSkip").gameObject;
        // Builds a delegate by method name with GachaAnim as its one argument, so the skip handler
        // knows which frame to skip.
        EventDelegate Delegate = new EventDelegate();
        EventDelegate.Parameter Parameter = new EventDelegate.Parameter();
        Parameter.obj = GachaAnim;
        Delegate.Set(this, "onPressButtonGacyaSkip");
        Delegate.parameters.SetValue(Parameter, 0);

        // The skip area's release event calls onPressButtonGacyaSkip, which clears the event after
        // the first skip.
        GacyaSkipFrame.AddComponent<UIEventTrigger>();
        GacyaSkipFrame.GetComponent<UIEventTrigger>().onRelease.Add(Delegate);
        
        // OK処理
        GameObject GachOkButtonFrame = GachaAnim.transform.FindChild("GacyaOk").gameObject;
        // OK reloads the gacha scene through onPressButtonGachOk.
        UIButton GachOkButton = GachOkButtonFrame.GetComponent<UIButton>();
        EventDelegate.Add(GachOkButton.onClick, this.onPressButtonGachOk);
        
        yield return null;
    }

    /// <summary>
    /// Sorts by descending rarity: for a of rarity 2 and b of rarity 5 it returns 3, which puts b
    /// first.
    /// </summary>
    private static int CompareByID(GachaGiftInfo a, GachaGiftInfo b)
    {
        return (int)(b.mCardRarelity - a.mCardRarelity);
    }

    /// <summary>
    /// Returns the result list through its final Current value. It waits, one frame at a time,
    /// until the lottery callback runs. If the request reports failure, GiftInfo stays null and
    /// null is returned.
    /// </summary>
    IEnumerator<List<GachaGiftInfo>> GachaSchedulesAdvance(List<GachaGiftInfo> GiftInfo, long mstGachaId)
    {
        // The schedule whose mst_gacha_id matches gives the gacha_type sent to the lottery and
        // used below to pick the result shape.
        IList mstGachaSchedules = NetworkTask<Gacha>.instance.getMstGachaSchedules();
        IDictionary mstGachaSchedule = Misc.recordSearch(mstGachaSchedules, "mst_gacha_id", mstGachaId);

        bool done = false;
        // The callback sets done first, but it fills the list in the same call, before the waiting
        // loop below runs again.
        StartCoroutine(NetSequence.instance.gachaLottery((long)mstGachaSchedule["gacha_type"], delegate (bool success)
        {


            done = true;
            // 成功時
            if(success) {
                // 画面更新
                refreshGem();

                setFriendPoint();

                // On success the lottery cards are turned into GachaGiftInfo entries, with the
                // fighter file name taken from the master fighter record of the card's equip
                // fighter.
                List<object> adds = (List<object>)NetworkTask<Gacha>.instance.getLotteryCards();
                GiftInfo = new List<GachaGiftInfo>();
                IList books = NetworkTask<Gacha>.instance.getBooks();
                List<object> fighterData = (List<object>)NetworkTask<Fighter>.instance.getMstFighters();

                // ガチャ種類判定
                if((long)mstGachaSchedule["gacha_type"] == 1 /* 通常1回引き */) {
                    // Types 1 and 3 read only the first lottery card; a gacha_type outside 1 to 4
                    // leaves the list empty.
                    Dictionary<string, object> add = adds[0] as Dictionary<string, object>;
                    bool newCard = false;

                    // 図鑑に登録されていない場合
                    if(Misc.recordSearch(books, "mst_card_id", (long)add["mst_card_id"]) == null) {
                        newCard = true;
                    }
                    Dictionary<string, object> f = Misc.recordSearch((IList)fighterData, "mst_fighter_id", (long)add["mst_equip_fighter_id"]) as Dictionary<string, object>;
                    GachaGiftInfo elem = new GachaGiftInfo(((long)add["mst_equip_fighter_id"]), (string)f["fighter_file_name"], (string)add["card_file_name"], (string)add["card_name"], (long)add["card_rarelity"], (long)add["card_attribute_main"], newCard);
                    GiftInfo.Add(elem);
                } else if((long)mstGachaSchedule["gacha_type"] == 2 /* 通常10回引き */) {
                    foreach(Dictionary<string, object> add in adds) {
                        bool newCard = false;

                        // 図鑑に登録されていない場合
                        if(Misc.recordSearch(books, "mst_card_id", (long)add["mst_card_id"]) == null) {
                            // In multi draws the card is added to the book list at once, so a
                            // second copy within the same draw is not marked new again.
                            books.Add(new Dictionary<string, object> { { "mst_card_id", ((long)add["mst_card_id"]) } });	// 図鑑に登録
                            newCard = true;
                        }
                        Dictionary<string, object> f = Misc.recordSearch((IList)fighterData, "mst_fighter_id", (long)add["mst_equip_fighter_id"]) as Dictionary<string, object>;
                        GachaGiftInfo elem = new GachaGiftInfo(((long)add["mst_equip_fighter_id"]), (string)f["fighter_file_name"], (string)add["card_file_name"], (string)add["card_name"], (long)add["card_rarelity"], (long)add["card_attribute_main"], newCard);
                        GiftInfo.Add(elem);
                    }
                } else if((long)mstGachaSchedule["gacha_type"] == 3 /* ファイター限定1回引き */) {
                    Dictionary<string, object> add = adds[0] as Dictionary<string, object>;
                    bool newCard = false;

                    // 図鑑に登録されていない場合
                    if(Misc.recordSearch(books, "mst_card_id", (long)add["mst_card_id"]) == null) {
                        newCard = true;
                    }
                    Dictionary<string, object> f = Misc.recordSearch((IList)fighterData, "mst_fighter_id", (long)add["mst_equip_fighter_id"]) as Dictionary<string, object>;
                    GachaGiftInfo elem = new GachaGiftInfo(((long)add["mst_equip_fighter_id"]), (string)f["fighter_file_name"], (string)add["card_file_name"], (string)add["card_name"], (long)add["card_rarelity"], (long)add["card_attribute_main"], newCard);
                    GiftInfo.Add(elem);
                } else if((long)mstGachaSchedule["gacha_type"] == 4 /* ファイター限定10回引き */) {
                    foreach(Dictionary<string, object> add in adds) {
                        bool newCard = false;

                        // 図鑑に登録されていない場合
                        if(Misc.recordSearch(books, "mst_card_id", (long)add["mst_card_id"]) == null) {
                            books.Add(new Dictionary<string, object> { { "mst_card_id", ((long)add["mst_card_id"]) } });	// 図鑑に登録
                            newCard = true;
                        }
                        Dictionary<string, object> f = Misc.recordSearch((IList)fighterData, "mst_fighter_id", (long)add["mst_equip_fighter_id"]) as Dictionary<string, object>;
                        GachaGiftInfo elem = new GachaGiftInfo(((long)add["mst_equip_fighter_id"]), (string)f["fighter_file_name"], (string)add["card_file_name"], (string)add["card_name"], (long)add["card_rarelity"], (long)add["card_attribute_main"], newCard);
                        GiftInfo.Add(elem);
                    }
                }
            }
        }));

        // The guard is cleared as soon as the request has started, before the result arrives.
        mButtonClicked = false;

        // ガチャスピリットシーン取得待機
        while(!done) {
            // Waits one frame at a time for the callback.
            yield return null;
        }
        yield return GiftInfo;
    }

    /// <summary>
    /// Prepares one card slot: sets the card material parameters on the slot, loads the card art,
    /// and shows the MessageNN label built from GACHA_MSG_GET_SKILL with the card name filled into
    /// its {0}.
    /// </summary>
    IEnumerator setGachaEffectSkill(int index, SkillPrefabInfo SkillInfo, GameObject SkillCard, GameObject SkillPic, string AssetName, string GetSkillName)
    {
        ViewCommon.SetCardMaterialParam(SkillInfo, SkillPic.transform.parent.gameObject, null, false, 0);
        SkillPic.SetActive(true);
        // The art loads in its own coroutine, so this method finishes before the texture appears.
        StartCoroutine(SetSkillAssetPath(SkillPic, AssetName, "skillCardPath"));

        // The label slot shares the card's number: index 1 uses "Message01/".
        string MessageFormat = string.Format("Message{0:D2}/", index);
        GameObject SkillName = SkillCard.transform.FindChild(MessageFormat).gameObject;
        SkillName.SetActive(true);

        JsonManager.Create("GachMessage.json", "message");
        SkillName.GetComponent<UILabel>().text = String.Format(JsonManager.GetDictionary("GACHA_MSG_GET_SKILL")["jp"].ToString(), GetSkillName);
        yield return null;
    }
    IEnumerator setResultEffectAnimator(GameObject GachaAnim, string TriggerName)
    {
        // The multi draw plays for 4.666 s plus 10 s and then opens the result grid by itself; the
        // single draw stays on its frame until OK.
        if(GachaAnim.name == ("GachaAnim10")) {
            Animator Anim = GachaAnim.GetComponent<Animator>();
            Anim.SetTrigger(TriggerName);

            AudioToolkitRequest.PlaySE("CALLERO_SE_0076");
            // The second sound is timed 4.666 s after the trigger.
            yield return new WaitForSeconds(4.666f);

            AudioToolkitRequest.PlaySE("CALLERO_SE_0078");

            yield return new WaitForSeconds(10.0f);
            // Reached only if skip has not already stopped this coroutine and opened the grid.
            StartCoroutine(setEffectSkipAnimator(GachaAnim));
        } else {
            Animator Anim = GachaAnim.GetComponent<Animator>();
            Anim.SetTrigger(TriggerName);

            AudioToolkitRequest.PlaySE("CALLERO_SE_0076");
            yield return new WaitForSeconds(4.666f);

            AudioToolkitRequest.PlaySE("CALLERO_SE_0078");
        }
        yield return null;
    }

    /// <summary>
    /// Skips the animation of the given frame. The multi-draw frame jumps straight to the result
    /// grid; the single-draw frame gets the "Skip" animator trigger.
    /// </summary>
    public void onPressButtonGacyaSkip(GameObject GachaAnim)
    {
        // Stops every coroutine on this behaviour, including the automatic move to the result grid
        // and any card art still loading.
        StopAllCoroutines();

        AudioToolkitRequest.StopSE(0f);
        AudioToolkitRequest.StopSE(0f);

        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");

        Debug.Log(GachaAnim.name);

        // The grid is opened here because the timed call in setResultEffectAnimator was stopped
        // above.
        if(GachaAnim.name == ("GachaAnim10")) {
            StartCoroutine(setEffectSkipAnimator(GachaAnim));
        } else {
            Animator Anim = GachaAnim.GetComponent<Animator>();

            Anim.SetTrigger("Skip");
        }
        GameObject GacyaSkipFrame = GachaAnim.transform.FindChild("GacyaSkip").gameObject;
        // Clearing the release event makes skip work once per draw.
        GacyaSkipFrame.GetComponent<UIEventTrigger>().onRelease.Clear();
    }

    /// <summary>
    /// Replaces the multi-draw frame with the result grid whatever frame is passed, and fills one
    /// SkillIconPosNN slot per drawn card.
    /// </summary>
    IEnumerator setEffectSkipAnimator(GameObject GachaAnim)
    {
        mGachaAnim10Frame.SetActive(false);
        mGacha10ResultFrame.SetActive(true);

        JsonManager.Create("GachMessage.json", "message");
        // The result frame is active at this point, so GameObject.Find can reach its header.
        UILabel Header_Label = GameObject.Find("Gacha10Result/SimpleTopBottom/Header_Label").GetComponent<UILabel>();
        Header_Label.text = JsonManager.GetDictionary("GACHA_MSG_GACHA5_TITLE")["jp"].ToString();
        
        GameObject GridSkill = mGacha10ResultFrame.transform.FindChild("SkillResult/GridSkill").gameObject;
        int index = 1;
        foreach(GachaGiftInfo giftInfo in mGiftInfo) {
            // Grid icons use the "Isk" asset prefix and the skillIconPath folder, not the card art
            // used in the animation.
            string AssetName = ("Isk" + giftInfo.mFighterFileName + "_" + giftInfo.mCardFileName);
            
            // スキル情報
            SkillPrefabInfo SkillInfo = new SkillPrefabInfo("BgR", (long)(1), (long)(1), (long)(1), (long)(1), (long)(1), giftInfo.mCardRarelity, giftInfo.mCardAttribute, "", (long)(0), (long)(0), AssetName, (long)(0));

            string SkillIconPosFormat = string.Format("SkillIconPos{0:D2}/", index);
            GameObject SkillIconPos = GridSkill.transform.FindChild(SkillIconPosFormat).gameObject;

            // A fresh SkillIcon prefab is made for each slot from Resources and placed at the
            // slot's origin at unit scale.
            GameObject SkillIcon = (GameObject)Instantiate(Resources.Load("CharacterScene/SkillIcon"));
            GameObject SkillPic = SkillIcon.transform.FindChild("SkillPic").gameObject;
            SkillIcon.transform.parent = SkillIconPos.transform;
            SkillIcon.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
            SkillIcon.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

            ViewCommon.SetCardMaterialParam(SkillInfo, SkillIcon, null, false, 0);
            SkillPic.SetActive(true);
            // Material loading goes through the shared cache in LoadAssetBundleMaterial.
            StartCoroutine(SetSkillAssetPath(SkillPic, AssetName, "skillIconPath"));

            // 新規スキルか判定
            if(giftInfo.mNewCard) {
                GameObject NewFrame = SkillIconPos.transform.FindChild("New").gameObject;
                NewFrame.SetActive(true);
            }
            
            index++;
        }
        
        // OK処理
        GameObject GacyaOkFrame = mGacha10ResultFrame.transform.FindChild("GacyaOk").gameObject;
        UIButton GacyaOkButton = GacyaOkFrame.GetComponent<UIButton>();
        // OK in the result grid reloads the gacha scene.
        EventDelegate.Add(GacyaOkButton.onClick, this.onPressButtonGachOk);

        yield return null;
    }

    public void onPressButtonReturnMenu()
    {
        // Later presses return at once, so only one change to TopMenu is requested.
        if( mPressButton ) {
            return;
        }
        mPressButton = true;

        Debug.Log(UIButton.current.name);

        mSceneResources.ChangeScene("TopMenu");

        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
    }

    /// <summary>
    /// Leaves the results by reloading the "Gacha" scene, which runs Start again and resets the
    /// menu.
    /// </summary>
    public void onPressButtonGachOk()
    {

        Debug.Log("onPressButtonGachOk");
        if( mGachOkButton ) {
            return;
        }
        mGachOkButton = true;
        // Also used as the exit on a failed lottery and on a cancelled gem shortage.
        mSceneResources.ChangeScene("Gacha");

        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
    }

    /// <summary>
    /// Downloads the banner for this scene and places it in BannerPos; when GetBanner yields
    /// nothing, no banner is shown.
    /// </summary>
    public IEnumerator setBunner(string bannerName)
    {
        // URL取得処理 デバッグ用
        List<string> DevelopURL = ViewCommon.getDevelopURLCode();

        // ゲームオブジェクトパスの取得
        JsonManager.Create("OtherAssetInfo.json", "message");
        // The path table is stored on SceneResources, and the URL is built from its "bannerPath"
        // and "extension" entries.
        mSceneResources.BattoleAssetInfo = JsonManager.GetDictionary(mSceneResources.GetAssetID);

        IEnumerator coroutine = ViewCommonMono.instance.GetBanner(bannerName);
        yield return StartCoroutine(coroutine);
        Dictionary<string, object> banner = coroutine.Current as Dictionary<string, object>;
        
        if(banner == null) {
            yield break;
        }

        // URLの作成
        string prefabName = (string)banner["file_name"];	// バナーのassetname
        string BattleCharacterPath = mSceneResources.BattoleAssetInfo["bannerPath"].ToString();
        string Extension = mSceneResources.BattoleAssetInfo["extension"].ToString();
        // URL = base URL at mDevelopIndex + bannerPath + banner file_name; the extension is added
        // only for the download, not for the version lookup.
        string url = DevelopURL[mSceneResources.mDevelopIndex] + BattleCharacterPath + prefabName;
        GameObject BannerPosFrame = mGachaMenuFrame.transform.FindChild("BannerPos").gameObject;

        Debug.Log(url);

        // バージョン調べる
        int version = mSceneResources.checkAssetVersion(url);

        // The version is looked up with the URL without the extension, and the download uses the
        // URL with it.
        StartCoroutine(Download(url + Extension, version, prefabName, BannerPosFrame));
    }

    /// <summary>
    /// Shows or hides the top and bottom anchors together; both must have been found by findFrames.
    /// </summary>
    public void setAnchor( bool status ){
		mTopAnchor.SetActive( status );
		mBottomAnchor.SetActive( status );
    }

    // ダウンロード
    IEnumerator Download(string url, int version, string assetName, GameObject frameObject)
    {
        // Loads the bundle and, if an object comes back, makes a copy of it; a failed load leaves
        // the frame empty.
        AssetBundleLoader assetBundleLoader = new AssetBundleLoader();
        yield return StartCoroutine(assetBundleLoader.LoadBundle<GameObject>(url, version, assetName, string.Empty));
        if(assetBundleLoader.Obj != null) {
            GameObject Instantiate = UnityEngine.Object.Instantiate(assetBundleLoader.Obj, new Vector3(1.0f, 1.0f, 1.0f), Quaternion.identity) as GameObject;

            if(Instantiate != null) {
                //ポジションを調整
                Instantiate.transform.parent = frameObject.transform;
                // The copy's start position is replaced by the parent's origin and unit scale.
                Instantiate.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
                Instantiate.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            }
        }
    }

    /// <summary>
    /// Builds the asset URL from the icon table (base URL + folder under Path + prefab name) and
    /// starts the material load without waiting for it.
    /// </summary>
    IEnumerator SetSkillAssetPath(GameObject SkillIcon, string PrefabName, string Path)
    {
        string SkillIconPath = mAssetIconPath[Path].ToString();
        string Extension = mAssetIconPath["extension"].ToString();

        List<string> DevelopURL = ViewCommon.getDevelopURLCode();
        string url = DevelopURL[mSceneResources.mDevelopIndex] + SkillIconPath + PrefabName;
        int version = mSceneResources.checkAssetVersion(url);

        StartCoroutine(LoadAssetBundleMaterial(url + Extension, version, PrefabName, SkillIcon));
        yield break;
    }

    IEnumerator LoadAssetBundleMaterial(string url, int version, string assetName, GameObject SkillPic)
    {
        // Materials are cached on SceneResources by asset name, so an asset already loaded is
        // reused without downloading.
        if(!mSceneResources.mMateriaHashlList.ContainsKey(assetName)) {
            AssetBundleLoader assetBundleLoader = new AssetBundleLoader();
            yield return StartCoroutine(assetBundleLoader.LoadBundle<Material>(url, version, assetName, string.Empty));
            if(assetBundleLoader.Obj != null) {
                Material Material = (Material)assetBundleLoader.Obj;
                UITexture texture = SkillPic.GetComponent<UITexture>();
                texture.material = Material;

                // The loaded material is stored so later slots with the same asset skip the
                // download.
                mSceneResources.mMateriaHashlList[assetName] = Material;
            } else if(mSceneResources.mMateriaHashlList.ContainsKey(assetName)) {
                // When this load failed but another load filled the cache meanwhile, the cached
                // material is used.
                UITexture texture = SkillPic.GetComponent<UITexture>();
                texture.material = mSceneResources.mMateriaHashlList[assetName];
            }
        } else {
            UITexture texture = SkillPic.GetComponent<UITexture>();
            texture.material = mSceneResources.mMateriaHashlList[assetName];
        }
    }
	/// <summary>
	/// Opens the shop's gem shortage dialog through a MenuShopSceneManager added to this object,
	/// and wires its OK to gem purchase and its Cancel to a scene reload.
	/// </summary>
	private void setLackGemDialog(){
		//ジェム不足ダイアログを開く
		mMenuShopSceneManager = this.gameObject.AddComponent<MenuShopSceneManager>();
		mMenuShopSceneManager.ShortGemDialogStatus( true );

		//不足ダイアログのGameObject取得
		GameObject GemLackDialog = mDialogPanel.transform.FindChild("LackGemDialog").gameObject;

		//ダイアログのボタン取得
		GameObject OkButton = GemLackDialog.transform.FindChild("ButtonOK").gameObject;
		GameObject NoButton = GemLackDialog.transform.FindChild("ButtonCancel").gameObject;

		UIButton PushOK =  OkButton.GetComponent<UIButton>();
		UIButton PushNO =  NoButton.GetComponent<UIButton>();

        EventDelegate.Add(PushOK.onClick, this.onReleaseLackGemDialogButtonOK);
        EventDelegate.Add(PushNO.onClick, this.onReleaseLackGemDialogButtonCancel);
	}

	/// <summary>
	/// Hides the common OK dialog without reloading the scene.
	/// </summary>
	public void onButtonCommonOkDialog()
	{
		GameObject DialogPanel = GameObject.Find("DialogPanel");
		GameObject CommonOkDialog = DialogPanel.transform.FindChild("CommonOkDialog").gameObject;
		CommonOkDialog.SetActive(false);
	}

	/// <summary>
	/// Clears the draw guard, closes the shortage dialog and hands over to the shop's gem purchase
	/// flow.
	/// </summary>
	private void onReleaseLackGemDialogButtonOK(){
		Debug.Log("onReleaseLackGemDialogButtonOK ");
        mButtonClicked = false;

		mMenuShopSceneManager.ShortGemDialogStatus( false );
		mMenuShopSceneManager.startGemBuy();
	}	
	
	/// <summary>
	/// Clears the draw guard, then reloads the gacha scene.
	/// </summary>
	private void onReleaseLackGemDialogButtonCancel(){
        mButtonClicked = false;

        Debug.Log("onReleaseLackGemDialogButtonCancel ");

        onPressButtonGachOk();
	}
}
