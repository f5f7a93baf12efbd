/*
 * Builds one character icon button: SetUp instantiates the icon prefab named by IconName inside
 * the button, moves the button into the grid and records the new icon in the shared table.
 */
using UnityEngine;
using System.Collections.Generic;

public class ButtonScript : MonoBehaviour
{

	void Start()
	{
		Debug.Log("<color=yellow>#########start#########</color> [" + this.GetType().FullName + "]");
	}
	
	void Update()
	{
	}
	
	private void OnClick(){
	}
	
	public void SetUp(GameObject IconButton, string IconName, GameObject mGrid,  Dictionary<string, string> mButtonTable ){
		Debug.Log(IconName + " : SET!!!");
		GameObject Ich = Instantiate ( Resources.Load ("CharacterIcon/" + IconName)) as GameObject;
		Ich.transform.parent = IconButton.transform;
		IconButton.transform.parent = mGrid.transform;
		// Reparenting keeps the world scale, so the local scale is set back to 1.
		IconButton.transform.localScale = new Vector3(1f,1f,1f) ;
		
		// Keyed by the icon's instance id; the value is the clone's name.
		mButtonTable.Add(Ich.GetInstanceID().ToString(), Ich.name);
	}
}
