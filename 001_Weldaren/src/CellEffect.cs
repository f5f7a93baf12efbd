/*
 * Pooled spiral effect that repeats Cell's draw motion. After setMoveTarget and
 * setMoveStart(distance), it waits until the growing ring reaches its own distance. It then
 * circles three turns around the end position while its radius spreads to distance + 90 and
 * collapses back to zero. Once SPAN elapses, it returns itself to the pool.
 */
using UnityEngine;

public class CellEffect : CellBase
{
    public const float SPAN = 1.06666667f;
    public const float SPREAD_SPAN = 0.5f;
    public const float ACCUME_SPAN = 0.56666666f;

    private float mBeginSpan;
    private float mRadius;
    private float mTargetRadius;
    private float mRadian;
    private float mTargetRadian;

    public CellEffect()
    {
    }

    public override void Awake()
    {
        base.Awake();
    }

    public override void onIssue()
    {
    }

    public override void onRetrieve()
    {
    }

    public void setMoveStart(float distance)
    {
        // Call after setMoveTarget: the start-to-end offset becomes a start angle and radius, and
        // the target angle is three full turns further on.
        Vector3 diff = mStartPosition - mEndPosition;
        mRadian = Mathf.Atan2(diff.y, diff.x);
        mRadius = diff.magnitude;
        mTargetRadius = distance + 90.0f;
        mTargetRadian = mRadian + 3 * Mathf.PI * 2;
        mSpan = 0f;
        mMaxSpan = SPAN;
        mBeginSpan = 0f;
    }

    public void Update()
    {
        float radius;
        float radian;

        // While the ring, growing from 90, is still inside this effect's own radius, the effect
        // holds still and mBeginSpan keeps moving forward.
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
            float rate = (mSpan - mBeginSpan) / (SPAN - mBeginSpan);
            radian = calcRadian(mRadian, mTargetRadian, rate);

            float rate2 = (mSpan - mBeginSpan) / (SPREAD_SPAN - mBeginSpan);
            radius = calcRadius(mRadius, mTargetRadius, rate2);
        }
        else {
            // 渦巻き中
            float rate = (mSpan - mBeginSpan) / (SPAN - mBeginSpan);
            radian = calcRadian(mRadian, mTargetRadian, rate);

            // After SPREAD_SPAN the radius shrinks from the target toward zero over ACCUME_SPAN.
            float rate2 = (mSpan - SPREAD_SPAN) / ACCUME_SPAN;
            radius = calcRadius(mTargetRadius, 0f, rate2);
        }

        float x = mEndPosition.x + (Mathf.Cos(radian) * radius);
        float y = mEndPosition.y + (Mathf.Sin(radian) * radius);
        mSpan += Time.deltaTime;

        if (mSpan >= mMaxSpan)
        {
            // The object is returned to the pool, but setViewPosition below still runs for this
            // frame.
            SingletonMonoBehaviour<PrefabPoolManager>.instance.retrieve(this, true);
        }

        setViewPosition(x, y);
    }
}
