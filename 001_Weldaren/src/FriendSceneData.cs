/*
 * Holds data only, with no behaviour. UserInfo bundles one user's profile, friend state and
 * equipped card fields. FriendSceneData exposes static fields that keep a sub-screen choice, two
 * page numbers and two flags for as long as the app runs, shared across instances and kept across
 * scene loads.
 */
using UnityEngine;
using System;

public class UserInfo
{
    public long mUserId = 0;
    public string mUserName;
    public long mLevel = 0;
    public DateTime mLoginAt;

    public DateTime mFriendAt;
    public long mFriendStatus = 0;
    public long mEquipFighterId = 0;
    public string mCardFileName;
    public long mCardAttributeMain = 0;
    public long mCardAttributeSub = 0;
    public long mCardGrade = 0;
    public long mCardRarelity = 0;
    public bool mCardIsTwinkle = false;
    public bool mCardIsProtected = false;
    public long mCardLeaderSkillId = 0;

    public UserInfo()
    {

    }

    /// <summary>
    /// Copies each argument into its matching field. The parameterless constructor instead leaves
    /// numbers at 0, flags false, strings null and dates at DateTime.MinValue.
    /// </summary>
    public UserInfo(long userId, string userName, long userLevel, DateTime loginAt, DateTime friendAt, long friendStatus, long equipFighterId,
        string cardFileName, long cardAttributeMain, long cardAttributeSub, long cardGrade, long cardRarelity, bool cardIsTwinkle, bool cardIsProtected,long leaderSkillId)
    {
        mUserId = userId;
        mUserName = userName;
        mLevel = userLevel;
        mLoginAt = loginAt;

        mFriendAt = friendAt;
        mFriendStatus = friendStatus;
        mEquipFighterId = equipFighterId;
        mCardFileName = cardFileName;
        mCardAttributeMain = cardAttributeMain;
        mCardAttributeSub = cardAttributeSub;
        mCardGrade = cardGrade;
        mCardRarelity = cardRarelity;
        
        mCardIsTwinkle = cardIsTwinkle;
        mCardIsProtected = cardIsProtected;

        mCardLeaderSkillId = leaderSkillId;
    }
}

public class FriendSceneData : System.SingletonMonoBehaviour<FriendSceneData>
{

    public enum BeforeSubScene
    {
        Friend,
        Request,
        Pending,
        Search,
    }

    /// <summary>
    /// As an auto-property of enum type it starts as Friend, the first enum value, until something
    /// sets it.
    /// </summary>
    public static BeforeSubScene mBeforeSubScene
    {
        get;
        set;
    }

    public static long mBeforeCurrentPage = 0;
    public static long mBeforeCurrentPageView = 0;

    public static bool mIsReturnUserHome = false;

    /// <summary>
    /// Starts true, while mIsReturnUserHome starts false.
    /// </summary>
    public static bool mIsInitBeforeData = true;

}
