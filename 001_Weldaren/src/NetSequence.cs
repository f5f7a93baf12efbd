/*
 * Runs the client's server requests through one shared pattern, using a stack of dialogs in which
 * only the top one is shown. Most public request coroutines push a loading dialog, then send a
 * NetworkTask request and run checkError. checkError reads the pending error from
 * HttpErrorManager, shows a dialog chosen from the error master and reports through a callback
 * whether to send the request again. The loop repeats while that callback asks for a retry. After
 * it, the coroutine closes the loading dialog, clears HttpErrorManager and passes completeEvent
 * true when no error was reported. Error dialogs wait frame by frame for the OK handler to set
 * mPressOk, and onInitialize must run before them because it loads the shared error title.
 */
using UnityEngine;
using Tools;
using System.Collections;
using System.Collections.Generic;
using Network;

using System;

//------------------------------------------------------------------------
// ネットシーケンスクラス
//------------------------------------------------------------------------
public class NetSequence : SingletonMonoBehaviour<NetSequence> {

	//------------------------------------------------------------------------
	// enumを定義
	//------------------------------------------------------------------------
	// ダイアログ出力
	private enum HintType
	{
	   /// <summary>
	   /// The value 1 equals the hint type that every request coroutine here passes to
	   /// progressDialogStart(long), which filters hint master rows by their hint_type column.
	   /// </summary>
	   COMMON = 1,
	};

	//------------------------------------------------------------------------
	// メンバ変数
	//------------------------------------------------------------------------
	// ホームリクエスト最終日時
	private float					mHomeRequestTime;
	// ダイアログスタック
	private Stack<GameObject>		mDialogStack;
	/// <summary>
	/// The only link between an OK click and a waiting error coroutine: each waiting coroutine
	/// resets it to false after opening its dialog and polls it once per frame, and
	/// onButtonCommonOkDialog sets it to true, releasing the wait.
	/// </summary>
	private bool					mPressOk;
	/// <summary>
	/// Title text for every error dialog except maintenance, read once during initialization so the
	/// error coroutines do not reload the JSON for each dialog.
	/// </summary>
	private string					mErrorTitle02;
	private string					mErrorMessage;

	//----------------------------------------------------------------------
	// 初期化
	//----------------------------------------------------------------------
	public override void onInitialize()
	{
		// Keeps this object across scene loads, so the dialog stack, the home request timestamp
		// and any running coroutine survive the scene changes that the error coroutines start.
		DontDestroyOnLoad(this.gameObject);

		// ホームリクエスト最終日時
		mHomeRequestTime = 0;
		// ダイアログスタック
		mDialogStack = new Stack<GameObject>();
		// エラーメッセージマスター
		JsonManager.Create ("ErrorMessage.json", "message");
		// JsonManager.Create must have loaded ErrorMessage.json first; the title is then taken
		// from the jp field of this entry, so the key must match the JSON entry name exactly.
		mErrorTitle02 = JsonManager.GetDictionary( "DIALOG_ERROR_MSG_WORNING_TITLE02" )["jp"].ToString();
	}

	//----------------------------------------------------------------------
	// 終了化
	//----------------------------------------------------------------------
	public override void onFinalize()
	{
	}

	//------------------------------------------------------------------------
	// 標準通信完了イベント
	//------------------------------------------------------------------------
	public void defaultCompleteEvent(TaskLinker taskLinker)
	{
		// Every NetworkTask request here receives this as its completion callback, but it only
		// logs the task name with the outcome; the real error handling happens afterwards, when
		// checkError inspects HttpErrorManager.
		if (taskLinker.mIsError == true)
		{
			Debug.Log("Error :" + taskLinker.mName);
		}
		else
		{
			Debug.Log("Finish :" + taskLinker.mName);
		}
	}

	//------------------------------------------------------------------------
	// ゲームオブジェクトを開く
	//------------------------------------------------------------------------
	public GameObject openDialog (string dialogName)
	{
		// Dialogs are not instantiated: they must already exist as children of a scene object
		// named DialogPanel, which is looked up by name on every call; GameObject.Find returns
		// only active objects, so an inactive DialogPanel also yields null.
		GameObject panel = GameObject.Find ("DialogPanel");
		if (panel != null) {
			// FindChild matches a child name or slash path below the panel, so dialog names such
			// as LoadingDialog, CommonOkDialog and MaintenanceDialog must match the hierarchy
			// exactly.
			Transform child = panel.transform.FindChild (dialogName);
			if (child != null) {
				return child.gameObject;
			}
		}
		// Null is returned when either the panel or the named child is missing; pushDialog ignores
		// a null argument.
		return null;
	}
	
	//------------------------------------------------------------------------
	// ダイアログをプッシュ
	//------------------------------------------------------------------------
	public void pushDialog(GameObject dialog)
	{
		// A null dialog leaves the stack and the visible state untouched, so a failed openDialog
		// does not hide the dialog currently shown.
		if (dialog == null) {
			return;
		}
		
		// アクティブなダイアログをすべてInactiveにする
		foreach (GameObject go in mDialogStack) {
			// Every stacked dialog is hidden, not just the top one, so among stacked dialogs only
			// the newly pushed one stays active; pushing the same object twice puts it on the
			// stack twice.
			go.SetActive(false);
		}
		
		// ダイアログをアクティブにする
		dialog.SetActive(true);
		
		// ダイアログをプッシュする
		mDialogStack.Push(dialog);
	}

	//------------------------------------------------------------------------
	// ダイアログをポップ
	//------------------------------------------------------------------------
	public void popDialog()
	{
		// 最上部のダイアログを取り出す
		GameObject dialog = mDialogStack.Pop();

		// 最上部のダイアログをInactiveにする
		dialog.SetActive(false);
		
		// まだ、Stackにゲームオブジェクトが残っている場合は、アクティブにする
		if (mDialogStack.Count > 0) {
			// Re-showing the new top restores the dialog that pushDialog hid: with the stack
			// holding Loading under Error, popping Error reactivates Loading. On an empty stack
			// Stack.Pop throws InvalidOperationException, which is why the leaving error
			// coroutines check Count before their extra pop.
			GameObject dig = mDialogStack.Peek();
			dig.SetActive(true);
		}
	}

	//------------------------------------------------------------------------
	// 通信ダイアログオープン
	//------------------------------------------------------------------------
	public void progressDialogStart()
	{
		// 通信中ダイアログ表示
		GameObject dialog = openDialog("LoadingDialog");
		
		// スタックにプッシュ
		pushDialog(dialog);
	}

	//------------------------------------------------------------------------
	// 通信ダイアログオープン
	//
	// @param[in] hintType ヒントタイプ
	//------------------------------------------------------------------------
	public void progressDialogStart(long hintType)
	{	
		// 通信中ダイアログ表示
		GameObject dialog = openDialog("LoadingDialog");
		
		// ヒント取得
		IList hintData = NetworkTask<Auth>.instance.getMstHintMessages();
		// The variable is already typed IList, so the is-test here amounts to a null test, and
		// together with Count it skips hint handling when the master holds no hints.
		if(hintData is IList && hintData.Count > 0){
			// The list is replaced by the rows whose hint_type equals the requested type, so the
			// second check handles the case where hints exist but none of this type.
			hintData = Misc.recordSearches(hintData, "hint_type", hintType);
			if (hintData is IList && hintData.Count > 0)
			{
				// Random.Range with int arguments excludes the upper bound, so with 3 matching
				// hints the index is 0, 1 or 2 and never equals Count.
				IDictionary item = hintData[UnityEngine.Random.Range(0, hintData.Count)] as IDictionary;
				string hint = item["hint_message"] as string;
				// Hint text stores line breaks as <br/>, which the UILabel would otherwise show
				// literally, so they become newlines before the text is set on the Message02
				// child.
				hint = hint.Replace("<br/>", "\n");
				
				// ラベル文を設定
				dialog.transform.FindChild("Message02").GetComponent<UILabel> ().text = hint;
			}
		}
		
		// スタックにプッシュ
		pushDialog(dialog);
	}

	//------------------------------------------------------------------------
	// 通信ダイアログクローズ
	//------------------------------------------------------------------------
	public void progressDialogEnd()
	{
		// スタックからポップ
		popDialog();
	}

	/// <summary>
	/// Attached to the OK button of both CommonOkDialog and MaintenanceDialog. It plays a sound
	/// effect and raises mPressOk but does not close anything; closing is done by the waiting
	/// coroutine after its poll loop ends.
	/// </summary>
	public void onButtonCommonOkDialog()
	{
		AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
		mPressOk = true;
	}

	//------------------------------------------------------------------------
	// エラーダイアログオープン
	//------------------------------------------------------------------------
	public void errorDialogStart(string title, string message)
	{
		// エラーダイアログ表示
		GameObject dialog = openDialog("CommonOkDialog");
		// Without a dialog there is nothing to label or push, so the method returns before reading
		// any child transforms.
		if (dialog == null) {
			return;
		}
		
		// ボタンを取得し　OKボタン押下時のイベントを設定
		UIButton buttonOk = dialog.transform.FindChild("ButtonOk").gameObject.GetComponent<UIButton>();
		// Child paths are fixed: ButtonOk and Message sit directly under the dialog, and the title
		// label is at CommonWindow/TiltleBg/HeaderText; if a name differs in the hierarchy,
		// FindChild returns null and the following gameObject access throws.
		UILabel title_label = dialog.transform.FindChild("CommonWindow/TiltleBg/HeaderText").gameObject.GetComponent<UILabel>();
		UILabel message_label = dialog.transform.FindChild("Message").gameObject.GetComponent<UILabel>();
		// NGUI's EventDelegate.Add attaches onButtonCommonOkDialog to the button's onClick list,
		// which is how a click reaches mPressOk.
		EventDelegate.Add(buttonOk.onClick, onButtonCommonOkDialog);
		
		// メッセージ文を設定
		title_label.text = title;
		// Both labels are filled before pushDialog activates the dialog, so it appears with this
		// message instead of the text from its previous use.
		message_label.text = message;
		
		// スタックにプッシュ
		pushDialog(dialog);
	}

	//------------------------------------------------------------------------
	// エラーダイアログクローズ
	//------------------------------------------------------------------------
	public void errorDialogEnd()
	{
		// スタックからポップ
		popDialog();
	}

	//------------------------------------------------------------------------
	// エラーダイアログ
	//
	// @param[in] errorMessage エラーメッセージ
	// @return Unity標準コルーチン応答
	//------------------------------------------------------------------------
	public IEnumerator errorDialog(string errorMessage)
	{
		// Shows the common OK dialog with the shared warning title and holds this coroutine until
		// OK is pressed; a caller that yields on StartCoroutine of it resumes only after the
		// dialog has been popped.
		errorDialogStart(mErrorTitle02, errorMessage);
		
		// OK押下待ち
		mPressOk = false;
		// The flag is reset after the dialog opens but within the same frame, so a true left over
		// from an earlier click cannot release this wait; yield return 0 resumes on the next
		// frame, making this a per-frame poll.
		while (mPressOk == false)
		{
			// 1フレーム後スタート
			yield return 0;
		}
		
		// Pops whatever is on top, which is this error dialog as long as nothing else was pushed
		// during the wait.
		errorDialogEnd();
	}

	//------------------------------------------------------------------------
	// エラーダイアログ＆タイトルに戻る
	//
	// @param[in] errorMessage エラーメッセージ
	// @return Unity標準コルーチン応答
	//------------------------------------------------------------------------
	public IEnumerator errorDialogTitleReturn(string errorMessage)
	{
		// Used by checkError when no master record matches, for dialog_type 3 and unknown types,
		// and for type 2 once retries are used up; after OK it tears down the dialogs and loads
		// the Title scene.
		errorDialogStart(mErrorTitle02, errorMessage);
		
		// OK押下待ち
		mPressOk = false;
		// The poll depends on this object staying active; Unity stops the coroutines of a
		// deactivated or destroyed MonoBehaviour, and the dialog would then stay open.
		while (mPressOk == false)
		{
			// 1フレーム後スタート
			yield return 0;
		}
		
		errorDialogEnd();
		// The second pop removes the dialog that was under the error dialog, which is normally the
		// loading dialog, before leaving the scene. It is skipped when nothing was pushed before
		// the error.
		if (mDialogStack.Count > 0) popDialog();
		
		// エラー情報をクリア
		HttpErrorManager.instance.clear();

		// タイトルへシーン遷移
		SceneChangeManager.instance.loadLevel("Title", 1f);
		// This loop never exits, so checkError, which yields on this coroutine, does not resume;
		// the request coroutine's retry loop, progressDialogEnd and completeEvent are therefore
		// not reached, and control passes to the scene load.
		while(true)
		{
			// 1フレーム後スタート
			yield return 0;
		}
	}

	//------------------------------------------------------------------------
	// エラーダイアログ＆ホームへ戻る
	//
	// @param[in] errorMessage エラーメッセージ
	// @return Unity標準コルーチン応答
	//------------------------------------------------------------------------
	public IEnumerator errorDialogHomeReturn(string errorMessage)
	{
		// Flow identical to the title return, except that it loads the TopMenu scene with the same
		// 1f argument; checkError uses it only for dialog_type 4.
		errorDialogStart(mErrorTitle02, errorMessage);
		
		// OK押下待ち
		mPressOk = false;
		while (mPressOk == false)
		{
			// 1フレーム後スタート
			yield return 0;
		}
		
		errorDialogEnd();
		// Two pops are needed because this path never returns to the request coroutine, whose
		// progressDialogEnd would otherwise close the loading dialog; the Count guard covers
		// requests started without a loading dialog.
		if (mDialogStack.Count > 0) popDialog();
		
		// エラー情報をクリア
		HttpErrorManager.instance.clear();

		// トップメニューへシーン遷移
		SceneChangeManager.instance.loadLevel("TopMenu", 1f);
		// Holding here keeps checkError suspended, so neither resultFunc nor the caller's
		// completion callback runs after a home return.
		while(true)
		{
			// 1フレーム後スタート
			yield return 0;
		}
	}

	//------------------------------------------------------------------------
	// エラーダイアログ＆リトライ
	//
	// @param[in] errorMessage エラーメッセージ
	// @return Unity標準コルーチン応答
	//------------------------------------------------------------------------
	public IEnumerator errorDialogRetry(string errorMessage)
	{
		// Only waits for OK and pops the error dialog, leaving the loading dialog beneath it,
		// because the request coroutine sends the request again under that same loading dialog.
		errorDialogStart(mErrorTitle02, errorMessage);
		
		// OK押下待ち
		mPressOk = false;
		// While waiting, the request coroutine is suspended inside checkError, so no resend starts
		// before the player presses OK.
		while (mPressOk == false)
		{
			// 1フレーム後スタート
			yield return 0;
		}
		
		// After this pop checkError calls resultFunc(true, true), which makes the caller's
		// do-while send the request again.
		errorDialogEnd();
	}

	//------------------------------------------------------------------------
	// エラーダイアログ＆URL遷移
	//
	// @param[in] errorMessage エラーメッセージ
	// @param[in] url URL
	// @return Unity標準コルーチン応答
	//------------------------------------------------------------------------
	public IEnumerator errorDialogUrl(string errorMessage, string url)
	{
		// checkError uses this for dialog_type 5 and passes the URL from a config record; after OK
		// the URL is opened, error state cleared and the Title scene loaded.
		errorDialogStart(mErrorTitle02, errorMessage);
		
		// OK押下待ち
		mPressOk = false;
		while (mPressOk == false)
		{
			// 1フレーム後スタート
			yield return 0;
		}
		
		errorDialogEnd();
		// This pop removes the dialog below the error dialog, if there is one, before the URL is
		// opened and the title scene is loaded.
		if (mDialogStack.Count > 0) popDialog();
		
		// パソコンにバージョンアップを促す
		Application.OpenURL (url);
		
		// エラー情報をクリア
		HttpErrorManager.instance.clear();
		
		// タイトルへシーン遷移
		SceneChangeManager.instance.loadLevel("Title", 1f);
		// Like the other leaving paths this loop never exits, so opening the URL and the scene
		// change are the last effects of the failed request.
		while(true)
		{
			// 1フレーム後スタート
			yield return 0;
		}
	}

	//------------------------------------------------------------------------
	// メンテナンスダイアログ＆タイトルに戻る
	//
	// @param[in] errorMessage エラーメッセージ
	// @return Unity標準コルーチン応答
	//------------------------------------------------------------------------
	public IEnumerator maintenanceDialogTitleReturn(string errorMessage)
	{
		// エラーメッセージマスター
		JsonManager.Create ("ErrorMessage.json", "message");
		// The maintenance title is read from the JSON on each call, after JsonManager.Create has
		// reloaded ErrorMessage.json, instead of being cached like mErrorTitle02.
		maintenanceDialogStart( JsonManager.GetDictionary( "DIALOG_ERROR_MAINTENANCE_TITLE" )["jp"].ToString(), errorMessage);
		
		// OK押下待ち
		mPressOk = false;
		while (mPressOk == false)
		{
			// 1フレーム後スタート
			yield return 0;
		}
		
		// errorDialogEnd only pops the top of the stack, so here it closes the maintenance dialog.
		// The following pop removes the dialog under it, if there is one.
		errorDialogEnd();
		if (mDialogStack.Count > 0) popDialog();
		
		// エラー情報をクリア
		HttpErrorManager.instance.clear();
		
		// タイトルへシーン遷移
		SceneChangeManager.instance.loadLevel("Title", 1f);
		// Never finishes, so the resultFunc call after the maintenance case in checkError is not
		// reached while this loop runs.
		while(true)
		{
			// 1フレーム後スタート
			yield return 0;
		}
	}

	//------------------------------------------------------------------------
	// メンテナンスダイアログオープン
	//------------------------------------------------------------------------
	public void maintenanceDialogStart(string title, string message)
	{
		// メンテナンスダイアログ表示
		GameObject dialog = openDialog("MaintenanceDialog");
		
		// ボタンを取得し　OKボタン押下時のイベントを設定
		UIButton buttonOk = dialog.transform.FindChild("ButtonOk").gameObject.GetComponent<UIButton>();
		// MaintenanceDialog must have the same child layout as CommonOkDialog (ButtonOk, Message
		// and the CommonWindow header path), because the same lookups are applied to it.
		UILabel title_label = dialog.transform.FindChild("CommonWindow/TiltleBg/HeaderText").gameObject.GetComponent<UILabel>();
		UILabel message_label = dialog.transform.FindChild("Message").gameObject.GetComponent<UILabel>();
		// Shares onButtonCommonOkDialog, and through it mPressOk, with the common error dialog, so
		// the maintenance wait is released in the same way.
		EventDelegate.Add(buttonOk.onClick, onButtonCommonOkDialog);
		
		// メッセージ文を設定
		title_label.text = title;
		message_label.text = message;
		
		// スタックにプッシュ
		pushDialog(dialog);
	}

	//------------------------------------------------------------------------
	// エラーをチェック
	//
	// @param[in] retryCount リトライ回数
	// @param[in] resultFunc リトライ処理
	// @return Unity標準コルーチン応答
	//------------------------------------------------------------------------
	public IEnumerator checkError(long retryCount, Action<bool, bool> resultFunc)
	{
		// エラー情報を所持している。
		if( HttpErrorManager.instance.has() )
		{
			// エラー内容確認
			HttpError.ERROR	errno = HttpErrorManager.instance.peek().mError;
			// The code and the server message both come from HttpErrorManager.peek(); the server
			// text is displayed only in the maintenance case, and every path that reaches the
			// lookup block below overwrites errMsg.
			string errMsg = HttpErrorManager.instance.peek().mErrorMessage;
			
			// When the error master list is null no lookup happens and target stays null, which
			// sends the error to the generic title-return dialog.
			IList mst_error_message = NetworkTask<Auth>.instance.getMstErrorMessages();
			IDictionary target = null;

			JsonManager.Create ("ErrorMessage.json", "message");
			// Used as a string.Format pattern with the numeric error code as its only argument
			// when the master has no row for the code.
			string dialog_error = JsonManager.GetDictionary( "DIALOG_ERROR_MSG_01" )["jp"].ToString();

			if (mst_error_message != null) {
					// Matches the row whose mst_error_message_id equals the enum's numeric value,
					// so HttpError.ERROR values must line up with the server's ids for the
					// table-driven handling to apply.
					target = Misc.recordSearch( mst_error_message, "mst_error_message_id", (long)errno);
			}

			// エラー内容別分岐
			switch (errno)
			{
				///// ErrorManagerで処理するエラー /////
				//------------------------------------------------------------------------
				// メンテナンス中
				//------------------------------------------------------------------------
				case HttpError.ERROR.MAINTENANCE:			// メンテナンス中
					// Maintenance skips the master table and shows the server-supplied text,
					// converting <br/> to newlines first.
					errMsg = errMsg.Replace("<br/>", "\n");
					// Yielding on StartCoroutine makes checkError wait for the nested dialog
					// coroutine, and that coroutine ends in an endless loop after requesting the
					// Title scene.
					yield return StartCoroutine(maintenanceDialogTitleReturn(errMsg));
					
					resultFunc(false, true);
					yield break;

				//------------------------------------------------------------------------
				// メールアドレスが登録済み
				//------------------------------------------------------------------------
				case HttpError.ERROR.MAIL_ADDRESS_CONFLICT:
					
					// Mail address and Google Plus conflicts show no dialog here and report no
					// retry with an error, so the caller's completeEvent receives false and
					// handling is left to it.
					resultFunc(false, true);
					yield break;
					
				//------------------------------------------------------------------------
				// GooglePlusのIDが登録済み
				//------------------------------------------------------------------------
				case HttpError.ERROR.GOOGLE_PLUS_ID_CONFLICT:
					
					// Same outcome as the mail address conflict: resultFunc(false, true) and an
					// exit before the master-table lookup below.
					resultFunc(false, true);
					yield break;


				//------------------------------------------------------------------------
				// キャプリンクが未登録
				//------------------------------------------------------------------------
				case HttpError.ERROR.WELDAREN_ID_NOT_EXIST:
					
					// Only breaks out of the switch, so this code continues to the master-record
					// handling below exactly like an unlisted code.
					break;

				//------------------------------------------------------------------------
				// キャプリンクのパスワードが違う
				//------------------------------------------------------------------------
				case HttpError.ERROR.WELDAREN_ID_PASSWORD_UNMATCH:
					
					// Likewise goes on to the shared master-record handling after the switch.
					break;

				// Any other code reaches the result of the lookup: no row means the generic title
				// return, and a row means its dialog_type decides.
				default:
					break;
				}

			// With no row the message is DIALOG_ERROR_MSG_01 formatted with the code; an error
			// numbered 1234, for example, shows that pattern with 1234 inserted before the title
			// return.
			if (target == null) {
				errMsg = string.Format(dialog_error, (long)errno);
				yield return StartCoroutine(errorDialogTitleReturn(errMsg));
				resultFunc(false, true);
			} else {
				// The row supplies error_message, dialog_type and, for type 2, retry_count; the
				// direct casts throw InvalidCastException if a row holds values of other types.
				errMsg = (string)target["error_message"];
				errMsg = errMsg.Replace ("<br/>", "\n");
				long dialog_type = (long)target ["dialog_type"];
				// dialog_type 1 shows OK and continues, 2 retries up to retry_count, 3 and unknown
				// values return to the title, 4 returns to TopMenu, and 5 opens a configured URL
				// and returns to the title.
				switch (dialog_type) {
				case 1:
					// Type 1 is the only table-driven case that comes back to the caller without a
					// retry: after OK, resultFunc(false, true) ends the loop and completeEvent
					// receives false.
					yield return StartCoroutine (errorDialog (errMsg));
					resultFunc (false, true);
					break;
				case 2:
					// retryCount counts earlier attempts starting at 0: with retry_count 3,
					// failures at counts 0, 1 and 2 offer a retry and the failure at count 3 goes
					// to the title.
					if (retryCount < (long)target ["retry_count"]) {
						yield return StartCoroutine (errorDialogRetry (errMsg));
						// This is the only call in checkError that passes true as the first
						// argument, and so the only way the callers' loop variable becomes true
						// and the request is sent again.
						resultFunc (true, true);
					} else {
						// Once the retries are used up the same error becomes fatal and sends the
						// player to the title.
						yield return StartCoroutine (errorDialogTitleReturn (errMsg));
						resultFunc (false, true);
					}
					break;
				case 3:
					// Type 3 treats the error as fatal at once, without offering a retry.
					yield return StartCoroutine (errorDialogTitleReturn (errMsg));
					resultFunc (false, true);
					break;
				case 4:
					// Type 4 is the only path here that leaves for TopMenu instead of Title.
					yield return StartCoroutine (errorDialogHomeReturn (errMsg));
					resultFunc (false, true);
					break;
				case 5:
					// The URL is the config_value of the Andupdate config entry taken from the
					// Pagedata task by priority; the as-cast yields null if that value is not a
					// string.
					IDictionary forced_return = NetworkTask<Pagedata>.instance.getMstDbConfigByPriority ("Andupdate");
					yield return StartCoroutine (errorDialogUrl (errMsg, forced_return ["config_value"] as string));
					resultFunc (false, true);
					break;
				default:
					// Unknown dialog_type values are handled like type 3.
					yield return StartCoroutine (errorDialogTitleReturn (errMsg));
					resultFunc (false, true);
					break;
				}
			}
		}
		else
		{
			// エラー無し
			resultFunc(false, false);
			// No pending error means no retry and no error, so the caller's loop ends after this
			// attempt and its completeEvent receives true.
			yield break;
		}

		yield break;
	}

	//------------------------------------------------------------------------
	// ユーザー情報のロード
	//
	// @return 処理が成功したかどうか（true[成功] false[失敗]）
	//------------------------------------------------------------------------
	public bool loadUserId()
	{
		// Succeeds only when SaveData loads and contains a user_key entry; the value itself is not
		// inspected here, and loginProcess later reads it as a string.
		if (System.SaveData.instance.load() == false)
		{
			return false;
		}

		if (System.SaveData.instance.isExist ("user_key") == false) {
			return false;
		}

		return true;
	}

	//------------------------------------------------------------------------
	// バージョンチェック
	//
	// @param[in] completeEvent 完了コールバック
	// @return Unity標準コルーチン応答
	//------------------------------------------------------------------------
	public IEnumerator checkVersion(System.Action<bool> completeEvent = null)
	{
		// Loop state used by each request coroutine: loop starts true but the do-while checks it
		// only after the first pass, hasError takes checkError's verdict, and retryCount counts
		// completed attempts.
		bool loop = true;
		bool hasError = false;
		long retryCount = 0;
		
		// The body always runs at least once; it repeats only when checkError's callback sets loop
		// to true, which happens for a dialog_type 2 error with retries left.
		do {
			// （通信）バージョンチェック
			yield return StartCoroutine(NetworkTask<Auth>.instance.reqVersion(defaultCompleteEvent));
			
			// The lambda writes into the coroutine's captured locals, so when this yield resumes,
			// loop and hasError already hold the verdict for this attempt.
			yield return StartCoroutine(checkError(retryCount, (retry, error) => {
				loop = retry;
				hasError = error;
			}));
			
			// Incremented after the check so the first check sees 0; the value passed next time
			// equals the number of failed attempts so far.
			retryCount++;
		} while (loop);
		
		// エラー情報をクリア
		HttpErrorManager.instance.clear();

		// バージョンチェックの送信完了
		if(completeEvent != null) completeEvent(!hasError);
	}

	//------------------------------------------------------------------------
	// ユーザ作成
	//
	// @param[in] name 初期ユーザ名
	// @param[in] mstFighterId ファイターID
	// @param[in] completeEvent 完了コールバック
	// @return Unity標準コルーチン応答
	//------------------------------------------------------------------------
	public IEnumerator createUserProcess(string name, long mstFighterId, System.Action<bool> completeEvent = null, bool showProgressDialog = true)
	{
		// Unlike checkVersion, this coroutine can show a loading dialog, and it opens it once
		// around the whole loop, so retries happen behind one dialog rather than one per attempt.
		bool loop = true;
		bool hasError = false;
		long retryCount = 0;
		
		// 通信中ダイアログの開始
		if (showProgressDialog) progressDialogStart(1);
		
		// Each pass sends the same name and fighter id, so a retry after a dialog_type 2 error
		// resends identical arguments.
		do {
			// （通信）ID体系登録
			yield return StartCoroutine(NetworkTask<Auth>.instance.reqCreateUserAndLogin(name, mstFighterId, defaultCompleteEvent));
			
			yield return StartCoroutine(checkError(retryCount, (retry, error) => {
				loop = retry;
				hasError = error;
			}));
			
			// Counting here, after checkError, means a retry_count of 0 in the master leaves no
			// retry at all, because 0 < 0 is false on the first failure.
			retryCount++;
		} while (loop);
		
		// 通信中ダイアログの終了
		if (showProgressDialog) progressDialogEnd();
		
		// エラー情報をクリア
		HttpErrorManager.instance.clear();
		
		// ユーザ作成の通信完了
		if(completeEvent != null) completeEvent(!hasError);
	}

	//------------------------------------------------------------------------
	// ユーザログイン
	//
	// @param[in] completeEvent 完了コールバック
	// @return Unity標準コルーチン応答
	//------------------------------------------------------------------------
	public IEnumerator loginProcess(System.Action<bool> completeEvent = null, bool showProgressDialog = true)
	{
		// completeEvent receives false here only after a type 1 dialog or a mail address or Google
		// Plus conflict; the other error paths leave the scene and do not return.
		bool loop = true;
		bool hasError = false;
		long retryCount = 0;
		
		// 通信中ダイアログの開始
		if (showProgressDialog) progressDialogStart(1);
		
		// Each pass reads user_key from SaveData again; loadUserId is the method that checks this
		// key exists, and the as-cast yields null if the stored value is not a string.
		do {
			// （通信）ID体系ログイン
			yield return StartCoroutine(NetworkTask<Auth>.instance.reqLogin(SaveData.instance.read("user_key") as string, defaultCompleteEvent));
			
			yield return StartCoroutine(checkError(retryCount, (retry, error) => {
				loop = retry;
				hasError = error;
			}));
			
			retryCount++;
		} while (loop);
		
		// 通信中ダイアログの終了
		if (showProgressDialog) progressDialogEnd();
		
		// エラー情報をクリア
		HttpErrorManager.instance.clear();
		
		// ログイン通信完了
		if(completeEvent != null) completeEvent(!hasError);
	}

	//------------------------------------------------------------------------
	// ユーザ引き継ぎ（移行コードから取得したアップデートキーを使い、ログインを行う。）
	//
	// @param[in] updateKey アップデートキー
	// @param[in] completeEvent 完了コールバック
	// @return Unity標準コルーチン応答
	//------------------------------------------------------------------------
	public IEnumerator updateUserProcess(string updateKey, System.Action<bool> completeEvent = null, bool showProgressDialog = true)
	{
		// The update key is sent unchanged on every attempt, and the outcome reaches the caller
		// only through completeEvent.
		bool loop = true;
		bool hasError = false;
		long retryCount = 0;
		
		// 通信中ダイアログの開始
		if (showProgressDialog) progressDialogStart(1);
		
		// The loop repeats only when checkError's callback sets loop to true; on a plain success
		// checkError reports no retry and no error, so the first pass is the last.
		do {
			// （通信）ユーザ引き継ぎ
			yield return StartCoroutine(NetworkTask<Auth>.instance.reqUpdateAndLogin(updateKey, defaultCompleteEvent));
			
			yield return StartCoroutine(checkError(retryCount, (retry, error) => {
				loop = retry;
				hasError = error;
			}));
			
			retryCount++;
		} while (loop);
		
		// 通信中ダイアログの終了
		if (showProgressDialog) progressDialogEnd();
		
		// エラー情報をクリア
		HttpErrorManager.instance.clear();
		
		// ログイン通信完了
		if(completeEvent != null) completeEvent(!hasError);
	}

	//------------------------------------------------------------------------
	// ユーザ引き継ぎ（移行コードを発行）
	//
	// @param[in] completeEvent 完了コールバック
	// @return Unity標準コルーチン応答
	//------------------------------------------------------------------------
	public IEnumerator issueUpdateKey(System.Action<bool> completeEvent = null, bool showProgressDialog = true)
	{
		// The request takes no arguments besides the callback, so a retry simply asks again;
		// whatever it returns is read elsewhere, not by this coroutine.
		bool loop = true;
		bool hasError = false;
		long retryCount = 0;
		
		// 通信中ダイアログの開始
		if (showProgressDialog) progressDialogStart(1);
		
		do {
			// （通信）移行コードを発行する
			yield return StartCoroutine(NetworkTask<Auth>.instance.reqIssueUpdateKey(defaultCompleteEvent));
			
			// checkError runs even after a successful request; with no pending error it reports
			// false, false at once without showing a dialog.
			yield return StartCoroutine(checkError(retryCount, (retry, error) => {
				loop = retry;
				hasError = error;
			}));
			
			retryCount++;
		} while (loop);
		
		// 通信中ダイアログの終了
		if (showProgressDialog) progressDialogEnd();
		
		// エラー情報をクリア
		HttpErrorManager.instance.clear();
		
		// 移行コード発行の通信完了
		if(completeEvent != null) completeEvent(!hasError);
	}

	//------------------------------------------------------------------------
	// ユーザ情報の更新
	//
	// @param[in] completeEvent 完了コールバック
	// @return Unity標準コルーチン応答
	//------------------------------------------------------------------------
	public IEnumerator updateUser(System.Action<bool> completeEvent = null, bool showProgressDialog = true)
	{
		// Sends its request through the User task rather than Auth, but the retry, dialog and
		// clearing steps are the same as in the other request coroutines.
		bool loop = true;
		bool hasError = false;
		long retryCount = 0;

		// 通信中ダイアログの開始
		if (showProgressDialog) progressDialogStart(1);

		// The loading dialog is pushed before this loop and popped after it, so a retry error
		// dialog stacks on top of it and returns it to view when closed.
		do {
			// （通信）ユーザー情報を取得する
			yield return StartCoroutine(NetworkTask<User>.instance.reqUser(defaultCompleteEvent));
			
			yield return StartCoroutine(checkError(retryCount, (retry, error) => {
				loop = retry;
				hasError = error;
			}));
			
			retryCount++;
		} while (loop);

		// 通信中ダイアログの終了
		if (showProgressDialog) progressDialogEnd();

		// エラー情報をクリア
		HttpErrorManager.instance.clear();

		// ユーザ情報の更新の通信完了
		if(completeEvent != null) completeEvent(!hasError);
	}

	//------------------------------------------------------------------------
	// アップデートキーとユーザ情報の更新
	//
	// @param[in] contentUserId リクエストユーザ
	// @param[in] completeEvent 完了コールバック
	// @return Unity標準コルーチン応答
	//------------------------------------------------------------------------
	public IEnumerator updateKeyAndUser(string contentUserId, System.Action<bool> completeEvent = null, bool showProgressDialog = true)
	{
		// contentUserId is passed unchanged to every attempt, so a retry repeats the same request.
		bool loop = true;
		bool hasError = false;
		long retryCount = 0;
		
		// 通信中ダイアログの開始
		if (showProgressDialog) progressDialogStart(1);
		
		// If an error ends in a title or home return, the code after this loop does not run, and
		// the loading dialog is instead removed by the error coroutine's extra pop.
		do {
			// （通信）アップデートキーおよびユーザ情報更新
			yield return StartCoroutine(NetworkTask<Auth>.instance.reqUpdateKeyAndUser(contentUserId, defaultCompleteEvent));
			
			yield return StartCoroutine(checkError(retryCount, (retry, error) => {
				loop = retry;
				hasError = error;
			}));
			
			retryCount++;
		} while (loop);
		
		// 通信中ダイアログの終了
		if (showProgressDialog) progressDialogEnd();
		
		// エラー情報をクリア
		HttpErrorManager.instance.clear();
		
		// アップデートキーとユーザ情報更新の通信完了
		if(completeEvent != null) completeEvent(!hasError);
	}	

	//------------------------------------------------------------------------
	// ログ送信
	//
	// @param[in] dataPath データファイルパス
	// @param[in] systemDUID システム定義開発用端末ID
	// @param[in] completeEvent 完了コールバック
	// @return Unity標準コルーチン応答
	//------------------------------------------------------------------------
	public IEnumerator unityLog(string dataPath, string systemDUID, System.Action<bool> completeEvent = null, bool showProgressDialog = false)
	{
		// showProgressDialog defaults to false here, unlike the other request coroutines, so log
		// sending runs without a loading dialog unless the caller asks for one.
		bool loop = true;
		bool hasError = false;
		long retryCount = 0;
		
		// 通信中ダイアログの開始
		if (showProgressDialog) progressDialogStart(1);
		
		// Errors during log sending use the same master-table handling as other requests, so a
		// failed upload can still show a dialog or change scene.
		do {
			// （通信）ログを送信する
			yield return StartCoroutine(NetworkTask<Auth>.instance.reqUnityLog(dataPath, systemDUID, defaultCompleteEvent));
			
			yield return StartCoroutine(checkError(retryCount, (retry, error) => {
				loop = retry;
				hasError = error;
			}));
			
			retryCount++;
		} while (loop);
		
		// 通信中ダイアログの終了
		if (showProgressDialog) progressDialogEnd();
		
		// エラー情報をクリア
		HttpErrorManager.instance.clear();
		
		// ログ送信の通信完了
		if(completeEvent != null) completeEvent(!hasError);
	}

	//------------------------------------------------------------------------
	// データダウンロード
	//
	// @param[in] completeEvent 完了コールバック
	// @return Unity標準コルーチン応答
	//------------------------------------------------------------------------
	public IEnumerator downloadDatas (System.Action<bool> completeEvent = null, bool showProgressDialog = true)
	{
		// Two downloads share one error check, so this coroutine treats master and user data as a
		// single unit for retry purposes.
		bool loop = true;
		bool hasError = false;
		long retryCount = 0;
		
		// The loading dialog covers both downloads and all retries; it is popped once after the
		// loop ends.
		if (showProgressDialog) progressDialogStart(1);
		
		// The key lists are rebuilt on each pass, so a retry requests the same categories again.
		do {
			// Masterデータをダウンロードする
			List<object> master_keys = new List<object>() { "common", "card", "item", "fighter", "user", "mission", "shop", "gacha", "gold", "loginboard" , "book"};
			// The master categories are requested first, before the user data request that
			// follows.
			yield return StartCoroutine(NetworkTask<Pagedata>.instance.reqMaster(master_keys, defaultCompleteEvent));

			// Userデータをダウンロードする
			List<object> user_keys = new List<object>() { "card", "item", "fighter", "deck", "user", "mission", "gold", "news", "loginboard", "box", "gacha" };
			// The user categories overlap the master ones in several names but form a separate
			// list sent by a separate request.
			yield return StartCoroutine(NetworkTask<Pagedata>.instance.reqUser(user_keys, defaultCompleteEvent));

			// Checked only after both requests, so an error from either one leads to both being
			// requested again on retry.
			yield return StartCoroutine(checkError(retryCount, (retry, error) => {
				loop = retry;
				hasError = error;
			}));
			
			retryCount++;
		} while (loop);
		
		// Reached only on success, after a type 1 dialog or after one of the two conflict codes;
		// the fatal paths leave the scene first.
		if (showProgressDialog) progressDialogEnd();
		
		// エラー情報をクリア
		HttpErrorManager.instance.clear();
		
		// データダウンロード完了
		if (completeEvent != null) completeEvent(!hasError);
	}

	//------------------------------------------------------------------------
	// リーダファイターセットリクエスト
	//
	// @param[in] mstFighterId セットするファイターID
	// @param[in] completeEvent 完了コールバック
	// @return Unity標準コルーチン応答
	//------------------------------------------------------------------------
	public IEnumerator setLeaderFighter(long mstFighterId, System.Action<bool> completeEvent = null, bool showProgressDialog = true)
	{
		// mstFighterId is resent unchanged on each retry; success or failure reaches the caller
		// only as completeEvent's bool.
		bool loop = true;
		bool hasError = false;
		long retryCount = 0;
		
		// Pushed once before the loop with hint type 1, which lets progressDialogStart show a
		// random hint of that type.
		if (showProgressDialog) progressDialogStart(1);
		
		do {
			// （通信）ファイター情報をリーダーセットする
			yield return StartCoroutine(NetworkTask<Fighter>.instance.reqSetLeader(mstFighterId, defaultCompleteEvent));
			
			yield return StartCoroutine(checkError(retryCount, (retry, error) => {
				loop = retry;
				hasError = error;
			}));
			
			retryCount++;
		} while (loop);
		
		// Pops the top of the stack, which is the loading dialog again, because any error dialog
		// shown during the loop has already been popped.
		if (showProgressDialog) progressDialogEnd();
		
		// エラー情報をクリア
		HttpErrorManager.instance.clear();
		
		// リーダーセットの通信完了
		if (completeEvent != null) completeEvent(!hasError);
	}

	//------------------------------------------------------------------------
	// ファイターブーストリクエスト
	// アイテムを使い、ファイターLVを上げる。
	// @param[in] mstFighterId ファイターID
	// @param[in] boostItemInfos ブーストアイテム情報
	// @param[in] powerupItemInfos 強化アイテム情報
	// @param[in] completeEvent 完了コールバック
	// @return Unity標準コルーチン応答
	//------------------------------------------------------------------------
	public IEnumerator fighterBoost(long mstFighterId, IList boostItemInfos, IList powerupItemInfos, System.Action<bool> completeEvent = null, bool showProgressDialog = true)
	{
		// Both item lists are passed by reference to every attempt, so a caller that changes them
		// during a retry changes what the next attempt sends.
		bool loop = true;
		bool hasError = false;
		long retryCount = 0;
		
		// A loading dialog started here stays visible under any retry dialog until the loop
		// finishes.
		if (showProgressDialog) progressDialogStart(1);
		// One boost request per pass; retries follow only from dialog_type 2 errors within the
		// master's retry_count.
		do {
			// （通信）ファイターをブーストする
			yield return StartCoroutine(NetworkTask<Fighter>.instance.reqBoost(mstFighterId, boostItemInfos, powerupItemInfos, defaultCompleteEvent));
			
			yield return StartCoroutine(checkError(retryCount, (retry, error) => {
				loop = retry;
				hasError = error;
			}));
			
			retryCount++;
		} while (loop);
		
		// Skipped when the caller shows its own progress indication and passes false.
		if (showProgressDialog) progressDialogEnd();
		
		// エラー情報をクリア
		HttpErrorManager.instance.clear();
		
		// ファイターブーストの通信完了
		if (completeEvent != null) completeEvent(!hasError);
	}

	//------------------------------------------------------------------------
	// ファイター強化アイテム作成リクエスト
	// カードを使い、アイテムを作成する。
	// @param[in] cardIds カードID
	// @param[in] completeEvent 完了コールバック
	// @return Unity標準コルーチン応答
	//------------------------------------------------------------------------
	public IEnumerator fighterGeneratePowerup(IList cardIds, System.Action<bool> completeEvent = null, bool showProgressDialog = true)
	{
		// cardIds is handed to the Fighter task unchanged on every attempt.
		bool loop = true;
		bool hasError = false;
		long retryCount = 0;
		
		if (showProgressDialog) progressDialogStart(1);
		// A dialog_type 1 error ends this loop after one dialog and passes false to completeEvent,
		// without another attempt.
		do {
			// （通信）強化アイテムを作成する
			yield return StartCoroutine(NetworkTask<Fighter>.instance.reqGeneratePowerupItem(cardIds, defaultCompleteEvent));
			
			yield return StartCoroutine(checkError(retryCount, (retry, error) => {
				loop = retry;
				hasError = error;
			}));
			
			retryCount++;
		} while (loop);
		
		// Closing happens before HttpErrorManager is cleared and before completeEvent runs, so a
		// callback that opens its own dialog pushes it onto a stack without this loading dialog.
		if (showProgressDialog) progressDialogEnd();
		
		// エラー情報をクリア
		HttpErrorManager.instance.clear();
		
		// 強化アイテム作成の通信完了
		if (completeEvent != null) completeEvent(!hasError);
	}

	//------------------------------------------------------------------------
	// ファイター強化アイテム売却リクエスト
	// 強化アイテムを売却する。
	// @param[in] fighterPowerupItemId 強化アイテムID
	// @param[in] completeEvent 完了コールバック
	// @return Unity標準コルーチン応答
	//------------------------------------------------------------------------
	public IEnumerator fighterSalePowerup(long fighterPowerupItemId, System.Action<bool> completeEvent = null, bool showProgressDialog = true)
	{
		// fighterPowerupItemId is resent unchanged by each retry.
		bool loop = true;
		bool hasError = false;
		long retryCount = 0;
		
		if (showProgressDialog) progressDialogStart(1);
		// The do-while runs the request once even when the caller expects an immediate error,
		// since no precondition is checked here.
		do {
			// （通信）強化アイテムを売却する
			yield return StartCoroutine(NetworkTask<Fighter>.instance.reqSalePowerupItem(fighterPowerupItemId, defaultCompleteEvent));
			
			yield return StartCoroutine(checkError(retryCount, (retry, error) => {
				loop = retry;
				hasError = error;
			}));
			
			retryCount++;
		} while (loop);
		
		// Mirrors the push at the start; passing showProgressDialog as false skips both, keeping
		// the stack balanced.
		if (showProgressDialog) progressDialogEnd();
		
		// エラー情報をクリア
		HttpErrorManager.instance.clear();
		
		// 強化アイテム売却の通信完了
		if (completeEvent != null) completeEvent(!hasError);
	}

	//------------------------------------------------------------------------
	// カード売却リクエスト
	//
	// @param[in] cardIds カードIDリスト
	// @param[in] completeEvent 完了コールバック
	// @return Unity標準コルーチン応答
	//------------------------------------------------------------------------
	public IEnumerator saleCards(List<long> cardIds, System.Action<bool> completeEvent = null, bool showProgressDialog = true)
	{
		// The card id list is passed by reference to every attempt, including retries.
		bool loop = true;
		bool hasError = false;
		long retryCount = 0;
		
		// 通信中ダイアログの開始
		if (showProgressDialog) progressDialogStart(1);
		
		// Each pass is one sale request followed by one checkError; the loop repeats only when the
		// master row for the error allows a retry.
		do {
			// （通信）カードを売却する
			yield return StartCoroutine(NetworkTask<Card>.instance.reqSale(cardIds, defaultCompleteEvent));
			
			yield return StartCoroutine(checkError(retryCount, (retry, error) => {
				loop = retry;
				hasError = error;
			}));
			
			retryCount++;
		} while (loop);
		
		// 通信中ダイアログの終了
		if (showProgressDialog) progressDialogEnd();
		
		// エラー情報をクリア
		HttpErrorManager.instance.clear();
		
		// カード売却の通信完了
		if (completeEvent != null) completeEvent(!hasError);
	}

	//------------------------------------------------------------------------
	// カード合成リクエスト
	//
	// @param[in] targetCardId 強化対象カードID
	// @param[in] materialCardIds 消費素材カードIDリスト
	// @param[in] completeEvent 完了コールバック
	// @return Unity標準コルーチン応答
	//------------------------------------------------------------------------
	public IEnumerator compositeCards(long targetCardId, List<long> materialCardIds, System.Action<bool> completeEvent = null, bool showProgressDialog = true)
	{
		// The target id and the material list are passed unchanged to every attempt.
		bool loop = true;
		bool hasError = false;
		long retryCount = 0;
		
		// 通信中ダイアログの開始
		if (showProgressDialog) progressDialogStart(1);
		
		// A retry re-sends the composite request after the player dismisses the retry dialog;
		// nothing here checks whether the earlier attempt took effect on the server.
		do {
			// （通信）カードを合成する
			yield return StartCoroutine(NetworkTask<Card>.instance.reqComposite(targetCardId, materialCardIds, defaultCompleteEvent));
			
			yield return StartCoroutine(checkError(retryCount, (retry, error) => {
				loop = retry;
				hasError = error;
			}));
			
			retryCount++;
		} while (loop);
		
		// 通信中ダイアログの終了
		if (showProgressDialog) progressDialogEnd();
		
		// エラー情報をクリア
		HttpErrorManager.instance.clear();
		
		// カード合成の通信完了
		if (completeEvent != null) completeEvent(!hasError);
	}

	//------------------------------------------------------------------------
	// カードプロテクトの編集
	//
	// @param[in] targetCardId 対象カードID
	// @param[in] isProtected 保護フラグ
	// @param[in] completeEvent 完了コールバック
	// @return Unity標準コルーチン応答
	//------------------------------------------------------------------------
	public IEnumerator protectCard(long targetCardId, bool isProtected, System.Action<bool> completeEvent = null, bool showProgressDialog = true)
	{
		// isProtected is sent as given, so the same coroutine both sets and clears protection.
		bool loop = true;
		bool hasError = false;
		long retryCount = 0;
		
		// 通信中ダイアログの開始
		if (showProgressDialog) progressDialogStart(1);
		
		// The request and the error check alternate until checkError reports no retry.
		do {
			// （通信）カードのプロテクトを編集する
			yield return StartCoroutine(NetworkTask<Card>.instance.reqProtect(targetCardId, isProtected, defaultCompleteEvent));
			
			yield return StartCoroutine(checkError(retryCount, (retry, error) => {
				loop = retry;
				hasError = error;
			}));
			
			retryCount++;
		} while (loop);
		
		// 通信中ダイアログの終了
		if (showProgressDialog) progressDialogEnd();
		
		// エラー情報をクリア
		HttpErrorManager.instance.clear();
		
		// プロテクトの通信完了
		if (completeEvent != null) completeEvent(!hasError);
	}

	//------------------------------------------------------------------------
	// デッキセットリクエスト
	//
	// @param[in] deckId デッキID
	// @param[in] slotInfos スロット情報
	// @param[in] completeEvent 完了コールバック
	// @return Unity標準コルーチン応答
	//------------------------------------------------------------------------
	public IEnumerator setDecks (long deckId, List<object> slotInfos, System.Action<bool> completeEvent = null, bool showProgressDialog = true)
	{
		// slotInfos is sent as given on every attempt; nothing here checks its contents before
		// sending.
		bool loop = true;
		bool hasError = false;
		long retryCount = 0;
		
		// 通信中ダイアログの開始
		if (showProgressDialog) progressDialogStart(1);
		
		// A retry error dialog appears on top of the loading dialog and is popped before the next
		// attempt, leaving the loading dialog visible again.
		do {
			// （通信）デッキをセットする
			yield return StartCoroutine(NetworkTask<Deck>.instance.reqSetDeck(deckId, slotInfos, defaultCompleteEvent));
			
			yield return StartCoroutine(checkError(retryCount, (retry, error) => {
				loop = retry;
				hasError = error;
			}));
			
			retryCount++;
		} while (loop);
		
		// 通信中ダイアログの終了
		if (showProgressDialog) progressDialogEnd();
		
		// エラー情報をクリア
		HttpErrorManager.instance.clear();
		
		// デッキセットの通信完了
		if (completeEvent != null) completeEvent(!hasError);
	}

	//------------------------------------------------------------------------
	// ショップ購入リクエスト
	//
	// @param[in] mstShopId ショップID
	// @param[in] mstShopItemId ショップアイテムID
	// @param[in] completeEvent 完了コールバック
	// @return Unity標準コルーチン応答
	//------------------------------------------------------------------------
	public IEnumerator shopBuy (long mstShopId, long mstShopItemId, System.Action<bool> completeEvent = null, bool showProgressDialog = true)
	{
		// A retry resends the same shop and item ids after the player presses OK.
		bool loop = true;
		bool hasError = false;
		long retryCount = 0;
		
		// 通信中ダイアログの開始
		if (showProgressDialog) progressDialogStart(1);
		
		// If the master marks the error as fatal, the scene changes and this coroutine's
		// completion code never runs.
		do {
			// （通信）ショップ商品を購入する
			yield return StartCoroutine(NetworkTask<Shop>.instance.reqBuy(mstShopId, mstShopItemId, defaultCompleteEvent));
			
			yield return StartCoroutine(checkError(retryCount, (retry, error) => {
				loop = retry;
				hasError = error;
			}));
			
			retryCount++;
		} while (loop);
		
		// 通信中ダイアログの終了
		if (showProgressDialog) progressDialogEnd();
		
		// エラー情報をクリア
		HttpErrorManager.instance.clear();
		
		// ショップの商品購入の通信完了
		if (completeEvent != null) completeEvent(!hasError);
	}

	//------------------------------------------------------------------------
	// ホームデータ取得リクエスト
	//
	// @param[in] completeEvent 完了コールバック
	// @return Unity標準コルーチン応答
	//------------------------------------------------------------------------
	public IEnumerator updateHome (System.Action<bool> completeEvent = null)
	{
		// マイページに入ったときに毎回ホーム画面を更新してはいけない。
		// 理由としては、ユーザ名の変更を行った場合に、Homeクラスの、ユーザ名が更新前の古い状態になっている。
		// そのため、マイページのユーザ名が古い状態に戻ってしまうため。
		// そのため、マイページに入った時に前回アクセスしてから10分以内の場合は、ホームリクエストを行わない。
		if (mHomeRequestTime != 0 && Time.time - mHomeRequestTime <= 600)
		{
			// Within 600 seconds of the last request the access is skipped: a call at 650 s after
			// one at 100 s (550 s apart) only clears the friend flag, while a call at 701 s sends
			// again; zero in mHomeRequestTime means no request yet.
			TopMenuSceneData.mUpdateHomeFriend = false;
			// Leaves without touching mUpdateHome, so that flag keeps whatever value it already
			// had.
			yield break;
		}
		
		// ホームアクセスリクエスト
		mHomeRequestTime = Time.time;
		// The timestamp is stored before the request, so a failed access still starts the
		// 600-second window; no checkError runs here, so errors are only logged by
		// defaultCompleteEvent and then cleared below.
		yield return StartCoroutine(NetworkTask<Home>.instance.reqAccess(defaultCompleteEvent));
		
		// マイページの情報の更新が必要
		TopMenuSceneData.mUpdateHome = true;
		// マイページフレンドからの情報更新が必要
		TopMenuSceneData.mUpdateHomeFriend = true;
		
		// エラー情報をクリア
		HttpErrorManager.instance.clear();
	}

	//------------------------------------------------------------------------
	// 他ユーザホームリクエスト
	//
	// @param[in] userId リクエストユーザ
	// @param[in] completeEvent 完了コールバック
	// @return Unity標準コルーチン応答
	//------------------------------------------------------------------------
	public IEnumerator otherHome (long userId, System.Action<bool> completeEvent = null, bool showProgressDialog = true)
	{
		// userId is passed unchanged to the Home task on every attempt.
		bool loop = true;
		bool hasError = false;
		long retryCount = 0;
		
		// 通信中ダイアログの開始
		if (showProgressDialog) progressDialogStart(1);
		
		// Unlike updateHome, this coroutine uses the full checkError loop and has no time window,
		// so every call sends a request.
		do {
			// （通信）他ユーザのホーム情報を取得する
			yield return StartCoroutine(NetworkTask<Home>.instance.reqOther(userId, defaultCompleteEvent));
			
			yield return StartCoroutine(checkError(retryCount, (retry, error) => {
				loop = retry;
				hasError = error;
			}));
			
			retryCount++;
		} while (loop);
		
		// 通信中ダイアログの終了
		if (showProgressDialog) progressDialogEnd();
		
		// エラー情報をクリア
		HttpErrorManager.instance.clear();
		
		// 他ユーザホームリクエストの通信完了
		if (completeEvent != null) completeEvent(!hasError);
	}

	//------------------------------------------------------------------------
	// お知らせ（既読管理）リクエスト
	//
	// @param[in] mstNewsId お知らせID
	// @param[in] completeEvent 完了コールバック
	// @return Unity標準コルーチン応答
	//------------------------------------------------------------------------
	public IEnumerator newsRead (long mstNewsId, System.Action<bool> completeEvent = null, bool showProgressDialog = true)
	{
		// mstNewsId is resent unchanged on each retry.
		bool loop = true;
		bool hasError = false;
		long retryCount = 0;
		
		// 通信中ダイアログの開始
		if (showProgressDialog) progressDialogStart(1);
		
		// Completion code after the loop runs only when checkError comes back without asking for a
		// retry.
		do {
			// （通信）お知らせを既読要求
			yield return StartCoroutine(NetworkTask<News>.instance.reqRead(mstNewsId, defaultCompleteEvent));
			
			yield return StartCoroutine(checkError(retryCount, (retry, error) => {
				loop = retry;
				hasError = error;
			}));
			
			retryCount++;
		} while (loop);
		
		// 通信中ダイアログの終了
		if (showProgressDialog) progressDialogEnd();
		
		// エラー情報をクリア
		HttpErrorManager.instance.clear();
		
		// お知らせ送信の通信完了
		if (completeEvent != null) completeEvent(!hasError);
	}

	//------------------------------------------------------------------------
	// お知らせ（全既読管理）リクエスト
	//
	// @param[in] completeEvent 完了コールバック
	// @return Unity標準コルーチン応答
	//------------------------------------------------------------------------
	public IEnumerator newsReadAll (System.Action<bool> completeEvent = null, bool showProgressDialog = true)
	{
		// No arguments besides the callbacks, so retries repeat an identical request.
		bool loop = true;
		bool hasError = false;
		long retryCount = 0;
		
		// 通信中ダイアログの開始
		if (showProgressDialog) progressDialogStart(1);
		
		// The read-all request follows the same request-then-check cycle as the single-item
		// version above.
		do {
			// （通信）お知らせを全既読要求
			yield return StartCoroutine(NetworkTask<News>.instance.reqReadAll(defaultCompleteEvent));
			
			yield return StartCoroutine(checkError(retryCount, (retry, error) => {
				loop = retry;
				hasError = error;
			}));
			
			retryCount++;
		} while (loop);
		
		// 通信中ダイアログの終了
		if (showProgressDialog) progressDialogEnd();
		
		// エラー情報をクリア
		HttpErrorManager.instance.clear();
		
		// 全お知らせ送信の通信完了
		if (completeEvent != null) completeEvent(!hasError);
	}

	//------------------------------------------------------------------------
	// 掲示板に投稿する
	//
	// @param[in] bbsId 掲示板ID（1:ユーザ掲示板）
	// @param[in] message メッセージ
	// @param[in] completeEvent 完了コールバック
	// @return Unity標準コルーチン応答
	//------------------------------------------------------------------------
	public IEnumerator bbsAdd (long bbsId, string message, System.Action<bool> completeEvent = null, bool showProgressDialog = true)
	{
		// bbsId and message are sent as given; nothing here checks the message length or content.
		bool loop = true;
		bool hasError = false;
		long retryCount = 0;
		
		// 通信中ダイアログの開始
		if (showProgressDialog) progressDialogStart(1);
		
		// Each pass pairs one post request with one checkError.
		do {
			// （通信）掲示板に投稿する
			yield return StartCoroutine(NetworkTask<Bbs>.instance.reqAdd(bbsId, message, defaultCompleteEvent));
			
			yield return StartCoroutine(checkError(retryCount, (retry, error) => {
				loop = retry;
				hasError = error;
			}));
			
			retryCount++;
		} while (loop);
		
		// 通信中ダイアログの終了
		if (showProgressDialog) progressDialogEnd();
		
		// エラー情報をクリア
		HttpErrorManager.instance.clear();
		
		// 掲示板に投稿を要求する通信完了
		if (completeEvent != null) completeEvent(!hasError);
	}

	//------------------------------------------------------------------------
	// 掲示板を削除する
	//
	// @param[in] bbsId 掲示板ID（1:ユーザ掲示板）
	// @param[in] messageId メッセージID
	// @param[in] completeEvent 完了コールバック
	// @return Unity標準コルーチン応答
	//------------------------------------------------------------------------
	public IEnumerator bbsDelete (long bbsId, long messageId, System.Action<bool> completeEvent = null, bool showProgressDialog = true)
	{
		// Both ids are passed unchanged on each attempt.
		bool loop = true;
		bool hasError = false;
		long retryCount = 0;
		
		// 通信中ダイアログの開始
		if (showProgressDialog) progressDialogStart(1);
		
		// After a fatal error the loading dialog is removed by the error coroutine's extra pop,
		// not by the progressDialogEnd after this loop.
		do {
			// （通信）掲示板メッセージを削除する
			yield return StartCoroutine(NetworkTask<Bbs>.instance.reqDelete(bbsId, messageId, defaultCompleteEvent));
			
			yield return StartCoroutine(checkError(retryCount, (retry, error) => {
				loop = retry;
				hasError = error;
			}));
			
			retryCount++;
		} while (loop);
		
		// 通信中ダイアログの終了
		if (showProgressDialog) progressDialogEnd();
		
		// エラー情報をクリア
		HttpErrorManager.instance.clear();
		
		// 掲示板削除を要求する通信完了
		if (completeEvent != null) completeEvent(!hasError);
	}

	//------------------------------------------------------------------------
	// 掲示板を取得する
	//
	// @param[in] bbsId 掲示板ID（1:ユーザ掲示板）
	// @param[in] page ページ番号
	// @param[in] completeEvent 完了コールバック
	// @return Unity標準コルーチン応答
	//------------------------------------------------------------------------
	public IEnumerator bbsGet (long bbsId, long page, System.Action<bool> completeEvent = null, bool showProgressDialog = true)
	{
		// page is passed as given, so a retry fetches the same page.
		bool loop = true;
		bool hasError = false;
		long retryCount = 0;
		
		// 通信中ダイアログの開始
		if (showProgressDialog) progressDialogStart(1);
		
		// One get request and one check per pass; a success on the first try ends the loop
		// immediately.
		do {
			// （通信）掲示板情報を取得する
			yield return StartCoroutine(NetworkTask<Bbs>.instance.reqGet(bbsId, page, defaultCompleteEvent));
			
			yield return StartCoroutine(checkError(retryCount, (retry, error) => {
				loop = retry;
				hasError = error;
			}));
			
			retryCount++;
		} while (loop);
		
		// 通信中ダイアログの終了
		if (showProgressDialog) progressDialogEnd();
		
		// エラー情報をクリア
		HttpErrorManager.instance.clear();
		
		// 掲示板取得を要求する通信完了
		if (completeEvent != null) completeEvent(!hasError);
	}

	//------------------------------------------------------------------------
	// 挨拶の投稿
	//
	// @param[in] friendUserId フレンドユーザ
	// @param[in] message メッセージ
	// @param[in] completeEvent 完了コールバック
	// @return Unity標準コルーチン応答
	//------------------------------------------------------------------------
	public IEnumerator greetingAdd (long friendUserId, string message, System.Action<bool> completeEvent = null, bool showProgressDialog = true)
	{
		// friendUserId and message are resent unchanged on retry.
		bool loop = true;
		bool hasError = false;
		long retryCount = 0;
		
		// 通信中ダイアログの開始
		if (showProgressDialog) progressDialogStart(1);
		
		// The retry decision belongs to the server's error master, through dialog_type and
		// retry_count, not to this coroutine.
		do {
			// （通信）挨拶を投稿する
			yield return StartCoroutine(NetworkTask<Greeting>.instance.reqAdd(friendUserId, message, defaultCompleteEvent));
			
			yield return StartCoroutine(checkError(retryCount, (retry, error) => {
				loop = retry;
				hasError = error;
			}));
			
			retryCount++;
		} while (loop);
		
		// 通信中ダイアログの終了
		if (showProgressDialog) progressDialogEnd();
		
		// エラー情報をクリア
		HttpErrorManager.instance.clear();
		
		// 挨拶の投稿の通信完了
		if (completeEvent != null) completeEvent(!hasError);
	}

	//------------------------------------------------------------------------
	// 挨拶の削除
	//
	// @param[in] friendUserId フレンドユーザ
	// @param[in] messageId 挨拶メッセージID
	// @param[in] completeEvent 完了コールバック
	// @return Unity標準コルーチン応答
	//------------------------------------------------------------------------
	public IEnumerator greetingDelete (long friendUserId, long messageId, System.Action<bool> completeEvent = null, bool showProgressDialog = true)
	{
		// Both ids are passed unchanged to every attempt of the Greeting delete request.
		bool loop = true;
		bool hasError = false;
		long retryCount = 0;
		
		// 通信中ダイアログの開始
		if (showProgressDialog) progressDialogStart(1);
		
		do {
			// （通信）挨拶を削除する
			yield return StartCoroutine(NetworkTask<Greeting>.instance.reqDelete(friendUserId, messageId, defaultCompleteEvent));
			
			yield return StartCoroutine(checkError(retryCount, (retry, error) => {
				loop = retry;
				hasError = error;
			}));
			
			retryCount++;
		} while (loop);
		
		// 通信中ダイアログの終了
		if (showProgressDialog) progressDialogEnd();
		
		// エラー情報をクリア
		HttpErrorManager.instance.clear();
		
		// 挨拶の削除の通信完了
		if (completeEvent != null) completeEvent(!hasError);
	}

	//------------------------------------------------------------------------
	// 挨拶の取得
	//
	// @param[in] friendUserId フレンドユーザ
	// @param[in] page ページ番号
	// @param[in] completeEvent 完了コールバック
	// @return Unity標準コルーチン応答
	//------------------------------------------------------------------------
	public IEnumerator greetingGet (long friendUserId, long page, System.Action<bool> completeEvent = null, bool showProgressDialog = true)
	{
		// page is reused on retry, so the same page is requested again.
		bool loop = true;
		bool hasError = false;
		long retryCount = 0;
		
		// 通信中ダイアログの開始
		if (showProgressDialog) progressDialogStart(1);
		
		do {
			// （通信）挨拶を取得する
			yield return StartCoroutine(NetworkTask<Greeting>.instance.reqGet(friendUserId, page, defaultCompleteEvent));
			
			yield return StartCoroutine(checkError(retryCount, (retry, error) => {
				loop = retry;
				hasError = error;
			}));
			
			retryCount++;
		} while (loop);
		
		// 通信中ダイアログの終了
		if (showProgressDialog) progressDialogEnd();
		
		// エラー情報をクリア
		HttpErrorManager.instance.clear();
		
		// 挨拶の取得の通信完了
		if (completeEvent != null) completeEvent(!hasError);
	}

	//------------------------------------------------------------------------
	// キャプリンク設定リクエスト
	//
	// @param[in] weldarenId
	// @param[in] weldaRenPassword
	// @param[in] completeEvent 完了コールバック
	// @return Unity標準コルーチン応答
	//------------------------------------------------------------------------
	public IEnumerator setWeldaren (string weldarenId, string weldarenPassword, System.Action<bool> completeEvent = null, bool showProgressDialog = true)
	{
		// The two strings are passed unchanged to every attempt. A WELDAREN_ID_NOT_EXIST or
		// WELDAREN_ID_PASSWORD_UNMATCH error is not special-cased in checkError; it goes through
		// the master-table lookup.
		bool loop = true;
		bool hasError = false;
		long retryCount = 0;
		
		// 通信中ダイアログの開始
		if (showProgressDialog) progressDialogStart(1);
		
		do {
			// （通信）ユーザのキャプリンク設定を行う
			yield return StartCoroutine(NetworkTask<User>.instance.reqSetWeldaren (weldarenId, weldarenPassword, defaultCompleteEvent));
			
			// For those codes the master row's dialog_type decides whether the player sees an OK
			// dialog, a retry or a title return.
			yield return StartCoroutine(checkError(retryCount, (retry, error) => {
				loop = retry;
				hasError = error;
			}));
			
			retryCount++;
		} while (loop);
		
		// 通信中ダイアログの終了
		if (showProgressDialog) progressDialogEnd();
		
		// エラー情報をクリア
		HttpErrorManager.instance.clear();
		
		// キャプリンク設定の通信完了
		if (completeEvent != null) completeEvent(!hasError);
	}

	//------------------------------------------------------------------------
	// アチーブメント キャプリンクログインリクエスト
	//
	// @param[in] idType ユーザ識別子種別(Android:1,IPhone:2 など)
	// @param[in] id ユーザ識別子(IMEI, GameCenterIDなど)
	// @param[in] completeEvent 完了コールバック
	// @return Unity標準コルーチン応答
	//------------------------------------------------------------------------
	public IEnumerator achievementWeldarenLogin (long idType, string id, System.Action<bool> completeEvent = null, bool showProgressDialog = true)
	{
		// idType and id go to the Achievement task unchanged on each attempt.
		bool loop = true;
		bool hasError = false;
		long retryCount = 0;
		
		// 通信中ダイアログの開始
		if (showProgressDialog) progressDialogStart(1);
		
		do {
			// （通信）キャプリンクログインのアチーブメントを行う
			yield return StartCoroutine(NetworkTask<Achievement>.instance.reqWeldarenLogin (idType, id, defaultCompleteEvent));
			
			yield return StartCoroutine(checkError(retryCount, (retry, error) => {
				loop = retry;
				hasError = error;
			}));
			
			retryCount++;
		} while (loop);
		
		// 通信中ダイアログの終了
		if (showProgressDialog) progressDialogEnd();
		
		// エラー情報をクリア
		HttpErrorManager.instance.clear();
		
		// アチーブメント キャプリンクログインの通信完了
		if (completeEvent != null) completeEvent(!hasError);
	}

	//------------------------------------------------------------------------
	// アチーブメント ユーザ更新リクエスト
	//
	// @param[in] idType ユーザ識別子種別(Android:1,IPhone:2 など)
	// @param[in] id ユーザ識別子(IMEI, GameCenterIDなど)
	// @param[in] completeEvent 完了コールバック
	// @return Unity標準コルーチン応答
	//------------------------------------------------------------------------
	public IEnumerator achievementUpdateUser (long idType, string id, System.Action<bool> completeEvent = null, bool showProgressDialog = true)
	{
		// Same argument pair and retry handling as the login achievement request above, but with
		// the update-user request.
		bool loop = true;
		bool hasError = false;
		long retryCount = 0;
		
		// 通信中ダイアログの開始
		if (showProgressDialog) progressDialogStart(1);
		
		do {
			// （通信）キャプリンクのユーザ更新を行う
			yield return StartCoroutine(NetworkTask<Achievement>.instance.reqWeldarenUpdateUser (idType, id, defaultCompleteEvent));
			
			yield return StartCoroutine(checkError(retryCount, (retry, error) => {
				loop = retry;
				hasError = error;
			}));
			
			retryCount++;
		} while (loop);
		
		// 通信中ダイアログの終了
		if (showProgressDialog) progressDialogEnd();
		
		// エラー情報をクリア
		HttpErrorManager.instance.clear();
		
		// アチーブメント ユーザ更新の通信完了
		if (completeEvent != null) completeEvent(!hasError);
	}

	//------------------------------------------------------------------------
	// プッシュ通知に関する各種ID登録
	//
	// @param[in] deviceId PUSH通知用端末ID
	// @param[in] deviceKey PUSH通知用端末キー
	// @param[in] platformId プラットフォームID
	// @param[in] completeEvent 完了コールバック
	// @return Unity標準コルーチン応答
	//------------------------------------------------------------------------
	public IEnumerator register (string deviceId, string deviceKey, long platformId, System.Action<bool> completeEvent = null, bool showProgressDialog = true)
	{
		// This overload sends only the device values; the overload below adds idType and id.
		bool loop = true;
		bool hasError = false;
		long retryCount = 0;
		
		// 通信中ダイアログの開始
		if (showProgressDialog) progressDialogStart(1);
		
		do {
			// （通信）プッシュ通知に関する各種ID登録を行う
			yield return StartCoroutine(NetworkTask<Push>.instance.reqRegister (deviceId, deviceKey, platformId, defaultCompleteEvent));
			
			yield return StartCoroutine(checkError(retryCount, (retry, error) => {
				loop = retry;
				hasError = error;
			}));
			
			retryCount++;
		} while (loop);
		
		// 通信中ダイアログの終了
		if (showProgressDialog) progressDialogEnd();
		
		// エラー情報をクリア
		HttpErrorManager.instance.clear();
		
		// プッシュ通知に関する各種ID登録の通信完了
		if (completeEvent != null) completeEvent(!hasError);
	}

	//------------------------------------------------------------------------
	// プッシュ通知に関する各種ID登録
	//
	// @param[in] deviceId PUSH通知用端末ID
	// @param[in] deviceKey PUSH通知用端末キー
	// @param[in] platformId プラットフォームID
	// @param[in] idType ユーザ識別子種別
	// @param[in] id ユーザ識別子
	// @param[in] completeEvent 完了コールバック
	// @return Unity標準コルーチン応答
	//------------------------------------------------------------------------
	public IEnumerator register (string deviceId, string deviceKey, long platformId, long idType, string id, System.Action<bool> completeEvent = null, bool showProgressDialog = true)
	{
		// Both overloads share the same loop, dialog and clearing steps and differ only in the
		// arguments forwarded to the Push task.
		bool loop = true;
		bool hasError = false;
		long retryCount = 0;
		
		// 通信中ダイアログの開始
		if (showProgressDialog) progressDialogStart(1);
		
		do {
			// （通信）プッシュ通知に関する各種ID登録を行う
			yield return StartCoroutine(NetworkTask<Push>.instance.reqRegister (deviceId, deviceKey, platformId, idType, id, defaultCompleteEvent));
			
			yield return StartCoroutine(checkError(retryCount, (retry, error) => {
				loop = retry;
				hasError = error;
			}));
			
			retryCount++;
		} while (loop);
		
		// 通信中ダイアログの終了
		if (showProgressDialog) progressDialogEnd();
		
		// エラー情報をクリア
		HttpErrorManager.instance.clear();
		
		// プッシュ通知に関する各種ID登録の通信完了
		if (completeEvent != null) completeEvent(!hasError);
	}

	//------------------------------------------------------------------------
	// プッシュ通知に関する登録情報の削除
	//
	// @param[in] deviceId PUSH通知用端末ID
	// @param[in] completeEvent 完了コールバック
	// @return Unity標準コルーチン応答
	//------------------------------------------------------------------------
	public IEnumerator remove (string deviceId, System.Action<bool> completeEvent = null, bool showProgressDialog = true)
	{
		// deviceId is passed unchanged to each attempt.
		bool loop = true;
		bool hasError = false;
		long retryCount = 0;
		
		// 通信中ダイアログの開始
		if (showProgressDialog) progressDialogStart(1);
		
		do {
			// （通信）プッシュ通知に関する登録情報を削除する
			yield return StartCoroutine(NetworkTask<Push>.instance.reqRemove (deviceId, defaultCompleteEvent));
			
			yield return StartCoroutine(checkError(retryCount, (retry, error) => {
				loop = retry;
				hasError = error;
			}));
			
			retryCount++;
		} while (loop);
		
		// 通信中ダイアログの終了
		if (showProgressDialog) progressDialogEnd();
		
		// エラー情報をクリア
		HttpErrorManager.instance.clear();
		
		// プッシュ通知に関する登録情報の削除の通信完了
		if (completeEvent != null) completeEvent(!hasError);
	}

	//------------------------------------------------------------------------
	// プッシュ通知送信
	//
	// @param[in] userId プッシュ通知を送信するユーザのユーザID
	// @param[in] message プッシュ通知用文言
	// @param[in] idType ユーザ識別子種別
	// @param[in] id ユーザ識別子
	// @param[in] completeEvent 完了コールバック
	// @return Unity標準コルーチン応答
	//------------------------------------------------------------------------
	public IEnumerator send (string userId, string message, long idType, string id, System.Action<bool> completeEvent = null, bool showProgressDialog = true)
	{
		// All four values are resent unchanged on retry.
		bool loop = true;
		bool hasError = false;
		long retryCount = 0;
		
		// 通信中ダイアログの開始
		if (showProgressDialog) progressDialogStart(1);
		
		do {
			// （通信）プッシュ通知を送信する
			yield return StartCoroutine(NetworkTask<Push>.instance.reqSend (userId, message, idType, id, defaultCompleteEvent));
			
			yield return StartCoroutine(checkError(retryCount, (retry, error) => {
				loop = retry;
				hasError = error;
			}));
			
			retryCount++;
		} while (loop);
		
		// 通信中ダイアログの終了
		if (showProgressDialog) progressDialogEnd();
		
		// エラー情報をクリア
		HttpErrorManager.instance.clear();
		
		// プッシュ通知を送信の通信完了
		if (completeEvent != null) completeEvent(!hasError);
	}

	//------------------------------------------------------------------------
	// プッシュ通知の設定変更
	//
	// @param[in] deviceId 端末ID
	// @param[in] push プッシュ通知を受け取るかどうかの設定（1:受取, 0:受取らない, defaultValue:1）
	// @param[in] idType ユーザ識別子種別
	// @param[in] id ユーザ識別子
	// @param[in] completeEvent 完了コールバック
	// @return Unity標準コルーチン応答
	//------------------------------------------------------------------------
	public IEnumerator settingModify (string deviceId, long push, long idType, string id, System.Action<bool> completeEvent = null, bool showProgressDialog = true)
	{
		// push is forwarded as given; nothing here checks its range before sending.
		bool loop = true;
		bool hasError = false;
		long retryCount = 0;
		
		// 通信中ダイアログの開始
		if (showProgressDialog) progressDialogStart(1);
		
		do {
			// （通信）プッシュ通知の設定を変更する
			yield return StartCoroutine(NetworkTask<Push>.instance.reqSettingModify (deviceId, push, idType, id, defaultCompleteEvent));
			
			yield return StartCoroutine(checkError(retryCount, (retry, error) => {
				loop = retry;
				hasError = error;
			}));
			
			retryCount++;
		} while (loop);
		
		// 通信中ダイアログの終了
		if (showProgressDialog) progressDialogEnd();
		
		// エラー情報をクリア
		HttpErrorManager.instance.clear();
		
		// プッシュ通知の設定変更の通信完了
		if (completeEvent != null) completeEvent(!hasError);
	}

	//------------------------------------------------------------------------
	// プッシュ通知設定取得
	//
	// @param[in] idType ユーザ識別子種別
	// @param[in] id ユーザ識別子
	// @param[in] completeEvent 完了コールバック
	// @return Unity標準コルーチン応答
	//------------------------------------------------------------------------
	public IEnumerator settingGet (long idType, string id, System.Action<bool> completeEvent = null, bool showProgressDialog = true)
	{
		// The settings request is sent with the same identifier pair on every attempt.
		bool loop = true;
		bool hasError = false;
		long retryCount = 0;
		
		// 通信中ダイアログの開始
		if (showProgressDialog) progressDialogStart(1);
		
		do {
			// （通信）プッシュ通知設定を取得する
			yield return StartCoroutine(NetworkTask<Push>.instance.reqSettingGet (idType, id, defaultCompleteEvent));
			
			yield return StartCoroutine(checkError(retryCount, (retry, error) => {
				loop = retry;
				hasError = error;
			}));
			
			retryCount++;
		} while (loop);
		
		// 通信中ダイアログの終了
		if (showProgressDialog) progressDialogEnd();
		
		// エラー情報をクリア
		HttpErrorManager.instance.clear();
		
		// プッシュ通知設定取得の通信完了
		if (completeEvent != null) completeEvent(!hasError);
	}

	//------------------------------------------------------------------------
	// フレンドリスト取得リクエスト
	//
	// @param[in] friendStatus フレンド化状態
	// @param[in] listType リスト種類
	// @param[in] nowPage 現在のページ
	// @param[in] completeEvent 完了コールバック
	// @return Unity標準コルーチン応答
	//------------------------------------------------------------------------
	public IEnumerator friendList (long friendStatus, long listType, long nowPage, System.Action<bool> completeEvent = null, bool showProgressDialog = true)
	{
		// The three values are forwarded unchanged, so a retry asks for the same list and page.
		bool loop = true;
		bool hasError = false;
		long retryCount = 0;
		
		// 通信中ダイアログの開始
		if (showProgressDialog) progressDialogStart(1);
		
		do {
			// （通信）フレンドリストを取得する
			yield return StartCoroutine(NetworkTask<Friend>.instance.reqList(friendStatus, listType, nowPage, defaultCompleteEvent));
			
			yield return StartCoroutine(checkError(retryCount, (retry, error) => {
				loop = retry;
				hasError = error;
			}));
			
			retryCount++;
		} while (loop);
		
		// 通信中ダイアログの終了
		if (showProgressDialog) progressDialogEnd();
		
		// エラー情報をクリア
		HttpErrorManager.instance.clear();
		
		// フレンドリスト取得リクエストの通信完了
		if (completeEvent != null) completeEvent(!hasError);
	}

	//------------------------------------------------------------------------
	// フレンドリクエスト内容確認リクエスト
	//
	// @param[in] completeEvent 完了コールバック
	// @return Unity標準コルーチン応答
	//------------------------------------------------------------------------
	public IEnumerator friendConfirm (System.Action<bool> completeEvent = null, bool showProgressDialog = true)
	{
		// No request arguments, so each attempt is identical.
		bool loop = true;
		bool hasError = false;
		long retryCount = 0;
		
		// 通信中ダイアログの開始
		if (showProgressDialog) progressDialogStart(1);
		
		do {
			// （通信）リクエストされたユーザの情報を取得する
			yield return StartCoroutine(NetworkTask<Friend>.instance.reqConfirm(defaultCompleteEvent));
			
			yield return StartCoroutine(checkError(retryCount, (retry, error) => {
				loop = retry;
				hasError = error;
			}));
			
			retryCount++;
		} while (loop);
		
		// 通信中ダイアログの終了
		if (showProgressDialog) progressDialogEnd();
		
		// エラー情報をクリア
		HttpErrorManager.instance.clear();
		
		// フレンドリクエスト内容確認リクエストの通信完了
		if (completeEvent != null) completeEvent(!hasError);
	}

	//------------------------------------------------------------------------
	// フレンドリクエスト送信リクエスト
	//
	// @param[in] friendUserId フレンドユーザ
	// @param[in] completeEvent 完了コールバック
	// @return Unity標準コルーチン応答
	//------------------------------------------------------------------------
	public IEnumerator friendRequest (long friendUserId, System.Action<bool> completeEvent = null, bool showProgressDialog = true)
	{
		// friendUserId is resent unchanged; a dialog_type 1 error ends the loop after one dialog
		// and completeEvent receives false.
		bool loop = true;
		bool hasError = false;
		long retryCount = 0;
		
		// 通信中ダイアログの開始
		if (showProgressDialog) progressDialogStart(1);
		
		do {
			// （通信）フレンドリクエストを送信する
			yield return StartCoroutine(NetworkTask<Friend>.instance.reqRequest(friendUserId, defaultCompleteEvent));
			
			yield return StartCoroutine(checkError(retryCount, (retry, error) => {
				loop = retry;
				hasError = error;
			}));
			
			retryCount++;
		} while (loop);
		
		// 通信中ダイアログの終了
		if (showProgressDialog) progressDialogEnd();
		
		// エラー情報をクリア
		HttpErrorManager.instance.clear();
		
		// フレンドリクエスト送信リクエストの通信完了
		if (completeEvent != null) completeEvent(!hasError);
	}

	//------------------------------------------------------------------------
	// フレンドリクエスト許可送信リクエスト
	//
	// @param[in] friendUserId フレンドユーザ
	// @param[in] completeEvent 完了コールバック
	// @return Unity標準コルーチン応答
	//------------------------------------------------------------------------
	public IEnumerator friendAccept (long friendUserId, System.Action<bool> completeEvent = null, bool showProgressDialog = true)
	{
		// The accept request uses the same single-id argument and retry rules as the friend
		// request above.
		bool loop = true;
		bool hasError = false;
		long retryCount = 0;
		
		// 通信中ダイアログの開始
		if (showProgressDialog) progressDialogStart(1);
		
		do {
			// （通信）フレンドリクエスト許可を通知する
			yield return StartCoroutine(NetworkTask<Friend>.instance.reqAccept(friendUserId, defaultCompleteEvent));
			
			yield return StartCoroutine(checkError(retryCount, (retry, error) => {
				loop = retry;
				hasError = error;
			}));
			
			retryCount++;
		} while (loop);
		
		// 通信中ダイアログの終了
		if (showProgressDialog) progressDialogEnd();
		
		// エラー情報をクリア
		HttpErrorManager.instance.clear();
		
		// フレンドリクエスト許可送信リクエストの通信完了
		if (completeEvent != null) completeEvent(!hasError);
	}

	//------------------------------------------------------------------------
	// 削除リクエスト
	//
	// @param[in] friendUserId フレンドユーザ
	// @param[in] completeEvent 完了コールバック
	// @return Unity標準コルーチン応答
	//------------------------------------------------------------------------
	public IEnumerator friendDelete (long friendUserId, System.Action<bool> completeEvent = null, bool showProgressDialog = true)
	{
		// friendUserId is passed unchanged to each delete attempt.
		bool loop = true;
		bool hasError = false;
		long retryCount = 0;
		
		// 通信中ダイアログの開始
		if (showProgressDialog) progressDialogStart(1);
		
		do {
			// （通信）フレンドを削除する
			yield return StartCoroutine(NetworkTask<Friend>.instance.reqDelete(friendUserId, defaultCompleteEvent));
			
			yield return StartCoroutine(checkError(retryCount, (retry, error) => {
				loop = retry;
				hasError = error;
			}));
			
			retryCount++;
		} while (loop);
		
		// 通信中ダイアログの終了
		if (showProgressDialog) progressDialogEnd();
		
		// エラー情報をクリア
		HttpErrorManager.instance.clear();
		
		// 削除リクエストの通信完了
		if (completeEvent != null) completeEvent(!hasError);
	}

	//------------------------------------------------------------------------
	// フレンド検索リクエスト
	//
	// @param[in] userPublicId 公開ユーザID
	// @param[in] completeEvent 完了コールバック
	// @return Unity標準コルーチン応答
	//------------------------------------------------------------------------
	public IEnumerator friendSearch (string userPublicId, System.Action<bool> completeEvent = null, bool showProgressDialog = true)
	{
		// userPublicId is a string id passed unchanged to the Friend search request.
		bool loop = true;
		bool hasError = false;
		long retryCount = 0;
		
		// 通信中ダイアログの開始
		if (showProgressDialog) progressDialogStart(1);
		
		do {
			// （通信）フレンド検索リクエスト
			yield return StartCoroutine(NetworkTask<Friend>.instance.reqSearch(userPublicId, defaultCompleteEvent));
			
			yield return StartCoroutine(checkError(retryCount, (retry, error) => {
				loop = retry;
				hasError = error;
			}));
			
			retryCount++;
		} while (loop);
		
		// 通信中ダイアログの終了
		if (showProgressDialog) progressDialogEnd();
		
		// エラー情報をクリア
		HttpErrorManager.instance.clear();
		
		// フレンド検索リクエストの通信完了
		if (completeEvent != null) completeEvent(!hasError);
	}

	//------------------------------------------------------------------------
	// フレンドミッション情報取得リクエスト
	//
	// @param[in] completeEvent 完了コールバック
	// @return Unity標準コルーチン応答
	//------------------------------------------------------------------------
    public IEnumerator missionFriend (System.Action<bool> completeEvent = null, bool showProgressDialog = true)
	{
		// Fetches through the Mission task with no request arguments; retries resend the same
		// request.
		bool loop = true;
		bool hasError = false;
		long retryCount = 0;
		
		// 通信中ダイアログの開始
		if (showProgressDialog) progressDialogStart(1);
		
		do {
			// （通信）フレンドミッション情報を取得する
            yield return StartCoroutine(NetworkTask<Mission>.instance.reqFriend(defaultCompleteEvent));
			
			yield return StartCoroutine(checkError(retryCount, (retry, error) => {
				loop = retry;
				hasError = error;
			}));
			
			retryCount++;
		} while (loop);
		
		// 通信中ダイアログの終了
		if (showProgressDialog) progressDialogEnd();
		
		// エラー情報をクリア
		HttpErrorManager.instance.clear();
		
		// フレンドミッション情報取得リクエストの通信完了
		if (completeEvent != null) completeEvent(!hasError);
	}

	//------------------------------------------------------------------------
	// ミッション開始
	//
	// @param[in] missionType ミッション形態
	// @param[in] missionRoundId ミッション難易度
	// @param[in] mstFighterId ミッションで使用するファイターID
	// @param[in] deckId ミッションで使用するデッキID
	// @param[in] selectUserId フレンド枠で選択されたユーザーID。未指定の場合は0。
	// @param[in] spItem1 [任意]スペシャルアイテム1
	// @param[in] spItem2 [任意]スペシャルアイテム2
	// @param[in] spItem3 [任意]スペシャルアイテム3
	// @param[in] spItem4 [任意]スペシャルアイテム4
	// @param[in] spItem5 [任意]スペシャルアイテム5
	// @param[in] spItem6 [任意]スペシャルアイテム6
	// @param[in] completeEvent 完了コールバック
	// @return Unity標準コルーチン応答
	//------------------------------------------------------------------------
	public IEnumerator missionStart (
		long missionType, 
		long missionRoundId, 
		long mstFighterId, 
		long deckId, 
		long selectUserId, 
		long spItem1, 
		long spItem2, 
		long spItem3, 
		long spItem4, 
		long spItem5, 
		long spItem6,
		System.Action<bool> completeEvent = null, 
		bool showProgressDialog = true)
	{
		// All eleven request values are forwarded unchanged to every attempt, including the six
		// special item slots.
		bool loop = true;
		bool hasError = false;
		long retryCount = 0;
		
		// 通信中ダイアログの開始
		if (showProgressDialog) progressDialogStart(1);
		
		do {
			// （通信）ミッション開始をリクエストする
			yield return StartCoroutine(NetworkTask<Mission>.instance.reqStart(missionType, missionRoundId, mstFighterId, deckId, selectUserId, spItem1, spItem2, spItem3, spItem4, spItem5, spItem6, defaultCompleteEvent));
			
			yield return StartCoroutine(checkError(retryCount, (retry, error) => {
				loop = retry;
				hasError = error;
			}));
			
			retryCount++;
		} while (loop);
		
		// 通信中ダイアログの終了
		if (showProgressDialog) progressDialogEnd();
		
		// エラー情報をクリア
		HttpErrorManager.instance.clear();
		
		// ミッション開始の通信完了
		if (completeEvent != null) completeEvent(!hasError);
	}

	//------------------------------------------------------------------------
	// ミッション終了
	//
	// @param[in] userHp 主人公のHP値
	// @param[in] enemyHp ボスキャラのHP値
	// @param[in] score スコア
	// @param[in] attackTurn プレイヤーが攻撃したターン数
	// @param[in] totalTurn ターン数
	// @param[in] spirits 精神コマンド値
	// @param[in] comboCount 最大コンボ数
	// @param[in] maxDamage 最大ダメージ値
	// @param[in] isUniqueTarget 指定対象への有効攻撃
	// @param[in] twinkleFlags きらめきによるボーナス
	// @param[in] dropItemFlags ドロップアイテムフラグ
	// @param[in] useItemInfos 使用アイテム
	// @param[in] completeEvent 完了コールバック
	// @return Unity標準コルーチン応答
	//------------------------------------------------------------------------
	public IEnumerator missionEnd (
		long userHp, 
		long enemyHp, 
		long score, 
		long attackTurn, 
		long totalTurn, 
		long spirits, 
		long comboCount, 
		long maxDamage, 
		bool isUniqueTarget, 
		List<long> twinkleFlags, 
		List<long> dropItemFlags, 
		IList useItemInfos, 
		System.Action<bool> completeEvent = null, 
		bool showProgressDialog = true)
	{
		// The lists and the item info collection are passed by reference and reused on every
		// retry, together with the numeric results.
		bool loop = true;
		bool hasError = false;
		long retryCount = 0;
		
		// 通信中ダイアログの開始
		if (showProgressDialog) progressDialogStart(1);
		
		do {
			// （通信）ミッション終了をリクエストする
			yield return StartCoroutine(NetworkTask<Mission>.instance.reqEnd(userHp, enemyHp, score, attackTurn, totalTurn, spirits, comboCount, maxDamage, isUniqueTarget, twinkleFlags, dropItemFlags, useItemInfos, defaultCompleteEvent));
			
			yield return StartCoroutine(checkError(retryCount, (retry, error) => {
				loop = retry;
				hasError = error;
			}));
			
			retryCount++;
		} while (loop);
		
		// 通信中ダイアログの終了
		if (showProgressDialog) progressDialogEnd();
		
		// エラー情報をクリア
		HttpErrorManager.instance.clear();
		
		// ミッション終了の通信完了
		if (completeEvent != null) completeEvent(!hasError);
	}

	//------------------------------------------------------------------------
	// ミッション継続
	//
	// @param[in] completeEvent 完了コールバック
	// @return Unity標準コルーチン応答
	//------------------------------------------------------------------------
	public IEnumerator missionContinue (System.Action<bool> completeEvent = null, bool showProgressDialog = true)
	{
		// No request arguments, so a retry repeats the same continue request.
		bool loop = true;
		bool hasError = false;
		long retryCount = 0;
		
		// 通信中ダイアログの開始
		if (showProgressDialog) progressDialogStart(1);
		
		do {
			// （通信）ミッション継続をリクエストする
			yield return StartCoroutine(NetworkTask<Mission>.instance.reqContinue(defaultCompleteEvent));
			
			yield return StartCoroutine(checkError(retryCount, (retry, error) => {
				loop = retry;
				hasError = error;
			}));
			
			retryCount++;
		} while (loop);
		
		// 通信中ダイアログの終了
		if (showProgressDialog) progressDialogEnd();
		
		// エラー情報をクリア
		HttpErrorManager.instance.clear();
		
		// ミッション継続の通信完了
		if (completeEvent != null) completeEvent(!hasError);
	}

	//------------------------------------------------------------------------
	// ミッション ステージ開放リクエスト
	//
	// @param[in] mstMissionEventStageId 開くステージID
	// @param[in] completeEvent 完了コールバック
	// @return Unity標準コルーチン応答
	//------------------------------------------------------------------------
	public IEnumerator missionOpenStage (long mstMissionEventStageId, System.Action<bool> completeEvent = null, bool showProgressDialog = true)
	{
		// The stage id is resent unchanged on retry.
		bool loop = true;
		bool hasError = false;
		long retryCount = 0;
		
		// 通信中ダイアログの開始
		if (showProgressDialog) progressDialogStart(1);
		
		do {
			// （通信）ステージ開放をリクエストする
			yield return StartCoroutine(NetworkTask<Mission>.instance.reqOpenStage(mstMissionEventStageId, defaultCompleteEvent));
			
			yield return StartCoroutine(checkError(retryCount, (retry, error) => {
				loop = retry;
				hasError = error;
			}));
			
			retryCount++;
		} while (loop);
		
		// 通信中ダイアログの終了
		if (showProgressDialog) progressDialogEnd();
		
		// エラー情報をクリア
		HttpErrorManager.instance.clear();
		
		// ミッション ステージ開放の通信完了
		if (completeEvent != null) completeEvent(!hasError);
	}

	//------------------------------------------------------------------------
	// キャンペーンコード入力リクエスト
	//
	// @param[in] serialCode キャンペーンコード
	// @param[in] completeEvent 完了コールバック
	// @return Unity標準コルーチン応答
	//------------------------------------------------------------------------
	public IEnumerator campaigncodeEnter (string serialCode, System.Action<bool> completeEvent = null, bool showProgressDialog = true)
	{
		// serialCode is forwarded as given; nothing here validates its format before sending.
		bool loop = true;
		bool hasError = false;
		long retryCount = 0;
		
		// 通信中ダイアログの開始
		if (showProgressDialog) progressDialogStart(1);
		
		do {
			// （通信）キャンペーンコードを登録する
			yield return StartCoroutine(NetworkTask<Campaigncode>.instance.reqEntry(serialCode, defaultCompleteEvent));
			
			yield return StartCoroutine(checkError(retryCount, (retry, error) => {
				loop = retry;
				hasError = error;
			}));
			
			retryCount++;
		} while (loop);
		
		// 通信中ダイアログの終了
		if (showProgressDialog) progressDialogEnd();
		
		// エラー情報をクリア
		HttpErrorManager.instance.clear();
		
		// キャンペーンコード入力の通信完了
		if (completeEvent != null) completeEvent(!hasError);
	}

	//------------------------------------------------------------------------
	// ガチャ抽選リクエスト
	//
	// @param[in] gachaType ガチャ形態（1:初回100メンタルクリスタル,2:無料,3:メンタルクリスタル,4:ゴールド）
	// @param[in] completeEvent 完了コールバック
	// @return Unity標準コルーチン応答
	//------------------------------------------------------------------------
	public IEnumerator gachaLottery (long gachaType, System.Action<bool> completeEvent = null, bool showProgressDialog = true)
	{
		// gachaType is forwarded as given; after a fatal error the scene change leaves this
		// coroutine suspended with its completion code unreached.
		bool loop = true;
		bool hasError = false;
		long retryCount = 0;
		
		// 通信中ダイアログの開始
		if (showProgressDialog) progressDialogStart(1);
		
		do {
			// （通信）ガチャを抽選する
			yield return StartCoroutine(NetworkTask<Gacha>.instance.reqLottery(gachaType, defaultCompleteEvent));
			
			yield return StartCoroutine(checkError(retryCount, (retry, error) => {
				loop = retry;
				hasError = error;
			}));
			
			retryCount++;
		} while (loop);
		
		// 通信中ダイアログの終了
		if (showProgressDialog) progressDialogEnd();
		
		// エラー情報をクリア
		HttpErrorManager.instance.clear();
		
		// ガチャ抽選の通信完了
		if (completeEvent != null) completeEvent(!hasError);
	}

	//------------------------------------------------------------------------
	// ガチャ抽選リクエスト（ゲージガチャ版）
	//
	// @param[in] mstGachaGaugeId マスタガチャゲージID
	// @param[in] completeEvent 完了コールバック
	// @return Unity標準コルーチン応答
	//------------------------------------------------------------------------
	public IEnumerator gachaLotteryGauge (long mstGachaGaugeId, System.Action<bool> completeEvent = null, bool showProgressDialog = true)
	{
		// Uses the gauge variant of the lottery request with the gauge id, under the same loop and
		// error handling.
		bool loop = true;
		bool hasError = false;
		long retryCount = 0;
		
		// 通信中ダイアログの開始
		if (showProgressDialog) progressDialogStart(1);
		
		do {
			// （通信）ガチャを抽選する
			yield return StartCoroutine(NetworkTask<Gacha>.instance.reqLotteryGauge(mstGachaGaugeId, defaultCompleteEvent));
			
			yield return StartCoroutine(checkError(retryCount, (retry, error) => {
				loop = retry;
				hasError = error;
			}));
			
			retryCount++;
		} while (loop);
		
		// 通信中ダイアログの終了
		if (showProgressDialog) progressDialogEnd();
		
		// エラー情報をクリア
		HttpErrorManager.instance.clear();
		
		// ガチャ抽選の通信完了
		if (completeEvent != null) completeEvent(!hasError);
	}

	//------------------------------------------------------------------------
	// マスタガチャゲージカード取得リクエスト
	//
	// @param[in] gachaType ガチャ形態（5:ゲージガチャ1,6:ゲージガチャ2,7:ゲージガチャ3）
	// @param[in] completeEvent 完了コールバック
	// @return Unity標準コルーチン応答
	//------------------------------------------------------------------------
	public IEnumerator gachaGetMstGachaCards (long gachaType, System.Action<bool> completeEvent = null, bool showProgressDialog = true)
	{
		// gachaType is forwarded unchanged to the card list request on every attempt.
		bool loop = true;
		bool hasError = false;
		long retryCount = 0;
		
		// 通信中ダイアログの開始
		if (showProgressDialog) progressDialogStart(1);
		
		do {
			// （通信）マスタガチャゲージカード取得のリクエストを行う
			yield return StartCoroutine(NetworkTask<Gacha>.instance.reqGetMstGachaCards(gachaType, defaultCompleteEvent));
			
			yield return StartCoroutine(checkError(retryCount, (retry, error) => {
				loop = retry;
				hasError = error;
			}));
			
			retryCount++;
		} while (loop);
		
		// 通信中ダイアログの終了
		if (showProgressDialog) progressDialogEnd();
		
		// エラー情報をクリア
		HttpErrorManager.instance.clear();
		
		// マスタガチャ詳細取得の通信完了
		if (completeEvent != null) completeEvent(!hasError);
	}

	//------------------------------------------------------------------------
	// マスタガチャゲージカード取得リクエスト
	//
	// @param[in] mstGachaId マスタガチャID
	// @param[in] completeEvent 完了コールバック
	// @return Unity標準コルーチン応答
	//------------------------------------------------------------------------
	public IEnumerator gachaGetMstGachaCardsByMstGachaId (long mstGachaId, System.Action<bool> completeEvent = null, bool showProgressDialog = true)
	{
		// Same flow as the method above, but the cards are requested by mstGachaId instead of by
		// type.
		bool loop = true;
		bool hasError = false;
		long retryCount = 0;
		
		// 通信中ダイアログの開始
		if (showProgressDialog) progressDialogStart(1);
		
		do {
			// （通信）マスタガチャゲージカード取得のリクエストを行う
			yield return StartCoroutine(NetworkTask<Gacha>.instance.reqGetMstGachaCardsByMstGachaId(mstGachaId, defaultCompleteEvent));
			
			yield return StartCoroutine(checkError(retryCount, (retry, error) => {
				loop = retry;
				hasError = error;
			}));
			
			retryCount++;
		} while (loop);
		
		// 通信中ダイアログの終了
		if (showProgressDialog) progressDialogEnd();
		
		// エラー情報をクリア
		HttpErrorManager.instance.clear();
		
		// マスタガチャ詳細取得の通信完了
		if (completeEvent != null) completeEvent(!hasError);
	}

	//------------------------------------------------------------------------
	// ログインボードスタンプリクエスト
	//
	// @param[in] completeEvent 完了コールバック
	// @return Unity標準コルーチン応答
	//------------------------------------------------------------------------
	public IEnumerator loginboardStamp (System.Action<bool> completeEvent = null, bool showProgressDialog = true)
	{
		// No request arguments; one stamp request and one check per pass.
		bool loop = true;
		bool hasError = false;
		long retryCount = 0;
		
		// 通信中ダイアログの開始
		if (showProgressDialog) progressDialogStart(1);
		
		do {
			// （通信）ログインボードにスタンプする
			yield return StartCoroutine(NetworkTask<Loginboard>.instance.reqStamp(defaultCompleteEvent));
			
			yield return StartCoroutine(checkError(retryCount, (retry, error) => {
				loop = retry;
				hasError = error;
			}));
			
			retryCount++;
		} while (loop);
		
		// 通信中ダイアログの終了
		if (showProgressDialog) progressDialogEnd();
		
		// エラー情報をクリア
		HttpErrorManager.instance.clear();
		
		// ログインボードスタンプリクエストの通信完了
		if (completeEvent != null) completeEvent(!hasError);
	}

	//------------------------------------------------------------------------
	// AppRivarチェックリクエスト（Android課金）
	//
	// @param[in] productId アプリプロダクトID
	// @param[in] receipt 署名付きレシートデータ
	// @param[in] signature 署名（レシートデータから算出した署名）
	// @param[in] completeEvent 完了コールバック
	// @return Unity標準コルーチン応答
	//------------------------------------------------------------------------
	public IEnumerator androidPayment (string productId, string receipt, string signature, System.Action<bool> completeEvent = null)
	{
		// This coroutine takes no showProgressDialog flag and never touches the dialog stack
		// itself; only checkError's error dialogs can appear while it runs.
		bool loop = true;
		bool hasError = false;
		long retryCount = 0;
		
		// productId, receipt and signature are resent unchanged on each retry the error master
		// allows.
		do {
			// （通信）支払い結果を取得する
			yield return StartCoroutine(NetworkTask<User>.instance.reqAndroidPayment(productId, receipt, signature, defaultCompleteEvent));
			
			yield return StartCoroutine(checkError(retryCount, (retry, error) => {
				loop = retry;
				hasError = error;
			}));
			
			retryCount++;
		} while (loop);
		
		// エラー情報をクリア
		HttpErrorManager.instance.clear();
		
		// AppRivarチェックリクエストの通信完了
		if (completeEvent != null) completeEvent(!hasError);
	}

	//------------------------------------------------------------------------
	// AppRivarチェックリクエスト（iPhone課金）
	//
	// @param[in] productId アプリプロダクトID
	// @param[in] receipt 署名付きレシートデータ
	// @param[in] completeEvent 完了コールバック
	// @return Unity標準コルーチン応答
	//------------------------------------------------------------------------
	public IEnumerator iphonePayment (string productId, string receipt, System.Action<bool> completeEvent = null)
	{
		// Same dialog-free flow as the Android version, without a signature argument.
		bool loop = true;
		bool hasError = false;
		long retryCount = 0;
		
		do {
			// （通信）支払い結果を取得する
			yield return StartCoroutine(NetworkTask<User>.instance.reqIphonePayment(productId, receipt, defaultCompleteEvent));
			
			yield return StartCoroutine(checkError(retryCount, (retry, error) => {
				loop = retry;
				hasError = error;
			}));
			
			retryCount++;
		} while (loop);
		
		// エラー情報をクリア
		HttpErrorManager.instance.clear();
		
		// AppRivarチェックリクエストの通信完了
		if (completeEvent != null) completeEvent(!hasError);
	}

	//------------------------------------------------------------------------
	// 累計課金額取得リクエスト
	//
	// @param[in] completeEvent 完了コールバック
	// @return Unity標準コルーチン応答
	//------------------------------------------------------------------------
	public IEnumerator getTotalPayment (System.Action<bool> completeEvent = null)
	{
		// No loading dialog and no request arguments; only checkError's dialogs can appear.
		bool loop = true;
		bool hasError = false;
		long retryCount = 0;
		
		do {
			// （通信）累計課金額を取得する
			yield return StartCoroutine(NetworkTask<User>.instance.reqGetTotalPayment(defaultCompleteEvent));
			
			yield return StartCoroutine(checkError(retryCount, (retry, error) => {
				loop = retry;
				hasError = error;
			}));
			
			retryCount++;
		} while (loop);
		
		// エラー情報をクリア
		HttpErrorManager.instance.clear();
		
		// 累計課金額取得リクエストの通信完了
		if (completeEvent != null) completeEvent(!hasError);
	}

	//------------------------------------------------------------------------
	// ゴールド履歴取得リクエスト
	//
	// @param[in] completeEvent 完了コールバック
	// @return Unity標準コルーチン応答
	//------------------------------------------------------------------------
	public IEnumerator getGoldHistory (System.Action<bool> completeEvent = null)
	{
		// Shows no loading dialog; errors still go through checkError and can show dialogs or
		// change the scene.
		bool loop = true;
		bool hasError = false;
		long retryCount = 0;
		
		do {
			// （通信）ゴールド履歴を取得する
			yield return StartCoroutine(NetworkTask<User>.instance.reqGoldHistory(defaultCompleteEvent));
			
			yield return StartCoroutine(checkError(retryCount, (retry, error) => {
				loop = retry;
				hasError = error;
			}));
			
			retryCount++;
		} while (loop);
		
		// エラー情報をクリア
		HttpErrorManager.instance.clear();
		
		// ゴールド履歴取得リクエストの通信完了
		if (completeEvent != null) completeEvent(!hasError);
	}

	//------------------------------------------------------------------------
	// ボックス受取通知を行う
	//
	// @param[in] completeEvent 完了コールバック
	// @return Unity標準コルーチン応答
	//------------------------------------------------------------------------
	public IEnumerator boxGet (System.Action<bool> completeEvent = null, bool showProgressDialog = true)
	{
		// Despite the receive wording in its heading, this coroutine sends the Box get request,
		// and it can show a loading dialog, unlike the payment requests.
		bool loop = true;
		bool hasError = false;
		long retryCount = 0;
		
		// 通信中ダイアログの開始
		if (showProgressDialog) progressDialogStart(1);
		
		do {
			// （通信）ボックス情報を取得する
			yield return StartCoroutine(NetworkTask<Box>.instance.reqGet (defaultCompleteEvent));
			
			yield return StartCoroutine(checkError(retryCount, (retry, error) => {
				loop = retry;
				hasError = error;
			}));
			
			retryCount++;
		} while (loop);
		
		// 通信中ダイアログの終了
		if (showProgressDialog) progressDialogEnd();
		
		// エラー情報をクリア
		HttpErrorManager.instance.clear();
		
		// ボックス受取通知の通信完了
		if (completeEvent != null) completeEvent(!hasError);
	}

	//------------------------------------------------------------------------
	// ボックス内アイテム受取リクエスト
	//
	// @param[in] boxIds ボックスアイテムを受け取るボックスのID
	// @param[in] completeEvent 完了コールバック
	// @return Unity標準コルーチン応答
	//------------------------------------------------------------------------
	public IEnumerator boxReceive (long[] boxIds, System.Action<bool> completeEvent = null, bool showProgressDialog = true)
	{
		// The boxIds array is passed by reference to every attempt.
		bool loop = true;
		bool hasError = false;
		long retryCount = 0;
		
		// 通信中ダイアログの開始
		if (showProgressDialog) progressDialogStart(1);
		
		do {
			// （通信）ボックス内アイテムを受け取る
			yield return StartCoroutine(NetworkTask<Box>.instance.reqReceive (boxIds, defaultCompleteEvent));
			
			yield return StartCoroutine(checkError(retryCount, (retry, error) => {
				loop = retry;
				hasError = error;
			}));
			
			retryCount++;
		} while (loop);
		
		// 通信中ダイアログの終了
		if (showProgressDialog) progressDialogEnd();
		
		// エラー情報をクリア
		HttpErrorManager.instance.clear();
		
		// ボックス内アイテム受取の通信完了
		if (completeEvent != null) completeEvent(!hasError);
	}

	//------------------------------------------------------------------------
	// ユーザ独り言更新リクエスト
	//
	// @param[in] message ユーザー独り言
	// @param[in] completeEvent 完了コールバック
	// @return Unity標準コルーチン応答
	//------------------------------------------------------------------------
	public IEnumerator userMessage (string message, System.Action<bool> completeEvent = null, bool showProgressDialog = true)
	{
		// message is forwarded as given on each attempt.
		bool loop = true;
		bool hasError = false;
		long retryCount = 0;
		
		// 通信中ダイアログの開始
		if (showProgressDialog) progressDialogStart(1);
		
		do {
			// （通信）ユーザ独り言を更新する
			yield return StartCoroutine(NetworkTask<User>.instance.reqMessage (message, defaultCompleteEvent));
			
			yield return StartCoroutine(checkError(retryCount, (retry, error) => {
				loop = retry;
				hasError = error;
			}));
			
			retryCount++;
		} while (loop);
		
		// 通信中ダイアログの終了
		if (showProgressDialog) progressDialogEnd();
		
		// エラー情報をクリア
		HttpErrorManager.instance.clear();
		
		// ユーザ独り言更新リクエストの通信完了
		if (completeEvent != null) completeEvent(!hasError);
	}

	//------------------------------------------------------------------------
	// ユーザ名更新リクエスト
	//
	// @param[in] name ユーザー名
	// @param[in] completeEvent 完了コールバック
	// @return Unity標準コルーチン応答
	//------------------------------------------------------------------------
	public IEnumerator userName (string name, System.Action<bool> completeEvent = null, bool showProgressDialog = true)
	{
		// name is forwarded as given; retries resend the same name.
		bool loop = true;
		bool hasError = false;
		long retryCount = 0;
		
		// 通信中ダイアログの開始
		if (showProgressDialog) progressDialogStart(1);
		
		do {
			// （通信）ユーザ名を更新する
			yield return StartCoroutine(NetworkTask<User>.instance.reqUserName (name, defaultCompleteEvent));
			
			yield return StartCoroutine(checkError(retryCount, (retry, error) => {
				loop = retry;
				hasError = error;
			}));
			
			retryCount++;
		} while (loop);
		
		// 通信中ダイアログの終了
		if (showProgressDialog) progressDialogEnd();
		
		// エラー情報をクリア
		HttpErrorManager.instance.clear();
		
		// ユーザ名更新リクエストの通信完了
		if (completeEvent != null) completeEvent(!hasError);
	}

	//------------------------------------------------------------------------
	// チュートリアル更新リクエスト
	//
	// @param[in] tutorialState チュートリアル状態
	// @param[in] completeEvent 完了コールバック
	// @return Unity標準コルーチン応答
	//------------------------------------------------------------------------
	public IEnumerator userTutorial (long tutorialState, System.Action<bool> completeEvent = null, bool showProgressDialog = true)
	{
		// tutorialState is forwarded unchanged on every attempt.
		bool loop = true;
		bool hasError = false;
		long retryCount = 0;
		
		// 通信中ダイアログの開始
		if (showProgressDialog) progressDialogStart(1);
		
		do {
			// （通信）チュートリアル状態を更新する
			yield return StartCoroutine(NetworkTask<User>.instance.reqTutorial (tutorialState, defaultCompleteEvent));
			
			yield return StartCoroutine(checkError(retryCount, (retry, error) => {
				loop = retry;
				hasError = error;
			}));
			
			retryCount++;
		} while (loop);
		
		// 通信中ダイアログの終了
		if (showProgressDialog) progressDialogEnd();
		
		// エラー情報をクリア
		HttpErrorManager.instance.clear();
		
		// チュートリアル更新リクエストの通信完了
		if (completeEvent != null) completeEvent(!hasError);
	}

	//------------------------------------------------------------------------
	// 利用規約同意リクエスト
	//
	// @param[in] agreementState 利用規約同意状態
	// @param[in] completeEvent 完了コールバック
	// @return Unity標準コルーチン応答
	//------------------------------------------------------------------------
	public IEnumerator userAgreement (long agreementState, System.Action<bool> completeEvent = null, bool showProgressDialog = true)
	{
		// agreementState is forwarded unchanged on every attempt.
		bool loop = true;
		bool hasError = false;
		long retryCount = 0;
		
		// 通信中ダイアログの開始
		if (showProgressDialog) progressDialogStart(1);
		
		do {
			// （通信）利用規約同意状態を更新する
			yield return StartCoroutine(NetworkTask<User>.instance.reqAgreement (agreementState, defaultCompleteEvent));
			
			yield return StartCoroutine(checkError(retryCount, (retry, error) => {
				loop = retry;
				hasError = error;
			}));
			
			retryCount++;
		} while (loop);
		
		// 通信中ダイアログの終了
		if (showProgressDialog) progressDialogEnd();
		
		// エラー情報をクリア
		HttpErrorManager.instance.clear();
		
		// 利用規約同意リクエストの通信完了
		if (completeEvent != null) completeEvent(!hasError);
	}

	//------------------------------------------------------------------------
	// アチーブメントのチェック
	//
	// @param[in] idType ユーザ識別子種別
	// @param[in] id ユーザ識別子
	// @param[in] completeEvent 完了コールバック
	// @return Unity標準コルーチン応答
	//------------------------------------------------------------------------
	public IEnumerator achievementCheck (long idType, string id, System.Action<bool> completeEvent = null)
	{
		// No loading dialog is offered here; the loop and the clearing of error state match the
		// other requests.
		bool loop = true;
		bool hasError = false;
		long retryCount = 0;
		
		do {
			// （通信）アチーブメントをチェック要求
			yield return StartCoroutine(NetworkTask<Achievement>.instance.reqCheck (idType, id, defaultCompleteEvent));
			
			yield return StartCoroutine(checkError(retryCount, (retry, error) => {
				loop = retry;
				hasError = error;
			}));
			
			retryCount++;
		} while (loop);
		
		// エラー情報をクリア
		HttpErrorManager.instance.clear();
		
		// 完了コール
		if (completeEvent != null) completeEvent(!hasError);
	}

	//------------------------------------------------------------------------
	// フレンドからの達成報酬受け取り
	//
	// @param[in] idType ユーザ識別子種別
	// @param[in] id ユーザ識別子
	// @param[in] achievementId アチーブメントID
	// @param[in] completeEvent 完了コールバック
	// @return Unity標準コルーチン応答
	//------------------------------------------------------------------------
	public IEnumerator achievementReceiveReward (long idType, string id, long achievementId, System.Action<bool> completeEvent = null)
	{
		// Sends idType, id and achievementId unchanged to each attempt, without a loading dialog.
		bool loop = true;
		bool hasError = false;
		long retryCount = 0;
		
		do {
			// （通信）達成報酬の受け取りを要求
			yield return StartCoroutine(NetworkTask<Achievement>.instance.reqRelationReward(idType, id, achievementId, defaultCompleteEvent));
			
			yield return StartCoroutine(checkError(retryCount, (retry, error) => {
				loop = retry;
				hasError = error;
			}));
			
			retryCount++;
		} while (loop);
		
		// エラー情報をクリア
		HttpErrorManager.instance.clear();
		
		// 完了コール
		if (completeEvent != null) completeEvent(!hasError);
	}

	//------------------------------------------------------------------------
	// アリーナホーム取得リクエスト
	//
	// @param[in] completeEvent 完了コールバック
	// @return Unity標準コルーチン応答
	//------------------------------------------------------------------------
	public IEnumerator arenaHome (System.Action<bool> completeEvent = null, bool showProgressDialog = true)
	{
		// Fetches through the Mission task with no request arguments.
		bool loop = true;
		bool hasError = false;
		long retryCount = 0;
		
		// 通信中ダイアログの開始
		if (showProgressDialog) progressDialogStart(1);
		
		do {
			// （通信）アリーナホーム情報を取得する
			yield return StartCoroutine(NetworkTask<Mission>.instance.reqArenaHome(defaultCompleteEvent));
			
			yield return StartCoroutine(checkError(retryCount, (retry, error) => {
				loop = retry;
				hasError = error;
			}));
			
			retryCount++;
		} while (loop);
		
		// 通信中ダイアログの終了
		if (showProgressDialog) progressDialogEnd();
		
		// エラー情報をクリア
		HttpErrorManager.instance.clear();
		
		// アリーナホーム取得リクエストの通信完了
		if (completeEvent != null) completeEvent(!hasError);
	}

	//------------------------------------------------------------------------
	// アリーナランキング取得リクエスト
	//
	// @param[in] mstArenaId アリーナID
	// @param[in] type 参照情報種類（1:全国, 2:知人, 3:周辺）
	// @param[in] nowPage 現在のページ（1インデックス）
	// @param[in] completeEvent 完了コールバック
	// @return Unity標準コルーチン応答
	//------------------------------------------------------------------------
	public IEnumerator arenaRanking (long mstArenaId, long type, long nowPage, System.Action<bool> completeEvent = null, bool showProgressDialog = true)
	{
		// mstArenaId, type and nowPage are resent unchanged, so a retry asks for the same ranking
		// page.
		bool loop = true;
		bool hasError = false;
		long retryCount = 0;
		
		// 通信中ダイアログの開始
		if (showProgressDialog) progressDialogStart(1);
		
		do {
			// （通信）アリーナランキングを取得する
			yield return StartCoroutine(NetworkTask<Mission>.instance.reqArenaRanking(mstArenaId, type, nowPage, defaultCompleteEvent));
			
			yield return StartCoroutine(checkError(retryCount, (retry, error) => {
				loop = retry;
				hasError = error;
			}));
			
			retryCount++;
		} while (loop);
		
		// 通信中ダイアログの終了
		if (showProgressDialog) progressDialogEnd();
		
		// エラー情報をクリア
		HttpErrorManager.instance.clear();
		
		// アリーナランキング取得リクエストの通信完了
		if (completeEvent != null) completeEvent(!hasError);
	}

	//------------------------------------------------------------------------
	// ミッションランキングホーム取得リクエスト
	//
	// @param[in] completeEvent 完了コールバック
	// @return Unity標準コルーチン応答
	//------------------------------------------------------------------------
	public IEnumerator missionRankingHome (System.Action<bool> completeEvent = null, bool showProgressDialog = true)
	{
		// No request arguments; each attempt is identical.
		bool loop = true;
		bool hasError = false;
		long retryCount = 0;
		
		// 通信中ダイアログの開始
		if (showProgressDialog) progressDialogStart(1);
		
		do {
			// （通信）ミッションランキング取得のリクエストを行う
			yield return StartCoroutine(NetworkTask<Mission>.instance.reqMissionRankingHome(defaultCompleteEvent));
			
			yield return StartCoroutine(checkError(retryCount, (retry, error) => {
				loop = retry;
				hasError = error;
			}));
			
			retryCount++;
		} while (loop);
		
		// 通信中ダイアログの終了
		if (showProgressDialog) progressDialogEnd();
		
		// エラー情報をクリア
		HttpErrorManager.instance.clear();
		
		// ミッションランキングホーム取得のリクエストの通信完了
		if (completeEvent != null) completeEvent(!hasError);
	}

	//------------------------------------------------------------------------
	// ミッションランキング取得リクエスト
	//
	// @param[in] mstMissionEventId ミッションイベントID
	// @param[in] type 参照情報種類（1:全国, 2:知人, 3:周辺）
	// @param[in] nowPage 現在のページ（1インデックス）
	// @param[in] completeEvent 完了コールバック
	// @return Unity標準コルーチン応答
	//------------------------------------------------------------------------
	public IEnumerator missionRanking (long mstMissionEventId, long type, long nowPage, System.Action<bool> completeEvent = null, bool showProgressDialog = true)
	{
		// Same three-value pattern as the arena ranking request, keyed by mstMissionEventId.
		bool loop = true;
		bool hasError = false;
		long retryCount = 0;
		
		// 通信中ダイアログの開始
		if (showProgressDialog) progressDialogStart(1);
		
		do {
			// （通信）ミッションランキング取得のリクエストを行う
			yield return StartCoroutine(NetworkTask<Mission>.instance.reqMissionRanking (mstMissionEventId, type, nowPage, defaultCompleteEvent));
			
			yield return StartCoroutine(checkError(retryCount, (retry, error) => {
				loop = retry;
				hasError = error;
			}));
			
			retryCount++;
		} while (loop);
		
		// 通信中ダイアログの終了
		if (showProgressDialog) progressDialogEnd();
		
		// エラー情報をクリア
		HttpErrorManager.instance.clear();
		
		// ミッションランキング取得のリクエストの通信完了
		if (completeEvent != null) completeEvent(!hasError);
	}

	//------------------------------------------------------------------------
	// アクティブデッキ変更リクエスト
	//
	// @param[in] mstDeckId マスタデッキID
	// @param[in] completeEvent 完了コールバック
	// @return Unity標準コルーチン応答
	//------------------------------------------------------------------------
	public IEnumerator setActiveDeck (long mstDeckId, System.Action<bool> completeEvent = null, bool showProgressDialog = true)
	{
		// mstDeckId is forwarded unchanged to the Deck task on every attempt.
		bool loop = true;
		bool hasError = false;
		long retryCount = 0;
		
		// 通信中ダイアログの開始
		if (showProgressDialog) progressDialogStart(1);
		
		do {
			// （通信）アクティブデッキ変更のリクエストを行う
			yield return StartCoroutine(NetworkTask<Deck>.instance.reqSetActiveDeck (mstDeckId, defaultCompleteEvent));
			
			yield return StartCoroutine(checkError(retryCount, (retry, error) => {
				loop = retry;
				hasError = error;
			}));
			
			retryCount++;
		} while (loop);
		
		// 通信中ダイアログの終了
		if (showProgressDialog) progressDialogEnd();
		
		// エラー情報をクリア
		HttpErrorManager.instance.clear();
		
		// アクティブデッキ変更リクエストの通信完了
		if (completeEvent != null) completeEvent(!hasError);
	}

	//------------------------------------------------------------------------
	// 図鑑のカード情報取得
	//
	// @param[in] mstFighterId ファイターID
	// @param[in] completeEvent 完了コールバック
	// @return Unity標準コルーチン応答
	//------------------------------------------------------------------------
	public IEnumerator bookCardList (long mstFighterId, System.Action<bool> completeEvent = null, bool showProgressDialog = true)
	{
		// mstFighterId is passed unchanged to the Book card list request on each attempt.
		bool loop = true;
		bool hasError = false;
		long retryCount = 0;
		
		// 通信中ダイアログの開始
		if (showProgressDialog) progressDialogStart(1);
		
		do {
			// （通信）図鑑のカード情報を取得
			yield return StartCoroutine(NetworkTask<Book>.instance.reqBookCardList(mstFighterId, defaultCompleteEvent));
			
			yield return StartCoroutine(checkError(retryCount, (retry, error) => {
				loop = retry;
				hasError = error;
			}));

			retryCount++;
		} while (loop);
		
		// 通信中ダイアログの終了
		if (showProgressDialog) progressDialogEnd();
		
		// エラー情報をクリア
		HttpErrorManager.instance.clear();
		
		// 図鑑のカード情報取得の通信完了
		if (completeEvent != null) completeEvent(!hasError);
	}

	//------------------------------------------------------------------------
	// 受領済み報酬情報取得
	//
	// @param[in] mstFighterId ファイターID
	// @param[in] completeEvent 完了コールバック
	// @return Unity標準コルーチン応答
	//------------------------------------------------------------------------
	public IEnumerator rewardHistory (long mstFighterId, System.Action<bool> completeEvent = null, bool showProgressDialog = true)
	{
		// Same single-id pattern as the card list request, sent as the reward history request.
		bool loop = true;
		bool hasError = false;
		long retryCount = 0;
		
		// 通信中ダイアログの開始
		if (showProgressDialog) progressDialogStart(1);
		
		do {
			// （通信）図鑑の受領済み報酬情報を取得
			yield return StartCoroutine(NetworkTask<Book>.instance.reqRewardHistory(mstFighterId, defaultCompleteEvent));
			
			yield return StartCoroutine(checkError(retryCount, (retry, error) => {
				loop = retry;
				hasError = error;
			}));

			retryCount++;
		} while (loop);
		
		// 通信中ダイアログの終了
		if (showProgressDialog) progressDialogEnd();
		
		// エラー情報をクリア
		HttpErrorManager.instance.clear();
		
		// 受領済み報酬情報取得の通信完了
		if (completeEvent != null) completeEvent(!hasError);
	}

	//------------------------------------------------------------------------
	// 図鑑報酬受取
	//
	// @param[in] mstBookRewardId 図鑑報酬ID
	// @param[in] completeEvent 完了コールバック
	// @return Unity標準コルーチン応答
	//------------------------------------------------------------------------
	public IEnumerator receiveReward (long mstBookRewardId, System.Action<bool> completeEvent = null, bool showProgressDialog = true)
	{
		// mstBookRewardId is resent unchanged on retry.
		bool loop = true;
		bool hasError = false;
		long retryCount = 0;
		
		// 通信中ダイアログの開始
		if (showProgressDialog) progressDialogStart(1);
		
		do {
			// （通信）図鑑報酬を受け取る
			yield return StartCoroutine(NetworkTask<Book>.instance.reqReceiveReward(mstBookRewardId, defaultCompleteEvent));
			
			yield return StartCoroutine(checkError(retryCount, (retry, error) => {
				loop = retry;
				hasError = error;
			}));

			retryCount++;
		} while (loop);
		
		// 通信中ダイアログの終了
		if (showProgressDialog) progressDialogEnd();
		
		// エラー情報をクリア
		HttpErrorManager.instance.clear();
		
		// 図鑑報酬受取の通信完了
		if (completeEvent != null) completeEvent(!hasError);
	}

	//------------------------------------------------------------------------
	// 図鑑報酬一括受取
	//
	// @param[in] mstFighterId ファイターID
	// @param[in] completeEvent 完了コールバック
	// @return Unity標準コルーチン応答
	//------------------------------------------------------------------------
	public IEnumerator receiveRewards (long mstFighterId, System.Action<bool> completeEvent = null, bool showProgressDialog = true)
	{
		// The bulk version takes the fighter id instead of a single reward id but follows the same
		// loop.
		bool loop = true;
		bool hasError = false;
		long retryCount = 0;
		
		// 通信中ダイアログの開始
		if (showProgressDialog) progressDialogStart(1);
		
		do {
			// （通信）図鑑報酬を一括で受け取る
			yield return StartCoroutine(NetworkTask<Book>.instance.reqReceiveRewards(mstFighterId, defaultCompleteEvent));
			
			yield return StartCoroutine(checkError(retryCount, (retry, error) => {
				loop = retry;
				hasError = error;
			}));

			// As in every loop here, the count goes up after the check, so checkError compares the
			// number of earlier failures with retry_count.
			retryCount++;
		} while (loop);
		
		// 通信中ダイアログの終了
		if (showProgressDialog) progressDialogEnd();
		
		// エラー情報をクリア
		HttpErrorManager.instance.clear();
		
		// 図鑑報酬一括受取の通信完了
		if (completeEvent != null) completeEvent(!hasError);
	}
}
