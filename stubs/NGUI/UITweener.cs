// Stands in for NGUI's UITweener (NGUI, the UI library the game was built with, is not here), and its
// AnimationOrTween namespace. A tween moves a value from 'from' to 'to' over 'duration' seconds (after
// 'delay') while it is enabled, frame by frame in Update; at the end it stops (disables itself) and runs
// onFinished with UITweener.current set. PlayForward / PlayReverse start it again in either direction.
using System.Collections.Generic;
using UnityEngine;

namespace AnimationOrTween
{
	public enum Direction { Reverse = -1, Toggle = 0, Forward = 1 }
}

public abstract class UITweener : MonoBehaviour
{
	public static UITweener current;

	public float delay = 0f;
	public float duration = 1f;

	float mFactor = 0f;
	float mAmountPerDelta = 1f;
	float mDelayLeft = -1f;

	List<EventDelegate> mOnFinished;
	int mOnFinishedOwner;
	public List<EventDelegate> onFinished
	{
		get { return NGUIList.Own(this, ref mOnFinished, ref mOnFinishedOwner); }
		set { mOnFinished = value; mOnFinishedOwner = GetInstanceID(); }
	}

	// How far the tween has come, 0 (from) to 1 (to).
	public float tweenFactor { get { return mFactor; } set { mFactor = Mathf.Clamp01(value); } }

	public AnimationOrTween.Direction direction
	{
		get { return mAmountPerDelta < 0f ? AnimationOrTween.Direction.Reverse : AnimationOrTween.Direction.Forward; }
	}

	void OnEnable() { mDelayLeft = delay; }

	void Update()
	{
		if (mDelayLeft > 0f)
		{
			mDelayLeft -= Time.deltaTime;
			if (mDelayLeft > 0f) return;
		}
		float step = duration > 0f ? Time.deltaTime / duration : 1f;
		mFactor = Mathf.Clamp01(mFactor + (mAmountPerDelta >= 0f ? step : -step));
		Sample(mFactor, false);
		bool done = mAmountPerDelta >= 0f ? mFactor >= 1f : mFactor <= 0f;
		if (!done) return;
		enabled = false;
		UITweener previous = current;
		current = this;
		try { EventDelegate.Execute(onFinished); }
		finally { current = previous; }
	}

	public void Sample(float factor, bool isFinished) { OnUpdate(Mathf.Clamp01(factor), isFinished); }

	public void Play(bool forward)
	{
		mAmountPerDelta = forward ? 1f : -1f;
		mDelayLeft = delay;
		enabled = true;
		Update();
	}

	public void PlayForward() { Play(true); }
	public void PlayReverse() { Play(false); }

	public void ResetToBeginning()
	{
		mFactor = mAmountPerDelta < 0f ? 1f : 0f;
		Sample(mFactor, false);
	}

	protected abstract void OnUpdate(float factor, bool isFinished);
}
