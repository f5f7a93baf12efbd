/*
 * Drives one puzzle board tile. setMoveStart picks a motion mode, and Update plays it frame by
 * frame: a drop with elastic bounce, a swap with overshoot, a spiral draw, or a break that speeds
 * up. Each motion compares elapsed mSpan against mMaxSpan and ends in stay mode. setMoveTarget in
 * the base class must set the start and end positions before setMoveStart. The other methods fire
 * Animator triggers chosen by tile color and level. setStandbyAnimation also records that color
 * and level so a drop can play the matching landing trigger.
 */
using UnityEngine;

public class Cell : CellBase
{
    /// <summary>
    /// Any mode other than STAY makes isStay return false until Update finishes the motion and
    /// switches back.
    /// </summary>
    public const int MOVEMODE_STAY = 0;
    public const int MOVEMODE_DROP = 1;
    public const int MOVEMODE_SWAP = 2;
    public const int MOVEMODE_DRAW = 3;
    public const int MOVEMODE_BREAK = 4;

    /// <summary>
    /// Durations in seconds, compared against mSpan, which grows by Time.deltaTime each frame.
    /// </summary>
    public const float SWAP_SPAN = 0.9f;
    public const float DROP_SPAN = 0.75f;
    public const float BREAK_SPAN = 1f;
    public const float DELAY_SPAN = 0.05f;
    public const float PRESS_SPAN = 0.16666667f;
    public const float DRAW_SPAN = 1.06666667f;
    public const float SPREAD_SPAN = 0.5f;
    public const float ACCUME_SPAN = 0.56666666f;

    private int mMoveMode;

    /// <summary>
    /// Delay before the motion starts within mSpan. For drop and break it is added to mMaxSpan, so
    /// the motion itself still lasts its full span after the delay.
    /// </summary>
    private float mBeginSpan;
    private float mRadius;
    private float mTargetRadius;
    private float mRadian;
    private float mTargetRadian;

    /// <summary>
    /// Makes sure the landing animation fires only once per drop.
    /// </summary>
    private bool mDropAnimationPlayed;

    // そのマスで今、再生されているアニメーションの記録
    private Game.Tile.Types mStandbyType;
    private int mStandbyLevel;

    public Cell()
    {
    }
    
    public override void Awake()
    {
        base.Awake();
    }

    public void OnMouseDown()
    {
        // Hands this cell to the scene manager on click. Unity only sends OnMouseDown to objects
        // with a collider.
        SingletonMonoBehaviour<PuzzleSceneManager>.instance.onMouseDown(this);
    }

    public override void onIssue()
    {
    }

    public override void onRetrieve()
    {
    }

    public bool isStay()
    {
        return mMoveMode == MOVEMODE_STAY;
    }

    /// <summary>
    /// The meaning of param depends on the mode. It is the start delay for drop, swap and break,
    /// and the extra spiral radius for draw. Example: a drop with param 0.1 gives mMaxSpan = 0.85,
    /// so the fall runs from 0.1 to 0.85 seconds.
    /// </summary>
    public void setMoveStart(int moveMode, float param = 0.0f)
    {
        switch (moveMode)
        {
            case MOVEMODE_STAY:
                break;
            case MOVEMODE_DROP:
                mSpan = 0f;
                mBeginSpan = param;
                mMaxSpan = DROP_SPAN + mBeginSpan;
                mDropAnimationPlayed = false;
                break;
            case MOVEMODE_SWAP:
                mSpan = 0f;
                mBeginSpan = param;
                // Unlike drop and break, the swap span does not include the delay.
                mMaxSpan = SWAP_SPAN;
                break;
            case MOVEMODE_DRAW:
                // Converts the start offset from the end position into polar form. The target
                // radius is param + 90, and the target angle is three full turns past the start.
                // Example: a start 100 units right of the end gives radian 0 and radius 100. With
                // param 60, the target radius is 150 and the target angle is 6π.
                Vector3 diff = mStartPosition - mEndPosition;
                mRadian = Mathf.Atan2(diff.y, diff.x);
                mRadius = diff.magnitude;
                mTargetRadius = param + 90.0f;
                mTargetRadian = mRadian + 3 * Mathf.PI * 2;
                mSpan = 0f;
                mMaxSpan = DRAW_SPAN;
                mBeginSpan = 0f;
                break;
            case MOVEMODE_BREAK:
                mSpan = 0f;
                mBeginSpan = param;
                mMaxSpan = BREAK_SPAN + mBeginSpan;
                break;
        }

        // STAY leaves the timers untouched and only changes the mode.
        mMoveMode = moveMode;
    }

    public void setStandbyAnimation(Game.Tile.Types type, int level)
    {
        // Level 3 and above share one trigger for every color. Levels 1 and 2 have a trigger per
        // color, and other combinations fire nothing. In every case the type and level are
        // recorded for the drop's landing trigger.
        if (level >= 3)
        {
            mAnimator.SetTrigger("L300");
        }
        else
        {
            switch (type)
            {
                case Game.Tile.Types.RED:
                    if (level == 1) { mAnimator.SetTrigger("R100"); }
                    if (level == 2) { mAnimator.SetTrigger("R200"); }
                    break;
                case Game.Tile.Types.GREEN:
                    if (level == 1) { mAnimator.SetTrigger("G100"); }
                    if (level == 2) { mAnimator.SetTrigger("G200"); }
                    break;
                case Game.Tile.Types.BLUE:
                    if (level == 1) { mAnimator.SetTrigger("B100"); }
                    if (level == 2) { mAnimator.SetTrigger("B200"); }
                    break;
            }
        }
        mStandbyType = type;
        mStandbyLevel = level;
    }

    /// <summary>
    /// Same mapping as standby but with the landing triggers. Update calls it when a drop first
    /// reaches its landing height.
    /// </summary>
    public void setDropAnimation(Game.Tile.Types type, int level)
    {
        if (level >= 3)
        {
            mAnimator.SetTrigger("L310");
        }
        else
        {
            switch (type)
            {
                case Game.Tile.Types.RED:
                    if (level == 1) { mAnimator.SetTrigger("R110"); }
                    if (level == 2) { mAnimator.SetTrigger("R210"); }
                    break;
                case Game.Tile.Types.GREEN:
                    if (level == 1) { mAnimator.SetTrigger("G110"); }
                    if (level == 2) { mAnimator.SetTrigger("G210"); }
                    break;
                case Game.Tile.Types.BLUE:
                    if (level == 1) { mAnimator.SetTrigger("B110"); }
                    if (level == 2) { mAnimator.SetTrigger("B210"); }
                    break;
            }
        }
    }

    public void setLevelUpAnimation(Game.Tile.Types type, int level)
    {
        // Only levels 2 and 3 have triggers, one per color. Other levels and non-color types fire
        // nothing.
        switch (type)
        {
            case Game.Tile.Types.RED:
                if (level == 2) { mAnimator.SetTrigger("R130"); }
                if (level == 3) { mAnimator.SetTrigger("R230"); }
                break;
            case Game.Tile.Types.GREEN:
                if (level == 2) { mAnimator.SetTrigger("G130"); }
                if (level == 3) { mAnimator.SetTrigger("G230"); }
                break;
            case Game.Tile.Types.BLUE:
                if (level == 2) { mAnimator.SetTrigger("B130"); }
                if (level == 3) { mAnimator.SetTrigger("B230"); }
                break;
        }
    }

    public void setDrawAnimation(Game.Tile.Types type, int level)
    {
        if (level >= 3)
        {
            mAnimator.SetTrigger("L320");
        }
        else
        {
            switch (type)
            {
                case Game.Tile.Types.RED:
                    if (level == 1) { mAnimator.SetTrigger("R120"); }
                    if (level == 2) { mAnimator.SetTrigger("R220"); }
                    break;
                case Game.Tile.Types.GREEN:
                    if (level == 1) { mAnimator.SetTrigger("G120"); }
                    if (level == 2) { mAnimator.SetTrigger("G220"); }
                    break;
                case Game.Tile.Types.BLUE:
                    if (level == 1) { mAnimator.SetTrigger("B120"); }
                    if (level == 2) { mAnimator.SetTrigger("B220"); }
                    break;
            }
        }
    }

    public void setPressAnimation(Game.Tile.Types type, int level)
    {
        if (level >= 3)
        {
            mAnimator.SetTrigger("L340");
        }
        else
        {
            switch (type)
            {
                case Game.Tile.Types.RED:
                    if (level == 1) { mAnimator.SetTrigger("R140"); }
                    if (level == 2) { mAnimator.SetTrigger("R240"); }
                    break;
                case Game.Tile.Types.GREEN:
                    if (level == 1) { mAnimator.SetTrigger("G140"); }
                    if (level == 2) { mAnimator.SetTrigger("G240"); }
                    break;
                case Game.Tile.Types.BLUE:
                    if (level == 1) { mAnimator.SetTrigger("B140"); }
                    if (level == 2) { mAnimator.SetTrigger("B240"); }
                    break;
            }
        }
    }

    public void setLevelChangeAnimation(Game.Tile.Types type, int fromLevel, int toLevel)
    {
        // Only the transitions 1→2, 2→3, 2→1 and 3→2 have triggers. Any other level pair fires
        // nothing.
        switch (type)
        {
            case Game.Tile.Types.RED:
                if (fromLevel == 1 && toLevel == 2) { mAnimator.SetTrigger("R1toR2"); }
                if (fromLevel == 2 && toLevel == 3) { mAnimator.SetTrigger("R2toL3"); }
                if (fromLevel == 2 && toLevel == 1) { mAnimator.SetTrigger("R2toR1"); }
                if (fromLevel == 3 && toLevel == 2) { mAnimator.SetTrigger("L3toR2"); }
                break;
            case Game.Tile.Types.GREEN:
                if (fromLevel == 1 && toLevel == 2) { mAnimator.SetTrigger("G1toG2"); }
                if (fromLevel == 2 && toLevel == 3) { mAnimator.SetTrigger("G2toL3"); }
                if (fromLevel == 2 && toLevel == 1) { mAnimator.SetTrigger("G2toG1"); }
                if (fromLevel == 3 && toLevel == 2) { mAnimator.SetTrigger("L3toG2"); }
                break;
            case Game.Tile.Types.BLUE:
                if (fromLevel == 1 && toLevel == 2) { mAnimator.SetTrigger("B1toB2"); }
                if (fromLevel == 2 && toLevel == 3) { mAnimator.SetTrigger("B2toL3"); }
                if (fromLevel == 2 && toLevel == 1) { mAnimator.SetTrigger("B2toB1"); }
                if (fromLevel == 3 && toLevel == 2) { mAnimator.SetTrigger("L3toB2"); }
                break;
        }
    }


    public void setColorChangeAnimation(Game.Tile.Types fromType, Game.Tile.Types toType, int level)
    {
        // Only levels 1 and 2 with two different colors fire a trigger. The same color or any
        // other level does nothing.
        switch (level)
        {
            case 1:
                if (fromType == Game.Tile.Types.RED && toType == Game.Tile.Types.GREEN) { mAnimator.SetTrigger("R1toG1"); }
                if (fromType == Game.Tile.Types.RED && toType == Game.Tile.Types.BLUE) { mAnimator.SetTrigger("R1toB1"); }
                if (fromType == Game.Tile.Types.GREEN && toType == Game.Tile.Types.RED) { mAnimator.SetTrigger("G1toR1"); }
                if (fromType == Game.Tile.Types.GREEN && toType == Game.Tile.Types.BLUE) { mAnimator.SetTrigger("G1toB1"); }
                if (fromType == Game.Tile.Types.BLUE && toType == Game.Tile.Types.RED) { mAnimator.SetTrigger("B1toR1"); }
                if (fromType == Game.Tile.Types.BLUE && toType == Game.Tile.Types.GREEN) { mAnimator.SetTrigger("B1toG1"); }
                break;
            case 2:
                if (fromType == Game.Tile.Types.RED && toType == Game.Tile.Types.GREEN) { mAnimator.SetTrigger("R2toG2"); }
                if (fromType == Game.Tile.Types.RED && toType == Game.Tile.Types.BLUE) { mAnimator.SetTrigger("R2toB2"); }
                if (fromType == Game.Tile.Types.GREEN && toType == Game.Tile.Types.RED) { mAnimator.SetTrigger("G2toR2"); }
                if (fromType == Game.Tile.Types.GREEN && toType == Game.Tile.Types.BLUE) { mAnimator.SetTrigger("G2toB2"); }
                if (fromType == Game.Tile.Types.BLUE && toType == Game.Tile.Types.RED) { mAnimator.SetTrigger("B2toR2"); }
                if (fromType == Game.Tile.Types.BLUE && toType == Game.Tile.Types.GREEN) { mAnimator.SetTrigger("B2toG2"); }
                break;
        }
    }

    public void Update()
    {
        switch (mMoveMode)
        {
            case MOVEMODE_DROP:
                float x;
                float y;
                // During the start delay the cell holds its start position.
                if (mSpan < mBeginSpan)
                {
                    x = mStartPosition.x;
                    y = mStartPosition.y;
                }
                else
                {
                    // The rate is normalized over the motion only, excluding the delay. Example:
                    // delay 0.1, max span 0.85 and mSpan 0.475 give a rate of 0.5.
                    float rate = ((mSpan - mBeginSpan) / (mMaxSpan - mBeginSpan));
                    x = calcElasticBound(mStartPosition.x, mEndPosition.x, rate);
                    y = calcElasticBound(mStartPosition.y, mEndPosition.y, rate);

                    // Fires on the first frame the elastic curve reaches or passes the landing y.
                    // That is the first touch of the bounce, before the motion ends.
                    if (y <= mEndPosition.y && mDropAnimationPlayed == false)
                    {
                        setDropAnimation(mStandbyType, mStandbyLevel);
                        mDropAnimationPlayed = true;
                    }
                }
                // Time advances after the position is computed, so the first frame uses mSpan = 0.
                mSpan += Time.deltaTime;

                // The last frame snaps to the exact end position, so any leftover bounce or
                // rounding error does not remain.
                if (mSpan >= mMaxSpan)
                {
                    mMoveMode = MOVEMODE_STAY;
                    x = mEndPosition.x;
                    y = mEndPosition.y;
                }

				if (gameObject.renderer.enabled == false && y < 21f) // 盤外マスでも、表示が盤内位置になったら表示を有効に戻す
                {
                    renderEnable(true);
                }

                setViewPosition(x, y);
                break;
            case MOVEMODE_SWAP:
                // Back ease-out passes beyond the end position partway through and then settles
                // back onto it.
                x = calcSmoothMove(mStartPosition.x, mEndPosition.x, mSpan / mMaxSpan);
                y = calcSmoothMove(mStartPosition.y, mEndPosition.y, mSpan / mMaxSpan);
                mSpan += Time.deltaTime;

                if (mSpan >= mMaxSpan)
                {
                    mMoveMode = MOVEMODE_STAY;
                    x = mEndPosition.x;
                    y = mEndPosition.y;
                }

                setViewPosition(x, y);
                break;
            case MOVEMODE_DRAW:
                {
                    float radius;
                    float radian;

                    // The ring radius grows in a straight line from 90 toward the target radius
                    // over SPREAD_SPAN. Until the ring reaches this cell's own distance, the cell
                    // stays put and mBeginSpan keeps moving forward, so farther cells start later.
                    // Example: at radius 150 with target 240, Lerp(90, 240, t / 0.5) reaches 150
                    // at t = 0.2.
                    float aTR = Mathf.Lerp(90, mTargetRadius, mSpan / SPREAD_SPAN);
                    if (aTR <= mRadius)
                    {
                        mBeginSpan = mSpan;

                        radian = mRadian;
                        radius = mRadius;
                    }
                    else if (mSpan <= SPREAD_SPAN)
                    {
                        // 渦巻き中
                        float rate = (mSpan - mBeginSpan) / (DRAW_SPAN - mBeginSpan);
                        // The angle eases in over the rest of DRAW_SPAN. The radius eases out from
                        // the cell's own distance to the target radius, reaching it by
                        // SPREAD_SPAN.
                        radian = calcRadian(mRadian, mTargetRadian, rate);

                        float rate2 = (mSpan - mBeginSpan) / (SPREAD_SPAN - mBeginSpan);
                        radius = calcRadius(mRadius, mTargetRadius, rate2);
                    }
                    else {
                        // 渦巻き中
                        float rate = (mSpan - mBeginSpan) / (DRAW_SPAN - mBeginSpan);
                        radian = calcRadian(mRadian, mTargetRadian, rate);

                        // After the spread, the radius eases from the target back to 0 over
                        // ACCUME_SPAN. Since 0.5 + 0.5667 ≈ DRAW_SPAN, the cell closes in on the
                        // end position as the motion finishes.
                        float rate2 = (mSpan - SPREAD_SPAN) / ACCUME_SPAN;
                        radius = calcRadius(mTargetRadius, 0f, rate2);
                    }

                    x = mEndPosition.x + (Mathf.Cos(radian) * radius);
                    y = mEndPosition.y + (Mathf.Sin(radian) * radius);
                    mSpan += Time.deltaTime;

                    // This mode does not snap to the end position. The last frame uses the
                    // computed radius, which is close to zero by then.
                    if (mSpan >= mMaxSpan)
                    {
                        mMoveMode = MOVEMODE_STAY;
                    }

                    setViewPosition(x, y);
                }
                break;
            case MOVEMODE_BREAK:
                // Quartic ease-in: the start is slow and the end is fast. At rate 0.5 the cell has
                // covered 1/16 of the distance.
                if (mSpan < mBeginSpan)
                {
                    x = mStartPosition.x;
                    y = mStartPosition.y;
                }
                else
                {
                    float rate = ((mSpan - mBeginSpan) / (mMaxSpan - mBeginSpan));
                    x = calcBreak(mStartPosition.x, mEndPosition.x, rate);
                    y = calcBreak(mStartPosition.y, mEndPosition.y, rate);
                }
                mSpan += Time.deltaTime;

                if (mSpan >= mMaxSpan)
                {
                    mMoveMode = MOVEMODE_STAY;
                    x = mEndPosition.x;
                    y = mEndPosition.y;
                }

				if (gameObject.renderer.enabled == false && y < 21f) // 盤外マスでも、表示が盤内位置になったら表示を有効に戻す
                {
                    renderEnable(true);
                }

                setViewPosition(x, y);
                break;
        }
    }
}
