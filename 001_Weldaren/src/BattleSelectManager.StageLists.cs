/*
 * Builds the battle select scene's mission screens: the story stage list, the event round list and
 * the story round map, and handles the buttons that step back between them. Each plate and key
 * these builders instantiate is added to mNowObjects. destroyNowObjects destroys everything in
 * that list, and the round, friend and confirm return handlers call it when leaving a screen. The
 * builders instantiate prefabs cached by loadResources and toggle frames cached by findFrames.
 * Icons are fetched through SetSkillAssetPath, which starts one of three asset-bundle coroutines
 * that share per-name caches held in mSceneResources.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public partial class BattleSelectManager : MonoBehaviour {

    /// <summary>
    /// Switches to the story stage list and adds one plate per unlocked story stage in stage-number
    /// order, then resets the scroll view and may show the new-stage dialog.
    /// </summary>
    public void setStoryStages() {
		// The selection sound is skipped only while the sub-scene is still Init, so building the
		// list during scene setup stays silent.
		if (mSubScene != SubScene.Init) {
			AudioToolkitRequest.PlaySE ("CALLERO_SE_0070");
		}
        mSubScene = SubScene.StoryMissionSelect;
        TopMenuHeader.CheckHint();
        if (mRoundSelectEventFrame.activeSelf) {
            mRoundSelectEventFrame.SetActive(false);
        }
        if (mRoundSelectLimitFrame.activeSelf) {
            mRoundSelectLimitFrame.SetActive(false);
        }
        
        mRoundSelectStoryFrame.SetActive(false);
        mStageSelectFrame.SetActive(true);
		// mMissionType is read later by onPressReturnFriendSelectButton to choose which round list
		// to rebuild; any value other than 2 or 3 rebuilds the story rounds.
		mMissionType = L;

		// The message table is created before GetDictionary reads it, and every builder below
		// repeats this call before setting the header label.
		JsonManager.Create ("BattleSelectMessage.json", "message", null);
		UILabel viewTitle = GameObject.Find ("TopAnchor/TopMenuButtonBg/Header_Label").GetComponent<UILabel> ();
		viewTitle.text = JsonManager.GetDictionary ("BATTLE_SELECT_MSG_MISSION_SELECT") ["jp"].ToString ();

        Transform gridStage = mStageSelectFrame.transform.FindChild("WindowStory/ScrollView/GridStory");
        // Only the first element of the valuation result is shown here, as the total across all
        // story rounds.
        long[]  value = calcStageValuate(Network.NetworkTask<Network.Mission>.instance.getMissionStoryRounds());
        NGUIMisc.setLabel("UI Root/CenterAnchor/MissionSelect/TitleBox/TotalVVar", value[0]);


        List<object> stages = (List<object>)Network.NetworkTask<Network.Mission>.instance.getMissionStoryStages();
        // Counts only the plates created in this call; stages whose plate already exists are
        // skipped and not counted, and checkNewStage receives this total.
        int add_stage_count = 0;
        for (int i = 0; i < stages.Count; i++) {

            // Looks the stage up by its stage number (i + L) rather than taking stages[i], so the
            // plates follow stage-number order whatever order the list arrives in.
            IDictionary stage = Tools.Misc.recordSearch(stages, "mission_stage_number", (long)(i + L));
            // Plates are named with the stage id padded to three digits (id 7 gives "007"), so a
            // plate already under the grid is detected by name and not duplicated.
            if (gridStage.transform.FindChild(((long)stage["mst_mission_story_stage_id"]).ToString("000")) != null) {
                continue;
            }

            // The loop stops at the first stage that fails storyStagePrevCheck, so only a
            // contiguous run of stages from the lowest number gets plates.
            if (storyStagePrevCheck((long)stage["mst_mission_story_stage_id"], L)) {
                GameObject stagePlate = (GameObject)Instantiate(mStoryStagePlateResource);
                UIButton button = stagePlate.GetComponent<UIButton>();
                stagePlate.name = ((long)stage["mst_mission_story_stage_id"]).ToString("000");
                stagePlate.transform.parent = gridStage.transform;
                stagePlate.transform.localScale = new Vector3(1, 1, 1);
                stagePlate.transform.localPosition = new Vector3(0, 0, 0);

                foreach (GameObject plate in stagePlate.getChildren(false)) {
                    setStoryStagePlateText(plate, stage);
                }

                EventDelegate.Add(button.onClick, onPressStageButton);
                GameObject flag = stagePlate.transform.FindChild("Flag").gameObject;
                int flagId = Convert.ToInt32(stage["mission_national_flag_id"]);
                // The flag icon name is the national flag id padded to three digits after "Flg"
                // (flag 12 gives "Flg012"); the "flagIconPath" key sends it to
                // LoadAssetBundleFlagMaterial.
                StartCoroutine(SetSkillAssetPath(flag, "Flg" + flagId.ToString("000"), "flagIconPath"));

                mNowObjects.Add(stagePlate);
                add_stage_count++;
            } else {
                break;
            }
        }
        // Clears the saved round-list scroll position before the stage list is reset.
        BattleSelectSceneData.mSelectRoundScrollBar = 0.0f;
        ResetScrollView(mStageSelectFrame.transform.FindChild("WindowStory/ScrollView").gameObject, "GridStory");
        checkNewStage(add_stage_count);
    }

    /// <summary>
    /// 新規ステージ解放チェック.
    /// </summary>
    /// <param name="stageNum"></param>
    private void checkNewStage(int stageNum) {
        // With zero or one plate added there is nothing to announce, so the dialog and the save
        // are skipped entirely.
        if (stageNum == 0 || stageNum == 1) {
            return;
        }
        // The dialog appears once per plate count: after it is shown, the count is stored as
        // viewed, so a later call with the same count returns without showing it.
        if (!isViewUnlockStoryStage(stageNum)) {
            viewNewStageDialog();
            saveViewUnlockStoryStage(stageNum);
        } else {
            return;
        }
    }

    /// <summary>
    /// 閲覧情報の取得.
    /// </summary>
    /// <param name="stageNum"></param>
    /// <returns></returns>
    private string getViewUnlockStoryStage(int stageNum) {
        // Builds the save-data key for a plate count, for example 3 gives
        // "UNLOCK_VIEW_STORY_STAGE_3".
        return "UNLOCK_VIEW_STORY_STAGE_" + stageNum;
    }

    /// <summary>
    /// 閲覧情報の保存.
    /// </summary>
    /// <param name="stageNum"></param>
    private void saveViewUnlockStoryStage(int stageNum) {
        // Writes the viewed flag and then persists it at once; if save() reports failure an
        // HttpException with ERROR_INITIALISE_CANNOT_SAVE is thrown to the caller.
        System.SaveData.instance.write(getViewUnlockStoryStage(stageNum), true);
        if (!System.SaveData.instance.save()) {
            throw new System.HttpException(new System.HttpError(System.HttpError.ERROR.ERROR_INITIALISE_CANNOT_SAVE, "cannot save"));
        }
    }

    /// <summary>
    /// 閲覧情報の取得.
    /// </summary>
    /// <param name="stageNum"></param>
    /// <returns></returns>
    private bool isViewUnlockStoryStage(int stageNum) {
        // A missing key reads as not viewed, so a fresh save data shows the dialog the first time
        // each count is reached.
        if (System.SaveData.instance.isExist(getViewUnlockStoryStage(stageNum))) {
            return (bool)System.SaveData.instance.read(getViewUnlockStoryStage(stageNum));
        }
        return false;
    }

    /// <summary>
    /// 新規ステージ解放時の閲覧可能ダイアログ
    /// </summary>
    private void viewNewStageDialog() {

        JsonManager.Create("BattleSelectMessage.json", "message", null);
        string title = JsonManager.GetDictionary("BATTLE_SELECT_MSG_DIALOG_NEW_STAGE_TITLE")["jp"].ToString();
        string msg = JsonManager.GetDictionary("BATTLE_SELECT_MSG_DIALOG_NEW_STAGE_MSG")["jp"].ToString();

        // The OK callback is empty; the dialog only informs and nothing runs when it closes.
        ViewCommonMono.instance.CreateCommonOkDialog(title, msg, delegate (ViewCommonMono.ButtonResultId buttonId) {
        });
    }

    /// <summary>
    /// Shows the event round list for the given event stage id, one plate per matching round, each
    /// sharing the same cleared flag.
    /// </summary>
    public void setEventRounds(long mstMissionEventId) {
        mRoundSelectEventFrame.SetActive(true);
        mRoundSelectLimitFrame.SetActive(false);
        mStageSelectFrame.SetActive(false);

        JsonManager.Create("BattleSelectMessage.json", "message", null);
        UILabel viewTitle = GameObject.Find("TopAnchor/TopMenuButtonBg/Header_Label").GetComponent<UILabel>();
        viewTitle.text = JsonManager.GetDictionary("BATTLE_SELECT_MSG_ROUND_SELECT")["jp"].ToString();
        Transform gridRound = mRoundSelectEventFrame.transform.FindChild("WindowRoundEvent/ScrollView/GridRoundPlate");

        // The stage record is found by the field mSelectStageNumber, while the rounds below use
        // the parameter; onPressReturnFriendSelectButton passes mSelectStageNumber for both.
        Dictionary<string, object> mstEventStage = (Dictionary<string, object>)Tools.Misc.recordSearch(Network.NetworkTask<Network.Mission>.instance.getMstMissionEventStages(), "mst_mission_event_stage_id", mSelectStageNumber);

        // 探索可能ラウンド数フィルター
        IList rounds = Tools.Misc.recordSearches(Network.NetworkTask<Network.Mission>.instance.getMissionEventRounds(), "mst_mission_event_stage_id", mstMissionEventId);
        // Narrows the rounds to those whose mission_condition_open_ex equals L; only this subset
        // sets the clear threshold, while the total is computed over all rounds of the stage.
        List<object> eventRounds = (List<object>)Tools.Misc.recordSearches(rounds, "mission_condition_open_ex", L);

        long[] value = calcStageValuate(rounds);
        bool clear_flg = false;
        // The stage counts as cleared when the total reaches three times the filtered round count,
        // for example 4 filtered rounds need a total of 12 or more.
        if (value[0] >= eventRounds.Count * 3) {
            clear_flg = true;
        }
        mRoundSelectEventFrame.transform.FindChild("MissionNamePlate/MissionName").gameObject.GetComponent<UILabel>().text = (string)mstEventStage["mission_stage_name"];
        mRoundSelectEventFrame.transform.FindChild("TitleBox/TotalVVar").gameObject.GetComponent<UILabel>().text = value[0].ToString();

        foreach (Dictionary<string, object> mstEventRound in rounds) {
            GameObject roundPlate = (GameObject)Instantiate(mEventRoundPlateResource);
            UIButton button = roundPlate.GetComponent<UIButton>();
            // Plates are named with the raw round id so the click handler can identify the round
            // from the pressed object.
            roundPlate.name = ((long)mstEventRound["mst_mission_event_round_id"]).ToString();
            roundPlate.transform.parent = gridRound.transform;
            roundPlate.transform.localScale = new Vector3(1, 1, 1);
            roundPlate.transform.localPosition = new Vector3(0, 0, 0);

            foreach (GameObject plate in roundPlate.getChildren(false)) {
                setEventRoundPlateText(plate, mstEventStage, mstEventRound, clear_flg);
            }
            EventDelegate.Add(button.onClick, onPressEventRoundButton);
            mNowObjects.Add(roundPlate);
        }
        // The grid lays the new children out first, then the scroll view is moved back to its
        // start so the list opens at the top.
        gridRound.GetComponent<UIGrid>().Reposition();
        mRoundSelectEventFrame.transform.FindChild("WindowRoundEvent/ScrollView").GetComponent<UIScrollView>().ResetPosition();
    }

    /// <summary>
    /// Builds the story round map for one stage: each round gets a boss, EX or normal plate placed
    /// along a zigzag, a clear icon, and, for a locked EX round, a key plate at the same spot.
    /// </summary>
    private void setStoryRounds(long mstMissionStoryStageId) {

        // x and state are indexed together by state_index, which wraps at x.Length, so both arrays
        // need the same four entries.
        float[] x = { -195.0f, 0.0f, 195.0f, 0.0f };
        int[] state = { 1, 2, 2, 1 };
        float base_y = 0;
        int state_index = 0;
        // Only the first plate created uses frame style 3; every later one takes its style from
        // state.
        bool first_flag = true;

        mRoundSelectStoryFrame.SetActive(true);
        mStageSelectFrame.SetActive(false);

        JsonManager.Create("BattleSelectMessage.json", "message", null);
        UILabel viewTitle = GameObject.Find("TopAnchor/TopMenuButtonBg/Header_Label").GetComponent<UILabel>();
        viewTitle.text = JsonManager.GetDictionary("BATTLE_SELECT_MSG_ROUND_SELECT")["jp"].ToString();

        GameObject gridRound = GameObject.Find("UI Root/CenterAnchor/RoundSelectStory/WindowRoundStory/ScrollView/RoundPlate");
        List<object> rounds = (List<object>)Tools.Misc.recordSearches(Network.NetworkTask<Network.Mission>.instance.getMissionStoryRounds(), "mst_mission_story_stage_id", mstMissionStoryStageId);
        IDictionary stage = Tools.Misc.recordSearch(Network.NetworkTask<Network.Mission>.instance.getMissionStoryStages(), "mst_mission_story_stage_id", mstMissionStoryStageId);

        List<object> valuate_list = (List<object>)Tools.Misc.recordSearches((IList)rounds, "mission_condition_open_ex", L);
        // EX unlock threshold is 80% of three times the open-ex round count, floored: 5 such
        // rounds give 15 * 0.8 = 12, and 4 give 9.6, floored to 9.
        long new_count = (long)Math.Floor(valuate_list.Count * 3 * 0.8);
        long[] value = calcStageValuate(rounds);
        // Shows the first valuation element over the second, the same pair as earned/possible.
        NGUIMisc.setLabel("UI Root/CenterAnchor/RoundSelectStory/TotalVBox/VVar", value[0] + "/" + value[1]);
        NGUIMisc.setLabel("UI Root/CenterAnchor/RoundSelectStory/MissionNamePlate/MissionName", (string)stage["mission_stage_name"]);

        int ex_round_count = 0;
        for (int i = 0; i < rounds.Count; i++) {
            // Rounds are picked by round number (i + L) rather than list position, so plates and
            // the zigzag follow round order.
            IDictionary round = Tools.Misc.recordSearch(rounds, "mission_round_number", (long)(i + L));

            GameObject roundPlate;
            GameObject vicon;
            // Boss is checked before EX, so a round flagged both ways gets the boss plate.
            if ((long)round["mission_is_boss"] == L) {
                // 出来る事なら、ラウンド形状ごとに、床式を作りたかった。BOSS戦仕様のパネル
                roundPlate = (GameObject)Instantiate(mRoundBossPlateResource);
                GameObject panel = roundPlate.transform.FindChild("RoundPlateStoryBtn").gameObject;
                vicon = panel.transform.FindChild("Vicon").gameObject; // クリアアイコン

                // On the boss plate the button and clear icon live under the child
                // RoundPlateStoryBtn, not RoundPlateStory as on the other plates.
                UIButton button = panel.GetComponent<UIButton>();
                EventDelegate.Add(button.onClick, onPressRoundButton);

                GameObject skillIcon = panel.transform.FindChild("BossCharacterIconPos/CharacterIcon").gameObject;
                Dictionary<string, object> boss_enemy = (Dictionary<string, object>)Tools.Misc.recordSearch(Network.NetworkTask<Network.Mission>.instance.getMstEnemys(), "mst_enemy_id", (long)round["mst_enemy_id"]);
                // The enemy icon name is "Ich" plus the enemy's file name; the "characterIconPath"
                // key routes it to LoadAssetBundleTexture.
                StartCoroutine(SetSkillAssetPath(skillIcon, "Ich" + boss_enemy["enemy_file_name"], "characterIconPath"));
            } else if ((long)round["mission_is_ex"] == L) {
                roundPlate = (GameObject)Instantiate(mStoryRoundPlateResource);
                // A key plate covers the EX round while the threshold is not met, or while the
                // unlock has not yet been viewed, so it stays until unLockAnimation has run.
                if (!isEnoughtValuate(new_count)||!isViewUnLock()) {
                    GameObject _VKEY = (GameObject)Instantiate(mRoundKeyPlateResource);
                    // NGUITools.AddChild makes its own copy of the passed object under gridRound,
                    // so the first instance is destroyed below and only the copy is tracked.
                    GameObject key = NGUITools.AddChild(gridRound, _VKEY);
                    // Keys are numbered in the order EX rounds are met, giving VKey0, VKey1 and so
                    // on.
                    key.name = "VKey" + ex_round_count++;
                    UIButton button = key.GetComponent<UIButton>();

                    GameObject obj = key.transform.FindChild("Key00").FindChild("VVar").gameObject;
                    UILabel visibleLabel = obj.GetComponent<UILabel>();
                    // The key shows the threshold the player must reach, for example 12 for a
                    // stage with 5 open-ex rounds.
                    visibleLabel.text = new_count.ToString();
                    EventDelegate.Add(button.onClick, onPressKeyButton);
                    key.transform.localPosition = new Vector3(x[state_index], base_y, 0);
                    key.transform.localRotation = gridRound.transform.localRotation;
                    key.transform.localScale = gridRound.transform.localScale;
                    Destroy(_VKEY);
                    mNowObjects.Add(key);
                }
                // The EX plate's button is wired only once the threshold is met; below it the
                // plate has no click handler and only the key responds.
                if (isEnoughtValuate(new_count)) {
                    GameObject panel = roundPlate.transform.FindChild("RoundPlateStory").gameObject;
                    UIButton button = panel.GetComponent<UIButton>();

                    EventDelegate.Add(button.onClick, onPressRoundButton);

                }
                vicon = roundPlate.transform.FindChild("RoundPlateStory").FindChild("Vicon").gameObject; // クリアアイコン
            } else {
                roundPlate = (GameObject)Instantiate(mStoryRoundPlateResource);

                GameObject panel = roundPlate.transform.FindChild("RoundPlateStory").gameObject;
                UIButton button = panel.GetComponent<UIButton>();

                EventDelegate.Add(button.onClick, onPressRoundButton);
                vicon = roundPlate.transform.FindChild("RoundPlateStory").FindChild("Vicon").gameObject; // クリアアイコン
            }

            roundPlate.name = ((long)round["mst_mission_story_round_id"]).ToString();
            roundPlate.transform.parent = gridRound.transform;
            roundPlate.transform.localScale = new Vector3(1, 1, 1);
            // Each round sits 100 units below the one before it (the nth plate at y = -100 * n),
            // with its x taken from x[state_index].
            roundPlate.transform.localPosition = new Vector3(x[state_index], base_y, 0);

            // クリア状態
            long clear_valuate = 0;
            // A round with no best valuation shows Vicon0; otherwise the child named after the
            // value is turned on, for example 2 turns on Vicon2.
            if (round["mission_best_valuate"] != null) {
                clear_valuate = (long)round["mission_best_valuate"];
            }
            GameObject clearsiteObj = vicon.transform.FindChild("Vicon" + clear_valuate).gameObject;
            clearsiteObj.SetActive(true);

            foreach (GameObject plate in roundPlate.getChildren(false)) {
                if (first_flag) {
                    setStoryRoundPlate(plate, round, 3); // 最初はノーマルフレーム
                } else {
                    setStoryRoundPlate(plate, round, state[state_index]); // ステージに応じて切り替わる。
                }
            }
            mNowObjects.Add(roundPlate);
            first_flag = false;
            // Advances the shared index by L and wraps it with x.Length so it stays a valid index
            // into both x and state.
            state_index = (state_index += L) % x.Length;
            base_y -= 100.0f;
        }
        rePositionScrollBar();

        // The unlock animation plays only when the threshold is met, CheckKeyBeforeBossClear
        // returns true and the unlock has not been viewed yet.
        if (isEnoughtValuate(new_count)) {
            if (!CheckKeyBeforeBossClear(rounds)) {
                return;
            }
            if (!isViewUnLock()) {
                unLockAnimation(rounds.Count);
            }
        }
    }

    /// <summary>
    /// Destroys every tracked plate and key, empties the list so later builds start fresh, then
    /// asks Resources to release assets no longer referenced.
    /// </summary>
    private void destroyNowObjects() {
        foreach (GameObject obj in mNowObjects) {
            Destroy(obj);
        }
        mNowObjects.Clear();
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Loads the plate prefabs from Resources into fields that the builders pass to Instantiate, so
    /// this has to run before any screen is built.
    /// </summary>
    private void loadResources() {
        mStoryStagePlateResource = Resources.Load("Mission/MissionPlateStory");
        mEventStagePlateResource = Resources.Load("Mission/MissionPlateEvent");
        mLimitStagePlateResource = Resources.Load("Mission/MissionPlateLimited");
        mReleaseStagePlateResource = Resources.Load("Mission/MissionPlateGoldRound");

        mStoryRoundPlateResource = Resources.Load("Mission/RoundPlateStory");
        mEventRoundPlateResource = Resources.Load("Mission/RoundPlateEvent");
        mLimitRoundPlateResource = Resources.Load("Mission/RoundPlateLimited");
        mRoundBossPlateResource = Resources.Load("Mission/RoundPlateStoryBoss");
        mRoundKeyPlateResource = Resources.Load("Mission/VKey");
        mMissionFriendPlateResource = Resources.Load("Mission/MissionFriendPlate");
        mSkillIconResouce = Resources.Load("CharacterScene/SkillIcon");
    }

    private void findFrames() {
        // Most frames are children of this object, found by relative path; the bottom anchor and
        // dialog panel are looked up by name across the whole scene.
        mStageSelectFrame = gameObject.transform.FindChild("MissionSelect").gameObject;
        mRoundSelectStoryFrame = gameObject.transform.FindChild("RoundSelectStory").gameObject;
        mRoundSelectEventFrame = gameObject.transform.FindChild("RoundSelectEvent").gameObject;
        mRoundSelectLimitFrame = gameObject.transform.FindChild("RoundSelectLimited").gameObject;
        mSelectFriendFrame = gameObject.transform.FindChild("FriendSelect").gameObject;
        mStartConfirmFrame = gameObject.transform.FindChild("StartConfirm").gameObject;
        mMaskClliderFrame = gameObject.transform.FindChild("MaskCllider").gameObject;
        mBottomAnchorFrame = GameObject.Find("BottomAnchor").gameObject;
        mTickerFrame = mBottomAnchorFrame.transform.FindChild("BottomManu/Ticker").gameObject;
        mDialogPanel = GameObject.Find("DialogPanel").gameObject;
        mBuySpItemDialog = mDialogPanel.transform.FindChild("BuySPItemDialog").gameObject;
        mBonusInfoDialog = mDialogPanel.transform.FindChild("BonusInfoDialog").gameObject;
        mSkillLimitOverDialog = mDialogPanel.transform.FindChild("SkillLimitOverDialog").gameObject;
        mRoundDetailedInfoDialog = mDialogPanel.transform.FindChild("RoundDetailedInfoDialog").gameObject;
        mSkillInfoDialog = mDialogPanel.transform.FindChild("SkillInfoDialog").gameObject;
        mFriendScrollWindow = mSelectFriendFrame.transform.FindChild("ScrollWindow").gameObject;
        mRoundReleaseDialog = mDialogPanel.transform.FindChild("RoundReleaseDialog").gameObject;
        mCharacterListDialog = mDialogPanel.transform.FindChild("CharacterListDialog").gameObject;
    }

    /// <summary>
    /// Builds the bundle URL from the develop URL selected by mDevelopIndex, the folder stored
    /// under the given path key and the asset name, then starts the loader that matches the key;
    /// other keys start nothing.
    /// </summary>
    IEnumerator SetSkillAssetPath(GameObject SkillIcon, string PrefabName, string Path)
    {
        string SkillIconPath = mAssetIconPath[Path].ToString();
        string Extension = mAssetIconPath["extension"].ToString();
        List<string> DevelopURL = ViewCommon.getDevelopURLCode();
        string url = DevelopURL[mSceneResources.mDevelopIndex] + SkillIconPath + PrefabName;
        // The version is checked against the URL without the extension, while the loaders receive
        // the URL with the extension appended.
        int version = mSceneResources.checkAssetVersion(url);

        if (Path == "skillIconPath") {
            // スキルアイコン用のマテリアルロード
            StartCoroutine(LoadAssetBundleMaterial(url + Extension, version, PrefabName, SkillIcon));
        } else if (Path == "characterIconPath") {
            // 敵アイコン用のテクスチャロード
            StartCoroutine(LoadAssetBundleTexture(url + Extension, version, PrefabName, SkillIcon));
        } else if (Path == "flagIconPath") {
            StartCoroutine(LoadAssetBundleFlagMaterial(url + Extension, version, PrefabName, SkillIcon));
        }
        
        // Ends at once without waiting for the loader it started, so callers of this coroutine
        // resume before the icon is set.
        yield break;
    }

    /// <summary>
    /// Applies a skill material to the icon's SkillPic child, downloading it on the first request
    /// for that name and reusing the cached Material afterwards.
    /// </summary>
    IEnumerator LoadAssetBundleMaterial(string url, int version, string assetName, GameObject skillIcon)
    {
        //ダウンロードテーブルに名前が登録されていない場合にダウンロード
        if (!mSceneResources.mMateriaHashlList.ContainsKey(assetName)) {
            AssetBundleLoader assetBundleLoader = new AssetBundleLoader();
            yield return StartCoroutine(assetBundleLoader.LoadBundle<Material>(url, version, assetName, string.Empty));

            // The icon may have been destroyed while the bundle was loading; in that case nothing
            // is assigned and the loaded material is not cached.
            if (skillIcon != null) {
                GameObject SkillPic = skillIcon.transform.FindChild("SkillPic").gameObject;
                SkillPic.SetActive(true);

                //ダウンロードがうまくいった場合は、ダウンロードしたマテリアルを初めて貼り付ける
                if (assetBundleLoader.Obj != null) {
                    Material Material_ = (Material)assetBundleLoader.Obj;
					UITexture texture = SkillPic.GetComponent<UITexture> ();
					texture.material = Material_;
                    // Caching by asset name lets later plates with the same icon skip the download
                    // and take the else branch.
                    mSceneResources.mMateriaHashlList[assetName] = Material_;

                } else if (mSceneResources.mMateriaHashlList.ContainsKey(assetName)) {
                    //スキルを複数登録している場合は、２つ目以降はキャッシュに保存されたデータを再利用する
					UITexture texture = SkillPic.GetComponent<UITexture> ();
					texture.material = mSceneResources.mMateriaHashlList [assetName];
                }
            }
        } else {
            // The cached path assumes skillIcon is still alive, because it is reached without
            // waiting.
            Material Material_ = mSceneResources.mMateriaHashlList[assetName];
            GameObject SkillPic = skillIcon.transform.FindChild("SkillPic").gameObject;
            SkillPic.SetActive(true);
			UITexture texture = SkillPic.GetComponent<UITexture> ();
			texture.material = Material_;
        }
        
    }

    /// <summary>
    /// Same cache-or-download pattern as the material loader, but assigns a Texture to the
    /// UITexture on skillIcon itself rather than to a child.
    /// </summary>
    IEnumerator LoadAssetBundleTexture(string url, int version, string assetName, GameObject skillIcon)
    {
        //ダウンロードテーブルに名前が登録されていない場合にダウンロード

        if (!mSceneResources.mTextureHashList.ContainsKey(assetName))
        {

            AssetBundleLoader assetBundleLoader = new AssetBundleLoader();
            yield return StartCoroutine(assetBundleLoader.LoadBundle<Texture>(url, version, assetName, string.Empty));

            //ダウンロードがうまくいった場合は、ダウンロードしたマテリアルを初めて貼り付ける
            if (assetBundleLoader.Obj != null)
            {
                Texture Texture_ = (Texture)assetBundleLoader.Obj;
				UITexture texture = skillIcon.GetComponent<UITexture> ();
				texture.mainTexture = Texture_;
                mSceneResources.mTextureHashList[assetName] = Texture_;

            }
            else if (skillIcon != null && mSceneResources.mTextureHashList.ContainsKey(assetName))
            {
                //２つ目以降はキャッシュに保存されたデータを再利用する
                Texture Texture_ = mSceneResources.mTextureHashList[assetName];
				UITexture texture = skillIcon.GetComponent<UITexture> ();
				texture.mainTexture = Texture_;
            }
        }
        else if (skillIcon != null)
        {
            //２つ目以降はキャッシュに保存されたデータを再利用する
            Texture Texture_ = mSceneResources.mTextureHashList[assetName];
			UITexture  texture = skillIcon.GetComponent<UITexture> ();
			texture.mainTexture = Texture_;
        }
    }

    /// <summary>
    /// Same pattern as the skill material loader, but the material goes on the flag object itself,
    /// which is activated only once a material is available.
    /// </summary>
    IEnumerator LoadAssetBundleFlagMaterial(string url, int version, string assetName, GameObject skillIcon) {
        //ダウンロードテーブルに名前が登録されていない場合にダウンロード
        if (!mSceneResources.mMateriaHashlList.ContainsKey(assetName)) {
            AssetBundleLoader assetBundleLoader = new AssetBundleLoader();
            yield return StartCoroutine(assetBundleLoader.LoadBundle<Material>(url, version, assetName, string.Empty));

            //ダウンロードがうまくいった場合は、ダウンロードしたマテリアルを初めて貼り付ける
            if (assetBundleLoader.Obj != null) {
                Material Material_ = (Material)assetBundleLoader.Obj;
                skillIcon.SetActive(true);
				UITexture texture = skillIcon.GetComponent<UITexture> ();
				texture.material = Material_;
                mSceneResources.mMateriaHashlList[assetName] = Material_;

            } else if (mSceneResources.mMateriaHashlList.ContainsKey(assetName)) {
                //スキルを複数登録している場合は、２つ目以降はキャッシュに保存されたデータを再利用する
                Material Material_ = mSceneResources.mMateriaHashlList[assetName];
                skillIcon.SetActive(true);
				UITexture texture = skillIcon.GetComponent<UITexture> ();
				texture.material = Material_;
            }
        } else {
            Material Material_ = mSceneResources.mMateriaHashlList[assetName];
            skillIcon.SetActive(true);
			UITexture texture = skillIcon.GetComponent<UITexture> ();
			texture.material = Material_;
        }
    }

    public void onPressReturnMenuButton() {
		Debug.Log ("onPressReturnMenuButton");
		// mPushReturnMenuButton blocks repeat taps while the scene change is pending; nothing in
		// these methods clears it.
		if (mPushReturnMenuButton) {
			return;
		}
		mPushReturnMenuButton = true;
		AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        mSceneResources.ChangeScene("TopMenu");
    }

    /// <summary>
    /// Leaves the story round map and rebuilds the story stage list; the sub-scene is set before
    /// setStoryStages runs.
    /// </summary>
    public void onPressReturnRoundSelectStoryButton() {
        Debug.Log("onPressReturnRoundSelectStoryButton");
        mRoundSelectStoryFrame.SetActive(false);
        destroyNowObjects();
		AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        mSubScene = SubScene.StoryMissionSelect;
        TopMenuHeader.CheckHint();
        setStoryStages();
    }

    public void onPressReturnRoundSelectEventButton() {
        Debug.Log("onPressReturnRoundSelectEventButton");
        mRoundSelectEventFrame.SetActive(false);
        destroyNowObjects();
		AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        mSubScene = SubScene.EventMissionSelect;
        TopMenuHeader.CheckHint();
        setEventStages();
    }

    public void onPressReturnFriendSelectButton() {
        Debug.Log("onPressReturnFriendSelectButton");
		AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        mSelectFriend = false;
        // mMissionType 2 rebuilds the event rounds, 3 the limited rounds, and any other value the
        // story round map, each for mSelectStageNumber.
        if (mMissionType == 2) {
            mSelectFriendFrame.SetActive(false);
            destroyNowObjects();
            setEventRounds(mSelectStageNumber);
            mSubScene = SubScene.EventRoundSelect;
            TopMenuHeader.CheckHint();
        } else if (mMissionType == 3) {
            mSelectFriendFrame.SetActive(false);
            destroyNowObjects();
            setLimitRounds(mSelectStageNumber);
            mSubScene = SubScene.LimitRoundSelect;
            TopMenuHeader.CheckHint();
        } else {

            mSelectFriendFrame.SetActive(false);
            destroyNowObjects();
            setStoryRounds(mSelectStageNumber);
            mSubScene = SubScene.StoryRoundSelect;
            TopMenuHeader.CheckHint();
        }
    }

    public void onPressReturnStartConfirmButton() {
        Debug.Log("onPressReturnStartConfirmButton ");
        // -1 marks that no friend is selected before the friend list is rebuilt.
        BattleSelectSceneData.mSelectFriendNo = -1;
        setFriendSelect();
        VIconReset();
        destroyNowObjects();
        mSubScene = SubScene.FriendSelect;
        TopMenuHeader.CheckHint();
		AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
    }

    public void onPressLackGemDialogOk() {
        // Shows the BlackDialog and hides the gem prompt before asking ShopData to check products.
        mDialogPanel.transform.FindChild("BlackDialog").gameObject.SetActive(true);
        mDialogPanel.transform.FindChild("LackGemDialog").gameObject.SetActive(false);
        ShopData.RequestCheckProduct();
    }

    public void onPressLackGemDialogCancel() {
        mDialogPanel.transform.FindChild("LackGemDialog").gameObject.SetActive(false);
		AudioToolkitRequest.PlaySE("CALLERO_SE_0002");
        // Restores the two button flags so ButtonDeckBonus and other guarded buttons respond again
        // after the prompt is cancelled.
        mButtonProvision = true;
        mPushBackButton = false;
    }

    public void ButtonDeckBonus() {
        // The flags are set for the duration of ViewDeckBonusInfo.ButtonInfo and restored right
        // after, so they block other guarded presses only while that call runs.
        if (!mButtonProvision || mPushBackButton) {
            return;
        }
		MenuButtonsSceneData.mPushEntryButton = true;
        mButtonProvision = false;
        mPushBackButton = true;
        ViewDeckBonusInfo.ButtonInfo(mBonusInfoDialog, mDeckBonusExercise);
		MenuButtonsSceneData.mPushEntryButton = false;
        mButtonProvision = true;
        mPushBackButton = false;
    }

    public void ButtonDeckBonusClose() {
        CloseDialog(mBonusInfoDialog);
    }

    /// <summary>
    /// Each tab handler passes the same dialog and bonus data to ViewDeckBonusInfo, which switches
    /// the view to that tab.
    /// </summary>
    public void ButtonTabRarelity() {
        ViewDeckBonusInfo.ButtonTabRarelity(mBonusInfoDialog, mDeckBonusExercise);
    }

    public void ButtonTabAttribute() {
        ViewDeckBonusInfo.ButtonTabAttribute(mBonusInfoDialog, mDeckBonusExercise);
    }

    public void ButtonTabFighter() {
        ViewDeckBonusInfo.ButtonTabFighter(mBonusInfoDialog, mDeckBonusExercise);
    }

    public void ButtonTabGrade() {
        ViewDeckBonusInfo.ButtonTabGrade(mBonusInfoDialog, mDeckBonusExercise);
    }

    public void ButtonTabLevel() {
        ViewDeckBonusInfo.ButtonTabLevel(mBonusInfoDialog, mDeckBonusExercise);
    }

    /// <summary>
    /// Plays the close sound and hides the given dialog; the deck bonus dialog is closed through
    /// this.
    /// </summary>
    public void CloseDialog(GameObject dialog) {
		AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        dialog.SetActive(false);
    }
}
