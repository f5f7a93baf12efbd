/*
 * Holds one timed effect, its type plus remaining turns, with both settable so a manager can
 * refresh or count them down.
 */
using UnityEngine;

public class TurnEffect
{
    public enum Types
    {
        EMPTY = -1,
        ATK_UP = 0,
        ATK_DOWN,
        DEF_UP,
        DEF_DOWN,
        SPI_CHARGE_DOWN,
        COLOR,
        COMBO_TIME_UP,
        COMBO_TIME_DOWN,
        MAX_HP_UP,
        MAX_HP_DOWN,
    }

    public TurnEffect(int turn, Types type)
    {
        mTurn = turn;
        mType = type;
    }

    public int mTurn { get; set; }
    public Types mType { get; set; }
}
