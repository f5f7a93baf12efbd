using UnityEngine;

public class CharacterBuyManager : MonoBehaviour {

	public CharacterBuyManager()
	{
		
	}
	
	// Use this for initialization
	void Start () {
		Debug.Log("CharacterBuyManager");
	}
	
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// Opens the character change dialog through the MenuShopSceneManager on CenterAnchor; that
	/// component must be present or the call throws.
	/// </summary>
	public void SelectCharacterDialog() {
		GameObject ca = GameObject.Find("CenterAnchor").gameObject;
		MenuShopSceneManager scene = ca.GetComponent(typeof(MenuShopSceneManager)) as MenuShopSceneManager;
		scene.GetComponent<MenuShopSceneManager>().onClickCharacterChangeButton();
	}
}
