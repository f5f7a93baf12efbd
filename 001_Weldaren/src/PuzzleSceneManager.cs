/*
 * Runs the puzzle battle scene by turning cell presses and combo-item presses into board
 * sequences, then replaying the queued attacks as a battle. Every board change goes to
 * mTileController (board state) and then to mCellController (its view) in the same order, and each
 * press appends to mAttackStack or mComboSkillStack. puzzleSequenceDrama replays those stacks
 * through BattleManager, runs the enemy turn and the enemy's board skills, and then resets the
 * combo state. The flags mNowPuzzleMain and mNowPlayDrama make isIdle false while a sequence runs,
 * which blocks new presses and pauses Update's combo and hint countdowns. onInitialize must run
 * before anything else, because it creates the controllers and lists and finds the scene objects
 * the other methods use. The class also drives tutorial scenarios, the per-enemy drop-item
 * lottery, the score and the mission-end report.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Game;

/// <summary>
/// A scene-wide singleton; other code reaches it through
/// SingletonMonoBehaviour&lt;PuzzleSceneManager&gt;.instance, and the COMBO_TIMER enemy skill below
/// uses that route to call back into this same object.
/// </summary>
public class PuzzleSceneManager : SingletonMonoBehaviour<PuzzleSceneManager>
{
	/// <summary>
	/// Seconds of idle time before Update shows a hint; a press or a drama resets it to this value.
	/// </summary>
	private const float HINT_TIME = 5f;
	/// <summary>
	/// The number of drop slots; mLotEnemyNumber, mLotList, mGetSpiritsKind and the drop loops all
	/// assume this size of 5.
	/// </summary>
	private const int DROP_MAX = 5;

	/// <summary>
	/// Holds the board logic; it is created in onInitialize before mCellController, which is built
	/// over it.
	/// </summary>
	private Game.TileController		mTileController;
	/// <summary>
	/// The visual side of the board; each erase, drop, swap, mask or level change is mirrored here
	/// right after the same call on mTileController.
	/// </summary>
	private CellController			mCellController;

	/// <summary>
	/// Set when either side's HP reaches zero in puzzleSequenceDrama; it stops presses, the combo
	/// item, the combo button and Update's countdowns until onInitialize or ReStart clears it.
	/// </summary>
	public	bool					mEnd			= false;
	
	public	GameObject				mReturnTitleDialog;	
	public	GameObject				mDialogPanel;
	public	GameObject				mDialogObject;
	public	GameObject				mPuzzleMask;
	
	public	GameObject				mPlayerDamaeObject;
	public	GameObject				mEnemyDamaeObject;
	public	GameObject				mEnemySkillName;
	public	GameObject				mEnemySkillNameLabelObj;
	public	UILabel					mEnemySkillNameLabel;
	
	public	GameObject				mComboIntro;
	public	GameObject				mComboSpecial;
	public	GameObject				mComboLine;
	public	GameObject				mComboCountRoot;
	public	GameObject				mComboCount0;
	public	GameObject				mComboCount5;
	public	GameObject				mComboCount10;
	public	GameObject				mComboCount20;
	public	GameObject				mComboGauge;
	public	GameObject				mComboGauge1;
	public	GameObject				mComboGauge2;
	public	GameObject				mComboGauge3;
	public	GameObject				mComboGauge4;
	public	UIProgressBar			mComboGaugeProgress1;
	public	UIProgressBar			mComboGaugeProgress2;
	public	UIProgressBar			mComboGaugeProgress3;
	public	UIProgressBar			mComboGaugeProgress4;
	public	GameObject				mComboGaugeMaskIcon2;
	public	GameObject				mComboGaugeMaskIcon3;
	public	GameObject				mComboGaugeMaskIcon4;
	public	GameObject				mComboGaugeMaskIcon5;
	/// <summary>
	/// Holds a ComboGaugeMode value, but puzzleMain raises it to a rainbow tile's connection count;
	/// setStartComboTimer feeds it to calcComboSpan and casts it back to ComboGaugeMode to pick the
	/// gauge bars, and each drama resets it to ON.
	/// </summary>
	public	long					mComboGaugeRainbowCount;

	public	GameObject				mShuffle;
	public	Animator				mHitAnimator;
	public	UILabel					mHitLabel;
	public	GameObject				mCriticalAnimator;
	public	GameObject				mFireCell100;
	public	GameObject				mFireCell200;
	/// <summary>
	/// Captured from RootCharacter/PositionControl in Start.
	/// </summary>
	public	Vector3					mPlayerBasePos;
	public	UILabel					mPlayerDamaeLabel;
	public	UILabel					mPlayerDamaeLabelR;
	public	UILabel					mPlayerDamaeLabelG;
	public	UILabel					mPlayerDamaeLabelB;
	public	UILabel					mPayerTotalTurnObject;
	public	UILabel					mEnemyDamaeLabel;
	public	UILabel					mEnemyDamaeLabelR;
	public	UILabel					mEnemyDamaeLabelG;
	public	UILabel					mEnemyDamaeLabelB;
	public	GameObject				mPlayerAttributeChange;
	public	GameObject				mEnemyAttributeChange;
	public	GameObject				mPlayerAura;
	public	GameObject				mEnemyAura;
	public	GameObject				mEnemyNextAttribute;
	public	GameObject				mPointInfo;
	public	UILabel					mPointInfoLabel;
	public	GameObject				mFlash;
	public	GameObject				mEnemyTurn;

	/// <summary>
	/// For each of the 5 drop slots, the index of the enemy (compared against EnemyClearCount)
	/// whose defeat can drop it; filled by SetDropEnemy, and all 0 when the mission has no
	/// additional enemies.
	/// </summary>
	private List<long>				mLotEnemyNumber	= new List<long>{0,0,0,0,0};
	/// <summary>
	/// Set to 1 once SetDropItemAnimation has handled a slot, so DropItemAnimation skips that slot
	/// afterwards even when no icon was shown.
	/// </summary>
	private List<long>				mLotList		= new List<long>{0,0,0,0,0};
	/// <summary>
	/// Rarity per drop slot from GetDropItemData; gold entries stay 0, and 0 means no icon. Values
	/// 1 to 3 index the pattern table in SetDropItemAnimation.
	/// </summary>
	private int[]					mGetSpiritsKind = new int[5];
	
	private GameObject				mPlayerObject;
	private GameObject				mEnemyObject;
	private GameObject				mEnemyEventObject;
	private GameObject				mSkillEventObject;
	private GameObject				mGetItemPosObject;
	
	private GameObject				mTutorialTarget;
	private GameObject				mTutorialTargetTarget;
	private GameObject				mTutorialMask;
	private GameObject				mTutorialAllMask;

	private	GameObject				mEnemyNameProgress;

	private	UILabel					mBattleNum;
	
	/// <summary>
	/// Multiplier on the combo time span; onInitialize sets it to 1, and the COMBO_TIMER enemy
	/// skill lowers it into the range (0, 1). Any value other than 1 switches the gauge to the
	/// debuff colours.
	/// </summary>
	private float													mComboTimerScale;
	

	
	public Game.TileController getTileController()
	{
		return mTileController;
	}
	
	public float getComboTimerScale()
	{
		return mComboTimerScale;
	}
	
	public void setComboTimerScale(float scale)
	{
		mComboTimerScale = scale;
	}
	
	/// <summary>
	/// Reloads the enemy countdown from BattleManager and writes it to both countdown labels; it
	/// runs at initialisation and after each enemy turn, and it needs mAttackCountObject to be
	/// found first.
	/// </summary>
	public void resetTurn()
	{
		mTurnCount = (int)SingletonMonoBehaviour<BattleManager>.instance.getEnemyTurnCount();
		mAttackCountObject.text = mTurnCount.ToString();
		mAttackCountRObject.text = mTurnCount.ToString();
		
		// Looked up by scene path on each call, so the countdown object must be active in the
		// hierarchy, because GameObject.Find skips inactive objects.
		Animator countAnim = GameObject.Find("RootScore/PositionControl/CharacterAttribute/EnemyAttackCount").GetComponent<Animator>();
		countAnim.SetTrigger("Default");
	}
	
	/**
	 * trueを返却 -> ターン継続
	 * falseを返却 -> ターン再スタート
	 */
	public bool nextTurn()
	{
		// One player turn passes: the enemy countdown falls by one while the running total rises.
		// The return value is true while the countdown stays above zero, so puzzleSequenceDrama
		// starts the enemy turn only when this reaches 0.
		mTurnCount--;
		mTurnTotal++;//ターン数
		SingletonMonoBehaviour<BattleManager>.instance.DecrementTurn();
		mAttackCountObject.text = mTurnCount.ToString();
		mAttackCountRObject.text = mTurnCount.ToString();
		mPayerTotalTurnObject.text = mTurnTotal.ToString();
		
		SingletonMonoBehaviour<TargetManager>.instance.incrementTurn();

		// The countdown animation is deferred to a coroutine so that it runs after the one-second
		// delay; the new count is passed in.
		StartCoroutine(setTurnEffectFrame(mTurnCount));

		return 0 < mTurnCount;
	}

	/// <summary>
	/// After one second this fires "One" when the passed count was 1, or "Zero" when the field
	/// mTurnCount is 0 at that moment; the second test reads the field after the wait, not the
	/// parameter.
	/// </summary>
	private	IEnumerator setTurnEffectFrame(int TurnCount)
	{
		yield return new WaitForSeconds(1.0f);

		Animator CountAnim = GameObject.Find("RootScore/PositionControl/CharacterAttribute/EnemyAttackCount").GetComponent<Animator>();

		if(TurnCount == 1)
		{
			CountAnim.SetTrigger("One");	
		}
		else if(mTurnCount == 0)
		{
			CountAnim.SetTrigger("Zero");
		}
	}

	/// <summary>
	/// True when neither a press sequence nor a drama is running; playDrama, both puzzleMain
	/// overloads, comboItemButton and Update's timers all depend on it.
	/// </summary>
	public bool isIdle()
	{
		return (!mNowPlayDrama && !mNowPuzzleMain);
	}

	/// <summary>
	/// The drama shows this mask over the board, and the drama end and puzzleSequenceEnemySkill
	/// hide it again.
	/// </summary>
	public void viewPuzzleMask(bool flag)
	{
		mPuzzleMask.SetActive(flag);
	}

	public void viewSkillMask(bool flag)
	{
		SingletonMonoBehaviour<SkillGaugeManager>.instance.viewSkillMask(flag);
	}

	/// <summary>
	/// A level-3 press charges every skill slot; any other level charges only the slots that
	/// SkillGaugeManager matches to the tile type.
	/// </summary>
	public List<SkillSlot> getAbsorbTargetSkillSlots(Game.Tile.Types type, int level)
	{
		List<SkillSlot> skillSlots;
		if (level == 3) {
			skillSlots = SingletonMonoBehaviour<SkillGaugeManager>.instance.getAllSkillSlot();
		} else {
			skillSlots = SingletonMonoBehaviour<SkillGaugeManager>.instance.getTarget(type);
		}
		return skillSlots;
	}

	/// <summary>
	/// Fires the colour trigger only when the attribute changes, and remembers the last value in
	/// mPlayerAuraAttribute. For example, a RED attribute fires "AuraRed", while an attribute
	/// outside BLUE, GREEN and RED fires the bare "Aura".
	/// </summary>
	public void setPlayerAuraColor(int playerAttribute)
	{
		if (mPlayerAuraAttribute != playerAttribute) {
			mPlayerAura.GetComponent<Animator>().SetTrigger("Aura" + PropertyToString2(playerAttribute));
			mPlayerAuraAttribute = playerAttribute;
		}
	}
	
	/// <summary>
	/// The enemy counterpart of setPlayerAuraColor, keyed on mEnemyAuraAttribute.
	/// </summary>
	public void setEnemyAuraColor(int enemyAttribute)
	{
		if (mEnemyAuraAttribute != enemyAttribute) {
			mEnemyAura.GetComponent<Animator>().SetTrigger("Aura" + PropertyToString2(enemyAttribute));
			mEnemyAuraAttribute = enemyAttribute;
		}
	}
	
	/// <summary>
	/// Makes the call idempotent: AuraStart or AuraHide fires only on a real change of
	/// mPlayerAuraView. onInitialize sets the flag to true, so the first call with false hides the
	/// aura.
	/// </summary>
	public void setPlayerAuraView(bool view)
	{
		if (view) {
			if (mPlayerAuraView) {
				return;
			}

			mPlayerAura.GetComponent<Animator>().SetTrigger("AuraStart");

		} else {
			if (!mPlayerAuraView) {
				return;
			}

			mPlayerAura.GetComponent<Animator>().SetTrigger("AuraHide");
		}
		mPlayerAuraView = view;
	}

	/// <summary>
	/// The enemy counterpart of setPlayerAuraView, with the same single-trigger rule.
	/// </summary>
	public void setEnemyAuraView(bool view)
	{
		if (view) {
			if (mEnemyAuraView) {
				return;
			}

			mEnemyAura.GetComponent<Animator>().SetTrigger("AuraStart");

		} else {
			if (!mEnemyAuraView) {
				return;
			}

			mEnemyAura.GetComponent<Animator>().SetTrigger("AuraHide");
		}
		mEnemyAuraView = view;
	}
	
	
	/// <summary>
	/// The last colour attributes sent to the aura animators; 0 at initialisation, so a first call
	/// with attribute 0 fires no trigger.
	/// </summary>
	private int											mPlayerAuraAttribute			= 0;
	private int											mEnemyAuraAttribute				= 0;
	/// <summary>
	/// Current aura visibility, so that the Start and Hide triggers are never sent twice in a row.
	/// </summary>
	private bool										mPlayerAuraView;
	private bool										mEnemyAuraView;

	/**
	 * ターンカウント.
	 */
	private int											mTurnCount;		
	/// <summary>
	/// The running turn total shown in mPayerTotalTurnObject; Start sets it to 1, and nextTurn
	/// increments it.
	/// </summary>
	private int											mTurnTotal;
	/**
	 * プレス回数.
	 */
	private int											mPressCount						= 0;
	/// <summary>
	/// Two labels that both show the enemy countdown; resetTurn, nextTurn and the ADDITIONAL_TURN
	/// effect write the same text to each.
	/// </summary>
	private	UILabel										mAttackCountObject;
	private	UILabel										mAttackCountRObject;
	/// <summary>
	/// The CharacterAttribute root; its child EnemyAttackCountDown is flashed for 0.7 s when a
	/// skill adds enemy turns.
	/// </summary>
	private GameObject									mAttackCountDownObject;
	
	/// <summary>
	/// Busy flags; puzzleSequenceDrama owns the first and puzzleMain owns the second, and isIdle is
	/// false while either is set.
	/// </summary>
	private bool										mNowPlayDrama					= false;
	private bool										mNowPuzzleMain					= false;
	
	/// <summary>
	/// Presses chained in the current combo, 0 outside one; it chooses the drama speed, the combo
	/// sound and the count display tier.
	/// </summary>
	private int											mComboCount						= 0;
	/// <summary>
	/// Seconds left to continue the combo; Update counts it down, and reaching 0 starts the drama.
	/// </summary>
	private float										mComboTimer						= 0;
	/// <summary>
	/// The full span used as the denominator of the gauge ratio; 0 means no combo is timing, and
	/// Update skips the gauge refresh then.
	/// </summary>
	private float										mMaxComboTimer					= 0;
	/// <summary>
	/// Set once the 1.5-second warning has played, so the warning sound and the "Last" trigger
	/// happen once per timer start.
	/// </summary>
	public	bool										mComboAlert						= false;

	/// <summary>
	/// Ordered queue of attacks from presses; skill index -1 marks a gem attack.
	/// puzzleSequenceDrama replays it in order and then clears it.
	/// </summary>
	private List<AttackStack>							mAttackStack;
	/// <summary>
	/// Skill attacks queued with no tile point; the drama plays them after every entry of
	/// mAttackStack, and they defer the enemy counter check to the end.
	/// </summary>
	private List<AttackStack>							mComboSkillStack;
	/// <summary>
	/// The BGM captured when combo music starts, so the drama can resume it at the saved time.
	/// </summary>
	private AudioToolkitBgmInfo							mBgmInfo;
	
	public void comboAreaClear()
	{
		ComboArea.clear();
	}
	
	/// <summary>
	/// With no arguments, the combo area becomes the current maximum-level tiles, which is also how
	/// onInitialize and each drama end leave it.
	/// </summary>
	public void comboAreaSet() {
		comboAreaSet(null, mTileController.checkMaxLevel());
	}
	
	/// <summary>
	/// ComboArea takes the press point and the point list in two calls; puzzleMain later asks it
	/// whether a press lies inside the area.
	/// </summary>
	public void comboAreaSet(TilePointAndType pressPoint, List<TilePointAndType> comboPoints)
	{
		ComboArea.set(pressPoint);
		ComboArea.set(comboPoints);
	}

	/// <summary>
	/// Queues an attack for the next drama; spiritsQuantitiy is the skill-point total returned by
	/// addSkillPoint for that press.
	/// </summary>
	public void addAttackStack(TilePointAndType point, int index, int spiritsQuantitiy)
	{
		mAttackStack.Add(new AttackStack(point, index, spiritsQuantitiy));
	}
	
	/// <summary>
	/// Queues a skill attack for the combo-skill pass; it has no tile point and no spirit amount.
	/// </summary>
	public void addComboSkillStack(int index)
	{
		mComboSkillStack.Add(new AttackStack(null, index, 0));
	}
	
	/// <summary>
	/// The label follows every hit, but the counter animation starts only at the second hit, so a
	/// single hit never shows a count.
	/// </summary>
	private void updateHitCount(int hitCount)
	{
		mHitLabel.text = hitCount.ToString();

		if (hitCount == 2) {
			mHitAnimator.SetTrigger("CountActive");
		}
	}
	
	/// <summary>
	/// Matches updateHitCount: the hide trigger fires only when a count was shown, that is, at 2 or
	/// more hits.
	/// </summary>
	private void hideHitCount(int hitCount)
	{
		if (2 <= hitCount) {
			mHitAnimator.SetTrigger("CountHide");
		}
	}

	/// <summary>
	/// Latched true when a used skill's grade type appears in the enemy's card_skill_targets, and
	/// cleared at the end of each drama; at combo end it lets IsEnemyInvalidSkill skip the scan.
	/// </summary>
	private bool										mIsTargetSkillUse	= false;

	/// <summary>
	/// Tutorial limits: the only cell and skill slot accepted during a tutorial step; resetScenario
	/// sets them to -1.
	/// </summary>
	private int											mPressableCellX;
	private int											mPressableCellY;
	private int											mPressableSkillIndex;

	/// <summary>
	/// The ScenarioType of the current tutorial step, and whether one is active; while one is
	/// active, the combo timer is frozen and hints stay off.
	/// </summary>
	private long										mNowScenarioType	= 0;
	private bool										mIsTutorialScenario	= false;
	private float										mHintTimer;

	/// <summary>
	/// Records fetched from the mission task in onInitialize; keys such as mission_is_arena and
	/// mission_is_tutorial are read from them throughout the scene.
	/// </summary>
	private Dictionary<string, object>					mNowStage;
	private Dictionary<string, object>					mNowRound;
	
	/// <summary>
	/// Removes the pressed group and plays its absorb effect, and the type of the pressed tile
	/// chooses between two paths.
	/// </summary>
	private IEnumerator puzzleSequenceEraseAndAbsorb(
		TilePointAndType pressPoint,
		List<TilePointAndType> connectionPoints,
		int spiritsQuantity,
		bool comboMode)
	{
		// SP and key presses skip the firework and erase the points from both controllers at once.
		if (Tile.isSp(pressPoint.mType))
		{
			mTileController.erase(connectionPoints);
			mCellController.erase(connectionPoints);
		}
		else if (Tile.isKey(pressPoint.mType))
		{
			mTileController.erase(connectionPoints);
			mCellController.erase(connectionPoints);
		}
		else
		{
			// A normal press hands the points to FireCell; each loop below waits frame by frame
			// for the next FireCell phase (full, level-up, suction, finish) before acting.
			FireCell.fireworkStart(mTileController, mCellController, pressPoint, connectionPoints, comboMode);
			AbsorbEffect.absorbStart(pressPoint, connectionPoints);
			if (pressPoint.mLevel == 3) {
				AudioToolkitRequest.PlaySE("CALLERO_SE_0088");
			} else {
				AudioToolkitRequest.PlaySE("CALLERO_SE_0086");
			}

			while (!FireCell.checkFull()) { yield return 0; }

			if (pressPoint.mLevel == 3) {
			} else
			{
				AudioToolkitRequest.PlaySE("CALLERO_SE_0087");
			}

			// Level-up targets are computed only after the level-up phase, from the pressed
			// position, and are applied to both controllers together.
			while (!FireCell.checkLevelUp()) { yield return 0; }

			List<TilePointAndType> levelupPoints = mTileController.checkLevelUp(pressPoint.mX, pressPoint.mY);

			mTileController.levelUp(levelupPoints);
			mCellController.levelUp(levelupPoints);

			if (pressPoint.mLevel == 1) {
				AudioToolkitRequest.PlaySE("CALLERO_SE_0094");
			} else
			if (pressPoint.mLevel == 2) {
				AudioToolkitRequest.PlaySE("CALLERO_SE_0095");
			}

			while (!FireCell.checkSuction()) { yield return 0; }
			
			Vector3 pos = mPointInfo.transform.localPosition;
			pos.x = PuzzleView.tilePointToViewX(pressPoint.mX);
			pos.y = PuzzleView.tilePointToViewY(pressPoint.mY);
			mPointInfo.transform.localPosition = pos;
			// The popup shows twice the skill points; for example, a total of 7 shows "ATK+14".
			mPointInfoLabel.text = "ATK+" + (spiritsQuantity * 2);
			mPointInfo.GetComponent<Animator>().SetTrigger("UpCountStart");
			
			while (!FireCell.checkFinish()) { yield return 0; }

			FireCell.fireworkEnd();

			// Only mTileController is erased on this path; the cells were handed to
			// FireCell.fireworkStart instead of mCellController.erase.
			mTileController.erase(connectionPoints);
		}
	}

	/// <summary>
	/// The combo-item version of the absorb effect: it has no real press, so a synthetic point with
	/// type -1 is passed to FireCell's combo-item start, and there are no level-up or suction
	/// phases.
	/// </summary>
	private IEnumerator puzzleSequenceEraseAndAbsorbForComboItem()
	{
		TilePointAndType pressPoint = new TilePointAndType(0, 0, (Tile.Types)(-1), 3, 0);

		FireCell.fireworkStartForComboItem(mTileController, mCellController, pressPoint);
		if (pressPoint.mLevel == 3) {
			AudioToolkitRequest.PlaySE("CALLERO_SE_0088");
		} else {
			AudioToolkitRequest.PlaySE("CALLERO_SE_0086");
		}

		while (!FireCell.checkFull()) { yield return 0; }

		if (pressPoint.mLevel == 3) {
		} else
		{
			AudioToolkitRequest.PlaySE("CALLERO_SE_0087");
		}
		
		while (!FireCell.checkFinish()) { yield return 0; }
		
		FireCell.fireworkEnd();
	}

	/// <summary>
	/// Refills the board after erasing: initDelay restarts the cell animation delays, drops are
	/// computed and applied before generation, so new tiles fill the holes left after tiles fall.
	/// The method ends in the same frame and does not wait for the cell animations.
	/// </summary>
	private IEnumerator puzzleSequenceDropAndGenerate(int skillMode)
	{
		mCellController.initDelay();
		
		List<TilePointPair> dropPoints = mTileController.checkDrop();
		
		mTileController.drop(dropPoints);
		mCellController.drop(dropPoints, 1);

		List<TilePointAndType> generatePoints = mTileController.checkGenerate(skillMode);

		mTileController.generate(generatePoints);
		mCellController.generate(generatePoints);

		yield break;
	}

	/// <summary>
	/// Plays the attribute-change animation for the new attribute that BattleManager already holds;
	/// the aura colour changes after 1/3 s to match the animation, and the whole effect lasts about
	/// half a second.
	/// </summary>
	private IEnumerator puzzleSequenceAttributeChange(bool isPlayer)
	{
		AudioToolkitRequest.PlaySE("CALLERO_SE_0026");

		Animator animator;

		if (isPlayer) {
			animator = mPlayerAttributeChange.GetComponent<Animator>();
			animator.SetTrigger("Change" + PropertyToString(SingletonMonoBehaviour<BattleManager>.instance.getPlayerAttribute()));

			yield return new WaitForSeconds(0.333333f);

			setPlayerAuraColor(SingletonMonoBehaviour<BattleManager>.instance.getPlayerAttribute());

		} else {
			animator = mEnemyAttributeChange.GetComponent<Animator>();
			animator.SetTrigger("Change" + PropertyToString(SingletonMonoBehaviour<BattleManager>.instance.getEnemyAttribute()));

			yield return new WaitForSeconds(0.333333f);

			// Hides all three next-attribute icons and shows EnemyAttribute_n for the next
			// attribute; a value outside 0 to 2 finds no child, so .gameObject throws.
			for (int i = 0; i < 3; ++i) {
				mEnemyNextAttribute.transform.FindChild("EnemyAttribute_" +i).gameObject.SetActive(false);	
			}
			var nextEnemyAttribute = mEnemyNextAttribute.transform.FindChild("EnemyAttribute_" + SingletonMonoBehaviour<BattleManager>.instance.getNextEnemyAttribute()).gameObject;
			nextEnemyAttribute.SetActive(true);

			setEnemyAuraColor(SingletonMonoBehaviour<BattleManager>.instance.getEnemyAttribute());
		
		}

		yield return new WaitForSeconds(0.16667f);
	}

	/// <summary>
	/// The same timing as puzzleSequenceAttributeChange, but it uses the "Overwrite" triggers and
	/// leaves the next-attribute icons unchanged.
	/// </summary>
	private IEnumerator puzzleSequenceAttributeChangeSkill(bool isPlayer)
	{
		AudioToolkitRequest.PlaySE("CALLERO_SE_0026");

		Animator animator;

		if (isPlayer) {
			animator = mPlayerAttributeChange.GetComponent<Animator>();
			animator.SetTrigger("Overwrite" + PropertyToString(SingletonMonoBehaviour<BattleManager>.instance.getPlayerAttribute()));

			yield return new WaitForSeconds(0.333333f);

			setPlayerAuraColor(SingletonMonoBehaviour<BattleManager>.instance.getPlayerAttribute());

		} else {
			animator = mEnemyAttributeChange.GetComponent<Animator>();
			animator.SetTrigger("Overwrite" + PropertyToString(SingletonMonoBehaviour<BattleManager>.instance.getEnemyAttribute()));

			yield return new WaitForSeconds(0.333333f);
			
			setEnemyAuraColor(SingletonMonoBehaviour<BattleManager>.instance.getEnemyAttribute());

		}

		yield return new WaitForSeconds(0.16667f);
	}

	/// <summary>
	/// Public version of the enemy half of the attribute change without the animation trigger: it
	/// refreshes the next-attribute icon and the aura colour.
	/// </summary>
	public IEnumerator puzzleSequenceEnemyAttributeReset()
	{
		AudioToolkitRequest.PlaySE("CALLERO_SE_0026");
		
		for (int i = 0; i < 3; ++i) {
			mEnemyNextAttribute.transform.FindChild("EnemyAttribute_" + i).gameObject.SetActive(false);	
		}
		var nextEnemyAttribute = mEnemyNextAttribute.transform.FindChild("EnemyAttribute_" + SingletonMonoBehaviour<BattleManager>.instance.getNextEnemyAttribute()).gameObject;
		nextEnemyAttribute.SetActive(true);
		
		setEnemyAuraColor(SingletonMonoBehaviour<BattleManager>.instance.getEnemyAttribute());
		
		yield return new WaitForSeconds(0.16667f);
	}

	/// <summary>
	/// Shows the combo banner or count for the current state. A combo-item start or the first press
	/// of a combo plays the banner, switches the music and waits about 0.58 s; later presses only
	/// show the count in a tier based on size.
	/// </summary>
	private IEnumerator puzzleSequenceComboStart(bool isComboItem)
	{
		if(isComboItem)
		{
			AudioToolkitRequest.PlaySE("CALLERO_SE_0063");
			mComboSpecial.SetActive(true);
			AudioToolkitRequest.PlaySE("CALLERO_SE_0063");
			
			mBgmInfo =  AudioToolkitRequest.GetCurrentBgmInfo();
			// The music is swapped only when something is playing, and mBgmInfo is kept so that
			// puzzleSequenceDrama can resume it.
			if (mBgmInfo.ID != null) {
				AudioToolkitRequest.StopBGM(0.5f);
				AudioToolkitRequest.PlayBGM("MM_013", true);
			}
			
			yield return new WaitForSeconds(0.5833333f);
			mComboSpecial.SetActive(false);

			mComboLine.SetActive(true);



		}else if (mComboCount <= 1 && !mUsingComboItem) {
			AudioToolkitRequest.PlaySE("CALLERO_SE_0063");
			mComboIntro.SetActive(true);
			AudioToolkitRequest.PlaySE("CALLERO_SE_0063");

			mBgmInfo =  AudioToolkitRequest.GetCurrentBgmInfo();
			if (mBgmInfo.ID != null) {
				AudioToolkitRequest.StopBGM(0.5f);
				AudioToolkitRequest.PlayBGM("MM_013", true);
			}

			yield return new WaitForSeconds(0.5833333f);
			mComboIntro.SetActive(false);

			mComboLine.SetActive(true);

		} else if (mComboCount <= 1 && mUsingComboItem) {
			mComboCountRoot.SetActive(true);
			mComboCount0.SetActive(true);
			mComboCount0.GetComponent<UILabel>().text = mComboCount.ToString();

			mComboCountRoot.GetComponent<Animator>().SetTrigger("CountActive");

		} else if(2 <= mComboCount && mComboCount <= 4) {
			mComboCountRoot.SetActive(true);
			mComboCount0.SetActive(true);
			mComboCount0.GetComponent<UILabel>().text = mComboCount.ToString();

			mComboCountRoot.GetComponent<Animator>().SetTrigger("CountActive");

		} else if (5 <= mComboCount && mComboCount <= 9) {
			mComboCountRoot.SetActive(true);
			mComboCount5.SetActive(true);
			mComboCount5.GetComponent<UILabel>().text = mComboCount.ToString();

			mComboCountRoot.GetComponent<Animator>().SetTrigger("CountActive5");

		} else if (10 <= mComboCount && mComboCount <= 19) {
			mComboCountRoot.SetActive(true);
			mComboCount10.SetActive(true);
			mComboCount10.GetComponent<UILabel>().text = mComboCount.ToString();

			mComboCountRoot.GetComponent<Animator>().SetTrigger("CountActive10");

		} else if(20 <= mComboCount) {
			mComboCountRoot.SetActive(true);
			mComboCount20.SetActive(true);
			mComboCount20.GetComponent<UILabel>().text = mComboCount.ToString();
			
			mComboCountRoot.GetComponent<Animator>().SetTrigger("CountActive20");
		
		}

		// Milestone voices fire only at exactly 5, 10 and 20, so a combo that jumps past a value
		// gets none.
		if (mComboCount == 5 && !isComboItem) {
			AudioToolkitRequest.PlaySE("MV_00_007");
		}
		if (mComboCount == 10 && !isComboItem) {
			AudioToolkitRequest.PlaySE("MV_00_008");
		}
		if (mComboCount == 20 && !isComboItem) {
			AudioToolkitRequest.PlaySE("MV_00_009");
		}
		// The combo sound rises with the count and stops at the tenth entry; for example, count 3
		// plays seList[2], while count 15 gives Math.Min(14, 9) and plays seList[9].
		if (1 <= mComboCount) {
			string[] seList = new string[]
			                  {
				"CALLERO_SE_0053",
				"CALLERO_SE_0054",
				"CALLERO_SE_0055",
				"CALLERO_SE_0056",
				"CALLERO_SE_0057",
				"CALLERO_SE_0058",
				"CALLERO_SE_0059",
				"CALLERO_SE_0060",
				"CALLERO_SE_0061",
				"CALLERO_SE_0062",
			};

			UnityEngine.Debug.Log( "XXXXXXX " + seList[Math.Min(mComboCount - 1, 9)]);
			// ｺﾝﾎﾞｶｳﾝﾄに応じてSE再生
			AudioToolkitRequest.PlaySE( seList[Math.Min(mComboCount - 1, 9)]);
		}
	}

	/// <summary>
	/// Applies a player skill's board effect, chosen by its grade type, after its damage has been
	/// computed. A fixed puzzle gets no board effect.
	/// </summary>
	private IEnumerator puzzleSequenceAdditionalEffect(int skillSlot)
	{
		if (mTileController.isFixedPuzzle()) {
			yield break;
		}

		bool invalid = false;
		long gradeType;

		// The enemy guard check ends the coroutine whenever it succeeds; the listed board-changing
		// grade types also show the enemy's first message for 1.5 s, if the enemy has message ids.
		if (IsEnemyInvalidSkill(skillSlot, new int[] {(int)SkillDirectionMode.GUARD_PLAYER})) {
			gradeType = SingletonMonoBehaviour<BattleManager>.instance.getSkillGradeType(skillSlot);
			if (gradeType == (int)SkillGradeMode.SORT
				|| gradeType == (int)SkillGradeMode.SORT_RANDOM
				|| gradeType == (int)SkillGradeMode.SAME_TYPE
				|| gradeType == (int)SkillGradeMode.ADDITIONAL_TURN
				|| gradeType == (int)SkillGradeMode.SWAP
				|| gradeType == (int)SkillGradeMode.MOVE_RAINBOW_SPIRIT
			    ) {	
				IDictionary enemyData = SingletonMonoBehaviour<BattleMessageManager>.instance.GetEnemyData();
				if (!((Dictionary<string, object>)enemyData).ContainsKey("mst_enemy_message_ids")) {
					yield break;
				}
				int[] messageIds = GetEnemyJsonData("mst_enemy_message_ids");
				IDictionary mstEnemyMessage = Network.NetworkTask<Network.Mission>.instance.getMstEnemyMessages(messageIds[0]);
				StartCoroutine(SingletonMonoBehaviour<BattleMessageManager>.instance.SetWords((string)mstEnemyMessage["enemy_message"], enemyData, 1.5f, false, true, true));
				invalid = true;
			} else {
				yield break;
			}
		}

		if (invalid) {
			yield break;
		}

		gradeType = SingletonMonoBehaviour<BattleManager>.instance.getSkillGradeType(skillSlot);
		if (gradeType == (int)SkillGradeMode.SORT) {
			IDictionary skillGrade = SingletonMonoBehaviour<BattleManager>.instance.getSkillGrade(skillSlot);
			// Without both "min" and "max" the whole board is sorted; with them,
			// checkRandomColSort sorts a column range, and "start" is passed as null when absent.
			if (skillGrade["min"] == null || skillGrade["max"] == null) {
				List<TilePointPair> checkPoints = mTileController.checkSort(true);
				mTileController.sorting(checkPoints);
				mCellController.sorting(checkPoints);
			} else {
				IDictionary colPrm = new Dictionary<string, int?>() {
					{"min",	(int)(Int64)skillGrade["min"]},
					{"max",	(int)(Int64)skillGrade["max"]},
					{"start",	(skillGrade["start"] != null) ? (int)(Int64)skillGrade["start"] : (int?)(null)},
				};
				List<TilePointPair> checkPoints = mTileController.checkRandomColSort(colPrm, true);
				mTileController.sortingPart(checkPoints);
				mCellController.sortingPart(checkPoints);
			}

			yield break;
		}

		if (gradeType == (int)SkillGradeMode.SORT_RANDOM) {
			List<TilePointPair> checkPoints = mTileController.checkShuffle();
			mTileController.shuffle(checkPoints);
			mCellController.shuffle(checkPoints);

			yield break;
		}

		if (gradeType == (int)SkillGradeMode.SAME_TYPE) {
			IDictionary skillGrade = SingletonMonoBehaviour<BattleManager>.instance.getSkillGrade(skillSlot);
			
			Tile.Types[] types	= getEnemySkillTypes(skillGrade);
			int[] levels		= getEnemySkillLevels(skillGrade, 1, 2);
			List<TilePointAndType> targets
				= mTileController.checkSameType(types, levels);

			if (targets.Count <= 0) {
				yield break;
			}
			
			Tile.Types[] destTypes = getEnemySkillDestTypes(skillGrade);
			// Each target gets its own random destination from the dest_types list.
			foreach (TilePointAndType target in targets)
			{
				int index = UnityEngine.Random.Range(0, destTypes.Length);
				mTileController.typeChange(target, destTypes[index]);
				mCellController.typeChange(target, destTypes[index]);
			}

			yield break;
		}

		// Adds enemy turns to the countdown and flashes the countdown object for 0.7 s; a count of
		// 0 or less changes nothing.
		if (gradeType == (int)SkillGradeMode.ADDITIONAL_TURN) {
			int additionalTurn = (int)SingletonMonoBehaviour<BattleManager>.instance.getAdditionalEnemyTurnCount();
			if (additionalTurn > 0) {
				mTurnCount += additionalTurn;
				mAttackCountObject.text = mTurnCount.ToString();
				mAttackCountRObject.text = mTurnCount.ToString();

				mAttackCountDownObject.transform.FindChild("EnemyAttackCountDown").gameObject.SetActive(true);
				yield return new WaitForSeconds(0.7f);
				mAttackCountDownObject.transform.FindChild("EnemyAttackCountDown").gameObject.SetActive(false);
				GameObject.Find("RootScore/PositionControl/CharacterAttribute/EnemyAttackCount").GetComponent<Animator>().SetTrigger("Default");
			}

			yield break;
		}

		if (gradeType == (int)SkillGradeMode.SWAP) {
			List<TilePointPair> checkPoints = mTileController.checkSwap(false);
			mTileController.swap(checkPoints);
			mCellController.swap(checkPoints);

			yield break;
		}

		if (gradeType == (int)SkillGradeMode.MOVE_RAINBOW_SPIRIT) {

			IDictionary skillGrade = SingletonMonoBehaviour<BattleManager>.instance.getSkillGrade(skillSlot);

			Tile.Types[] types
				= getEnemySkillTypes(skillGrade);

			int[] levels			=  getEnemySkillLevels(skillGrade, 1, 2);

			// The count is clamped to 1 at least and 42 at most; with no "max" it equals min, and
			// because the integer Random.Range excludes its upper end, min 2 and max 5 give 2 to 4
			// targets.
			int min = ((Dictionary<string, object>)skillGrade).ContainsKey("min")
				? System.Math.Max((int)(long)skillGrade["min"], 1) : 1;
			int max = ((Dictionary<string, object>)skillGrade).ContainsKey("max")
				? System.Math.Min((int)(long)skillGrade["max"], 42) : min;

			List<TilePointAndType> targets = mTileController.checkSameType(types, levels);
			targets = mTileController.checkSameTypeRandom(targets,
			                                              UnityEngine.Random.Range(min, max));

			if (targets.Count <= 0) {
				yield break;
			}

			mTileController.levelChange(targets, 1);
			mCellController.levelChange(targets, 1);

			yield break;
		}
	}

	/// <summary>
	/// Decides whether the enemy blocks or punishes a skill. First it checks that the skill is
	/// targeted: at combo end it uses the latch, and otherwise it scans card_skill_targets for the
	/// slot's grade type and sets the latch. Then it looks for the enemy's counter entries among
	/// checkType: GUARD_PLAYER returns true at once, HEAL_ENEMY and ATTACK cancel the skill, and
	/// ATTACK also starts a counter-attack.
	/// </summary>
	private bool IsEnemyInvalidSkill(int skillSlot, int[] checkType, bool isComboEnd = false)
	{
		bool checkTargetSkill = false;
		bool isCancel         = false;
		bool isAttackEvent    = false;
		
		if (mIsTargetSkillUse && isComboEnd) {
			checkTargetSkill = true;
		}
		else {
			// GetEnemyJsonData returns an empty array when the key is missing, so an enemy without
			// card_skill_targets never blocks anything.
			int[] targets = GetEnemyJsonData("card_skill_targets");

			foreach (int t in targets) {
				if (t == SingletonMonoBehaviour<BattleManager>.instance.getSkillGradeType(skillSlot)) {
					checkTargetSkill = true;
					mIsTargetSkillUse = true;
					break;
				}
			}
		}

		if (!checkTargetSkill) {
			return false;
		}
		
		/* 無効化・回復・ダメージスキルのチェック */
		int[] counters = GetEnemyJsonData("counter");

		foreach(int c in counters) {
			foreach(int d in checkType) {
				if(c == d) {
					switch(c)
					{
					
						case(int)SkillDirectionMode.GUARD_PLAYER:
							return true;
					
					case (int)SkillDirectionMode.HEAL_ENEMY:
						isCancel = true;
						// 回復エフェクト
						StartCoroutine(puzzleSequenceEnemySkill(5));
						break;
					
					case (int)SkillDirectionMode.ATTACK:
						isCancel = true;
						isAttackEvent = true;
						break;
						
					default:
						break;
					}
				}
			}
		}
		
		if (isCancel)
		{
			// A cancelled skill plays the enemy skill animation from the lottery skill record;
			// Substring(2) drops the first two characters of enemy_file_name, which must therefore
			// be at least two characters long.
			SignalEvent EnemySkill = (SignalEvent)mEnemyEventObject.GetComponent(typeof(SignalEvent));
			IDictionary enemy = SingletonMonoBehaviour<BattleManager>.instance.getEnemyFighter();
			IDictionary skill = SingletonMonoBehaviour<BattleManager>.instance.getEnemySkillLottery();

			string SkillName = ViewCommon.getEnemyPrefabName("Isk", enemy, skill, false);

			string EnemyFileName = (string)enemy["enemy_file_name"];
			IDictionary prefabInfo = ViewCommon.makeSkillPrefabNames(SkillName, 0, 1, EnemyFileName.Substring(2));
			EnemySkill.SetSkillAttack((string)prefabInfo["skill_directory_path"], (string)prefabInfo["skill_index_prefab_name"],0.83333f, (long)skill["enemy_skill_direction"]);
		}
		
		if (isAttackEvent) {
			StartCoroutine(EnemyAttackDamageEvent(true));
		}
		
		if (isCancel)
		{
			return true;
		}
		
		return false;
	}
	
	// スキルエフェクト再生
	public void EnemySkillEvent()
	{
		// Plays the same enemy skill animation as the cancel path, but for the skill in use
		// instead of the lottery skill.
		SignalEvent EnemySkill = (SignalEvent)mEnemyEventObject.GetComponent(typeof(SignalEvent));
		IDictionary enemy = SingletonMonoBehaviour<BattleManager>.instance.getEnemyFighter();
		IDictionary skill = SingletonMonoBehaviour<BattleManager>.instance.getUseSkill();
		
		string SkillName = ViewCommon.getEnemyPrefabName("Isk", enemy, skill, false);
		string EnemyFileName = (string)enemy["enemy_file_name"];
		IDictionary prefabInfo = ViewCommon.makeSkillPrefabNames(SkillName, 0, 1, EnemyFileName.Substring(2));
		EnemySkill.SetSkillAttack((string)prefabInfo["skill_directory_path"], (string)prefabInfo["skill_index_prefab_name"], 0.83333f, (long)skill["enemy_skill_direction"]);
	}

	public IEnumerator ViewEnemyMessage(bool isFirstAttack, bool isAutoOff, float viewTime = 2.0f)
	{
		// The first-attack message comes from first_attack_message_id; otherwise the second
		// message id is used, or the first when there is only one. With isAutoOff the message
		// hides itself, and without it the coroutine waits and then hides it.
		long messageId = 0;
		IDictionary enemyData = SingletonMonoBehaviour<BattleMessageManager>.instance.GetEnemyData();
		if (!isFirstAttack) {
			if (!((Dictionary<string, object>)enemyData).ContainsKey("mst_enemy_message_ids")) {
				yield break;
			}
			int[] messageIds = GetEnemyJsonData("mst_enemy_message_ids");
			messageId = messageIds.Length >= 2 ? messageIds[1] : messageIds[0];
		}else{
			messageId = (long)enemyData["first_attack_message_id"];
		}
		
		IDictionary mstEnemyMessage = Network.NetworkTask<Network.Mission>.instance.getMstEnemyMessages((long)messageId);
		
		if (isAutoOff) {
			StartCoroutine(SingletonMonoBehaviour<BattleMessageManager>.instance.SetWords((string)mstEnemyMessage["enemy_message"], enemyData, viewTime, false, true, true));
		} else {
			yield return StartCoroutine(SingletonMonoBehaviour<BattleMessageManager>.instance.SetWords((string)mstEnemyMessage["enemy_message"], enemyData, viewTime, false, false, true));
			SingletonMonoBehaviour<BattleMessageManager>.instance.SetWordsView(false);
		}
	}

	/// <summary>
	/// Enemy counter-attack: the damage is computed and applied at once, the display follows after
	/// 0.83333 s to match the skill animation, and a final 0.7 s wait lets the hit play.
	/// </summary>
	public IEnumerator EnemyAttackDamageEvent(bool isCounterAttack){
		
		SingletonMonoBehaviour<BattleManager>.instance.clear();	
		SingletonMonoBehaviour<BattleManager>.instance.calcEnemyAttackDamage(isCounterAttack);
		SingletonMonoBehaviour<BattleManager>.instance.applyPlayerDamage(false);
		
		LoadPlayer PlayerMotion = (LoadPlayer)mPlayerObject.GetComponent (typeof(LoadPlayer));
		SignalEvent SkillEvent = (SignalEvent)mEnemyEventObject.GetComponent (typeof(SignalEvent));
		
		IDictionary enemy = SingletonMonoBehaviour<BattleManager>.instance.getEnemyFighter();
		IDictionary skill = SingletonMonoBehaviour<BattleManager>.instance.getUseSkill();
		
		string SkillName = ViewCommon.getEnemyPrefabName("Isk", enemy, skill, false);
		// Arena event stages ask for the alternate enemy prefab name, which is the final true
		// argument.
		if (mNowStage.ContainsKey("mst_mission_event_stage_id") && (long)mNowStage["mission_is_arena"] == (long)MissionIsArena.ON) {
			SkillName = ViewCommon.getEnemyPrefabName("Isk", enemy, skill, true);
		}
		ViewCommon.skillVoice(SkillName);
		
		yield return new WaitForSeconds (0.83333f);
		
		int attcker = SingletonMonoBehaviour<BattleManager>.instance.getEnemyAttribute();
		int defender = SingletonMonoBehaviour<BattleManager>.instance.getPlayerAttribute();
		float attackScale = SingletonMonoBehaviour<BattleManager>.instance.getWeakAttackScale();
		int damage = SingletonMonoBehaviour<BattleManager>.instance.getDamage();
		updatePlayerDamageView(damage, attcker, SingletonMonoBehaviour<BattleManager>.instance.isCritical());
		SingletonMonoBehaviour<HpGaugeManager>.instance.updatePlayerGauge();
		SingletonMonoBehaviour<HpGaugeManager>.instance.updateEnemyGauge();
		
		SkillEvent.StartCoroutine("CameraShake", "skill");
		ViewCommon.playerDamageVoice();
		PlayerMotion.SetDamage(((float)damage / (float)SingletonMonoBehaviour<BattleManager>.instance.getMaxPlayerHp()), true);
		
		// The warning flash fires when HP drops below 30%; for example, 250 of 1000 gives 0.25.
		if ((float)SingletonMonoBehaviour<BattleManager>.instance.getPlayerHp() / (float)SingletonMonoBehaviour<BattleManager>.instance.getMaxPlayerHp() < 0.3f) {
			mFlash.GetComponent<Animator>().SetTrigger("FlashDamage");
		}

		SingletonMonoBehaviour<BattleManager>.instance.checkChangeHp();
		
		yield return new WaitForSeconds (0.7f);
	}

	/// <summary>
	/// Converts the enemy fighter's list of boxed Int64 values under a key into an int array; a
	/// missing key or an empty list gives an empty array.
	/// </summary>
	private int[] GetEnemyJsonData(string key) {
		IDictionary enemyFighter = SingletonMonoBehaviour<BattleManager>.instance.getEnemyFighter();
		int[] counters;
		int del = 0;
		if(((Dictionary<string, object>)enemyFighter).ContainsKey(key) && (enemyFighter[key] as List<object>).Count > 0) {
			List<object> datas = (List<object>)enemyFighter[key];
			counters = new int[datas.Count];
			foreach(object counter in datas) {
				counters[del++] = (int)(Int64)counter;
			}
		} else {
			counters = new int[0];
		}
		
		return counters;
	}

	/// <summary>
	/// Counter check at the end of a combo, for HEAL_ENEMY and ATTACK; when the enemy reacts, this
	/// waits while its second message (or first, when there is only one) shows for 1.5 s, then
	/// hides it.
	/// </summary>
	private IEnumerator CheckEnemyCounterAttackEvent(int skillSlot) {
		
		if (IsEnemyInvalidSkill(skillSlot, new int[] {(int)SkillDirectionMode.HEAL_ENEMY, (int)SkillDirectionMode.ATTACK}, true)) {
			IDictionary enemyData = SingletonMonoBehaviour<BattleMessageManager>.instance.GetEnemyData();
			if (!((Dictionary<string, object>)enemyData).ContainsKey("mst_enemy_message_ids")) {
				yield break;
			}
			int[] messageIds = GetEnemyJsonData("mst_enemy_message_ids");
			IDictionary mstEnemyMessage = Network.NetworkTask<Network.Mission>.instance.getMstEnemyMessages(messageIds.Length >= 2 ? messageIds[1] : messageIds[0]);
			yield return StartCoroutine(SingletonMonoBehaviour<BattleMessageManager>.instance.SetWords((string)mstEnemyMessage["enemy_message"], enemyData, 1.5f, false, false, true));
			SingletonMonoBehaviour<BattleMessageManager>.instance.SetWordsView(false);
		}
		yield break;
	}
	
	/// <summary>
	/// ドラマをスタートさせる。
	/// </summary>
	/// <param name="isPressSkill">スキルを使用したか。</param>
	public void playDrama(bool isPressSkill)
	{
		// Ignored while a sequence is running; Update calls this with false when the combo timer
		// runs out.
		if (!isIdle()) {
			return;
		}
		
		StartCoroutine(puzzleSequenceDrama(isPressSkill));
	}
	
	/// <summary>
	/// Reads the "types" list from a skill record; when it is missing or empty, one random type is
	/// chosen from the first three enum values, because Random.Range(0, 3) returns 0, 1 or 2.
	/// </summary>
	public Tile.Types[] getEnemySkillTypes(IDictionary mstEnemySkill)
	{
		Tile.Types[] types;
		int del = 0;
		if(((Dictionary<string, object>)mstEnemySkill).ContainsKey("types") && (mstEnemySkill["types"] as List<object>).Count > 0) {
			List<object> datas = (List<object>)mstEnemySkill["types"];
			types = new Tile.Types[datas.Count];
			foreach(object type in datas) {
				types[del++] = (Tile.Types)(Int64)type;
			}
		} else {
			types = new Tile.Types[] { (Tile.Types)(UnityEngine.Random.Range(0, 3)) };
		}
		
		return types;
	}
	
	public int[] getEnemySkillLevels(IDictionary mstEnemySkill, int levelMin, int levelMax)
	{
		int[] levels;
		int del = 0;
		// levelMax is raised by one so it bounds both paths: listed levels are clamped to
		// [levelMin, levelMax+1], while the random fallback excludes the raised value. For
		// example, the arguments 1 and 2 clamp listed levels to 1 to 3 and make the fallback
		// return 1 or 2.
		++levelMax;
		if(((Dictionary<string, object>)mstEnemySkill).ContainsKey("levels") && (mstEnemySkill["levels"] as List<object>).Count > 0) {
			List<object> datas = (List<object>)mstEnemySkill["levels"];
			levels = new int[datas.Count];
			foreach(object level in datas) {
				levels[del] = (int)(Int64)level;
				levels[del] = Math.Min(levels[del], levelMax);
				levels[del] = Math.Max(levels[del], levelMin);
				del++;
			}
		} else {
			levels = new int[] { UnityEngine.Random.Range(levelMin, levelMax) };
		}
		
		return levels;
	}

	/// <summary>
	/// The same as getEnemySkillTypes but for "dest_types", with the same single random fallback.
	/// </summary>
	private Tile.Types[] getEnemySkillDestTypes(IDictionary mstEnemySkill)
	{
		Tile.Types[] destTypes;
		int del = 0;
		if(((Dictionary<string, object>)mstEnemySkill).ContainsKey("dest_types") && (mstEnemySkill["dest_types"] as List<object>).Count > 0) {
			List<object> datas = (List<object>)mstEnemySkill["dest_types"];
			destTypes = new Tile.Types[datas.Count];
			foreach(object type in datas) {
				destTypes[del++] = (Tile.Types)(Int64)type;
			}
		} else {
			destTypes = new Tile.Types[] { (Tile.Types)(UnityEngine.Random.Range(0, 3)) };
		}
		
		return destTypes;
	}

	/// <summary>
	/// Applies an enemy board or status skill. A mode of 0 means the mode is read from the skill in
	/// use; any other mode is forced by the caller and also resets the player gauge. Most cases
	/// change both controllers and then wait for the animation, and a case with no targets ends the
	/// coroutine early.
	/// </summary>
	public IEnumerator puzzleSequenceEnemySkill(long enemySkillPuzzle = 0)
	{	
		IDictionary mstEnemySkill = SingletonMonoBehaviour<BattleManager>.instance.getUseSkill();

		if (enemySkillPuzzle == 0) {
			enemySkillPuzzle = (Int64)mstEnemySkill["enemy_skill_puzzle"];
		} else {
			SingletonMonoBehaviour<HpGaugeManager>.instance.resetPlayerGauge();
		}

		viewPuzzleMask(false);
		
		switch((PuzzleSkillMode)enemySkillPuzzle)
		{
			// タイル：効果なし
			case PuzzleSkillMode.NONE:
				break;

			case PuzzleSkillMode.SAME_TYPE_LEVEL_UP:
			{
				Tile.Types[] types	= getEnemySkillTypes(mstEnemySkill);
				int[] levels		= getEnemySkillLevels(mstEnemySkill, 1, 2);
				
				List<TilePointAndType> targets
					= mTileController.checkSameType(types, levels);
				if (targets.Count <= 0) {
					yield break;
				}
				
				mTileController.levelChange(targets, 1);
				mCellController.levelChange(targets, 1);
				
				// エフェクトが始まる前にジェムが変化してしまうので少し待ちます
				yield return new WaitForSeconds(1.0f);

				break;
			}
			
			// タイル：同種タイルレベル-(1?)
			case PuzzleSkillMode.SAME_TYPE_LEVEL_DOWN:
			{
				Tile.Types[] types	= getEnemySkillTypes(mstEnemySkill);
				int[] levels		= getEnemySkillLevels(mstEnemySkill, 2, 3);
				
				List<TilePointAndType> targets
					= mTileController.checkSameType(types, levels);
				if (targets.Count <= 0) {
					yield break;
				}

				mTileController.levelChange(targets, -1);
				mCellController.levelChange(targets, -1);

				// エフェクトが始まる前にジェムが変化してしまうので少し待ちます
				yield return new WaitForSeconds(1.0f);
				break;
			}
				

			// タイル：タイル種別変更(1)
			case PuzzleSkillMode.CHANGE_TYPE:
			{
				Tile.Types[] types	= getEnemySkillTypes(mstEnemySkill);
				int[] levels		= getEnemySkillLevels(mstEnemySkill, 1, 2);
				
				List<TilePointAndType> targets
					= mTileController.checkSameType(types, levels);
				if (targets.Count <= 0) {
					yield break;
				}
				// A two-choice table: entries 2t and 2t+1 are the options for a tile whose type
				// value is t, so targets must have type values 0 to 2. A non-null change_type
				// overwrites all six entries, which turns every target into that type.
				int[] destTypes = { (int)Tile.Types.GREEN,  (int)Tile.Types.BLUE,
					(int)Tile.Types.RED, (int)Tile.Types.BLUE,
					(int)Tile.Types.RED, (int)Tile.Types.GREEN    };

				if (mstEnemySkill["change_type"] != null)
				{
					for (int i = 0; i < 6; ++i) {
						destTypes[i] = (int)(Int64)mstEnemySkill["change_type"];
					}
				}

				foreach (TilePointAndType target in targets)
				{
					// Random.Range(0, 2) returns 0 or 1, which picks one of the two entries for
					// the tile's type.
					int index = UnityEngine.Random.Range(0, 2);
					mTileController.typeChange(target, (Tile.Types)(destTypes[index + (int)(target.mType) * 2]));
					mCellController.typeChange(target, (Tile.Types)(destTypes[index + (int)(target.mType) * 2]));
				}

				// エフェクトが始まる前にジェムが変化してしまうので少し待ちます
				yield return new WaitForSeconds(1.0f);
				break;
			}
				

			// タイル：ランダムに位置を変更
			case PuzzleSkillMode.SWAP_POSITION:
			{
				// swap_min is at least 1 and swap_max at most 21; the upper bound is excluded, so
				// the defaults give 1 to 7 swaps.
				int swapMin = (((Dictionary<string, object>)mstEnemySkill).ContainsKey("swap_min"))
					? (int)System.Math.Max((long)mstEnemySkill["swap_min"], 1) : 1;
				int swapMax = (((Dictionary<string, object>)mstEnemySkill).ContainsKey("swap_max"))
					? (int)System.Math.Min((long)mstEnemySkill["swap_max"], 21) : 8;
				List<TilePointPair> targetPairs
					= mTileController.checkRandomSwap(UnityEngine.Random.Range(swapMin, swapMax));
				mTileController.swap(targetPairs);
				mCellController.swap(targetPairs);
				// タイルが移動するのを待つ
				yield return new WaitForSeconds(0.9f);
				break;
			}
				
			
			// タイル：ランダムにシャッフル
			case PuzzleSkillMode.SHUFFLE:
			{
				List<TilePointPair> targetPairs = mTileController.checkShuffle();
				mTileController.shuffle(targetPairs);
				mCellController.shuffle(targetPairs);
				// タイルが移動するのを待つ
				yield return new WaitForSeconds(0.9f);
				break;
			}
				
			
			// タイル：ソート
			case PuzzleSkillMode.SORT:
			{
				// SORT passes true to checkSwap, while SORT_ORDER below passes false; both apply
				// the pairs to the two controllers and wait 0.9 s.
				List<TilePointPair> checkPoints = mTileController.checkSwap(true);
				mTileController.swap(checkPoints);
				mCellController.swap(checkPoints);
				yield return new WaitForSeconds(0.9f);
				
				break;
			}
				

			// タイル：ソート（左右入れ替え）
			case PuzzleSkillMode.SORT_ORDER:
			{
				List<TilePointPair> checkPoints = mTileController.checkSwap(false);
				mTileController.swap(checkPoints);
				mCellController.swap(checkPoints);
				yield return new WaitForSeconds(0.9f);

				break;
			}
				

			// タイル：ブロック化
			case PuzzleSkillMode.BLOCK:
			{
				// Blocks between min and max-1 random tiles; min is at least 1, max is capped at
				// 42 and defaults to 8, so the defaults give 1 to 7 tiles.
				int min = (((Dictionary<string, object>)mstEnemySkill).ContainsKey("min"))
					? (int)System.Math.Max((long)mstEnemySkill["min"], 1) : 1;
				int max = (((Dictionary<string, object>)mstEnemySkill).ContainsKey("max"))
					? (int)System.Math.Min((long)mstEnemySkill["max"], 42) : 8;
				List<TilePointAndType> targets
					= mTileController.checkRandom(UnityEngine.Random.Range(min, max));
				mTileController.mask(targets);
				mCellController.mask(targets);
				yield return new WaitForSeconds(0.400f);
				break;
			}
				

			// タイル：消去
			case PuzzleSkillMode.ERASE_LINE:
			{
				// Erases min to max-1 lines (defaults 1 to 2, cap 7); vertical equal to 1 picks
				// columns. When a "level" key exists, the lines come from checkLineSorted with
				// that level.
				int min = (((Dictionary<string, object>)mstEnemySkill).ContainsKey("min"))
					? (int)System.Math.Max((long)mstEnemySkill["min"], 1) : 1;
				int max = (((Dictionary<string, object>)mstEnemySkill).ContainsKey("max"))
					? (int)System.Math.Min((long)mstEnemySkill["max"], 7) : 3;
				int vertical = (((Dictionary<string, object>)mstEnemySkill).ContainsKey("vertical"))
					? (int)(Int64)mstEnemySkill["vertical"] : 0;
				int level    = (((Dictionary<string, object>)mstEnemySkill).ContainsKey("level"))
					? (int)(Int64)mstEnemySkill["level"] : 0;
				
				List<TilePointAndType> targets
					= (((Dictionary<string, object>)mstEnemySkill).ContainsKey("level"))
					? mTileController.checkLineSorted(UnityEngine.Random.Range(min, max), vertical == 1, level)
					: mTileController.checkLine(UnityEngine.Random.Range(min, max), vertical == 1);
				
				// The burst animation plays first and the tiles are erased one second later, after
				// which drop and generate refill the holes with skill mode 0.
				mCellController.breaking(targets, vertical == 1, 4);
				// ジェムが爆発するのを待つ
				yield return new WaitForSeconds(1.0f);
				mTileController.erase(targets);
				mCellController.erase(targets);
				yield return StartCoroutine(puzzleSequenceDropAndGenerate(0));
				break;
			}
				

			// タイル：タイル削除
			case PuzzleSkillMode.ERASE_RANDOM:
			{
				int min = (((Dictionary<string, object>)mstEnemySkill).ContainsKey("min"))
					? (int)System.Math.Max((long)mstEnemySkill["min"], 1) : 1;
				int max = (((Dictionary<string, object>)mstEnemySkill).ContainsKey("max"))
					? (int)System.Math.Min((long)mstEnemySkill["max"], 42) : 8;
				List<TilePointAndType> targets
					= mTileController.checkRandom(UnityEngine.Random.Range(min, max));
				// Random tiles (the same count rules as BLOCK) burst, are erased and are refilled,
				// just like the lines in ERASE_LINE.
				mCellController.breaking(targets, true, 4);
				// ジェムが爆発するのを待つ
				yield return new WaitForSeconds(1.0f);
				mTileController.erase(targets);
				mCellController.erase(targets);
				yield return StartCoroutine(puzzleSequenceDropAndGenerate(0));
				break;
			}
				

			// タイル：固定
			case PuzzleSkillMode.FIXED:
			{
				// Line selection is the same as in ERASE_LINE, but the chosen tiles are masked
				// instead of erased.
				int min = (((Dictionary<string, object>)mstEnemySkill).ContainsKey("min"))
					? (int)System.Math.Max((long)mstEnemySkill["min"], 1) : 1;
				int max = (((Dictionary<string, object>)mstEnemySkill).ContainsKey("max"))
					? (int)System.Math.Min((long)mstEnemySkill["max"], 7) : 3;
				int vertical = (((Dictionary<string, object>)mstEnemySkill).ContainsKey("vertical"))
					? (int)(Int64)mstEnemySkill["vertical"] : 0;
				int level    = (((Dictionary<string, object>)mstEnemySkill).ContainsKey("level"))
					? (int)(Int64)mstEnemySkill["level"] : 0;
				
				List<TilePointAndType> targets
					= (((Dictionary<string, object>)mstEnemySkill).ContainsKey("level"))
					? mTileController.checkLineSorted(UnityEngine.Random.Range(min, max), vertical == 1, level)
					: mTileController.checkLine(UnityEngine.Random.Range(min, max), vertical == 1);
				
				mTileController.mask(targets);
				mCellController.mask(targets);
				yield return new WaitForSeconds(0.500f);
				break;
			}

			// SP二ュアンス
			case PuzzleSkillMode.REDUCE_SPIRITS_IN_SLOT:
			{
				Tile.Types[] types	= getEnemySkillTypes(mstEnemySkill);
				// A missing or non-positive "spirit" value makes the skill do nothing.
				int spiritDown = (((Dictionary<string, object>)mstEnemySkill).ContainsKey("spirit"))
					? (int)(Int64)mstEnemySkill["spirit"] : 0;

				// 効果値が0の場合はスルー
				if ( spiritDown <= 0)
				{
					yield break;
				}

				SingletonMonoBehaviour<SkillGaugeManager>.instance.subSkillPoint(types, spiritDown);
				yield return new WaitForSeconds(0.5f);
				break;
			}

			// SP二ュアンス
			case PuzzleSkillMode.REDUCE_SPIRITS_IN_SLOT_BY_SELECTING_TYPE:
			{
				Tile.Types[] subSpiritsTypes	= getEnemySkillTypes(mstEnemySkill);
				int subSpiritsSpirit = (((Dictionary<string, object>)mstEnemySkill).ContainsKey("spirit"))
					? (int)(Int64)mstEnemySkill["spirit"] : 0;

				// 効果値が0の場合はスルー
				if ( subSpiritsSpirit <= 0)
				{
					yield break;
				}

				SingletonMonoBehaviour<SkillGaugeManager>.instance.subSkillPoint(subSpiritsTypes, subSpiritsSpirit);
				// Unlike REDUCE_SPIRITS_IN_SLOT, this variant also plays the skill-slot animation
				// with the argument false.
				AbsorbEffect.callSkillSlotAnimation(false);
				yield return new WaitForSeconds(0.5f);
				break;
			}

			// スキル使用不能
			case PuzzleSkillMode.CAUSE_SLOT_INVALIED:
			{
				
				// ターンが減る前にこのシーケンスに入るので、ターン減少効果のRemoveUntilTurnを1戻します
				SingletonMonoBehaviour<BattleManager>.instance.checkLeaderSkillInvalidTurn();
				// 毒の有効ターン変更を反映させる為
				SingletonMonoBehaviour<BattleManager>.instance.checkApplyAlwaysPassiveSkill();
				SingletonMonoBehaviour<HpGaugeManager>.instance.updatePlayerGauge();
				// Waits for BattleManager's own invalid-skill effect before the enemy turn goes
				// on.
				yield return StartCoroutine(SingletonMonoBehaviour<BattleManager>.instance.setLeaderSkillInvalidEffect());
				break;
			}
				

			// スキル封印
			case PuzzleSkillMode.SEAL_SLOT:
			{
				List<int> skillIndexes = new List<int>();
				
				// スキルを封印するには、対象のスキルの属性またはGR属性を
				// セットしている必要がある。
				Tile.Types[] types = getEnemySkillTypes(mstEnemySkill);
				// Collects slot indexes 0 to 5 whose type matches any listed type; a slot that
				// matches two listed types is added twice.
				for (int i = 0; i < types.Length; ++i) {
					for (int j = 0; j < 6; j ++) {
						if (SingletonMonoBehaviour<SkillGaugeManager>.instance.getSkillSlot(j) != null
							&& SingletonMonoBehaviour<SkillGaugeManager>.instance.getSkillSlot(j).getType() == types[i])
						{
							skillIndexes.Add(j);
						}
					}
				}
				
				// min is at least 1 when given, is otherwise 1 or 0 depending on whether any slot
				// matched, and is then capped at the match count. max is capped at the match count
				// and defaults to 2 when there are at least two matches. For example, 3 matches
				// and no keys seal 1 or 2 slots, because the upper bound is passed as max+1.
				int min	= (((Dictionary<string, object>)mstEnemySkill).ContainsKey("min")) ? System.Math.Max((int)(long)mstEnemySkill["min"], 1) : (skillIndexes.Count > 0) ? 1 : 0;
				if (min > skillIndexes.Count)
				{
					min = skillIndexes.Count;
				}

				int max	= (((Dictionary<string, object>)mstEnemySkill).ContainsKey("max"))
					? (int)System.Math.Min((int)(long)mstEnemySkill["max"], skillIndexes.Count) : (skillIndexes.Count > 1) ? 2 : skillIndexes.Count;
				int num = UnityEngine.Random.Range(min, max+1);	// 対象のスキル数
				
				int turnMin = (((Dictionary<string, object>)mstEnemySkill).ContainsKey("turn_min"))
					? (int)System.Math.Max((int)(long)mstEnemySkill["turn_min"], 1) : 1;
				int turnMax	= (((Dictionary<string, object>)mstEnemySkill).ContainsKey("turn_max"))
					? (int)(long)mstEnemySkill["turn_max"] : 2;
				
				List<int> indexes     = new List<int>();
				List<int> turns	  = new List<int>();

				// Each pick removes its index from the pool, and each slot gets its own seal
				// length drawn from turnMin to turnMax inclusive.
				for (int i = 0; i < num; ++i)
				{
					int randIndex = UnityEngine.Random.Range(0, skillIndexes.Count);
					indexes.Add(skillIndexes[randIndex]);
					skillIndexes.RemoveAt(randIndex);
					turns.Add(UnityEngine.Random.Range(turnMin, turnMax + 1));
				}
				for (int i = 0; i < indexes.Count; ++i) {	// 選ばれたスキルに、ターン数だけ使用不可属性を付与
					if (SingletonMonoBehaviour<SkillGaugeManager>.instance.getSkillSlot(indexes[i]) != null) {
						SingletonMonoBehaviour<SkillGaugeManager>.instance.setCanUse(indexes[i], false, turns[i]);
					}
				}
				break;
			}
			
			// スキル封印ここまで

			// 毒
			case PuzzleSkillMode.RESIST_SPIRITS_GAIN:
			{
				// Only a scale below 1 applies the debuff; a missing key defaults to 1.0 and skips
				// it. The duration is drawn from turn_min (at least 1) to turn_max inclusive, with
				// defaults of 1 to 2.
				float spiScale = (((Dictionary<string, object>)mstEnemySkill).ContainsKey("spirit_scale")) ? (float)(double)mstEnemySkill["spirit_scale"] : 1.0f;
				// ATTACK_SPOT_TO_STRONG_MARKに引っかかるとここに来るはずの値が来ないので、擬似値
				if (spiScale >= 1.0f)
				{
					yield break;
				}

				var debuffSpirit = SingletonMonoBehaviour<BattleManager>.instance.getIconObjectDebuffSpirit();
				
				int turnMin  = (((Dictionary<string, object>)mstEnemySkill).ContainsKey("turn_min")) ? (int)System.Math.Max((int)(long)mstEnemySkill["turn_min"], 1) : 1;
				int turnMax  = (((Dictionary<string, object>)mstEnemySkill).ContainsKey("turn_max")) ? (int)(long)mstEnemySkill["turn_max"] : 2;
				int turn = UnityEngine.Random.Range(turnMin, turnMax + 1);

				// The effect registers a turn timer, sets the scale in BattleManager and puts the
				// turn count on the icon; the next three cases follow the same pattern.
				SingletonMonoBehaviour<TurnEffectManager>.instance.Create(turn, TurnEffect.Types.SPI_CHARGE_DOWN);
				SingletonMonoBehaviour<BattleManager>.instance.SetDebuffSpiritScale(spiScale);
				
				SingletonMonoBehaviour<BattleManager>.instance.SetTurnIcon(debuffSpirit, turn);
				break;
			}
			
			// 拘束
			case PuzzleSkillMode.RESIST_LEADER_SKILL:
			{
				// The attack debuff follows the RESIST_SPIRITS_GAIN rules, with attack_scale and
				// the ATK_DOWN turn effect.
				float atkScale = (((Dictionary<string, object>)mstEnemySkill).ContainsKey("attack_scale")) ? (float)(double)mstEnemySkill["attack_scale"] : 1.0f;
				// ATTACK_SPOT_TO_STRONG_MARKに引っかかるとここに来るはずの値が来ないので、擬似値
				if (atkScale >= 1.0f)
				{
					yield break;
				}

				var debuffAttack = SingletonMonoBehaviour<BattleManager>.instance.getIconObjectDebuffAttack();

				int turnMin  = (((Dictionary<string, object>)mstEnemySkill).ContainsKey("turn_min")) ? (int)System.Math.Max((int)(long)mstEnemySkill["turn_min"], 1) : 1;
				int turnMax  = (((Dictionary<string, object>)mstEnemySkill).ContainsKey("turn_max")) ? (int)(long)mstEnemySkill["turn_max"] : 2;
				int turn = UnityEngine.Random.Range(turnMin, turnMax + 1);

				SingletonMonoBehaviour<TurnEffectManager>.instance.Create(turn, TurnEffect.Types.ATK_DOWN);
				SingletonMonoBehaviour<BattleManager>.instance.SetDebuffAttackScale(atkScale);

				SingletonMonoBehaviour<BattleManager>.instance.SetTurnIcon(debuffAttack, turn);
				break;
			}
			
			// 呪い
			case PuzzleSkillMode.RESIST_SKILL:
			{
				// The defence debuff follows the same rules, with defence_scale and the DEF_DOWN
				// turn effect.
				float defScale = (((Dictionary<string, object>)mstEnemySkill).ContainsKey("defence_scale")) ? (float)(double)mstEnemySkill["defence_scale"] : 1.0f;
				// ATTACK_SPOT_TO_STRONG_MARKに引っかかるとここに来るはずの値が来ないので、擬似値
				if (defScale >= 1.0f)
				{
					yield break;
				}

				var debuffDefence = SingletonMonoBehaviour<BattleManager>.instance.getIconObjectDebuffDefence();

				int turnMin  = (((Dictionary<string, object>)mstEnemySkill).ContainsKey("turn_min")) ? (int)System.Math.Max((int)(long)mstEnemySkill["turn_min"], 1) : 1;
				int turnMax  = (((Dictionary<string, object>)mstEnemySkill).ContainsKey("turn_max")) ? (int)(long)mstEnemySkill["turn_max"] : 2;
				int turn = UnityEngine.Random.Range(turnMin, turnMax + 1);

				SingletonMonoBehaviour<TurnEffectManager>.instance.Create(turn, TurnEffect.Types.DEF_DOWN);
				SingletonMonoBehaviour<BattleManager>.instance.SetDebuffDefenceScale(defScale);

				SingletonMonoBehaviour<BattleManager>.instance.SetTurnIcon(debuffDefence, turn);
				break;
			}

			// 麻痺
			case PuzzleSkillMode.COMBO_TIMER:
			{
				// The combo-time scale must lie strictly between 0 and 1; it is stored in
				// mComboTimerScale, so it shortens the timer from the next setStartComboTimer on.
				float cTimeScale = (((Dictionary<string, object>)mstEnemySkill).ContainsKey("combo_time_scale")) ? (float)(double)mstEnemySkill["combo_time_scale"] : 1.0f;
				// ATTACK_SPOT_TO_STRONG_MARKに引っかかるとここに来るはずの値が来ないので、擬似値
				if (cTimeScale <= 0 || cTimeScale >= 1.0f)
				{
					yield break;
				}
				
				var debuffComboTime = SingletonMonoBehaviour<BattleManager>.instance.getIconObjectDebuffComboTime();

				int turnMin  = (((Dictionary<string, object>)mstEnemySkill).ContainsKey("turn_min")) ? (int)System.Math.Max((int)(long)mstEnemySkill["turn_min"], 1) : 1;
				int turnMax  = (((Dictionary<string, object>)mstEnemySkill).ContainsKey("turn_max")) ? (int)(long)mstEnemySkill["turn_max"] : 2;
				int turn = UnityEngine.Random.Range(turnMin, turnMax + 1);

				SingletonMonoBehaviour<TurnEffectManager>.instance.Create(turn, TurnEffect.Types.COMBO_TIME_DOWN);
				SingletonMonoBehaviour<BattleManager>.instance.SetTurnIcon(debuffComboTime, turn);
				SingletonMonoBehaviour<PuzzleSceneManager>.instance.setComboTimerScale(cTimeScale);
				break;
			}
			
			// 苦痛
			case PuzzleSkillMode.MAX_HP_DOWN:
			{
				// The maximum-HP scale must also lie strictly between 0 and 1 before maxHpDebuff
				// applies it.
				float maxHpScale = (((Dictionary<string, object>)mstEnemySkill).ContainsKey("max_hp_scale")) ? (float)(double)mstEnemySkill["max_hp_scale"] : 1.0f;
				// ATTACK_SPOT_TO_STRONG_MARKに引っかかるとここに来るはずの値が来ないので、擬似値
				if (maxHpScale <= 0 || maxHpScale >= 1.0f)
				{
					yield break;
				}

				var debuffHp = SingletonMonoBehaviour<BattleManager>.instance.getIconObjectDebuffHp();
				
				int turnMin  = (((Dictionary<string, object>)mstEnemySkill).ContainsKey("turn_min")) ? (int)System.Math.Max((int)(long)mstEnemySkill["turn_min"], 1) : 1;
				int turnMax  = (((Dictionary<string, object>)mstEnemySkill).ContainsKey("turn_max")) ? (int)(long)mstEnemySkill["turn_max"] : 2;
				int turn = UnityEngine.Random.Range(turnMin, turnMax + 1);

				SingletonMonoBehaviour<TurnEffectManager>.instance.Create(turn, TurnEffect.Types.MAX_HP_DOWN);

				SingletonMonoBehaviour<BattleManager>.instance.SetTurnIcon(debuffHp, turn);
				SingletonMonoBehaviour<BattleManager>.instance.maxHpDebuff(maxHpScale);
				break;
			}

			// 無効化
			case PuzzleSkillMode.INVALID:
			{
				break;
			}
		}
	}

	/// <summary>
	/// スキル演出で吸収させたであろうスピリッツのゲージ量を算出する。
	/// </summary>
	/// <returns>スキル演出で吸収させたであろうスピリッツのゲージ量。</returns>
	/// <param name="types">スキルが吸収する対象となる属性類。</param>
	/// <param name="levels">スキルが吸収する対象となるレベル類。</param>
	public int spiritAbsorb(Tile.Types[] types, int[] levels)
	{
		// The result is the number of matching tiles, not their levels or any weighting.
		List<TilePointAndType> targets
			= mTileController.checkSameType(types, levels);
		return targets.Count;
	}
	
	/// <summary>
	/// Replays the queued attacks as a battle and closes the turn. Gem attacks play first and then
	/// queued combo skills, with hitCount running across both. Next comes a kill check, an optional
	/// enemy turn, a shuffle and a loss check, and finally every combo field is reset and the
	/// tutorial moves on by one press.
	/// </summary>
	private IEnumerator puzzleSequenceDrama(bool isPressSkill)
	{
		int hitCount = 0;
		var SkillIndex = -1;
		
		// Guards against reentry, because Update and puzzleMain can both call this.
		if (mNowPlayDrama) {
			yield break;
		}
		
		// A pending combo item is consumed here and lets the drama run even with an empty attack
		// queue.
		if (mUsingComboItem) {
			mUsingComboItem = false;

		} else if (mAttackStack.Count <= 0) {
			yield break;
		}

		hideScenario();
		
		mNowPlayDrama = true;
		
		mCellController.hint(null);
		mHintTimer = HINT_TIME;
		
		mComboGaugeRainbowCount = (long)Enum.ComboGaugeMode.ON;
		
		mComboLine.SetActive(false);
		mComboCountRoot.SetActive(false);
		mComboCount0.SetActive(false);
		mComboCount5.SetActive(false);
		mComboCount10.SetActive(false);
		mComboCount20.SetActive(false);
		mComboGauge1.SetActive(false);
		mComboGauge2.SetActive(false);
		mComboGauge3.SetActive(false);
		mComboGauge4.SetActive(false);

		mComboGaugeMaskIcon2.SetActive(true);
		mComboGaugeMaskIcon3.SetActive(true);
		mComboGaugeMaskIcon4.SetActive(true);
		mComboGaugeMaskIcon5.SetActive(true);
		
		viewPuzzleMask(true);
		
		comboAreaClear();
		LoadPlayer PlayerMotion = (LoadPlayer)mPlayerObject.GetComponent (typeof(LoadPlayer));
		LoadEnemy EnemyMotion = (LoadEnemy)mEnemyObject.GetComponent (typeof(LoadEnemy));
		
		// Bigger combos speed up the animations: 30 or more gives 1.5, 60 or more 2.0, 100 or more
		// 2.5 and 200 or more 3.0. For example, 75 presses play at 2.0.
		float speedScale = 1.0f;
		if (200 <= mComboCount) {
			speedScale = 3.0f;
		} else if (100 <= mComboCount) {
			speedScale = 2.5f;
		} else if (60 <= mComboCount) {
			speedScale = 2.0f;
		} else if (30 <= mComboCount) {
			speedScale = 1.5f;
		}
		
		setPlayerAuraView(false);
		setEnemyAuraView(false);
		setComboButton(false);
		
		PlayerMotion.setSpeed(speedScale);
		EnemyMotion.setSpeed(speedScale);
		
		//コンボ100、200ファイヤーエフェクト
		yield return StartCoroutine(comboFireCellEffect());

		foreach (AttackStack attackStack in mAttackStack) {
			// ジェムの攻撃
			++hitCount;
			// Entries with skill index -1 are gem attacks, whose damage depends on tile type,
			// level, skill points, hit number and the speed scale.
			if (attackStack.mSkillIndex <= -1) {
				SingletonMonoBehaviour<BattleManager>.instance.clear();
				SingletonMonoBehaviour<BattleManager>.instance.calcNormalAttackDamage((int)attackStack.mPoint.mType,
				                                                                      attackStack.mPoint.mLevel,
				                                                                      attackStack.mSpiritsQuantitiy,
				                                                                      hitCount,
				                                                                      speedScale);
				SingletonMonoBehaviour<BattleManager>.instance.applyEnemyDamage();
				yield return StartCoroutine(PlayerAttackEvent(attackStack.mPoint, hitCount, speedScale));
				
			} else {
				// Skill attacks play at normal speed, so the speed scales are reset before the
				// first skill.
				viewSkillMask(true);
				
				PlayerMotion.resetSpeed();
				EnemyMotion.resetSpeed();
				SingletonMonoBehaviour<BattleManager>.instance.resetSpeed();
				
				setPlayerAuraView(true);
				
				SkillIndex = attackStack.mSkillIndex;
				
				SingletonMonoBehaviour<BattleManager>.instance.clear();
				SingletonMonoBehaviour<BattleManager>.instance.calcSkillAttackDamage(attackStack.mSkillIndex, hitCount);
				// コンボスキルではapplyPlayerDamageを行わないため、
				// atkScaleを各攻撃に適用しない
				SingletonMonoBehaviour<BattleManager>.instance.applyEnemyDamage();

				// スキル演出による属性変化
				yield return StartCoroutine(puzzleSequenceAttributeChange(true));
				// スキル演出効果
				yield return StartCoroutine(puzzleSequenceAdditionalEffect(attackStack.mSkillIndex));
				yield return StartCoroutine(PlayerSkillAttackEvent(attackStack.mSkillIndex, hitCount));
				
				// カウンターまたは属性変化がなければ実行
				if (SingletonMonoBehaviour<BattleManager>.instance.isEnemyChangeAttribute()) {
					yield return StartCoroutine(puzzleSequenceAttributeChangeSkill(false));
				} 
				// Comboスキルの場合、コンボエンドまで待つ
				if (mComboSkillStack.Count == 0) {
					yield return StartCoroutine(CheckEnemyCounterAttackEvent(attackStack.mSkillIndex));
				}
			}
			// Checks the drop thresholds after each hit, because the enemy HP falls in steps.
			DropItemAnimation();
		}
		
		PlayerMotion.resetSpeed();
		EnemyMotion.resetSpeed();
		SingletonMonoBehaviour<BattleManager>.instance.resetSpeed();
		
		viewSkillMask(true);
		
		//コンボスキル
		foreach (AttackStack attackStack in mComboSkillStack) {
			++hitCount;
			
			setPlayerAuraView(true);
			
			SkillIndex = attackStack.mSkillIndex;
			
			SingletonMonoBehaviour<BattleManager>.instance.clear();

			SingletonMonoBehaviour<BattleManager>.instance.calcSkillAttackDamage(attackStack.mSkillIndex, hitCount);

			// コンボスキルではapplyPlayerDamageを行わないため、
			// atkScaleを各攻撃に適用しない
			SingletonMonoBehaviour<BattleManager>.instance.applyEnemyDamage();

			// スキル演出による属性変化
			yield return StartCoroutine(puzzleSequenceAttributeChange(true));
			// スキル演出効果
			yield return StartCoroutine(puzzleSequenceAdditionalEffect(attackStack.mSkillIndex));

			yield return StartCoroutine(PlayerSkillAttackEvent(attackStack.mSkillIndex, hitCount));


			// カウンターまたは属性変化がなければ実行
			if (SingletonMonoBehaviour<BattleManager>.instance.isEnemyChangeAttribute()) {
				yield return StartCoroutine(puzzleSequenceAttributeChangeSkill(false));
			}
			DropItemAnimation();
		}
		
		hideHitCount(hitCount);
		
		// The result is "SkillKo" when any skill attack ran during this drama, since SkillIndex
		// keeps the last skill index, and "Ko" otherwise.
		if (SingletonMonoBehaviour<BattleManager>.instance.getEnemyHp() <= 0) {//敵の討伐
			setPlayerAuraView(false);
			setEnemyAuraView(false);
			setComboButton(false);
			
			mEnd = true;
			yield return StartCoroutine(PlayerConclusion(SkillIndex == -1 ? "Ko" : "SkillKo"));
			
		} else {
		
			// 敵のカウンターが発動していないかを確認する
			if (mComboSkillStack.Count > 0 && mIsTargetSkillUse) {
				// The deferred counter check runs only if some skill was latched as targeted; slot
				// 0 is passed because the latch makes the slot scan unnecessary.
				yield return StartCoroutine(CheckEnemyCounterAttackEvent(0));
			}
			// スキルを使用していたら敵のターンに進まない
			if (!isPressSkill || mComboCount > 0) {
				if (!nextTurn()) {	// 敵のターンに進むかどうか
					mTileController.mask((List<TilePointAndType>)null);
					mCellController.mask(null);
					
					setEnemyAuraView(true);
					
					// The enemy's damage is computed and applied to the player before its
					// animation plays.
					SingletonMonoBehaviour<BattleManager>.instance.clear();

					SingletonMonoBehaviour<BattleManager>.instance.calcEnemyAttackDamage(false);
					// コンボスキルではapplyPlayerDamageを行わないため、
					// atkScaleを各攻撃に適用しない
					SingletonMonoBehaviour<BattleManager>.instance.applyPlayerDamage(true);
					
					AudioToolkitRequest.PlaySE("CALLERO_SE_0104");
					mEnemyTurn.GetComponent<Animator>().SetTrigger("EnemyTurn");
					yield return new WaitForSeconds(0.16667f);

					yield return StartCoroutine(puzzleSequenceAttributeChange(false));
					yield return new WaitForSeconds(0.3333f);
					
					IDictionary mstEnemySkill = SingletonMonoBehaviour<BattleManager>.instance.getUseSkill();
					// The skill-name banner appears only for skills with a board effect and a
					// name.
					if (((long)mstEnemySkill["enemy_skill_puzzle"] != 0 && (string)mstEnemySkill["enemy_skill_puzzle_name"] != null)) {
						mEnemySkillNameLabel.text = (string)mstEnemySkill["enemy_skill_puzzle_name"];
						mEnemySkillName.SetActive(true);
					}
					
					// 敵の攻撃スキル
					yield return StartCoroutine(EnemyAttackEvent());
					// 敵の盤面操作スキル
					yield return StartCoroutine(puzzleSequenceEnemySkill());
					
					mEnemySkillNameLabel.text = "";
					mEnemySkillName.SetActive(false);
					
					resetTurn();
				}
			}
			// Runs after the enemy's board skill too, so a board left without moves is shuffled
			// before the player's turn.
			yield return StartCoroutine(puzzleSequenceShuffle());
			if (SingletonMonoBehaviour<BattleManager>.instance.getPlayerHp() <= 0) {
				setPlayerAuraView(false);
				setEnemyAuraView(false);
				setComboButton(false);
				
				mEnd = true;
				yield return StartCoroutine(EnemyConclusion());
				
			} else {
				setPlayerAuraView(true);
				setEnemyAuraView(true);
				setComboButton(true);
			}
		}
		
		// Resumes the music saved by puzzleSequenceComboStart at its saved position when a combo
		// took place.
		if (1 <= mComboCount && mBgmInfo.ID != null) {
			AudioToolkitRequest.StopBGM(0.5f);
			AudioToolkitRequest.PlayBGM(mBgmInfo.ID, true, mBgmInfo.Time);
		}
		
		comboAreaSet(null, mTileController.checkMaxLevel());
		viewSkillMask(false);
		
		viewPuzzleMask(false);
		
		// Resets the combo state so that the next press starts a new combo with empty queues.
		mComboCount			= 0;
		mComboTimer			= 0;
		mMaxComboTimer		= 0;
		mComboAlert			= false;
		mAttackStack.Clear();
		mComboSkillStack.Clear();
		mIsTargetSkillUse	= false;
		
		mFireCell100.SetActive(false);
		mFireCell200.SetActive(false);
		
		mNowPlayDrama = false;
		
		// The drama counts as a press for the tutorial, so the next scenario step is loaded.
		mPressCount++;
		setScenario();
	}
	
	/// <summary>
	/// Repeats until the board no longer needs a shuffle, and each round first waits for every cell
	/// to settle.
	/// </summary>
	private IEnumerator puzzleSequenceShuffle()
	{
		while (mTileController.isNecessaryShuffle())
		{
			while (!mCellController.checkAllStay()) { yield return 0; }
			mShuffle.GetComponent<Animator>().SetTrigger("ShufflActiv");
			
			List<TilePointPair> shufflePoints = mTileController.checkShuffle();
			
			mTileController.shuffle(shufflePoints);
			mCellController.shuffle(shufflePoints);
			yield return new WaitForSeconds(0.9f);
		}
		yield break;
	}
	
	/// <summary>
	/// Handles one cell press. A combo can start only from a maximum-level tile; while it runs,
	/// presses inside ComboArea that are still connected keep it going, and any other press ends it
	/// by starting the drama.
	/// </summary>
	private IEnumerator puzzleMain(TilePointAndType pressPoint)
	{
		if (!isIdle()) {
			yield break;
		}

		// A press is refused once the enemy countdown has reached 0.
		if (mTurnCount <= 0) {
			yield break;
		}

		hideScenario();
		
		mNowPuzzleMain = true;

		mCellController.hint(null);
		mHintTimer = HINT_TIME;
		
		List<TilePointAndType> connectionPoints = mTileController.checkConnection(pressPoint.mX, pressPoint.mY);

		// The count passed here is one less than the connected tile count.
		SingletonMonoBehaviour<TargetManager>.instance.CompSpiritsNumMax(pressPoint.mType, pressPoint.mLevel, connectionPoints.Count -1);

		List<TilePointAndType> comboPoints = connectionPoints;
		
		// An SP press acts on the pressed tile alone, and a key press keeps its whole connection.
		if (Tile.isSp(pressPoint.mType)) {
			connectionPoints.Clear();
			connectionPoints.Add(pressPoint);
		}
		else if (Tile.isKey(pressPoint.mType)) {
			
		}
		else {
			// Pressing a maximum-level tile with at least one neighbour widens comboPoints to the
			// whole board, and the rainbow count becomes the larger of its current value and this
			// connection size.
			if (1 < connectionPoints.Count && Tile.getMaxLevel(pressPoint.mType) <= pressPoint.mLevel) {
				// 同種類虹色コンボの場合、コンボポイントを全タイルにする
				comboPoints = mTileController.checkAll();
				mComboGaugeRainbowCount = (mComboGaugeRainbowCount < connectionPoints.Count)
					? connectionPoints.Count : mComboGaugeRainbowCount;
			}
		}
		
		//コンボが始まるときか、虹色ジェムではない最大レベル以下をタッチしたとき
		bool entryComboMode									= mComboCount <= 0 && !Tile.isSp(pressPoint.mType)
			&& !Tile.isKey(pressPoint.mType) && !(Tile.getMaxLevel(pressPoint.mType) > pressPoint.mLevel);
		//コンボ中にレベルロードかコンボ範囲外に出るか?コンボできなかった時
		bool exitComboMode									= 0 < mComboCount && (!ComboArea.contain(pressPoint.mX, pressPoint.mY) || !mTileController.isConnected(pressPoint.mX, pressPoint.mY));
		//コンボが続く場合
		bool continueComboMode								= (0 < mComboCount || mUsingComboItem) && !exitComboMode;
		//いずれかのコンボモード
		bool comboMode										= entryComboMode | exitComboMode | continueComboMode;

		// A lone normal tile plays only the press effect and a short wait; unless it ends a combo,
		// nothing else happens.
		if (connectionPoints.Count <= 1
		    && !Tile.isSp(pressPoint.mType)
		    && !Tile.isKey(pressPoint.mType)) {

			AudioToolkitRequest.PlaySE("CALLERO_SE_0012");
			mCellController.press(pressPoint);
			
			yield return new WaitForSeconds(0.16667f);
		}

		// A press that ends a combo erases nothing; it only starts the drama for the attacks
		// already queued.
		if(exitComboMode) {
			yield return StartCoroutine(puzzleSequenceDrama(false));

		} 
		else if (1 < connectionPoints.Count || Tile.isSp(pressPoint.mType))
		{	//2つ以上繋がっているか大地のジェムを触った時
			
			if (entryComboMode) {
				mTileController.mask((List<TilePointAndType>)null);
				mCellController.mask(null);
			}
			
			// 攻撃するときマスクする
			viewSkillMask(true);
			
			//レベルが虹色では無く、なおかつMAXレベルまで当たり判定をとるために最大レベルはみ出しをremove
			if(!Tile.isSp(pressPoint.mType) &&
			   !Tile.isKey(pressPoint.mType) &&
			   1 < connectionPoints.Count &&
			   pressPoint.mLevel < Tile.getMaxLevel(pressPoint.mType)) {
				// Below the maximum level, the pressed point is taken out of the list handed to
				// skill points and erasing.
				connectionPoints.Remove(pressPoint); 
			}
			
			// Connecting 15 or more tiles reports achievement 1 as complete.
			if (15 <= connectionPoints.Count) {
				SingletonMonoBehaviour<GooglePlayGameServiceManagerCommon>.instance.GooglePlayGamesSetAchievement(1, 100.0f);
			}

			// In a combo the skill points are weighted by the new combo count, and the attack is
			// only queued; the drama waits until the combo ends.
			if(entryComboMode || continueComboMode)
			{	//画面中ゲームスタート時か虹色ジェムオブジェクトふれた時

				AudioToolkitRequest.PlaySE("CALLERO_SE_0023");

				mComboCount++;
				SingletonMonoBehaviour<GooglePlayGameServiceManagerCommon>.instance.CheckGoogleAcheivementCombo(mComboCount);
				setStartComboTimer();
				comboAreaClear();
				
				// The returned total serves both as the ATK popup value and as the attack's spirit
				// amount.
				int totalPoint = SingletonMonoBehaviour<SkillGaugeManager>.instance.addSkillPoint(connectionPoints, mComboCount);
				
				
				yield return StartCoroutine(puzzleSequenceEraseAndAbsorb(pressPoint, connectionPoints, totalPoint, true));
				yield return StartCoroutine(puzzleSequenceComboStart(false));
				yield return StartCoroutine(puzzleSequenceDropAndGenerate(0));
				yield return StartCoroutine(puzzleSequenceShuffle());
				
				addAttackStack(pressPoint, -1, totalPoint);

				// チュートリアル表示切り替え
				mPressCount++;
				setScenario();
				
			} else {
				// Outside a combo the multiplier is 1, and the drama runs as soon as the board has
				// refilled.
				int totalPoint = SingletonMonoBehaviour<SkillGaugeManager>.instance.addSkillPoint(connectionPoints, 1);
				yield return StartCoroutine(puzzleSequenceEraseAndAbsorb(pressPoint, connectionPoints, totalPoint, false));
				yield return StartCoroutine(puzzleSequenceDropAndGenerate(0));
				yield return StartCoroutine(puzzleSequenceShuffle());
				
				addAttackStack(pressPoint, -1, totalPoint);

				yield return StartCoroutine(puzzleSequenceDrama(false));
			}
			
			viewSkillMask(false);
		}

		// The busy flag is cleared and the combo button re-enabled on every path that got past the
		// guards.
		mNowPuzzleMain = false;
		
		setComboButton(true);
	}

	/// <summary>
	/// Starts a combo from the combo item without a tile press. The flag is set before the guards,
	/// so it stays set even if they end the coroutine.
	/// </summary>
	private IEnumerator puzzleMain()
	{
		mUsingComboItem = true;

		if (!isIdle()) {
			yield break;
		}
		
		if (mTurnCount <= 0) {
			yield break;
		}
		
		hideScenario();
		
		mNowPuzzleMain = true;
		
		mCellController.hint(null);
		mHintTimer = HINT_TIME;
		
		// One of these two is true for every count, so the block runs whenever the guards pass.
		bool entryComboMode									= mComboCount <= 0;
		bool continueComboMode								= 0 < mComboCount;
		bool comboMode										= entryComboMode | continueComboMode;
		
		if (entryComboMode || continueComboMode) {
			// ドラマ用にマスク
			mTileController.mask((List<TilePointAndType>)null);
			mCellController.mask(null);
			
			AudioToolkitRequest.PlaySE("CALLERO_SE_0023");
			
			setStartComboTimer();
			comboAreaClear();
			// The whole board becomes the combo area, so any connected press continues the combo.
			List<TilePointAndType> comboPoints = mTileController.checkAll();
			comboAreaSet(null, comboPoints);
			
			// No attack is queued and mComboCount does not change; the pending mUsingComboItem
			// flag alone lets the later drama run.
			yield return StartCoroutine(puzzleSequenceEraseAndAbsorbForComboItem());
			yield return StartCoroutine(puzzleSequenceComboStart(true));
			yield return StartCoroutine(puzzleSequenceShuffle());

			// チュートリアル表示切り替え
			mPressCount++;
		}

		mNowPuzzleMain = false;
		
		setComboButton(true);
	}

	/// <summary>
	/// Counts the use before starting, and disables the button until puzzleMain turns it back on.
	/// </summary>
	public void comboItemButton()
	{
		if (mEnd) {
			return;
		}

		if (!isIdle()) {
			return;
		}

		mComboItemUsedCount++;

		setComboButton(false);

		StartCoroutine(puzzleMain());
	}

	/// <summary>
	/// Five per-slot flags; missionEnd keeps a slot's flag only when the server also reports it ON,
	/// then sends them.
	/// </summary>
	public	List<long>										mTwinkleFlag;
	/// <summary>
	/// Five per-slot drop flags, each set to 1 in onInitialize and sent with the mission end.
	/// </summary>
	public	List<long>										mDropItemFlag;
	/// <summary>
	/// Count of drop icons shown so far; each new drop uses the child "GetItem0" followed by this
	/// count, starting at 1.
	/// </summary>
	private int												mGetItemDisplay;

	private GameObject										mComboButton;
	private GameObject										mComboButtonNumBG;
	private GameObject										mComboButtonCollider;
	private GameObject										mComboButtonDisplay;
	private GameObject										mComboButtonOnce;
	private GameObject										mComboBUttonUSED;
	private UILabel											mComboButtonLabel;
	
	/// <summary>
	/// The inventory record for item id 2100, which may be null; setComboButton treats null as no
	/// items left.
	/// </summary>
	private Dictionary<string, object>						mComboItem;

	private	IList											mUseItemInfos;
	
	/// <summary>
	/// True from a combo-item press until puzzleSequenceDrama consumes it; it keeps
	/// continueComboMode true and picks the count display in puzzleSequenceComboStart.
	/// </summary>
	private bool											mUsingComboItem;
	private int												mComboItemUsedCount;

	private UISliderColors									mComboGaugeSlider1;
	private UISliderColors									mComboGaugeSlider2;
	private UISliderColors									mComboGaugeSlider3;
	private UISliderColors									mComboGaugeSlider4;
	/// <summary>
	/// The gauges' original colours, captured in onInitialize so that setStartComboTimer can
	/// restore them after a debuff.
	/// </summary>
	private Color[]											mComboGauge1Color;
	private Color[]											mComboGauge2Color;
	private Color[]											mComboGauge3Color;
	private Color[]											mComboGauge4Color;
	/// <summary>
	/// Fixed colours used for the four bars while mComboTimerScale is not 1.
	/// </summary>
	private Color[]											mComboDebuffGauge1Color	= new Color[] { new Color32(0, 225, 225, 255) };
	private Color[]											mComboDebuffGauge2Color	= new Color[] { new Color32(0, 200, 225, 255) };
	private Color[]											mComboDebuffGauge3Color	= new Color[] { new Color32(0, 150, 225, 255) };
	private Color[]											mComboDebuffGauge4Color	= new Color[] { new Color32(0, 100, 225, 255) };
	
	/// <summary>
	/// Updates the combo-item button. Tutorial rounds 1 to 3 hide it completely, and an ended
	/// battle hides it. Otherwise the button shows with the requested state, and then inventory can
	/// force it off. For example, outside the arena, 3 items with 1 used show "2".
	/// </summary>
	public void setComboButton(bool active)
	{
		
		if (mNowRound.ContainsKey ("mission_is_tutorial") && (long)mNowRound ["mission_is_tutorial"] == (long)MissionIsTutorial.ON) 
		{
			if((long)mNowRound ["mission_round_number"] == 1 || (long)mNowRound ["mission_round_number"] == 2 || (long)mNowRound ["mission_round_number"] == 3)
			{
				mComboButton.SetActive (false);
				((Collider)mComboButtonCollider.GetComponent<BoxCollider> ()).enabled = false;
				mComboButtonCollider.SetActive (false);
				return;
			}
		}
		
		if (mEnd) {
			mComboButton.SetActive(false);
			setComboButtonGroup(false);
			return;
		}
		
		mComboButton.SetActive(true);
		setComboButtonGroup(active);
		
		// With no record or none left, the label reads "0" and the button is disabled; in the
		// arena, the USED badge replaces the number once an item has been used.
		if (mComboItem == null || (long)mComboItem["item_amount"] <= mComboItemUsedCount) {
			mComboButtonLabel.text = "0";
			setComboButtonGroup(false);

			if (mNowStage.ContainsKey("mission_is_arena") && (long)mNowStage["mission_is_arena"] == (long)MissionIsArena.ON
			    && 0 < mComboItemUsedCount) {
				mComboButtonNumBG.SetActive(false);
				mComboButtonLabel.gameObject.SetActive(false);
				mComboButtonOnce.SetActive(false);
				mComboBUttonUSED.SetActive(true);
			}

		} else {
			mComboButtonLabel.text = ((long)mComboItem["item_amount"] - mComboItemUsedCount).ToString();

			// In the arena the item can be used once: the button is enabled only while the used
			// count is 0, and Once or USED is shown instead of the count.
			if (mNowStage.ContainsKey("mission_is_arena") && (long)mNowStage["mission_is_arena"] == (long)MissionIsArena.ON)
			{
				setComboButtonGroup(mComboItemUsedCount == 0 ? true : false);

				mComboButtonNumBG.SetActive(false);
				mComboButtonLabel.gameObject.SetActive(false);
				mComboButtonOnce.SetActive(mComboItemUsedCount == 0 ? true : false);
				mComboBUttonUSED.SetActive(mComboItemUsedCount == 0 ? false : true);
			}
		}
	}
	
	/// <summary>
	/// Keeps the collider's enabled state and its object in step, and shows the "Dis" overlay
	/// whenever the button is inactive.
	/// </summary>
	private void setComboButtonGroup(bool active)
	{
		((Collider)mComboButtonCollider.GetComponent<BoxCollider>()).enabled = active ? true : false;
		mComboButtonCollider.SetActive(active ? true : false);
		mComboButtonDisplay.SetActive(active ? false : true);
	}
	
	private void setStartComboTimer()
	{
		mComboLine.SetActive(true);
		mComboLine.GetComponent<Animator>().SetTrigger("Start");
		// The span is BattleManager's value for the rainbow count times the debuff scale; for
		// example, a 5 s span at scale 0.5 gives 2.5 s.
		mMaxComboTimer		= SingletonMonoBehaviour<BattleManager>.instance.calcComboSpan(mComboGaugeRainbowCount) * mComboTimerScale;
		mComboTimer			= mMaxComboTimer;
		mComboAlert			= false;
		
		if (mComboTimerScale != 1.0f) {
			mComboGaugeSlider1.colors = mComboDebuffGauge1Color;
			mComboGaugeSlider2.colors = mComboDebuffGauge2Color;
			mComboGaugeSlider3.colors = mComboDebuffGauge3Color;
			mComboGaugeSlider4.colors = mComboDebuffGauge4Color;
	
		} else {
			mComboGaugeSlider1.colors = mComboGauge1Color;
			mComboGaugeSlider2.colors = mComboGauge2Color;
			mComboGaugeSlider3.colors = mComboGauge3Color;
			mComboGaugeSlider4.colors = mComboGauge4Color;
		}
		
		// The gauge mode decides how many bars show, and the full ratio is divided by a mode
		// factor and capped per bar. With ON_AND_OFF a full timer gives 1/1.4 ≈ 0.714, so the bars
		// show 0.5 and 0.67; with ON_AND_TWO_TIMES_OFF, 1/1.19 ≈ 0.84 fills three bars to 0.5,
		// 0.67 and 0.84.
		switch((Enum.ComboGaugeMode)mComboGaugeRainbowCount) 
		{
		case Enum.ComboGaugeMode.ON:
			mComboGauge1.SetActive(true);
			mComboGauge2.SetActive(false);
			mComboGauge3.SetActive(false);
			mComboGauge4.SetActive(false);
			
			mComboGaugeMaskIcon2.SetActive(false);
			
			mComboGaugeProgress1.value = (mComboTimer / mMaxComboTimer / 2) > 0.5f ? 0.5f : mComboTimer / mMaxComboTimer / 2;
			break;
		
		case Enum.ComboGaugeMode.ON_AND_OFF:
			mComboGauge1.SetActive(true);
			mComboGauge2.SetActive(true);
			mComboGauge3.SetActive(false);
			mComboGauge4.SetActive(false);
				
			mComboGaugeMaskIcon2.SetActive(false);
			mComboGaugeMaskIcon3.SetActive(false);

			mComboGaugeProgress1.value = (mComboTimer / mMaxComboTimer / 1.4f) > 0.5f ? 0.5f : mComboTimer / mMaxComboTimer / 1.4f;
			mComboGaugeProgress2.value = (mComboTimer / mMaxComboTimer / 1.4f) > 0.67f ? 0.67f : mComboTimer / mMaxComboTimer / 1.4f;
			break;
			
		case Enum.ComboGaugeMode.ON_AND_TWO_TIMES_OFF:
			mComboGauge1.SetActive(true);
			mComboGauge2.SetActive(true);
			mComboGauge3.SetActive(true);
			mComboGauge4.SetActive(false);
			
			mComboGaugeMaskIcon2.SetActive(false);
			mComboGaugeMaskIcon3.SetActive(false);
			mComboGaugeMaskIcon4.SetActive(false);
			
			mComboGaugeProgress1.value = (mComboTimer / mMaxComboTimer / 1.19f) > 0.5f ? 0.5f : mComboTimer / mMaxComboTimer / 1.19f;
			mComboGaugeProgress2.value = (mComboTimer / mMaxComboTimer / 1.19f) > 0.67f ? 0.67f : mComboTimer / mMaxComboTimer / 1.19f;
			mComboGaugeProgress3.value = (mComboTimer / mMaxComboTimer / 1.19f) > 0.84f ? 0.84f : mComboTimer / mMaxComboTimer / 1.19f;
			break;
			
		default:
			//本来始めから虹色ジェムを出しているINGAMEではここに来ることはない
			mComboGauge1.SetActive(true);
			mComboGauge2.SetActive(true);
			mComboGauge3.SetActive(true);
			mComboGauge4.SetActive(true);
			
			mComboGaugeMaskIcon2.SetActive(false);
			mComboGaugeMaskIcon3.SetActive(false);
			mComboGaugeMaskIcon4.SetActive(false);
			mComboGaugeMaskIcon5.SetActive(false);
			
			mComboGaugeProgress1.value = (mComboTimer / mMaxComboTimer) > 0.5f ? 0.5f : mComboTimer / mMaxComboTimer;
			mComboGaugeProgress2.value = (mComboTimer / mMaxComboTimer) > 0.67f ? 0.67f : mComboTimer / mMaxComboTimer;
			mComboGaugeProgress3.value = (mComboTimer / mMaxComboTimer) > 0.84f ? 0.84f : mComboTimer / mMaxComboTimer;
			mComboGaugeProgress4.value = mComboTimer / mMaxComboTimer;
			break;
		}
	}

	/// <summary>
	/// Accepts a press only when the battle is running, the cell exists, the tutorial allows this
	/// cell, no message is showing and the tile is not masked; the press sequence itself checks
	/// isIdle.
	/// </summary>
	public void onMouseDown(CellBase cell)
	{
		
		if (mEnd) {
			return;
		}
		
		if (cell == null) {
			return;
		}
		
		if (!checkPressableCell(cell.getTilePoint().mX, cell.getTilePoint().mY)) {
			return;
		}
		
		// メッセージ表示中は操作不可能
		if (SingletonMonoBehaviour<BattleMessageManager>.instance.mIsMessageView) {
			return;
		}
		
		TilePointAndType pressPoint
			= mTileController.getTilePointAndType(cell.getTilePoint().mX, cell.getTilePoint().mY);
		
		if (mTileController.contain(pressPoint.mX, pressPoint.mY, mTileController.getMask())) {
			return;
		}

		StartCoroutine(puzzleMain(pressPoint));
	}

	public void setMissionInfo()
	{
	}
	/// <summary>
	/// Records the base position of the character root and starts the turn total at 1.
	/// </summary>
	public void Start()
	{
		GameObject RootCharacter = GameObject.Find ("RootCharacter/PositionControl");
		GameObject CharacterOrigin = GameObject.Find ("CharacterOrigin");
		
		mTurnTotal = 1; //ターン数初期化
		mPlayerBasePos = RootCharacter.transform.localPosition;
		Vector3 mBaseCharPos = CharacterOrigin.transform.localPosition;
	}

	/// <summary>
	/// Prepares the whole scene: frame rate, resources and mission records, then the controllers
	/// built from the player's ability type, a full state reset and the scene object lookups. The
	/// lookups use GameObject.Find, which skips inactive objects, so each object is found while
	/// active and several are deactivated right after.
	/// </summary>
	public override void onInitialize()
	{
		QualitySettings.vSyncCount = 0;
		Application.targetFrameRate = 60;
		PuzzleResources.load();
		
		mNowRound = Network.NetworkTask<Network.Mission>.instance.getNowPlayMissionRound() as Dictionary<string, object>;
		mNowStage = Network.NetworkTask<Network.Mission>.instance.getNowPlayMissionStage() as Dictionary<string, object>;
		
		// Chooses the battle-select screen to return to: story round select when the stage has a
		// story stage id, limit missions for event episodes, and event missions otherwise.
		if (mNowStage.ContainsKey("mst_mission_story_stage_id"))
		{
			BattleSelectSceneData.mSubScene = BattleSelectSceneData.SubScene.StoryRoundSelect;
			BattleSelectSceneData.mSelectStageId = (long)mNowStage["mst_mission_story_stage_id"];
		}
		else if (mNowStage["mission_type"] != null && (long)mNowStage["mission_type"] == (long)Enum.MissionType.EVENT_EPISODE)
		{
			BattleSelectSceneData.mSubScene = BattleSelectSceneData.SubScene.LimitMissionSelect;
		}
		else
		{
			BattleSelectSceneData.mSubScene = BattleSelectSceneData.SubScene.EventMissionSelect;
		}
		
		
		IDictionary player = Network.NetworkTask<Network.Mission>.instance.getMaskedFighter();
		
		
		SingletonMonoBehaviour<TargetManager>.instance.calcSkillSpiritCost();
		
		mEnd = false;
		
		// The cell controller is built over the tile controller, and the tile board is initialised
		// first, from the fighter's ability type.
		mTileController = new Game.TileController();
		mCellController = new CellController(mTileController);
		
		mTileController.initialize((int)(Int64)(player["fighter_ability_type"]));
		
		mCellController.initialize();
		mTileController.setRainbowSpiritRatio(SingletonMonoBehaviour<BattleManager>.instance.getDeckBonusRainbowSpiritRatio());
		
		
		mNowPuzzleMain = false;
		mNowPlayDrama = false;
		
		mComboCount				= 0;
		mComboTimer				= 0;
		mComboTimerScale		= 1.0f;
		mMaxComboTimer			= 0;
		mAttackStack			= new List<AttackStack>();
		mComboSkillStack		= new List<AttackStack>();
		mPlayerAuraAttribute	= 0;
		mEnemyAuraAttribute		= 0;
		mPlayerAuraView			= true;
		mEnemyAuraView			= true;
		
		mUsingComboItem			= false;
		mComboItemUsedCount		= 0;
		
		mComboGaugeRainbowCount = (long)Enum.ComboGaugeMode.ON;
		
		mIsTargetSkillUse	= false;
		mPlayerObject = GameObject.Find("RootCharacter/PositionControl/Player");
		mEnemyObject = GameObject.Find("RootCharacter/PositionControl/Enemy");
		mEnemyEventObject = GameObject.Find("RootCharacter/EventPositionControl/EnemySkill");
		mSkillEventObject = GameObject.Find("RootCharacter/EventPositionControl/Event");
		mAttackCountObject = GameObject.Find("RootScore/PositionControl/CharacterAttribute/EnemyAttackCount/AttackCount").GetComponent<UILabel>();
		mAttackCountRObject = GameObject.Find("RootScore/PositionControl/CharacterAttribute/EnemyAttackCount/AttackCount/AttackCountR").GetComponent<UILabel>();
		mAttackCountDownObject = GameObject.Find("RootScore/PositionControl/CharacterAttribute");
		mGetItemPosObject = GameObject.Find("GetItemPos");
		
		// This needs the countdown labels found just above.
		resetTurn();
		
		mPayerTotalTurnObject = GameObject.Find("RootScore/PositionControl/TopGauge/CountdownTimer/TurnVar").GetComponent<UILabel>();
		mPlayerDamaeObject = GameObject.Find("RootCharacter/PositionControl/Player/DamageCount/");
		mEnemyDamaeObject = GameObject.Find("RootCharacter/PositionControl/Enemy/DamageCount/");
		mPlayerDamaeLabel = GameObject.Find("RootCharacter/PositionControl/Player/DamageCount/Label").GetComponent<UILabel>();
		mPlayerDamaeLabelR = GameObject.Find("RootCharacter/PositionControl/Player/DamageCount/LabelRed").GetComponent<UILabel>();
		mPlayerDamaeLabelG = GameObject.Find("RootCharacter/PositionControl/Player/DamageCount/LabelGreen").GetComponent<UILabel>();
		mPlayerDamaeLabelB = GameObject.Find("RootCharacter/PositionControl/Player/DamageCount/LabelBlue").GetComponent<UILabel>();
		mEnemyDamaeLabel = GameObject.Find("RootCharacter/PositionControl/Enemy/DamageCount/Label").GetComponent<UILabel>();
		mEnemyDamaeLabelR = GameObject.Find("RootCharacter/PositionControl/Enemy/DamageCount/LabelRed").GetComponent<UILabel>();
		mEnemyDamaeLabelG = GameObject.Find("RootCharacter/PositionControl/Enemy/DamageCount/LabelGreen").GetComponent<UILabel>();
		mEnemyDamaeLabelB = GameObject.Find("RootCharacter/PositionControl/Enemy/DamageCount/LabelBlue").GetComponent<UILabel>();
		mHitAnimator = GameObject.Find("RootCharacter/PositionControl/Player/HitCount").GetComponent<Animator>();
		mHitLabel = GameObject.Find("RootCharacter/PositionControl/Player/HitCount/Count").GetComponent<UILabel>();
		mCriticalAnimator = GameObject.Find("RootScore/PositionControl/SkillCritical");
		mFireCell100 = GameObject.Find("RootCharacter/PositionControl/Player/FireCell100");
		mFireCell200 = GameObject.Find("RootCharacter/PositionControl/Player/FireCell200");
		mComboIntro = GameObject.Find("PopUpLabel/ComboStart");
		mComboSpecial = GameObject.Find("PopUpLabel/SpecialComboStart");
		mComboLine = GameObject.Find("ComboLine");
		mComboCountRoot = GameObject.Find("PopUpLabel/ComboCount");
		mComboCount0 = GameObject.Find("PopUpLabel/ComboCount/Count");
		mComboCount5 = GameObject.Find("PopUpLabel/ComboCount/Count5");
		mComboCount10 = GameObject.Find("PopUpLabel/ComboCount/Count10");
		mComboCount20 = GameObject.Find("PopUpLabel/ComboCount/Count20");
		mShuffle = GameObject.Find("PopUpLabel/Shuffle");
		mTutorialTarget = GameObject.Find("PrefabPoolManager/TutorialTarget"); 
		mTutorialTargetTarget = GameObject.Find("PrefabPoolManager/TutorialTarget/Target"); 
		mTutorialMask = GameObject.Find("UIRoot/TutorialMask"); 
		mTutorialAllMask = GameObject.Find("UIRoot/AllMask");
		mFlash = GameObject.Find("UIRoot/PopUpLabel/FullFlash");
		mEnemyTurn = GameObject.Find("UIRoot/PopUpLabel/EnemyTurn");
		mComboGauge = GameObject.Find("UIRoot/RootBackground/ComboGauge");
		mComboGauge1 = GameObject.Find("UIRoot/RootBackground/ComboGauge/Foreground");
		mComboGauge2 = GameObject.Find("UIRoot/RootBackground/ComboGauge2/Foreground2");
		mComboGauge3 = GameObject.Find("UIRoot/RootBackground/ComboGauge3/Foreground3");
		mComboGauge4 = GameObject.Find("UIRoot/RootBackground/ComboGauge4/Foreground4");
		mComboGaugeProgress1 = GameObject.Find("UIRoot/RootBackground/ComboGauge").GetComponent<UIProgressBar>();
		mComboGaugeProgress2 = GameObject.Find("UIRoot/RootBackground/ComboGauge2").GetComponent<UIProgressBar>();
		mComboGaugeProgress3 = GameObject.Find("UIRoot/RootBackground/ComboGauge3").GetComponent<UIProgressBar>();
		mComboGaugeProgress4 = GameObject.Find("UIRoot/RootBackground/ComboGauge4").GetComponent<UIProgressBar>();
		
		mComboGaugeMaskIcon2 = mComboGauge.transform.FindChild("L302Dis").gameObject;
		mComboGaugeMaskIcon3 = mComboGauge.transform.FindChild("L303Dis").gameObject;
		mComboGaugeMaskIcon4 = mComboGauge.transform.FindChild("L304Dis").gameObject;
		mComboGaugeMaskIcon5 = mComboGauge.transform.FindChild("L305Dis").gameObject;
		
		mComboGaugeSlider1 = GameObject.Find("UIRoot/RootBackground/ComboGauge").GetComponent<UISliderColors>();
		mComboGaugeSlider2 = GameObject.Find("UIRoot/RootBackground/ComboGauge2").GetComponent<UISliderColors>();
		mComboGaugeSlider3 = GameObject.Find("UIRoot/RootBackground/ComboGauge3").GetComponent<UISliderColors>();
		mComboGaugeSlider4 = GameObject.Find("UIRoot/RootBackground/ComboGauge4").GetComponent<UISliderColors>();
		// Captured here, before any debuff, so that the original colours can be restored.
		mComboGauge1Color = mComboGaugeSlider1.colors;
		mComboGauge2Color = mComboGaugeSlider2.colors;
		mComboGauge3Color = mComboGaugeSlider3.colors;
		mComboGauge4Color = mComboGaugeSlider4.colors;
		
		mPlayerAttributeChange = GameObject.Find("RootCharacter/PositionControl/Player/AttributeChange");
		mEnemyAttributeChange = GameObject.Find("RootCharacter/PositionControl/Enemy/AttributeChange");
		mEnemyNextAttribute = GameObject.Find("UIRoot/RootScore/PositionControl/CharacterAttribute/EnemyAttribute");
		mPlayerAura = GameObject.Find("UIRoot/RootCharacter/PositionControl/Player/Aura");
		mEnemyAura = GameObject.Find("UIRoot/RootCharacter/PositionControl/Enemy/Aura");
		
		mEnemyNameProgress = GameObject.Find("UIRoot/RootScore/PositionControl/Infinity/EnemyName");
		mBattleNum = GameObject.Find("UIRoot/RootScore/PositionControl/Infinity/BattleNum").GetComponent<UILabel>();
		
		// Puts both attribute animators into their starting colour with "Set" plus B, G or R.
		mPlayerAttributeChange.GetComponent<Animator>().SetTrigger("Set" + PropertyToString(SingletonMonoBehaviour<BattleManager>.instance.getPlayerAttribute()));
		mEnemyAttributeChange.GetComponent<Animator>().SetTrigger("Set" + PropertyToString(SingletonMonoBehaviour<BattleManager>.instance.getEnemyAttribute()));
		
		for (int i = 0; i < 3; ++i) {
			mEnemyNextAttribute.transform.FindChild("EnemyAttribute_" +i).gameObject.SetActive(false);	
		}
		GameObject nextEnemyAttribute = mEnemyNextAttribute.transform.FindChild("EnemyAttribute_" + SingletonMonoBehaviour<BattleManager>.instance.getNextEnemyAttribute()).gameObject;
		nextEnemyAttribute.SetActive(true);

		setPlayerAuraColor(SingletonMonoBehaviour<BattleManager>.instance.getPlayerAttribute());	
		setEnemyAuraColor(SingletonMonoBehaviour<BattleManager>.instance.getEnemyAttribute());
		
		mPointInfo = GameObject.Find("UIRoot/PopUpLabel/PoolPos/UpCount");
		GameObject pointInfoLabelObject = GameObject.Find("UIRoot/PopUpLabel/PoolPos/UpCount/Label");
		mPointInfoLabel = pointInfoLabelObject.GetComponent<UILabel>();
		
		pointInfoLabelObject.SetActive(false);
		
		mCriticalAnimator.SetActive(false);
		mFireCell100.SetActive(false);
		mFireCell200.SetActive(false);
		
		mTutorialTarget.SetActive(false); 
		mTutorialMask.SetActive(false); 
		mTutorialAllMask.SetActive(false);
		
		
		mComboIntro.SetActive(false);
		mComboSpecial.SetActive(false);
		mComboLine.SetActive(false);
		mComboCountRoot.SetActive(false);
		mComboCount0.SetActive(false);
		mComboCount5.SetActive(false);
		mComboCount10.SetActive(false);
		mComboCount20.SetActive(false);
		mComboGauge1.SetActive(false);
		mComboGauge2.SetActive(false);
		mComboGauge3.SetActive(false);
		mComboGauge4.SetActive(false);

		mComboGaugeMaskIcon2.SetActive(true);
		mComboGaugeMaskIcon3.SetActive(true);
		mComboGaugeMaskIcon4.SetActive(true);
		mComboGaugeMaskIcon5.SetActive(true);
		
		mReturnTitleDialog = GameObject.Find("DialogPanel/ReturnTitleDialog");
		mReturnTitleDialog.SetActive(false);
		
		mEnemySkillName = GameObject.Find("DialogPanel").transform.FindChild("EnemySkillName").gameObject;
		mEnemySkillNameLabelObj = mEnemySkillName.transform.FindChild("SkillName").gameObject;
		mEnemySkillNameLabel = mEnemySkillNameLabelObj.GetComponent<UILabel>();
		
		mPuzzleMask = GameObject.Find("UIRoot/PopUpLabel/PuzzleMask");
		viewPuzzleMask(false);
		
		mDialogPanel = GameObject.Find("DialogPanel");
		mDialogObject = mDialogPanel.transform.FindChild("CommonDialog").gameObject;
		mDialogObject.SetActive(false);
		
		mComboButton = GameObject.Find("UIRoot/RootBackground/SPItemComboStart");
		mComboButtonNumBG = mComboButton.transform.FindChild("NumBG").gameObject;
		mComboButtonLabel = mComboButton.transform.FindChild("Label").gameObject.GetComponent<UILabel>();
		mComboButtonDisplay = mComboButton.transform.FindChild("Dis").gameObject;
		mComboBUttonUSED = mComboButton.transform.FindChild("USED").gameObject;
		mComboButtonOnce = mComboButton.transform.FindChild("Once").gameObject;
		mComboButtonCollider = mDialogPanel.transform.FindChild("SPItemCol").gameObject;
		// Looks up the combo item (id 2100) in the inventory; the result is null when no matching
		// dictionary is returned.
		mComboItem = Tools.Misc.recordSearch(Network.NetworkTask<Network.Item>.instance.getItems(), "mst_item_id", 2100L) as Dictionary<string, object>;
		setComboButton(true);
		mComboButtonCollider.SetActive(false);
		
		mTwinkleFlag = new List<long> { 0, 0, 0, 0, 0 };
		PuzzleSceneData.mTwinkleFlag = new List<long> { 0, 0, 0, 0, 0 };
		mDropItemFlag = new List<long> { 1, 1, 1, 1, 1 };
		
		// The same starting state that each drama leaves: maximum-level combo area, no hint and
		// masks reset.
		comboAreaSet(null, mTileController.checkMaxLevel());
		mCellController.hint(null);
		mTileController.mask((List<TilePointAndType>)null);
		mCellController.mask(null);
		mHintTimer		= HINT_TIME;
		
		// Every defeated enemy raises this count, which drives the enemy name, the battle number,
		// the drop lottery and the score, so it starts at 0 here.
		GameObject.Find("SceneResources").GetComponent<SceneResources>().EnemyClearCount = 0;
		// Special missions outside the arena show the enemy name and "n/m" battle progress;
		// elsewhere both are blanked.
		if (mNowRound.ContainsKey("mission_is_special") && (long)mNowStage["mission_is_arena"] != (long)MissionIsArena.ON) {
			SetEnameyName();
			setBattleNum();
			
		} else {
			mEnemyNameProgress.SetActive(false);
			mBattleNum.text = "";
		}
		
		// Drop rarities are read before the lottery that assigns slots to enemies.
		GetDropItemData();
		SetDropEnemy();
		
		setScenario();
		
		StartCoroutine("StartGame");
	}
	
	/// <summary>
	/// Restarts the opening sequence without rebuilding the board or counters: it re-enables the
	/// auras and the combo button, and re-reads the combo item record.
	/// </summary>
	public void ReStart()
	{
		StartCoroutine("StartGame");
		
		mEnd = false;

		setPlayerAuraView(true);	
		setEnemyAuraView(true);
		
		mComboItem = Tools.Misc.recordSearch(Network.NetworkTask<Network.Item>.instance.getItems(), "mst_item_id", 2100L) as Dictionary<string, object>;
		setComboButton(true);
		
		if (mNowRound.ContainsKey("mission_is_special") && (long)mNowStage["mission_is_arena"] != (long)MissionIsArena.ON) {
			SetEnameyName();
		}
	}
	
	/// <summary>
	/// A clear count of 0 names the main enemy; a count n names additional enemy n-1, so a count of
	/// 2 reads enemyList[1].
	/// </summary>
	public void SetEnameyName()
	{
		int enemyClearCount = GameObject.Find("SceneResources").GetComponent<SceneResources>().EnemyClearCount;
		
		if (enemyClearCount <= 0) {
			Dictionary<string, object> enemy = Network.NetworkTask<Network.Mission>.instance.getMaskedMstEnemy() as Dictionary<string, object>;
			
			mEnemyNameProgress.GetComponent<UILabel>().text = (string)enemy["enemy_name"];

		} else {
			IList	enemyList	= Network.NetworkTask<Network.Mission>.instance.getAdditionalMstEnemys();
			Dictionary<string, object> enemy = enemyList[enemyClearCount - 1] as Dictionary<string, object>;

			mEnemyNameProgress.GetComponent<UILabel>().text = (string)enemy["enemy_name"];
		}
	}

	public void setBattleNum()
	{
		IList	enemyList	= Network.NetworkTask<Network.Mission>.instance.getAdditionalMstEnemys();
		int enemyClearCount = GameObject.Find("SceneResources").GetComponent<SceneResources>().EnemyClearCount;
		
		// Counts the main enemy as battle 1; for example, 1 clear and 3 additional enemies show
		// "2/4".
		mBattleNum.text = (enemyClearCount + 1) + "/" + (enemyList.Count + 1);
	}
	
	
	/// <summary>
	/// Waits one second, then for the arena VS sequence on arena event stages, and finally starts
	/// the fight intro without waiting for it.
	/// </summary>
	private IEnumerator StartGame(){
		yield return new WaitForSeconds(1f);
		GameObject SignalObj = GameObject.Find("RootCharacter/EventPositionControl/Event");
		SignalEvent signalEvent_ = (SignalEvent)SignalObj.GetComponent(typeof(SignalEvent));

		if (mNowStage.ContainsKey("mst_mission_event_stage_id") && (long)mNowStage["mission_is_arena"] == (long)MissionIsArena.ON) {
			// アリーナVSの７秒待ち
			yield return StartCoroutine(signalEvent_.LoadArenaVS());
		}
		StartCoroutine(signalEvent_.LoadFight());

	}
	/// <summary>
	/// Letter suffix for attribute-change triggers; attributes other than BLUE, GREEN and RED give
	/// an empty suffix.
	/// </summary>
	protected string PropertyToString(int property) {
		switch((Game.Tile.Types)property) {
		case Game.Tile.Types.BLUE:
			return "B";
		case Game.Tile.Types.GREEN:
			return "G";
		case Game.Tile.Types.RED:
			return "R";
		default:
			return "";
		}
	}
	
	/// <summary>
	/// Full colour word for the aura triggers, with the same empty default.
	/// </summary>
	protected string PropertyToString2(int property) {
		switch((Game.Tile.Types)property) {
		case Game.Tile.Types.BLUE:
			return "Blue";
		case Game.Tile.Types.GREEN:
			return "Green";
		case Game.Tile.Types.RED:
			return "Red";
		default:
			return "";
		}
	}
	
	/// <summary>
	/// Moves the enemy to x = 0 and sets its scale to (-1.3, 1.3, 1.3) for 1.2 s, then restores the
	/// saved position and scale.
	/// </summary>
	IEnumerator ZoomEnamyEvent(){
		GameObject EnemyObject = GameObject.Find("RootCharacter/PositionControl/Enemy");
		Vector3 pos =  EnemyObject.transform.position;
		EnemyObject.transform.position = new Vector3(0f,pos.y, pos.z);
		
		Vector3 scale =  EnemyObject.transform.localScale;
		EnemyObject.transform.localScale = new Vector3(-1.3f,1.3f, 1.3f);
		
		yield return new WaitForSeconds (1.2f);
		
		EnemyObject.transform.position = new Vector3(pos.x,pos.y, pos.z);
		EnemyObject.transform.localScale =  new Vector3(scale.x,scale.y, scale.z);
	}
	

	/// <summary>
	/// Builds the mission result and sends it. The score is computed first because CalcScore fills
	/// the PuzzleSceneData score fields; the data from before the update is saved for the result
	/// screen; and mConnectEnd stays false until the server callback reports success.
	/// </summary>
	public IEnumerator missionEnd()
	{
		long score = CalcScore();
		
		setUseItemInfos();
		
		List<object> twinkleServerFlags = Network.NetworkTask<Network.Mission>.instance.getServerTwinkles() as List<object>;
		// Keeps a twinkle flag only where both the local flag and the server flag are ON; this
		// assumes the server list has at least five entries.
		for (int i = 0; i < 5; ++i)
		{
			Debug.Log("mTwinkleFlag " + i + " : " + this.mTwinkleFlag[i] + " --- twinkleServerFlags " + i + " : " + twinkleServerFlags[i]);
			
			if (mTwinkleFlag[i] == (long)MissionGetGem.ON && (long)twinkleServerFlags[i] == (long)MissionGetGem.ON)
			{
				continue;
			}
			
			this.mTwinkleFlag[i] = 0;
		}
		
		PuzzleSceneData.mBeforeUpdateUser = Network.NetworkTask<Network.User>.instance.getUser() as Dictionary<string, object>;
		PuzzleSceneData.mBeforeUpdateFighter = ViewCommon.dbGetLeaderFighter();
		PuzzleSceneData.mBeforeUpdateUserGold = (long)Tools.Misc.recordSearch(Network.NetworkTask<Network.Item>.instance.getItems(), "mst_item_id", 1300L)["item_amount"];
		PuzzleSceneData.mUniqueTargetIsClear		= SingletonMonoBehaviour<TargetManager>.instance.checkTarget(
			(long)mNowRound["mission_unique_target"], Convert.ToInt64(mNowRound["mission_unique_target_param"]));
		PuzzleSceneData.mTwinkleFlag				= mTwinkleFlag;
		PuzzleSceneData.mBeforeUpdateArenaUser		= Network.NetworkTask<Network.Mission>.instance.getArenaUser() as Dictionary<string, object>;
		PuzzleSceneData.mBeforeUpdateSerialUser		= Network.NetworkTask<Network.Mission>.instance.getMissionUser() as Dictionary<string, object>;
		PuzzleSceneData.mMaxCombo = SingletonMonoBehaviour<TargetManager>.instance.getMaxCombo();
		PuzzleSceneData.mMaxDamage = SingletonMonoBehaviour<TargetManager>.instance.getAttack();
		// One more than TargetManager's turn count.
		PuzzleSceneData.mConsumptionTurn = SingletonMonoBehaviour<TargetManager>.instance.getTurnCount() + 1;
		
		Debug.Log("PuzzleSceneData.mConnectEnd before0 : " + PuzzleSceneData.mConnectEnd);
		
		PuzzleSceneData.mConnectEnd = false;
		yield return StartCoroutine(SingletonMonoBehaviour<NetSequence>.instance.missionEnd(
			SingletonMonoBehaviour<BattleManager>.instance.getPlayerHp(),
			SingletonMonoBehaviour<BattleManager>.instance.getEnemyHp(),
			score,
			SingletonMonoBehaviour<BattleManager>.instance.getPlayerHp(),
			SingletonMonoBehaviour<TargetManager>.instance.getTurnCount(),
			SingletonMonoBehaviour<TargetManager>.instance.getSpritsQuantity(),
			SingletonMonoBehaviour<TargetManager>.instance.getMaxCombo(),
			SingletonMonoBehaviour<TargetManager>.instance.getAttack(),
			PuzzleSceneData.mUniqueTargetIsClear,
			mTwinkleFlag,
			mDropItemFlag,
			mUseItemInfos,
			(bool success) => {
			if (success) {
				Debug.Log("Mission End_ Success");

				Debug.Log("PuzzleSceneData.mConnectEnd before1 : " + PuzzleSceneData.mConnectEnd);
				PuzzleSceneData.mConnectEnd = true;

				// A win means the player is alive and the enemy's HP is 0 or less; only then is
				// the fighter-clear achievement checked.
				if(SingletonMonoBehaviour<BattleManager>.instance.getPlayerHp() > 0 && SingletonMonoBehaviour<BattleManager>.instance.getEnemyHp() <= 0)
				{
					Dictionary<string, object> leaderFighter = Network.NetworkTask<Network.Mission>.instance.getMaskedFighter() as Dictionary<string, object>;
					SingletonMonoBehaviour<GooglePlayGameServiceManagerCommon>.instance.CheckGoogleAcheivementFighterClear(leaderFighter);
				}
			} else {
				Debug.Log("error: network error.");
			}
		},
			true));
		
		yield return null;
	}	
	
	/// <summary>
	/// Plays the KO effect; while additional enemies remain (clear count below the list size) the
	/// infinity conclusion starts without waiting, and otherwise the final clear conclusion loads.
	/// </summary>
	private IEnumerator PlayerConclusion(string result) {
		AudioToolkitRequest.PlaySE("CALLERO_SE_0028");
		mFlash.GetComponent<Animator>().SetTrigger("FlashKo");
		
		GameObject SignalObj = GameObject.Find("RootCharacter/EventPositionControl/Event");
		SignalEvent signalEvent_ = (SignalEvent)SignalObj.GetComponent(typeof(SignalEvent));
		
		IList EnemyList = Network.NetworkTask<Network.Mission>.instance.getAdditionalMstEnemys();
		if (GameObject.Find("SceneResources").GetComponent<SceneResources>().EnemyClearCount < EnemyList.Count) {
			StartCoroutine(signalEvent_.InfinityEventConclusion(result, (int) RoundClear.CLEAR));
			
		} else {
			signalEvent_.LoadConclusionPrefab(result, (int)RoundClear.CLEAR);
		}
		
		yield return new WaitForSeconds(0.3f);
	}
	
	private IEnumerator EnemyConclusion(System.Action<bool> completeEvent = null) {
		// Plays the loss conclusion with the "Ko" result and waits 0.3 s.
		AudioToolkitRequest.PlaySE("CALLERO_SE_0028");
		
		GameObject SignalObj = GameObject.Find("RootCharacter/EventPositionControl/Event");
		SignalEvent signalEvent_ = (SignalEvent)SignalObj.GetComponent(typeof(SignalEvent));
		signalEvent_.LoadConclusionPrefab("Ko", (int)RoundClear.LOOSE);
		
		yield return new WaitForSeconds(0.3f);
	}
	
	
	/**
	 * スコア計算.
	 * HPスコア、撃破数スコア、精霊数スコア、コンボスコア、ダメージスコア、オーバーキルスコアを計算し、その合計の値を返します。
	 */
	public long CalcScore() {
		// Adds up six parts, each written to PuzzleSceneData. For example, 450 of 1000 HP gives
		// 45% and 450 points; an EnemyClearCount of 1 gives 2000; a max combo of 12 gives 120;
		// 5000 attack gives 500; and total damage of 9000 against an 8000-HP enemy gives an
		// overkill of 100. All divisions are integer divisions, and a negative overkill counts as
		// 0.
		long maxHP		= SingletonMonoBehaviour<BattleManager>.instance.getMaxPlayerHp();
		long nowHP		= SingletonMonoBehaviour<BattleManager>.instance.getPlayerHp();
		
		long nowPercent	= (long)((nowHP / (double)maxHP) * 100);
		PuzzleSceneData.mScoreHp				= nowPercent * 10;		//HPスコア
		PuzzleSceneData.mScoreKillEnemy			= (GameObject.Find("SceneResources").GetComponent<SceneResources>().EnemyClearCount + 1) * 1000;	//撃破数スコア
		PuzzleSceneData.mScoreSpirits			= SingletonMonoBehaviour<TargetManager>.instance.getSpritsQuantity();	//精霊数スコア
		long maxCombo = SingletonMonoBehaviour<TargetManager>.instance.getMaxCombo();
		PuzzleSceneData.mScoreCombo				= maxCombo * 10;	//コンボスコア
		PuzzleSceneData.mScoreDamage			= SingletonMonoBehaviour<TargetManager>.instance.getAttack() / 10;		//ダメージスコア
		PuzzleSceneData.mScoreOverKill			= (SingletonMonoBehaviour<TargetManager>.instance.getAttackTotal() - SingletonMonoBehaviour<BattleManager>.instance.getMaxEnemyHp()) / 10; //オーバーキルスコア
		
		if (PuzzleSceneData.mScoreOverKill <= 0) {
			PuzzleSceneData.mScoreOverKill = 0;
		}
		
		PuzzleSceneData.mScoreTotal				= PuzzleSceneData.mScoreHp +
			PuzzleSceneData.mScoreKillEnemy +
				PuzzleSceneData.mScoreSpirits +
				PuzzleSceneData.mScoreCombo +
				PuzzleSceneData.mScoreDamage +
				PuzzleSceneData.mScoreOverKill;
		
		return PuzzleSceneData.mScoreTotal;
	}
	
	/// <summary>
	/// Rebuilds the list of used items sent with the mission end, and leaves it empty when no combo
	/// item was used. The used count is reset once it has been recorded.
	/// </summary>
	private void setUseItemInfos()
	{
		mUseItemInfos = new List<object>();
		
		if (0 < mComboItemUsedCount) {
			Dictionary<string, object> item = new Dictionary<string, object>() {
				{"mst_item_id",		2100L},
				{"item_amount",		mComboItemUsedCount},
			};
			
			mUseItemInfos.Add(item);
			
			mComboItemUsedCount = 0;
		}
	}
	
	
	
	
	
	
	/**
	 * プレイヤーがダメージを受けた時の表示を更新する。
	 */
	private void updatePlayerDamageView(int damage, int attribute, bool critical)
	{
		// All four labels get the same text, and 0 damage shows "MISS!". The weak-hit animation
		// uses the attribute directly as an index into the three names, so it must be 0 to 2.
		this.mPlayerDamaeLabel.text  = damage == 0 ? "MISS!" : damage.ToString();
		this.mPlayerDamaeLabelR.text = damage == 0 ? "MISS!" : damage.ToString();
		this.mPlayerDamaeLabelG.text = damage == 0 ? "MISS!" : damage.ToString();
		this.mPlayerDamaeLabelB.text = damage == 0 ? "MISS!" : damage.ToString();
		
		Animator animator = this.mPlayerDamaeObject.GetComponent<Animator>();
		
		if (SingletonMonoBehaviour<BattleManager>.instance.isWeak() && 	0 < damage) {
			string[] animationNames = {
				"AttributeRedDamage",
				"AttributeGreenDamage",
				"AttributeBlueDamage"
			};
			animator.SetTrigger(animationNames[attribute]);
		}
		else {
			animator.SetTrigger("NormalDamage");
		}

		// The critical trigger is fired in addition to the damage trigger.
		if (critical) {
			animator.SetTrigger("CriticalHit");
		}
	}
	
	/**
	 * 敵がダメージを受けた時の表示を更新する。
	 */
	private void updateEnemyDamageView(int damage, int attribute, bool critical)
	{
		// The same display rules as updatePlayerDamageView, applied to the enemy's labels and
		// animator.
		this.mEnemyDamaeLabel.text  = damage == 0 ? "MISS!" : damage.ToString();
		this.mEnemyDamaeLabelR.text = damage == 0 ? "MISS!" : damage.ToString();
		this.mEnemyDamaeLabelG.text = damage == 0 ? "MISS!" : damage.ToString();
		this.mEnemyDamaeLabelB.text = damage == 0 ? "MISS!" : damage.ToString();
		
		Animator animator = this.mEnemyDamaeObject.GetComponent<Animator>();
		
		if (SingletonMonoBehaviour<BattleManager>.instance.isWeak() && 0 < damage) {
			string[] animationNames = {
				"AttributeRedDamage",
				"AttributeGreenDamage",
				"AttributeBlueDamage"
			};
			animator.SetTrigger(animationNames[attribute]);
		}
		else {
			animator.SetTrigger("NormalDamage");
		}
		
		if (critical) {
			animator.SetTrigger("CriticalHit");
		}
	}	
	
	/**
	 * プレイヤーの攻撃演出
	 */
	private IEnumerator PlayerAttackEvent(TilePointAndType pressPoint, int hitCount, float speedScale){
		// Shows a gem attack whose damage the caller has already applied; the waits shrink with
		// the speed scale. For example, at 2.0 the hit count appears after about 0.033 s and the
		// attack ends 0.15 s later.
		LoadPlayer PlayerMotion = (LoadPlayer)mPlayerObject.GetComponent (typeof(LoadPlayer));
		LoadEnemy EnemyMotion = (LoadEnemy)mEnemyObject.GetComponent (typeof(LoadEnemy));
		
		int PlayerActonNo = (int)pressPoint.mType;
		
		int attcker = PlayerActonNo;
		int defender = SingletonMonoBehaviour<BattleManager>.instance.getEnemyAttribute();	 
		float attackScale = SingletonMonoBehaviour<BattleManager>.instance.getWeakAttackScale();
		int damage = SingletonMonoBehaviour<BattleManager>.instance.getDamage();
		
		updateEnemyDamageView(damage, attcker, SingletonMonoBehaviour<BattleManager>.instance.isCritical());
		
		SingletonMonoBehaviour<HpGaugeManager>.instance.updatePlayerGauge();
		SingletonMonoBehaviour<HpGaugeManager>.instance.updateEnemyGauge();
		
		PlayerMotion.SetAction(PlayerActonNo);
		
		//ヒットカウントの表示を早める
		yield return new WaitForSeconds (0.06667f / speedScale);
		updateHitCount(hitCount);
		
		SignalEvent EnemySkill = (SignalEvent)mEnemyEventObject.GetComponent (typeof(SignalEvent));
		EnemySkill.StartCoroutine ("CameraShake", "plain");
		ViewCommon.enemyDamageVoice();
		
		// The reaction strength is the damage as a fraction of the enemy's maximum HP.
		EnemyMotion.SetDamage(((float)damage / (float)SingletonMonoBehaviour<BattleManager>.instance.getMaxEnemyHp()), false);

		yield return new WaitForSeconds (0.3f / speedScale);

	}
	
	/**
	 * プレイヤーがスキルを使用した時の演出
	 */	
	private IEnumerator PlayerSkillAttackEvent(int index, int hitCount){
		
		// Shows a skill attack whose damage has already been applied; the numbers appear after
		// 0.83333 s, the same duration that is passed to SetSkillAttack.
		LoadPlayer PlayerMotion = (LoadPlayer)mPlayerObject.GetComponent (typeof(LoadPlayer));
		LoadEnemy EnemyMotion = (LoadEnemy)mEnemyObject.GetComponent (typeof(LoadEnemy));
		
		IDictionary card = SingletonMonoBehaviour<BattleManager>.instance.getUseSkill();
		
		string SkillName = ViewCommon.getCardPrefabName(card);
		
		SignalEvent SkillEvent = (SignalEvent)mSkillEventObject.GetComponent (typeof(SignalEvent));
		
		IDictionary prefabInfo = ViewCommon.makeSkillPrefabNames(SkillName, (int)(Int64)card["card_attribute_main"], (int)(Int64)card["card_grade"], "1"); 
		SkillEvent.SetSkillAttack((string)prefabInfo["skill_directory_path"], (string)prefabInfo["skill_index_prefab_name"],0.83333f, (Int64)card["card_direction"]);
		
		// The critical object is switched off and on again so that its animation restarts for each
		// critical hit.
		if (SingletonMonoBehaviour<BattleManager>.instance.isCritical()) {
			mCriticalAnimator.SetActive(false);
			mCriticalAnimator.SetActive(true);
		}
		
		ViewCommon.skillVoice(SkillName);
		
		yield return new WaitForSeconds (0.83333f);
		
		// The damage colour comes from the skill slot's type, so that slot must exist.
		int attribute		= (int)SingletonMonoBehaviour<SkillGaugeManager>.instance.getSkillSlot(index).getType();
		int defender = SingletonMonoBehaviour<BattleManager>.instance.getEnemyAttribute();
		float attackScale = SingletonMonoBehaviour<BattleManager>.instance.getWeakAttackScale();
		int damage = SingletonMonoBehaviour<BattleManager>.instance.getDamage();
		
		updateEnemyDamageView(damage, attribute, SingletonMonoBehaviour<BattleManager>.instance.isCritical());
		
		SingletonMonoBehaviour<HpGaugeManager>.instance.updatePlayerGauge();
		SingletonMonoBehaviour<HpGaugeManager>.instance.updateEnemyGauge();
		
		SkillEvent.StartCoroutine ("CameraShake", "skill");
		ViewCommon.enemyDamageVoice();
		EnemyMotion.SetDamage(((float)damage / (float)SingletonMonoBehaviour<BattleManager>.instance.getMaxEnemyHp()), true);
		
		yield return new WaitForSeconds (0.7f);
		
		updateHitCount(hitCount);
		
	}
	
	/**
	 * 敵が攻撃する時の演出
	 */	
	private IEnumerator EnemyAttackEvent(){
		// Shows the enemy attack whose damage puzzleSequenceDrama has already applied; it follows
		// the same timing and low-HP flash as EnemyAttackDamageEvent.
		LoadPlayer PlayerMotion = (LoadPlayer)mPlayerObject.GetComponent (typeof(LoadPlayer));
		LoadEnemy EnemyMotion = (LoadEnemy)mEnemyObject.GetComponent (typeof(LoadEnemy));
		
		SignalEvent SkillEvent = (SignalEvent)mEnemyEventObject.GetComponent (typeof(SignalEvent));
		
		IDictionary enemy = SingletonMonoBehaviour<BattleManager>.instance.getEnemyFighter();
		IDictionary skill = SingletonMonoBehaviour<BattleManager>.instance.getUseSkill();
		
		string SkillName = ViewCommon.getEnemyPrefabName("Isk", enemy, skill, false);
		if (mNowStage.ContainsKey("mst_mission_event_stage_id") && (long)mNowStage["mission_is_arena"] == (long)MissionIsArena.ON) {
			SkillName = ViewCommon.getEnemyPrefabName("Isk", enemy, skill, true);
		}
		string EnemyFileName = (string)enemy["enemy_file_name"];
		IDictionary prefabInfo = ViewCommon.makeSkillPrefabNames(SkillName, 0, 1, EnemyFileName.Substring(2));
		SkillEvent.SetSkillAttack((string)prefabInfo["skill_directory_path"], (string)prefabInfo["skill_index_prefab_name"], 0.83333f, (Int64)skill["enemy_skill_direction"]);

		ViewCommon.skillVoice(SkillName);
		
		yield return new WaitForSeconds (0.83333f);
		
		int attcker = SingletonMonoBehaviour<BattleManager>.instance.getEnemyAttribute();
		int defender = SingletonMonoBehaviour<BattleManager>.instance.getPlayerAttribute();
		float attackScale = SingletonMonoBehaviour<BattleManager>.instance.getWeakAttackScale();
		int damage = SingletonMonoBehaviour<BattleManager>.instance.getDamage();
		
		updatePlayerDamageView(damage, attcker, SingletonMonoBehaviour<BattleManager>.instance.isCritical());
		
		SingletonMonoBehaviour<HpGaugeManager>.instance.updatePlayerGauge();
		SingletonMonoBehaviour<HpGaugeManager>.instance.updateEnemyGauge();
		
		SkillEvent.StartCoroutine ("CameraShake", "skill");
		ViewCommon.playerDamageVoice();
		PlayerMotion.SetDamage(((float)damage / (float)SingletonMonoBehaviour<BattleManager>.instance.getMaxPlayerHp()), true);

		if ((float)SingletonMonoBehaviour<BattleManager>.instance.getPlayerHp() / (float)SingletonMonoBehaviour<BattleManager>.instance.getMaxPlayerHp() < 0.3f) {
				mFlash.GetComponent<Animator>().SetTrigger("FlashDamage");
		}
		SingletonMonoBehaviour<BattleManager>.instance.checkChangeHp();


		yield return new WaitForSeconds (0.7f);
	}

	/**
	 * コンボエフェクトを開始する。
	 */
	private IEnumerator comboFireCellEffect()
	{
		// 200 or more presses show the larger fire effect and 100 or more the smaller one, each
		// held for one second; the drama hides both at its end.
		if (200 <= mComboCount) {
			mFireCell200.SetActive(true);
			yield return new WaitForSeconds(1);

		} else if (100 <= mComboCount) {
			mFireCell100.SetActive(true);
			yield return new WaitForSeconds(1);
		}
	}

	
	/// <summary>
	/// Reads each drop's rarity into mGetSpiritsKind in list order. Gold entries keep 0 but still
	/// take up a slot, and the list must not hold more than five dictionaries.
	/// </summary>
	private void GetDropItemData()
	{
		List<object> items = Network.NetworkTask<Network.Mission>.instance.getMstMissionDropItems() as List<object>;
		
		if (items != null) {
			int i = 0;
			foreach (object o in items) {
				Dictionary<string, object> item = o as  Dictionary<string, object>;
				
				if (item != null) {
					if (Convert.ToInt64(item["object_type"]) != (long)Enum.OfferedItemType.Gold) {
						mGetSpiritsKind[i] = Convert.ToInt32(item["rarelity"]);
					}
					
					i++;
				}
			}
		}
	}
	
	/// <summary>
	/// With no additional enemies, every slot stays assigned to enemy 0; otherwise the lottery
	/// covers count+1 enemies and the last slot is assigned to the final enemy.
	/// </summary>
	private void SetDropEnemy()
	{
		IList enemy = Network.NetworkTask<Network.Mission>.instance.getAdditionalMstEnemys();
		Debug.Log("EnemyList.Count : " + enemy.Count);
		
		if (enemy.Count <= 0) {
			return;
		}
		
		SetDropEnemyLot(enemy.Count+1);
		mLotEnemyNumber[4] = enemy.Count;
		
		for (int i = 0; i < DROP_MAX; i++) {
			Debug.Log("mLotEnemyNumber : " + mLotEnemyNumber[i]);
		}
	}
	
	/// <summary>
	/// Each enemy in turn takes slots while the slots left exceed what the remaining enemies could
	/// take at lotNumMax each, then wins one more slot on a coin flip if it took fewer than
	/// lotNumMax. It stops after four slots, which leaves slot 4 to SetDropEnemy. Example with 2
	/// enemies: lotNumMax = ceil(2.5) = 3, so enemy 0 takes slots 0 and 1 and maybe slot 2, and
	/// enemy 1 fills the rest up to slot 3.
	/// </summary>
	private void SetDropEnemyLot(int enemyNum)
	{
		int lotNum = 0;
		int lotNumMax = (int)Math.Ceiling((double)((float)DROP_MAX / enemyNum));
		Debug.Log("lotNumMax : " + lotNumMax);
		
		for (int i = 0; i < enemyNum; i++) {
			int j = 0;
			while (true) {
				if(DROP_MAX - lotNum > ((enemyNum - (i+1)) * lotNumMax)) {
					mLotEnemyNumber[lotNum] = i;
					lotNum ++;
					
					if (lotNum >= 4) {
						return;
					}
					
					j++;
					
				} else {
					break;
				}
			}
			
			if (j < lotNumMax) {
				lotNum = DropEnemyLot(lotNum, i);
				
				if (lotNum >= 4) {
					return;
				}
			}
		}
	}
	
	/// <summary>
	/// Random.Range(0, 2) gives an even chance of assigning the slot to this enemy and moving the
	/// index on.
	/// </summary>
	private int DropEnemyLot(int lotIndex, int enemyCnt)
	{
		int lot = UnityEngine.Random.Range(0, 2);
		
		if (lot == 1) {
			mLotEnemyNumber[lotIndex] = enemyCnt;
			lotIndex ++;
		}
		
		return lotIndex;
	}
	
	/// <summary>
	/// A slot drops when it has not been handled yet, it belongs to the enemy being fought, and the
	/// enemy's HP percent is at or below the slot's threshold. For example, at 25% slots 0 to 2 of
	/// this enemy qualify, while slots 3 and 4 need 0%.
	/// </summary>
	private void DropItemAnimation()
	{
		long maxHP		= SingletonMonoBehaviour<BattleManager>.instance.getMaxEnemyHp();
		long nowHP		= SingletonMonoBehaviour<BattleManager>.instance.getEnemyHp();
		
		float nowPercent	= nowHP * 100.0f / maxHP;
		
		float[] borderPercent	= {
			70f,
			30f,
			30f,
			0f,
			0f
		};
		
		
		Debug.Log("EnemyClearCount : " + GameObject.Find("SceneResources").GetComponent<SceneResources>().EnemyClearCount);
		
		for (int i = 0; i < DROP_MAX; i++) {
			
			//すでに落とした珠はスキップ
			if (0 != mLotList[i]) {
				continue;
			}
			
			//今倒しているエネミー番号に該当しているかどうか
			if (mLotEnemyNumber[i] != GameObject.Find("SceneResources").GetComponent<SceneResources>().EnemyClearCount) {
				continue;
			}
			
			//規定以下かどうか
			if (nowPercent > borderPercent[i]) {
				continue;
			}
			
			//ドロップ判定
			SetDropItemAnimation(i);
		}
	}
	
	/// <summary>
	/// Event rounds pick the icon set from the stage's drop icon prefix, and other rounds use
	/// bronze, silver and gold; rarity 1 to 3 picks the trigger. Rarity 0 shows nothing, but the
	/// slot is still marked as handled.
	/// </summary>
	private void SetDropItemAnimation(int index)
	{
		string[] pattern;
		
		if (mNowRound.ContainsKey("mst_mission_event_round_id")) {
			string missionDropIconPrefix = (string)mNowStage["mission_drop_icon_prefix"];
			switch (missionDropIconPrefix) {
			case "Present" :
				pattern = new string[]{
					"",
					"GetPresent",
					"GetPresent",
					"GetPresent"
				};
				break;
			case "Noshi" :
				pattern = new string[]{
					"",
					"GetNoshi",
					"GetNoshi",
					"GetNoshi"
				};
				break;
			default :
				pattern = new string[]{
					"",
					"GetBronze",
					"GetSilver",
					"GetGold"
				};
				break;
			}

		} else {
			pattern = new string[]{
					"",
					"GetBronze",
					"GetSilver",
					"GetGold"
				};
		}
		
		if (mGetSpiritsKind[index] != 0) {
			
			Debug.Log("drop " + (index + 1) + " : true");
			
			mGetItemDisplay++;
			
			var GetItemObj = mGetItemPosObject.transform.FindChild("GetItem0" + mGetItemDisplay).gameObject;
			GetItemObj.SetActive(true);
			Animator animator = GetItemObj.GetComponent<Animator>();
			animator.SetTrigger(pattern[mGetSpiritsKind[index]]);
		}
		
		mLotList[index] = 1;
	}
	
	/// <summary>
	/// Finds the tutorial record whose press_count equals the given count, or returns null when the
	/// mission has no scenarios.
	/// </summary>
	private IDictionary readScenario(int pressCount)
	{
		IList scenarios = Network.NetworkTask<Network.Mission>.instance.getMstTutorialScenarios();
		if (scenarios == null) {
			return null;
		}
		return Tools.Misc.recordSearch(scenarios, "press_count", (long)pressCount);
	}
	
	/// <summary>
	/// Clears the previous step and shows the step for the next press. SECOND_BATTLE points at one
	/// cell or skill that the player must press; the two FIRST_BATTLE kinds cover the board with a
	/// mask that is advanced by tapping.
	/// </summary>
	public void setScenario()
	{
		resetScenario();
		
		IDictionary scenario = readScenario(mPressCount + 1);
		if (scenario == null) {
			return;
		}
		
		bool hasPressPoint = scenario.Contains("press_x") && scenario.Contains("press_y");
		bool hasScalePoint = scenario.Contains("scale_x") && scenario.Contains("scale_y");
		Vector3 vec;
		
		mNowScenarioType = (long)scenario["scenario_type"];
		
		switch (mNowScenarioType) {
		case (long)Enum.ScenarioType.SECOND_BATTLE :
			AudioToolkitRequest.PlaySE("CALLERO_SE_0102");
			mIsTutorialScenario = true;
			
			string message1		= (string) scenario["message1"];
			string message2		= (string) scenario["message2"];
			string message3		= (string) scenario["message3"];
			float point_x			= (float)(double) scenario["press_x"];
			float point_y			= (float)(double) scenario["press_y"];
			float scale_x			= 1.0f, scale_y = 1.0f;
			
			// Keys that are absent leave the -1 values set by resetScenario.
			if (scenario.Contains("cell_x")) {
				mPressableCellX	= (int)(Int64)scenario["cell_x"];
			}
			
			if (scenario.Contains("cell_y")) {
				mPressableCellY	= (int)(Int64)scenario["cell_y"];
			}
			
			if (scenario.Contains("skill_index")) {
				mPressableSkillIndex	= (int)(Int64)scenario["skill_index"];
			}
			
			if (hasScalePoint) {
				scale_x			= (float)(double) scenario["scale_x"];
				scale_y			= (float)(double) scenario["scale_y"];
			}
			
			mEnemySkillNameLabel.text		= message1;
			
			// Any non-null message, including an empty one, adds a new line.
			if (message2 != null && 0 <= message2.Length) {
				mEnemySkillNameLabel.text	+= "\n" + message2;
			}
			
			if (message3 != null && 0 <= message3.Length) {
				mEnemySkillNameLabel.text	+= "\n" + message3;
			}
			
			vec					= mTutorialTargetTarget.transform.localPosition;
			vec.x				= PuzzleView.tilePointToViewX(point_x);
			vec.y				= PuzzleView.tilePointToViewY(point_y);
			mTutorialTargetTarget.transform.localPosition	= vec;
			
			vec					= mTutorialTargetTarget.transform.localScale;
			vec.x				= scale_x;
			vec.y				= scale_y;
			mTutorialTargetTarget.transform.localScale		= vec;
			
			vec					= mTutorialMask.transform.localScale;
			vec.x				= scale_x;
			vec.y				= scale_y;
			mTutorialMask.transform.localScale				= vec;
			
			mEnemySkillName.SetActive(true);
			mTutorialTarget.SetActive(true);
			
			vec					= mEnemySkillNameLabelObj.transform.localPosition;
			vec.x				= 0.0f;
			// The message is placed three rows below the pointed cell, in tile coordinates.
			vec.y				= PuzzleView.tilePointToViewY(point_y - 3);
			mEnemySkillNameLabelObj.transform.localPosition = vec;
			
			break;
			
		case (long)Enum.ScenarioType.FIRST_BATTLE :
			mIsTutorialScenario	= true;
			
			message1				= (string) scenario["message1"];
			message2				= (string) scenario["message2"];
			message3				= (string) scenario["message3"];
			point_x				= 0.0f;
			point_y				= 0.0f;
			
			if (hasPressPoint) {
				point_x			= (float)(double) scenario["press_x"];
				point_y			= (float)(double) scenario["press_y"];
			}
			
			mEnemySkillNameLabel.text		= message1;
			
			if (message2 != null && 0 <= message2.Length) {
				mEnemySkillNameLabel.text	+= "\n" + message2;
			}
			
			if (message3 != null && 0 <= message3.Length) {
				mEnemySkillNameLabel.text	+= "\n" + message3;
			}
			
			mEnemySkillName.SetActive(true);
			mTutorialAllMask.SetActive(true);
			
			if (hasPressPoint) {
				var hintCell = mCellController.getHint();
				hintCell.setViewPosition(PuzzleView.tilePointToViewX(point_x), PuzzleView.tilePointToViewY(point_y));
				hintCell.setActive(true);
				
				vec				= mEnemySkillNameLabelObj.transform.localPosition;
				vec.x				= 0.0f;
				// Moves the message three rows off the hint cell, but never past row -1.
				vec.y				= PuzzleView.tilePointToViewY(Mathf.Max((float)(point_y - 3), -1.0f));
				mEnemySkillNameLabelObj.transform.localPosition = vec;
			} else {
				vec				= mEnemySkillNameLabelObj.transform.localPosition;
				vec.x				= 0.0f;
				vec.y				= PuzzleView.tilePointToViewY(0.0f);
				mEnemySkillNameLabelObj.transform.localPosition = vec;
			}
			
			break;
			
		case (long)Enum.ScenarioType.FIRST_BATTLE_LEADER :
			mIsTutorialScenario	= true;
			
			// Messages are keyed by the leader's fighter id, so id 2 reads "message2_1"; ids above
			// 4 use the keys for 0.
			long leaderId = (long)SingletonMonoBehaviour<BattleManager>.instance.getPlayerFighter()["mst_fighter_id"];
			if (leaderId > 4) {
				leaderId = 0; // 一人目の文章を使用する（仮処理）
			}
			message1				= (string) scenario["message" + leaderId + "_1"];
			message2				= (string) scenario["message" + leaderId + "_2"];
			message3				= (string) scenario["message" + leaderId + "_3"];
			point_x				= 0.0f;
			point_y				= 0.0f;
			
			if (hasPressPoint) {
				point_x			= (float)(double) scenario["press_x"];
				point_y			= (float)(double) scenario["press_y"];
			}
			
			mEnemySkillNameLabel.text		= message1;
			
			if (message2 != null && 0 <= message2.Length) {
				mEnemySkillNameLabel.text	+= "\n" + message2;
			}
			
			if (message3 != null && 0 <= message3.Length) {
				mEnemySkillNameLabel.text	+= "\n" + message3;
			}
			
			mEnemySkillName.SetActive(true);
			mTutorialAllMask.SetActive(true);
			
			if (hasPressPoint) {
				var hintCell = mCellController.getHint();
				hintCell.setViewPosition(PuzzleView.tilePointToViewX(point_x), PuzzleView.tilePointToViewY(point_y));
				hintCell.setActive(true);
				
				vec				= mEnemySkillNameLabelObj.transform.localPosition;
				vec.x				= 0.0f;
				vec.y				= PuzzleView.tilePointToViewY(Mathf.Max((float)(point_y - 3), -1.0f));
				mEnemySkillNameLabelObj.transform.localPosition = vec;
			} else {
				vec				= mEnemySkillNameLabelObj.transform.localPosition;
				vec.x				= 0.0f;
				vec.y				= PuzzleView.tilePointToViewY(0.0f);
				mEnemySkillNameLabelObj.transform.localPosition = vec;
			}
			
			break;
		}
	}
	
	/// <summary>
	/// Hides the banner, the target and the hint, but keeps the tutorial flags so the step stays in
	/// force.
	/// </summary>
	public void hideScenario()
	{
		mEnemySkillName.SetActive(false);
		mTutorialTarget.SetActive(false);
		mCellController.hint(null);
	}
	
	/// <summary>
	/// Returns the tutorial state to none: the label position, all masks and targets, the press
	/// limits (-1) and the scenario flags.
	/// </summary>
	public void resetScenario()
	{
		Vector3 vec				= mEnemySkillNameLabelObj.transform.localPosition;
		vec.x						= 0.0f;
		vec.y						= 0.0f;
		mEnemySkillNameLabelObj.transform.localPosition	= vec;
		
		mEnemySkillName.SetActive(false);
		mTutorialMask.SetActive(false);
		mTutorialTarget.SetActive(false);
		mTutorialAllMask.SetActive(false);
		mCellController.hint(null);
		
		mPressableCellX		= -1;
		mPressableCellY		= -1;
		mPressableSkillIndex	= -1;
		
		mIsTutorialScenario	= false;
		mNowScenarioType		= (long)Enum.ScenarioType.NONE;
	}
	
	/// <summary>
	/// A tap on the full mask advances mask-style steps; SECOND_BATTLE steps need the real press.
	/// </summary>
	public void onAllMaskPress()
	{
		if (!mIsTutorialScenario) {
			return;
		}
		
		if (mNowScenarioType == (long)Enum.ScenarioType.SECOND_BATTLE) {
			return;
		}
		
		mPressCount++;
		setScenario();
	}
	
	/// <summary>
	/// Outside a tutorial every cell may be pressed; inside one, only the cell the step names.
	/// </summary>
	public bool checkPressableCell(int x, int y)
	{
		if (!mIsTutorialScenario) {
			return true;
		}
		
		if (mPressableCellX == x && mPressableCellY == y) {
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// The skill-slot version of checkPressableCell.
	/// </summary>
	public bool checkPressableSkill(int index)
	{
		if (!mIsTutorialScenario) {
			return true;
		}
		
		if (mPressableSkillIndex == index) {
			return true;
		}
		
		return false;
	}
	
	public bool isTutorialScenario()
	{
		return mIsTutorialScenario;
	}
	
	public bool isEnd()
	{
		return this.mEnd;
	}
	
	public override void onFinalize()
	{
	}
	
	public void OnDestroy()
	{

	}

	/// <summary>
	/// Each frame this advances the combo countdown, the hint countdown and the back-key check.
	/// Both countdowns run only while the battle is running and no sequence is active, so a press
	/// or drama pauses them.
	/// </summary>
	public void Update()
	{
		if (!mEnd && isIdle() && 0 < mComboTimer) {
			// Skipping the refresh at a zero span avoids dividing by zero; the ratios follow the
			// same mode factors as setStartComboTimer.
			if (0 != mMaxComboTimer) {
				switch((Enum.ComboGaugeMode)mComboGaugeRainbowCount) 
				{
				case Enum.ComboGaugeMode.ON:
					mComboGaugeProgress1.value = (mComboTimer / mMaxComboTimer / 2) > 0.5f ? 0.5f : mComboTimer / mMaxComboTimer / 2;
					break;
					
				case Enum.ComboGaugeMode.ON_AND_OFF:
					mComboGaugeProgress1.value = (mComboTimer / mMaxComboTimer / 1.4f) > 0.5f ? 0.5f : mComboTimer / mMaxComboTimer / 1.4f;
					mComboGaugeProgress2.value = (mComboTimer / mMaxComboTimer / 1.4f) > 0.67f ? 0.67f : mComboTimer / mMaxComboTimer / 1.4f;
					break;
					
				case Enum.ComboGaugeMode.ON_AND_TWO_TIMES_OFF:
					mComboGaugeProgress1.value = (mComboTimer / mMaxComboTimer / 1.19f) > 0.5f ? 0.5f : mComboTimer / mMaxComboTimer / 1.19f;
					mComboGaugeProgress2.value = (mComboTimer / mMaxComboTimer / 1.19f) > 0.67f ? 0.67f : mComboTimer / mMaxComboTimer / 1.19f;
					mComboGaugeProgress3.value = (mComboTimer / mMaxComboTimer / 1.19f) > 0.84f ? 0.84f : mComboTimer / mMaxComboTimer / 1.19f;
					break;
					
				default:
					//本来始めから虹色ジェムを出しているINGAMEではここに来ることはない
					mComboGaugeProgress1.value = (mComboTimer / mMaxComboTimer) > 0.5f ? 0.5f : mComboTimer / mMaxComboTimer;
					mComboGaugeProgress2.value = (mComboTimer / mMaxComboTimer) > 0.67f ? 0.67f : mComboTimer / mMaxComboTimer;
					mComboGaugeProgress3.value = (mComboTimer / mMaxComboTimer) > 0.84f ? 0.84f : mComboTimer / mMaxComboTimer;
					mComboGaugeProgress4.value = mComboTimer / mMaxComboTimer;
					break;
				}
				
			} else {

			}
			
			// The combo timer is frozen during a tutorial step.
			if (!mIsTutorialScenario) {
				mComboTimer -= Time.deltaTime;
			}
			
			// The warning fires once when 1.5 s or less remain.
			if (mComboTimer <= 1.5f && !mComboAlert) {
				AudioToolkitRequest.PlaySE("CALLERO_SE_0089");
				mComboLine.GetComponent<Animator>().SetTrigger("Last");
				mComboAlert = true;
			}
			
			// Running out clears both timer values before starting the drama, so this branch does
			// not fire again.
			if (mComboTimer <= 0) {
				mComboTimer = 0;
				mMaxComboTimer = 0;
				playDrama(false);
			}
		}
		
		// The hint shows once when the timer reaches 0, and stays until a press or drama resets
		// the timer.
		if (!mEnd && isIdle() && 0 < mHintTimer && !mIsTutorialScenario) {
			mHintTimer -= Time.deltaTime;
			
			if (mHintTimer <= 0) {
				mHintTimer = 0;
				var hints = mTileController.checkHint();
				if (hints.Count > 0) {
					mCellController.hint(hints[0]);
				}
			}
		}
		
		//バックキーイベント
		AndroidCallBackReturnButton();
	}

	//	--------------------------------------------------------------------------------
	//	概　要 ： バックキー対応
	//	引　数 ： なし
	//	戻り値 ： なし
	//	--------------------------------------------------------------------------------
	private	void	AndroidCallBackReturnButton() {

		// On Android and in the Windows editor, Home, Escape or Menu opens the pause menu, unless
		// a dialog under DialogPanel other than the listed frame objects is active; GetKey is true
		// on each frame the key is held.
		if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor) {
			//	バックボタン押下
			if (Input.GetKey(KeyCode.Home) || Input.GetKey(KeyCode.Escape) || Input.GetKey(KeyCode.Menu)) {
				//	ダイアログ表示中はバックキー対応しない
				GameObject[] children = ViewCommon.getChildren(mDialogPanel, false);
				foreach(GameObject child in children){
					if(child.name == "RootTopBand" || child.name == "TopFrame" || child.name == "PauseButton" || child.name == "EnemySkillName" || child.name == "Board" || child.name == "SkillName") continue;
					if(child.activeInHierarchy || child.activeSelf) { return; }
				}
				
				Debug.Log("Back Key Button...");
				
				GameObject pauseButton = mDialogPanel.transform.FindChild("RootTopBand/PauseButton").gameObject;
				SignalEvent g_SignalEvent_;
				g_SignalEvent_ = (SignalEvent)pauseButton.GetComponent(typeof(SignalEvent));
				g_SignalEvent_.OnPause();
			}
		}
	}
}
