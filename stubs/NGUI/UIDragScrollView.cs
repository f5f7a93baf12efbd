// Stands in for NGUI's UIDragScrollView (NGUI, the UI library the game was built with, is not here).
// Lets a drag on this object scroll the given scroll view; disabled, the object's drags scroll nothing.
using UnityEngine;

public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;
}
