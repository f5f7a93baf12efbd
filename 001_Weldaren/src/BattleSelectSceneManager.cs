/*
 * Holds data passed through a battle selection screen. BattleFriendInfo is a plain record filled
 * by its constructor. MissionStartingInfo is a settable property bag of ids for starting a
 * mission. BattleSelectSceneData is a singleton whose static properties keep the current
 * sub-screen, stage, round, friend choice, scroll position and a boss-clear flag. Because these
 * properties are static, they live on the type rather than on any instance.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 戦闘選択画面 フレンド情報クラス
/// </summary>
public class BattleFriendInfo
{
    public long mFriendCardId;
    public string mAssetName;
    public string mUserName;
    public string mRank;
    public long mFriendUserId;
    public string mFriendFighterId;
    /// <summary>
    /// Stored as a long rather than a bool, so callers compare it against numeric values.
    /// </summary>
    public long mIsFriend;
    /// <summary>
    /// Holds a reference to the dictionary the caller passed in, so later changes to that
    /// dictionary are visible through this field.
    /// </summary>
    public Dictionary<string, object> mFriendCard;

    /// <summary>
    /// 戦闘選択画面 フレンド情報クラスのコンストラクタ
    /// </summary>
    /// <param name="skillId"></param>
    /// <param name="AssetName"></param>
    /// <param name="UserName"></param>
    /// <param name="Rank"></param>
    /// <param name="FreindUserId"></param>
    public BattleFriendInfo(long skillId, string AssetName, string UserName, string Rank, long FreindUserId, string FriendFighterId, Dictionary<string, object> FriendCard, long isFriend)
    {
        // The constructor's first argument, named skillId, ends up in mFriendCardId. Its parameter
        // order differs from the field order: isFriend comes last, after FriendCard.
        mFriendCardId = skillId;
        mAssetName = AssetName;
        mUserName = UserName;
        mRank = Rank;
        mFriendUserId = FreindUserId;
        mFriendFighterId = FriendFighterId;
        mFriendCard = FriendCard;
        mIsFriend = isFriend;
    }
}

/// <summary>
/// ミッション出撃処理クラス
/// </summary>
public class MissionStartingInfo
{
    public long mFriendId { get; set; }
    public long mItem1 { get; set; }
    public long mItem2 { get; set; }
    public long mItem3 { get; set; }
    public long thisRound { get; set; }
    public long mFriendNo { get; set; }
    public long mFriendCardId { get; set; }
}

public class BattleSelectSceneData : SingletonMonoBehaviour<BattleSelectSceneData>
{
    /// <summary>
    /// サブシーン
    /// </summary>
    public static BattleSelectSceneData.SubScene mSubScene { get; set; }
    /// <summary>
    /// Static auto-properties, so every reader sees the same stage, round and friend selection
    /// regardless of which instance of the singleton exists.
    /// </summary>
    public static long mSelectStageId { get; set; }
    public static long mSelectRoundId { get; set; }
    public static int mSelectFriendNo { get; set; }
    /// <summary>
    /// Float position of a scroll bar, stored so the round list can be restored to the same place.
    /// </summary>
    public static float mSelectRoundScrollBar { get; set; }
    public static bool mBeforeBossClear { get; set; }

    /// <summary>
    /// Values are explicit ints 0 to 8, so a stored int can be cast back to a sub-screen.
    /// </summary>
    public enum SubScene : int
    {
        StoryMissionSelect = 0,
        EventMissionSelect = 1,
        LimitMissionSelect = 2,
        StoryRoundSelect = 3,
        EventRoundSelect = 4,
        LimitRoundSelect = 5,
        FriendSelect = 6,
        StartConfirm = 7,
        EventRanking = 8
    }
}
