/*
 * Base for board-cell objects. It holds the tile coordinate, start and end view positions, and
 * elapsed and maximum span. Subclasses use its easing functions in their Update. setMoveTarget
 * records the current position as the start and the target tile's view position as the end.
 * calcMaxDistance returns how far the farthest connected tile is from the pressed one.
 */
using UnityEngine;
using System.Collections.Generic;

public class CellBase : ObjectBehaviour
{
    protected Game.TilePoint mTilePoint;
    protected Vector3 mStartPosition;
    protected Vector3 mEndPosition;
    protected float mSpan;
    protected float mMaxSpan;

    public CellBase()
    {
    }

    public static float calcMaxDistance(Game.TilePointAndType pressPoint, List<Game.TilePointAndType> connectionPoints)
    {
        // Returns 0 for an empty list. z is zeroed on both points, so only the x/y distance
        // counts.
        float maxDistance = 0.0f;
        Vector3 begin = PuzzleView.tilePointToView(pressPoint.mX, pressPoint.mY);
        begin.z = 0.0f;

        foreach (Game.TilePointAndType endPoint in connectionPoints)
        {
            Vector3 end = PuzzleView.tilePointToView(endPoint.mX, endPoint.mY);
            end.z = 0.0f;

            float tmp = (end - begin).magnitude;
            if (maxDistance < tmp)
            {
                maxDistance = tmp;
            }
        }
        return maxDistance;
    }

    /// <summary>
    /// Elastic ease-out: the end value plus a sine wave whose size shrinks by powers of 3 as t
    /// grows. Example: at t = 0.45, t / 0.9 = 0.5, and the sine argument becomes (0.45 − 0.09) · 2π
    /// / 0.36 = 2π. The value at that point is therefore exactly the end.
    /// </summary>
    protected float calcElasticBound(float s, float e, float t)
    {
        e -= s;
        float d = 0.9f;
        float b = d * 0.4f;
        float a = 0f;
        float p = 0f;

        if (t == 0f) return s;  // 終了時刻より前なのに終了時刻付近の値になってしまっているのを修正
        if ((t = t / d) == 1f) return s + e;
        if (p == 0f || p < Mathf.Abs(e)) { p = e; a = b * 0.25f; }
        else
        {
            a = b / (2 * Mathf.PI) * Mathf.Asin(e / p);
        }
        return p * Mathf.Pow(3f, -10 * t) * Mathf.Sin((t * d - a) * (2 * Mathf.PI) / b) + e + s;
    }

    protected float calcSmoothMove(float s, float e, float t)
    {
        // Back ease-out with overshoot constant 1.70158. It returns s at t = 0 and e at t = 1. At
        // t = 0.5 it gives about 108.8% of the distance, which is past the end.
        const float b = 1.70158f;
        e -= s;
        t--;
        return e * (t * t * ((b + 1) * t + b) + 1) + s;
    }

    protected float calcRadius(float s, float e, float t)
    {
        // Quadratic ease-out, 2t − t². At t = 0.5 it returns 75% of the way.
        return (e - s) * -1 * t * (t - 2) + s;
    }

    protected float calcRadian(float s, float e, float t)
    {
        // Quadratic ease-in, t². At t = 0.5 it returns 25% of the way.
        return (e - s) * t * t + s;
    }

    protected float calcBreak(float s, float e, float t)
    {
        return (e - s) * t * t * t * t + s;
    }

    public override void Awake()
    {
        base.Awake();
        mTilePoint = new Game.TilePoint(0, 0);
        mStartPosition = new Vector3(0f, 0f);
        mEndPosition = new Vector3(0f, 0f);
        mSpan = 0f;
        mMaxSpan = 0f;
    }

    public void setMoveTarget(int x, int y)
    {
        mTilePoint.mX = x;
        mTilePoint.mY = y;

        // The start is taken from wherever the object currently sits, so a move that is
        // interrupted continues from its current spot.
        mStartPosition.x = transform.localPosition.x;
        mStartPosition.y = transform.localPosition.y;
        mStartPosition.z = 480f;

        mEndPosition.x = PuzzleView.tilePointToViewX(mTilePoint.mX);
        mEndPosition.y = PuzzleView.tilePointToViewY(mTilePoint.mY);
        mEndPosition.z = 480f;
    }

    public Game.TilePoint getTilePoint()
    {
        return mTilePoint;
    }
}
