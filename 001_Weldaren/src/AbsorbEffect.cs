/*
 * Spawns pooled particles that burst out of cleared tiles and then fly to skill-gauge slots.
 * absorbStart must run first. It loads the target slots into static state shared by every particle
 * and decides how many particles each tile spawns. instantiate is then called once per tile and
 * hands slots out round-robin from that shared list. Each particle's Update steps through four
 * states: burst, slow down, pause, then home in on the slot. On arrival it plays the slot's absorb
 * animation and returns itself to the pool, while a static counter limits how many sound plays are
 * outstanding.
 */
using UnityEngine;
using System.Collections.Generic;

public class AbsorbEffect : ObjectBehaviour
{
	/// <summary>
	/// Target slots used by every particle spawned after the last absorbStart. It is reassigned by
	/// absorbStart and also by callSkillSlotAnimation.
	/// </summary>
	private static List<SkillSlot> mSkillSlots = new List<SkillSlot>();
	/// <summary>
	/// Round-robin cursor into mSkillSlots. It is taken modulo mSkillSlotCount, so it can grow past
	/// the count without indexing out of range.
	/// </summary>
	private static int mSkillSlotIndex;
	private static int mSkillSlotCount;
	private static int mSeNum;
	private static int mGenerateCount;

	public static void absorbStart(Game.TilePointAndType pressPoint, List<Game.TilePointAndType> connectionPoints)
	{
		// Particles per tile, indexed by press level. Level 3 takes the other branch, so only
		// indices 0 to 2 are read here.
		int[] levelNumber = { 0, 1, 2, 1 };	// 吸収してくる子機の数


		mSeNum = 0;

		mSkillSlotIndex = 0;
		// Level 3 targets every slot with one particle per tile. Lower levels target only the
		// slots matching the pressed tile's type.
		if (pressPoint.mLevel == 3){
			mSkillSlots = SingletonMonoBehaviour<SkillGaugeManager>.instance.getAllSkillSlot();
			mSkillSlotCount = mSkillSlots.Count;
			mGenerateCount = 1;
		}
		else
		{
			mSkillSlots = SingletonMonoBehaviour<SkillGaugeManager>.instance.getTarget(pressPoint.mType);
			mSkillSlotCount = mSkillSlots.Count;

			mGenerateCount = levelNumber[pressPoint.mLevel];

			// If the level-based count across all connected tiles cannot cover every slot, the
			// per-tile count is raised until it can. Example: 5 slots, 2 connected tiles, level 1
			// gives 1 × 2 < 5, so the count becomes ceil(5 / 2) = 3 per tile. That makes 6
			// particles, and the cursor wraps once.
			if (mGenerateCount * connectionPoints.Count < mSkillSlotCount )
			{
				mGenerateCount = (int)Mathf.Ceil( (float)(mSkillSlotCount) / (float)(connectionPoints.Count) );
			}
		}
	}
	
	public static void instantiate(Game.TilePointAndType point)
	{
		AbsorbEffect absorbeffect;

		// Besides stopping once all slots are served, this guard keeps the modulo below from ever
		// running with a zero count.
		if (mSkillSlotCount <= 0) // 全てのスキルスロットを埋めた。もう発生させる必要なし。
			return;

		for (int i = 0; i < mGenerateCount; i++) {
			absorbeffect = PuzzleResources.issuePrefab (PuzzleResources.PREFAB.ABSORB_EFFECT) as AbsorbEffect;
			// If the pool yields nothing, this tile's remaining particles are skipped.
			if (absorbeffect == null)
					return;
			absorbeffect.setViewPosition(PuzzleView.tilePointToView (point.mX, point.mY));
			// The cursor persists across calls, so each tile continues the round-robin where the
			// previous tile stopped.
			absorbeffect.setSkillSlot (mSkillSlots [mSkillSlotIndex++%mSkillSlotCount]);
		}
	}
	
	public static void playSe()
	{
		// Plays happen while the counter is 0, 1 or 2, so at most three are outstanding until
		// finishSe lowers it.
		if (mSeNum > 2)
			return;
			AudioToolkitRequest.PlaySE("CALLERO_SE_0052");
			mSeNum++;
	}
	
	public static void finishSe()
	{
		mSeNum--;
	}

	public static void callSkillSlotAnimation(bool isReceive=false)
	{
		// Replaces the shared list with every slot and triggers each slot's absorb animation with
		// the given flag.
		mSkillSlots = SingletonMonoBehaviour<SkillGaugeManager>.instance.getAllSkillSlot();
		foreach( SkillSlot slot in mSkillSlots ) { 
			slot.absorbAnimation(isReceive);
		}
	}

	private SkillSlot mSkillSlot;
	private Vector3 mDirection;
	private float mVelocity;
	private float mAccel;

	/// <summary>
	/// Update state: 0 sets up the burst, 1 flies out and slows, 2 sets up homing, 3 homes in.
	/// onIssue resets it to 0, so a reused pooled object starts over.
	/// </summary>
	private int mRno = 0;

	public void setSkillSlot (SkillSlot skillSlot)
	{
		mSkillSlot = skillSlot;
	}

	public void applyAnimation ()
	{
		// A slot whose type is not one of the three colors gets one of the three color triggers at
		// random.
		switch( mSkillSlot.getType() ) {
		case Game.Tile.Types.BLUE:
			mAnimator.SetTrigger ("Blue");
			break;
		case Game.Tile.Types.GREEN:
			mAnimator.SetTrigger ("Green");
			break;
		case Game.Tile.Types.RED:
			mAnimator.SetTrigger ("Red");
			break;
		default:
			switch( UnityEngine.Random.Range(0, 3) ) {
			case 0:
				mAnimator.SetTrigger ("Blue");
				break;
			case 1:
				mAnimator.SetTrigger ("Green");
				break;
			case 2:
				mAnimator.SetTrigger ("Red");
				break;
			}
			break;
		}
	}

	public override void Awake()
	{
		base.Awake();
	}

	public void Start()
	{

	}

	public override void onIssue()
	{
		mRno = 0;
		// On reuse, mDirection still holds the previous flight's heading. State 0 replaces it on
		// the first Update.
		transform.rotation = Tools.Graphics.directionToQuaternion(mDirection);
	}

	public override void onRetrieve()
	{

	}

	public void Update ()
	{
		switch (mRno) {
		case 0: 	// 爆散
			applyAnimation ();
			// The y range (−1.5 to 0.1) is biased downward while x is symmetric, so most bursts
			// head down before normalizing.
			mDirection = new Vector3 (Random.Range (-1f, 1f), Random.Range (-1.5f, 0.1f), 0);
			mDirection.Normalize ();
			mVelocity = 2000f + Random.Range (0f, 400f);
			transform.rotation = Tools.Graphics.directionToQuaternion (mDirection);
			mRno++;
			break;
		case 1:	// 爆散
			setViewPosition (transform.localPosition + mDirection * mVelocity * Time.deltaTime);
			// Speed drops 15% per frame, which depends on frame rate. Starting between 2000 and
			// 2400, it falls to 100 or below after about 19 to 20 frames.
			mVelocity *= 0.85f;
			transform.rotation = Tools.Graphics.directionToQuaternion (mDirection);
			if (mVelocity <= 100) mRno++;
			break;
		case 2:	// スキルゲージ停止時間
			mVelocity = 0f;
			// The acceleration, between 300 and 400, is added to the speed once per frame in state
			// 3.
			mAccel = 200f + Random.Range (100f, 200f);
			mRno++;
			playSe();
			break;
		case 3:	// スキルゲージまで直線移動 
			// そのまま直線的に移動させる
			Vector3 target = mSkillSlot.getPosition();
			Vector3 diff = target - transform.localPosition;
			diff.Normalize();
			// Each frame, 30% of the unit vector toward the slot is blended into the heading. This
			// makes the path curve toward the target instead of turning instantly.
			mDirection += diff * 0.3f;
			mDirection.Normalize();
			
			mVelocity += mAccel;
			
			setViewPosition (transform.localPosition + mDirection * mVelocity * Time.deltaTime);
			transform.rotation = Tools.Graphics.directionToQuaternion (mDirection);
			
			// Arrival is tested in x/y only, so any z difference between the slot and the particle
			// is ignored.
			Vector3 target2D = new Vector3 (target.x, target.y, 0);
			Vector3 current2D = new Vector3 (transform.localPosition.x, transform.localPosition.y, 0);
			
			if (Vector3.Distance (target2D, current2D) < 50)
			{
				mSkillSlot.absorbAnimation ();
				finishSe();
				SingletonMonoBehaviour<PrefabPoolManager>.instance.retrieve (this, true);
			}

			break;
		}
	}
}
