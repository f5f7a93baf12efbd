/*
 * Holds the item master list and the player's item list. These are filled either by this class's
 * own coroutines or by other tasks through setUserDatas, updateUserDatas and setMasterDatas.
 * itemGetUser sends the requested master ids and merges the returned records into the cache with
 * recordMerge. addItem and addItems then adjust amounts only on the cached records, without a
 * request. The public constants are fixed master and genre ids that callers can match against.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Network {
/**
 * アイテム API
 */
public class Item : NetworkTask<Item>
{//{{{
public const long MST_ITEM_ID_FRIENDP		= 1400L;	/**< とも感度ポイント */
public const long MST_ITEM_ID_GLOVE			= 1401L;	/**< 連続タップポイント */
public const long MST_ITEM_ID_ZENY			= 1300L;	/**< ゼニー */
public const long MST_GENRE_SP_ITEM			= 15L;		/**< 特殊能力薬ジャンル */
public const long MST_GENRE_SP_ITEM_ACTIVE	= 16L;		/**< 使用済特殊能力薬ジャンル */
public const long MST_ITEM_ID_SP_COMBO		= 2000L;	/**< ゲージ増加数UP */
public const long MST_ITEM_ID_SP_TURN		= 2001L;	/**< 行動スピードUP */
public const long MST_ITEM_ID_SP_ATTACK		= 2002L;	/**< 与ダメUP */
public const long MST_ITEM_ID_SP_DEFENCE	= 2003L;	/**< 被ダメDOWN */
public const long MST_ITEM_ID_SP_SPIRITS	= 2004L;	/**< 消費スピリットDOWN */
public const long MST_ITEM_ID_SP_HP			= 2005L;	/**< HPUP */
public const long MST_ITEM_ID_SP_COMBO_START= 2100L;	/**< ゲージ増加数UP */
	
	private IList mMstItems = null;	/**< アイテムマスタ */
	private IList mItems = null;	/**< ユーザアイテム */
	
	public Item()
	{//{{{
	}//}}}
	
	/**
	 * @brief アイテムマスタ取得
	 */
	public IEnumerator itemGetMaster()
	{//{{{
		float requestTime = Time.time;
		var prm = new Dictionary<string, object> {
			{ "key", "" },
		};
		var www = request("item/get_master", prm);
		while(!www.isDone) {
			Tools.Misc.waitResponce(www, requestTime, 10f);
			yield return 0;
		}
		var res = result(www);
		
		setMasterDatas((IList)res["mst_item"]);
	}//}}}
	
	/**
	 * @brief ユーザアイテム取得
	 */
	public IEnumerator itemGetUser(List<long> mstItemIds)
	{//{{{
		float requestTime = Time.time;
		// A null id list is sent as a null parameter, not as an empty array.
		var prm = new Dictionary<string, object> {
			{ "mst_item_ids", mstItemIds?.ToArray() },
		};
		// null を指定した時はクリアする
		if(mstItemIds == null) {
			mItems = null;
		}

		var www = request("item/get_user", prm);
		while(!www.isDone) {
			Tools.Misc.waitResponce(www, requestTime, 10f);
			yield return 0;
		}
		var res = result(www);
		// When the list is null, mItems was already cleared, so the merge starts from nothing.
		// Otherwise recordMerge combines the id list, the cached list and the new records by
		// mst_item_id.
		updateUserDatas(mstItemIds, (IList)res["item"]);
	}//}}}
	
	/**
	 * @brief ユーザアイテム情報の設定
	 */
	public void setUserDatas(IList items)
	{//{{{
		mItems = items;
	}//}}}

	/**
	 * @brief ユーザアイテム情報の更新
	 */
	public void updateUserDatas(List<long> mstItemIds, IList items)
	{//{{{
		mItems = Tools.Misc.recordMerge(mstItemIds, mItems, items, "mst_item_id");
	}//}}}
	
	/**
	 * @brief マスタデータの設定
	 */
	public void setMasterDatas(IList mstItems)
	{//{{{
		mMstItems = mstItems;
	}//}}}

	/**
	 * @brief ユーザデータのリセット
	 */
	public void resetUserDatas()
	{//{{{
		mItems = null;
	}//}}}


	/**
	 * @brief アイテムマスタ情報の取得
	 */
	public IList getMstItems()
	{//{{{
		return mMstItems;
	}//}}}

	/**
	 * @brief ユーザアイテム情報の取得
	 */
	public IList getItems()
	{//{{{
		return mItems;
	}//}}}

	/**
	 * @brief ユーザアイテム加算
	 */
	public void addItem(long mstItemId, long amount)
	{//{{{
		// The as cast gives null both when no record matches and when the match is not a
		// Dictionary<string, object>, and either case throws.
		var item = Tools.Misc.recordSearch(mItems, "mst_item_id", mstItemId) as Dictionary<string, object>;
		if(item == null) {
			throw new System.Exception("mst_item_id not found");
		}
		// A null amount counts as 0, so null plus 5 stores 5. The indexer itself throws
		// KeyNotFoundException if the record has no item_amount key.
		if(item["item_amount"] == null) {
			item["item_amount"] = 0L;
		}
		// The sum is written back into the record that was found, so 7 with an amount of -3 gives
		// 4.
		item["item_amount"] = (long)item["item_amount"] + amount;
	}//}}}
	
	/**
	 * @brief ユーザアイテム加算
	 */
	public void addItems(IList itemInfos, bool use = false)
	{//{{{
		// itemInfos must be a List<object>. Any other list type makes the as cast null, and the
		// foreach then throws.
		foreach(object itemInfo in itemInfos as List<object>) {
			var item = itemInfo as Dictionary<string, object>;
			var amount = (long)item["item_amount"];
			// For consumption the amount is negated, so an entry of 3 subtracts 3 through addItem.
			if(use) {
				amount *= -1;
			}
			addItem((long)item["mst_item_id"], amount);
		}
	}//}}}

	/**
	 * @brief アイテムマスタ取得リクエスト
	 */
	public IEnumerator reqMaster(System.Action<TaskLinker> completeEvent = null)
	{//{{{
		var name = System.Reflection.MethodBase.GetCurrentMethod().Name;
		var task = taskLinker(name, completeEvent);
		task.addTask(itemGetMaster());
		return task;
	}//}}}
	
	/**
	 * @brief ユーザアイテム取得リクエスト
	 */
	public IEnumerator reqUser(List<long> mstItemIds, System.Action<TaskLinker> completeEvent = null)
	{//{{{
		var name = System.Reflection.MethodBase.GetCurrentMethod().Name;
		var task = taskLinker(name, completeEvent);
		task.addTask(itemGetUser(mstItemIds));
		return task;
	}//}}}
}//}}}
}
