/*
 * Drives the skill collection screen of a character menu: a grid of one fighter's skills filtered
 * by a main attribute, and a paged list of collection rewards. setSkillData counts the owned
 * skills per attribute into the mTotal*Attribute fields, and displayRewardList and
 * getToGetPrizeAchievementCount later subtract those counts from each reward's required card
 * count, so setSkillData has to run for the current fighter before either of them. The reward list
 * is rebuilt through goToPage, which needs mMstFigtherSkillReward, mTotalMstRewards, mRewardPage
 * and mHistoryFighterReward to be set first. The shared OK and OK/Cancel dialogs get their
 * callbacks added when opened and removed when closed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Tools;
using Network;
using UnityEngine;

public partial class MenuCharacterSceneManager : MonoBehaviour {


    /// <summary>
    /// Builds the skill grid for the selected fighter and attribute, then updates the per-attribute
    /// counters and the next-reward message. Only master skills whose card_file_name is at most
    /// TOTAL_PAGE_SKILL are considered, since only that many Box slots exist.
    /// </summary>
    public void setSkillData() {

        // Zeroes the counters and hides every box so that the loop below starts from a blank page.
        resetSkillCounter();

        // Slot number of the next skill of the selected attribute, starting at Box01;
        // totalDisplaySkill counts only the owned skills among them.
        int count = 1;
        int totalDisplaySkill = 0;
        foreach (object mstSkillObj in mMstFigtherSkills) {
            Dictionary<string, object> mstSkill = mstSkillObj as Dictionary<string, object>;
            if (int.Parse((string)mstSkill["card_file_name"]) <= TOTAL_PAGE_SKILL) {
                // Owned skills are counted for all three attributes, not just the selected one, so
                // the three labels stay correct whichever toggle is on.
                if (mFighterHistorySkillList.Contains((long)mstSkill["mst_card_id"])) {
                    switch (Convert.ToInt32(mstSkill["card_attribute_main"])) {
                        case 0: mTotalRedAttribute++; break;
                        case 1: mTotalGreenAttribute++; break;
                        case 2: mTotalBlueAttribute++; break;
                        default: break;
                    }
                }
                // Every skill of the selected attribute takes a slot, owned or not, so each skill
                // keeps a fixed position. Unowned slots are shown without an icon.
                if (Convert.ToInt32(mstSkill["card_attribute_main"])== mUsingAttribute) {
                    GameObject skillBoxIndex = mSkillBox.transform.FindChild("Box" + string.Format("{0:D2}", count)).gameObject;
                    skillBoxIndex.SetActive(true);
                    if (mFighterHistorySkillList.Contains((long)mstSkill["mst_card_id"])== true) {
                        GameObject skillBox = mSkillBox.transform.FindChild("Box" + string.Format("{0:D2}", count)).gameObject;
                        GameObject prefab = Instantiate(Resources.Load("CharacterScene/SkillIcon")) as GameObject;
                        // The icon is named by its mst_card_id so that
                        // onPressSkillCollectionIconButton can read the id back from
                        // UIButton.current.name.
                        prefab.name = Convert.ToString(mstSkill["mst_card_id"]);
                        prefab.transform.parent = skillBox.transform;
                        prefab.transform.localPosition = new Vector3(0, 0, 0);
                        prefab.transform.localScale = new Vector3(1, 1, 1);
                        UIButton buttonIcon = prefab.AddComponent<UIButton>();
                        EventDelegate.Add(buttonIcon.onClick, new EventDelegate.Callback(this.onPressSkillCollectionIconButton));
                        switch (Convert.ToInt32(mstSkill["card_attribute_main"])) {
                            case 0: prefab.transform.FindChild("BgR").gameObject.SetActive(true); break;
                            case 1: prefab.transform.FindChild("BgG").gameObject.SetActive(true); break;
                            case 2: prefab.transform.FindChild("BgB").gameObject.SetActive(true); break;
                            // An unknown attribute falls back to the red background.
                            default: prefab.transform.FindChild("BgR").gameObject.SetActive(true); break;
                        }
                        string[] rareVersion = { "RareD", "RareC", "RareB", "RareA", "RareS" };
                        // card_rarelity 1 to 5 maps to RareD through RareS (for example 3 gives
                        // index 2, "RareC"); any other value indexes outside the array and throws.
                        prefab.transform.FindChild(rareVersion[Convert.ToInt32(mstSkill["card_rarelity"]) - 1]).gameObject.SetActive(true);
                        StartCoroutine(this.SetSkillAssetPath(prefab, ViewCommon.getCardPrefabName(mstSkill), "skillIconPath"));
                        totalDisplaySkill++;
                    }
                    count++;
                }
            }
        }

        mCharacterRedSkill.text = Convert.ToString(mTotalRedAttribute);
        mCharacterGreenSkill.text = Convert.ToString(mTotalGreenAttribute);
        mCharacterBlueSkill.text = Convert.ToString(mTotalBlueAttribute);

        // Passes only the owned skill count of the selected attribute, so the message depends on
        // the current toggle.
        SetNextReward(totalDisplaySkill);
    }

    /// <summary>
    /// Fills label with skills the user need so far to reach the next skill reward as a message.
    /// </summary>
    private void SetNextReward(int skillDisplay) {
        // Reloads this fighter's reward records into mMstFigtherSkillReward, which
        // displayRewardList also reads. The label is left empty when every reward's card_count is
        // already reached.
        Dictionary<string, object> mstFighter = mMstFighterList[mUsingFighterIndex] as Dictionary<string, object>;
        mMstFigtherSkillReward = Misc.recordSearches(mMstBookRewards, "mst_fighter_id", (long)mstFighter["mst_fighter_id"]) as List<object>;
        mSkillMessage.text = string.Empty;
        for (int i = 0; i < mMstFigtherSkillReward.Count; i++) {
            Dictionary<string, object> mstSkillReward = mMstFigtherSkillReward[i] as Dictionary<string, object>;
            // Takes the first reward in list order whose card_count is still above the displayed
            // count. For example, with card_count 10 and 7 skills shown, the message holds 3.
            if (skillDisplay < (long)mstSkillReward["card_count"]) {
                JsonManager.Create("DialogMessage.json", "message");
                string messageIni = JsonManager.GetDictionary("DIALOG_MSG_SKILL_REWARD_AFTER")["jp"].ToString();
                string messageEnd = JsonManager.GetDictionary("DIALOG_MSG_SKILL_REWARD_NEXT_GET")["jp"].ToString();
                mSkillMessage.text = messageIni + ((long)mstSkillReward["card_count"] - skillDisplay).ToString() + messageEnd;
                break;
            }
        }
    }

    /// <summary>
    /// Switches from the skill grid to the reward panel. The loading dialog's start value is kept
    /// in startDt, which displayRewardList passes back to LoadingDialogOff when it finishes.
    /// </summary>
    public void onClickRewardButton() {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        mSkillCollection.SetActive(false);
        mSkillCollectionReceive.SetActive(true);
        startDt = ViewCommonMono.instance.LoadingDialogOn(mLoadingDialog);
        StartCoroutine(this.displayRewardList());
    }

    /// <summary>
    /// Opens the skill info scene for the pressed icon. mChangingScene ignores repeated presses
    /// once the change has begun.
    /// </summary>
    public void onPressSkillCollectionIconButton() {
        if (!mChangingScene) {
            AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
            mChangingScene = true;
            mPushBackButton = true;
            // Stores the skill id, fighter index and attribute in the shared scene resources, with
            // returnFromSkillInfo set, so that this screen can be restored on return.
            mSceneResources.skillCollectionSkillId = Convert.ToInt32(UIButton.current.name);
            mSceneResources.skillCollectionUsingFighterIndex = mUsingFighterIndex;
            mSceneResources.skillCollectionUsingAttribute = mUsingAttribute;
            mSceneResources.returnFromSkillInfo = true;
            Resources.UnloadUnusedAssets();
            mSceneResources.ChangeScene("SkillInfo");
        }
    }

    public void onCharacterChangeBack() {
        ChangeCharacterArrow(false);
    }

    public void onCharacterChangeNext() {
        ChangeCharacterArrow(true);
    }

    /// <summary>
    /// Steps through the fighters with wrap-around. With mMaxFighters 5, Next from index 4 goes to
    /// 0 and Back from 0 goes to 4. The old icons are cleared before the fighter and skills are
    /// loaded again.
    /// </summary>
    public void ChangeCharacterArrow(bool nextPressed) {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        if (nextPressed) {
            mUsingFighterIndex++;
            if (mUsingFighterIndex > (mMaxFighters - 1)) {
                mUsingFighterIndex = 0;
            }
        } else {
            mUsingFighterIndex--;
            if (mUsingFighterIndex < 0) {
                mUsingFighterIndex = (mMaxFighters - 1);
            }
        }
        uninitSkill();
        StartCoroutine(this.setFighterAndSkill());
    }

    /// <summary>
    /// Toggle handler: a toggle being switched on plays the sound, selects its attribute and
    /// rebuilds the grid; one being switched off only clears the icons. While mAccessing is set,
    /// both cases are ignored.
    /// </summary>
    public void changeToRedSkill() {
        if (!mAccessing) {
            if (UIToggle.current.value) {
                AudioToolkitRequest.PlaySE("CALLERO_SE_0070");
                mUsingAttribute = 0;
                setSkillData();
            } else {
                uninitSkill();
            }
        }
    }

    public void changeToGreenSkill() {
        if (!mAccessing) {
            if (UIToggle.current.value) {
                AudioToolkitRequest.PlaySE("CALLERO_SE_0070");
                mUsingAttribute = 1;
                setSkillData();
            } else {
                uninitSkill();
            }
        }
    }

    public void changeToBlueSkill() {
        if (!mAccessing) {
            if (UIToggle.current.value) {
                AudioToolkitRequest.PlaySE("CALLERO_SE_0070");
                mUsingAttribute = 2;
                setSkillData();
            } else {
                uninitSkill();
            }
        }
    }

    /// <summary>
    /// Opens the fighter picker and fills its grid with one icon per fighter.
    /// </summary>
    public void onClickSkillCollectionFighterChangeButton() {
        mCharacterListDialog.SetActive(true);
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        GameObject gridObject = GameObject.Find("DialogPanel/CharacterListDialog/Grid").gameObject;
        // Integer division gives the board height, for example 10 fighters gives 2 and a height of
        // 2 * 120 + 300 = 540.
        int totalColumns = mMaxFighters / 4;
        GameObject board = mCharacterListDialog.transform.FindChild("CommonWindow/Board").gameObject;
        UIWidget widget = board.GetComponent<UIWidget>();
        widget.height = (totalColumns * 120) + 300;
        for (int i = 0; i < mMaxFighters; i++) {
            Dictionary<string, object> mstFighter = mMstFighterList[i] as Dictionary<string, object>;
            GameObject prefab = Instantiate(Resources.Load("CharacterIcon/CharacterIcon")) as GameObject;
            GameObject grid = NGUITools.AddChild(gridObject, prefab);
            gridObject.GetComponent<UIGrid>().repositionNow = true;
            // The icon's name is its index into mMstFighterList, which
            // onPressSkillCollectionCharacterIcon parses back.
            grid.name = i.ToString();
            grid.transform.localPosition = gridObject.transform.localPosition;
            grid.transform.localRotation = gridObject.transform.localRotation;
            grid.transform.localScale = gridObject.transform.localScale;
            StartCoroutine(this.SetSkillAssetPath(grid, ("Ich" + (string)mstFighter["fighter_file_name"]), "characterIconPath"));
            UIButton buttonIcon = grid.GetComponent<UIButton>();
            EventDelegate.Add(buttonIcon.onClick, new EventDelegate.Callback(this.onPressSkillCollectionCharacterIcon));
            // NGUITools.AddChild places a copy under the grid, so the loaded instance itself is no
            // longer needed and is destroyed.
            Destroy(prefab);
        }
    }

    /// <summary>
    /// Switches to the picked fighter, reloading only when it differs from the current one, and
    /// closes the picker in either case.
    /// </summary>
    public void onPressSkillCollectionCharacterIcon() {
        Debug.Log(UIButton.current.name);
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        if (mUsingFighterIndex != Convert.ToInt32(UIButton.current.name)) {
            mUsingFighterIndex = Convert.ToInt32(UIButton.current.name);
            uninitSkill();
            StartCoroutine(this.setFighterAndSkill());
        }
        CharacterListDestroy();
    }

    /// <summary>
    /// Resets the attribute counters and hides Box01 up to the TOTAL_PAGE_SKILL box; setSkillData
    /// shows again only the boxes it fills.
    /// </summary>
    public void resetSkillCounter() {
        mTotalRedAttribute = 0;
        mTotalGreenAttribute = 0;
        mTotalBlueAttribute = 0;
        for (int i = 1; i <= TOTAL_PAGE_SKILL; i++) {
            GameObject skillBoxIndex = mSkillBox.transform.FindChild("Box" + string.Format("{0:D2}", i)).gameObject;
            skillBoxIndex.SetActive(false);
        }
    }

    /// <summary>
    /// Leaves the skill collection for the home sub-scene: the menu is restored, the grid's icons
    /// are destroyed and the hints are checked again.
    /// </summary>
    public void onSkillCollectionReturnButton() {
        this.gameObject.SetActive(true);
        MenuSetActive(true);
        mSkillCollection.SetActive(false);
        uninitSkill();
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        SetCharacterTitle();
        mSubScene = SubScene.Home;
        TopMenuHeader.CheckHint();
    }

    /// <summary>
    /// Resets the Skill Book.
    /// </summary>
    public void uninitSkill() {
        // Every child of each box is destroyed except the one named "question", which is part of
        // the box itself.
        foreach (Transform mstSkills in mSkillBox.transform) {
            foreach (Transform mstSkill in mstSkills.transform) {
                if (mstSkill.name != "question") {
                    Destroy(mstSkill.gameObject);
                }
            }
        }
    }

    /// <summary>
    /// Loads the reward records of the current fighter for the reward list and restarts the list at
    /// page 1.
    /// </summary>
    public void getMstRewardData() {
        Dictionary<string, object> mstFighter = mMstFighterList[mUsingFighterIndex] as Dictionary<string, object>;
        mMstFigtherSkillReward = Misc.recordSearches(mMstBookRewards, "mst_fighter_id", (long)mstFighter["mst_fighter_id"]) as List<object>;
        mTotalMstRewards = mMstFigtherSkillReward.Count;
        mRewardPage = 1;
    }

    /// <summary>
    /// Turns the callback-based reward history request into a coroutine: it waits frame by frame
    /// until the callback clears loop, then reports the result. mHistoryFighterReward is replaced
    /// only on success, so on failure it keeps its previous contents.
    /// </summary>
    public IEnumerator getHistoryRewardData(Action<bool> callbackSuccess) {
        bool loop = true;
        bool resSuccess = false;
        Dictionary<string, object> displayingFighter = mMstFighterList[mUsingFighterIndex] as Dictionary<string, object>;
        StartCoroutine(NetSequence.instance.rewardHistory((long)displayingFighter["mst_fighter_id"], (bool success) => {
            if (success) {
                List<object> rewardHistories = Network.NetworkTask<Network.Book>.instance.getRewardHistories() as List<object>;
                Debug.Log(rewardHistories.Count);
                mHistoryFighterReward = new List<int>();
                foreach (object historyObj in rewardHistories) {
                    Dictionary<string, object> history = historyObj as Dictionary<string, object>;
                    mHistoryFighterReward.Add(Convert.ToInt32(history["mst_book_reward_id"]));
                }
                resSuccess = true;
            }
            loop = false;
        }, false));
        while (loop) yield return null;
        callbackSuccess(resSuccess);
    }

    /// <summary>
    /// Fills the reward grid with the current page's rewards and sets the state of each row, then
    /// closes the loading dialog opened by the caller.
    /// </summary>
    public IEnumerator displayRewardList() {
        JsonManager.Create("DialogMessage.json", "message");
        string featureLabel = JsonManager.GetDictionary("DIALOG_MSG_SKILL_COLLECTION_FEATURE")["jp"].ToString();
        string pieceLabel = JsonManager.GetDictionary("DIALOG_MSG_SKILL_PIECE")["jp"].ToString();
        mHeaderLabel.text = featureLabel;
        // Inclusive index range of this page in mMstFigtherSkillReward; see getPageIndex.
        Dictionary<string, int> pageIndex = this.getPageIndex();
        for (int i = pageIndex["start"]; i <= pageIndex["end"]; i++) {
            Dictionary<string, object> mstSkillReward = mMstFigtherSkillReward[i] as Dictionary<string, object>;
            GameObject prefab = Instantiate(Resources.Load("CharacterScene/CollectionRePanel")) as GameObject;
            // The row is named by mst_book_reward_id, which onPressSkillRewardGetPrizeButton reads
            // back from the Get button's grandparent.
            prefab.name = mstSkillReward["mst_book_reward_id"].ToString();
            mSkillRewardGrid.GetComponent<UIGrid>().AddChild(prefab.transform);
            prefab.transform.localScale = new Vector3(1, 1, 1);
            prefab.transform.localPosition = new Vector3(0, 0, 0);
            mSkillRewardGrid.GetComponent<UIGrid>().repositionNow = true;
            // Starts at the required card count and subtracts the collected count of each
            // attribute the reward lists. For example, 10 needed with red and blue listed and
            // counts of 4 red and 5 blue leaves 1, so the row shows NotAchieved.
            int cardClearCount = Convert.ToInt32(mstSkillReward["card_count"]);
            prefab.transform.FindChild("AttributesIcon/Number").GetComponent<UILabel>().text = string.Format("{0:D2}", cardClearCount) + pieceLabel;
            List<object> attributeList = mstSkillReward["card_attribute"] as List<object>;
            foreach (object attributeObject in attributeList) {
                int attributeColor = Convert.ToInt32(attributeObject);
                switch (attributeColor) {
                    case 0: prefab.transform.FindChild("AttributesIcon/GridIcon/IconR").gameObject.SetActive(true);
                        cardClearCount -= mTotalRedAttribute;
                        break;
                    case 1: prefab.transform.FindChild("AttributesIcon/GridIcon/IconG").gameObject.SetActive(true);
                        cardClearCount -= mTotalGreenAttribute;
                        break;
                    case 2: prefab.transform.FindChild("AttributesIcon/GridIcon/IconB").gameObject.SetActive(true);
                        cardClearCount -= mTotalBlueAttribute;
                        break;
                    default: break;
                }
            }
            setRewardIconAndName(mstSkillReward, prefab);
            // All three state markers are hidden first so that exactly one is shown below.
            prefab.transform.FindChild("State/ButtonGet").gameObject.SetActive(false);
            prefab.transform.FindChild("State/Already").gameObject.SetActive(false);
            prefab.transform.FindChild("State/NotAchieved").gameObject.SetActive(false);
            // Reached: Already if the reward id appears in the history, otherwise a Get button.
            // Its handler claims the reward when canReceiveReward allows it and shows the error
            // dialog when it does not.
            if (cardClearCount <= 0) {
                if (mHistoryFighterReward.Contains(Convert.ToInt32(mstSkillReward["mst_book_reward_id"]))) {
                    prefab.transform.FindChild("State/Already").gameObject.SetActive(true);
                } else {
                    prefab.transform.FindChild("State/ButtonGet").gameObject.SetActive(true);
                    bool canReceive = this.canReceiveReward(Convert.ToInt32(mstSkillReward["object_type"]), Convert.ToInt32(mstSkillReward["mst_fighter_id"]));
                    UIButton buttonIcon = prefab.transform.FindChild("State/ButtonGet").gameObject.GetComponent<UIButton>();
                    if (canReceive) {
                        EventDelegate.Add(buttonIcon.onClick, new EventDelegate.Callback(this.onPressSkillRewardGetPrizeButton));
                    } else {
                        EventDelegate.Add(buttonIcon.onClick, new EventDelegate.Callback(this.onPressSkillRewardGetPrizeButtonError));
                    }
                }
            } else {
                prefab.transform.FindChild("State/NotAchieved").gameObject.SetActive(true);
            }
        }
        mSkillCollectionReceive.transform.FindChild("ScrollWindow/ScrollView").GetComponent<UIScrollView>().ResetPosition();
        mSkillCollectionReceive.transform.FindChild("ScrollWindow/ScrollBar").GetComponent<UIScrollBar>().value = (float)0;
        // The scroll bar is shown only when the page has more than four rows.
        if (pageIndex["end"] - pageIndex["start"] + 1 > 4) {
            mSkillCollectionReceive.transform.FindChild("ScrollWindow/ScrollBar").gameObject.SetActive(true);
        } else {
            mSkillCollectionReceive.transform.FindChild("ScrollWindow/ScrollBar").gameObject.SetActive(false);
        }
        if (mShowGetAllInOnceButton == true) {
            mGetAllRewardsButton.SetActive(false);
        } else {
            mGetAllRewardsButton.SetActive(true);
        }
        if (mRewardPage == 1) {
            mPageButtonFirst.SetActive(true);
            mPageButtonBack.SetActive(true);
        } else {
            mPageButtonFirst.SetActive(false);
            mPageButtonBack.SetActive(false);
        }
        if (mRewardPage < mRewardTotalPages) {
            mPageButtonNext.SetActive(false);
            mPageButtonLast.SetActive(false);
        } else {
            mPageButtonNext.SetActive(true);
            mPageButtonLast.SetActive(true);
        }
        mNowPage.text = mRewardPage.ToString();
        yield return StartCoroutine(ViewCommonMono.instance.LoadingDialogOff(mLoadingDialog, startDt));
    }

    /// <summary>
    /// Claims one reward, identified by its row name. On success the OK dialog is opened with a
    /// handler that reloads the page.
    /// </summary>
    public void onPressSkillRewardGetPrizeButton() {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        int rewardDivSerialId = Convert.ToInt32(UIButton.current.gameObject.transform.parent.parent.name);
        StartCoroutine(NetSequence.instance.receiveReward(rewardDivSerialId, (bool success) => {
            if (success) {
                this.OkCommonDialogButtonEventAdd(new EventDelegate.Callback(this.hideOkDialogAfterGetRewardPrize));
                JsonManager.Create("CharacterMenuMessage.json", "message");
                mCommonOkDialog.transform.FindChild("CommonWindow/TiltleBg/HeaderText").GetComponent<UILabel>().text = JsonManager.GetDictionary("CHARA_MENU_MSG_SKILL_COLLECTION_REWARD_TITLE")["jp"].ToString();
                mCommonOkDialog.transform.FindChild("Message").GetComponent<UILabel>().text = JsonManager.GetDictionary("CHARA_MENU_MSG_SKILL_COLLECTION_REWARD_MSG")["jp"].ToString();
                mCommonOkDialog.SetActive(true);
            }
        }, true));
    }

    /// <summary>
    /// Removes its own handler first so that handlers do not pile up on the shared OK dialog, then
    /// refreshes the reward page.
    /// </summary>
    public void hideOkDialogAfterGetRewardPrize() {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        this.OkCommonDialogButtonEventRemove(new EventDelegate.Callback(this.hideOkDialogAfterGetRewardPrize));
        this.hideOkDialog();
        StartCoroutine(this.reloadRewardPageAfterGetReward());
    }

    public void hideOkDialog() {
        mCommonOkDialog.SetActive(false);
    }

    /// <summary>
    /// Asks for confirmation before claiming all rewards; the OK and Cancel callbacks are added
    /// here and removed by whichever of them runs.
    /// </summary>
    public void onPressSkillRewardGetAllPrizeButton() {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        JsonManager.Create("DialogMessage.json", "message");
        string title = JsonManager.GetDictionary("DIALOG_MSG_BATCH_GET")["jp"].ToString();
        string messageIni = JsonManager.GetDictionary("DIALOG_MSG_ALL_BATCH_GET")["jp"].ToString();
        string messageEnd = JsonManager.GetDictionary("DIALOG_MSG_GUIDE_02")["jp"].ToString();
        string labelCancel = JsonManager.GetDictionary("DIALOG_MSG_DIALOG_BACK")["jp"].ToString();
        string labelAccept = JsonManager.GetDictionary("DIALOG_MSG_ACCEPT")["jp"].ToString();
        mCommonOkCancelDialog.transform.FindChild("CommonWindow/TiltleBg/HeaderText").GetComponent<UILabel>().text = title;
        mCommonOkCancelDialog.transform.FindChild("Message").GetComponent<UILabel>().text = messageIni + Environment.NewLine + messageEnd;
        mCommonOkCancelDialog.transform.FindChild("ButtonCancel/Label").GetComponent<UILabel>().text = labelCancel;
        mCommonOkCancelDialog.transform.FindChild("ButtonOk/Label").GetComponent<UILabel>().text = labelAccept;
        this.CommonOkCancelDialogButtonEventAdd(new EventDelegate.Callback(this.getAllRewards), new EventDelegate.Callback(this.getAllRewardsCancel));
        // Records which flow opened the shared OK/Cancel dialog: true here, false for the prize
        // error dialog.
        onOkCancelDialogGoToGetAllRewardsCancel = true;
        mCommonOkCancelDialog.SetActive(true);
    }

    /// <summary>
    /// Claims every reward of the current fighter in one request, then shows the same success
    /// dialog and reload path as a single claim.
    /// </summary>
    public void getAllRewards() {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        this.CommonOkCancelDialogButtonEventRemove(new EventDelegate.Callback(this.getAllRewards), new EventDelegate.Callback(this.getAllRewardsCancel));
        this.hideOkCancelDialog();
        Dictionary<string, object> mstFigter = mMstFighterList[mUsingFighterIndex] as Dictionary<string, object>;
        StartCoroutine(NetSequence.instance.receiveRewards((long)mstFigter["mst_fighter_id"], (bool success) => {
            if (success) {
                this.OkCommonDialogButtonEventAdd(new EventDelegate.Callback(this.hideOkDialogAfterGetRewardPrize));
                JsonManager.Create("CharacterMenuMessage.json", "message");
                mCommonOkDialog.transform.FindChild("CommonWindow/TiltleBg/HeaderText").GetComponent<UILabel>().text = JsonManager.GetDictionary("CHARA_MENU_MSG_SKILL_COLLECTION_REWARD_TITLE")["jp"].ToString();
                mCommonOkDialog.transform.FindChild("Message").GetComponent<UILabel>().text = JsonManager.GetDictionary("CHARA_MENU_MSG_SKILL_COLLECTION_REWARD_MSG")["jp"].ToString();
                mCommonOkDialog.SetActive(true);
            }
        }, true));
    }

    public void getAllRewardsCancel() {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0002");
        this.CommonOkCancelDialogButtonEventRemove(new EventDelegate.Callback(this.getAllRewards), new EventDelegate.Callback(this.getAllRewardsCancel));
        this.hideOkCancelDialog();
    }

    /// <summary>
    /// Shown for a reached reward that canReceiveReward refuses. It offers Close, which only hides
    /// the dialog, or a jump to the Shop scene.
    /// </summary>
    public void onPressSkillRewardGetPrizeButtonError() {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0003");
        JsonManager.Create("DialogMessage.json", "message");
        string title = JsonManager.GetDictionary("DIALOG_MSG_ERROR")["jp"].ToString();
        string btn01 = JsonManager.GetDictionary("DIALOG_MSG_CLOSE")["jp"].ToString();
        string btn02 = JsonManager.GetDictionary("DIALOG_MSG_SHOP")["jp"].ToString();
        string msg01 = JsonManager.GetDictionary("DIALOG_MSG_FIGHTER_01")["jp"].ToString();
        string msg02 = JsonManager.GetDictionary("DIALOG_MSG_FIGHTER_02")["jp"].ToString();
        string msg03 = JsonManager.GetDictionary("DIALOG_MSG_FIGHTER_03")["jp"].ToString();
        string msg04 = JsonManager.GetDictionary("DIALOG_MSG_FIGHTER_04")["jp"].ToString();
        mCommonOkCancelDialog.transform.FindChild("CommonWindow/TiltleBg/HeaderText").GetComponent<UILabel>().text = title;
        mCommonOkCancelDialog.transform.FindChild("ButtonCancel/Label").GetComponent<UILabel>().text = btn01;
        mCommonOkCancelDialog.transform.FindChild("ButtonOk/Label").GetComponent<UILabel>().text = btn02;
        mCommonOkCancelDialog.transform.FindChild("Message").GetComponent<UILabel>().text = msg01 + Environment.NewLine + msg02 + Environment.NewLine + msg03 + Environment.NewLine + msg04;
        this.CommonOkCancelDialogButtonEventAdd(new EventDelegate.Callback(this.goToShop), new EventDelegate.Callback(this.hideOkCancelDialogWhenPrizeError));
        onOkCancelDialogGoToGetAllRewardsCancel = false;
        mCommonOkCancelDialog.SetActive(true);
    }

    public void goToShop() {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        Resources.UnloadUnusedAssets();
        this.CommonOkCancelDialogButtonEventRemove(new EventDelegate.Callback(this.goToShop), new EventDelegate.Callback(this.hideOkCancelDialogWhenPrizeError));
        mSceneResources.ChangeScene("Shop");
    }

    public void hideOkCancelDialogWhenPrizeError() {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        this.CommonOkCancelDialogButtonEventRemove(new EventDelegate.Callback(this.goToShop), new EventDelegate.Callback(this.hideOkCancelDialogWhenPrizeError));
        this.hideOkCancelDialog();
    }

    public void hideOkCancelDialog() {
        mCommonOkCancelDialog.SetActive(false);
    }

    /// <summary>
    /// Refreshes the claim history after a claim. On success it recounts the claimable rewards,
    /// sets the tip mark on the receive-all button and redraws the page. On failure it hides the
    /// loading dialog it opened.
    /// </summary>
    public IEnumerator reloadRewardPageAfterGetReward() {
        startDt = ViewCommonMono.instance.LoadingDialogOn(mLoadingDialog);
        yield return StartCoroutine(getHistoryRewardData((bool functionSuccess) => {
            if (functionSuccess) {
                getToGetPrizeAchievementCount();
                if (mToGetPrizeAchievementCount > 0) {
                    mSkillCollection.transform.FindChild("ButtonAllReceive/TipMark").gameObject.SetActive(true);
                } else {
                    mSkillCollection.transform.FindChild("ButtonAllReceive/TipMark").gameObject.SetActive(false);
                }
                goToPage();
            } else {
                mLoadingDialog.SetActive(false);
            }
        }));
    }

    /// <summary>
    /// Zero-based inclusive range of the current page, clamped to the last reward. For example,
    /// with TOTAL_PAGE_REWARD 5 and 7 rewards, page 2 gives start 5 and end 9, clamped to 6.
    /// </summary>
    public Dictionary<string, int> getPageIndex() {
        int start = (mRewardPage - 1) * TOTAL_PAGE_REWARD;
        int end = ((mRewardPage * TOTAL_PAGE_REWARD) - 1);
        if (end > (mTotalMstRewards - 1)) {
            end = (mTotalMstRewards - 1);
        }
        Dictionary<string, int> pageIndex = new Dictionary<string, int>();
        pageIndex["start"] = start;
        pageIndex["end"] = end;
        return pageIndex;
    }

    public void onRewardListButtonFirstClick() {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        mRewardPage = 1;
        goToPage();
    }

    public void onRewardListButtonBackClick() {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        mRewardPage--;
        goToPage();
    }

    public void onRewardListButtonNextClick() {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        mRewardPage++;
        goToPage();
    }

    public void onRewardListButtonLastClick() {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        mRewardPage = mRewardTotalPages;
        goToPage();
    }

    /// <summary>
    /// Opens the loading dialog, clears the grid and rebuilds it for mRewardPage; displayRewardList
    /// closes the dialog when it is done.
    /// </summary>
    public void goToPage() {
        startDt = ViewCommonMono.instance.LoadingDialogOn(mLoadingDialog);
        this.uninitRewardGrid();
        StartCoroutine(this.displayRewardList());
    }

    /// <summary>
    /// Applies the same reached test as displayRewardList to all of the fighter's rewards, not just
    /// one page. It counts the reached rewards missing from the history, and
    /// mShowGetAllInOnceButton becomes true if at least one of them passes canReceiveReward.
    /// </summary>
    public void getToGetPrizeAchievementCount() {
        mShowGetAllInOnceButton = false;
        mToGetPrizeAchievementCount = 0;
        foreach (Dictionary<string, object> mstSkillReward in mMstFigtherSkillReward) {
            int cardClearCount = Convert.ToInt32(mstSkillReward["card_count"]);
            List<object> attributeList = mstSkillReward["card_attribute"] as List<object>;
            foreach (object attributeObject in attributeList) {
                int attributeColor = Convert.ToInt32(attributeObject);
                switch (attributeColor) {
                    case 0: cardClearCount -= mTotalRedAttribute; break;
                    case 1: cardClearCount -= mTotalGreenAttribute; break;
                    case 2: cardClearCount -= mTotalBlueAttribute; break;
                    default: break;
                }
            }
            if (cardClearCount <= 0) {
                if (!mHistoryFighterReward.Contains(Convert.ToInt32(mstSkillReward["mst_book_reward_id"]))) {
                    mToGetPrizeAchievementCount++;
                    if (this.canReceiveReward(Convert.ToInt32(mstSkillReward["object_type"]), Convert.ToInt32(mstSkillReward["mst_fighter_id"]))) {
                        mShowGetAllInOnceButton = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Only reward type 6 has a condition: the named fighter must be in the user's fighter list.
    /// Every other type is receivable.
    /// </summary>
    public bool canReceiveReward(int rewardType, int rewardMstFigtherId) {
        bool canReceive = true;
        if (rewardType == 6) {
            if (!mUserFighterList.Contains(rewardMstFigtherId)) {
                canReceive = false;
            }
        }
        return canReceive;
    }
}
