using UnityEngine;
using System.Collections;

/// <summary>
/// One skill gauge: the card of one deck slot, the spirits it holds and whether an enemy has
/// sealed it. The gauge fills up to the card's card_cost; a full gauge that is not sealed can be
/// used. Points are stored at once, while the gauge shown follows in absorbAnimation, when the
/// absorb particles arrive.
/// </summary>
public class SkillSlot
{
	private Game.Tile.Types	mType;			// カードの属性
	private int				mPoint;			// 溜まっているスピリット
	private int				mMaxPoint;		// 必要なスピリット（card_cost）
	private bool			mCanUse;		// 封印されていなければ true
	private int				mSealTurn;		// 封印の残りターン

	private GameObject		mGauge;			// UIRoot/SkillGaugeManager/SkillGaugeNN
	private UISlider		mGaugeSlider;	// ゲージ
	private GameObject		mFull;			// ゲージが満タンで使える時の表示
	private GameObject		mSeal;			// 封印の表示
	private UILabel			mSealTurnLabel;	// 封印の残りターン表示
	private GameObject		mMask;			// 攻撃中のマスク
	private Animator		mAnimator;

	public SkillSlot(IDictionary card, GameObject gauge)
	{
		mType		= (Game.Tile.Types)(long)card["card_attribute_main"];
		mPoint		= 0;
		mMaxPoint	= (int)(long)card["card_cost"];
		mCanUse		= true;
		mSealTurn	= 0;

		mGauge			= gauge;
		mGaugeSlider	= gauge.transform.FindChild("Gauge").GetComponent<UISlider>();
		mFull			= gauge.transform.FindChild("Full").gameObject;
		mSeal			= gauge.transform.FindChild("Seal").gameObject;
		mSealTurnLabel	= gauge.transform.FindChild("Seal/TurnVar").GetComponent<UILabel>();
		mMask			= gauge.transform.FindChild("Mask").gameObject;
		mAnimator		= gauge.GetComponent<Animator>();

		gauge.transform.FindChild("IconRoot").gameObject.SetActive(true);
		setMask(false);
		updateView();
	}

	public Game.Tile.Types getType()
	{
		return mType;
	}

	public int getPoint()
	{
		return mPoint;
	}

	/// <summary>
	/// Where the gauge is, in the space of the pooled puzzle objects (the children of
	/// PrefabPoolManager), which is where the absorb particles move.
	/// </summary>
	public Vector3 getPosition()
	{
		return SingletonMonoBehaviour<PrefabPoolManager>.instance.transform.InverseTransformPoint(mGauge.transform.position);
	}

	/// <summary>
	/// Shows the points now held. isReceive marks spirits handed over by a skill rather than
	/// absorbed from the board.
	/// </summary>
	public void absorbAnimation(bool isReceive = false)
	{
		mAnimator.SetTrigger(isReceive ? "Receive" : "Absorb");
		updateView();
	}

	public void addPoint(int point)
	{
		mPoint = Mathf.Min(mPoint + point, mMaxPoint);
	}

	public void subPoint(int point)
	{
		mPoint = Mathf.Max(mPoint - point, 0);
		updateView();
	}

	public void setMax()
	{
		mPoint = mMaxPoint;
	}

	/// <summary>
	/// The skill is used: its spirits are spent.
	/// </summary>
	public void use()
	{
		mPoint = 0;
		updateView();
	}

	public bool isFull()
	{
		return mMaxPoint <= mPoint;
	}

	public bool canUse()
	{
		return mCanUse;
	}

	/// <summary>
	/// canUse false seals the skill for turns turns; true lifts the seal.
	/// </summary>
	public void setCanUse(bool canUse, int turns)
	{
		mCanUse		= canUse;
		mSealTurn	= canUse ? 0 : turns;
		updateView();
	}

	/// <summary>
	/// One turn has passed; a seal whose turns run out is lifted.
	/// </summary>
	public void decrementTurn()
	{
		if (mCanUse) {
			return;
		}
		--mSealTurn;
		if (mSealTurn <= 0) {
			setCanUse(true, 0);
		} else {
			updateView();
		}
	}

	public void setMask(bool flag)
	{
		mMask.SetActive(flag);
	}

	private void updateView()
	{
		mGaugeSlider.value = (0 < mMaxPoint) ? (float)mPoint / (float)mMaxPoint : 1.0f;
		mFull.SetActive(isFull() && mCanUse);
		mSeal.SetActive(!mCanUse);
		mSealTurnLabel.text = mSealTurn.ToString();
	}
}
