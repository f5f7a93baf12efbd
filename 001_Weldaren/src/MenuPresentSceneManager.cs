/*
 * Shows the player's present box as a scrollable list of plates and lets the player receive one
 * present or all of them at once. Start finds the scene objects, wires the buttons and runs
 * LoadPresent, which fetches the boxes from the server and passes them to setPresentPlate. That
 * method builds one plate per unexpired box and stores the data needed to receive it in
 * mPresentDataAll, keyed by the plate's name. A plate press or the bulk button locks input through
 * mButtonSwitch, then setReceiptDialog sends the receive request, picks a result or limit-warning
 * message and opens the OK dialog. Closing that dialog destroys every plate and runs LoadPresent
 * again; the rebuild unlocks input.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Tools;
using Network;

public class MenuPresentSceneManager : MonoBehaviour {

	private SceneResources mSceneResources = null;

	private GameObject mPresentListFrame = null;

	private GameObject mGridPresentPlate = null;
	
	/// <summary>
	/// Parent of the ticker object found in Start; the ticker text itself arrives later from
	/// SetTickerMessage.
	/// </summary>
	private GameObject mBottomAnchorFrame = null;	
	private GameObject mTickerFrame = null;
	/// <summary>
	/// Stays null until the ticker coroutine finishes, so Update passes null to the ticker label
	/// for the first frames.
	/// </summary>
	private string mTickerText = null;

	private GameObject mDialogPanel = null;
	private GameObject mLoadingDialog = null;
	private GameObject mCommonOkDialog = null;
	private GameObject mCommonOkCancelDialog = null;

	/// <summary>
	/// Set once the return button has requested the scene change, so repeated presses do not
	/// request it again.
	/// </summary>
	private bool mPressButton = false;

	/// <summary>
	/// Gate shared by the plate and bulk-receive buttons. A press sets it to false and only the end
	/// of setPresentPlate sets it back to true. If a reload's box fetch fails, setPresentPlate
	/// never runs and the buttons stay locked.
	/// </summary>
	private bool mButtonSwitch = true;

	/// <summary>
	/// Static, so it is shared by every instance and outlives the scene. Start resets it to false
	/// before the first delay runs. While it is false the back/home/menu key handling does nothing.
	/// </summary>
	private static bool mButtonProvision;
	private const float PROVISION_WAIT = 0.5f;

	private UIButton mNowButton = null;
	private UnityEngine.Object mResPlate = null;
	/// <summary>
	/// Every plate instantiated by setPresentPlate, kept so onPressDialogButton can destroy them
	/// all before reloading. An empty list means there is nothing to receive.
	/// </summary>
	private List<GameObject> mNowObject = null;

	/// <summary>
	/// Box ids of the unexpired boxes shown as plates, in plate order; setPresentPlate copies them
	/// into mBoxIds for the bulk receive request.
	/// </summary>
	private List<long> mBoxIdList = new List<long>();
	private long[] mBoxIds = null;

	/// <summary>
	/// Copy of one plate's entry from mPresentDataAll, filled by AddSelectPresentData and read by
	/// the parameterless isHoldingPresent and by the single-receive branch of setReceiptDialog.
	/// </summary>
	private Dictionary<string, object> mSelectPresentData = null;
	/// <summary>
	/// Keyed by plate name ("00", "01", …). Each value holds box_id, box_type, mst_item_id,
	/// item_amount, max_item_amount, gold_amount and end_at.
	/// </summary>
	private Dictionary<string, Dictionary<string, object>> mPresentDataAll = null;

	private const int MAX_DISPLAY_PRESENT = 20;

	/// <summary>
	/// setPresentIcon maps each value to a child object under the plate's IconPos. The values
	/// travel through int in the IconType parameter and are cast back.
	/// </summary>
	private enum ICON_TYPE {
		SkillIcon = 0,
		SkillItemIcon = 1,
		ItemIcon = 2,
		SpItemIcon = 3,
		GemIcon = 4,
		CoinIcon = 5,
		LogoIcon = 6,
		CharaIcon = 7,
		FriendIcon = 8
	}

	private const int RECEIVE_TYPE_LOGINBOARD  = 4;
	private const int RECEIVE_TYPE_WELDAREN     = 5;
	private const int RECEIVE_TYPE_FULL        = 6;
	private const int RECEIVE_TYPE_ARENA_RANKING = 7;
	private const int RECEIVE_TYPE_COLLECTION   = 8;
	private const int RECEIVE_TYPE_ARENA_DAN    = 9;
	private const int RECEIVE_TYPE_MISSION_RANKING = 10;
	private const int RECEIVE_TYPE_FULL_POWER_UP_ITEM = 11;

	/// <summary>
	/// Upper limit on gems used both for the plate's max count and for the overflow warnings.
	/// </summary>
	private const int MAX_GEM = 9999;

	/// <summary>
	/// setReceiptDialog warns when the player already holds this many unused power-up items before
	/// receiving another.
	/// </summary>
	private const int MAX_POWER_UP_ITEM = 20;
	
	/// <summary>
	/// Refreshes the ticker label every frame and polls the back/home/menu keys.
	/// </summary>
	void Update(){
		if (mTickerFrame != null) {
			ViewCommon.setTickerLabel(mTickerFrame, mTickerText);
		}
		AndroidCallBackReturnButton();
	}

	/// <summary>
	/// Called once by Unity. It must run before any button handler, because those handlers use the
	/// objects and collections created here.
	/// </summary>
	void Start () {
		// SceneResources
		mSceneResources = GameObject.Find("SceneResources").GetComponent(typeof(SceneResources)) as SceneResources;

		mNowObject = new List<GameObject>();
				
		mPresentListFrame = this.gameObject.transform.FindChild("PresentList").gameObject;

		mGridPresentPlate = mPresentListFrame.transform.FindChild("WindowNews/ScrollView/GridPresentPlate").gameObject;

		mBottomAnchorFrame = GameObject.Find("BottomAnchor").gameObject;
		
		mTickerFrame = mBottomAnchorFrame.transform.FindChild("BottomManu/Ticker").gameObject;

		mDialogPanel = GameObject.Find("DialogPanel").gameObject;
		
		mLoadingDialog = mDialogPanel.transform.FindChild("LoadingDialog").gameObject;
		mCommonOkDialog = mDialogPanel.transform.FindChild("CommonOkDialog").gameObject;
		mCommonOkCancelDialog = mDialogPanel.transform.FindChild("CommonOkCancelDialog").gameObject;

		mResPlate = Resources.Load("News/PresentPlate");

		// Starts the ticker text fetch for this scene, using the scene name as the message key.
		StartCoroutine(SetTickerMessage(Application.loadedLevelName));
		
		TopMenuHeader.CheckHint();
		
		mSelectPresentData = new Dictionary<string, object>();
		mPresentDataAll = new Dictionary<string, Dictionary<string, object>>();

		//一括受け取りボタン
		UIButton AllReceiveButton = mPresentListFrame.transform.FindChild("ButtonAllReceive").GetComponent<UIButton>();
		EventDelegate.Add(AllReceiveButton.onClick, onPressAllReceiveButton);

		//戻る
		GameObject ButtonRertunTopMenu = mPresentListFrame.transform.FindChild("ButtonReturnMenu").gameObject;
		// This adds a new UIButton to the return object, whereas the bulk-receive button uses its
		// existing UIButton.
		UIButton ReturnTopMenu = ButtonRertunTopMenu.AddComponent<UIButton>();
		EventDelegate.Add(ReturnTopMenu.onClick, onPressReturnButton);

		// Runs the first fetch and plate build. mButtonSwitch starts true, so the buttons accept
		// presses before the list arrives; with no plates yet, onPressAllReceiveButton only plays
		// its error sound.
		StartCoroutine(LoadPresent());
		mPressButton = false;
		mButtonProvision = false;
		// The back key is ignored for the first PROVISION_WAIT seconds of the scene.
		StartCoroutine(setButtonProvision(PROVISION_WAIT));
	}
	
	/// <summary>
	/// Runs the shared ticker coroutine to completion and then reads its last yielded value as the
	/// ticker string.
	/// </summary>
	private IEnumerator SetTickerMessage(String messageName)
	{
		// テロップロード
		IEnumerator coroutine = SingletonMonoBehaviour<ViewCommonMono>.instance.GetTickerMessage(messageName);
		yield return StartCoroutine(coroutine);
		// After the inner coroutine ends, Current still holds its last yielded object, which is
		// taken as the text.
		mTickerText = (String)coroutine.Current;
	}

	/// <summary>
	/// プレゼントの受取中かのチェック
	/// </summary>
	public bool isHoldingPresent(){
		// Compares the selected plate's end_at with the locally estimated server time. Only an
		// end_at strictly earlier than now counts as expired; an equal time still counts as held.
		// mSelectPresentData must already contain "end_at", which AddSelectPresentData copies in.
		DateTime serverTime = Tools.Misc.getPseudoServerTime();
		if (Convert.ToDateTime(mSelectPresentData["end_at"]).CompareTo(serverTime) == -1) {
			return false;
		}
		return true;
	}

	/// <summary>
	/// プレゼントの受取中かのチェック
	/// </summary>
	public bool isHoldingPresent(Dictionary<string, object> box){
		// Same test as the parameterless overload, but on a raw server box record rather than the
		// stored selection. setPresentPlate uses it to drop expired boxes.
		DateTime serverTime = Tools.Misc.getPseudoServerTime();
		if (Convert.ToDateTime(box["end_at"]).CompareTo(serverTime) == -1) {
			return false;
		}
		return true;
	}

	/// <summary>
	/// プレゼントの受取中かのまとめてチェック
	/// </summary>
	public bool isHoldingPresentAll(){
		// Returns false if any non-null box has expired. Null entries are skipped, and an empty
		// box list yields true.
		List<object> boxes = NetworkTask<Network.Box>.instance.getBoxes() as List<object>;
		bool rtn = true;
		foreach (Dictionary<string, object> box in boxes) {
			if (box == null) {
				continue;
			}
			bool result = isHoldingPresent(box);
			if (!result) {
				rtn = false;
			}
		}
		return rtn;
	}

	/// <summary>
	/// プレゼントのロード
	/// </summary>
	private IEnumerator LoadPresent() {
		Boolean next = false;
		Boolean getSuccess = false;

		// The callback only records the outcome; the flags are read after the fetch coroutine
		// returns.
		yield return StartCoroutine(SingletonMonoBehaviour<NetSequence>.instance.boxGet(delegate(bool success) {
			if(success){
				getSuccess = true;
				next = true;
			}else{
				next = true;
			}
		}, true));

		// Extra wait in case the callback has not yet set next when the fetch coroutine ends.
		while (next == false) {
			yield return null;
		}

		if(getSuccess){
			// The returned start time is passed to LoadingDialogOff, which needs it when hiding
			// the dialog.
			DateTime startDt = SingletonMonoBehaviour<ViewCommonMono>.instance.LoadingDialogOn(mLoadingDialog);

			List<object> boxes = NetworkTask<Network.Box>.instance.getBoxes() as List<object>;

			foreach (Dictionary<string, object> box in boxes) {
				if (box == null) {
					continue;
				}
				//Boxの期限切れチェック
				isHoldingPresent(box);
			}

			setPresentPlate(boxes);

			//ロードダイアログOFF
			yield return StartCoroutine(SingletonMonoBehaviour<ViewCommonMono>.instance.LoadingDialogOff(mLoadingDialog,startDt));
		}
		yield return null;
	}

	/// <summary>
	/// プレゼント受取用にプレゼント本体取得
	/// </summary>
	/// <returns>The present data.</returns>
	private IEnumerator GetPresentData() {
		yield return StartCoroutine(SingletonMonoBehaviour<NetSequence>.instance.boxGet(delegate(bool success) {
		}, true));
		yield break;
	}

	//プレゼント画面にあるプレートをセットする
	public void setPresentPlate(List<object> boxes) {
		mPresentDataAll.Clear();

		mBoxIdList.Clear();
		List<ICON_TYPE> IconType = new List<ICON_TYPE>();
		List<string> BannerName = new List<string>();
		int i = 0;

		List<object>  mstItems                        = NetworkTask<Network.Item>.instance.getMstItems() as List<object>;
		List<object>  mstFighters                     = NetworkTask<Network.Fighter>.instance.getMstFighters() as List<object>;
		List<object>  mstCards                        = NetworkTask<Network.Card>.instance.getMstCards() as List<object>;
		List<object>  mstFighterPowerUpItems          = NetworkTask<Network.Fighter>.instance.getMstFighterPowerupItems() as List<object>;
		// These holders are declared outside the loop, so a case that does not set one keeps the
		// value from an earlier box. For example, CARD, FIGHTER and power-up boxes leave
		// presentMaxCount as the last ITEM or GOLD box set it.
		Dictionary<string, object> itemData           = null;
		Dictionary<string, object> cardData           = null;
		Dictionary<string, object> fighterData        = null;
		Dictionary<string, object> fighterPowerUpData = null;
		Dictionary<string, object> fighterInData      = null;
		string presentName   = string.Empty;
		string presentUnit   = string.Empty;
		long presentCount    = 0;
		long presentMaxCount = 0;
		string file          = string.Empty;
		SkillPrefabInfo skillPrefabData     = null;

		foreach (Dictionary<string, object> box in boxes) {
			if (box == null) {
				continue;
			}

			if(isHoldingPresent (box) == false){
				continue;
			}
			// The box is added to the bulk-receive id list only after it has passed the expiry
			// check, so expired boxes are never sent.
			mBoxIdList.Add(Convert.ToInt64( box["box_id"]));

			// ボックスの種類を参照しメッセージを決める
			long boxType = Convert.ToInt64(box["box_type"]);
			switch(boxType) {
			case (long)MstManager.Box.Box.ITEM:
				// Looks up the item master record by the box's mst_item_id to get its name, cap,
				// unit and genre.
				itemData  = Tools.Misc.recordSearch(mstItems, "mst_item_id", (long)box["mst_item_id"]) as Dictionary<string, object>;
				presentName   = (string)itemData["item_name"];
				presentCount  = (long)box["item_amount"];
				presentMaxCount  = (long)itemData["max_item_amount"];
				presentUnit   = (string)itemData["unit_suffix"];
				// アイテムの種類で条件分岐させるために再度Dictnaryからタイプを取得
				if ((long)itemData["item_genre"] == (long)MstManager.Item.Genre.VARIETY) {		
					IconType.Add(ICON_TYPE.ItemIcon);
					BannerName.Add((string)itemData["item_file_name"]);
				} else {
					switch ((long)box["mst_item_id"]) {
					case (long)MstManager.Box.ItemId.COIN:
						IconType.Add(ICON_TYPE.CoinIcon);
						BannerName.Add(string.Empty);
						break;
					case (long)MstManager.Box.ItemId.FRIEND_POINT:
						IconType.Add(ICON_TYPE.FriendIcon);
						BannerName.Add(string.Empty);
						break;
					case (long)MstManager.Box.ItemId.SP_ITEM_1:
						IconType.Add(ICON_TYPE.SpItemIcon);
						BannerName.Add("SpItem01");
						break;
					case (long)MstManager.Box.ItemId.SP_ITEM_2:
						IconType.Add(ICON_TYPE.SpItemIcon);
						BannerName.Add("SpItem02");
						break;
					case (long)MstManager.Box.ItemId.SP_ITEM_3:
						IconType.Add(ICON_TYPE.SpItemIcon);
						BannerName.Add("SpItem03");
						break;
					case (long)MstManager.Box.ItemId.SP_ITEM_4:
						IconType.Add(ICON_TYPE.SpItemIcon);
						BannerName.Add("SpItem04");
						break;
					case (long)MstManager.Box.ItemId.SP_ITEM_5:
						IconType.Add(ICON_TYPE.SpItemIcon);
						BannerName.Add("SpItem05");
						break;
					case (long)MstManager.Box.ItemId.SP_ITEM_6:
						IconType.Add(ICON_TYPE.SpItemIcon);
						BannerName.Add("SpItem06");
						break;
					case (long)MstManager.Box.ItemId.SP_ITEM_7:
						IconType.Add(ICON_TYPE.SpItemIcon);
						BannerName.Add("SpItem07");
						break;
					default:
						IconType.Add(ICON_TYPE.LogoIcon);
						BannerName.Add(string.Empty);
						break;
					}
				}
				break;
			case (long)MstManager.Box.Box.GOLD:
				// Loads the shop message table so that the gem name and unit text can be read from
				// it. The receive-type messages further down reload TopMenuButtons.json before
				// they are used.
				JsonManager.Create("ShopMessage.json", "message", null);
				string name     = JsonManager.GetDictionary("SHOP_MSG_GEM_NAME")["jp"].ToString();
				string buyDialog = JsonManager.GetDictionary("SHOP_MSG_GEM_BUYGEMDIALOG_22")["jp"].ToString();
				presentName   = name;
				presentCount  = (long)box["gold_amount"];
				presentMaxCount  = MAX_GEM;
				presentUnit   = buyDialog;
				IconType.Add(ICON_TYPE.GemIcon);
				BannerName.Add(string.Empty);
				break;
			case (long)MstManager.Box.Box.CARD:
				cardData   = Tools.Misc.recordSearch(mstCards, "mst_card_id", (long)box["mst_card_id"]) as Dictionary<string, object>;
				// カードのプレハブをDictionaryに挿入する
				string file1 = ViewCommon.getCardPrefabName (cardData);
				BannerName.Add(file1);
				presentName   = (string)cardData["card_name"];
				presentCount  = 1;
				presentUnit   = string.Empty;

				//ここからプレートアイコン位置に設定するアイコンの種類を決める処理
				// カードの種類で条件分岐させるために再度Dictnaryからタイプを取得
				switch ((long)cardData["card_type"]) {
				case (long)MstManager.Box.CardType.SKILL:
					IconType.Add(ICON_TYPE.SkillIcon);
					break;
				case (long)MstManager.Box.CardType.SP:
					IconType.Add(ICON_TYPE.SkillItemIcon);
					break;
				case (long)MstManager.Box.CardType.PARTIAL:
					IconType.Add(ICON_TYPE.SkillItemIcon);
					break;
				case (long)MstManager.Box.CardType.ALL:
					IconType.Add(ICON_TYPE.SkillItemIcon);
					break;
				default:
					break;
				}
				// データ設定
				skillPrefabData = new SkillPrefabInfo(
					"BgR",
					Convert.ToInt64 (cardData ["mst_card_id"]),
					0,
					1,
					0,
					0,
					Convert.ToInt64 (cardData ["card_rarelity"]),
					Convert.ToInt64 (cardData ["card_attribute_main"]),
					String.Empty,
					0,
					0,
					BannerName[i],
					0);
				break;
			case (long)MstManager.Box.Box.FIGHTER:
				fighterData   = Tools.Misc.recordSearch(mstFighters, "mst_fighter_id", (long)box["mst_fighter_id"]) as Dictionary<string, object>;
				
				// A fighter's icon file is its file name with an "Ich" prefix, e.g. "Ich" + "abc"
				// gives "Ichabc".
				file = "Ich" + ((string)fighterData["fighter_file_name"]);
				presentName   = (string)fighterData["fighter_name"];
				presentCount  = 1;
				presentUnit   = string.Empty;
				IconType.Add(ICON_TYPE.CharaIcon);
				BannerName.Add(file);
				break;
			case (long)MstManager.Box.Box.FIGHTER_POWERUP_ITEM:
				// Resolved in two steps: the box's fighter_powerup_item_id finds the concrete item
				// in the box list, and that item's mst id finds the master record with the name
				// and file. fighterInData is also read later for the HP/ATK/DEF message.
				List<object>  fighterPowerUpInBox  = NetworkTask<Network.Fighter>.instance.getFighterPowerupItemsInBox() as List<object>;
				fighterInData      = Tools.Misc.recordSearch(fighterPowerUpInBox, "fighter_powerup_item_id", (long)box["fighter_powerup_item_id"]) as Dictionary<string, object>;

				fighterPowerUpData = Tools.Misc.recordSearch(mstFighterPowerUpItems, "mst_fighter_powerup_item_id", (long)fighterInData["mst_fighter_powerup_item_id"]) as Dictionary<string, object>;

				presentName   = (string)fighterPowerUpData["item_name"];
				presentCount  = 1;
				presentUnit   = string.Empty;
				IconType.Add(ICON_TYPE.ItemIcon);
				BannerName.Add((string)fighterPowerUpData["item_file_name"]);
				break;
			default:
				break;
			}
			//プレートの本体をインスタンス化
			GameObject GridPresentPlate = (GameObject)Instantiate (mResPlate);
			// The zero-padded index is the plate's name and its key in mPresentDataAll, e.g. i = 3
			// gives "03" and i = 120 gives "120".
			GridPresentPlate.name = string.Format ("{0:D2}", i);
			GridPresentPlate.transform.parent = mGridPresentPlate.transform;
			GridPresentPlate.transform.localScale = new Vector3 (1f, 1f, 1f);
			GridPresentPlate.transform.localPosition = new Vector3 (0f, 0f, 0f);
			setPresentIcon (GridPresentPlate, BannerName [i], (int)IconType [i], skillPrefabData);
			mGridPresentPlate.GetComponent<UIGrid>().repositionNow = true;

			//インスタンス化したプレートにイベントトリガーをセットする
			UIButton UIButton = GridPresentPlate.GetComponent<UIButton>();
			// Every plate shares one handler. The handler finds out which plate was pressed
			// through UIButton.current and the plate's name.
			EventDelegate.Add(UIButton.onClick, onPressPlateButton);
			
			// LogMessageを作る
			JsonManager.Create("TopMenuButtons.json", "message", null);
			UILabel UILableDayVar = GridPresentPlate.transform.FindChild("DayVar").GetComponent<UILabel>();
			// Fills the date template with the box's created_at month, day, hour and minute in
			// that order.
			UILableDayVar.text = string.Format (JsonManager.GetDictionary("TOP_MENU_PRESENT_MSG_DAY_VAR")["jp"].ToString(), Convert.ToDateTime (box ["created_at"]).Month, Convert.ToDateTime (box ["created_at"]).Day, Convert.ToDateTime (box ["created_at"]).Hour, Convert.ToDateTime (box ["created_at"]).Minute);
			UILabel UILableLabel = mPresentListFrame.transform.FindChild("Label").GetComponent<UILabel>();
			// Every iteration rewrites the same list-level label with the fixed value 90.
			UILableLabel.text = string.Format (JsonManager.GetDictionary ("TOP_MENU_PRESENT_MSG_TENURE") ["jp"].ToString (), 90);//検証でDBに90日いれてるからここもそれにあせる。

			string message = string.Empty;
			// Each known receive type maps to a fixed message key. The power-up receive type
			// builds an HP/ATK/DEF line from fighterInData. Any other type shows the box's own
			// box_message.
			switch((long)box["box_receive_type"]){
			case (long)MstManager.Box.ReceiveType.LOGINBOARD:
				message = JsonManager.GetDictionary("TOP_MENU_PRESENT_TYPE_LOGINBOARD")["jp"].ToString();
				break;
			case (long)MstManager.Box.ReceiveType.WELDAREN:
				message = JsonManager.GetDictionary("TOP_MENU_PRESENT_TYPE_WELDAREN")["jp"].ToString();
				break;
			case (long)MstManager.Box.ReceiveType.FULL:
				message = JsonManager.GetDictionary("TOP_MENU_PRESENT_TYPE_FULL")["jp"].ToString();
				break;
			case (long)MstManager.Box.ReceiveType.ARENA_RANKING:
				message = JsonManager.GetDictionary("TOP_MENU_PRESENT_TYPE_ARENA_RANKING")["jp"].ToString();
				break;
			case (long)MstManager.Box.ReceiveType.COLLECTION:
				message = JsonManager.GetDictionary("TOP_MENU_PRESENT_TYPE_COLLECTION")["jp"].ToString();
				break;
			case (long)MstManager.Box.ReceiveType.ARENA_DAN:
				message = JsonManager.GetDictionary("TOP_MENU_PRESENT_TYPE_ARENA_DAN")["jp"].ToString();
				break;
			case (long)MstManager.Box.ReceiveType.MISSION_RANKING:
				message = JsonManager.GetDictionary("TOP_MENU_PRESENT_TYPE_MISSION_RANKING")["jp"].ToString();
				break;
			case (long)MstManager.Box.ReceiveType.FULL_BOX_FIGHTER_POWERUP_ITEM:
				message =   JsonManager.GetDictionary("PRESENT_POWER_UP_ITEM_HP")["jp"].ToString()
							+ (long)fighterInData["hp"]
							+ " "
							+ JsonManager.GetDictionary("PRESENT_POWER_UP_ITEM_ATK")["jp"].ToString()
							+ (long)fighterInData["attack"]
							+ " "
							+ JsonManager.GetDictionary("PRESENT_POWER_UP_ITEM_DEF")["jp"].ToString()
							+ (long)fighterInData["defence"]
							+ Environment.NewLine
							+ JsonManager.GetDictionary("TOP_MENU_PRESENT_TYPE_FULL_POWER_UP_ITEM")["jp"].ToString();
				break;
			default:
				message = Convert.ToString(box["box_message"]);
				break;
			}
			UILabel UILableMessage = GridPresentPlate.transform.FindChild("Message").GetComponent<UILabel>();
			// Plate text reads "name x count unit" followed by the message on a new line, e.g.
			// "Coin x 500 " plus the message.
			UILableMessage.text = presentName + " x " + Convert.ToString(presentCount) +" " + presentUnit + Environment.NewLine + message;

			mNowObject.Add(GridPresentPlate);
			// データ格納処理 受け取る時に必要な情報全てここで格納しておく。
			long mstItemId        = box["mst_item_id"] != null  ? (long)box["mst_item_id"]   : 0;
			long itemAmount       = box["item_amount"] != null  ? (long)box["item_amount"]   : 0;
			long goldAmount       = box["gold_amount"] != null  ? (long)box["gold_amount"]   : 0;
			Dictionary<string, object> PresentData  = new Dictionary<string, object>() {
				{"box_id", (long)box["box_id"]},
				{"box_type", (long)box["box_type"]},
				{"mst_item_id", mstItemId},
				{"item_amount", itemAmount},
				{"max_item_amount", presentMaxCount},
				{"gold_amount", goldAmount},
				{"end_at", Convert.ToDateTime( box["end_at"])}};
			// Plate names are unique within one build because i increases for each shown box and
			// the dictionary was cleared at the start.
			mPresentDataAll.Add (((GameObject)GridPresentPlate).name, PresentData);
			i++;
		}
		mBoxIds = mBoxIdList.ToArray();
		mGridPresentPlate.GetComponent<UIGrid>().repositionNow = true;

		// Nothing needs repositioning when no plates were made; the scroll bar is just hidden.
		if (i>0) {
			//プレートが一定の数いかなかったらスクロールバーを消す
			UIPanel uiPanel = mPresentListFrame.transform.FindChild ("WindowNews/ScrollView").GetComponent<UIPanel> ();
			float scrollViewHeight = uiPanel.baseClipRegion.w;

			float gridPresentPlateHeight = mGridPresentPlate.GetComponent<UIGrid> ().cellHeight;
			// Number of plates the visible area can hold, plus one. For example, a 500-unit clip
			// with 120-unit cells gives 4 + 1 = 5, so the scroll bar appears from 5 plates on.
			int displayAreaCount = ((int)(scrollViewHeight / gridPresentPlateHeight)) + 1;
			if (i >= displayAreaCount) {
				//配置前にNORMALからTEMPで代入されるせいでズレるので、editor上と同じように表示するためNOMALで値は再度代入し直す。
				mPresentListFrame.transform.FindChild ("WindowNews/ScrollBar").gameObject.GetComponent<UIScrollBar>().value = 0;
				mPresentListFrame.transform.FindChild ("WindowNews/ScrollBar").gameObject.SetActive (true);
			} else {
				mPresentListFrame.transform.FindChild ("WindowNews/ScrollBar").gameObject.SetActive (false);
			}

			mGridPresentPlate.GetComponent<UIGrid>().Reposition();
			mPresentListFrame.transform.FindChild ("WindowNews/ScrollView").GetComponent<UIScrollView> ().ResetPosition ();
		} else {
			mPresentListFrame.transform.FindChild ("WindowNews/ScrollBar").gameObject.SetActive (false);
		}
		// Re-enables plate and bulk-receive presses. This only happens when a fetch succeeded and
		// the rebuild ran.
		mButtonSwitch = true;
	}

	//プレゼント情報保存
	private void AddSelectPresentData(Dictionary<string, Dictionary<string, object>> targetDataAll) {
		//プレゼント情報保存
		mSelectPresentData.Clear();
		//一括受け取りの場合はプレートがいないのでcurrentの名前がそのまま
		if (targetDataAll.ContainsKey(UIButton.current.gameObject.transform.parent.name) || targetDataAll.ContainsKey(UIButton.current.name)) {
			foreach (KeyValuePair<string, Dictionary<string, object>> pair in targetDataAll) {
				if(pair.Key == UIButton.current.gameObject.transform.parent.name || pair.Key == UIButton.current.name){
					foreach (KeyValuePair<string, object> pairAll in pair.Value) {
						mSelectPresentData.Add(pairAll.Key, pairAll.Value);
					}
				}
			}
		}
	}

	/// <summary>
	/// Simulates receiving every listed present and returns a warning text, or an empty string when
	/// nothing would overflow. It reads message keys without loading a file, so the caller must
	/// load TopMenuButtons.json first, as setReceiptDialog does.
	/// </summary>
	private string CheckAllPresentData(Dictionary<string, Dictionary<string, object>> targetDataAll) {
		long goldAmount = 0;
		string message = string.Empty;

		List<object> item = NetworkTask<Network.Item>.instance.getItems() as List<object>;
		IDictionary objectZeny = Tools.Misc.recordSearch(item, "mst_item_id", (long)MstManager.Box.ItemId.COIN);
		long hasZeny = (long)objectZeny["item_amount"];

		long hasGem = NetworkTask<Network.User>.instance.getGoldAmount();

		// One single-entry dictionary per distinct mst_item_id. Each entry starts as a copy of the
		// player's owned record, with the box amounts added onto its item_amount.
		List<Dictionary<string, Dictionary<string, object>>> sameItemCheck = new List<Dictionary<string, Dictionary<string, object>>>();

		foreach (Dictionary<string, object> data in targetDataAll.Values) {
			switch ((long)data["box_type"]) {
			case (long)MstManager.Box.Box.ITEM:
				bool isHold = false;
				for (int i = 0; i < sameItemCheck.Count; i++) {
					if (sameItemCheck[i].ContainsKey (Convert.ToString (data ["mst_item_id"]))) {
						// A later box for an item already seen adds its amount to that item's
						// running total. For example, owning 5 and receiving boxes of 3 and 4
						// gives 8 and then 12.
						sameItemCheck [i] [Convert.ToString (data ["mst_item_id"])] ["item_amount"] = (long)sameItemCheck [i] [Convert.ToString (data ["mst_item_id"])] ["item_amount"] + (long)data ["item_amount"];
						isHold = true;
						break;
					}
				}
				if(isHold == false){
					Dictionary<string, object> itemMst = Tools.Misc.recordSearch(item, "mst_item_id", (long)data ["mst_item_id"]) as Dictionary<string, object>;
					// Built from a copy so that the player's own item record is not changed by the
					// running total.
					Dictionary<string, object> countMemoryItemData = new Dictionary<string, object>(itemMst);
					countMemoryItemData ["item_amount"] = Convert.ToInt64(countMemoryItemData ["item_amount"]) + (long)data ["item_amount"];
					Dictionary<string, Dictionary<string, object>> countMemory = new Dictionary<string, Dictionary<string, object>> ();
					countMemory.Add (Convert.ToString (data ["mst_item_id"]), countMemoryItemData);
					sameItemCheck.Add (countMemory);
				}
				break;
			case (long)MstManager.Box.Box.GOLD:
				// 今回受け取りで受け取る額を保存

				goldAmount = goldAmount + (long)data["gold_amount"];
				break;
			case (long)MstManager.Box.Box.CARD:
				break;
			case (long)MstManager.Box.Box.FIGHTER:
				break;
			case (long)MstManager.Box.Box.FIGHTER_POWERUP_ITEM:
				break;
			default:
				break;
			}
		}

		// Gem check against the total of all GOLD boxes. For example, 9990 held plus 20 incoming
		// is 10010, which is over 9999.
		if (hasGem + goldAmount > MAX_GEM) {
			message = JsonManager.GetDictionary ("TOP_MENU_PRESENT_ERROR_MSG_ALL_1") ["jp"].ToString ();
		}
		for (int i=0; i < sameItemCheck.Count; i++) {
			foreach (KeyValuePair<string, Dictionary<string, object>> itemCount in sameItemCheck[i]) {
				// Compares the running total with the cap on the copied owned record. With 12
				// against a cap of 10, this item warning replaces any gem warning set above.
				if ((long)itemCount.Value ["item_amount"] > (long)itemCount.Value ["max_item_amount"]) {
					message = JsonManager.GetDictionary ("TOP_MENU_PRESENT_ERROR_MSG_ALL_2") ["jp"].ToString ();
				}
			}
		}

		return message;
	}

	/// <summary>
	/// Turns on the icon child that matches IconType under the plate's IconPos and, where needed,
	/// loads its art by IconName. Coin, friend, gem and logo icons ignore IconName. SpItemIcon
	/// expects IconName to be a child of SpItem, e.g. "SpItem03".
	/// </summary>
	public void setPresentIcon(GameObject Plate, string IconName, int IconType, SkillPrefabInfo SkillInfo) {
		GameObject IconPosition = Plate.transform.FindChild("IconPos").gameObject;
		
		switch ((ICON_TYPE)(IconType)) {
		case ICON_TYPE.CoinIcon:
			IconPosition.transform.FindChild("CoinIcon").gameObject.SetActive (true);
			break;
		case ICON_TYPE.FriendIcon:
			IconPosition.transform.FindChild("FriendIcon").gameObject.SetActive (true);
			break;
		case ICON_TYPE.GemIcon:
			IconPosition.transform.FindChild("GemIcon").gameObject.SetActive (true);
			break;
		case ICON_TYPE.LogoIcon:
			IconPosition.transform.FindChild("LogoIcon").gameObject.SetActive (true);
			break;
		case ICON_TYPE.CharaIcon:
			GameObject characterIcon = IconPosition.transform.FindChild("CharacterIcon").gameObject;
			characterIcon.SetActive (true);
			SingletonMonoBehaviour<ViewCommonMono>.instance.SetSkillAssetPath(characterIcon, IconName, "characterIconPath", mSceneResources);
			break;
		case ICON_TYPE.SkillIcon:
			GameObject SkillConteiner = IconPosition.transform.FindChild("SkillIcon").gameObject;
			GameObject SkillPic       = SkillConteiner.transform.FindChild("SkillPic").gameObject;
			SkillConteiner.SetActive (true);
			// Card icons apply the card material settings from SkillInfo before loading the
			// picture; the item icon case skips this step.
			ViewCommon.SetCardMaterialParam (SkillInfo, SkillConteiner);
			SingletonMonoBehaviour<ViewCommonMono>.instance.SetSkillAssetPath(SkillPic, IconName, "skillIconPath", mSceneResources);
			break;
		case ICON_TYPE.SkillItemIcon:
			GameObject SkillItemConteiner = IconPosition.transform.FindChild("SkillIcon").gameObject;
			GameObject SkillItemPic       = SkillItemConteiner.transform.FindChild("SkillPic").gameObject;
			SkillItemConteiner.SetActive (true);
			ViewCommon.SetCardMaterialParam (SkillInfo, SkillItemConteiner);
			SingletonMonoBehaviour<ViewCommonMono>.instance.SetSkillAssetPath(SkillItemPic, IconName, "itemIconPath", mSceneResources);
			break;
		case ICON_TYPE.ItemIcon:
			GameObject ItemConteiner = IconPosition.transform.FindChild("SkillIcon").gameObject;
			GameObject ItemPic       = ItemConteiner.transform.FindChild("SkillPic").gameObject;
			ItemConteiner.SetActive (true);
			SingletonMonoBehaviour<ViewCommonMono>.instance.SetSkillAssetPath(ItemPic, IconName, "itemIconPath", mSceneResources);
			break;
		case ICON_TYPE.SpItemIcon:
			IconPosition.transform.FindChild("SpItem").gameObject.SetActive (true);
			IconPosition.transform.FindChild("SpItem/" + IconName).gameObject.SetActive (true);
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// The empty-list check comes before the gate, so a press with no plates only plays the error
	/// sound and does not lock the buttons.
	/// </summary>
	public void onPressAllReceiveButton()
	{
		if (mNowObject.Count < 1) {
			AudioToolkitRequest.PlaySE ("CALLERO_SE_0003");
			return;
		}
		if (!mButtonSwitch) {
			return;
		}
		mButtonSwitch = false;
		//ボタンクリックSE
		AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
		mNowButton = UIButton.current;
		StartCoroutine (setReceiptDialog (UIButton.current));
	}

	// プレートが押されたときのイベント
	public void onPressPlateButton()
	{
		if (!mButtonSwitch) {
			return;
		}
		mButtonSwitch = false;
		if (mNowObject.Count < 1) {
			AudioToolkitRequest.PlaySE ("CALLERO_SE_0003");
			return;
		}
		StartCoroutine (setButtonProvision(1.0f));
		AddSelectPresentData (mPresentDataAll);
		StartCoroutine (setReceiptDialog (UIButton.current));
	}

	// ダイアログを表示するメソッド 一括、プレート共通
	public IEnumerator setReceiptDialog(UIButton NowBotton)
	{
		//ボタンクリックSE
		AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
		JsonManager.Create("TopMenuButtons.json", "message", null);
		UILabel HeaderText = mCommonOkDialog.transform.FindChild("CommonWindow/TiltleBg/HeaderText").GetComponent<UILabel>();
		HeaderText.text = NowBotton.name == "ButtonAllReceive" ?  JsonManager.GetDictionary("TOP_MENU_PRESENT_DIALOG_TITLE_01")["jp"].ToString() : JsonManager.GetDictionary("TOP_MENU_PRESENT_DIALOG_TITLE_02")["jp"].ToString();
		UILabel Message = mCommonOkDialog.transform.FindChild("Message").GetComponent<UILabel>();
		string messageText = string.Empty;

		List<object> item = NetworkTask<Network.Item>.instance.getItems() as List<object>;
		// A list copy taken before the request. The limit checks in the callback read this copy
		// rather than the refreshed list.
		List<object> itemBefore = new List<object>(item);

		IDictionary objectZeny = Tools.Misc.recordSearch(item, "mst_item_id", (long)MstManager.Box.ItemId.COIN);
		long gem = NetworkTask<Network.User>.instance.getGoldAmount();

		List<object>  powerUpItems          = NetworkTask<Network.Fighter>.instance.getFighterPowerupItems() as List<object>;
		List<object>  powerUpItemsBefore          = new List<object>(powerUpItems);

		if (NowBotton.name == "ButtonAllReceive") {
			if (isHoldingPresentAll () == true) {
				messageText = JsonManager.GetDictionary ("TOP_MENU_PRESENT_DIALOG_MSG_01") ["jp"].ToString ();
				// The bulk message is chosen before the request is sent: the default text, or the
				// first warning from CheckAllPresentData. The request's outcome does not change
				// it.
				String message1  = CheckAllPresentData (mPresentDataAll);
				messageText = (message1 == string.Empty) ? messageText : message1;

				yield return StartCoroutine(SingletonMonoBehaviour<NetSequence>.instance.boxReceive(mBoxIds, delegate(bool success) {
					if (success) {
						// カード枚数でのGoogleAcheivement解放チェック。
						List<object> cards = NetworkTask<Network.Card>.instance.getCards() as List<object>;
						// プレゼント所持数によってアチーブメントの解放 ACV01_010用
						SingletonMonoBehaviour<GooglePlayGameServiceManagerCommon>.instance.CheckGoogleAcheivementSkill(cards.Count);
					}
				}, true));
			} else {
				// If any box has expired, nothing is sent and only the expiry message is shown.
				messageText =  JsonManager.GetDictionary("TOP_MENU_PRESENT_MSG_5")["jp"].ToString();
			}
		} else if (isHoldingPresent () == true) {
			// Sends just the selected plate's box. messageText is set only inside the success
			// callback, so a failed request leaves the dialog text empty.
			long[] boxIds = new long[]{(long)mSelectPresentData ["box_id"]};
			yield return StartCoroutine(SingletonMonoBehaviour<NetSequence>.instance.boxReceive(boxIds, delegate(bool success) {
				if (success) {
					messageText = JsonManager.GetDictionary ("TOP_MENU_PRESENT_DIALOG_MSG_02") ["jp"].ToString ();

					// 所持数が上限を超えているかのチェック
					switch ((long)mSelectPresentData ["box_type"]) {
					case (long)MstManager.Box.Box.ITEM:
						long nowHaveItem = 0;
						Dictionary<string, object> itemFind = Tools.Misc.recordSearch(itemBefore, "mst_item_id", (long)mSelectPresentData ["mst_item_id"]) as Dictionary<string, object>;
						if (itemFind ["item_amount"] != null) {
							nowHaveItem = (long)itemFind ["item_amount"];
						}
						// For example, owning 95 with a cap of 100 and receiving 10 gives 105 >
						// 100, which selects the coin, friend point or generic limit message
						// according to the item id.
						if (nowHaveItem + (long)mSelectPresentData ["item_amount"] > (long)mSelectPresentData ["max_item_amount"]) {
							// このアイテムの所持上限を超えてます(zenyやフレンドの場合の)
							switch((long)mSelectPresentData ["mst_item_id"]){
							case (long)MstManager.Box.ItemId.COIN:
								messageText = JsonManager.GetDictionary ("TOP_MENU_PRESENT_ERROR_MSG_1")["jp"].ToString ();
								break;
							case (long)MstManager.Box.ItemId.FRIEND_POINT:
								messageText = JsonManager.GetDictionary ("TOP_MENU_PRESENT_ERROR_MSG_2")["jp"].ToString ();
								break;
							default:
								messageText = JsonManager.GetDictionary ("TOP_MENU_PRESENT_ERROR_MSG_3")["jp"].ToString ();
								break;
							}
						}
						break;
					case (long)MstManager.Box.Box.GOLD:
						if (gem +  (long)mSelectPresentData ["gold_amount"] > MAX_GEM) {
							messageText = JsonManager.GetDictionary ("TOP_MENU_PRESENT_ERROR_MSG_4")["jp"].ToString ();
						}
						break;
					case (long)MstManager.Box.Box.CARD:
						// カード枚数でのGoogleAcheivement解放チェック。
						List<object> cards = NetworkTask<Network.Card>.instance.getCards() as List<object>;
						// プレゼント所持数によってアチーブメントの解放 ACV01_010用
						SingletonMonoBehaviour<GooglePlayGameServiceManagerCommon>.instance.CheckGoogleAcheivementSkill(cards.Count);
						break;
					case (long)MstManager.Box.Box.FIGHTER:
						break;
					case (long)MstManager.Box.Box.FIGHTER_POWERUP_ITEM:
						int inFullCount = 0;
						// カウント取得
						foreach(IDictionary powerUpItemsInBin in powerUpItemsBefore){
							// Counts the unused power-up items held before the receive; reaching
							// MAX_POWER_UP_ITEM selects the limit message.
							if((long)powerUpItemsInBin ["is_use"] == (long)MstManager.Fighter.PowerUpItemIsUse.NOT_USED){
								inFullCount ++;
							}
						}
						if (inFullCount >= MAX_POWER_UP_ITEM) {
							messageText = JsonManager.GetDictionary ("TOP_MENU_PRESENT_ERROR_MSG_3")["jp"].ToString ();
						}
						break;
					default:
						break;
					}
				}
			}, true));
		} else {
			messageText = JsonManager.GetDictionary("TOP_MENU_PRESENT_MSG_4")["jp"].ToString();
		}

		// Refreshes the header's coin and gem display after any receive attempt.
		TopMenuHeader.UpdateZeny ();
		TopMenuHeader.UpdateGem ();
		
		// Loadしたメッセージを表示
		Message.text = messageText;
		// ダイアログを表示
		mCommonOkDialog.SetActive(true);
		// ダイアログのメンバーを取り出し
		GameObject DialogButton = mCommonOkDialog.transform.FindChild("ButtonOk").gameObject;
		
		// トリガーイベントのセット
		EventDelegate Delegate = new EventDelegate();
		EventDelegate.Parameter Parameter = new EventDelegate.Parameter();
		Parameter.obj = NowBotton.gameObject;
		// The method is bound by its name as a string, so renaming onPressDialogButton breaks this
		// link without a compile error. The pressed button's GameObject is passed as the one
		// parameter.
		Delegate.Set(this, "onPressDialogButton");
		Delegate.parameters.SetValue(Parameter, 0);
		
		// ボタンのリリース時にトリガーを設定
		DialogButton.AddComponent<UIEventTrigger>();
		DialogButton.GetComponent<UIEventTrigger>().onRelease.Add(Delegate);
		
	}
	
	//ダイアログボタン押下時
	public void onPressDialogButton(GameObject param) {
		//ボタンクリックSE
		AudioToolkitRequest.PlaySE ("CALLERO_SE_0001");
		mCommonOkDialog.SetActive (false);
		GameObject DialogButton = mCommonOkDialog.transform.FindChild ("ButtonOk").gameObject;
		DialogButton.GetComponent<UIEventTrigger>().onRelease.Clear();
		// Run after the listeners are cleared and before the plates are destroyed; the icon art
		// from the previous list may be released here.
		Resources.UnloadUnusedAssets ();
		foreach (GameObject NowObject in mNowObject) {
			Destroy (NowObject);
		}

		mNowObject.Clear ();
		StartCoroutine(LoadPresent());
	}
	
	/// <summary>
	/// Guards the scene change with mPressButton, so only the first press leaves for TopMenu.
	/// </summary>
	public void onPressReturnButton() {
		if (mPressButton) {
			return;
		}
		mPressButton = true;
		mSceneResources.ChangeScene("TopMenu");
		AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
	}

	/// <summary>
	/// Closes the back-key gate at once, since a coroutine runs up to its first yield inside
	/// StartCoroutine, and reopens it after WaitTime seconds.
	/// </summary>
	private IEnumerator setButtonProvision(float WaitTime) {
		mButtonProvision = false;
		yield return new WaitForSeconds(WaitTime);
		mButtonProvision = true;
	}

	/// <summary>
	/// While the gate is open, on Android or in the Windows editor, a held home, escape or menu key
	/// either closes the first active dialog or returns to TopMenu. GetKey is true on every frame
	/// the key is held, so the gate restart after each action is what limits it to one action per
	/// wait.
	/// </summary>
	private void AndroidCallBackReturnButton() {
		if (mButtonProvision == false) {
			return;
		}
		if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor) {
			if (Input.GetKey(KeyCode.Home) || Input.GetKey(KeyCode.Escape) || Input.GetKey(KeyCode.Menu)) {
				// Looks through the dialog panel's children in order. The first active child not
				// rejected by CheckInvalidDialog is the one closed. The same onPressDialogButton
				// cleanup and reload runs whichever dialog that is.
				foreach (Transform child in GameObject.Find("DialogPanel").transform) {
					GameObject target = child.gameObject;
					if (target.activeInHierarchy || target.activeSelf) {
						if (ViewCommon.CheckInvalidDialog (target) == true) {
							continue;
						}
						onPressDialogButton (null);

						target.SetActive (false);
						StartCoroutine (setButtonProvision (PROVISION_WAIT));
						return;
					}
				}
				// No dialog was open, so the key leaves the scene; unlike the return button, this
				// path does not check mPressButton.
				StartCoroutine (setButtonProvision (PROVISION_WAIT));
				AudioToolkitRequest.PlaySE ("CALLERO_SE_0001");
				mSceneResources.ChangeScene ("TopMenu");
			}
		}
	}

	private void DialogButtonEventAdd(GameObject dialogObject, EventDelegate.Callback buttonOkEvent, EventDelegate.Callback buttonCancelEvent) {
		UIButton buttonOk = dialogObject.transform.FindChild("ButtonOk").gameObject.GetComponent<UIButton>();
		EventDelegate.Add(buttonOk.onClick, buttonOkEvent);
		
		UIButton buttonCancel = dialogObject.transform.FindChild("ButtonCancel").gameObject.GetComponent<UIButton>();
		EventDelegate.Add(buttonCancel.onClick, buttonCancelEvent);

		mCommonOkCancelDialog.transform.FindChild ("ButtonOk").gameObject.SetActive (true);
		mCommonOkCancelDialog.transform.FindChild ("ButtonCancel").gameObject.SetActive(true);
	}

}
