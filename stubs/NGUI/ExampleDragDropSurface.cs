// Stands in for NGUI's ExampleDragDropSurface, from NGUI's examples (NGUI, the UI library the game was built
// with, is not here). A surface that drag-and-drop items are dropped onto; items dropped on it place a copy of
// their prefab there, turned to face the surface when rotatePlacedObject is set.
using UnityEngine;

public class ExampleDragDropSurface : MonoBehaviour
{
	public bool rotatePlacedObject = false;
}
