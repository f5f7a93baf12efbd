// Stands in for NGUI's UICenterOnChild (NGUI, the UI library the game was built with, is not here).
// Springs a scroll view so that one child of its grid sits in the centre; a drag farther than
// nextPageThreshold pixels moves to the next child. It keeps its settings; nothing is dragged here.
using UnityEngine;

public class UICenterOnChild : MonoBehaviour
{
	public float springStrength = 8f;
	public float nextPageThreshold = 0f;
}
