// Stands in for NGUI's UIScrollView (NGUI, the UI library the game was built with, is not here).
// The view that a finger drags to scroll the content under a clipping panel. Nothing is dragged here, so the
// view stays where it started; ResetPosition() puts it back there (panel clip offset zero, position as at start).
using System.Linq;
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	[SerializeField] Vector3 mStartPosition;
	[SerializeField] bool mStartKnown;

	void Awake() { Remember(); }

	void Remember()
	{
		if (mStartKnown) return;
		mStartKnown = true;
		mStartPosition = transform.localPosition;
	}

	public void ResetPosition()
	{
		Remember();
		transform.localPosition = mStartPosition;
		UIPanel panel = gameObject.GetComponents<UIPanel>().FirstOrDefault();
		if (panel != null) panel.clipOffset = Vector2.zero;
	}
}
