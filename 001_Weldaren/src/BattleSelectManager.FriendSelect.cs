/*
 * Drives several sub-screens of the battle select scene: a skill info dialog for a deck or helper
 * card, a special item info dialog that toggles on and off, the helper (friend) list built from
 * network data, the step from helper selection to the start confirmation, and the event stage list
 * with its time-based visibility filter. Card, item, mission and config data come from
 * Network.NetworkTask singletons as lists of string-keyed dictionaries, searched with
 * Tools.Misc.recordSearch and recordSearches. Shared fields tie the steps together. setFriendView
 * fills mBattleFriendInfo in plate order, and setSkillInfoDialog later indexes it by
 * mSelectSkillIconNo or mMissionStartingInfo.mFriendNo. onPressSpItemIconButton stores
 * selectSpItem and releaseSpItem, which setSpItemInfoDialog reads. setFriendSelect assigns
 * mGridFriendPlate, which setFriendSelectSub then reads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public partial class BattleSelectManager : MonoBehaviour {

    //--------------------------------------------
    //
    // サブシーンの種類
    //
    //   サブシーンは同時に１つだけ存在する。
    //   サブシーンを遷移するには、先に存在するサブシーンのリソース（画像とか）をメモリ解放して、次のサブシーンをロードし、メインフレームに追加直す。
    //
    //--------------------------------------------
    //--------------------------------------------
    //--------------------------------------------
    // スキル情報ダイアログの表示
    //--------------------------------------------
    public void setSkillInfoDialog( bool Status, int SelectNo ) {

        UnityEngine.Debug.Log (SelectNo + " 番のスキル情報########");


        // Status shows or hides the dialog before any data is read, but there is no early return,
        // so the lookups and labels below run in both cases and hiding still needs a valid card
        // for whichever branch is taken.
        GameObject Dialog = mDialogPanel.transform.FindChild ("SkillInfoDialog").gameObject;
        Dialog.SetActive (Status);

        // Each branch below must set both Card (the owned or helper card record) and mstCard (its
        // master record), because the shared label code after the branches reads both of them.
        Dictionary<string, object> Card = null;
        Dictionary<string, object> mstCard = null;

        List<object> DecksInfo    = Network.NetworkTask<Network.Deck>.instance.getDecks() as List<object>;
        List<object> mstCardInfo  = Network.NetworkTask<Network.Card>.instance.getMstCards() as List<object>;
        List<object> mstSkillInfo = Network.NetworkTask<Network.Card>.instance.getMstCardSkills() as List<object>;
        List<object> mstLskillInfo = Network.NetworkTask<Network.Card>.instance.getMstCardLeaderSkills() as List<object>;

        string skillIconPath;
        // SkillIcon is the one icon object inside the dialog and is reused for every card shown;
        // each branch repaints its material and picks the asset path loaded for it.
        GameObject SkillIcon = mDialogPanel.transform.FindChild("SkillInfoDialog/SkillInfoSet/SkillIcon").gameObject;

        // 助っ人選択後のスキル情報
        if (mSelectFriend) {
            // While a helper is being picked, the card comes from the plate index in
            // mSelectSkillIconNo, not from SelectNo. That index matches setFriendView's order,
            // where plate i became mBattleFriendInfo[i].
            Card    = mBattleFriendInfo[mSelectSkillIconNo].mFriendCard;
            mstCard = Tools.Misc.recordSearch(mstCardInfo, "mst_card_id", (long)Card["mst_card_id"]) as Dictionary<string, object>;


            // カードマテリアルの取得
            SkillPrefabInfo SkillInfo = new SkillPrefabInfo(mBattleFriendInfo[mSelectSkillIconNo].mAssetName, 0L, (long)Card["card_grade"],
                                                            (long)Card["card_level"], (long)Card["card_cost"], (long)Card["card_attack"], (long)Card["card_rarelity"],
                                                            (long)Card["card_attribute_main"], String.Empty, (long)Card["is_twinkle"],
                                                            0L, (string)Card["card_name"], 0L);

            // Helper cards are not in the player's skill box containers, so a SkillPrefabInfo is
            // built from the card record itself, with zero and empty values in its remaining
            // slots.
            ViewCommon.SetCardMaterialParam( SkillInfo, SkillIcon, null, false, 0);

            skillIconPath = mBattleFriendInfo[mSelectSkillIconNo].mAssetName;

        }
        // 助っ人案内中のスキル情報
        else if (SelectNo == 100) {
            // SelectNo 100 takes the helper already chosen for the mission, found by
            // mMissionStartingInfo.mFriendNo. setFriendSelect and onPressNonFriendButtonOk reset
            // that index to 0.
            Card    = mBattleFriendInfo[(int)mMissionStartingInfo.mFriendNo].mFriendCard;
            mstCard = Tools.Misc.recordSearch(mstCardInfo, "mst_card_id", (long)Card["mst_card_id"]) as Dictionary<string, object>;


            // カードマテリアルの取得
            SkillPrefabInfo SkillInfo = new SkillPrefabInfo( mBattleFriendInfo[(int)mMissionStartingInfo.mFriendNo].mAssetName, 0L, (long)Card["card_grade"],
                                                            (long)Card["card_level"], (long)Card["card_cost"], (long)Card["card_attack"], (long)Card["card_rarelity"],
                                                            (long)Card["card_attribute_main"], String.Empty, (long)Card["is_twinkle"],
                                                            0L, (string)Card["card_name"], 0L);

            ViewCommon.SetCardMaterialParam( SkillInfo, SkillIcon, null, false, 0);

            skillIconPath = mBattleFriendInfo[(int)mMissionStartingInfo.mFriendNo].mAssetName;

        }
        // デッキカードのスキル情報
        else {
            List<object> cardsInfo    = Network.NetworkTask<Network.Card>.instance.getCards() as List<object>; // 所持カード情報
            // Deck cards: the deck rows for the current mDeckIndex are narrowed to one slot. Slot
            // ids are one-based while SelectNo is zero-based, so SelectNo 0 looks up slot_id 1.
            List<object> mstCardInfos = Tools.Misc.recordSearches(DecksInfo, "deck_id", (long)mSceneResources.mDeckIndex) as List<object>;
            Dictionary<string, object> mstCardInfo2 = Tools.Misc.recordSearch(mstCardInfos, "slot_id", (long)(SelectNo + 1)) as Dictionary<string, object>;

            // The slot row only gives a card_id. The owned card record supplies level, attack,
            // cost and critical, and the master record supplies the displayed name.
            Card    = Tools.Misc.recordSearch( cardsInfo, "card_id", (long)mstCardInfo2["card_id"]) as Dictionary<string, object>;
            mstCard = Tools.Misc.recordSearch(mstCardInfo, "mst_card_id", (long)Card["mst_card_id"]) as Dictionary<string, object>;

            // カードマテリアルの取得
            ViewCommon.SetCardMaterialParam(mSceneResources.mSkillBoxConteainer[mSceneResources.mDeckIndex - 1][ SelectNo],
                                            SkillIcon, null, false, 0);

            // mSkillBoxConteainer is indexed by mDeckIndex - 1, so deck 1 uses container row 0,
            // and SelectNo picks the slot within that row.
            skillIconPath = mSceneResources.mSkillBoxConteainer[mSceneResources.mDeckIndex - 1][ SelectNo].mPrefabName;
        }
            // The icon asset is loaded by a coroutine, so the image may appear after the labels
            // below, which do not wait for it.
            StartCoroutine(SetSkillAssetPath(SkillIcon, skillIconPath, "skillIconPath"));


        // JsonManager.Create must load the message file before the GetDictionary calls that
        // follow; every text is taken from its "jp" entry.
        JsonManager.Create("BattleSelectMessage.json", "message");
        string Title = JsonManager.GetDictionary("BATTLE_SELECT_MSG_SKILL_INFO_TITLE")["jp"].ToString();
        NGUIMisc.setLabel("SkillInfoDialog/CommonWindow/TiltleBg/HeaderText", Title);
        NGUIMisc.setLabel("SkillInfoDialog/SkillInfoSet/SkillName", (string)mstCard["card_name"]);
        NGUIMisc.setLabel("SkillInfoDialog/SkillInfoSet/LevelVar", (long)Card["card_level"] + " / " + (long)Card["max_card_level"]);
        NGUIMisc.setLabel("SkillInfoDialog/SkillInfoSet/AtkVar", (long)Card["card_attack"]);
        NGUIMisc.setLabel("SkillInfoDialog/SkillInfoSet/SpiritsVar", (long)Card["card_cost"]);
        // card_critical is divided by 100000 and multiplied by 100 for display, so a stored 25000
        // shows as 25%.
        NGUIMisc.setLabel("SkillInfoDialog/SkillInfoSet/CriticalVar", ((long)Card["card_critical"] / 100000.0f * 100.0f) + "%");
        string AbilityText = JsonManager.GetDictionary("BATTLE_SELECT_MSG_SKILL_EFFECT")["jp"].ToString();
        NGUIMisc.setLabel("SkillInfoDialog/SkillInfoSet/SkillAbility", AbilityText);
        GameObject SkillAbility = Dialog.transform.FindChild("SkillInfoSet/SkillAbilityVar").gameObject;
        // The skill and leader skill texts are drawn by ViewCommon from the card's master skill
        // ids, with the card grade passed along.
        ViewCommon.ViewCardSkill(SkillAbility, (long)Card["mst_card_skill_id"], (long)Card["card_grade"]);
        string LSkillText = JsonManager.GetDictionary("BATTLE_SELECT_MSG_LEADER_EFFECT")["jp"].ToString();
        NGUIMisc.setLabel("SkillInfoDialog/SkillInfoSet/LeaderSkillAbility", LSkillText);
        GameObject LeaderSkillAbility = Dialog.transform.FindChild("SkillInfoSet/LeaderSkillAbilityVar").gameObject;
        ViewCommon.ViewLeaderSkill(LeaderSkillAbility, (long)Card["mst_card_leader_skill_id"], (long)Card["card_grade"]);
    }
    //--------------------------------------------
    //--------------------------------------------
    // スペシャルアイテム選択ボタン押下
    //
    // 備考：同じアイテムを２回押したら、アイテム情報を消す
    //--------------------------------------------
    public void onPressSpItemIconButton( GameObject go ) {

        UnityEngine.Debug.Log("onPressSpItemIconButton : ");

        // 開放済みアイテムの場合、情報を消す
        if (mSpItemIconButtonCounter > 0) {
            // Any press while the counter is set clears the selection, whichever icon was pressed.
            // The pressed object is kept in releaseSpItem so setSpItemInfoDialog can hide its
            // icon.
            mSpItemIconButtonCounter = 0;
            mSelectSpItemIconNo      = -1;

            GameObject Dialog = mDialogPanel.transform.FindChild ("SPItemInfoDialog").gameObject;
            Dialog.SetActive(false);   // ダイアログメッセージを消す

            releaseSpItem = go;

            return;
        } else {
            // The counter only toggles between 0 and 1, so presses alternate between selecting and
            // clearing.
            mSpItemIconButtonCounter = 1;
        }

        UnityEngine.Debug.Log("int.Parse(go.name.Substring ( 7 )) : " + int.Parse(go.name.Substring ( 7 )));

        // The item number is parsed from the name after its first seven characters, so every
        // button name needs a seven-character prefix followed by digits; otherwise int.Parse
        // throws, already in the log line above.
        mSelectSpItemIconNo = int.Parse(go.name.Substring ( 7 ));

        // setSpItemInfoDialog reads selectSpItem to find the master item and the icon with the
        // same name.
        selectSpItem = go;
    }
    //--------------------------------------------
    //--------------------------------------------
    // スペシャルアイテム情報表示
    //
    // 備考：アイテム情報を表示したり消したりする
    //--------------------------------------------
    public void setSpItemInfoDialog ( bool status, int selectNo = 0 ) {

        UnityEngine.Debug.Log(selectNo + " 番のスペシャルアイテム情報");


        GameObject Dialog = mDialogPanel.transform.FindChild ("SPItemInfoDialog").gameObject;

        if (releaseSpItem != null) {
            // The icon of the last released item is switched off first, so it does not stay active
            // underneath the next item shown.
            Dialog.transform.FindChild("SPItemInfo/SPItem/SPItemIcon/" + releaseSpItem.name).gameObject.SetActive(false);
        }
        Dialog.SetActive(status);

        // アイテム情報表示に影響がでる場合は
        // 下記で処理をキャンセルする
        if (status == false) {
            // When hiding, only the dialog state and the released icon change, and the item data
            // below is not touched.
            return;
        }

        JsonManager.Create("DialogMessage.json", "message");
        string withoutLabel = JsonManager.GetDictionary("DIALOG_MSG_WITHOUT")["jp"].ToString();

        // スペシャルアイテムアイコン名の取得
        string itemIconName = selectSpItem.name;

        List<object> mstItemInfo    = Network.NetworkTask<Network.Item>.instance.getMstItems() as List<object>;
        // Master items of genres 15 and 16 are merged into one list, so a single name search
        // covers both.
        List<object> itemInfoArray  = Tools.Misc.recordSearches(mstItemInfo, "item_genre", 15L) as List<object>;
        List<object> itemInfoArray2 = Tools.Misc.recordSearches(mstItemInfo, "item_genre", 16L) as List<object>;

        // 合体
        foreach (IDictionary itemInfo2 in itemInfoArray2) {
            itemInfoArray.Add( itemInfo2 );
        }

        // The match compares item_file_name with the button's name. The button, the icon child
        // under SPItemIcon and the master item_file_name must therefore share one name. With no
        // match, itemInfo is null and the next label line throws.
        Dictionary<string, object> itemInfo  = Tools.Misc.recordSearch(itemInfoArray, "item_file_name", itemIconName) as Dictionary<string, object>;


        // アイテム名
        NGUIMisc.setLabel("SPItemInfoDialog/SPItemInfo/SPItem/SPItemName", (string)itemInfo["item_name"]);

        // アイテム説明
        if (itemInfo["item_explanation"] != null) {
            NGUIMisc.setLabel("SPItemInfoDialog/SPItemInfo/SPItem/AbilityVar", (string)itemInfo["item_explanation"]);
        } else {
            // An item with no explanation shows the shared "without" text from DialogMessage.json
            // instead.
            NGUIMisc.setLabel("SPItemInfoDialog/SPItemInfo/SPItem/AbilityVar", withoutLabel);
        }

        // アイコン表示
        GameObject itemIconPrefab = Dialog.transform.FindChild("SPItemInfo/SPItem/SPItemIcon/" + itemIconName).gameObject;
        // The icon is picked by activating the child whose name equals the button name;
        // releaseSpItem turns it off again later.
        itemIconPrefab.SetActive(true);

        // 所持数データ取得
        long itemAmount = 0;
        // The owned amount defaults to 0 when there is no item list or no record for this item.
        // Convert.ToInt64 accepts whichever boxed numeric type the parser produced.
        IList itemArray = Network.NetworkTask<Network.Item>.instance.getItems();
        if (itemArray != null) {
            IDictionary item = Tools.Misc.recordSearch(itemArray, "mst_item_id", (long)itemInfo["mst_item_id"]);
            if (item != null) {
                itemAmount = Convert.ToInt64(item["item_amount"]);
            }
        }

        // 所持数表示
        NGUIMisc.setLabel("SPItemInfoDialog/SPItemInfo/SPItem/ButtonStock/StockVar", itemAmount);
    }
    //--------------------------------------------
    //--------------------------------------------
    // 助っ人情報：URLスキームからSelectSkill画面に来た場合
    //--------------------------------------------
    public IEnumerator setFriendView(GameObject GridFriendPlate) {

        // The list is rebuilt from scratch on each call, so plate index i and mBattleFriendInfo[i]
        // stay aligned for setSkillInfoDialog.
        mBattleFriendInfo = new List<BattleFriendInfo>();


        List<object> battleFriend      = Network.NetworkTask<Network.Mission>.instance.getFriendUsers() as List<object>;
        List<object> battleFriendCards = Network.NetworkTask<Network.Mission>.instance.getFriendCards() as List<object>;
        List<object> mstFitghters      = Network.NetworkTask<Network.Fighter>.instance.getMstFighters() as List<object>;
        List<object> mstCards          = Network.NetworkTask<Network.Card>.instance.getMstCards() as List<object>;
        List<object> mstLeaderSkill    = Network.NetworkTask<Network.Card>.instance.getMstCardLeaderSkills() as List<object>;

        // スクロールビューのVISIBLE枠サイズ
        UIPanel panel = mFriendScrollWindow.transform.FindChild("ScrollView").GetComponent<UIPanel>();

        float pw = panel.baseClipRegion.w;
        // baseClipRegion.w is the clip height. Dividing it by PREFAB_SIZE_Y and adding one gives
        // the plates that fit. For example, a height of 500 with a plate size of 120 gives
        // (int)4.16 + 1 = 5.
        int viewScrollNumPrefab = (int)(pw / PREFAB_SIZE_Y) + 1; // 友達リストに表示するプレハブの件数

        UnityEngine.Debug.Log("viewScrollNumPrefab : " + viewScrollNumPrefab);
        UnityEngine.Debug.Log("battleFriend.Count : " + battleFriend.Count);

        // 表示プレハブよりも件数が多かったら、バーを表示して、バーを TOP に移動
        if (battleFriend.Count >= viewScrollNumPrefab) {
            // With as many friends as that count or more, the bar is reset to the top (value 0)
            // and shown; otherwise it is hidden.
            mFriendScrollWindow.transform.FindChild("ScrollBar").gameObject.GetComponent<UIScrollBar>().value = 0;
            mFriendScrollWindow.transform.FindChild("ScrollBar").gameObject.SetActive(true);
        } else {
            mFriendScrollWindow.transform.FindChild("ScrollBar").gameObject.SetActive(false);
        }

        for (int i = 0; i < battleFriend.Count; i++) {

            Dictionary<string, object> friendInfo = battleFriend[i] as Dictionary<string, object>;

            // Each friend's data is found in a chain: the leader card by leader_card_id, then its
            // master card, then the fighter via mst_equip_fighter_id. A failed search leaves null,
            // and the next index into it throws.
            Dictionary<string, object> friendCard
             = Tools.Misc.recordSearch(battleFriendCards, "card_id", (long)friendInfo["leader_card_id"]) as Dictionary<string, object>;

            Dictionary<string, object> friendMstCard
             = Tools.Misc.recordSearch(mstCards, "mst_card_id", (long)friendCard["mst_card_id"]) as Dictionary<string, object>;

            Dictionary<string, object> fighter
             = Tools.Misc.recordSearch(mstFitghters, "mst_fighter_id", (long)friendMstCard["mst_equip_fighter_id"]) as Dictionary<string, object>;

            Dictionary<string, object> LeaderSkill
             = Tools.Misc.recordSearch(mstLeaderSkill, "mst_card_leader_skill_id",
                                       (long)friendCard["mst_card_leader_skill_id"]) as Dictionary<string, object>;

            GameObject prefab = Instantiate(mMissionFriendPlateResource) as GameObject;
            // Both the plate and its SkillIcon are named with the index i, and each plate is
            // placed under the grid at the origin with unit scale.
            prefab.name = i.ToString();
            prefab.transform.parent = GridFriendPlate.transform;
            prefab.transform.localPosition = new Vector3(0, 0, 0);
            prefab.transform.localScale = new Vector3(1, 1, 1);

            // The plate's click goes to onPressFriendSelectButton. The asset name built next joins
            // "Isk", the fighter file name, "_" and the card file name.
            UIButton button = prefab.GetComponent<UIButton>();
            EventDelegate.Add(button.onClick, onPressFriendSelectButton);

            // スロット登録用パスの取得
            string AssetName = "Isk" + (string)fighter["fighter_file_name"] + "_" + (string)friendCard["card_file_name"];

            // カードマテリアルの取得

            GameObject SkillIcon = prefab.transform.FindChild("SkillIcon").gameObject;

            // 押下判定設定
            SkillIcon.name = i.ToString();

            {
                // onPressSkillIconButton is wired through a UIEventTrigger on the icon, with
                // SkillIcon as its first parameter. This delegate fires on press, and the next one
                // fires on release.
                EventDelegate Delegate = new EventDelegate ();
                {
                    EventDelegate.Parameter Parameter = new EventDelegate.Parameter ();
                    Parameter.obj = SkillIcon;
                    Delegate.Set ( this , "onPressSkillIconButton" );
                    Delegate.parameters.SetValue ( Parameter , 0 );
                }
                SkillIcon.AddComponent < UIEventTrigger >();
                SkillIcon.GetComponent < UIEventTrigger >().onPress.Add ( Delegate );
            }
            {
                EventDelegate Delegate = new EventDelegate ();
                {
                    EventDelegate.Parameter Parameter = new EventDelegate.Parameter ();
                    Parameter.obj = SkillIcon;
                    Delegate.Set ( this , "onPressSkillIconButton" );
                    Delegate.parameters.SetValue ( Parameter , 0 );
                }
                SkillIcon.AddComponent < UIEventTrigger >();
                SkillIcon.GetComponent < UIEventTrigger >().onRelease.Add ( Delegate );
            }

            // ユーザ名
            GameObject UserNamePrefab = prefab.transform.FindChild("UserName").gameObject;
            UILabel    UserNameLabel  = UserNamePrefab.GetComponent<UILabel>();
            UserNameLabel.text        = (string)friendInfo["user_name"];

            // ランク
            JsonManager.Create("DialogMessage.json", "message");
            string withoutLabel = JsonManager.GetDictionary("DIALOG_MSG_WITHOUT")["jp"].ToString();
            string rankLabel    = JsonManager.GetDictionary("DIALOG_MSG_RANK")["jp"].ToString();
            GameObject RankPrefab = prefab.transform.FindChild("Rank").gameObject;
            UILabel    RankLabel  = RankPrefab.GetComponent<UILabel>();
            // Rank shows a fixed caption from DialogMessage.json, and the friend's user_level goes
            // into the separate RankVar label.
            RankLabel.text        = rankLabel;

            // ランク値ラベル
            GameObject RankVarPrefab = prefab.transform.FindChild("RankVar").gameObject;
            UILabel    RankVarLabel  = RankVarPrefab.GetComponent<UILabel>();
            RankVarLabel.text        = ((long)friendInfo["user_level"]).ToString();

            // リーダースキルラベル
            GameObject LeaderSkillPrefab = prefab.transform.FindChild("LeaderSkillAbilityVar").gameObject;
            ViewCommon.ViewLeaderSkill(LeaderSkillPrefab, (long)friendCard["mst_card_leader_skill_id"], (long)friendCard["card_grade"]);

            // カードアタック値ラベル
            UILabel AttackVarLabel  = prefab.transform.FindChild("AttackVar").GetComponent<UILabel>();
            AttackVarLabel.text     = ((long)friendCard["card_attack"]).ToString();


            GameObject NonFriendIconPrefab = prefab.transform.FindChild("NonFriendIcon").gameObject;
            // フレンドでない場合はアイコン表示
            if ((long)friendInfo["is_friend"] == 1L) {
                // is_friend equal to 1 hides NonFriendIcon; any other value shows it.
                NonFriendIconPrefab.SetActive(false);
            } else {
                NonFriendIconPrefab.SetActive(true);
            }

            // Entries are appended in loop order, so the entry just added is mBattleFriendInfo[i],
            // which the material setup below reads.
            mBattleFriendInfo.Add(
                new BattleFriendInfo(
                    (long)friendCard["card_id"] ,       // カードID
                    AssetName,                          // カード画像名
                    (string)friendInfo["user_name"] ,   // ユーザ名
                    ((long)friendInfo["user_level"]).ToString() , // ユーザレベル
                    (long)friendInfo["user_id"] ,       // ユーザID
                    (string)fighter["fighter_file_name"] , // ファイター名
                    friendCard ,                        // カード情報
                    (long)friendInfo["is_friend"]      // フレンド登録されているかどうか
                )
            );

            // カードマテリアルの取得
            SkillPrefabInfo SkillInfo = new SkillPrefabInfo( mBattleFriendInfo[i].mAssetName, 0L, (long)friendCard["card_grade"],
                                                            (long)friendCard["card_level"], (long)friendCard["card_cost"], (long)friendCard["card_attack"], (long)friendCard["card_rarelity"],
                                                            (long)friendCard["card_attribute_main"], String.Empty, (long)friendCard["is_twinkle"],
                                                            0L, (string)friendCard["card_name"], 0L);

            // The icon material is built from the friend's card values the same way
            // setSkillInfoDialog does for helper cards.
            ViewCommon.SetCardMaterialParam( SkillInfo, SkillIcon, null, false, 0);

            // The same AssetName stored in BattleFriendInfo is loaded as the icon's asset.
            StartCoroutine(SetSkillAssetPath(SkillIcon, AssetName, "skillIconPath"));
        }


        // 友達が一人もいない場合

        if (battleFriend.Count <= 0)
        {
            // With no friends the loop ran zero times, so the grid is hidden and the NonFriend
            // message is shown instead.
            GridFriendPlate.SetActive(false);
            mSelectFriendFrame.transform.FindChild("ScrollWindow/ScrollView/NonFriend").gameObject.SetActive(true);
        }
        // The single yield ends the coroutine after one frame. A caller waiting on it, as
        // setFriendSelectSub does, goes on only after all plates exist.
        yield return null;
    }
    //--------------------------------------------
    //--------------------------------------------
    // 助っ人選択画面
    //--------------------------------------------
    public IEnumerator setFriendSelectSub() {

        // mSelectFriend true makes setSkillInfoDialog read helper cards; onPressNonFriendButtonOk
        // sets it back to false.
        mSelectFriend = true;
        gameObject.transform.Find ("FriendSelect").gameObject.SetActive (true);

        StartCoroutine(SetTickerMessage ("BattleFriendSelect"));

        JsonManager.Create("BattleSelectMessage.json", "message");
        UILabel Header_Label = GameObject.Find("TopAnchor/TopMenuButtonBg/Header_Label").GetComponent<UILabel>();
        Header_Label.text = JsonManager.GetDictionary("BATTLE_SELECT_MSG_FRIEND_SELECT")["jp"].ToString();


        IDictionary helperFriendPoint    = Network.NetworkTask<Network.Pagedata>.instance.getMstDbConfigByPriority("friend_point");
               // The friend_point config stores JSON text in config_value. It is decoded, and its
               // mission_friend and mission_other values are shown with a "p" suffix, so 10
               // becomes "10p".
               helperFriendPoint         = Tools.Misc.decodeJson((string)helperFriendPoint["config_value"]) as IDictionary;


        GameObject FriendSelect = gameObject.transform.Find ("FriendSelect").gameObject;

        // フレンド
        UILabel FriendPointVar = FriendSelect.transform.FindChild("FriendPoint/FriendPointVar").GetComponent<UILabel>();
        FriendPointVar.text    = ((long)helperFriendPoint["mission_friend"]).ToString() + "p";

        // 他人
        UILabel NonFriendPointVar = FriendSelect.transform.FindChild("FriendPoint/NonFriendPointVar").GetComponent<UILabel>();
        NonFriendPointVar.text    = ((long)helperFriendPoint["mission_other"]).ToString() + "p";

        // Plates are built only when the grid is empty, so returning here from the start
        // confirmation reuses the current list. setFriendSelect empties the grid first when a
        // fresh list is fetched.
        if (mGridFriendPlate.transform.childCount < 1) {
            // Waiting for setFriendView to finish lets Reposition lay out every new plate before
            // the scroll view goes back to its start.
            yield return StartCoroutine(setFriendView(mGridFriendPlate));

            if (mGridFriendPlate.GetComponent<UIGrid>()
             && mGridFriendPlate.GetComponentInParent<UIScrollView>()) {
                mGridFriendPlate.GetComponent<UIGrid>().Reposition();
                mGridFriendPlate.GetComponentInParent<UIScrollView>().ResetPosition();
            }
        }
        yield break;
    }
    //--------------------------------------------
    //--------------------------------------------
    // 助っ人選択画面
    //--------------------------------------------
    public void setFriendSelect() {

        // スクロールビューのグリッドプレハブ
        mGridFriendPlate = mSelectFriendFrame.transform.FindChild("ScrollWindow/ScrollView/GridFriendPlate").gameObject;

        // 選択フレンドによる初期化
        mMissionStartingInfo.mFriendId = 0L;
        // Both the helper id and the helper index go back to 0 before either path below runs.
        mMissionStartingInfo.mFriendNo = 0L;

        // Coming back from the start confirmation keeps the friend list already loaded. Only the
        // current objects are destroyed before the sub-screen opens again.
        if ( mStartConfirmFrame.activeSelf == true ) {
            destroyNowObjects ();
            mStartConfirmFrame.SetActive(false);
            StartCoroutine(setFriendSelectSub ());
        } else {

            // 助っ人選択プレートの削除
            for ( int i = 0 ; i < mGridFriendPlate.transform.childCount ; ++i ) {
                // Unity defers Destroy to the end of the frame, so childCount does not shrink
                // during the loop and i still walks every plate.
                Transform gridchild = mGridFriendPlate.transform.GetChild ( i );
                Destroy ( gridchild.gameObject );
            }

            // Otherwise a fresh helper list is requested. Only on success is the round select
            // frame for the mission type hidden (2 event, 3 limited, any other value story) and
            // the sub-screen opened.
            StartCoroutine(NetSequence.instance.missionFriend((bool success) => {
                if (success) {

                    destroyNowObjects ();

                    string roundSelect = "RoundSelectStory";

                    if (mMissionType == 2L) {
                        roundSelect = "RoundSelectEvent";
                    } else if (mMissionType == 3L) {
                        roundSelect = "RoundSelectLimited";
                    }


                    gameObject.transform.Find (roundSelect).gameObject.SetActive(false);
                    StartCoroutine(setFriendSelectSub ());


                }
            }, true));
        }
    }
    //--------------------------------------------
    //--------------------------------------------
    // 他人で助っ人選択する押下OKボタン
    //--------------------------------------------
    public void onPressNonFriendButtonOk() {

        AudioToolkitRequest.PlaySE ( "CALLERO_SE_0001" );

        // Leaving helper mode stops setSkillInfoDialog from reading helper cards.
        mSelectFriend = false;
        mSelectFriendFrame.SetActive( false );

        mStartConfirmFrame.SetActive(true);

        // Exactly one mission name plate is shown: type 1 story, 2 event, any other value limited.
        if (mMissionType == 1L) { // ストーリー
            mStartConfirmFrame.transform.FindChild("MissionNamePlateEvent").gameObject.    SetActive(false);
            mStartConfirmFrame.transform.FindChild("MissionNamePlateLimited").gameObject.  SetActive(false);
            mStartConfirmFrame.transform.FindChild("MissionNamePlateStory").gameObject.    SetActive(true);
        } else if (mMissionType == 2L) { // イベント
            mStartConfirmFrame.transform.FindChild("MissionNamePlateStory").gameObject.    SetActive(false);
            mStartConfirmFrame.transform.FindChild("MissionNamePlateLimited").gameObject.  SetActive(false);
            mStartConfirmFrame.transform.FindChild("MissionNamePlateEvent").gameObject.    SetActive(true);
        } else {                         // リミテッド
            mStartConfirmFrame.transform.FindChild("MissionNamePlateStory").gameObject.    SetActive(false);
            mStartConfirmFrame.transform.FindChild("MissionNamePlateEvent").gameObject.    SetActive(false);
            mStartConfirmFrame.transform.FindChild("MissionNamePlateLimited").gameObject.  SetActive(true);
        }

        // 選択フレンドによる初期化
        mMissionStartingInfo.mFriendId = 0L;
        // Choosing a non-friend clears the helper selection, so the mission starts with id 0 and
        // index 0.
        mMissionStartingInfo.mFriendNo = 0L;

        // スクロールビューの変更
        setStartConfirm(0, false);

        // サブシーンの変更
        mSubScene = SubScene.StartConfirm;
        // The sub-scene is switched before the hint check, so CheckHint sees StartConfirm.
        TopMenuHeader.CheckHint();
    }
    /*
     *  前のストーリーがクリアされているかどうか
     *  params: ストーリーのステージ番号
     *  return: クリアしていたらtrue / していなかったらfalse
     */
    private bool storyStagePrevCheck(long missionStageNumber, long missionType) {
        // Stage 1 has no predecessor and counts as open. For 2 or more the previous stage number
        // is looked up, and zero or negative numbers give false.
        if (missionStageNumber == 1L) {
            return true;
        }
        else if (missionStageNumber >= 2L) {
            missionStageNumber--;
            IDictionary prevStoryData = null;
            // Type 2 searches the event stages; every other type, limited included, searches the
            // story stages.
            if (missionType == 2L) { // イベント
                prevStoryData = Tools.Misc.recordSearch(Network.NetworkTask<Network.Mission>.instance.getMissionEventStages(),"mission_stage_number", missionStageNumber);
            } else { // ストーリーもしくはリミテッド
                prevStoryData = Tools.Misc.recordSearch(Network.NetworkTask<Network.Mission>.instance.getMissionStoryStages(),"mission_stage_number", missionStageNumber);
            }

            if (prevStoryData == null) {
                return false;
            } else if (prevStoryData["is_clear"] != null && (long)prevStoryData["is_clear"] == 1L) {
                return true;
            } else {
                return false;
            }
        }
        return false;
    }

    /*
     *  イベントステージ一覧
     */
    public void setEventStages() {
        // The sound plays only when arriving from another sub-scene, so refreshing the event list
        // does not play it again.
        if (mSubScene != SubScene.EventMissionSelect) {
            AudioToolkitRequest.PlaySE ( "CALLERO_SE_0070" );
        }

        mSubScene = SubScene.EventMissionSelect;
        TopMenuHeader.CheckHint();
        if ( mRoundSelectStoryFrame.activeSelf == true ) {
            mRoundSelectStoryFrame.SetActive(false);
        }
        mRoundSelectEventFrame.SetActive(false);
        mRoundSelectLimitFrame.SetActive(false);
        mStageSelectFrame.SetActive(true);

        // Mission type 2 is what storyStagePrevCheck and onPressNonFriendButtonOk treat as an
        // event.
        mMissionType = 2L; // ミッションの種類をイベントにする

        JsonManager.Create("BattleSelectMessage.json", "message");
        UILabel Header_Label        = GameObject.Find("TopAnchor/TopMenuButtonBg/Header_Label").GetComponent<UILabel>();
        Header_Label.text           = JsonManager.GetDictionary("BATTLE_SELECT_MSG_MISSION_SELECT")["jp"].ToString();


        Transform Grid = mStageSelectFrame.transform.FindChild ("WindowEvent/ScrollView/GridEvent");

        // The first value returned by calcStageValuate for the event rounds is shown as the total.
        long[] values = calcStageValuate(GetEventRoundsData(1L));
        NGUIMisc.setLabel("UI Root/CenterAnchor/MissionSelect/TitleBox/TotalVVar", values[0]);

        // 表示するクエストを取得
        List<object> missionEventStages = Network.NetworkTask<Network.Mission>.instance.getMissionEventStages() as List<object>;
        // A stage is kept only if mission_is_arena is 0, checkVisible accepts it now, and
        // mission_type is present and equal to 1.
        List<object> missionEventStagesArray = Tools.Misc.recordSearches( missionEventStages , "mission_is_arena" , 0L ) as List<object>;
        List<object> missionEventStagesArray2 = new List<object>();
        foreach ( Dictionary<string, object> eventStage in missionEventStagesArray ) {
            if ( checkVisible(eventStage) && eventStage["mission_type"] != null && (long)eventStage["mission_type"] == 1L) {
                missionEventStagesArray2.Add(eventStage);
            }
        }

        // Plates whose stage is no longer in the visible list are removed; the others are kept.
        removeHiddenStagePlates(Grid.transform, missionEventStagesArray2);

        foreach (Dictionary<string, object> eventStage in missionEventStagesArray2) {
            if ( checkVisible(eventStage) ) {
                // Plates are named "priority_id", so the lookup uses the same name to find an
                // existing plate.
                if((Grid.transform.FindChild(getEventStagePlateName(eventStage))) != null) {
                    // A stage that already has a plate is skipped, so existing plates keep their
                    // state and only new stages get a plate.
                    continue;
                }

                GameObject prefab = Instantiate(mEventStagePlateResource) as GameObject;
                UIButton button = prefab.GetComponent<UIButton>();

                // Priority is zero-padded to three digits, and a missing priority becomes 999, so
                // priority 5 with stage id 120 gives "005_120". This must match
                // getEventStagePlateName for reuse and removal to find the plate.
                String priority = (eventStage["priority"] != null) ? ((long)eventStage["priority"]).ToString("000") : "999";
                prefab.name = priority + "_" + (((long)eventStage["mst_mission_event_stage_id"]).ToString());
                prefab.transform.parent = Grid.transform;
                prefab.transform.localScale    = new Vector3(1, 1, 1);
                prefab.transform.localPosition = new Vector3(0, 0, 0);

                UnityEngine.Debug.Log("prefab.transform.childCount : " + prefab.transform.childCount);
                foreach (GameObject tmp in ViewCommon.getChildren(prefab, true)) {
                    // Every child returned by ViewCommon.getChildren is passed to
                    // setEventStagePlateText along with the stage record.
                    setEventStagePlateText(tmp, eventStage);
                }

                EventDelegate.Add(button.onClick, onPressEventStageButton);

                // Plates are tracked in mNowObjects, the same list removeHiddenStagePlates takes
                // them out of when it destroys one.
                mNowObjects.Add(prefab);
            }
        }
        // The scroll view is reset after plates are added or removed, so the grid is laid out
        // again.
        ResetScrollView(mStageSelectFrame.transform.FindChild("WindowEvent/ScrollView").gameObject, "GridEvent");
    }

    private string getEventStagePlateName(Dictionary<string, object> eventStage) {
        // This follows the same naming rule as plate creation in setEventStages. If one changes
        // without the other, existing plates no longer match and are removed and rebuilt on each
        // visit.
        String priority = (eventStage["priority"] != null) ? ((long)eventStage["priority"]).ToString("000") : "999";
        return priority + "_" + (((long)eventStage["mst_mission_event_stage_id"]).ToString());
    }

    // Removes the grid's plates whose stage stands in none of the given lists.
    private void removeHiddenStagePlates(Transform grid, params IList[] stageLists) {
        // The names of all stages across all given lists are collected; params lets callers pass
        // one list or several.
        List<string> visibleNames = new List<string>();
        foreach (IList stages in stageLists) {
            foreach (Dictionary<string, object> eventStage in stages) {
                visibleNames.Add(getEventStagePlateName(eventStage));
            }
        }
        // The loop walks from the last child to the first because setting parent to null removes
        // the child from the grid at once, shifting later indices.
        for (int i = grid.childCount - 1; i >= 0; --i) {
            Transform gridchild = grid.GetChild(i);
            if (!visibleNames.Contains(gridchild.name)) {
                // Detaching lowers childCount right away, before Destroy takes effect at the end
                // of the frame.
                gridchild.parent = null;
                mNowObjects.Remove(gridchild.gameObject);
                Destroy(gridchild.gameObject);
            }
        }
    }

    private bool checkVisible(Dictionary<string, object> eventRound) {
        // Every check compares against Tools.Misc.getPseudoServerTime rather than DateTime.Now.
        DateTime dt = Tools.Misc.getPseudoServerTime();
        bool visible = false;
        // 曜日の判定
        if (eventRound["mission_condition_weeks"] != null) {
            // mission_condition_weeks is a comma list of DayOfWeek numbers with Sunday as 0, so
            // "0,6" shows the stage only on Sunday and Saturday. With no list, every day passes.
            String[] condition_weeks = ((String)eventRound["mission_condition_weeks"]).Split(',');
            int wDayNum = (int)dt.DayOfWeek;
            foreach (String cw in condition_weeks) {
                if (wDayNum.ToString().Equals(cw)) {
                    visible = true;
                }
            }
        } else {
            visible = true;
        }

        // 期間指定
        if (eventRound["start_at"] != null || eventRound["end_at"] != null) {
            // Date bounds can only hide a stage: before start_at or after end_at forces false even
            // if the weekday matched. Each bound is optional.
            if ((eventRound["start_at"] != null && dt < DateTime.Parse((String)eventRound["start_at"]))
             || (eventRound["end_at"] != null && dt > DateTime.Parse((String)eventRound["end_at"]))) {
                visible = false;
            }
        }

        // 時間指定
        if (eventRound["mission_condition_start_time"] != null || eventRound["mission_condition_end_time"] != null) {
            // The daily time window works the same way. When DateTime.Parse gets a string that
            // holds only a time, it uses that time on the current date.
            if ((eventRound["mission_condition_start_time"] != null && dt < DateTime.Parse((String)eventRound["mission_condition_start_time"]))
             || (eventRound["mission_condition_end_time"] != null && dt > DateTime.Parse((String)eventRound["mission_condition_end_time"]))) {
                visible = false;
            }
        }

        // A stage is visible only if it passed the weekday check and no date or time bound
        // excluded it.
        return visible;
    }
}
