/*
 * Caches fighter master tables and the player's fighter state received from the server, and hands
 * them out through getters. Each server operation is a coroutine that builds a parameter
 * dictionary, sends it with request, yields once per frame until the WWW finishes, then parses it
 * with result. The parsed data is written into the fields here or passed on to the Item, User,
 * Card and Box singletons. Master tables are stored only through setMasterDatas, which
 * fighterGetMaster calls. The reqX methods wrap one such coroutine in a TaskLinker labelled with
 * the calling method's name. The getters return the stored references directly, so each is null
 * until the call that fills it has run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Ionic.Zlib;

using UnityEngine;

namespace Network
{
	/// <summary>
	/// ファイター関連システムAPI
	/// </summary>
	public class Fighter : NetworkTask<Fighter>
	{
		/// <summary>
		/// ファイターマスタ(配列)
		/// </summary>
		private IList mMstFighters;

		/// <summary>
		/// ファイターグレードマスタ(配列)
		/// </summary>
		private IList mMstFighterGrades;

		/// <summary>
		/// ファイターレベルマスタ(配列)
		/// </summary>
		private IList mMstFighterLevels;

		/// <summary>
		/// ファイターレベル成長率マスタ(配列)
		/// </summary>
		private IList mMstFighterLevelGains;

		/// <summary>
		/// ファイターグレードアップアイテムマスタ(配列)
		/// </summary>
		private IList mMstFighterGradeupItems;

		/// <summary>
		/// ファイターブーストアイテムマスタ(配列)
		/// </summary>
		private IList mMstFighterBoostItems;

		/// <summary>
		/// ファイターパワーアップアイテムポイント(配列)
		/// </summary>
		private IList mMstFighterPowerupPoints;

		/// <summary>
		/// ファイターパワーアップアイテムマスタ(配列)
		/// </summary>
		private IList mMstFighterPowerupItems;

		/// <summary>
		/// 所持しているファイター(配列)
		/// </summary>
		private IList mFighters;

		/// <summary>
		/// ブーストデッキ
		/// </summary>
		private IList mFighterBoostDecks;

		/// <summary>
		/// 所持しているファイターパワーアップアイテム(配列)
		/// </summary>
		private IList mFighterPowerupItems;

		/// <summary>
		/// アイテムボックス内のファイターパワーアップアイテム(配列)
		/// </summary>
		private IList mFighterPowerupItemsInBox;

		/// <summary>
		/// 取得したファイターパワーアップアイテム
		/// </summary>
		private IDictionary mFighterPowerupItem;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public Fighter()
		{
		}

		/// <summary>
		/// ファイターマスタ取得(コルーチン)
		/// </summary>
		/// <returns>IEnumerator.Current fighterMaster</returns>
		public IEnumerator fighterGetMaster()
		{
			// Time.time is taken before the request is sent, so the wait helper measures from the
			// moment of sending rather than from the first poll.
			float requestTime = Time.time;
			// Only a single "key" entry is sent; this endpoint needs no fighter-specific
			// parameter.
			Dictionary<string, object> prm = new Dictionary<string, object> {{"key",string.Empty}};
			WWW www = request("fighter/get_master" ,prm);
			// Polls once per frame: yield return 0 hands control back to the coroutine runner, and
			// waitResponce is given the WWW, the start time and 10f on every pass before isDone is
			// checked again.
			while (!www.isDone) {
				Tools.Misc.waitResponce(www, requestTime, 10f);
				yield return 0;
			}
			// result turns the finished WWW into a keyed dictionary. All eight casts below are
			// evaluated before setMasterDatas runs. If any table is missing (KeyNotFoundException)
			// or is not an IList (InvalidCastException), none of the master fields change.
			Dictionary<string, object> res = result(www);
			setMasterDatas(
				(IList)res["mst_fighter"],
				(IList)res["mst_fighter_grade"],
				(IList)res["mst_fighter_level"],
				(IList)res["mst_fighter_level_gain"],
				(IList)res["mst_fighter_gradeup_item"],
				(IList)res["mst_fighter_boost_item"],
				(IList)res["mst_fighter_powerup_point"],
				(IList)res["mst_fighter_powerup_item"]);
		}

		/// <summary>
		/// ファイター情報取得(コルーチン)
		/// </summary>
		/// <param name="mstFighterIds">マスタファイターIDリスト</param>
		/// <returns>IEnumerator</returns>
		public IEnumerator fighterGetUser(List<long> mstFighterIds)
		{
			float requestTime = Time.time;
			// ToArray copies the id list into an array for the request body; when no ids are
			// given, null is sent for "mst_fighter_ids".
			Dictionary<string, object> prm = new Dictionary<string, object> {
				{"mst_fighter_ids", ((mstFighterIds != null) ? mstFighterIds.ToArray() : null)},
			};
			// A null id list means a full fetch. The cache is cleared before the request, so the
			// merge at the end starts from null instead of the old list, and getFighters returns
			// null while the request is pending.
			if (mstFighterIds == null) {
				mFighters = null;
			}
			WWW www = request("fighter/get_user" ,prm);
			while (!www.isDone) {
				Tools.Misc.waitResponce(www, requestTime, 10f);
				yield return 0;
			}
			Dictionary<string, object> res = result(www);
			// The same id list is passed on, so recordMerge knows which mst_fighter_id records the
			// response covers.
			updateUserDatas(mstFighterIds,(IList)res["fighter"]);
		}

		/// <summary>
		/// ファイターのグレードアップ(コルーチン)
		/// </summary>
		/// <param name="mstFighterId">マスタファイターID</param>
		/// <returns>IEnumerator</returns>
		public IEnumerator fighterGradeup(long mstFighterId)
		{
			float requestTime = Time.time;
			Dictionary<string, object> prm = new Dictionary<string, object> {{"mst_fighter_id", mstFighterId}};
			WWW www = request("fighter/gradeup" ,prm);
			while (!www.isDone) {
				Tools.Misc.waitResponce(www, requestTime, 10f);
				yield return 0;
			}
			Dictionary<string, object> res = result(www);
			// The single "new" record and its id are wrapped in one-element lists to fit
			// recordMerge, which swaps in the server's copy of this one fighter; the returned list
			// becomes the cache.
			mFighters = Tools.Misc.recordMerge(
				new List<long>(new long[]{mstFighterId}), mFighters, new List<object>(new object[]{res["new"]}), "mst_fighter_id");
			// Item state is updated only after the fighter merge succeeds; if result or the merge
			// throws, neither cache changes.
			Item.instance.addItems((IList)res["use_items"], false);
		}

		/// <summary>
		/// ファイターのブースト(コルーチン)
		/// </summary>
		/// <param name="mstFighterId">マスタファイターID</param>
		/// <param name="boostItemInfos">ブーストアイテム情報リスト</param>
		/// <param name="powerupItemInfos">パワーアップアイテム情報リスト</param>
		/// <returns>IEnumerator</returns>
		public IEnumerator fighterBoost(long mstFighterId, IList boostItemInfos, IList powerupItemInfos)
		{
			// The boost and power-up item lists are sent exactly as the caller built them; their
			// element format is not checked here.
			float requestTime = Time.time;
			Dictionary<string, object> prm = new Dictionary<string, object> {
				{"mst_fighter_id"	, mstFighterId},
				{"boost_item_infos"	, boostItemInfos},
				{"powerup_item_infos", powerupItemInfos},
			};
			WWW www = request("fighter/boost" ,prm);
			while (!www.isDone) {
				Tools.Misc.waitResponce(www, requestTime, 10f);
				yield return 0;
			}
			Dictionary<string, object> res = result(www);
			// The boosted fighter is merged by mst_fighter_id first, the same way as in a
			// grade-up.
			mFighters = Tools.Misc.recordMerge(
				new List<long>(new long[]{mstFighterId}), mFighters, new List<object>(new object[]{res["new"]}), "mst_fighter_id");
			// recordGather builds an id list from the mst_item_id of each returned item record, so
			// Item's diff update touches only those items.
			Item.instance.updateUserDatas(Tools.Misc.recordGather((IList)res["item"], "mst_item_id"),(IList)res["item"]);
			// Unlike the fighter, the boost deck and owned power-up items are replaced wholesale
			// with the server's lists rather than merged.
			mFighterBoostDecks = (IList)res["fighter_boost_deck"];
			mFighterPowerupItems = (IList)res["fighter_powerup_items"];
		}

		/// <summary>
		/// リーダーファイター設定(コルーチン)
		/// </summary>
		/// <param name="mstFighterId">マスタファイターID</param>
		/// <returns>IEnumerator</returns>
		public IEnumerator fighterSetLeader(long mstFighterId)
		{
			float requestTime = Time.time;
			Dictionary<string, object> prm = new Dictionary<string, object> {{"mst_fighter_id", mstFighterId}};
			WWW www = request("fighter/set_leader" ,prm);
			while (!www.isDone) {
				Tools.Misc.waitResponce(www, requestTime, 10f);
				yield return 0;
			}
			Dictionary<string, object> res = result(www);
			// Only the user record changes; the fighter cache is not touched, so leader state has
			// to be read from User.
			User.instance.setUserDatas((IDictionary)res["user"]);
		}

		/// <summary>
		/// パワーアップアイテム生成(コルーチン)
		/// </summary>
		/// <param name="cardIds">カードIDリスト</param>
		/// <returns>IEnumerator</returns>
		public IEnumerator fighterPowerupItemGenerate(IList cardIds)
		{
			float requestTime = Time.time;
			// cardIds is sent as given, but it must be a List<long>. After the response it is cast
			// back to that type for Card.updateUserDatas, and any other IList implementation
			// throws InvalidCastException there, after the three power-up fields below have
			// already been replaced.
			Dictionary<string, object> prm = new Dictionary<string, object> {{"card_ids", cardIds}};
			WWW www = request("fighter/powerup_generate" ,prm);
			while (!www.isDone) {
				Tools.Misc.waitResponce(www, requestTime, 10f);
				yield return 0;
			}
			Dictionary<string, object> res = result(www);
			// All three power-up fields are replaced from the response: the owned list, the box
			// list, and the single newly generated item that getFighterPowerupItem returns.
			mFighterPowerupItems = (IList)res["fighter_powerup_items"];
			mFighterPowerupItemsInBox = (IList)res["fighter_powerup_items_in_box"];
			mFighterPowerupItem = (IDictionary)res["fighter_powerup_item"];
			
			// ユーザデータ反映
			Card.instance.updateUserDatas((List<long>)cardIds, (IList)res["cards"]);
			// Item records are diffed by the mst_item_id values gathered from them, as in
			// fighterBoost.
			Item.instance.updateUserDatas(Tools.Misc.recordGather((IList)res["item"], "mst_item_id"),(IList)res["item"]);
			// The unboxing cast needs the value to be a boxed long; a boxed int or a null throws
			// before the unreceived count is set.
			Box.instance.setUnreceivedCount((long)res["unreceived_count"]);
		}

		/// <summary>
		/// パワーアップアイテム売却(コルーチン)
		/// </summary>
		/// <param name="fighterPowerupItemId">ファイターパワーアップアイテムID</param>
		/// <returns>IEnumerator</returns>
		public IEnumerator fighterPowerupItemSale(long fighterPowerupItemId)
		{
			// A sale is identified by the individual fighter_powerup_item_id, not by a master id.
			float requestTime = Time.time;
			Dictionary<string, object> prm = new Dictionary<string, object> {{"fighter_powerup_item_id", fighterPowerupItemId}};
			WWW www = request("fighter/powerup_sale" ,prm);
			while (!www.isDone) {
				Tools.Misc.waitResponce(www, requestTime, 10f);
				yield return 0;
			}
			Dictionary<string, object> res = result(www);
			// Only the owned list is refreshed; mFighterPowerupItemsInBox and mFighterPowerupItem
			// keep their previous values after a sale.
			mFighterPowerupItems = (IList)res["fighter_powerup_items"];
			Item.instance.updateUserDatas(Tools.Misc.recordGather((IList)res["item"], "mst_item_id"),(IList)res["item"]);
		}

		/// <summary>
		/// ファイター・ブーストデッキ・パワーアップ
		/// </summary>
		/// <param name="fighters">ファイター情報</param>
		/// <param name="fighterBoostDecks">ブーストデッキ</param>
		/// <param name="fighterPowerupItems">パワーアップアイテム情報</param>
		/// <param name="fighterPowerupItemsInBox">アイテムボックス内パワーアップアイテム情報</param>
		public void setUserDatas(IList fighters, IList fighterBoostDecks, IList fighterPowerupItems, IList fighterPowerupItemsInBox)
		{
			// Replaces all four user-side lists at once with the caller's references;
			// mFighterPowerupItem and the master tables are left as they are.
			mFighters = fighters;
			mFighterBoostDecks = fighterBoostDecks;
			mFighterPowerupItems = fighterPowerupItems;
			mFighterPowerupItemsInBox = fighterPowerupItemsInBox;
		}

		/// <summary>
		/// ファイター差分反映
		/// </summary>
		/// <param name="mstFighterIds">マスタファイターID</param>
		/// <param name="fighters">ファイター情報</param>
		public void updateUserDatas(List<long> mstFighterIds, IList fighters)
		{
			// Records are matched on mst_fighter_id, and the list recordMerge returns becomes the
			// new cache; fighterGetUser relies on this with its own id list.
			mFighters = Tools.Misc.recordMerge(mstFighterIds, mFighters, fighters, "mst_fighter_id");
		}

		/// <summary>
		/// パワーアップ差分反映
		/// </summary>
		/// <param name="fighterPowerupItemIds">ファイターパワーアップアイテムID</param>
		/// <param name="fighterPowerupItems">パワーアップアイテム情報</param>
		public void updatePowerupItems(List<long> fighterPowerupItemIds, IList fighterPowerupItems)
		{
			// Same merge as updateUserDatas, but keyed on fighter_powerup_item_id because owned
			// power-up items are identified individually.
			mFighterPowerupItems = Tools.Misc.recordMerge(fighterPowerupItemIds, mFighterPowerupItems, fighterPowerupItems, "fighter_powerup_item_id");
		}

		/// <summary>
		/// ファイター情報を設定
		/// </summary>
		/// <param name="mstFighters">ファイター情報</param>
		/// <param name="mstFighterGrades">ファイターグレード情報</param>
		/// <param name="mstFighterLevels">ファイターレベル情報</param>
		/// <param name="mstFighterLevelGains">ファイター成長率情報</param>
		/// <param name="mstFighterGradeUpItem">ファイターグレードアップ情報</param>
		/// <param name="mstFighterBoostItems">ブーストアイテム情報</param>
		/// <param name="mstFighterPowerupPoints">ファイターパワーアップ素材アイテムポイント情報</param>
		/// <param name="mstFighterPowerupItems">ファイターパワーアップアイテム情報</param>
		public void setMasterDatas(IList mstFighters, IList mstFighterGrades, IList mstFighterLevels, IList mstFighterLevelGains, IList mstFighterGradeUpItem, IList mstFighterBoostItems, IList mstFighterPowerupPoints, IList mstFighterPowerupItems)
		{
			// Stored in parameter order. fighterGetMaster passes the response tables in this same
			// order, so reordering the parameters would silently store tables under the wrong
			// getter.
			mMstFighters = mstFighters;
			mMstFighterGrades = mstFighterGrades;
			mMstFighterLevels = mstFighterLevels;
			mMstFighterLevelGains = mstFighterLevelGains;
			mMstFighterGradeupItems = mstFighterGradeUpItem;
			mMstFighterBoostItems = mstFighterBoostItems;
			mMstFighterPowerupPoints = mstFighterPowerupPoints;
			mMstFighterPowerupItems = mstFighterPowerupItems;
		}

		/// <summary>
		/// ユーザーデータをリセットする処理
		/// </summary>
		public void resetUserDatas()
		{
			// Only the owned-fighter list is cleared; boost decks, power-up lists and master
			// tables keep their values.
			mFighters = null;
		}

		/// <summary>
		/// ファイター情報を取得
		/// </summary>
		/// <returns>ファイター情報</returns>
		public IList getMstFighters()
		{
			// This getter and the ones below return the stored reference itself, not a copy, so a
			// caller that changes the list changes the cache.
			return mMstFighters;
		}

		/// <summary>
		/// ファイターグレード情報を取得
		/// </summary>
		/// <returns>ファイターグレード情報</returns>
		public IList getMstFighterGrades()
		{
			return mMstFighterGrades;
		}

		/// <summary>
		/// ファイターレベル情報を取得
		/// </summary>
		/// <returns>ファイターレベル情報</returns>
		public IList getMstFighterLevels()
		{
			return mMstFighterLevels;
		}

		/// <summary>
		/// ファイター成長率情報を取得
		/// </summary>
		/// <returns>ファイター成長率情報</returns>
		public IList getMstFighterLevelGains()
		{
			return mMstFighterLevelGains;
		}

		/// <summary>
		/// ファイターグレードアップ情報を取得
		/// </summary>
		/// <returns>ファイターグレードアップ情報</returns>
		public IList getMstFighterGradeupItems()
		{
			return mMstFighterGradeupItems;
		}

		/// <summary>
		/// ブーストアイテム情報を取得
		/// </summary>
		/// <returns>ブーストアイテム情報</returns>
		public IList getMstFighterBoostItems()
		{
			return mMstFighterBoostItems;
		}

		/// <summary>
		/// ファイターパワーアップ素材アイテムポイント情報を取得
		/// </summary>
		/// <returns>ファイターパワーアップ素材アイテムポイント情報</returns>
		public IList getMstFighterPowerupPoints()
		{
			return mMstFighterPowerupPoints;
		}

		/// <summary>
		/// ファイターパワーアップアイテム情報を取得
		/// </summary>
		/// <returns>ファイターパワーアップアイテム情報</returns>
		public IList getMstFighterPowerupItems()
		{
			return mMstFighterPowerupItems;
		}

		/// <summary>
		/// 所持パワーアップアイテム情報を取得
		/// </summary>
		/// <returns>所持パワーアップアイテム情報</returns>
		public IList getFighterPowerupItems()
		{
			// Reflects whichever of setUserDatas, fighterBoost, power-up generation, sale or
			// updatePowerupItems wrote the field last.
			return mFighterPowerupItems;
		}

		/// <summary>
		/// アイテムボックス内パワーアップアイテム情報を取得
		/// </summary>
		/// <returns>アイテムボックス内パワーアップアイテム情報</returns>
		public IList getFighterPowerupItemsInBox()
		{
			return mFighterPowerupItemsInBox;
		}

		/// <summary>
		/// 取得したパワーアップアイテム情報を取得
		/// </summary>
		/// <returns>取得したパワーアップアイテム情報</returns>
		public IDictionary getFighterPowerupItem()
		{
			// Set only by power-up generation; it stays as the last generated item, even after
			// that item is sold.
			return mFighterPowerupItem;
		}

		/// <summary>
		/// ファイター情報を取得
		/// </summary>
		/// <returns>ファイター情報</returns>
		public IList getFighters()
		{
			return mFighters;
		}

		/// <summary>
		/// ブーストデッキを取得
		/// </summary>
		/// <returns>ブーストデッキ</returns>
		public IList getFighterBoostDecks()
		{
			return mFighterBoostDecks;
		}

		///////////////////////////////////////////////////////////////////////////
		//@req コルーチン関数
		///////////////////////////////////////////////////////////////////////////

		/// <summary>
		/// ファイターマスタをリクエストするルーチン
		/// </summary>
		/// <param name="completeEvent">終了時のイベントハンドラ</param>
		/// <returns>IEnumerator fighterMaster</returns>
		public IEnumerator reqMaster(Action<TaskLinker> completeEvent = null)
		{
			// GetCurrentMethod().Name yields "reqMaster" here, so each linker is labelled with the
			// req method that built it.
			string methodName = MethodBase.GetCurrentMethod().Name;
			TaskLinker tasks = taskLinker(methodName, completeEvent);

			// タスクの追加
			tasks.addTask(fighterGetMaster());

			// reqMaster has no yield, so it runs immediately and returns the linker. Calling
			// fighterGetMaster() above only creates an iterator, and no request is sent until the
			// linker advances it.
			return tasks;
		}

		/// <summary>
		/// ファイターデータをリクエストするルーチン
		/// </summary>
		/// <param name="mstFighterIds">マスタファイターIDリスト</param>
		/// <param name="completeEvent">終了時のイベントハンドラ</param>
		/// <returns>IEnumerator</returns>
		public IEnumerator reqUser(List<long> mstFighterIds, Action<TaskLinker> completeEvent = null)
		{
			// Same wrapping as reqMaster; a null id list passes straight through to
			// fighterGetUser's full-fetch path.
			string methodName = MethodBase.GetCurrentMethod().Name;
			TaskLinker tasks = taskLinker(methodName, completeEvent);
			
			// タスクの追加
			tasks.addTask(fighterGetUser(mstFighterIds));
			
			return tasks;
		}

		/// <summary>
		/// グレードアップリクエストルーチン
		/// </summary>
		/// <param name="mstFighterId">マスタファイターID</param>
		/// <param name="completeEvent">終了時のイベントハンドラ</param>
		/// <returns>IEnumerator</returns>
		public IEnumerator reqGradeup(long mstFighterId, Action<TaskLinker> completeEvent = null)
		{
			// Same pattern; the label here is "reqGradeup".
			string methodName = MethodBase.GetCurrentMethod().Name;
			TaskLinker tasks = taskLinker(methodName, completeEvent);

			// タスクの追加
			tasks.addTask(fighterGradeup(mstFighterId));

			return tasks;
		}

		/// <summary>
		/// ブーストリクエストルーチン
		/// </summary>
		/// <param name="mstFighterId">マスタファイターID</param>
		/// <param name="boostItemInfos">ブーストアイテム情報</param>
		/// <param name="powerupItemInfos">パワーアップアイテム情報</param>
		/// <param name="completeEvent">終了時のイベントハンドラ</param>
		/// <returns>IEnumerator</returns>
		public IEnumerator reqBoost(long mstFighterId, IList boostItemInfos, IList powerupItemInfos, Action<TaskLinker> completeEvent = null)
		{
			// The item lists are captured by the iterator now but sent only when the linker runs
			// it, so changing them in between changes the request.
			string methodName = MethodBase.GetCurrentMethod().Name;
			TaskLinker tasks = taskLinker(methodName, completeEvent);
			
			// タスクの追加
			tasks.addTask(fighterBoost(mstFighterId, boostItemInfos, powerupItemInfos));
			
			return tasks;
		}

		/// <summary>
		/// リーダーファイター変更リクエストルーチン
		/// </summary>
		/// <param name="mstFighterId">マスタファイターID</param>
		/// <param name="completeEvent">終了時のイベントハンドラ</param>
		/// <returns>IEnumerator</returns>
		public IEnumerator reqSetLeader(long mstFighterId, Action<TaskLinker> completeEvent = null)
		{
			// Same pattern; the label here is "reqSetLeader".
			string methodName = MethodBase.GetCurrentMethod().Name;
			TaskLinker tasks = taskLinker(methodName, completeEvent);
			
			// タスクの追加
			tasks.addTask(fighterSetLeader(mstFighterId));
			
			return tasks;
		}

		/// <summary>
		/// パワーアップアイテム生成リクエストルーチン
		/// </summary>
		/// <param name="cardIds">カードIDリスト</param>
		/// <param name="completeEvent">終了時のイベントハンドラ</param>
		/// <returns>IEnumerator</returns>
		public IEnumerator reqGeneratePowerupItem(IList cardIds, Action<TaskLinker> completeEvent = null)
		{
			// The cardIds passed here must be a List<long>, because of the cast inside
			// fighterPowerupItemGenerate.
			string methodName = MethodBase.GetCurrentMethod().Name;
			TaskLinker tasks = taskLinker(methodName, completeEvent);
			
			// タスクの追加
			tasks.addTask(fighterPowerupItemGenerate(cardIds));
			
			return tasks;
		}

		/// <summary>
		/// パワーアップアイテム売却リクエストルーチン
		/// </summary>
		/// <param name="fighterPowerupItemId">ファイターパワーアップアイテムID</param>
		/// <param name="completeEvent">終了時のイベントハンドラ</param>
		/// <returns>IEnumerator</returns>
		public IEnumerator reqSalePowerupItem(long fighterPowerupItemId, Action<TaskLinker> completeEvent = null)
		{
			// Same pattern; the label here is "reqSalePowerupItem".
			string methodName = MethodBase.GetCurrentMethod().Name;
			TaskLinker tasks = taskLinker(methodName, completeEvent);
			
			// タスクの追加
			tasks.addTask(fighterPowerupItemSale(fighterPowerupItemId));
			
			// Returned without running; the caller has to enumerate the linker for the sale
			// request to be sent.
			return tasks;
		}

	}
}
