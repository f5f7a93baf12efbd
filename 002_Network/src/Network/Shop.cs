/*
 * Client for the shop endpoints. It holds the three shop master tables and sends purchases.
 * shopGetMaster fetches and stores the masters, which Pagedata's shop category can also set.
 * shopBuy posts the shop and item ids, then passes the returned user, fighter, item, card, gold
 * and box data to the matching singletons. The req methods wrap each coroutine in a TaskLinker
 * named after the req method.
 */
using System;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;
using Tools;
using UnityEngine;


namespace Network
{
	public partial class Shop : NetworkTask<Shop>
	{

		//-----------------------------------------------
		// NOTICE:
		// デフォルトシップのデータはローカルで生成しているファイルに記載します。
		public const long GEM_SHOP				= 1;			// プレミアムショップ
		public const long CHARACTER_SHOP		= 2;			// キャラクターショップ
		public const long INVENTORY_SHOP		= 3;			// アイテムショップ
		public const long STAMINA_SHOP			= 4;			// スタミナショップ
		public const long SPITEM_MISSION     	= 5;     		// 大事なもの交換
		public const long SPITEM_SHOP    		= 6;     		// 大事なものショップ
		
		//-----------------------------------------------
		private IList mMstShops;					// ショップ
		/// <summary>
		/// The three master lists are always replaced together through setMasterDatas.
		/// </summary>
		private IList mMstShopItems;				// ショップのアイテム
		private IList mMstShopItemSets;				// ショップのアイテムセット
		
		//-----------------------------------------------
		public Shop() {
		}

		public IEnumerator shopGetMaster()
		{
			float requestTime = Time.time;
			
			//-----------------------------------------------
			// リクエスト
			Dictionary<string, object> prm = new Dictionary<string, object>(){
				{"key", string.Empty},
			};
			WWW www = request ("shop/get_master", prm);
			while (!www.isDone) {
				Misc.waitResponce(www, requestTime, 10.0f);
				yield return 0;
			}
			
			//-----------------------------------------------
			// リザルト
			Dictionary<string, object> res = result (www);
			
			// マスタのデータを設定
			setMasterDatas 
			(
				(IList)res["mst_shop"], 
				(IList)res["mst_shop_item"], 
				(IList)res["mst_shop_item_set"]
			);
		}

		/// <summary>
		/// Applies the purchase result in a fixed order: user record, fighters, items, cards, gold
		/// amount, then the box unreceived count. Each response key is read with the dictionary
		/// indexer and cast. A missing key or wrong type therefore throws at that point, leaving
		/// the earlier updates applied and the later ones not. Fighters, items and cards are passed
		/// to updateUserDatas together with ids that Misc.recordGather takes from the same list by
		/// mst_fighter_id, mst_item_id and card_id.
		/// </summary>
		public IEnumerator shopBuy(long mstShopId, long mstShopItemId)
		{
			// Start time passed with 10.0f to Misc.waitResponce on each frame of the wait loop.
			float requestTime = Time.time;
			
			//-----------------------------------------------
			// リクエスト
			Dictionary<string, object> prm = new Dictionary<string, object> (){
				{"mst_shop_id", mstShopId},								// ショップマスタID
				{"mst_shop_item_id", mstShopItemId},					// ショップアイテムマスタID
			};
			WWW www = request ("shop/buy", prm);
			while (!www.isDone) {
				Misc.waitResponce(www, requestTime, 10.0f);
				yield return 0;
			}
			
			//-----------------------------------------------
			// リザルト
			Dictionary<string, object> res = result (www);
			
			//-----------------------------------------------
			// 購入アイテム更新
			NetworkTask<User>.instance.setUserDatas
			(
				(IDictionary)res["user"]
			);
			
			//-----------------------------------------------
			// 武器更新
			NetworkTask<Fighter>.instance.updateUserDatas
			(
				Misc.recordGather((IList)res["fighters"] , "mst_fighter_id"),
				(IList)res["fighters"]
			);

			//-----------------------------------------------
			// アイテム更新
			NetworkTask<Item>.instance.updateUserDatas
			(
				Misc.recordGather((IList)res["items"] , "mst_item_id"),
				(IList)res["items"]
			);
			
			//-----------------------------------------------
			// スキル更新
			NetworkTask<Card>.instance.updateUserDatas
			(
				Misc.recordGather((IList)res["cards"], "card_id"),
				(IList)res["cards"]
			);

			//-----------------------------------------------
			// ゴールドデータ更新
			NetworkTask<User>.instance.setGoldAmount
			(
				(long)res["gold_amount"]
			);
			
			//-----------------------------------------------
			// 受取箱未受取数更新
			NetworkTask<Box>.instance.setUnreceivedCount
			(
				(long)res["unreceived_count"]
			);
		}

		//=============================
		// マスタデータ
		//=============================
		public void setMasterDatas(IList mstShops, IList mstShopItems, IList mstShopItemSets)
		{
			// Stores the references as given. Null is accepted, and the getters then return null.
			mMstShops			= mstShops;
			mMstShopItems		= mstShopItems;
			mMstShopItemSets	= mstShopItemSets;
		}

		public IList getMstShops()
		{
			return mMstShops;
		}

		public IList getMstShopItems()
		{
			return mMstShopItems;
		}

		public IList getMstShopItemSets()
		{
			return mMstShopItemSets;
		}

		//=============================
		// リクエスター
		//=============================
		
		//-----------------------------------------------
		// shop/get_master 「ショップマスター一覧取得」
		public IEnumerator reqMaster(Action<TaskLinker> completeEvent = null)
		{
			// Named reqMaster, the same name Pagedata uses for its master linker.
			string reqName = MethodBase.GetCurrentMethod ().Name;
			TaskLinker taskLinker = this.taskLinker (reqName, completeEvent);

			taskLinker.addTask (shopGetMaster());

			return taskLinker;
		}

		//-----------------------------------------------
		// shop/buy 「ショップで買う」
		public IEnumerator reqBuy(long mstShopId, long mstShopItemId, Action<TaskLinker> completeEvent = null)
		{
			string reqName = MethodBase.GetCurrentMethod ().Name;
			TaskLinker taskLinker = this.taskLinker (reqName, completeEvent);

			// Both ids are captured by the iterator. The shopBuy request is sent only when the
			// iterator is first advanced.
			taskLinker.addTask (shopBuy(mstShopId, mstShopItemId));

			return taskLinker;
		}
	}
}
