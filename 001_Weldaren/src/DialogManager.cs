/*
 * Fills the character list dialog: Start finds the Grid and gets a button table from ViewCommon,
 * and createButton makes a CharacterIcon button whose ButtonScript adds the named icon to that
 * grid and table.
 */
using UnityEngine;
using System.Collections.Generic;

public class DialogManager : MonoBehaviour 
{
	/// <summary>
	/// Static, so the list is shared by every instance and kept across scene loads.
	/// </summary>
	private static List<GameObject> mIconList = new List<GameObject>(); // キャラクター一覧
	
	private static Dictionary<string, string> mButtonTable;
	public GameObject mGrid ;
	
	void Start()
	{
		Debug.Log("<color=yellow>#########start#########</color> [" + this.GetType().FullName + "]");

		mGrid 		 = transform.Find ("CharacterListDialog/Grid").gameObject;

		mButtonTable = ViewCommon.addFighterIconToTarget( "Ich","CharacterIcon/CharacterIcon", "CharacterIcon/", mGrid, mIconList, false );
	}
	
	void Update()
	{
	}
	
	/// <summary>
	/// Relies on Start having run, since it uses the mGrid and mButtonTable set there.
	/// </summary>
	public void createButton( string IconName ){
		GameObject IconButton = Instantiate ( Resources.Load ("CharacterIcon/CharacterIcon")) as GameObject;
		IconButton.name = IconName;
		ButtonScript CharacterIcon = IconButton.GetComponent<ButtonScript>();
		CharacterIcon.SetUp( IconButton, IconName, mGrid, mButtonTable);
	}
	
	public void dialogClose(){
		Debug.Log ("Dialog Close!!!");
	}
}
