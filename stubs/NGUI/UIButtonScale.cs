// Stands in for NGUI's UIButtonScale (NGUI, the UI library the game was built with, is not here).
// Scales its target while the button is pressed and puts the scale back on release (at once; NGUI tweens it).
using UnityEngine;

public class UIButtonScale : MonoBehaviour
{
	public Transform tweenTarget;
	public Vector3 hover = new Vector3(1.1f, 1.1f, 1.1f);
	public Vector3 pressed = new Vector3(1.05f, 1.05f, 1.05f);
	public float duration = 0.2f;

	Vector3 mScale;
	bool mStarted;

	void Init()
	{
		if (mStarted) return;
		mStarted = true;
		if (tweenTarget == null) tweenTarget = transform;
		mScale = tweenTarget.localScale;
	}

	void OnPress(bool isPressed)
	{
		if (!enabled) return;
		Init();
		tweenTarget.localScale = isPressed ? Vector3.Scale(mScale, pressed) : mScale;
	}
}
