// Stands in for NGUI's UIDragDropContainer and UIDragDropRoot (NGUI, the UI library the game was built with,
// is not here). A container takes the drag-and-drop items dropped on it (or on anything under it) as children
// of reparentTarget (or of itself). The drag-and-drop root is where an item is carried while it is dragged.
using UnityEngine;

public class UIDragDropContainer : MonoBehaviour
{
	public Transform reparentTarget;
}

public class UIDragDropRoot : MonoBehaviour
{
	public static Transform root;

	void OnEnable() { root = transform; }
	void OnDisable() { if (root == transform) root = null; }
}
