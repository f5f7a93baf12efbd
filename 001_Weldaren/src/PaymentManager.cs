/*
 * Runs the in-app gem purchase flow through dialogs under the scene's DialogPanel, using NGUI
 * buttons whose click handlers are added and removed as each step opens. GetPaymentList reads the
 * gold master records into ShopData and sets up the store kit. Once products are checked,
 * DidFinishedCheckProduct fetches the user's total payment and opens the age dialog. The chosen
 * age button goes into mSelectAge, and the agreement dialog leads to setPaymentDialog, which fills
 * the gem plates and disables any that would pass the monthly cap for that age. A plate tap calls
 * startPayment; the store's purchase result goes to the server through subFinishBuy before the
 * success dialog shows, and ShopData.data.flag.IsTransaction blocks a second purchase meanwhile.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Network;

public class PaymentManager : MonoBehaviour
{
	/// <summary>
	/// Error codes passed to setCommonDialog; each one picks both the message text and the handler
	/// attached to the OK button.
	/// </summary>
	private static int ERROR_TYPE_TIME_OUT = 1;
	private static int ERROR_TYPE_LIMIT_AMOUNT = 2;
	private static int ERROR_TYPE_CHECK_PRODUCT = 3;
	private static string ERROR_MESSAGE_TIME_OUT = "購入に時間がかかりすぎたため、\n処理を中断しました。\nもう一度最初からやり直してください。";
	private static string ERROR_MESSAGE_LIMIT_AMOUNT = "今月の購入上限に達しているため、\nこれ以上の購入はできません。\n購入制限は来月の1日に解除されます。";
	private static string ERROR_MESSAGE_CHECK_PRODUCT = "ジェムリストの取得に失敗しました。";
	private static string AGREE_MESSAGE = "保護者に同意をもらいましたか？";
	private static string CONFIRM_TRUTH = "年齢虚偽の場合、\nアカウントを停止することがあります。\n年齢は正しいですか？";
	/// <summary>
	/// Name of the age button pressed in the age dialog ("1", "2" or "3" from the loop in
	/// setConfirmAgeDialog); "1" and "2" select the 5000 and 20000 caps, and any other value has no
	/// cap.
	/// </summary>
	private string mSelectAge;
	/// <summary>
	/// Looked up lazily with GameObject.Find; Unity's overloaded == treats a destroyed object as
	/// null, so after a scene change the null checks find the new scene's panel again.
	/// </summary>
	private GameObject mDialogPanel;
	/// <summary>
	/// Total already paid, as read from NetworkTask&lt;Network.User&gt;.getTotalPayment; compared
	/// against the age caps both before the gem dialog opens and per plate.
	/// </summary>
	public long usedMoney;
	private GameObject mOkCancelDialog;
	private UILabel mOkCancelDialogMsg;
	private UILabel mOkCancelDialogTitle;
	/// <summary>
	/// URL held between SetUrlConfirm and ButtonConfirmOk, which opens it.
	/// </summary>
	private string mGoToUrl = null;
	/// <summary>
	/// Child path of the dialog hidden while the external-site confirmation is open, so
	/// ButtonConfirmOk and ButtonConfirmCancel can show it again.
	/// </summary>
	private string mBeforeSaveDialogPath = null;
	
	private void Start ()
	{
		// Keeps this component alive across scene loads, which is why dialog references are looked
		// up again rather than trusted.
		DontDestroyOnLoad (this);
	}
	
	public void GetPaymentList ()
	{
		
		// Gold master records from the page data; the cast yields null if the result is not a
		// List<object>.
		List<object> productGolds = NetworkTask <Pagedata>.instance.getMstGolds () as List<object>;
		
		// An empty but non-null list hides the gem plates and shows the no-items message; the
		// block below then runs with no records.
		if (productGolds != null && productGolds.Count <= 0) {
			ViewOffGemList ();
		}
		
		if (productGolds != null) {
			// Keeps only records whose terminal_type equals 1 as a long, so the boxed value must
			// be a long to match.
			List<object> productGoldsAndroid = Tools.Misc.recordSearches (productGolds, "terminal_type", (long)1) as List<object>;
			
			Dictionary<string,int> pIDAndGems = new Dictionary<string, int> ();
			foreach (Dictionary<string,object>productGold in productGoldsAndroid) {				
				// Gem count is charge plus free gold, e.g. 50 + 10 gives 60; Dictionary.Add throws
				// if two records share a product_id.
				pIDAndGems.Add ((string)productGold ["product_id"], (int)((long)productGold ["charge_gold_amount"] + (long)productGold ["free_gold_amount"]));
			}
			
			// Builds the ShopData entries before the store kit is set up, so setup sees the
			// product list.
			GetShopData (pIDAndGems);
			ShopData.setupFennefenStoreKit ();

		}
		
	
	}

	private void ViewOffGemList ()
	{
		if (mDialogPanel == null) {
			mDialogPanel = GameObject.Find ("DialogPanel");
		}

		// Unity's Transform converts to false when FindChild returns null, so a missing
		// BuyGemSelectDialog gives null and the method returns.
		GameObject mNoListDialog = (mDialogPanel.transform.FindChild ("BuyGemSelectDialog")) ? mDialogPanel.transform.FindChild ("BuyGemSelectDialog").gameObject : null;

		if (mNoListDialog == null) {
			return;
		}
				
		// Hides every child whose name starts with "GemPlate", leaving only the notice shown
		// below.
		for (int i = 0; i < mNoListDialog.transform.childCount; i++) {
			Transform gemplate = mNoListDialog.transform.GetChild (i);
			
			if (gemplate.gameObject.name.StartsWith ("GemPlate")) {
				gemplate.gameObject.SetActive (false);
			}
		}
		
		// Loads the message table before GetDictionary reads the "jp" text, the same order
		// setPaymentDialog uses.
		JsonManager.Create ("ShopMessage.json", "message");
		mNoListDialog.transform.FindChild ("AccountingClose/AccountingCloseText").GetComponent<UILabel> ().text = JsonManager.GetDictionary ("SHOP_ERROR_MSG_NO_BUY_ITEM") ["jp"].ToString ();
		mNoListDialog.transform.FindChild ("AccountingClose").gameObject.SetActive (true);
		
	}
   
	// ストアキット用の処理 
	public void GetShopData (Dictionary<string,int> productList)
	{

       
		// Reuses the existing list by clearing it, or initialises ShopData the first time, so
		// repeated calls do not duplicate entries.
		if (ShopData.data != null) {
			ShopData.data.info.Clear ();
		} else {
			ShopData.Init ();
		}
		
		foreach (KeyValuePair<string,int> info in productList)
		{ 
			// Price and Enable start at defaults; setPaymentDialog fills them from the store kit
			// when the dialog opens.
			ShopData.data.info.Add (new ShopData.Info{
				Product_id = info.Key,
				Enable = false,
				Price = 0,
				Gem_num = info.Value
			});
			
			// Sorts with ShopData.Info.Compare after every insert, so the list stays ordered
			// however many products are added.
			ShopData.data.info.Sort (ShopData.Info.Compare);
		}

	}
	
	 private void addGoldAmount(long addGold)
	{
		 // Sets the user's gold total to the given value; subFinishBuy passes the new total, not
		 // the increment.
		 NetworkTask<Network.User>.instance.setGoldAmount(addGold);
	}
	
	private string getShopProductList ()
	{
		string pView = "";
		
		// Builds a text dump of the product ids, e.g. two products "a" and "b" give
		// "productList(2):\n>>> [a],\n>>> [b],\n".
		pView = "productList(" + ShopData.data.ProductList.Count + "):\n";
		for (int i=0; i<ShopData.data.ProductList.Count; i++) {
			pView += ">>> [" + ShopData.data.ProductList [i] + "],\n";
		}
		
		return pView;
	}
	
 public void checkPaymentAmount()
	{
		
		// Runs the total-payment request as a coroutine; on success the age dialog opens with
		// usedMoney filled, and on failure nothing is shown.
		StartCoroutine (NetSequence.instance.getTotalPayment((success) =>
			{
				if(success)
				{	
					usedMoney = NetworkTask <Network.User>.instance.getTotalPayment();	
					setConfirmAgeDialog();	

				}
			}		
		));
	}
	
	/// <summary>
	/// Setups the confirm age dialog.
	/// </summary>
	public void setConfirmAgeDialog ()
	{
		if (mDialogPanel == null) {
			mDialogPanel = GameObject.Find ("DialogPanel");
			
		}

		GameObject mConfirmDialog = mDialogPanel.transform.FindChild ("AgeConfirmationDialog").gameObject;		
		
		if (mConfirmDialog == null) {
			return;
		}
		
		// Age buttons are named "1" to "3"; each one leads to setAgreeDialog, which reads the
		// pressed button's name through UIButton.current.
		for (int i=1; i<4; i++) {
			UIButton mConfirmDialogButton = mConfirmDialog.transform.FindChild (i.ToString ()).GetComponent<UIButton> ();
			EventDelegate.Add (mConfirmDialogButton.onClick, new EventDelegate.Callback (setAgreeDialog));			
		}

		UIButton mCancelConfirmDialogButton = mConfirmDialog.transform.FindChild ("ButtonCancel").GetComponent<UIButton> ();
		EventDelegate.Add (mCancelConfirmDialogButton.onClick, new EventDelegate.Callback (closeConfirmAgeDialog));

		if (!mConfirmDialog.activeSelf) {
			mConfirmDialog.SetActive (true);
		}

	}

	private void closeConfirmAgeDialog ()
	{
	      
		if (mDialogPanel == null) {
			mDialogPanel = GameObject.Find ("DialogPanel");
			
		}
		
		
		GameObject mConfirmDialog = mDialogPanel.transform.FindChild ("AgeConfirmationDialog").gameObject;	
				
		AudioToolkitRequest.PlaySE("CALLERO_SE_0002");
		
		mConfirmDialog.SetActive (false);	
		
		mDialogPanel.transform.FindChild ("BlackDialog").gameObject.SetActive (false);
		
		// In the Puzzle scene the continue dialog is shown again when the purchase flow is
		// abandoned; cancelAgreeDialog, cancelBuy and buttonCommonClose do the same.
		if (Application.loadedLevelName == "Puzzle") {
			GameObject mContinueDialog = mDialogPanel.transform.FindChild ("ContinueDialog").gameObject;
			mContinueDialog.SetActive (true);	
		}
		
	}

	/// <summary>
	/// Sets the payment dialog.
	/// </summary>
	public void setPaymentDialog ()
	{
		AudioToolkitRequest.PlaySE("CALLERO_SE_0001");

		//保護者同意ダイアログ
		GameObject mAgreeDialog = mDialogPanel.transform.FindChild ("DialogOnOkCancelDialog").gameObject;
		if (mAgreeDialog.activeSelf) {
			mAgreeDialog.SetActive (false);
		}
		// Reads the total cached by the earlier getTotalPayment request rather than asking the
		// server again.
		usedMoney = NetworkTask <Network.User>.instance.getTotalPayment();

		if (mDialogPanel == null) {
			mDialogPanel = GameObject.Find ("DialogPanel");
			
		}

		GameObject mConfirmDialog = mDialogPanel.transform.FindChild ("AgeConfirmationDialog").gameObject;
		if (mConfirmDialog.activeSelf) {
			mConfirmDialog.SetActive (false);
		}

		// Blocks the whole dialog once the total passes 4900 for age "1" or 19900 for age "2"; a
		// cheaper plate may still fit under the per-plate caps of 5000 and 20000 below.
		if (mSelectAge == "1") {
			if (usedMoney > 4900) {
				setCommonDialog (ERROR_TYPE_LIMIT_AMOUNT);
				return;
			}
		} else if (mSelectAge == "2") {
			if (usedMoney > 19900) {
				setCommonDialog (ERROR_TYPE_LIMIT_AMOUNT);
				return;
			}
		}
		
		GameObject mGemSelect = mDialogPanel.transform.FindChild ("BuyGemSelectDialog").gameObject;	

		if (mDialogPanel == null) {
			return;
		}

		if (mGemSelect == null) {
			return;
		}

		// 購入可能な物を取得
		for (int i=0; i < ShopData.data.ProductList.Count; i++) {
			// Pairs ProductList[i] with info[i] by position, so both lists must hold the products
			// in the same order.
			ShopData.data.info [i].Enable = FennefenStoreKit.IsProductEnable (ShopData.data.ProductList [i]);
			ShopData.data.info [i].Price = FennefenStoreKit.GetProductPrice (ShopData.data.ProductList [i]);

			// Plate names are "GemPlate0" plus a one-based index, e.g. i = 0 gives "GemPlate01";
			// startPayment reverses this from the last character.
			string gemPlateName = "GemPlate0" + (i + 1).ToString ();
			
			
			JsonManager.Create ("ShopMessage.json", "message");
			string msg1 = JsonManager.GetDictionary ("SHOP_MSG_GEM_BUYGEMDIALOG_14") ["jp"].ToString ();

			UILabel mGemText = mGemSelect.transform.FindChild (gemPlateName + "/Gem").GetComponent<UILabel> (); 
			mGemText.text = msg1;
			
			UILabel mGemNumTexts = mGemSelect.transform.FindChild (gemPlateName + "/GemVer").GetComponent<UILabel> (); 
			mGemNumTexts.text = ShopData.data.info [i].Gem_num.ToString ();

			UILabel mGemPriceTexts = mGemSelect.transform.FindChild (gemPlateName + "/PriceVer").GetComponent<UILabel> (); 
			mGemPriceTexts.text = ShopData.data.info [i].Price.ToString ();

			UILabel mGemPulsTexts = mGemSelect.transform.FindChild (gemPlateName + "/Puls").GetComponent<UILabel> (); 
			// Bonus over one gem per base-price unit, using info[0] as the base: with base price
			// 120, a 600 plate with 6 gems gives ratio 5, 6 / 5 * 100 = 120, minus 100, shown as
			// "+20%".
			mGemPulsTexts.text = "+" + ((int)Math.Round(ShopData.data.info [i].Gem_num / ((float)ShopData.data.info [i].Price / (float)ShopData.data.info [0].Price) * 100.0f) - 100) + "%";

			UIButton mGemPlatesButton = mGemSelect.transform.FindChild (gemPlateName).GetComponent<UIButton> (); 
			

			// 購入制限の警告表示
			GameObject mLimittedAmountsTexts = mGemSelect.transform.FindChild (gemPlateName + "/Disable").gameObject;	

			// The Disable overlay is reset every time the dialog opens, then shown when this
			// plate's price would take the total past the age cap.
			mLimittedAmountsTexts.SetActive (false);
			
			if (mSelectAge == "1") {
				// Example for age "1": used 4800 plus price 120 is 4920, so the plate stays
				// buyable; plus price 480 is 5280, so it is disabled.
				if (usedMoney + (ShopData.data.info [i].Price) > 5000) {
					mLimittedAmountsTexts.SetActive (true);
					// Skipping here leaves the plate without a startPayment handler, so a disabled
					// plate cannot start a purchase.
					continue;
				}
			} else if (mSelectAge == "2") {
				if (usedMoney + (ShopData.data.info [i].Price) > 20000) {
					mLimittedAmountsTexts.SetActive (true);
					continue;
				}
			}
			
			EventDelegate.Add (mGemPlatesButton.onClick, new EventDelegate.Callback (startPayment));
		}
		
		UIButton mCancelButton = mGemSelect.transform.FindChild ("ButtonCancel").GetComponent<UIButton> (); 	
		EventDelegate.Add (mCancelButton.onClick, new EventDelegate.Callback (cancelBuy));
	
		UIButton mComButton = mGemSelect.transform.FindChild ("ButtonNote1").GetComponent<UIButton> (); 	
		EventDelegate.Add (mComButton.onClick, new EventDelegate.Callback (ButtonSpecifiedComm));

		// Only the first note button is offered in this dialog; ButtonNote2 is hidden.
		mGemSelect.transform.FindChild ("ButtonNote2").gameObject.SetActive (false);

		mGemSelect.SetActive (true);
		
	}

	public void ShopDialogSetSetActive (string DialogPath, bool status)
	{
		// DialogPath is a child path relative to DialogPanel, such as "BuyGemSelectDialog".
		Transform tfForDialog = mDialogPanel.transform.FindChild (DialogPath);
		tfForDialog.gameObject.SetActive (status);
	}

	public void ButtonSpecifiedComm()
	{
		AudioToolkitRequest.PlaySE("CALLERO_SE_0001");

		// The config record's "config_value" field holds the URL that SetUrlConfirm shows and
		// ButtonConfirmOk opens.
		Dictionary<string,object> mURLData = GetURLData ("SpecifiedCommURL");
		
		// Records which dialog to bring back after the external-site confirmation closes,
		// whichever way it closes.
		mBeforeSaveDialogPath = "BuyGemSelectDialog";

		ShopDialogSetSetActive (mBeforeSaveDialogPath, false);

		SetUrlConfirm ((string)mURLData ["config_value"]);

	}

	public void ButtonSettlement()
	{
		AudioToolkitRequest.PlaySE("CALLERO_SE_0001");

		Dictionary<string,object> mURLData = GetURLData ("SettlementURL");

		mBeforeSaveDialogPath = "BuyGemSelectDialog";

		ShopDialogSetSetActive (mBeforeSaveDialogPath, false);

		SetUrlConfirm ((string)mURLData ["config_value"]);
	}



	private Dictionary<string,object> GetURLData (string configKey)
	{
		//URL取得
		Dictionary<string,object>  mURLDatas;
		mURLDatas = NetworkTask<Pagedata>.instance.getMstDbConfigByPriority (configKey) as Dictionary<string,object>;
		return mURLDatas;
	}


	/// <summary>
	/// Reuses the OK/Cancel dialog from the parental-consent step as a confirmation before leaving
	/// the app for an external URL.
	/// </summary>
	public void SetUrlConfirm (string url)
	{
		

		
			// 確認ダイアログ
		if (mOkCancelDialog == null) {
				mOkCancelDialog = mDialogPanel.transform.FindChild ("DialogOnOkCancelDialog").gameObject;
			}
			
			
			mOkCancelDialogTitle = mOkCancelDialog.transform.FindChild ("CommonWindow/TiltleBg/HeaderText").GetComponent<UILabel> ();
			mOkCancelDialogMsg = mOkCancelDialog.transform.FindChild ("CommonWindow/TiltleBg/Message").GetComponent<UILabel> ();
			
			mOkCancelDialogTitle.text = "確認";	
			mOkCancelDialogMsg.text = "外部サイトへ移動します。" + Environment.NewLine + "よろしいですか？";
		mGoToUrl = url;
		mOkCancelDialog.SetActive (true);
		
		UIButton mConfirmDialogButton = mOkCancelDialog.transform.FindChild ("ButtonOk").GetComponent<UIButton> ();
		UIButton mCancelConfirmDialogButton = mOkCancelDialog.transform.FindChild ("ButtonCancel").GetComponent<UIButton> ();	
		
		// The same two buttons also serve setAgreeDialog, so that flow's handlers are removed
		// before this flow's are added; setAgreeDialog does the reverse.
		EventDelegate.Remove (mConfirmDialogButton.onClick, new EventDelegate.Callback (setPaymentDialog));
		EventDelegate.Remove (mCancelConfirmDialogButton.onClick, new EventDelegate.Callback (cancelAgreeDialog));
		
		EventDelegate.Add (mConfirmDialogButton.onClick, new EventDelegate.Callback (ButtonConfirmOk));
		EventDelegate.Add (mCancelConfirmDialogButton.onClick, new EventDelegate.Callback (ButtonConfirmCancel));
			
	}


	public void ButtonConfirmOk()
	{
		AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
	
		// Opens the stored URL, then restores the dialog saved in mBeforeSaveDialogPath.
		Application.OpenURL(mGoToUrl);	
		mOkCancelDialog.SetActive(false);

		ShopDialogSetSetActive(mBeforeSaveDialogPath,true);

	}

	public void ButtonConfirmCancel()
	{

		AudioToolkitRequest.PlaySE("CALLERO_SE_0002");

		mOkCancelDialog.SetActive(false);
		ShopDialogSetSetActive(mBeforeSaveDialogPath,true);
	}
	
	/// <summary>
	/// Starts the payment.
	/// </summary>
	private void startPayment ()
	{
		
		
		// Turns the plate name into an index from its last digit, e.g. "GemPlate03" gives 3 - 1 =
		// 2; this reads one digit only, so it matches the names built in setPaymentDialog for up
		// to nine plates.
		int pressIndex = int.Parse (UIButton.current.name.Substring (UIButton.current.name.Length - 1, 1)) - 1;
		
		// 購入手続き中のフラグがオンの場合は何もしない
		if (ShopData.data.flag.IsTransaction) {
			return;
		}
		
		// 購入手続きが出来ない場合は何もしない
		if (!FennefenStoreKit.CanPurchase ()) {
			return;
		}
		
		// The flag is set before Buy so that a second tap during the store call returns early.
		ShopData.data.flag.IsTransaction = true;
		
		
		string pID = ShopData.GetProductFromID (pressIndex);

		FennefenStoreKit.Buy (pID);
		
	}
	
	private void CommonOkDialogSetting (bool puzzle)
	{

		if (mDialogPanel == null) {
			mDialogPanel = GameObject.Find ("DialogPanel");
			
		}
		
		
		GameObject mCommonOk = mDialogPanel.transform.FindChild ("CommonOkDialog").gameObject;
		
		
		mCommonOk.SetActive (true);
		UIButton mOkButton = mCommonOk.transform.FindChild ("ButtonOk").gameObject.GetComponent<UIButton> ();	
		
		// In the Puzzle scene, closing the success dialog also resumes the mission; elsewhere it
		// only closes.
		if (puzzle) {
			EventDelegate.Add (mOkButton.onClick, new EventDelegate.Callback (onCommonOKDialogCloseAndPuzzleRestart));
		} else {
			EventDelegate.Add (mOkButton.onClick, new EventDelegate.Callback (onCommonOKDialogCloseOnly));
		}	
		
	}
	
		
	public void onCommonOKDialog ()
	{
		AudioToolkitRequest.PlaySE("CALLERO_SE_0001");

		
		if (mDialogPanel == null) {
			mDialogPanel = GameObject.Find ("DialogPanel");
			
		}
		
		
		GameObject mCommonOk = mDialogPanel.transform.FindChild ("CommonOkDialog").gameObject;
		
		
		
		UIButton mOkButton = mCommonOk.transform.FindChild ("ButtonOk").gameObject.GetComponent<UIButton> ();	
		// Reloads whatever scene is currently loaded, through SceneResources.ChangeScene.
		EventDelegate.Remove (mOkButton.onClick, new EventDelegate.Callback (onCommonOKDialog));
		
		
		
		GameObject objSceneResources = GameObject.Find ("SceneResources");
		SceneResources sResources = objSceneResources.GetComponent (typeof(SceneResources)) as SceneResources;
		
		sResources.ChangeScene (Application.loadedLevelName );
	}
	
	public void onCommonOKDialogCloseOnly ()
	{

		AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
		
		if (mDialogPanel == null) {
			mDialogPanel = GameObject.Find ("DialogPanel");
			
		}
		
		
		GameObject mCommonOk = mDialogPanel.transform.FindChild ("CommonOkDialog").gameObject;
		
		
		UIButton mOkButton = mCommonOk.transform.FindChild ("ButtonOk").gameObject.GetComponent<UIButton> ();	
		
		EventDelegate.Remove (mOkButton.onClick, new EventDelegate.Callback (onCommonOKDialogCloseOnly));
		
		mCommonOk.SetActive (false);
		
		// In the gacha scene, the lack-of-gems dialog is hidden and the scene reloaded after the
		// success dialog closes.
		if (Application.loadedLevelName == "GachaGacha") {
			if (mDialogPanel == null) {
				mDialogPanel = GameObject.Find ("DialogPanel");
				
			}
            mDialogPanel.transform.FindChild("LackGemDialog").gameObject.SetActive(false);
            
			
            SceneResources objSceneResources = GameObject.Find("SceneResources").GetComponent<SceneResources>();
            objSceneResources.ChangeScene("GachaGacha");
			
		}
		
		GameObject mBlackDialog = mDialogPanel.transform.FindChild ("BlackDialog").gameObject;
				
		if (mBlackDialog.activeSelf) {
			mBlackDialog.SetActive (false);
		}
		
		
	}
	
	public void onCommonOKDialogCloseAndPuzzleRestart ()
	{

		AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
		
		
		if (mDialogPanel == null) {
			mDialogPanel = GameObject.Find ("DialogPanel");
			
		}
		
		
		GameObject mCommonOk = mDialogPanel.transform.FindChild ("CommonOkDialog").gameObject;
		
		
		UIButton mOkButton = mCommonOk.transform.FindChild ("ButtonOk").gameObject.GetComponent<UIButton> ();	
		EventDelegate.Remove (mOkButton.onClick, new EventDelegate.Callback (onCommonOKDialogCloseOnly));
		
		mCommonOk.SetActive (false);
		
		GameObject mBlackDialog = mDialogPanel.transform.FindChild ("BlackDialog").gameObject;
		
		if (mBlackDialog.activeSelf) {
			mBlackDialog.SetActive (false);
		}
		
		// Resumes the puzzle through SignalEvent.missionContinue after the dialogs are closed.
		puzzleContinue ();
	}
		    
	public void setAgreeDialog ()
	{	
		AudioToolkitRequest.PlaySE("CALLERO_SE_0001");

		GameObject mConfirmDialog = mDialogPanel.transform.FindChild ("AgeConfirmationDialog").gameObject;
		// Stores the pressed age button's name; setPaymentDialog later reads it to choose the
		// spending cap.
		mSelectAge = UIButton.current.name;
		
		GameObject mOkDialog = mDialogPanel.transform.FindChild ("DialogOnOkCancelDialog").gameObject;
		
		UIButton mAgreeButton = mOkDialog.transform.FindChild ("ButtonOk").gameObject.GetComponent<UIButton> ();
		UIButton mCancelButton = mOkDialog.transform.FindChild ("ButtonCancel").gameObject.GetComponent<UIButton> ();
		
		
		UILabel mTitle = mOkDialog.transform.FindChild ("CommonWindow/TiltleBg/HeaderText").GetComponent<UILabel> ();
		UILabel mMessage = mOkDialog.transform.FindChild ("CommonWindow/TiltleBg/Message").GetComponent<UILabel> ();
		mTitle.text = "確認";
		// Ages "1" and "2" are asked about parental consent; any other age is asked to confirm the
		// age is true.
		if (long.Parse (mSelectAge) < 3) {
			mMessage.text = AGREE_MESSAGE;
		} else {
			mMessage.text = CONFIRM_TRUTH;
		}
		
		EventDelegate.Remove (mAgreeButton.onClick, new EventDelegate.Callback (ButtonConfirmOk));
		EventDelegate.Remove (mCancelButton.onClick, new EventDelegate.Callback (ButtonConfirmCancel));
		
		// OK on the consent question moves on to the gem selection dialog, and Cancel abandons the
		// purchase flow.
		EventDelegate.Add (mAgreeButton.onClick, new EventDelegate.Callback (setPaymentDialog));
		EventDelegate.Add (mCancelButton.onClick, new EventDelegate.Callback (cancelAgreeDialog));
		
		mConfirmDialog.SetActive (false);
		mOkDialog.SetActive (true);
		
		
	}
	
	public void cancelAgreeDialog ()
	{
		if (mDialogPanel == null) {
			mDialogPanel = GameObject.Find ("DialogPanel");
			
		}
		
		
		GameObject mAgreeDialog = mDialogPanel.transform.FindChild ("DialogOnOkCancelDialog").gameObject;
		AudioToolkitRequest.PlaySE("CALLERO_SE_0002");
		
		if (mAgreeDialog.activeSelf) {
			mAgreeDialog.SetActive (false);
		}
		
		if (Application.loadedLevelName == "Puzzle") {
			GameObject mContinueDialog = mDialogPanel.transform.FindChild ("ContinueDialog").gameObject;
			mContinueDialog.SetActive (true);
		}
		
		mDialogPanel.transform.FindChild ("BlackDialog").gameObject.SetActive (false);
	}
	
	/// <summary>
	/// Cancels the buy.
	/// </summary>
	public void cancelBuy ()
	{
		
		
		if (mDialogPanel == null) {
			mDialogPanel = GameObject.Find ("DialogPanel");
			
		}
		
		AudioToolkitRequest.PlaySE("CALLERO_SE_0002");
		
		GameObject mPaymentDialog = mDialogPanel.transform.FindChild ("BuyGemSelectDialog").gameObject;
		
		
		if (mPaymentDialog.activeSelf) {
			mPaymentDialog.SetActive (false);
		}
		
		if (Application.loadedLevelName == "Puzzle") {
			GameObject mContinueDialog = mDialogPanel.transform.FindChild ("ContinueDialog").gameObject;
			mContinueDialog.SetActive (true);
		}
		
		mDialogPanel.transform.FindChild ("BlackDialog").gameObject.SetActive (false);
		
		
		
	}

	private void buttonCommonOkDialog ()
	{	
		// Closes the error dialog first, then goes to the Title scene; only the timeout error uses
		// this handler.
		buttonCommonClose ();
		GameObject objSceneResources = GameObject.Find ("SceneResources");
		
		SceneResources sResources = objSceneResources.GetComponent (typeof(SceneResources)) as SceneResources;	
		sResources.ChangeScene ("Title");
	}
	
	private void buttonCommonClose ()
	{

		if (mDialogPanel == null) {
			mDialogPanel = GameObject.Find ("DialogPanel");
			
		}
		
		
		GameObject mCommonOk = mDialogPanel.transform.FindChild ("CommonOkDialog").gameObject;
		AudioToolkitRequest.PlaySE("CALLERO_SE_0002");
		
		
		if (mCommonOk.activeSelf) {
			UIButton mCommonOkButton = mCommonOk.transform.FindChild ("ButtonOk").GetComponent<UIButton> (); 
			
			// Removes this handler from the OK button only while the dialog is active, then hides
			// the dialog.
			EventDelegate.Remove (mCommonOkButton.onClick, new EventDelegate.Callback (buttonCommonClose));
			mCommonOk.SetActive (false);	
		}
		
		if (Application.loadedLevelName == "Puzzle") {
			GameObject mContinueDialog = mDialogPanel.transform.FindChild ("ContinueDialog").gameObject;
			mContinueDialog.SetActive (true);
		}
		
		mDialogPanel.transform.FindChild ("BlackDialog").gameObject.SetActive (false);
			
	}
	
	
	/// <summary>
	/// OKエラーダイアログ表示
	/// </summary>
	/// <param name='errorType'>
	/// Error type.
	/// </param>
	private void setCommonDialog (int errorType)
	{
		if (mDialogPanel == null) {
			mDialogPanel = GameObject.Find ("DialogPanel");
		}
		
		// Hides the gem selection dialog so the error dialog is the one shown.
		GameObject payMentDialog = mDialogPanel.transform.FindChild ("BuyGemSelectDialog").gameObject;
		
		if (payMentDialog.activeSelf) {
			payMentDialog.SetActive (false);
		}
		
		GameObject cmnOkDialog = mDialogPanel.transform.FindChild ("CommonOkDialog").gameObject;  //共通エラーダイアログ参照
		UILabel dlgTitle = cmnOkDialog.transform.FindChild ("CommonWindow/TiltleBg/HeaderText").GetComponent<UILabel> ();
		
		if (dlgTitle != null) {
			dlgTitle.text = "ERROR";
		}

		UILabel dlgMsg = cmnOkDialog.transform.FindChild ("Message").GetComponent<UILabel> ();
		UIButton dlgOkButton = cmnOkDialog.transform.FindChild ("ButtonOk").gameObject.GetComponent<UIButton> ();	
		
		// Timeout leads to the Title scene when OK is pressed; the purchase-cap and product-check
		// errors only close the dialog.
		if (errorType == ERROR_TYPE_TIME_OUT) {
			if (dlgMsg != null) {
				dlgMsg.text = ERROR_MESSAGE_TIME_OUT;
			}
			
			EventDelegate.Add (dlgOkButton.onClick, new EventDelegate.Callback (buttonCommonOkDialog));
			
		} else if (errorType == ERROR_TYPE_LIMIT_AMOUNT) {
			if (dlgMsg != null) {
				dlgMsg.text = ERROR_MESSAGE_LIMIT_AMOUNT;
			}
			
			EventDelegate.Add (dlgOkButton.onClick, new EventDelegate.Callback (buttonCommonClose));
			
		} else if (errorType == ERROR_TYPE_CHECK_PRODUCT) {
			if (dlgMsg != null) {
				dlgMsg.text = ERROR_MESSAGE_CHECK_PRODUCT;
			}
			
			EventDelegate.Add (dlgOkButton.onClick, new EventDelegate.Callback (buttonCommonClose));
			
		}
		
		cmnOkDialog.SetActive (true);
	}
    
	/// <summary>
	/// Shows the timeout error once more than timeOut seconds (10 by default) have passed since
	/// requestTime; it does not stop the request, so the polling loop keeps waiting for it.
	/// </summary>
	private void waitResponce (WWW www, float requestTime, float timeOut = 10.0f)
	{
		if (timeOut < Time.time - requestTime) {
			
			// オーバー
			setCommonDialog (ERROR_TYPE_TIME_OUT);

		}
	}

	private IEnumerator subFinishBuy (Dictionary<string,object> rParameter, System.Action<bool> completeEvent = null)
	{
		
		float requestTime = Time.time;
		
		// Posts the receipt parameters to the payment endpoint on the host and port from
		// NetworkCommon, with the common key from Auth.
		WWW www = Tools.Misc.postRequestNormal ("http://" + NetworkCommon.getHost () + ":" + NetworkCommon.getHttpPort () + "/gold/android_payment", rParameter, NetworkTask<Auth>.instance.getCommonKey ());        
		
		// Yields one frame at a time until the request finishes, checking for a timeout each
		// frame.
		while (!www.isDone) {
			waitResponce (www, requestTime);
			yield return 0;
		}
		
		var wwwData = MiniJSON.Json.Deserialize (www.text) as Dictionary<string,object>;
		
		if (www.error != null) {
			completeEvent (false);
			yield break;
		}
		
		// Outside the Puzzle scene the local gold total and the top-menu gem label are updated
		// from the response's "add" field; in Puzzle they are left unchanged here.
		if (Application.loadedLevelName != "Puzzle") {
			if (wwwData != null) {
                // New total is current gold plus the amount granted, e.g. 300 + 60 = 360, which
                // then becomes the user's gold amount.
                long afterGold = Network.NetworkTask<Network.User>.instance.getGoldAmount() + (long)wwwData["add"];
                addGoldAmount(afterGold);

                GameObject TopMenu = GameObject.Find("UI Root/TopAnchor/TopMenu/Jewel").gameObject;
                if (TopMenu != null)
                {
                    TopMenu.GetComponent<UILabel>().text = afterGold.ToString();
                }	
			}
		}

		completeEvent (true);
	}

	/// <summary>
	/// Ons the finished check product.
	/// </summary>
	/// <param name='info'>
	/// Info.
	/// </param>
	public void DidFinishedCheckProduct (string info)
	{

		// 成功フラグ
		ShopData.successCheckProduct ();
	
		
		if (mDialogPanel == null) {
			mDialogPanel = GameObject.Find ("DialogPanel");
		}
		
		
		// Hides the loading dialog if it is showing before the payment-total request starts.
		GameObject mLDialog = mDialogPanel.transform.FindChild ("LoadingDialog").gameObject;
		
		if (mLDialog != null && mLDialog.activeSelf) {
			mLDialog.SetActive (false);
		}
		
		// Starts the age and limit flow only after products have been checked successfully.
		checkPaymentAmount();
		
	}
	
	/// <summary>
	/// Ons the failed check product.
	/// </summary>
	/// <param name='info'>
	/// Info.
	/// </param>
	public void DidFailedCheckProduct (string info)
	{
		
		setCommonDialog (ERROR_TYPE_CHECK_PRODUCT);
		
	}
	
	/// <summary>
	/// Ons the finished in app purchase.
	/// </summary>
	/// <param name='info'>
	/// Info.
	/// </param>
	public void DidFinishedInAppPurchase (string info)
	{
		// The store result is a comma-separated line: field 0 is the platform, 1 the product id, 2
		// the value passed to FinishBuy, 3 the signature, and 4 to 9 the receipt parts.
		string[] parsed_info = CsvPerser.decodeLine (info);
		string signature;
		string receiptBase64;

		int iReceiptIndex = 0;

		//receiptの位置を特定する(20140710変更)
		for (int i = 0; i < 4; i++) {
			// Each pass searches from one past the last match, so after four passes this holds the
			// index of the fourth comma, where the receipt begins.
			iReceiptIndex = info.IndexOf (',', iReceiptIndex + 1);
		}

		signature = parsed_info [3];

		//receiptの開始位置までを除去する
		string receiptWithoutDelim = info.Remove (0, iReceiptIndex + 1);
		// Base64変換
		receiptBase64 = Convert.ToBase64String (System.Text.Encoding.UTF8.GetBytes (receiptWithoutDelim));

		
		
		// Only "ios" and "android" are accepted; anything else is treated as a failed purchase,
		// which clears the transaction flag.
		if (parsed_info [0] != "ios" && parsed_info [0] != "android") {
			// 失敗とみなしてエラー処理
			DidFailedInAppPurchase ("SKErrorUnknown");
			return;
		}
		
		
		string receiptData;
        // Rebuilds the receipt from fields 4 to 9, putting fields 5 and 6 back in double quotes.
        receiptData = parsed_info[4] + ",\"" + parsed_info[5] + "\",\"" + parsed_info[6] + "\"," + parsed_info[7] + "," + parsed_info[8] + "," + parsed_info[9];

		
		
		Dictionary<string, object>  rParameter = new Dictionary<string,object> (){
			{ "s", NetworkTask<Auth>.instance.getSessionKey ()},
			{ "product_id", parsed_info [1]},
			{ "receipt", receiptData},
			{ "signature", signature},
		};
		
		// Only a successful server call completes the store purchase, closes the gem dialog and
		// clears the transaction flag.
		StartCoroutine (subFinishBuy (rParameter, (success) => {
			if (success) {
				// 購入完了を通知する
				FennefenStoreKit.FinishBuy (parsed_info [2]);

				if (mDialogPanel == null) {
					mDialogPanel = GameObject.Find ("DialogPanel");
					
				}

				GameObject mPaymentDialog = mDialogPanel.transform.FindChild ("BuyGemSelectDialog").gameObject;


				if (mPaymentDialog.activeSelf) {
					mPaymentDialog.SetActive (false);

					SingletonMonoBehaviour<LogManager>.instance.d("############## mDialogPanelGem OFF 7 ##############");
				}

				
				ShopData.data.flag.IsTransaction = false;
				
				// Sets up the OK button's close handler for the current scene before the title and
				// message are changed below.
				CommonOkDialogSetting (Application.loadedLevelName == "Puzzle");
				
				GameObject pAlert = mDialogPanel.transform.FindChild ("CommonOkDialog").gameObject;							
				
				pAlert.transform.FindChild ("CommonWindow/TiltleBg/HeaderText").GetComponent<UILabel> ().text = "ジェム購入";
				pAlert.transform.FindChild ("Message").GetComponent<UILabel> ().text = "ジェムを購入しました"; 
			}
		}));

		
	}
	
	/// <summary>
	/// Commons the ok button.
	/// </summary>
	public void CommonOkButton ()
	{
		
		GameObject mCommonOk = mDialogPanel.transform.FindChild ("CommonOkDialog").gameObject;
		UIButton mOkButton = mCommonOk.transform.FindChild ("ButtonOk").GetComponent<UIButton> ();
		EventDelegate.Remove (mOkButton.onClick, new EventDelegate.Callback (CommonOkButton));
		
		mCommonOk.SetActive (false);
		
	}
	
	private void puzzleContinue ()
	{
		// Finds the puzzle event object by its full hierarchy path and continues the mission
		// through its SignalEvent.
		GameObject objctEvent = GameObject.Find ("RootCharacter/EventPositionControl/Event");
		SignalEvent sEvent = objctEvent.GetComponent (typeof(SignalEvent)) as SignalEvent;
		sEvent.missionContinue ();
	}
	
	/// <summary>
	/// Ons the failed in app purchase.
	/// </summary>
	/// <param name='info'>
	/// Info.
	/// </param>
	public void DidFailedInAppPurchase (string info)
	{
		// A failed purchase only clears the transaction flag, so the player can tap a plate again.
		ShopData.data.flag.IsTransaction = false;
	}
	
	// Update is called once per frame
	private void Update ()
	{

	}
	
	private void Awake ()
	{
	}
}
