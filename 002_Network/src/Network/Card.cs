using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Tools;

namespace Network
{
/// <summary>
/// Card master data, the player's cards, and the sell, merge and lock calls that change them.
/// </summary>
public class Card : NetworkTask<Card>
{
	/// <summary>
	/// 星1
	/// </summary>
	public const long RARELITY_D = 1;

	/// <summary>
	/// 星2
	/// </summary>
	public const long RARELITY_C = 2;

	/// <summary>
	/// 星3
	/// </summary>
	public const long RARELITY_B = 3;

	/// <summary>
	/// 星4
	/// </summary>
	public const long RARELITY_A = 4;

	/// <summary>
	/// 星5
	/// </summary>
	public const long RARELITY_S = 5;

	///// 変数定義

	/// <summary>
	/// カードのマスタ一覧
	/// </summary>
	private IList mMstCards = null;

	/// <summary>
	/// カードの成長限界値のマスタ一覧
	/// </summary>
	private IList mMstCardGrades = null;

	/// <summary>
	/// カードのグレードマックス値のマスタ一覧
	/// </summary>
	private IList mMstCardGradeMaxes = null;

	/// <summary>
	/// カード強化時のグレードパターンのマスタ一覧
	/// </summary>
	private IList mMstCardGradePatterns = null;

	/// <summary>
	/// カードの必要経験値レベルのマスタ一覧
	/// </summary>
	private IList mMstCardLevels = null;

	/// <summary>
	/// カード強化時のレベル上限獲得経験値のマスタ一覧
	/// </summary>
	private IList mMstCardLevelGains = null;

	/// <summary>
	/// カードのリーダースキルのマスタ一覧
	/// </summary>
	private IList mMstCardLeaderSkills = null;

	/// <summary>
	/// カードの成長限界値の変化を定義するマスタ一覧
	/// </summary>
	private IList mMstCardLeaderSkillGrades = null;

	/// <summary>
	/// カードのスキルを定義するマスタ一覧
	/// </summary>
	private IList mMstCardSkills = null;

	/// <summary>
	/// カードのスキル効果をどう変化させるかを定義するマスタ一覧
	/// </summary>
	private IList mMstCardSkillGrades = null;

	/// <summary>
	/// カードのきらめくチカラのマスタ一覧
	/// </summary>
	private IList mMstCardTwinkles = null;

	/// <summary>
	/// カードのきらめくチカラ発生率のマスタ一覧
	/// </summary>
	private IList mMstCardTwinkleRatios = null;

	/// <summary>
	/// デッキボーナスのマスタ一覧
	/// </summary>
	private IList mMstDeckBonuses = null;

	/// <summary>
	/// カードの一覧情報
	/// </summary>
	private IList mCards = null;

	/// <summary>
	/// 合成の成功配列
	/// (グレード合成では0か1か2)
	/// </summary>
	private long mSuccessLevel = 0;

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public Card() {}

///// 通信

	/// <summary>
	/// マスターの取得
	/// </summary>
	public IEnumerator cardGetMaster()
	{
		float requestTime = Time.time;

		Dictionary<string, object> prm = new Dictionary<string, object>(){{"key", string.Empty}};

		WWW www = request("card/get_master", prm);

		while(!www.isDone)
		{
			Misc.waitResponce(www, requestTime);

			yield return 0;
		}
		Dictionary<string, object> res = result(www);

		// The argument order must match the parameter order of setMasterDatas, since every
		// argument has the same type.
		setMasterDatas(
			(IList)res["mst_card"],
			(IList)res["mst_card_grade"],
			(IList)res["mst_card_grade_max"],
			(IList)res["mst_card_grade_pattern"],
			(IList)res["mst_card_level"],
			(IList)res["mst_card_level_gain"],
			(IList)res["mst_card_leader_skill"],
			(IList)res["mst_card_leader_skill_grade"],
			(IList)res["mst_card_skill"],
			(IList)res["mst_card_skill_grade"],
			(IList)res["mst_card_twinkle"],
			(IList)res["mst_card_twinkle_ratio"],
			(IList)res["mst_deck_bonus"]
		);
	}

	/// <summary>
	/// カード情報を取得する
	/// </summary>
	/// <param name="cardIds">Card identifiers.</param>
	public IEnumerator cardGetUser(List<long> cardIds)
	{
		float requestTime = Time.time;

		// カードIDが指定されてない時はキャッシュを消す
		Dictionary<string, object> prm = new Dictionary<string, object>(){{"card_ids", (cardIds != null) ? cardIds.ToArray() : null}};
		if(cardIds == null){
			mCards = null;
		}

		WWW www = request("card/get_user", prm);

		while(!www.isDone)
		{
			Misc.waitResponce(www, requestTime);

			yield return 0;
		}
		Dictionary<string, object> res = result(www);

		// With null ids the cache was already set to null above, so the merge result is the full
		// list from the response.
		updateUserDatas(cardIds, (IList)res["card"]);
	}

	/// <summary>
	/// 売却
	/// </summary>
	public IEnumerator cardSale(List<long> cardIds)
	{
		float requestTime = Time.time;

		// Unlike cardGetUser, a null list throws here before any request is sent.
		Dictionary<string, object> prm = new Dictionary<string, object>(){{"card_ids", cardIds.ToArray()}};

		WWW www = request("card/sale", prm);

		while(!www.isDone)
		{
			Misc.waitResponce(www, requestTime);

			yield return 0;
		}
		Dictionary<string, object> res = result(www);

		// カードを削除
		Misc.recordDelete(mCards, "card_id", Misc.castObjectList((IList)res["card_ids"]));

		// アイテムを更新
		NetworkTask<Item>.instance.updateUserDatas(Misc.recordGather((IList)res["item"], "mst_item_id"), (IList)res["item"]);
	}

	/// <summary>
	/// グレード合成
	/// </summary>
	public IEnumerator cardComposite(long targetCardId, List<long> materialCardIds)
	{
		float requestTime = Time.time;

		Dictionary<string, object> prm = new Dictionary<string, object>(){{"target_card_id", targetCardId}, {"material_card_ids", materialCardIds.ToArray()}};

		WWW www = request("card/composite", prm);

		while(!www.isDone)
		{
			Misc.waitResponce(www, requestTime);

			yield return 0;
		}
		Dictionary<string, object> res = result(www);

		// 0, 1 or 2 as listed at getSuccessLevel; read by the caller after this task completes.
		mSuccessLevel	= (long)res["success_level"];

		// カードを削除
		Misc.recordDelete(mCards, "card_id", Misc.castObjectList((IList)res["card_ids"]));

		// カードを更新
		mCards = Misc.recordMerge(new List<long>(){targetCardId}, mCards, new List<object>(){res["new"]}, "card_id");

		// アイテムを更新
		NetworkTask<Item>.instance.updateUserDatas(Misc.recordGather((IList)res["item"], "mst_item_id"), (IList)res["item"]);
	}

	/// <summary>
	/// カードロック
	/// </summary>
	public IEnumerator cardProtect(long cardId, bool isProtected)
	{
		float requestTime = Time.time;
		
		// The flag goes to the server as 1 or 0, not as a bool.
		Dictionary<string, object> prm = new Dictionary<string, object>(){{"card_id", cardId}, {"is_protected", ((isProtected) ? 1L : 0L)}};
		
		WWW www = request("card/protect", prm);
		
		while(!www.isDone)
		{
			Misc.waitResponce(www, requestTime);
			
			yield return 0;
		}
		Dictionary<string, object> res = result(www);
		
		// カードを更新
		mCards = Misc.recordMerge(new List<long>(){cardId}, mCards, new List<object>(){res["new"]}, "card_id");
	}

	/// <summary>
	/// ユーザー情報の設定
	/// </summary>
	public void setUserDatas(IList cards)
	{
		mCards = cards;
	}

	/// <summary>
	/// カード更新時の対応
	/// </summary>
	public void updateUserDatas(List<long> cardIds, IList cards)
	{
		// Used by box, deck and card calls alike; the ids say which records in the cache the given
		// list replaces.
		mCards = Misc.recordMerge(cardIds, mCards, cards, "card_id");
	}

	/// <summary>
	/// マスターデータを設定する。
	/// </summary>
	/// <param name="mstCards">マスタのカード</param>
	/// <param name="mstCardGrades">マスタのグレード情報</param>
	/// <param name="mstCardGradeMaxes">マスタのカードグレードMAX情報</param>
	/// <param name="mstCardGradePatterns">マスタのカードグレードパターン</param>
	/// <param name="mstCardLevels">マスタのカードレベル</param>
	/// <param name="mstCardLevelGains">Mst card level gains.</param>
	/// <param name="mstCardLeaderSkills">Mst card leader skills.</param>
	/// <param name="mstCardLeaderSkillGrades">Mst card leader skill grades.</param>
	/// <param name="mstCardSkills">Mst card skills.</param>
	/// <param name="mstCardSkillGrades">Mst card skill grades.</param>
	public void setMasterDatas(IList mstCards, IList mstCardGrades, IList mstCardGradeMaxes, IList mstCardGradePatterns, IList mstCardLevels, 
		IList mstCardLevelGains, IList mstCardLeaderSkills, IList mstCardLeaderSkillGrades, IList mstCardSkills, IList mstCardSkillGrades, IList mstCardTwinkles, IList mstCardTwinkleRatios, IList mstDeckBonuses)
	{
		// All thirteen lists are replaced together, so a null argument clears that master list.
		mMstCards						= mstCards;
		mMstCardGrades					= mstCardGrades;
		mMstCardGradeMaxes				= mstCardGradeMaxes;
		mMstCardGradePatterns			= mstCardGradePatterns;
		mMstCardLevels					= mstCardLevels;

		mMstCardLevelGains				= mstCardLevelGains;

		mMstCardLeaderSkills			= mstCardLeaderSkills;
		mMstCardLeaderSkillGrades		= mstCardLeaderSkillGrades;
		mMstCardSkills					= mstCardSkills;
		mMstCardSkillGrades				= mstCardSkillGrades;

		mMstCardTwinkles				= mstCardTwinkles;

		mMstCardTwinkleRatios			= mstCardTwinkleRatios;

		mMstDeckBonuses					= mstDeckBonuses;
	}

	/// <summary>
	/// ユーザーデータをリセットする。
	/// </summary>
	public void resetUserDatas()
	{
		// Only the owned-card list is cleared; master data and the last success level stay.
		mCards = null;
	}

///// 取得系

	/// <summary>
	/// マスタのカードの取得
	/// </summary>
	public IList getMstCards()
	{
		return mMstCards;
	}

	/// <summary>
	/// カードの成長限界値のマスタ一覧
	/// </summary>
	public IList getMstCardGrades()
	{
		return mMstCardGrades;
	}

	/// <summary>
	/// カードのグレードマックス値のマスタ一覧
	/// </summary>
	public IList getMstCardGradeMaxes()
	{
		return mMstCardGradeMaxes;
	}

	/// <summary>
	/// カード強化時のグレードパターンのマスタ一覧
	/// </summary>
	public IList getMstCardGradePatterns()
	{
		return mMstCardGradePatterns;
	}

	/// <summary>
	/// カードの必要経験値レベルのマスタ一覧
	/// </summary>
	public IList getMstCardLevels()
	{
		return mMstCardLevels;
	}

	/// <summary>
	/// カード強化時のレベル上限獲得経験値のマスタ一覧
	/// </summary>
	public IList getMstCardLevelGains()
	{
		return mMstCardLevelGains;
	}

	/// <summary>
	/// カードのリーダースキルのマスタ一覧
	/// </summary>
	public IList getMstCardLeaderSkills()
	{
		return mMstCardLeaderSkills;
	}

	/// <summary>
	/// カードの成長限界値の変化を定義するマスタ一覧
	/// </summary>
	public IList getMstCardLeaderSkillGrades()
	{
		return mMstCardLeaderSkillGrades;
	}

	/// <summary>
	/// カードのスキルを定義するマスタ一覧
	/// </summary>
	public IList getMstCardSkills()
	{
		return mMstCardSkills;
	}

	/// <summary>
	/// カードのスキル効果をどう変化させるかを定義するマスタ一覧
	/// </summary>
	public IList getMstCardSkillGrades()
	{
		return mMstCardSkillGrades;
	}

	/// <summary>
	/// カードのきらめくチカラのマスタ一覧
	/// </summary>
	public IList getMstCardTwinkles()
	{
		return mMstCardTwinkles;
	}
	
	/// <summary>
	/// カードのきらめくチカラ発生率のマスタ一覧
	/// </summary>
	public IList getMstCardTwinkleRatios()
	{
		return mMstCardTwinkleRatios;
	}
	
	/// <summary>
	/// デッキボーナスのマスタ一覧
	/// </summary>
	public IList getMstDeckBonuses()
	{
		return mMstDeckBonuses;
	}

	/// <summary>
	/// カードの一覧情報
	/// </summary>
	public IList getCards()
	{
		return mCards;
	}

	/// <summary>
	/// グレード合成の結果を取得する
	/// 	0	失敗
	/// 	1	成功
	/// 	2	大成功
	/// </summary>
	/// <returns>The success level.</returns>
	public long getSuccessLevel()
	{
		return mSuccessLevel;
	}

///// リクエスト系API

	/// <summary>
	/// マスターを更新する
	/// </summary>
	public IEnumerator reqMaster(System.Action<TaskLinker> completeEvent = null)
	{
		string key = System.Reflection.MethodBase.GetCurrentMethod().Name;
		TaskLinker tl = taskLinker(key, completeEvent);
		tl.addTask(cardGetMaster());
		return tl;
	}

	/// <summary>
	/// カードを更新する
	/// </summary>
	/// <param name="cardIds">Card identifiers.</param>
	public IEnumerator reqUser(List<long> cardIds, System.Action<TaskLinker> completeEvent = null)
	{
		string key = System.Reflection.MethodBase.GetCurrentMethod().Name;
		TaskLinker tl = taskLinker(key, completeEvent);
		tl.addTask(cardGetUser(cardIds));
		return tl;
	}

	/// <summary>
	/// 売却
	/// </summary>
	public IEnumerator reqSale(List<long> cardIds, System.Action<TaskLinker> completeEvent = null)
	{
		string key = System.Reflection.MethodBase.GetCurrentMethod().Name;
		TaskLinker tl = taskLinker(key, completeEvent);
		tl.addTask(cardSale(cardIds));
		return tl;
	}

	/// <summary>
	/// グレード合成
	/// </summary>
	public IEnumerator reqComposite(long targetCardId, List<long> materialCardIds, System.Action<TaskLinker> completeEvent = null)
	{
		string key = System.Reflection.MethodBase.GetCurrentMethod().Name;
		TaskLinker tl = taskLinker(key, completeEvent);
		tl.addTask(cardComposite(targetCardId, materialCardIds));
		return tl;
	}
	
	/// <summary>
	/// カードロック
	/// </summary>
	public IEnumerator reqProtect(long cardId, bool isProtected, System.Action<TaskLinker> completeEvent = null)
	{
		string key = System.Reflection.MethodBase.GetCurrentMethod().Name;
		TaskLinker tl = taskLinker(key, completeEvent);
		tl.addTask(cardProtect(cardId, isProtected));
		return tl;
	}
}
}
