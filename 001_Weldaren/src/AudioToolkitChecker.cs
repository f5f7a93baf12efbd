/*
 * Draws an IMGUI debug panel that drives the audio wrapper by hand. It shows the current BGM ID
 * and playback time, and has buttons to stop BGM or the other sounds and to play two test tracks
 * from the start, from a resumed position, or from the current track's time. Every rect is a
 * fraction of the screen size, so the panel scales with resolution. All actions go through
 * AudioToolkitRequest, so the buttons have no effect until a manager has been registered there.
 */
using UnityEngine;

/// <summary>AudioToolkit の挙動を確認するための Demo ボタンを生成します。</summary>
public class AudioToolkitChecker : MonoBehaviour
{
	#region MonoBehaviour のメソッド

	void Start()
	{
	}

	void Update()
	{
	}

	/// <summary>
	/// OnGUI can run several times per frame, so the BGM info and its optional log line are fetched
	/// on every pass.
	/// </summary>
	void OnGUI()
	{
		var current_bgm_info = AudioToolkitRequest.GetCurrentBgmInfo();

		// BGM情報
		if (GUI.Button(new Rect(Screen.width * 1/10, Screen.height * 1/10, Screen.width * 1/10, Screen.height * 1/10), "BGM")) { }
		// Rects are x, y, width and height computed in integer math. At 1000x500 this label sits
		// at (300, 50) and is 400x50.
		GUI.Label(new Rect(Screen.width * 3/10, Screen.height * 1/10, Screen.width * 4/10, Screen.height * 1/10), "BGM : " + current_bgm_info.ID + " , Time : " + current_bgm_info.Time);

		// 直前のBGMを停止
		if (GUI.Button(new Rect(Screen.width * 9/10, Screen.height * 1/10, Screen.width * 1/10, Screen.height * 1/10), "Stop")) {
			AudioToolkitRequest.StopBGM(0f);
		}

		// 通常再生
		if (GUI.Button(new Rect(Screen.width * 2/10, Screen.height * 2/10, Screen.width * 2/10, Screen.height * 1/10), "BGM TestBGM1")) {
			AudioToolkitRequest.PlayBGM("TestBGM1", false);
		}
		if (GUI.Button(new Rect(Screen.width * 4/10, Screen.height * 2/10, Screen.width * 2/10, Screen.height * 1/10), "BGM TestBGM2")) {
			AudioToolkitRequest.PlayBGM("TestBGM2", false);
		}

		// 前回停止位置から再生
		if (GUI.Button(new Rect(Screen.width * 2/10, Screen.height * 3/10, Screen.width * 2/10, Screen.height * 1/10), "BGM TestBGM1 (前回位置)")) {
			// Passing true selects the overload that forwards continuous as true to the
			// controller's PlayMusic.
			AudioToolkitRequest.PlayBGM("TestBGM1", false, true);
		}
		if (GUI.Button(new Rect(Screen.width * 4/10, Screen.height * 3/10, Screen.width * 2/10, Screen.height * 1/10), "BGM TestBGM2 (前回位置)")) {
			AudioToolkitRequest.PlayBGM("TestBGM2", false, true);
		}
		
		// 直前のBGMの現在位置から再生
		if (GUI.Button(new Rect(Screen.width * 2/10, Screen.height * 4/10, Screen.width * 2/10, Screen.height * 1/10), "BGM TestBGM1 (継続位置)")) {
			// Starts the new track at the old track's current time. The manager ignores a request
			// for the track already playing unless force is set, so pressing TestBGM1 while
			// TestBGM1 plays changes nothing.
			AudioToolkitRequest.PlayBGM("TestBGM1", false, current_bgm_info.Time);
		}
		if (GUI.Button(new Rect(Screen.width * 4/10, Screen.height * 4/10, Screen.width * 2/10, Screen.height * 1/10), "BGM TestBGM2 (継続位置)")) {
			AudioToolkitRequest.PlayBGM("TestBGM2", false, current_bgm_info.Time);
		}

		// SE情報
		if (GUI.Button(new Rect(Screen.width * 1/10, Screen.height * 6/10, Screen.width * 1/10, Screen.height * 1/10), "SE")) { }

		// すべてのSEを停止
		if (GUI.Button(new Rect(Screen.width * 9/10, Screen.height * 6/10, Screen.width * 1/10, Screen.height * 1/10), "Stop")) {
			// Stops every playing object except the one carrying the manager's last BGM ID.
			AudioToolkitRequest.StopSE(0f);
		}

		// 通常再生
		if (GUI.Button(new Rect(Screen.width * 2/10, Screen.height * 7/10, Screen.width * 2/10, Screen.height * 1/10), "SE TestGroup1")) {
			// Only the ID is given; PlaySE's optional extra arguments stay null.
			AudioToolkitRequest.PlaySE("TestSEGroup1");
		}
		if (GUI.Button(new Rect(Screen.width * 4/10, Screen.height * 7/10, Screen.width * 2/10, Screen.height * 1/10), "SE TestGroup2")) {
			AudioToolkitRequest.PlaySE("TestSEGroup2");
		}
		if (GUI.Button(new Rect(Screen.width * 6/10, Screen.height * 7/10, Screen.width * 2/10, Screen.height * 1/10), "SE TestGroup3")) {
			AudioToolkitRequest.PlaySE("TestSEGroup3");
		}
	}

	#endregion
}
