/*
 * Keeps the active timed effects in a lazily created list with at most one entry per type, because
 * Create refreshes an existing entry instead of adding another. ElapseTurn and DestroyAllDebuff
 * collect matching indices during their loops and then remove them through Destroy. IsTurnEffect
 * and GetTurn treat entries with zero or fewer turns as absent.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class TurnEffectManager : System.SingletonMonoBehaviour<TurnEffectManager>
{
    private List<TurnEffect> mTurnEffects;

    /// <summary>
    /// DestroyAllDebuff removes only these types, so ATK_UP, DEF_UP, COLOR, COMBO_TIME_UP and
    /// MAX_HP_UP remain.
    /// </summary>
    private List<TurnEffect.Types> debuffList = new List<TurnEffect.Types>
    {
        TurnEffect.Types.ATK_DOWN,
        TurnEffect.Types.DEF_DOWN,
        TurnEffect.Types.SPI_CHARGE_DOWN,
        TurnEffect.Types.COMBO_TIME_DOWN,
        TurnEffect.Types.MAX_HP_DOWN,
    };

    // Use this for initialization
    void Start ()
    {
        if (mTurnEffects == null)
        {
            Initialize();
        }
    }
	
	// Update is called once per frame
	void Update ()
    {
	}

    private void Initialize()
    {
        if (mTurnEffects == null)
        {
            mTurnEffects = new List<TurnEffect>();
        }
    }

    public void Create(int turn, TurnEffect.Types type)
    {
        if (mTurnEffects == null)
        {
            Initialize();
        }

        bool isAddMode = true;

        foreach (TurnEffect effect in mTurnEffects)
        {
            if (effect.mType == type)
            {
                // The new count replaces the old one rather than adding to it, so an entry with 5
                // turns recreated with 2 ends at 2.
                effect.mTurn = turn;
                isAddMode = false;
            }
        }

        if (isAddMode == true)
        {
            mTurnEffects.Add(new TurnEffect(turn, type));
        }
    }

    /// <summary>
    /// Indices must be in ascending order, because each removal shifts later items down by one and
    /// offset corrects for this. With ids 1 and 3, index 1 is removed first, then index 2, which
    /// held original item 3.
    /// </summary>
    private void Destroy(List<int> ids)
    {
        if (mTurnEffects == null)
        {
            return;
        }

        int offset = 0;

        foreach (int id in ids)
        {
            mTurnEffects.RemoveAt(id - offset);
            ++offset;
        }
    }

    public void DestroyAllDebuff()
    {
        if (mTurnEffects == null)
        {
            return;
        }

        List<int> ids = new List<int>();

        int count = 0;

        foreach (TurnEffect effect in mTurnEffects)
        {
            if (debuffList.Contains(effect.mType))
            {
                ids.Add(count);
            }

            ++count;
        }

        // Removal waits until after the loop because changing a List while a foreach enumerates it
        // throws.
        Destroy(ids);
    }

    public void ElapseTurn()
    {
        if (mTurnEffects == null)
        {
            return;
        }

        List<int> ids = new List<int>();

        int count = 0;

        foreach (TurnEffect effect in mTurnEffects)
        {
            // The count is clamped at zero, so an entry created with zero or negative turns is
            // also removed on the next call.
            effect.mTurn = Math.Max(0, effect.mTurn - 1);

            if (effect.mTurn <= 0)
            {
                ids.Add(count);
            }

            ++count;
        }

        Destroy(ids);
    }

    public bool IsTurnEffect(TurnEffect.Types type)
    {
        if (mTurnEffects == null)
        {
            return false;
        }

        foreach (TurnEffect effect in mTurnEffects)
        {
            if (effect.mType == type && effect.mTurn > 0)
            {
                return true;
            }
        }

        return false;
    }

    public int GetTurn(TurnEffect.Types type)
    {
        if (mTurnEffects == null)
        {
            return 0;
        }

        foreach (TurnEffect effect in mTurnEffects)
        {
            if (effect.mType == type && effect.mTurn > 0)
            {
                return effect.mTurn;
            }
        }

        return 0;
    }
}
