/*
 * Runs the settings screen. Start wires up dialogs and panels found by hierarchy path. Labels are
 * filled from JSON message files, and button callbacks become local saves, network requests or URL
 * confirmations. Sound choices move from SaveData or the audio system into three float fields, are
 * edited through toggle callbacks, then applied and written back on OK. Push, invite-code, rename
 * and purchase-history actions each start a NetSequence coroutine and update the UI in its success
 * callback. The static mButtonProvision flag, cleared and re-armed by setButtonProvision, gates
 * the Android back-key handler polled each frame in Update.
 */
using UnityEngine;
using System;
using System.Collections;

using System.Collections.Generic;
using System.IO;

//Websocket
using WebSocketSharp;

public class SettingManager : MonoBehaviour
{
    /// <summary>
    /// Taken from the SceneResources object in Start; used for the unique id and for every scene
    /// change made here.
    /// </summary>
    SceneResources sceneResources;

	//エラー用メッセージ
	private string mTickerText = string.Empty;
    //フレームを見つける為の記録
    private GameObject mBottomAnchorFrame;
    private GameObject mTickerFrame;
    private GameObject dialogPanel;
    private GameObject authCodeDialog;
    private GameObject okCancelDialog;
    private GameObject okDialog;
    private GameObject soundDialog;
    private GameObject pushDialog;
    private GameObject loadDialog;
    private GameObject reNameDialog;
    private GameObject centerAnchor;
    private GameObject settingMenu;
    private GameObject codeInput;
    private GameObject purchaseHistory;
    private UIGrid purchaseHistoryGrid;
    private GameObject mGridSettingPlate;
    private GameObject mTopAnchor;
    private UILabel okCancelDialogMsg;
    private UILabel okCancelDialogTitle;
    private UIToggle toggle;
    /// <summary>
    /// URL held between SetUrlConfirm and ButtonConfirmOk; only the most recent request is kept.
    /// </summary>
    private string goToUrl;
    /// <summary>
    /// True until the first time a push toggle handler runs with its toggle checked; that first run
    /// plays no sound, and nothing in this class sets it back to true.
    /// </summary>
    bool mFirst = true;
    string weldarenUniqueId;
    /// <summary>
    /// Push choice as the text "1" or "0"; ModifyPushSettingData parses it to a long.
    /// </summary>
    private string pushSetting;
    /// <summary>
    /// The three volume fields hold -1 for "nothing saved on the device" after
    /// GetSoungSettingFromTerminal, and 0 or 100 once PrepareSoundSetting or a toggle handler has
    /// run.
    /// </summary>
    private float bgmSoundSetting;
    private float seSoundSetting;
    private float voiceSoundSetting;
    private string nesicaUrl;

    // canvasDB
    IDictionary mDbConfig;

	//Back Keyボタンの連打を防止！！！
	private static bool mButtonProvision = false;

    // Use this for initialization
    void Start()
    {
        // Every lookup below chains .gameObject or GetComponent onto the found Transform, so a
        // renamed or missing child in the scene makes Start throw a NullReferenceException and
        // leaves the later fields unset.
        dialogPanel = GameObject.Find("DialogPanel");
        authCodeDialog = dialogPanel.transform.FindChild("AuthenticationCodeDialog").gameObject;
        okCancelDialog = dialogPanel.transform.FindChild("CommonOkCancelDialog").gameObject;
        okDialog = dialogPanel.transform.FindChild("CommonOkDialog").gameObject;
        soundDialog = dialogPanel.transform.FindChild("SoundSettingDialog").gameObject;
        pushDialog = dialogPanel.transform.FindChild("PushSettingDialog").gameObject;
        loadDialog = dialogPanel.transform.FindChild("LoadingDialog").gameObject;
        reNameDialog = dialogPanel.transform.FindChild("ReNameDialog").gameObject;
        centerAnchor = GameObject.Find("UI Root/CenterAnchor");
        settingMenu = centerAnchor.transform.FindChild("SettingMenu").gameObject;
        codeInput = centerAnchor.transform.FindChild("CodeInput").gameObject;
        purchaseHistory = centerAnchor.transform.FindChild("PurchaseHistory").gameObject;
        // This grid receives the plates built in ButtonPurchaseHistory and is emptied by
        // uninitPurchaseHistory.
        purchaseHistoryGrid = purchaseHistory.transform.FindChild("WindowHistory/ScrollView/GridHistoryPlate").GetComponent<UIGrid>();

        mGridSettingPlate = settingMenu.transform.FindChild("WindowSetting/ScrollView/GridSettingPlate").gameObject;
        mTopAnchor = GameObject.Find("UI Root/TopAnchor");
        okCancelDialogMsg = okCancelDialog.transform.FindChild("Message").gameObject.GetComponent<UILabel>();
        okCancelDialogTitle = okCancelDialog.transform.FindChild("CommonWindow/TiltleBg/HeaderText").gameObject.GetComponent<UILabel>();
        mBottomAnchorFrame = GameObject.Find("BottomAnchor").gameObject;
        mTickerFrame = mBottomAnchorFrame.transform.FindChild("BottomManu/Ticker").gameObject;

		//Back Keyボタンの連打を防止！！！Falseを代入する！！！
		mButtonProvision = false;

        // Find returns null when no object has this name, and the GetComponent call on the next
        // line then throws.
        GameObject sceneResourcesObj = GameObject.Find("SceneResources");
        sceneResources = sceneResourcesObj.GetComponent(typeof(SceneResources)) as SceneResources;

        // An empty or null id from SceneResources is stored as null, so the push requests later
        // receive null rather than an empty string.
        weldarenUniqueId = null;
        
        if (!String.IsNullOrEmpty(sceneResources.weldarenUniqueId))
        {
            weldarenUniqueId = sceneResources.weldarenUniqueId;
        }

		// Labels are filled synchronously; the ticker text arrives later through the coroutine,
		// and Update shows an empty string until then.
		SetStartLabel();
        StartCoroutine(SetTickerMessage(Application.loadedLevelName));

        TopMenuHeader.CheckHint();
		// Because mButtonProvision is static it outlives scene loads; it is forced false above,
		// and only this 2-second coroutine re-arms the back key after the screen appears.
		StartCoroutine(setButtonProvision(2f));
    }

    // Update is called once per frame
    void Update()
    {
        // Pushes the current ticker text every frame, so a late value from SetTickerMessage
        // appears without further calls.
        if (mTickerFrame != null)
        {
            ViewCommon.setTickerLabel(mTickerFrame, mTickerText);
        }

		//AndroidのBack Keyボタンのコーライバック！！！
		AndroidCallBackReturnButton ();
    }

    //エラー用メッセージ設定
    IEnumerator SetTickerMessage(string messageName)
    {
        // Runs the lookup as a nested coroutine and, once it finishes, reads its Current, which
        // holds the last value it yielded; that value is cast to string, so a non-string result
        // throws InvalidCastException.
        IEnumerator coroutine = ViewCommonMono.instance.GetTickerMessage(messageName);
        yield return StartCoroutine(coroutine);

        this.mTickerText = (string)coroutine.Current;
    }

	//Back Keyボタンの連打を防止！！！
	IEnumerator setButtonProvision(float WaitTime)
	{
		// Clears the gate first so the key is ignored for the whole wait; with WaitTime 0.5 the
		// back key can act again half a second later.
		mButtonProvision = false;
		yield return new WaitForSeconds (WaitTime);
		mButtonProvision = true;
	}

	//AndroidのBack Keyボタンのコーライバック！！！
	void AndroidCallBackReturnButton()
	{
		// Input.GetKey stays true for as long as a key is held, so without this gate one press
		// would repeat the action every frame.
		if (!mButtonProvision) return;

		if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor)
		{
			if (Input.GetKey(KeyCode.Escape) || Input.GetKey(KeyCode.Menu) || Input.GetKey(KeyCode.Home))
			{
				Debug.Log ("Back Key Button...");

				LogManager.instance.d ("Back Key Button...", false);

				// Children of DialogPanel are checked in sibling order and the first active one
				// decides the action; only when none is active does the key fall through to the
				// panel navigation below.
				foreach (Transform n in GameObject.Find ("DialogPanel").transform) {
					GameObject Dialog = n.gameObject;

					// activeSelf is true even under an inactive parent, so a dialog switched on
					// under a hidden DialogPanel still counts here.
					if (Dialog.activeInHierarchy || Dialog.activeSelf) {

						AudioToolkitRequest.PlaySE ("CALLERO_SE_0001");

						//二重クリックを防止する防止解除時間設定
						StartCoroutine(setButtonProvision(0.5f));

						switch (Dialog.name) {
						// An active SideWall does not consume the key: the break leaves the switch
						// and the loop goes on to the next child, though the sound and the
						// 0.5-second lockout above have already started.
						case "SideWall":
							
							break;
						// The loading dialog swallows the key, so a running request cannot be
						// dismissed this way.
						case "LoadingDialog":
							return;

						case "SoundSettingDialog":
							ButtonSoundOk();
							return;

						case "PushSettingDialog":
							ButtonPushNotificationOk();
							return;

						case "CommonOkCancelDialog":
							ButtonConfirmCancel();
							return;

						// Any other active child, such as the rename, code-result or common OK
						// dialog, is only hidden; its button handler does not run.
						default:
							Dialog.SetActive (false);
							return;
						}
					}
				}

				//画面が遷移する
				mButtonProvision = false;

				// The gate was cleared just above, so navigation is blocked until the 1-second
				// coroutine re-arms it; the TopMenu branch starts no coroutine and leaves the key
				// disabled while the scene changes.
				if (codeInput.activeSelf) {
					ButtonInsertCodeReturn();  //inviteCode 入る画面
					//二重クリックを防止する防止解除時間設定
					StartCoroutine(setButtonProvision(1f));

				} else if (purchaseHistory.activeSelf) {
					purchaseHistoryReturnButton();  //購入履歴の画面
					//二重クリックを防止する防止解除時間設定
					StartCoroutine(setButtonProvision(1f));

				} else {

					AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
					sceneResources.ChangeScene("TopMenu");
				}
			}
		}
	}

    /// <summary>
    /// Changes scene before playing the sound, the reverse of the back-key path; both go to
    /// TopMenu.
    /// </summary>
    public void ButtonReturn()
	{
		sceneResources.ChangeScene("TopMenu");
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
    }

    void SetStartLabel()
    {
        // Loads TopMenuButtons.json into JsonManager; SetPlateLabel reads from the same loaded
        // data, so it must stay after this call.
        JsonManager.Create("TopMenuButtons.json", "message");
        mTopAnchor.transform.FindChild("TopMenuButtonBg/Header_Label").GetComponent<UILabel>().text = JsonManager.GetDictionary("SETTING_MSG_HEADER")["jp"].ToString();

        SetPlateLabel();
    }

    void SetPlateLabel()
    {
        // Plate names and message keys do not line up one to one: SETTING_MSG_PLATE_03 goes to
        // SetupPlate13, _04 to SetupPlate03, _10 to SetupPlate11 and _11 to SetupPlate04, so check
        // this mapping before renaming plates or keys.
        mGridSettingPlate.transform.FindChild("SetupPlate01/SetupName").GetComponent<UILabel>().text = JsonManager.GetDictionary("SETTING_MSG_PLATE_01")["jp"].ToString();
        mGridSettingPlate.transform.FindChild("SetupPlate02/SetupName").GetComponent<UILabel>().text = JsonManager.GetDictionary("SETTING_MSG_PLATE_02")["jp"].ToString();
        mGridSettingPlate.transform.FindChild("SetupPlate13/SetupName").GetComponent<UILabel>().text = JsonManager.GetDictionary("SETTING_MSG_PLATE_03")["jp"].ToString();
        mGridSettingPlate.transform.FindChild("SetupPlate03/SetupName").GetComponent<UILabel>().text = JsonManager.GetDictionary("SETTING_MSG_PLATE_04")["jp"].ToString();
        mGridSettingPlate.transform.FindChild("SetupPlate05/SetupName").GetComponent<UILabel>().text = JsonManager.GetDictionary("SETTING_MSG_PLATE_05")["jp"].ToString();
        mGridSettingPlate.transform.FindChild("SetupPlate06/SetupName").GetComponent<UILabel>().text = JsonManager.GetDictionary("SETTING_MSG_PLATE_06")["jp"].ToString();
        mGridSettingPlate.transform.FindChild("SetupPlate07/SetupName").GetComponent<UILabel>().text = JsonManager.GetDictionary("SETTING_MSG_PLATE_07")["jp"].ToString();
        mGridSettingPlate.transform.FindChild("SetupPlate08/SetupName").GetComponent<UILabel>().text = JsonManager.GetDictionary("SETTING_MSG_PLATE_08")["jp"].ToString();
        mGridSettingPlate.transform.FindChild("SetupPlate09/SetupName").GetComponent<UILabel>().text = JsonManager.GetDictionary("SETTING_MSG_PLATE_09")["jp"].ToString();
        mGridSettingPlate.transform.FindChild("SetupPlate11/SetupName").GetComponent<UILabel>().text = JsonManager.GetDictionary("SETTING_MSG_PLATE_10")["jp"].ToString();
        mGridSettingPlate.transform.FindChild("SetupPlate04/SetupName").GetComponent<UILabel>().text = JsonManager.GetDictionary("SETTING_MSG_PLATE_11")["jp"].ToString();
        mGridSettingPlate.transform.FindChild("SetupPlate12/SetupName").GetComponent<UILabel>().text = JsonManager.GetDictionary("SETTING_MSG_PLATE_12")["jp"].ToString();
    }

    public void ButtonNews()
    {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        // Each URL button reads a config_value through GetURLData and only shows a confirmation;
        // the URL opens in ButtonConfirmOk.
        Dictionary<string, object> newsURL = GetURLData("NewsURL");
        SetUrlConfirm((string)newsURL["config_value"]);
    }

    public void ButtonSound()
    {
        // Reads the saved values before PrepareSoundSetting, so the dialog reflects the device's
        // last saved choice rather than field values left from a previous opening.
        GetSoungSettingFromTerminal();
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        PrepareSoundSetting();
    }

    public void GetSoungSettingFromTerminal()
    {
        // Saved values are strings written by ButtonSoundOk; a stored string that float.Parse
        // cannot read throws FormatException here.
        if (SaveData.instance.isExist("bgm_sound_setting"))
        {
            bgmSoundSetting = float.Parse((string)(SaveData.instance.read("bgm_sound_setting")));
            Debug.Log("bgm sound get from terminal");
        }
        else
        {
            // -1 marks "not saved" so that PrepareSoundSetting can fall back to the live volume.
            bgmSoundSetting = -1f;
        }

        if (SaveData.instance.isExist("se_sound_setting"))
        {
            seSoundSetting = float.Parse((string)(SaveData.instance.read("se_sound_setting")));
            Debug.Log("se sound get from terminal");
        }
        else
        {
            seSoundSetting = -1f;
        }

        if (SaveData.instance.isExist("voice_sound_setting"))
        {
            voiceSoundSetting = float.Parse((string)(SaveData.instance.read("voice_sound_setting")));
            Debug.Log("voice sound get from terminal");
        }
        else
        {
            voiceSoundSetting = -1f;
        }
    }

    public void PrepareSoundSetting()
    {
        // Works on local copies so the -1 fallback never reaches the fields; the fields are then
        // set to 0 or 100 below.
        float bgm = bgmSoundSetting;
        if (bgm == -1f)
        {
            bgm = AudioToolkitRequest.GetVolume("BGM");
        }

        float se = seSoundSetting;
        if (se == -1f)
        {
            se = AudioToolkitRequest.GetVolume("SE");
        }

        float voice = voiceSoundSetting;
        if (voice == -1f)
        {
            voice = AudioToolkitRequest.GetVolume("VOICE");
        }

        // Any nonzero volume counts as ON and is stored as 100, so a saved or live value of 35
        // shows the ON toggle and is written back as 100 on OK.
        if (bgm == 0)
        {
            toggle = soundDialog.transform.FindChild("Bgm/ButtonOFF").GetComponent<UIToggle>();
            bgmSoundSetting = 0;
            Debug.Log("BGM is OFF!");
        }
        else
        {
            toggle = soundDialog.transform.FindChild("Bgm/ButtonON").GetComponent<UIToggle>();
            bgmSoundSetting = 100;
            Debug.Log("BGM is ON!");
        }
        // Setting an unchecked toggle to true raises its change event, so BgmOn/BgmOff and the
        // others may also run here with UIToggle.current set; the fields already match the shown state.
        toggle.value = true;

        if (se == 0)
        {
            toggle = soundDialog.transform.FindChild("Se/ButtonOFF").GetComponent<UIToggle>();
            seSoundSetting = 0;
            Debug.Log("SE is OFF!");
        }
        else
        {
            toggle = soundDialog.transform.FindChild("Se/ButtonON").GetComponent<UIToggle>();
            seSoundSetting = 100;
            Debug.Log("SE is ON!");
        }
        toggle.value = true;

        if (voice == 0)
        {
            toggle = soundDialog.transform.FindChild("Voice/ButtonOFF").GetComponent<UIToggle>();
            voiceSoundSetting = 0;
            Debug.Log("Voice is OFF");
        }
        else
        {
            toggle = soundDialog.transform.FindChild("Voice/ButtonON").GetComponent<UIToggle>();
            voiceSoundSetting = 100;
            Debug.Log("Voice is ON");
        }
        toggle.value = true;

        // The dialog is shown only after all three toggles and fields have been set.
        soundDialog.SetActive(true);
    }

    // BGM ボタン---------------------------------------------------------------------------------------------------------
    public void BgmOn()
    {
        Debug.Log("BGM ON!!!");
        // NGUI calls a handler for the toggle that turned off as well as for the one that turned
        // on; checking UIToggle.current.value means only the newly checked button writes the
        // field.
        if (UIToggle.current.value){
            Debug.Log("BGM ON!!! 22");
            AudioToolkitRequest.PlaySE("CALLERO_SE_0001");

            bgmSoundSetting = 100;
        }
    }

    public void BgmOff()
    {
        Debug.Log("BGM OFF!!!");
        if (UIToggle.current.value)
        {
            Debug.Log("BGM OFF!!! 22");
            AudioToolkitRequest.PlaySE("CALLERO_SE_0001");

            bgmSoundSetting = 0;
        }
    }

    //SE ボタン-----------------------------------------------------------------------------------------------------------
    public void SeOn()
    {
        Debug.Log("SE ON!!!");
        if (UIToggle.current.value)
        {
            Debug.Log("SE ON!!! 22");
            AudioToolkitRequest.PlaySE("CALLERO_SE_0001");

            seSoundSetting = 100;
        }
    }

    public void SeOff()
    {
        Debug.Log("SE OFF!!!");
        if (UIToggle.current.value)
        {
            Debug.Log("SE OFF!!! 22");
            AudioToolkitRequest.PlaySE("CALLERO_SE_0001");

            seSoundSetting = 0;
        }
    }

    //Voice ボタン--------------------------------------------------------------------------------------------------------
    public void VoiceOn()
    {
        Debug.Log("Voice ON!!!");
        if (UIToggle.current.value)
        {
            Debug.Log("Voice ON!!! 22");
            AudioToolkitRequest.PlaySE("CALLERO_SE_0001");

            voiceSoundSetting = 100;
        }
    }

    public void VoiceOff()
    {
        Debug.Log("Voice OFF!!!");
        if (UIToggle.current.value)
        {
            Debug.Log("Voice OFF!!! 22");
            AudioToolkitRequest.PlaySE("CALLERO_SE_0001");

            voiceSoundSetting = 0;
        }
    }

    public void ButtonSoundOk()
    {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");

        // Only the ON case may need to start music: at volume 100 with no BGM playing (ID is null)
        // the track MM_002 is started with the flags shown, while OFF just sets the volume to 0.
        if (bgmSoundSetting == 100)
        {
            AudioToolkitRequest.SetVolume("BGM", bgmSoundSetting);
            AudioToolkitBgmInfo bgmInfo = AudioToolkitRequest.GetCurrentBgmInfo();
            if (bgmInfo.ID == null)
            {
                Debug.Log("BGM ACCESS PLAY! ----------------------------------------------------");
                AudioToolkitRequest.PlayBGM("MM_002", false, true);
            }
        }
        else
        {
            AudioToolkitRequest.SetVolume("BGM", bgmSoundSetting);
        }

        // SE and voice volumes are applied as 0 or 100 as they stand. All three values are then
        // written as strings such as "100" or "0" for the next GetSoungSettingFromTerminal.
        AudioToolkitRequest.SetVolume("SE", seSoundSetting);
        AudioToolkitRequest.SetVolume("VOICE", voiceSoundSetting);

        //SaveDataに保存処理を追加
        SaveData.instance.write("bgm_sound_setting", bgmSoundSetting.ToString());
        SaveData.instance.write("se_sound_setting", seSoundSetting.ToString());
        SaveData.instance.write("voice_sound_setting", voiceSoundSetting.ToString());

        soundDialog.SetActive(false);
        // When the save fails, the dialog is already closed and the volumes applied; the failure
        // surfaces as an HttpException carrying CANNOT_SAVE_TERMINATE.
        if (!SaveData.instance.save())
        {
            throw new HttpException(new HttpError(HttpError.ERROR.CANNOT_SAVE_TERMINATE, "cannot save"));
        }
    }

    public void ButtonCodeInput()
    {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        settingMenu.SetActive(false);
        codeInput.SetActive(true);
        // The user's public id is written to the invitation label each time the panel opens.
        codeInput.transform.FindChild("WindowSetting/ScrollView/InvitationCode").gameObject.GetComponent<UILabel>().text = Network.NetworkTask<Network.Auth>.instance.getUserPublicId();
        // checkNesica reads three config entries and throws if any is missing or malformed, after
        // the panel is already visible.
        checkNesica();
        codeInput.SetActive(true);
    }

    public void checkNesica() {
        // Each config entry is read with an as-cast, so a missing or non-dictionary entry becomes
        // null and the indexer below throws NullReferenceException.
        Dictionary<string, object> nesicaStartAtForTest = Network.NetworkTask<Network.Pagedata>.instance.getMstDbConfigByPriority("nesica_start_at") as Dictionary<string, object>;
        // The text must match the pattern yyyy/MM/dd HH:mm:ss exactly or ParseExact throws
        // FormatException; the null provider means current-culture rules apply.
        DateTime nesicaStartAt = DateTime.ParseExact((string)nesicaStartAtForTest["config_value"],
                                                       "yyyy/MM/dd HH:mm:ss",
                                                       null);
        long nesicaStartAtTicks = nesicaStartAt.Ticks;
        // DateTime ticks are 100-nanosecond units, so dividing by 10,000,000 gives whole seconds
        // and drops any fraction; 12:00:00.9 becomes the same second as 12:00:00.
        nesicaStartAtTicks /= 10000000;

        Dictionary<string, object> nesicaEndAtForTest = Network.NetworkTask<Network.Pagedata>.instance.getMstDbConfigByPriority("nesica_end_at") as Dictionary<string, object>;
        DateTime nesicaEndAt = DateTime.ParseExact((string)nesicaEndAtForTest["config_value"],
                                                       "yyyy/MM/dd HH:mm:ss",
                                                       null);
        long nesicaTimelimitTicks = nesicaEndAt.Ticks;
        nesicaTimelimitTicks /= 10000000;

        Dictionary<string, object> nesicaMessageForTest = Network.NetworkTask<Network.Pagedata>.instance.getMstDbConfigByPriority("nesica_message") as Dictionary<string, object>;
        DateTime NESiCAServrTime = Tools.Misc.getPseudoServerTime();
        Debug.Log(NESiCAServrTime.Year + "/"
             + NESiCAServrTime.Month + "/"
             + NESiCAServrTime.Day + "  "
             + NESiCAServrTime.Hour + ":"
             + NESiCAServrTime.Minute + ":"
             + NESiCAServrTime.Second);
        long nesicaCurrentTicks = NESiCAServrTime.Ticks;
        nesicaCurrentTicks /= 10000000;

        // The end time is shown to minutes only and replaces every "{0}" in the configured
        // message; Replace is used, not String.Format, so other braces in the text stay as they
        // are.
        string timelimitForTest = String.Format("{0:yyyy/MM/dd HH:mm}", nesicaEndAt);
        string messageWithValue = (string)nesicaMessageForTest["config_value"];
        messageWithValue = messageWithValue.Replace("{0}", timelimitForTest);
        codeInput.transform.FindChild("WindowSetting/ScrollView/Message1").GetComponent<UILabel>().text = messageWithValue;
        
        // Both bounds are inclusive at one-second precision: a current time in the same second as
        // the end time still shows the campaign button.
        if (nesicaStartAtTicks <= nesicaCurrentTicks && nesicaCurrentTicks <= nesicaTimelimitTicks)
        {
            codeInput.transform.FindChild("WindowSetting/ScrollView/CampaignPageButton").gameObject.SetActive(true);
            // nesicaUrl is set only inside the window; outside it the field keeps whatever it held
            // before, and the button that would use it is hidden.
            Dictionary<string, object> nesicaUrl = GetURLData("NESiCAURL");
            this.nesicaUrl = (string)nesicaUrl["config_value"];
        }
        else
        {
            codeInput.transform.FindChild("WindowSetting/ScrollView/CampaignPageButton").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Opens the confirmation for the URL cached by checkNesica, which ran when the code panel was
    /// opened.
    /// </summary>
    public void ButtonNesicaUrl()
    {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        SetUrlConfirm(nesicaUrl);
    }
    
    public void ButtonCodeInputOk()
    {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        // Reads the raw input text; an empty string sends no request, and the field is cleared in
        // both cases below.
        string code = codeInput.transform.FindChild("WindowSetting/ScrollView/CodeInput/CodeInputArea").gameObject.GetComponent<UIInput>().value;

        if ( code.Length > 0) {
            InsertCode(code);
        }
        codeInput.transform.FindChild("WindowSetting/ScrollView/CodeInput/CodeInputArea").gameObject.GetComponent<UIInput>().value = string.Empty;
    }

    public void InsertCode(string code) {
        Debug.Log(code);
        // The trailing true is passed through to campaigncodeEnter; on failure this callback only
        // logs and shows nothing to the user.
        StartCoroutine(NetSequence.instance.campaigncodeEnter(code, (bool success) => {
            if (success) {
                //data use for campaign
                long code_type = Network.NetworkTask<Network.Campaigncode>.instance.getCodeType();
                Debug.Log("code type:" + code_type);
                if (code_type == 0) {  //NESiCA
                    authCodeDialog.transform.FindChild("Message").GetComponent<UILabel>().text = "NESiCA IDを受け付けました。" + Environment.NewLine
                                                                                                + Environment.NewLine
                                                                                                + "称号の付与、特典の配布は、" + Environment.NewLine
                                                                                                + "キャンペーン期間が終了し次第、" + Environment.NewLine
                                                                                                + "順次実施しますので、お待ちください。";
                } else {
                    authCodeDialog.transform.FindChild("Message").GetComponent<UILabel>().text = "コードを確認しました。" + Environment.NewLine
                                                                                                + Environment.NewLine
                                                                                                + "特典をプレゼントボックスに" + Environment.NewLine
                                                                                                + "贈りました。";
                }
                DisplayCodeSuccess();
            }
            else {
                Debug.Log("code enter ERROR!");
            }
        },true));
    }

    public void DisplayCodeSuccess()
    {
        authCodeDialog.SetActive(true);
    }

    public void ButtonCodeSuccessOk()
    {
        codeInput.transform.FindChild("WindowSetting/ScrollView/CodeInput/CodeInputArea").gameObject.GetComponent<UIInput>().value = string.Empty;
        authCodeDialog.SetActive(false);
    }

    public void ButtonInsertCodeReturn()
    {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        codeInput.SetActive(false);
        settingMenu.SetActive(true);
    }

    public void ButtonChangeName()
    {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        // Opening while already open only refills the labels and input below; the dialog is
        // activated just when hidden.
        if (!reNameDialog.activeSelf)
        {
            reNameDialog.SetActive(true);
        }

        //DialogのContents情報を日本語表記に設定
        JsonManager.Create("PartnerSelectMassege.json", "message");
        reNameDialog.transform.FindChild("CommonWindow/TiltleBg/HeaderText").GetComponent<UILabel>().text = JsonManager.GetDictionary("USER_NAME_HEADER_LABEL")["jp"].ToString();
        reNameDialog.transform.FindChild("CommonWindow/Message").GetComponent<UILabel>().text = JsonManager.GetDictionary("USER_NAME_DIALOG_INPUT_NEW_NAME")["jp"].ToString();
        reNameDialog.transform.FindChild("CommonWindow/Message2").GetComponent<UILabel>().text = JsonManager.GetDictionary("USER_NAME_DIALOG_NOTATION_02")["jp"].ToString();
        reNameDialog.transform.FindChild("ButtonOk/Label").GetComponent<UILabel>().text = JsonManager.GetDictionary("USER_NAME_DIALOG_BUTTON_OK")["jp"].ToString();
        reNameDialog.transform.FindChild("ButtonCancel/Label").GetComponent<UILabel>().text = JsonManager.GetDictionary("USER_NAME_DIALOG_BUTTON_CANCEL")["jp"].ToString();

        IDictionary user = Network.NetworkTask<Network.User>.instance.getUser();
        // Prefills the input with the current user_name, so pressing OK unchanged sends the same
        // name again.
        reNameDialog.transform.FindChild("CommonWindow/InputFormBg").gameObject.GetComponent<UIInput>().value = (string)user["user_name"];
    }

    public void ButtonChangeNameOk()
    {
        string newName = reNameDialog.transform.FindChild("CommonWindow/InputFormBg").gameObject.GetComponent<UIInput>().value;

        // An empty name keeps the dialog open, plays the other sound and clears the InputText
        // label shown inside the input field.
        if (newName.Length > 0)
        {
            AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
            if (reNameDialog.activeSelf)
            {
                reNameDialog.SetActive(false);
            }
            ChangeName(newName);
        }
        else
        {
            AudioToolkitRequest.PlaySE("CALLERO_SE_0003");
            reNameDialog.transform.FindChild("CommonWindow/InputFormBg/InputText").gameObject.GetComponent<UILabel>().text = string.Empty;
        }
    }

    public void ButtonChangeNameCancel()
    {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0002");

        if (reNameDialog.activeSelf)
        {
            reNameDialog.SetActive(false);
        }
    }

    private void ChangeName(string name)
    {
        // The dialog is already closed when this request starts. On success
        // TopMenuHeader.UpdateName refreshes the header and a common OK dialog reports the change;
        // on failure only a log line is written.
        StartCoroutine(NetSequence.instance.userName(name, (bool success) => {
            if (success) {
                TopMenuHeader.UpdateName();//NESiCA TopMenuHeader 画面Nameが変更する

                JsonManager.Create("DialogMessage.json", "message");
                string title = JsonManager.GetDictionary("DIALOG_MSG_NAME_CHANGE01")["jp"].ToString();
                string msg = JsonManager.GetDictionary("DIALOG_MSG_NAME_CHANGE02")["jp"].ToString();
                // The title and message pass through a small dictionary before reaching
                // CreateCommonOkDialog; the callback takes no action for any button.
                Dictionary<string, object> ret = new Dictionary<string, object>
                                                          {
                                                                 {"title", title},
                                                                 {"msg", msg}
                                                          };
                ViewCommonMono.instance.CreateCommonOkDialog((string)ret["title"], (string)ret["msg"],
                        (ViewCommonMono.ButtonResultId buttonId) =>
                {
                    if (buttonId == ViewCommonMono.ButtonResultId.ok)
                    {
                    }
                });
            }
            else {
                Debug.Log("code enter ERROR!");
            }
        },true));
    }

    public void ButtonPushNotification()
    {
        // The dialog opens only after settingGet succeeds, so the sound plays before the dialog
        // appears.
        LoadPushSettingData();
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
    }

    public void ButtonPushNotificationOk()
    {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        // Sends whatever pushSetting holds; LoadPushSettingData set it, and the toggle handlers
        // may have changed it since.
        ModifyPushSettingData(pushSetting);
    }

    private void LoadPushSettingData()
    {
        // The argument 1 and the unique id are passed unchanged to settingGet; on failure
        // ErrorHandling("push") shows an error whose OK reloads the Setting scene.
        StartCoroutine(NetSequence.instance.settingGet(1, weldarenUniqueId, (bool success) => {
            if (success) {
                Debug.Log("NetSequence.instance.settingGet サクセス!!!" + weldarenUniqueId);
                long push = Network.NetworkTask<Network.Push>.instance.getPush();
            
                // Any value other than 1 is treated as off and stored as "0".
                if (push == 1)
                {
                    Debug.Log("PUSH通知設定情報取得 1!!!");
                    pushSetting = "1";
                    UIToggle toggle = pushDialog.transform.FindChild("Push/ButtonON").GetComponent<UIToggle>();
                    // Setting the toggle raises its change event, so ButtonWeldarenPushOn or
                    // ButtonWeldarenPushOff may run here and write the same value again.
                    toggle.value = true;
                }
                else
                {
                    Debug.Log("PUSH通知設定情報取得 0!!!");
                    pushSetting = "0";
                    UIToggle toggle = pushDialog.transform.FindChild("Push/ButtonOFF").GetComponent<UIToggle>();
                    toggle.value = true;
                }
                pushDialog.SetActive(true);
            } else {
                ErrorHandling("push");
            }
        },true));
    }

    public void ButtonWeldarenPushOn()
    {
        Debug.Log("ButtonWeldarenPushOn関数Start");
        // As with the sound toggles, only the newly checked button acts.
        if (UIToggle.current.value)
        {
            if (!mFirst) {
                AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
            }
            mFirst = false;

            // pushSetting is kept as "1" or "0" and parsed with long.Parse on OK. If nothing
            // has been loaded or chosen yet, it is null and the parse throws.
            pushSetting = "1";
            Debug.Log("PUSh to 1");
        }
        Debug.Log("ButtonWeldarenPushOn関数End");
    }

    public void ButtonWeldarenPushOff()
    {
        Debug.Log("ButtonWeldarenPushOff関数Start");
        if (UIToggle.current.value)
        {
            if (!mFirst) {
                AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
            }
            mFirst = false;

            pushSetting = "0";
            Debug.Log("PUSh to 0");
        }
        Debug.Log("ButtonWeldarenPushOff関数End");
    }

    private void ModifyPushSettingData(string setValue)
    {
        // long.Parse turns "1" or "0" into the numeric flag; it runs before any UI change, so a
        // bad value throws while the push dialog is still open.
        long pushValue = long.Parse(setValue);

        //通知処理待ち中のダイアログを表示する
        pushDialog.SetActive(false);
        // The loading dialog also blocks the back key until the request callback hides it.
        loadDialog.SetActive(true);

        StartCoroutine(NetSequence.instance.settingModify(WeldarenCommon.weldarenDeviceId, pushValue, 1, weldarenUniqueId, (bool success) => {

            if (success)
            {
                Debug.Log("NetSequence.instance.settingModify サクセス!!!");
                // The error code is only logged. Success and failure both end by hiding the
                // loading dialog, and the push dialog is not reopened.
                long errorCode = Network.NetworkTask<Network.Push>.instance.getError();

                Debug.Log("NetSequence.instance.settingModify errorCode=[" + errorCode + "]");
                //通知処理待ち中のダイアログを非表示する
                loadDialog.SetActive(false);

            } else {
                //通知処理待ち中のダイアログを非表示する
                loadDialog.SetActive(false);
            }
        },true));
    }

    // 課金履歴 ---------------------------------------------------------------------------------------------------------
    public void ButtonPurchaseHistory()
    {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        settingMenu.SetActive(false);
        purchaseHistory.SetActive(true);
        // The panel switch and the loading dialog happen before the request; on failure the
        // loading dialog is hidden and the empty history panel stays open.
        loadDialog.SetActive(true);

        StartCoroutine(NetSequence.instance.getGoldHistory((bool success) => {
            if (success) {
                // The unit texts are loaded once per response and appended to every row.
                JsonManager.Create("ShopMessage.json", "message");
                string gem = JsonManager.GetDictionary("SHOP_MSG_GEM_NAME")["jp"].ToString();
                string gemBill = JsonManager.GetDictionary("SHOP_MSG_GEM_BUYGEMDIALOG_16")["jp"].ToString();

                IList goldHistory = Network.NetworkTask<Network.User>.instance.getGoldHistory();
                // Rows are named 1, 2, 3 and so on in list order; the names are not read anywhere
                // in this class.
                int cnt = 1;
                foreach (Dictionary<string, object> obj in goldHistory) {
                    GameObject plate = Instantiate(Resources.Load("Setting/BuyHistory")) as GameObject;
                    plate.name = cnt.ToString();

                    // created_at must match yyyy-MM-dd HH:mm:ss exactly, or FormatException stops
                    // the loop, leaving the rows added so far in place and the loading dialog
                    // visible.
                    DateTime createDate = DateTime.ParseExact((string)obj["created_at"],
                        "yyyy-MM-dd HH:mm:ss", null);
                    plate.transform.FindChild("DayVar").GetComponent<UILabel>().text = String.Format("{0:yyyy-MM-dd}", createDate);
                    object gemAmount = obj["gold_amount"];
                    plate.transform.FindChild("JemAmount").GetComponent<UILabel>().text = gemAmount.ToString() + gem;
                    object billAmount = obj["price"];
                    // The child name "BillingAmount " includes a trailing space and has to match
                    // the prefab exactly.
                    plate.transform.FindChild("BillingAmount ").GetComponent<UILabel>().text = billAmount.ToString() + gemBill;

                    // AddChild re-parents the plate, then scale and position are reset so the
                    // instantiated prefab sits as a plain grid cell before the grid lays it out.
                    purchaseHistoryGrid.AddChild(plate.transform);
                    plate.transform.localScale = new Vector3(1f, 1f, 1f);
                    plate.transform.localPosition = new Vector3(0f, 0f, 0f);
                    purchaseHistoryGrid.repositionNow = true;

                    Debug.Log(obj["created_at"]);
                    Debug.Log(obj["gold_amount"]);
                    Debug.Log(obj["price"]);
                    cnt++;
                }
                loadDialog.SetActive(false);
                // A final Reposition lays out all rows at once, then the scroll view and scroll
                // bar are reset so the list starts at its first position.
                purchaseHistoryGrid.Reposition();
                purchaseHistory.transform.FindChild("WindowHistory/ScrollView").GetComponent<UIScrollView>().ResetPosition();
                purchaseHistory.transform.FindChild("WindowHistory/ScrollBar").GetComponent<UIScrollBar>().value = 0.0f;
            }
            else {
                loadDialog.SetActive(false);
            }
        }));
    }

    public void uninitPurchaseHistory()
    {
        // The Unity object test is false both for null and for a destroyed grid.
        if (purchaseHistoryGrid)
        {
            GameObject[] sources = ViewCommon.getChildren(purchaseHistoryGrid, false);    // 未整列状態の全子
            int max = sources.Length;

            for (int i = 0; i < max; i++)
            {
                // Destroy is deferred to the end of the frame, so the children still exist for the
                // rest of this frame.
                Destroy(sources[i].gameObject);
            }
        }
    }

    public void purchaseHistoryReturnButton()
    {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        // Clearing on exit keeps the next ButtonPurchaseHistory from appending rows to the old
        // ones.
        uninitPurchaseHistory();
        purchaseHistory.SetActive(false);
        settingMenu.SetActive(true);
    }

    // <summary> URIデータ取得 <summary>
    private Dictionary<string, object> GetURLData(string configKey)
    {
        // The as-cast yields null for a missing or non-dictionary entry; every caller then indexes
        // config_value directly, which throws NullReferenceException.
        return Network.NetworkTask<Network.Pagedata>.instance.getMstDbConfigByPriority(configKey) as Dictionary<string, object>;
    }

    public void ButtonOfficialSite()
    {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        Dictionary<string, object> officialSite = GetURLData("OfficialSiteURL");
        SetUrlConfirm((string)officialSite["config_value"]);
    }

    public void ButtonHelp()
    {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        Dictionary<string, object> officialSite = GetURLData("HelpURL");
        SetUrlConfirm((string)officialSite["config_value"]);
    }

    public void ButtonSupport()
    {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        Dictionary<string, object> officialSite = GetURLData("SupportURL");

        // user_id must be boxed as a long, or the unboxing casts below throw InvalidCastException.
        Dictionary<string, object> user = Network.NetworkTask<Network.User>.instance.getUser() as Dictionary<string, object>;
        string os_name = string.Empty;
        int os_version = 0;

        // os_name is always "android" here, whatever the running platform.
        os_name = "android";
        string version = SystemInfo.operatingSystem;
        // Takes the major version: keep the text before the first '.', then the last
        // space-separated word. For example, "Android OS 8.1.0 / API-27" gives "Android OS 8",
        // then "8". A string without that shape leaves the version as 0.
        version = version.Split(new char[] { '.' })[0];
        string[] parts = version.Split(new char[] { ' ' });
        version = parts[parts.Length - 1];
        int.TryParse(version, out os_version);

        // The config value is a format string: {0} receives user_id, {1} the os name and {2} the
        // major version, so the same text appears in the log and the confirmation.
        Debug.Log("Support URL : " + String.Format((string)officialSite["config_value"], (long)user["user_id"], os_name, os_version));
        SetUrlConfirm(String.Format((string)officialSite["config_value"], (long)user["user_id"], os_name, os_version));
    }

    public void ButtonAgreement()
    {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        Dictionary<string, object> officialSite = GetURLData("AgreementURL");
        SetUrlConfirm((string)officialSite["config_value"]);
    }

    public void ButtonCredit()
    {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        Dictionary<string, object> officialSite = GetURLData("CreditURL");
        SetUrlConfirm((string)officialSite["config_value"]);
    }

    public void ButtonMovieBasis()
    {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        Dictionary<string, object> officialSite = GetURLData("PromoMovieURL_basic");
        SetUrlConfirm((string)officialSite["config_value"]);
    }

    public void ButtonMovieAdvanced()
    {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        Dictionary<string, object> officialSite = GetURLData("PromoMovieURL_advance");
        SetUrlConfirm((string)officialSite["config_value"]);
    }
 
    public void SetUrlConfirm(string url)
    {
        // The title and guide text are reloaded from DialogMessage.json on each call; the URL
        // itself is not shown, only kept in goToUrl.
        JsonManager.Create("DialogMessage.json", "message");
        string title = JsonManager.GetDictionary("DIALOG_MSG_CONFIRMATION")["jp"].ToString();
        string guideMessage01 = JsonManager.GetDictionary("DIALOG_MSG_GUIDE_01")["jp"].ToString();
        string guideMessage02 = JsonManager.GetDictionary("DIALOG_MSG_GUIDE_02")["jp"].ToString();

        okCancelDialogTitle.text = title;
        okCancelDialogMsg.text = guideMessage01 + Environment.NewLine + guideMessage02;
        goToUrl = url;
        okCancelDialog.SetActive(true);
    }

    public void ButtonConfirmOk()
    {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        // Opens goToUrl as last set by SetUrlConfirm; the back key reaches ButtonConfirmCancel
        // instead, which closes without opening.
        Application.OpenURL(goToUrl);
        okCancelDialog.SetActive(false);
    }

    public void ButtonConfirmCancel()
    {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0002");
        okCancelDialog.SetActive(false);
    }
    
    public void ButtonReturnTitleScreen()
    {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        // Leaves for the Title scene without a confirmation.
        sceneResources.ChangeScene("Title");
    }

    public void ErrorHandling(string type)
    {
        string errorTitle = string.Empty;
        string errorMsg = string.Empty;
        // The loading dialog is hidden first, since this method is reached from request callbacks.
        loadDialog.SetActive(false);
       
        switch (type)
        {
            case "push":
                errorTitle = "PUSHエラー";
                errorMsg = "エラーが発生しました。" + Environment.NewLine + Environment.NewLine + "設定画面に戻ります。";
                // The handler is added to the shared OK button's onClick, so from then on that
                // button also reloads the Setting scene until CommonOkDialogButtonEventRemove
                // takes it off.
                CommonOkDialogButtonEventAdd(PushErrorOk);
                break;

            case "codeInput":
                errorTitle = "コードエラー";
                errorMsg = "入力したコードは無効です。" + Environment.NewLine + Environment.NewLine+"入力済み又は入力コードに誤りがあります。"+Environment.NewLine+"ご確認の上再度ご入力ください。";
                // The codeInput case sets only text, so its OK button runs whatever handlers are
                // already attached; a type matching neither case shows an empty title and message.
                break;
        }
        okDialog.transform.FindChild("CommonWindow/TiltleBg/HeaderText").gameObject.GetComponent<UILabel>().text = errorTitle;
        okDialog.transform.FindChild("Message").gameObject.GetComponent<UILabel>().text = errorMsg;
        okDialog.SetActive(true);
    }

    public void PushErrorOk()
    {
        // Reloading the Setting scene rebuilds this screen through Start, which also resets the
        // back-key gate.
        sceneResources.ChangeScene("Setting");
    }

    public void CommonOkDialogButtonEventAdd(EventDelegate.Callback buttonOkEvent)
    {
        // Both helpers look up ButtonOk on every call and change its onClick list in place;
        // removal matches the callback by delegate.
        UIButton okButton = okDialog.transform.FindChild("ButtonOk").gameObject.GetComponent<UIButton>();
        EventDelegate.Add(okButton.onClick, buttonOkEvent);
        Debug.Log("DialogButtonEventAdd 関数 End");
    }

    public void CommonOkDialogButtonEventRemove(EventDelegate.Callback buttonOkEvent)
    {
        UIButton okButton = okDialog.transform.FindChild("ButtonOk").gameObject.GetComponent<UIButton>();
        EventDelegate.Remove(okButton.onClick, buttonOkEvent);
        Debug.Log("TestDialogButtonEventRemove 関数 End");
    }
}
