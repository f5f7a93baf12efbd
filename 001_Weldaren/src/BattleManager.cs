/*
 * Runs the arithmetic of a puzzle battle between the player's fighter and one enemy at a time, and
 * keeps the battle icons and marks in step with it. onInitialize reads mission, fighter, card,
 * deck bonus and enemy records from the Network singletons, finds the UI objects by scene path and
 * sets the modifiers to neutral values; the other methods rely on that state. Each attack goes
 * through a calc*Damage method that resets the per-hit scales, layers on attribute, combo, deck,
 * item, leader-skill and active-skill modifiers, and adds calcDamage's result to mDamage.
 * applyPlayerDamage or applyEnemyDamage then takes that total off HP until clear() resets it.
 * Enemy skills are drawn by weighted lottery into a two-entry queue whose head sets the turn
 * countdown. DecrementTurn advances turn-limited effects, and max HP is rebuilt from a base plus
 * leader, friend and item increases, minus any debuff cut.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Singleton holding all battle state for the current stage. Other scripts reach it through
/// SingletonMonoBehaviour&lt;BattleManager&gt;.instance, and it reaches TargetManager,
/// HpGaugeManager, SkillGaugeManager, TurnEffectManager, PuzzleSceneManager and
/// BattleMessageManager the same way.
/// </summary>
public class BattleManager : SingletonMonoBehaviour<BattleManager> {
	
	/// <summary>
	/// Base combo window in seconds. calcComboSpan adds item, ability-mode and rainbow-count
	/// adjustments to it.
	/// </summary>
	private const float COMBO_TIME        = 3f;

    /// <summary>
    /// Denominator for the dodge roll in calcEnemyAttackDamage and the critical roll in
    /// calcSkillAttackDamage. Both rolls sum several ratios on this scale, so a fighter ratio of
    /// 2500 plus a deck ratio of 500 is passed as 3000 against this value.
    /// </summary>
    public const long
        CRITICAL_RATIO = 100000;

    /// <summary>
    /// Battle tuning values decoded from the JSON in the battle_config record. Holds the attribute,
    /// combo, critical, item, spirit and same-character correction values that are read throughout.
    /// </summary>
    private IDictionary mDbConfig;
    private IDictionary mPlayerFighter;
    private IDictionary mEnemyFighter;
    /// <summary>
    /// Current mission round record. Supplies the tutorial flag and round number and, for mission
    /// type 2, the constraint type and critical_weak_correction.
    /// </summary>
    private IDictionary mMissionRound;
    private IDictionary mLeaderSkillGrade;
    private IDictionary mFriendLeaderSkill;
    private IDictionary mFriendLeaderSkillGrade;
    /// <summary>
    /// Parallel six-entry lists indexed by skill slot 0 to 5 and filled from masked cards 1 to 6.
    /// An empty card slot stores null in both lists, so the indexes stay aligned.
    /// </summary>
    private List<object> mSkills;
    private List<object> mSkillGrades;
    /// <summary>
    /// Upcoming enemy skills. onInitialize and resetEnemy fill it with two draws, and
    /// calcEnemyAttackDamage dequeues one and enqueues one, so it holds two entries and its head
    /// drives the turn countdown.
    /// </summary>
    private Queue<IDictionary> mEnemySkillQueue;
    private List<object> mDeckBonuses;
    /// <summary>
    /// Extra enemy turns queued by active skill target 22. getAdditionalEnemyTurnCount hands them
    /// out one per call.
    /// </summary>
    private Queue<int> mAdditionalEnemyTurnCount;

    private int mPlayerAttribute;
    private int mEnemyAttribute;
    private int mMaxPlayerHp;
    /// <summary>
    /// Max HP from the fighter's base, sub and collect stats only. Leader, friend and item
    /// increases and the max-HP debuff are layered on top of it each time max HP is rebuilt.
    /// </summary>
    private int mMaxPlayerHpBuffer;
    private int mMaxEnemyHp;
    private int mPlayerHp;
    private int mEnemyHp;
    /// <summary>
    /// Turns until the enemy acts, set by calcEnemyTurn. getEnemyTurnCount adds
    /// mArenaEnemyTurnCount to it.
    /// </summary>
    private int mEnemyTurnCount;
	/// <summary>
	/// Arena-only extra turns: the head skill's enemy_skill_cost divided by 50. Stays 0 outside the
	/// arena.
	/// </summary>
	private int mArenaEnemyTurnCount;
    /// <summary>
    /// Fighter ability type. Values 10, 17, 19 and 20 select branches for combo span, attack scale,
    /// the HP-threshold attack bonus and the survive check.
    /// </summary>
    private int mPuzzleMode;
    private long mMissionType;
    /// <summary>
    /// Set by resetEnemy. While true, calcEnemyAttackDamage refills the skill queue from the
    /// current enemy's additional lotteries instead of the base lottery.
    /// </summary>
    private bool mIsAdditionalEnemy;
    /// <summary>
    /// Turns left during which the player leader skill (and, on the next field, the friend leader
    /// skill) is frozen. While positive, checkPassiveSkillInvalid fails every passive condition for
    /// that side.
    /// </summary>
    private int mPlayerLeaderSkillInvalidTurn;
    private int mFriendLeaderSkillInvalidTurn;
    /// <summary>
    /// When true, EnemyFirstAttack returns at once. It is set from outside through setIsContinue.
    /// </summary>
    private bool mIsContinue;

	/// <summary>
	/// Operands of calcDamage. Each calc*Damage method rebuilds them before calling calcDamage, so
	/// they describe only the hit being computed.
	/// </summary>
	private int mBaseAttack;
	private int mBaseDefence;
	private int mAttackAttribute;
	/// <summary>
	/// Multiplier from attribute_corrections for the current attacker and defender. clear() sets it
	/// to 0.
	/// </summary>
	private float mWeakCorrection;
	private float mComboCorrection;
	private float mMissionCorrection;
	private float mBuffAttackScale;
	/// <summary>
	/// One-shot enemy attack multiplier set by enemy skill 14. calcDamage uses it on the next enemy
	/// hit and then puts it back to 1.
	/// </summary>
	private float mEnemyBuffAttackScale;
	/// <summary>
	/// Stacking enemy attack multiplier from enemy skill 17, with mEnemyBuffAttackPermanenceCnt
	/// counting the stacks. Both are reset only in clearNewEnemyStart, so they last for the whole
	/// enemy. Example: two uses at attack 1.5 give 2.25.
	/// </summary>
	private float mEnemyBuffAttackScalePermanence;
	/// <summary>
	/// Flat amount added to the base attack in calcDamage. Zeroed after each enemy hit and at the
	/// start of a new enemy.
	/// </summary>
	private int   mEnemySpiritAttackScale;
    private int   mEnemyBuffAttackPermanenceCnt;
	private float mBuffDefenceScale;
	private float mEnemyBuffDefenceScale;
	/// <summary>
	/// Final multiplier on damage after defence is subtracted. It is 0 after a dodge and is reduced
	/// by leader target 2 through 1 - damage_scale.
	/// </summary>
	private float mBuffDamageScale;
	private float mBuffSpiritsScale;
	/// <summary>
	/// Spirit gain multiplier from the spirit debuff. calcSkillPoint applies it to each attribute's
	/// total before rounding, and CheckTurnEffect puts it back to 1 once the debuff ends.
	/// </summary>
	private float mTurnDebuffSpiritsScale;
	private float mPlayerTurnDebuffAttackScale;
	private float mPlayerTurnDebuffDefenceScale;
	private int mRecoverHp;
	private int mEnemyRecoverHp;
	private float mSpAttackScale;
	private float mSpDefenceScale;
	private bool mIsWeak;
	private bool mIsCritical;
	private bool mIsApplyLeaderSkill;
    private bool mIsApplyFriendLeaderSkill;
	/// <summary>
	/// Set when the dodge roll succeeds, so calcDamage returns 0 instead of its usual minimum of 1.
	/// </summary>
	private bool mIsDodgeEnemyAttack;
	/// <summary>
	/// Spirit quantity of a normal attack. calcDamage adds twice this value to attack after all
	/// multipliers.
	/// </summary>
	private int mSkillQuantitiy;
	private int mAdditionalDamage;
	/// <summary>
	/// Record behind the current action: the enemy skill for enemy attacks, the masked card for
	/// skill attacks and null for normal attacks. Passive fighter conditions, active skills and
	/// kill statistics read it.
	/// </summary>
	private IDictionary mUseSkill;
    /// <summary>
    /// Critical and dodge ratios derived from the fighter's total attack and defence in
    /// setFighterBonus. Both are 0 in fixed tutorial rounds.
    /// </summary>
    private int mFighterAttackCriticalRatio;
    private int mFighterDefenceDodgeRatio;
    private bool mIsEnemyChangeAttribute;
	/// <summary>
	/// Attack bonus reserved by active skill 28. It is added to the base attack of the next skill
	/// attack and then zeroed.
	/// </summary>
	private int   mNextSkillAttackAdd;
	/// <summary>
	/// Critical ratio set by active skill 28. The critical roll in calcSkillAttackDamage reads it
	/// and zeroes it right after.
	/// </summary>
	private long  mNextSkillCriticalRatio;
	/// <summary>
	/// Percent-of-current-HP damage from enemy skill 19. While positive, it replaces the computed
	/// enemy damage once and is then zeroed.
	/// </summary>
	private float mPercentageAttackScale;
    /// <summary>
    /// Fixed enemy damage from enemy skill 20. While positive, it replaces the computed enemy
    /// damage once, after any percentage damage, and is then zeroed.
    /// </summary>
    private int   mFixDamage;
    /// <summary>
    /// Critical ratio added by leader targets 10 and 11 during a skill attack, as critical_scale ×
    /// 1000 rounded. Zeroed after the critical roll.
    /// </summary>
    private int mSkillAttackCriticalRatio;

    /// <summary>
    /// Per-attribute attack multiplier for skill attacks, keyed 0 to 2. Each key defaults to 1, and
    /// the ATTACK_COR_BY_ATTR bonus replaces the value for one attribute.
    /// </summary>
    private IDictionary mDeckBonusAttributeAttackScale;
    private int mDeckBonusBaseAttack;
    private int mDeckBonusBaseDefence;
    private float mDeckBonusBuffSpritsScale;
    private long mDeckBonusCriticalRatio;
    private long mDeckBonusBuffDamageRatio;
    private int mDeckBonusEnemyTurnCount;
    private long mDeckBonusRainbowSpiritRatio;
    private float mDeckBonusSkillAttackScale;

    /// <summary>
    /// Damage total for the current action. Each calc*Damage adds to it, apply*Damage takes it off
    /// HP, and clear() resets it.
    /// </summary>
    private int mDamage;
    /// <summary>
    /// Max HP removed by the max-HP debuff. The next field keeps the scale that produced the cut,
    /// so calcMaxHpBuff can recompute it after a leader or friend change.
    /// </summary>
    private int mMaxHpDecrease;
    private float mMaxHpDecreaseScale;
    /// <summary>
    /// Max HP gained from the leader and friend always-active skills, with their scales kept below.
    /// The friend increase is computed from max HP after the leader increase.
    /// </summary>
    private int mLeaderMaxHpIncrease;
    private int mFriendMaxHpIncrease;
    /// <summary>
    /// Max HP added by item 2005. Kept separate because mMaxPlayerHpBuffer excludes it.
    /// </summary>
    private int mSpMaxHpIncerease;
    private float mLeaderMaxHpScale;
    private float mFriendMaxHpScale;

    /// <summary>
    /// Combo count of the current player action. Passive condition_combo checks it, and damage
    /// messages and kill statistics use it.
    /// </summary>
    private int mComboCount;
	/// <summary>
	/// Ability multipliers: mAbilityComboTime scales the combo window in mode 10 and
	/// mAbilityAttackScale multiplies player attack. Both start at 1.
	/// </summary>
	private float mAbilityComboTime;
	private float mAbilityAttackScale;
    private GameObject mAbilityAtkVar;
    private GameObject mAbilitySurvive;
    /// <summary>
    /// Leader mark objects keyed by effect (attack, defence, hp, spirit, critical, atk&amp;cri,
    /// survive, freez) for the player box and, on the next field, the friend box. The keys must
    /// match the ones leaderSkillMark and the apply* methods use.
    /// </summary>
    private IDictionary mLeaderSkillMark;
    private IDictionary mFriendLeaderSkillMark;

    // SPアイテム
    private GameObject mSpItemCombo;
    private GameObject mSpItemEnemy;
    private GameObject mSpItemAttack;
    private GameObject mSpItemDefence;
    private GameObject mSpItemSpirit;
    private GameObject mSpItemHp;

    // アリーナパラメータ
    private GameObject mArenaVsName;

    // リーダースキル表示ボックス
    private GameObject mLeaderSkillBox1;
    private GameObject mLeaderSkillBox2;

    // デッキボーナス表示マーク
    private GameObject mDeckBonusRarelity;
    private GameObject mDeckBonusAttribute;
    private GameObject mDeckBonusFighter;
    private GameObject mDeckBonusGrade;
    private GameObject mDeckBonusLevel;

    // ターン効果表示アイコン
    private GameObject mDropAttribute;
    private GameObject mDebuffSpirit;
    private GameObject mDebuffAttack;
    private GameObject mDebuffDefence;
    private GameObject mDebuffComboTime;
    private GameObject mDebuffHp;

    // 敵効果（状態）表示アイコン
    private GameObject mEnemySkillIconGrid;
    private GameObject mEnemyIconAttackSp;
    private GameObject mEnemyIconAttack;
    private GameObject mEnemyIconDefense;
    private GameObject mEnemyIconHp;
    private GameObject mEnemyIconSkill;

    // アリーナ
    private bool mIsArena;

    public BattleManager()
    {
    }

    // 初期化
	public override void onInitialize() {

        // Mission records are read first because the practice-round checks below and
        // calcMissionConstraintCorrection depend on them.
        mMissionType = Network.NetworkTask<Network.Mission>.instance.getMissionType();
        mMissionRound = Network.NetworkTask<Network.Mission>.instance.getNowPlayMissionRound();
        // mission_is_tutorial defaults to 0 when missing. A value of 1 takes the practice branch
        // below.
        int mMissionRoundNumber = (mMissionRound["mission_is_tutorial"] == null) ? 0 : (int)((long)mMissionRound["mission_is_tutorial"]);
        bool isFixTutorialRound = false;
        mIsAdditionalEnemy = false;

        // バトル設定
        mDbConfig = Network.NetworkTask<Network.Pagedata>.instance.getMstDbConfigByPriority("battle_config");
        // The battle_config record stores its values as a JSON string, so the record is replaced
        // by the decoded dictionary.
        mDbConfig = (IDictionary) Tools.Misc.decodeJson((string)mDbConfig["config_value"]);

        // プレイヤーのフィールドカードとファイター
        IDictionary tempCardfield = Network.NetworkTask<Network.Mission>.instance.getMaskedCard(1);
        mPlayerFighter   = Network.NetworkTask<Network.Mission>.instance.getMaskedFighter();
        // Max HP is the sum of base, sub and collect HP. Current HP starts at the same value and
        // is set to max again once passive skills have run.
        mMaxPlayerHp                          = mPlayerHp = (int)((long)mPlayerFighter["fighter_base_hp"] + (long)mPlayerFighter["fighter_sub_hp"] + (long)mPlayerFighter["fighter_collect_hp"]);
        // Captured before the item HP is added, so later max-HP rebuilds add the item bonus back
        // exactly once.
        mMaxPlayerHpBuffer                    = mMaxPlayerHp;
        mPlayerAttribute                      = (int)((long)tempCardfield["card_attribute_main"]);
        mPuzzleMode                           = (int)((long)mPlayerFighter["fighter_ability_type"]);

		// 練習モードならプレイヤーの属性を上書き
		if ( mMissionRoundNumber == 1 )
		{
			// Practice mode: round 3 uses attribute 1 and any other round uses attribute 0. Rounds
			// 1 to 3 are also fixed tutorial rounds, which turn off deck bonuses, fighter bonuses
			// and deck bonus icons.
			if ( (long)mMissionRound["mission_round_number"] == 3 )
			{
				mPlayerAttribute = 1;
			}
			else
			{
				mPlayerAttribute = 0;
			}

            if ( (long)mMissionRound["mission_round_number"] == 1 ||
                 (long)mMissionRound["mission_round_number"] == 2 ||
                 (long)mMissionRound["mission_round_number"] == 3 )
            {
                isFixTutorialRound = true;
            }
		}
        // Ability multipliers are set before any damage or combo span is computed.
        setFighterAbilityType();

        // デッキボーナス
        mDeckBonuses = Network.NetworkTask<Network.Mission>.instance.getDeckBonuses() as List<object>;
        setDeckBonusValues(isFixTutorialRound);

        // ファイターボーナス
        setFighterBonus(isFixTutorialRound);

        // SPアイテムチェック
        if (true == Network.NetworkTask<Network.Mission>.instance.isUseSp(2005L))
        {
            // Item 2005 raises both max and current HP by sp_hp_correction. The amount is kept so
            // max-HP rebuilds can include it.
            mSpMaxHpIncerease = (int)((long)mDbConfig["sp_hp_correction"]);
            mMaxPlayerHp      += mSpMaxHpIncerease;
            mPlayerHp         += (int)((long)mDbConfig["sp_hp_correction"]);
        }

		// 敵のフィールドカードとスキルルーレット
		IDictionary tempSkillLottery = lotteryEnemySkill();
        mEnemyFighter          = Network.NetworkTask<Network.Mission>.instance.getMaskedMstEnemy();
		mEnemySkillQueue       = new Queue<IDictionary>();
        mMaxEnemyHp            = mEnemyHp = (int)((long)mEnemyFighter["enemy_hp"]);
		mEnemyAttribute        = (int)((long)tempSkillLottery["enemy_skill_attribute_main"]);
		mArenaEnemyTurnCount   = 0;
        mEnemySkillQueue.Enqueue(lotteryEnemySkill());
        mEnemySkillQueue.Enqueue(lotteryEnemySkill());
        IDictionary[] enemySkillQueueArray = mEnemySkillQueue.ToArray();
        // The turn countdown is computed from the queue head, which is the skill the enemy will
        // use first.
        calcEnemyTurn(mEnemyFighter, enemySkillQueueArray[0]);

        // リーダースキル情報
        tempCardfield = Network.NetworkTask<Network.Mission>.instance.getMaskedCard(1);
        IList leaderSkillGradeList = Tools.Misc.recordSearches(Network.NetworkTask<Network.Card>.instance.getMstCardLeaderSkillGrades(), "mst_card_leader_skill_id", (long)tempCardfield["mst_card_leader_skill_id"]);
        // The leader grade lookup caps card_grade at 6, so a card above grade 6 uses the grade 6
        // row.
        mLeaderSkillGrade = Tools.Misc.recordSearch(leaderSkillGradeList, "card_grade", ((long)tempCardfield["card_grade"] > 6) ? 6 : (long)tempCardfield["card_grade"]);
        mFriendLeaderSkill = null;
        mFriendLeaderSkillGrade = null;
        // The friend leader skill comes from masked card 6, and only when the mission has a friend
        // and that card exists. Otherwise both friend fields stay null, which the friend checks
        // below treat as no skill.
        if ( Network.NetworkTask<Network.Mission>.instance.getIsFriend())
        {
            tempCardfield = Network.NetworkTask<Network.Mission>.instance.getMaskedCard(6);
            if ( tempCardfield != null )
            {
                mFriendLeaderSkill      = Tools.Misc.recordSearch(Network.NetworkTask<Network.Card>.instance.getMstCardLeaderSkills(), "mst_card_leader_skill_id", (long)tempCardfield["mst_card_leader_skill_id"]);
                leaderSkillGradeList     = Tools.Misc.recordSearches(Network.NetworkTask<Network.Card>.instance.getMstCardLeaderSkillGrades(), "mst_card_leader_skill_id", (long)tempCardfield["mst_card_leader_skill_id"]);
                mFriendLeaderSkillGrade = Tools.Misc.recordSearch(leaderSkillGradeList, "card_grade", ((long)tempCardfield["card_grade"] > 6) ? 6 : (long)tempCardfield["card_grade"]);
            }
        }

        // 追加ターン数
        mAdditionalEnemyTurnCount = new Queue<int>();

        // 補助スキル情報
        mSkills      = new List<object>();
        mSkillGrades = new List<object>();
        // Slot i reads masked card i+1, so slot 5 is masked card 6, the same card used for the
        // friend leader skill above.
        for ( int i = 0 ; i < 6 ; i++ )
        {
            tempCardfield = Network.NetworkTask<Network.Mission>.instance.getMaskedCard(i + 1);
            if ( tempCardfield == null )
            {
                mSkills     .Add(null);
                mSkillGrades.Add(null);
                continue;
            }
            IDictionary tempskill     = Tools.Misc.recordSearch(Network.NetworkTask<Network.Card>.instance.getMstCardSkills(),      "mst_card_skill_id", (long)tempCardfield["mst_card_skill_id"]);
            IList       tempskilLlist = Tools.Misc.recordSearches(Network.NetworkTask<Network.Card>.instance.getMstCardSkillGrades(), "mst_card_skill_id", (long)tempCardfield["mst_card_skill_id"]);
            IDictionary tempgrade     = Tools.Misc.recordSearch(tempskilLlist, "card_grade", ((long)tempCardfield["card_grade"] > 6) ? 6 : (long)tempCardfield["card_grade"]);
            mSkills     .Add(tempskill);
            mSkillGrades.Add(tempgrade);
        }

        // リーダースキル状態表示マーク
        mLeaderSkillMark       = new Dictionary<string, GameObject>();
        mFriendLeaderSkillMark = new Dictionary<string, GameObject>();

        // Scene objects are found by fixed hierarchy paths. The icon and mark code that follows
        // assumes each path exists.
        mLeaderSkillBox1 = GameObject.Find("UIRoot/RootBackground/LeaderSkillBox1");
        mLeaderSkillBox2 = GameObject.Find("UIRoot/RootBackground/LeaderSkillBox2");

        mLeaderSkillMark["attack"]       = GameObject.Find("UIRoot/RootBackground/LeaderSkillBox1/ATKUp");
        mLeaderSkillMark["defence"]      = GameObject.Find("UIRoot/RootBackground/LeaderSkillBox1/DFEUp");
        mLeaderSkillMark["hp"]           = GameObject.Find("UIRoot/RootBackground/LeaderSkillBox1/HPUp");
        mLeaderSkillMark["spirit"]       = GameObject.Find("UIRoot/RootBackground/LeaderSkillBox1/SpiritUp");
        mLeaderSkillMark["critical"]     = GameObject.Find("UIRoot/RootBackground/LeaderSkillBox1/CRIUp");
        mLeaderSkillMark["atk&cri"]      = GameObject.Find("UIRoot/RootBackground/LeaderSkillBox1/ATK&CRIUp");
        mLeaderSkillMark["survive"]      = GameObject.Find("UIRoot/RootBackground/LeaderSkillBox1/SurviveUp");
        mLeaderSkillMark["freez"]        = GameObject.Find("UIRoot/RootBackground/LeaderSkillBox1/SkillFreezing");

        mFriendLeaderSkillMark["attack"]       = GameObject.Find("UIRoot/RootBackground/LeaderSkillBox2/ATKUp");
        mFriendLeaderSkillMark["defence"]      = GameObject.Find("UIRoot/RootBackground/LeaderSkillBox2/DFEUp");
        mFriendLeaderSkillMark["hp"]           = GameObject.Find("UIRoot/RootBackground/LeaderSkillBox2/HPUp");
        mFriendLeaderSkillMark["spirit"]       = GameObject.Find("UIRoot/RootBackground/LeaderSkillBox2/SpiritUp");
        mFriendLeaderSkillMark["critical"]     = GameObject.Find("UIRoot/RootBackground/LeaderSkillBox2/CRIUp");
        mFriendLeaderSkillMark["atk&cri"]      = GameObject.Find("UIRoot/RootBackground/LeaderSkillBox2/ATK&CRIUp");
        mFriendLeaderSkillMark["survive"]      = GameObject.Find("UIRoot/RootBackground/LeaderSkillBox2/SurviveUp");
        mFriendLeaderSkillMark["freez"]        = GameObject.Find("UIRoot/RootBackground/LeaderSkillBox2/SkillFreezing");

        // Shows the marks matching each leader skill's target. A null friend grade leaves all
        // friend marks hidden.
        leaderSkillMark(mLeaderSkillMark, mLeaderSkillGrade);
        leaderSkillMark(mFriendLeaderSkillMark, mFriendLeaderSkillGrade);

        // SPアイテム表示スプライト
        mSpItemCombo   = GameObject.Find("UIRoot/RootScore/PositionControl/TopGauge/IconPos/GridIcon/SPItemIcon01");
        mSpItemEnemy   = GameObject.Find("UIRoot/RootScore/PositionControl/TopGauge/IconPos/GridIcon/SPItemIcon02");
        mSpItemAttack  = GameObject.Find("UIRoot/RootScore/PositionControl/TopGauge/IconPos/GridIcon/SPItemIcon03");
        mSpItemDefence = GameObject.Find("UIRoot/RootScore/PositionControl/TopGauge/IconPos/GridIcon/SPItemIcon04");
        mSpItemSpirit  = GameObject.Find("UIRoot/RootScore/PositionControl/TopGauge/IconPos/GridIcon/SPItemIcon05");
        mSpItemHp      = GameObject.Find("UIRoot/RootScore/PositionControl/TopGauge/IconPos/GridIcon/SPItemIcon06");

        // アリーナ名表示エリア
        mArenaVsName   = GameObject.Find("UIRoot/RootScore/PositionControl/Arena");

        // All item icons start hidden, then each one is shown if the mission uses its item.
        mSpItemCombo.SetActive(false);
        mSpItemEnemy.SetActive(false);
        mSpItemAttack.SetActive(false);
        mSpItemDefence.SetActive(false);
        mSpItemSpirit.SetActive(false);
        mSpItemHp.SetActive(false);
        mArenaVsName.SetActive(false);

        // SPアイテムアイコン表示
        if (true == Network.NetworkTask<Network.Mission>.instance.isUseSp(2000L))
        {
            mSpItemCombo.SetActive(true);
        }
        if (true == Network.NetworkTask<Network.Mission>.instance.isUseSp(2001L))
        {
            mSpItemEnemy.SetActive(true);
        }
        if (true == Network.NetworkTask<Network.Mission>.instance.isUseSp(2002L))
        {
            mSpItemAttack.SetActive(true);
        }
        if (true == Network.NetworkTask<Network.Mission>.instance.isUseSp(2003L))
        {
            mSpItemDefence.SetActive(true);
        }
        if (true == Network.NetworkTask<Network.Mission>.instance.isUseSp(2004L))
        {
            mSpItemSpirit.SetActive(true);
        }
        if (true == Network.NetworkTask<Network.Mission>.instance.isUseSp(2005L))
        {
            mSpItemHp.SetActive(true);
        }

        // ファイターアビリティ表示スプライト
        mAbilityAtkVar = GameObject.Find("UIRoot/RootScore/PositionControl/AtkVar");
        mAbilityAtkVar.SetActive(false);
        mAbilitySurvive = GameObject.Find("UIRoot/RootScore/PositionControl/Survive");
        mAbilitySurvive.SetActive(false);

        // デッキボーナス表示エリア
        mDeckBonusRarelity  = GameObject.Find("UIRoot/RootScore/PositionControl/TopGauge/IconPos/GridIcon/BonusIcon01");
        mDeckBonusAttribute = GameObject.Find("UIRoot/RootScore/PositionControl/TopGauge/IconPos/GridIcon/BonusIcon02");
        mDeckBonusFighter   = GameObject.Find("UIRoot/RootScore/PositionControl/TopGauge/IconPos/GridIcon/BonusIcon03");
        mDeckBonusGrade     = GameObject.Find("UIRoot/RootScore/PositionControl/TopGauge/IconPos/GridIcon/BonusIcon04");
        mDeckBonusLevel     = GameObject.Find("UIRoot/RootScore/PositionControl/TopGauge/IconPos/GridIcon/BonusIcon05");
        mDeckBonusRarelity.SetActive(false);
        mDeckBonusAttribute.SetActive(false);
        mDeckBonusFighter.SetActive(false);
        mDeckBonusGrade.SetActive(false);
        mDeckBonusLevel.SetActive(false);
        // Deck bonus icons stay hidden in fixed tutorial rounds, matching the bonus values that
        // were left neutral.
        if ( !isFixTutorialRound )
        {
            setDeckBonusIcon();
        }

        // ターン効果アイコンのオブジェクト
        mDropAttribute  = GameObject.Find("UIRoot/RootScore/PositionControl/TopGauge/IconPos/GridIcon/XEfficacyIcon01");
        mDebuffSpirit   = GameObject.Find("UIRoot/RootScore/PositionControl/TopGauge/IconPos/GridIcon/xStatusDownIcon05");
        mDebuffAttack   = GameObject.Find("UIRoot/RootScore/PositionControl/TopGauge/IconPos/GridIcon/xStatusDownIcon03");
        mDebuffDefence  = GameObject.Find("UIRoot/RootScore/PositionControl/TopGauge/IconPos/GridIcon/xStatusDownIcon04");
        mDebuffComboTime= GameObject.Find("UIRoot/RootScore/PositionControl/TopGauge/IconPos/GridIcon/xStatusDownIcon01");
        mDebuffHp       = GameObject.Find("UIRoot/RootScore/PositionControl/TopGauge/IconPos/GridIcon/xStatusDownIcon06");
        mDropAttribute.SetActive(false);
        mDebuffSpirit.SetActive(false);
        mDebuffAttack.SetActive(false);
        mDebuffDefence.SetActive(false);
        mDebuffComboTime.SetActive(false);
        mDebuffHp.SetActive(false);

        // 敵効果アイコンのオブジェクト
        mEnemySkillIconGrid= GameObject.Find("UIRoot/RootCharacter/PositionControl/Enemy/EnemySkillEffectPuzzle/SkillEffectIconGrid");
        // The enemy effect icons are children of the grid found above. SetEnemyBuffIcon and
        // clearNewEnemyStart reposition the grid after toggling them.
        mEnemyIconAttackSp = mEnemySkillIconGrid.transform.FindChild("SkillEffect01").gameObject;
        mEnemyIconAttack   = mEnemySkillIconGrid.transform.FindChild("SkillEffect02").gameObject;
        mEnemyIconDefense  = mEnemySkillIconGrid.transform.FindChild("SkillEffect03").gameObject;
        mEnemyIconHp       = mEnemySkillIconGrid.transform.FindChild("SkillEffect04").gameObject;
        mEnemyIconSkill    = mEnemySkillIconGrid.transform.FindChild("SkillEffect05").gameObject;
        mEnemyIconAttackSp.SetActive(false);
        mEnemyIconAttack.SetActive(false);
        mEnemyIconDefense.SetActive(false);
        mEnemyIconHp.SetActive(false);
        mEnemyIconSkill.SetActive(false);

        // 初期化
        clear();
        // clearNewEnemyStart writes to the enemy icons, so it has to run after they are found.
        clearNewEnemyStart();
        mNextSkillAttackAdd         = 0;
        mNextSkillCriticalRatio     = 0;
        mPlayerLeaderSkillInvalidTurn = 0;
        mFriendLeaderSkillInvalidTurn = 0;
        mIsContinue = false;

        // Debuff scales start neutral. CheckTurnEffect and cancelDebuffAll also reset them to 1.
        mTurnDebuffSpiritsScale = 1f;
        mPlayerTurnDebuffAttackScale = 1f;
        mPlayerTurnDebuffDefenceScale = 1f;
        mEnemySpiritAttackScale = 0;
        mMaxHpDecrease = 0;
        mLeaderMaxHpIncrease = 0;
        mFriendMaxHpIncrease = 0;
        mLeaderMaxHpScale = 0;
        mFriendMaxHpScale = 0;
        mMaxHpDecreaseScale = 0f;
        // Applies target-12 max-HP skills before HP is filled, so the battle starts at the boosted
        // maximum.
        checkApplyAlwaysPassiveSkill();
        mPlayerHp = mMaxPlayerHp;
        SingletonMonoBehaviour<TargetManager>.instance.setHp(mPlayerHp, mMaxPlayerHp);
        // Refreshes the guts marks and the ability bonus for the starting HP.
        checkChangeHp();
        SingletonMonoBehaviour<HpGaugeManager>.instance.resetPlayerGauge();

        // アリーナの処理
        mIsArena = false;
        Dictionary<string, object> temp = Network.NetworkTask<Network.Mission>.instance.getNowPlayMissionStage() as Dictionary<string, object>;
        // A stage counts as arena only when it has mst_mission_event_stage_id and mission_is_arena
        // equals 1. calcEnemyAttackDamage repeats the same test.
        if ( temp.ContainsKey("mst_mission_event_stage_id") && (long)temp["mission_is_arena"] == 1)
        {
            mIsArena = true;
            Dictionary<string, object> temp2 = Network.NetworkTask<Network.Mission>.instance.getMaskedMstEnemy() as Dictionary<string, object>;
            mArenaVsName.transform.FindChild("Vs/VsName").GetComponent<UILabel>().text = (string)temp2["enemy_name"];
            mArenaVsName.SetActive(true);

            // In the arena, extra turns come from the first queued skill's cost.
            calcArenaEnemyTurn((int)((long)enemySkillQueueArray[0]["enemy_skill_cost"]));
        }

        // アリーナパラメータ非表示
        if ( !mIsArena )
        {
            // Outside the arena, the level and value labels on the enemy icons are hidden. In the
            // arena, setEnemyArenaBonusIcon fills them from the arena user's bonuses instead.
            mEnemyIconAttack.transform.FindChild("Lv").gameObject.SetActive(false);
            mEnemyIconDefense.transform.FindChild("Lv").gameObject.SetActive(false);
            mEnemyIconHp.transform.FindChild("Lv").gameObject.SetActive(false);
            mEnemyIconAttack.transform.FindChild("AtkVar").gameObject.SetActive(false);
            mEnemyIconDefense.transform.FindChild("DefVar").gameObject.SetActive(false);
            mEnemyIconHp.transform.FindChild("HPVar").gameObject.SetActive(false);
        }
        // アリーナパラメータ表示
        else
        {
            setEnemyArenaBonusIcon();
        }
    }

    // 終了時に呼び出される
    public override void onFinalize() {
	}

    /// <summary>
    /// Sets the turns until the enemy's next skill: enemy_skill_execute_turn plus the skill's
    /// enemy_skill_turn (0 if absent), plus one with item 2001, plus the deck bonus turns. Example:
    /// 3 + 1 + 1 + 2 = 7.
    /// </summary>
    private void calcEnemyTurn(IDictionary enemyFighter, IDictionary enemySkill)
    {
        long enemy_skill_execute_turn = (long)enemyFighter["enemy_skill_execute_turn"];
        long enemy_skill_turn         = ( enemySkill.Contains("enemy_skill_turn") ) ? (long)enemySkill["enemy_skill_turn"] : (long)0;
        mEnemyTurnCount = (int)(enemy_skill_execute_turn + enemy_skill_turn);

        // SPアイテムチェック
        if (true == Network.NetworkTask<Network.Mission>.instance.isUseSp(2001L))
        {
            ++mEnemyTurnCount;
        }

        // デッキボーナス補正
        mEnemyTurnCount += mDeckBonusEnemyTurnCount;
    }
	
	/// <summary>
	/// Uses integer division, so a cost of 120 gives 2 extra turns and any cost below 50 gives
	/// none.
	/// </summary>
	private void calcArenaEnemyTurn(int enemySkillCost)
	{
		mArenaEnemyTurnCount = enemySkillCost / 50;
	}

    /// <summary>
    /// Returns the mission constraint multiplier. It is 1 unless the mission type is 2, the
    /// constraint type is 1, the hit is weak and the round has critical_weak_correction; in that
    /// case it returns that value and also forces mIsCritical. mIsWeak must therefore already be
    /// set for this hit.
    /// </summary>
    private float calcMissionConstraintCorrection()
    {
        if (mMissionType.Equals(2L))
        {
            int missionConstraintType = (int) ((long) mMissionRound["mission_constraint_type"]);
            switch (missionConstraintType)
            {
                case 1: // 有利属性で攻撃するとクリティカルダメージ
                    if (mIsWeak && mMissionRound.Contains("critical_weak_correction"))
                    {
                        mIsCritical = true;
                        return (float) (double) mMissionRound["critical_weak_correction"];
                    }
                    break;
            }
            return 1.0f;
        }

        return 1.0f;
    }

	/// <summary>
	/// Looks up an attribute multiplier: the table row is the attacker and the column the defender,
	/// and the cell is an index into attribute_corrections. Example: attacker 1 against defender 2
	/// gives index 2, and attacker 0 against 0 gives index 1. The index-2 cells are exactly the
	/// pairs isAttributeWeak reports as weak. Attributes outside 0 to 2 throw.
	/// </summary>
	private float calcAttributeAttackCorrection(int attackerAttribute, int defenderAttribute)
	{
		int[,] attributeTable = { { 1, 2, 0 },
								  { 0, 1, 2 },
								  { 2, 0, 1 } };

        IList attributeCorrections = (IList) mDbConfig["attribute_corrections"];
        return (float)(double) attributeCorrections[attributeTable[attackerAttribute, defenderAttribute]];
	}
	
	/// <summary>
	/// True only for attacker-defender pairs 0-1, 1-2 and 2-0.
	/// </summary>
	private bool isAttributeWeak(int attackerAttribute, int defenderAttribute)
	{
		bool[,] isWeak = { { false, true, false  },
						   { false, false, true  },
						   { true, false, false  } };
	
		return isWeak[attackerAttribute, defenderAttribute];
	}

    /// <summary>
    /// Draws a weighted entry from the base enemy skill lotteries and returns the masked enemy
    /// skill with that id.
    /// </summary>
    private IDictionary lotteryEnemySkill()
    {
        IDictionary enemySkillLottery = Tools.Misc.recordLottery( Network.NetworkTask<Network.Mission>.instance.getMstEnemySkillLotterys(), "weight");
        return Tools.Misc.recordSearch( Network.NetworkTask<Network.Mission>.instance.getMaskedMstEnemySkills(), "mst_enemy_skill_id", (long)enemySkillLottery["mst_enemy_skill_id"] );
    }

    /// <summary>
    /// Same draw for an additional enemy, using that enemy's own lotteries and skill lookup.
    /// </summary>
    private IDictionary lotteryEnemySkill(long mstEnemyId)
    {
        IDictionary enemySkillLottery = Tools.Misc.recordLottery( Network.NetworkTask<Network.Mission>.instance.getAdditionalMstEnemySkillLotterys(mstEnemyId), "weight");
        return Network.NetworkTask<Network.Mission>.instance.getAdditionalMstEnemySkill( (long)enemySkillLottery["mst_enemy_skill_id"] );
    }

    /// <summary>
    /// Maps combo count to a combo_corrections entry: 2 to 9 use index 0, 10 to 19 index 1, 20 to
    /// 29 index 2, 30 to 39 index 3, and 40 or more index 4. Counts of 0 or 1 give 1. Example: 25
    /// combos use index 2.
    /// </summary>
    private float calcComboCorrection(int comboCount)
    {
        IList combocorrections = (IList) mDbConfig["combo_corrections"];
        if (2 <= comboCount && comboCount <= 9)
        {
            return (float)(double)combocorrections[0];
        }
        else if (10 <= comboCount && comboCount <= 19)
        {
            return (float)(double)combocorrections[1];
        }
        else if (20 <= comboCount && comboCount <= 29)
        {
            return (float) (double)combocorrections[2];
        }
        else if (30 <= comboCount && comboCount <= 39)
        {
            return (float) (double)combocorrections[3];
        }
        else if (40 <= comboCount)
        {
            return (float)(double)combocorrections[4];
        }

        return 1.0f;
    }

    // ターン更新
    public void DecrementTurn()
    {

        // ターン経過で終了する効果に関するターン加算処理
        LeaderSkillInvalidDecrementTurn();
        // Counters advance before CheckTurnEffect, so an effect that ends this turn has its scales
        // restored in the same call. Leader freeze counts were lowered just before.
        SingletonMonoBehaviour<SkillGaugeManager>.instance.DecrementTurn();
        SingletonMonoBehaviour<TurnEffectManager>.instance.ElapseTurn();

        // ターン効果のエフェクトをあったら反映
        CheckTurnEffect();

        // 常時自動発動の反映
        checkApplyAlwaysPassiveSkill();

        // デバフアイコン更新
        SetTurnIcon(mDropAttribute,   SingletonMonoBehaviour<TurnEffectManager>.instance.GetTurn(TurnEffect.Types.COLOR));
        // Each icon shows the remaining turns reported by TurnEffectManager and hides at 0.
        SetTurnIcon(mDebuffSpirit,    SingletonMonoBehaviour<TurnEffectManager>.instance.GetTurn(TurnEffect.Types.SPI_CHARGE_DOWN));
        SetTurnIcon(mDebuffAttack,    SingletonMonoBehaviour<TurnEffectManager>.instance.GetTurn(TurnEffect.Types.ATK_DOWN));
        SetTurnIcon(mDebuffDefence,   SingletonMonoBehaviour<TurnEffectManager>.instance.GetTurn(TurnEffect.Types.DEF_DOWN));
        SetTurnIcon(mDebuffComboTime, SingletonMonoBehaviour<TurnEffectManager>.instance.GetTurn(TurnEffect.Types.COMBO_TIME_DOWN));
        SetTurnIcon(mDebuffHp,        SingletonMonoBehaviour<TurnEffectManager>.instance.GetTurn(TurnEffect.Types.MAX_HP_DOWN));
    }

    /// <summary>
    /// Lowers each positive freeze count by one and updates its CountVar label, hiding the freeze
    /// mark when the count reaches 0. Counts already at 0 are left alone.
    /// </summary>
    private void LeaderSkillInvalidDecrementTurn()
    {
        if (mPlayerLeaderSkillInvalidTurn > 0)
        {
            mPlayerLeaderSkillInvalidTurn--;
            ((GameObject) mLeaderSkillMark["freez"]).transform.FindChild("CountVar").GetComponent<UILabel>().text = mPlayerLeaderSkillInvalidTurn.ToString();
            if (mPlayerLeaderSkillInvalidTurn <= 0)
            {
                ((GameObject) mLeaderSkillMark["freez"]).SetActive(false);
            }
        }
        if (mFriendLeaderSkillInvalidTurn > 0)
        {
            mFriendLeaderSkillInvalidTurn--;
            ((GameObject) mFriendLeaderSkillMark["freez"]).transform.FindChild("CountVar").GetComponent<UILabel>().text = mFriendLeaderSkillInvalidTurn.ToString();
            if (mFriendLeaderSkillInvalidTurn <= 0)
            {
                ((GameObject) mFriendLeaderSkillMark["freez"]).SetActive(false);
            }
        }
    }

    // 属性ドロップターン効果時のアイコン切り替え
    private void SetDropAttribute(long[] ratios)
    {
        // Picks the index of the largest ratio. Ties keep the earlier index, and all zeros give 0,
        // so the R icon shows. Example: [20, 50, 30] selects index 1, G.
        long maxRatio = 0;
        int maxRatioIndex = 0;
        for (int i = 0; i < ratios.Length; i++)
        {
            if (maxRatio < ratios[i])
            {
                maxRatio = ratios[i];
                maxRatioIndex = i;
            }
        }

        // All three icons are hidden first, so only the chosen one stays visible.
        mDropAttribute.transform.FindChild("IconR").gameObject.SetActive(false);
        mDropAttribute.transform.FindChild("IconG").gameObject.SetActive(false);
        mDropAttribute.transform.FindChild("IconB").gameObject.SetActive(false);

        string attributename = string.Empty;
        switch (maxRatioIndex)
        {
            case 0: attributename = "R"; break;
            case 1: attributename = "G"; break;
            case 2: attributename = "B"; break;
        }
        mDropAttribute.transform.FindChild("Icon" + attributename).gameObject.SetActive(true);
    }

    /// <summary>
    /// These setters are reset to 1 by CheckTurnEffect and cancelDebuffAll. calcSkillPoint reads
    /// the spirit scale and calcDamage reads the attack and defence scales.
    /// </summary>
    public void SetDebuffSpiritScale(float spiScale)
    {
        mTurnDebuffSpiritsScale = spiScale;
    }
    public void SetDebuffAttackScale(float atkScale)
    {
        mPlayerTurnDebuffAttackScale = atkScale;
    }
    public void SetDebuffDefenceScale(float defScale)
    {
        mPlayerTurnDebuffDefenceScale = defScale;
    }

    /// <summary>
    /// For each turn effect type that is no longer active, restores the neutral value. Active
    /// effects are left as they were set.
    /// </summary>
    private void CheckTurnEffect()
    {
        if (!SingletonMonoBehaviour<TurnEffectManager>.instance.IsTurnEffect(TurnEffect.Types.COLOR))
        {
            // When the color effect is over, three zero ratios are passed to setColorRatios.
            long[] ratios = new long[3];
            SingletonMonoBehaviour<PuzzleSceneManager>.instance.getTileController().setColorRatios(ratios);
        }

        if (!SingletonMonoBehaviour<TurnEffectManager>.instance.IsTurnEffect(TurnEffect.Types.SPI_CHARGE_DOWN))
        {
            SetDebuffSpiritScale(1.0f);
        }

        if (!SingletonMonoBehaviour<TurnEffectManager>.instance.IsTurnEffect(TurnEffect.Types.ATK_DOWN))
        {
            SetDebuffAttackScale(1.0f);
        }
        
        if (!SingletonMonoBehaviour<TurnEffectManager>.instance.IsTurnEffect(TurnEffect.Types.DEF_DOWN))
        {
            SetDebuffDefenceScale(1.0f);
        }

        if (!SingletonMonoBehaviour<TurnEffectManager>.instance.IsTurnEffect(TurnEffect.Types.COMBO_TIME_DOWN))
        {
            SingletonMonoBehaviour<PuzzleSceneManager>.instance.setComboTimerScale(1.0f);
        }

        if (!SingletonMonoBehaviour<TurnEffectManager>.instance.IsTurnEffect(TurnEffect.Types.MAX_HP_DOWN))
        {
            mMaxHpDecrease = 0;
            // Without the max-HP debuff, max HP is rebuilt from the base plus leader, friend and
            // item increases, and current HP is clamped to the new max.
            mMaxPlayerHp = mMaxPlayerHpBuffer + mLeaderMaxHpIncrease + mFriendMaxHpIncrease+ mSpMaxHpIncerease;
            mPlayerHp = Mathf.Min(mPlayerHp, mMaxPlayerHp);
            SingletonMonoBehaviour<TargetManager>.instance.setHp(mPlayerHp, mMaxPlayerHp);
            checkChangeHp();
            SingletonMonoBehaviour<HpGaugeManager>.instance.resetPlayerGauge();
        }
    }

    // 各バフ・デバフターンの効果のアイコン切り替え
    public void SetTurnIcon(GameObject go, int turn)
    {
        // A turn of 0 or less hides the icon. The parent grid is then repositioned so the visible
        // icons close any gaps.
        go.transform.FindChild("TurnVar").GetComponent<UILabel>().text = turn.ToString();
        if (turn <= 0)
        {
            go.SetActive(false);
        }
        else
        {
            go.SetActive(true);
        }
        go.transform.parent.GetComponent<UIGrid>().Reposition();
    }

	/// <summary>
	/// Returns false while the side's leader skill is frozen. isPlayer selects the player or friend
	/// counter.
	/// </summary>
	private bool checkPassiveSkillInvalid(bool isPlayer)
	{
        Debug.Log(string.Format("mPlayerLeaderSkillInvalidTurn : {0}", mPlayerLeaderSkillInvalidTurn ));
        Debug.Log(string.Format("mFriendLeaderSkillInvalidTurn : {0}", mFriendLeaderSkillInvalidTurn ));
        if (isPlayer)
        {
            if (mPlayerLeaderSkillInvalidTurn > 0)
            {
                return false;
            }
        }
        else
        {
            if (mFriendLeaderSkillInvalidTurn > 0)
            {
                return false;
            }
        }
		
		return true;
	}
	
	/// <summary>
	/// Checks a passive skill's conditions in order and returns false at the first failure: freeze,
	/// attribute, HP fraction range, HP threshold, equipped fighter, then combo count. It reads
	/// mAttackAttribute, mUseSkill and mComboCount, so the calling calc* method must set those
	/// first.
	/// </summary>
	private bool checkPassiveSkillCondition(IDictionary skillGrade, bool isPlayer)
	{
		if (!checkPassiveSkillInvalid(isPlayer))
		{
			return false;
		}
		
		// 属性で発動するか判定する
		if (skillGrade.Contains("condition_attribute1") ||
			skillGrade.Contains("condition_attribute2") ||
			skillGrade.Contains("condition_attribute3"))
		{
			// When any attribute condition is present, at least one of them must equal the
			// attacking attribute.
			bool isAttributeValid = false;
			
			if (skillGrade.Contains("condition_attribute1") && (long)skillGrade["condition_attribute1"] == mAttackAttribute)
			{
				isAttributeValid = true;
			}
			if (skillGrade.Contains("condition_attribute2") && (long)skillGrade["condition_attribute2"] == mAttackAttribute)
			{
				isAttributeValid = true;
			}
			if (skillGrade.Contains("condition_attribute3") && (long)skillGrade["condition_attribute3"] == mAttackAttribute)
			{
				isAttributeValid = true;
			}
			
			// 属性が一致しないなら
			if (!isAttributeValid)
			{
				return false;
			}
		}
		
		// 現在のHPが何パーセント以下であれば発動するか判定する
		if (skillGrade.Contains("condition_hp_min") && skillGrade.Contains("condition_hp_max"))
		{
			// Both bounds are inclusive. Example: min 0 and max 0.5 with 400 of 1000 HP gives 0.4,
			// which passes.
			float mPlayerHpScale = (float)mPlayerHp / (float)mMaxPlayerHp;
			
			// HPが条件を満たしてないなら
			if (mPlayerHpScale < (float)(double)skillGrade["condition_hp_min"])
			{
				return false;
			}
			if (mPlayerHpScale > (float)(double)skillGrade["condition_hp_max"])
			{
				return false;
			}
		}

		// HP must be at least max HP × condition_hp, truncated. Example: 1000 × 0.3 = 300, so 299
		// HP fails.
		if ( skillGrade.Contains("condition_hp") )
		{
			int decHp = (int)(mMaxPlayerHp * (double)skillGrade["condition_hp"]);
			if ( mPlayerHp < decHp )
			{
				return false;
			}
		}
		
		// 装備させたキャラクターのIDを取得し、その値で発動するか判定する
		if (skillGrade.Contains("condition_fighter"))
		{
			// The fighter condition is checked only when the current action has an
			// mst_equip_fighter_id. When mUseSkill is null or lacks that key, the condition
			// passes.
			if ( (object)mUseSkill != null && mUseSkill.Contains("mst_equip_fighter_id") )
			{
				if ( (long)mUseSkill["mst_equip_fighter_id"] != (long)skillGrade["condition_fighter"] )
				{
					return false;
				}
			}
		}
		
		// コンボ数で発動するか判定する
		if (skillGrade.Contains("condition_combo") && mComboCount < (long)skillGrade["condition_combo"])
		{
			return false;
		}
		
		return true;
	}

    // リーダーカードスキルのマークオブジェクトをアクティベートする

    private void leaderSkillMark ( IDictionary markObjects, IDictionary skillGrade )
    {
        // リセット
        ((GameObject) markObjects["attack"]).SetActive(false);
        ((GameObject) markObjects["defence"]).SetActive(false);
        ((GameObject) markObjects["hp"]).SetActive(false);
        ((GameObject) markObjects["spirit"]).SetActive(false);
        ((GameObject) markObjects["critical"]).SetActive(false);
        ((GameObject) markObjects["atk&cri"]).SetActive(false);
        ((GameObject) markObjects["survive"]).SetActive(false);
        ((GameObject) markObjects["freez"]).SetActive(false);

        // リーダースキルを保持していない場合
        if ( null == skillGrade )
        {
            return;
        }

        // スキル対象
        long cardSkillTarget = ( (long) skillGrade["card_skill_target"] );
        switch ( cardSkillTarget )
        {
            case 1:     // ATK(1)
                ((GameObject) markObjects["attack"]).SetActive(true);
                break;
            case 2:     // DFE(1)
                ((GameObject) markObjects["defence"]).SetActive(true);
                break;
            case 4:     // ATK(2)
                ((GameObject) markObjects["attack"]).SetActive(true);
                break;
            case 5:     // Spi
                ((GameObject) markObjects["spirit"]).SetActive(true);
                break;
            case 7:     // HP
                ((GameObject) markObjects["hp"]).SetActive(true);
                break;
            case 8:     // ガッツ：生存確率
                ((GameObject) markObjects["survive"]).SetActive(true);
                break;
            case 9:     // ATK(2)
                ((GameObject) markObjects["attack"]).SetActive(true);
                break;
            case 10:    // ATK&CRI(2)
                // Target 10 shows the combined mark only when attack_scale and critical_scale both
                // exceed 1. Otherwise the first of attack, critical or spirit scale above 1 picks
                // the mark.
                if ( skillGrade.Contains("attack_scale")   && skillGrade.Contains("critical_scale") &&
                     (float)(double)skillGrade["attack_scale"] > 1.0f && (float) (double)skillGrade["critical_scale"] > 1.0f )
                {
                    ((GameObject) markObjects["atk&cri"]).SetActive(true);
                }
                else
                {
                    if ( skillGrade.Contains("attack_scale") && (float)(double)skillGrade["attack_scale"] > 1.0f )
                    {
                        ((GameObject) markObjects["attack"]).SetActive(true);
                    }
                    else if ( skillGrade.Contains("critical_scale") && (float)(double)skillGrade["critical_scale"] > 1.0f )
                    {
                        ((GameObject) markObjects["critical"]).SetActive(true);
                    }
                    else if ( skillGrade.Contains("spirits_scale") && (float)(double)skillGrade["spirits_scale"] > 1.0f )
                    {
                        ((GameObject) markObjects["spirit"]).SetActive(true);
                    }
                }
                break;
            case 11:    // ATK&CRI(2)
                // Target 11 goes by which keys exist, not by their values.
                if ( skillGrade.Contains("attack_scale") && skillGrade.Contains("critical_scale") )
                {
                    ((GameObject) markObjects["atk&cri"]).SetActive(true);
                }
                else if ( skillGrade.Contains("attack_scale") )
                {
                    ((GameObject) markObjects["attack"]).SetActive(true);
                }
                else if ( skillGrade.Contains("critical_scale") )
                {
                    ((GameObject) markObjects["critical"]).SetActive(true);
                }
                break;
            case 12:    // HP発動
                ((GameObject) markObjects["hp"]).SetActive(true);
                break;
        }
    }

    // ファイターアビリティタイプ
    private void setFighterAbilityType()
    {
		// Both ability multipliers start neutral. setFighterAbilityBonus changes the attack
		// multiplier in mode 19.
		mAbilityComboTime  = 1.0f;
		mAbilityAttackScale = 1.0f;
    }

    /// <summary>
    /// Called after HP or max HP changes in onInitialize, heals, revive and the max-HP methods. It
    /// refreshes the guts marks; mode 19 also recomputes and shows its attack bonus, and mode 20
    /// shows its survive marker.
    /// </summary>
    public void checkChangeHp()
    {
        checkConditionGuts();

        if ( 19 == mPuzzleMode )
        {
            setFighterAbilityBonus();
            setFighterAbilityBonusView();
        }
        else if ( 20 == mPuzzleMode )
        {
            setFighterAbilityBonusView();
        }
    }

    /// <summary>
    /// Mode 19 attack bonus. Gathers the fighter_ability_type configs for this mode, sorts them by
    /// ascending condition_hp, and takes attack_scale from the first whose threshold the current HP
    /// is at or under. Example: thresholds 0.2 → 1.5 and 0.5 → 1.2 with 1000 max HP give 1.5 at 150
    /// HP, 1.2 at 400 HP and 1 at 600 HP.
    /// </summary>
    private void setFighterAbilityBonus()
    {
		mAbilityAttackScale = 1.0f;
        List<object> abilitys = new List<object>();
        IList ablities = Network.NetworkTask<Network.Pagedata>.instance.getMstDbConfigByPrioritys("fighter_ability_type");
        foreach ( IDictionary ablity in ablities )
        {
            IDictionary abilityconfig = (IDictionary) Tools.Misc.decodeJson( (string)ablity["config_value"] );
            if ( abilityconfig.Contains("puzzle_mode") && (long)abilityconfig["puzzle_mode"] == mPuzzleMode )
            {
                abilitys.Add( abilityconfig );
            }
        }
        if ( null == abilitys )
        {
            return;
        }

        int limitHp;
        switch ( mPuzzleMode )
        {
		case 19:
			abilitys.Sort(delegate(object a, object b) {
				var abilitya = a as Dictionary<string, object>;
				var abilityb = b as Dictionary<string, object>;
				// Compares thresholds scaled by 100 and truncated, so 0.30 against 0.35 gives -5.
				// Thresholds within 0.01 of each other compare as equal.
				int conhr = (int)((double)abilitya["condition_hp"] * 100 - (double)abilityb["condition_hp"] * 100);
				return conhr;
			});

            foreach ( IDictionary ability in abilitys )
            {
                if ( ability.Contains("condition_hp") )
                {
                    limitHp = (int)(mMaxPlayerHp * (double)ability["condition_hp"]);
                    if ( mPlayerHp <= limitHp )
                    {
                        if ( ability.Contains("attack_scale") )
                        {
							mAbilityAttackScale = (float)(double)ability["attack_scale"];
                            return;
                        }
                    }
                }
            }
            break;
        }
    }

    /// <summary>
    /// Mode 20 survive. Only when HP has reached 0 or below, each config with guts_ratio rolls
    /// Tools.Misc.ratio against 100; a success plays the survive animation and sets HP to 1.
    /// </summary>
    private void setFighterAbilityBonusDefence()
    {
        List<object> abilitys = new List<object>();
        IList ablities = Network.NetworkTask<Network.Pagedata>.instance.getMstDbConfigByPrioritys("fighter_ability_type");
        foreach ( IDictionary ablity in ablities )
        {
            IDictionary abiliyConfig = (IDictionary) Tools.Misc.decodeJson( (string)ablity["config_value"] );
            if ( abiliyConfig.Contains("puzzle_mode") && (long)abiliyConfig["puzzle_mode"] == mPuzzleMode )
            {
                abilitys.Add( abiliyConfig );
            }
        }
        if ( null == abilitys )
        {
            return;
        }

        bool isActive;
        switch ( mPuzzleMode )
        {
        case 20:
            if ( mPlayerHp <= 0 )
            {
                foreach ( IDictionary ability in abilitys )
                {
                    if ( ability.Contains("guts_ratio") )
                    {
                        isActive = Tools.Misc.ratio((long)ability["guts_ratio"], 100);
                        if ( isActive )
                        {
                            mAbilitySurvive.GetComponent<Animator>().SetTrigger("StartSurviveEff");
                            mPlayerHp = 1;
                        }
                    }
                }
            }
            break;
        }
    }
    
    private void setFighterAbilityBonusView()
    {
        switch ( mPuzzleMode )
        {
        case 19:
            mAbilityAtkVar.SetActive(true);
            // Shows the attack bonus as a rounded percentage. Example: a scale of 1.25 shows +25%.
            mAbilityAtkVar.GetComponent<UILabel>().text = "+" + (int)System.Math.Round(mAbilityAttackScale * 100 - 100) + "%";
            break;
        case 20:
            mAbilitySurvive.SetActive(true);
            break;
        }
    }

    // 敵アリーナバフ状態表示更新
    private void setEnemyArenaBonusIcon()
    {
        // Shows an arena enemy icon for each nonzero attack, defence and HP bonus, with the value
        // padded to two digits (5 shows 05). A nonzero enemy_skill_puzzle shows the skill icon.
        IDictionary arenaUser = Network.NetworkTask<Network.Mission>.instance.getArenaUser();

        if ( (long)arenaUser["enemy_attack"] != 0 )
        {
            mEnemyIconAttack.SetActive(true);
            mEnemyIconAttack.transform.FindChild("AtkVar").GetComponent<UILabel>().text = ((long)arenaUser["enemy_attack"]).ToString("00");
        }
        if ( (long)arenaUser["enemy_defence"] != 0 )
        {
            mEnemyIconDefense.SetActive(true);
            mEnemyIconDefense.transform.FindChild("DefVar").GetComponent<UILabel>().text = ((long)arenaUser["enemy_defence"]).ToString("00");
        }
        if ( (long)arenaUser["enemy_hp"] != 0 )
        {
            mEnemyIconHp.SetActive(true);
            mEnemyIconHp.transform.FindChild("HPVar").GetComponent<UILabel>().text = ((long)arenaUser["enemy_hp"]).ToString("00");
        }
        if ( (long)arenaUser["enemy_skill_puzzle"] != 0 )
        {
            mEnemyIconSkill.SetActive(true);
        }

        mEnemySkillIconGrid.GetComponent<UIGrid>().Reposition();
    }

    // デッキボーナス適応条件表示
    private void setDeckBonusIcon()
    {
        // Shows one icon per active deck bonus, chosen by condition_type. Type 4 shows only when
        // the bonus fighter is the player's fighter, and type 6 shows nothing here.
        foreach ( Dictionary<string, object> deckBonus in mDeckBonuses )
        {
            string iconname;

            switch ( (long)deckBonus["condition_type"] )
            {
            case 1:    // レアリティ
                mDeckBonusRarelity.SetActive(true);
                iconname = string.Empty;
                // Rarity 3, 4 and 5 pick the RB, A and S children.
                switch ( (long)deckBonus["condition_rarelity"] )
                {
                case 3: iconname = "RB"; break;
                case 4: iconname = "A";  break;
                case 5: iconname = "S";  break;
                }
                mDeckBonusRarelity.transform.FindChild("Icon" + iconname).gameObject.SetActive(true);
                break;
            case 2:   // 属性
                mDeckBonusAttribute.SetActive(true);
                iconname = string.Empty;
                // Attribute 0, 1 and 2 pick R, G and B. Any other value falls back to R.
                switch ( (long)deckBonus["condition_attribute"] )
                {
                    case 0:  iconname = "R";   break;
                    case 1:  iconname = "G";   break;
                    case 2:  iconname = "B";   break;
                    default: iconname = "R";   break;
                }
                mDeckBonusAttribute.transform.FindChild("Icon" + iconname).gameObject.SetActive(true);
                break;
            case 3:       // 覚醒
                mDeckBonusGrade.SetActive(true);
                mDeckBonusGrade.transform.FindChild("IconGrade").gameObject.SetActive(true);
                break;
            case 4:     // アイドル
                if ( (long)mPlayerFighter["mst_fighter_id"] == (long)deckBonus["condition_fighter"] )
                {
                    mDeckBonusFighter.SetActive(true);
                    mDeckBonusFighter.transform.FindChild("IconChara").gameObject.SetActive(true);
                }
                break;
            case 5:  // ユニットレベル
                mDeckBonusLevel.SetActive(true);
                mDeckBonusLevel.transform.FindChild("IconLv").gameObject.SetActive(true);
                break;
            case 6:   // チャレンジャー
                // ここでは表示しない 
                break;
            }
        }
    }

    // デッキボーナス設定
    private void setDeckBonusValues(bool isFixTutorialRound)
    {
        // Resets each deck bonus value to neutral and then, outside fixed tutorial rounds, applies
        // each bonus type that has a record. Spirit scale multiplies and turn counts add across
        // the types that share them: spirit bonuses of 1.2 and 1.1 give 1.32, and turns of 1 and 2
        // give 3. The other values are overwritten.
        Dictionary<string, object> deckbonus = new Dictionary<string, object>();
        Dictionary<string, object> result    = new Dictionary<string, object>();

        // Keys 0 to 2 are the card attributes that calcSkillAttackDamage uses to index this.
        mDeckBonusAttributeAttackScale = new Dictionary<int,float>() {{ 0, 1.0f }, { 1, 1.0f }, { 2, 1.0f }};
        mDeckBonusBaseAttack           = 0;
        mDeckBonusBaseDefence          = 0;
        mDeckBonusBuffSpritsScale      = 1.0f;
        mDeckBonusCriticalRatio        = 0;
        mDeckBonusBuffDamageRatio      = 0;
        mDeckBonusEnemyTurnCount       = 0;
        mDeckBonusRainbowSpiritRatio   = 0;
        mDeckBonusSkillAttackScale     = 1.0f;

        if ( isFixTutorialRound )
        {
            return;
        }

        // スピリット増加量アップのボーナスあり OI: spirit_correction
        deckbonus = getActiveDeckBouns(Network.Deck.BonusType.SPIRIT_BOOST) as Dictionary<string, object>;
        if ( (bool)deckbonus["is_active"] )
        {
            result = deckbonus["result"] as Dictionary<string, object>;
            if ( result.ContainsKey("spirit_correction") )
            {
                mDeckBonusBuffSpritsScale *= (float)(double)result["spirit_correction"];
            }
        }

        // 属性別攻撃力アップ        OI: attack_correction
        deckbonus = getActiveDeckBouns(Network.Deck.BonusType.ATTACK_COR_BY_ATTR) as Dictionary<string, object>;
        if ( (bool)deckbonus["is_active"] )
        {
            result = deckbonus["result"] as Dictionary<string, object>;
            if ( result.ContainsKey("attack_correction") && result.ContainsKey("condition_attribute") )
            {
                mDeckBonusAttributeAttackScale[(int)(long)result["condition_attribute"]] = (float)(double)result["attack_correction"];
            }
        }

        // ステータスボーナス        OI: attack defence
        deckbonus = getActiveDeckBouns(Network.Deck.BonusType.STATUS_BOOST) as Dictionary<string, object>;
        if ( (bool)deckbonus["is_active"] )
        {
            result = deckbonus["result"] as Dictionary<string, object>;
            // The status bonus applies only when its condition_fighter is the player's fighter and
            // both attack and defence are given.
            if ( (long)mPlayerFighter["mst_fighter_id"] == (long)result["condition_fighter"] &&
                 result.ContainsKey("attack") && result.ContainsKey("defence") )
            {
                mDeckBonusBaseAttack  = (int)(long)result["attack"];
                mDeckBonusBaseDefence = (int)(long)result["defence"];
            }
        }

        // 虹スピリットカウント増加  OI: block_ratio
        deckbonus = getActiveDeckBouns(Network.Deck.BonusType.INCREASE_RAINBOW_SPIRIT_COUNTER) as Dictionary<string, object>;
        if ( (bool)deckbonus["is_active"] )
        {
            result = deckbonus["result"] as Dictionary<string, object>;
            if ( result.ContainsKey("block_ratio") )
            {
                mDeckBonusRainbowSpiritRatio = (long)result["block_ratio"];
            }
        }

        // ダメージ緩和            OI: avoid_ratio
        deckbonus = getActiveDeckBouns(Network.Deck.BonusType.DAMAGE_MITIGAION) as Dictionary<string, object>;
        if ( (bool)deckbonus["is_active"] )
        {
            result = deckbonus["result"] as Dictionary<string, object>;
            if ( result.ContainsKey("avoid_ratio") )
            {
                mDeckBonusBuffDamageRatio = (long)result["avoid_ratio"];
            }
        }

        // ターン数追加        OI: turn
        deckbonus = getActiveDeckBouns(Network.Deck.BonusType.ADD_TURN_TIME) as Dictionary<string, object>;
        if ( (bool)deckbonus["is_active"] )
        {
            result = deckbonus["result"] as Dictionary<string, object>;
            if ( result.ContainsKey("turn") )
            {
                mDeckBonusEnemyTurnCount += (int)(long)result["turn"];
            }
        }

        // クリティカルステータス    OI: critical_ratio
        deckbonus = getActiveDeckBouns(Network.Deck.BonusType.STATUS_BOOST_CRITICAL) as Dictionary<string, object>;
        if ( (bool)deckbonus["is_active"] )
        {
            result = deckbonus["result"] as Dictionary<string, object>;
            if ( result.ContainsKey("critical_ratio") )
            {
                mDeckBonusCriticalRatio = (long)result["critical_ratio"];
            }
        }

        // スピリット増加と残ターン数増加 OI: spirit_correction  turn
        deckbonus = getActiveDeckBouns(Network.Deck.BonusType.SP_CORRECTION_AND_REMAIN_TURN_ADD) as Dictionary<string, object>;
        if ( (bool)deckbonus["is_active"] )
        {
            result = deckbonus["result"] as Dictionary<string, object>;
            if ( result.ContainsKey("spirit_correction") && result.ContainsKey("turn") )
            {
                mDeckBonusBuffSpritsScale *= (float)(double)result["spirit_correction"];
                mDeckBonusEnemyTurnCount  += (int)(long)result["turn"];
            }
        }

        // スキル攻撃力アップ      OI: skill_attack_correction
        deckbonus = getActiveDeckBouns(Network.Deck.BonusType.SK_ATTACK_CORRECTION) as Dictionary<string, object>;
        if ( (bool)deckbonus["is_active"] )
        {
            result = deckbonus["result"] as Dictionary<string, object>;
            if ( result.ContainsKey("skill_attack_correction") )
            {
                mDeckBonusSkillAttackScale *= (float)(double)result["skill_attack_correction"];
            }
        }

        Debug.Log(  "DECK BONUS active count:" + mDeckBonuses.Count +
                    " atk:" + mDeckBonusBaseAttack + " def:" + mDeckBonusBaseDefence + " sprit:" + mDeckBonusBuffSpritsScale +
                    " blockrto:" + mDeckBonusRainbowSpiritRatio + " turn:" + mDeckBonusEnemyTurnCount + " criticalrto:" + mDeckBonusCriticalRatio + " avoidrto:" + mDeckBonusBuffDamageRatio +
                    " atkscale[0]:" + mDeckBonusAttributeAttackScale[0] + " atkscale[1]:" + mDeckBonusAttributeAttackScale[1] + " atkscale[2]:" + mDeckBonusAttributeAttackScale[2] +
                    " skillatkscale:" + mDeckBonusSkillAttackScale );
    }

    /// <summary>
    /// Wraps the record Tools.Misc.recordSearch finds for the bonus type into is_active and result,
    /// so callers test is_active before reading. result is null when the bonus is inactive.
    /// </summary>
    private IDictionary getActiveDeckBouns(Network.Deck.BonusType bonusType)
    {
        IDictionary bonus = Tools.Misc.recordSearch(mDeckBonuses, "bonus_type", (long)bonusType);
        return  new Dictionary<string, object>()
        {
            { "is_active", (null != bonus) },
            { "result",    bonus }
        };
    }

    // ファイターボーナス設定
    private void setFighterBonus(bool isFixTutorialRound)
    {
        // Derives critical and dodge ratios from total attack and defence, deck bonus stats
        // included. Integer division truncates to whole tens before multiplying by 100, so attack
        // 257 gives 25 × 100 = 2500. Fixed tutorial rounds keep both at 0.
        mFighterAttackCriticalRatio = 0;
        mFighterDefenceDodgeRatio   = 0;

        if ( isFixTutorialRound )
        {
            return;
        }

        int fighterBaseAttack  = (int)((long)mPlayerFighter["fighter_base_attack"]  + (long)mPlayerFighter["fighter_sub_attack"]  + (long)mPlayerFighter["fighter_collect_attack"])  + mDeckBonusBaseAttack;
        int fighterBaseDefence = (int)((long)mPlayerFighter["fighter_base_defence"] + (long)mPlayerFighter["fighter_sub_defence"] + (long)mPlayerFighter["fighter_collect_defence"]) + mDeckBonusBaseDefence;

        mFighterAttackCriticalRatio = fighterBaseAttack  / 10 * 100;
        mFighterDefenceDodgeRatio   = fighterBaseDefence / 10 * 100;

        Debug.Log( "FIGHTER BONUS  criticalratio:" + mFighterAttackCriticalRatio + " dodgeratio:" + mFighterDefenceDodgeRatio );
    }

	/// <summary>
	/// Item 2003 multiplies the defence scale by sp_defence_correction. Callers reset
	/// mSpDefenceScale to 1 first, so it applies once per hit.
	/// </summary>
	private void applyEnemyAttackSpItem()
    {
        // SPアイテムチェック
        if (true == Network.NetworkTask<Network.Mission>.instance.isUseSp(2003L))
        {
            mSpDefenceScale *= (float)(double)mDbConfig["sp_defence_correction"];
        }
    }
	
	/// <summary>
	/// Item 2002 multiplies the attack scale for normal attacks, after the caller has reset it to
	/// 1.
	/// </summary>
	private void applyNormalAttackSpItem()
	{
        // SPアイテムチェック
        if (true == Network.NetworkTask<Network.Mission>.instance.isUseSp(2002L))
        {
            mSpAttackScale *= (float)(double)mDbConfig["sp_attack_correction"];
        }
    }
	
	/// <summary>
	/// Applies the same item 2002 attack multiplier to skill attacks.
	/// </summary>
	private void applySkillAttackSpItem()
    {
        // SPアイテムチェック
        if (true == Network.NetworkTask<Network.Mission>.instance.isUseSp(2002L))
        {
            mSpAttackScale *= (float)(double)mDbConfig["sp_attack_correction"];
        }
    }

    /// <summary>
    /// For a leader or friend target-8 skill with condition_hp, sets the survive mark animation to
    /// reset while HP is at or above max HP × condition_hp, and to off below it.
    /// </summary>
    private void checkConditionGuts()
    {
        // リーダー：ガッツ
        if ( null != mLeaderSkillGrade && mLeaderSkillGrade.Contains("condition_hp") && (long)mLeaderSkillGrade["card_skill_target"] == 8 )
        {
            int limitHp = (int)(mMaxPlayerHp * (double)mLeaderSkillGrade["condition_hp"]);
            if ( mPlayerHp >= limitHp )
            {
                ((GameObject) mLeaderSkillMark["survive"]).GetComponent<Animator>().SetTrigger("LSkillSurviveReset");
            }
            else
            {
                ((GameObject) mLeaderSkillMark["survive"]).GetComponent<Animator>().SetTrigger("LSkillSurviveOFF");
            }
        }

        // フレンド：ガッツ
        if ( null == mFriendLeaderSkillGrade )
        {
            return;
        }
        if ( mFriendLeaderSkillGrade.Contains("condition_hp") && (long)mFriendLeaderSkillGrade["card_skill_target"] == 8 )
        {
            int limitHp = (int)(mMaxPlayerHp * (double)mFriendLeaderSkillGrade["condition_hp"]);
            if ( mPlayerHp >= limitHp )
            {
                ((GameObject) mFriendLeaderSkillMark["survive"]).GetComponent<Animator>().SetTrigger("LSkillSurviveReset");
            }
            else
            {
                ((GameObject) mFriendLeaderSkillMark["survive"]).GetComponent<Animator>().SetTrigger("LSkillSurviveOFF");
            }
        }
    }

    /// <summary>
    /// Loads the percentage or fixed damage of enemy skills 19 and 20 into the fields calcDamage
    /// consumes, so it must run before calcDamage for the same hit.
    /// </summary>
    private void EnemyAttackBeforeSkillCheck()
    {
        IDictionary mstEnemySkill = getUseSkill();

		long enemySkillPuzzle = (long) mstEnemySkill["enemy_skill_puzzle"];
		switch (enemySkillPuzzle)
		{
            case  19: mPercentageAttackScale = (mstEnemySkill as Dictionary<string, object>).ContainsKey("percent_attack") ? (float)(double) mstEnemySkill["percent_attack"] : 0.0f; break;
            case  20: mFixDamage             = (mstEnemySkill as Dictionary<string, object>).ContainsKey("damage")         ? (int)((long)  mstEnemySkill["damage"])         : 0;    break;
		}
    }

    /// <summary>
    /// Applies the non-damage part of the enemy skill in mUseSkill. Heals set mEnemyRecoverHp and
    /// call healEnemyHp, defence and attack changes replace the one-shot scales, and skill 17
    /// stacks the permanent attack scale. Many skill numbers do nothing here.
    /// </summary>
    private IEnumerator EnemyAttackSkillCheck()
    {
        IDictionary mstEnemySkill = getUseSkill();

        long enemySkillPuzzle = (long)mstEnemySkill["enemy_skill_puzzle"];
        switch (enemySkillPuzzle)
        {
        // なにもしない
        case  0:
            
        break;
                
        // 自身の回復
        case 12:
            int heal = (mstEnemySkill as Dictionary<string, object>).ContainsKey("heal") ? (int)((long)mstEnemySkill["heal"]) : 0;
            // A missing or nonpositive heal ends the coroutine without waiting.
            if ( heal <= 0 ) yield break;
            SingletonMonoBehaviour<BattleManager>.instance.setEnemyRecoverHp( heal );
            SingletonMonoBehaviour<BattleManager>.instance.healEnemyHp();
            
            yield return new WaitForSeconds( 0.5f );
            break;
            
        // ディフェンス変化
        case 13:
            float defScale = (mstEnemySkill as Dictionary<string, object>).ContainsKey("defence") ? (float)(double)mstEnemySkill["defence"] : 1.0f;
            (mEnemyBuffDefenceScale) = defScale;
            // The icon shows only for a raise above 1, but a drop still replaces the scale.
            if ( mEnemyBuffDefenceScale > 1.0f )
            {
                SetEnemyBuffIcon(mEnemyIconDefense, true);
            }
            yield return new WaitForSeconds( 0.5f );
            break;

        // アタック変化
        case 14:
            float atkScale = (mstEnemySkill as Dictionary<string, object>).ContainsKey("attack") ? (float)(double)mstEnemySkill["attack"] : 1.0f;
            (mEnemyBuffAttackScale) = atkScale;
            if ( mEnemyBuffAttackScale > 1.0f )
            {
                SetEnemyBuffIcon(mEnemyIconAttack, true);
            }
            yield return new WaitForSeconds( 0.5f );
            break;

        // アタックルーレット
        case 15:
            break;
                
        // アタックダブル
        case 16:
            break;
                
        // アタック累積
        case 17:
            // Each use multiplies the permanent scale and adds a stack. The label shows the count
            // in three digits, so 2 shows x002.
            atkScale = (mstEnemySkill as Dictionary<string, object>).ContainsKey("attack") ? (float)(double)mstEnemySkill["attack"] : 1.0f;
            mEnemyBuffAttackScalePermanence *= atkScale;
            ++mEnemyBuffAttackPermanenceCnt;
            if ( mEnemyBuffAttackPermanenceCnt > 0 )
            {
                SetEnemyBuffIcon(mEnemyIconAttackSp, true);
                mEnemyIconAttackSp.transform.FindChild("AttackDoubledVar").GetComponent<UILabel>().text = "x" + mEnemyBuffAttackPermanenceCnt.ToString("000");
            }
            break;
                
        // 回復阻害
        case 18:
            break;

        // 割合攻撃
        case 19:
            break;

        // 固定ダメージ攻撃
        case 20:
            break;
                
        // ダメージ割合回復
        case 22:
            // Heals a fraction of this action's mDamage. Example: 400 damage with heal_scale 0.25
            // heals 100.
            heal = (int)(mDamage *((mstEnemySkill as Dictionary<string, object>).ContainsKey("heal_scale") ? (float)(double)mstEnemySkill["heal_scale"] : 10.0f));
            if ( heal <= 0 ) yield break;
            SingletonMonoBehaviour<BattleManager>.instance.setEnemyRecoverHp( heal );
            SingletonMonoBehaviour<BattleManager>.instance.healEnemyHp();
            
            yield return new WaitForSeconds( 0.5f );
            break;
                
        // 攻撃力変化(残りスキル)
        case 23:
            break;
                
        // 攻撃力変化(単発)
        case 24:
            break;
                
        // ファイターバフ(永久)
        case 25:
            break;
                
        // ファイターバフ(単発)
        case 26:
            break;
                
        // ファイターデバフ(単発)
        case 27:
            break;

        default:
            break;
        }

        yield return null;
    }
    
    /// <summary>
    /// Applies a leader skill before an enemy hit and returns true when it acted. Target 2 cuts
    /// damage by damage_scale, so 0.3 leaves 0.7 of it. Target 8 returns true only when mDamage
    /// would take all remaining HP, and applyPlayerDamage turns that into HP 1.
    /// </summary>
    private bool applyEnemyAttackPassiveSkill( IDictionary markObjects, IDictionary skillGrade, bool isPlayer )
    {
        if ( (object)skillGrade == null )
		{
			return false;
		}
		
		// 発動条件をチェックし、発動条件を満たしていないなら、なにもしない
		if (!checkPassiveSkillCondition(skillGrade, isPlayer))
		{
			return false;
		}
		
        long cardSkillTarget = ( (long) skillGrade["card_skill_target"] );
        switch ( cardSkillTarget )
        {
                case  1: return false;    // ATK(1)
                case  2:                  // DFE(1)
                        mBuffDamageScale *= (1.0f - (float)(double) skillGrade["damage_scale"]);
                        ((GameObject) markObjects["defence"]).GetComponent<Animator>().SetTrigger("LSkillDFEON");
                        AudioToolkitRequest.PlaySE( "CALLERO_SE_0083" );
                    return true;
                case  4: return false;    // ATK(2)
                case  5: return false;    // Spi
                case  7: return false;    // HP
                case  8:                  // ガッツ
                    if (mPlayerHp <= mDamage)
                    {
                        ((GameObject) markObjects["survive"]).GetComponent<Animator>().SetTrigger("LSkillSurviveON");
					    return true;
                    }
                    return false;
        }
        return false;
    }

    /// <summary>
    /// Applies a leader skill to a normal attack. speedScale sets the mark animation speed, which
    /// resetSpeed later puts back to 1. Targets 1 and 4 multiply attack by attack_scale. Target 7
    /// heals max HP × hp_scale, capped at max HP: 10% of 1000 heals 100.
    /// </summary>
    private bool applyNormalAttackPassiveSkill( IDictionary markObjects, IDictionary skillGrade, float speedScale, bool isPlayer )
	{
	    if ((object)skillGrade == null)
		{
			return false;
		}
		
		// 発動条件をチェックし、発動条件を満たしていないなら、なにもしない
		if (!checkPassiveSkillCondition(skillGrade, isPlayer))
		{
			return false;
		}

        UnityEngine.Animator animator;
		long cardSkillTarget = ( (long) skillGrade["card_skill_target"] );
		switch ( cardSkillTarget )
		{
				// 攻撃力変化
				case  1:
						mBuffAttackScale *= (float)(double) skillGrade["attack_scale"];
                        animator = ((GameObject) markObjects["attack"]).GetComponent<Animator>();
                        animator.speed = speedScale;
                        animator.SetTrigger("LSkillATKON");
                        AudioToolkitRequest.PlaySE( "CALLERO_SE_0083" );
						return true;
				
				// 防御力変化
				case  2:
						return false;

				// 攻撃力変化(2)
				case  4: 
						mBuffAttackScale *= (float)(double) skillGrade["attack_scale"];
                        animator = ((GameObject) markObjects["attack"]).GetComponent<Animator>();
                        animator.speed = speedScale;
                        animator.SetTrigger("LSkillATKON");
                        AudioToolkitRequest.PlaySE( "CALLERO_SE_0083" );
						return true;
						
				// スピリット計算
				case  5:
						return false;
						
				// 回復
				case  7:
						mRecoverHp = (int)(mMaxPlayerHp * (float)(double) skillGrade["hp_scale"]);
						mPlayerHp  = Math.Min(mPlayerHp + mRecoverHp, mMaxPlayerHp);
						SingletonMonoBehaviour<TargetManager>.instance.setHp(mPlayerHp);
                        animator = ((GameObject) markObjects["hp"]).GetComponent<Animator>();
                        animator.speed = speedScale;
                        animator.SetTrigger("LSkillHPON");
                        AudioToolkitRequest.PlaySE( "CALLERO_SE_0083" );
						checkChangeHp();
				        return true;
						
				// ガッツ
				case  8:
						return false;
						
				// 攻撃時ランダム
				case  9:
						return false;
		}
		return false;
	}

    // アニメーション速度リセット

    private void resetSpeedSub( IDictionary markObjects )
    {
        // Restores the speed of the three marks that applyNormalAttackPassiveSkill can speed up.
        UnityEngine.Animator animator;
        animator = ((GameObject) markObjects["attack"]).GetComponent<Animator>();
        animator.speed = 1.0f;
        animator = ((GameObject) markObjects["hp"]).GetComponent<Animator>();
        animator.speed = 1.0f;
        animator = ((GameObject) markObjects["defence"]).GetComponent<Animator>();
        animator.speed = 1.0f;
    }

	// 必殺技計算処理
	
	private bool applySkillAttackPassiveSkill( IDictionary markObjects, IDictionary skillGrade, bool isPlayer )
	{
        // Applies a leader skill to a skill attack. Targets 1 and 9 multiply attack. Targets 10
        // and 11 can also add critical_scale × 1000, rounded, to mSkillAttackCriticalRatio; 1.5
        // adds 1500 to the critical roll in calcSkillAttackDamage.
        if ((object)skillGrade == null)
		{
			return false;
		}
		
		// 発動条件をチェックし、発動条件を満たしていないなら、なにもしない
		if (!checkPassiveSkillCondition(skillGrade, isPlayer))
		{
			return false;
		}
		
		// 効果の種類によって決められた処理をする
		long cardSkillTarget = ( (long) skillGrade["card_skill_target"] );
		switch ( cardSkillTarget )
		{
				// 攻撃力変化
				case  1:
					    mBuffAttackScale *= (float)(double) skillGrade["attack_scale"];
                        ((GameObject) markObjects["attack"]).GetComponent<Animator>().SetTrigger("LSkillATKLong");
                        AudioToolkitRequest.PlaySE( "CALLERO_SE_0083" );
						return true;

				// 防御力変化
				case  2:
						return false;

				// 攻撃力変化(2)
				case  4:
						return false;

				// スピリット計算処理
				case  5: 
						return false;

				// 回復
				case  7: 
						return false;

				// ガッツ
				case  8:
						return false;

				// 攻撃力変化(2) ランダム
				case  9:
						mBuffAttackScale *= (float)(double) skillGrade["attack_scale"];
                        ((GameObject) markObjects["attack"]).GetComponent<Animator>().SetTrigger("LSkillATKLong");
                        AudioToolkitRequest.PlaySE( "CALLERO_SE_0083" );
						return true;

				// 攻撃力変化(2) & CRI
				case 10:
                        // Target 10 multiplies attack by attack_scale whenever it is present. With
                        // attack 1.2 and critical 1.5, it adds 1500 critical, plays the combined
                        // mark and returns there.
                        if (skillGrade.Contains("attack_scale"))
                        {
						    mBuffAttackScale *= (float)(double) skillGrade["attack_scale"];
                            if ( (float)(double) skillGrade["attack_scale"] > 1.0f )
                            {
						        if (skillGrade.Contains("critical_scale"))
                                {
                                    mSkillAttackCriticalRatio += (int)Math.Round((float)(double) skillGrade["critical_scale"] * 1000f);
						            if ( (float)(double) skillGrade["critical_scale"] > 1.0f )
                                    {
                                        ((GameObject) markObjects["atk&cri"]).GetComponent<Animator>().SetTrigger("LSkillATK&CRILong");
                                        AudioToolkitRequest.PlaySE( "CALLERO_SE_0083" );
						                return true;
                                    }
                                }
                                ((GameObject) markObjects["attack"]).GetComponent<Animator>().SetTrigger("LSkillATKLong");
                                AudioToolkitRequest.PlaySE( "CALLERO_SE_0083" );
                            }
                        }
                        if (skillGrade.Contains("critical_scale"))
                        {
                            mSkillAttackCriticalRatio += (int)Math.Round((float)(double) skillGrade["critical_scale"] * 1000f);
				            if ( (float)(double) skillGrade["critical_scale"] > 1.0f )
                            {
                                ((GameObject) markObjects["critical"]).GetComponent<Animator>().SetTrigger("LSkillCRILong");
                                AudioToolkitRequest.PlaySE( "CALLERO_SE_0083" );
                            }
                        }
						return true;

				// 攻撃力変化(2) & CRI
				case 11:
                        // Target 11 picks its effect by which keys exist, without checking their
                        // values.
                        if ( skillGrade.Contains("attack_scale") && skillGrade.Contains("critical_scale") )
                        {
						    mBuffAttackScale *= (float)(double) skillGrade["attack_scale"];
                            mSkillAttackCriticalRatio += (int)Math.Round((float)(double) skillGrade["critical_scale"] * 1000f);
                            ((GameObject) markObjects["atk&cri"]).GetComponent<Animator>().SetTrigger("LSkillATK&CRILong");
                            AudioToolkitRequest.PlaySE( "CALLERO_SE_0083" );
						    return true;
                        }
                        else if ( skillGrade.Contains("attack_scale") )
                        {
						    mBuffAttackScale *= (float)(double) skillGrade["attack_scale"];
                            ((GameObject) markObjects["attack"]).GetComponent<Animator>().SetTrigger("LSkillATKLong");
                            AudioToolkitRequest.PlaySE( "CALLERO_SE_0083" );
						    return true;
                        }
                        else if ( skillGrade.Contains("critical_scale") )
                        {
                            mSkillAttackCriticalRatio += (int)Math.Round((float)(double) skillGrade["critical_scale"] * 1000f);
                            ((GameObject) markObjects["critical"]).GetComponent<Animator>().SetTrigger("LSkillCRILong");
                            AudioToolkitRequest.PlaySE( "CALLERO_SE_0083" );
						    return true;
                        }
                        return true;
		}
		return false;
	}
	
	/// <summary>
	/// Handles the always-active target 12. When its condition holds, max_hp_scale is applied
	/// through calcMaxHpBuff; when it fails, a scale of 0 removes the increase. The bonus therefore
	/// follows HP and freeze state each time it is rechecked.
	/// </summary>
	private bool applyAlwaysPassiveSkill( IDictionary markObjects, IDictionary skillGrade, bool isPlayer )
	{
        if ((object)skillGrade == null)
		{
			return false;
		}
		
        float maxHpScale;
		long cardSkillTarget = ( (long) skillGrade["card_skill_target"] );
		switch ( cardSkillTarget )
		{
				// 常時スキル 
				case 12:
						// 発動条件をチェックし、発動条件を満たしていないなら、なにもしない
						if ( !checkPassiveSkillCondition(skillGrade, isPlayer) )
						{
                            calcMaxHpBuff( 0, isPlayer );
							return false;
						}
						if ( skillGrade.Contains("max_hp_scale") )
						{
                            maxHpScale = (float)(double) skillGrade["max_hp_scale"];
                            calcMaxHpBuff( maxHpScale, isPlayer );
                            SingletonMonoBehaviour<HpGaugeManager>.instance.resetPlayerGauge();
						}
				        return true;
		}
		return false;
		
	}
    
    /// <summary>
    /// Leader first, then friend, because calcMaxHpBuff bases the friend increase on max HP after
    /// the leader increase.
    /// </summary>
    public void checkApplyAlwaysPassiveSkill()
    {
		applyAlwaysPassiveSkill(mLeaderSkillMark, mLeaderSkillGrade, true);
        applyAlwaysPassiveSkill(mFriendLeaderSkillMark, mFriendLeaderSkillGrade, false);
    }

	/// <summary>
	/// Applies the active effect of the card in the given slot during a skill attack. It changes
	/// this hit's operands or the wider battle state according to card_skill_target.
	/// </summary>
	private bool applySkillAttackActiveSkill(IDictionary skillGrade, int skillSlot)
	{
        if ((object)skillGrade == null)
		{
			return false;
		}
		
		// 効果の種類によって決められた処理をする
		long cardSkillTarget = ( (long) skillGrade["card_skill_target"] );
		switch ( cardSkillTarget )
		{
				case  1:
						return true;

				// 攻撃力ランダム変化
				case  2:
						// Random.Range with ints excludes the upper bound, so 0, 1 or 2 picks
						// half, unchanged or double attack.
						int selectedIndex = UnityEngine.Random.Range(0, 3);
						switch (selectedIndex)
						{
							case 0: mBaseAttack = (int)((float)mBaseAttack * 0.5f); break;
							case 1: mBaseAttack = (int)((float)mBaseAttack * 1.0f); break;
							case 2: mBaseAttack = (int)((float)mBaseAttack * 2.0f); break;
						}
						return true;

				case 17:
						return true;
		
				case 18:
						return true;
		
				// HP回復
				case 19:
                        // Flat heal of hp, capped at max HP.
                        mRecoverHp = (int)(long)skillGrade["hp"];
						mPlayerHp  = Math.Min(mPlayerHp + mRecoverHp, mMaxPlayerHp);
						SingletonMonoBehaviour<TargetManager>.instance.setHp(mPlayerHp);
						Debug.Log("recover:" + mRecoverHp + " player:" + mPlayerHp);
						checkChangeHp();
						return true;
		
				// 防御無視
				case 20:
						// Zeroes the defence multiplier, so calcDamage subtracts no defence for
						// this hit.
						mBuffDefenceScale = 0f;
						return true;

				// 敵ターン追加
				case 22:
						// The queued amount is handed out later by getAdditionalEnemyTurnCount.
						mAdditionalEnemyTurnCount.Enqueue((int)(long)skillGrade["turn"]);
						return true;

				// 最大HP比例の攻撃力加算
				case 23:
						// Example: 1000 max HP with hp_damage 0.05 adds 50 to base attack.
						mBaseAttack += (int)(mMaxPlayerHp * (float)(double)skillGrade["hp_damage"]);
						return true;

				case 24:
						return true;
						
				// 敵の属性変更
				case 25:
						// Returns false with no change when the enemy already has the target
						// attribute. Otherwise it sets the attribute and flags the change for
						// isEnemyChangeAttribute.
						if ( mEnemyAttribute == (int)((long)skillGrade["attribute"]) )
						{
							return false;
						}
						mEnemyAttribute = (int)((long)skillGrade["attribute"]);
						mIsEnemyChangeAttribute = true;
						break;
						
				// 大量スピリットドロップ
				case 26:
						// Adds spirits of the card's attribute: card_cost × spirit_scale,
						// truncated, using 0.1 when the value is null. Example: cost 25 at 0.3
						// gives 7.
						Game.Tile.Types[] drop = new Game.Tile.Types[] { (Game.Tile.Types) ( (long) mUseSkill["card_attribute_main"] ) };
                        float spiritScale = (null != skillGrade["spirit_scale"]) ? (float)(double)skillGrade["spirit_scale"] : 0.1f;
                        int skillQuantity = (int) Math.Truncate(((long) mUseSkill["card_cost"]) * spiritScale);
						SingletonMonoBehaviour<SkillGaugeManager>.instance.addSkillPoint(drop, skillQuantity, skillSlot);
                        AbsorbEffect.callSkillSlotAnimation( true );
						return true;

				// 攻撃予約
				case 28:
                        // Reserves card_attack × attack percent for the next skill: 500 attack at
                        // 20 gives 100. Critical is stored × 1000, so 3 becomes 3000.
                        float atkScale2 = (skillGrade as Dictionary<string, object>).ContainsKey("attack")   ? (long)skillGrade["attack"]   : 0f;
						mNextSkillAttackAdd = (int) Math.Round((long) mUseSkill["card_attack"] * atkScale2 * 0.01f);
						mNextSkillCriticalRatio = (skillGrade as Dictionary<string, object>).ContainsKey("critical") ? (long)skillGrade["critical"] * 1000 : 0;
						return true;

				// HP割合回復
				case 29:
						// Heals max HP × hp_scale, rounded and capped at max HP.
						mRecoverHp = (int) Math.Round(mMaxPlayerHp * (float)(double) skillGrade["hp_scale"]);
						mPlayerHp  = Math.Min(mPlayerHp + mRecoverHp, mMaxPlayerHp);
						SingletonMonoBehaviour<TargetManager>.instance.setHp(mPlayerHp);
						Debug.Log("recover:" + mRecoverHp + " player:" + mPlayerHp);
						checkChangeHp();
						return true;
				
				// ターン用ドロップ生成効果
				case 30:
						// Starts a color drop effect lasting turn turns (1 if absent), sets the
						// tile ratios, and shows the leading color with its count.
						long turn = (skillGrade as Dictionary<string, object>).ContainsKey("turn") ? (long) skillGrade["turn"] : 1;
                        SingletonMonoBehaviour<TurnEffectManager>.instance.Create((int)turn, TurnEffect.Types.COLOR);

						// ドロップ個数変更
						long[] ratios = getSkillGradeList(skillGrade, "ratios");
						SingletonMonoBehaviour<PuzzleSceneManager>.instance.getTileController().setColorRatios(ratios);

						// アイコンアトリビュートを変更する
						SetDropAttribute(ratios);
						
                        // ターン数を変更する
						SetTurnIcon(mDropAttribute, (int)turn);
						
						return true;

			default:
				break;
		}
        return false;
	}
	
	/// <summary>
	/// Copies a list of longs from the grade into an array. A missing or empty list gives three
	/// zeros.
	/// </summary>
	private long[] getSkillGradeList(IDictionary skillGrade, string key)
    {
        long[] ratios;
        int add = 0;
        if ( (skillGrade as Dictionary<string, object>).ContainsKey(key) && (skillGrade[key] as List<object>).Count > 0 )
        {
            List<object> ratiosList = (List<object>)skillGrade[key];
            ratios = new long[ratiosList.Count];
            foreach ( var item in ratiosList )
            {
                ratios[add++] = (long)item;
            }
        }
        else
        {
            ratios = new long[3];
        }

		return ratios;
    }

    // 補助スキル発動チェック

    public bool CheckSkillFire( int skillSlot )
    {
        // Only target 28 counts as firing here. It starts the slot's fire animation and shows buff
        // icon 0 for a positive attack and icon 1 for a positive critical.
        IDictionary skillGrade = (IDictionary)mSkillGrades[skillSlot];
        if ( (object)skillGrade == null )
        {
            return false;
        }

        // スキル効果を取得
	    long cardSkillTarget = ( (long) skillGrade["card_skill_target"] );
        if ( cardSkillTarget == 28 )
        {
            float atkScale = (skillGrade as Dictionary<string, object>).ContainsKey("attack")   ? (long)skillGrade["attack"]   : 0f;
            long  cri      = (skillGrade as Dictionary<string, object>).ContainsKey("critical") ? (long)skillGrade["critical"] * 1000 : 0;

            SingletonMonoBehaviour<SkillGaugeManager>.instance.StartSkillFireAnimation( skillSlot );
            if ( atkScale > 0 )
            {
                SingletonMonoBehaviour<SkillGaugeManager>.instance.SetBuffIcon( 0, true );
            }
            if ( cri > 0 )
            {
                SingletonMonoBehaviour<SkillGaugeManager>.instance.SetBuffIcon( 1, true );
            }

            return true;
        }

        return false;
    }

	/// <summary>
	/// Computes one hit from the operands the calc* method set. Attack is base plus the enemy
	/// spirit bonus, times the weak, mission, buff, item, combo and critical multipliers, plus
	/// twice the spirit quantity. Defence is base times the buff and item scales, then
	/// side-specific scales apply. Example: 100 attack at 1.5 weak with 10 spirits gives 170, and
	/// against 50 defence that is 120.
	/// </summary>
	public int calcDamage(bool player)
	{
		float criticalScale = (mIsCritical) ? (float)(double) mDbConfig["critical_correction"] : 1.0f;
		float attack  = (float) (mBaseAttack + mEnemySpiritAttackScale) * mWeakCorrection * mMissionCorrection * mBuffAttackScale * mSpAttackScale * mComboCorrection * criticalScale + mSkillQuantitiy * 2;
		float defence = (float) mBaseDefence * mBuffDefenceScale * mSpDefenceScale;

		if ( !player )
		{
			// On the enemy side, the one-shot attack buff and the spirit bonus are used up here
			// while the permanent scale stays. Player defence takes the defence debuff.
			attack *= mEnemyBuffAttackScale * mEnemyBuffAttackScalePermanence;
			mEnemyBuffAttackScale  = 1.0f;
			mEnemySpiritAttackScale = 0;
			SetEnemyBuffIcon(mEnemyIconAttack, false);

            defence *= mPlayerTurnDebuffDefenceScale;
		}
        else
        {
			attack  *= mPlayerTurnDebuffAttackScale;
			defence *= mEnemyBuffDefenceScale;
        }

		// Both sides are truncated before subtracting, then the damage scale applies. A dodge
		// scale of 0 makes the result 0.
		int damage = (int) attack - (int) defence + mAdditionalDamage;
		damage = (int)((float)damage * mBuffDamageScale);
		// Percentage damage replaces the result and is taken from current HP, rounded up: 30
		// percent of 851 HP is 255.3, giving 256. Fixed damage below replaces it again, and
		// neither is reduced by the damage scale.
		if ( !player && mPercentageAttackScale > 0 )
		{
			damage = (int) Math.Ceiling( getPlayerHp() * mPercentageAttackScale * 0.01f );
			mPercentageAttackScale = 0;
		}
		if ( !player && mFixDamage > 0 )
		{
			damage     = mFixDamage;
			mFixDamage = 0;
		}
		Debug.Log("attack:" + attack + " defence:" + defence + " damage:" + damage); 
		Debug.Log("skillquant:" + mSkillQuantitiy + " weakcor:" + mWeakCorrection + " buffatk:" + mBuffAttackScale + " spatk:" + mSpAttackScale + " cmbcor:" + mComboCorrection + " misscor:" + mMissionCorrection);
		// Results below 1 become 1, or 0 when this hit was dodged.
		return (damage) < 1 ? ((mIsDodgeEnemyAttack) ? 0 : 1) : damage;
	}

    /// <summary>
    /// Outside the arena, toggles an enemy effect icon and repacks the grid. In the arena the icons
    /// keep the arena bonus display.
    /// </summary>
    private void SetEnemyBuffIcon(GameObject icon, bool isActive)
    {
        if ( mIsArena )
        {
            return;
        }

        icon.SetActive(isActive);
        mEnemySkillIconGrid.GetComponent<UIGrid>().Reposition();
    }
    
	/// <summary>
	/// Resets per-action state, including the accumulated mDamage, before the next action's damage
	/// is calculated.
	/// </summary>
	public void clear()
    {
		mAttackAttribute  = 0;
		mWeakCorrection   = 0;
        mIsWeak           = false;
		mDamage           = 0;
		mComboCount       = 0;
		mUseSkill         = null;
		mIsEnemyChangeAttribute = false;
	}
    
	/// <summary>
	/// Resets enemy buffs and their icons for a new enemy, along with the message condition flag
	/// and the attack total. Called at start and from resetEnemy.
	/// </summary>
	private void clearNewEnemyStart()
    {
        mEnemyBuffAttackPermanenceCnt   = 0;
        mEnemyBuffAttackScalePermanence = 1.0f;
        mEnemyBuffAttackScale           = 1.0f;
        mEnemySpiritAttackScale         = 0;
        mEnemyBuffDefenceScale          = 1.0f;
        mEnemyIconAttackSp.transform.FindChild("AttackDoubledVar").GetComponent<UILabel>().text = "x" + mEnemyBuffAttackPermanenceCnt.ToString("000");
		mEnemyIconAttackSp.SetActive(false);
		mEnemyIconAttack.SetActive(false);
		mEnemyIconDefense.SetActive(false);
        mEnemySkillIconGrid.GetComponent<UIGrid>().Reposition();

        SingletonMonoBehaviour<BattleMessageManager>.instance.SetIsConditionHpWords(false);
		SingletonMonoBehaviour<TargetManager>.instance.setAttackTotal(0);
	}

    /// <summary>
    /// Computes an enemy hit. It takes the next queued skill, sets operands from it and the
    /// player's defence, rolls a dodge, applies item and leader effects, and adds calcDamage's
    /// result to mDamage. It then refills the queue to two skills and recomputes the turn count
    /// from the new head.
    /// </summary>
    public void calcEnemyAttackDamage(bool isCounterAttack = false)
    {
        IDictionary enemyFighter = mEnemyFighter;
        IDictionary enemySkill   = mEnemySkillQueue.Dequeue();

        int playerAttribute   = mPlayerAttribute;
        int enemyAttribute    = (int) ((long) enemySkill["enemy_skill_attribute_main"]);

        mUseSkill        = enemySkill;
        mBaseAttack      = (int) ((long) mUseSkill["enemy_skill_attack"]);
        if (isCounterAttack)
        {
            // A counterattack uses the enemy's own attack instead of the skill's.
            mBaseAttack = (int) ((long) enemyFighter["enemy_attack"]);
        }
        mBaseDefence     = ((int) ((long) mPlayerFighter["fighter_base_defence"]) + (int) ((long) mPlayerFighter["fighter_sub_defence"]) + (int) ((long) mPlayerFighter["fighter_collect_defence"]));
        mBuffAttackScale = 1.0f;
        mBuffDefenceScale = 1.0f;
        // The enemy defence buff lasts through the player's attacks and ends when the enemy next
        // attacks.
        mEnemyBuffDefenceScale = 1.0f;
        SetEnemyBuffIcon(mEnemyIconDefense, false);
        mSpAttackScale   = 1.0f;
        mSpDefenceScale  = 1.0f;
        mBuffDamageScale = 1.0f;
        mRecoverHp       = 0;
        mEnemyRecoverHp  = 0;
        mAdditionalDamage = 0;
        mIsCritical      = false;
        mIsDodgeEnemyAttack = false;

        mAttackAttribute = enemyAttribute;
        mWeakCorrection  = calcAttributeAttackCorrection(enemyAttribute, playerAttribute);
        // Enemy hits use combo count 1, which gives a combo correction of 1.
        mComboCorrection = calcComboCorrection(1);
        mIsWeak          = isAttributeWeak(enemyAttribute, playerAttribute);
        mMissionCorrection = calcMissionConstraintCorrection();
        mSkillQuantitiy  = 0;
        mComboCount      = 0;

        mBaseDefence     += mDeckBonusBaseDefence;
        // Dodge roll using the deck avoid_ratio plus the fighter dodge ratio against
        // CRITICAL_RATIO. A success zeroes the damage scale.
        if ( Tools.Misc.ratio( mDeckBonusBuffDamageRatio + mFighterDefenceDodgeRatio, CRITICAL_RATIO ) )
        {
            mBuffDamageScale    = 0.0f;
            mIsDodgeEnemyAttack = true;
        }

        applyEnemyAttackSpItem();

		mIsApplyLeaderSkill       = applyEnemyAttackPassiveSkill(mLeaderSkillMark, mLeaderSkillGrade, true);
        mIsApplyFriendLeaderSkill = applyEnemyAttackPassiveSkill(mFriendLeaderSkillMark, mFriendLeaderSkillGrade, false);

        EnemyAttackBeforeSkillCheck();

        mDamage += calcDamage(false);

        // The enemy takes the attribute of the skill it just used.
        mEnemyAttribute = enemyAttribute;

        // An additional enemy draws from its own lotteries, keyed by the current enemy id.
        if ( mIsAdditionalEnemy )
        {
            mEnemySkillQueue.Enqueue(lotteryEnemySkill((long)enemyFighter["mst_enemy_id"]));
        }
        else
        {
            mEnemySkillQueue.Enqueue(lotteryEnemySkill());
        }
        IDictionary[] enemySkillArray = mEnemySkillQueue.ToArray();
        calcEnemyTurn(enemyFighter, enemySkillArray[0]);

        // アリーナの場合
        Dictionary<string, object> temp = Network.NetworkTask<Network.Mission>.instance.getNowPlayMissionStage() as Dictionary<string, object>;
        if ( temp.ContainsKey("mst_mission_event_stage_id") && (long)temp["mission_is_arena"] == 1)
        {
            calcArenaEnemyTurn((int)((long)enemySkillArray[0]["enemy_skill_cost"]));
        }
    }

    /// <summary>
    /// Computes a normal attack from the fighter's total attack plus the deck bonus, against enemy
    /// defence. Attribute and combo corrections come from the arguments, the mission correction is
    /// 1, ability and item scales apply, and leader skills may raise attack or heal.
    /// </summary>
    public void calcNormalAttackDamage(int playerAttribute, int playerAttributeLevel, int spiritsQuantity, int comboCount, float speedScale)
    {
        int enemyAttribute = mEnemyAttribute;

        mUseSkill        = null;
        mBaseAttack      = ((int) ((long) mPlayerFighter["fighter_base_attack"]) + (int) ((long) mPlayerFighter["fighter_sub_attack"]) + (int) ((long) mPlayerFighter["fighter_collect_attack"]));
        mBaseDefence     = ((int) ((long) mEnemyFighter["enemy_defence"]));
        mBuffAttackScale = 1.0f;
        mBuffDefenceScale = 1.0f;
        mSpAttackScale   = 1.0f;
        mSpDefenceScale  = 1.0f;
        mBuffDamageScale = 1.0f;
        mRecoverHp       = 0;
        mEnemyRecoverHp  = 0;
        mAdditionalDamage = 0;
        mIsCritical      = false;
        mIsDodgeEnemyAttack = false;

        mMissionCorrection = 1.0f;
        mAttackAttribute = playerAttribute;
        mWeakCorrection  = calcAttributeAttackCorrection(playerAttribute, enemyAttribute);
        mComboCorrection = calcComboCorrection(comboCount);
        mIsWeak          = isAttributeWeak(playerAttribute, enemyAttribute);
        mSkillQuantitiy  = spiritsQuantity;
        mComboCount      = comboCount;

        mBaseAttack += mDeckBonusBaseAttack;
		mBuffAttackScale *= mAbilityAttackScale;
        // Mode 10 adds a flat 10 percent to attack.
        if ( 10 == mPuzzleMode )
        {
		    mBuffAttackScale *= 1.1f;
        }
        applyNormalAttackSpItem();

        mIsApplyLeaderSkill       = applyNormalAttackPassiveSkill(mLeaderSkillMark, mLeaderSkillGrade, speedScale, true);
        mIsApplyFriendLeaderSkill = applyNormalAttackPassiveSkill(mFriendLeaderSkillMark, mFriendLeaderSkillGrade, speedScale, false);

        mDamage += calcDamage(true);

        // An enemy with normal_attack sets mDamage to that value, replacing the whole accumulated
        // total.
        if ( mEnemyFighter.Contains("normal_attack") )
        {
            mDamage = (int)((long)mEnemyFighter["normal_attack"]);
        }

        if (mIsWeak)
        {
            SingletonMonoBehaviour<TargetManager>.instance.incrementWeakAttack();
        }

        SingletonMonoBehaviour<TargetManager>.instance.updateMaxCombo(comboCount);
    }

    /// <summary>
    /// Restores the mark animation speeds that speedScale changed.
    /// </summary>
    public void resetSpeed()
    {
        resetSpeedSub( mLeaderSkillMark );
        resetSpeedSub( mFriendLeaderSkillMark );
    }

	/// <summary>
	/// Computes a skill attack from the card in the slot; an empty slot returns without changing
	/// anything. The card's attack plus deck and reserved bonuses is scaled by the deck attribute
	/// and skill bonuses, the ability, the same-character correction, items and leader skills. Then
	/// the slot's active effect runs and critical is rolled.
	/// </summary>
	public void calcSkillAttackDamage(int skillSlot, int comboCount)
	{
		IDictionary skill = Network.NetworkTask<Network.Mission>.instance.getMaskedCard(skillSlot + 1);
		if ( null == skill )
		{
			return;
		}
		
		int playerAttribute = (int) ((long) skill["card_attribute_main"]);
		int enemyAttribute  = mEnemyAttribute;

		mUseSkill          = skill;
		mBaseAttack        = (int) ((long) skill["card_attack"]);
		mBaseDefence       = (int) ((long) mEnemyFighter["enemy_defence"]);
		mBuffAttackScale   = 1.0f;
		mBuffDefenceScale  = 1.0f;
		mSpAttackScale     = 1.0f;
		mSpDefenceScale    = 1.0f;
        mBuffDamageScale   = 1.0f;
		mRecoverHp         = 0;
		mEnemyRecoverHp    = 0;
		mAdditionalDamage  = 0;
        mIsDodgeEnemyAttack = false;
        mIsEnemyChangeAttribute = false;
        mIsCritical        = false;
		
		mAttackAttribute = playerAttribute;
		mWeakCorrection  = calcAttributeAttackCorrection(playerAttribute, enemyAttribute);
		mComboCorrection = calcComboCorrection(comboCount);
		mIsWeak          = isAttributeWeak(playerAttribute, enemyAttribute);
		mMissionCorrection = calcMissionConstraintCorrection();
		mSkillQuantitiy  = 0;
		mComboCount      = comboCount;

        mBaseAttack      += mDeckBonusBaseAttack;
		// The deck attribute scale is indexed by the card's attribute, not the player's.
		mBuffAttackScale *= (float) mDeckBonusAttributeAttackScale[playerAttribute];
        mBuffAttackScale *= mDeckBonusSkillAttackScale;
		mBuffAttackScale *= mAbilityAttackScale;
        mBaseAttack      += mNextSkillAttackAdd;
		mNextSkillAttackAdd = 0;
        if ( 10 == mPuzzleMode )
        {
		    mBuffAttackScale *= mAbilityAttackScale;
        }
		
		// A card equipped to the player's own fighter gets same_character_correct.
		if ((long) skill["mst_equip_fighter_id"] == (long) mPlayerFighter["mst_fighter_id"]) {
			mBuffAttackScale *= (float) (double) mDbConfig["same_character_correct"];
		}

        applySkillAttackSpItem();

        mIsApplyLeaderSkill       = applySkillAttackPassiveSkill(mLeaderSkillMark,       mLeaderSkillGrade,       true);
        mIsApplyFriendLeaderSkill = applySkillAttackPassiveSkill(mFriendLeaderSkillMark, mFriendLeaderSkillGrade, false);
		
		// The active effect runs before the critical roll, so a target 28 critical value joins
		// this roll while its attack part waits for the next skill.
		applySkillAttackActiveSkill((IDictionary) mSkillGrades[skillSlot], skillSlot);

        Debug.Log( " ************************  critical skill     : " + (long)mUseSkill["card_critical"] );
        Debug.Log( " ************************  critical deckBonus : " + mDeckBonusCriticalRatio );
        Debug.Log( " ************************  critical fighter   : " + mFighterAttackCriticalRatio );
		// The hit is critical if the mission constraint already forced it, or if the roll on card,
		// deck, fighter, leader and reserved ratios succeeds against CRITICAL_RATIO. The per-skill
		// ratios are zeroed afterwards.
		mIsCritical = mIsCritical || Tools.Misc.ratio((long)mUseSkill["card_critical"] + mDeckBonusCriticalRatio + mFighterAttackCriticalRatio + mSkillAttackCriticalRatio + mNextSkillCriticalRatio, CRITICAL_RATIO);
        Debug.Log( " ************************  critical           : " + mIsCritical );
        mSkillAttackCriticalRatio = 0;
		mNextSkillCriticalRatio   = 0;
		
		mDamage += calcDamage(true);
		
		if (mIsWeak)
		{
			SingletonMonoBehaviour<TargetManager>.instance.incrementWeakAttack();
		}
		
		SingletonMonoBehaviour<TargetManager>.instance.updateMaxCombo(comboCount);
		SingletonMonoBehaviour<TargetManager>.instance.updateMaxComboWithSkill(comboCount);
		// The player's attribute becomes the card's attribute, and the next enemy hit uses it for
		// weakness.
		mPlayerAttribute = playerAttribute;
	}
    
    /// <summary>
    /// Applies the accumulated enemy damage to the player. The enemy skill coroutine starts first
    /// so its effects are in place. Leader skills are then rechecked with the full mDamage for
    /// guts, and guts from the leader, friend or mode 20 can leave HP at 1.
    /// </summary>
    public void applyPlayerDamage(bool isEnemySkillNameView = true)
    {
		if ( isEnemySkillNameView )
        {
            SingletonMonoBehaviour<BattleMessageManager>.instance.SetWordsView(false);
        }

        // StartCoroutine runs the body up to its first yield at once, so heals and scale changes
        // happen before the passive checks below.
        StartCoroutine( EnemyAttackSkillCheck() );

        mIsApplyLeaderSkill = applyEnemyAttackPassiveSkill(mLeaderSkillMark, mLeaderSkillGrade, true);
        mIsApplyFriendLeaderSkill = applyEnemyAttackPassiveSkill(mFriendLeaderSkillMark, mFriendLeaderSkillGrade, false);
        mPlayerHp -= mDamage;

        // リーダーガッツ処理
        if (mIsApplyLeaderSkill && (long) mLeaderSkillGrade["card_skill_target"] == 8)
        {
            mPlayerHp = 1;
        }
        // フレンドガッツ処理
        if (mIsApplyFriendLeaderSkill && (long)mFriendLeaderSkillGrade["card_skill_target"] == 8)
        {
            mPlayerHp = 1;
        }

        // ファイターアビリティのガッツ処理
        setFighterAbilityBonusDefence();

        // HP is clamped at 0 after the guts checks.
        mPlayerHp = Math.Max(0, mPlayerHp);

        SingletonMonoBehaviour<TargetManager>.instance.setHp(mPlayerHp);
        SingletonMonoBehaviour<TargetManager>.instance.addDamage(mDamage);
    }
    
    /// <summary>
    /// Subtracts the accumulated damage from enemy HP, clamped at 0, and records statistics and
    /// damage messages.
    /// </summary>
    public void applyEnemyDamage()
	{
        mEnemyHp = mEnemyHp - mDamage;
        mEnemyHp = Math.Max(0, mEnemyHp);
		
		SingletonMonoBehaviour<TargetManager>.instance.attack(mDamage);
		SingletonMonoBehaviour<TargetManager>.instance.addAttackTotal(mDamage);
		
		// Multi-combo hits always get the damage message, with a 2 second delay. Single hits get
		// it only while the enemy survives.
		if (mComboCount > 1)
		{
			StartCoroutine(SingletonMonoBehaviour<BattleMessageManager>.instance.CheckWordsCondition(BattleMessageManager.EnemyMessageCondition.Damage, mDamage, 2.0f));
		}
		else if (mEnemyHp > 0)
		{
			StartCoroutine(SingletonMonoBehaviour<BattleMessageManager>.instance.CheckWordsCondition(BattleMessageManager.EnemyMessageCondition.Damage, mDamage, 0));
		}
		
		if ( (object)mUseSkill != null )
    	{
			SingletonMonoBehaviour<TargetManager>.instance.skillDamageMax((long)mUseSkill["card_attribute_main"], mDamage);
		}
		
		// On a kill, records the finishing skill and fighter for skill attacks, plus the attack
		// attribute and the combo count.
		if (mEnemyHp <= 0)
		{
			if ( (object)mUseSkill != null )
        	{
				SingletonMonoBehaviour<TargetManager>.instance.finishSkill();
				SingletonMonoBehaviour<TargetManager>.instance.finishSkillFighter((long)mUseSkill["mst_equip_fighter_id"]);
			}
			
			SingletonMonoBehaviour<TargetManager>.instance.finishAttribute((Game.Tile.Types) mAttackAttribute);
			
			SingletonMonoBehaviour<TargetManager>.instance.finishCombo(mComboCount);
		}
	}
	
	/// <summary>
	/// Heals by the stored recover amount, capped at max enemy HP.
	/// </summary>
	public void healEnemyHp()
	{
        mEnemyHp += getEnemyRecoverHp();
        mEnemyHp = Math.Min(mMaxEnemyHp, mEnemyHp);
	}
	
    /// <summary>
    /// Converts matched tiles into spirit points for the three attributes. Each tile gives
    /// spirits_points for its level, times the spirit scale and the combo correction, and rainbow
    /// level 3 counts for all three attributes. Totals are scaled by the spirit debuff and rounded
    /// half away from zero. Example: three level-1 red tiles at 10 points with scale 1.2 give 36,
    /// or 18 under a 0.5 debuff.
    /// </summary>
    public int[] calcSkillPoint(List<Game.TilePointAndType> targetPoints, int comboCount)
	{
		// タイルを種類ごとにまとめて、その結果からスキルゲージを増加させる。
        int[]    skillGainPoints     = new int[3];
        double[] skillGainPointTotal = new double[3];

        IList spiritPoints       = (IList) mDbConfig["spirits_points"];

        // リーダースキルによるスピリット補正
        mBuffSpiritsScale = 1.0f;
        // Spirit scale starts at 1 and multiplies in leader target 5 and 10 scales, the deck
        // bonus, item 2004 and the combo mode correction. The leader conditions use
        // mAttackAttribute and mComboCount from the last calc* call.
        if ( getLeaderSkillType() == 5 && checkPassiveSkillCondition(mLeaderSkillGrade, true) )
        {
			mBuffSpiritsScale *= (float) (double) mLeaderSkillGrade["spirits_scale"];
            ((GameObject) mLeaderSkillMark["spirit"]).GetComponent<Animator>().SetTrigger("LSkillSpiritON");
        }
        if ( getFriendLeaderSkillType() == 5 && checkPassiveSkillCondition(mFriendLeaderSkillGrade, false) )
        {
			mBuffSpiritsScale *= (float) (double) mFriendLeaderSkillGrade["spirits_scale"];
            ((GameObject) mFriendLeaderSkillMark["spirit"]).GetComponent<Animator>().SetTrigger("LSkillSpiritON");
        }

        // デッキボーナス
        mBuffSpiritsScale *= mDeckBonusBuffSpritsScale;

        // SPアイテムチェック
        if (true == Network.NetworkTask<Network.Mission>.instance.isUseSp(2004L))
        {
            mBuffSpiritsScale *= (float)(double)mDbConfig["sp_spirits_correction"];
        }

        // コンボボーナス
        if ( 2 <= comboCount )
		{
			mBuffSpiritsScale *= (float) (double) mDbConfig["combo_mode_spirits_correction"];
		}

        // リーダースキル（ATK&CRI）のスピリット補正
        if ( getLeaderSkillType() == 10 && checkPassiveSkillCondition(mLeaderSkillGrade,        true ) && mLeaderSkillGrade.Contains("spirits_scale") )
        {
            mBuffSpiritsScale *= (float)(double) mLeaderSkillGrade["spirits_scale"];
            if ( (float)(double) mLeaderSkillGrade["spirits_scale"] > 1.0f )
            {
                ((GameObject) mLeaderSkillMark["spirit"]).GetComponent<Animator>().SetTrigger("LSkillSpiritON");
            }
        }
        if ( getFriendLeaderSkillType() == 10 && checkPassiveSkillCondition(mFriendLeaderSkillGrade, false) && mFriendLeaderSkillGrade.Contains("spirits_scale") )
        {
            mBuffSpiritsScale *= (float)(double) mFriendLeaderSkillGrade["spirits_scale"];
            if ( (float)(double) mFriendLeaderSkillGrade["spirits_scale"] > 1.0f )
            {
                ((GameObject) mFriendLeaderSkillMark["spirit"]).GetComponent<Animator>().SetTrigger("LSkillSpiritON");
            }
        }

        for (int i = 0; i < 3; i++)
        {
        	skillGainPoints[i] = 0;
        	skillGainPointTotal[i] = 0;
        }
        foreach (Game.TilePointAndType targetPoint in targetPoints)
		{
			// mLevel is 1-based, so level 1 reads spirits_points[0].
			int    normalSpirit   = (int) ((long) spiritPoints[targetPoint.mLevel - 1]);
			double spirit         = ((double) normalSpirit * (double) mBuffSpiritsScale * calcComboCorrection(comboCount));

            // 虹スピリット
			if ( targetPoint.mLevel == 3 )
			{
				for ( int i = 0 ; i < 3 ; i++ )
				{
					skillGainPointTotal[i] += spirit;
				}
			}
			else
			{
				skillGainPointTotal[(int)targetPoint.mType] += spirit;
			}
			
			SingletonMonoBehaviour<TargetManager>.instance.addSpirits(targetPoint.mType, targetPoint.mLevel, 1);
		}
		
		for ( int i = 0; i < 3; i++ )
		{
			// Only attributes with a positive total get the minimum of 1; zero totals stay 0.
			if ( skillGainPointTotal[i] > 0 )
			{
                // デバフ補正を掛けて四捨五入（最低1）
				skillGainPoints[i] = Math.Max((int) Math.Round(skillGainPointTotal[i] * mTurnDebuffSpiritsScale, MidpointRounding.AwayFromZero), 1);
			}
            SingletonMonoBehaviour<TargetManager>.instance.addSpiritsQuantity((Game.Tile.Types) i, skillGainPoints[i]);
		}
		return skillGainPoints;
	}
	
	/// <summary>
	/// Combo window in seconds: 3, plus 2 with item 2000, scaled by the ability in modes 10 and 17.
	/// Rainbows then add 0 for counts 2 or 5, 1 for 3, 2 for 4 and 3 for any other count. Example:
	/// item, mode 17 and 3 rainbows give (3 + 2) × 1.5 + 1 = 8.5.
	/// </summary>
	public float calcComboSpan(long rainbowCount)
	{
        float limit = COMBO_TIME;
        if (true == Network.NetworkTask<Network.Mission>.instance.isUseSp(2000L))
        {
            limit += 2.0f;
        }
		switch ( mPuzzleMode )
        {
        case 10:
            limit *= mAbilityComboTime;
            break;
		case 17:
			limit *= 1.5f;
			break;
        }

		switch (rainbowCount)
		{
			case  2: break;
			case  3: limit += 1; break;
			case  4: limit += 2; break;
			case  5: break;
			default: limit += 3; break;
		}
		return limit;
	}
	
	/// <summary>
	/// Clears debuffs, restores full HP and records the full amount as the player's recovery.
	/// </summary>
	public void revive()
	{
		cancelDebuffAll();
		mPlayerHp = mMaxPlayerHp;
        setPlayerRecoverHp( mMaxPlayerHp );
		SingletonMonoBehaviour<TargetManager>.instance.setHp(mPlayerHp, mMaxPlayerHp);
		checkChangeHp();
	}
	
	/// <summary>
	/// Removes every debuff: turn effects, scales, combo timer, skill freeze and leader freeze. It
	/// then rebuilds max HP without the max-HP cut and hides the debuff icons.
	/// </summary>
	private void cancelDebuffAll()
	{
		// ターンエフェクトを消す
		SingletonMonoBehaviour<TurnEffectManager>.instance.DestroyAllDebuff();

		mTurnDebuffSpiritsScale      = 1;
		mPlayerTurnDebuffAttackScale = 1;
		mPlayerTurnDebuffDefenceScale = 1;
		SingletonMonoBehaviour<PuzzleSceneManager>.instance.setComboTimerScale(1.0f);
		SingletonMonoBehaviour<SkillGaugeManager>.instance.CanselSkillFreez();
		mPlayerLeaderSkillInvalidTurn = 0;
        mFriendLeaderSkillInvalidTurn = 0;
        ((GameObject) mLeaderSkillMark["freez"]).SetActive(false);
        ((GameObject) mFriendLeaderSkillMark["freez"]).SetActive(false);

		checkApplyAlwaysPassiveSkill();
		mMaxPlayerHp   = mMaxPlayerHpBuffer + mLeaderMaxHpIncrease + mFriendMaxHpIncrease + mSpMaxHpIncerease;
		mMaxHpDecrease = 0;
		SingletonMonoBehaviour<HpGaugeManager>.instance.resetPlayerGauge();

		SetTurnIcon(mDebuffSpirit,     0);
		SetTurnIcon(mDebuffAttack,     0);
		SetTurnIcon(mDebuffDefence,    0);
		SetTurnIcon(mDebuffComboTime,  0);
		SetTurnIcon(mDebuffHp,         0);
	}

	/// <summary>
	/// Switches to an additional enemy. It loads the enemy's record, resets enemy buffs, refills
	/// the skill queue with two of its skills, recomputes turns, and marks the battle as using
	/// additional-enemy lotteries.
	/// </summary>
	public void resetEnemy(long mstEnemyId)
	{
		IDictionary tempSkillLottery = lotteryEnemySkill(mstEnemyId);

        mEnemyFighter          = Tools.Misc.recordSearch(Network.NetworkTask<Network.Mission>.instance.getAdditionalMstEnemys(), "mst_enemy_id", mstEnemyId);

		clearNewEnemyStart();
		
		mEnemySkillQueue.Clear();
		
		mEnemyAttribute        = (int)((long)tempSkillLottery["enemy_skill_attribute_main"]);
        mMaxEnemyHp            = mEnemyHp = (int)((long)mEnemyFighter["enemy_hp"]);
        mEnemySkillQueue.Enqueue(lotteryEnemySkill(mstEnemyId));
        mEnemySkillQueue.Enqueue(lotteryEnemySkill(mstEnemyId));
        IDictionary[] enemySkillQueueArray = mEnemySkillQueue.ToArray();
        calcEnemyTurn(mEnemyFighter, enemySkillQueueArray[0]);

		mIsAdditionalEnemy = true;
	}

    // 撃破数に応じた敵スキル抽選リスト
    private IList GetEnemySkillLotterys()
    {
        IList enemySkillLotterys = null;
        // EnemyClearCount 0 uses the base lotteries; a count n uses the lotteries of additional
        // enemy n - 1.
        int   enemyClearCount    = GameObject.Find("SceneResources").GetComponent<SceneResources>().EnemyClearCount;
        if ( 0 >= enemyClearCount )
        {
            enemySkillLotterys = Network.NetworkTask<Network.Mission>.instance.getMstEnemySkillLotterys();
        }
        else
        {
            IList additionalMstEnemys = Network.NetworkTask<Network.Mission>.instance.getAdditionalMstEnemys();
            Dictionary<string, object> additionalMstEnemy = additionalMstEnemys[enemyClearCount - 1] as Dictionary<string, object>;
            enemySkillLotterys = Network.NetworkTask<Network.Mission>.instance.getAdditionalMstEnemySkillLotterys( (long)additionalMstEnemy["mst_enemy_id"] );
        }

        return enemySkillLotterys;
    }

    // 撃破数に応じた敵スキルリスト
    private IList GetEnemySkills()
    {
        IList enemySkills = null;
        int enemyClearCount = GameObject.Find("SceneResources").GetComponent<SceneResources>().EnemyClearCount;
        if ( 0 >= enemyClearCount )
        {
            enemySkills = Network.NetworkTask<Network.Mission>.instance.getMaskedMstEnemySkills();
        }
        else
        {
            // Keeps the additional skills whose id appears in the lotteries. An id listed twice in
            // the lotteries adds the skill twice.
            IList additionalSkills  = Network.NetworkTask<Network.Mission>.instance.getAdditionalMstEnemySkills();
            IList enemySkillLotterys = GetEnemySkillLotterys();
            IList additionalEnemySkills = new List<object>();
            foreach ( IDictionary additionalSkill in additionalSkills )
            {
                foreach ( IDictionary enemySkillLot in enemySkillLotterys )
                {
                    if ( (long)additionalSkill["mst_enemy_skill_id"] == (long)enemySkillLot["mst_enemy_skill_id"] )
                    {
                        additionalEnemySkills.Add(additionalSkill);
                    }
                }
            }
            enemySkills = additionalEnemySkills;
        }
        return enemySkills;
    }

    // 敵が先行して攻撃する
    public IEnumerator EnemyFirstAttack()
    {
        // Skipped after a continue. Otherwise, for an enemy with first_attack_message_id, runs
        // each zero-weight lottery skill in order before the player moves.
        if ( mIsContinue )
        {
            yield break;
        }

        IDictionary enemy = getEnemyFighter();
        if ( (enemy as Dictionary<string, object>).ContainsKey("first_attack_message_id") )
        {
            yield return new WaitForSeconds(0.5f);
            SingletonMonoBehaviour<PuzzleSceneManager>.instance.viewPuzzleMask(true);
            SingletonMonoBehaviour<PuzzleSceneManager>.instance.comboAreaClear();

            bool firstSkill = true;
            IList enemySkillLots = GetEnemySkillLotterys();
            foreach ( IDictionary enemySkillLot in enemySkillLots )
            {
                // Zero-weight entries are the first-attack skills. The first one shows the enemy
                // skill event and message once.
                if ( (long)enemySkillLot["weight"] == 0 )
                {
                    IDictionary mstEnemySkill = Tools.Misc.recordSearch( GetEnemySkills(), "mst_enemy_skill_id", (long)enemySkillLot["mst_enemy_skill_id"] );
                    mUseSkill = mstEnemySkill;

                    if ( firstSkill )
                    {
                        firstSkill = false;
                        SingletonMonoBehaviour<PuzzleSceneManager>.instance.EnemySkillEvent();
                        StartCoroutine( SingletonMonoBehaviour<PuzzleSceneManager>.instance.ViewEnemyMessage(true, true, 2.0f) );
                    }

            	    StartCoroutine( EnemyAttackSkillCheck() );
                    SingletonMonoBehaviour<HpGaugeManager>.instance.updatePlayerGauge();

                    bool isDamage = false;
                    long enemySkillPuzzle = (long)mstEnemySkill["enemy_skill_puzzle"];
		            switch (enemySkillPuzzle)
		            {
                        // Skills 19 and 20 load percentage or fixed damage, and the damage event
                        // that follows consumes it.
                        case  19: mPercentageAttackScale = (mstEnemySkill as Dictionary<string, object>).ContainsKey("percent_attack") ? (float)(double) mstEnemySkill["percent_attack"] : 0.0f; isDamage = true; break;
                        case  20: mFixDamage             = (mstEnemySkill as Dictionary<string, object>).ContainsKey("damage")         ? (int)((long)  mstEnemySkill["damage"])         : 0;    isDamage = true; break;
		            }
                    if ( isDamage )
                    {
                        yield return StartCoroutine( SingletonMonoBehaviour<PuzzleSceneManager>.instance.EnemyAttackDamageEvent(false) );
                    }

                    yield return StartCoroutine( SingletonMonoBehaviour<PuzzleSceneManager>.instance.puzzleSequenceEnemySkill( (long)mstEnemySkill["enemy_skill_puzzle"] ) );
                }
            }
            // Restores the combo area that was cleared at the start.
            SingletonMonoBehaviour<PuzzleSceneManager>.instance.comboAreaSet();
        }

        yield return null;
    }

    public IDictionary getPlayerFighter()
	{
		return mPlayerFighter;
	}
	
	public IDictionary getEnemyFighter()
	{
		return mEnemyFighter;
	}
	
	/// <summary>
	/// Current action record, null during normal attacks.
	/// </summary>
	public IDictionary getUseSkill()
	{
		return mUseSkill;
	}
	
	public int getPlayerAttribute()
	{
		return mPlayerAttribute;
	}
	
	public int getEnemyAttribute()
	{
		return mEnemyAttribute;
	}
	
	/// <summary>
	/// The queue holds two skills, so index 0 is the next enemy skill and index 1 the one after.
	/// </summary>
	public int getNextEnemyAttribute()
	{
		return (int)((long) mEnemySkillQueue.ToArray()[0]["enemy_skill_attribute_main"]);
	}
	
	public int getOneAfterTheNextEnemyAttribute()
	{
		return (int)((long) mEnemySkillQueue.ToArray()[1]["enemy_skill_attribute_main"]);
	}
	
	public int getMaxPlayerHp()
	{
		return mMaxPlayerHp;
	}
	
	public int getMaxEnemyHp()
	{
		return mMaxEnemyHp;
	}
	
	public int getPlayerHp()
	{
		return mPlayerHp;
	}
	
	public int getEnemyHp()
	{
		return mEnemyHp;
	}
	
	/// <summary>
	/// Sum of the normal and arena turn counts.
	/// </summary>
	public int getEnemyTurnCount()
	{
		return mEnemyTurnCount + mArenaEnemyTurnCount;
	}
	
	public float getWeakAttackScale()
	{
		return mWeakCorrection;
	}
	
	public IDictionary getLeaderSkillGrade()
	{
		return mLeaderSkillGrade;
	}
	
	/// <summary>
	/// Returns 0 when there is no leader grade, so type checks treat a missing skill as no match.
	/// </summary>
	public long getLeaderSkillType()
	{
		return (null != mLeaderSkillGrade) ? (long) mLeaderSkillGrade["card_skill_target"] : 0;
	}
	
	public IDictionary getFriendLeaderSkillGrade()
	{
		return mFriendLeaderSkillGrade;
	}

	public long getFriendLeaderSkillType()
	{
		return (null != mFriendLeaderSkillGrade) ? (long) mFriendLeaderSkillGrade["card_skill_target"] : 0;
	}

	public IDictionary getSkillGrade(int skillSlot)
	{
		return (IDictionary) mSkillGrades[skillSlot];
	}
	
	public long getSkillGradeType(int skillSlot)
	{
		return (mSkillGrades[skillSlot] != null) ? (long) ((IDictionary) mSkillGrades[skillSlot])["card_skill_target"] : 0;
	}

	public bool isWeak()
	{
		return mIsWeak;
	}
	
	public bool isCritical()
	{
		return mIsCritical;
	}
	
	public bool isEnemyChangeAttribute()
	{
		return mIsEnemyChangeAttribute;
	}
	
	public int getDamage()
	{
		return mDamage;
	}
	
	public int getMaxHpDecrease()
	{
		return mMaxHpDecrease;
	}
	
	public int getPlayerRecoverHp()
	{
		return mRecoverHp;
	}
	
    public void setPlayerRecoverHp(int recoverHp)
    {
		mRecoverHp = recoverHp;
    }
	
	public int getEnemyRecoverHp()
	{
		return mEnemyRecoverHp;
	}
	
    public void setEnemyRecoverHp(int recoverHp)
    {
		mEnemyRecoverHp = recoverHp;
    }

    public long getDeckBonusRainbowSpiritRatio()
    {
        return mDeckBonusRainbowSpiritRatio;
    }
	
	/// <summary>
	/// Hands out one queued extra turn per call, or 0 when none are queued.
	/// </summary>
	public int getAdditionalEnemyTurnCount()
	{
        return (mAdditionalEnemyTurnCount.Count > 0) ? mAdditionalEnemyTurnCount.Dequeue() : 0;
	}
	
	/// <summary>
	/// Always draws from the base lottery, even for an additional enemy.
	/// </summary>
	public IDictionary getEnemySkillLottery()
	{
		return lotteryEnemySkill();
	}
	
	public void setIsContinue(bool isContinue)
	{
		mIsContinue = isContinue;
	}
	
	public GameObject getIconObjectDebuffAttack()
	{
		return mDebuffAttack;
	}

	public GameObject getIconObjectDebuffDefence()
	{
		return mDebuffDefence;
	}

	public GameObject getIconObjectDebuffSpirit()
	{
		return mDebuffSpirit;
	}
	
	public GameObject getIconObjectDebuffComboTime()
	{
		return mDebuffComboTime;
	}
	
	public GameObject getIconObjectDebuffHp()
	{
		return mDebuffHp;
	}

    /// <summary>
    /// Reads a list of longs as an int array. A missing or empty list gives an empty array.
    /// </summary>
    private int[] GetMstJsonData( IDictionary mstData, string key )
    {
        int[] array;
        int i = 0;
        if ( (mstData as Dictionary<string, object>).ContainsKey(key) && (mstData[key] as List<object>).Count > 0 )
        {
	        List<object> targetList = (List<object>)mstData[key];
            array = new int[targetList.Count];
            foreach ( var item in targetList )
            {
                array[i++] = (int)((long)item);
            }
        }
        else
	    {
	        array = new int[0];
	    }
        return array;
    }

    /// <summary>
    /// Freezes the leader skills named in the current enemy skill's targets, 0 for player and 1 for
    /// friend. The freeze lasts from turn_min to turn_max turns inclusive, with defaults 1 and 2
    /// and a minimum of 1. When turn_same is missing or nonzero, both sides share one roll; a side
    /// not targeted keeps its count.
    /// </summary>
    public void checkLeaderSkillInvalidTurn()
    {
        IDictionary mstEnemySkill = getUseSkill();
		int[] targets   = GetMstJsonData( mstEnemySkill, "targets" );
        bool player     = false;
        bool freind     = false;
		foreach (int target in targets)
		{
            if (0 == target)
            {
                player = true;
            }
            if (1 == target)
            {
                freind = true;
            }
		}
        int limit_min = (mstEnemySkill as Dictionary<string, object>).ContainsKey("turn_min")  ? Math.Max((int) ((long) mstEnemySkill["turn_min"]), 1) : 1;
		int limit_max = (mstEnemySkill as Dictionary<string, object>).ContainsKey("turn_max")  ? (int) ((long) mstEnemySkill["turn_max"])        : 2;
        bool isEqual  = (((mstEnemySkill as Dictionary<string, object>).ContainsKey("turn_same") ? (long)mstEnemySkill["turn_same"]==0?0:1 : 1) != 0);
        if ( isEqual )
        {
            // The upper bound gets + 1 because Random.Range with ints excludes it, so min 1 and
            // max 3 give 1, 2 or 3.
            int limit = UnityEngine.Random.Range(limit_min, limit_max + 1);
            mPlayerLeaderSkillInvalidTurn      = player ? limit : mPlayerLeaderSkillInvalidTurn;
            mFriendLeaderSkillInvalidTurn      = freind ? limit : mFriendLeaderSkillInvalidTurn;
        }
        else
        {
            mPlayerLeaderSkillInvalidTurn      = player ? UnityEngine.Random.Range(limit_min, limit_max + 1) : mPlayerLeaderSkillInvalidTurn;
            mFriendLeaderSkillInvalidTurn      = freind ? UnityEngine.Random.Range(limit_min, limit_max + 1) : mFriendLeaderSkillInvalidTurn;
        }
    }
	
	/// <summary>
	/// Plays the freeze effect on each frozen box for 0.7 seconds, then shows the freeze marks with
	/// their counts.
	/// </summary>
	public IEnumerator setLeaderSkillInvalidEffect()
	{
		if ( mPlayerLeaderSkillInvalidTurn > 0 || mFriendLeaderSkillInvalidTurn > 0 )
		{
            if ( mPlayerLeaderSkillInvalidTurn > 0 )
            {
                mLeaderSkillBox1.transform.FindChild("LeaderSkillEffect").gameObject.SetActive(true);
            }
            if ( mFriendLeaderSkillInvalidTurn > 0 )
            {
                mLeaderSkillBox2.transform.FindChild("LeaderSkillEffect").gameObject.SetActive(true);
            }
			yield return new WaitForSeconds(0.7f);
			mLeaderSkillBox1.transform.FindChild("LeaderSkillEffect").gameObject.SetActive(false);
			mLeaderSkillBox2.transform.FindChild("LeaderSkillEffect").gameObject.SetActive(false);
            
			if ( mPlayerLeaderSkillInvalidTurn > 0 )
			{
				((GameObject) mLeaderSkillMark["freez"]).SetActive(true);
                ((GameObject) mLeaderSkillMark["freez"]).transform.FindChild("CountVar").GetComponent<UILabel>().text = mPlayerLeaderSkillInvalidTurn.ToString();
			}
			if ( mFriendLeaderSkillInvalidTurn > 0 )
			{
				((GameObject) mFriendLeaderSkillMark["freez"]).SetActive(true);
                ((GameObject) mFriendLeaderSkillMark["freez"]).transform.FindChild("CountVar").GetComponent<UILabel>().text = mFriendLeaderSkillInvalidTurn.ToString();
			}
		}
		yield break;
	}
	
	/// <summary>
	/// Applies the max-HP debuff. It cuts ceil(full max × (1 - scale)) from the full max, leader,
	/// friend and item increases included, and clamps current HP. Example: 1000 at scale 0.75 cuts
	/// 250, leaving 750. The scale is kept so calcMaxHpBuff can redo the cut.
	/// </summary>
	public void maxHpDebuff(float maxHpScale)
	{
        int maxHpAttention = mMaxPlayerHpBuffer + mLeaderMaxHpIncrease + mFriendMaxHpIncrease + mSpMaxHpIncerease; 
		mMaxHpDecreaseScale = maxHpScale;
		mMaxHpDecrease = Mathf.CeilToInt(maxHpAttention * (1.0f - maxHpScale));
		mMaxPlayerHp = maxHpAttention - mMaxHpDecrease;
	
        mPlayerHp = Mathf.Min(mPlayerHp, mMaxPlayerHp);
        SingletonMonoBehaviour<TargetManager>.instance.setHp(mPlayerHp, mMaxPlayerHp);
        checkChangeHp();
        SingletonMonoBehaviour<HpGaugeManager>.instance.updatePlayerGauge();
	}

    /// <summary>
    /// Stores the leader or friend always-active scale and rebuilds max HP, taking the friend
    /// increase from base plus leader increase. Example: base 1000 with leader 0.2 gives 200, then
    /// friend 0.1 gives 120. While the max-HP debuff is active, its stored scale is reapplied to
    /// the new total.
    /// </summary>
    private void calcMaxHpBuff( float maxHpScale, bool isPlayer )
    {
        if ( isPlayer )
        {
            mLeaderMaxHpScale = maxHpScale;
        }
        else
        {
            mFriendMaxHpScale = maxHpScale;
        }

	    mLeaderMaxHpIncrease  = (int)(mMaxPlayerHpBuffer * mLeaderMaxHpScale);
        mMaxPlayerHp          = mMaxPlayerHpBuffer + mLeaderMaxHpIncrease;
	    mFriendMaxHpIncrease  = (int)(mMaxPlayerHp * mFriendMaxHpScale);

		if ( SingletonMonoBehaviour<TurnEffectManager>.instance.IsTurnEffect(TurnEffect.Types.MAX_HP_DOWN) )
		{
			int maxHpAttention  = mMaxPlayerHpBuffer + mLeaderMaxHpIncrease + mFriendMaxHpIncrease + mSpMaxHpIncerease;
			int decrementMaxHp  = Mathf.CeilToInt(maxHpAttention * (1.0f - mMaxHpDecreaseScale));
			mMaxHpDecrease      = decrementMaxHp;
			mMaxPlayerHp        = maxHpAttention - mMaxHpDecrease;
		}
        else
        {
			mMaxPlayerHp        = mMaxPlayerHpBuffer + mLeaderMaxHpIncrease + mFriendMaxHpIncrease + mSpMaxHpIncerease;
        }
		mPlayerHp = Mathf.Min(mPlayerHp, mMaxPlayerHp);
		SingletonMonoBehaviour<TargetManager>.instance.setHp(mPlayerHp, mMaxPlayerHp);
		checkChangeHp();
    }
    
    void Update () {
        
    }
}
