// Stands in for NGUI's UIGrid (NGUI, the UI library the game was built with, is not here).
// Lays its children out in cells of cellWidth x cellHeight, in rows (Horizontal) or columns (Vertical) of
// maxPerLine (0 = one line), starting at the grid's origin and going right and down. Inactive children take no
// cell when hideInactive is set. repositionNow lays them out at the next Update; Reposition() does it now.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical }
	public enum Sorting { None, Alphabetic, Horizontal, Vertical }

	public Arrangement arrangement = Arrangement.Horizontal;
	public Sorting sorting = Sorting.None;
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool hideInactive = true;

	bool mReposition;

	public bool repositionNow { get { return mReposition; } set { mReposition = value; } }

	void Start() { Reposition(); }

	void Update()
	{
		if (mReposition) Reposition();
	}

	// The children that take a cell, in the grid's order.
	public List<Transform> GetChildList()
	{
		List<Transform> list = new List<Transform>();
		foreach (Transform t in transform)
			if (!hideInactive || t.gameObject.activeSelf) list.Add(t);
		switch (sorting)
		{
			case Sorting.Alphabetic: list = list.OrderBy(t => t.name, System.StringComparer.Ordinal).ToList(); break;
			case Sorting.Horizontal: list = list.OrderBy(t => t.localPosition.x).ToList(); break;
			case Sorting.Vertical: list = list.OrderByDescending(t => t.localPosition.y).ToList(); break;
		}
		return list;
	}

	public void Reposition()
	{
		mReposition = false;
		List<Transform> list = GetChildList();
		for (int i = 0; i < list.Count; i++)
		{
			int along = maxPerLine > 0 ? i % maxPerLine : i;
			int across = maxPerLine > 0 ? i / maxPerLine : 0;
			int col = arrangement == Arrangement.Horizontal ? along : across;
			int row = arrangement == Arrangement.Horizontal ? across : along;
			Transform t = list[i];
			t.localPosition = new Vector3(cellWidth * col, -cellHeight * row, t.localPosition.z);
		}
	}

	// Puts the object under the grid and lays the grid out again.
	public void AddChild(Transform trans)
	{
		if (trans == null) return;
		trans.parent = transform;
		Reposition();
	}
}
