/*
 * Drives the data transfer screens: a set of dialogs under DialogPanel that let a player save
 * progress or restore it on another device, either with a transfer code or with a WELDAREN
 * account. Start resolves each dialog and label once and builds the WeldarenApi client. The string
 * field twoChooseDialogType ("device", "load" or "save") then decides what the two chooser
 * buttons, the login button and the completion button do. Network work runs through NetSequence
 * coroutines and WeldarenApi callbacks, which chain into one another and end in the completion,
 * bonus or error dialog, and in some paths in a switch to the Download scene. errorHandling maps
 * server and local codes to texts and sets onErrorShowLogin, which decides whether the error
 * dialog's OK reopens the login dialog, while Update routes the back, home and menu keys to the
 * same handlers as the on-screen buttons.
 */
using UnityEngine;
using System.Collections;
using LitJson;
using System;
using Network;

public class DataTransfer : MonoBehaviour
{
    /// <summary>
    /// These dialog objects are children of DialogPanel, looked up by name once in Start.
    /// hideAllDialogs deactivates all of them, and the back-key handling picks among them by the
    /// same names.
    /// </summary>
    GameObject dialogPanel;
    GameObject twoChooseSelectDialog;
    GameObject codeInfoDialog;
    GameObject completionDialog;
    GameObject transferDialog;
    GameObject cogSignUpDialog;
    GameObject weldarenLoginDialog;
    GameObject weldarenBonusDialog;
    GameObject weldarenLoadingDialog;
    GameObject commonOkDialog;
    /// <summary>
    /// Label references inside CommonOkDialog and the chooser dialog, also resolved in Start.
    /// displayErrorDialog writes errorMsg and errorTitle, and the mode methods rewrite buttonA,
    /// buttonB and titleBg.
    /// </summary>
    UILabel errorMsg;
    UILabel errorTitle;
    /// <summary>
    /// Set in buttonWeldaRenLogin from the login dialog's input components. WeldarenTransfer reads
    /// their values only after it has logged this application in.
    /// </summary>
    UIInput userId;
    UIInput userPassword;
    UILabel buttonA;
    UILabel buttonB;
    UILabel titleBg;
    /// <summary>
    /// Client for the WELDAREN service, created and configured in Start. It is used for Auth,
    /// Reverseauth and Get calls, each of which reports through a callback carrying an HTTP code
    /// and a JSON response body.
    /// </summary>
    Weldaren.WeldarenApi weldaren;
    /// <summary>
    /// Chosen by errorHandling for each code. True makes buttonErrorDialogOk reopen the login
    /// dialog for another try, and false resets the chooser to device mode. The local code
    /// WELDAREN_ERROR_NOT_TRANSFER leaves it unchanged.
    /// </summary>
    bool onErrorShowLogin;
    /// <summary>
    /// Holds "device", "load" or "save". It is set to "device" in Start and by toDevice, and it is
    /// read by both chooser buttons, buttonWeldaRenLogin, buttonTwoChooseCancel and
    /// buttonCompletionOk. Any other value makes the chooser buttons do nothing.
    /// </summary>
    string twoChooseDialogType;
    /// <summary>
    /// Holds "login" after the first-login bonus, "transfer" after the transfer bonus, and null
    /// otherwise. buttonBonusOk saves data for "login" and goes to the Download scene for anything
    /// else.
    /// </summary>
    string gotBonusType;
    /// <summary>
    /// Credentials kept after a successful Reverseauth, so that checkLoadAchievement can run a
    /// second Auth with them once the restore has completed.
    /// </summary>
    string reverseUserId;
    string reverseUserPassword;
    /// <summary>
    /// True when the restore came from a WELDAREN account rather than a typed code.
    /// buttonCompletionOk then runs checkLoadAchievement instead of going straight to the Download
    /// scene, and buttonTransferOk clears it.
    /// </summary>
    bool weldarenLoad;

    /// <summary>
    /// Scene-wide holder for the WELDAREN access key, common key and unique id, and the object that
    /// performs scene changes. It is found in Start.
    /// </summary>
    private SceneResources sceneResources;
    /// <summary>
    /// The content user id that Reverseauth returned for the account. It is passed to the second
    /// Auth in checkLoadAchievement and is separate from WeldarenCommon.weldarenContentUserId,
    /// which holds this application's own user id.
    /// </summary>
    string weldarenContentUserId = null;
    /// <summary>
    /// Local code passed to errorHandling when the account signs in but has no content user id to
    /// restore.
    /// </summary>
    const int WELDAREN_ERROR_NOT_TRANSFER = -2;
    static private bool mPushBackButton = false;                                                 //戻るボタン連打防止
	const float PROVISION_WAIT = 0.5f;                                                          //戻るボタン案外押す不具合対応

    /// <summary>
    /// Signature of the button handlers that BackOnDialog passes to goBack.
    /// </summary>
    private delegate void CallBackReturnButton();

    void Start()
    {
        // Everything here needs a GameObject named DialogPanel with children of exactly these
        // names. FindChild returns null for a missing child, so the following .gameObject access
        // would throw and leave the remaining fields unset.
        dialogPanel = GameObject.Find("DialogPanel");
        twoChooseSelectDialog = dialogPanel.transform.FindChild("TwoChooseSelect").gameObject;
        codeInfoDialog = dialogPanel.transform.FindChild("CodeInfo").gameObject;
        completionDialog = dialogPanel.transform.FindChild("CompletionDialog").gameObject;
        transferDialog = dialogPanel.transform.FindChild("Transfer").gameObject;
        cogSignUpDialog = dialogPanel.transform.FindChild("COGSignUpDialog").gameObject;
        weldarenLoginDialog = dialogPanel.transform.FindChild("WeldaRenLoginDialog").gameObject;
        weldarenBonusDialog = dialogPanel.transform.FindChild("BonusDialog").gameObject;
        weldarenLoadingDialog = dialogPanel.transform.FindChild("LoadingDialog").gameObject;
        commonOkDialog = dialogPanel.transform.FindChild("CommonOkDialog").gameObject;
        errorMsg = commonOkDialog.transform.FindChild("Message").gameObject.GetComponent<UILabel>();
        errorTitle = commonOkDialog.transform.FindChild("CommonWindow/TiltleBg/HeaderText").gameObject.GetComponent<UILabel>();
        buttonA = twoChooseSelectDialog.transform.FindChild("ButtonA/Label").gameObject.GetComponent<UILabel>();
        buttonB = twoChooseSelectDialog.transform.FindChild("ButtonB/Label").gameObject.GetComponent<UILabel>();
        titleBg = twoChooseSelectDialog.transform.FindChild("CommonWindow/TiltleBg/HeaderText").gameObject.GetComponent<UILabel>();

        // Both IdUserVar labels are forced to a single line. buttonTransferOk later reads the
        // transfer code straight from the Transfer dialog's label text.
        weldarenLoginDialog.transform.FindChild("IdUserVar").gameObject.GetComponent<UILabel>().multiLine = false;
        transferDialog.transform.FindChild("IdUserVar").GetComponent<UILabel>().multiLine = false;

        // The client is built only if it is not already set. Its platform id, content id and host
        // come from WeldarenCommon, while the version strings and the ports 80 and 443 are fixed
        // here.
        if (weldaren == null)
        {
            weldaren = new Weldaren.WeldarenApi(WeldarenCommon.weldarenPlatformId);
            weldaren.SetContentId(WeldarenCommon.weldarenContentId);
            weldaren.SetVersion("0.0.0", "0.0.0");
            weldaren.SetEndpoint(WeldarenCommon.weldarenHost, 80, 443, true);
        }

        GameObject sceneResources = GameObject.Find("SceneResources"); // 前のシーン生成確認
        this.sceneResources = sceneResources.GetComponent(typeof(SceneResources)) as SceneResources;
        // The screen starts in device mode, which matches the button texts that toDevice writes.
        twoChooseDialogType = "device";
    }

    void Update()
    {
        // Polled every frame because the key check uses Input.GetKey, which stays true while a key
        // is held. The mPushBackButton lockout keeps one press from dismissing several dialogs in
        // a row.
        AndroidCallBackReturnButton();
    }

    void AndroidCallBackReturnButton()
    {
        // Escapeキー
        if (mPushBackButton)
        {
            return;
        }
        // Only Android builds and the Windows editor react here, and Home, Escape and Menu all
        // count as a back press.
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor)
        {
            if (Input.GetKey(KeyCode.Home) ||
                Input.GetKey(KeyCode.Escape) ||
                Input.GetKey(KeyCode.Menu))
            {
                
                // The first active child of DialogPanel, in hierarchy order, decides the action.
                // SideWall is skipped, LoadingDialog swallows the press so a running request is
                // not interrupted, and any other active child is closed through BackOnDialog.
                foreach (Transform childTransform in GameObject.Find("DialogPanel").transform)
                {
                    GameObject childObject = childTransform.gameObject;
                    if (childObject.activeInHierarchy == true || childObject.activeSelf)
                    {
                        if (childObject.name.Equals("SideWall"))
                        {
                            continue;
                        }
                        if (childObject.name.Equals("LoadingDialog"))
                        {
                            return;
                        }
                        BackOnDialog(childObject.name);
                        return;
                    }
                }
                // Titleシーンならダイアログ出さない
                TitleSceneManager titleSceneManager = GameObject.Find("CenterAnchor").GetComponent<TitleSceneManager>();
                // When no dialog is open, the quit prompt appears only if the TitleSceneManager on
                // CenterAnchor returns true from getTitleVoice; otherwise the press is ignored.
                // This branch does not set mPushBackButton.
                if (!titleSceneManager.getTitleVoice())
                {
                    return;
                }

                // The prompt's title and body are the "jp" entries of TitleMessage.json. Choosing
                // OK quits the application, and any other button only closes the prompt.
                JsonManager.Create("TitleMessage.json", "message");
                string title = JsonManager.GetDictionary("BACK_KEY_MESS_TITLE")["jp"].ToString();
                string text = JsonManager.GetDictionary("BACK_KEY_MESS_01")["jp"].ToString();

                // ゲームを終了しますかダイアログ
                ViewCommonMono.instance.CreateCommonOkCancelDialog(title, text,
                    delegate(ViewCommonMono.ButtonResultId buttonId)
                    {
                        if (buttonId == ViewCommonMono.ButtonResultId.ok)
                        {
                            Application.Quit();
                        }
                    },
                    ViewCommonMono.DIALOG_TYPE.Common
                    );

            }
        }
    }

    void BackOnDialog(string dialogName)
    {
        // Each case calls the same handler as that dialog's own button, so back acts like its
        // cancel or OK. The case strings must match the child names looked up in Start, and a name
        // not listed here does nothing.
        switch (dialogName)
        {
            case "TwoChooseSelect":
                goBack(buttonTwoChooseCancel);//button
                break;
            case "CodeInfo":
                goBack(buttonCodeInfoOk);//button
                break;
            case "WeldaRenLoginDialog":
                goBack(buttonWeldarenCancel);
                break;
            case "CommonOkDialog":
                goBack(buttonErrorDialogOk);
                break;
            case "CompletionDialog":
                goBack(buttonCompletionOk);//button
                break;
            case "Transfer":
                goBack(buttonTransferCancel);
                break;
            case "BonusDialog":
                goBack(buttonBonusOk);//button
                break;
            case "COGSignUpDialog":
                goBack(buttonCOGSignUpReturn);
                break;
        }
    }

    private void goBack(CallBackReturnButton function)
    {
        // The flag is static, so it blocks back handling for every DataTransfer instance.
        // WaitTermProvision clears it after PROVISION_WAIT seconds, which is 0.5.
        mPushBackButton = true;
        CallBackReturnButton openUrlForrepeat = null;
        openUrlForrepeat = () => 
        {
           function(); 
        };
        openUrlForrepeat();
        StartCoroutine(WaitTermProvision(PROVISION_WAIT));
    }

    private IEnumerator WaitTermProvision(float WaitTime)
    {
        // WaitForSeconds counts scaled time, so with Time.timeScale at zero the lockout would not
        // end.
        yield return new WaitForSeconds(WaitTime);
        mPushBackButton = false;
    }

    public void onDataTransferButton()
    {
        // Opens the chooser in whatever mode is current. Start, toDevice and most closing handlers
        // leave it in device mode.
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        twoChooseSelectDialog.SetActive(true);
    }

    public void clickButtonA()
    {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        switch (twoChooseDialogType)
        {
            // In device mode, button A means this is the old device. A stored local user id is
            // required; loginProcess then logs in, the id is copied to WeldarenCommon, and
            // issueUpdateKey produces the transfer code shown in CodeInfo. Without a stored id the
            // generic error appears.
            case "device":
                twoChooseSelectDialog.SetActive(false);
                if (NetSequence.instance.loadUserId())
                {
                    Debug.Log("load user ok");
                    Debug.Log("NetSequence.instance.loadUserId() : " + NetSequence.instance.loadUserId());
                    weldarenLoadingDialog.SetActive(true);
                    StartCoroutine(NetSequence.instance.loginProcess((success) =>
                    {
                        if (success)
                        {
                            // WeldarenCommon.weldarenContentUserId is read later by login and
                            // WeldarenLoginApplicationLinking as the content user id sent with
                            // Auth.
                            WeldarenCommon.weldarenContentUserId = Network.NetworkTask<Auth>.instance.getUserId().ToString();
                            weldarenLoadingDialog.SetActive(false);
                            twoChooseSelectDialog.SetActive(false);
                            weldarenLoadingDialog.SetActive(true);
                            StartCoroutine(NetSequence.instance.issueUpdateKey((success2) =>
                            {
                                if (success2)
                                {
                                    var updateKey = Network.NetworkTask<Auth>.instance.getUpdateKey();
                                    Debug.Log(updateKey);
                                    // A null or empty key counts as a failure and shows the
                                    // generic error, because there would be no code to display.
                                    if (!string.IsNullOrEmpty(updateKey))
                                    {
                                        codeInfoDialog.transform.FindChild("IdUserVar").gameObject.GetComponent<UILabel>().text = updateKey;
                                        weldarenLoadingDialog.SetActive(false);
                                        codeInfoDialog.SetActive(true);
                                    }
                                    else
                                    {
                                        //ERROR  　　エラー
                                        errorHandling(-1);
                                    }
                                }
                                else
                                {
                                    //ERROR  　　エラー
                                }
                            }));
                        }
                        else
                        {
                            //ERROR  　　エラー
                        }
                    }));
                }
                else
                {
                    //ERROR　　エラー
                    errorHandling(-1);
                }
                break;
            // In load mode, button A opens code entry in the Transfer dialog, which
            // buttonTransferOk handles.
            case "load":
                twoChooseSelectDialog.SetActive(false);
                transferDialog.SetActive(true);
                break;
            // In save mode, button A runs the same key issue and CodeInfo display as the device
            // path, but without calling loginProcess first.
            case "save":
                twoChooseSelectDialog.SetActive(false);
                weldarenLoadingDialog.SetActive(true);
                StartCoroutine(NetSequence.instance.issueUpdateKey((success) =>
                {
                    if (success)
                    {
                        var updateKey = Network.NetworkTask<Auth>.instance.getUpdateKey();
                        Debug.Log(updateKey);
                        if (!string.IsNullOrEmpty(updateKey))
                        {
                            codeInfoDialog.transform.FindChild("IdUserVar").gameObject.GetComponent<UILabel>().text = updateKey;
                            weldarenLoadingDialog.SetActive(false);
                            codeInfoDialog.SetActive(true);
                        }
                        else
                        {
                            //ERROR  　　エラー
                            errorHandling(-1);
                        }
                    }
                    else
                    {
                        //ERROR  　　エラー
                    }
                }));
                break;
        }
    }

    public void clickButtonB()
    {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        switch (twoChooseDialogType)
        {
            // In device mode, button B means this is the new device, so it goes straight to code
            // entry in the Transfer dialog.
            case "device":
                twoChooseSelectDialog.SetActive(false);
                transferDialog.SetActive(true);
                break;
            case "load":
                // Both non-device modes use the account sign-in. In load mode WeldarenTransfer then
                // decides between restoring and linking from what the server returns.
                showWeldarenLoginDialog();
                break;
            case "save":
                showWeldarenLoginDialog();
                break;
        }
    }

    public void toSaveData()
    {
        // Only the mode and the button texts change here. The header keeps whatever text it had,
        // because toLoadData is the only method that writes titleBg.
        twoChooseDialogType = "save";
        buttonA.text = "引継コードでデータ保管";
        buttonB.text = "WELDARENでデータ保管";
    }

    public void toLoadData()
    {
        twoChooseDialogType = "load";
        buttonA.text = "引継コードでデータ引継";
        buttonB.text = "WELDARENでデータ引継";
        titleBg.text = "選択して下さい";
    }

    public void toDevice()
    {
        twoChooseDialogType = "device";
        buttonA.text = "これは古い端末です";
        buttonB.text = "これは新しい端末です";
    }

    public void showWeldarenLoginDialog()
    {
        // Closing every other dialog first leaves the login dialog as the only active child, so
        // the back-key scan picks its cancel handler.
        hideAllDialogs();
        weldarenLoginDialog.SetActive(true);
    }

    public void errorHandling(int errorCode)
    {
        string errorMessage;
        // This local string has the same name as the UILabel field. Inside this method errorTitle
        // is the text, and displayErrorDialog, which has no such local, writes the field.
        string errorTitle;

        switch (errorCode)
        {
            // 53001 is also the code used locally when the ID or password field is empty. Both it
            // and 41008 set onErrorShowLogin, so OK returns to the login dialog.
            case 53001:
                onErrorShowLogin = true;
                errorTitle = "認証エラー";
                errorMessage = "ID/パスワードが間違っています。"+ Environment.NewLine + Environment.NewLine +"確認して再度ご入力下さい。";
                break;
            case 291:
                onErrorShowLogin = false;
                errorTitle = "メンテナンス中";
                errorMessage = "カプリンクメンテナンス中です。" + Environment.NewLine + Environment.NewLine + "ホーム画面に戻ります。";
                break;
            case 41003://引継ぎID変更有りの場合エラー
                onErrorShowLogin = false;
                // 41003 drops the stored access and common keys before it reports, so the next
                // WELDAREN step needs a new sign-in.
                sceneResources.weldarenAccessKey = null;
                sceneResources.weldarenCommonKey = null;
                errorTitle = "セッション切れ";
                errorMessage = "セッションが切れてしまったので、" + Environment.NewLine + Environment.NewLine + "再認証して下さい。";
                break;
            case 41008:
                onErrorShowLogin = true;
                errorTitle = "認証エラー";
                errorMessage = "ご入力のCOG-IDは" + Environment.NewLine + Environment.NewLine + "すでに別の端末に紐付けられています。";
                break;
            // A negative local code, distinct from the server codes handled here. It leaves
            // onErrorShowLogin as it was and reads its text from the "jp" entries of
            // WeldarenMessage.json.
            case WELDAREN_ERROR_NOT_TRANSFER:
                JsonManager.Create("WeldarenMessage.json", "message");
                errorTitle = JsonManager.GetDictionary("WELDAREN_MSG_TRANSFER_ERROR_TITLE")["jp"].ToString();
                errorMessage = JsonManager.GetDictionary("WELDAREN_MSG_TRANSFER_ERROR_MSG")["jp"].ToString();
                break;
            // Any other code gets the generic title and message. This includes -1, used locally
            // for an empty update key or game key, and raw HTTP status codes.
            default:
                onErrorShowLogin = false;
                errorTitle = "エラー";
                errorMessage = "エラーが発生しました。";
                break;
        }
        displayErrorDialog(errorMessage, errorTitle);
    }

    public void displayErrorDialog(string msg, string title)
    {
        errorTitle.text = title;
        errorMsg.text = msg;
        // 他のダイアログが表示されている場合は非表示にしてから表示
        hideAllDialogs();
        commonOkDialog.SetActive(true);
    }

    public void buttonErrorDialogOk()
    {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        commonOkDialog.SetActive(false);
        // The flag set by the last errorHandling call decides. False resets the chooser to device
        // mode and clears any pending bonus, and true reopens the login dialog.
        if (!onErrorShowLogin)
        {
            toDevice();
            gotBonusType = null;
        }
        else
        {
            weldarenLoginDialog.SetActive(true);
        }
    }

    public void buttonWeldaRenLogin()
    {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        // Only the input components are kept here. Their text is read later, by login in save mode
        // or when WeldarenTransfer calls ReverseWeldarenLogin.
        userId = weldarenLoginDialog.transform.FindChild("IdUserVar").gameObject.GetComponent<UIInput>();
        userPassword = weldarenLoginDialog.transform.FindChild("PassWordVar").gameObject.GetComponent<UIInput>();
        weldarenLoginDialog.SetActive(false);
        // Save mode authenticates and saves at once. Load mode, and device mode when the login
        // dialog was opened from onWeldarenLoginButton, goes through WeldarenTransfer, which first
        // logs this application in.
        if (twoChooseDialogType == "save")
        {
            login(userId.value, userPassword.value);
            return;
        }
        StartCoroutine(WeldarenTransfer());
    }

    public void login(string userId, string userPassword)
    {
        // An empty ID or password skips the request and reports 53001, the wrong-credentials
        // error, so the login dialog comes back after OK.
        if (!string.IsNullOrEmpty(userId) && !string.IsNullOrEmpty(userPassword))
        {
            // Success needs both HTTP 200 and a JSON code of 20000. An HTTP failure is reported
            // with its status code, and a service failure with the JSON code.
            weldaren.Auth(userId, userPassword, WeldarenCommon.weldarenContentUserId, WeldarenCommon.weldarenDeviceId, (result) =>
            {
                Debug.Log("auth finished");
                if (result.Code == 200)
                {
                    var data = JsonMapper.ToObject(result.Response);
                    if ((int)data["code"] == 20000)
                    {
                        string uniqueId = (string)data["unique_id"];
                        Debug.Log("u id; " + uniqueId);
                        // The achievement list is fetched for the APP_CALLERO content id, and
                        // checkNotActiveAchievement with 33 decides whether the first-login bonus
                        // is still due.
                        var p = new System.Collections.Generic.Dictionary<string, object>() { { "content_id", "APP_CALLERO" } };
                        weldaren.Get("/content/achievement", p, (result2) =>
                        {
                            Debug.Log("achievement finished");
                            if (result2.Code == 200)
                            {
                                var data2 = JsonMapper.ToObject(result2.Response);
                                if ((int)data2["code"] == 20000)
                                {
                                    string achievementStr = (string)data2["achievement"];
                                    Debug.Log("achievement string: " + achievementStr);
                                    Debug.Log(result2.Response);
                                    bool result3 = WeldarenCommon.checkNotActiveAchievement(33, achievementStr);
                                    // When the bonus is granted, the bonus dialog opens with
                                    // gotBonusType "login", and saveData runs only after the
                                    // player presses OK in buttonBonusOk. When the achievement is
                                    // already active, saveData runs at once.
                                    if (result3)
                                    {
                                        StartCoroutine(NetSequence.instance.achievementWeldarenLogin(1L, uniqueId, (success2) =>
                                        {
                                            if (success2)
                                            {
                                                var message = weldarenBonusDialog.transform.FindChild("Message01").gameObject.GetComponent<UILabel>();
                                                message.text = "カプリンク初回ログイン！！\n\nジェムを10個獲得!!";
                                                gotBonusType = "login";
                                                weldarenBonusDialog.SetActive(true);
                                                weldarenLoadingDialog.SetActive(false);
                                            }
                                            else
                                            {
                                                // failed to achievement
                                                sceneResources.weldarenAccessKey = null;
                                                sceneResources.weldarenCommonKey = null;
                                            }
                                        }));
                                    }
                                    else {
                                        saveData();
                                    }
                                }
                                else
                                {
                                    // A failed achievement lookup discards the scene's stored
                                    // WELDAREN keys before the error is shown.
                                    sceneResources.weldarenAccessKey = null;
                                    sceneResources.weldarenCommonKey = null;
                                    errorHandling((int)data2["code"]);
                                }
                            }
                            else
                            {
                                sceneResources.weldarenAccessKey = null;
                                sceneResources.weldarenCommonKey = null;
                                errorHandling(result2.Code);
                            }
                        });
                    }
                    else
                    {
                        errorHandling((int)data["code"]);
                    }
                }
                else
                {
                    errorHandling(result.Code);
                }
            });
        }
        else
        {
            errorHandling(53001);
        }
    }


    public void reverseLogin(string userId, string userPassword)
    {
        if (!string.IsNullOrEmpty(userId) && !string.IsNullOrEmpty(userPassword))
        {
            // Reverseauth signs in with the account and device id and sends no content user id. On
            // success the credentials are kept for checkLoadAchievement, and the response's
            // game_key is used as the update key to restore data.
            weldaren.Reverseauth(userId, userPassword, WeldarenCommon.weldarenDeviceId, (result) =>
            {
                Debug.Log("reverse auth finished");
                Debug.Log("result.Code : " + result.Code);
                if (result.Code == 200)
                {
                    var data = JsonMapper.ToObject(result.Response);
                    Debug.Log(result.Response);
                    if ((int)data["code"] == 20000)
                    {
                        reverseUserId = userId;
                        reverseUserPassword = userPassword;
                        // A response without a game_key has nothing to restore and gets the
                        // generic error. With one, weldarenLoad is set, so the completion OK
                        // continues into checkLoadAchievement.
                        if (!string.IsNullOrEmpty((string)data["game_key"]))
                        {
                            weldarenLoad = true;
                            weldarenContentUserId = (string)data["content_user_id"];
                            loadData((string)data["game_key"]);
                        }
                        else
                        {
                            errorHandling(-1);
                        }
                    }
                    else
                    {
                        errorHandling((int)data["code"]);
                    }
                }
                else
                {
                    errorHandling(result.Code);
                }
            });
        }
        else
        {
            errorHandling(53001);
        }
    }

    public void buttonBonusOk()
    {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        weldarenBonusDialog.SetActive(false);
        // After the first-login bonus, the save that login held back runs now. The transfer bonus,
        // or any other value, ends the flow: device mode is restored and the Download scene loads.
        if (gotBonusType == "login")
        {
            gotBonusType = null;
            saveData();
        }
        else
        {
            toDevice();
            gotBonusType = null;
            hideAllDialogs();

            sceneResources.ChangeScene("Download");
        }
    }

    public void saveData()
    {
        Debug.Log("SaveData();");
        // issueUpdateKey is awaited first. The key from getUpdateKey is then stored on the
        // WELDAREN account as game_key through /user/content/setgamekey, which is the value
        // reverseLogin later reads back.
        StartCoroutine(NetSequence.instance.issueUpdateKey((success) =>
        {
            if (success)
            {
                var updateKey = Network.NetworkTask<Auth>.instance.getUpdateKey();
                Debug.Log(updateKey);
                if (!string.IsNullOrEmpty(updateKey))
                {
                    var p = new System.Collections.Generic.Dictionary<string, object>() { { "game_key", updateKey } };
                    weldaren.Get("/user/content/setgamekey", p, (result) =>
                    {
                        if (result.Code == 200)
                        {
                            var data = JsonMapper.ToObject(result.Response);
                            Debug.Log(result.Response);
                            if ((int)data["code"] == 20000)
                            {
                                hideAllDialogs();
                                var title = completionDialog.transform.FindChild("Message01").gameObject.GetComponent<UILabel>();
                                title.text = "データを保管しました";
                                completionDialog.SetActive(true);
                            }
                            else
                            {
                                errorHandling((int)data["code"]);
                            }
                        }
                        else
                        {
                            errorHandling(result.Code);
                        }
                    });
                }
                else
                {
                    // An empty key reports the generic error, while a failed issueUpdateKey is
                    // only logged.
                    errorHandling(-1);
                }
            }
            else
            {
                Debug.Log("issueUpdateKey ERROR!!");
            }
        }));
    }

    public void loadData(string updateKey)
    {
        // updateUserProcess receives the typed or account-provided key first, and downloadDatas
        // starts only after it reports success. Both must succeed before the completion dialog
        // appears, and failures here are only logged.
        StartCoroutine(NetSequence.instance.updateUserProcess(updateKey, (success) =>
        {
            if (success)
            {
                Debug.Log("load success!");

                StartCoroutine(NetSequence.instance.downloadDatas((success2) =>
                {
                    if (success2)
                    {
                        hideAllDialogs();
                        var title = completionDialog.transform.FindChild("Message01").gameObject.GetComponent<UILabel>();
                        title.text = "データを復元しました";
                        completionDialog.SetActive(true);
                    }
                    else
                    {
                        Debug.Log("load fail!2");

                    }
                }));
            }
            else
            {
                Debug.Log("load fail!");
            }
        }));
    }

    public void buttonTwoChooseCancel()
    {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0002");
        // In device mode, cancel closes everything. In load or save mode it only resets the
        // chooser to device mode and its texts, and the chooser stays open.
        if (twoChooseDialogType == "device")
        {
            hideAllDialogs();
        }
        else
        {
            toDevice();
        }
    }

    public void hideAllDialogs()
    {
        // Covers all nine dialog fields. A dialog added in Start but not here can stay active
        // behind the next one and catch the back key first.
        twoChooseSelectDialog.SetActive(false);
        codeInfoDialog.SetActive(false);
        completionDialog.SetActive(false);
        transferDialog.SetActive(false);
        cogSignUpDialog.SetActive(false);
        weldarenLoginDialog.SetActive(false);
        weldarenBonusDialog.SetActive(false);
        weldarenLoadingDialog.SetActive(false);
        commonOkDialog.SetActive(false);
    }

    public void buttonWeldarenCancel()
    {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0002");
        hideAllDialogs();
    }

    public void buttonWeldarenCOG()
    {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        // The sign-up dialog replaces the login dialog, and buttonCOGSignUpReturn swaps them back.
        weldarenLoginDialog.SetActive(false);
        cogSignUpDialog.SetActive(true);
    }

    public void buttonWeldarenHelp()
    {
        // This handler and the two below pass a fixed address to Application.OpenURL, which opens
        // it outside the game. Nothing is reported back to this screen.
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        //ここにAPPLICATIONのWeldarenヘルプを開く
        Application.OpenURL("http://www.gameportal.example/pc/forgot");
    }

    public void buttonWeldarenAbout()
    {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        Application.OpenURL("http://www.gameaccount.example/");
    }

    public void buttonCOGRegister()
    {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        Application.OpenURL("https://www.gameportal.example/pc/regist?service=sf-ac-sp&link=sf-ac-sp");
    }

    public void buttonCOGSignUpReturn()
    {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0002");
        cogSignUpDialog.SetActive(false);
        weldarenLoginDialog.SetActive(true);
    }

    public void checkLoadAchievement()
    {
        // Reached from buttonCompletionOk when weldarenLoad is set. The completion dialog is
        // swapped for the loading dialog while the second Auth runs.
        completionDialog.SetActive(false);
        weldarenLoadingDialog.SetActive(true);

        // This Auth uses the credentials saved after Reverseauth and the content user id it
        // returned, not WeldarenCommon.weldarenContentUserId. On code 20000 the client's keys and
        // the unique id are copied into sceneResources.
        weldaren.Auth(reverseUserId, reverseUserPassword, weldarenContentUserId, WeldarenCommon.weldarenDeviceId, (result) =>
        {
            if (result.Code == 200)
            {
                var data = JsonMapper.ToObject(result.Response);
                Debug.Log(result.Response);
                // The keys and unique id are stored only when the service code is 20000.
                if ((int)data["code"] == 20000)
                {
                    sceneResources.weldarenAccessKey = weldaren.GetAccessKey();
                    sceneResources.weldarenCommonKey = weldaren.GetCommonKey();
                    sceneResources.weldarenUniqueId = (string)data["unique_id"];
                    var p = new System.Collections.Generic.Dictionary<string, object>() { { "content_id", "APP_CALLERO" } };
                    weldaren.Get("/content/achievement", p, (result2) =>
                    {
                        if (result2.Code == 200)
                        {
                            var data2 = JsonMapper.ToObject(result2.Response);
                            Debug.Log(result2.Response);
                            if ((int)data2["code"] == 20000)
                            {
                                string achievementStr = (string)data2["achievement"];
                                // Achievement 34 gates the transfer bonus, unlike the 33 used for
                                // first login. Only when it is not yet active does
                                // achievementUpdateUser run, and the bonus dialog opens with
                                // gotBonusType "transfer".
                                bool result3 = WeldarenCommon.checkNotActiveAchievement(34, achievementStr);
                                if (result3)
                                {
                                    Debug.Log("set achievement with " + sceneResources.weldarenUniqueId);
                                    StartCoroutine(NetSequence.instance.achievementUpdateUser(1L, sceneResources.weldarenUniqueId, (success2) =>
                                    {
                                        if (success2)
                                        {
                                            Debug.Log("achi success!!");
                                            var message = weldarenBonusDialog.transform.FindChild("Message01").gameObject.GetComponent<UILabel>();
                                            message.text = "カプリンクデータ引継！！\n\nジェムを10個獲得!!";
                                            gotBonusType = "transfer";
                                            weldarenLoadingDialog.SetActive(false);
                                            weldarenBonusDialog.SetActive(true);
                                        }
                                        else
                                        {
                                            // failed to achievement
                                            toDevice();
                                            // Whether the bonus call fails here or the achievement
                                            // is already active, the flow ends as a code-based
                                            // restore does: device mode, no bonus, then the
                                            // Download scene.
                                            gotBonusType = null;
                                            hideAllDialogs();
                                            sceneResources.ChangeScene("Download");
                                        }
                                    }));
                                }
                                else
                                {
                                    /* 要件：アチーブメント済みであればスルーして、メッセージはTransferの完了と同じものを表示 */
                                    toDevice();
                                    gotBonusType = null;
                                    hideAllDialogs();
                                    sceneResources.ChangeScene("Download");
                                }
                            }
                            else
                            {
                                // HTTP or service errors from the achievement lookup, or from Auth
                                // below, go to errorHandling, which leaves the player on the error
                                // dialog instead of moving to Download.
                                errorHandling((int)data2["code"]);
                            }
                        }
                        else
                        {
                            errorHandling(result2.Code);
                        }
                    });
                }
                else
                {
                    errorHandling((int)data["code"]);
                }
            }
            else
            {
                errorHandling(result.Code);
            }
        });
    }

    public void buttonCompletionOk()
    {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        // "save" is checked first, so in save mode weldarenLoad is ignored and the dialog only
        // closes.
        if (twoChooseDialogType == "save")
        {
            toDevice();
            gotBonusType = null;
            hideAllDialogs();
        }
        else if (weldarenLoad)
        {
            checkLoadAchievement();
        }
        else
        {
            // A code-based restore, with weldarenLoad false, ends here by resetting and loading
            // the Download scene.
            toDevice();
            gotBonusType = null;
            hideAllDialogs();
            sceneResources.ChangeScene("Download");
        }
    }

    public void buttonCodeInfoOk()
    {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        // Closing the shown transfer code resets the chooser to device mode and hides every
        // dialog.
        toDevice();
        gotBonusType = null;
        hideAllDialogs();
    }

    public void buttonTransferOk()
    {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        // The code is taken from the label text, not from an input component. An empty value
        // leaves the dialog open and sends nothing.
        string updateKey = transferDialog.transform.FindChild("IdUserVar").GetComponent<UILabel>().text;
        Debug.Log("t key;: " + updateKey);
        if (!string.IsNullOrEmpty(updateKey))
        {
            // This exact entry calls SaveData.instance.delete and closes the dialog without any
            // network request.
            if (updateKey.Equals("deletekey#!"))
            {
                SaveData.instance.delete();
                transferDialog.SetActive(false);
                return;
            }
            transferDialog.SetActive(false);
            weldarenLoadingDialog.SetActive(true);
            // Clearing weldarenLoad marks this as a code-based restore, so buttonCompletionOk
            // skips the WELDAREN achievement check and goes to Download.
            weldarenLoad = false;
            loadData(updateKey);
        }
    }

    public void buttonTransferCancel()
    {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0002");
        // Cancel returns to the chooser in its current mode.
        transferDialog.SetActive(false);
        twoChooseSelectDialog.SetActive(true);
    }

    public void onWeldarenLoginButton()
    {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        // The mode is left as it is and no other dialog is hidden, so the later sign-in follows
        // whatever twoChooseDialogType holds, device mode included.
        weldarenLoginDialog.SetActive(true);

        // The notice text is reloaded from WeldarenMessage.json on every open, so the dialog always
        // shows the current "jp" entries.
        JsonManager.Create("WeldarenMessage.json", "message");
        string notice = JsonManager.GetDictionary("WELDAREN_MSG_NOTICE_TITLE")["jp"].ToString();
        string noticeTxt = JsonManager.GetDictionary("WELDAREN_MSG_NOTICE_MSG")["jp"].ToString();
        weldarenLoginDialog.transform.FindChild("BoardPresent/Present").GetComponent<UILabel>().text = notice;
        weldarenLoginDialog.transform.FindChild("BoardPresent/ImportantPointVer").GetComponent<UILabel>().text = noticeTxt;
    }


    #region データ引継をシステム⇒アプリ⇒アプリに変更する為に機能分割

    /// <summary>
    /// カプリンクデータ引継ぎ
    /// </summary>
    /// <returns>The transfer.</returns>
    private IEnumerator WeldarenTransfer()
    {
        //sfidaのユーザーIDを取得
        IEnumerator coroutineLoginApp = LoginThisApplication();
        // The inner enumerator is started with StartCoroutine, and its Current is read after the
        // yield. Current then holds the last value the enumerator yielded, which is how these
        // coroutines return results.
        yield return StartCoroutine(coroutineLoginApp);
        // LoginThisApplication always ends by yielding a long: the id from loginProcess, or 0 when
        // no local user id is stored or the login fails.
        long calleroUserId = (long)coroutineLoginApp.Current;
        Debug.Log("calleroUserId : " + calleroUserId);
        //sfidaのユーザーIDでカプリンクに再ログイン
        IEnumerator coroutineReverseLogin = ReverseWeldarenLogin(userId.value, userPassword.value);
        // The sign-in uses the values of the input components captured in buttonWeldaRenLogin. For
        // example, local id 0 with content id 678 is not equal, so it takes the rebinding branch
        // below.
        yield return StartCoroutine(coroutineReverseLogin);
        // ReverseWeldarenLogin yields null when it fails and a boxed long when it succeeds. Mapping
        // null to -1 keeps one sentinel: -1 means an error dialog is already showing, and 0 means
        // the sign-in worked but no content user id is linked.
        long contentUserId = (coroutineReverseLogin.Current == null) ? -1 : (long)coroutineReverseLogin.Current;

        //再ログイン失敗時はyield breakで抜ける
        if (contentUserId == -1)
        {
            yield break;
        }

        Debug.Log("calleroUserId : " + calleroUserId);
        Debug.Log("contentUserId : " + contentUserId);

        if (contentUserId == 0)//引継ぎ対象データ無し
        {
            errorHandling(WELDAREN_ERROR_NOT_TRANSFER);
            yield break;
        }

        // Both ids come from the same account space. For example, local id 12345 with
        // content_user_id "12345" means this device already owns the linked data, so only a
        // download is needed. Content id "678" instead goes through WeldarenDataTransfer("678"),
        // which rebinds this device to that user first.
        if (calleroUserId == contentUserId)
        {
            Debug.Log("calleroUserId == contentUserId : ");
            // end is set only in the success branch of the download callback, and the loop below
            // keeps this coroutine waiting for it.
            bool end = false; 
            StartCoroutine(NetSequence.instance.downloadDatas((success) =>
            {
                if (success)
                {
                    hideAllDialogs();
                    end = true; 
                }
                else
                {
                    Debug.Log("load fail!2");
                }
            },true));
            while (!end)
            {
                yield return null;
            }                
            // weldarenLoad was set true by ReverseWeldarenLogin, so this continues into
            // checkLoadAchievement and the transfer bonus check.
            buttonCompletionOk();
            yield break;
        }
        else // アプリケーション切替えして再ログインして、以降はusingで切替えをせずに行う
        {
            // The rebinding runs as its own coroutine and this one ends at once, so
            // WeldarenDataTransfer shows the completion dialog itself. weldarenLoad is already
            // true, so that dialog's OK also leads to checkLoadAchievement.
            StartCoroutine(WeldarenDataTransfer(contentUserId.ToString()));
            yield break;
        }
    }

    private IEnumerator LoginThisApplication()
    {
        // The callback captures end and userId. The loop at the bottom polls once per frame until
        // the callback, or the branch without a local id, sets end.
        bool end = false;
        long userId = 0;

        if (NetSequence.instance.loadUserId())
        {
            Debug.Log("load user ok");
            weldarenLoadingDialog.SetActive(true);

            StartCoroutine(NetSequence.instance.loginProcess((success) =>
            {
                if (success)
                {
                    userId = Network.NetworkTask<Auth>.instance.getUserId();
                    // Also records this id in WeldarenCommon, where the Auth calls read it as the
                    // content user id.
                    WeldarenCommon.weldarenContentUserId = userId.ToString();
                    weldarenLoadingDialog.SetActive(false);
                    end = true;
                }
                else
                {
                    end = true; 
                }
            }));
        }
        else
        {
            end = true; 
        }
        while (!end)
        {
            yield return null; 
        }
        yield return userId; 
    }

    public IEnumerator ReverseWeldarenLogin(string userId, string userPassword)
    {
        bool end = false;
        // Stays -1 on any error. It becomes 0 when the sign-in works without a linked user, and
        // otherwise holds the parsed content_user_id.
        long contentUserId = -1; // contentUserID 作成ユーザーID

        if (!string.IsNullOrEmpty(userId) && !string.IsNullOrEmpty(userPassword))
        {
            weldarenLoadingDialog.SetActive(true);
            // Reverseauth 再ログイン
            weldaren.Reverseauth(userId, userPassword, WeldarenCommon.weldarenDeviceId, (result) =>
            {
                if (result.Code == 200)
                {
                    var data = JsonMapper.ToObject(result.Response);
                    if ((int)data["code"] == 20000)
                    {
                        reverseUserId = userId;
                        reverseUserPassword = userPassword;
                        contentUserId = 0;
                        Debug.Log("code : RESPONSE_CODE_SUCCESS");

                        if (!string.IsNullOrEmpty((string)data["content_user_id"]))
                        {
                            // Convert.ToInt64 throws a FormatException for a non-numeric id. For
                            // "678" it gives 678, which WeldarenTransfer compares with this
                            // application's own user id.
                            contentUserId = Convert.ToInt64((string)data["content_user_id"]);
                            weldarenContentUserId = (string)data["content_user_id"];
                            // Setting weldarenLoad here is what later sends the completion OK into
                            // checkLoadAchievement. When no content user id comes back, it keeps
                            // its previous value.
                            weldarenLoad = true; 
                        }
                        end = true;
                    }
                    else
                    {
                        errorHandling((int)data["code"]);
                        end = true; 
                    }
                }
                else
                {
                    errorHandling(result.Code);
                    end = true; 
                }
            });
        }
        else
        {
            errorHandling(53001);
            end = true; 
        }
        while (!end)
        {
            yield return null; 
        }
        // The loading dialog is hidden on every exit, after any error dialog from errorHandling
        // has already opened.
        weldarenLoadingDialog.SetActive(false);
        if (contentUserId == -1)
        {
            yield return null;
        }
        else {
            yield return contentUserId;
        }
    }

    /// <summary>
    /// カプリンクデーター引継ぎ（アップデートキー変更−＞ログイン−＞データ受信）
    /// </summary>
    /// <returns>The data transfer.</returns>
    /// <param name="contentUserId">Content user identifier.</param>
    public IEnumerator WeldarenDataTransfer ( string contentUserId )
    {
        Debug.Log ( "WeldarenDataTransfer : Start" );
        // Each NetSequence callback here only sets a flag. yield return StartCoroutine waits for
        // each step to finish, so a flag is read only after its step has completed.
        bool transferSuccess = false; 
        bool loginSuccess = false; 

        // updateKey作成日時でサーバー上のデーターを検索して、データを活かすかどうかを判断しています。
        yield return StartCoroutine(NetSequence.instance.updateKeyAndUser(contentUserId,(success)=>{
			if(success){
                // コンテンツユーザーIDに紐づくキーを更新
                transferSuccess = true;
            }else{
                Debug.Log("load fail!");
			}},true));

        // If rebinding fails, the login and download are skipped; updateKeyAndUser has already
        // shown the error and closed the loading dialog.
        if ( transferSuccess )
        {
            // After updateKeyAndUser succeeds, loginProcess runs again, and downloadDatas starts
            // only when it reports success. A failed login ends the coroutine with nothing shown
            // from here.
            yield return StartCoroutine ( NetSequence.instance.loginProcess ( ( success ) =>
            {
                if ( success )
                {
                    loginSuccess = true;
                }
                else
                {
                }
            } ,true));
            if ( loginSuccess )
            {
                Debug.Log ( "updateKeyAndUser success!" );
                yield return StartCoroutine ( NetSequence.instance.downloadDatas ( ( success2 ) =>
                {
                    if ( success2 )
                    {
                        hideAllDialogs ();
                        var title = completionDialog.transform.FindChild ( "Message01" ).gameObject.GetComponent<UILabel> ();
                        // Same completion text as loadData. Its OK continues in
                        // buttonCompletionOk.
                        title.text = "データを復元しました";
                        completionDialog.SetActive ( true );
                    }
                    else
                    {
                        Debug.Log ( "load fail!2" );
                    }
                },true));
            }
        }
    }

    /// <summary>
    /// カプリンクAPP引継ぎ - アプリケーションにWELDAREN認証を行いユニークIDを引継ぎます。
    /// </summary>
    /// <returns>The login application linking.</returns>
    /// <param name="userId">User identifier.</param>
    /// <param name="userPassword">User password.</param>
    public IEnumerator WeldarenLoginApplicationLinking ( string userId, string userPassword )
    {
        // The Auth callback sets end and success. success becomes true on a 20000 Auth response,
        // before the achievement request it starts has answered.
        bool end = false;
        bool success = false;
        if ( !string.IsNullOrEmpty ( userId ) && !string.IsNullOrEmpty ( userPassword ) )
        {
            weldaren.Auth ( userId, userPassword, WeldarenCommon.weldarenContentUserId, WeldarenCommon.weldarenDeviceId, ( result ) =>
             {                    
                 Debug.Log ( "auth finished" );
                 if ( result.Code == 200 )
                 {
                     var data = JsonMapper.ToObject ( result.Response );
                     if ( ( int )data ["code"] == 20000 )
                     {
                         success = true;
                         string uniqueId = ( string )data ["unique_id"];
                         Debug.Log ( "u id; " + uniqueId );
                         var p = new System.Collections.Generic.Dictionary<string, object> () { { "content_id", "APP_CALLERO" } };
                         weldaren.Get ( "/content/achievement", p, ( result2 ) =>
                         {
                             Debug.Log ( "achievement finished" );
                             if ( result2.Code == 200 )
                             {
                                 var data2 = JsonMapper.ToObject ( result2.Response );
                                 if ( ( int )data2 ["code"] == 20000 )
                                 {
                                     string achievementStr = ( string )data2 ["achievement"];
                                     Debug.Log ( "achievement string: " + achievementStr );
                                     Debug.Log ( result2.Response );

                                     bool result3 = WeldarenCommon.checkNotActiveAchievement(33, achievementStr);
                                     // Unlike login, nothing is saved here when the achievement is
                                     // already active. Only a newly granted bonus opens the dialog
                                     // with gotBonusType "login", and that dialog's OK then calls
                                     // saveData.
                                     if ( result3 )
                                     {
                                         StartCoroutine ( NetSequence.instance.achievementWeldarenLogin ( 1L, uniqueId, ( success2 ) => {
                                            if ( success2 )
                                            {
                                                 var message = weldarenBonusDialog.transform.FindChild ( "Message01" ).gameObject.GetComponent<UILabel> ();
                                                 message.text = "カプリンク初回ログイン！！\n\nジェムを10個獲得!!";
                                                 gotBonusType = "login";
                                                 weldarenBonusDialog.SetActive ( true );
                                                 weldarenLoadingDialog.SetActive ( false );
                                             }
                                             else
                                             {
                                                 sceneResources.weldarenAccessKey = null;
                                                 sceneResources.weldarenCommonKey = null;
                                             }
                                         } ,true));
                                     }
                                 }
                                 else
                                 {
                                     sceneResources.weldarenAccessKey = null;
                                     sceneResources.weldarenCommonKey = null;
                                     errorHandling ( ( int )data2 ["code"] );
                                 }
                             }
                             else
                             {
                                 sceneResources.weldarenAccessKey = null;
                                 sceneResources.weldarenCommonKey = null;
                                 errorHandling ( result2.Code );
                             }
                         } );
                         // end is set right after the achievement request is sent. The coroutine
                         // therefore yields true without waiting for the bonus flow, whose dialog
                         // may open later.
                         end = true;
                     }
                     else
                     {
                         errorHandling ( ( int )data ["code"] );
                         end = true;
                     }
                 }
                 else
                 {
                     errorHandling ( result.Code );
                     end = true;
                 }
             } );
        }
        else
        {
            errorHandling ( 53001 );
            end = true;
        }
        while ( ! end )
        {
            yield return null;
        }
        // The last yielded value is a bool, which a caller that started this with StartCoroutine
        // reads through Current.
        yield return success;
    }
    #endregion データ引継をシステム⇒アプリ⇒アプリに変更する為に機能分割
}
