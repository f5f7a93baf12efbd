/*
 * Caches the user's deck list and changes it through three server calls. deckGetDeck reads every
 * deck, and deckSetDeck saves one deck's slots. Both replace mDecks with the "deck" list the
 * server returns. deckSetDeck also merges the returned cards into the Card singleton and replaces
 * User data. deckSetActive changes only User data and leaves mDecks untouched. Each req method
 * wraps its coroutine in a TaskLinker keyed by its own name.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Tools;

namespace Network
{
public class Deck : NetworkTask<Deck>
{
	/// <summary>
	/// デッキボーナスのcondition
	/// </summary>
	public enum BonusCondition
	{
		/// <summary>
		/// Numbering starts at 1 and runs in order, so ATTRIBUTE is 2, GRADE is 3, FIGHTER is 4,
		/// LEVEL is 5 and MST_CARD_ID is 6.
		/// </summary>
		RARELITY = 1,
		ATTRIBUTE,
		GRADE,
		FIGHTER,
		LEVEL,
		MST_CARD_ID
	}

	// デッキボーナスのtype
	public enum BonusType
	{
		SPIRIT = 1,
		ATTACK,
		ATTACK_AND_DEFENCE,
		RAINBOW_SPIRIT,
		AVOID_ATTACK,
		ADD_ENEMY_TURN,
		CRITICAL_UP,
		SPIRIT_AND_ENEMY_TURN,
		SKILL_ATTACK,

		// BattleManager の名前（同じ値）
		SPIRIT_BOOST = SPIRIT,
		/// <summary>
		/// Each alias has the same underlying value as its partner, so ATTACK_COR_BY_ATTR == ATTACK
		/// is true and both equal 2. A value read from data compares equal under either name.
		/// </summary>
		ATTACK_COR_BY_ATTR = ATTACK,
		STATUS_BOOST = ATTACK_AND_DEFENCE,
		INCREASE_RAINBOW_SPIRIT_COUNTER = RAINBOW_SPIRIT,
		DAMAGE_MITIGAION = AVOID_ATTACK,
		ADD_TURN_TIME = ADD_ENEMY_TURN,
		STATUS_BOOST_CRITICAL = CRITICAL_UP,
		SP_CORRECTION_AND_REMAIN_TURN_ADD = SPIRIT_AND_ENEMY_TURN,
		SK_ATTACK_CORRECTION = SKILL_ATTACK
	}

	/// <summary>
	/// デッキ最大数
	/// </summary>
	public const long MAX_DECK_ID = 5;

	///// 変数定義

	/// <summary>
	/// ユーザーのデッキ情報の配列
	/// </summary>
	private IList mDecks = null;

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public Deck() {}

///// 通信

	/// <summary>
	/// ユーザー情報の取得
	/// </summary>
	public IEnumerator deckGetDeck()
	{
		float requestTime = Time.time;

		// deck_ids is sent as null, with no client-side filter, and the reply replaces the whole
		// cache.
		Dictionary<string, object> prm = new Dictionary<string, object>(){{"deck_ids", null}};

		WWW www = request("deck/get_deck", prm);

		while(!www.isDone)
		{
			Misc.waitResponce(www, requestTime);

			yield return 0;
		}

		Dictionary<string, object> res = result(www);

		mDecks = (IList)res["deck"];
	}

	/// <summary>
	/// ユーザーのデッキ情報の更新
	/// </summary>
	public IEnumerator deckSetDeck(long deckId, List<object> slotInfos)
	{
		float requestTime = Time.time;

		Dictionary<string, object> prm = new Dictionary<string, object>(){{"deck_id", deckId}, {"slot_infos", slotInfos}};

		WWW www = request("deck/set_deck", prm);

		while(!www.isDone)
		{
			Misc.waitResponce(www, requestTime);

			yield return 0;
		}

		Dictionary<string, object> res = result(www);

		// The local list is not patched by deckId; the server's "deck" list replaces it whole.
		mDecks = (IList)res["deck"];

		// カードを更新
		NetworkTask<Card>.instance.updateUserDatas(Misc.recordGather((IList)res["card"], "card_id"), (IList)res["card"]);

		// 所持チーム編成数を更新
		NetworkTask<User>.instance.setUserDatas((IDictionary)res["user"]);
	}

	/// <summary>
	/// ユーザー情報の設定
	/// </summary>
	public void setUserDatas(IList decks)
	{
		mDecks = decks;
	}

	/// <summary>
	/// ユーザーデータをリセットする。
	/// </summary>
	public void resetUserDatas()
	{
		mDecks = null;
	}

///// 取得系
	/// <summary>
	/// ユーザーのデッキ情報の取得
	/// </summary>
	public IList getDecks()
	{
		return (mDecks);
	}

///// リクエスト系API

	/// <summary>
	/// ユーザーのデッキ情報を更新する
	/// </summary>
	public IEnumerator reqUser(System.Action<TaskLinker> completeEvent = null)
	{
		string key = System.Reflection.MethodBase.GetCurrentMethod().Name;
		TaskLinker tl = taskLinker(key, completeEvent);
		tl.addTask(deckGetDeck());
		return tl;
	}

	/// <summary>
	/// ユーザーのデッキ情報を更新する
	/// </summary>
	/// <param name="deckId">Identifier.</param>
	/// <param name="slotInfos">編成情報</param>
	public IEnumerator reqSetDeck(long deckId, List<object> slotInfos, System.Action<TaskLinker> completeEvent = null)
	{
		string key = System.Reflection.MethodBase.GetCurrentMethod().Name;
		TaskLinker tl = taskLinker(key, completeEvent);
		tl.addTask(deckSetDeck(deckId, slotInfos));
		return tl;
	}

	/// <summary>
	/// 現在使用しているデッキを更新する
	/// </summary>
	/// <returns>The set active deck.</returns>
	/// <param name="mstDeckId">Mst deck identifier.</param>
	/// <param name="completeEvent">Complete event.</param>
	public IEnumerator reqSetActiveDeck(long mstDeckId, System.Action<TaskLinker> completeEvent = null)
	{
		string key = System.Reflection.MethodBase.GetCurrentMethod().Name;
		TaskLinker tl = taskLinker(key, completeEvent);
		// Only queues the coroutine; the active deck is stored on the user record, not in mDecks.
		tl.addTask(deckSetActive(mstDeckId));
		return tl;
	}

	/// <summary>
	/// 現在使用しているデッキの更新
	/// </summary>
	/// <returns>The set active.</returns>
	/// <param name="mstDeckId">Mst deck identifier.</param>
	public IEnumerator deckSetActive(long mstDeckId)
	{
		float requestTime = Time.time;
		
		Dictionary<string, object> prm = new Dictionary<string, object>(){{"active_deck_id", mstDeckId}};
		
		WWW www = request("deck/set_active", prm);
		
		while(!www.isDone)
		{
			Misc.waitResponce(www, requestTime);
			
			yield return 0;
		}
		
		// No deck list comes back here, so getDecks keeps returning the list from the last get or
		// set.
		Dictionary<string, object> res = result(www);
		
		// ユーザー情報を更新
		NetworkTask<User>.instance.setUserDatas((IDictionary)res["user"]);
	}
}
}
