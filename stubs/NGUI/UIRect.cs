// Stands in for NGUI's UIRect (NGUI, the UI library the game was built with, is not here).
// The base of widgets and panels: an alpha, and four anchors that tie the rectangle's sides to other objects.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	// One side's anchor: the side sits at 'relative' across the target (0 = its left/bottom, 1 = its right/top)
	// plus 'absolute' pixels.
	public class AnchorPoint
	{
		public Transform target;
		public float relative;
		public int absolute;
		public AnchorPoint() { }
		public AnchorPoint(float relative) { this.relative = relative; }
		internal AnchorPoint Copy() { return new AnchorPoint(relative) { target = target, absolute = absolute }; }
	}

	AnchorPoint mLeft = new AnchorPoint(0f);
	AnchorPoint mRight = new AnchorPoint(1f);
	AnchorPoint mBottom = new AnchorPoint(0f);
	AnchorPoint mTop = new AnchorPoint(1f);
	int mAnchorOwner;

	// Instantiate copies fields as they are; a copy gets its own anchors, as in Unity.
	void OwnAnchors()
	{
		int id = GetInstanceID();
		if (mAnchorOwner == id) return;
		if (mAnchorOwner != 0)
		{
			mLeft = mLeft.Copy();
			mRight = mRight.Copy();
			mBottom = mBottom.Copy();
			mTop = mTop.Copy();
		}
		mAnchorOwner = id;
	}

	public AnchorPoint leftAnchor { get { OwnAnchors(); return mLeft; } }
	public AnchorPoint rightAnchor { get { OwnAnchors(); return mRight; } }
	public AnchorPoint bottomAnchor { get { OwnAnchors(); return mBottom; } }
	public AnchorPoint topAnchor { get { OwnAnchors(); return mTop; } }

	public bool isAnchored { get { OwnAnchors(); return mLeft.target || mRight.target || mBottom.target || mTop.target; } }

	public abstract float alpha { get; set; }

	// Takes the anchors as they are now set (targets and offsets) and places the rectangle by them.
	public void ResetAnchors() { UpdateAnchors(); }

	// Places the rectangle by its anchors.
	public void UpdateAnchors()
	{
		OwnAnchors();
		if (isAnchored) OnAnchor();
	}

	protected virtual void OnAnchor() { }

	// The widgets under an object whose parent changed: nothing is cached by parent here, so there is
	// nothing to find again.
	public virtual void ParentHasChanged() { }
}
