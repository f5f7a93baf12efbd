/*
 * Forwards push-notification setup on Android to a native Java plugin class through Unity's JNI
 * bridge. SetListener passes the sender ID and the name of the GameObject that receives events,
 * and RegisterDevice starts device registration; both call static methods on the plugin.
 */
using UnityEngine;

public class WeldarenPushForAndroidIF {

	/// <summary>
	/// GCM登録時に必要
	/// プロジェクト番号=送信者ID です
	/// </summary>
	private static string SENDER_ID = "YOUR_GCM_SENDER_ID";

	/// <summary>
	/// Nativeを使用するためのインタンスを作成
	/// </summary>
	private AndroidJavaObject _native;	// Nativeクラスのインスタンスを保持

	/// <summary>
	/// リスナー登録(Android用)
	/// </summary>
	public void SetListener(string gameObject){
		Debug.Log("WeldarenPushForAndroidIF#SetListener Execute Start");
		Debug.Log("WeldarenPushForAndroidIF#SetListener gameObject=[" + gameObject + "]");
		
		AndroidJavaObject obj = this.GetNativeInstance();
		obj.CallStatic("setListener", SENDER_ID, gameObject);
		
		
		Debug.Log("WeldarenPushForAndroidIF#SetListener Execute End");
	}
	
	/// <summary>
	/// 登録処理(Android用)
	/// </summary>
	public void RegisterDevice(){
		Debug.Log("WeldarenPushForAndroidIF#RegisterDevice Execute Start");

		AndroidJavaObject obj = this.GetNativeInstance();
		obj.CallStatic("registerDevice");

		Debug.Log("WeldarenPushForAndroidIF#RegisterDevice Execute End");
	}
	
	// Nativeクラスのインスタンスを生成して取得する
	private AndroidJavaObject GetNativeInstance()
	{
		// Creates the plugin object on first use and reuses it afterwards; CallStatic reaches the
		// static methods of its class.
		if (null == _native) {
			_native = new AndroidJavaObject ("jp.co.fennefen.android.sfpuzzle.WeldarenPushForAndroidPlugin");
		}
		
		return _native;
	}
}
