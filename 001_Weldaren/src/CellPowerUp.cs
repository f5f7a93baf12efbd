/*
 * Pooled one-shot power-up effect. setMoveStart builds an Animator trigger name from attack or
 * absorb, tile color and level, then starts a timer. Update returns the object to the pool once
 * the attack or absorb span has elapsed.
 */
using UnityEngine;
using System.Text;

public class CellPowerUp : CellBase
{
    public const float ATTACK_SPAN = 0.164f;
    public const float ABSORB_SPAN = 0.28333333f;
    public CellPowerUp()
    {
    }

    public void setMoveStart(Game.Tile.Types type, int level, bool isAttack)
    {
        StringBuilder sb = new StringBuilder();
        // Example: absorb, RED, level 2 builds "AbsorbR02", and an attack on HEART builds
        // "AttackHeart". Other types add no color part, e.g. "Attack1".
        sb.Append(isAttack ? "Attack" : "Absorb");
        switch (type)
        {
            case Game.Tile.Types.BLUE: sb.Append("B0"); break;
            case Game.Tile.Types.GREEN: sb.Append("G0"); break;
            case Game.Tile.Types.RED: sb.Append("R0"); break;
            // Heart uses a single trigger with no level, and its timer is reset with the same
            // span as the other types.
            case Game.Tile.Types.HEART: sb.Append("Heart"); mAnimator.SetTrigger(sb.ToString()); mSpan = 0f; mMaxSpan = isAttack ? ATTACK_SPAN : ABSORB_SPAN; return;
        }
        // The level is appended in decimal after the color part.
        sb.Append(string.Empty + level);
        mAnimator.SetTrigger(sb.ToString());
        mSpan = 0f;
        mMaxSpan = isAttack ? ATTACK_SPAN : ABSORB_SPAN;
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

    public void Update()
    {
        // Elapsed time counts from the last setMoveStart, which resets mSpan to zero.
        mSpan += Time.deltaTime;

        if (mSpan >= mMaxSpan)
        {
            SingletonMonoBehaviour<PrefabPoolManager>.instance.retrieve(this, true);
        }
    }
}
