using UnityEngine;
using Weldaren;

/// <summary>
/// WELDARENシーン ("WeldaRen"、UI Root/CenterAnchor) の管理.
/// シーンの WELDAREN の API を持つ. シーンを抜ける時は SceneResources.ChangeScene が getWeldaren() のウェブソケットを切断する.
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
		weldaren = new WeldarenApi(WeldarenCommon.weldarenPlatformId);
	}

	public WeldarenApi getWeldaren () {
		return weldaren;
	}
}
