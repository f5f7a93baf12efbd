/*
 * Keeps the bulletin board's selected user, page and newest message in static fields, so every
 * instance reads and writes the same values. ReadMessages fetches page 1 for the user stored by
 * SetSelectUserId and waits for that request. It then copies one fetched greeting into
 * mNewMessage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Network;

public class BBSSceneData : SingletonMonoBehaviour<BBSSceneData>
{
    public static long mSelectUserId;    // 表示しているユーザー(選択しているユーザー)
    public static long mCurrentPage;     // 表示しているページ
    public static string mNewMessage;    // 新着メッセージ(最新)

    /// <summary>
    ///  現在の掲示板ユーザーID
    /// </summary>
    public static long mNowBBSUserId { set; get; }

    /// <summary>
    /// 選択しているユーザーのユーザーIDを取得
    /// </summary>
    /// <returns></returns>
    public long GetSelectUserId()
    {
        return mSelectUserId;
    }

    /// <summary>
    /// 表示しているページを取得
    /// </summary>
    /// <returns></returns>
    public long GetCurrentPage()
    {
        return mCurrentPage;
    }

    /// <summary>
    /// 新着メッセージを取得(最新)
    /// </summary>
    /// <returns></returns>
    public string GetNewMessage()
    {
        return mNewMessage;
    }

    /// <summary>
    /// 選択ユーザーID保存
    /// </summary>
    /// <param name="userId"></param>
    public void SetSelectUserId(long userId)
    {
        mSelectUserId = userId;
    }

    /// <summary>
    /// ユーザー選択後に挨拶を取得する
    /// </summary>
    /// <returns></returns>
    public IEnumerator ReadMessages()
    {
        // 選択ユーザーを指定して、1ページ目の挨拶を取得
        yield return StartCoroutine(GetBBS(mSelectUserId, 1L));

        // 新着メッセージを空に
        mNewMessage = String.Empty;
        // 取得した挨拶を取得
        List<object> messages = NetworkTask<Greeting>.instance.getMessages() as List<object>;
        // The as cast gives null when the fetched result is not a List<object>, and then
        // mNewMessage stays empty.
        if(messages != null)
        {
            // Each element is cast to Dictionary<string, object>, and an entry without the
            // greeting_message key throws.
            foreach(Dictionary<string, object> mes in messages)
            {
                // 新着メッセージに値更新
                mNewMessage = Convert.ToString(mes["greeting_message"]);
                // Only the first entry is kept: if three greetings are fetched, mNewMessage holds
                // the first one's text.
                break;
            }
        }
    }

    /// <summary>
    /// 掲示板情報取得
    /// </summary>
    /// <param name="userId"></param>
    /// <param name="page"></param>
    /// <returns></returns>
    private IEnumerator GetBBS(long userId, long page)
    {
        // ReadMessages resumes once this coroutine ends, whether or not the request succeeded.
        yield return StartCoroutine(NetSequence.instance.greetingGet(userId, page
            , (success) =>
            {
                if(!success)
                {
                    return;
                }
            }, true));
    }

}
