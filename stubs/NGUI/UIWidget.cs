// Stands in for NGUI's UIWidget (NGUI, the UI library the game was built with, is not here).
// A drawn rectangle: colour and alpha, size, depth and pivot. Nothing is drawn here; the widget keeps its values.
using System.Linq;
using UnityEngine;

public class UIWidget : UIRect
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected Pivot mPivot = Pivot.Center;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;
	[SerializeField] protected int mDepth;

	public virtual Color color { get { return mColor; } set { mColor = value; } }
	public override float alpha
	{
		get { return mColor.a; }
		set { Color c = mColor; c.a = value; color = c; }
	}
	public virtual int width { get { return mWidth; } set { mWidth = value; } }
	public virtual int height { get { return mHeight; } set { mHeight = value; } }
	public int depth { get { return mDepth; } set { mDepth = value; } }
	public Pivot pivot { get { return mPivot; } set { mPivot = value; } }

	// Where the pivot sits in the rectangle: x from the left (0..1), y from the bottom (0..1).
	public Vector2 pivotOffset
	{
		get
		{
			int p = (int)mPivot;
			return new Vector2((p % 3) * 0.5f, 1f - (p / 3) * 0.5f);
		}
	}

	// The rectangle in the widget's own space around its pivot: (left, bottom, right, top).
	public virtual Vector4 drawingDimensions
	{
		get
		{
			Vector2 o = pivotOffset;
			float x0 = -o.x * mWidth;
			float y0 = -o.y * mHeight;
			return new Vector4(x0, y0, x0 + mWidth, y0 + mHeight);
		}
	}

	// Sides of an anchor target in the given space: a widget's rectangle, or the point where any other object is.
	static void GetSides(Transform target, Transform space, out float left, out float bottom, out float right, out float top)
	{
		UIWidget w = target.gameObject.GetComponents<UIWidget>().FirstOrDefault();
		Vector4 d = w != null ? w.drawingDimensions : Vector4.zero;
		Vector3 a = target.TransformPoint(new Vector3(d.x, d.y, 0f));
		Vector3 b = target.TransformPoint(new Vector3(d.z, d.w, 0f));
		if (space != null) { a = space.InverseTransformPoint(a); b = space.InverseTransformPoint(b); }
		left = a.x; bottom = a.y; right = b.x; top = b.y;
	}

	protected override void OnAnchor()
	{
		Transform space = transform.parent;
		Vector3 pos = transform.localPosition;
		Vector2 po = pivotOffset;
		float l, b, r, t;
		if (leftAnchor.target != null && rightAnchor.target != null)
		{
			GetSides(leftAnchor.target, space, out l, out b, out r, out t);
			float left = Mathf.Lerp(l, r, leftAnchor.relative) + leftAnchor.absolute;
			GetSides(rightAnchor.target, space, out l, out b, out r, out t);
			float right = Mathf.Lerp(l, r, rightAnchor.relative) + rightAnchor.absolute;
			mWidth = Mathf.RoundToInt(right - left);
			pos.x = left + po.x * (right - left);
		}
		if (bottomAnchor.target != null && topAnchor.target != null)
		{
			GetSides(bottomAnchor.target, space, out l, out b, out r, out t);
			float bottom = Mathf.Lerp(b, t, bottomAnchor.relative) + bottomAnchor.absolute;
			GetSides(topAnchor.target, space, out l, out b, out r, out t);
			float top = Mathf.Lerp(b, t, topAnchor.relative) + topAnchor.absolute;
			mHeight = Mathf.RoundToInt(top - bottom);
			pos.y = bottom + po.y * (top - bottom);
		}
		transform.localPosition = pos;
	}
}
