/*
 * Static fields carry results from the puzzle battle to the result screens. They hold the user and
 * fighter data from before the update, the previous currency, a clear flag, the score breakdown
 * and the level-animation flags. The instance getters only return these statics, so every instance
 * and any direct static access see the same values.
 */
using UnityEngine;
using System.Collections.Generic;

public class PuzzleSceneData : SingletonMonoBehaviour<PuzzleSceneData> 
{
	// 通信の終了
	public static bool mConnectEnd { get; set; }

	// 更新前のユーザー情報
	static public Dictionary<string,object> mBeforeUpdateUser;

	// 更新前のファイター情報
	static public Dictionary<string,object> mBeforeUpdateFighter;

	// 前回ユーザーの所持通貨
	static public long mBeforeUpdateUserGold;

	// ユニーククエストのクリアフラグ
	static public bool mUniqueTargetIsClear;

	// 討伐数
	static public long mScoreKillEnemy;

	// 消滅数
	static public long mScoreSpirits;

	// 最大コンボ数
	static public long mScoreCombo;

	// 最大ダメージ量
	static public long mScoreDamage;

	// 超過数
	static public long mScoreOverKill;

	// 残HP
	static public long mScoreHp;

	// ターン経過
	static public long mScoreTurn;

	// 合計スコア
	static public long mScoreTotal;

	// 最大コンボ数
	public static long mMaxCombo { get; set; }
	
	// 最大ダメージ量
	public static long mMaxDamage { get; set; }
	
	// ユーザー情報レベルアニメーションフラグ
	static public List<long> mTwinkleFlag;

	// 周回の経過ターン数
	public static long mConsumptionTurn { get; set; }
	
	// アリーナのスコア用のユーザー情報
	static public Dictionary<string,object> mBeforeUpdateArenaUser;
	
	// 連続クエストのスコア用のユーザー情報
	static public Dictionary<string,object> mBeforeUpdateSerialUser;

	//-------------------------------------------------
	// UserInfoWindowがユーザー情報要求時に利用
	public Dictionary<string,object> GetBeforeUpdateUser()
	{
		// Returns the shared dictionary itself, so a caller's changes are seen by every later
		// reader.
		return mBeforeUpdateUser;
	}
	
	//-------------------------------------------------
	// UserInfoWindow及びパーティ編成シーンがエネミー情報要求時に利用
	public Dictionary<string,object> GetBeforeUpdateFighter()
	{
		return mBeforeUpdateFighter;
	}
	
	//-------------------------------------------------
	// ResultWindow、ResultSkipWindowがユニーククエストのクリア情報を要求時に利用
	public bool GetUniqueTargetIsClear()
	{
		return mUniqueTargetIsClear;
	}
	
	//-------------------------------------------------
	// ResultWindow、ResultSkipWindowがスコア情報要求時に利用
	public Dictionary<string,object> GetScore()
	{
		// Packs the eight score statics into a new dictionary under fixed keys. Every call builds
		// a fresh copy, so changing the copy leaves the stored scores untouched.
		Dictionary<string,object> stRet = new Dictionary<string, object>{
			{ "killEnemy", mScoreKillEnemy },
			{ "spirits", mScoreSpirits },
			{ "combo", mScoreCombo },
			{ "damage", mScoreDamage },
			{ "overKill", mScoreOverKill },
			{ "hp", mScoreHp },
			{ "turn", mScoreTurn },
			{ "total", mScoreTotal },
		};

		return stRet;
	}

	//-------------------------------------------------
	// ResultWindow、ResultSkipWindowがユーザー情報レベルアニメーションフラグ要求時に利用
	public List<long> GetTwinkleList()
	{
		// Returns the shared list itself rather than a copy.
		return mTwinkleFlag;
	}
}
