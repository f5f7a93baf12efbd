using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/*
 * バトルセレクト処理
 */
public partial class BattleSelectManager : MonoBehaviour
{
    //******************************//
    //         関 数 定 義          //
    //******************************//
    /**
     * リミテッドステージリスト取得
     */
    public void setLimitStages()
    {
        // The entry sound plays only when arriving from a different sub-scene.
        // onPressReturnRoundSelectLimitButton sets mSubScene to LimitMissionSelect before calling
        // here, so returning from round selection is silent.
        if (mSubScene != SubScene.LimitMissionSelect)
        {
            AudioToolkitRequest.PlaySE("CALLERO_SE_0070");
        }
        // mSubScene is set before CheckHint runs. UpdateOpenStageTime also reads it and only
        // refreshes countdowns while it equals LimitMissionSelect, so the countdowns start on the
        // next one-second tick after this call.
        mSubScene = SubScene.LimitMissionSelect;
        TopMenuHeader.CheckHint();
        if (mRoundSelectStoryFrame.activeSelf)
        {
            mRoundSelectStoryFrame.SetActive(false);
        }
        if (mRoundSelectEventFrame.activeSelf)
        {
            mRoundSelectEventFrame.SetActive(false);
        }
        // The story and event round frames are hidden only if active, while the limited round
        // frame is always hidden, so only the stage grid is visible afterwards.
        mRoundSelectLimitFrame.SetActive(false);

        mStageSelectFrame.SetActive(true);

        mMissionType = 3L;

        // The header label takes the "jp" entry of the looked-up message.
        JsonManager.Create("BattleSelectMessage.json", "message");
        UILabel headerMsg = GameObject.Find("TopAnchor/TopMenuButtonBg/Header_Label").GetComponent<UILabel>();
        headerMsg.text = JsonManager.GetDictionary("BATTLE_SELECT_MSG_MISSION_SELECT")["jp"].ToString();

        //--------------mst_mission_event_stagesを取得---//

        Transform frame = mStageSelectFrame.transform.FindChild("WindowLimited/ScrollView/GridLimited");

        // calcStageValuate receives every round of every stage whose mission_type is 2, taken from
        // GetEventRoundsData without the arena or visibility filters used below. Element 0 of its
        // result is shown as the total.
        long[] totalValuate = calcStageValuate(GetEventRoundsData(2L));
        NGUIMisc.setLabel("UI Root/CenterAnchor/MissionSelect/TitleBox/TotalVVar", totalValuate[0]);
        List<object> missionEventList = Network.NetworkTask<Network.Mission>.instance.getMissionEventStages() as List<object>;
        // Only records whose mission_is_arena equals 0 are kept.
        List<object> tmpList = Tools.Misc.recordSearches(missionEventList, "mission_is_arena", 0L) as List<object>;

        IList limitList = new List<object>();
        IList timeLimitList = new List<object>();
        // Visible records with mission_type 2 are split on whether the key limit_time exists, not
        // on its value. Records without the key become plain plates that open round selection
        // directly. Records with the key become plates that must first be opened through the
        // release dialog.
        foreach (IDictionary tmp in tmpList)
        {
            if (checkVisible((Dictionary<string,System.Object>)tmp))
            {
                // The null check comes first because unboxing a null object to long would throw.
                if(tmp["mission_type"] != null && (long)tmp["mission_type"] == 2L)
                {
                    if(tmp.Contains("limit_time") == false)
                    {
                        limitList.Add(tmp);
                    }
                    else
                    {
                        timeLimitList.Add(tmp);
                    }
                }
            }
        }
        // Stage plates stay under the grid between visits. Plates whose stage is no longer in the
        // visible lists are removed; the others are kept.
        removeHiddenStagePlates(frame, limitList, timeLimitList);

        string strPriority;
        GameObject prefab;
        UIButton prefabButton;
        string name;

        foreach (Dictionary<string, System.Object> data in limitList)
        {
            // limitList already holds only records that passed checkVisible, so this check repeats
            // the same test.
            if (checkVisible(data) == false)
            {
                continue;
            }

            // Plates are named "NNN_<id>", so the lookup uses the same name to find an existing
            // plate.
            if (frame.transform.FindChild(getEventStagePlateName(data)) != null)
            {
                // Existing plates are skipped, so a plate kept from an earlier visit is neither
                // duplicated nor added to mNowObjects again.
                continue;
            }

            prefab = UnityEngine.Object.Instantiate(mLimitStagePlateResource) as GameObject;
            prefabButton = prefab.GetComponent<UIButton>();
            // The priority is zero-padded to three digits. Priority 5 and stage id 1234 give
            // "005_1234"; a null priority gives "999_1234". The button handlers drop the first
            // four characters with Substring(4) to get back the id.
            strPriority = data["priority"] != null ? ((long)data["priority"]).ToString("000") : "999";
            name = strPriority + "_" + ((long)data["mst_mission_event_stage_id"]).ToString();
            prefab.name = name;
            // 指定したオブジェクトの子要素にする
            prefab.transform.parent = frame.transform;
            // スケールを1に
            prefab.transform.localScale = new Vector3(1, 1, 1);
            // プレハブの位置を初期化
            prefab.transform.localPosition = new Vector3(0, 0, 0);

            //--------------読み込んだデータ値をセット--------//

            Debug.Log("prefab.transform.childCount : " + prefab.transform.childCount);
            // Each child object of the plate is passed with the stage record to
            // setEventStagePlateText, which fills in that child's display.
            GameObject[] children = ViewCommon.getChildren(prefab);
            foreach (GameObject obj in children)
            {
                setEventStagePlateText(obj, data);
            }
            // A plain limited plate goes straight to round selection when clicked.
            EventDelegate.Add(prefabButton.onClick, this.onPressLimitStageButton);
            // Recording the plate in mNowObjects lets destroyNowObjects clear it when the player
            // leaves this list.
            mNowObjects.Add(prefab);
        }

        //--------------mission_open_historiesを取得---//

        IList isOpenList = Network.NetworkTask<Network.Mission>.instance.getMissionOpenHistories();

        foreach (Dictionary<string,System.Object> data in timeLimitList)
        {
            if (checkVisible(data) == false)
            {
                continue;   // 表示しないステージは無視
            }

            if(frame.transform.FindChild(getEventStagePlateName(data)) != null)
            {
                continue;   // すでに表示しているのはスルー
            }

            // Time-limited stages use the release plate prefab instead of the limited plate
            // prefab.
            prefab = UnityEngine.Object.Instantiate(mReleaseStagePlateResource) as GameObject;
            prefabButton = prefab.GetComponent<UIButton>();
            strPriority = data["priority"] != null ? ((long)data["priority"]).ToString("000") : "999";
            name = strPriority + "_" + ((long)data["mst_mission_event_stage_id"]).ToString();
            prefab.name = name;
            // 指定したオブジェクトの子要素にする
            prefab.transform.parent = frame.transform;
            // スケールを1に
            prefab.transform.localScale = new Vector3(1, 1, 1);
            // プレハブの位置を初期化
            prefab.transform.localPosition = new Vector3(0, 0, 0);

            // Only the first history whose stage id matches counts, because the loop breaks on
            // that match whether or not the stage has expired.
            foreach (IDictionary open in isOpenList)
            {
                // The elapsed time is computed for every history before its id is compared, so
                // every created_at in the list must parse.
                long elapse = CalcElapseTime(open);
                if((long)open["mst_mission_event_stage_id"] == (long)data["mst_mission_event_stage_id"])
                {
                    // The stage is still open while fewer than limit_time seconds have passed
                    // since it was opened. For example, with limit_time 1800 and elapse 600, 1200
                    // seconds remain. The plate is then tinted, shows Conditions2 instead of
                    // Conditions, and starts with "--" placeholders until UpdateOpenStageTime
                    // writes the real minutes and seconds.
                    if (elapse < (long)data["limit_time"])
                    {
                        SetMissionPlateColor( prefab , new Color(171/255.0f,103/255.0f,255/255.0f,1.0f));
                        prefab.transform.FindChild("Conditions").gameObject.SetActive(false);
                        prefab.transform.FindChild("Conditions2").gameObject.SetActive(true);

                        prefab.transform.FindChild("Conditions2/MinuteVar").GetComponent<UILabel>().text = "--";
                        prefab.transform.FindChild("Conditions2/SecondVar").GetComponent<UILabel>().text = "--";

                        // An open time-limited plate behaves like a plain limited plate and goes
                        // to round selection when clicked.
                        EventDelegate.Add(prefabButton.onClick, this.onPressLimitStageButton);

                        Dictionary<string, System.Object> openInfo = new Dictionary<string, object>() {
                            { "mst_mission_event_stage_id", (long)data["mst_mission_event_stage_id"] },
                            { "limit_time", (long)data["limit_time"] }};
                        // The stage id and its limit are recorded in mOpenStageTimeLimit.
                        // UpdateOpenStageTime uses this list to update the countdown and to relock
                        // the plate when time runs out.
                        mOpenStageTimeLimit.Add(openInfo);
                    }
                    break;
                }
            }

            //--------------読み込んだデータ値をセット--------//

            Debug.Log("prefab.transform.childCount : " + prefab.transform.childCount);
            GameObject[] children = ViewCommon.getChildren(prefab);
            foreach (GameObject obj in children)
            {
                setEventStagePlateText(obj, data);
            }
            // The check runs after setEventStagePlateText. Conditions is still active only if the
            // stage was never opened or its time has passed, and in that case a click brings up
            // the release dialog.
            if (prefab.transform.FindChild("Conditions").gameObject.activeInHierarchy)
            {
                EventDelegate.Add(prefabButton.onClick, this.onPressOpenStageButton);
            }
            mNowObjects.Add(prefab);
        }

        // The grid is repositioned and the scroll view reset after all plates are added, so new
        // and kept plates line up from the top.
        ResetScrollView(
            mStageSelectFrame.transform.FindChild("WindowLimited/ScrollView").gameObject, 
            "GridLimited");
    }

    /// <summary>
    /// Returns whole seconds between the record's created_at and getPseudoServerTime, built from
    /// the day, hour, minute and second parts and dropping fractions. For example, 10:00:00 to
    /// 10:25:30 on the same day gives 1530. A created_at later than that time gives a negative
    /// value.
    /// </summary>
    private long CalcElapseTime(IDictionary data)
    {
        // ParseExact throws a FormatException unless created_at matches yyyy-MM-dd HH:mm:ss
        // exactly. The null provider means the current culture is used.
        DateTime query = DateTime.ParseExact((string)data["created_at"], "yyyy-MM-dd HH:mm:ss", null);
        DateTime time = Tools.Misc.getPseudoServerTime();

        TimeSpan ts = time.Subtract(query);
        return ((long)ts.Days * 86400 + (long)ts.Hours * 3600 + (long)ts.Minutes * 60 + (long)ts.Seconds);
    }

    /// <summary>
    /// The sprite color and the button's default, hover and pressed colors are all set, so the
    /// plate keeps the same tint in every button state.
    /// </summary>
    private void SetMissionPlateColor(GameObject plate , Color color)
    {
        plate.GetComponent<UISprite>().color = color;

        plate.GetComponent<UIButton>().defaultColor = color;
        plate.GetComponent<UIButton>().hover = color;
        plate.GetComponent<UIButton>().pressed = color;
    }

    private void ResetScrollView(GameObject scrollView, string gridPath)
    {
        Transform frame = scrollView.transform.FindChild(gridPath);
        frame.GetComponent<UIGrid>().Reposition();
        scrollView.GetComponent<UIScrollView>().ResetPosition();
    }

    // 期間限定ステージ選択
    public void onPressOpenStageButton()
    {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        // The plate name has the form "NNN_<id>", so Substring(4) leaves the mission event stage
        // id. UIButton.current is the button whose onClick is firing.
        mSelectStageNumber = long.Parse(UIButton.current.name.Substring(4));

        mRoundReleaseDialog.SetActive(true);

        // The table is reloaded here because this handler can run without setLimitStages having
        // loaded it in the same frame.
        JsonManager.Create("BattleSelectMessage.json", "message");

        List<object> missionEventList = (Network.NetworkTask<Network.Mission>.instance.getMissionEventStages() as List<object>);
        List<object> tmpList = Tools.Misc.recordSearches(missionEventList, "mission_is_arena", 0L) as List<object>;

        IList limitList = new List<object>();
        // This uses the same filter as timeLimitList in setLimitStages: visible, not arena,
        // mission_type 2, and limit_time present.
        foreach (IDictionary tmp in tmpList)
        {
            if (checkVisible((Dictionary<string,System.Object>)tmp))
            {
                if(tmp["mission_type"] != null && (long)tmp["mission_type"] == 2L
                   && tmp.Contains("limit_time"))
                {
                    limitList.Add(tmp);
                }
            }
        }

        // If no record matches the selected stage, the dialog shows an empty resource name and
        // zero amounts.
        string resourceName = string.Empty;
        long priceAmount = 0L;
        string missionState = string.Empty;
        long limitTimeMinute = 0;
        long possessionAmount = 0;

        foreach (Dictionary<string, System.Object> data in limitList)
        {
            if ((long)data["mst_mission_event_stage_id"] == mSelectStageNumber)
            {
                // For price type 1 with object id 1300, the owned count comes from that item's
                // item_amount. For price type 2, it comes from the user's gold amount. Any other
                // combination leaves the resource name and owned amount at their defaults. Price,
                // stage name and minutes are still filled in for every case.
                switch ((long)data["price_object_type"])
                {
                    case 1L:
                    {
                        if ((long)data["price_object_id"] != 1300L)
                        {
                            // This break leaves only the switch, not the outer loop, so the lines
                            // after the switch still run.
                            break;  // 違うジェムはスルー
                        }
                        JsonManager.Create("ShopMessage.json", "message");
                        resourceName = JsonManager.GetDictionary("SHOP_MSG_GEM_BUYGEMDIALOG_17")["jp"].ToString();

                        List<object> records = (Network.NetworkTask<Network.Item>.instance.getItems() as List<object>);
                        IDictionary record = Tools.Misc.recordSearch(records, "mst_item_id", 1300L);
                        possessionAmount = (long)record["item_amount"];
                        break;
                    }
                    case 2L:
                    {
                        JsonManager.Create("ShopMessage.json", "message");
                        resourceName = JsonManager.GetDictionary("SHOP_MSG_GEM_NAME")["jp"].ToString();

                        possessionAmount = Network.NetworkTask<Network.User>.instance.getGoldAmount();
                        break;
                    }
                    default:
                        break;
                }

                priceAmount = (long)data["price_object_amount"];
                missionState = (string)data["mission_stage_name"];
                // limit_time is in seconds, the same unit CalcElapseTime returns, and integer
                // division truncates: 1830 seconds becomes 30 minutes.
                limitTimeMinute = (long)data["limit_time"] / 60L;
                break;
            }
        }

        // The message table is loaded again because both price branches switch it to
        // ShopMessage.json, and the lookups below read BattleSelectMessage keys.
        JsonManager.Create("BattleSelectMessage.json", "message");

        // 解放処理の文字表示をセット
        GameObject mBackButtonObj = mRoundReleaseDialog.transform.FindChild("CommonWindow/TiltleBg").gameObject;
        // The title and the message labels both sit under CommonWindow/TiltleBg.
        UILabel dialogTitle = mBackButtonObj.transform.FindChild("HeaderText").GetComponent<UILabel>();
        dialogTitle.text = JsonManager.GetDictionary("BATTLE_SELECT_MSG_STAGE_OPEN")["jp"].ToString();

        // The arguments are passed in the order resource name, price, stage name, minutes. The
        // template's placeholder indexes must follow that order.
        string possessionMessage = string.Format(JsonManager.GetDictionary("BATTLE_SELECT_MSG_STAGE_OPEN_MSG")["jp"].ToString(), resourceName, priceAmount, missionState, limitTimeMinute);
        UILabel releaseMessage = mBackButtonObj.transform.FindChild("Message").GetComponent<UILabel>();
        releaseMessage.text = possessionMessage;

        UILabel openMessage = mRoundReleaseDialog.transform.FindChild("Price/PriceNow").GetComponent<UILabel>();
        openMessage.text = string.Format(JsonManager.GetDictionary("BATTLE_SELECT_MSG_GOLD_POSSESION")["jp"].ToString(), resourceName);
        UILabel mustMessage = mRoundReleaseDialog.transform.FindChild("Price/Price").GetComponent<UILabel>();
        mustMessage.text = string.Format(JsonManager.GetDictionary("BATTLE_SELECT_MSG_GOLD_MUST")["jp"].ToString(), resourceName);

        UILabel possessionVar = mRoundReleaseDialog.transform.FindChild("Price/PriceNowVar").GetComponent<UILabel>();
        possessionVar.text = possessionAmount.ToString();
        UILabel priceVar = mRoundReleaseDialog.transform.FindChild("Price/PriceVar").GetComponent<UILabel>();
        priceVar.text = priceAmount.ToString();
    }

    // 期間限定ステージOKボタン処理
    public void onPressOpenStageOkButton()
    {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        mRoundReleaseDialog.SetActive(false);

        // openMission uses mSelectStageNumber, which still holds the stage picked in
        // onPressOpenStageButton.
        StartCoroutine(openMission());
    }

    private IEnumerator openMission()
    {
        // end is set inside the network callback and polled below, so this coroutine waits for the
        // request to finish.
        bool end = false;
        // ロード開始
        StartCoroutine(System.SingletonMonoBehaviour<NetSequence>.instance.missionOpenStage(mSelectStageNumber, (success) =>
        {
            // Success and failure both end the wait and re-enable buttons through
            // mButtonProvision, so the scene reloads either way.
            if (success)
            {
                end = true;
            }
            else
            {
                end = true;
            }
            mButtonProvision = true;
        }));

        // ロード完了まで待機
        while (!end)
        {
            // Yielding null checks the flag once per frame.
            yield return null;
        }

        // The header currency is refreshed once the request has ended.
        TopMenuHeader.UpdateZeny();
        TopMenuHeader.UpdateGem();

        // ステージ選択画面に遷移
        BattleSelectSceneData.mSubScene = BattleSelectSceneData.SubScene.LimitMissionSelect;
        // The static sub-scene is set before ChangeScene, so its value is in place when
        // BattleSelect loads again.
        mSceneResources.ChangeScene("BattleSelect");
    }

    // 期間限定ステージキャンセルボタン処理
    public void onPressOpenStageCancelButton()
    {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0002");
        mRoundReleaseDialog.SetActive(false);
    }

    /// <summary>
    /// This loop never ends and wakes once per second. It does nothing outside LimitMissionSelect
    /// or while mOpenStageTimeLimit is empty. Otherwise it matches open histories against tracked
    /// stages, finds each stage's plate by name, and either updates the countdown or relocks the
    /// plate.
    /// </summary>
    private IEnumerator UpdateOpenStageTime()
    {
        while (true)
        {
            if (mSubScene != SubScene.LimitMissionSelect)
            {
                yield return new WaitForSeconds(1f);
                continue;
            }

            // The open histories are read again on every tick, so newly added records are picked
            // up.
            IList openStages = Network.NetworkTask<Network.Mission>.instance.getMissionOpenHistories();

            if (mOpenStageTimeLimit.Count <= 0)
            {
                yield return new WaitForSeconds(1f);
                continue;
            }

            foreach (IDictionary open in openStages)
            {
                long elapse = CalcElapseTime(open);

                foreach (Dictionary<string, System.Object> openInfo in mOpenStageTimeLimit)
                {
                    if ((long)openInfo["mst_mission_event_stage_id"] == (long)open["mst_mission_event_stage_id"])
                    {
                        Transform frame = mStageSelectFrame.transform.FindChild("WindowLimited/ScrollView/GridLimited");
                        for (int i = 0; i < frame.transform.childCount; i++)
                        {
                            Transform childTrans = frame.transform.GetChild(i);
                            // Dropping the four-character "NNN_" prefix leaves the id as text,
                            // which is compared with the history's id converted to a string.
                            string strNumber = childTrans.name.Substring(4);
                            if(strNumber == ((long)open["mst_mission_event_stage_id"]).ToString())
                            {
                                // The remaining seconds are split into minutes and a two-digit
                                // seconds part. For example, limit_time 1800 and elapse 1675 leave
                                // 125 seconds, shown as "2" and "05".
                                if (elapse < (long)openInfo["limit_time"])
                                {
                                    if (childTrans.FindChild("Conditions2").gameObject != null)
                                    {
                                        UILabel minute = childTrans.FindChild("Conditions2/MinuteVar").GetComponent<UILabel>();
                                        minute.text = (((long)openInfo["limit_time"] - elapse) / 60L).ToString();
                                        UILabel second = childTrans.FindChild("Conditions2/SecondVar").GetComponent<UILabel>();
                                        second.text = (((long)openInfo["limit_time"] - elapse) % 60L).ToString("00");
                                    }
                                }
                                else
                                {
                                    // Once the time is used up, the plate goes back to the locked
                                    // look: Conditions is shown, the tint is reset to white, and
                                    // the click handler is swapped from round selection to the
                                    // release dialog.
                                    childTrans.FindChild("Conditions2").gameObject.SetActive(false);
                                    childTrans.FindChild("Conditions").gameObject.SetActive(true);

                                    SetMissionPlateColor( childTrans.gameObject , new Color(1.0f,1.0f,1.0f,1.0f));

                                    // 移動可能に
                                    UIButton button = childTrans.GetComponent<UIButton>();
                                    EventDelegate.Remove(button.onClick, this.onPressLimitStageButton);
                                    EventDelegate.Add(button.onClick, this.onPressOpenStageButton);
                                    Dictionary<string, System.Object> obj = new Dictionary<string, object>() {
                                        { "mst_mission_event_stage_id", (long)openInfo["mst_mission_event_stage_id"] },
                                        { "limit_time", (long)openInfo["limit_time"] }};
                                    mOpenStageTimeLimit.Remove(obj);
                                }
                            }
                        }
                    }
                }
            }
            yield return new WaitForSeconds(1f);
        }
    }

    // 期間限定ステージボタン処理
    public void onPressLimitStageButton()
    {
        // Leaving the stage list clears the plates recorded in mNowObjects, and setLimitRounds
        // then fills in the round plates.
        destroyNowObjects();
        mSelectStageNumber = long.Parse(UIButton.current.name.Substring(4));
        BattleSelectSceneData.mSelectStageId = mSelectStageNumber;
        // setLimitRounds reads the stage record through mSelectStageNumber and the rounds through
        // its argument, which hold the same id here.
        setLimitRounds(mSelectStageNumber);
        mSubScene = SubScene.LimitRoundSelect;
        TopMenuHeader.CheckHint();

        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
    }

    /**
     * リミテッドラウンドリスト取得
     * @param mstMissionEventId	期間限定ステージID
     */
    public void setLimitRounds(long mstMissionEventId)
    {
        mRoundSelectEventFrame.SetActive(false);
        mRoundSelectLimitFrame.SetActive(true);
        mStageSelectFrame.SetActive(false);

        JsonManager.Create("BattleSelectMessage.json", "message");
        UILabel headerMsg = GameObject.Find("TopAnchor/TopMenuButtonBg/Header_Label").GetComponent<UILabel>();
        headerMsg.text = JsonManager.GetDictionary("BATTLE_SELECT_MSG_ROUND_SELECT")["jp"].ToString();


        //--------------mst_mission_stagesからデータを取得--//
        // 選択したステージのデータを取り出します
        Transform frame = mRoundSelectLimitFrame.transform.FindChild("WindowRoundLimited/ScrollView/GridRoundPlate");

        // This stage record supplies the mission name shown above the round list.
        Dictionary<string, System.Object> stage = Tools.Misc.recordSearch(Network.NetworkTask<Network.Mission>.instance.getMstMissionEventStages(), "mst_mission_event_stage_id", mSelectStageNumber) as Dictionary<string, System.Object>;

        // selectStageNumberに関連するstageをmissionStagesから抽出
        IList stageData = Tools.Misc.recordSearches(Network.NetworkTask<Network.Mission>.instance.getMissionEventRounds(), "mst_mission_event_stage_id", mstMissionEventId);

        // These are the rounds flagged with mission_condition_open_ex equal to 1. Their count sets
        // the star target below.
        List<System.Object> stagesEx = Tools.Misc.recordSearches(stageData, "mission_condition_open_ex", 1L) as List<System.Object>;
        long[] starCheck = calcStageValuate(stageData);
        bool pushArrowEx = false;
        // pushArrowEx is true when the stage's total stars over all its rounds reach three times
        // the number of flagged rounds. For example, 4 flagged rounds need 12. With no flagged
        // rounds, the target is 0 and the flag is always true.
        if (starCheck[0] >= stagesEx.Count * 3) {
            pushArrowEx = true;
        }

        mRoundSelectLimitFrame.transform.FindChild("MissionNamePlate/MissionName").gameObject.GetComponent<UILabel>().text = (string)stage["mission_stage_name"];
        mRoundSelectLimitFrame.transform.FindChild("TitleBox/TotalVVar").gameObject.GetComponent<UILabel>().text = starCheck[0].ToString();

        // Each round plate is named with only its round id and no prefix, so
        // onPressLimitRoundButton parses the whole name.
        foreach (Dictionary<string, System.Object> data in stageData)
        {
            GameObject prefab = UnityEngine.Object.Instantiate(mLimitRoundPlateResource) as GameObject;
            UIButton prefabButton = prefab.GetComponent<UIButton>();

            // プレハブの名前をmst_mission_event_round_idにする
            prefab.name = ((long)data["mst_mission_event_round_id"]).ToString();
            // 指定したオブジェクトの子要素にする
            prefab.transform.parent = frame.transform;
            // スケールを1に
            prefab.transform.localScale = new Vector3(1, 1, 1);
            // プレハブの位置を初期化
            prefab.transform.localPosition = new Vector3(0, 0, 0);
            //--------------読み込んだデータ値をセット--------//

            GameObject[] children = ViewCommon.getChildren(prefab, false);
            foreach (GameObject obj in children)
            {
                // Every child gets the stage record, the round record and pushArrowEx, so each one
                // can set its own part of the display.
                setEventRoundPlateText(obj, stage, data, pushArrowEx);
            }
            EventDelegate.Add(prefabButton.onClick, this.onPressLimitRoundButton);
            mNowObjects.Add(prefab);
        }

        // scrollview初期化
        frame.GetComponent<UIGrid>().Reposition();
        mRoundSelectLimitFrame.transform.FindChild("WindowRoundLimited/ScrollView").GetComponent<UIScrollView>().ResetPosition();
    }

    // ラウンドプレートボタン処理
    public void onPressLimitRoundButton()
    {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        // Round plate names hold only the round id, so the whole name is parsed.
        mSelectRoundIdNumber = long.Parse(UIButton.current.name);
        //このボタンでフレンド選択
        IList missionList = Tools.Misc.recordSearches(Network.NetworkTask<Network.Mission>.instance.getMissionEventRounds(), "mst_mission_event_stage_id", mSelectStageNumber);
        IDictionary mission = Tools.Misc.recordSearch(missionList, "mst_mission_event_round_id", mSelectRoundIdNumber);
        // An ex round is locked until the stars over the flagged rounds alone reach 80 percent of
        // three per flagged round, rounded down. For example, 4 flagged rounds give floor(9.6) = 9
        // and 5 give 12. A locked round shows the key dialog and returns before friend selection.
        if ((long)mission["mission_is_ex"] == 1L) {

            List<System.Object> stagesEx = Tools.Misc.recordSearches(missionList, "mission_condition_open_ex", 1L) as List<System.Object>;
            long[] starCheck = calcStageValuate(stagesEx);
            long lockLine = (long)Math.Floor(stagesEx.Count * 3 * 0.8);
            long hasStars = starCheck[0];
            if (hasStars < lockLine) {
                GameObject keyLockDialog = mDialogPanel.transform.FindChild("KeyLockDialog").gameObject;
                keyLockDialog.SetActive(true);
                setKeyLockDialog(0, lockLine, hasStars);
                return;
            }
        }
        // Friend selection follows only when the round is not an ex round or its star threshold is
        // met.
        setFriendSelect();

        mSubScene = SubScene.FriendSelect;
        TopMenuHeader.CheckHint();
    }

    // リミテッドラウンドから戻るボタン処理
    public void onPressReturnRoundSelectLimitButton()
    {
        Debug.Log("onPressReturnRoundSelectLimitButton");
        mRoundSelectLimitFrame.SetActive(false);
        // The round plates are destroyed before setLimitStages rebuilds the stage plates.
        destroyNowObjects();

        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        // The sub-scene is set before setLimitStages, which suppresses that method's entry sound.
        mSubScene = SubScene.LimitMissionSelect;
        TopMenuHeader.CheckHint();
        setLimitStages();
    }

    // 限定イベント用GetEventRoundsData
    private IList GetEventRoundsData(long eventType)
    {
        // This first collects the stages whose mission_type equals eventType. It then returns, in
        // round-list order, each round that belongs to any of those stages. The inner break adds a
        // round at most once even if its stage appears twice.
        IList missionEventList = Network.NetworkTask<Network.Mission>.instance.getMissionEventStages();
        IList recordsParameterTmp = new List<System.Object>();
        foreach (IDictionary mission in missionEventList)
        {
            if (mission["mission_type"] != null && (long)mission["mission_type"] == eventType)
            {
                recordsParameterTmp.Add(mission);
            }
        }

        IList missionEventRoundList = Network.NetworkTask<Network.Mission>.instance.getMissionEventRounds();
        IList recordsParameterTmp2 = new List<System.Object>();

        foreach (IDictionary roundData in missionEventRoundList)
        {
            foreach (IDictionary eventData in recordsParameterTmp)
            {
                if ((long)roundData["mst_mission_event_stage_id"] == (long)eventData["mst_mission_event_stage_id"])
                {
                    recordsParameterTmp2.Add(roundData);
                    break;
                }
            }
        }

        return recordsParameterTmp2;
    }

    //******************************//
    //   キャラクター選択ダイアログ処理    //
    //******************************//

    public void onClickCharacterChangeButton()
    {
        mCharacterListDialog.SetActive(true);

        //效果音
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");

        GameObject mGrid = GameObject.Find("DialogPanel/CharacterListDialog/Grid").gameObject;

        //キャラクター一覧を取得してそのリスト分公正を行う
        List<string> characterList = null;
        characterList = ViewCommon.getFighterIconPrefabNames("Ich", false);

        // The board grows by 120 for each extra row of four icons, on top of 300. For example, 9
        // characters give (9-1)/4 = 2, so the height is 540, and 1 to 4 characters give 300. An
        // empty list also gives 300, because integer division truncates -1/4 to 0.
        int dialogHeightNum = (characterList.Count - 1) / 4;
        GameObject dialogSprite = mCharacterListDialog.transform.FindChild("CommonWindow/Board").gameObject;
        UIWidget dialogSpriteUIWidget = dialogSprite.GetComponent<UIWidget>();
        dialogSpriteUIWidget.height = dialogHeightNum * 120 + 300;
        
        foreach (string fileName in characterList)
        {
            // The loaded prefab is instantiated as a template. NGUITools.AddChild then makes the
            // grid's own copy, and the template is destroyed at the end of each pass.
            GameObject prefab = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("CharacterIcon/CharacterIcon")) as GameObject;

            GameObject go = NGUITools.AddChild(mGrid, prefab);
            // repositionNow asks the grid to lay out its children again after the new icon is
            // added.
            mGrid.GetComponent<UIGrid>().repositionNow = true;

            // The icon keeps the prefab file name, which onPressCharacterListDialog passes on to
            // FighterSelect.
            go.name = fileName;
            go.transform.localPosition = mGrid.transform.localPosition;
            go.transform.localRotation = mGrid.transform.localRotation;
            go.transform.localScale = mGrid.transform.localScale;

            // The icon image is assigned by a separate coroutine, so it may appear after the
            // dialog is already shown.
            StartCoroutine(SetSkillAssetPath(go, fileName, "characterIconPath"));

            UIButton button = go.GetComponent<UIButton>();
            EventDelegate.Add(button.onClick, this.onPressCharacterListDialog);

            UnityEngine.Object.Destroy(prefab);
        }
    }

    // キャラクター選択時処理
    public void onPressCharacterListDialog()
    {
        Debug.Log(UIButton.current.name);
        FighterSelect(UIButton.current.name);
    }

    // リーダーファイター変更時処理
    private void FighterSelect(string characterName)
    {
        // mButtonProvision stays false until the leader request calls back, and both branches of
        // the callback set it back to true. Handlers such as ButtonSkillLimitOverDialogClose
        // ignore presses while it is false.
        mButtonProvision = false;

        //効果音
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");

        string fighterName = "";
        // Names have the form "Ich" followed by the fighter file name, so this takes the three
        // characters after that prefix to look up the fighter by fighter_file_name.
        fighterName = characterName.Substring(3, 3);

        List<System.Object> fighters = Network.NetworkTask<Network.Fighter>.instance.getFighters() as List<System.Object>;

        Dictionary<string,System.Object> fighter = Tools.Misc.recordSearch(fighters, "fighter_file_name", fighterName) as Dictionary<string,System.Object>;

        // The dialog closes before the request starts, so its icons are gone while the request
        // runs.
        CharacterListDestroy();

        StartCoroutine(System.SingletonMonoBehaviour<NetSequence>.instance.setLeaderFighter((long)fighter["mst_fighter_id"], (success) => 
        { 
            if (success)
            {
                mButtonProvision = true;
                // On success, the current objects are cleared and the leader icon and skill deck
                // icons are rebuilt. The friend's skill icons are refreshed only when
                // mSelectFriendNo is not -1.
                destroyNowObjects();

                ResetCharacterIcon();
                StartCoroutine(ResetSkillDeckIcon());

                if (BattleSelectSceneData.mSelectFriendNo != -1)
                {
                    //フレンド選択情報が入っていればアイコン更新
                    SetFriendSkillIcon(BattleSelectSceneData.mSelectFriendNo);
                }
            }
            else
            {
                mButtonProvision = true;
            }
	   }));
    }

    //キャラクターチェンジ閉じるボタン
    public void onClickCharacterChangeCloseButton()
    {
        //ダイアログ消す処理
        CharacterListDestroy();

        AudioToolkitRequest.PlaySE("CALLERO_SE_0002");
    }

    //ダイアログ消す処理
    public void CharacterListDestroy()
    {
        // Destroying every icon under the grid stops the next opening of the dialog from stacking
        // duplicates. UnloadUnusedAssets then frees the icon resources that are no longer
        // referenced.
        GameObject[] children = ViewCommon.getChildren(GameObject.Find("DialogPanel/CharacterListDialog/Grid").gameObject, false);
        foreach (GameObject obj in children)
        {
            Destroy(obj);
        }

        mCharacterListDialog.SetActive(false);

        Resources.UnloadUnusedAssets();
    }

    private void ResetCharacterIcon()
    {
        // mUser is reloaded here because the leader fighter id may have just been changed by
        // setLeaderFighter.
        mUser = (Network.NetworkTask<Network.User>.instance.getUser() as Dictionary<string, System.Object>);

        List<System.Object> fighters = Network.NetworkTask<Network.Fighter>.instance.getFighters() as List<System.Object>;
        Dictionary<string,System.Object> fighter = Tools.Misc.recordSearch(fighters, "mst_fighter_id", (long)mUser["mst_leader_fighter_id"]) as Dictionary<string,System.Object>;

        Debug.Log("fighter_file :: " + fighter["fighter_file_name"]);

        GameObject mFighterIconGrid = mStartConfirmFrame.transform.FindChild("CharacterIconPos").gameObject;

        GameObject prefab = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("CharacterIcon/CharacterIcon")) as GameObject;
        prefab.transform.parent = mFighterIconGrid.transform;
        prefab.transform.localScale = new Vector3(1, 1, 1);
        prefab.transform.localPosition = new Vector3(0, 0, 0);

        // The icon path name is built as "Ich" plus the fighter's file name, the same form the
        // dialog icons use.
        StartCoroutine(SetSkillAssetPath(prefab, "Ich" + fighter["fighter_file_name"], "characterIconPath"));

        UIButton button = prefab.GetComponent<UIButton>();
        // Clicking the leader icon opens the character selection dialog again.
        EventDelegate.Add(button.onClick, this.onClickCharacterChangeButton);

        // Adding the icon to mNowObjects lets the next destroyNowObjects call remove it before a
        // new one is built.
        mNowObjects.Add(prefab);
    }

    private void SetSkillLimitOverDialog()
    {
        // The two guards are reset here so the dialog's buttons respond. The close and power-up
        // handlers return early unless mButtonProvision is true and mPushBackButton is false.
        mButtonProvision = true;
        mPushBackButton = false;
        MenuButtonsSceneData.mPushEntryButton = false;
        mSkillLimitOverDialog.SetActive(true);
        AudioToolkitRequest.PlaySE("CALLERO_SE_0003");
        JsonManager.Create("BattleSelectMessage.json", "message");

        //----スキル上限オーバーダイアログ表示------
        //HEADER
        UILabel skillDrawTitle = mSkillLimitOverDialog.transform.FindChild("CommonWindow/TiltleBg/HeaderText").GetComponent<UILabel>();
        skillDrawTitle.text = JsonManager.GetDictionary("BATTLE_SELECT_MSG_SKILL_OVER_TITLE")["jp"].ToString();
        //MESSSAGE
        UILabel skillDrawMessage = mSkillLimitOverDialog.transform.FindChild("Message").GetComponent<UILabel>();
        skillDrawMessage.text = JsonManager.GetDictionary("BATTLE_SELECT_MSG_SKILL_OVER")["jp"].ToString();
        //BUTTON１
        UILabel skillDrawButton01 = mSkillLimitOverDialog.transform.FindChild("Button01/Label").GetComponent<UILabel>();
        skillDrawButton01.text = JsonManager.GetDictionary("BATTLE_SELECT_MSG_SKILL_POWER_UP")["jp"].ToString();
        //BUTTON２
        UILabel skillDrawButton02 = mSkillLimitOverDialog.transform.FindChild("Button02/Label").GetComponent<UILabel>();
        skillDrawButton02.text = JsonManager.GetDictionary("BATTLE_SELECT_MSG_SKILL_LIST")["jp"].ToString();
        //BUTTON３
        UILabel skillDrawButton03 = mSkillLimitOverDialog.transform.FindChild("Button03/Label").GetComponent<UILabel>();
        skillDrawButton03.text = JsonManager.GetDictionary("BATTLE_SELECT_MSG_SKILL_BOX")["jp"].ToString();
        //BUTTON4
        UILabel skillDrawButtonCancel = mSkillLimitOverDialog.transform.FindChild("ButtonCancel/Label").GetComponent<UILabel>();
        skillDrawButtonCancel.text = JsonManager.GetDictionary("BATTLE_SELECT_MSG_CLOSE")["jp"].ToString();
    }

    /// <summary>
    /// スキル上限オーバーダイアログ：閉じるボタン
    /// </summary>
    public void ButtonSkillLimitOverDialogClose()
    {
        // The press is ignored while a request is in progress or a back press is being handled.
        if(mButtonProvision == false || mPushBackButton == true){
            return;
        }
        // ボタン処理🔊
        CommonButtonPush("CALLERO_SE_0001");

        mSkillLimitOverDialog.SetActive(false);

        CommonDialogClose(string.Empty);
    }

    /// <summary>
    /// スキル上限オーバーダイアログ：スキルパワーアップボタン
    /// </summary>
    public void ButtonSkillLimitOverDialogSkillPowerUp()
    {
        if(mButtonProvision == false || mPushBackButton == true){
            return;
        }
        // ボタン処理🔊
        CommonButtonPush("CALLERO_SE_0001");

        // シーン移動先を決定するため、静的変数を先に設定する．
        MenuCharacterSceneData.mSubScene = MenuCharacterSceneData.SubScene.SkillPowerUp;
        // SceneResourcesの取得
        GameObject resources = GameObject.Find("SceneResources");
        if (resources != null) {
            SceneResources SceneResourcesComp = (SceneResources)resources.GetComponent(typeof(SceneResources));
            // シーンの変更
            SceneResourcesComp.ChangeScene("Character");
        }
    }
}
