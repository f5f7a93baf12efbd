// Stands in for NGUI's UIDragDropItem (NGUI, the UI library the game was built with, is not here), in the
// form of the NGUI 3 releases that the game's items derive from (OnDragDropMove takes a Vector3).
// An item that a finger drags: OnDragStart starts the drag (OnDragDropStart), each OnDrag moves it
// (OnDragDropMove), OnDragEnd drops it on the object under the finger, UICamera.hoveredObject
// (OnDragDropRelease). By default the item is carried under UIDragDropRoot.root while it is dragged and is put
// under the UIDragDropContainer it is dropped on, or back where it came from. UICamera.DragDrop does it.
using UnityEngine;

public class UIDragDropItem : MonoBehaviour
{
	protected Transform mTrans;
	protected Transform mParent;
	protected Collider mCollider;
	protected UIButton mButton;
	protected UIRoot mRoot;
	protected UIGrid mGrid;
	protected UITable mTable;
	protected int mTouchID = int.MinValue;
	protected UIDragScrollView mDragScrollView;

	// The drag that this object is in belongs to this object only: Instantiate copies every field, but a copy
	// (as in Unity, which copies only the inspector's fields) starts with no drag of its own.
	int mStateOwner;

	void OwnState()
	{
		int id = GetInstanceID();
		if (mStateOwner == id) return;
		if (mStateOwner != 0) mTouchID = int.MinValue;
		mStateOwner = id;
	}

	protected virtual void Start()
	{
		OwnState();
		mTrans = transform;
		mCollider = GetComponent<Collider>();
		mButton = GetComponent<UIButton>();
		mDragScrollView = GetComponent<UIDragScrollView>();
	}

	void OnDragStart()
	{
		OwnState();
		if (!enabled || mTouchID != int.MinValue) return;
		if (mTrans == null) Start();
		OnDragDropStart();
	}

	void OnDrag(Vector2 delta)
	{
		OwnState();
		if (!enabled || mTouchID != UICamera.currentTouchID) return;
		OnDragDropMove((Vector3)delta);
	}

	void OnDragEnd()
	{
		OwnState();
		if (!enabled || mTouchID != UICamera.currentTouchID) return;
		OnDragDropRelease(UICamera.hoveredObject);
	}

	// The drag starts: the item stops taking taps, leaves its grid for the drag root and the grid closes up.
	protected virtual void OnDragDropStart()
	{
		if (mDragScrollView != null) mDragScrollView.enabled = false;
		if (mButton != null) mButton.isEnabled = false;
		else if (mCollider != null) mCollider.enabled = false;

		mTouchID = UICamera.currentTouchID;
		mParent = mTrans.parent;
		mRoot = NGUITools.FindInParents<UIRoot>(mParent);
		mGrid = NGUITools.FindInParents<UIGrid>(mParent);
		mTable = NGUITools.FindInParents<UITable>(mParent);

		if (UIDragDropRoot.root != null) mTrans.parent = UIDragDropRoot.root;
		Vector3 pos = mTrans.localPosition;
		pos.z = 0f;
		mTrans.localPosition = pos;

		TweenPosition tp = GetComponent<TweenPosition>();
		if (tp != null) tp.enabled = false;
		SpringPosition sp = GetComponent<SpringPosition>();
		if (sp != null) sp.enabled = false;

		NGUITools.MarkParentAsChanged(gameObject);
		if (mTable != null) mTable.repositionNow = true;
		if (mGrid != null) mGrid.repositionNow = true;
	}

	// The finger moves: the item follows.
	protected virtual void OnDragDropMove(Vector3 delta)
	{
		mTrans.localPosition += delta;
	}

	// The finger lifts over the surface: the item goes under the container there (its reparentTarget, or the
	// container itself), or back to where it came from; it takes taps again and its grid is laid out again.
	protected virtual void OnDragDropRelease(GameObject surface)
	{
		mTouchID = int.MinValue;
		if (mButton != null) mButton.isEnabled = true;
		else if (mCollider != null) mCollider.enabled = true;

		UIDragDropContainer container = surface ? NGUITools.FindInParents<UIDragDropContainer>(surface) : null;
		if (container != null)
		{
			mTrans.parent = container.reparentTarget != null ? container.reparentTarget : container.transform;
			Vector3 pos = mTrans.localPosition;
			pos.z = 0f;
			mTrans.localPosition = pos;
		}
		else mTrans.parent = mParent;

		mParent = mTrans.parent;
		mGrid = NGUITools.FindInParents<UIGrid>(mParent);
		mTable = NGUITools.FindInParents<UITable>(mParent);

		if (mDragScrollView != null) mDragScrollView.enabled = true;
		NGUITools.MarkParentAsChanged(gameObject);
		if (mTable != null) mTable.repositionNow = true;
		if (mGrid != null) mGrid.repositionNow = true;
	}
}
