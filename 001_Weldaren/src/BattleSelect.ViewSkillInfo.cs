/*
 * Shows a skill-information dialog after an icon has been held for a quarter second, all through
 * static state shared by every caller. onPressSkillIconButton works as a toggle: the first call
 * starts timing and records which icon was hit, and the next call resets the state and hides the
 * dialog. CheckPressSkillIcon or CheckPressSkillIconMstCard, called once per frame, adds frame
 * time to the counter and opens the dialog once the threshold is reached; either of them also
 * hides an open dialog when IconButtonMove is set. SetSkillInfoDialog fills the dialog from an
 * owned card and its master card, while SetSkillInfoDialogMstCard fills it from the master card
 * and its grade-1 row in the grade table.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Network;
using Tools;

public static class ViewSkillInfo {

    #region Member variables

    /// <summary>
    /// Seconds an icon must stay pressed before the dialog opens, compared against
    /// mSkillIconButtonCounter.
    /// </summary>
    public const float LONG_PRESS_TIME = 0.25f;

    /// <summary>
    /// Set when a press starts and cleared by the reset branch of onPressSkillIconButton; the
    /// per-frame checks only time a press while it is true.
    /// </summary>
    public static bool mSkillIconButtonPress = false;

    /// <summary>
    /// Accumulated press time in seconds. A value above zero also marks a press in progress, which
    /// is what makes the next onPressSkillIconButton call reset instead of start.
    /// </summary>
    private static float mSkillIconButtonCounter = 0;

    /// <summary>
    /// Index into the list picked by mBase and mMat: always 0 for the base icon, and the name
    /// suffix minus one for the other icons.
    /// </summary>
    private static int mSelectSkillIconNo = 0;

    /// <summary>
    /// When true, SetSkillInfoDialog shows only prefabInfoBase.
    /// </summary>
    private static bool mBase = false;

    /// <summary>
    /// When true, SetSkillInfoDialog shows entries from prefabInfoMat. It is never true at the same
    /// time as mBase.
    /// </summary>
    private static bool mMat = false;

    #endregion


    #region Indirect operations

    /// <summary>
    /// Per-frame check for owned cards. The extra base and material arguments are only read when
    /// the matching flag was set by onPressSkillIconButton.
    /// </summary>
    public static void CheckPressSkillIcon(GameObject skillInfoDialog, SceneResources sceneResources, List<SkillPrefabInfo> prefabInfo, SkillPrefabInfo prefabInfoBase = null, SkillPrefabInfo[] prefabInfoMat = null, bool IconButtonMove = false)
    {
        // スキルアイコンがプレス中なら、
        if (!IconButtonMove && mSkillIconButtonPress && !skillInfoDialog.activeSelf)
        {
            // The threshold is tested before the increment, so the dialog opens on the first frame
            // the stored time is already at least 0.25 s. Opening it makes activeSelf true, so
            // this branch stops running and the counter freezes.
            if (mSkillIconButtonCounter >= LONG_PRESS_TIME)
            {
                Debug.Log("prefabInfo.Count : " + prefabInfo.Count);

                SetSkillInfoDialog(skillInfoDialog, true, sceneResources, mSelectSkillIconNo, prefabInfo, prefabInfoBase, prefabInfoMat);
            }

            // With about 0.016 s per frame and a starting value of one frame, roughly 15 more
            // frames are needed before the check above passes.
            mSkillIconButtonCounter += Time.deltaTime;
        }
        // スキル情報ダイアログ表示中ならば、
        else if (IconButtonMove && skillInfoDialog.activeSelf)
        {

            // Hiding only deactivates the object, so the base and material arrays are not passed.
            SetSkillInfoDialog(skillInfoDialog, false, sceneResources, mSelectSkillIconNo, prefabInfo);
        }
    }

    /// <summary>
    /// Same timing and hiding rules as CheckPressSkillIcon, but it fills the dialog from master
    /// data and ignores the base and material flags.
    /// </summary>
    public static void CheckPressSkillIconMstCard(GameObject skillInfoDialog, SceneResources sceneResources, List<SkillPrefabInfo> prefabInfo, bool IconButtonMove = false)
    {
        // スキルアイコンがプレス中なら、
        if (!IconButtonMove && mSkillIconButtonPress && !skillInfoDialog.activeSelf)
        {
            if (mSkillIconButtonCounter >= LONG_PRESS_TIME)
            {
                Debug.Log("prefabInfo.Count : " + prefabInfo.Count);

                SetSkillInfoDialogMstCard(skillInfoDialog, true, sceneResources, mSelectSkillIconNo, prefabInfo);
            }

            mSkillIconButtonCounter += Time.deltaTime;
        }
        // スキル情報ダイアログ表示中ならば、
        else if (IconButtonMove && skillInfoDialog.activeSelf)
        {
            SetSkillInfoDialogMstCard(skillInfoDialog, false, sceneResources, mSelectSkillIconNo, prefabInfo);
        }
    }

    /// <summary>
    /// The first call records the icon, and the second call (for example on release) clears
    /// everything and hides the dialog whether it had opened or not.
    /// </summary>
    public static void onPressSkillIconButton(GameObject skillInfoDialog, GameObject go, bool isMstCard = false)
    {
        // スキルアイコンが既にプレス中なら、
        if (mSkillIconButtonCounter > 0)
        {
            Debug.Log("onPressSkillIconButton : ");
            // After this reset the index is -1 and the press flag is false, so the per-frame
            // checks do nothing until a new press starts.
            mSkillIconButtonCounter = 0;
            mSelectSkillIconNo = -1;
            mSkillIconButtonPress = false;
            if (!isMstCard) SetSkillInfoDialog(skillInfoDialog, false);
            else SetSkillInfoDialogMstCard(skillInfoDialog, false);
        }
        else
        {
            mSkillIconButtonPress = true;

            // Starting from the frame time rather than zero keeps the counter above zero, which
            // the test at the top relies on to spot a press in progress.
            mSkillIconButtonCounter = Time.deltaTime;

            // Names are tested from most to least specific, because "SkillIconBase" and
            // "SkillIconMat" both contain "SkillIcon" and would otherwise fall into the plain
            // branch.
            if(go.name.Contains("SkillIconBase"))
            {
                mBase = true;
                mMat = false;
                mSelectSkillIconNo = 0;
            }
            else if(go.name.Contains("SkillIconMat"))
            {
                mBase = false;
                mMat = true;
                // The name must start with the prefix and end in digits. For example,
                // "SkillIconMat3" gives "3", so the index is 2. int.Parse throws if the suffix is
                // not a number.
                mSelectSkillIconNo = int.Parse(go.name.Substring("SkillIconMat".Length)) - 1;
            }
            else
            {
                mBase = false;
                mMat = false;
                if (go.name.Contains("SkillIcon"))
                {
                    // For example, "SkillIcon1" gives index 0 in the plain prefabInfo list.
                    mSelectSkillIconNo = int.Parse(go.name.Substring("SkillIcon".Length)) - 1;
                }
                else
                {
                    mSelectSkillIconNo = int.Parse(go.name.Substring(string.Empty.Length)) - 1;
                }
            }
        }
    }

    #endregion


    #region Direct operations

    /// <summary>
    /// Sets the skill info dialog.
    /// </summary>
    /// <param name="Status">If set to <c>true</c> status.</param>
    /// <param name="prefabInfo">Skill Prefab info.</param>
    /// <param name="SelectNo">Select no.</param>
    public static void SetSkillInfoDialog(GameObject skillInfoDialog, bool Status, SceneResources sceneResources = null, int SelectNo = -1, List<SkillPrefabInfo> prefabInfo = null, SkillPrefabInfo prefabInfoBase = null, SkillPrefabInfo[] prefabInfoMat = null)
    {
        Debug.Log("SetSkillInfoDialog : スキル情報ダイアログ +-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-");
        // The object is activated or deactivated first, so a false Status hides the dialog and
        // returns before any other argument is touched. That is why callers may pass only two
        // arguments when hiding.
        skillInfoDialog.SetActive(Status);

        if (!Status) return;
        Debug.Log(SelectNo + " 番のスキル情報");

        // With Status true, prefabInfo must be non-null because its Count is read here even when
        // the base or material list is the one shown.
        Debug.Log("prefabInfo.Count : " + prefabInfo.Count);

        Debug.Log("mBase : " + mBase);
        Debug.Log("mMat : " + mMat);

        List<SkillPrefabInfo> viewPrefabInfo = new List<SkillPrefabInfo>();
        if (mBase) viewPrefabInfo.Add(prefabInfoBase);
        else if (mMat) 
        {
            Debug.Log("prefabInfoMat.Length : " + prefabInfoMat.Length);
            for (int i = 0; i < prefabInfoMat.Length; i++) viewPrefabInfo.Add(prefabInfoMat[i]);
        }
        else viewPrefabInfo = prefabInfo;

        Debug.Log("viewPrefabInfo.Count : " + viewPrefabInfo.Count);

        List<object> cards = NetworkTask<Network.Card>.instance.getCards() as List<object>;
        // The owned card is found by card_id, and its mst_card_id then selects the master record.
        // Convert.ToInt64 accepts whatever numeric type the record holds.
        Dictionary<string, object> card = Tools.Misc.recordSearch(cards, "card_id", viewPrefabInfo[SelectNo].mCardId) as Dictionary<string, object>;

        List<object> mstCards = NetworkTask<Network.Card>.instance.getMstCards() as List<object>;
        Dictionary<string, object> mstCard = Tools.Misc.recordSearch(mstCards, "mst_card_id", System.Convert.ToInt64(card["mst_card_id"])) as Dictionary<string, object>;

        JsonManager.Create("BattleSelectMessage.json", "message");

        string message1 = (JsonManager.GetDictionary("BATTLE_SELECT_MSG_SKILL_INFO_TITLE"))["jp"].ToString();
        NGUIMisc.setLabel("SkillInfoDialog/CommonWindow/TiltleBg/HeaderText", message1);

        NGUIMisc.setLabel("SkillInfoDialog/SkillInfoSet/SkillName", (string)mstCard["card_name"]);
        NGUIMisc.setLabel("SkillInfoDialog/SkillInfoSet/LevelVar", viewPrefabInfo[SelectNo].mLevel + " / " + (long)card["max_card_level"]);
        NGUIMisc.setLabel("SkillInfoDialog/SkillInfoSet/AtkVar", (long)card["card_attack"]);
        NGUIMisc.setLabel("SkillInfoDialog/SkillInfoSet/SpiritsVar", (long)card["card_cost"]);
        // The stored critical value is scaled by 100000 for 100 percent. For example, 5000 becomes
        // 5000 / 100000 × 100 = 5%. Dividing the long by a float gives a fractional result.
        NGUIMisc.setLabel("SkillInfoDialog/SkillInfoSet/CriticalVar", (long)(card["card_critical"]) / 100000.0f * 100.0f + "%");


        JsonManager.Create("BattleSelectMessage.json", "message");
        string message2 = (JsonManager.GetDictionary("BATTLE_SELECT_MSG_SKILL_EFFECT"))["jp"].ToString();
        NGUIMisc.setLabel("SkillInfoDialog/SkillInfoSet/SkillAbility", message2);
        // Skill text depends on both the skill id and the owned card's grade.
        ViewCommon.ViewCardSkill(skillInfoDialog.transform.FindChild("SkillInfoSet/SkillAbilityVar").gameObject, (long)card["mst_card_skill_id"], (long)card["card_grade"]);

        string message3 = (JsonManager.GetDictionary("BATTLE_SELECT_MSG_LEADER_EFFECT"))["jp"].ToString();
        NGUIMisc.setLabel("SkillInfoDialog/SkillInfoSet/LeaderSkillAbility", message3);
        ViewCommon.ViewLeaderSkill(skillInfoDialog.transform.FindChild("SkillInfoSet/LeaderSkillAbilityVar").gameObject, (long)card["mst_card_leader_skill_id"], (long)card["card_grade"]);

        string skillInfoPrefabName = viewPrefabInfo[SelectNo].mPrefabName;

        GameObject SkillIconPic = skillInfoDialog.transform.FindChild("SkillInfoSet/SkillIcon").gameObject;
        GameObject go = SkillIconPic.transform.FindChild("SkillPic").gameObject;
        ViewCommon.SetCardMaterialParam(viewPrefabInfo[SelectNo], SkillIconPic);

        string pathName = string.Empty;
        // Prefab names containing "Ico" load from the item icon path key, and all others from the
        // skill icon path.
        if (skillInfoPrefabName.Contains("Ico")) pathName = "itemIconPath";
        else pathName = "skillIconPath";       
        ViewCommonMono.instance.SetSkillAssetPath(go, skillInfoPrefabName, pathName, sceneResources);
    }

    //カードをMstから取得して、正しいカードだけ表示
    /// <summary>
    /// Sets the skill info dialog.
    /// </summary>
    /// <param name="Status">If set to <c>true</c> status.</param>
    /// <param name="prefabInfo">Skill Prefab info.</param>
    /// <param name="SelectNo">Select no.</param>
    private static void SetSkillInfoDialogMstCard(GameObject skillInfoDialog, bool Status, SceneResources sceneResources = null, int SelectNo = -1, List<SkillPrefabInfo> prefabInfo = null)
    {

        Debug.Log("SetSkillInfoDialogMstCard : スキル情報ダイアログ +-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-");
        skillInfoDialog.SetActive(Status);

        if (!Status) return;
        Debug.Log(SelectNo + " 番のスキル情報");

        Debug.Log("prefabInfo.Count : " + prefabInfo.Count);

        List<SkillPrefabInfo> viewPrefabInfo = new List<SkillPrefabInfo>();
        // The list is used as given, with no base or material variants.
        viewPrefabInfo = prefabInfo;

        Debug.Log("viewPrefabInfo.Count : " + viewPrefabInfo.Count);

        System.Collections.IList mstCards = NetworkTask<Network.Card>.instance.getMstCards();
        // Here mCardId is matched against mst_card_id, so these prefab entries are expected to
        // carry master ids.
        System.Collections.IDictionary mstCard = Tools.Misc.recordSearch(mstCards, "mst_card_id", viewPrefabInfo[SelectNo].mCardId);

        System.Collections.IList mstGrades = NetworkTask<Network.Card>.instance.getMstCardGrades();//グレード表
        long specialCardGrade = 1;//1は特殊なカード、2,3がグレード
        // Keeps only the grade-table rows that share the card's grade id, and the next line picks
        // the row whose card_grade is 1.
        System.Collections.IList mstGrade = Tools.Misc.recordSearches(mstGrades, "mst_card_grade_id", (long)mstCard["mst_card_grade_id"]);//IDが同じ行だけ
        System.Collections.IDictionary mstCardGrade = Tools.Misc.recordSearch(mstGrade, "card_grade", specialCardGrade);//特殊なカード専用の行


        JsonManager.Create("BattleSelectMessage.json", "message");

        string message1 = (JsonManager.GetDictionary("BATTLE_SELECT_MSG_SKILL_INFO_TITLE"))["jp"].ToString();
        NGUIMisc.setLabel("SkillInfoDialog/CommonWindow/TiltleBg/HeaderText", message1);//タイトル

        NGUIMisc.setLabel("SkillInfoDialog/SkillInfoSet/SkillName", (string)mstCard["card_name"]);
        // The maximum level, attack, cost and critical values come from the grade row's gain
        // columns, not from an owned card.
        NGUIMisc.setLabel("SkillInfoDialog/SkillInfoSet/LevelVar", viewPrefabInfo[SelectNo].mLevel + " / " + (long)mstCardGrade["gain_max_card_level"]);
        NGUIMisc.setLabel("SkillInfoDialog/SkillInfoSet/AtkVar", (long)mstCardGrade["gain_card_attack"]);
        NGUIMisc.setLabel("SkillInfoDialog/SkillInfoSet/SpiritsVar", (long)mstCardGrade["gain_card_cost"]);
        // Uses the same scaling as the owned-card dialog: 5000 is shown as 5%.
        NGUIMisc.setLabel("SkillInfoDialog/SkillInfoSet/CriticalVar", (long)(mstCardGrade["gain_card_critical"]) / 100000.0f * 100.0f + "%");

        JsonManager.Create("BattleSelectMessage.json", "message");
        string message2 = (JsonManager.GetDictionary("BATTLE_SELECT_MSG_SKILL_EFFECT"))["jp"].ToString();
        NGUIMisc.setLabel("SkillInfoDialog/SkillInfoSet/SkillAbility", message2);
        // The lottery skill id is shown at grade 1 to match the grade row used above.
        ViewCommon.ViewCardSkill(skillInfoDialog.transform.FindChild("SkillInfoSet/SkillAbilityVar").gameObject, (long)mstCard["mst_card_skill_lottery_id"], specialCardGrade);

        string message3 = (JsonManager.GetDictionary("BATTLE_SELECT_MSG_LEADER_EFFECT"))["jp"].ToString();
        NGUIMisc.setLabel("SkillInfoDialog/SkillInfoSet/LeaderSkillAbility", message3);
        ViewCommon.ViewLeaderSkill(skillInfoDialog.transform.FindChild("SkillInfoSet/LeaderSkillAbilityVar").gameObject, (long)mstCard["mst_card_leader_skill_id"], specialCardGrade);

        string skillInfoPrefabName = viewPrefabInfo[SelectNo].mPrefabName;

        GameObject SkillIconPic = skillInfoDialog.transform.FindChild("SkillInfoSet/SkillIcon").gameObject;
        GameObject go = SkillIconPic.transform.FindChild("SkillPic").gameObject;
        ViewCommon.SetCardMaterialParam(viewPrefabInfo[SelectNo], SkillIconPic);

        string pathName = string.Empty;
        if (skillInfoPrefabName.Contains("Ico")) pathName = "itemIconPath";
        else pathName = "skillIconPath";       
        // The icon source is chosen the same way as in SetSkillInfoDialog: names containing "Ico"
        // use the item icon path.
        ViewCommonMono.instance.SetSkillAssetPath(go, skillInfoPrefabName, pathName, sceneResources);
    }

    #endregion
}
