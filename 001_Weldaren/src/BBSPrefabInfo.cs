/*
 * Holds one bulletin board post: the sender's ID and name, the post time, the greeting ID, the
 * message text and the skill info.
 */
using System;

/// <summary>
/// 掲示板プレハブ情報
/// </summary>
public class BBSPrefabInfo
{
    public long mUserId;          // 送信者userID(自分のBBSなら、送信されたメッセージの主)
    public string mUserName;      // 送信者ユーザー名(自分のBBSなら、送信されたメッセージの主)
    public DateTime mPostAt;      // 送信時刻
    public long mGreetingId;      // メッセージid
    public String mMessage;       // メッセージ内容
    public SkillPrefabInfo mSkillInfo;    // 技情報

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public BBSPrefabInfo()
    {
    }

    /// <summary>
    /// Copies each argument into its matching field. The parameterless constructor leaves every
    /// field at its default, so the strings and mSkillInfo start as null.
    /// </summary>
    public BBSPrefabInfo(long userId, string userName, DateTime postAt, long greetingId, String message, SkillPrefabInfo skillInfo)
    {
        this.mUserId = userId;
        this.mUserName = userName;
        this.mPostAt = postAt;
        this.mGreetingId = greetingId;
        this.mMessage = message;
        this.mSkillInfo = skillInfo;
    }
}
