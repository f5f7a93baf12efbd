using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The six skill gauges under UIRoot/SkillGaugeManager (SkillGauge01 to SkillGauge06, one per deck
/// slot; slot 6 is the friend's card). Spirits gained on the board fill the gauges of their colour,
/// enemy skills drain or seal them, and a full gauge that is tapped (SkillButton) queues its skill
/// attack and starts the drama.
/// </summary>
public class SkillGaugeManager : SingletonMonoBehaviour<SkillGaugeManager>
{
	private const int SLOT_MAX = 6;

	private SkillSlot[]	mSkillSlots;			// スロットごとのゲージ（カードのないスロットは null）
	private GameObject	mBuffIconAttack;		// 予約された攻撃力アップの表示
	private GameObject	mBuffIconCritical;		// 予約されたクリティカルアップの表示

	public override void onInitialize()
	{
		GameObject root = GameObject.Find("UIRoot/SkillGaugeManager");

		mSkillSlots = new SkillSlot[SLOT_MAX];
		for (int i = 0; i < SLOT_MAX; ++i) {
			GameObject gauge = root.transform.FindChild("SkillGauge" + string.Format("{0:D2}", i + 1)).gameObject;
			IDictionary card = Network.NetworkTask<Network.Mission>.instance.getMaskedCard(i + 1);
			if (card == null) {
				// 空きスロットはアイコンを出さない（SkillFire も IconRoot で判定する）
				gauge.transform.FindChild("IconRoot").gameObject.SetActive(false);
				continue;
			}
			mSkillSlots[i] = new SkillSlot(card, gauge);
		}

		// スキル説明ダイアログは長押しで SkillButton が開く
		root.transform.FindChild("SkillInfoDialog").gameObject.SetActive(false);

		mBuffIconAttack		= root.transform.FindChild("BuffIcon/ATKUp").gameObject;
		mBuffIconCritical	= root.transform.FindChild("BuffIcon/CRIUp").gameObject;
		SetBuffIcon(0, false);
		SetBuffIcon(1, false);
	}

	public override void onFinalize()
	{
	}

	//-------------------------------------------------
	// スロット
	public SkillSlot getSkillSlot(int index)
	{
		return mSkillSlots[index];
	}

	public List<SkillSlot> getAllSkillSlot()
	{
		List<SkillSlot> skillSlots = new List<SkillSlot>();
		foreach (SkillSlot skillSlot in mSkillSlots) {
			if (skillSlot != null) {
				skillSlots.Add(skillSlot);
			}
		}
		return skillSlots;
	}

	/// <summary>
	/// The gauges of the given colour.
	/// </summary>
	public List<SkillSlot> getTarget(Game.Tile.Types type)
	{
		List<SkillSlot> skillSlots = new List<SkillSlot>();
		foreach (SkillSlot skillSlot in getAllSkillSlot()) {
			if (skillSlot.getType() == type) {
				skillSlots.Add(skillSlot);
			}
		}
		return skillSlots;
	}

	//-------------------------------------------------
	// スピリット
	/// <summary>
	/// Spirits from erased tiles: BattleManager.calcSkillPoint gives the spirits gained per colour,
	/// each gauge takes those of its colour, and the total gained is returned.
	/// </summary>
	public int addSkillPoint(List<Game.TilePointAndType> targetPoints, int comboCount)
	{
		int[] skillGainPoints = SingletonMonoBehaviour<BattleManager>.instance.calcSkillPoint(targetPoints, comboCount);

		foreach (SkillSlot skillSlot in getAllSkillSlot()) {
			int type = (int)skillSlot.getType();
			if (0 <= type && type < skillGainPoints.Length) {
				skillSlot.addPoint(skillGainPoints[type]);
			}
		}

		int totalPoint = 0;
		foreach (int point in skillGainPoints) {
			totalPoint += point;
		}
		return totalPoint;
	}

	/// <summary>
	/// Adds point to every gauge of the given colours, except the gauge of slot exceptSlot.
	/// </summary>
	public void addSkillPoint(Game.Tile.Types[] types, int point, int exceptSlot = -1)
	{
		for (int i = 0; i < SLOT_MAX; ++i) {
			if (mSkillSlots[i] == null || i == exceptSlot) {
				continue;
			}
			if (System.Array.IndexOf(types, mSkillSlots[i].getType()) >= 0) {
				mSkillSlots[i].addPoint(point);
			}
		}
	}

	/// <summary>
	/// Takes point from every gauge of the given colours.
	/// </summary>
	public void subSkillPoint(Game.Tile.Types[] types, int point)
	{
		foreach (SkillSlot skillSlot in getAllSkillSlot()) {
			if (System.Array.IndexOf(types, skillSlot.getType()) >= 0) {
				skillSlot.subPoint(point);
			}
		}
	}

	/// <summary>
	/// コンティニュー時にスキルゲージを再度満たす
	/// </summary>
	public void SetSkillGaugeMax()
	{
		foreach (SkillSlot skillSlot in getAllSkillSlot()) {
			skillSlot.setMax();
		}
	}

	//-------------------------------------------------
	// 封印
	public void setCanUse(int index, bool canUse, int turns)
	{
		mSkillSlots[index].setCanUse(canUse, turns);
	}

	/// <summary>
	/// A turn has passed: seals count down.
	/// </summary>
	public void DecrementTurn()
	{
		foreach (SkillSlot skillSlot in getAllSkillSlot()) {
			skillSlot.decrementTurn();
		}
	}

	/// <summary>
	/// Lifts every seal (on revive).
	/// </summary>
	public void CanselSkillFreez()
	{
		foreach (SkillSlot skillSlot in getAllSkillSlot()) {
			skillSlot.setCanUse(true, 0);
		}
	}

	//-------------------------------------------------
	// 表示
	public void viewSkillMask(bool flag)
	{
		foreach (SkillSlot skillSlot in getAllSkillSlot()) {
			skillSlot.setMask(flag);
		}
	}

	public void StartSkillFireAnimation(int index)
	{
		SkillFire.fireworkStart(index);
	}

	/// <summary>
	/// The buffs a skill reserves for the next skill attack: kind 0 attack, 1 critical.
	/// </summary>
	public void SetBuffIcon(int kind, bool active)
	{
		if (kind == 0) {
			mBuffIconAttack.SetActive(active);
		} else {
			mBuffIconCritical.SetActive(active);
		}
	}

	//-------------------------------------------------
	// スキル使用
	/// <summary>
	/// A tap on a gauge. A full gauge that is not sealed spends its spirits and its skill attack is
	/// queued, then the drama starts; during a combo the combo ends with it. Taps are refused when
	/// the battle has ended, while a tap or the drama runs, while an enemy line is shown, and on
	/// slots the tutorial does not allow.
	/// </summary>
	public void onMouseDown(int index)
	{
		PuzzleSceneManager puzzleSceneManager = SingletonMonoBehaviour<PuzzleSceneManager>.instance;

		if (puzzleSceneManager.isEnd() || !puzzleSceneManager.isIdle()) {
			return;
		}

		if (!puzzleSceneManager.checkPressableSkill(index)) {
			return;
		}

		// メッセージ表示中は操作不可能
		if (SingletonMonoBehaviour<BattleMessageManager>.instance.mIsMessageView) {
			return;
		}

		SkillSlot skillSlot = mSkillSlots[index];
		if (skillSlot == null || !skillSlot.isFull() || !skillSlot.canUse()) {
			return;
		}

		skillSlot.use();

		// 予約されていたバフはこのスキルの攻撃で使われる
		SetBuffIcon(0, false);
		SetBuffIcon(1, false);
		SingletonMonoBehaviour<BattleManager>.instance.CheckSkillFire(index);

		// 使ったスキルのカードはきらめきの対象（サーバー側のフラグと両方 ON で獲得）
		if (index < puzzleSceneManager.mTwinkleFlag.Count) {
			puzzleSceneManager.mTwinkleFlag[index] = (long)MissionGetGem.ON;
		}

		puzzleSceneManager.addAttackStack(null, index, 0);
		puzzleSceneManager.playDrama(true);
	}
}
