/*
 * Keeps a client-side cache of the user's treasure boxes and their unreceived count, and fills it
 * from the server. boxGet calls "box/get" and replaces both the box list and the count. boxReceive
 * calls "box/receive" and pushes the returned fighters, items, cards, gold and fighter power-up
 * items into the Fighter, Item, Card and User singletons. reqGet and reqReceive do not run these
 * coroutines themselves: each wraps one in a TaskLinker keyed by the calling method's name, and
 * the caller drives it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Tools;

namespace Network
{
	/// <summary>
	/// 宝箱通信クラス
	/// </summary>
	public class Box : NetworkTask<Box>
	{
		/// <summary>
		/// 宝箱の配列
		///		id		宝箱のID
		///		type	宝箱の種類
		///		content	宝箱の中身
		///		server_received_at	サーバー到達時間
		///		client_received_at	受け取りボタンを押した時間
		///		channel_name		遷移先のチャンネル名
		/// </summary>
		private IList mBoxes = null;
		
		/// <summary>
		/// 未受け取りの宝箱の個数
		/// </summary>
		private long mUnreceivedBoxCount = 0;
		
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public Box ()
		{
		}
		
	// 通信
		/// <summary>
		/// 宝箱情報の取得（Get）
		/// </summary>
		public IEnumerator boxGet()
		{
			// Taken before the request is sent, so each call to Misc.waitResponce while polling
			// gets the same starting time.
			float requestTime = Time.time;
			
			Dictionary<string, object> prm = new Dictionary<string, object>(){{"key", string.Empty}};

			WWW www = request("box/get", prm);
			
			// Yields one frame per pass, so the response is parsed only after the WWW reports
			// done.
			while(!www.isDone)
			{
				Misc.waitResponce(www, requestTime);

				yield return 0;
			}
			
			Dictionary<string, object> res = result (www);

			// Both casts unbox directly, so "unreceived_count" must arrive as a boxed long; a
			// boxed int would throw InvalidCastException.
			mBoxes = (IList)res["box"];
			mUnreceivedBoxCount = (long)res["unreceived_count"];
		}
		
		/// <summary>
		/// 宝箱を受け取る
		/// </summary>
		/// <param name="boxIds">Box identifiers.</param>
		public IEnumerator boxReceive(long[] boxIds)
		{
			float requestTime = Time.time;
			
			Dictionary<string, object> prm = new Dictionary<string, object>(){{"box_ids", boxIds}};

			WWW www = request("box/receive", prm);
			
			while(!www.isDone)
			{
				Misc.waitResponce(www, requestTime);

				yield return 0;
			}
			
			Dictionary<string, object> res = result (www);

			// カード・ファイター・アイテム・所持金・ファイター強化アイテムを更新する
			NetworkTask<Fighter>.instance.updateUserDatas(Misc.recordGather((IList)res["fighter"], "mst_fighter_id"), (IList)res["fighter"]);
			// Each update is keyed by the ids that Misc.recordGather takes from that same response
			// list, so only the returned records are merged.
			NetworkTask<Item>.instance.updateUserDatas(Misc.recordGather((IList)res["item"], "mst_item_id"), (IList)res["item"]);
			NetworkTask<Card>.instance.updateUserDatas(Misc.recordGather((IList)res["card"], "card_id"), (IList)res["card"]);
			NetworkTask<User>.instance.setGoldAmount((long)res["gold"]);
			NetworkTask<Fighter>.instance.updatePowerupItems(Misc.recordGather((IList)res["fighter_powerup_item"], "fighter_powerup_item_id"), (IList)res["fighter_powerup_item"]);
			
			// The count is taken from the server's reply, not reduced locally by boxIds.Length.
			mUnreceivedBoxCount = (long)res["unreceived_count"];
		}
		
		/// <summary>
		/// ユーザーデータをリセットする。
		/// </summary>
		public void resetUserDatas()
		{
			// Only the box list is cleared; mUnreceivedBoxCount keeps its last value until the
			// next get, receive or setUnreceivedCount call.
			mBoxes = null;
		}
		
///// 取得系
		/// <summary>
		/// 宝箱の配列を取得する
		/// </summary>
		public IList getBoxes()
		{
			return mBoxes;
		}
		
		/// <summary>
		/// 未受け取り事アイテムの個数を取得する
		/// </summary>
		public long getUnreceivedCount ()
		{
			return mUnreceivedBoxCount;
		}
		
		/// <summary>
		/// 未受け取りアイテムの個数を設定する
		/// </summary>
		/// <param name="count">Count.</param>
		public void setUnreceivedCount (long count)
		{
			mUnreceivedBoxCount = count;
		}

///// リクエスト系API

		/// <summary>
		/// 宝箱の一覧を取得する
		/// </summary>
		/// <returns>The get.</returns>
		public IEnumerator reqGet (System.Action<TaskLinker> completeEvent = null)
		{
			// Resolves to "reqGet", so every call of this method shares the same taskLinker key.
			string key = System.Reflection.MethodBase.GetCurrentMethod().Name;
			TaskLinker tl = taskLinker(key, completeEvent);
			tl.addTask(boxGet());
			return tl;
		}
		
		/// <summary>
		/// 宝箱を受け取る
		/// </summary>
		/// <returns>The receive.</returns>
		public IEnumerator reqReceive (long[] boxIds, System.Action<TaskLinker> completeEvent = null)
		{
			string key = System.Reflection.MethodBase.GetCurrentMethod().Name;
			TaskLinker tl = taskLinker(key, completeEvent);
			tl.addTask(boxReceive(boxIds));
			return tl;
		}
	}
}
