/*
 * Builds reward displays and wires shared dialog buttons for a character menu.
 * setRewardIconAndName reads a reward record and looks up a name and icon file in master lists and
 * message JSON. It then turns on the matching child icon inside the given prefab and writes the
 * explanation label. The return handler clears the reward grid, resets the page and switches
 * panels back. The dialog helpers attach or detach callbacks on shared OK and OK/Cancel buttons,
 * so each Add needs a matching Remove with the same delegate. The enums name icon kinds, sort
 * keys, sub-screens and slide direction.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Linq;
using System.IO;


public partial class MenuCharacterSceneManager : MonoBehaviour
{





    //スキル報酬アイコンと名前セット
    public void setRewardIconAndName(Dictionary<string, object> mstSkillReward, GameObject prefab)
    {
        //報酬種別(1:アイテム,2:ジェム,3:カード,4:キャラクター,6:ユーザーフィールド)
        int objectType = Convert.ToInt32(mstSkillReward["object_type"]);
        //報酬ID
        long objectId = Convert.ToInt64(mstSkillReward["object_id"]);
        //報酬個数
        int objectAmount = Convert.ToInt32(mstSkillReward["object_amount"]);
        //ユーザーフィールド
        int fieldNumber = Convert.ToInt32(mstSkillReward["mst_fighter_id"]);

        // GemIcon is the starting value, so an unhandled objectType (such as 5) leaves this value
        // in place, shows no icon and only sets the message label.
        REWARD_ICON_TYPE rewardIconType = REWARD_ICON_TYPE.GemIcon;
        string filenname = string.Empty;
        string objectName = string.Empty;

        // Starts empty and is filled only in the card case. That is the only case that sets
        // SkillIcon, whose branch below reads card_attribute_main and card_rarelity from it.
        Dictionary<string, object> mstCard = new Dictionary<string, object>();

        switch (objectType)
        {
            //報酬がアイテムの場合
            case 1:
                // If the search result is not a Dictionary, `as` yields null and the indexer on
                // the next line throws.
                Dictionary<string, object> mstItemData = Tools.Misc.recordSearch(mMstItemList, "mst_item_id", objectId) as Dictionary<string, object>;
                objectName = (string)mstItemData["item_name"];

                //ビロウスタジアム無料スタジアム利用券(SP)
                if (objectId >= 2000L &&
                    objectId <= 2005L)
                {
                    // The outer range check already limits the offset to 0 through 5, so one of
                    // these cases always matches.
                    switch (objectId - 2000L)
                    {
                        case 0:
                        case 1:
                        case 2:
                        case 3:
                        case 4:
                        case 5:
                            //2000-2005
                            rewardIconType = REWARD_ICON_TYPE.SpItemIcon;
                            // The file name is built from the offset plus one; for example, 2003
                            // gives 2003 - 2000 + 1 = 4, which produces "SpItem04".
                            filenname = "SpItem0" + (objectId - 2000L + 1);
                            break;
                        default:
                            break;
                    }
                }
                else if (objectId == 1300L)
                {
                    //1300はコイン
                    rewardIconType = REWARD_ICON_TYPE.CoinIcon;
                    filenname = string.Empty;
                }
                else
                {
                    // Any other item id falls back to the logo icon with no file name.
                    rewardIconType = REWARD_ICON_TYPE.LogoIcon;
                    filenname = string.Empty;
                }
                break;
            //報酬がジェムの場合
            case 2:
                //ジェムの場合
                JsonManager.Create("ShopMessage.json", "message", null);
                string rewardName = JsonManager.GetDictionary("SHOP_MSG_GEM_NAME")["jp"].ToString();
                objectName = rewardName;
                rewardIconType = REWARD_ICON_TYPE.GemIcon;
                filenname = string.Empty;
                break;
            //報酬がカードの場合
            case 3:
                JsonManager.Create("ShopMessage.json", "message", null);
                // This text is placed between the card name and objectAmount in the display name
                // built below.
                string countMessage = JsonManager.GetDictionary("SHOP_MSG_GEM_BUYGEMDIALOG_15")["jp"].ToString();

                // The card is looked up by mst_card_id in mMstSkillList.
                mstCard = Tools.Misc.recordSearch(mMstSkillList, "mst_card_id", objectId) as Dictionary<string, object>;
                filenname = ViewCommon.getCardPrefabName(mstCard);
                objectName = (string)mstCard["card_name"] + countMessage + objectAmount;

                // カード種別（1: スキル 2: 特殊防御 3: 特殊浄化 4: アイテム）
                switch ((long)mstCard["card_type"])
                {
                    // The (long) cast unboxes card_type, so the stored value must be a boxed long
                    // or it throws InvalidCastException. Types 2 to 4 share ItemIcon, and other
                    // values keep the GemIcon default.
                    case 1:
                        // スキル
                        rewardIconType = REWARD_ICON_TYPE.SkillIcon;
                        break;
                    case 2:
                        // 特殊防御
                        rewardIconType = REWARD_ICON_TYPE.ItemIcon;
                        break;
                    case 3:
                        // 特殊浄化
                        rewardIconType = REWARD_ICON_TYPE.ItemIcon;
                        break;
                    case 4:
                        // アイテム
                        rewardIconType = REWARD_ICON_TYPE.ItemIcon;
                        break;
                    default:
                        break;
                }
                break;
            //報酬がキャラクターの場合
            case 4:
                Dictionary<string, object> mstFighters = Tools.Misc.recordSearch(mMstFighterList, "mst_fighter_id", objectId) as Dictionary<string, object>;
                // The icon file name is "Ich" followed by the fighter's fighter_file_name.
                string mstFightersAccessName = "Ich" + (string)mstFighters["fighter_file_name"];

                // For example, an amount of 2 shows the fighter name followed by " × 2".
                objectName = (string)mstFighters["fighter_name"] + " × " + objectAmount;
                rewardIconType = REWARD_ICON_TYPE.CharaIcon;
                filenname = mstFightersAccessName;
                break;
            //報酬がユーザーフィールドの場合
            case 6:
                // The fighter comes from fieldNumber (mst_fighter_id), while objectId selects
                // which stat text is used.
                Dictionary<string, object> mstUserFields = Tools.Misc.recordSearch(mMstFighterList, "mst_fighter_id", (long)fieldNumber) as Dictionary<string, object>;
                string mstUserFieldsAccessName = "Ich" + (string)mstUserFields["fighter_file_name"];

                JsonManager.Create("DialogMessage.json", "message", null);
                string sortHp = JsonManager.GetDictionary("DIALOG_MSG_SORT_HP")["jp"].ToString();
                string sortAttack = JsonManager.GetDictionary("DIALOG_MSG_SORT_ATTACK")["jp"].ToString();
                string sortDefense = JsonManager.GetDictionary("DIALOG_MSG_SORT_DEFENSE")["jp"].ToString();
                string sortUp = JsonManager.GetDictionary("DIALOG_MSG_SORT_UP")["jp"].ToString();

                switch (objectId)
                {
                    //ユーザーフィールドがアタックの場合
                    case 1:
                        objectName = sortAttack;
                        break;
                    //ユーザーフィールドがディフェンスの場合
                    case 2:
                        objectName = sortDefense;
                        break;
                    //ユーザーフィールドがヘルスの場合
                    case 3:
                        objectName = sortHp;
                        break;
                    default:
                        break;
                }
                // For example, objectId 2 with amount 5 gives sortDefense + " 5 " + sortUp. An
                // objectId outside 1 to 3 leaves the name empty, so the text starts with a space.
                objectName += " " + objectAmount + " " + sortUp;
                rewardIconType = REWARD_ICON_TYPE.CharaIcon;
                filenname = mstUserFieldsAccessName;
                break;
            default:
                break;
        }

        // Only the Chara, Skill and Item kinds change the prefab here. Coin, Gem, Logo and SpItem
        // leave it untouched apart from the message label below.
        switch (rewardIconType)
        {
            //コイン獲得の場合
            case REWARD_ICON_TYPE.CoinIcon:
                break;
            //ジェム獲得の場合
            case REWARD_ICON_TYPE.GemIcon:
                break;
            //ロゴ取得の場合
            case REWARD_ICON_TYPE.LogoIcon:
                break;
            //キャラクター獲得の場合
            case REWARD_ICON_TYPE.CharaIcon:
                // FindChild looks up a direct child by name. If the prefab lacks "CharacterIcon",
                // the .gameObject access throws.
                GameObject characterIcon = prefab.transform.FindChild("CharacterIcon").gameObject;
                characterIcon.SetActive(true);
                ViewCommonMono.instance.SetSkillAssetPath(characterIcon, filenname, "characterIconPath", mSceneResources);

                break;
            //スキル獲得の場合
            case REWARD_ICON_TYPE.SkillIcon:
                GameObject skillIcon = prefab.transform.FindChild("SkillIcon").gameObject;
                GameObject SkillPic = skillIcon.transform.FindChild("SkillPic").gameObject;
                skillIcon.SetActive(true);
                ViewCommonMono.instance.SetSkillAssetPath(SkillPic, filenname, "skillIconPath", mSceneResources);

                string bgStr = string.Empty;

                // card_attribute_main values 0, 1 and 2 select BgR, BgG and BgB; any other value
                // falls back to BgR.
                switch (System.Convert.ToInt32(mstCard["card_attribute_main"]))
                {
                    case 0:
                        bgStr = "BgR";
                        break;
                    case 1:
                        bgStr = "BgG";
                        break;
                    case 2:
                        bgStr = "BgB";
                        break;
                    default:
                        bgStr = "BgR";
                        break;
                }
                skillIcon.transform.FindChild(bgStr).gameObject.SetActive(true);

                string[] stringMstCards = { "RareD", "RareC", "RareB", "RareA", "RareS" };
                // card_rarelity is 1-based. For example, 3 gives index 2, which is "RareB". Values
                // outside 1 to 5 throw IndexOutOfRangeException.
                skillIcon.transform.FindChild(stringMstCards[System.Convert.ToInt32(mstCard["card_rarelity"]) - 1]).gameObject.SetActive(true);
                break;
            //アイテム獲得の場合
            case REWARD_ICON_TYPE.ItemIcon:
                // Items reuse the SkillIcon child and its SkillPic, but with the "itemIconPath"
                // key and no background or rarity badge.
                GameObject itemIcon = prefab.transform.FindChild("SkillIcon").gameObject;
                GameObject itemSkillPic = itemIcon.transform.FindChild("SkillPic").gameObject;
                itemIcon.SetActive(true);
                ViewCommonMono.instance.SetSkillAssetPath(itemSkillPic, filenname, "itemIconPath", mSceneResources);
                break;
            //Spアイテム取得の場合
            case REWARD_ICON_TYPE.SpItemIcon:
                break;
            default:
                break;
        }

        GameObject Message = prefab.transform.FindChild("Message").gameObject;
        // Runs for every reward type, including those the switches do not handle.
        Message.GetComponent<UILabel>().text = (string)mstSkillReward["reward_explanation"];
    }

    //■スキル報酬受取画面
    //戻るボタン
    public void onClickSkillRewardReturnButton()
    {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        uninitRewardGrid();
        // Resetting to page 1 makes the reward list start from its first page the next time it
        // opens.
        mRewardPage = 1;
        JsonManager.Create("DialogMessage.json", "message", null);
        string headerLabel = JsonManager.GetDictionary("DIALOG_MSG_SKILL_COLLECTION")["jp"].ToString();
        mHeaderLabel.text = headerLabel;

        // Hides the reward-receive panel and shows the collection panel, the reverse of opening
        // rewards.
        mSkillCollectionReceive.SetActive(false);
        mSkillCollection.SetActive(true);
    }

    //報酬一覧初期化
    public void uninitRewardGrid()
    {
        foreach (Transform item in mSkillRewardGrid.transform)
        {
            // Unity defers Object.Destroy until the end of the frame, so removing children during
            // this loop does not break the enumeration. Until then, the children are still counted
            // under the grid.
            GameObject.Destroy(item.gameObject);
        }
    }

    /// <summary>
    /// ダイアログにOKボタンを押したあとの処理を入れる
    /// </summary>
    /// <param name="buttonOkEvent"></param>
    public void OkCommonDialogButtonEventAdd(EventDelegate.Callback buttonOkEvent)
    {
        UIButton BtnOk = mCommonOkDialog.transform.FindChild("ButtonOk").gameObject.GetComponent<UIButton>();
        // Appends to the NGUI onClick list of the shared OK button. Removing the callback later
        // needs the same delegate passed to OkCommonDialogButtonEventRemove.
        EventDelegate.Add(BtnOk.onClick, buttonOkEvent);
    }

    public void OkCommonDialogButtonEventRemove(EventDelegate.Callback buttonOkEvent)
    {
        UIButton BtnOk = mCommonOkDialog.transform.FindChild("ButtonOk").gameObject.GetComponent<UIButton>();
        EventDelegate.Remove(BtnOk.onClick, buttonOkEvent);
    }

    /// <summary>
    /// ダイアログにOK,キャンセルボタンを押したあとの処理を入れる
    /// </summary>
    /// <param name="buttonOkEvent"></param>
    /// <param name="buttonCancelEvent"></param>
    public void CommonOkCancelDialogButtonEventAdd(EventDelegate.Callback buttonOkEvent,EventDelegate.Callback buttonCancelEvent)
    {
        // Both buttons are found by name ("ButtonOk" and "ButtonCancel") under
        // mCommonOkCancelDialog, and each gets its own callback.
        UIButton BtnOk = mCommonOkCancelDialog.transform.FindChild("ButtonOk").gameObject.GetComponent<UIButton>();
        EventDelegate.Add(BtnOk.onClick, buttonOkEvent);
        UIButton BtnCancel = mCommonOkCancelDialog.transform.FindChild("ButtonCancel").gameObject.GetComponent<UIButton>();
        EventDelegate.Add(BtnCancel.onClick, buttonCancelEvent);
    }

    public void CommonOkCancelDialogButtonEventRemove(EventDelegate.Callback buttonOkEvent, EventDelegate.Callback buttonCancelEvent)
    {
        UIButton BtnOk = mCommonOkCancelDialog.transform.FindChild("ButtonOk").gameObject.GetComponent<UIButton>();
        // Must receive the same delegates given to CommonOkCancelDialogButtonEventAdd to detach
        // them.
        EventDelegate.Remove(BtnOk.onClick, buttonOkEvent);
        UIButton BtnCancel = mCommonOkCancelDialog.transform.FindChild("ButtonCancel").gameObject.GetComponent<UIButton>();
        EventDelegate.Remove(BtnCancel.onClick, buttonCancelEvent);
    }

    private delegate void CallBackReturnButton();

    //スキル報酬画像データ
    enum REWARD_ICON_TYPE
    {
        /// <summary>
        /// Chosen in the first switch of setRewardIconAndName and read by the second to decide
        /// which child of the prefab to show.
        /// </summary>
        SkillIcon = 0,
        ItemIcon = 1,
        SpItemIcon = 2,
        GemIcon = 3,
        CoinIcon = 4,
        LogoIcon = 5,
        CharaIcon = 6
    };

    public delegate void Responder(string responder);

    public enum SORT_ORDER : int
    {
        Desc = 0,
        Asc = 1,
        /// <summary>
        /// DESC and ASC are aliases with the same values as Desc and Asc. When names share a value,
        /// Enum.ToString may return either name.
        /// </summary>
        DESC = Desc,
        ASC = Asc,
    }

    public enum SORT_TYPE : int
    {
        CardID = 0,
        Rarelity = 1,
        Attribute = 2,
        Grade = 3,
        Attack = 4,
        Level = 5,
        Spirit = 6,
        CharacterSelect = 7,
        /// <summary>
        /// The upper-case members alias the values above. CharacterSelect has no alias.
        /// </summary>
        ID = CardID,
        RARITY = Rarelity,
        ATTRIBUTE = Attribute,
        GRADE = Grade,
        ATTACK = Attack,
        LEVEL = Level,
        SPIRIT = Spirit,
    }

    public enum SORT_TYPE_POWER_UP : int
    {
        Total = 0,
        Hp = 1,
        Attack = 2,
        Defence = 3,
    }

    /// <summary>
    /// This nested SubScene is distinct from BattleSelectSceneData.SubScene, so code outside either
    /// class must qualify the enclosing type.
    /// </summary>
    public enum SubScene : int
    {
        Home = 0,
        CharacterSelect = 1,
        CharacterEvolution = 2,
        CharacterPowerUp = 3,
        PowerUpItem = 4,
        SkillList = 5,
        SkillSetting = 6,
        SkillPowerUp = 7,
        SkillCollection = 8,
    }

    private enum SlideType : int
    {
        NEXT = 0,
        BACK = 1,
    }
}
