/*
 * Passes a click on this icon to the MenuCharacterSceneManager on CenterAnchor, identifying the
 * choice by the instance ID of the icon's first child.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterIcon : MonoBehaviour {

	//--------------------------------
	// Instance                       
	//--------------------------------
	// private
	private static Dictionary<string, string> mButtonTable;	// 「メインボタンみたいなの」の名前とそのほかのボタンの名前の辞書
	
	
	public CharacterIcon()
	{
	}
	
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnClick () {
		Debug.Log("**Clicked : " + name);
		MenuCharacterSceneManager mcsm = (MenuCharacterSceneManager)GameObject.Find("CenterAnchor").GetComponent(typeof(MenuCharacterSceneManager));
		// GetChild(0) throws if the icon has no children, and the ID string is regenerated per
		// run.
		mcsm.onClickCharacterChangeDecisionButton(transform.GetChild(0).gameObject.GetInstanceID().ToString());
	}
	
}
