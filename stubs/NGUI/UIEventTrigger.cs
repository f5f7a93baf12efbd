// Stands in for NGUI's UIEventTrigger (NGUI, the UI library the game was built with, is not here).
// Runs its delegate lists on the touch messages: onPress when the finger goes down, onRelease when it lifts,
// onClick on a tap; UIEventTrigger.current is set while they run.
using System.Collections.Generic;
using UnityEngine;

public class UIEventTrigger : MonoBehaviour
{
	public static UIEventTrigger current;

	List<EventDelegate> mOnPress, mOnRelease, mOnClick;
	int mOnPressOwner, mOnReleaseOwner, mOnClickOwner;
	public List<EventDelegate> onPress
	{
		get { return NGUIList.Own(this, ref mOnPress, ref mOnPressOwner); }
		set { mOnPress = value; mOnPressOwner = GetInstanceID(); }
	}
	public List<EventDelegate> onRelease
	{
		get { return NGUIList.Own(this, ref mOnRelease, ref mOnReleaseOwner); }
		set { mOnRelease = value; mOnReleaseOwner = GetInstanceID(); }
	}
	public List<EventDelegate> onClick
	{
		get { return NGUIList.Own(this, ref mOnClick, ref mOnClickOwner); }
		set { mOnClick = value; mOnClickOwner = GetInstanceID(); }
	}

	void Run(List<EventDelegate> list)
	{
		UIEventTrigger previous = current;
		current = this;
		try { EventDelegate.Execute(list); }
		finally { current = previous; }
	}

	void OnPress(bool pressed)
	{
		if (!enabled) return;
		Run(pressed ? onPress : onRelease);
	}

	void OnClick()
	{
		if (!enabled) return;
		Run(onClick);
	}
}
