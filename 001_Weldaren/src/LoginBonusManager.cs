/*
 * On start it creates four text labels from the FontManager prefab. Each label shows the "jp"
 * entry of its own message key from SystemMessage.json and is placed at its own position. OnGUI
 * draws a centered button labelled with another message. Clicking it changes to the TopMenu scene
 * through the SceneResources object.
 */
using UnityEngine;
using System.Collections.Generic;

public class LoginBonusManager : MonoBehaviour {

	public FontManager FontManagerPrefab;

	// Use this for initialization
	void Start () {
		 
		// If a label cannot be created, that label and every later one are skipped.
		FontManager fontManager = (FontManager)Instantiate (FontManagerPrefab);
		if (fontManager == null)
				return;

		// テキスト取得
		JsonManager.Create ("SystemMessage.json", "message", null);
		// Each message entry is a dictionary keyed by language, and only its "jp" text is read.
		Dictionary<string, object> msg = JsonManager.GetDictionary ("SYSTEM_MSG_TEST_04");

		fontManager.SetFontText (msg ["jp"].ToString ()); // 表示テキストを設定する
		fontManager.SetFontPosition (0, 300);


		FontManager fontManager02 = (FontManager)Instantiate (FontManagerPrefab);
		if (fontManager02 == null)
				return;

		// テキスト取得
		JsonManager.Create ("SystemMessage.json", "message", null);
		msg = JsonManager.GetDictionary ("SYSTEM_MSG_TEST_01");
		
		fontManager02.SetFontText (msg ["jp"].ToString ()); // 表示テキストを設定する
		fontManager02.SetFontPosition (0, 30);


		FontManager fontManager03 = (FontManager)Instantiate (FontManagerPrefab);
		if (fontManager03 == null)
				return;

		// テキスト取得
		JsonManager.Create ("SystemMessage.json", "message", null);
		msg = JsonManager.GetDictionary ("SYSTEM_MSG_TEST_02");

		fontManager03.SetFontText (msg ["jp"].ToString ()); // 表示テキストを設定する
		fontManager03.SetFontPosition (50, 60);


		FontManager fontManager04 = (FontManager)Instantiate (FontManagerPrefab);
		if (fontManager04 == null)
				return;

		// テキスト取得
		JsonManager.Create ("SystemMessage.json", "message", null);
		msg = JsonManager.GetDictionary ("SYSTEM_MSG_TEST_03");

		fontManager04.SetFontText (msg ["jp"].ToString ()); // 表示テキストを設定する
		fontManager04.SetFontPosition (0, 130);
	}

	void Update () 
	{

	}

	void OnGUI()
	{

		// OnGUI can run several times per frame, and the message is loaded again on each call.
		JsonManager.Create ("SystemMessage.json", "message", null);
		Dictionary<string, object> msg = JsonManager.GetDictionary ("SYSTEM_MSG_TEST_05");

		int ButtonX = 180;
		int ButtonY = 45;
		// The 180-wide button is centered horizontally by subtracting half its width. Its top edge
		// sits at the vertical center, so the button lies just below the middle of the screen.
		// Example: a 1080-wide screen puts its left edge at 450.
		int ButtonCenterX = (int)(Screen.width / 2f) - (ButtonX / 2);
		int ButtonCenterY = (int)(Screen.height / 2f);
		if (GUI.Button (new Rect (ButtonCenterX, ButtonCenterY, ButtonX, ButtonY), msg ["jp"].ToString ())) {
			GameObject sceneResources = GameObject.Find("SceneResources");
			// If no SceneResources object exists, the click does nothing.
			if( sceneResources != null )
			{
				SceneResources sr = sceneResources.GetComponent(typeof(SceneResources)) as SceneResources;
				sr.ChangeScene("TopMenu");
			}
		}
	}


}
