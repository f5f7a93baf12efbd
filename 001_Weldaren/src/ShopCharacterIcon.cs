/*
 * Click handler for a shop character icon: it finds the MenuShopSceneManager on the CenterAnchor
 * object and passes it the instance ID of the icon's first child, as a string.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShopCharacterIcon : MonoBehaviour {
    static Dictionary<string, string> mButtonTable;

	// Use this for initialization
    void Start () {
	}

	// Update is called once per frame
	void Update () {
	
	}

    void OnClick(){
        MenuShopSceneManager mn = 
              (MenuShopSceneManager)GameObject.Find ("CenterAnchor").GetComponent(typeof(MenuShopSceneManager));
        Debug.Log ("** Clicked : "+name+" instaceID: "+this.transform.GetChild(0).gameObject.GetInstanceID());
        mn.onClickCharacterChangeDecisionButton (this.transform.GetChild(0).gameObject.GetInstanceID().ToString());
    }
}
