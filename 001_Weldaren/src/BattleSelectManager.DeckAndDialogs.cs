/*
 * Runs the dialogs of the battle-selection screen and the deck and skill panel of its
 * start-confirmation view. Dialog methods show or hide named children of mDialogPanel, fill their
 * labels from message tables loaded through JsonManager, and play sound effects. The
 * stamina-purchase flow uses mButtonProvision to refuse repeated presses until the shop callback
 * or a non-buying branch sets it back. Deck paging cycles mSceneResources.mDeckIndex through 1 to
 * 5 and then rebuilds the deck bonus and skill icons. Skill icons are cloned from
 * mSkillIconResouce, bound to handlers by method name, and added to mNowObjects.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Tools;
using Network;

/// <summary>
/// バトル選択中であることを管理するコンポーネント
/// </summary>
public partial class BattleSelectManager : MonoBehaviour
{
    /// <summary>
    /// OK 버튼만 있는 다이얼로그 표시
    /// </summary>
    private void openCommonOkDialog(Dictionary<string, object> error)
    {
        // The error dictionary must hold strings under "title" and "msg"; a missing key or a value
        // of another type makes the lookups or casts below throw.
        GameObject obj = mDialogPanel.transform.Find("CommonOkDialog").gameObject;

        UILabel title = obj.transform.Find("CommonWindow/TiltleBg/HeaderText").GetComponent<UILabel>();
        title.text = (string)error["title"];

        UILabel description = obj.transform.Find("Message").GetComponent<UILabel>();
        description.text = (string)error["msg"];

        UIButton button = obj.transform.Find("ButtonOk").GetComponent<UIButton>();
        // Adds closeCommonOkDialog to the OK button's onClick list on every open, so pressing OK
        // hides this same dialog.
        EventDelegate.Add(button.onClick, closeCommonOkDialog);

        obj.SetActive(true);

        AudioToolkitRequest.PlaySE("CALLERO_SE_0003");
    }

    /// <summary>
    /// OK 버튼이 있는 다이얼로그 닫음
    /// </summary>
    public void closeCommonOkDialog()
    {
        GameObject obj = mDialogPanel.transform.Find("CommonOkDialog").gameObject;

        // A dialog that is already hidden is left as it is, but the sound still plays.
        if (obj.activeSelf)
        {
            obj.SetActive(false);
        }

        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
    }

    /// <summary>
    /// 開始前にBGMを切り替える
    /// </summary>
    /// <param name="this_round">This_round.</param>
    public void setBattleBgm(Dictionary<string, object> this_round)
    {
        // The BGM is chosen from mMissionType; types 2 and 3 play the same track, and any other
        // value leaves the current BGM playing.
        long mSceneTrueNo = mMissionType;

        switch (mSceneTrueNo)
        {
            // For type 1, this_round["mission_is_boss"] must be a boxed long: 1 picks the boss
            // track and any other value picks the normal one.
            case 1:
                //ストーリー戦なら
                //ボス戦
                if ((long)this_round["mission_is_boss"] == 1) AudioToolkitRequest.PlayBGM("MM_009", true);
                //通常戦
                else AudioToolkitRequest.PlayBGM("MM_003", true);
                break;
            case 2:
                //巨大フレンド戦
                AudioToolkitRequest.PlayBGM("MM_007", true);
                break;
            case 3:
                //イベントクエスト
                AudioToolkitRequest.PlayBGM("MM_007", true);
                break;
            default:
                break;
        }
    }

    // スタミナを回復するダイアログ表示
    public void setBuyStaminaDialog()
    {
        // ダイアログ表示
        GameObject obj = mDialogPanel.transform.Find("BuyStaminaDialog").gameObject;
        // Opening the dialog sets mButtonProvision so that onPressBuyStaminaDialogButtonOk will
        // run once, and clears mPushBackButton.
        obj.SetActive(true);
        mButtonProvision = true;
        mPushBackButton = false;

        // ジェムを取得
        long gemNum = NetworkTask<User>.instance.getGoldAmount();

        // テキスト設定
        string round_id = "mst_mission_story_round_id";

        // ストーリーとストーリー以外で判定するラウンドを取得
        switch (mMissionType)
        {
            // Types 2 and 3 look rounds up by the event round id field and all other types by the
            // story field; the OK handler repeats this same switch.
            case 2:
            case 3:
                round_id = "mst_mission_event_round_id";
                break;
            default:
                break;
        }

        // Finds the record in mRounds whose round id field equals mSelectRoundIdNumber; the log at
        // 122 casts its "mission_stamina_cost" to long, so that value must be present and be a
        // long.
        Dictionary<string, object> this_round =
            Misc.recordSearch(mRounds, round_id, mSelectRoundIdNumber) as Dictionary<string, object>;

        // Each Create call loads the table that the GetDictionary lookups after it read from, so
        // the story messages are read before 120 switches to the shop table.
        JsonManager.Create("BattleSelectMessage.json", "message", null);

        string titleMessage = JsonManager.GetDictionary("BATTLE_SELECT_MSG_STAMINA_SHORT_TITLE")["jp"].ToString();
        NGUIMisc.setLabel("BuyStaminaDialog/CommonWindow/TiltleBg/HeaderText", titleMessage);

        string message = JsonManager.GetDictionary("BATTLE_SELECT_MSG_01")["jp"].ToString();
        NGUIMisc.setLabel("BuyStaminaDialog/CommonWindow/TiltleBg/Message", message);

        // The gem count fills the placeholder of the possession message; for example, with 25 gems
        // the formatted text contains 25.
        string messagePrice = string.Format(JsonManager.GetDictionary("BATTLE_SELECT_MSG_GEM_POSSESSION")["jp"].ToString(), gemNum);
        NGUIMisc.setLabel("BuyStaminaDialog/Price/GemNow", messagePrice);

        JsonManager.Create("ShopMessage.json", "message", null);
        string messageJemPrice = JsonManager.GetDictionary("SHOP_MSG_GEM_MUST")["jp"].ToString();
        Debug.Log("skjdghakjghaskjhgksjdh:::::::" + (long)this_round["mission_stamina_cost"]);
        NGUIMisc.setLabel("BuyStaminaDialog/Price/Price", messageJemPrice);
        // The price figure is set to the fixed text "1", not computed from any value.
        NGUIMisc.setLabel("BuyStaminaDialog/Price/PriceVar", "1");
    }

    // スタミナを回復するダイアログ「OK」ボタン
    public void onPressBuyStaminaDialogButtonOk()
    {
        Debug.Log("onPressBuyStaminaDialogButtonOk() ");

        // Blocks repeated presses: once the flag is cleared, this handler returns until 198, 205,
        // 211, the cancel button or setBuyStaminaDialog sets it again.
        if (!mButtonProvision)
        {
            return;
        }
        mButtonProvision = false;

        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");

        GameObject obj = mDialogPanel.transform.Find("BuyStaminaDialog").gameObject;
        // The purchase dialog is hidden before any branch is taken, so every outcome below starts
        // with it closed.
        obj.SetActive(false);

        // ジェムを取得
        long gemNum = NetworkTask<User>.instance.getGoldAmount();
        // ジェムを所持している場合
        if (gemNum > 0)
        {
            // スタミナが最大値未満
            if (NetworkTask<User>.instance.getUserStamina() < NetworkTask<User>.instance.getMaxUserStamina())
            {
                // マスタショップ情報取得
                IList msts = NetworkTask<Shop>.instance.getMstShopItems();
                // Takes the master shop record whose mst_shop_id is 4, and passes its
                // mst_shop_item_id together with shop id 4 to shopBuy.
                Dictionary<string, object> mstShop =
                    Misc.recordSearch(msts, "mst_shop_id", 4L) as Dictionary<string, object>;

                // The flag stays cleared while the purchase request runs and is restored only
                // inside this callback, so a second OK press cannot start another purchase.
                StartCoroutine(NetSequence.instance.shopBuy(4L, (long)mstShop["mst_shop_item_id"], (bool success) =>
                {

                    if (success)
                    {
                        // ミッション開始
                        // ストーリーとストーリー以外で判定するラウンドを取得
                        string round_id = "mst_mission_story_round_id";

                        switch (mMissionType)
                        {
                            case 2:
                            case 3:
                                round_id = "mst_mission_event_round_id";
                                break;
                            default:
                                break;
                        }

                        // The round is looked up again inside the callback, so it uses
                        // mMissionType and mSelectRoundIdNumber as they are when the purchase
                        // finishes.
                        Dictionary<string, object> selectedRound =
                        Misc.recordSearch(mRounds, round_id, mSelectRoundIdNumber) as Dictionary<string, object>;

                        // 購入後スタミナが必要スタミナを満たしている場合
                        if (NetworkTask<User>.instance.getMaxUserStamina() >= GetStaminaCost(selectedRound))
                        {
                            // Runs when getMaxUserStamina() is at least the round's stamina cost.
                            // For example, a maximum of 50 and a cost of 30 switches the BGM and
                            // then starts the mission, while a cost of 60 opens the error dialog.
                            setBattleBgm(selectedRound);
                            startMission(selectedRound);
                        }
                        else
                        {
                            JsonManager.Create("BattleSelectMessage.json", "message", null);
                            string titleMessage = JsonManager.GetDictionary("BATTLE_SELECT_MSG_ERROR")["jp"].ToString();
                            string message = JsonManager.GetDictionary("BATTLE_SELECT_MSG_STAMINA_SHORT")["jp"].ToString();
                            // Builds the "title" and "msg" keys that openCommonOkDialog reads.
                            Dictionary<string, object> wkErrorDic = new Dictionary<string, object>()
        					{
                                {"title", titleMessage},
                                {"msg", message}
                            };
                            openCommonOkDialog(wkErrorDic);
                        }
                    }

                    // Reached on both a successful and a failed purchase, so the button works
                    // again in either case.
                    mButtonProvision = true;
                    return;
                }, true));
            }
            // スタミナが最大値以上な場合は購入できない
            else
            {
                // Stamina is already at or above its maximum, so nothing is bought and only the
                // flag is restored.
                mButtonProvision = true;
            }
        }
        // ジェム不足なダイアログを開く
        else
        {
            // With zero or fewer gems, the gem-shortage dialog opens in place of a purchase.
            mButtonProvision = true;
            obj = mDialogPanel.transform.Find("LackGemDialog").gameObject;
            obj.SetActive(true);
        }
    }

    // スタミナを回復するダイアログ「キャンセル」ボタン
    public void onPressBuyStaminaDialogButtonCancel()
    {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0002");

        Debug.Log("onPressBuyStaminaDialogButtonCancel() ");

        GameObject obj = mDialogPanel.transform.Find("BuyStaminaDialog").gameObject;
        obj.SetActive(false);

        // Resets both flags to the same state setBuyStaminaDialog sets, so the dialog can be
        // opened and used again.
        mButtonProvision = true;
        mPushBackButton = false;
    }

    // 鍵不足ダイアログ
    public void setKeyLockDialog(int SelectNo, long needVCount, long nowVCount)
    {
        // SelectNo is used only in this log line.
        Debug.Log("LockNo: " + SelectNo);

        JsonManager.Create("BattleSelectMessage.json", "message", null);

        string label = JsonManager.GetDictionary("BATTLE_SELECT_MSG_KEY_TITLE")["jp"].ToString();
        NGUIMisc.setLabel("KeyLockDialog/CommonWindow/TiltleBg/HeaderText", label);
        NGUIMisc.setLabel("KeyLockDialog/VKey/VVar", needVCount);

        // The message is formatted with the shortfall; for example, needing 5 keys while holding 2
        // inserts 3. The labels also show the needed and held counts.
        string message = string.Format(JsonManager.GetDictionary("BATTLE_SELECT_MSG_02")["jp"].ToString(), (needVCount - nowVCount));
        NGUIMisc.setLabel("KeyLockDialog/CommonWindow/TiltleBg/Message", message);
        NGUIMisc.setLabel("KeyLockDialog/CommonWindow/TiltleBg/TotalVVar", nowVCount);
    }

    public void onKeyLockDialogButtonOK()
    {
        Debug.Log("onKeyLockDialogButtonOK");

        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");

        GameObject dialog = mDialogPanel.transform.Find("KeyLockDialog").gameObject;
        // Only hides the dialog; no flag state changes.
        dialog.SetActive(false);
    }

    /// <summary>
    ///デッキ情報をセットしなおす
    /// </summary>
    private void resetDeckBonus()
    {
        // The bonus is computed from mSceneResources, so the callers run setSlotPlayerCard for the
        // new deck before calling this.
        GameObject SkillSerect = mStartConfirmFrame.transform.Find("DeckBonus").gameObject;
        mDeckBonusExercise = ViewCommon.SetDeckBonus(mSceneResources);
        ViewCommon.ViewDeckBonusSkillSetting(mDeckBonusExercise, SkillSerect);
    }

    /// <summary>
    ///スキルボタン戻る
    /// </summary>
    public void onPressSkillSetBackButton()
    {
        // Presses are ignored until mLoadWaitCounter is above LOAD_WAIT_TIME; an equal value is
        // still refused. A page change resets the counter to 0, so the wait starts again.
        if (mLoadWaitCounter <= LOAD_WAIT_TIME)
        {
            return;
        }
        StartCoroutine(SetBackButtonStart());
    }

    /// <summary>
    ///スキルボタン戻る
    /// </summary>
    private IEnumerator SetBackButtonStart()
    {
        //戻る

        if (mSceneResources.mDeckIndex > 1)
        {
            // Steps back with wrap-around: 3 becomes 2, and 1 or anything lower becomes 5.
            mSceneResources.mDeckIndex--;
        }
        else
        {
            mSceneResources.mDeckIndex = 5;
        }

        // The deck slots are switched to the new index first, so the bonus and icons rebuilt next
        // reflect that deck.
        ViewCommon.setSlotPlayerCard(mSceneResources.mDeckIndex, mSceneResources);

        //デッキ差分情報を取得し直す
        resetDeckBonus();

        // ResetSkillDeckIcon has no yield before its end, so StartCoroutine runs it to completion
        // before the counter is reset.
        StartCoroutine(ResetSkillDeckIcon());
        mLoadWaitCounter = 0;

        yield break;
    }

    /// <summary>
    /// スキルボタン次へ
    /// </summary>
    public void onPressSkillSetNextButton()
    {
        if (mLoadWaitCounter <= LOAD_WAIT_TIME)
        {
            return;
        }
        StartCoroutine(SetNextButtonStart());
    }

    /// <summary>
    ///スキルボタン次へ
    /// </summary>
    private IEnumerator SetNextButtonStart()
    {
        //進む
        if (mSceneResources.mDeckIndex < 5)
        {
            // Steps forward with wrap-around: 4 becomes 5, and 5 or anything higher becomes 1.
            mSceneResources.mDeckIndex++;
        }
        else
        {
            mSceneResources.mDeckIndex = 1;
        }

        //使用デッキの設定
        ViewCommon.setSlotPlayerCard(mSceneResources.mDeckIndex, mSceneResources);

        //デッキ差分情報を取得し直す
        resetDeckBonus();

        StartCoroutine(ResetSkillDeckIcon());
        mLoadWaitCounter = 0;

        yield break;
    }

    /// <summary>
    /// スキルアイコンのイベント登録
    /// </summary>
    private IEnumerator SetPressSkillIconButton(GameObject SkillIcon, bool roundInfo = false)
    {
        // EventDelegate.Set resolves the handler by name on this component, so a method with the
        // chosen name must exist on BattleSelectManager.
        string methodName = string.Empty;
        if (!roundInfo)
        {
            methodName = "onPressSkillIconButton";
        }
        else
        {
            methodName = "onPressSkillIconButtonRoundInfo";
        }

        // Adds the trigger only when it is missing, so calling this again on the same icon reuses
        // the existing trigger.
        if (SkillIcon.GetComponent<UIEventTrigger>() == null)
        {
            SkillIcon.AddComponent<UIEventTrigger>();
        }

        // Binds only when the onPress list is empty, so repeated calls do not stack handlers. The
        // icon must already carry a UIButtonScale, or the enable step fails.
        if (SkillIcon.GetComponent<UIEventTrigger>().onPress.Count == 0)
        {
            EventDelegate Delegate = new EventDelegate();
            EventDelegate.Parameter Parameter = new EventDelegate.Parameter();

            Parameter.obj = SkillIcon;
            Delegate.Set(this, methodName);
            // Parameter slot 0 holds the icon, so the handler receives the icon that was touched.
            Delegate.parameters.SetValue(Parameter, 0);
            SkillIcon.GetComponent<UIEventTrigger>().onPress.Add(Delegate);
            SkillIcon.GetComponent<UIButtonScale>().enabled = true;
        }

        // Release is bound to the same method name as press, so that handler runs on both events.
        if (SkillIcon.GetComponent<UIEventTrigger>().onRelease.Count == 0)
        {
            EventDelegate Delegate = new EventDelegate();
            EventDelegate.Parameter Parameter = new EventDelegate.Parameter();

            Parameter.obj = SkillIcon;
            Delegate.Set(this, methodName);
            Delegate.parameters.SetValue(Parameter, 0);
            SkillIcon.GetComponent<UIEventTrigger>().onRelease.Add(Delegate);
        }

        yield break;
    }

    /// <summary>
    /// デッキアイコン再配置
    /// </summary>
    private IEnumerator ResetSkillDeckIcon()
    {
        // 既にスキルアイコンが生成されている場合は削除
        ViewCommon.onDestroySkillSet(this.transform, "StartConfirm/SkillSet/SkillSelect/SkillIconPos0");

        JsonManager.Create("DialogMessage.json", "message", null);
        string withoutLabel = JsonManager.GetDictionary("DIALOG_MSG_WITHOUT")["jp"].ToString();

        JsonManager.Create("BattleSelectMessage.json", "message", null);
        // GameObject.Find searches the whole scene for the header label; if that path is absent,
        // the GetComponent call fails.
        UILabel Header_Label = GameObject.Find("TopAnchor/TopMenuButtonBg/Header_Label").GetComponent<UILabel>();
        Header_Label.text = JsonManager.GetDictionary("BATTLE_SELECT_MSG_START_CHECK")["jp"].ToString();//戦闘開始確認
        // 現在のスキルIndex
        NGUIMisc.setLabel("UI Root/CenterAnchor/StartConfirm/SkillSet/SkillSelect/SkillSet",
            string.Format(JsonManager.GetDictionary("BATTLE_SELECT_MSG_SKILL_SET")["jp"].ToString(), mSceneResources.mDeckIndex));

        // Gets the records of the current deck, takes the one with slot_id 1 as the leader, and
        // looks up its card_id among the owned cards for the leader skill id and grade.
        List<object> userCards = Network.NetworkTask<Network.Deck>.instance.getDecks() as List<object>;
        List<object> leaderDeck = Tools.Misc.recordSearches((IList)userCards, "deck_id", (long)mSceneResources.mDeckIndex) as List<object>;
        Dictionary<string, object> leaderCard =
            Misc.recordSearch((IList)leaderDeck, "slot_id", 1L) as Dictionary<string, object>;
        long leaderCardId = (long)leaderCard["card_id"];
        // 所持カード一覧
        IList cards = Network.NetworkTask<Network.Card>.instance.getCards();

        Dictionary<string, object> card =
            Misc.recordSearch(cards, "card_id", leaderCardId) as Dictionary<string, object>;
        ViewCommon.ViewLeaderSkill(mStartConfirmFrame.transform.Find("SkillSet/SkillSelect/LeaderSkillAbilityVar").gameObject, (long)card["mst_card_leader_skill_id"], (long)card["card_grade"]);

        GameObject SkillSelect = mStartConfirmFrame.transform.Find("SkillSet/SkillSelect").gameObject;

        // Slot position follows list order: i=0 uses SkillIconPos01 and i=2 uses SkillIconPos03.
        // Each attack label is blanked first, so an empty slot shows nothing.
        for (int i = 0; i < leaderDeck.Count; i++)
        {
            Dictionary<string, object> deck_card = leaderDeck[i] as Dictionary<string, object>;
            NGUIMisc.setLabel("UI Root/CenterAnchor/StartConfirm/SkillSet/SkillSelect/SkillIconPos0" + (i + 1) + "/AttackVar", string.Empty);
            
            // A record with a null card_id gets no icon, only the blank label.
            if (deck_card["card_id"] != null)
            {
                string SkillIconPath = "SkillIconPos0" + (i + 1);
                GameObject SkillIconPos = SkillSelect.transform.Find(SkillIconPath).gameObject;
                GameObject SkillIcon = (GameObject)UnityEngine.Object.Instantiate(mSkillIconResouce);
                SkillIcon.transform.parent = SkillIconPos.transform;
                SkillIcon.transform.localPosition = new Vector3(0f, 0f, 0f);
                SkillIcon.transform.localScale = new Vector3(1f, 1f, 1f);
                // Deck icons are named by their slot index ("0", "1", …), unlike the friend icon
                // named "100".
                SkillIcon.name = i.ToString();
                // スキルのイベント設定
                StartCoroutine(SetPressSkillIconButton(SkillIcon));

                // mSkillBoxConteainer is indexed by deck index minus one (deck 1 is row 0) and by
                // slot; material and asset path are set only when that entry exists.
                if (mSceneResources.mSkillBoxConteainer[(int)mSceneResources.mDeckIndex - 1][i] != null)
                {
                    ViewCommon.SetCardMaterialParam(mSceneResources.mSkillBoxConteainer[(int)mSceneResources.mDeckIndex - 1][i], SkillIcon, null, true, 0L);
                    StartCoroutine(SetSkillAssetPath(SkillIcon, mSceneResources.mSkillBoxConteainer[(int)mSceneResources.mDeckIndex - 1][i].mPrefabName, "skillIconPath"));
                }
                JsonManager.Create("DialogMessage.json", "message", null);
                string atkplusLabel = JsonManager.GetDictionary("DIALOG_MSG_SORT_ATKPLUS")["jp"].ToString();
                IDictionary cardData = Tools.Misc.recordSearch(cards, "card_id", (long)deck_card["card_id"]);
                // The first slot shows the plain attack value, and later slots prefix it with the
                // message label and a colon; for example, 1200 in slot 2 becomes label + ":1200".
                if (i == 0)
                {
                    NGUIMisc.setLabel("UI Root/CenterAnchor/StartConfirm/SkillSet/SkillSelect/SkillIconPos0" + (i + 1) + "/AttackVar", (long)cardData["card_attack"]);
                }
                else
                {
                    NGUIMisc.setLabel("UI Root/CenterAnchor/StartConfirm/SkillSet/SkillSelect/SkillIconPos0" + (i + 1) + "/AttackVar", atkplusLabel + ":" + (long)cardData["card_attack"]);
                }

                //生成物リストに格納
                mNowObjects.Add(SkillIcon);
            }
        }
        yield break;
    }

    /// <summary>
    /// フレンドスキルセット
    /// </summary>
    /// <param name="SelectNo">Select no.</param>
    private void SetFriendSkillIcon(int SelectNo)
    {
        GameObject SkillSelect = mStartConfirmFrame.transform.Find("SkillSet/SkillSelect").gameObject;

        List<object> leaderSkills = Network.NetworkTask<Network.Card>.instance.getMstCardLeaderSkills() as List<object>;
        // The card dictionary and friend flag come from mBattleFriendInfo at SelectNo, which must
        // be a valid index.
        Dictionary<string, object> deck_card = mBattleFriendInfo[SelectNo].mFriendCard;
        Dictionary<string, object> leaderSkill = Tools.Misc.recordSearch(leaderSkills, "mst_card_leader_skill_id", (long)deck_card["mst_card_leader_skill_id"]) as Dictionary<string, object>;
        UILabel leaderSkillLabel = SkillSelect.transform.Find("LeaderSkillAbilityFriendVar").gameObject.GetComponent<UILabel>();

        JsonManager.Create("BattleSelectMessage.json", "message", null);
        string withoutFriendLabel = JsonManager.GetDictionary("BATTLE_SELECT_MSG_EMPTY")["jp"].ToString();
        string frinedMessage = JsonManager.GetDictionary("BATTLE_SELECT_MSG_FRIEND_01")["jp"].ToString();
        // A friend (mIsFriend == 1) shows the friend icon and its leader skill; otherwise the icon
        // is hidden and the leader-skill label shows the message text.
        if (mBattleFriendInfo[SelectNo].mIsFriend == 1)
        {
            SkillSelect.transform.Find("FriendIcon").gameObject.SetActive(true);
            ViewCommon.ViewLeaderSkill(SkillSelect.transform.Find("LeaderSkillAbilityFriendVar").gameObject, (long)deck_card["mst_card_leader_skill_id"], (long)deck_card["card_grade"]);
        }
        else
        {
            SkillSelect.transform.Find("FriendIcon").gameObject.SetActive(false);
            leaderSkillLabel.text = frinedMessage;
        }

        GameObject SkillIconPos = SkillSelect.transform.Find("SkillIconPos06").gameObject;
        GameObject SkillIcon = (GameObject)UnityEngine.Object.Instantiate(mSkillIconResouce);
        SkillIcon.transform.parent = SkillIconPos.transform;
        SkillIcon.transform.localPosition = new Vector3(0f, 0f, 0f);
        SkillIcon.transform.localScale = new Vector3(1f, 1f, 1f);
        // The fixed name "100" keeps this icon apart from the deck icons named by slot index.
        SkillIcon.name = "100";
        // Stores the chosen friend's card id into mMissionStartingInfo for the mission start.
        mMissionStartingInfo.mFriendCardId = mBattleFriendInfo[SelectNo].mFriendCardId;

        EventDelegate Click = new EventDelegate();
        EventDelegate.Parameter Parameter = new EventDelegate.Parameter();

        Parameter.obj = SkillIcon;

        Click.Set(this, "onPressSkillIconButton");
        Click.parameters.SetValue(Parameter, 0);
        SkillIcon.AddComponent<UIEventTrigger>();
        // Press and release both call onPressSkillIconButton with the icon as parameter; unlike
        // SetPressSkillIconButton, the round-info handler is never chosen here.
        SkillIcon.GetComponent<UIEventTrigger>().onPress.Add(Click);

        EventDelegate ClickRel = new EventDelegate();
        EventDelegate.Parameter ParameterRel = new EventDelegate.Parameter();

        ParameterRel.obj = SkillIcon;

        ClickRel.Set(this, "onPressSkillIconButton");
        ClickRel.parameters.SetValue(ParameterRel, 0);
        SkillIcon.AddComponent<UIEventTrigger>();
        SkillIcon.GetComponent<UIEventTrigger>().onRelease.Add(ClickRel);

        // Material and asset are set only when card_attribute_main is not null; the card fields
        // are then read from mBattleFriendInfo at mMissionStartingInfo.mFriendNo, not at SelectNo.
        if (deck_card["card_attribute_main"] != null)
        {
            List<object> mstCards = Network.NetworkTask<Card>.instance.getMstCards() as List<object>;
            Dictionary<string, object> card;
            Dictionary<string, object> mstCard;
            card = mBattleFriendInfo[(int)mMissionStartingInfo.mFriendNo].mFriendCard;
            mstCard = Misc.recordSearch(mstCards, "mst_card_id", (long)card["mst_card_id"]) as Dictionary<string, object>;
            // Every card field cast here must be a boxed long, and card_name must be a string, or
            // the cast throws.
            SkillPrefabInfo skillInfo = new SkillPrefabInfo(mBattleFriendInfo[(int)mMissionStartingInfo.mFriendNo].mAssetName, 0, (long)card["card_grade"], (long)card["card_level"], (long)card["card_cost"], (long)card["card_attack"], (long)card["card_rarelity"], (long)card["card_attribute_main"], "", (long)card["is_twinkle"], 0, (string)card["card_name"], 0);
            ViewCommon.SetCardMaterialParam(skillInfo, SkillIcon, null, true, (long)mstCard["mst_equip_fighter_id"]);

            string SkillIconPath = mBattleFriendInfo[SelectNo].mAssetName;
            StartCoroutine(SetSkillAssetPath(SkillIcon, SkillIconPath, "skillIconPath"));
        }

        // The friend slot's attack label is set whether or not an icon material was applied.
        NGUIMisc.setLabel("UI Root/CenterAnchor/StartConfirm/SkillSet/SkillSelect/SkillIconPos06/AttackVar", (long)deck_card["card_attack"]);

        //生成物リストに格納
        mNowObjects.Add(SkillIcon);
    }
}
