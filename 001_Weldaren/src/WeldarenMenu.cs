using UnityEngine;
using Weldaren;

/// <summary>
/// WELDARENシーン ("WeldaRen"、UI Root/CenterAnchor) の管理.
/// ログイン (MenuWeldaren / TopMenuManager) で SceneResources に残したキーで WELDAREN の API を再開して持つ.
/// シーンを抜ける時は SceneResources.ChangeScene が getWeldaren() のウェブソケットを切断する.
/// </summary>
public class WeldarenMenu : MonoBehaviour {

	public enum SubScene {
		Top,		// ビュー：WELDAREN
	}

	/// <summary>
	/// ヒントボタン (TopMenuHeader) が参照するサブシーン.
	/// </summary>
	public static SubScene mSubScene;

	WeldarenApi weldaren;

	void Awake () {
		SceneResources sceneResources = GameObject.Find("SceneResources").GetComponent<SceneResources>();

		// MenuWeldaren と同じ設定で作り、ログイン済みのキーで再開する
		weldaren = new WeldarenApi(WeldarenCommon.weldarenPlatformId);
		weldaren.SetContentId(WeldarenCommon.weldarenContentId);
		weldaren.SetVersion("0.0.0", "0.0.0");
		weldaren.SetEndpoint(WeldarenCommon.weldarenHost, 80, 443, true);
		weldaren.Resume(sceneResources.weldarenAccessKey, sceneResources.weldarenCommonKey);
	}

	public WeldarenApi getWeldaren () {
		return weldaren;
	}

	/// <summary>
	/// シーンを抜ける時にウェブソケットを切断する.
	/// </summary>
	void OnDestroy () {
		weldaren.WebSocketClose();
	}
}
