/*
 * Client for the news endpoints. It keeps the user's news records and the details of the last news
 * item read. Each network method is a coroutine: it posts through the encrypted request helper,
 * yields one frame at a time until the response is done, then stores the result. Each req method
 * wraps one coroutine in a TaskLinker named after that req method. mNewss can also be filled from
 * outside through setUserDatas and updateUserDatas, and both countNewsUnread and the read marking
 * depend on it being set.
 */
using System;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;
using Tools;
using UnityEngine;


namespace Network
{
	public partial class News : NetworkTask<News>
	{
		//-----------------------------------------------
		private IList mNewss;			// ユーザのニュース
		private IList mNewsDetails;		// 読んだニュースの詳細

		
		//-----------------------------------------------
		public News() {
		}

		public IEnumerator newsGetUser()
		{
			// Taken before the request is sent, then passed with 10.0f to Misc.waitResponce on
			// every frame.
			float requestTime = Time.time;
			
			//-----------------------------------------------
			// リクエスト
			Dictionary<string, object> prm = new Dictionary<string, object>(){
				{"key", string.Empty},									// ユーザで固定
			};
			WWW www = request ("news/get_user", prm);
			while (!www.isDone) {
				Misc.waitResponce(www, requestTime, 10.0f);
				yield return 0;
			}
			
			//-----------------------------------------------
			// リザルト
			Dictionary<string, object> res = result (www);
			
			// ユーザのデータを設定
			setUserDatas ((IList)res["news"]);
		}

		public IEnumerator newsRead(long mstNewsId)
		{
			float requestTime = Time.time;
			
			//-----------------------------------------------
			// リクエスト
			Dictionary<string, object> prm = new Dictionary<string, object>(){
				{"mst_news_id", mstNewsId},								// マスタID
			};
			WWW www = request ("news/read", prm);
			while (!www.isDone) {
				Misc.waitResponce(www, requestTime, 10.0f);
				yield return 0;
			}
			
			//-----------------------------------------------
			// リザルト
			Dictionary<string, object> res = result (www);

			// Replaces the previous details, then sorts them by order_number through
			// Misc.recordSort.
			mNewsDetails = (IList)res["news_details"];
			Misc.recordSort(mNewsDetails, "order_number", false);

			// お知らせを既読に変更
			IDictionary news = Misc.recordSearch(mNewss, "mst_news_id", mstNewsId);
			if (news != null) {
				news ["readed_at"] = Misc.getPseudoServerTime();
			}
		}

		public IEnumerator newsReadAll()
		{
			float requestTime = Time.time;
			
			//-----------------------------------------------
			// リクエスト
			Dictionary<string, object> prm = new Dictionary<string, object>(){
				{"key", string.Empty},									// ユーザで固定
			};
			WWW www = request ("news/read_all", prm);
			while (!www.isDone) {
				Misc.waitResponce(www, requestTime, 10.0f);
				yield return 0;
			}
			
			//-----------------------------------------------
			// リザルト
			Dictionary<string, object> res = result (www);
			
			// 全てのお知らせを既読に変更
			setUserDatas ((IList)res["news"]);
		}

		//=============================
		// ユーザデータ
		//=============================
		public void setUserDatas(IList newss)
		{
			mNewss		= newss;
		}
		
		public void updateUserDatas(List<long> mstNewsIds, IList newss)
		{
			// Misc.recordMerge receives the ids and the new records keyed by mst_news_id, and its
			// result becomes the new list.
			mNewss = Misc.recordMerge (mstNewsIds, mNewss, newss, "mst_news_id");
		}
		
		public void resetUserDatas()
		{
			mNewss = null;
		}

		public long countNewsUnread()
		{
			long count = 0;
			// Throws if mNewss is null, for example after resetUserDatas and before the list is
			// fetched again.
			foreach (IDictionary news in mNewss) {
				// Example: three records whose readed_at values are null, a time, and null give a
				// count of 2.
				count += (news["readed_at"] == null ? 1 : 0);
			}
			return count;
		}

		public IList getNewss()
		{
			return mNewss;
		}
		
		public IList getNewsDetails()
		{
			return mNewsDetails;
		}

		//=============================
		// リクエスター
		//=============================
		
		//-----------------------------------------------
		// news/get_user 「ニュース取得」
		public IEnumerator reqUser(Action<TaskLinker> completeEvent = null)
		{
			string reqName = MethodBase.GetCurrentMethod ().Name;
			TaskLinker taskLinker = this.taskLinker (reqName, completeEvent);

			// The iterator body does not run here. The request is sent only once the iterator is
			// advanced.
			taskLinker.addTask (newsGetUser ());

			return taskLinker;
		}
		
		//-----------------------------------------------
		// news/read 「ニュースを読む」
		public IEnumerator reqRead(long mstNewsId, Action<TaskLinker> completeEvent = null)
		{
			string reqName = MethodBase.GetCurrentMethod ().Name;
			TaskLinker taskLinker = this.taskLinker (reqName, completeEvent);
			
			taskLinker.addTask (newsRead(mstNewsId));
			
			return taskLinker;
		}
		
		//-----------------------------------------------
		// news/read_all 「ニュースを全部読む」
		public IEnumerator reqReadAll(Action<TaskLinker> completeEvent = null)
		{
			string reqName = MethodBase.GetCurrentMethod ().Name;
			TaskLinker taskLinker = this.taskLinker (reqName, completeEvent);
			
			taskLinker.addTask (newsReadAll());
			
			return taskLinker;
		}

	}
}
