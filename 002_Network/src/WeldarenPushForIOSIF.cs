/*
 * Forwards push-notification setup on iOS to native functions linked into the app binary, which
 * DllImport("__Internal") binds to. SetListener hands over the name of the GameObject that will
 * receive message events, and RegisterDevice starts registration; unlike the Android side, no
 * sender ID is passed.
 */
using UnityEngine;
using System.Runtime.InteropServices;


public class WeldarenPushForIOSIF {


	/// <summary>
	/// 登録処理(iOS用)
	/// </summary>
	[DllImport ("__Internal")]  
	private static extern void registerDevice();

	
	/// <summary>
	/// リスナー登録(iOS用)
	/// [listenerName]メッセージイベントを受け取るGameObject名
	/// </summary>
	[DllImport ("__Internal")]  
	private static extern void setListenerGameObject(string listenerName);
	
	/// <summary>
	/// リスナー登録(iOS用)
	/// </summary>
	public void SetListener(string gameObject){
		Debug.Log("WeldarenPushForIOSIF#SetListener Execute Start");
		Debug.Log("WeldarenPushForIOSIF#SetListener gameObject=[" + gameObject + "]");
		
		
		setListenerGameObject(gameObject);
		
		
		Debug.Log("WeldarenPushForIOSIF#SetListener Execute End");
	}
	
	/// <summary>
	/// 登録処理(iOS用)
	/// </summary>
	public void RegisterDevice(){
		Debug.Log("WeldarenPushForIOSIF#RegisterDevice Execute Start");
		
		registerDevice();
		
		Debug.Log("WeldarenPushForIOSIF#RegisterDevice Execute End");
	}
}
