/*
 * A press while keys are already held on SceneResources goes straight to the WeldaRen scene.
 * Otherwise the code signs in silently with credentials stored on the game server, or shows the
 * login dialog. A manual login stores the keys, saves the credentials to the game server and
 * checks an achievement; if that achievement is not yet active, it claims it and shows the bonus
 * dialog before moving on. Every failure goes through ErrorHandling, whose onErrorShowLogin flag
 * tells the error dialog's OK button whether to reopen the login dialog.
 */
using UnityEngine;
using LitJson;
using Weldaren;
using System.Collections.Generic;
using Network;

/// <summary>
/// Partner login screen: signs in, stores keys on SceneResources, claims a one-time bonus, then
/// moves to the WeldaRen scene.
/// </summary>
public class MenuWeldaren : MonoBehaviour {

	/// <summary>
	/// Taken from the SceneResources object in Start; it stores the access key, common key and
	/// unique id that ButtonWeldaRen checks, and performs the scene change.
	/// </summary>
	private SceneResources sceneResources;

	GameObject dialogPanel;
	GameObject weldarenLoginDialog;
	GameObject weldarenBonusDialog;
	GameObject weldarenLoadingDialog;
	GameObject commonOkDialog;
	UILabel errorMsg;
	UILabel userId;
	UILabel userPassword;

	WeldarenApi weldaren;


	// Use this for initialization
	void Start () {
		
		// ダイアログ
		dialogPanel = GameObject.Find("DialogPanel");
		// Transform lookups also find inactive children, so these dialogs can start hidden.
		weldarenLoginDialog = dialogPanel.transform.FindChild("WeldaRenLoginDialog").gameObject;
		weldarenBonusDialog = dialogPanel.transform.FindChild("BonusDialog").gameObject;
		weldarenLoadingDialog = dialogPanel.transform.FindChild("LoadingDialog").gameObject;
		commonOkDialog = dialogPanel.transform.FindChild("CommonOkDialog").gameObject;
		errorMsg = commonOkDialog.transform.FindChild("Message").gameObject.GetComponent<UILabel>();

		// Builds the client once per component; it is disposed before each move to the WeldaRen
		// scene.
		if (weldaren == null) {
			weldaren = new WeldarenApi(WeldarenCommon.weldarenPlatformId);
			weldaren.SetContentId(WeldarenCommon.weldarenContentId);
			weldaren.SetVersion("0.0.0", "0.0.0");
			weldaren.SetEndpoint(WeldarenCommon.weldarenHost, 80, 443, true);
		}

		GameObject sceneResourcesObject = GameObject.Find("SceneResources");
		sceneResources = (sceneResourcesObject.GetComponent( typeof( SceneResources ) ) as SceneResources);
	}

	// キャプリンクボタンを押した場合の処理
	public void ButtonWeldaRen(){
		Debug.Log("WELDAREN BUTTON PRESSED!!");
		WeldarenPushFunc.InitFunc();
		WeldarenPushFunc.RegisterDevice();
	
		//weldarenのaccessKey、commonKeyがない場合の処理
		if (string.IsNullOrEmpty(sceneResources.weldarenAccessKey) || sceneResources.weldarenCommonKey == null) {
			string gameUserId = NetworkTask<Auth>.instance.getWeldarenId();
			string gameUserPassword = NetworkTask<Auth>.instance.getWeldarenPassword();
			Debug.Log("WELDAREN BUTTON PRESSED!! KEY NAI");
			if (string.IsNullOrEmpty(gameUserId) || string.IsNullOrEmpty(gameUserPassword)) { // game serverにweldarenの情報がない場合
				Debug.Log("WELDAREN BUTTON PRESSED!! GAME USER NAI");
				weldarenLoginDialog.SetActive(true);
			} else {
				Debug.Log("WELDAREN BUTTON PRESSED!! SILENT LOGIN");
				SilentLogin(gameUserId, gameUserPassword);
			}


		} else {
			weldaren.Dispose();
			sceneResources.ChangeScene("WeldaRen");
		}
	}
	
	public void ButtonWeldaRenLogin(){
		userId = weldarenLoginDialog.transform.FindChild("IdUserVar").gameObject.GetComponent<UILabel>();
		userPassword = weldarenLoginDialog.transform.FindChild("PassWordVar").gameObject.GetComponent<UILabel>();

		Login(userId.text, userPassword.text);
	}

	/// <summary>
	/// Unlike Login, success goes straight to the scene change with no achievement check. Errors
	/// pass silentLogin true, so a 53001 also clears the credentials stored on the game server.
	/// </summary>
	public void SilentLogin (string userId, string userPassword){
		weldarenLoadingDialog.SetActive(true); // ローディング更新用（別処理に置き換えてもよい）

		// Weldaren認証
		weldaren.Auth(
			userId, // ユーザーID
			userPassword, // パラメータ
			WeldarenCommon.weldarenContentUserId, // コンテンツ独自ユーザーID（任意）
			WeldarenCommon.weldarenDeviceId, // デバイスID
			delegate(WeldarenResult result) {
				if(result.Code == 200) {
					JsonData data = JsonMapper.ToObject(result.Response);
					// HTTP 200 alone is not success; only a body code of 20000 is, and any other
					// body code goes to ErrorHandling.
					if ((int)data["code"] == 20000) {
						sceneResources.weldarenAccessKey= weldaren.GetAccessKey();
						sceneResources.weldarenCommonKey = weldaren.GetCommonKey();
						sceneResources.weldarenUniqueId = (string)data["unique_id"];
						weldaren.Dispose();
						sceneResources.ChangeScene("WeldaRen");
					} else {
						ErrorHandling((int)data["code"], true);
					}
				} else {
					Debug.Log("silent login http error : " + result.Code);
					Debug.Log("silent login http error : " + result.Error);
					ErrorHandling(result.Code, true);
				}
		});
	}

	/// <summary>
	/// The login dialog is hidden here and comes back only through ButtonErrorDialogOk when
	/// ErrorHandling sets onErrorShowLogin.
	/// </summary>
	public void Login(string userId, string userPassword) { // weldarenログイン処理

		weldarenLoadingDialog.SetActive(true); // ローディング更新用（別処理に置き換えてもよい）
		weldarenLoginDialog.SetActive(false);

		Debug.Log ("login!!!!");
		// Weldaren認証
		weldaren.Auth(
			userId, // ユーザーID
			userPassword, // パラメータ
			WeldarenCommon.weldarenContentUserId, // コンテンツ独自ユーザーID（任意）
			WeldarenCommon.weldarenDeviceId, // デバイスID
			delegate(WeldarenResult result) {
				Debug.Log ("auth pass!!!!");
				if(result.Code == 200) {
					JsonData data = JsonMapper.ToObject(result.Response);
					if ((int)data["code"] == 20000) {
						Debug.Log("auth ok!");
						sceneResources.weldarenAccessKey= weldaren.GetAccessKey();
						sceneResources.weldarenCommonKey = weldaren.GetCommonKey();
						sceneResources.weldarenUniqueId = (string)data["unique_id"];

						// Saves the entered credentials to the game server so later presses can
						// use SilentLogin; a true callback value continues to the achievement
						// check.
						StartCoroutine(NetSequence.instance.setWeldaren(userId, userPassword, delegate(bool errorFlg) {
							if (errorFlg == true)
							{
								Debug.Log("game server user set ok!");
								Dictionary<string, System.Object> options = new Dictionary<string, System.Object>(){{"content_id","APP_CALLERO"}};
								weldaren.Get("/content/achievement", options, 
								            delegate(WeldarenResult result2) {
									if(result2.Code == 200) {
										JsonData achievementData = JsonMapper.ToObject(result2.Response);
										if ((int)achievementData["code"] == 20000) {
											Debug.Log("achievement get ok!");
											
											string achievementStr = (string)achievementData["achievement"];
											// A true flag means 33 is not active in
											// achievementStr, so the bonus is claimed; false goes
											// straight to the scene.
											bool achievementFlag = WeldarenCommon.checkNotActiveAchievement(33, achievementStr);
											Debug.Log("Achievement get");
											
											if (achievementFlag) {
												Debug.Log ("Achievement set!! unique id; " + sceneResources.weldarenUniqueId);
												StartCoroutine(NetSequence.instance.achievementWeldarenLogin(1L, // アイテムID
												                                                            sceneResources.weldarenUniqueId, // weldarenユーザーID
												                                                            delegate(bool result3) {
													if (result3) {
														Debug.Log ("Achievement set success!");
														// The scene does not change here; ButtonBonusOk does
														// that after the player closes the bonus dialog.
														weldarenBonusDialog.SetActive(true);
														weldarenLoadingDialog.SetActive(false);
													} else {
														Debug.Log ("Achievement set error!");
														// Failures after sign-in drop both keys and the
														// server copy of the credentials, so the next press
														// starts again from the login dialog; -1 gets
														// ErrorHandling's default message.
														sceneResources.weldarenAccessKey = null;
														sceneResources.weldarenCommonKey = null;
														NetworkTask<Auth>.instance.setWeldaren(null, null);
														ErrorHandling(-1, false);
													}
												}, true));
											}
											//Achievement flag
											else {
												Debug.Log ("achievement alreasy achieved!!");
												weldaren.Dispose();
												sceneResources.ChangeScene("WeldaRen");
											}
										} else {
											sceneResources.weldarenAccessKey = null;
											sceneResources.weldarenCommonKey = null;
											NetworkTask<Auth>.instance.setWeldaren(null, null);
											ErrorHandling((int)achievementData["code"], false);
										}
									} else {
										sceneResources.weldarenAccessKey = null;
										sceneResources.weldarenCommonKey = null;
										NetworkTask<Auth>.instance.setWeldaren(null, null);
										ErrorHandling(result2.Code, false);
									}
								});
							} else {
								// This path clears the keys but leaves the credentials on the game
								// server as they were.
								sceneResources.weldarenAccessKey = null;
								sceneResources.weldarenCommonKey = null;
								ErrorHandling(-1, false);
							}
						}, true));
					} else {
						Debug.Log("-------------- Weldaren Loginエラー表示開始 --------------");
						Debug.Log((int)data["code"]);

						ErrorHandling((int)data["code"], false);
						Debug.Log("-------------- Weldaren Loginエラー表示終了 --------------");

					}
				} else {
					ErrorHandling(result.Code, false);
				}
		});
	}
	
	/// <summary>
	/// Set by ErrorHandling and read by ButtonErrorDialogOk; true reopens the login dialog after
	/// the error is dismissed.
	/// </summary>
	bool onErrorShowLogin;
	
	public void ErrorHandling(int errorCode, bool silentLogin) {
		string msg;
	
		// Only 53001 sets the reopen flag; 291 and every other code, including HTTP codes and -1,
		// leave the login dialog closed.
		switch (errorCode) {
		case 53001://パスワード違い、ユーザーID異常
			if (silentLogin == true) {
				//GSに保存されているweldarenの情報の更新
				Debug.Log("silent error!");
				NetworkTask<Auth>.instance.setWeldaren(null, null);
				onErrorShowLogin = true;
				msg = "エラーが発生しましたので再認証をお願いします";
			} else {
				onErrorShowLogin = true;
				msg = "ユーザー/PASSは間違っている";
			}
			break;
		//weldarenメンテ中
		case 291:
			onErrorShowLogin = false;
			msg = "メンテ中";
			break;
		default:
			onErrorShowLogin = false;
			msg = "エラーが発生しましたの。数分後改めて試して";
			break;
		}
		DisplayErrorDialog(msg);
	}
	
	/// <summary>
	/// Hides the loading dialog and shows the OK dialog carrying msg.
	/// </summary>
	public void DisplayErrorDialog(string msg) {
		errorMsg.text = msg;
		weldarenLoadingDialog.SetActive(false);
		commonOkDialog.SetActive(true);
	}
	
	public void ButtonErrorDialogOk(){
		commonOkDialog.SetActive(false);
		if (onErrorShowLogin){
			weldarenLoginDialog.SetActive(true);
		}
	}

	public void ButtonWeldarenCancel(){
		weldarenLoginDialog.SetActive(false);
	}

	public void ButtonWeldarenCOG() {
		Application.OpenURL("http://portal.example/");
	}

	public void ButtonWeldarenHelp() {
		Application.OpenURL("http://portal.example/help");
	}

	/// <summary>
	/// Last step of a first login that claimed the bonus.
	/// </summary>
	public void ButtonBonusOk() {
		weldaren.Dispose();
		sceneResources.ChangeScene("WeldaRen");
	}
}
