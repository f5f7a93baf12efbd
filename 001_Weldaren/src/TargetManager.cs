using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Keeps the numbers of one battle that the score, the result and the mission's unique target
/// (mission_unique_target / mission_unique_target_param) are judged on. BattleManager and
/// PuzzleSceneManager report each event here; nothing here changes the battle.
/// </summary>
public class TargetManager : SingletonMonoBehaviour<TargetManager>
{
	private long	mTurnCount;						// 経過ターン数
	private long	mMaxCombo;						// 最大コンボ数
	private long	mMaxComboWithSkill;				// スキルを使ったコンボの最大コンボ数
	private long	mAttack;						// 一撃の最大ダメージ
	private long	mAttackTotal;					// 今の敵に与えたダメージの合計
	private long	mDamageTotal;					// 受けたダメージの合計
	private long	mDamageMax;						// 一撃で受けた最大ダメージ
	private long	mWeakAttackCount;				// 有利属性での攻撃回数
	private long[]	mSkillDamageMax;				// 属性ごとのスキル攻撃の最大ダメージ
	private int		mHp;							// 今のHP
	private int		mMaxHp;							// 最大HP
	private float	mMinHpRate;						// バトル中のHP割合の最小値
	private int[]	mSpiritsNumMax;					// 種類ごとの一度に繋げた最大数
	private long[,]	mSpirits;						// 種類とレベルごとの消したスピリット数
	private long[]	mSpiritsQuantity;				// 属性ごとの獲得スピリット量
	private long	mSkillSpiritCost;				// デッキのスキルの必要スピリット合計
	private bool	mIsFinishSkill;					// スキルでとどめを刺した
	private long	mFinishSkillFighterId;			// とどめのスキルのファイター
	private long	mFinishAttribute;				// とどめの属性
	private long	mFinishCombo;					// とどめのコンボ数

	// 種類の数（RED, GREEN, BLUE, KEY, SP1）とレベルの数
	private const int SPIRIT_TYPES	= Game.Tile.COLORS + 2;
	private const int SPIRIT_LEVELS	= Game.Tile.LEVEL;

	public override void onInitialize()
	{
		mTurnCount				= 0;
		mMaxCombo				= 0;
		mMaxComboWithSkill		= 0;
		mAttack					= 0;
		mAttackTotal			= 0;
		mDamageTotal			= 0;
		mDamageMax				= 0;
		mWeakAttackCount		= 0;
		mSkillDamageMax			= new long[Game.Tile.COLORS];
		mHp						= 0;
		mMaxHp					= 0;
		mMinHpRate				= 1.0f;
		mSpiritsNumMax			= new int[SPIRIT_TYPES];
		mSpirits				= new long[SPIRIT_TYPES, SPIRIT_LEVELS];
		mSpiritsQuantity		= new long[Game.Tile.COLORS];
		mSkillSpiritCost		= 0;
		mIsFinishSkill			= false;
		mFinishSkillFighterId	= 0;
		mFinishAttribute		= -1;
		mFinishCombo			= 0;
	}

	public override void onFinalize()
	{
	}

	//-------------------------------------------------
	// ターン
	public void incrementTurn()
	{
		++mTurnCount;
	}

	public long getTurnCount()
	{
		return mTurnCount;
	}

	//-------------------------------------------------
	// HP
	public void setHp(int hp)
	{
		setHp(hp, mMaxHp);
	}

	public void setHp(int hp, int maxHp)
	{
		mHp		= hp;
		mMaxHp	= maxHp;
		if (0 < mMaxHp) {
			mMinHpRate = Mathf.Min(mMinHpRate, (float)mHp / (float)mMaxHp);
		}
	}

	/// <summary>
	/// Damage taken from one enemy hit.
	/// </summary>
	public void addDamage(int damage)
	{
		mDamageTotal	+= damage;
		mDamageMax		= System.Math.Max(mDamageMax, damage);
	}

	//-------------------------------------------------
	// 攻撃
	/// <summary>
	/// Damage dealt by one hit; keeps the largest.
	/// </summary>
	public void attack(int damage)
	{
		mAttack = System.Math.Max(mAttack, damage);
	}

	public long getAttack()
	{
		return mAttack;
	}

	/// <summary>
	/// The total dealt to the enemy now fought; BattleManager sets it back to 0 for each new enemy.
	/// </summary>
	public void setAttackTotal(long attackTotal)
	{
		mAttackTotal = attackTotal;
	}

	public void addAttackTotal(int damage)
	{
		mAttackTotal += damage;
	}

	public long getAttackTotal()
	{
		return mAttackTotal;
	}

	public void incrementWeakAttack()
	{
		++mWeakAttackCount;
	}

	public void updateMaxCombo(int comboCount)
	{
		mMaxCombo = System.Math.Max(mMaxCombo, comboCount);
	}

	public void updateMaxComboWithSkill(int comboCount)
	{
		mMaxComboWithSkill = System.Math.Max(mMaxComboWithSkill, comboCount);
	}

	public long getMaxCombo()
	{
		return mMaxCombo;
	}

	/// <summary>
	/// A skill hit, by the attribute of its card.
	/// </summary>
	public void skillDamageMax(long attribute, int damage)
	{
		mSkillDamageMax[attribute] = System.Math.Max(mSkillDamageMax[attribute], damage);
	}

	//-------------------------------------------------
	// とどめ（敵のHPが0になった攻撃）
	public void finishSkill()
	{
		mIsFinishSkill = true;
	}

	public void finishSkillFighter(long mstFighterId)
	{
		mFinishSkillFighterId = mstFighterId;
	}

	public void finishAttribute(Game.Tile.Types type)
	{
		mFinishAttribute = (long)type;
	}

	public void finishCombo(int comboCount)
	{
		mFinishCombo = comboCount;
	}

	//-------------------------------------------------
	// スピリット
	/// <summary>
	/// A tap: count is the number of tiles connected to the tapped one. Keeps the largest per
	/// type.
	/// </summary>
	public void CompSpiritsNumMax(Game.Tile.Types type, int level, int count)
	{
		mSpiritsNumMax[(int)type] = System.Math.Max(mSpiritsNumMax[(int)type], count);
	}

	/// <summary>
	/// Tiles erased for spirits, by type and level.
	/// </summary>
	public void addSpirits(Game.Tile.Types type, int level, int num)
	{
		mSpirits[(int)type, level - 1] += num;
	}

	/// <summary>
	/// Spirits gained for the skill gauges, by colour.
	/// </summary>
	public void addSpiritsQuantity(Game.Tile.Types type, int quantity)
	{
		mSpiritsQuantity[(int)type] += quantity;
	}

	public long getSpritsQuantity()
	{
		long quantity = 0;
		foreach (long q in mSpiritsQuantity) {
			quantity += q;
		}
		return quantity;
	}

	/// <summary>
	/// Adds up card_cost, the spirits each skill of the deck (slots 1 to 6) needs.
	/// </summary>
	public void calcSkillSpiritCost()
	{
		mSkillSpiritCost = 0;
		for (int i = 0; i < 6; ++i) {
			IDictionary card = Network.NetworkTask<Network.Mission>.instance.getMaskedCard(i + 1);
			if (card == null) {
				continue;
			}
			mSkillSpiritCost += (long)card["card_cost"];
		}
	}

	/// <summary>
	/// Judges the unique target. param is the number, colour (0 red, 1 green, 2 blue),
	/// mst_fighter_id or gender (0 male, 1 female) that the target names. Type 7 does not exist.
	///  1: clear within param turns              2: max combo of param or more
	///  3: finish with colour param              4: one hit of param damage or more
	///  5: take param damage or less in total    6: clear with param % HP or more
	///  8: finish with a skill                   9: finish in a combo of param or more
	/// 10: param advantage attacks or more      11: gain param spirits or more
	/// 12: connect param spirits at once        13: finish with a skill of fighter param
	/// 14: a skill hit of param damage or more  15: use a skill in a combo of param or more
	/// 16: erase param rainbow spirits or more  17: erase param level 2 spirits or more
	/// 18: deck skill cost of param or less     19: HP never under param %
	/// 20: deal param damage or more in total   21: erase param spirits or more
	/// 22: finish with a skill of a fighter of gender param (mst_fighters "fighter_gender")
	/// 23: take no single hit over param damage
	/// </summary>
	public bool checkTarget(long type, long param)
	{
		switch (type)
		{
		case 1:  return mTurnCount + 1 <= param;
		case 2:  return param <= mMaxCombo;
		case 3:  return mFinishAttribute == param;
		case 4:  return param <= mAttack;
		case 5:  return mDamageTotal <= param;
		case 6:  return 0 < mMaxHp && param <= (long)mHp * 100 / mMaxHp;
		case 8:  return mIsFinishSkill;
		case 9:  return param <= mFinishCombo;
		case 10: return param <= mWeakAttackCount;
		case 11: return param <= getSpritsQuantity();
		case 12: return param <= max(mSpiritsNumMax) + 1;
		case 13: return mIsFinishSkill && mFinishSkillFighterId == param;
		case 14: return param <= max(mSkillDamageMax);
		case 15: return param <= mMaxComboWithSkill;
		case 16: return param <= spirits(-1, Game.Tile.LEVEL);
		case 17: return param <= spirits(-1, 2);
		case 18: return mSkillSpiritCost <= param;
		case 19: return param <= (long)(mMinHpRate * 100);
		case 20: return param <= mAttackTotal;
		case 21: return param <= spirits(-1, 0);
		case 22: return mIsFinishSkill && isFighterGender(mFinishSkillFighterId, param);
		case 23: return mDamageMax <= param;
		}
		return false;
	}

	private long max(long[] values)
	{
		long ret = 0;
		foreach (long v in values) {
			ret = System.Math.Max(ret, v);
		}
		return ret;
	}

	private int max(int[] values)
	{
		int ret = 0;
		foreach (int v in values) {
			ret = System.Math.Max(ret, v);
		}
		return ret;
	}

	/// <summary>
	/// Spirits erased; type -1 is every type, level 0 every level.
	/// </summary>
	private long spirits(int type, int level)
	{
		long ret = 0;
		for (int t = 0; t < SPIRIT_TYPES; ++t) {
			for (int l = 1; l <= SPIRIT_LEVELS; ++l) {
				if ((type < 0 || type == t) && (level == 0 || level == l)) {
					ret += mSpirits[t, l - 1];
				}
			}
		}
		return ret;
	}

	private bool isFighterGender(long mstFighterId, long gender)
	{
		IDictionary fighter = Tools.Misc.recordSearch(Network.NetworkTask<Network.Fighter>.instance.getMstFighters(), "mst_fighter_id", mstFighterId);
		return fighter != null && fighter.Contains("fighter_gender") && (long)fighter["fighter_gender"] == gender;
	}
}
