/*
 * Holds static flags and values that the menu checks when a scene returns to it. Because they are
 * static, the constructor resets the BBS fetch flag to true, the message to empty, and both update
 * flags to false for all readers. The instance getter and setter only wrap the static login flag.
 */
using UnityEngine;
using System;

/// <summary>
/// メニュー画面の戻ってきた時にチェックするパラメータ
/// </summary>
public class TopMenuSceneData : System.SingletonMonoBehaviour<TopMenuSceneData>
{
	/// <summary>
	/// Starts true, so the first menu entry is treated as coming from login.
	/// </summary>
	public static bool mBeforeSceneIsLogin = true;
	
    /// <summary>開始時刻</summary>
    public static DateTime mLoginTime { get; set; }

    /// <summary>
    /// BBSのデータ取得
    /// </summary>
    public static bool mBbsGet {get; set;}

    public static string mWriteMessage { get; set; }

    /// <summary>
    /// トップ画面更新
    /// true, TopMenuのstartで再読み込みをしてfalse
    /// </summary>
    public static bool mUpdateHome { get; set; }

    /// <summary>
    /// フレンドIDの再読み込み
    /// </summary>
    public static bool mUpdateHomeFriend { get; set; }

    public bool GetBeforeSceneIsLogin()
    {
    	return mBeforeSceneIsLogin;
    }
    
    public void SetBeforeSceneIsLogin(bool login)
    {
        mBeforeSceneIsLogin = login;
    }
	
	public TopMenuSceneData()
	{
		mBbsGet = true;
		mWriteMessage = string.Empty;

		mUpdateHome = false;
		mUpdateHomeFriend = false;
	}
}
