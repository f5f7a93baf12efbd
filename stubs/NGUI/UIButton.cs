// Stands in for NGUI's UIButton (NGUI, the UI library the game was built with, is not here).
// On a tap (the OnClick message, see UICamera.Click) an enabled button runs its onClick delegates with
// UIButton.current set to itself.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIButton : UIButtonColor
{
	// The button whose onClick delegates are running.
	public static UIButton current;

	List<EventDelegate> mOnClick;
	int mOnClickOwner;
	public List<EventDelegate> onClick
	{
		get { return NGUIList.Own(this, ref mOnClick, ref mOnClickOwner); }
		set { mOnClick = value; mOnClickOwner = GetInstanceID(); }
	}

	// A button takes taps while it is enabled and its collider (if any) is enabled. Setting it turns the
	// collider on or off (or the button itself when it has no collider).
	public bool isEnabled
	{
		get
		{
			if (!enabled) return false;
			Collider[] cols = gameObject.GetComponents<Collider>();
			return cols.Length == 0 || cols.Any(c => c.enabled);
		}
		set
		{
			if (isEnabled == value) return;
			Collider[] cols = gameObject.GetComponents<Collider>();
			if (cols.Length > 0)
			{
				foreach (Collider c in cols) c.enabled = value;
				SetState(value ? State.Normal : State.Disabled);
			}
			else enabled = value;
		}
	}

	protected override void OnPress(bool isPressed)
	{
		if (isEnabled) base.OnPress(isPressed);
	}

	void OnClick()
	{
		if (!isEnabled) return;
		UIButton previous = current;
		current = this;
		try { EventDelegate.Execute(onClick); }
		finally { current = previous; }
	}
}
