/*
 * Base class for every server API wrapper. It gives each subclass T one lazily created singleton,
 * plus shared helpers that build request URLs and decode responses. The instance getter creates
 * and registers a T on first use. initialize runs onInitialize once per registration, and destroy
 * runs onFinalize and clears the slot. The request helpers read the host and ports from
 * NetworkCommon. The encrypted helpers also read the session and common keys from the Auth
 * singleton, which creates it if it does not exist yet.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Tools;


namespace Network {
	[Serializable]
	public abstract class NetworkTask<T> where T:NetworkTask<T>,new()
	{
		/// <summary>
		/// 静的なインスタンス。
		/// </summary>
		private static T mInstance;

		/// <summary>
		/// シングルトンなインスタンス。無い場合は自動で作成する。
		/// </summary>
		public static T instance	{
			get{
				// initialize stores the new object and calls onInitialize, so overrides run before
				// the first caller gets the instance.
				if (mInstance == null) {
					T instance = new T ();
					initialize (instance);
					
				}
				return mInstance;
			}
		}

		/// <summary>
		/// インスタンスを登録する。
		/// 登録されていない場合に登録する。
		/// </summary>
		/// <param name="instance">登録するインスタンス。</param>
		public static void initialize(T instance) {
			// If an instance is already registered, the one passed here is ignored and its
			// onInitialize never runs.
			if (mInstance == null) {
				mInstance = instance;
				mInstance.onInitialize ();
			}
		}

		/// <summary>
		/// インスタンスを破棄する。
		/// 指定されたインスタンスと現在のインスタンスが一緒の場合は登録を解除する。
		/// </summary>
		/// <param name="instance">破棄するインスタンス。</param>
		public static void destroy(T instance) {
			// Passing any object other than the registered one does nothing.
			if (instance == mInstance) {
				mInstance.onFinalize ();
				mInstance = null;
			}
		}


		public virtual void onInitialize ()
		{

		}


		public virtual void onFinalize ()
		{

		}


		public void destroy ()
		{
			destroy ((T)this);
		}


		//-----------------------------------------------
		/// <summary>
		/// タスクリンカー取得
		/// </summary>
		/// <param name="taskName">リクエスト名</param>
		public TaskLinker taskLinker (string taskName, Action<TaskLinker> completeEvent)
		{
			TaskLinker taskLinker = new TaskLinker (taskName, 0.3f);
			if (completeEvent != null) {
				taskLinker.DidCompleteEvent += completeEvent;
			}

			return taskLinker;
		}


		/// <summary>
		/// POSTリクエスト
		/// </summary>
		/// <param name="endpoint">リクエスト先サーバへのURL</param>
		/// <param name="parametor">リクエストを格納したディクショナリ</param>
		/// <param name="ssl">SSLを利用するかどうか</param>
		/// <returns></returns>
		protected WWW requestBeforeAuth (string endpoint, Dictionary<string, object> parametor, byte[] commonKey, bool ssl = false)
		{
			string protocol;
			int    port;
			if (ssl) {
				protocol = "https";
				port = NetworkCommon.getHttpsPort ();
			} else {
				protocol = "http";
				port = NetworkCommon.getHttpPort ();
			}

			return Misc.postRequestNormal (protocol + "://" + NetworkCommon.getHost () + ":" + port + "/" + endpoint, parametor, commonKey);
		}

		/// <summary>
		/// リザルト
		/// </summary>
		/// <param name="www">POSTの結果を取得したWWWクラス</param>
		/// <returns></returns>
		protected Dictionary<string, object> resultBeforeAuth (WWW www, byte[] commonKey)
		{
			return Misc.postResult (www, commonKey);
		}

		/// <summary>
		/// POSTリクエスト
		/// </summary>
		/// <param name="endpoint">リクエスト先サーバへのURL</param>
		/// <param name="parametor">リクエストを格納したディクショナリ</param>
		/// <returns></returns>
		protected WWW request (string endpoint, Dictionary<string, object> parametor)
		{
			// Always uses HTTPS. The session and common keys are read from the Auth singleton at
			// call time.
			return Misc.postRequestCrypt ("https://" + NetworkCommon.getHost () + ":" + NetworkCommon.getHttpsPort () + "/" + endpoint, parametor, NetworkTask<Auth>.instance.getSessionKey(), NetworkTask<Auth>.instance.getCommonKey());
		}

		/// <summary>
		/// リザルト
		/// </summary>
		/// <param name="www">POSTの結果を取得したWWWクラス</param>
		/// <returns></returns>
		protected Dictionary<string, object> result (WWW www)
		{
			return Misc.postResult (www, NetworkTask<Auth>.instance.getCommonKey());
		}
	}
}
