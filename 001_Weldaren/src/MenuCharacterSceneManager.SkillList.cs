/*
 * Sets up and runs the skill list screen of the character menu. startSkillList finds the UI
 * objects, registers button handlers, sets the header and sort labels from JSON message files,
 * clears the icon, bulk-sale and filter lists, and starts loading the first page of grid icons.
 * Changing the sort type, the sort order or the character filter resets to page 0, refreshes the
 * Next and Back buttons, calls onDestroy and reloads through LoadGridIconList. The detail dialog
 * treats the first entry of mBuleSaleList as the selected card and fills its labels from the
 * network card and master card records. Protection changes go through NetSequence.protectCard and,
 * on success, update both the dialog icon and the grid icon at mSelectIndex. The preview dialog
 * computes stats for the card's grown state and plays an attack animation that is rate-limited by
 * mAnimationWait.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public partial class MenuCharacterSceneManager : MonoBehaviour {

    //=====================
	// コルーチン
	//=====================

    // スキル一覧表示処理
    public IEnumerator startSkillList() {

        Debug.Log("startSkillList");

        // オブジェクト参照の設定
        mSkillListFream = transform.FindChild("SkillList").gameObject;
        // FindChild returns null when a child is missing, and reading .gameObject from it then
        // throws. The child names used here must therefore match the prefab hierarchy exactly.
        mMaskCllider = transform.FindChild("MaskCllider").gameObject;
        mMaskCllider.SetActive(false);
        mItemStorageFream = mSkillListFream.transform.FindChild("ItemStorage").gameObject;
        mGridPosFream = mSkillListFream.transform.FindChild("GridPos").gameObject;
        mButtonNextFream = mItemStorageFream.transform.FindChild("ButtonNext").gameObject;
        mButtonBackFream = mItemStorageFream.transform.FindChild("ButtonBack").gameObject;
        
        // ボタンイベントの設定
        UIButton buttonNext = mButtonNextFream.GetComponent<UIButton>();
        UIButton buttonBack = mButtonBackFream.GetComponent<UIButton>();
        // The page buttons call onPressNextButton and onPressBackButton.
        EventDelegate.Add(buttonNext.onClick, onPressNextButton);
        EventDelegate.Add(buttonBack.onClick, onPressBackButton);
        // The list always opens at page 0, so Back starts hidden. Next starts visible here without
        // checking how many icons exist.
        mButtonNextFream.SetActive(true);
        mButtonBackFream.SetActive(false);
		
        // JSONファイルの読み込み(メッセージ)
        JsonManager.Create("CharacterMenuMessage.json", "message", null);

		// The header is looked up by its full scene path and set from the "jp" entry of the
		// header-title message key.
		UILabel Header_Label = GameObject.Find("TopAnchor/TopMenuButtonBg/Header_Label").GetComponent<UILabel>();
		Header_Label.text = JsonManager.GetDictionary("CHARA_MENU_MSG_BUY_HEADER_TITLE")["jp"].ToString();
		
		// キャラ選択フレーム参照
        GameObject CharacterSelectFram = mItemStorageFream.transform.FindChild("SortButton1").gameObject;        
        UIButton CharacterSelectButton = CharacterSelectFram.GetComponent<UIButton>();
        // SortButton1 opens character selection rather than sorting; its handler is
        // onPressCharacterSelectButton.
        EventDelegate.Add(CharacterSelectButton.onClick, onPressCharacterSelectButton);
		
		//キャラIDを用意
        mCharSelcetID = string.Empty;

		// ソートフレーム参照
        GameObject SortButtonFream = mItemStorageFream.transform.FindChild("SortButton2").gameObject;        
        UIButton SortButton = SortButtonFream.GetComponent<UIButton>();
        EventDelegate.Add(SortButton.onClick, onPressSortButton);
        
        // sortLabel stays empty when mSortType is outside 0–6, which leaves the sort button's
        // label blank.
        string sortLabel = string.Empty;

         // JSONファイルの読み込み(ダイアログ)
        JsonManager.Create("DialogMessage.json", "message", null);
        string getLabel = JsonManager.GetDictionary("DIALOG_MSG_GET_LABEL")["jp"].ToString();
        string rareLabel = JsonManager.GetDictionary("DIALOG_MSG_RARE_LABEL")["jp"].ToString();
        string attriLabel= JsonManager.GetDictionary("DIALOG_MSG_ATTRI_LABEL")["jp"].ToString();
        string gradeLabel= JsonManager.GetDictionary("DIALOG_MSG_GRADE_LABEL")["jp"].ToString();
        string attackLabel = JsonManager.GetDictionary("DIALOG_MSG_ATTACK_LABEL")["jp"].ToString();
        string levelLabel = JsonManager.GetDictionary("DIALOG_MSG_LEVEL_LABEL")["jp"].ToString();
        string spiritLabel = JsonManager.GetDictionary("DIALOG_MSG_SPIRIT_LABEL")["jp"].ToString();


        // mSortType is mapped to a label by its integer value. For example, 3 selects gradeLabel
        // and 6 selects spiritLabel.
        switch ((int)mSortType) {
            case 0: //取得順
                sortLabel = getLabel;
                break;
            case 1:
                sortLabel = rareLabel;
                break;
            case 2:
                sortLabel = attriLabel;
                break;
            case 3:
                sortLabel = gradeLabel;
                break;
            case 4:
                sortLabel = attackLabel;
                break;
            case 5:
                sortLabel = levelLabel;
                break;
            case 6:
                sortLabel = spiritLabel;
                break;
        }
        // The chosen label is written to the SortButton2 label through its full scene path.
        NGUIMisc.setLabel((string)"CenterAnchor/SkillList/ItemStorage/SortButton2/Label", sortLabel);
        
        // 「売却」ボタン
        GameObject BulkSaleButtonFream = mItemStorageFream.transform.FindChild("ButtonBulkSale").gameObject;        
        UIButton BulkSaleButton = BulkSaleButtonFream.GetComponent<UIButton>();
        // The bulk-sale, cancel and OK buttons in ItemStorage drive the bulk-sale mode handled
        // further down.
        EventDelegate.Add(BulkSaleButton.onClick, onPressBulkSaleButtonButton);
        
        // 「キャンセル」ボタン
        GameObject ButtonCancelFream = mItemStorageFream.transform.FindChild("ButtonCancel").gameObject;        
        UIButton ButtonCancel = ButtonCancelFream.GetComponent<UIButton>();
        EventDelegate.Add(ButtonCancel.onClick, onPressBuleSaleCancelButton);
        
        // まとめ売り「OK」ボタン
        GameObject ButtonSaleFream = mItemStorageFream.transform.FindChild("ButtonSale").gameObject;        
        UIButton ButtonSale = ButtonSaleFream.GetComponent<UIButton>();
        EventDelegate.Add(ButtonSale.onClick, onPressBuleSaleOkButton);

        // カードリスト情報を「メニューに戻す」ボタン
        GameObject ButtonReturnMenuFream = mSkillListFream.transform.FindChild("ButtonReturnMenu").gameObject;
        UIButton ButtonReturnMenu = ButtonReturnMenuFream.GetComponent<UIButton>();
        // ButtonReturnMenu is a child of SkillList itself, not of ItemStorage.
        EventDelegate.Add(ButtonReturnMenu.onClick, onSkillListReturnButton);

        //スキル情報参照
        ViewCommon.SetSkillPossession(mItemStorageFream);
        // The ticker coroutine runs on its own; this coroutine does not wait for it.
        StartCoroutine(SetTickerMessage("SkillList"));
        
        // スキルアイコンのリスト
        mSaleDialogIcon.Clear();
        // All three lists are emptied before the first load, so selections and filters from a
        // previous visit do not carry over.
        mBuleSaleList.Clear();
        mFilteringList.Clear();

        // デフォルトソート機能で表示するスキル・アイコンの設置を開始
        mSkillBuyPage = 0;
        // The icon offset is the page times ICON_MAX. Page 0 gives offset 0, and page 2 with an
        // ICON_MAX of 20 would give 40.
        StartCoroutine(LoadGridIconList(mSkillBuyPage * ICON_MAX));
        mPageUpdate = false;
        mDialogPanel = GameObject.Find("DialogPanel");
        mSkillInfoDialog = mDialogPanel.transform.FindChild("SkillInfoDialog").gameObject;
        // The selected icon number is reset to -1, and the icon button counter and dialog flag are
        // cleared.
        mSelectSkillIconNo = -1;
        mSkillIconButtonCounter = 0.0f;
        mSkillIconButtonDialog = false;
        // The ?? keeps a preview dialog reference already held, so the child lookup runs only
        // while the field is null.
        mSkillPreviewDialog = mSkillPreviewDialog ?? mDialogPanel.transform.FindChild("SkillPreviewDialog").gameObject;
        mSkillPanel = GameObject.Find("SkillPanel");

		// All the work happens before the first yield, so the whole setup completes in the frame
		// in which StartCoroutine is called.
		yield break;
        
	}

    // カードリスト情報の「メニューに戻す」ボタン押下時の処理
    public void onSkillListReturnButton() {
        // リストページに戻る
        gameObject.SetActive(true);
        // The menu is shown again and the skill list frame is hidden, returning the scene to its
        // home sub-scene.
        MenuSetActive(true);

        mSkillListFream.SetActive(false);
        
        // スキルアイコンのリスト
        foreach(GameObject obj in mSaleDialogIcon) {
            // Destroy removes the objects at the end of the frame. The list is cleared right after
            // so it holds no references to destroyed icons.
            Destroy(obj);
        }
        mSaleDialogIcon.Clear();
        mBuleSaleList.Clear();
        mFilteringList.Clear();
        // onDestroy is called here, as on every path that leaves or reloads the grid.
        onDestroy();
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");

        // The title is reset and mSubScene is set to Home before the hint check runs.
        SetCharacterTitle();
        mSubScene = SubScene.Home;
        TopMenuHeader.CheckHint();
    }
	
	// スキル一括売却ボタン
	public void onPressBulkSaleButtonButton(){
		// Each press flips mBulkStatus, so the same button both enters and leaves bulk mode.
		// Either way, ResetBuleSale clears the selection and the check marks.
		Debug.Log("onPressBulkSaleButtonButton");
		//フラグを切り替え
		mBulkStatus = !mBulkStatus;
		
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
		//まとめ売りリスト初期化
		ResetBuleSale();
	}
	
	//　まとめ売りキャンセル
    public void onPressBuleSaleCancelButton() {
        // While mBulkSaleProvision is set, further cancel presses return immediately and do
        // nothing.
        if (mBulkSaleProvision) { return;}
        mBulkSaleProvision = true;

		Debug.Log("onPressBuleSaleCancelButton");
        AudioToolkitRequest.PlaySE("CALLERO_SE_0002");

		//まとめ売りリスト初期化
		ResetBuleSale();

		// WaitTermProvision is started with PROVISION_WAIT after the reset has been done.
		StartCoroutine(WaitTermProvision(PROVISION_WAIT));
	}

	//　まとめ売りOk
    public void onPressBuleSaleOkButton() {
        Debug.Log("onPressBuleSaleOkButton");
		// 選択キャラがない場合、Okボタン押下禁止
        if (mBuleSaleList.Count <= 0) {
            // With no card selected, OK only plays the other sound effect. Neither the sale nor
            // the wait coroutine runs.
            AudioToolkitRequest.PlaySE("CALLERO_SE_0002");
            return;
        }
		//　スキル売却処理
		onPressSaleButton();

		// The wait coroutine starts after onPressSaleButton returns.
		StartCoroutine(WaitTermProvision(PROVISION_WAIT));
	}

    // 再描画
    public void setReStart() {
        // スキルアイコンのリスト
        foreach(GameObject obj in mSaleDialogIcon) {
            Destroy(obj);
        }
        mSaleDialogIcon.Clear();
        mBuleSaleList.Clear();
        mFilteringList.Clear();
        onDestroy();
        // A full rebuild reruns startSkillList. That call finds the objects again, registers the
        // button handlers again, resets mSkillBuyPage to 0 and reloads the first page.
        StartCoroutine(startSkillList());
    }
	
	//　まとめ売りデータリセット
	private void ResetBuleSale(){
        // スキルアイコンのリスト
        foreach(GameObject obj in mSaleDialogIcon) {
            Destroy(obj);
        }
        mSaleDialogIcon.Clear();
        mBuleSaleList.Clear();
        mFilteringList.Clear();

        //	チェック画像を消す
        GameObject g = mGridPosFream.transform.FindChild("GridIconList").gameObject;
        // Every child of GridIconList is visited so that each visible check mark is hidden,
        // including those on icons that were never added to a list.
        for (int i = 0; i < g.transform.childCount; i++){
            Transform t = g.transform.GetChild(i);
            // Children that have no "Check" child are skipped.
            if (t.FindChild("Check") != null){
                if (t.FindChild("Check").gameObject.activeInHierarchy){
                    t.FindChild("Check").gameObject.SetActive(false);
                }
            }
        }	
	}
    
    // 「ソート」ボタンを押した時
    public void onPressSortButton() {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        mSortListDialog.SetActive(true);
        UIToggle toggle = null;
        // The toggle matching the current mSortOrder is switched on when the sort dialog opens, so
        // the dialog reflects the active order.
        if (mSortOrder == (int)SORT_ORDER.DESC) {
           toggle = mSortListDialog.transform.FindChild("ToggleButton/ButtonDescend").GetComponent<UIToggle>();
        } else if(mSortOrder == (int)SORT_ORDER.ASC){
           toggle = mSortListDialog.transform.FindChild("ToggleButton/ButtonAscend").GetComponent<UIToggle>();
        }
        toggle.value= true;
    }
    
    // ソートタイプの変更
    public void ButtonSortType(SORT_TYPE SortType) {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        mSkillBuyPage = 0;
        // IsNextPage is evaluated against mPrefabInfo as it stands before the reload, with page 0.
        mButtonNextFream.SetActive(ViewCommon.IsNextPage(mPrefabInfo, ICON_MAX, mSkillBuyPage));
        mButtonBackFream.SetActive(false);
        // The enum is stored as an int; startSkillList maps that int to the sort label.
        mSortType = (int)SortType;
        onDestroy();
        var page = mSkillBuyPage * ICON_MAX;
        StartCoroutine(LoadGridIconList(page));
    }
    
    // ソートオーダーの変更
    public void ButtonSortOrder(SORT_ORDER sortOrder) {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        mSkillBuyPage = 0;
        // The order change follows the same reset-and-reload steps as the sort type change; only
        // mSortOrder differs.
        mButtonNextFream.SetActive(ViewCommon.IsNextPage(mPrefabInfo, ICON_MAX, mSkillBuyPage));
        mButtonBackFream.SetActive(false);
        mSortOrder = (int)sortOrder;
        onDestroy();
        var page = mSkillBuyPage * ICON_MAX;
        StartCoroutine(LoadGridIconList(page));
    }

    // キャラセレクトボタンを押した時
    public void onPressCharacterSelectButton() {
        Debug.Log("onPressCharacterSelectButton");
        
        // The character change view is opened first, and then onSkillIconButton receives the
        // selection callback.
        onClickCharacterChangeButton();
        
        // The lambda stores the chosen character string in mCharSelcetID, which startSkillList
        // resets to an empty string.
        onSkillIconButton(delegate (string SelectCharacter) {
			mCharSelcetID = SelectCharacter;
		});

        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
    }
    
    // キャラ選択フィルタリング
    public void CharacterFiltering() {
        // The filter reload keeps the current sort settings. It only resets to page 0 and rebuilds
        // the grid.
        mSkillBuyPage = 0;
        mButtonNextFream.SetActive(ViewCommon.IsNextPage(mPrefabInfo, ICON_MAX, mSkillBuyPage));
        mButtonBackFream.SetActive(false);
        onDestroy();
        var page = mSkillBuyPage * ICON_MAX;
        StartCoroutine(LoadGridIconList(page));
    }
    
    // スキルアイコンクリックで、編成破棄ボタンを出力
    public void setSkillInfoButtonDialog(int index) {
        // index is kept in mSelectIndex for the later protection update. The card shown comes from
        // mBuleSaleList[0], so that list must hold at least one entry.
        mSelectIndex = index;
        Dictionary<string, object> user = Network.NetworkTask<Network.User>.instance.getUser() as Dictionary<string, object>;
        // The deck id arrives boxed as long and is cast through long to int. It is 1-based: deck 1
        // uses mSkillBoxConteainer[0].
        var userActiveDeckId = (int)(long)user["active_deck_id"];
        mSkillInfoButtonDialog.SetActive(true);

        // 選択ポップアップのスキルアイコンを取得
        GameObject skillIcon = mSkillInfoButtonDialog.transform.FindChild("SkillInfoSet/SkillIcon").gameObject;
        // The dialog icon is drawn with the same material helper as the grid icons, using the
        // active deck's skill box container.
        ViewCommon.SetCardMaterialParam(
            mBuleSaleList[0],
            skillIcon,
            mSceneResources.mSkillBoxConteainer[userActiveDeckId - 1],
            false,
            0);
        // The icon picture loads in a coroutine, and the rest of the dialog is filled without
        // waiting for it.
        StartCoroutine(SetSkillAssetPath(skillIcon, mBuleSaleList[0].mPrefabName, "skillIconPath"));

        // スキルアイコンのコライダーを無効化
        skillIcon.GetComponent<BoxCollider>().enabled  = false;

        // The icon's collider has already been disabled, so tapping the dialog's icon does
        // nothing.
        GameObject ButtonProtectionFream = mSkillInfoButtonDialog.transform.FindChild("ButtonProtection").gameObject;
        UIButton ButtonProtection = ButtonProtectionFream.GetComponent<UIButton>();
        EventDelegate.Add(ButtonProtection.onClick, onPressProtectionButton);

        GameObject ButtonProtectionCancelFream = mSkillInfoButtonDialog.transform.FindChild("ButtonProtectionCancel").gameObject;
        UIButton ButtonProtectionCancel = ButtonProtectionCancelFream.GetComponent<UIButton>();
        EventDelegate.Add(ButtonProtectionCancel.onClick, onPressProtectionCancelButton);

        // An mIsProtected of 0 shows the Protect button; any other value shows the Cancel
        // Protection button.
        if (mBuleSaleList[0].mIsProtected == 0) {
            ButtonProtectionCancelFream.SetActive(false);
            ButtonProtectionFream.SetActive(true);
        } else {
            ButtonProtectionFream.SetActive(false);
            ButtonProtectionCancelFream.SetActive(true);
        }

        // The character menu message file is loaded again before the preview label key is read.
        JsonManager.Create("CharacterMenuMessage.json", "message", null);
        // 「戻る」ボタン
        GameObject ButtonCancelFream = mSkillInfoButtonDialog.transform.FindChild("ButtonCancel").gameObject;
        UIButton ButtonCancel = ButtonCancelFream.GetComponent<UIButton>();
        EventDelegate.Add(ButtonCancel.onClick, onPressSkillInfoCancelButton);

        // スキルのアピールボタンを表示
        GameObject ButtonPlayFream = mSkillInfoButtonDialog.transform.FindChild("ButtonPlay").gameObject;
        var ButtonPlayLabel = JsonManager.GetDictionary("CHARA_MENU_MSG_PREVIEW")["jp"].ToString();
        // Only the label of ButtonPlay is set here; its visibility is decided at the end from
        // card_type.
        NGUIMisc.setLabel((string)"SkillInfoButtonDialog/ButtonPlay/Label", ButtonPlayLabel);

        // 設定ボタン
        GameObject ButtonSettingFream = mSkillInfoButtonDialog.transform.FindChild("ButtonSetting").gameObject;
        UIButton ButtonSetting = ButtonSettingFream.GetComponent<UIButton>();
        EventDelegate.Add(ButtonSetting.onClick, onPressSettingButton);

        // 強化ボタン
        GameObject ButtonPowerUpFream = mSkillInfoButtonDialog.transform.FindChild("ButtonPowerUp").gameObject;
        UIButton ButtonPowerUp = ButtonPowerUpFream.GetComponent<UIButton>();
        EventDelegate.Add(ButtonPowerUp.onClick, onPressPowerUpButton);

        // 売却ボタン
        GameObject ButtonSaleFream = mSkillInfoButtonDialog.transform.FindChild("ButtonSale").gameObject;
        UIButton ButtonSale = ButtonSaleFream.GetComponent<UIButton>();
        EventDelegate.Add(ButtonSale.onClick, onPressSaleButton);

        // ヘッダーのタイトルを表示
        JsonManager.Create("CharacterMenuMessage.json", "message", null);
        var HeaderTitleLabel = JsonManager.GetDictionary("CHARA_MENU_MSG_SKILL_INFO_TITLE")["jp"].ToString();
        NGUIMisc.setLabel((string)"SkillInfoButtonDialog/CommonWindow/TiltleBg/HeaderText", HeaderTitleLabel);

        // カード(リスト)取得
        List<object> cards = Network.NetworkTask<Network.Card>.instance.getCards() as List<object>;
        // The user's card record is found by card_id, and its mst_card_id then locates the master
        // record.
        var record = Tools.Misc.recordSearch(cards, "card_id", mBuleSaleList[0].mCardId) as Dictionary<string, object>;

        // マスタカード(リスト)取得
        List<object> mstCards = Network.NetworkTask<Network.Card>.instance.getMstCards() as List<object>;
        // mst_card_id is converted to Int64 so that it matches the type of the master keys passed
        // to recordSearch.
        var mstCard = Tools.Misc.recordSearch(mstCards, "mst_card_id", Convert.ToInt64(record["mst_card_id"])) as Dictionary<string, object>;

        // キャラ名
        NGUIMisc.setLabel((string)"SkillInfoButtonDialog/SkillInfoSet/SkillName", Convert.ToString(mstCard["card_name"]));
        
        // レベル
        NGUIMisc.setLabel((string)"SkillInfoButtonDialog/SkillInfoSet/LevelVar", mBuleSaleList[0].mLevel + " / " + (long)record["max_card_level"]);
        
        // 攻撃力
        NGUIMisc.setLabel((string)"SkillInfoButtonDialog/SkillInfoSet/AtkVar", mBuleSaleList[0].mAttack);
        
        // 魂コスト
        NGUIMisc.setLabel((string)"SkillInfoButtonDialog/SkillInfoSet/SpiritsVar", mBuleSaleList[0].mCost);
        
        // クリティカル発生率
        NGUIMisc.setLabel((string)"SkillInfoButtonDialog/SkillInfoSet/CriticalVar", (Convert.ToSingle((long)record["card_critical"]) / 100000f) * 100 + "%");
        
        // スキル効果
        var AbilityLabel = JsonManager.GetDictionary("CHARA_MENU_MSG_SKILL_INFO_TITLE")["jp"].ToString();
        NGUIMisc.setLabel((string)"SkillInfoButtonDialog/SkillInfoSet/SkillAbility", AbilityLabel);
        // The skill text is built from the user record's mst_card_skill_id and card_grade, not
        // from the master record.
        ViewCommon.ViewCardSkill(mSkillInfoButtonDialog.transform.FindChild("SkillInfoSet/SkillAbilityVar").gameObject, (long)record["mst_card_skill_id"], (long)record["card_grade"]);

        // リーダースキル効果
        var LeaderLabel = JsonManager.GetDictionary("CHARA_MENU_MSG_LEADER_EFFECT")["jp"].ToString();
        NGUIMisc.setLabel((string)"SkillInfoButtonDialog/SkillInfoSet/LeaderSkillAbility", LeaderLabel);
        // The leader skill also uses the user record's card_grade.
        ViewCommon.ViewLeaderSkill(mSkillInfoButtonDialog.transform.FindChild("SkillInfoSet/LeaderSkillAbilityVar").gameObject, (long)record["mst_card_leader_skill_id"], (long)record["card_grade"]);

        // スキルのアピールボタンを表示/非表示
        if ((long)mstCard["card_type"] == 1) { // キャラクターの時
            // A card_type of 1 shows the preview button; any other type hides it.
            ButtonPlayFream.SetActive(true);
        } else { // スキルの時
            ButtonPlayFream.SetActive(false);
        }
        
    }

    //　プロテクション
    public void onPressProtectionButton() {
        // Both protection buttons run SetCardProtected, passing true or false.
        Debug.Log("onPressProtectionButton");
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        StartCoroutine(SetCardProtected(true));
    }
    
    /// <summary>
    /// Removing protection uses the same coroutine with false.
    /// </summary>
    public void onPressProtectionCancelButton() {
        Debug.Log("onPressProtectionButtonCancel");
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        StartCoroutine(SetCardProtected(false));
    }

    /// <summary>
    /// The dialog is hidden while the request runs and shown again afterward, whether the request
    /// succeeded or failed.
    /// </summary>
    private IEnumerator SetCardProtected(bool isProtected) {
        mSkillInfoButtonDialog.SetActive(false);
        // The callback runs inside protectCard. On failure, no button, flag or icon is changed.
        yield return StartCoroutine(SingletonMonoBehaviour<NetSequence>.instance.protectCard(mBuleSaleList[0].mCardId, isProtected, (success) => {
            if (success) {
                if (isProtected) {
                    mSkillInfoButtonDialog.transform.FindChild("ButtonProtection").gameObject.SetActive(false);
                    mSkillInfoButtonDialog.transform.FindChild("ButtonProtectionCancel").gameObject.SetActive(true);
                    // The flag is written to both mBuleSaleList[0] and mPrefabInfo[mSelectIndex],
                    // so the dialog and the grid keep the same protection state.
                    mBuleSaleList[0].mIsProtected = 1;
                    mPrefabInfo[mSelectIndex].mIsProtected = 1;
                } else {
                    mSkillInfoButtonDialog.transform.FindChild("ButtonProtectionCancel").gameObject.SetActive(false);
                    mSkillInfoButtonDialog.transform.FindChild("ButtonProtection").gameObject.SetActive(true);
                    mBuleSaleList[0].mIsProtected = 0;
                    mPrefabInfo[mSelectIndex].mIsProtected = 0;
                }
                // (下層のアイコンも含め)プロテクションされていればロック画像を表示する。
                Dictionary<string, object> user = Network.NetworkTask<Network.User>.instance.getUser() as Dictionary<string, object>;
                var userActiveDeckId = (int)(long)user["active_deck_id"];

                // ダイアログ側を更新
                GameObject skillIcon = mSkillInfoButtonDialog.transform.FindChild("SkillInfoSet/SkillIcon").gameObject;
                ViewCommon.SetCardMaterialParam(
                    mBuleSaleList[0],
                    skillIcon,
                    mSceneResources.mSkillBoxConteainer[userActiveDeckId - 1],
                    false,
                    0);
                skillIcon.transform.FindChild("SkillPic").gameObject.SetActive(true);

                // 下層のView側を更新
                Debug.Log("mSkillBuyPage : " + mSkillBuyPage);
                // Grid icons are named by their 1-based, three-digit index, so an mSelectIndex of
                // 4 finds "GridIconList/005".
                var skillTargetIndex = (mSelectIndex + 1).ToString("000");
                skillIcon = mGridPosFream.transform.FindChild("GridIconList" + "/" + skillTargetIndex).gameObject;
                ViewCommon.SetCardMaterialParam(
                    mPrefabInfo[mSelectIndex],
                    skillIcon,
                    mSceneResources.mSkillBoxConteainer[userActiveDeckId - 1],
                    false,
                    0);
                // SkillPic is switched on again after each icon is redrawn.
                skillIcon.transform.FindChild("SkillPic").gameObject.SetActive(true);
            }
            else {
                // 失敗
            }
        }, true));
        // This runs after the request coroutine has finished.
        mSkillInfoButtonDialog.SetActive(true);
    }

    //　スキルプレビューボタンを押したときにダイアログ表示
    public void ButtonPrefabSkillPreview() {
        // The info dialog is swapped for the preview dialog. The black background and skill camera
        // are enabled before the animation and stats are set up.
        mSkillInfoButtonDialog.SetActive(false);
        mSkillPreviewDialog.SetActive(true);
        mSkillPanel.transform.FindChild("SkillBgBlack").gameObject.SetActive(true);
        mSkillPanel.transform.FindChild("SkillCamera").gameObject.SetActive(true);
        displayAnimation();
        setSkillInfo();
    }

    //アニメーション表示
    private void displayAnimation(){
        // A second press while mAnimationWait is true is ignored, so a new preview can start at
        // most once per second.
        if (mAnimationWait == false) {

            // StartCoroutine runs waitAnimation up to its first yield at once, so mAnimationWait
            // is already true when the setup below runs.
            StartCoroutine(waitAnimation(1.0f));
            //対象のスキル情報を収集する
            IList cards = Network.NetworkTask<Network.Card>.instance.getCards();
            IDictionary record = Tools.Misc.recordSearch(cards, "card_id", mBuleSaleList[0].mCardId);

            IList mstCards = Network.NetworkTask<Network.Card>.instance.getMstCards();
            Dictionary<string, object> mstCard = Tools.Misc.recordSearch(mstCards, "mst_card_id", Convert.ToInt64(record["mst_card_id"])) as Dictionary<string, object>;

            string prefabName = ViewCommon.getCardPrefabName( mstCard );

            // The animation is driven by a SignalEvent on EventPos, which is fetched back with
            // GetComponent after being added.
            mSkillPanel.transform.FindChild("EventPos").gameObject.AddComponent<SignalEvent>();
            SignalEvent SignalEvent = mSkillPanel.transform.FindChild("EventPos").GetComponent(typeof(SignalEvent)) as SignalEvent;


            // The prefab directory and index names are built from the card prefab name and the
            // card's main attribute.
            IDictionary prefabMotion = ViewCommon.makeSkillPrefabNames(prefabName,
                (int)(long)mstCard["card_attribute_main"],
                6,
                "1"
                );

            SignalEvent.SetSkillAttack((string)prefabMotion["skill_directory_path"],
                (string)prefabMotion["skill_index_prefab_name"],
                0.83333f,
                (long)mstCard["card_direction"]);
            ViewCommon.skillVoice(prefabName);
            // Assets left unreferenced are released once the animation and voice have been
            // started.
            Resources.UnloadUnusedAssets();
        }

    }

    /// <summary>
    /// The flag stays true for WaitTime seconds and then clears, which reopens displayAnimation.
    /// </summary>
    public IEnumerator waitAnimation(float WaitTime) {
        mAnimationWait = true;
        yield return new WaitForSeconds(WaitTime);
        mAnimationWait = false;
    }
    
    //　スキルプレビュー用
    public void setSkillInfo() {

        // The preview shows the card's stats at its limit level and grade, computed from master
        // data rather than from the owned card's current values.
        GameObject SkillPreviewDialog = mSkillPreviewDialog.transform.FindChild("SkillInfo/SkillInfoSet").gameObject;
        // カード(リスト)取得
        IList cards = Network.NetworkTask<Network.Card>.instance.getCards();
        IDictionary record = Tools.Misc.recordSearch(cards, "card_id", mBuleSaleList[0].mCardId);

        // マスタカード(リスト)取得
        IList mstCards = Network.NetworkTask<Network.Card>.instance.getMstCards();
        Dictionary<string, object> mstCard = Tools.Misc.recordSearch(mstCards, "mst_card_id", Convert.ToInt64(record["mst_card_id"])) as Dictionary<string, object>;

        Debug.Log("skill id filtererd " + mstCard["mst_card_id"]);
        Debug.Log("skill id level " + mstCard["mst_card_level_id"]);
        // The grade-limit gains are read as ints for level, attack, critical and cost.
        IDictionary ExtensionGrade = ViewCommonMono.CalcCardGradeLimit(mstCard, 0);
        int gain_limit_level = (int)ExtensionGrade ["gain_limit_level"];
        int gain_limit_attack = (int)ExtensionGrade ["gain_limit_attack"];
        int gain_limit_critical = (int)ExtensionGrade ["gain_limit_critical"];
        int gain_limit_cost = (int)ExtensionGrade ["gain_limit_cost"];

        
        // レベル
        int ActiveLevel = ViewCommonMono.GetCardLevelMax((int)(long)mstCard["card_rarelity"]);
        // The preview level is the rarity's max level plus the limit gain. For example, 50 + 10
        // gives 60.
        int level = ActiveLevel + gain_limit_level;
        SkillPreviewDialog.transform.FindChild("LevelVar").GetComponent<UILabel>().text = level.ToString();
        
        // 攻撃力
        List<object> cardLevelGains = Network.NetworkTask<Network.Card>.instance.getMstCardLevelGains() as List<object>;        
        IList cardLevelGainRecords = Tools.Misc.recordSearches(cardLevelGains, "mst_card_level_gain_id", (long)mstCard["mst_card_level_gain_id"]);
        int attack_grow = 0;
        // gain_card_attack is summed for level-gain records up to ActiveLevel, stopping at the
        // first record above it. The records are expected in ascending card_level order.
        foreach (Dictionary<string, object> cardLevelGain in cardLevelGainRecords) {
            if (Convert.ToInt32(cardLevelGain["card_level"]) <= ActiveLevel) {
                attack_grow += Convert.ToInt32(cardLevelGain["gain_card_attack"]);                
            }else{
                break;   
            }
        }
        
        //強化ガチャによる攻撃力上昇値をマスタから計算
        int ExtensionGradeAttack = ViewCommonMono.CalcLimitGainLevelAttackTotal(mstCard, gain_limit_level) ;
        // グレードによる+攻撃力
        int gradeId = Convert.ToInt32(mstCard["mst_card_grade_id"]);
        List<object> cardGrades = Network.NetworkTask<Network.Card>.instance.getMstCardGrades() as List<object>;
        List<object> cardGradeRecords = Tools.Misc.recordSearches(cardGrades, "mst_card_grade_id", (long)gradeId) as List<object>;
        int group_grow = 0;
        bool isFirstCardFlg = true;
        int card_cost_grow = 0;
        int card_critical_grow = 0;
        // Across the grade records, attack and critical gains are summed. Cost starts from the
        // first record and each later record subtracts its gain; records of 20, 2 and 3 give 20 -
        // 2 - 3 = 15.
        foreach (Dictionary<string, object> cardGradeRecord in cardGradeRecords) {
            group_grow += Convert.ToInt32(cardGradeRecord["gain_card_attack"]);
            if (isFirstCardFlg) {
                card_cost_grow = Convert.ToInt32(cardGradeRecord["gain_card_cost"]);
                isFirstCardFlg = false;
            } else {
                card_cost_grow -= Convert.ToInt32(cardGradeRecord["gain_card_cost"]);
            }
            card_critical_grow += Convert.ToInt32(cardGradeRecord["gain_card_critical"]);
        }
        // The limit cost gain is subtracted, and the result is then raised to card_cost_min if it
        // is at or below it. For example, 15 - 10 = 5 with a minimum of 8 gives 8.
        card_cost_grow -= gain_limit_cost;
        //コストが元のコスト以下にならない保証
        if (card_cost_grow <= (int)(long)mstCard["card_cost_min"]) {
            card_cost_grow = (int)(long)mstCard["card_cost_min"];
        }
        // The limit critical gain is added, and the result is capped at card_critical_max.
        card_critical_grow += gain_limit_critical;
        //クリティカルが元のクリティカル以上にならない保証
        if (card_critical_grow >= (int)(long)mstCard["card_critical_max"]) {
            card_critical_grow = (int)(long)mstCard["card_critical_max"];
        }

        // Total attack is the level gain plus the grade gain plus the limit attack plus the
        // limit-level attack from master data.
        int attack_total = attack_grow + group_grow;
        attack_total += gain_limit_attack + ExtensionGradeAttack;

        // The skill and leader skill views below receive the number of grade records as their
        // grade value.
        SkillPreviewDialog.transform.FindChild("AtkVar").GetComponent<UILabel>().text = attack_total.ToString();

        //魂コスト
        SkillPreviewDialog.transform.FindChild("SpiritsVar").GetComponent<UILabel>().text = card_cost_grow.ToString();

        // スキル効果
        ViewCommon.ViewCardSkill(
            SkillPreviewDialog.transform.FindChild("SkillAbilityVar").gameObject,
            (long)mstCard["mst_card_skill_lottery_id"],
            cardGradeRecords.Count);

        // リーダースキル効果
        ViewCommon.ViewLeaderSkill(
            SkillPreviewDialog.transform.FindChild("LeaderSkillAbilityVar").gameObject,
            (long)mstCard["mst_card_leader_skill_id"],
            cardGradeRecords.Count);

        // クリティカル発生率
        SkillPreviewDialog.transform.FindChild("CriticalVar").GetComponent<UILabel>().text = (card_critical_grow / 100000f * 100) + "%";

        // アイコンの上のバーカードの名前を表示
        SkillPreviewDialog.transform.parent.transform.FindChild("CommonWindow/TiltleBg/HeaderText").GetComponent<UILabel>().text = (string)mstCard["card_name"];

        // 属性ごとのBGを表示/非表示
        GameObject skillIcon = SkillPreviewDialog.transform.FindChild("SkillIcon").gameObject;
        // All three backgrounds are hidden first, so exactly one is visible after the switch.
        skillIcon.transform.FindChild("BgR").gameObject.SetActive(false);
        skillIcon.transform.FindChild("BgG").gameObject.SetActive(false);
        skillIcon.transform.FindChild("BgB").gameObject.SetActive(false);

        // bg_color always receives a name in the switch, because unknown attributes fall back to
        // the red background.
        string bg_color = "";
        // The main attribute is compared against the tile type values RED, GREEN and BLUE.
        switch (Convert.ToInt32(mstCard["card_attribute_main"])) {
            case (int)Game.Tile.Types.RED: //赤
                bg_color = "BgR";
                break;
            case (int)Game.Tile.Types.GREEN: //緑
                bg_color = "BgG";
                break;
            case (int)Game.Tile.Types.BLUE: //青
                bg_color = "BgB";
                break;
            default: //デフォルトでは赤を表示
                bg_color = "BgR";
                break;
        }
        // The picture is loaded through the shared ViewCommonMono instance with mSceneResources.
        skillIcon.transform.FindChild(bg_color).gameObject.SetActive(true);
     
        // アイコン画像
        SingletonMonoBehaviour<ViewCommonMono>.instance.SetSkillAssetPath(
            skillIcon.transform.FindChild("SkillPic").gameObject,
            ViewCommon.getCardPrefabName(mstCard),
            "skillIconPath",
            mSceneResources );

        // 注意文
        JsonManager.Create("DialogMessage.json", "message", null);
        // The notes text comes from the dialog message file, which is loaded here again.
        SkillPreviewDialog.transform.FindChild("Notes").GetComponent<UILabel>().text = JsonManager.GetDictionary("SKILL_PREVIEW_NOTES")["jp"].ToString();
    }

    //　スキルプレビュー閉じる
    public void ButtonSkillPreviewReturn(){
        // These steps reverse ButtonPrefabSkillPreview and return to the info dialog.
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        mSkillPreviewDialog.SetActive(false);
        mSkillPanel.transform.FindChild("SkillBgBlack").gameObject.SetActive(false);
        mSkillPanel.transform.FindChild("SkillCamera").gameObject.SetActive(false);
        mSkillInfoButtonDialog.SetActive(true);
    }

    //　スキルプレビュー再生
    public void ButtonSkillPreview(){
        // Replaying goes through the same one-second mAnimationWait gate.
        displayAnimation();
    }

    // 編成など
    public void onPressSkillInfoCancelButton() {
        Debug.Log("onPressSkillInfoCancelButton");
        // Closing the info dialog leaves the selection lists and the grid unchanged.
        mSkillInfoButtonDialog.SetActive(false);
        AudioToolkitRequest.PlaySE("CALLERO_SE_0002");
    }

    // 設定
    public void onPressSettingButton() {
        Debug.Log("onPressSettingButton");

        // The settings flow is selected by the string key passed to moveSkillListorSkillPowerUp.
        moveSkillListorSkillPowerUp("SkillSetting");

        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
    }

    // 強化
    public void onPressPowerUpButton() {
        Debug.Log("onPressPowerUpButton");

        // The power-up flow uses the same helper with its own key.
        moveSkillListorSkillPowerUp("PushSkillPowerUp");
        
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
    }

}
