// Stands in for NGUI's UIProgressBar (NGUI, the UI library the game was built with, is not here).
// A bar with a value from 0 to 1 (clamped); a change runs onChange with UIProgressBar.current set.
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
	public static UIProgressBar current;

	[SerializeField] protected float mValue = 1f;
	[SerializeField] protected float mAlpha = 1f;

	List<EventDelegate> mOnChange;
	int mOnChangeOwner;
	public List<EventDelegate> onChange
	{
		get { return NGUIList.Own(this, ref mOnChange, ref mOnChangeOwner); }
		set { mOnChange = value; mOnChangeOwner = GetInstanceID(); }
	}

	public float value
	{
		get { return mValue; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (mValue == v) return;
			mValue = v;
			// a change made by an onChange handler does not run onChange again
			if (current == null)
			{
				current = this;
				try { EventDelegate.Execute(onChange); }
				finally { current = null; }
			}
		}
	}

	// The bar's transparency (its foreground and background widgets).
	public float alpha { get { return mAlpha; } set { mAlpha = value; } }
}
