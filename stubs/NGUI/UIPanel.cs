// Stands in for NGUI's UIPanel (NGUI, the UI library the game was built with, is not here).
// The panel that draws the widgets under it, clipped to a region: its alpha, its clip region
// (x, y = centre, z, w = width, height) and the offset by which a scroll view has moved the clipping.
using UnityEngine;

public class UIPanel : UIRect
{
	[SerializeField] float mAlpha = 1f;
	[SerializeField] Vector4 mClipRange = new Vector4(0f, 0f, 300f, 200f);
	[SerializeField] Vector2 mClipOffset = Vector2.zero;

	public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }
	public Vector4 baseClipRegion { get { return mClipRange; } set { mClipRange = value; } }
	public Vector2 clipOffset { get { return mClipOffset; } set { mClipOffset = value; } }
}
