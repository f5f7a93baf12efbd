/*
 * Runs the title scene: Start finds the UI root, scene resources and the Google Play Games object,
 * fires the title animation and music, and sets a flag for later scenes. TitleStartSetting, which
 * LogoManager calls, checks for a service-end notice, plays the title voice and wires the start
 * button. A press runs loginProcess, which loads the user, logs in, downloads data and then moves
 * to the DownLoad scene. PushStartButton and mPushButton are press guards shared by the button
 * handlers; the SubScene fields and the Fade and FadeCheck coroutines describe a timed logo fade
 * sequence.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class TitleSceneManager : SingletonMonoBehaviour<TitleSceneManager> {
	
	/// <summary>
	/// Stages in the order FadeCheck steps through them; each stage hands over to the next, ending
	/// at Title, which has no successor.
	/// </summary>
	public enum SubScene
	{
		FennefenLogo_FadeIn,
		FennefenLogo,
		FennefenLogo_FadeOut,
		COGLogo_FadeIn,
		COGLogo,
		COGLogo_FadeOut,
		Title,
	}
	/// <summary>
	/// Seconds per fade; it matches the alpha rate in Fade, where mTime*2 reaches 1 after 0.5 s.
	/// </summary>
	private const float FADE_TIME = 0.5f;
	private SubScene        mSubScene        = SubScene.FennefenLogo_FadeIn;
	/// <summary>
	/// Stage seen on the previous FadeCheck; a difference from mSubScene marks a transition and
	/// triggers the one-time object switches.
	/// </summary>
	private SubScene		mBeforeSubScene  = SubScene.FennefenLogo_FadeIn;
	/// <summary>
	/// Static, so the elapsed time of the current stage is shared by every instance and every Fade
	/// call; Fade zeroes it when a stage ends.
	/// </summary>
	private static float mTime				         = 0;
	private SceneResources mSceneResources = null;
	/// <summary>
	/// Guard for the start, sign-in and achievement buttons, so one press is handled at a time.
	/// </summary>
	private bool            PushStartButton  = false;
	/// <summary>
	/// Separate guard for the maintenance and refund buttons.
	/// </summary>
	private bool mPushButton				 = false;
	private bool VolumeState 				 = false;
	
	private GameObject mUIRootFrame;
	
	private UISprite        mSpriteFennefen    = null;
	private UISprite        mSpriteCOG       = null;
	
	/// <summary>
	/// Set only when the login callback reports success; it decides whether loginProcess downloads
	/// data.
	/// </summary>
	private bool            mCreateUserFlag  = false;
	
	//googleplus用
	private GameObject mGoogleObj;
	private GooglePlayGameServiceManager mGoogleManager;
	/// <summary>
	/// Result of the last sign-in, taken from the final value the SignIn coroutine yielded.
	/// </summary>
	private bool mGoogleLogin = false;
	
	/// <summary>
	/// True once the title is shown; the back-key exit prompt waits for it and getTitleVoice
	/// reports it.
	/// </summary>
	private bool mTitleVoice = false;
	
	/// <summary>
	/// Order matters: mUIRootFrame must be found before the Google object lookup and setTitleCall,
	/// which both search under it.
	/// </summary>
	void Start ()
	{
		mSubScene        = SubScene.FennefenLogo_FadeIn;
		mBeforeSubScene  = mSubScene;
		
		mUIRootFrame     = GameObject.Find ("UIRoot");
		
		// GetComponent(Type) returns a Component, so the as-cast yields null if the object has no
		// SceneResources.
		mSceneResources  = GameObject.Find("SceneResources").GetComponent(typeof(SceneResources)) as SceneResources;
			
		//google初期化
		mGoogleObj  = mUIRootFrame.transform.FindChild ("AnimRoot/Title/Google").gameObject;
		mGoogleObj.SetActive(true);
		mGoogleManager 		 = mGoogleObj.GetComponent(typeof(GooglePlayGameServiceManager)) as GooglePlayGameServiceManager;
		
		mTitleVoice = false;
		
		setTitleCall ();
		
		// Sets a static flag on TopMenuSceneData that later scenes can read.
		TopMenuSceneData.mBeforeSceneIsLogin = true;
		
	}

	public bool getTitleVoice(){
		return mTitleVoice;
	}

	/// <summary>
	/// The service-end check runs first, so its dialog is open before the voice plays and the start
	/// button is wired.
	/// </summary>
	public void TitleStartSetting(){
		CheckServiceEnd();//メンテナンスチェック
		mTitleVoice = true;
		AudioToolkitRequest.PlaySE ( "MV_00_001" );
		GameObject Button = mUIRootFrame.transform.FindChild ("AnimRoot/Title/StartButtonCollider").gameObject;
		UIButton ButtonTrigger = Button.GetComponent<UIButton>();
		// EventDelegate.Add appends onPressStartButton to the button's onClick list, so a click
		// calls it.
		EventDelegate.Add(ButtonTrigger.onClick, onPressStartButton);
	}

	/// <summary>
	/// Fires the TitleStart trigger, and starts looping BGM only when an AudioToolkitRoot object
	/// exists, so the scene runs without the audio setup.
	/// </summary>
	void setTitleCall (){
		GameObject AnimRootFrame = mUIRootFrame.transform.FindChild ("AnimRoot").gameObject;
		Animator   AnimSystem	 = AnimRootFrame.GetComponent<Animator> ();
		AnimSystem.SetTrigger ("TitleStart");

		GameObject AudioObj = GameObject.Find("AudioToolkitRoot");
		if(AudioObj != null ){
			AudioToolkitRequest.PlayBGM("MM_001", true);
		}
	}
	
	/// <summary>
	/// Advances one frame of a stage: adds this frame's delta to mTime and sets the sprite alpha to
	/// mTime*2 when fading in or 1 minus that when fading out, clamped to 0..1. For example at
	/// mTime 0.3 the alpha is 0.6 fading in and 0.4 fading out; with no sprite only the timer runs,
	/// as in the 1 s hold stages.
	/// </summary>
	private IEnumerator  Fade(float fadeTime, SubScene nextSubScene, UISprite sprite = null, bool fadeIn = true) {
		mTime     += Time.deltaTime;
		if (sprite != null) {
			if (fadeIn) {
				sprite.alpha = mTime*2.0f;
				if (sprite.alpha >= 1.0f) sprite.alpha = 1.0f;
			} else {
				sprite.alpha = 1.0f - mTime*2.0f;
				if (sprite.alpha <= 0.0f) sprite.alpha = 0.0f;
			}
		}
		// Uses >, so the stage ends on the first frame whose total exceeds fadeTime; zeroing mTime
		// gives the next stage a fresh timer.
		if (mTime > fadeTime) {
			mTime = 0;
			mSubScene = nextSubScene;
		}
		yield return null;
	}
	
	/// <summary>
	/// Each call starts one Fade step for the current stage, then compares with mBeforeSubScene so
	/// the object switches below run once per transition rather than on every call.
	/// </summary>
	private IEnumerator FadeCheck (){
		switch(mSubScene) {
		case SubScene.FennefenLogo_FadeIn :
			StartCoroutine( Fade(FADE_TIME, SubScene.FennefenLogo, mSpriteFennefen));
			break;
		case SubScene.FennefenLogo        :
			StartCoroutine( Fade(1.0f,  SubScene.FennefenLogo_FadeOut));
			break;
		case SubScene.FennefenLogo_FadeOut:
			StartCoroutine( Fade(FADE_TIME, SubScene.COGLogo_FadeIn, mSpriteFennefen, false));
			break;
		case SubScene.COGLogo_FadeIn    :
			StartCoroutine( Fade(FADE_TIME, SubScene.COGLogo, mSpriteCOG));
			break;
		case SubScene.COGLogo           :
			StartCoroutine( Fade(1.0f,  SubScene.COGLogo_FadeOut));
			break;
		case SubScene.COGLogo_FadeOut   :
			StartCoroutine( Fade(FADE_TIME, SubScene.Title, mSpriteCOG, false));
			break;
		case SubScene.Title             :
			
			break;
		}
		
		// StartCoroutine runs Fade's body up to its yield at once, so a stage change made there is
		// already visible here.
		if (mBeforeSubScene != mSubScene) {
			Debug.Log ("mBeforeSubScene != mSubScene : ");
			switch(mSubScene) {
			case SubScene.FennefenLogo_FadeIn :
				break;
			case SubScene.FennefenLogo        :
				break;
			case SubScene.FennefenLogo_FadeOut:
				break;
			case SubScene.COGLogo_FadeIn    :
				// Entering the second logo's fade-in: hide the first logo and show the second.
				GameObject Cappcom = mUIRootFrame.transform.FindChild ("CenterAnchor/FennefenLogo").gameObject;
				Cappcom.SetActive (false);
				GameObject Cog = mUIRootFrame.transform.FindChild ("CenterAnchor/CogLogo").gameObject;
				Cog.SetActive (true);
				break;
			case SubScene.COGLogo           :
				break;
			case SubScene.COGLogo_FadeOut   :
				break;
			// Entering Title: hide the logo, show the title, play the title voice and wire the
			// start button, the same setup TitleStartSetting does, but under CenterAnchor/Title
			// instead of AnimRoot/Title.
			case SubScene.Title             :
				GameObject mCog = mUIRootFrame.transform.FindChild ("CenterAnchor/CogLogo").gameObject;
				mCog.SetActive (false);
				GameObject mTitle = mUIRootFrame.transform.FindChild ("CenterAnchor/Title").gameObject;
				mTitle.SetActive (true);
				mTitleVoice = true;
				AudioToolkitRequest.PlaySE ( "MV_00_001" );
				GameObject Button = mUIRootFrame.transform.FindChild ("CenterAnchor/Title/StartButtonCollider").gameObject;
				UIButton ButtonTrigger = Button.GetComponent<UIButton>();
				EventDelegate.Add(ButtonTrigger.onClick, onPressStartButton);
				break;
			}
			// Recorded after the switch, so the next call sees no change until Fade advances the
			// stage again.
			mBeforeSubScene = mSubScene;
		}
		
		yield return null;
	}
	
	void Update()
	{
	}
	 
	/// <summary>
	/// Back-key handling for Android and the Windows editor; it does nothing while SceneResources
	/// reports a fade.
	/// </summary>
	private void AndroidCallBackReturnButton()
	{
		//フェード中は何もしない
		if(mSceneResources.IsFading())return;

		if((Application.platform == RuntimePlatform.Android)||(Application.platform == RuntimePlatform.WindowsEditor))
		{
			// Input.GetKey is true on every frame the key is held, not only on the frame it goes
			// down.
			if(Input.GetKey (KeyCode.Home) || Input.GetKey(KeyCode.Escape) ||Input.GetKey(KeyCode.Menu))
			{

				Debug.Log("Back Key Button...");
				GameObject dialogPanels = GameObject.Find("DialogPanel");
				// Scans DialogPanel's children: an open service-end dialog turns the back key into
				// quitting, an open login-bonus or loading dialog swallows it, and any other child
				// is passed over.
				foreach(Transform childTrans in dialogPanels.transform)
				{
					GameObject childObj = childTrans.gameObject;
					if(childObj.activeInHierarchy || childObj.activeSelf)
					{
						switch(childObj.name) 
						{
						case "ServiceEndDialog":
							onPressApplicationEnd();
							return;
						case "SideWall":
							break;
						case "LoginBonusWindow":
							case "LoadingDialog":
							return;
							default:
							break;
						}
					}
				}
				// No exit prompt until the title has appeared.
				if(!mTitleVoice)return;
				// Loads TitleMessage.json and takes the jp strings for the confirm dialog; only
				// the OK result quits, and any other result leaves the app running.
				JsonManager.Create("TitleMessage.json", "message");
				string exitTitle = JsonManager.GetDictionary("BACK_KEY_MESS_TITLE")["jp"].ToString();
				string exitMessage = JsonManager.GetDictionary("BACK_KEY_MESS_01")["jp"].ToString();
				ViewCommonMono.instance.CreateCommonOkCancelDialog(exitTitle, exitMessage, delegate(ViewCommonMono.ButtonResultId buttonId) {
					if(buttonId == ViewCommonMono.ButtonResultId.ok){
						
						Application.Quit();
					}
				},ViewCommonMono.DIALOG_TYPE.Common);
			}
		}
	}
	
	/// <summary>
	/// Only when a stored user id loads does it log in and, on success, download data and fetch the
	/// payment list; every path, failures included, ends by changing to the DownLoad scene.
	/// </summary>
	public IEnumerator loginProcess()
	{
		if (NetSequence.instance.loadUserId()) {
			// Yielding the nested coroutine waits for login to finish, so mCreateUserFlag is set
			// before it is tested below.
			yield return StartCoroutine (NetSequence.instance.loginProcess (delegate(bool success) {
				if (success) {
					mCreateUserFlag = true;
				} else {
				}
			},true));
			if(mCreateUserFlag)  {
				yield return StartCoroutine( NetSequence.instance.downloadDatas(delegate(bool success) {
					if (success) {
						PaymentManager payment = (PaymentManager)GameObject.Find("paymentObject").GetComponent(typeof(PaymentManager));
						payment.GetPaymentList();
					} else {
					}
				},true));
			}
		}
		mSceneResources.ChangeScene("DownLoad");
		yield break;
	}
	
	/// <summary>
	/// The guard is not cleared on this path, so once login starts, later presses of this and the
	/// other PushStartButton-guarded buttons are ignored.
	/// </summary>
	public void onPressStartButton()
	{
		if(!PushStartButton) {
			PushStartButton = true;
			AudioToolkitRequest.PlaySE ( "CALLERO_SE_0036" );
			StartCoroutine( loginProcess() );
		}
	}


	//単一ボタンコールバック
	public void onPressGooglePlusLoginButton()
	{
		LogManager.instance.d("onPressGooglePlusLoginButton",false);
		if(!PushStartButton) {
			LogManager.instance.d("onPressGooglePlusLoginButton : true",false);
			PushStartButton = true;
			AudioToolkitRequest.PlaySE ( "CALLERO_SE_0001" );
			
			// StartCoroutine returns at SingIn's first yield, so the next line clears the guard
			// before sign-in completes; SingIn clears it again when done.
			StartCoroutine(SingIn());
			PushStartButton = false;
		}
	}
	//途中処理があるのでコルーチン化
	private IEnumerator SingIn()
	{
		IEnumerator coroutine = mGoogleManager.SignIn();
		yield return StartCoroutine(coroutine);
		LogManager.instance.d("coroutine end ",false);
		mGoogleLogin = Convert.ToBoolean(coroutine.Current);
		Debug.Log ("mGoogleLogin : " + mGoogleLogin);
		LogManager.instance.d("mGoogleLogin loginbbutton " + mGoogleLogin,false);
		PushStartButton = false;
		yield return null;
	}
	
	
	/// <summary>
	/// Sends achievement type 1 with the value 0.0 and then shows the achievements UI; the guard is
	/// set and cleared within this one call.
	/// </summary>
	public void onPressGooglePlayAchievementButton()
	{
		LogManager.instance.d("mGoogleLogin " + mGoogleLogin,false);
		LogManager.instance.d("PushStartButton " + PushStartButton,false);
		if(!PushStartButton) {
			PushStartButton = true;
			AudioToolkitRequest.PlaySE ( "CALLERO_SE_0001" );
			
			int type = 1;
			float setPoint = 0.0f;
			GooglePlayAchievementReset(type,setPoint);
			
			mGoogleManager.GooglePlayGamesShowAchievement();
			PushStartButton = false;
		}
	}
	
	private void GooglePlayAchievementReset(int type, float setPoint){
		// The returned flag is only logged, so a failed call still goes on to show the
		// achievements.
		bool isSuccess = GooglePlayGameServiceManagerCommon.instance.GooglePlayGamesSetAchievement (type,setPoint);
		Debug.Log ("reset : " + isSuccess);
	}
	
	/// <summary>
	/// Opens the external games page in the browser; the guard is set and cleared within this one
	/// call.
	/// </summary>
	public void onPressMaintenanceDialogGameButton()
	{
		if(!mPushButton) {
			mPushButton = true;
			AudioToolkitRequest.PlaySE ( "CALLERO_SE_0001" );
			
			Application.OpenURL( "http://www.game-site.example/games.html" );
			mPushButton = false;
		}
	}
	
	/// <summary>
	/// A non-null service-end message in Tools.Misc opens the service-end dialog; null leaves the
	/// title as it is.
	/// </summary>
	private void CheckServiceEnd() {
		if (Tools.Misc.mServiceEndMessage == null) return;
		OpenServiceEndDialog();
	}
	
	/// <summary>
	/// Fills ServiceEndDialog under DialogPanel: header and button labels from the jp strings in
	/// TitleMessage.json, the body from the service-end message, and the scroll view reset after
	/// the text changes.
	/// </summary>
	private void OpenServiceEndDialog() {
		//ダイアログ生成
		GameObject dialogPanels = GameObject.Find("DialogPanel").gameObject;

		GameObject window = dialogPanels.transform.FindChild( "ServiceEndDialog").gameObject;
		window.SetActive( true );
		
		JsonManager.Create("TitleMessage.json", "message");
		
		window.transform.FindChild ("CommonWindow/TiltleBg/HeaderText").GetComponent<UILabel>().text =JsonManager.GetDictionary("DIALOG_TITLE_SERVICE_END")["jp"].ToString();
		window.transform.FindChild ("CommonWindow/ScrollView/Message").GetComponent<UILabel>().text = Tools.Misc.mServiceEndMessage;
		window.transform.FindChild ("CommonWindow/ScrollView").GetComponent<UIScrollView>().ResetPosition();
		
		window.transform.FindChild ("ButtonRefund/Label").GetComponent<UILabel>().text =JsonManager.GetDictionary("DIALOG_BUTTON_REFUND")["jp"].ToString();
		window.transform.FindChild ("ButtonCancel/Label").GetComponent<UILabel>().text =JsonManager.GetDictionary("DIALOG_BUTTON_END")["jp"].ToString();
		
		// Without a refund URL the refund button is hidden, so the refund handler is reached only
		// when a URL exists.
		if (Tools.Misc.mServiceEndRefundUrl == null) window.transform.FindChild( "ButtonRefund").gameObject.SetActive(false);
	}
	
	public void onPressServiceEndDialogRefundButton() {
		if( !mPushButton ){
			mPushButton = true;
			
			AudioToolkitRequest.PlaySE ( "CALLERO_SE_0001" );
			
			Application.OpenURL( Tools.Misc.mServiceEndRefundUrl );
			
			mPushButton = false;
		}
	}
	
	/// <summary>
	/// Called by the back-key handler when the service-end dialog is open.
	/// </summary>
	public void onPressApplicationEnd() {
		Application.Quit ();
	}

}
