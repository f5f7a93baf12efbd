/*
 * Static entry point that lazily builds one push component on a new GameObject and routes
 * RegisterDevice to it, initializing first when needed.
 */
using UnityEngine;


public class WeldarenPushFunc
{
	// 静的メンバ
	private static WeldarenPush _instance;
	private static bool _initialize;

	private static GameObject _object = null;

    // 初期化
	public static void InitFunc()
	{
		if (null == _instance) {
			Debug.Log("WeldarenPushFunc#InitFunc Execute CreateInstance Start");
			_instance = CreateInstance();
			Debug.Log("WeldarenPushFunc#InitFunc Execute CreateInstance End");
		}
		// Runs on every InitFunc call, so a repeat call sets the listener again on the existing
		// component without creating another.
		_instance.InitFunc();
		_initialize = true;
	}

	// 端末IDを取得
	public static void RegisterDevice()
	{
		Debug.Log ("WeldarenPushFunc#RegisterDevice Start" );
		if (false == _initialize) {
			InitFunc();
		}
		Debug.Log ("WeldarenPushFunc#RegisterDevice Execute Start" );
		_instance.RegisterDevice();
		Debug.Log ("WeldarenPushFunc#RegisterDevice Execute End" );
		Debug.Log ("WeldarenPushFunc#RegisterDevice End" );
	}

	// インスタンスを生成
	private static WeldarenPush CreateInstance()
	{
		_object = new GameObject("WeldarenPushObject");
		Debug.Log("WeldarenPushFunc#CreateInstance For Android");
		// Always adds the Android component, whatever platform the build runs on.
		return _object.AddComponent<WeldarenPushForAndroid>();
	}
}
