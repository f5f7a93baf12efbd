using UnityEngine;

public class MenuList : MonoBehaviour {
	// Use this for initialization
	void Start ()
	{
		// GetType reports the runtime subclass name; the color tag only renders in the Unity
		// console.
		Debug.Log ("<color=yellow>#########start#########</color> [" + this.GetType ().FullName + "]");
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	public void PushStart ()
	{
		Debug.Log ("########### MenuListStart ###########");

	}
}
