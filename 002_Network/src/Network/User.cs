/*
 * Wraps the user and gold endpoints as coroutines and caches what the server returns. Each userX
 * iterator sends one request through the inherited request method and yields every frame until the
 * WWW finishes. It then parses the reply with result and stores one field of the response in this
 * object's state. The matching reqX method wraps that iterator in a TaskLinker named after itself.
 * Callers read the cached data through the getters, and the stamina getters work from the cached
 * user dictionary and the pseudo server time, so a user must be loaded before they are called.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Network
{
	public class User : NetworkTask<User>
	{
		/// <summary>
		/// Level master rows from the mst_user_level entry of user/get_master, or set directly
		/// through setMasterDatas.
		/// </summary>
		IList mMstUserLevels;
		
		/// <summary>
		/// Server-side user record. It is replaced whole by get_user and by each of the message,
		/// name, tutorial and agreement updates, and the stamina getters read from it.
		/// </summary>
		IDictionary mUser = null;
		
		/// <summary>
		/// Cached gold balance, overwritten by get_gold, by either payment response and by
		/// setGoldAmount.
		/// </summary>
		long mGoldAmount = 0;
		
		long mTotalPayment = 0;
		
		/// <summary>
		/// Gold history list from gold/get_history; it stays null until that request completes.
		/// </summary>
		IList mGoldHistory = null;
		
		public User()
		{
		}

		//マスターテーブルを取得
		public IEnumerator userGetMaster()
		{
			// The start time is taken before sending and is passed to waitResponce, together with
			// 10f, on each frame the request is still pending.
			float requestTime = Time.time;
			Dictionary<string,object> prm = new Dictionary<string, object>{
				{"key", string.Empty},
			};
			// Because this is an iterator, nothing here runs until the enumerator is first
			// advanced, for example by the TaskLinker that reqMaster adds it to.
			WWW www = request("user/get_master", prm);
			
			// Yields one frame at a time until the download finishes. isDone is checked before
			// waiting, so an already finished request goes straight to parsing.
			while (!www.isDone) {
				Tools.Misc.waitResponce(www, requestTime, 10f);
				
				yield return 0;
			}
			
			var res = result(www);
			// The cast requires mst_user_level to be decoded as an IList. A missing key or a
			// different type throws here and leaves the cache unchanged.
			setMasterDatas((IList)res["mst_user_level"]);
		}
		
		// ユーザー情報を取得
		public IEnumerator userGetUser()
		{
			float requestTime = Time.time;
			Dictionary<string,object> prm = new Dictionary<string, object>{
				{"key", string.Empty},
			};
			WWW www = request("user/get_user", prm);
			
			while (!www.isDone) {
				Tools.Misc.waitResponce(www, requestTime, 10f);
				
				yield return 0;
			}
			
			var res = result(www);
			// Replaces the whole cached user dictionary rather than merging fields.
			mUser = (IDictionary)res["user"];
		}
		
		// ゴールド所持数を取得
		public IEnumerator userGetGold()
		{
			float requestTime = Time.time;
			Dictionary<string,object> prm = new Dictionary<string, object>{
				{"key", string.Empty},
			};
			WWW www = request("user/get_gold", prm);
			
			while (!www.isDone) {
				Tools.Misc.waitResponce(www, requestTime, 10f);
				
				yield return 0;
			}
			
			var res = result(www);
			// Unboxing to long only succeeds when the parser boxed gold_amount as a long; a boxed
			// int or double throws InvalidCastException.
			mGoldAmount = (long)res["gold_amount"];
		}
		
		public IEnumerator userSetWeldaren(string weldarenId, string weldarenPassword)
		{
			float requestTime = Time.time;
			Dictionary<string,object> prm = new Dictionary<string, object>{
				{"weldaren_id", weldarenId},
				{"weldaren_password", weldarenPassword},
			};
			WWW www = request("user/set_weldaren", prm);
			
			while (!www.isDone) {
				Tools.Misc.waitResponce(www, requestTime, 10f);
				
				yield return 0;
			}
			
			var res = result(www);
			// Credentials reach Auth only after the request has finished and its result has been
			// parsed, so an exception while parsing leaves Auth unchanged.
			Auth.instance.setWeldaren(weldarenId, weldarenPassword);
		}
		
		// Android ギャランティA課金
		public IEnumerator userAndroidPayment(string productId, string receipt, string signature)
		{
			float requestTime = Time.time;
			Dictionary<string,object> prm = new Dictionary<string, object>
			{
				{ "product_id", productId },
				{ "receipt", receipt },
				{ "signature", signature },
			};
			
			WWW www = request("gold/android_payment", prm);
			
			while (!www.isDone)
			{
				Tools.Misc.waitResponce(www, requestTime, 10f);
				
				yield return 0;
			}
			
			var res = result(www);
			// The payment response carries the new balance, which replaces the cached amount
			// instead of being added to it.
			mGoldAmount = (long)res["gold_amount"];
		}
		
		// iPhone ギャランティA課金
		public IEnumerator userIphonePayment(string productId, string receipt)
		{
			float requestTime = Time.time;
			Dictionary<string,object> prm = new Dictionary<string, object>
			{
				{ "product_id", productId },
				{ "receipt", receipt },
			};
			
			WWW www = request("gold/iphone_payment", prm);
			
			while (!www.isDone)
			{
				Tools.Misc.waitResponce(www, requestTime, 10f);
				
				yield return 0;
			}
			
			var res = result(www);
			// As on the Android path, the returned balance overwrites the cache.
			mGoldAmount = (long)res["gold_amount"];
		}

		
		public IEnumerator userGetTotalPayment()
		{
			float requestTime = Time.time;
			
			Dictionary<string,object> prm = new Dictionary<string, object>
			{
				{ "key", string.Empty },
			};
			
			WWW www = request("gold/get_total_payment", prm);
			
			while (!www.isDone)
			{
				Tools.Misc.waitResponce(www, requestTime, 10f);
				
				yield return 0;
			}
			
			Dictionary<string,object> res = result(www);
			// total_payment must also be boxed as a long for this unboxing to succeed.
			mTotalPayment = (long)res["total_payment"];
		}
		
		public IEnumerator userGoldHistory()
		{
			float requestTime = Time.time;
			Dictionary<string,object> prm = new Dictionary<string, object>{
				{"key", string.Empty},
			};
			WWW www = request("gold/get_history", prm);
			
			while (!www.isDone) {
				Tools.Misc.waitResponce(www, requestTime, 10f);
				
				yield return 0;
			}
			
			var res = result(www);
			mGoldHistory = (IList)res["gold"];
		}
		
		public IEnumerator userMessage(string message)
		{
			float requestTime = Time.time;
			
			Dictionary<string,object> prm = new Dictionary<string, object>
			{
				{"message", message},
			};
			
			WWW www = request("user/message", prm);
			
			while (!www.isDone) {
				Tools.Misc.waitResponce(www, requestTime, 10f);
				
				yield return 0;
			}
			
			var res = result(www);
			// The name, tutorial and agreement updates below follow the same pattern: the server
			// returns the full user record, which replaces mUser.
			mUser = (IDictionary)res["user"];
		}
		
		public IEnumerator userName(string name)
		{
			float requestTime = Time.time;
			
			Dictionary<string,object> prm = new Dictionary<string, object>
			{
				{"user_name", name},
			};
			
			WWW www = request("user/name", prm);
			
			while (!www.isDone) {
				Tools.Misc.waitResponce(www, requestTime, 10f);
				
				yield return 0;
			}
			
			var res = result(www);
			mUser = (IDictionary)res["user"];
		}
		
		public IEnumerator userTutorial(long tutorialState)
		{
			float requestTime = Time.time;
			
			Dictionary<string,object> prm = new Dictionary<string, object>
			{
				{"tutorial_state", tutorialState},
			};
			
			WWW www = request("user/tutorial", prm);
			
			while (!www.isDone) {
				Tools.Misc.waitResponce(www, requestTime, 10f);
				
				yield return 0;
			}
			
			var res = result(www);
			mUser = (IDictionary)res["user"];
		}
		
		public IEnumerator userAgreement(long agreementState)
		{
			float requestTime = Time.time;
			
			Dictionary<string,object> prm = new Dictionary<string, object>
			{
				{"agreement_state", agreementState},
			};
			
			WWW www = request("user/agreement", prm);
			
			while (!www.isDone) {
				Tools.Misc.waitResponce(www, requestTime, 10f);
				
				yield return 0;
			}
			
			var res = result(www);
			mUser = (IDictionary)res["user"];
		}

		public void setMasterDatas(IList mstUserLevels)
		{
			mMstUserLevels = mstUserLevels;
		}
		
		public void setUserDatas(IDictionary user)
		{
			mUser = user;
		}
		
		public void setGoldAmount(long goldAmount)
		{
			mGoldAmount = goldAmount;
		}
		
		/// <summary>
		/// After this call, getMaxUserStamina, getUserStamina and getUserStaminaSpan throw
		/// NullReferenceException until a user is set again.
		/// </summary>
		public void resetUserDatas()
		{
			mUser = null;
		}
		
		public IList getMstUserLevels()
		{
			return mMstUserLevels;
		}
		
		public IDictionary getUser()
		{
			return mUser;
		}
		
		public IList getGoldHistory()
		{
			return mGoldHistory;
		}
		
		public long getGoldAmount()
		{
			return mGoldAmount;
		}
		
		public long getTotalPayment()
		{
			return mTotalPayment;
		}
		
		public long getMaxUserStamina()
		{
			return (long)mUser["max_user_stamina"];
		}
		
		public long getUserStamina()
		{
			// The timestamp must match yyyy-MM-dd HH:mm:ss exactly, or ParseExact throws
			// FormatException. The null provider means the current culture's format info is used.
			DateTime lastUpdateTime = DateTime.ParseExact((string)mUser["stamina_updated_at"], "yyyy-MM-dd HH:mm:ss", null);
			DateTime nowTime = Tools.Misc.getPseudoServerTime();
			
			//分単位で回復
			//回復する時間
			Tools.Misc.DivTimeResult divTime = Tools.Misc.divTime(lastUpdateTime, nowTime, 180);
			
			// Adds the divNum that divTime reports for the 180 interval to the stored stamina and
			// caps the sum at the maximum. For example, stored 5, divNum 7 and max 10 give Min(12,
			// 10) = 10.
			return Math.Min((long)mUser["user_stamina"] + divTime.divNum, (long)mUser["max_user_stamina"]);
		}
		
		public TimeSpan getUserStaminaSpan()
		{
			DateTime lastUpdateTime = DateTime.ParseExact((string)mUser["stamina_updated_at"], "yyyy-MM-dd HH:mm:ss", null);
			DateTime nowTime = Tools.Misc.getPseudoServerTime();
			
			//分単位で回復
			//回復する時間
			Tools.Misc.DivTimeResult divTime = Tools.Misc.divTime(lastUpdateTime, nowTime, 180);
			
			// Subtracts the seconds elapsed since divTime's nextTime from 180. For example, 60
			// seconds past nextTime gives a 120 second span.
			return TimeSpan.FromSeconds(180 - (nowTime - divTime.nextTime).TotalSeconds);
		}
		
		public IEnumerator reqMaster(Action<TaskLinker> completeEvent=null)
		{
			// This method is not an iterator, so GetCurrentMethod returns reqMaster itself and the
			// task name is the string reqMaster. Every other reqX method names its task the same
			// way.
			string taskName = System.Reflection.MethodInfo.GetCurrentMethod().Name;
			// The linker is built and the request coroutine is added as soon as reqMaster is
			// called, not when the returned enumerator is first advanced.
			TaskLinker tasks = taskLinker(taskName, completeEvent);
			
			tasks.addTask(userGetMaster());
			
			// The TaskLinker goes back to the caller as an IEnumerator, so it can be run or
			// yielded like any coroutine.
			return tasks;
		}
		
		public IEnumerator reqUser(Action<TaskLinker> completeEvent=null)
		{
			string taskName = System.Reflection.MethodInfo.GetCurrentMethod().Name;
			TaskLinker tasks = taskLinker(taskName, completeEvent);
			
			tasks.addTask(userGetUser());
			
			return tasks;
		}
		
		public IEnumerator reqGetGold(Action<TaskLinker> completeEvent=null)
		{
			string taskName = System.Reflection.MethodInfo.GetCurrentMethod().Name;
			TaskLinker tasks = taskLinker(taskName, completeEvent);
			
			tasks.addTask(userGetGold());
			
			return tasks;
		}
		
		public IEnumerator reqSetWeldaren(string weldarenId, string weldarenPassword, Action<TaskLinker> completeEvent=null)
		{
			string taskName = System.Reflection.MethodInfo.GetCurrentMethod().Name;
			TaskLinker tasks = taskLinker(taskName, completeEvent);
			
			tasks.addTask(userSetWeldaren(weldarenId, weldarenPassword));
			
			return tasks;
		}
		
		// Android ギャランティA課金
		public IEnumerator reqAndroidPayment(string productId, string receipt, string signature, Action<TaskLinker> completeEvent=null)
		{
			string taskName = System.Reflection.MethodInfo.GetCurrentMethod().Name;
			TaskLinker tasks = taskLinker(taskName, completeEvent);
			
			tasks.addTask(userAndroidPayment(productId, receipt, signature));
			
			return tasks;
		}
		
		public IEnumerator reqIphonePayment(string productId, string receipt, Action<TaskLinker> completeEvent=null)
		{
			string taskName = System.Reflection.MethodInfo.GetCurrentMethod().Name;
			TaskLinker tasks = taskLinker(taskName, completeEvent);
			
			tasks.addTask(userIphonePayment(productId, receipt));
			
			return tasks;
		}
		
		public IEnumerator reqGetTotalPayment(Action<TaskLinker> completeEvent=null)
		{
			string taskName = System.Reflection.MethodInfo.GetCurrentMethod().Name;
			TaskLinker tasks = taskLinker(taskName, completeEvent);
			
			tasks.addTask(userGetTotalPayment());
			
			return tasks;
		}
		
		
		public IEnumerator reqGoldHistory(Action<TaskLinker> completeEvent=null)
		{
			string taskName = System.Reflection.MethodInfo.GetCurrentMethod().Name;
			TaskLinker tasks = taskLinker(taskName, completeEvent);
			
			tasks.addTask(userGoldHistory());
			
			return tasks;
		}
		
		//ユーザーメッセージを設定
		public IEnumerator reqMessage(string message, Action<TaskLinker> completeEvent=null)
		{
			string taskName = System.Reflection.MethodInfo.GetCurrentMethod().Name;
			TaskLinker tasks = taskLinker(taskName, completeEvent);
			
			tasks.addTask(userMessage(message));
			
			return tasks;
		}
		
		public IEnumerator reqUserName(string name, Action<TaskLinker> completeEvent=null)
		{
			string taskName = System.Reflection.MethodInfo.GetCurrentMethod().Name;
			TaskLinker tasks = taskLinker(taskName, completeEvent);
			
			tasks.addTask(userName(name));
			
			return tasks;
		}
		
		//チュートリアル状態を設定
		public IEnumerator reqTutorial(long tutorialState, Action<TaskLinker> completeEvent=null)
		{
			string taskName = System.Reflection.MethodInfo.GetCurrentMethod().Name;
			TaskLinker tasks = taskLinker(taskName, completeEvent);
			
			tasks.addTask(userTutorial(tutorialState));
			
			return tasks;
		}
		
		public IEnumerator reqAgreement(long agreementState, Action<TaskLinker> completeEvent=null)
		{
			string taskName = System.Reflection.MethodInfo.GetCurrentMethod().Name;
			TaskLinker tasks = taskLinker(taskName, completeEvent);
			
			tasks.addTask(userAgreement(agreementState));
			
			return tasks;
		}
	}
}
