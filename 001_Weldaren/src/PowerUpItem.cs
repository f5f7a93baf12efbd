/*
 * Runs a screen where the player picks up to five owned skill items from a paged storage grid into
 * material slots and asks the server to generate a power-up item from them. Start wires every NGUI
 * button, loads localized text and builds page 0 through LoadGridIconList, which calls
 * CreateGridIconList to refetch, sort and filter mPrefabInfo before filling ten icons. Next/Back
 * build a second grid offset by ±640 and set mSpeedAdd; Update then slides all grids until the new
 * one reaches x = -205 and destroys the old one. The static mMaterialBox holds the chosen
 * materials; sorting and character filtering rebuild the storage grid and then ReSetSkillSlot
 * rebuilds the slot icons. The power-up button validates the slots, confirms, calls NetSequence,
 * and on success CreateEffectAdvance shows the result form.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Network;

public class PowerUpItem : MonoBehaviour {

    /// <summary>
    /// Horizontal distance a new page grid starts from its rest position (-205): NEXT places it at
    /// 435, BACK at -845.
    /// </summary>
    private const float START_POS = 640;
    /// <summary>
    /// Units per second Update moves the page grids; covering START_POS takes 640 / 2000 = 0.32 s.
    /// </summary>
    private const float MOVE_SPEED = 2000;
    private const float MOVE_WAIT = 0;
    /// <summary>
    /// Icons per page; page p shows mPrefabInfo entries p*10 through p*10+9, e.g. page 2 shows
    /// entries 20–29.
    /// </summary>
    private const int ICON_MAX = 10;
    /// <summary>
    /// Seconds setButtonProvision ignores the device back key after the scene starts or after each
    /// back-key action.
    /// </summary>
    private const float PROVISION_WAIT = 0.5f;
    /// <summary>
    /// Seconds a skill icon must be held before FixedUpdate opens the skill info dialog.
    /// </summary>
    private const float LONG_PRESS_TIME = 0.25f;

    // Action列挙型
	private enum SlideType
	{
		/// <summary>
		/// NEXT brings the new page in from the right and moves grids left; BACK does the reverse
		/// (see SlideGridIconList).
		/// </summary>
		NEXT    = 0,
        BACK    = 1,
	}

    /// <summary>
    /// Cast to int and stored in mSortOrder; 0 selects the descend toggle and 1 the ascend toggle
    /// in onPressButtonSortDialog.
    /// </summary>
    public enum SORT_ORDER
    {
        Desc    = 0,
        Asc     = 1,
    }
    /// <summary>
    /// Cast to int and stored in mSortType, which CreateGridIconList passes to
    /// ViewCommon.SkillInfoSort; ButtonGet maps to CardID.
    /// </summary>
    public enum SORT_TYPE
    {
        CardID          = 0,
        Rarelity        = 1,
        Attribute       = 2,
        Grade           = 3,
        Attack          = 4,
        Level           = 5,
        Spirit          = 6,
        /* skill only */
        CharacterSelect = 7,
    }

    // Sceneのリソース
    private SceneResources  mSceneResources;
    // ウィンドウのフレーム
    private GameObject      mMakePowerUpItemWindowFrame;
    // ウィンドウのFrame
    private GameObject      mPowerUpItemFormFrame;
    // メニューのフレーム
    private GameObject      mTopAnchorFrame;
    /// <summary>
    /// Hidden together with the top anchor by SetAnchorStatus(false) when the result form opens; it
    /// also holds the ticker label.
    /// </summary>
    private GameObject      mBottomAnchorFrame;
    // アイテム倉庫アイテム倉庫
    private GameObject      mItemStorageFrame;
    // 戻るボタン
    private GameObject      mButtonBackFrame;
    // 進むボタン
    private GameObject      mButtonNextFrame;
    
    /// <summary>
    /// Parent of the sort, character list and skill info dialogs; AndroidCallBackReturnButton walks
    /// its direct children to find the open one.
    /// </summary>
    private GameObject      mDialogPanelFrame;
    private GameObject      mCharacterListDialogFrame;
    private GameObject      mSortListDialogFrame;

    // 合成ボタン
    private GameObject      mPowerUpButtonFrame;
    //イベントアセット取得
    private Dictionary<string, object> mAssetIconPath;
    //Pageカウンタ
    int                     mSkillBoxPage;

    /// <summary>
    /// Switched on by SlideGridIconList when a page slide starts and off by Update when the slide
    /// finishes.
    /// </summary>
    private GameObject      mMaskCllider;
    // ボタンを押して良いフラグ: true=押していい
    private bool            mButtonStatus ;
    // IsPresentBox
    long                    mIsPresentBox;
    // ボタンを押して良いフラグ: true=押していい
    bool                    mButtonProvision ;
    
    // スキルStorageに鎮座している [自キャラが持っている] スキルボックスのリスト
    List<SkillPrefabInfo > mSkillSetBoxList = new List<SkillPrefabInfo>();

    // スキルボックスに格納されている、SkillPrefabInfoのリスト
    public  List<SkillPrefabInfo > mPrefabInfo = new List<SkillPrefabInfo>();
    
    // ソート用として格納されているスキルStorage
    private List<GameObject>   mDestroyObject = new List<GameObject>();

    /// <summary>
    /// Storage grids in creation order; during a slide index 0 is the outgoing page and index 1 the
    /// incoming one, and Update destroys index 0 when the slide ends.
    /// </summary>
    private List<GameObject>   mGridIconList = new List<GameObject>();
     
    // スキルボックスに格納しているボックスの配列
    public static SkillPrefabInfo[]     mMaterialBox = new SkillPrefabInfo[5];
    // クローンコンテナ
    public static List<GameObject>      mCloneConteainer = new List<GameObject>();
    //Pageアップデートの是非
    private static bool                 mPageUpdate = false;
    // 移動速度
    private static float   mSpeedAdd  = 0.0f ;
    // ソート項目
    private static int     mSortType  = 0 ;
    // ソート順
    private static int     mSortOrder = 0 ;
	
    // Cのキャラ
    private     string      mCharSelcetID = string.Empty;

    /// <summary>
    /// Stays empty until SetTickerMessage finishes; Update writes it to the ticker label every
    /// frame.
    /// </summary>
    private     string      mTickerText = string.Empty;

    private GameObject      mCommonOkDialog;
    /// <summary>
    /// Opened and filled by setSkillInfoDialog(true); FixedUpdate closes it once
    /// mSkillIconButtonMove is set.
    /// </summary>
    private GameObject      mSkillInfoDialog;

    // 選択しているスキルボックス
    private static GameObject mSelectSkillIcon = null;
    // スキルボックスを離した？
    public static bool mSkillIconButtonMove = false;
    // スキル情報ダイアログを表示する？
    public static bool mSkillIconButtonDialog=false;
    // スキルボックスをロングペッシュして、どのくらい時間が立ったか計測
    private static float mSkillIconButtonCounter = 0;

    // 下部ティカー
    private GameObject mTickerFrame;

   // 削除リスト
    private List<GameObject> DestroyObjectList = new List<GameObject>();

    // Use this for initialization
    void Start () {
        // Start runs in dependency order: frames are found before their children are searched,
        // mAssetIconPath is loaded before LoadGridIconList, and the sort dialog is found before
        // its buttons are wired. Each FindChild path must exist in the scene; if it doesn't, the
        // .gameObject access throws.
        Debug.Log("PowerUpItem");

        // Needs a scene object named "SceneResources"; it supplies scene changes, asset IDs, the
        // material cache and the develop URL index.
        mSceneResources = GameObject.Find("SceneResources").GetComponent<SceneResources>();

        // ウィンドウのフレームのオブジェクトを作る
        mMakePowerUpItemWindowFrame = mMakePowerUpItemWindowFrame ??
            transform.FindChild("MakePowerUpItemWindow").gameObject;

        // The make window starts visible and the result form hidden; CreateEffectAdvance swaps
        // them after a successful generation.
        mMakePowerUpItemWindowFrame.SetActive(true);

        // ウィンドウのフレームのオブジェクトを作る
        mPowerUpItemFormFrame   = mPowerUpItemFormFrame ??
                                transform.FindChild("PowerUpItemForm").gameObject;
        mPowerUpItemFormFrame.SetActive(false);

        
        // トップメニューの「戻る」を押した時の処理を実装
        UIButton buttonReturnMenu = mMakePowerUpItemWindowFrame.transform.FindChild("ButtonReturnMenu").GetComponent<UIButton>();
        // EventDelegate.Add appends, so running Start again on the same objects would register the
        // handler twice.
        EventDelegate.Add(buttonReturnMenu.onClick, onPressButtonReturnMenu);

        // メニューのフレームのオブジェクトを作る
        mTopAnchorFrame = mTopAnchorFrame ?? GameObject.Find("TopAnchor");
        mBottomAnchorFrame = mBottomAnchorFrame ?? GameObject.Find("BottomAnchor");
        
        // Jsonファイルのデータを取得
        JsonManager.Create("PowerUpItemMessage.json","message");
        
        {// Header設定	
            // 「合成レベルブーストアイテム生成」文字列をdictionaryから取得
            UILabel titleHeareText = mTopAnchorFrame.transform.FindChild("TopMenuButtonBg/Header_Label").GetComponent<UILabel>() ;
            // 辞書データ取得
            titleHeareText.text = JsonManager.GetDictionary("POWER_UP_ITEM_HEADER_LABEL")["jp"].ToString() ;
        }
                
    	// 一時的なバグを防ぐため、少しボタンを押すまで待つ
        StartCoroutine(setButtonProvision(PROVISION_WAIT)) ;

        // ティカー設定
        mTickerFrame = mBottomAnchorFrame.transform.FindChild("BottomMenu/Ticker").gameObject;

        
        // アイテム倉庫のオブジェクトを作る
        mItemStorageFrame     = mItemStorageFrame ?? mMakePowerUpItemWindowFrame.transform.FindChild("ItemStorage").gameObject;

        // Backボタンを押した時の処理を実装
        // ページボタン
        mButtonBackFrame = mButtonBackFrame ?? mItemStorageFrame.transform.FindChild("ButtonBack").gameObject;
        // Both page buttons live under the storage frame and are wired right after it is found.
        mButtonNextFrame = mButtonNextFrame ?? mItemStorageFrame.transform.FindChild("ButtonNext").gameObject;

        UIButton backButton = mButtonBackFrame.GetComponent<UIButton>();
        UIButton nextButton = mButtonNextFrame.GetComponent<UIButton>();
        EventDelegate.Add(backButton.onClick, onPressBackPageButton);
        EventDelegate.Add(nextButton.onClick, onPressNextPageButton);
        // Page 0 has no previous page, so Back starts hidden; Next visibility is set later by
        // CreateGridIconList.
        mButtonBackFrame.SetActive(false);


        // 作るを押した時の処理を実装
        mPowerUpButtonFrame     =  mPowerUpButtonFrame ?? mMakePowerUpItemWindowFrame.transform.FindChild("PowerUpButton").gameObject;
        // Grey overlay over the power-up button; Update recomputes it every frame from
        // mMaterialBox.
        mPowerUpButtonFrame.transform.FindChild("Disable").gameObject.SetActive(true);
        UIButton powerUpButton  =  mPowerUpButtonFrame.GetComponent<UIButton>();
        EventDelegate.Add(powerUpButton.onClick, onPressButtonPowerUp);

        //初期化
        mSkillBoxPage = 0;
        // mPageUpdate and mMaterialBox are static and outlive this object across scene loads, so
        // both are reset here; onPressButtonPowerUpItemOK reloads this same scene, and this reset
        // empties the slots for the next round.
        mPageUpdate   = false;
        //合成用フレームのクリア
        System.Array.Clear(mMaterialBox, 0, mMaterialBox.Length) ;
        

        // マスククリックコライダー
        mMaskCllider = mMaskCllider ?? gameObject.transform.FindChild("MaskCllider").gameObject;
        // The mask stays off until a page slide begins.
        mMaskCllider.SetActive(false);

        // ダイアログパネル
        mDialogPanelFrame = mDialogPanelFrame ?? GameObject.Find("DialogPanel");
        // スキルソートダイアログ
        mSortListDialogFrame  = mSortListDialogFrame ?? mDialogPanelFrame.transform.FindChild("SortListDialog").gameObject;
        
        // スキルボックスインデックス スキルボックスをロングペッシュして時間の初期化
        mSkillIconButtonCounter= 0 ;
        // 指を動かしたか？
        mSkillIconButtonMove = false;
        // スキル情報ダイアログを表示する？
        mSkillIconButtonDialog = false;

        // スキル情報ダイアログ
        mSkillInfoDialog         = mSkillInfoDialog ?? mDialogPanelFrame.transform.FindChild("SkillInfoDialog").gameObject;

        // キャラクターダイアログ
        mCharacterListDialogFrame = mCharacterListDialogFrame ?? mDialogPanelFrame.transform.FindChild("CharacterListDialog").gameObject;
        // The character list dialog starts closed; onPressButtonCharacterDialog fills it each time
        // it opens.
        mCharacterListDialogFrame.SetActive(false);

        // キャラソートボタン
        UIButton buttonCharacterDialog = mItemStorageFrame.transform.FindChild("SortButton1").GetComponent<UIButton>();
        // SortButton1 opens the character filter dialog.
        EventDelegate.Add(buttonCharacterDialog.onClick, onPressButtonCharacterDialog);

        // スキルソートボタン
        UIButton buttonSortDialog = mItemStorageFrame.transform.FindChild("SortButton2").GetComponent<UIButton>();
        // SortButton2 opens the sort dialog; the sort handlers also rewrite this button's label.
        EventDelegate.Add(buttonSortDialog.onClick, onPressButtonSortDialog);

        //アセット用アイコンパス取得
        JsonManager.Create("IconAssetInfo.json","message");
        // Must run before LoadGridIconList below, because SetSkillIconPath reads "skillIconPath"
        // and "extension" from this dictionary as soon as an icon is created.
        mAssetIconPath = JsonManager.GetDictionary(mSceneResources.GetAssetID);

        // スキルボックスに表示している、ボックスの中身の数を表示する
        // スキルボックスの中にある文字列を現在表示するスキルボックスの数に更新する処理
        ViewCommon.SetSkillPossession( mItemStorageFrame ) ;


        //Prefabからデータのロード
        // ゲームオブジェクト作成
        // キャラクターアイコン用のゲームオブジェクト作成
        StartCoroutine(LoadGridIconList(0, 0) );

        // ティカーを表示
        StartCoroutine(SetTickerMessage(Application.loadedLevelName));

        TopMenuHeader.CheckHint();

        // ボタンが押されたときの処理を実行
        UIButton    btnRarity = mSortListDialogFrame.transform.FindChild("ButtonRare").GetComponent<UIButton>() ;
        // Each sort-key button relabels SortButton2 and then calls ButtonSortType with its key.
        EventDelegate.Add(btnRarity.onClick, onSkillSortRarelityButton);
        // 
        UIButton    btnAtt    = mSortListDialogFrame.transform.FindChild("ButtonAttribute").GetComponent<UIButton>() ;
        EventDelegate.Add(btnAtt.onClick,    onSkillSortAttributeButton);
        // 
        UIButton    btnGrade  = mSortListDialogFrame.transform.FindChild("ButtonGrade").GetComponent<UIButton>() ;
        EventDelegate.Add(btnGrade.onClick,  onSkillSortGradeButton);
        // 
        UIButton    btnAttack   = mSortListDialogFrame.transform.FindChild("ButtonAttack").GetComponent<UIButton>() ;
        EventDelegate.Add(btnAttack.onClick, onSkillSortAttackButton);
        // 
        UIButton    btnLevel  = mSortListDialogFrame.transform.FindChild("ButtonLevel").GetComponent<UIButton>() ;
        EventDelegate.Add(btnLevel.onClick,  onSkillSortLevelButton);
        // 
        UIButton    btnSp     = mSortListDialogFrame.transform.FindChild("ButtonSpirits").GetComponent<UIButton>() ;
        EventDelegate.Add(btnSp.onClick,     onSkillSortSpiritButton);
        // 
        UIButton    btnGet    = mSortListDialogFrame.transform.FindChild("ButtonGet").GetComponent<UIButton>() ;
        // "ButtonGet" sorts by CardID.
        EventDelegate.Add(btnGet.onClick,    onSkillSortGetButton);


        //　ソートボタンに対して関数を設定（昇順）
        UIToggle    btnAsc      = mSortListDialogFrame.transform.FindChild("ToggleButton/ButtonAscend").GetComponent<UIToggle>() ;
        // onChange fires on both toggles when the selection changes; the handlers act only on the
        // toggle whose value became true.
        EventDelegate.Add(btnAsc.onChange, onSkillSortOrderAsc ) ;
        //　ソートボタンに対して関数を設定（降順）
        UIToggle    btnDesc      = mSortListDialogFrame.transform.FindChild("ToggleButton/ButtonDescend").GetComponent<UIToggle>() ;
        EventDelegate.Add(btnDesc.onChange, onSkillSortOrderDesc ) ;

        // スキルレア確率
        SetProbability() ;
    }
    
    // 1フレームにおいてUpdateより先に呼び出される
    void FixedUpdate() 
    {
        //スキルボックスをタッチ & スキルダイアログ　表示フラグが立っていた場合
        if(mSkillIconButtonMove == false && mSkillIconButtonDialog == true){

            //ロングペッシュ処理
            if(mSkillIconButtonCounter >= LONG_PRESS_TIME)
            {
                //ダイアログを表示する
                setSkillInfoDialog(true);
                //フラグリセット
                mSkillIconButtonDialog = false;
            }

            //スキルボックスをタッチしてロングペッシュが行われていないか調べる
            mSkillIconButtonCounter += Time.deltaTime;
        }else if(mSkillIconButtonMove == true){
            // Long press, read together with the branch above: onPressSkillIconButton sets the
            // counter to one frame step and raises the dialog flag. Each FixedUpdate adds
            // Time.deltaTime, which inside FixedUpdate is the fixed step, and once the counter
            // reaches 0.25 s the dialog opens and the flag drops, so it opens once per press. Once
            // the public static move flag is set from outside, an open dialog is closed here.
            if( mSkillInfoDialog.activeSelf == true ) {
                setSkillInfoDialog(false);
            }
        }


    }
        
    // 毎フレーム実行される
    void Update () {
        
        // Rewrites the ticker every frame, so the text appears as soon as SetTickerMessage fills
        // mTickerText.
        ViewCommon.setTickerLabel(mTickerFrame, mTickerText);

        //端末バックキー処理
        AndroidCallBackReturnButton();
        
        // A page slide is running; every grid, outgoing and incoming, moves by the same step each
        // frame.
        if(mPageUpdate == true)
        {
            foreach(GameObject GridIcon in mGridIconList)
            {
                //なんかだめだからTransform経由で直接入れる
                Vector3 Pos = GridIcon.transform.localPosition;
                // At 60 fps a step is about 2000 / 60 ≈ 33 units, so the 640-unit gap closes in
                // about 20 frames.
                Pos.x += mSpeedAdd * Time.deltaTime;
                GridIcon.transform.localPosition = Pos;
                
                // Only the incoming grid (index 1, appended by LoadGridIconList) is tested;
                // GetEntPosition picks the comparison direction from the sign of mSpeedAdd.
                if(GetEntPosition(mGridIconList[1].transform.localPosition))
                {
                    // The last step can overshoot -205, so the incoming grid is snapped back to
                    // the exact rest x.
                    mGridIconList[1].transform.localPosition = new Vector3(-205, mGridIconList[1].transform.localPosition.y, mGridIconList[1].transform.localPosition.z );
                    mPageUpdate = false;
                    mButtonStatus = false;
                    // Ends the slide: clears the flag, unlocks mButtonStatus, destroys and removes
                    // the outgoing grid, and hides the mask so the new page takes input.
                    Destroy(mGridIconList[0]) ;
                    // Frees the outgoing page's assets now that nothing references them.
                    Resources.UnloadUnusedAssets();
                    mGridIconList.Remove(mGridIconList[0]);
                    mMaskCllider.SetActive(false);
                    break;
                }
            }
        }


        // The power-up button is shown as disabled each frame unless at least one material slot
        // below holds an item.
        mPowerUpButtonFrame.transform.FindChild("Disable").gameObject.SetActive(true);

        foreach( SkillPrefabInfo boxInfo in mMaterialBox)
        {
            if( boxInfo != null ){
                mPowerUpButtonFrame.transform.FindChild("Disable").gameObject.SetActive(false);
                break;
            }

        }
        
    }
    
    /// <summary>
    /// True once a grid has reached the rest x of -205 from the side it slid in from. A positive
    /// speed (BACK) moves right from -845, so the test is &gt;= -205; a negative or zero speed
    /// (NEXT) moves left from 435, so the test is &lt;= -205.
    /// </summary>
    public bool GetEntPosition(Vector3 pos)
    {
        if(mSpeedAdd > 0.0f){
            if(pos.x >= -205 )return true; 
        }else{
            if(pos.x <= -205 )return true;
        }
        return false;
    }
    
    /// <summary>
    /// ティカーの表示
    /// </summary>
    private IEnumerator SetTickerMessage(string messageName)
    {
        //ノーマル
        IEnumerator coroutine = ViewCommonMono.instance.GetTickerMessage(messageName);
        // Waits for the nested coroutine to finish and then takes its last yielded value as the
        // ticker text.
        yield return StartCoroutine(coroutine);
        // The cast requires that last yielded value to be a string or null.
        mTickerText = (string)coroutine.Current;
    }

    /// <summary>
    /// ボタンプロビジョン実行関数
    /// 指定秒数待機後にボタン処理を許可する
    /// </summary>
    private IEnumerator setButtonProvision(float WaitTime)
    {
        // Blocks the back key for WaitTime seconds; each back-key action restarts this, so a held
        // key, which GetKey reports every frame, acts at most once per 0.5 s.
        mButtonProvision = false ;
        yield return new WaitForSeconds(WaitTime);
        mButtonProvision = true ;
    }

    // 端末キー処理
    void AndroidCallBackReturnButton()
    {
        // Ignores the back key during the start-up wait and right after each back-key action.
        if( !mButtonProvision )     return ;
        
        // Acts only while the make window is shown, not while the result form is up.
        if (mMakePowerUpItemWindowFrame.activeSelf == false)
            return;

        // Runs only on Android or in the Windows editor.
        if (Application.platform == RuntimePlatform.Android ||
                Application.platform == RuntimePlatform.WindowsEditor)
        {
            if (Input.GetKey(KeyCode.Home) ||
                    Input.GetKey(KeyCode.Escape) ||
                    Input.GetKey(KeyCode.Menu))
            {
                Debug.Log("Back Key Button...");

                // Handles the first active child of DialogPanel. In a switch, "continue" moves on
                // to the next child, so SideWall is skipped; LoadingDialog stops the whole method
                // without closing anything; CharacterListDialog also destroys its generated icons.
                // Any other active child is simply hidden.
                foreach (Transform part in GameObject.Find("DialogPanel").transform) {
                    var child = part.gameObject;
                    if (child.activeInHierarchy || child.activeSelf) {
                        AudioToolkitRequest.PlaySE( "CALLERO_SE_0001" );
                        
                        StartCoroutine(setButtonProvision(PROVISION_WAIT)) ;

                        switch (child.name)
                        {
                            case "SideWall":
                                continue;

                            case "LoadingDialog":
                                return;

                            case "CharacterListDialog":
                                CharacterListDestroy() ;
                                break;
                         }
                        mButtonStatus = false;
                        child.SetActive(false);
                        return;
                    }
                }
                // With no dialog open, the back key leaves for the "Character" scene, and
                // mButtonStatus blocks the return and OK buttons from starting a second scene
                // change.
                mButtonStatus = true;
                StartCoroutine(setButtonProvision(PROVISION_WAIT)) ;
                AudioToolkitRequest.PlaySE( "CALLERO_SE_0001" );
                mSceneResources.ChangeScene("Character");
            }
        }
    }

    // 「戻る」ボタンを押した時の処理
    public void onPressButtonReturnMenu () 
    {
        // mButtonStatus acts as a busy lock: once a scene change has been requested, further
        // presses are ignored.
        if(mButtonStatus == true)
            return;
        mButtonStatus = true;
        mSceneResources.ChangeScene("Character") ;
        AudioToolkitRequest.PlaySE( "CALLERO_SE_0001" );
    }

    // 作るボタンを押した時の処理
    public void onPressButtonPowerUp()
    {
        // Makes sure the message JSON is loaded, then checks every filled slot before asking for
        // confirmation.
        Debug.Log("onPressButtonPowerUp");

        // データ取得
        JsonManager.Create("PowerUpItemMessage.json","message");
        // 素材がセットされていない、もしくは保護中だったら通常のエラーを表示する

        for(int idx =0 ; idx < mMaterialBox.Length ; ++idx){
            // Empty slots are skipped. The first filled slot that CheckDeckSetting reports or that
            // has mIsProtected == 1 shows an error dialog and stops, so no request is sent.
            if(mMaterialBox[idx] != null){

                if( ViewCommon.CheckDeckSetting(mMaterialBox[idx]) 
                    || mMaterialBox[idx].mIsProtected == 1 // 保護中かどうか
                    )
                {
                    string titleText = JsonManager.GetDictionary("POWER_UP_ITEM_HEADER_LABEL")["jp"].ToString() ;
                    string message   = JsonManager.GetDictionary("POWER_UP_ERROR_01")["jp"].ToString() ;
                    ViewCommonMono.instance.CreateCommonOkDialog(
                        titleText ,
                        message,
                        (ViewCommonMono.ButtonResultId buttonId) => {
                            // The error dialog callback only closes the dialog.
                            if(buttonId == ViewCommonMono.ButtonResultId.ok)
                            {}
                            return;
                        } );

                    return ;
                }
            }
        }

        // Confirmation dialog; it receives mMaterialBox, and only OK starts
        // CreatePowerUpItemAdvance, while cancel leaves everything as it was.
        string titlestr = JsonManager.GetDictionary("POWER_UP_ITEM_HEADER_TAITLE")["jp"].ToString() ;
        string msgstr   = JsonManager.GetDictionary("POWER_UP_ITEM_CREATE_MSG")["jp"].ToString() ;

        AudioToolkitRequest.PlaySE("CALLERO_SE_0001") ;
        ViewCommonMono.instance.CreateCommonOkCancelDialog(
            mMaterialBox,
            titlestr,
            msgstr,
            (ViewCommonMono.ButtonResultId buttonId) => {
                if(buttonId == ViewCommonMono.ButtonResultId.ok){
                    StartCoroutine(CreatePowerUpItemAdvance()) ;
                }else if(buttonId == ViewCommonMono.ButtonResultId.cancel){
                };
            }) ;
        }
    
    // 戻るボタンを押した時の処理
    public void onPressBackPageButton()
    {//スキルボックスの表示限界数よりも上にあるスキルか？
        // The page is decremented before the slide, so SlideGridIconList loads the previous page;
        // for example, going from page 2 to 1 loads entries 10–19.
        mSkillBoxPage --;

        StartCoroutine( SlideGridIconList( SlideType.BACK ));
        // SlideGridIconList has already run to its first yield, so the new grid is in
        // mGridIconList and mSpeedAdd is set before Update sees this flag.
        mPageUpdate = true;
        mButtonNextFrame.SetActive(true);
        // On page 0 there is no earlier page, so Back is hidden.
        if(mSkillBoxPage <= 0)
            mButtonBackFrame.SetActive(false);

        AudioToolkitRequest.PlaySE("CALLERO_SE_0001") ;
    }
    
    // 進むボタンを押した時の処理
    public void onPressNextPageButton()
    {//スキルボックスの表示限界数よりも上にあるスキルか？
        // Same as Back, moving the other way; the Next button stays only if ViewCommon.IsNextPage
        // finds entries past the new page.
        mSkillBoxPage ++;
        
        StartCoroutine( SlideGridIconList( SlideType.NEXT ));
        mPageUpdate = true;
        mButtonBackFrame.SetActive(true);
        mButtonNextFrame.SetActive(ViewCommon.IsNextPage(mPrefabInfo, ICON_MAX, mSkillBoxPage));

        AudioToolkitRequest.PlaySE("CALLERO_SE_0001") ;
    }

    // 左にスライドするGridIconList
    private IEnumerator SlideGridIconList(SlideType type)
	{
        // Switched off again by Update when the slide ends.
        mMaskCllider.SetActive(true);

        //どっちから出すか、
        int SKILL_ICON_MAX  = mSkillBoxPage * ICON_MAX;

        // NEXT places the new grid at -205 + 640 = 435 (right side), BACK at -845 (left side).
        float START_OFFSET = ( type == SlideType.NEXT ) ? START_POS : -START_POS;

        StartCoroutine( LoadGridIconList( SKILL_ICON_MAX , START_OFFSET ) ) ;

        // The speed sign is the opposite of the offset so every grid moves toward the rest
        // position: NEXT moves left, BACK moves right.
        mSpeedAdd =  (type == SlideType.NEXT) ? -MOVE_SPEED : MOVE_SPEED;
        yield return null;
	}
   
    /// <summary>
    ///  スキルボックスをグリットに格納をして整列させる
    ///
    /// スキルボックス（Prefab）を取り出し、データをセットして画面に表示させる処理
    /// </summary>
    ///
    private IEnumerator LoadGridIconList(int OffsetCount, float StartOffset)
    {
        // Builds one page: a new grid holding ICON_MAX icons for entries OffsetCount to
        // OffsetCount+9. Each icon is named SkillIcon plus its 1-based global index in three
        // digits, e.g. page 1, slot 0 → "SkillIcon011"; setSkillInfoDialog parses that name back
        // to index 10. The grid is added to mGridIconList only after it is filled.
        GameObject GridIcon = (GameObject)Instantiate(Resources.Load("CharacterScene/GridIconList"));
        
        // CreateGridIconList has no yield before its end, so StartCoroutine runs all of it now: it
        // parents and positions the grid and refetches, sorts and filters mPrefabInfo before the
        // loop below reads it.
        StartCoroutine(CreateGridIconList( mItemStorageFrame, GridIcon, StartOffset));

        //スキルボックスを格納する数だけPrefabをシーンに追加
        for(int i = 0; i < ICON_MAX; ++i)
        {
            //プレハブを取り出す
            GameObject SkillIcon = (GameObject)Instantiate(Resources.Load("CharacterScene/SkillIcon"));

            //アイコンボックスの名前を開設
            SkillIcon.name = string.Format("SkillIcon{0:D3}",(i + 1 + OffsetCount ));

            

            //アイコンボックスの親を設定
            SkillIcon.transform.parent = GridIcon.transform;

            SkillIcon.transform.localScale = new Vector3(1, 1, 1);
            SkillIcon.transform.localPosition = new Vector3(0, 0, 0);

            // Each icon gets a drag-drop component that points back to this object.
            DragDropPowerUpItem DragDropPowerUpItem = SkillIcon.AddComponent<DragDropPowerUpItem>();
            DragDropPowerUpItem.mPowerUpItem = this ;

            // Asks UIGrid to lay out its children again as each icon is added.
            GridIcon.GetComponent<UIGrid>().repositionNow = true;
            //スキルボックスを押さえた時のイベント
            {
                // Press and release both call onPressSkillIconButton with the icon itself as the
                // parameter; that method tells the two apart by mSkillIconButtonCounter.
                EventDelegate dlgt = new EventDelegate();
                //パラメーターをつける
                EventDelegate.Parameter ptTemp = new EventDelegate.Parameter();
                ptTemp.obj = SkillIcon;
                
                dlgt.Set(this, "onPressSkillIconButton");
                dlgt.parameters.SetValue(ptTemp, 0);
                SkillIcon.AddComponent<UIEventTrigger>();
                SkillIcon.GetComponent<UIEventTrigger>().onPress.Add(dlgt);
            }
            
            //スキルボックスを話した時のイベント
            {
                EventDelegate dlgt = new EventDelegate();
                //パラメーターをつける
                EventDelegate.Parameter ptTemp = new EventDelegate.Parameter();
                ptTemp.obj = SkillIcon;

                dlgt.Set(this, "onPressSkillIconButton");
                dlgt.parameters.SetValue(ptTemp, 0);
                SkillIcon.AddComponent<UIEventTrigger>();
                SkillIcon.GetComponent<UIEventTrigger>().onRelease.Add(dlgt);
            }
            
            
            //データを設定して、スキルボックスの中にカードボックスを生成し、
            //中身のスキルを入れる＆種類を更新など...
            if( i + OffsetCount < mPrefabInfo.Count )
            {
                // Fills the icon from the filtered entry and loads its picture asynchronously; the
                // prefab name is used both as the bundle path part and as the asset name.
                // mDeckIndex is used 1-based here.
                ViewCommon.SetCardMaterialParam(mPrefabInfo[i + OffsetCount], SkillIcon, 
                                                mSceneResources.mSkillBoxConteainer[mSceneResources.mDeckIndex-1], false);
                // Asset経由でロードさせる部分の処理
                StartCoroutine(SetSkillIconPath(
                    SkillIcon,                  // スキルボックス
                    mPrefabInfo[i + OffsetCount].mPrefabName, // プレハブ名
                    mPrefabInfo[i + OffsetCount].mPrefabName  // アセット名
                    ));
            }else
            {
                // Past the end of the list the icon is an empty placeholder: no collider, no
                // picture. For example, the last page of 23 entries has slots 3–9 empty.
                SkillIcon.GetComponent<BoxCollider>().enabled = false ;
                SkillIcon.transform.FindChild("SkillPic").gameObject.SetActive(false) ;
            }

            // An entry already placed in any material slot (matched by mCardId) is greyed out,
            // collected in mCloneConteainer and made untouchable. The break stops the check once
            // the index is past the list.
            foreach(SkillPrefabInfo SetBoxIcon in mMaterialBox )
            {
                if( mPrefabInfo.Count <= ( i + OffsetCount )){
                    break;
                }else if(SetBoxIcon != null && SetBoxIcon.mCardId == mPrefabInfo[i + OffsetCount].mCardId)//指定範囲
                {
                    SkillIcon.transform.FindChild("Disable").gameObject.SetActive(true);
                    mCloneConteainer.Add(SkillIcon);
                    SkillIcon.GetComponent<BoxCollider>().enabled = false ;
                }
            }
        }
        // Appended last, so during a slide the new grid is index 1 and the outgoing one index 0.
        mGridIconList.Add(GridIcon);
        yield break;
    }


    //スキルボックスをタッチし、離した時処理
    // ボックス選択による情報を表示させる処理
    public void onPressSkillIconButton( GameObject go )
    {
        //ボタンが離されたとき
        if( mSkillIconButtonCounter > 0)
        {
            // A counter above zero means a press is in progress, so this call is the release: the
            // press state is cleared and the info dialog closed. The counter stops growing once
            // the dialog opens but stays above zero, so the release still lands here.
            Debug.Log("ボタン離した" + go.name + "  親: " + go.transform.parent );
            //カウンターをリセット
            mSkillIconButtonCounter = 0;

            //からにする
            mSelectSkillIcon = null;
            
            //押されているスキルボックスの解除
            mSkillIconButtonDialog = false;
            //ダイアログを非表示にする
            setSkillInfoDialog(false);
            return;
        }
        // Press path: raises the long-press flag, starts the counter at one frame step and
        // remembers the icon for setSkillInfoDialog.
        Debug.Log("ボタン押された" + go.name + "  親: " + go.transform.parent );
            
        //スキルボックスのロングペッシュ処理表示フラグを立てる
        mSkillIconButtonDialog = true;
        //スキルボックスの押されている継続時間をリセット
        mSkillIconButtonCounter = Time.deltaTime;

        //押されているスキルボックスを設定
        mSelectSkillIcon = go;

    }

    /// <summary> スキル情報ダイアログ
    /// データを設定して、スキルボックスの中にカードボックスを生成し、
    ///             中身のスキルを入れる＆種類を更新など...
    /// </summary>
    public void setSkillInfoDialog(bool Status)
    {
        
        // Called with false only hides the dialog. With true it needs mSelectSkillIcon set by the
        // press handler.
        Debug.Log("setSkillInfoDialog : スキル情報ダイアログ +-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-");

        //表示するスキルのインデックス
        int idx = -1;

        //ダイアログを表示する
        mSkillInfoDialog.SetActive(Status);

        //表示しないときは何も処理しない
        if(Status == false)return;
        
        List<SkillPrefabInfo > ContainerTempList = new List< SkillPrefabInfo>();

        //データを取ってくるフレームの選択
        if(mSelectSkillIcon.transform.parent.name.IndexOf("GridIconList") > -1){
            ContainerTempList = mPrefabInfo;
            //グリッドの子供の名前SkillIcon
            idx = int.Parse (mSelectSkillIcon.name.Substring("SkillIcon".Length )) - 1;
        }
        else{
            ContainerTempList.AddRange(mMaterialBox);
            //グリッドの子供の名前Grid
            idx = int.Parse( mSelectSkillIcon.transform.parent.name.Substring("Grid0".Length) ) - 1;
        }
               
        Debug.Log( idx + " 番のスキル情報");

        // The owned card record is found by card_id, and its mst_card_id is then used to find the
        // master record that holds the name.
        List<object> cardInfo = Network.NetworkTask<Network.Card>.instance.getCards() as List<object>;
        Dictionary<string, object> recordCard = Tools.Misc.recordSearch(cardInfo, "card_id", ContainerTempList[idx].mCardId) as Dictionary<string, object>;

        List<object> mstCard = Network.NetworkTask<Network.Card>.instance.getMstCards() as List<object>;
        Dictionary<string, object> mstRecordCard = Tools.Misc.recordSearch(mstCard, "mst_card_id", System.Convert.ToInt64(recordCard["mst_card_id"])) as Dictionary<string, object>;

        // ﾀｲﾄﾙ取得
        JsonManager.Create("BattleSelectMessage.json", "message");
        string titleText  = JsonManager.GetDictionary("BATTLE_SELECT_MSG_SKILL_INFO_TITLE")["jp"].ToString();
        NGUIMisc.setLabel("SkillInfoDialog/CommonWindow/TiltleBg/HeaderText", titleText);

        NGUIMisc.setLabel("SkillInfoDialog/SkillInfoSet/SkillName", (string)mstRecordCard["card_name"]);
        // Shows current level over the card's max_card_level.
        NGUIMisc.setLabel("SkillInfoDialog/SkillInfoSet/LevelVar", ContainerTempList[idx].mLevel + " / " + (long)recordCard["max_card_level"] );
        NGUIMisc.setLabel("SkillInfoDialog/SkillInfoSet/AtkVar", ContainerTempList[idx].mAttack );
        NGUIMisc.setLabel("SkillInfoDialog/SkillInfoSet/SpiritsVar",ContainerTempList[idx].mCost );
        // card_critical is divided by 100000 and scaled to percent, e.g. 5000 → 0.05 × 100 = 5%.
        NGUIMisc.setLabel("SkillInfoDialog/SkillInfoSet/CriticalVar",  (((long)recordCard["card_critical"]) / 100000.0f)*100 + "%");

        string skillEffeString = JsonManager.GetDictionary("BATTLE_SELECT_MSG_SKILL_EFFECT")["jp"].ToString();
        NGUIMisc.setLabel("SkillInfoDialog/SkillInfoSet/SkillAbility", skillEffeString);
        // Skill and leader-skill text come from their IDs together with card_grade.
        ViewCommon.ViewCardSkill(mSkillInfoDialog.transform.FindChild("SkillInfoSet/SkillAbilityVar").gameObject,
                (long)recordCard["mst_card_skill_id"], (long)recordCard["card_grade"]);

        string leaderEffeString = JsonManager.GetDictionary("BATTLE_SELECT_MSG_LEADER_EFFECT")["jp"].ToString();
        NGUIMisc.setLabel("SkillInfoDialog/SkillInfoSet/LeaderSkillAbility", leaderEffeString);
        ViewCommon.ViewLeaderSkill(mSkillInfoDialog.transform.FindChild("SkillInfoSet/LeaderSkillAbilityVar").gameObject,
                (long)recordCard["mst_card_leader_skill_id"], (long)recordCard["card_grade"]);


        string infoSkillIconGameObjectName = ContainerTempList[idx].mPrefabName; 


        // The dialog's own icon is filled with the same data and picture as the pressed item.
        GameObject infoSkillIconGameObject = mDialogPanelFrame.transform.FindChild("SkillInfoDialog/SkillInfoSet/SkillIcon").gameObject;
        ViewCommon.SetCardMaterialParam(ContainerTempList[idx], infoSkillIconGameObject);
        StartCoroutine(SetSkillIconPath(infoSkillIconGameObject,
                    infoSkillIconGameObjectName, 
                    infoSkillIconGameObjectName ));
    }

    /// <summary>
    /// データを設定して、スキルボックスの中にカードボックスを生成し、
    /// 中身のスキルを入れる＆種類を更新など...
    /// </summary>
    private IEnumerator CreateGridIconList(GameObject ItemStorage ,GameObject GridIcon, float OffSet)
    {
        //新しく作るGridIconにネーミングをつける
        GridIcon.name = "GridIconList";

        // Places the grid under the storage frame at x = -205 + OffSet, y = 27, and makes it the
        // drop container's reparent target. It then refetches the "Isk" item list, sorts it by the
        // static sort type and order, and filters it by the selected character.
        GridIcon.transform.parent = ItemStorage.transform;
        GridIcon.transform.localScale = new Vector3(1, 1, 1);
        // このオブジェクトへのドロップを受け付けなければならない
        GridIcon.transform.localPosition = new Vector3( -205 + OffSet , 27, 0);

        //そのGridIconがいるGridをUIDragDropContainerに入れなければならない
        ItemStorage.GetComponent<UIDragDropContainer>().reparentTarget = GridIcon.transform ;
        
        //対象のキャラクターのスキルボックスプレハブを取り出してくる
        mPrefabInfo = ViewCommon.getSkillIconPrefabNames("Isk", 1);

        //ソート
        //スキルボックスのアーカイブをソートする
        ViewCommon.SkillInfoSort(mPrefabInfo, mSortType, (MenuCharacterSceneManager.SORT_ORDER)mSortOrder);

        


        //フィルター名前空間
        List<SkillPrefabInfo > FilteringCharacterList = new List<SkillPrefabInfo>();

        //もってるスキルボックス情報を表示するキャラのリスト
        mSkillSetBoxList.Clear();

        //キャラセレクトがデフォだったら、キャラ情報を削除
        if(mCharSelcetID == "000")mCharSelcetID = string.Empty;

        //プレハブ名絞る用
        string CharactorID = "Isk" + mCharSelcetID;

        //キャラクター情報で絞り込みを始める
        foreach(SkillPrefabInfo charNameInfo in mPrefabInfo)
        {
            //現在が000の場合、すべて探し出す
            
            if(charNameInfo.mPrefabName.StartsWith(CharactorID))
            {
                //該当キャラのみのスキルボックス情報が帰る
                FilteringCharacterList.Add(charNameInfo);
            }

            // Every fetched entry goes into mSkillSetBoxList whatever the filter, so
            // ReSetSkillSlot can rebuild slot icons for items the filter hides.
            mSkillSetBoxList.Add(charNameInfo);

        }
        //初期化して再格納
        mPrefabInfo.Clear();
        // mPrefabInfo now holds only the names starting with "Isk" plus the selected ID; an empty
        // ID ("000" is turned into empty above) keeps every entry.
        mPrefabInfo = FilteringCharacterList;






        //次のPageがあるか、ない場合はFalseを指定しておく
        int Rest                    = (mPrefabInfo.Count % ICON_MAX > 0) ? 0 : 1;
        // For example, 25 entries → Rest 0 and 25/10 = 2, so Next shows on pages 0–1. 20 entries →
        // Rest 1 and 2-1 = 1, so Next shows only on page 0. 0 entries → Rest 1 and -1, so Next is
        // hidden.
        mButtonNextFrame.SetActive( ( mSkillBoxPage < (mPrefabInfo.Count / ICON_MAX ) - Rest ) ) ;
        
        //クローン番号設定
        int index = 1 ;
        //データ取得
        foreach(SkillPrefabInfo info in mPrefabInfo ){
            // Numbers the filtered entries 1-based in sorted order, matching the names
            // LoadGridIconList gives, e.g. the 11th entry → "SkillIcon011"; ReSetSkillSlot names
            // slot icons with this value.
            info.mTargetPrefabName = string.Format("SkillIcon{0:D3}", ( index++ ));
        }
        // Ends without waiting, which lets the caller rely on all of the above being done when
        // StartCoroutine returns.
        yield break ;
    }

    // スキルボックスの格納先を再設定する
    public void ReSetSkillSlot()
    {
        
        // 格納用
        SkillPrefabInfo[] RemoveCopy = new SkillPrefabInfo[5] ;
        // コピー
        mMaterialBox.CopyTo(RemoveCopy,0) ;
        // 箱にゴミが溜まるので、まずはAllClearする
        System.Array.Clear(mMaterialBox, 0, mMaterialBox.Length) ;
        
        
        //ちゃんとスロットとGridのインデックスが一致しているようね
        for(int idx=0 ; idx < RemoveCopy.Length ; ++idx )
        {
            // Rebuilds the slots after a grid rebuild: the old contents are copied and
            // mMaterialBox is cleared. Each formerly filled slot is then refilled from the fresh
            // mSkillSetBoxList entry with the same card ID, and a slot whose card ID is no longer
            // present stays empty. It expects MaterialBoxDestroy to have removed the old slot
            // icons and CreateGridIconList to have refreshed mSkillSetBoxList.
            if(RemoveCopy[idx] == null) continue;

            foreach(SkillPrefabInfo boxInfo in mSkillSetBoxList)
            {
                if(RemoveCopy[idx].mCardId != boxInfo.mCardId) continue;

                // 格納先のGrid
                int boxNo = idx + 1;
                // Slot idx maps to a one-digit box and grid, e.g. idx 2 → "ItemBoxs/Box03/Grid03";
                // setSkillInfoDialog reads that grid name back.
                string parentPath = "ItemBoxs/Box0" + boxNo + "/Grid0" + boxNo;
                GameObject parentGrid = mMakePowerUpItemWindowFrame.transform.FindChild(parentPath).gameObject;

                //プレハブを取り出す
                GameObject SkillIcon = (GameObject)Instantiate(Resources.Load("CharacterScene/SkillIcon"));
                SkillIcon.name = boxInfo.mTargetPrefabName;

                //アイコンボックスの親を設定
                SkillIcon.transform.parent = parentGrid.transform;
                SkillIcon.transform.localScale = new Vector3(1, 1, 1);
                SkillIcon.transform.localPosition = new Vector3(0, 0, 0);

                // Slot icons get the same drag-drop component and press/release handlers as
                // storage icons.
                DragDropPowerUpItem dragDropPowerUpItem = SkillIcon.AddComponent<DragDropPowerUpItem>();
                dragDropPowerUpItem.mPowerUpItem = this ;

                //スキルボックスを押さえた時のイベント
                {
                    EventDelegate dlgt = new EventDelegate();
                    //パラメーターをつける
                    EventDelegate.Parameter ptTemp = new EventDelegate.Parameter();
                    ptTemp.obj = SkillIcon;

                    dlgt.Set(this, "onPressSkillIconButton");
                    dlgt.parameters.SetValue(ptTemp, 0);
                    SkillIcon.AddComponent<UIEventTrigger>();
                    SkillIcon.GetComponent<UIEventTrigger>().onPress.Add(dlgt);
                }

                //スキルボックスを離した時のイベント
                {
                    EventDelegate dlgt = new EventDelegate();
                    //パラメーターをつける
                    EventDelegate.Parameter ptTemp = new EventDelegate.Parameter();
                    ptTemp.obj = SkillIcon;

                    dlgt.Set(this, "onPressSkillIconButton");
                    dlgt.parameters.SetValue(ptTemp, 0);
                    SkillIcon.AddComponent<UIEventTrigger>();
                    SkillIcon.GetComponent<UIEventTrigger>().onRelease.Add(dlgt);
                }

                ViewCommon.SetCardMaterialParam(boxInfo, SkillIcon, null, true);
                StartCoroutine(SetSkillIconPath(SkillIcon, boxInfo.mPrefabName, boxInfo.mPrefabName));

                // Stores the fresh info object, not the old copy, so later checks see current
                // data.
                mMaterialBox[idx] = boxInfo ;
                // Only the first match per slot is used.
                break;
            }
        }
    }

    /// <summary> スキルボックスの生成
    /// 判定によりどちらの中身を入れ替えるか
    /// </summary>
    /// <returns>The advance.</returns>
    private IEnumerator SetSkillIconPath(GameObject SkillIcon , string PrefabName,  string Assetname )
    {
        // The icon URL is the develop base chosen by mDevelopIndex, then skillIconPath, then the
        // prefab name. The version is looked up on that URL, and the extension is added only for
        // the actual load.
        string SkillIconPath = mAssetIconPath["skillIconPath"].ToString();
        string Extension     = mAssetIconPath["extension"].ToString() ;
        
        List<string> DevelopURL = ViewCommon.getDevelopURLCode();

        string url = DevelopURL[mSceneResources.mDevelopIndex] + SkillIconPath + PrefabName;
        int    version = mSceneResources.checkAssetVersion(url);
    
        StartCoroutine( LoadAssetBundle(url + Extension, version ,Assetname, SkillIcon ));
        yield break;
    }

    /// <summary>
    /// Loads the asset bundle.
    /// </summary>
    /// <returns>The asset bundle.</returns>
    /// <param name="url">URL.</param>
    /// <param name="version">Version.</param>
    /// <param name="assetName">Asset name.</param>
    /// <param name="skillIcon">Skill icon.</param>
    private IEnumerator LoadAssetBundle(string url ,int version,  string assetName, GameObject skillIcon)
    {
        // ディクショナリに登録されていなければネットから引っ張る

        if(mSceneResources.mMateriaHashlList.ContainsKey(assetName) == false)
        {
            // Cache miss: the material is downloaded from the bundle and waited for.
            AssetBundleLoader assetBundleLoader = new AssetBundleLoader();

            yield return StartCoroutine(assetBundleLoader.LoadBundle<Material>(url , version, assetName));

            // The material is shown and cached only if the icon still exists after the wait; a
            // destroyed GameObject compares equal to null in Unity.
            if (assetBundleLoader.Obj != null)
            {
                Material Material_ = (Material)assetBundleLoader.Obj;

                if (skillIcon != null) {
                    GameObject SkillPic = skillIcon.transform.FindChild("SkillPic").gameObject ;
                    SkillPic.SetActive(true);
                    UITexture  texture = SkillPic.GetComponent<UITexture>();
                    texture.material = Material_;
                    mSceneResources.mMateriaHashlList[assetName] = Material_ ;
                }

            }else if (skillIcon != null && mSceneResources.mMateriaHashlList.ContainsKey(assetName)) {
                // The load failed, but another load may have filled the cache meanwhile, so the
                // cached material is used if present.
                GameObject SkillPic = skillIcon.transform.FindChild("SkillPic").gameObject ;
                SkillPic.SetActive(true);
                UITexture  texture = SkillPic.GetComponent<UITexture>();
                texture.material = mSceneResources.mMateriaHashlList[assetName];
            }

        }else if (skillIcon != null) {
            // 登録済みならディクショナリから設定
            GameObject SkillPic = skillIcon.transform.FindChild("SkillPic").gameObject ;
            // Cache hit: the stored material is used without any download.
            SkillPic.SetActive(true);
            UITexture  texture = SkillPic.GetComponent<UITexture>();
            texture.material = mSceneResources.mMateriaHashlList[assetName];
        }

        yield break ;
        
    }

    /// <summary>
    ///スキルレア確率
    /// </summary>
    private void SetProbability() {
        // Fills the static labels from the message JSON; the price and all four rarity rates are
        // set to a fixed 0.
        JsonManager.Create("PowerUpItemMessage.json","message");        
        // 「合成成功率」 をdictionaryから取得
        mMakePowerUpItemWindowFrame.transform.FindChild("Probability/FormationReate").GetComponent<UILabel>().text  = JsonManager.GetDictionary("POWER_UP_ITEM_FORMATION_REATE")["jp"].ToString() ;
        // 「スキル素材」 をdictionaryから取得
        mMakePowerUpItemWindowFrame.transform.FindChild("lSkillMaterial").GetComponent<UILabel>().text  = JsonManager.GetDictionary("POWER_UP_ITEM_MATERIAL")["jp"].ToString() ;
        // 「金貨」 をdictionaryから取得
        mMakePowerUpItemWindowFrame.transform.FindChild("Price").GetComponent<UILabel>().text  = JsonManager.GetDictionary("POWER_UP_ITEM_PRICE")["jp"].ToString() ;
        // 消費コイン数を表示
        mMakePowerUpItemWindowFrame.transform.FindChild("PriceVar").GetComponent<UILabel>().text  =  0.ToString() ;
        // SSSの確立
        mMakePowerUpItemWindowFrame.transform.FindChild("Probability/Rarity_Sss/Num").GetComponent<UILabel>().text  =  0 + "%";
        // SSの確立
        mMakePowerUpItemWindowFrame.transform.FindChild("Probability/Rarity_Ss/Num").GetComponent<UILabel>().text   =  0 + "%";
        // Aの確立
        mMakePowerUpItemWindowFrame.transform.FindChild("Probability/Rarity_A/Num").GetComponent<UILabel>().text    =  0 + "%";
        // ハテナの確立
        mMakePowerUpItemWindowFrame.transform.FindChild("Probability/Rarity_Question/Num").GetComponent<UILabel>().text =  0 + "%";
    }

    //Anchor表示フラグ設定
    public void SetAnchorStatus(bool status)
    {
        // Hides or shows both the top and the bottom menu anchors together.
        mTopAnchorFrame.SetActive(status);
        mBottomAnchorFrame.SetActive(status);
    }
    
    /// <summary>
    /// スキルボックス情報ダイアログ
    /// </summary>
    /// <returns>The advance.</returns>
    private IEnumerator CreateEffectAdvance()
    {
        //フレーム取得
        Transform GacyaSkillCardFrame   = mPowerUpItemFormFrame.transform.FindChild("GacyaSkillCard");        
        // Builds the result form from the fighter power-up item the server returned after a
        // successful request, then swaps the make window out for it.
        Transform SkillCard01           = GacyaSkillCardFrame.FindChild("SkillCard01");
        //レアアイコンフレーム取得
        Transform SkillIcon             = mPowerUpItemFormFrame.transform.FindChild("PowerUpItemMessage/RareLevel/SkillIcon");
        
        IDictionary   PowerUpItem       = Network.NetworkTask<Network.Fighter>.instance.getFighterPowerupItem() ;
        IList   PowerUpItemsList    = Network.NetworkTask<Network.Fighter>.instance.getFighterPowerupItems() ;
        
        // データ取得
        JsonManager.Create("PowerUpItemMessage.json", "message");
        
        // 初期化処理
        foreach(Transform SkillCardBack in SkillCard01 ){SkillCardBack.gameObject.SetActive(false) ;}
        // All card faces and rarity icons are switched off first so only the one for this result
        // shows.
        foreach(Transform RareIcon in SkillIcon ){RareIcon.gameObject.SetActive(false) ;}
        
        // スキルボックスのIDを取得して、対象のプレハブのゲームオブジェクトをtrueにすることで表示させる
        SkillCard01.FindChild("Card" + PowerUpItem["mst_fighter_powerup_item_id"].ToString()).gameObject.SetActive(true);
        
        // 所有レア度を設定--------------------------------
        mPowerUpItemFormFrame.transform.FindChild("PowerUpItemMessage/PowerUpItemName").GetComponent<UILabel>().text = (string)PowerUpItem["rarelity_explanation"];


        // スキルボックスのレアを取得
        // ０スタートしているので下限を０にしている
        string [] RareArray = new string[]{"RareC","RareB","RareA","RareS"} ;
        // Rarity label text from the message JSON.
        mPowerUpItemFormFrame.transform.FindChild("PowerUpItemMessage/RareLevel").GetComponent<UILabel>().text   =    JsonManager.GetDictionary("POWER_UP_ITEM_RARELEVEL")["jp"].ToString();
        
        // rarelity is 1-based: 1 → RareC, 2 → RareB, 3 → RareA, 4 → RareS; any value outside 1–4
        // falls outside the array.
        long RareIndex = ( (long)PowerUpItem["rarelity"] - 1);
        SkillIcon.FindChild(RareArray[RareIndex]).gameObject.SetActive(true);
        
        // スキルボックスのステを取得して表示
        mPowerUpItemFormFrame.transform.FindChild("PowerUpItemMessage/Hp").GetComponent<UILabel>().text         =    JsonManager.GetDictionary("POWER_UP_ITEM_HP")["jp"].ToString();
        // Each stat label pairs a JSON caption with the raw value from the returned record.
        mPowerUpItemFormFrame.transform.FindChild("PowerUpItemMessage/HpVar").GetComponent<UILabel>().text      =    PowerUpItem["hp"].ToString();

        mPowerUpItemFormFrame.transform.FindChild("PowerUpItemMessage/Atk").GetComponent<UILabel>().text        =    JsonManager.GetDictionary("POWER_UP_ITEM_ATTACK")["jp"].ToString();
        mPowerUpItemFormFrame.transform.FindChild("PowerUpItemMessage/AtkVar").GetComponent<UILabel>().text     =    PowerUpItem["attack"].ToString();

        mPowerUpItemFormFrame.transform.FindChild("PowerUpItemMessage/Def").GetComponent<UILabel>().text        =    JsonManager.GetDictionary("POWER_UP_ITEM_DEFENCE")["jp"].ToString();
        mPowerUpItemFormFrame.transform.FindChild("PowerUpItemMessage/DefVar").GetComponent<UILabel>().text     =    PowerUpItem["defence"].ToString();
        
        // Saved for onPressButtonPowerUpItemOK, which warns when it is 1.
        mIsPresentBox = (long)PowerUpItem["is_box"];
        
        // The menus are hidden and the windows swapped so only the result form shows.
        SetAnchorStatus(false);

        mMakePowerUpItemWindowFrame.SetActive(false);
        mPowerUpItemFormFrame.SetActive(true);
        
        

        AudioToolkitRequest.PlaySE("CALLERO_SE_0076");
        // ボタンが押されたときの処理を実行
        UIButton    Button = mPowerUpItemFormFrame.transform.FindChild("PowerUpItemOk").GetComponent<UIButton>() ;
        // The OK handler is added each time this runs.
        EventDelegate.Add(Button.onClick, onPressButtonPowerUpItemOK);

        // Starts the delayed second sound effect that follows the one just played.
        StartCoroutine(WaitCallBlastSE());

        yield return null;
    }

    private IEnumerator WaitCallBlastSE()
    {
        // After 1.5 s the current effect fades out over 0.5 s and another one plays.
        yield return new WaitForSeconds(1.5f);

        AudioToolkitRequest.StopSE(0.5f);
        AudioToolkitRequest.PlaySE("CALLERO_SE_0078");
    }

    // 作成完了・スキルボックスOKボタン処理
    void onPressButtonPowerUpItemOK()
    {
        // ボタンを押すと連続で押されてしまう。
        if(mButtonStatus == true)
            return ;
        // Locks against repeated presses; the lock is released only if the warning dialog ends
        // with something other than OK.
        mButtonStatus = true;

        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");

        // 倉庫.スキルボックスの満杯チェック
        if( mIsPresentBox == 1 )
        {
            // When is_box was 1, a warning dialog shows first, and only its OK goes on to reload
            // the scene.
            JsonManager.Create("PowerUpItemMessage.json","message");

            // 所持数上限を超えているので警告表示
            string titleLabel  = JsonManager.GetDictionary("POWER_UP_ITEM_HEADER_TAITLE")["jp"].ToString() ;
            string messageStr = JsonManager.GetDictionary("POWER_UP_ERROR_02")["jp"].ToString() ;
            ViewCommonMono.instance.CreateCommonOkDialog(
                titleLabel,
                messageStr,
                (ViewCommonMono.ButtonResultId buttonId) => {
                    if(buttonId == ViewCommonMono.ButtonResultId.ok)
                    { mSceneResources.ChangeScene("PowerUpItem") ; }else{ mButtonStatus=false; };
                    return;
                } ) ;            
			
			return;
        }
		
		// Reloading this scene runs Start again, which clears the static slots and rebuilds the
		// grid for the next generation.
		mSceneResources.ChangeScene("PowerUpItem") ;
    }

    // 実質的な合成処理
    // 通信をし、リザルト情報がかえってきたら、ダイアログを表示させる
    private IEnumerator CreatePowerUpItemAdvance()
    {
        //合成後、生成されたスキルボックス 
        List<long> MaterialInfo = new List<long>();

        // Sends the card IDs of the filled slots in slot order; empty slots are left out.
        foreach(SkillPrefabInfo boxInfo in mMaterialBox )
        {
            if(boxInfo != null){
                Debug.Log("ID: "+ boxInfo.mCardId );
                MaterialInfo.Add(boxInfo.mCardId);
            }
        }

        // 合成リクエスト
        StartCoroutine(NetSequence.instance.fighterGeneratePowerup(MaterialInfo, (bool success) => {

            // Only on success is the result form shown; on failure nothing happens and the make
            // window stays.
            if(success){
                // 成功時に通信部分をここに置く
                Debug.Log("通信関連ｵﾜﾀ -------------");

                StartCoroutine(CreateEffectAdvance()) ;
            }else
            {//スキルボックスの失敗時の処理
            }
            return;
        }, true)) ;
        
        yield return null;
    }

    // キャラクターソートダイアログ_表示処理
    public void onPressButtonCharacterDialog()
    {
        // Fills the character dialog with one icon button per "Ich" prefab name, plus an "Ich000"
        // entry at the front that the filter turns into "show all".
        Debug.Log("キャラクターダイアログ") ;

        // ダイアログを表示
        mCharacterListDialogFrame.SetActive(true);
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001") ;
        
        //prefabのアイコン情報ゲームオブジェクトを引っ張ってくる
        GameObject gridFrame = mCharacterListDialogFrame.transform.FindChild("Grid").gameObject;

        // The list is filled by the call below, and "Ich000" is inserted at position 0 so the
        // show-all entry comes first.
        List<string> charactorLists = null ;

        //キャラクターアイコンの情報を取得してくる
        charactorLists = ViewCommon.getFighterIconPrefabNames("Ich", true);

        //All登録
        charactorLists.Insert(0, "Ich000");

        //ダイアログのオブジェクトの高さを指定キャラの数だけ登録
        int height = (charactorLists.Count - 1)/4 ;

        //ダイアログの大きさをキャラ一覧の数に別で変更する
        GameObject FrameBoard        = mCharacterListDialogFrame.transform.FindChild("CommonWindow/Board").gameObject;
        UIWidget   WidgetObjFrame     = FrameBoard.GetComponent<UIWidget>();
        
        // The board grows 120 per row of four after the first, e.g. 9 entries → (9-1)/4 = 2 → 2 ×
        // 120 + 300 = 540.
        WidgetObjFrame.height   = ( height * 120 ) + 300;

        //アイコンボタンを生成して、一覧で見れるようにする
        foreach(string charactor in charactorLists){
            
            // キャラアイコンボタンのプレハブロード
            GameObject iconButtonResource =  Instantiate(Resources.Load("CharacterIcon/CharacterIcon")) as GameObject;

            // キャラアイコンボタン生成
            GameObject charIconButton = NGUITools.AddChild(gridFrame, iconButtonResource);
            // Asks UIGrid to lay out the buttons again after each one is added.
            gridFrame.GetComponent<UIGrid>().repositionNow = true;

            // アイコンボタン名をキャラ名に設定
            charIconButton.name = charactor;

            // アイコンボタンの位置設定
            charIconButton.transform.localPosition = gridFrame.transform.localPosition;
            charIconButton.transform.localRotation = gridFrame.transform.localRotation;
            charIconButton.transform.localScale    = gridFrame.transform.localScale;

            // Collected so CharacterListDestroy can remove these buttons when the dialog closes.
            DestroyObjectList.Add(charIconButton);

            //アイコン画像設定
            JsonManager.Create("IconAssetInfo.json", "message");
            Dictionary<string, object> mAssetBoardIconPath = JsonManager.GetDictionary (mSceneResources.GetAssetID);
            // Loads each button's picture asynchronously; the button's name, e.g. "Ich012", is
            // passed as the asset name.
            StartCoroutine( ViewCommonMono.instance.SetSkillAssetPath ( charIconButton, mAssetBoardIconPath
                , charactor
                , "characterIconPath"
                , mSceneResources
                ) );


            UIButton    iconButton = charIconButton.GetComponent<UIButton>() ;
            // Every button shares one handler, which identifies the pressed one by
            // UIButton.current.name.
            EventDelegate.Add(iconButton.onClick, onClickCharacterChangeDecisionButton);

            //アイコン画像を確定したらオブジェクトは削除
            Destroy(iconButtonResource);
        }
        
        // 戻るボタンを有効にする------------------------------------------
        {
            UIButton    onPressButtonCharacterDialog = mCharacterListDialogFrame.transform.FindChild("ButtonCancel").GetComponent<UIButton>() ;
            // The cancel handler is added on every opening of the dialog.
            EventDelegate.Add(onPressButtonCharacterDialog.onClick, onPressButtonCharacterDialogCancel);
        }
        //-------------------------------------------------
    }
    
    // キャラクター選択"戻る"クリック処理-------------------
    void onPressButtonCharacterDialogCancel()
    {
        CharacterListDestroy();
    }
    //-----------------------------------------------------
    
    // キャラ選択して決定を押したら
    // 選択したキャラ名のキャラスキルボックスを表示する
    public void onClickCharacterChangeDecisionButton()
    {
        //ボタン名変えすぎ　クリックされたのアイコン背い号を取得
        string changeIconName = UIButton.current.name ;
        //All
        mCharSelcetID = changeIconName.Substring(3,3);



        // The filter ID taken just above is the three characters after "Ich", e.g. "Ich012" →
        // "012"; CreateGridIconList filters on "Isk" plus this ID and treats "000" as all.
        List<object> fighterInfo = Network.NetworkTask<Network.Fighter>.instance.getFighters() as List<object>;
        Dictionary<string, object> recordFighter = Tools.Misc.recordSearch(fighterInfo, "fighter_file_name", mCharSelcetID) as Dictionary<string, object>;        

        // Confirm sound for the selection.
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001") ;
       //取得したキャラID(000は全キャラ)で絞ってくる
       CharacterListDestroy();
       // The dialog is closed first, then the grid is rebuilt for the new filter.
       CharacterFiltering();
    }

    /// <summary>
    /// キャラクターソートした際にリフレッシュされるスロット位置管理
    /// </summary>
    public void CharacterFiltering()
    {
        // Rebuilds page 0 for the current filter and then restores the slot icons.
        Debug.Log("DragDropRoot.cs : CharacterFiltering : ");

        //カウンターとローディングマスクを初期状態に戻す
        mSkillBoxPage = 0;

        //次のPageが存在するか否か判定
        int SkillPageOver = (mPrefabInfo.Count % ICON_MAX > 0) ? 0 : 1;
        // This uses the list as it stands before the rebuild; CreateGridIconList sets Next again
        // from the refiltered list when LoadGridIconList runs below.
        mButtonNextFrame.SetActive( ( mSkillBoxPage < (mPrefabInfo.Count / ICON_MAX ) - SkillPageOver ) ) ;
        mButtonBackFrame.SetActive(false);

        //表示されているスキルボックスアイコンをすべて削除する
        SkillBoxDestroy();

        // The old slot icons go too, since ReSetSkillSlot recreates them.
        MaterialBoxDestroy();
        Resources.UnloadUnusedAssets();

        //ボックス内表示用数値を変換
        int SKILL_ICON_MAX  = mSkillBoxPage * ICON_MAX;
        
        // Offset 0 and start offset 0 place page 0 directly at rest, with no slide.
        StartCoroutine( LoadGridIconList( SKILL_ICON_MAX , 0 ) ) ;
        
        // Must follow LoadGridIconList, whose CreateGridIconList refreshes the mSkillSetBoxList
        // this method searches.
        ReSetSkillSlot();

    }
    
    // キャラクターソートを閉じる処理
    public void CharacterListDestroy()
    {
        // Hides the dialog and destroys the buttons onPressButtonCharacterDialog created.
        mCharacterListDialogFrame.SetActive(false) ;
        //動的に生成した物を削除する
        
        foreach(var OnDestroy in DestroyObjectList)
        {
            Destroy(OnDestroy);
        }
    }

    /// <summary>
    /// スキルボックスを破棄する
    /// </summary>
    public void SkillBoxDestroy()
    {
        //すべてのスキルボックスを削除
        foreach(GameObject gameObject in mGridIconList )
        {
            // Destroys every storage grid together with all its icons.
            Destroy(gameObject);
        }
        // Cleared so Update and LoadGridIconList start from an empty list.
        mGridIconList.Clear();
    }
    
    /// <summary>
    /// スキルボックス格納用のボックスをポップする
    /// </summary>
    public void MaterialBoxDestroy()
    {
        //スキルボックス格納用のボックス
        for(int idx = 0; idx <= 4; idx++ )
        {
            // Destroys the icons under all five slot grids, Grid01–Grid05; mMaterialBox itself is
            // left for ReSetSkillSlot to clear and refill.
            string uri = "";

            int TrueIdx = idx + 1 ;
            uri = TrueIdx.ToString();

            string ParentPath = "ItemBoxs/Box0" + uri + "/Grid0" + uri ;
            
            GameObject ParentGame = mMakePowerUpItemWindowFrame.transform.FindChild(ParentPath).gameObject;

            for (int childIdx = 0; childIdx < ParentGame.transform.childCount; childIdx++)
            {
                Transform children = ParentGame.transform.GetChild(childIdx);
                // Destroy takes effect at the end of the frame, so childCount doesn't shrink
                // during this loop and every child is visited.
                Destroy(children.gameObject);
            }

        }
    }

    // スキルボックスソートダイアログの表示ボタン
    public void onPressButtonSortDialog()
    {
        // Opens the sort dialog and sets its order toggle to the stored order.
        Debug.Log("ソートダイアログ") ;
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001") ;

        mSortListDialogFrame.SetActive(true) ;

        // 前回ソートしたオーダーでトグルを初期化（ボタンの実態はトグル）
        UIToggle btnOrder = null ;
        // mSortOrder only ever holds 0 or 1 from SORT_ORDER casts; any other value would leave
        // btnOrder null.
        if( mSortOrder == 0 ) {
            btnOrder = mSortListDialogFrame.transform.FindChild("ToggleButton/ButtonDescend").GetComponent<UIToggle>() ;
            
        }else if( mSortOrder == 1 ){
            btnOrder = mSortListDialogFrame.transform.FindChild("ToggleButton/ButtonAscend").GetComponent<UIToggle>() ; 
        }
        btnOrder.value = true ;
    }

    // ソートの方法を管理する
    public  void ButtonSortType( SORT_TYPE SortType)
    {
        // Stores the new sort key, then rebuilds page 0 and the slots the same way
        // CharacterFiltering does.
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001") ;

        //スキルボックスのページ数を初期化する
        mSkillBoxPage = 0;
        
        //次のPageが存在するか否か判定
        int SkillPageOver =  (mPrefabInfo.Count % ICON_MAX > 0) ? 0 : 1;
        // Same next-page rule as CreateGridIconList, applied to the list before the rebuild;
        // CreateGridIconList sets it again after refiltering.
        mButtonNextFrame.SetActive( ( mSkillBoxPage < (mPrefabInfo.Count / ICON_MAX ) - SkillPageOver  ) ) ;
        mButtonBackFrame.SetActive(false);
        
        // Static, so the key persists into later rebuilds and into a reload of this scene.
        mSortType = (int)SortType;
        
        //表示されているスキルボックスアイコンをすべて削除する
        SkillBoxDestroy();
        
        
        
        MaterialBoxDestroy() ;
        Resources.UnloadUnusedAssets();
        
        //ボックス内表示用数値を変換
        int SkillIcon_Max  = mSkillBoxPage * ICON_MAX;
        
        StartCoroutine( LoadGridIconList( SkillIcon_Max , 0 ) ) ;
        
        // Runs after the grid rebuild so it can match slot items against the refreshed
        // mSkillSetBoxList.
        ReSetSkillSlot() ;

    }

    // 昇降順どっち
    public  void ButtonSortOrder( SORT_ORDER sortOrder)
    {
        // Same rebuild as ButtonSortType, changing the sort order instead of the key.
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001") ;

        //スキルボックスのページ数を初期化する
        mSkillBoxPage = 0;
        
        //次のPageが存在するか否か判定
        int SkillPageOver =  (mPrefabInfo.Count % ICON_MAX > 0) ? 0 : 1;
        mButtonNextFrame.SetActive( ( mSkillBoxPage < (mPrefabInfo.Count / ICON_MAX ) - SkillPageOver  ) ) ;
        mButtonBackFrame.SetActive(false);
        
        // Static, so the order persists and onPressButtonSortDialog can restore the matching
        // toggle.
        mSortOrder = (int)sortOrder;
        
        //表示されているスキルボックスアイコンをすべて削除する
        SkillBoxDestroy();
        
        MaterialBoxDestroy() ;
        Resources.UnloadUnusedAssets();
        
        //ボックス内表示用数値を変換
        int SkillIcon_Max  = mSkillBoxPage * ICON_MAX;
        
        StartCoroutine( LoadGridIconList( SkillIcon_Max , 0 ) ) ;
        
        ReSetSkillSlot();

    }



    // スキルソートダイアログ_レアリティ押下処理
    public void onSkillSortRarelityButton()
    {
        // Each sort handler loads the message JSON, writes its key's caption into the SortButton2
        // label by full scene path, and then rebuilds with that key.
        Debug.Log("onSkillSortRarelityButton() ") ;
        JsonManager.Create("PowerUpItemMessage.json", "message");

        string ShortText = JsonManager.GetDictionary("POWER_UP_SORT_RARE")["jp"].ToString() ;
        NGUIMisc.setLabel("CenterAnchor/MakePowerUpItemWindow/ItemStorage/SortButton2/Label", ShortText);
        // SORT_RARELITY
        ButtonSortType(SORT_TYPE.Rarelity) ;

    }
    
    // スキルソートダイアログ_属性押下処理
    public void onSkillSortAttributeButton()
    {
        Debug.Log("onSkillSortAttributeButton() ") ;
        JsonManager.Create("PowerUpItemMessage.json", "message");

        string ShortText = JsonManager.GetDictionary("POWER_UP_SORT_ATTRIBUTE")["jp"].ToString() ;
        NGUIMisc.setLabel("CenterAnchor/MakePowerUpItemWindow/ItemStorage/SortButton2/Label", ShortText);
        // SORT_ATTRIBUTE
        ButtonSortType(SORT_TYPE.Attribute) ;
    }
    
    // スキルソートダイアログ_グレード押下処理
    public void onSkillSortGradeButton()
    {
        Debug.Log("onSkillSortGradeButton() ") ;
        JsonManager.Create("PowerUpItemMessage.json", "message");

        string ShortText = JsonManager.GetDictionary("POWER_UP_SORT_GRADE")["jp"].ToString() ;
        NGUIMisc.setLabel("CenterAnchor/MakePowerUpItemWindow/ItemStorage/SortButton2/Label", ShortText);
        // SORT_GRADE
        ButtonSortType(SORT_TYPE.Grade) ;

    }
    
    // スキルソートダイアログ_攻撃力押下処理
    public void onSkillSortAttackButton()
    {
        Debug.Log("onSkillSortAttackButton() ") ;
        JsonManager.Create("PowerUpItemMessage.json", "message");

        string ShortText = JsonManager.GetDictionary("POWER_UP_SORT_ATTACK")["jp"].ToString() ;
        NGUIMisc.setLabel("CenterAnchor/MakePowerUpItemWindow/ItemStorage/SortButton2/Label", ShortText);
        // SORT_ATTACK
        ButtonSortType(SORT_TYPE.Attack) ;
    }
    
    // スキルソートダイアログ_レベル押下処理
    public void onSkillSortLevelButton()
    {
        Debug.Log("onSkillSortLevelButton() ") ;
        JsonManager.Create("PowerUpItemMessage.json", "message");

        string ShortText = JsonManager.GetDictionary("POWER_UP_SORT_LEVEL")["jp"].ToString() ;
        NGUIMisc.setLabel("CenterAnchor/MakePowerUpItemWindow/ItemStorage/SortButton2/Label", ShortText);
        // SORT_LEVEL
        ButtonSortType(SORT_TYPE.Level) ;
    }

    // スキルソートダイアログ_スピリッツ押下処理
    public void onSkillSortSpiritButton()
    {
        Debug.Log("onSkillSortSpiritButton() ") ;
        JsonManager.Create("PowerUpItemMessage.json", "message");

        string ShortText = JsonManager.GetDictionary("POWER_UP_SORT_SPIRIT")["jp"].ToString() ;
        NGUIMisc.setLabel("CenterAnchor/MakePowerUpItemWindow/ItemStorage/SortButton2/Label", ShortText);
        // SORT_SPIRIT
        ButtonSortType(SORT_TYPE.Spirit) ;
    }

    // スキルソートダイアログ_取得押下処理
    public void onSkillSortGetButton()
    {
        Debug.Log("onSkillSortGetButton() ") ;
        JsonManager.Create("PowerUpItemMessage.json", "message");

        // "Get" sorts by CardID.
        string ShortText = JsonManager.GetDictionary("POWER_UP_SORT_GET")["jp"].ToString() ;
        NGUIMisc.setLabel("CenterAnchor/MakePowerUpItemWindow/ItemStorage/SortButton2/Label", ShortText);
        // SORT_GET
        ButtonSortType(SORT_TYPE.CardID) ;
    }

    // ソートダイアログ_ボタン押下_昇順
    public void onSkillSortOrderAsc()
    {
        // onChange also fires on the toggle that just turned off, so only the one now on changes
        // the order.
        if( UIToggle.current.value == true ) {
            ButtonSortOrder(SORT_ORDER.Asc) ;
            
        }
    }

    // ソートダイアログ_ボタン押下_降順
    public void onSkillSortOrderDesc()
    {
        if( UIToggle.current.value == true ) {
            ButtonSortOrder(SORT_ORDER.Desc) ;
        }
    }

}
