/*
 * Drives the shop screen's character picker and its gem-purchase dialogs. The selected character
 * lives in mMstSelectFighterId. Start, the left and right buttons and the change dialog all end in
 * setCharacter, which stores the id and writes that fighter's name label. The change dialog fills
 * its grid with icon buttons, keeps the instance-id-to-name table in mButtonTable and the spawned
 * objects in mIconList, and CharacterListDestroy removes them again. Gem buying is handed on to
 * ShopData and PaymentManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Network;

/// <summary>
/// ショップ画面 ("Shop" シーン、CenterAnchor) の管理.
/// キャラクター購入画面のキャラ選択 (キャラ変更ダイアログ、左右ボタン/スワイプ) と、ジェム購入のダイアログを扱う.
/// ジェム購入は ShopData / PaymentManager を通す. 他のシーン (旧ガチャ) もジェム不足ダイアログのために追加する.
/// </summary>
public class MenuShopSceneManager : MonoBehaviour
{
	public enum SubScene
	{
		Top,			// ビュー：ショップ
	}

	/// <summary>
	/// ヒントボタン (TopMenuHeader) が参照するサブシーン.
	/// </summary>
	public static SubScene mSubScene;

	// キャラ変更ダイアログのアイコンボタン (ShopCharacterIcon 付き) とキャラアイコンのプレハブ
	private const string CHARACTER_ICON_BUTTON_PATH = "CharacterIcon/ShopCharacterIcon";
	private const string CHARACTER_ICON_PATH = "CharacterIcon/";

	// 選択中のキャラクター (0 の間はリーダー)
	private long mMstSelectFighterId = 0;

	// キャラアイコンのインスタンスID → アイコン名 ("Ich" + fighter_file_name)
	private Dictionary<string, string> mButtonTable;
	private List<GameObject> mIconList = new List<GameObject>();

	// 開いた時はリーダーを表示する
	void Start()
	{
		// mMstSelectFighterId is still 0 here, so changeCharacter loads the leader's id, and a
		// step of 0 keeps the leader selected.
		changeCharacter(0);
	}

	#region キャラ変更ダイアログ
	/// <summary>
	/// キャラ変更ボタンを押した時 (CharacterBuyManager)
	/// </summary>
	public void onClickCharacterChangeButton()
	{
		// GameObject.Find sees only active objects, so the dialog, which may be hidden, is reached
		// through FindChild under the active DialogPanel.
		GameObject characterListDialog = GameObject.Find("DialogPanel").transform.FindChild("CharacterListDialog").gameObject;
		characterListDialog.SetActive(true);

		AudioToolkitRequest.PlaySE("CALLERO_SE_0001");

		GameObject grid = characterListDialog.transform.FindChild("Grid").gameObject;
		// onClickCharacterChangeDecisionButton reads this table back later. mIconList is passed
		// in, and CharacterListDestroy destroys whatever it holds.
		mButtonTable = ViewCommon.addFighterIconToTarget("Ich", CHARACTER_ICON_BUTTON_PATH, CHARACTER_ICON_PATH, grid, mIconList);

		// 4個で1行、1行目が300、以降1行ごとに120
		int line = (mButtonTable.Count - 1) / 4;
		UIWidget widget = characterListDialog.transform.FindChild("CommonWindow/Board").GetComponent<UIWidget>();
		// Rows after the first add 120 each. With 9 icons, (9 - 1) / 4 = 2, so the height is 2 *
		// 120 + 300 = 540. With 1 to 4 icons it stays 300.
		widget.height = line * 120 + 300;
	}

	/// <summary>
	/// キャラを選ぶ (ShopCharacterIcon がキャラアイコンのインスタンスIDを渡す)
	/// </summary>
	public void onClickCharacterChangeDecisionButton(string instanceId)
	{
		AudioToolkitRequest.PlaySE("CALLERO_SE_0001");

		// Table values are "Ich" followed by the file name, so the three characters after that
		// prefix are taken as fighter_file_name: "Ich012" gives "012". A longer name would be cut
		// to three characters.
		string fileName = mButtonTable[instanceId].Substring(3, 3);
		List<object> fighters = NetworkTask<Fighter>.instance.getFighters() as List<object>;
		IDictionary fighter = Tools.Misc.recordSearch(fighters, "fighter_file_name", fileName);
		setCharacter((long)fighter["mst_fighter_id"]);

		CharacterListDestroy();
	}

	/// <summary>
	/// キャラを選ぶ閉じる
	/// </summary>
	public void onClickCharacterChangeCloseButton()
	{
		CharacterListDestroy();
		AudioToolkitRequest.PlaySE("CALLERO_SE_0002");
	}

	/// <summary>
	/// キャラクターアイコン破棄処理
	/// </summary>
	public void CharacterListDestroy()
	{
		// Destroying every listed icon and then clearing the list keeps a reopened dialog from
		// holding a second set of icons next to the old ones.
		foreach (GameObject icon in mIconList)
		{
			Destroy(icon);
		}
		mIconList.Clear();

		GameObject.Find("DialogPanel").transform.FindChild("CharacterListDialog").gameObject.SetActive(false);
		// 不要なアイコンを開放する
		Resources.UnloadUnusedAssets();
	}
	#endregion

	#region キャラクター購入画面
	/// <summary>
	/// キャラクター選択左ボタン (左スワイプ): 前のキャラへ、先頭からは最後へ
	/// </summary>
	public void onCharacterBuyLeftButton()
	{
		AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
		changeCharacter(-1);
	}

	/// <summary>
	/// キャラクター選択右ボタン (右スワイプ): 次のキャラへ、最後からは先頭へ
	/// </summary>
	public void onCharacterBuyRightButton()
	{
		AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
		changeCharacter(1);
	}

	private void changeCharacter(int step)
	{
		List<object> fighters = NetworkTask<Fighter>.instance.getFighters() as List<object>;

		// An id of 0 means nothing has been chosen yet, so the user's leader fighter becomes the
		// starting point for the step.
		if (mMstSelectFighterId == 0)
		{
			mMstSelectFighterId = (long)NetworkTask<User>.instance.getUser()["mst_leader_fighter_id"];
		}
		int index = Tools.Misc.recordIndex(fighters, "mst_fighter_id", mMstSelectFighterId);
		// Adding the count before the modulo wraps in both directions. With 5 fighters, index 0
		// and step -1 give (0 - 1 + 5) % 5 = 4, the last fighter, and index 4 with step 1 gives 0.
		index = (index + step + fighters.Count) % fighters.Count;

		setCharacter((long)((IDictionary)fighters[index])["mst_fighter_id"]);
	}

	// 選んだキャラを表示する
	private void setCharacter(long mstFighterId)
	{
		mMstSelectFighterId = mstFighterId;

		List<object> fighters = NetworkTask<Fighter>.instance.getFighters() as List<object>;
		IDictionary fighter = Tools.Misc.recordSearch(fighters, "mst_fighter_id", mstFighterId);
		NGUIMisc.setLabel("CenterAnchor/BuyCharacterSelect/CharacterSpec/CharacterName", (string)fighter["fighter_name"]);
	}
	#endregion

	#region ジェム購入
	/// <summary>
	/// ジェム不足ダイアログの表示/非表示
	/// </summary>
	public void ShortGemDialogStatus(bool status)
	{
		GameObject.Find("DialogPanel").transform.FindChild("LackGemDialog").gameObject.SetActive(status);
	}

	/// <summary>
	/// ジェム購入を始める (商品チェック → PaymentManager が年齢確認、購入選択ダイアログへ)
	/// </summary>
	public void startGemBuy()
	{
		GameObject.Find("DialogPanel").transform.FindChild("BlackDialog").gameObject.SetActive(true);
		ShopData.RequestCheckProduct();
	}

	/// <summary>
	/// ジェム購入選択ダイアログのキャンセル
	/// </summary>
	public void onBuyGemDialogCancelButton()
	{
		// The PaymentManager is looked up by the object name paymentObject on each press, and
		// cancelBuy is left to it.
		PaymentManager paymentManager = GameObject.Find("paymentObject").GetComponent<PaymentManager>();
		paymentManager.cancelBuy();
	}
	#endregion
}
