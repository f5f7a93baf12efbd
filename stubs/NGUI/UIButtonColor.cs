// Stands in for NGUI's UIButtonColor (NGUI, the UI library the game was built with, is not here).
// Tints a widget by the button's state: its default colour, hover, pressed and disabled colours.
// NGUI fades between them; here the colour is set at once.
using System.Linq;
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
	public enum State { Normal, Hover, Pressed, Disabled }

	public GameObject tweenTarget;
	public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
	public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);
	public Color disabledColor = Color.grey;
	public float duration = 0.2f;

	[SerializeField] Color mDefaultColor = Color.white;
	[SerializeField] bool mInitDone;
	State mState = State.Normal;
	UIWidget mWidget;

	// The colour of the widget when nothing touches the button (taken from the widget at first use).
	public Color defaultColor
	{
		get { Init(); return mDefaultColor; }
		set
		{
			Init();
			mDefaultColor = value;
			if (mState == State.Normal) Apply();
		}
	}

	public State state { get { return mState; } set { SetState(value); } }

	void Init()
	{
		if (tweenTarget == null) tweenTarget = gameObject;
		if (mWidget == null) mWidget = tweenTarget.GetComponents<UIWidget>().FirstOrDefault();
		if (mInitDone) return;
		mInitDone = true;
		if (mWidget != null) mDefaultColor = mWidget.color;
	}

	public virtual void SetState(State s)
	{
		Init();
		mState = s;
		Apply();
	}

	void Apply()
	{
		if (mWidget == null) return;
		switch (mState)
		{
			case State.Hover: mWidget.color = hover; break;
			case State.Pressed: mWidget.color = pressed; break;
			case State.Disabled: mWidget.color = disabledColor; break;
			default: mWidget.color = mDefaultColor; break;
		}
	}

	protected virtual void OnPress(bool isPressed)
	{
		if (!enabled) return;
		SetState(isPressed ? State.Pressed : State.Normal);
	}
}
