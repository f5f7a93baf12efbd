/*
 * Shared singleton MonoBehaviour that builds NGUI dialogs under a scene object named DialogPanel,
 * loads their icons from asset bundles, picks time-limited banners and ticker text from master
 * data, and computes card grade and level limits. The Create methods reset mButtonID to none,
 * activate a child dialog, wire its buttons to the onPress handlers and start the callBack
 * coroutine. callBack waits until a handler or the back key sets mButtonID and then passes the
 * value to the responder. mChildDialog holds the current dialog; overlay dialogs are pushed onto
 * mChildDialogList and popped by the _For_URL handlers, so an overlay can sit above another
 * dialog. Icons go through SetSkillAssetPath, which builds a bundle URL and hands off to
 * LoadAssetBundleMaterial or LoadAssetBundleTexture, both caching results on SceneResources by
 * asset name.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Network;
using Tools;

/// <summary>
/// M-viewミニマム：共通モノビヘイビア
///
/// [説明]
/// ビュー以下の処理では、MonoBehaviourを使わなければならないため
/// 共通のダイアログ・バナー処理をここにまとめる
///
/// </summary>
public class ViewCommonMono : SingletonMonoBehaviour <ViewCommonMono> {
	///
	/// 定数
	///
	private const double LOADING_DIALOG_TIME = 0.5;
	/// <summary>
	/// Height threshold, in label drawing units, above which the scroll dialog turns scrolling on;
	/// LOADING_DIALOG_TIME above is in seconds and serves both as the delay before callBack starts
	/// polling and as the minimum time a loading indicator stays visible.
	/// </summary>
	private const float SCROLL_DIALOG_LIMIT_Y = 460f;

	///-------------------------------------------------------------------
	///
	/// フィールド
	///
	///-------------------------------------------------------------------

	/// <summary>
	/// ダイアログのボタン選択結果を受け取るコールバック
	/// </summary>
	/// <param name="responder">選択されたボタン</param>
	public delegate void Responder(ButtonResultId responder);

	/// <summary>
	/// Stack of overlay dialogs opened with DIALOG_TYPE.DialogOnOverlay; the last entry is the
	/// topmost, and the _For_URL handlers and the back key in callBack hide and remove it while
	/// leaving mChildDialog untouched underneath.
	/// </summary>
	private List<GameObject>	mChildDialogList = new List<GameObject> ();		// URLジャンプなしなどの２列ダイアログ用リスト

	///-------------------------------------------------------------------
	///
	/// パブリック
	///
	///-------------------------------------------------------------------

	/// <summary>
	/// ボタン選択結果
	/// </summary>
	public enum ButtonResultId {
		/// <summary>
		/// none is the waiting state: callBack keeps polling while mButtonID holds it, and each
		/// dialog creation resets mButtonID to it.
		/// </summary>
		none = 0,
		ok = 1,
		cancel = 2,
	}
	
	/// <summary>
	/// ダイアログタイプ
	/// </summary>
	public enum DIALOG_TYPE {
		/// <summary>
		/// Common starts at 1, so DialogOn is 2 and DialogOnOverlay is 3;
		/// CreateCommonOkCancelDialog maps each to a child dialog name and a message label path.
		/// </summary>
		Common = 1,
		DialogOn,
		DialogOnOverlay,
	}

	///-------------------------------------------------------------------
	///
	/// プライベート
	///
	///-------------------------------------------------------------------

	///
	/// 定数
	///
	public const int CARD_GRADE_NORMAL_LIMIT = 6;
	/// <summary>
	/// Fallback returned by GetCardGradeMax when no grade-max master record is found;
	/// CARD_GRADE_NORMAL_LIMIT above is the grade from which CalcCardGradeLimit starts adding
	/// gains.
	/// </summary>
	public const int CARD_GRADE_NODATA_LIMIT = 100;
	/// <summary>
	/// Base maximum levels per rarity rank, chosen by GetCardLevelMax.
	/// </summary>
	public const int CARD_LEVEL_NORMAL_LIMIT_D = 70;
	public const int CARD_LEVEL_NORMAL_LIMIT_C = 75;
	public const int CARD_LEVEL_NORMAL_LIMIT_B = 80;
	public const int CARD_LEVEL_NORMAL_LIMIT_A = 85;
	public const int CARD_LEVEL_NORMAL_LIMIT_S = 90;

	///
	/// 変数
	///
	private GameObject		mDialogPanel;						// ダイアログ
	/// <summary>
	/// Single current dialog that the OK, Cancel, Move and Texture handlers hide and then clear;
	/// the newest Create call overwrites it.
	/// </summary>
	private GameObject		mChildDialog;						// 通常使う子ダイアログ
	/// <summary>
	/// Shared by every running callBack coroutine: a handler that sets it ends the wait of all of
	/// them, and each new dialog resets it to none.
	/// </summary>
	private ButtonResultId	mButtonID = ButtonResultId.none;	// ポップアップから選択した結果
	/// <summary>
	/// Target scene stored by CreateCommonPictureDialog when its OK button becomes a move button;
	/// onPress_Move_Button reads and clears it.
	/// </summary>
	private string			mNextScene;							// 次の遷移先	
	/// <summary>
	/// Objects created for the current dialog, replaced by AddCommonPictureDialog and the power-up
	/// overload, and destroyed by DestroyObject when OK or Cancel is pressed.
	/// </summary>
	private List<UnityEngine.Object>	mNowObjectList;				//生成したアセットを格納するリスト

	///
	/// 関数
	///

	/// <summary>
	/// 汎用OKダイアログ作成
	/// </summary>
	/// <param name="title">タイトル</param>
	/// <param name="message">メセージ</param>
    /// <param name="responder">ポップアップを消すためのコールバック</param>
	public void CreateCommonOkDialog( string title, string message, Responder responder ) {
		//ボタンIDを初期化する
		mButtonID = ButtonResultId.none;

		// ダイアログ取得
		mDialogPanel = GameObject.Find( "DialogPanel" );

		// 子ダイアログ取得（OK）
		mChildDialog = mDialogPanel.transform.FindChild( "CommonOkDialog" ).gameObject;
		mChildDialog.SetActive( true );

		/// タイトル
		UILabel titleLabel = mChildDialog.transform.FindChild( "CommonWindow/TiltleBg/HeaderText" ).GetComponent<UILabel>();
		titleLabel.text = title;

		/// メッセージ
		UILabel messageLabel = mChildDialog.transform.FindChild( "Message" ).GetComponent<UILabel>();
		messageLabel.text = message;

		/// ボタン
		UIButton dialogOk = mChildDialog.transform.FindChild( "ButtonOk" ).GetComponent<UIButton>();
		// The click only records the result and hides the dialog; the responder runs later, from
		// callBack, once it sees mButtonID change.
		EventDelegate.Add( dialogOk.onClick, new EventDelegate.Callback(onPress_OK_Button)  );

		// A click during the initial LOADING_DIALOG_TIME delay is still reported, because callBack
		// checks mButtonID only after the delay and then leaves its loop at once.
		StartCoroutine( "callBack", responder );
	}


	/// <summary>
	/// スクロール対応(中身と大きさで判別してます）OKダイアログ作成
	/// </summary>
	/// <param name="title">タイトル</param>
	/// <param name="message">メセージ</param>
    /// <param name="responder">ポップアップを消すためのコールバック</param>
	public void CreateCommonScrollDialog( string title, string message, Responder responder ) {
		//ボタンIDを初期化する
		mButtonID = ButtonResultId.none;
		
		// ダイアログ取得
		mDialogPanel = GameObject.Find( "DialogPanel" );

        // 子ダイアログ取得（OK）
		mChildDialog = mDialogPanel.transform.FindChild( "CommonScrollDialog" ).gameObject;
		mChildDialog.SetActive( true );
		
		/// タイトル
		UILabel titleLabel = mChildDialog.transform.FindChild( "CommonWindow/TiltleBg/HeaderText" ).GetComponent<UILabel>();
		titleLabel.text = title;

		/// メッセージ
		UILabel messageLabel = mChildDialog.transform.FindChild( "ScrollView/Message" ).GetComponent<UILabel>();
		// The text is set before the scroll view is reset and measured, so drawingDimensions below
		// reflects the new message.
		messageLabel.text = message;
		
		// 表示初期位置を変更
		mChildDialog.transform.FindChild( "ScrollView" ).GetComponent<UIScrollView>().ResetPosition();
		
		// 限界に達して居ない場合
		if( Math.Abs( mChildDialog.transform.FindChild( "ScrollView/Message" ).GetComponent<UILabel>().drawingDimensions.y ) <= SCROLL_DIALOG_LIMIT_Y ) {
			// スクロールバーOFF
			mChildDialog.transform.FindChild( "ScrollView" ).GetComponent<UIScrollView>().enabled = false;
			// Short text keeps the view fixed and hides the bar through alpha rather than
			// deactivating it. A message whose drawing height is 300 stays here, while one of 800
			// exceeds SCROLL_DIALOG_LIMIT_Y and takes the else branch.
			mChildDialog.transform.FindChild( "ScrollBar" ).GetComponent<UIScrollBar>().alpha = 0f;
		}
		else {
			// スクロールバーON
			mChildDialog.transform.FindChild( "ScrollView" ).GetComponent<UIScrollView>().enabled = true;
			mChildDialog.transform.FindChild( "ScrollBar" ).GetComponent<UIScrollBar>().alpha = 1f;
		}

		UnityEngine.Debug.Log( "view_enabled : " + mChildDialog.transform.FindChild( "ScrollView" ).GetComponent<UIScrollView>().enabled );

		/// ボタン
		UIButton dialogOk = mChildDialog.transform.FindChild( "ButtonOk" ).GetComponent<UIButton>();
		EventDelegate.Add( dialogOk.onClick, new EventDelegate.Callback(onPress_OK_Button)  );
		
		StartCoroutine( "callBack", responder );
	}

	/// <summary>
	/// 指定したシーンのダイアログを画像付で表示する(複数)
	/// </summary>
	/// <param name="sceneName">シーン名。(例Login)</param>
	/// <param name="number">シーン内でのダイアログの番号</param>
	/// <returns></returns>
	public void SetCommonPictureDialog(string sceneName, SceneResources sceneResources, int number = 1) {
		//シーン名をもとに紐づくダイアログを取得
		IList mstdialoges = NetworkTask<Pagedata>.instance.getMstDialogsByTerms(sceneName);

		// No dialogs registered for this scene: nothing is saved or shown.
		if (mstdialoges.Count <= 0) return;

		//ダイアログ通し番号をもとに該当するダイアログを取得
		IDictionary mstDialogdata = Misc.recordSearch(mstdialoges, "order_number", (long)number);

		// number is matched against order_number, so the default 1 opens the scene's first dialog;
		// no match ends the method with no side effects.
		if (mstDialogdata == null) return;

		//SaveDataの情報にセットする
		SaveData.instance.write ("mst_dialog_id=" + (long)mstDialogdata ["mst_dialog_id"], true);

		//セーブ処理
		if (!SaveData.instance.save ()) {
			// The dialog id is persisted before anything is shown; a failed save aborts with an
			// HttpException, so the dialog is never displayed.
			throw new HttpException (new HttpError (HttpError.ERROR.ERROR_FILE_SAVE, "cannot save"));
		}

		//ヒントボタンの印を外す
		TopMenuHeader.SetHintButtonMark (false);

		// Each row is one content block of the dialog, a label or a picture, handled in the order
		// returned.
		IList msgDialogSet = NetworkTask<Pagedata>.instance.getMstDialogSetsByTerms((long)mstDialogdata ["mst_dialog_id"]);

		//画像付ダイアログを作成
		CreateCommonPictureDialog((string)mstDialogdata ["title"], mstDialogdata, (ViewCommonMono.ButtonResultId buttonId) => {
		});

		//作成したGameObjectを保存するリスト
		List<UnityEngine.GameObject> mMessageList = new List<UnityEngine.GameObject>();

		// Prefabs are loaded once and instantiated per content block.
		UnityEngine.Object messageObject = UnityEngine.Resources.Load ("Dialog/CommonLabel");
		UnityEngine.Object pictureMessage_L = UnityEngine.Resources.Load ("Dialog/ComonPictureL");
		UnityEngine.Object pictureMessage_M = UnityEngine.Resources.Load ("Dialog/ComonPictureM");
		UnityEngine.Object pictureMessage_S = UnityEngine.Resources.Load ("Dialog/ComonPictureS");

		// Picture paths come from OtherAssetInfo.json under the scene's asset id and are passed to
		// SetSkillAssetPath with the dialogPicturePath key.
		JsonManager.Create("OtherAssetInfo.json", "message", null);
		Dictionary<string, object> assetIconPath = JsonManager.GetDictionary(sceneResources.GetAssetID);

		// Numbers the blocks from 1; the two-digit name built from it is read back by
		// onPress_Texture_Button.
		int setCounter = 1;
		foreach (Dictionary<string, object> Dialog in msgDialogSet) {
			GameObject message = null;
			const int LABEL = (int)Def.DIALOG_SET_TYPE.LABEL;
			const int PICTURE_S = (int)Def.DIALOG_SET_TYPE.PICTURE_S;
			const int PICTURE_M = (int)Def.DIALOG_SET_TYPE.PICTURE_M;
			const int PICTURE_L = (int)Def.DIALOG_SET_TYPE.PICTURE_L;

			// set_type selects the prefab; content holds the label text for LABEL and the asset
			// name for picture types.
			switch ((long) Dialog ["set_type"]) {
			///文字の場合
			case LABEL:
				message = (GameObject)UnityEngine.Object.Instantiate (messageObject);
				// Server text marks line breaks with <br/>, which become newlines in the label.
				message.GetComponent<UILabel> ().text = ((string) Dialog ["content"]).Replace("<br/>", "\n");
				break;

			///Sサイズ（406 * 436）の画像の場合
			case PICTURE_S:
				message = (GameObject)UnityEngine.Object.Instantiate (pictureMessage_S);
                break;

			///Mサイズ（616 * 450）の画像の場合
			case PICTURE_M:
				message = (GameObject)UnityEngine.Object.Instantiate (pictureMessage_M);
                break;

			///Lサイズ（688 * 450）の画像の場合
			case PICTURE_L:
				message = (GameObject)UnityEngine.Object.Instantiate (pictureMessage_L);
				break;
			}

			// ToString("00") gives names such as 01 and 02, so the prefix before an added
			// underscore and scene name is always three characters for the first 99 blocks.
			message.name = setCounter.ToString("00");

			//画像アイコンの場合の処理
			if (PICTURE_S <= (long) Dialog ["set_type"] && (long) Dialog ["set_type"] <= PICTURE_L) {
				// The texture is assigned once its bundle loads, or at once from the
				// SceneResources cache, so the layout below does not wait for it.
				StartCoroutine(SetSkillAssetPath (message, assetIconPath, (string) Dialog["content"], "dialogPicturePath", sceneResources));

				if(Dialog["next_scene"] != null &&  !String.IsNullOrEmpty((string)Dialog["next_scene"])) {
					// A picture with a target becomes clickable: with counter 1 and next_scene
					// Title the name becomes 01_Title, and onPress_Texture_Button strips the first
					// three characters to get Title back.
					message.name = message.name + "_" + (string)Dialog ["next_scene"];
					UIButton button = message.GetComponent<UIButton> ();
					
					if (button != null) {
						EventDelegate.Add(button.onClick, new EventDelegate.Callback (onPress_Texture_Button));
					}
				}
			}
			
			setCounter++;
			mMessageList.Add (message);
		}

		if (mMessageList.Count > 0) {
			// Layout runs only after every block exists, so AddCommonPictureDialog can stack them
			// in order.
			AddCommonPictureDialog(mMessageList);
		}
	}

	/// <summary>
	/// 汎用画像付ダイアログ作成
	/// </summary>
	/// <param name="title">タイトル</param>
	/// <param name="mstDialogData">mst画像付ダイアログのデータ</param>
	/// <param name="responder">ポップアップを消すためのコールバック</param>
	public void CreateCommonPictureDialog( string title, IDictionary mstDialogData, Responder responder ){
		//ボタンIDを初期化する
		mButtonID = ButtonResultId.none;

		// ダイアログ取得
		mDialogPanel = GameObject.Find( "DialogPanel" );

		// Without a CommonPictureDialog child the method returns before callBack is started, so
		// the responder is not called.
		if (mDialogPanel.transform.FindChild ("CommonPictureDialog") == null) {
			return;
		}

		// 子ダイアログ取得（OK）
		mChildDialog = mDialogPanel.transform.FindChild( "CommonPictureDialog" ).gameObject;
		mChildDialog.SetActive( true );

		/// タイトル
		UILabel titleLabel = mChildDialog.transform.FindChild( "CommonWindow/TiltleBg/HeaderText" ).GetComponent<UILabel>();
		titleLabel.text = title;

		/// ボタン
		mChildDialog.transform.FindChild( "ButtonOk" ).gameObject.SetActive( false );
		// All three buttons start hidden; the branches below re-enable either OK plus Cancel, or
		// Close alone.
		mChildDialog.transform.FindChild( "ButtonCancel" ).gameObject.SetActive( false );
		mChildDialog.transform.FindChild( "ButtonClose" ).gameObject.SetActive( false );

		// A move button is offered only when next_scene names a scene listed in
		// SceneResources.sceneNameList.
		if (mstDialogData != null && mstDialogData ["next_scene"] != null &&
		    SceneResources.sceneNameList.Contains ((string)mstDialogData ["next_scene"])) {
			
			string moveMessage = string.Empty;
			
			// The button caption is the jp entry of the matching key in DialogMessage.json; Gacha
			// and GachaGacha share one key.
			JsonManager.Create("DialogMessage.json", "message", null);

			switch ((string)mstDialogData ["next_scene"]) {			//次のシーン名
			case "Title":
				moveMessage = JsonManager.GetDictionary("DIALOG_MOVE_TITLE") ["jp"].ToString();
				break;
			case "TopMenu":
				moveMessage = JsonManager.GetDictionary("DIALOG_MOVE_TOPMENU") ["jp"].ToString();
				break;
			case "Character":
				moveMessage = JsonManager.GetDictionary("DIALOG_MOVE_CHARACTER") ["jp"].ToString();
				break;
			case "BattleSelect":
				moveMessage = JsonManager.GetDictionary("DIALOG_MOVE_BATTLE_SELECT") ["jp"].ToString();
				break;
			case "Gacha":
				moveMessage = JsonManager.GetDictionary("DIALOG_MOVE_GACHA") ["jp"].ToString();
				break;
			case "GachaGacha":
				moveMessage = JsonManager.GetDictionary("DIALOG_MOVE_GACHA") ["jp"].ToString();
				break;
			case "Shop":
				moveMessage = JsonManager.GetDictionary("DIALOG_MOVE_SHOP") ["jp"].ToString();
				break;
			case "Friend":
				moveMessage = JsonManager.GetDictionary("DIALOG_MOVE_FRIEND") ["jp"].ToString();
				break;
			case "News":
				moveMessage = JsonManager.GetDictionary("DIALOG_MOVE_NEWS") ["jp"].ToString();
				break;
			case "Present":
				moveMessage = JsonManager.GetDictionary("DIALOG_MOVE_PRESENT") ["jp"].ToString();
				break;
			case "Setting":
				moveMessage = JsonManager.GetDictionary("DIALOG_MOVE_SETTING") ["jp"].ToString();
				break;

			case "Arena":
				moveMessage = JsonManager.GetDictionary("DIALOG_MOVE_ARENA") ["jp"].ToString();
				break;
			case "Ranking":
				moveMessage = JsonManager.GetDictionary("DIALOG_MOVE_RANKING") ["jp"].ToString();
				break;

			//URLのように移動できないシーン名の場合は、小窓のダイアログを表示しない
			default:
				// A listed scene with no caption key ends here: only Close is shown, and the
				// method returns before callBack is started, so the responder is not called.
				mChildDialog.transform.FindChild( "ButtonClose" ).gameObject.SetActive( true );
				UIButton dialogClose = mChildDialog.transform.FindChild( "ButtonClose" ).GetComponent<UIButton>();
				EventDelegate.Add( dialogClose.onClick, new EventDelegate.Callback(onPress_OK_Button)  );
				return;
			}
			
			// Stored only after a caption was found, for onPress_Move_Button to use.
			mNextScene = (string)mstDialogData ["next_scene"];

			mChildDialog.transform.FindChild( "ButtonOk" ).gameObject.SetActive( true );
			mChildDialog.transform.FindChild( "ButtonCancel" ).gameObject.SetActive( true );
			
			UIButton dialogOk = mChildDialog.transform.FindChild( "ButtonOk" ).GetComponent<UIButton>();
			mChildDialog.transform.FindChild( "ButtonOk/Label" ).GetComponent<UILabel>().text = moveMessage;
			// OK now moves to mNextScene instead of reporting ok; Cancel still reports cancel
			// through onPress_CANCEL_Button.
			EventDelegate.Add( dialogOk.onClick, new EventDelegate.Callback(onPress_Move_Button)  );
			
			UIButton dialogCancel = mChildDialog.transform.FindChild( "ButtonCancel" ).GetComponent<UIButton>();
			EventDelegate.Add( dialogCancel.onClick, new EventDelegate.Callback(onPress_CANCEL_Button)  );
		} else {
			//移動先がない場合は閉じるボタンのみ表示する
			mChildDialog.transform.FindChild( "ButtonClose" ).gameObject.SetActive( true );
			UIButton dialogClose = mChildDialog.transform.FindChild( "ButtonClose" ).GetComponent<UIButton>();
			EventDelegate.Add( dialogClose.onClick, new EventDelegate.Callback(onPress_OK_Button)  );
		}

		StartCoroutine( "callBack", responder );
	}

	/// <summary>
	/// 広告画像付ダイアログに各画像を挿入する
	/// </summary>
	/// <param name="messages">メセージが格納されたGameObjectのリスト</param>
	public void AddCommonPictureDialog(List<GameObject> messages){
		// ダイアログ取得
		mDialogPanel = GameObject.Find( "DialogPanel" );
		
		if (mDialogPanel.transform.FindChild ("CommonPictureDialog") == null) {
			return;
		}
		
		// 子ダイアログ取得（OK）
		mChildDialog = mDialogPanel.transform.FindChild( "CommonPictureDialog" ).gameObject;
		
		/// メッセージの親を取得
		GameObject messageParent = mChildDialog.transform.FindChild ("ScrollView/MessagePos").gameObject;
		
		// Running vertical offset: each block is placed below the summed heights of the blocks
		// above, plus a 5-unit gap per block.
		int heightResliction = 0;

		// Replaces the list, so these blocks become the objects DestroyObject removes when the
		// dialog is closed with OK or Cancel.
		mNowObjectList = new List<UnityEngine.Object> ();

		foreach (GameObject message in messages) {
			///メッセージの親を設定し、位置を調整する
			message.transform.parent = messageParent.transform;

			// Reparenting through transform.parent keeps the world transform, so the local scale
			// is reset to 1 afterwards.
			message.transform.localScale = new Vector3(1, 1, 1);

			message.transform.localPosition = new Vector3 (0, -heightResliction, 0);

			Vector4 messageVec;
			messageVec = new Vector4 ();

			// A block with both components takes the UITexture dimensions, since that check runs
			// last; a block with neither adds only the 5-unit gap.
			if (message.GetComponent<UILabel>() != null) {
				messageVec = message.GetComponent<UILabel> ().drawingDimensions;
			}
			
			if (message.GetComponent<UITexture>() != null) {
				messageVec = message.GetComponent<UITexture> ().drawingDimensions;
			}
			
			// The absolute y of drawingDimensions serves as the block height. Example: a label
			// with y -40 followed by a 436-high picture puts them at 0 and -45, and the next block
			// at -486.
			heightResliction += Math.Abs((int)messageVec.y) + 5;

			mNowObjectList.Add (message);
		}

		// Re-run after the content changes so the scroll view fits the new stack of blocks.
		mChildDialog.transform.FindChild( "ScrollView" ).GetComponent<UIScrollView>().ResetPosition();

	}

	/// <summary>
	/// 汎用OKCancelダイアログ作成（２行のみ対応。SceneResource参照必要）
	/// </summary>
	/// <param name="title">タイトル</param>
	/// <param name="message">メセージ</param>
	/// <param name="msgButtonOk">okメセージ</param>
	/// <param name="msgButtonCancel">cancelメセージ</param>
    /// <param name="responder">ポップアップを消すためのコールバック</param>
	public void CreateCommonOkCancelDialog( string title, string message, Responder responder, DIALOG_TYPE dialogType = DIALOG_TYPE.Common, string msgButtonOk = null, string msgButtonCancel = null ) {
		string dialog_name = string.Empty;
		string message_name = string.Empty;

		// 指定したダイアログをスイッチ(タイプが増えた場合は、都度追加)
		switch (dialogType) {
		// Each type maps to a child dialog under DialogPanel and a message label path inside it;
		// DialogOn keeps its message under the title background.
		case DIALOG_TYPE.Common:
			dialog_name = "CommonOkCancelDialog";
			message_name = "Message";
			break;
		case DIALOG_TYPE.DialogOn:
			dialog_name = "DialogOnOkCancelDialog";
			message_name = "CommonWindow/TiltleBg/Message";
			break;
		case DIALOG_TYPE.DialogOnOverlay:
			dialog_name = "DialogOnOkCancelDialogOverlay";
			message_name = "Message";
			break;
		}

		//ボタンIDを初期化する
		mButtonID = ButtonResultId.none;
		
		// ダイアログ取得
		mDialogPanel = GameObject.Find ("DialogPanel");
		
		// 子ダイアログ取得（OKCansel）
		GameObject tmpChildDialog = mDialogPanel.transform.FindChild(dialog_name).gameObject;
		// Overlay dialogs go onto the stack instead of mChildDialog, so the dialog underneath
		// stays referenced and is not hidden by the overlay's buttons.
		if (dialogType != DIALOG_TYPE.DialogOnOverlay) {
			mChildDialog = tmpChildDialog;
		} else {
			mChildDialogList.Add(tmpChildDialog);
		}
		tmpChildDialog.SetActive (true);
		
		/// タイトル
		UILabel titleLabel = tmpChildDialog.transform.FindChild ("CommonWindow/TiltleBg/HeaderText").GetComponent<UILabel> ();
		titleLabel.text = title;
		
		/// メッセージ
		UILabel messageLabel = tmpChildDialog.transform.FindChild (message_name).GetComponent<UILabel> ();
		messageLabel.text = message;
		
		// A null or empty caption keeps the prefab's default button text.
		if (msgButtonOk != null && msgButtonOk != string.Empty) {
			tmpChildDialog.transform.FindChild ("ButtonOk/Label").GetComponent<UILabel> ().text = msgButtonOk;
		}
		
		/// ボタン
		UIButton dialogOk = tmpChildDialog.transform.FindChild ("ButtonOk").GetComponent<UIButton> ();
		// Overlay buttons use the _For_URL handlers, which pop mChildDialogList and do not call
		// DestroyObject, so the objects of the dialog below survive.
		if (dialogType != DIALOG_TYPE.DialogOnOverlay) {
			EventDelegate.Add (dialogOk.onClick, new EventDelegate.Callback (onPress_OK_Button));
		} else {
			EventDelegate.Add (dialogOk.onClick, new EventDelegate.Callback (onPress_OK_Button_For_URL));
		}
		
		if (msgButtonCancel != null && msgButtonCancel != string.Empty) {
			tmpChildDialog.transform.FindChild ("ButtonCancel/Label").GetComponent<UILabel> ().text = msgButtonCancel;
		}
		/// ボタン
		UIButton dialogCancel = tmpChildDialog.transform.FindChild ("ButtonCancel").GetComponent<UIButton> ();
		if (dialogType != DIALOG_TYPE.DialogOnOverlay) {
			EventDelegate.Add (dialogCancel.onClick, new EventDelegate.Callback (onPress_CANCEL_Button));
		} else {
			EventDelegate.Add (dialogCancel.onClick, new EventDelegate.Callback (onPress_CANCEL_Button_For_URL));
		}
		
		StartCoroutine ("callBack", responder);
	}

	/// <summary>
	/// ガチャ開催告知ダイアログ作成（２行ダイアログ対応専用。SceneResource参照なし）
	/// </summary>
	/// <param name="assetName">アセットネーム</param>
	/// <param name="title">タイトル</param>
	/// <param name="message">１行目のメセージ</param>
	/// <param name="message2">２行目のメセージ</param>
	/// <param name="msgButtonOk">okメセージ</param>
	/// <param name="msgButtonCancel">cancelメセージ</param>
    /// <param name="responder">ポップアップを消すためのコールバック</param>
	public void CreateCommonOkCancelDialog( string title, string assetName, string message, string messge2, Responder responder, string msgButtonOk = null, string msgButtonCancel = null ) {

		// Requires a SceneResources object in the scene for the asset id and the bundle location.
		SceneResources sceneResources = GameObject.Find ("SceneResources").GetComponent<SceneResources>();
		
		//ボタンIDを初期化する
		mButtonID = ButtonResultId.none;
		
		// ダイアログ取得
		mDialogPanel = GameObject.Find( "DialogPanel" );
		
		// 子ダイアログ取得
		mChildDialog = mDialogPanel.transform.FindChild( "DialogGacya" ).gameObject;
		mChildDialog.SetActive( true );
		
		/// タイトル
		UILabel titleLabel = mChildDialog.transform.FindChild( "CommonWindow/TiltleBg/HeaderText" ).GetComponent<UILabel>();
		titleLabel.text = title;
		
		/// メッセージ
		UILabel messageLabel = mChildDialog.transform.FindChild( "CommonWindow/TiltleBg/Message" ).GetComponent<UILabel>();
		messageLabel.text = message;
		
		/// メッセージ2
		UILabel messageLabel2 = mChildDialog.transform.FindChild( "Message2/Message" ).GetComponent<UILabel>();
		messageLabel2.text = messge2;

		// Icon paths come from IconAssetInfo.json; the characterIconPath key routes the load to
		// LoadAssetBundleTexture.
		JsonManager.Create("IconAssetInfo.json", "message", null);

		Dictionary<string, object> assetIconPath = JsonManager.GetDictionary(sceneResources.GetAssetID);

		GameObject CharacterIconPos = mChildDialog.transform.FindChild("CharacterIconPos").gameObject;
		
		// assetName is the bundle asset shown on the existing CharacterIcon object, which is
		// activated once a texture is assigned.
		GameObject GaryuObj = CharacterIconPos.transform.FindChild("CharacterIcon").gameObject;
		StartCoroutine(instance.SetSkillAssetPath (GaryuObj, assetIconPath, assetName, "characterIconPath", sceneResources));


		if (msgButtonOk != null && msgButtonOk != string.Empty) {
			mChildDialog.transform.FindChild ("ButtonOk/Label").GetComponent<UILabel> ().text = msgButtonOk;
		}
		
		/// ボタン
		UIButton dialogOk = mChildDialog.transform.FindChild( "ButtonOK" ).GetComponent<UIButton>();
		EventDelegate.Add( dialogOk.onClick, new EventDelegate.Callback(onPress_OK_Button)  );
		
		if (msgButtonCancel != null && msgButtonCancel != string.Empty) {
			mChildDialog.transform.FindChild ("ButtonCancel/Label").GetComponent<UILabel> ().text = msgButtonCancel;
		}
		/// ボタン
		UIButton dialogCancel = mChildDialog.transform.FindChild( "ButtonCancel" ).GetComponent<UIButton>();
		EventDelegate.Add( dialogCancel.onClick, new EventDelegate.Callback(onPress_CANCEL_Button)  );
		
		StartCoroutine( "callBack", responder );
	}
	
	/// <summary>
	/// 能力上昇アイテム入手ダイアログ（汎用OKCancel2行ダイアログ）
	/// </summary>
	/// <param name="title">タイトル</param>
	/// <param name="message">メセージ</param>
	/// <param name="msgButtonOk">okメセージ</param>
	/// <param name="msgButtonCancel">cancelメセージ</param>
    /// <param name="responder">ポップアップを消すためのコールバック</param>
	public void CreateCommonOkCancelDialog( SkillPrefabInfo[] PrefabInfoArray, string title, string message, Responder responder, string msgButtonOk = null, string msgButtonCancel = null ) {
		// リソース参照
		SceneResources sceneResources = GameObject.Find ("SceneResources").GetComponent<SceneResources>();
		
		//とりあえずここにスキルのアセット情報を入れる
		JsonManager.Create("IconAssetInfo.json", "message", null);
		// Loaded once before the dialog opens, so every skill icon below reuses one path
		// dictionary.
		Dictionary<string, object> assetIconPath = JsonManager.GetDictionary(sceneResources.GetAssetID);

		// 作成したアセットの格納用
		mNowObjectList = new List<UnityEngine.Object> ();

		//ボタンIDを初期化する
		mButtonID = ButtonResultId.none;
		
		// ダイアログ取得
		mDialogPanel = GameObject.Find( "DialogPanel" );
		
		// 子ダイアログ取得
		mChildDialog = mDialogPanel.transform.FindChild( "MakePowerUpItemuDialog" ).gameObject;
		mChildDialog.SetActive( true );
		
		/// タイトル
		UILabel titleLabel = mChildDialog.transform.FindChild( "CommonWindow/TiltleBg/HeaderText" ).GetComponent<UILabel>();
		titleLabel.text = title;
		
		/// メッセージ
		UILabel messageLabel = mChildDialog.transform.FindChild( "Message" ).GetComponent<UILabel>();
		messageLabel.text = message;
		
		/// Grid（アイテム一覧配置場所）
		GameObject gridObject = mChildDialog.transform.FindChild("Grid").gameObject;
		// Fixed local offset of the icon row inside the dialog.
		gridObject.transform.localPosition = new Vector3(-205, 50, 0);

		///GridIconList（2つのスキルが入る欄）
		GameObject Power_up_list = Resources.Load ("CharacterScene/GridIconList") as GameObject;
		
		// The row and every skill icon are added to mNowObjectList, so OK or Cancel destroys them
		// and a reopened dialog starts without them.
		GameObject GirdIconList = (GameObject)Instantiate(Power_up_list);
		GirdIconList.name = "GridIconList";
		GirdIconList.transform.parent = gridObject.transform;
		GirdIconList.transform.localScale = new Vector3(1, 1, 1);
		GirdIconList.transform.localPosition = new Vector3(0, 0, 0);
		
		mNowObjectList.Add (GirdIconList);

		foreach (SkillPrefabInfo PrefabInfo in  PrefabInfoArray) {
			//スキル情報NULLはスキル付与無しなので処理しない
			if( PrefabInfo != null ){
				/// スキル
				GameObject Skill = Resources.Load ("CharacterScene/SkillIcon") as GameObject;
				
				// One SkillIcon per non-null entry, each placed at the row's local origin.
				GameObject SkillObject = (GameObject)Instantiate(Skill);
				mNowObjectList.Add (SkillObject);
				SkillObject.transform.parent = GirdIconList.transform;
				SkillObject.transform.localScale = new Vector3(1, 1, 1);
				SkillObject.transform.localPosition = new Vector3(0, 0, 0);

				/// レア度の色設定
				ViewCommon.SetCardMaterialParam(PrefabInfo, SkillObject, null, true);

				/// アイコン画像（取得アイテムPrefabNameを引数にして生成）
				StartCoroutine(instance.SetSkillAssetPath(SkillObject.transform.FindChild("SkillPic").gameObject, assetIconPath, PrefabInfo.mPrefabName, "skillIconPath", sceneResources));
			}
		}

		if (msgButtonOk != null && msgButtonOk != string.Empty) {
			mChildDialog.transform.FindChild ("ButtonOk/Label").GetComponent<UILabel> ().text = msgButtonOk;
		}
		
		/// ボタン
		UIButton dialogOk = mChildDialog.transform.FindChild( "ButtonOk" ).GetComponent<UIButton>();
		EventDelegate.Add( dialogOk.onClick, new EventDelegate.Callback(onPress_OK_Button)  );
		
		if (msgButtonCancel != null && msgButtonCancel != string.Empty) {
			mChildDialog.transform.FindChild ("ButtonCancel/Label").GetComponent<UILabel> ().text = msgButtonCancel;
		}
		/// ボタン
		UIButton dialogCancel = mChildDialog.transform.FindChild( "ButtonCancel" ).GetComponent<UIButton>();
		EventDelegate.Add( dialogCancel.onClick, new EventDelegate.Callback(onPress_CANCEL_Button)  );
		
		StartCoroutine( "callBack", responder );
	}
	/// <summary>
	/// OKボタンを押したとき。
	/// </summary>
	public void onPress_OK_Button() {
		// Handlers only set mButtonID for callBack; the responder runs on a later frame, not
		// inside this click.
		AudioToolkitRequest.PlaySE ("CALLERO_SE_0001");
		mButtonID = ButtonResultId.ok;
		if (mChildDialog != null) {
			///ポップアップ消去
			mChildDialog.SetActive (false);
		}
		
		//　生成したアセットの削除処理
		DestroyObject ();
		// With mChildDialog cleared, a second click or the back key finds no dialog to hide.
		if (mChildDialog != null) {
			mChildDialog = null;
		}
	}
	
	/// <summary>
	/// キャンセルボタンを押したとき。
	/// </summary>
	public void onPress_CANCEL_Button() {
		AudioToolkitRequest.PlaySE ("CALLERO_SE_0002");
		// Same sequence as OK, but it reports cancel and plays the other sound.
		mButtonID = ButtonResultId.cancel;
		if ( mChildDialog != null ){
			///ポップアップ消去
			mChildDialog.SetActive( false );
		}
		
		//　生成したアセットの削除処理
		DestroyObject ();
		if ( mChildDialog != null ){
			mChildDialog = null;
		}
	}
	
	/// <summary>
	/// OKボタンを押したとき(URLジャンプなしがあるダイアログ用
	/// mChildDialogListを使った処理用)。
	/// </summary>
	public void onPress_OK_Button_For_URL() {
		AudioToolkitRequest.PlaySE( "CALLERO_SE_0001" );
		mButtonID = ButtonResultId.ok;
		
		///ポップアップ消去
		mChildDialogList[mChildDialogList.Count - 1].SetActive( false );
		// Pops only the topmost overlay; the list must hold at least one entry, as it does when
		// the button belongs to an overlay created by CreateCommonOkCancelDialog.
		mChildDialogList.RemoveAt( mChildDialogList.Count - 1 );
	}
	
	/// <summary>
	/// キャンセルボタンを押したとき(URLジャンプなしがあるダイアログ用
	/// mChildDialogListを使った処理用)。
	/// </summary>
	public void onPress_CANCEL_Button_For_URL() {
		AudioToolkitRequest.PlaySE( "CALLERO_SE_0002" );
		mButtonID = ButtonResultId.cancel;
		
		///ポップアップ消去
		mChildDialogList[mChildDialogList.Count - 1].SetActive( false );
		// Same pop as the OK variant, reporting cancel.
		mChildDialogList.RemoveAt( mChildDialogList.Count - 1 );
	}
	
	/// <summary>
	/// 移動ボタンを押したとき。
	/// </summary>
	public void onPress_Move_Button() {
		AudioToolkitRequest.PlaySE ("CALLERO_SE_0001");
		
		// The move happens only when a SceneResources object exists; otherwise the dialog is just
		// closed and mNextScene is kept.
		GameObject go = GameObject.Find ("SceneResources");
		if (go != null) {
			SceneResources sceneResources = go.GetComponent (typeof(SceneResources)) as SceneResources;
			sceneResources.ChangeScene (mNextScene);

			// Cleared so a later Move click cannot reuse an old target.
			mNextScene = string.Empty;
		}

		if (mChildDialog != null) {
			mChildDialog.SetActive (false);
			mChildDialog = null;
		}
	}

	/// <summary>
	/// 画像付ダイアログで画像を押したとき。
	/// </summary>
	public void onPress_Texture_Button() {
		AudioToolkitRequest.PlaySE( "CALLERO_SE_0001" );

		string plateSceneName = string.Empty;

		// Names shorter than three characters leave plateSceneName empty.
		if (UIButton.current.gameObject.transform.name.Length >= 3) {
			// Substring(3) drops the two-digit counter and underscore set in
			// SetCommonPictureDialog: 03_Gacha gives Gacha.
			plateSceneName = UIButton.current.gameObject.transform.name.Substring (3);
		}
		UnityEngine.Debug.Log("plateSceneName : " + plateSceneName);

		GameObject go = GameObject.Find ("SceneResources");
		if (go != null) {
			SceneResources sceneResources = go.GetComponent (typeof(SceneResources)) as SceneResources;

			string returnResult = ChangeNextSceneCheck (plateSceneName, sceneResources);

			// An empty result comes both after a completed scene change and for an unknown name,
			// so in those cases the dialog is left as it is; only special names such as CapTrophy
			// or WeldaRen, or a missing SceneResources object, reach the hiding step below.
			if (String.IsNullOrEmpty (returnResult)) {	//画像にセットされた文言のチェック
				return;		//文言が格納されていない場合は以後の処理に進めない
			} else if (returnResult == "URL") {	//URLにジャンプするパターン
				return;		//URL確認ダイアログを表示したので以後の処理に進めない
			}
		}

		if (mChildDialog != null) {
			mChildDialog.SetActive (false);
			mChildDialog = null;
		}
	}

	/// <summary>
	/// 次のSceneに移行する前に分岐させるSceneがあるか確認しそれに合う処理を行う
	/// </summary>
	/// <param name="nextScene">次のシーンに対する値</param>
	/// <param name="sceneResources">送られてきたシーンリソース</param>
	/// <returns>URL確認時:"URL",特殊シーン時:そのシーン名,それ以外:空文字</returns>
	public static string ChangeNextSceneCheck (string nextScene, SceneResources sceneResources)
	{

		//1.送られてきたシーンがURLを含むシーンだった場合、URL移動のポップアップを作成し"URL"を返す
		if (nextScene.IndexOf("http") >= 0) {
			//ポップアップタイトル
			SetUrlConfirm (nextScene);
			// Any name containing http anywhere counts as a URL; the overlay confirm dialog opens
			// and no scene change happens here.
			return "URL";
		} else if (! SceneResources.sceneNameList.Contains (nextScene)) {	//2.そもそもシーンリソースに該当するシーンが見当たらない場合、空文字を返す

			//下記の場合のみbattle_selectの中で移動シーンを変化させる
			switch (nextScene) {
			//2-1 イベントクエストの場合
			case "EventMissionSelect":
				// These names are not scenes in the list: they are redirected to an existing scene
				// after setting static sub-scene state, then fall through to ChangeScene at the
				// end.
				nextScene = "BattleSelect";
				BattleSelectSceneData.mSubScene = BattleSelectSceneData.SubScene.EventMissionSelect;
				break;
			//2-2 リミテッド・クエストの場合
			case "LimitMissionSelect":
				nextScene = "BattleSelect";
				BattleSelectSceneData.mSubScene = BattleSelectSceneData.SubScene.LimitMissionSelect;
				break;
			//2-3 ガチャ号外の場合
			case "GachaCampaign":
				nextScene = "GachaGacha";
				MenuGachaGachaSceneData.mBeforeScene = MenuGachaGachaSceneData.BeforeScene.TAB_CAMPAINGN;
				break;

			//2-4 - 開催中案件 - トロフィー達成の場合
			case "CapTrophy":
				// "CapTrophy" and "WeldaRen" are returned without changing scene, leaving the
				// handling to the caller.
				return "CapTrophy";
				
			// Names that are neither scenes nor handled here return the same empty string as a
			// successful change, without changing scene.
			default:
				return string.Empty;
			}
			//3.送られてきたシーンが存在する場合
		} else if (nextScene == "BattleSelect") {	//3-1 送られてきたシーン名がbattle_selectの場合、
			// A direct BattleSelect always opens story mission selection, overwriting any
			// sub-scene left from before.
			BattleSelectSceneData.mSubScene = BattleSelectSceneData.SubScene.StoryMissionSelect;		//3-1-1.サブシーンをストーリー選択シーンにして移動する
		} else if (nextScene == "Arena") {	//3-2 送られてきたシーンがアリーナの場合
			ArenaSceneData.mArenaBeforeScene = ArenaSceneData.BeforeScene.TopMenu;	//3-2-1.前シーンをテラス画面に変更する
		} else if (nextScene == "WeldaRen") {	//3-3 送られたシーンが - 開催中案件 - アンケートの場合
			return "WeldaRen";
		}

		//上記以外の場合、送られてきたシーンに移行する。
		sceneResources.ChangeScene (nextScene);
		// Reached for listed scenes and for the three redirected names; for example GachaCampaign
		// changes to GachaGacha here.
		return string.Empty;
	}


	/// <summary>
	/// URLのポップアップを取得し、表示する
	/// </summary>
	/// <param name="url">URLジャンプのためのURL</param>	
	public static void SetUrlConfirm(string url)	{
		// Title and body are the jp entries of DialogMessage.json.
		JsonManager.Create("DialogMessage.json", "message", null);

		//ポップアップタイトル
		string popUpTitle = JsonManager.GetDictionary("DIALOG_MSG_CONFIRM_TITLE") ["jp"].ToString();

		//ポップアップメッセージ
		string message = JsonManager.GetDictionary("DIALOG_MSG_CONFIRM_MSG_MOVE_WEB") ["jp"].ToString();

		// Opened as an overlay, so it can appear above a picture dialog without replacing
		// mChildDialog; only OK opens the URL, while Cancel and the back key just close it.
		ViewCommonMono.instance.CreateCommonOkCancelDialog(popUpTitle, message, (ViewCommonMono.ButtonResultId buttonId) => {

			if (buttonId == ViewCommonMono.ButtonResultId.ok) {
				Application.OpenURL(url);
			}
			else if (buttonId == ViewCommonMono.ButtonResultId.cancel) {
				//なんもしない
			}
		}, ViewCommonMono.DIALOG_TYPE.DialogOnOverlay);
	}

	/// <summary>
	/// 作成した子オブジェクトを削除する
	/// </summary>
	private void DestroyObject() {
		// The foreach casts each entry to GameObject, so only GameObjects may be put into
		// mNowObjectList.
		if (mNowObjectList != null) {
			foreach( GameObject destroyObject in mNowObjectList) {
				Destroy( destroyObject );
			}
		}
	}
	
	/// <summary>
	/// ボタンを押して指定時間処理を待つ。
	/// </summary>
	/// <returns>
	/// 処理終了
	/// </returns>
	private IEnumerator ButtonWait( float time ){
		// Started by callBack through a nested StartCoroutine, so callBack resumes only after the
		// delay.
		yield return new WaitForSeconds(time);
	}
	
	/// <summary>
	/// ボタンが選択されるまで待機し、選択結果をコールバックに返す。
	/// </summary>
	/// <returns>
	/// 処理終了
	/// </returns>
	private IEnumerator callBack( Responder responder ) {

        // Initial delay of LOADING_DIALOG_TIME seconds before the result is checked.
        yield return StartCoroutine("ButtonWait", (float)LOADING_DIALOG_TIME);
		
		//ポップアップキャンセルが選択される(OK:1 CANCEL:2)まで待つ
        while (mButtonID == ButtonResultId.none) {
			//Android端末の場合はバックキーでキャンセルに入れられるように
			if (Application.platform == RuntimePlatform.WindowsEditor
			    || Application.platform == RuntimePlatform.Android) {
				//home/escape/menuキーが押されたらキャンセルに変更
				if (Input.GetKey (KeyCode.Home) || Input.GetKey (KeyCode.Escape)
				    || Input.GetKey (KeyCode.Menu)) {
					// The back key counts only on Android and in the Windows editor; although
					// GetKey stays true while held, the loop ends on this frame because mButtonID
					// is no longer none. Each check yields one frame.
					mButtonID = ButtonResultId.cancel;
					// An open overlay dialog in mChildDialogList is closed first; otherwise
					// mChildDialog is closed if it is still set.
					if (mChildDialogList.Count > 0) {
						mChildDialogList[mChildDialogList.Count - 1].SetActive (false);
						mChildDialogList.RemoveAt (mChildDialogList.Count - 1);
					} else if (mChildDialog != null) {
						mChildDialog.SetActive (false);
						mChildDialog = null;
					}
				}
			}
			
			yield return (0);
		}
	
		//選択結果を返す
		responder( mButtonID );
	}

	/// <summary>
	/// キャラの画像を取得する関数
	/// </summary>
	/// <param name="SkillPic">セットするアイコンオブジェクト</param>
	/// <param name="PrefabName">アセット名</param>
	/// <param name="PathType">画像パスの取得モード</param>
	public void SetSkillAssetPath( GameObject SkillPic, string PrefabName, string PathType, SceneResources sceneResources ) {
		//サーバーの開発場所を指定している配列を取得
		List<string> DevelopURL = ViewCommon.getDevelopURLCode ();

		//アイコンの画像が入ったjsonを読み込む
		JsonManager.Create("IconAssetInfo.json", "message", null);
		// Reloads IconAssetInfo.json on every call, unlike the coroutine overload, which takes the
		// dictionary from the caller.
		Dictionary<string, object> assetIconPath = JsonManager.GetDictionary(sceneResources.GetAssetID);
		
		//画像のパスを取得・表示する
		String Path = assetIconPath[PathType].ToString();
		UnityEngine.Debug.Log("SkillIconPath : " + Path);
		
		String Extension = assetIconPath["extension"].ToString();

		String url = string.Empty;	// アセットバンドルのパス
		
		// The URL is the base chosen by mDevelopIndex, then the path for PathType, then the asset
		// name; checkAssetVersion gets it without the extension, which is appended only for the
		// download.
		url = DevelopURL[sceneResources.mDevelopIndex] + Path + PrefabName;
		
		int version = sceneResources.checkAssetVersion(url);

		// Skill, item and skill-card icons load as materials, character icons as textures; any
		// other PathType loads nothing.
		if(PathType == "skillIconPath" || PathType == "itemIconPath" || PathType == "skillCardPath")
			StartCoroutine (LoadAssetBundleMaterial (url + Extension, version, PrefabName, SkillPic));
		else if(PathType == "characterIconPath")
			StartCoroutine (LoadAssetBundleTexture (url + Extension, version, PrefabName, SkillPic));

	}

	/// <summary>
	/// Same URL building as the overload above, but with the path dictionary from the caller and
	/// also accepting bannerPath and dialogPicturePath. It ends right after starting the load, so
	/// yielding on it does not wait for the image.
	/// </summary>
	public IEnumerator SetSkillAssetPath(GameObject SkillPic, Dictionary<string, object> AssetIconPath , string PrefabName, string PathType, SceneResources sceneResources ) {
		
		//画像のパスを取得・表示する
		String Path = AssetIconPath[PathType].ToString();
		
		String Extension = AssetIconPath["extension"].ToString();
		
		//サーバーの開発場所を指定している配列を取得
		List<string> DevelopURL = ViewCommon.getDevelopURLCode ();
		String url = DevelopURL[sceneResources.mDevelopIndex] + Path + PrefabName;
		
		int version = sceneResources.checkAssetVersion(url);

		if(PathType == "skillIconPath" || PathType == "itemIconPath" || PathType == "skillCardPath" || PathType == "bannerPath")
			StartCoroutine (LoadAssetBundleMaterial (url + Extension, version, PrefabName, SkillPic));
		else if(PathType == "characterIconPath" || PathType == "dialogPicturePath")
			StartCoroutine (LoadAssetBundleTexture (url + Extension, version, PrefabName, SkillPic));

		yield break;
	}

	/// <summary>
	/// Sets the material of SkillPic's UITexture and activates SkillPic, caching the material on
	/// SceneResources by asset name; later calls with the same name skip the download even when url
	/// or version differ.
	/// </summary>
	public IEnumerator LoadAssetBundleMaterial(string url, int version, string assetName, GameObject SkillPic) {

		SceneResources mSceneResources = GameObject.Find("SceneResources").GetComponent(typeof(SceneResources)) as SceneResources;
	
		// Cache miss: download and wait for the bundle, then store the result.
		if(! mSceneResources.mMateriaHashlList.ContainsKey(assetName))	{
			AssetBundleLoader assetBundleLoader = new AssetBundleLoader ();
			yield return StartCoroutine (assetBundleLoader.LoadBundle<Material> (url, version, assetName));

			// 普段はLoadBundleで画像を撮ってくるのだが、サーバー側に画像がない場合（例:ステージ５のボス）は表示しない
			if (assetBundleLoader.Obj != null) {
				Material Material_ = (Material)assetBundleLoader.Obj;

				SkillPic.SetActive(true);
				UITexture texture = SkillPic.GetComponent<UITexture>();
				texture.material = Material_;

				// Indexer assignment rather than Add, so a load for the same name that finished
				// earlier is overwritten instead of throwing.
				mSceneResources.mMateriaHashlList[assetName] = Material_;
			} else {
				// A failed load falls back to the cache only if the name has been cached meanwhile;
				// otherwise the image is not shown.
				if (mSceneResources.mMateriaHashlList.ContainsKey(assetName)) {
					Material Material_ = mSceneResources.mMateriaHashlList[assetName];

					SkillPic.SetActive(true);
					UITexture texture = SkillPic.GetComponent<UITexture>();
					texture.material = Material_;
				}
			}
		} else  {
			// Cache hit: assigned at once, with no frame delay.
			Material Material_ = mSceneResources.mMateriaHashlList[assetName];
			
			SkillPic.SetActive(true);
			UITexture texture = SkillPic.GetComponent<UITexture>();
			texture.material = Material_;
		}
		yield break;
	}
	
	/// <summary>
	/// Texture counterpart of LoadAssetBundleMaterial, using mTextureHashList and mainTexture; a
	/// failed load falls back to a texture cached in the meantime, otherwise SkillPic is left as it
	/// was.
	/// </summary>
	private IEnumerator LoadAssetBundleTexture(string url, int version, string assetName, GameObject SkillPic) {
		
		SceneResources mSceneResources = GameObject.Find("SceneResources").GetComponent(typeof(SceneResources)) as SceneResources;

		if(! mSceneResources.mTextureHashList.ContainsKey(assetName))	{
			AssetBundleLoader assetBundleLoader = new AssetBundleLoader ();
			yield return StartCoroutine (assetBundleLoader.LoadBundle<Texture> (url, version, assetName));

			// 普段はLoadBundleで画像を撮ってくるのだが、サーバー側に画像がない場合（例:ステージ５のボス）は表示しない
			if (assetBundleLoader.Obj != null) {

				Texture Texture_ = (Texture)assetBundleLoader.Obj;
				
				SkillPic.SetActive(true);
				UITexture texture = SkillPic.GetComponent<UITexture>();
				texture.mainTexture = Texture_;

				mSceneResources.mTextureHashList[assetName] = Texture_;
			} else if (mSceneResources.mTextureHashList.ContainsKey(assetName)) {
				Texture Texture_ = mSceneResources.mTextureHashList[assetName];

				SkillPic.SetActive(true);
				UITexture texture = SkillPic.GetComponent<UITexture>();
				texture.mainTexture = Texture_;
			}
		} else {
			Texture Texture_ = mSceneResources.mTextureHashList[assetName];
			
			SkillPic.SetActive(true);
			UITexture texture = SkillPic.GetComponent<UITexture>();
			texture.mainTexture = Texture_;
		}

		yield return null;
	}
	
	/// <summary>
	/// ダイアログを開いた時にNOWLOADING..を同期して表示しておくことで
	/// 擬似的にダイアログの描画スピードを遅くします。
	/// </summary>
	/// <param name="loadingDialog">Loading dialog.</param>
	public DateTime LoadingDialogOn(GameObject loadingDialog) {
		//NOWLOADING..を表示する。
		loadingDialog.SetActive(true);
		
		//現在時刻を計測しておく。
		return DateTime.Now;
	}
	/// <summary>
	/// Pairs with LoadingDialogOn: given its returned start time, it keeps the loading object
	/// visible for at least LOADING_DIALOG_TIME. Called 0.2 s after the start, it waits 0.3 s and
	/// one frame, then loops and hides it.
	/// </summary>
	public IEnumerator LoadingDialogOff(GameObject loadingDialog, DateTime startDt) {
		while (true) {
			//現在時刻を計測する。
			DateTime endDt = DateTime.Now;
			// Elapsed time uses the wall clock, while WaitForSeconds below runs on scaled game
			// time.
			double time = (endDt - startDt).TotalSeconds;
			//最低0.5秒の描画を保障する。
			if (time >= LOADING_DIALOG_TIME) {
				loadingDialog.SetActive(false);
				yield break;
			}
			
			//経過時間＋setActive時間が0.5秒以下の場合、足りない時間分待機する。
			double sleepTime = LOADING_DIALOG_TIME - time;
			yield return new WaitForSeconds((float)sleepTime);
			//ここでbreakすると、setActiveが効く前にLoadingDialogを消してしまうため
			//1フレーム処理を待つ。
			yield return null;
		}
	}


	// API取ってきたテキストをお知らせするNewsのUIに表示する処理
	public IEnumerator GetBanner(String bannerName, Boolean getList = false){

		// The result is yielded as the enumerator's Current value: one banner dictionary, or null,
		// when getList is false, otherwise the whole sorted list.
		if (!getList) {
			yield return (ExtractionBanner (bannerName));
		} else {
			yield return (ExtractionBannerList (bannerName));
		
		}
	}

	// お知らせの中からtimeで該当のシーン、現在時刻でstart,end。
	private Dictionary<String,object> ExtractionBanner(String bannerName ){

		// Banners for bannerName are kept only when active at pseudo server time, extended with
		// login or event banners for matching names, sorted by priority, and one is returned at
		// random.
		IList mstbannersScene = NetworkTask<Pagedata>.instance.getMstBannersByPriority (bannerName);

		UnityEngine.Debug.Log("mstbannersScene.Count : " + mstbannersScene.Count);


		//ひとまずTopMenuのみ出す想定
		List<Dictionary<String,object>> mstbannerList  = new List<Dictionary<String,object>>();

		if (mstbannersScene != null) {
				
			foreach (Dictionary<String,object> bannerData in mstbannersScene) {
				// start_at and end_at are exclusive: a banner counts only strictly between them.
				DateTime ChkStart = Convert.ToDateTime (bannerData ["start_at"]);
				DateTime ChkEnd = Convert.ToDateTime (bannerData ["end_at"]);
				DateTime ChkServer = Misc.getPseudoServerTime ();
				
				String stage = String.Empty;

				// The stage digit is appended to the image number to form the file name; names not
				// listed here leave it empty.
				switch ((string)bannerData ["banner_name"]) {
				case "Gacha":
					stage = "1";
					break;
				case "TopMenu":
					stage = "2";
					break;	
				case "LoginBonus":
					// ログインバナーはここでは処理しない;
					continue;
				case "GachaGacha":
					stage = "4";
					break;
				}
				
				//この時間が開始時間より大きく、かつ終了時間より小さい場合
				if (ChkStart < ChkServer && ChkServer < ChkEnd) {
					//画像ネームを作る
					string file_name = "Banner"
							+ Convert.ToString (bannerData ["banner_image"])
							+ stage;
					//画像ネームを挿入しbannerListに格納。priorityが一番高い物だけ出したいのでソートしてから出す
					//すでにファイル名が入っている場合、一旦消去してから追加
					if(bannerData.ContainsKey ("file_name")){
					// Dictionary.Add throws on an existing key, so a file_name left on this master
					// record by an earlier call is removed first; the record itself is modified.
					bannerData.Remove("file_name");
					}

					// Example: banner_image 12 on a TopMenu banner gives Banner122.
					bannerData.Add("file_name",file_name);
					mstbannerList.Add (bannerData);
				}	
			}

			//マスタのお知らせではセットされないログインボーナスのバナーを取得し、格納する
			if (bannerName.Equals("LoginBonus")) {
				// LoginBonus banners come only from getLoginBanner, since master rows named
				// LoginBonus are skipped above.
				Dictionary<String, object> loginBonusBanner = getLoginBanner();
				
				//該当するバナーの情報があれば格納する
				if (loginBonusBanner != null) {
					mstbannerList.Add (loginBonusBanner);
				}
			}

			//マスタのお知らせではセットされないイベントクエストのバナーを取得し、格納する
			if (bannerName.Equals("TopMenu")) {
				//該当するバナーの情報があれば格納する
				List<Dictionary<String, object>> eventBanners = getEventBanners();
				
				if (eventBanners != null) {
					mstbannerList.AddRange (eventBanners);
				}
			}
		}


		//priority番号を参照しソートする
		if (mstbannerList != null) {
			mstbannerList.Sort (delegate(Dictionary<String,object> obj1, Dictionary<String,object> obj2) {
				// obj2 minus obj1 sorts by descending priority, so 9 comes before 3; string
				// priorities such as "9" are converted as well.
				return Convert.ToInt32 (obj2 ["priority"]) - Convert.ToInt32 (obj1 ["priority"]);
			});
		}

		int rand = 0;

		//両登録中のバナーの中からランダムでバナーを出す処理

		if (mstbannerList.Count >= 2) {
			// Random.Range with int bounds excludes the maximum, so rand stays within 0 to
			// Count-1; with one banner it stays 0.
			rand = UnityEngine.Random.Range (0, mstbannerList.Count);
		}
		if (mstbannerList.Count > 0 && mstbannerList [rand] != null) {
			return mstbannerList [rand];
		} else {
			return null;
		}
	}


	//上記まで複数出したくなった処理したパターンと同じところから始まります
	private List<Dictionary<String,object>> ExtractionBannerList(String bannerName ){
		
		// Same filtering, extra banners and sorting as ExtractionBanner, but the whole list is
		// returned; it may be empty but is never null.
		IList mstbannersScene = NetworkTask<Pagedata>.instance.getMstBannersByPriority (bannerName);
		
		
		//ひとまずTopMenuのみ出す想定
		List<Dictionary<String,object>> mstbannerList  = new List<Dictionary<String,object>>();
		
		if (mstbannersScene != null ) {
			
			foreach (Dictionary<String,object> bannerData in mstbannersScene) {
				DateTime ChkStart = Convert.ToDateTime (bannerData ["start_at"]);
				DateTime ChkEnd = Convert.ToDateTime (bannerData ["end_at"]);
				DateTime ChkServer = Misc.getPseudoServerTime ();
				
				String stage = String.Empty;
				
				switch ((string)bannerData ["banner_name"]) {
				case "Gacha":
					stage = "1";
					break;
				case "TopMenu":
					stage = "2";
					break;	
				case "LoginBonus":
					// ログインバナーはここでは処理しない;
					continue;
				case "GachaGacha":
					stage = "4";
					break;
				}
				
				//この時間が開始時間より大きく、かつ終了時間より小さい場合
				if (ChkStart < ChkServer && ChkServer < ChkEnd) {
					//画像ネームを作る
					string file_name = "Banner"
						+ Convert.ToString (bannerData ["banner_image"])
							+ stage;
					//画像ネームを挿入しbannerListに格納。priorityが一番高い物だけ出したいのでソートしてから出す
					//すでにファイル名が入っている場合、一旦消去してから追加
					if(bannerData.ContainsKey ("file_name")){
						bannerData.Remove("file_name");
					}
					
					bannerData.Add("file_name",file_name);
					mstbannerList.Add (bannerData);
				}	
			}
			
			//マスタのお知らせではセットされないログインボーナスのバナーを取得し、格納する
			if (bannerName.Equals("LoginBonus")) {
				Dictionary<String, object> loginBonusBanner = getLoginBanner();
				
				//該当するバナーの情報があれば格納する
				if (loginBonusBanner != null) {
					mstbannerList.Add (loginBonusBanner);
				}
			}
			
			//マスタのお知らせではセットされないイベントクエストのバナーを取得し、格納する
			if (bannerName.Equals("TopMenu")) {
				//該当するバナーの情報があれば格納する
				List<Dictionary<String, object>> eventBanners = getEventBanners();
				
				if (eventBanners != null) {
					mstbannerList.AddRange (eventBanners);
				}
			}
		}
		
		
		//priority番号を参照しソートする
		if (mstbannerList != null) {
			mstbannerList.Sort (delegate(Dictionary<String,object> obj1, Dictionary<String,object> obj2) {
				return Convert.ToInt32 (obj2 ["priority"]) - Convert.ToInt32 (obj1 ["priority"]);
			});
		}
		
		return mstbannerList;

	}

	// イベントクエストのバナーを追加する関数
	public List<Dictionary<String, object>> getEventBanners () {

		List<Dictionary<String, object>> bannerDataList = new List<Dictionary<String, object>> ();

		// Fixed suffix 2, the same stage digit that TopMenu banners get, matching the TopMenu
		// banner_name given below.
		int fileNameCount = 2;

		//イベント情報の取得
		IEnumerable mstMissionEvents = NetworkTask<Mission>.instance.getMstMissionEventStages();
		
		//イベント情報の回数分回す
		foreach (IDictionary eventMission in mstMissionEvents) {

			//バナー画像のナンバーがない場合は処理しない
			if (eventMission ["banner_image"] == null
			    || eventMission ["banner_image"] == (object)string.Empty) {
				continue;
			}

			DateTime ChkServer = Misc.getPseudoServerTime();

			//今が曜日指定内であるかをチェック
			if (eventMission ["mission_condition_weeks"] != null) {
				bool checkWeekChk = false; 	//週のチェック適否フラグ
				// mission_condition_weeks is a comma list of day numbers compared with DayOfWeek,
				// where Sunday is 0: "1,3" passes on Monday and Wednesday only.
				string[] condition_weeks = ((string)eventMission["mission_condition_weeks"]).Split(',');

				for (int i = 0; i < condition_weeks.Length; i++) {
					if (Convert.ToInt32(condition_weeks[i]) == (int)ChkServer.DayOfWeek) {
						checkWeekChk = true;
					}
				}

				Array.Clear (condition_weeks, 0, condition_weeks.Length);

				if (!checkWeekChk) {
					continue;
				}

			}

			//時間指定中であるかをチェック
			if (eventMission ["mission_condition_start_time"] != null 
			    && eventMission ["mission_condition_end_time"] != null
			    && (ChkServer < DateTime.Parse((string)eventMission ["mission_condition_start_time"])
			    || ChkServer > DateTime.Parse((string)eventMission ["mission_condition_end_time"]))) {
				// When both time bounds are present, the event is skipped outside them; a missing
				// bound turns this check off.
				continue;
			}

			DateTime ChkStart = Convert.ToDateTime (eventMission ["start_at"]);
			DateTime ChkEnd = Convert.ToDateTime (eventMission ["end_at"]);

			//この時間が開始時間より大きく、かつ終了時間より小さい場合
			if (ChkStart < ChkServer && ChkServer < ChkEnd) {
				// Builds a record shaped like a master banner row so callers handle it the same
				// way; its priority is the string "9", which the sort converts.
				Dictionary<String, object> data =  new Dictionary<String, object> ();

				//画像ネームを作る
				string file_name = "Banner"
							+ Convert.ToString (eventMission ["banner_image"])
								+ fileNameCount;

				data.Add ("file_name", file_name);

				//スキーマに入っているものは一通り入れておく
				data.Add("banner_name", "TopMenu");
				data.Add("banner_image", eventMission["banner_image"]);
				// The event's banner_next_scene becomes the banner's next_scene.
				data.Add("next_scene", eventMission["banner_next_scene"]);
				data.Add("priority", "9");
				data.Add("start_at", eventMission["start_at"]);
				data.Add("end_at", eventMission["end_at"]);

				bannerDataList.Add (data);
				
			}
		}

		//リストを返す仕様にする
		return bannerDataList;
	}

	// ログインボーナスのバナー情報取得
	public Dictionary<String, object> getLoginBanner () {
		// Returns only the highest-priority active login board as a banner record, or null when
		// none is active or the list is null.
		IList mstLoginBoards = NetworkTask<Loginboard>.instance.getMstLoginBoards ();
		
		if (mstLoginBoards != null) {
			
			List<Dictionary<String, object>> BannerMessageList = new List<Dictionary<String, object>> ();
			
			foreach (Dictionary<String,object> LoginBannerData in mstLoginBoards) {
				DateTime ChkStart = Convert.ToDateTime (LoginBannerData ["start_at"]);
				DateTime ChkEnd = Convert.ToDateTime (LoginBannerData ["end_at"]);
				// A board counts only strictly between start_at and end_at at pseudo server time.
				DateTime ChkServer = Misc.getPseudoServerTime ();
				//この時間が開始時間より大きく、かつ終了時間より小さい場合
				if (ChkStart < ChkServer && ChkServer < ChkEnd) {
					BannerMessageList.Add (LoginBannerData);
				}
			}
			
			//priority番号を参照しソートする
			if (BannerMessageList != null) {
				// Descending priority, so index 0 below is the highest.
				BannerMessageList.Sort (delegate(Dictionary<String,object> obj1, Dictionary<String,object> obj2) {
					// マスタ情報のpriorityを参照
					return Convert.ToInt32 (obj2 ["priority"]) - Convert.ToInt32 (obj1 ["priority"]);
				});
			}
			
			if (BannerMessageList.Count > 0) {
				// When banner_image compares equal to string.Empty it is overwritten with 0 on the
				// master record itself, so the file name becomes Banner03 with the login stage
				// digit 3.
				if (BannerMessageList [0] ["banner_image"] == (object)string.Empty) {
					BannerMessageList [0] ["banner_image"] = "0";
				}

				Dictionary<String, object> data = new Dictionary<String, object> ();

				String stage = "3";
				
				//画像ネームを作る
				string file_name = "Banner"
							+ Convert.ToString (BannerMessageList [0] ["banner_image"])
									+ stage;

				//スキーマに入っているものは一通り入れておく
				data.Add("file_name", file_name);
				data.Add("banner_name", "LoginBonus");
				data.Add("banner_image", BannerMessageList [0] ["banner_image"]);
				// Login banners carry an empty next_scene.
				data.Add("next_scene", string.Empty);
				data.Add("priority", "9");
				data.Add("start_at", BannerMessageList [0] ["start_at"]);
				data.Add("end_at", BannerMessageList [0] ["end_at"]);

				return data;
			}
		}
		return null;
	}

	// Topメニューの下の流れる文字掲示板に流れる文章をユーザー向けに取得してくる関数
	public IEnumerator GetTickerMessage(String messageName ){
		// As with GetBanner, the text is yielded as Current; an empty string, never null, stands
		// for no message.
		yield return (ExtractionTicker (messageName));
	}

	//上記GetTikcerMessageを取ってきた上での関数
	private String ExtractionTicker(String messageName ){
		
		IDictionary messageType = NetworkTask<Pagedata>.instance.getMstFlowMessageByPriority (messageName);
		
		if (messageType != null) {
			return String.IsNullOrEmpty((string)messageType["message"]) ? string.Empty : (string)messageType["message"];
		} else {
		   return string.Empty;
		}
	}

	/// <summary>
	/// リストが空かどうかの確認
	/// </summary>
	/// <returns><c>true</c>, if empty was ised, <c>false</c> otherwise.</returns>
	/// <param name="list">List.</param>
	public static Boolean IsNullOrEmpty<TItem> (IEnumerable<TItem> list)
	{ 
		if (list == null) { 
			return true; 
		} 
		else { 
			// Returns on the first element, so at most one item is enumerated.
			foreach (var item in list) { 
				return false; 
			} 

			return true; 
		} 
	}

	/// <summary>
	/// ティッカーフレームを動かしながら文章を表示する
	/// </summary>
	/// <returns>The tickerを流す文章</returns>
	public IEnumerator setTickerLabelEX(GameObject TickerFrame,string Text) {
		// Runs until the coroutine is stopped, setting the text each frame and moving the label
		// left by 150 units per second.
		while (0 == 0)
		{
			UILabel TickerLabel  = TickerFrame.GetComponent<UILabel>();
			UIWidget TickerWidget = TickerFrame.GetComponent<UIWidget>();

			Vector3 TickerPos = TickerLabel.transform.localPosition;
			
			TickerLabel.text  = Text;
			TickerPos.x -= 150 * Time.deltaTime;

			// Wraps back to x 320 past a bound that depends on the widget width: with width 600 it
			// wraps once x drops below -920.
			if (TickerPos.x < -(TickerWidget.width) - 320 ) {
				TickerPos.x = 320;
			}
			TickerLabel.transform.localPosition = TickerPos;

			yield return 0;
		}
	}

	/// <summary>
	/// カードの最大ゲイン値を取得する
	/// </summary>
	/// <returns>カードの最大ゲイン値</returns>
	public static int GetCardGradeMax()	{
		// With no matching record, 100 (CARD_GRADE_NODATA_LIMIT) is returned.
		IList mstCardGradeMax = NetworkTask<Card>.instance.getMstCardGradeMaxes();
		//直近開始開始案件取得
		IDictionary mstCardGrade = Misc.recordTerm (mstCardGradeMax, "card_grade_max", true, "start_at");
		
		//マスタデータの取得
		return (mstCardGrade != null) ? (int)(long)mstCardGrade ["card_grade_max"] : CARD_GRADE_NODATA_LIMIT;
	}


	/// <summary>
	/// カードの取得判定にてゲイン値を割り出す
	/// </summary>
	/// <returns>取得判定に伴い返されたゲイン値の結果</returns>
	public static IDictionary CalcCardGradeLimit (IDictionary mstCard, int cardGrade = 0 ) {
		// cardGrade 0 means use the server grade max; any other value is used as given.
		int gradeMax = cardGrade == 0 ? GetCardGradeMax () : cardGrade;
		long mstCardGradePatternId = (long)mstCard ["mst_card_grade_pattern_id"];

		//ゲイン上昇レアリティパターンのマスタ取得
		IList mstCardGradePattern = NetworkTask<Card>.instance.getMstCardGradePatterns();
		IDictionary mst = Misc.recordSearch (mstCardGradePattern, "mst_card_grade_pattern_id", mstCardGradePatternId);
		//増加値の初期化
		int gainLevel = 0;
		int gainAttack = 0;
		int gainCritical = 0;
		int gainCost = 0;

		if (mst != null) {
			// Gains add once per grade from CARD_GRADE_NORMAL_LIMIT (6) up to gradeMax exclusive:
			// gradeMax 10 with gain_card_attack 5 gives 4 steps and 20 attack; gradeMax 6 or
			// below, or a missing pattern, gives zeros.
			for (int i = ViewCommonMono.CARD_GRADE_NORMAL_LIMIT; i < gradeMax; i++) {
				gainLevel += (int) (long) mst ["gain_max_card_level"];
				gainAttack += (int) (long) mst ["gain_card_attack"];
				gainCritical += (int) (long) mst ["gain_card_critical"];
				gainCost += (int) (long) mst ["gain_card_cost"];
			}
		}

		//上昇した数値を返す
		return new Dictionary<String, int> { {"gain_limit_level", gainLevel}, 
											 {"gain_limit_attack", gainAttack},
											 {"gain_limit_critical", gainCritical},
											 {"gain_limit_cost", gainCost} };
	}

	/// <summary>
	/// カードレアリティにて最大レベルを取得する
	/// </summary>
	/// <returns>取得判定に伴い返された最大レベルの結果</returns>
	public static int GetCardLevelMax (int cardRarelity) {
		int level = 0;

		// Ranks D to S map to 70, 75, 80, 85 and 90; any other value returns 0.
		switch (cardRarelity) {
		case (int) Def.RANK_LEVEL.D:
			level = CARD_LEVEL_NORMAL_LIMIT_D;
			break;
		case (int) Def.RANK_LEVEL.C:
			level = CARD_LEVEL_NORMAL_LIMIT_C;
			break;
		case (int) Def.RANK_LEVEL.B:
			level = CARD_LEVEL_NORMAL_LIMIT_B;
			break;
		case (int) Def.RANK_LEVEL.A:
			level = CARD_LEVEL_NORMAL_LIMIT_A;
			break;
		case (int) Def.RANK_LEVEL.S:
			level = CARD_LEVEL_NORMAL_LIMIT_S;
			break;
		}
		return level;
	}

	/// <summary>
	/// レアリティーパターンに伴い、レアリティー上昇値とその上昇値に伴う基本攻撃力をもとに限界突破増加リミット値（Attack）を算出する。
	/// </summary>
	/// <returns>限界突破増加リミット値（Attack）の結果</returns>
	public static int CalcLimitGainLevelAttackTotal(IDictionary mstCard, int gainGradeLimitLevelTotal){

		//カードレアリティ増加値
		int gainValue = 0;
		//現在カードレベル増加値
		int gainLevel = 0;

		IDictionary Pattern = NetworkTask<Pagedata>.instance.getMstDbConfigByPriority("gain_card_attack");

		// Without the gain_card_attack config the result is 0.
		if (Pattern == null) {
			return gainLevel;
		}

		// config_value is JSON keyed by rarity as a string; a rarity missing from it leaves
		// gainValue at 0.
		IDictionary jsonData = (IDictionary)Misc.decodeJson((string)Pattern["config_value"]);
		if (jsonData.Contains (mstCard ["card_rarelity"].ToString ())) {
			gainValue = (int)(long)jsonData [mstCard ["card_rarelity"].ToString ()];
		}

		//総計値をループで計算する
		for (int i = 0; i < gainGradeLimitLevelTotal; i++) {
			gainLevel += gainValue;
		}
		return gainLevel;
	}
}
