/*
 * Copies the serialized sorting layer name and order onto this object's renderer at start, so the
 * Inspector values set its draw order.
 */
using UnityEngine;

public class SetSortingLayer : MonoBehaviour {
	
	[SerializeField]
	private string sortingLayerName;
	public string SortingLayerName {
		get { return sortingLayerName; }
		set { this.sortingLayerName = value; }
	}
	
	[SerializeField]
	private int sortingOrder;
	public int SortingOrder {
		get { return sortingOrder; }
		set { this.sortingOrder = value; }
	}
	
	// Use this for initialization
	void Start () {
		renderer.sortingLayerName = sortingLayerName;
		renderer.sortingOrder = sortingOrder;
	}
}
