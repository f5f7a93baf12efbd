// Stands in for NGUI's UIToggle (NGUI, the UI library the game was built with, is not here).
// A check box or tab: a tap flips its value; toggles that share a group number (not 0) are a radio group, in
// which checking one unchecks the others and a tap on the checked one does nothing. Each change runs onChange
// with UIToggle.current set to the toggle that changed.
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : MonoBehaviour
{
	// The toggles that are active, where a group looks for its members.
	public static List<UIToggle> list = new List<UIToggle>();
	public static UIToggle current;

	public int group = 0;
	public bool optionCanBeNone = false;
	[SerializeField] bool mIsActive;

	List<EventDelegate> mOnChange;
	int mOnChangeOwner;
	public List<EventDelegate> onChange
	{
		get { return NGUIList.Own(this, ref mOnChange, ref mOnChangeOwner); }
		set { mOnChange = value; mOnChangeOwner = GetInstanceID(); }
	}

	public bool value { get { return mIsActive; } set { Set(value); } }

	void OnEnable() { if (!list.Contains(this)) list.Add(this); }
	void OnDisable() { list.Remove(this); }

	void OnClick()
	{
		if (!enabled) return;
		if (mIsActive && group != 0 && !optionCanBeNone) return;
		value = !mIsActive;
	}

	void Set(bool state)
	{
		if (mIsActive == state) return;
		if (state && group != 0)
		{
			list.RemoveAll(t => t == null);
			foreach (UIToggle t in list.ToArray())
				if (t != this && t.group == group) t.Set(false);
		}
		mIsActive = state;
		// a change made by an onChange handler does not run onChange again
		if (current == null)
		{
			current = this;
			try { EventDelegate.Execute(onChange); }
			finally { current = null; }
		}
	}
}
