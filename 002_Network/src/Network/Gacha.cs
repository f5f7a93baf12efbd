/*
 * Holds gacha master tables, the cards and book entries from the last draw, and the gacha gauge.
 * They are loaded by coroutines that send a request, yield each frame until the WWW finishes, and
 * parse the result. Draw coroutines also push drawn cards, items and gold into the Card, Item and
 * User singletons. Schedule lookups keep only entries whose start_at to end_at window contains
 * Tools.Misc.getPseudoServerTime. Those lookups need gachaGetMaster or setMasterDatas to have
 * stored the schedule list first. The req methods wrap each coroutine in a TaskLinker that runs it
 * later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Ionic.Zlib;

using UnityEngine;

namespace Network
{
	/// <summary>
	/// ガチャ関連システムAPI
	/// </summary>
	public class Gacha : NetworkTask<Gacha>
	{
		/// <summary>
		/// ガチャスケジュールマスタ(配列)
		/// </summary>
		private IList mMstGachaSchedules;

		/// <summary>
		/// ガチャマスタ(配列)
		/// </summary>
		private IList mMstGachas;

		/// <summary>
		/// 抽選結果で取得したカードリスト
		/// </summary>
		private IList mLotteryCards;

		/// <summary>
		/// 抽選結果で取得した図鑑
		/// </summary>
		private IList mBooks;

		/// <summary>
		/// ガチャカードマスタ(配列)
		/// </summary>
		private IList mMstGachaCards;

		/// <summary>
		/// ガチャゲージマスタ(配列)
		/// </summary>
		private IList mMstGachaGauges;

		/// <summary>
		/// ガチャゲージ
		/// </summary>
		private IDictionary mGachaGauge;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public Gacha()
		{
		}

		/// <summary>
		/// ガチャ情報取得(コルーチン)
		/// </summary>
		/// <returns>IEnumerator</returns>
		public IEnumerator gachaGetMaster()
		{
			// Start time is captured before sending so the wait helper measures from the request
			// itself.
			float requestTime = Time.time;
			// Only a single "key" entry is sent; master retrieval takes no gacha-specific
			// parameter.
			Dictionary<string, object> prm = new Dictionary<string, object> {{"key",string.Empty}};
			WWW www = request("gacha/get_master" ,prm);
			// Polls once per frame, calling waitResponce with the start time and 10f before each
			// isDone check.
			while (!www.isDone) {
				Tools.Misc.waitResponce(www, requestTime, 10f);
				yield return 0;
			}
			// All three tables are cast before setMasterDatas runs, so a missing or wrongly typed
			// table leaves every master field unchanged.
			Dictionary<string, object> res = result(www);
			setMasterDatas(
				(IList)res["mst_gacha_schedule"],
				(IList)res["mst_gacha"],
				(IList)res["mst_gacha_gauge"]
			);
		}

		/// <summary>
		/// ガチャ引くを処理(コルーチン)
		/// </summary>
		/// <param name="gachaType">ガチャタイプ</param>
		/// <returns>IEnumerator</returns>
		public IEnumerator gachaLottery(long gachaType)
		{
			float requestTime = Time.time;
			Dictionary<string, object> prm = new Dictionary<string, object> {{"gacha_type", gachaType}};
			WWW www = request("gacha/lottery" ,prm);
			while (!www.isDone) {
				Tools.Misc.waitResponce(www, requestTime, 10f);
				yield return 0;
			}
			Dictionary<string, object> res = result(www);
			// Overwritten on every draw, so getLotteryCards and getBooks reflect only the latest
			// result.
			mLotteryCards = (IList)res["card"];
			mBooks = (IList)res["book"];
			// setGachaGauge ignores null, so a response whose gacha_gauge is null keeps the
			// previous gauge.
			Gacha.instance.setGachaGauge((IDictionary)res["gacha_gauge"]);
			// The same card list is both kept in mLotteryCards and merged into Card, using the
			// card_id values gathered from it as the diff ids.
			Card.instance.updateUserDatas(Tools.Misc.recordGather((IList)res["card"],"card_id"),(IList)res["card"]);
			Item.instance.updateUserDatas(Tools.Misc.recordGather((IList)res["item"], "mst_item_id"), (IList)res["item"]);
			// Requires gold_amount to be a boxed long; anything else throws here, after the cards
			// and items have already been updated.
			User.instance.setGoldAmount((long)res["gold_amount"]);
		}

		/// <summary>
		/// ガチャゲージを処理(コルーチン)
		/// </summary>
		/// <param name="mstGachaGaugeId">マスタガチャゲージID</param>
		/// <returns>IEnumerator</returns>
		public IEnumerator gachaLotteryGauge(long mstGachaGaugeId)
		{
			// Identified by a gauge master id rather than a gacha type.
			float requestTime = Time.time;
			Dictionary<string, object> prm = new Dictionary<string, object> {{"mst_gacha_gauge_id", mstGachaGaugeId}};
			WWW www = request("gacha/lottery_gauge" ,prm);
			while (!www.isDone) {
				Tools.Misc.waitResponce(www, requestTime, 10f);
				yield return 0;
			}
			Dictionary<string, object> res = result(www);
			// A gauge draw updates the draw results, the gauge and the cards only; Item and the
			// user's gold are not touched here.
			mLotteryCards = (IList)res["card"];
			mBooks = (IList)res["book"];
			Gacha.instance.setGachaGauge((IDictionary)res["gacha_gauge"]);
			Card.instance.updateUserDatas(Tools.Misc.recordGather((IList)res["card"],"card_id"),(IList)res["card"]);
		}

		/// <summary>
		/// ガチャ引くで排出されるカードを予め取得(コルーチン)
		/// </summary>
		/// <param name="gachaType">ガチャタイプ</param>
		/// <returns>IEnumerator</returns>
		public IEnumerator gachaGetMstGachaCards(long gachaType)
		{
			float requestTime = Time.time;
			Dictionary<string, object> prm = new Dictionary<string, object> {{"gacha_type", gachaType}};
			WWW www = request("gacha/get_mst_gacha_cards" ,prm);
			while (!www.isDone) {
				Tools.Misc.waitResponce(www, requestTime, 10f);
				yield return 0;
			}
			Dictionary<string, object> res = result(www);
			// Shares mMstGachaCards with the lookup by master id, so whichever request finishes
			// last decides what getMstGachaCards returns.
			mMstGachaCards = (IList)res["mst_gacha_card"];
		}

		/// <summary>
		/// ガチャ引くで排出されるカードを予め取得(コルーチン)
		/// </summary>
		/// <param name="mstGachaId">マスタガチャID</param>
		/// <returns>IEnumerator</returns>
		public IEnumerator gachaGetMstGachaCardsByMstGachaId(long mstGachaId)
		{
			float requestTime = Time.time;
			// Same endpoint as gachaGetMstGachaCards, but with gacha_type fixed to 0 and an added
			// mst_gacha_id.
			Dictionary<string, object> prm = new Dictionary<string, object> {{"gacha_type", 0}, {"mst_gacha_id", mstGachaId}};
			WWW www = request("gacha/get_mst_gacha_cards" ,prm);
			while (!www.isDone) {
				Tools.Misc.waitResponce(www, requestTime, 10f);
				yield return 0;
			}
			Dictionary<string, object> res = result(www);
			mMstGachaCards = (IList)res["mst_gacha_card"];
		}

		/// <summary>
		/// マスタデータ設定
		/// </summary>
		/// <param name="mstGachaSchedules">ガチャスケジュールマスタ</param>
		/// <param name="mstGachas">ガチャマスタ</param>
		/// <param name="mstGachaGauges">ガチャゲージマスタ</param>
		public void setMasterDatas(IList mstGachaSchedules, IList mstGachas, IList mstGachaGauges)
		{
			// ガチャスケジュールマスタ
			mMstGachaSchedules = mstGachaSchedules;

			// ガチャマスタ
			mMstGachas		= mstGachas;

			// ガチャゲージマスタ
			mMstGachaGauges	= mstGachaGauges;
		}

		/// <summary>
		/// 開催中のガチャスケジュール取得
		/// </summary>
		/// <returns>開催中のガチャスケジュール</returns>
		public IList getMstGachaSchedules()
		{
			// A new list is returned, so callers can change it without touching the master; the
			// entries themselves are shared.
			List<object> filtered = new List<object>();
			// Enumerating a null master throws, so this must run after the schedules are loaded.
			foreach(IDictionary v in mMstGachaSchedules)
			{
				// ParseExact with a null provider uses the current culture; a value that does not
				// match the pattern exactly throws FormatException.
				DateTime start = DateTime.ParseExact((string)v["start_at"], "yyyy-MM-dd HH:mm:ss", null);
				DateTime end = DateTime.ParseExact((string)v["end_at"], "yyyy-MM-dd HH:mm:ss", null);
				// The pseudo server time is read again for each entry rather than once for the
				// loop.
				DateTime now = Tools.Misc.getPseudoServerTime();
				// Both bounds are inclusive: with end_at at 12:00:00, the entry is kept when now
				// is 12:00:00 and dropped at 12:00:01.
				if(start <= now && now <= end) filtered.Add(v);
			}
			return filtered;
		}

		/// <summary>
		/// ガチャ一覧取得
		/// </summary>
		/// <returns>IList mMstGacha</returns>
		public IList getMstGacha()
		{
			return mMstGachas;
		}

		/// <summary>
		/// ガチャカードリスト取得
		/// </summary>
		/// <returns>IList mMstGachaCards</returns>
		public IList getMstGachaCards()
		{
			return mMstGachaCards;
		}

		/// <summary>
		/// ガチャスケジュールを検索
		/// </summary>
		/// <param name="gachaType">ガチャタイプ</param>
		/// <returns>開催中のガチャスケジュール</returns>
		public IDictionary searchMstGachaSchedules(long gachaType)
		{
			// recordSearches first narrows the schedules to those whose gacha_type matches, then
			// the time window is checked.
			IList filtered = Tools.Misc.recordSearches(mMstGachaSchedules, "gacha_type", gachaType);
			foreach(IDictionary v in filtered)
			{
				DateTime start = DateTime.ParseExact((string)v["start_at"], "yyyy-MM-dd HH:mm:ss", null);
				DateTime end = DateTime.ParseExact((string)v["end_at"], "yyyy-MM-dd HH:mm:ss", null);
				DateTime now = Tools.Misc.getPseudoServerTime();
				// Returns the first active match in list order, so if windows overlap the earlier
				// entry wins.
				if(start <= now && now <= end) return v;
			}
			// Null means either no schedule of that type exists or none is active right now.
			return null;
		}

		/// <summary>
		/// ガチャ抽選結果のカードを取得
		/// </summary>
		/// <returns>mLotteryCards</returns>
		public IList getLotteryCards()
		{
			return mLotteryCards;
		}

		/// <summary>
		/// ガチャ抽選結果で取得した図鑑を取得
		/// </summary>
		/// <returns>mBooks</returns>
		public IList getBooks()
		{
			return mBooks;
		}

		/// <summary>
		/// ガチャゲージマスタ取得
		/// </summary>
		/// <returns>mMstGachaGauges</returns>
		public IList getMstGachaGauges()
		{
			return mMstGachaGauges;
		}

		/// <summary>
		/// ガチャゲージ取得
		/// </summary>
		/// <returns>mGachaGauge</returns>
		public IDictionary getGachaGauge()
		{
			return mGachaGauge;
		}

		/// <summary>
		/// ガチャゲージを設定
		/// </summary>
		/// <param name="gachaGauge">ガチャゲージ情報</param>
		public void setGachaGauge(IDictionary gachaGauge)
		{
			// A null argument is ignored, so the gauge can only be replaced, never cleared,
			// through this method.
			if(null != gachaGauge)
			{
				mGachaGauge = gachaGauge;
			}
		}

		///////////////////////////////////////////////////////////////////////////
		//@req コルーチン関数
		///////////////////////////////////////////////////////////////////////////

		/// <summary>
		/// ガチャマスタをリクエストするルーチン
		/// </summary>
		/// <param name="completeEvent">完了後に呼ばれるデリゲート</param>
		/// <returns>IEnumerator</returns>
		public IEnumerator reqMaster(Action<TaskLinker> completeEvent = null)
		{
			// Labels the linker "reqMaster"; the iterator added below does nothing until the
			// linker runs it.
			string methodName = MethodBase.GetCurrentMethod().Name;
			TaskLinker tasks = taskLinker(methodName, completeEvent);
			
			// タスクの追加
			tasks.addTask(gachaGetMaster());
			
			return tasks;
		}

		/// <summary>
		/// ガチャ引くを処理
		/// </summary>
		/// <param name="gachaType">ガチャタイプ</param>
		/// <param name="completeEvent">完了後に呼ばれるデリゲート</param>
		/// <returns>IEnumerator</returns>
		public IEnumerator reqLottery(long gachaType, Action<TaskLinker> completeEvent = null)
		{
			// Same wrapping; the draw, with all its updates to Card, Item and User, happens only
			// when the linker runs.
			string methodName = MethodBase.GetCurrentMethod().Name;
			TaskLinker tasks = taskLinker(methodName, completeEvent);
			
			// タスクの追加
			tasks.addTask(gachaLottery(gachaType));
			
			return tasks;
		}

		/// <summary>
		/// ガチャゲージを処理
		/// </summary>
		/// <param name="mstGachaGaugeId">マスタガチャゲージID</param>
		/// <param name="completeEvent">完了後に呼ばれるデリゲート</param>
		/// <returns>IEnumerator</returns>
		public IEnumerator reqLotteryGauge(long mstGachaGaugeId, Action<TaskLinker> completeEvent=null)
		{
			// Same pattern, labelled "reqLotteryGauge".
			string methodName = MethodBase.GetCurrentMethod().Name;
			TaskLinker tasks = taskLinker(methodName, completeEvent);
			
			// タスクの追加
			tasks.addTask(gachaLotteryGauge(mstGachaGaugeId));
			
			return tasks;
		}

		/// <summary>
		/// ガチャ引くで排出されるカードを予め取得
		/// </summary>
		/// <param name="gachaType">ガチャタイプ</param>
		/// <param name="completeEvent">完了後に呼ばれるデリゲート</param>
		/// <returns>IEnumerator</returns>
		public IEnumerator reqGetMstGachaCards(long gachaType, Action<TaskLinker> completeEvent=null)
		{
			// Same pattern, labelled "reqGetMstGachaCards".
			string methodName = MethodBase.GetCurrentMethod().Name;
			TaskLinker tasks = taskLinker(methodName, completeEvent);
			
			// タスクの追加
			tasks.addTask(gachaGetMstGachaCards(gachaType));
			
			return tasks;
		}

		/// <summary>
		/// ガチャ引くで排出されるカードを予め取得
		/// </summary>
		/// <param name="mstGachaId">マスタガチャID</param>
		/// <param name="completeEvent">完了後に呼ばれるデリゲート</param>
		/// <returns>IEnumerator</returns>
		public IEnumerator reqGetMstGachaCardsByMstGachaId(long mstGachaId, Action<TaskLinker> completeEvent=null)
		{
			// Same pattern; its result lands in the same mMstGachaCards field as
			// reqGetMstGachaCards.
			string methodName = MethodBase.GetCurrentMethod().Name;
			TaskLinker tasks = taskLinker(methodName, completeEvent);
			
			// タスクの追加
			tasks.addTask(gachaGetMstGachaCardsByMstGachaId(mstGachaId));
			
			// Returned unstarted; the caller has to enumerate the linker to send the request.
			return tasks;
		}
	}
}
