/*
 * Maps game milestones to Google Play achievements and reports them: combo counts, card counts,
 * the leader fighter, stage clears and stage completions. Each Check method picks an enum value
 * that indexes AchievementID and a progress of 100, then calls GooglePlayGamesSetAchievement. When
 * no threshold or case matches, type and progress stay 0 and the setter returns early without
 * reporting. Achievements are reported only while GooglePlayGameServiceManager.mSingIn is true.
 */
using UnityEngine;
using GooglePlayGames;
using System.Collections.Generic;

public class GooglePlayGameServiceManagerCommon : SingletonMonoBehaviour<GooglePlayGameServiceManagerCommon>
{
    /// <summary>
    /// These values are also indexes into AchievementID, so they must stay within 1 to 21 to hit
    /// its entries.
    /// </summary>
    public enum GOOGLE_ACHIEVEMENT_ID
    {
        SPIRIT_15       = 1,
        COMBO_10        = 2,
        SKILL_20        = 3,
        FIGHTER_LV_UP   = 4,
        TUTOREAL_CLEAR  = 5,
        ROUND_CLEAR_RYU = 6,
        ROUND_CLEAR_CHUNLI = 7,
        ROUND_CLEAR_KEN = 8,
        ROUND_CLEAR_SAKURA = 9,
        SKILL_LV_MAX    = 10,
        SKILL_GRADE_MAX = 11,
        COMBO_50        = 12,
        STAGE1_V_COMP = 13,
        STAGE2_CLEAR = 14,
        STAGE3_CLEAR = 15,
        STAGE4_CLEAR = 16,
        STAGE5_CLEAR = 17,

        STAGE2_V_COMP = 18,
        STAGE3_V_COMP = 19,
        STAGE4_V_COMP = 20,
        STAGE5_V_COMP = 21,
    }

    public const int COLLECT_GOOD_SPIRIT = 15;
    public const int COMBO_GOOD_NUM = 10;
    public const int COMBO_MUSTER_NUM = 50;
    public const int SKILL_COLLECTOR = 20;

    /// <summary>
    /// Implicit numbering gives RYU 1, KEN 2, CHUNLI 3 and SAKURA 4. These numbers are compared
    /// against the leader's mst_fighter_id.
    /// </summary>
    enum MST_FIGHTER_ID
    {
        RYU = 1,
        KEN,
        CHUNLI,
        SAKURA,
    }


    /// <summary>
    /// Index 0 is an empty entry that matches the unused value 0, so the enum's 21 values map one
    /// to one onto the other entries. A type above 21 throws IndexOutOfRangeException.
    /// </summary>
    private string[] AchievementID = {
        "",     //null
        "YOUR_ACHIEVEMENT_ID_01",
        "YOUR_ACHIEVEMENT_ID_02",
        "YOUR_ACHIEVEMENT_ID_03",
        "YOUR_ACHIEVEMENT_ID_04",
        "YOUR_ACHIEVEMENT_ID_05",
        "YOUR_ACHIEVEMENT_ID_06",
        "YOUR_ACHIEVEMENT_ID_07",
        "YOUR_ACHIEVEMENT_ID_08",
        "YOUR_ACHIEVEMENT_ID_09",
        "YOUR_ACHIEVEMENT_ID_10",
        "YOUR_ACHIEVEMENT_ID_11",
        "YOUR_ACHIEVEMENT_ID_12",
        "YOUR_ACHIEVEMENT_ID_13",
        "YOUR_ACHIEVEMENT_ID_14",
        "YOUR_ACHIEVEMENT_ID_15",
        "YOUR_ACHIEVEMENT_ID_16",
        "YOUR_ACHIEVEMENT_ID_17",
        "YOUR_ACHIEVEMENT_ID_18",
        "YOUR_ACHIEVEMENT_ID_19",
        "YOUR_ACHIEVEMENT_ID_20",
        "YOUR_ACHIEVEMENT_ID_21",
    };

    public bool GooglePlayGamesSetAchievement(int type, float setPoint)
    {
        // This log runs before the checks, so an out-of-range type throws even when signed out.
        Debug.Log(AchievementID[type]);

        if (!GooglePlayGameServiceManager.mSingIn) return false;

        // A progress of 0 or less is how the Check methods signal that nothing was earned.
        if (setPoint <= 0) return false;

        bool rtn = false;

        // setPoint is passed as the progress value. Every Check method passes either 0, which
        // stops at the line above, or 100.
        Social.ReportProgress(AchievementID[type], setPoint, ((bool success) =>
        {
            if (success)
            {
                Debug.Log("GooglePlayGamesSetAchievement successful");
                rtn = true;
            }
            else
            {
                Debug.Log("GooglePlayGamesSetAchievement failed");
                rtn = false;
            }
        }));

        return rtn;
    }

    public bool GooglePlayGamesAddAchievement(int type, int addPoint)
    {
        Debug.Log("GooglePlayGamesAddAchievement type : " + type + "  add : " + addPoint);
        Debug.Log(AchievementID[type]);

        // Unlike the setter, any addPoint, including 0 or a negative number, is passed on to
        // IncrementAchievement as the step count.
        if (!GooglePlayGameServiceManager.mSingIn) return false;

        bool rtn = false;

        ((PlayGamesPlatform)Social.Active).IncrementAchievement(AchievementID[type], addPoint, ((bool success) =>
        {
            if (success)
            {
                Debug.Log("GooglePlayGamesAddAchievement successful");
                rtn = true;
            }
            else
            {
                Debug.Log("GooglePlayGamesAddAchievement failed");
                rtn = false;
            }

        }));

        return rtn;
    }

    //コンボ数ベースで実績の確認
    public void CheckGoogleAcheivementCombo(int comboCount)
    {
        LogManager.instance.d("CheckGoogleAcheivementFighterClear : Start");

        int type = 0, cnt = 0;
        // The higher threshold is checked first, so each call reports at most one achievement: a
        // count of 60 reports COMBO_50, 25 reports COMBO_10 and 5 reports nothing.
        if (comboCount >= COMBO_MUSTER_NUM)
        {
            type = (int)GOOGLE_ACHIEVEMENT_ID.COMBO_50;
            cnt = 100;
        }
        else if (comboCount >= COMBO_GOOD_NUM)
        {
            type = (int)GOOGLE_ACHIEVEMENT_ID.COMBO_10;
            cnt = 100;
        }

	    GooglePlayGamesSetAchievement(type , cnt);
    }

    public void CheckGoogleAcheivementSkill(int cardCount)
    {
        LogManager.instance.d("CheckGoogleAcheivementSkill : Start");

        int type = 0, cnt = 0;
        // Below 20 cards, type and progress stay 0, so nothing is reported.
        if (cardCount >= SKILL_COLLECTOR)
        {
            type = (int)GOOGLE_ACHIEVEMENT_ID.SKILL_20;
            cnt = 100;
        }

        GooglePlayGamesSetAchievement(type, cnt);
    }

    public void CheckGoogleAcheivementFighterClear(Dictionary<string, object> leaderFighter)
    {
        LogManager.instance.d("CheckGoogleAcheivementFighterClear : Start");

        //現在のリーダーのFighterID
        int leaderFighterID = (int)(long)leaderFighter["mst_fighter_id"];

	    int type = 0, cnt = 0;
	    // For example, fighter ID 2 (KEN) reports ROUND_CLEAR_KEN, index 8. An ID outside 1 to 4
	    // reports nothing.
	    switch(leaderFighterID){
		    case (int)MST_FIGHTER_ID.RYU:
			    type = (int)GOOGLE_ACHIEVEMENT_ID.ROUND_CLEAR_RYU;
			    cnt = 100;
			    break;
		    case (int)MST_FIGHTER_ID.KEN:
			    type = (int)GOOGLE_ACHIEVEMENT_ID.ROUND_CLEAR_KEN;
			    cnt = 100;
			    break;
		    case (int)MST_FIGHTER_ID.CHUNLI:
			    type = (int)GOOGLE_ACHIEVEMENT_ID.ROUND_CLEAR_CHUNLI;
			    cnt = 100;
			    break;
		    case (int)MST_FIGHTER_ID.SAKURA:
			    type = (int)GOOGLE_ACHIEVEMENT_ID.ROUND_CLEAR_SAKURA;
			    cnt = 100;
			    break;
		    default:
			    break;
	    }

	    GooglePlayGamesSetAchievement(type , cnt);

    }

    public void CheckGoogleAcheivementBossClear(int stageId)
    {
        int type = 0, cnt = 0;
        // Stage 1 reports the tutorial-clear achievement and stages 2 to 5 report their own clear
        // achievements. Any other ID reports nothing.
        switch (stageId)
        {
            case 1:
                type = (int)GOOGLE_ACHIEVEMENT_ID.TUTOREAL_CLEAR;
                cnt = 100;
                break;
            case 2:
                type = (int)GOOGLE_ACHIEVEMENT_ID.STAGE2_CLEAR;
                cnt = 100;
                break;
            case 3:
                type = (int)GOOGLE_ACHIEVEMENT_ID.STAGE3_CLEAR;
                cnt = 100;
                break;
            case 4:
                type = (int)GOOGLE_ACHIEVEMENT_ID.STAGE4_CLEAR;
                cnt = 100;
                break;
            case 5:
                type = (int)GOOGLE_ACHIEVEMENT_ID.STAGE5_CLEAR;
                cnt = 100;
                break;

            default:
                break;
        }

        GooglePlayGamesSetAchievement(type, cnt);
    }

    public void CheckGoogleAcheivementVComp(int stageId)
    {
        int type = 0, cnt = 0;
        // For example, stage 3 reports STAGE3_V_COMP, index 19. IDs outside 1 to 5 report nothing.
        switch (stageId)
        {
            case 1:
                type = (int)GOOGLE_ACHIEVEMENT_ID.STAGE1_V_COMP;
                cnt = 100;
                break;
            case 2:
                type = (int)GOOGLE_ACHIEVEMENT_ID.STAGE2_V_COMP;
                cnt = 100;
                break;
            case 3:
                type = (int)GOOGLE_ACHIEVEMENT_ID.STAGE3_V_COMP;
                cnt = 100;
                break;
            case 4:
                type = (int)GOOGLE_ACHIEVEMENT_ID.STAGE4_V_COMP;
                cnt = 100;
                break;
            case 5:
                type = (int)GOOGLE_ACHIEVEMENT_ID.STAGE5_V_COMP;
                cnt = 100;
                break;

            default:
                break;
        }

        GooglePlayGamesSetAchievement(type, cnt);
    }
}
