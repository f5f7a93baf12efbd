/*
 * Holds shared static settings for the service connection, with a platform id that defaults to PC,
 * and decodes achievement lists. An achievement list is a URL-safe Base64 bit mask:
 * checkNotActiveAchievement rewrites it to standard Base64, pads it through achievementPadding,
 * and reads the bit at the achievement index.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// 共通処理を行うクラス
/// </summary>

public static class WeldarenCommon
{
	public const int WELDAREN_PLATFORM_ID_PC		    = 1;
	public const int WELDAREN_PLATFORM_ID_ANDROID	= 2;
	public const int WELDAREN_PLATFORM_ID_IOS		= 3;
	
    public static bool pushRegistered = false;
    //ホスト
    public static string weldarenHost = "frontapi.example";
    //コンテンツID
    public static string weldarenContentId = "CONTENT_ID_PLACEHOLDER";
    //コンテンツ会員ID(OpenIDから算出)
    public static string weldarenContentUserId = string.Empty;
    public static string weldarenDeviceId = "xxxxxxxxxxxxxxxxxxxxxxx";
    public static int weldarenPlatformId = WELDAREN_PLATFORM_ID_PC;

    public static bool checkNotActiveAchievement(int achievement, string achievementList)
    {
        // A null list throws here, so along this path only an empty list reaches the fallback in
        // achievementPadding.
        achievementList = achievementList.Replace("-", "+");
        achievementList = achievementList.Replace("_", "/");
        achievementList = achievementPadding(achievementList);
        
        int count = 0;
        byte[] ba = Convert.FromBase64String(achievementList);
        System.Collections.BitArray binary = new System.Collections.BitArray(ba);
        bool isNotActive = false;
        // BitArray starts from the lowest bit of the first byte, so "_w" becomes "/wAA", bytes FF
        // 00 00: indices 0 to 7 are set and 8 to 23 clear.
        foreach (bool b in binary)
        {
            if (b == false) 
            {
                if (achievement == count)
                {
                    isNotActive = true;
                }
            }
            count++;
        }

        //論理反転されているので元の配列長を取得
        count = count - 1;
        //元の配列長が実績IDより小さい場合は、判定対象の実績IDが存在しない
        //判定対象の実績IDが存在しない場合は、未獲得として判定する
        if (count < achievement)
        {
            isNotActive = true;
        }

        return isNotActive;
    }

    public static string achievementPadding(string achievement)
    {
        if (string.IsNullOrEmpty(achievement))
        {
            // An empty list becomes "AAAA" after padding, three zero bytes, so every index up to
            // 23 reads as not acquired.
            achievement = "A";
        }

        int i = achievement.Length % 4;
        if(i > 0)
        {
            Debug.Log("achievement PADDING ******************************************");
            // Padding uses 'A', a zero sextet, rather than '=', so "AA" decodes to three zero
            // bytes instead of one, and the extra bits read as not acquired.
            achievement = achievement + new string('A', 4 - i);
        }
        return achievement;
    }
}
