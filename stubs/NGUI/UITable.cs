// Stands in for NGUI's UITable (NGUI, the UI library the game was built with, is not here).
// Lays its children out in rows of 'columns' cells (0 = one row), each cell as large as the child's widget
// plus padding. repositionNow lays them out at the next Update.
using System.Linq;
using UnityEngine;

public class UITable : MonoBehaviour
{
	public int columns = 0;
	public Vector2 padding = Vector2.zero;
	public bool hideInactive = true;

	bool mReposition;

	public bool repositionNow { get { return mReposition; } set { mReposition = value; } }

	void Start() { Reposition(); }

	void Update()
	{
		if (mReposition) Reposition();
	}

	public void Reposition()
	{
		mReposition = false;
		float x = 0f, y = 0f, rowHeight = 0f;
		int n = 0;
		foreach (Transform t in transform)
		{
			if (hideInactive && !t.gameObject.activeSelf) continue;
			UIWidget w = t.gameObject.GetComponents<UIWidget>().FirstOrDefault();
			float width = (w != null ? w.width : 0) + padding.x * 2f;
			float height = (w != null ? w.height : 0) + padding.y * 2f;
			if (columns > 0 && n > 0 && n % columns == 0)
			{
				x = 0f;
				y -= rowHeight;
				rowHeight = 0f;
			}
			t.localPosition = new Vector3(x + padding.x, y - padding.y, t.localPosition.z);
			x += width;
			rowHeight = Mathf.Max(rowHeight, height);
			n++;
		}
	}
}
