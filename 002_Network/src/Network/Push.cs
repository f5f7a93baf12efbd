/*
 * Client for the push notification endpoints: registering and removing a device, sending a
 * message, and changing or reading the notification setting. Each method posts through the
 * encrypted request helper, waits frame by frame for the response, and logs it. It then stores the
 * response's error code in mError, which getError returns. settingGet also stores the setting in
 * mPush for getPush. These stored values are shared by all calls, so each read reflects whichever
 * request finished last. The req methods wrap a coroutine in a TaskLinker named after the req
 * method.
 */
using System;
using System.Reflection;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using Tools;
using UnityEngine;

namespace Network
{
	public partial class Push : NetworkTask<Push>
	{

		//-----------------------------------------------
		private long mPush = 0;
		/// <summary>
		/// The last error code from any push call. It is 0 both when the server sends 0 and when
		/// reading the code failed, so those two cases cannot be told apart.
		/// </summary>
		private long mError = 0;

		//-----------------------------------------------
		public Push() {
		}

		/// <summary>
		/// プッシュ通知登録
		/// </summary>
		/// <param name="deviceId">デバイスID</param>
		/// <param name="deviceKey">デバイスキー</param>
		/// <param name="platformId">OSの判別番号</param>
		/// <returns></returns>
		public IEnumerator register(string deviceId, string deviceKey, long platformId)
		{
			// Start time for the per-frame Misc.waitResponce call with 10.0f.
			float requestTime = Time.time;
			
			//-----------------------------------------------
			// リクエスト
			Dictionary<string, object> prm = new Dictionary<string, object>(){
				{"device_id", deviceId},								// デバイスID(※プッシュの通知先デバイスID)
				{"device_key", deviceKey},								// デバイスキー(※プッシュの通知先アドレス)
				{"platform_id", platformId},							// 通知先デバイスOS
			};
			WWW www = request ("push/register", prm);
			while (!www.isDone) {
				Misc.waitResponce(www, requestTime, 10.0f);
				yield return 0;
			}
			
			//-----------------------------------------------
			// リザルト
			Dictionary<string, object> res = result (www);
			UnityEngine.Debug.Log ("push/register res=[" + res + "]");
			
			try {
				// A missing error key throws KeyNotFoundException, and a non-long value throws
				// InvalidCastException. Either one is logged and mError becomes 0.
				mError = (long)res["error"];
			} catch (Exception e) {
				UnityEngine.Debug.LogError (e.Message + e.StackTrace); 
				mError = 0;
			}
			
		}
		/// <summary>
		/// プッシュ通知登録
		/// </summary>
		/// <param name="deviceId">デバイスID</param>
		/// <param name="deviceKey">デバイスキー</param>
		/// <param name="platformId">OSの判別番号</param>
		/// <returns></returns>
		public IEnumerator register(string deviceId, string deviceKey, long platformId, long idType, string id)
		{
			// Same flow as the three-argument overload, with id_type and id added to the body.
			float requestTime = Time.time;
			
			//-----------------------------------------------
			// リクエスト
			Dictionary<string, object> prm = new Dictionary<string, object>(){
				{"device_id", deviceId},								// デバイスID(※プッシュの通知先デバイスID)
				{"device_key", deviceKey},								// デバイスキー(※プッシュの通知先アドレス)
				{"platform_id", platformId},							// 通知先デバイスOS
				{"id_type", idType},									// IDタイプ
				{"id", id},												// ID
			};
			// Posts to the same push/register endpoint as the shorter overload.
			WWW www = request ("push/register", prm);
			while (!www.isDone) {
				Misc.waitResponce(www, requestTime, 10.0f);
				yield return 0;
			}
			
			//-----------------------------------------------
			// リザルト
			Dictionary<string, object> res = result (www);
			UnityEngine.Debug.Log ("push/register res=[" + res + "]");
			
			try {
				mError = (long)res["error"];
			} catch (Exception e) {
				UnityEngine.Debug.LogError (e.Message + e.StackTrace); 
				mError = 0;
			}
			
		}
		
		/// <summary>
		/// プッシュ通知解除
		/// </summary>
		/// <param name="deviceId">デバイスID</param>
		/// <returns></returns>
		public IEnumerator remove(string deviceId)
		{
			// Removal sends only the device id and does not touch mPush.
			float requestTime = Time.time;
			
			//-----------------------------------------------
			// リクエスト
			Dictionary<string, object> prm = new Dictionary<string, object>(){
				{"device_id", deviceId},								// デバイスID(※プッシュの通知先デバイスID)
			};
			WWW www = request ("push/remove", prm);
			while (!www.isDone) {
				Misc.waitResponce(www, requestTime, 10.0f);
				yield return 0;
			}
			
			//-----------------------------------------------
			// リザルト
			Dictionary<string, object> res = result (www);
			UnityEngine.Debug.Log ("push/remove res=[" + res + "]");
			
			try {
				// Same error handling as register: a missing or non-long error resets mError to 0.
				mError = (long)res["error"];
			} catch (Exception e) {
				UnityEngine.Debug.LogError (e.Message + e.StackTrace); 
				mError = 0;
			}
		}
		
		/// <summary>
		/// プッシュ通知送信
		/// </summary>
		/// <param name="userId">ユーザID</param>
		/// <param name="message">メッセージ</param>
		/// <param name="idType">IDの種類</param>
		/// <param name="id">ID</param>
		/// <returns></returns>
		public IEnumerator send(string userId, string message, long idType, string id)
		{
			float requestTime = Time.time;
			
			//-----------------------------------------------
			// リクエスト
			Dictionary<string, object> prm = new Dictionary<string, object>(){
				{"user_id", userId},									// ユーザID
				{"message", message},									// メッセージ
				{"id_type", idType},									// IDの種類
				{"id", id},												// ID
			};
			WWW www = request ("push/send", prm);
			while (!www.isDone) {
				// Misc.waitResponce is called with the request, its start time and 10.0f on every
				// frame until isDone.
				Misc.waitResponce(www, requestTime, 10.0f);
				yield return 0;
			}
			
			//-----------------------------------------------
			// リザルト
			Dictionary<string, object> res = result (www);
			UnityEngine.Debug.Log ("push/send res=[" + res + "]");
			
			try {
				// Reads error unconditionally, so a response without it logs an exception before
				// mError is set to 0.
				mError = (long)res["error"];
			} catch (Exception e) {
				UnityEngine.Debug.LogError (e.Message + e.StackTrace); 
				mError = 0;
			}
		}
		
		/// <summary>
		/// プッシュ通知設定変更
		/// </summary>
		/// <param name="deviceId">デバイスID</param>
		/// <param name="idType">IDの種類</param>
		/// <param name="id">ID</param>
		/// <returns></returns>
		public IEnumerator settingModify(string deviceId, long push, long idType, string id)
		{
			float requestTime = Time.time;
			
			//-----------------------------------------------
			// リクエスト
			Dictionary<string, object> prm = new Dictionary<string, object>(){
				{"device_id", deviceId},								// デバイスID
				{"push", push},											// プッシュ通知(1:ON その他:OFF)
				{"id_type", idType},									// IDの種類
				{"id", id},												// ID
			};
			WWW www = request ("push/setting_modify", prm);
			while (!www.isDone) {
				Misc.waitResponce(www, requestTime, 10.0f);
				yield return 0;
			}
			
			//-----------------------------------------------
			// リザルト
			Dictionary<string, object> res = result (www);
			// The response dictionary is logged before any field is read, so the log appears even
			// when reading error fails.
			UnityEngine.Debug.Log ("push/setting_modify res=[" + res + "]");
			try {
				// Here the error key is checked first, so if it is missing, mError keeps the value
				// from an earlier call instead of being reset. Only a non-long value reaches the
				// catch.
				if (res.ContainsKey ("error")) {
					mError = (long)res["error"];
				}
			} catch (Exception e) {
				UnityEngine.Debug.LogError (e.Message + e.StackTrace); 
				mError = 0;
			}
		}
		
		/// <summary>
		/// プッシュ通知設定取得
		/// </summary>
		/// <param name="idType">IDの種類</param>
		/// <param name="id">ID</param>
		/// <returns></returns>
		public IEnumerator settingGet(long idType, string id)
		{
			// Reads by id_type and id only; no device id is sent.
			float requestTime = Time.time;
			
			//-----------------------------------------------
			// リクエスト
			Dictionary<string, object> prm = new Dictionary<string, object>(){
				{"id_type", idType},									// IDの種類
				{"id", id},												// ID
			};
			WWW www = request ("push/setting_get", prm);
			while (!www.isDone) {
				Misc.waitResponce(www, requestTime, 10.0f);
				yield return 0;
			}
			
			//-----------------------------------------------
			// リザルト
			Dictionary<string, object> res = result (www);
			UnityEngine.Debug.Log ("push/setting_get res=[" + res + "]");
			
			try {
				// As in settingModify, a missing error key leaves the previous mError in place.
				if (res.ContainsKey ("error")) {
					mError = (long)res["error"];
				}
			} catch (Exception e) {
				UnityEngine.Debug.LogError (e.Message + e.StackTrace); 
				mError = 0;
			}
			
			try {
				// all is read in its own try, so a bad error value does not stop the setting from
				// being stored. A missing or non-long all gives 0.
				if (res.ContainsKey ("all")) {
					// Example: all = 1 makes getPush return 1. The value is stored as sent, not
					// mapped to on or off.
					mPush = (long)res["all"];
				} else {
					mPush = 0;
				}
			} catch (Exception e) {
				UnityEngine.Debug.LogError (e.Message + e.StackTrace); 
				mPush = 0;
			}
		}

		/// <summary>
		/// Valid only after settingGet has finished; before that it is 0.
		/// </summary>
		public long getPush()
		{
			return mPush;
		}
		
		/// <summary>
		/// Reflects the last push call of any kind, not one in particular.
		/// </summary>
		public long getError()
		{
			return mError;
		}

		//=============================
		// リクエスター
		//=============================

		//-----------------------------------------------
		// push/register 「プッシュ通知登録」
		public IEnumerator reqRegister(string deviceId, string deviceKey, long platformId, Action<TaskLinker> completeEvent = null)
		{
			// Both reqRegister overloads produce a linker named reqRegister, so the linker name
			// does not show which overload created it.
			string reqName = MethodBase.GetCurrentMethod ().Name;
			TaskLinker taskLinker = this.taskLinker (reqName, completeEvent);

			// The body of register does not run here. Because it is an iterator, it starts only
			// when advanced.
			taskLinker.addTask (register(deviceId, deviceKey, platformId));

			return taskLinker;
		}
		//-----------------------------------------------
		public IEnumerator reqRegister(string deviceId, string deviceKey, long platformId, long idType, string id, Action<TaskLinker> completeEvent = null)
		{
			string reqName = MethodBase.GetCurrentMethod ().Name;
			TaskLinker taskLinker = this.taskLinker (reqName, completeEvent);

			taskLinker.addTask (register(deviceId, deviceKey, platformId, idType, id));

			return taskLinker;
		}
		
		//-----------------------------------------------
		// push/remove 「プッシュ通知解除」
		public IEnumerator reqRemove(string deviceId, Action<TaskLinker> completeEvent = null)
		{
			string reqName = MethodBase.GetCurrentMethod ().Name;
			TaskLinker taskLinker = this.taskLinker (reqName, completeEvent);

			taskLinker.addTask (remove(deviceId));

			return taskLinker;
		}
		
		//-----------------------------------------------
		// push/send 「プッシュ通知送信」
		public IEnumerator reqSend(string userId, string message, long idType, string id, Action<TaskLinker> completeEvent = null)
		{
			string reqName = MethodBase.GetCurrentMethod ().Name;
			TaskLinker taskLinker = this.taskLinker (reqName, completeEvent);

			// send targets a user id plus id_type and id, without any device id.
			taskLinker.addTask (send(userId, message, idType, id));

			return taskLinker;
		}
		
		//-----------------------------------------------
		// push/setting_modify 「プッシュ通知設定変更」
		public IEnumerator reqSettingModify(string deviceId, long push, long idType, string id, Action<TaskLinker> completeEvent = null)
		{
			string reqName = MethodBase.GetCurrentMethod ().Name;
			TaskLinker taskLinker = this.taskLinker (reqName, completeEvent);

			// The push value is sent as given. This request does not update mPush, so call
			// settingGet to refresh it.
			taskLinker.addTask (settingModify(deviceId, push, idType, id));
			
			return taskLinker;
		}
		
		//-----------------------------------------------
		// push/setting_get 「プッシュ通知設定取得」
		public IEnumerator reqSettingGet(long idType, string id, Action<TaskLinker> completeEvent = null)
		{
			string reqName = MethodBase.GetCurrentMethod ().Name;
			TaskLinker taskLinker = this.taskLinker (reqName, completeEvent);

			// getPush reads the value this coroutine stores once it has run to the end.
			taskLinker.addTask (settingGet(idType, id));
			
			return taskLinker;
		}

	}
}
