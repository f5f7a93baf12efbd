/*
 * Runs the power-up item screen of the character menu and the character-select carousel. Power-up
 * plates are built from mPowerUpItems one coroutine call per item. Tapping a plate fills a confirm
 * dialog and appends the choice to selectPowerupItem, which the boost request (FighterBoost) and
 * the sale request (SellPowerUpItem) then read; server results come back through callbacks that
 * set a local flag, which the coroutine polls each frame. Sorting stores a type or order in fields
 * and rebuilds the list through onDestroyPowerUp and SetPowerUpItemList. Character select
 * downloads the selected fighter and its wrapped neighbours into three frames, and mButtonStatus
 * blocks repeated taps while an action is in progress.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Network;
using WebSocketSharp;
using System.Linq;
using Tools;
using SysConvert = System.Convert;

public partial class MenuCharacterSceneManager : MonoBehaviour
{
    /// <summary>
    /// Builds the plate for mPowerUpItems[i] under mGridPowerUp and names it with the 1-based index
    /// padded to three digits: i = 4 gives "005". PushPowerUpItemPlate parses that name back to an
    /// index. None of the body runs unless the enumerator is driven as a coroutine.
    /// </summary>
    private IEnumerator CreatePowerUpItemPrefabOne(int i)
    {
        Dictionary<string, object> boostItem = mPowerUpItems[i] as Dictionary<string, object>;
        GameObject prefab = UnityEngine.Object.Instantiate(mResPowerUpItem) as GameObject;
        prefab.name = string.Format("{0:D3}", i + 1);
        prefab.transform.parent = mGridPowerUp.transform;
        prefab.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        prefab.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
        GameObject SkillIcon = prefab.transform.FindChild("BoostIcon").gameObject;
        GameObject SkillPic = SkillIcon.transform.FindChild("BoostPic").gameObject;
        SkillIcon.SetActive(true);
        string iconName = (string)boostItem["item_file_name"];
        ViewCommonMono.instance.SetSkillAssetPath(SkillPic, iconName, "itemIconPath", mSceneResources);
        // Waits one frame between the icon setup and the label fill; the labels are found by path
        // from the grid using the plate name, so each plate name must be unique under
        // mGridPowerUp.
        yield return null;
		mGridPowerUp.transform.FindChild(prefab.name + "/ItemName").GetComponent<UILabel>().text = (string)boostItem["item_name"];
		mGridPowerUp.transform.FindChild(prefab.name + "/ItemInfo").GetComponent<UILabel>().text = (string)boostItem["item_explanation"];
		// The stat values must be boxed longs, as the JSON data supplies them; a boxed int would
		// make these unboxing casts throw.
		mGridPowerUp.transform.FindChild(prefab.name + "/Status/HpVar").GetComponent<UILabel>().text = ((long)boostItem["hp"]).ToString();
        mGridPowerUp.transform.FindChild(prefab.name + "/Status/AtkVar").GetComponent<UILabel>().text = ((long)boostItem["attack"]).ToString();
        mGridPowerUp.transform.FindChild(prefab.name + "/Status/DefVar").GetComponent<UILabel>().text = ((long)boostItem["defence"]).ToString();
        // Asks the NGUI grid to lay out its children again now that one more plate exists.
        mGridPowerUp.GetComponent<UIGrid>().repositionNow = true;
        UIButton button = prefab.GetComponent<UIButton>();
        EventDelegate.Add(button.onClick, PushPowerUpItemPlate);
        mGridPowerUpList.Add(prefab);
        // Only the call for the last index sets up the scroll window, so the window is initialised
        // once, after all plates exist.
        if (i == mPowerUpItems.Count - 1)
        {
            InitScrollWindow(false);
        }
    }

    /// <summary>
    /// Click handler for a power-up plate. It swaps the list dialog for the equip dialog, fills in
    /// the localised texts and hooks up OK and Cancel, then records the tapped item and copies its
    /// data into the dialog's plate.
    /// </summary>
    private void PushPowerUpItemPlate()
	{
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        mBoostItemListDialog.SetActive(false);
        mEquipmentPowerUpItemDialog.SetActive(true);
		// Loads the message file first; each lookup below takes that entry's "jp" text.
		JsonManager.Create("CharacterMenuMessage.json", "message", null);
		mEquipmentPowerUpItemDialog.transform.FindChild("CommonWindow/TiltleBg/HeaderText").GetComponent<UILabel>().text = JsonManager.GetDictionary("CHARA_MENU_MSG_DIALOG_TITLE_BOOST_EQUIP")["jp"].ToString();
		mEquipmentPowerUpItemDialog.transform.FindChild("Message").GetComponent<UILabel>().text = JsonManager.GetDictionary("CHARA_MENU_MSG_DIALOG_MSG_BOOST_EQUIP")["jp"].ToString();
		mEquipmentPowerUpItemDialog.transform.FindChild("ButtonCancel/Label").GetComponent<UILabel>().text = JsonManager.GetDictionary("CHARA_MENU_MSG_DIALOG_BUTTON_NO")["jp"].ToString();
		mEquipmentPowerUpItemDialog.transform.FindChild("ButtonOk/Label").GetComponent<UILabel>().text = JsonManager.GetDictionary("CHARA_MENU_MSG_DIALOG_BUTTON_YES")["jp"].ToString();
		UIButton buttonOk = mEquipmentPowerUpItemDialog.transform.FindChild("ButtonOk").GetComponent<UIButton>();
		UIButton buttonCancel = mEquipmentPowerUpItemDialog.transform.FindChild("ButtonCancel").GetComponent<UIButton>();
		EventDelegate.Add(buttonOk.onClick, PushBoostItemSetOkButton);
		EventDelegate.Add(buttonCancel.onClick, PushBoostItemSetCancelButton);
        // mSelectPlateName is kept so FighterBoost and ResetPrefabData can find this plate later.
        mSelectPlateName = UIButton.current.gameObject.transform.name;
        // The plate name is the 1-based index from CreatePowerUpItemPrefabOne: "007" parses to 7
        // and reads mPowerUpItems[6].
        int selectedPlate = int.Parse(UIButton.current.gameObject.transform.name);
        Dictionary<string, object> boostItem = mPowerUpItems[selectedPlate - 1] as Dictionary<string, object>;
        long item_id = (long)boostItem["fighter_powerup_item_id"];
        long price = (long)boostItem["price"];
        // An id of 0 records nothing, so the sell flow later finds no entry for this tap.
        if (item_id != 0)
        {
            // selectItemNum is stored as a boxed int; PushPowerUpItemSellButton unboxes it with an
            // int cast, so the type must stay int.
            Dictionary<string, object> buildSelectBoostItem = new Dictionary<string, object>{
                {"fighter_powerup_item_id", item_id},
                {"boost_deck_id", mSelectBoostBox},
                {"selectItemNum", selectedPlate}
            };
            // Builds a one-element list and appends its only element, which amounts to appending
            // this one dictionary. Entries accumulate until a success or cancel path clears the
            // list.
            List<object> selectBoostList = new List<object> { buildSelectBoostItem };
            ((IList)selectPowerupItem).Add(selectBoostList[0]);
        }
        // Mirrors the plate's texts, stats and icon into the dialog's own plate.
        NGUIMisc.setLabel("EquipmentPowerUpItemDialog/ItemPos/SyntheticItemPlate/ItemName", (string)boostItem["item_name"]);
        NGUIMisc.setLabel("EquipmentPowerUpItemDialog/ItemPos/SyntheticItemPlate/ItemInfo", (string)boostItem["item_explanation"]);
        NGUIMisc.setLabel("EquipmentPowerUpItemDialog/ItemPos/SyntheticItemPlate/Status/HpVar", (long)boostItem["hp"]);
        NGUIMisc.setLabel("EquipmentPowerUpItemDialog/ItemPos/SyntheticItemPlate/Status/AtkVar", (long)boostItem["attack"]);
        NGUIMisc.setLabel("EquipmentPowerUpItemDialog/ItemPos/SyntheticItemPlate/Status/DefVar", (long)boostItem["defence"]);
        GameObject SkillPic = mEquipmentPowerUpItemDialog.transform.FindChild("ItemPos/SyntheticItemPlate/BoostIcon/BoostPic").gameObject;
        string iconName = (string)boostItem["item_file_name"];
        ViewCommonMono.instance.SetSkillAssetPath(SkillPic, iconName, "itemIconPath", mSceneResources);
    }

    /// <summary>
    /// Switches to the normal item tab. Passing true to InitScrollWindow and ViewNoItemData selects
    /// the boost-item side, as in ResetPrefabData, and the sort button is hidden because sorting
    /// here applies only to power-up items.
    /// </summary>
    public void TabButtonNormal()
    {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0070");
        InitScrollWindow(true);
        mBoostItemListDialog.transform.FindChild("SortButton").gameObject.SetActive(false);
        ViewNoItemData(true);
    }
    /// <summary>
    /// Switches to the power-up tab: false selects the power-up side, and the sort button is shown
    /// only on this tab.
    /// </summary>
    public void TabButtonPowerUp()
    {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0070");
        InitScrollWindow(false);
        mBoostItemListDialog.transform.FindChild("SortButton").gameObject.SetActive(true);
        ViewNoItemData(false);
    }
    /// <summary>
    /// Opens the sort dialog and checks the toggle that matches the current order.
    /// mSortOrderPowerUp must hold Desc or Asc, since only those two values assign togglePowerUp.
    /// </summary>
    public void PushPowerUpItemSortButton()
    {
        if (mButtonStatus)
        {
            return;
        }
        // The guard is set and cleared within this same call, so it only blocks re-entry while the
        // dialog is being set up.
        mButtonStatus = true;
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        mPowerUpItemSortListDialog.SetActive(true);
        UIToggle togglePowerUp = null;
        if (mSortOrderPowerUp == (int)SORT_ORDER.Desc)
        {
            togglePowerUp = mPowerUpItemSortListDialog.transform.FindChild("ToggleButton/ButtonDescend").GetComponent<UIToggle>();
        }
		else if (mSortOrderPowerUp == (int)SORT_ORDER.Asc)
        {
            togglePowerUp = mPowerUpItemSortListDialog.transform.FindChild("ToggleButton/ButtonAscend").GetComponent<UIToggle>();
        }
        togglePowerUp.value = true;
        mButtonStatus = false;
    }

    /// <summary>
    /// Stores the sort type as an int in mSortTypePowerUp, then tears down the plates with
    /// onDestroyPowerUp and rebuilds them with SetPowerUpItemList. ButtonSortOrderPowerUp follows
    /// the same pattern for the order.
    /// </summary>
    public void ButtonSortTypePowerUp(SORT_TYPE_POWER_UP SortType)
    {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        mSortTypePowerUp = (int)SortType;
        onDestroyPowerUp();
        SetPowerUpItemList();
    }
    /// <summary>
    /// The four PushSortButton* handlers differ only in the message key and enum value. The button
    /// label becomes the sort-name text followed by the shared order text, and is set before the
    /// list is rebuilt.
    /// </summary>
    public void PushSortButtonTotal()
    {
        JsonManager.Create("DialogMessage.json", "message", null);
        string sortName = JsonManager.GetDictionary("DIALOG_MSG_SORT_TOTAL")["jp"].ToString();
		string powerUp = JsonManager.GetDictionary("DIALOG_MSG_SORT_ORDER")["jp"].ToString();
        NGUIMisc.setLabel("BoostItemListDialog/SortButton/Label", sortName + powerUp);
        ButtonSortTypePowerUp(SORT_TYPE_POWER_UP.Total);
    }
    public void PushSortButtonHp()
    {
        JsonManager.Create("DialogMessage.json", "message", null);
        string sortName = JsonManager.GetDictionary("DIALOG_MSG_SORT_HP")["jp"].ToString();
		string powerUp = JsonManager.GetDictionary("DIALOG_MSG_SORT_ORDER")["jp"].ToString();
        NGUIMisc.setLabel("BoostItemListDialog/SortButton/Label", sortName + powerUp);
        ButtonSortTypePowerUp(SORT_TYPE_POWER_UP.Hp);
    }
    public void PushSortButtonAttack()
    {
        JsonManager.Create("DialogMessage.json", "message", null);
        string sortName = JsonManager.GetDictionary("DIALOG_MSG_SORT_ATTACK")["jp"].ToString();
		string powerUp = JsonManager.GetDictionary("DIALOG_MSG_SORT_ORDER")["jp"].ToString();
        NGUIMisc.setLabel("BoostItemListDialog/SortButton/Label", sortName + powerUp);
        ButtonSortTypePowerUp(SORT_TYPE_POWER_UP.Attack);
    }
    public void PushSortButtonDefence()
    {
        JsonManager.Create("DialogMessage.json", "message", null);
        string sortName = JsonManager.GetDictionary("DIALOG_MSG_SORT_DEFENSE")["jp"].ToString();
		string powerUp = JsonManager.GetDictionary("DIALOG_MSG_SORT_ORDER")["jp"].ToString();
        NGUIMisc.setLabel("BoostItemListDialog/SortButton/Label", sortName + powerUp);
        ButtonSortTypePowerUp(SORT_TYPE_POWER_UP.Defence);
    }

    /// <summary>
    /// Sorts the list in place by the chosen key. List.Sort is not stable, so items with equal keys
    /// may change relative order. A SortType outside the four cases leaves the list untouched.
    /// </summary>
    private void PowerUpItemSort(List<object> powerUpItems, SORT_TYPE_POWER_UP SortType, SORT_ORDER sortOrder)
    {
		switch (SortType)
		{
			case SORT_TYPE_POWER_UP.Total:
				{
					powerUpItems.Sort((a, b) =>
					{ return PowerUpItemSortExe(a, b, SORT_TYPE_POWER_UP.Total, sortOrder); });
					break;
				}
			case SORT_TYPE_POWER_UP.Hp:
				{
					powerUpItems.Sort((a, b) =>
					{ return PowerUpItemSortExe(a, b, SORT_TYPE_POWER_UP.Hp, sortOrder); });
					break;
				}
			case SORT_TYPE_POWER_UP.Attack:
				{
					powerUpItems.Sort((a, b) =>
					{ return PowerUpItemSortExe(a, b, SORT_TYPE_POWER_UP.Attack, sortOrder); });
					break;
				}
			case SORT_TYPE_POWER_UP.Defence:
				{
					powerUpItems.Sort((a, b) =>
					{ return PowerUpItemSortExe(a, b, SORT_TYPE_POWER_UP.Defence, sortOrder); });
					break;
				}
		}
    }
	/// <summary>
	/// Comparison used by PowerUpItemSort. For Desc, a and b are swapped, which flips the sign.
	/// With hp 10 and 20, Asc returns -1 so 10 comes first, while Desc compares 20 with 10, returns
	/// 1, and puts 20 first.
	/// </summary>
	private int PowerUpItemSortExe(object a, object b, SORT_TYPE_POWER_UP sortType, SORT_ORDER sortOrder)
	{
		if (sortOrder == SORT_ORDER.Desc)
		{
			object temp = a; 
			a = b; 
			b = temp;
		}

		// Elements that are not IDictionary become null here, and the indexers below would then
		// throw.
		IDictionary aB = a as IDictionary;
		IDictionary bB = b as IDictionary;

		switch (sortType)
		{
			case SORT_TYPE_POWER_UP.Total:	// 総合
				{
					// Total is hp + attack + defence: {10, 5, 3} gives 18 and {8, 8, 8} gives 24,
					// so in Asc the first item comes first.
					long aTotalPower = (long)aB["hp"] + (long)aB["attack"] + (long)aB["defence"];
					long bTotalPower = (long)bB["hp"] + (long)bB["attack"] + (long)bB["defence"];
					return aTotalPower.CompareTo(bTotalPower);
				}
			case SORT_TYPE_POWER_UP.Hp:			// HP
					return ((long)aB["hp"]).CompareTo((long)bB["hp"]);
			case SORT_TYPE_POWER_UP.Attack:		// 攻撃力
					return ((long)aB["attack"]).CompareTo((long)bB["attack"]);
			case SORT_TYPE_POWER_UP.Defence:	// 防御力
					return ((long)aB["defence"]).CompareTo((long)bB["defence"]);
		}
		// An unrecognised type reports every pair as equal.
		return 0;
	}

    /// <summary>
    /// Toggle callbacks fire on uncheck as well as check, so only the toggle that became checked
    /// acts. mIsPowerUpSortButtonFirst is shared with PushSortButtonDesc, so exactly one checked
    /// event across both buttons is ignored before the flag clears.
    /// </summary>
    public void PushSortButtonAsc()
    {
        if (UIToggle.current.value)
        {
            if (mIsPowerUpSortButtonFirst)
            {
                mIsPowerUpSortButtonFirst = false;
                return;
            }
			ButtonSortOrderPowerUp(SORT_ORDER.Asc);
        }
    }

    public void PushSortButtonDesc()
    {
        if (UIToggle.current.value)
        {
            if (mIsPowerUpSortButtonFirst)
            {
                mIsPowerUpSortButtonFirst = false;
                return;
            }
			ButtonSortOrderPowerUp(SORT_ORDER.Desc);
        }
    }

    /// <summary>
    /// Closes the sort dialog; the guard is released again before returning.
    /// </summary>
    public void PushSortButtonClose()
    {
        if (mButtonStatus) {
            return;
        }
        mButtonStatus = true;
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        mPowerUpItemSortListDialog.SetActive(false);
        mButtonStatus = false;
    }

	/// <summary>
	/// Stores the order, then tears down and rebuilds the list the same way ButtonSortTypePowerUp
	/// does for the type.
	/// </summary>
	private void ButtonSortOrderPowerUp(SORT_ORDER sortOrder)
	{
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
		mSortOrderPowerUp = (int)sortOrder;
		onDestroyPowerUp();
		SetPowerUpItemList();
	}

    /// <summary>
    /// Leaves mButtonStatus set and moves to the PowerUpItem scene.
    /// </summary>
    public void PushPowerUpItemBotton()
    {
	    if (mButtonStatus)
	    {
		    return;
	    }
	    mButtonStatus = true;
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        mSceneResources.ChangeScene("PowerUpItem");
    }

    /// <summary>
    /// mButtonStatus stays set until the server callback in FighterBoost clears it, so taps are
    /// ignored while the request is pending.
    /// </summary>
    private void PushBoostItemSetOkButton()
    {
        if (mButtonStatus) {
            return;
        }

        mButtonStatus = true;
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        mCommonOkCancelDialog.SetActive(false);
        mEquipmentPowerUpItemDialog.SetActive(false);
        StartCoroutine(FighterBoost());
	}
    /// <summary>
    /// Sends both selection lists for the selected fighter, then waits each frame until the
    /// callback sets end. The on-screen state is refreshed only after a success.
    /// </summary>
    private IEnumerator FighterBoost()
    {
        var end = false;
        var boostSuccess = false;
        var boost = false;
        // boost records whether boost items were part of this request; it later picks the boost
        // grid or the power-up grid in ResetPrefabData.
        if (selectBoostItem != null && selectBoostItem.Count > 0)
        {
            boost = true;
        }
		StartCoroutine(NetSequence.instance.fighterBoost((long)mSelectFighter["mst_fighter_id"], selectBoostItem, selectPowerupItem
		    , (success) => 
		    {
                if (success)
                {
                    Debug.Log("boost : success");
                    end = true;
                    boostSuccess = true;
                    // The selections are cleared only on success; on failure they are kept, and
                    // only the guard is released.
                    selectBoostItem.Clear(); // 素材格納の初期化
                    selectPowerupItem.Clear(); // 素材格納の初期化
                    mButtonStatus = false;
                }
                else
                {
                    Debug.Log("boost : error");
                    end = true;
                    mButtonStatus = false;
                }
            },true));
        while (!end)
        {
            yield return null;
        }

        if (boostSuccess)
        {
            if (boost)
            {
                // Finds the mBoostItems entry at the tapped plate's position and lowers its amount
                // by one: plate "003" with item_amount 5 becomes 4. The value is written back as a
                // long so later long casts still work.
                int selectItemNum = int.Parse(mSelectPlateName);
                if (mBoostItems != null)
                {
                    int i = 0;
                    foreach (object item in mBoostItems)
                    {
                        if (i == selectItemNum - 1)
                        {
                            Dictionary<string, object> itemData = item as Dictionary<string, object>;
                            itemData["item_amount"] = (long)itemData["item_amount"] - 1;
                            break;
                        }
                        i++;
                    }
                }
            }
            // キャラクターのステータスを更新するために取得し直す
            List<object> fighters = Network.NetworkTask<Network.Fighter>.instance.getFighters() as List<object>;
            // The fighter list is read again, matched by file name, so the status shown reflects
            // the result of the boost.
            Dictionary<string, object> fighter = Misc.recordSearch(fighters, "fighter_file_name", mSelectFighterFileName) as Dictionary<string, object>;
            SetBoostCharacterStatusBoost(fighter);
            AudioToolkitRequest.PlaySE("CALLERO_SE_0105");
            SetEquipBoostItems(fighter);
            // Updates or removes the tapped plate on the grid chosen by boost.
            ResetPrefabData(boost);
        }
    }

    /// <summary>
    /// On the boost side, a stack with more than one item keeps its plate and shows one fewer
    /// (mSelectItemAmount 4 shows "x3"), while the last one removes the plate. On the power-up side
    /// the plate is always removed. mSelectItemAmount itself is not changed here.
    /// </summary>
    private void ResetPrefabData(bool isBoost)
    {
        if (isBoost)
        {
            if (mSelectItemAmount != 1) // 残りが1ではない場合
            {
                mGridBoost.transform.FindChild(mSelectPlateName + "/BoostIcon/Number").GetComponent<UILabel>().text = "x" + SysConvert.ToString(mSelectItemAmount - 1);
            }
            else if (mSelectItemAmount == 1) // 残りが1の場合
            {
                Destroy(mGridBoost.transform.FindChild(mSelectPlateName).gameObject);
            }
            ViewNoItemData(true);
        }
		else
		{
			Destroy(mGridPowerUp.transform.FindChild(mSelectPlateName).gameObject);
			ViewNoItemData(false);
		}
    }
	
    /// <summary>
    /// Clears both selections because PushPowerUpItemPlate only appends; otherwise the next boost
    /// or sale would still carry this choice.
    /// </summary>
    private void PushBoostItemSetCancelButton()
    {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0002");
        selectBoostItem.Clear(); // 素材格納の初期化
		selectPowerupItem.Clear();
		mCommonOkCancelDialog.SetActive(false);
        mEquipmentPowerUpItemDialog.SetActive(false);
		mBoostItemListDialog.SetActive(true);
    }

    /// <summary>
    /// Opens the sale dialog for the recorded power-up item. The loop keeps the last entry that has
    /// selectItemNum. If none is found, selectedPlate stays 0 and the method returns after the
    /// dialogs have already been switched.
    /// </summary>
    public void PushPowerUpItemSellButton()
    {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        mEquipmentPowerUpItemDialog.SetActive(false);
        mSaleEquipmentPowerUpItemDialog.SetActive(true);
        int selectedPlate = 0;
        foreach (IDictionary powerUp in selectPowerupItem)
        {
            if (powerUp.Contains("selectItemNum"))
            {
                selectedPlate = SysConvert.ToInt32((int)powerUp["selectItemNum"]);
            }
        }
        if (selectedPlate == 0)
        {
            return;
        }
        Dictionary<string, object> boostItem = mPowerUpItems[selectedPlate - 1] as Dictionary<string, object>;
        NGUIMisc.setLabel("SaleEquipmentPowerUpItemDialog/ItemPos/SyntheticItemPlate/ItemName", (string)boostItem["item_name"]);
        NGUIMisc.setLabel("SaleEquipmentPowerUpItemDialog/ItemPos/SyntheticItemPlate/ItemInfo", (string)boostItem["item_explanation"]);
        NGUIMisc.setLabel("SaleEquipmentPowerUpItemDialog/ItemPos/SyntheticItemPlate/Status/HpVar", (long)boostItem["hp"]);
        NGUIMisc.setLabel("SaleEquipmentPowerUpItemDialog/ItemPos/SyntheticItemPlate/Status/AtkVar", (long)boostItem["attack"]);
        NGUIMisc.setLabel("SaleEquipmentPowerUpItemDialog/ItemPos/SyntheticItemPlate/Status/DefVar", (long)boostItem["defence"]);
        GameObject SkillPic = mSaleEquipmentPowerUpItemDialog.transform.FindChild("ItemPos/SyntheticItemPlate/BoostIcon/BoostPic").gameObject;
        string iconName = (string)boostItem["item_file_name"];
        ViewCommonMono.instance.SetSkillAssetPath(SkillPic, iconName, "itemIconPath", mSceneResources);
        JsonManager.Create("CharacterMenuMessage.json", "message", null);
        string label = JsonManager.GetDictionary("CHARA_MENU_MSG_SALE_VALUE")["jp"].ToString();
        // Shows the sale price after the localised label and a colon.
        NGUIMisc.setLabel("SaleEquipmentPowerUpItemDialog/Price", label + ": " + (long)boostItem["price"]);
        string message = JsonManager.GetDictionary("CHARA_MENU_MSG_BUY_00")["jp"].ToString();
        NGUIMisc.setLabel("SaleEquipmentPowerUpItemDialog/Message", message);
    }

    /// <summary>
    /// Closes the sale dialog and runs the sale as a coroutine.
    /// </summary>
    public void PushPowerUpItemSellOkButton()
    {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        mSaleEquipmentPowerUpItemDialog.SetActive(false);
        StartCoroutine(SellPowerUpItem());
    }
    /// <summary>
    /// Sells the first selected entry that has an id, and only that one, because of the break. If
    /// no entry has an id, end starts true and the wait loop is skipped. After either result, the
    /// list dialog reopens on the power-up side.
    /// </summary>
    private IEnumerator SellPowerUpItem()
    {
        // Cast<IDictionary> requires every entry to be a dictionary, which PushPowerUpItemPlate
        // ensures.
        var end = !selectPowerupItem.Cast<IDictionary>().Any(p => p.Contains("fighter_powerup_item_id"));
        foreach (IDictionary powerUp in selectPowerupItem)
        {
            if (powerUp.Contains("fighter_powerup_item_id"))
            {
                StartCoroutine(NetSequence.instance.fighterSalePowerup((long)powerUp["fighter_powerup_item_id"],
                    (success) =>
                    {
                        if (success)
                        {
                            end = true;
                            selectPowerupItem.Clear(); // 素材格納の初期化
                            // On success, the held money is refreshed and the sold plate, found
                            // through mSelectPlateName, is removed.
                            TopMenuHeader.UpdateZeny(); // 所持金更新
                            ResetPrefabData(false);
                        }
                        else
                        {
                            end = true;
                        }
                    }, true));
                break;
            }
        }
        while (!end)
        {
            yield return null;
        }
        mBoostItemListDialog.SetActive(true);
        InitScrollWindow(false);
    }

    /// <summary>
    /// Clears the selections so a stale choice is not picked up by the next boost or sale.
    /// </summary>
    public void PushPowerUpItemSellCancelButton()
    {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0002");
        selectBoostItem.Clear(); // 素材格納の初期化
        selectPowerupItem.Clear(); // 素材格納の初期化
        mSaleEquipmentPowerUpItemDialog.SetActive(false);
        mBoostItemListDialog.SetActive(true);
    }

    public void PushBoostDialogBackButton()
    {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0002");
        mBoostItemListDialog.SetActive(false);
    }

    /// <summary>
    /// Leaves the boost view: it reactivates this object and the menu, hides mCharacterBoost,
    /// restores the title, and sets the sub-scene back to Home.
    /// </summary>
    public void onCharacterBoostReturnButton()
    {

        this.gameObject.SetActive(true);
        MenuSetActive(true);
        mCharacterBoost.SetActive(false);
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        SetCharacterTitle();
        mSubScene = SubScene.Home;
		TopMenuHeader.CheckHint();
    }

    public void startCharacterEvolution() {
    }

    /// <summary>
    /// Each stat shown is base plus sub: base attack 120 with sub 30 shows 150.
    /// </summary>
    private void setLeaderStatus(Dictionary<string, object> leaderFighter) {

        NGUIMisc.setLabel("CenterAnchor/CharacterSelect/CharacterSpec/CharacterName", (string)leaderFighter["fighter_name"]);
        NGUIMisc.setLabel("CenterAnchor/CharacterSelect/CharacterSpec/CharacterAbility", (string)leaderFighter["fighter_explanation"]);
        NGUIMisc.setLabel("CenterAnchor/CharacterSelect/CharacterSpec/LevelVar", (long)leaderFighter["fighter_level"]);
        NGUIMisc.setLabel("CenterAnchor/CharacterSelect/CharacterPara/AtkVar",   ((long)leaderFighter["fighter_base_attack"]) + (long)leaderFighter["fighter_sub_attack"]);
        NGUIMisc.setLabel("CenterAnchor/CharacterSelect/CharacterPara/DefVar", (long)leaderFighter["fighter_base_defence"] + (long)leaderFighter["fighter_sub_defence"]);
        NGUIMisc.setLabel("CenterAnchor/CharacterSelect/CharacterPara/HpVar", (long)leaderFighter["fighter_base_hp"] + (long)leaderFighter["fighter_sub_hp"]);
    }

    /// <summary>
    /// Shows the selected fighter in the middle frame, with its neighbours in the fighter list on
    /// either side, wrapping at both ends. With 5 fighters, index 0 gives [4, 0, 1] and index 4
    /// gives [3, 4, 0]. Prefab names are indexed by positions in mFighters, so both lists must
    /// share order and length.
    /// </summary>
    private void setCharacters(long mstSelectFighterId) {

        List<string> mFighterPrefabName = ViewCommon.getFighterIconPrefabNames("Sch", false); // アセット名取得
        // プレイヤーが所有するキャラ(自身)
        List<object> mFighters = Network.NetworkTask<Fighter>.instance.getFighters() as List<object>;
        IDictionary selectFighter = Misc.recordSearch(mFighters, "mst_fighter_id", mstSelectFighterId);
        int selectIndex = Misc.recordIndex(mFighters, "mst_fighter_id", mstSelectFighterId);
        // Models from the previous call are cleared first; Download adds each new model to
        // mDestroyTargets.
        destroyTargets();
        List<int> index = new List<int>();
        if (selectIndex == 0)
        {
            index.Add(mFighters.Count - 1);
        }
        else
        { 
           index.Add(selectIndex - 1);
        }
        index.Add(selectIndex);
        if (selectIndex == mFighters.Count - 1)
        {
            index.Add(0);
        }
        else
        {
            index.Add(selectIndex + 1);
        }
        for (int i = 0; i < 3; i++)
        {
            if (index != null)
            {
                GameObject frameObject = GameObject.Find("CenterAnchor/CharacterSelect/CharacterScrollView/pos/SimpleChaFrame0" + i);
                switch (i)
                { 
                    case 0:
                        // Side frames are skipped when they would repeat a fighter. With one
                        // fighter the list is [0, 0, 0] and only the middle frame is filled; with
                        // two fighters and index 0 the list is [1, 0, 1], so the right frame stays
                        // empty.
                        if (index[0] != index[1])
                        {
                            instantiateCharacterPrefab(mFighterPrefabName[index[i]], frameObject);
                        }
                        break;
                    case 1:
                        instantiateCharacterPrefab(mFighterPrefabName[index[i]], frameObject);
                        break;
                    case 2:
                        if (index[1] != index[2] && index[2] != index[0])
                        {
                            instantiateCharacterPrefab(mFighterPrefabName[index[i]], frameObject);
                        }
                        break;
                }
            }
        }
        setLeaderStatus(selectFighter as Dictionary<string, object>);
    }

    /// <summary>
    /// Builds the bundle URL from the development base URL chosen by mSceneResources.mDevelopIndex,
    /// then the simpleCharacterPath entry, then the fighter name. The version is checked against
    /// that URL, and the extension is appended only when the bundle is loaded.
    /// </summary>
    private void instantiateCharacterPrefab(string fighterName, GameObject frameObject) {

        GameObject parentObject = GameObject.Find("SceneResources");

        SceneResources sceneResources = (SceneResources)parentObject.GetComponent(typeof(SceneResources));

        // 開発URLを取得する
        List<string> urlList = ViewCommon.getDevelopURLCode() as List<string>;

        // 共通ファイルの読み込み
        JsonManager.Create("IconAssetInfo.json", "message", null);
        // Replaces BattoleAssetInfo with the IconAssetInfo.json entry for this scene's asset id.
        sceneResources.BattoleAssetInfo = JsonManager.GetDictionary(sceneResources.GetAssetID);

        Debug.Log("### simpleCharacterPath ###" + sceneResources.BattoleAssetInfo["simpleCharacterPath"].ToString());
        Debug.Log("### Extension ###" + sceneResources.BattoleAssetInfo["extension"].ToString());

        string path = sceneResources.BattoleAssetInfo["simpleCharacterPath"].ToString();
        string extension = sceneResources.BattoleAssetInfo["extension"].ToString();

        // URLの作成
        string url = urlList[mSceneResources.mDevelopIndex]+ path + fighterName;

        // AssetBundleのバージョンを照合
        int version = mSceneResources.checkAssetVersion(url);

        // 読み込み
        LoadAssetBundle(url + extension, version, fighterName, frameObject);
    }

    /// <summary>
    /// Returns at once; the model appears when the download coroutine finishes, so the three frames
    /// may fill in any order.
    /// </summary>
    public void LoadAssetBundle(string url, int version, string assetName, GameObject frameObject)
    {
        StartCoroutine(Download(url,version,assetName,frameObject));
    }

    /// <summary>
    /// Loads the bundle and, if an object came back, places a copy under the frame's first child. A
    /// failed load leaves the frame empty.
    /// </summary>
    private IEnumerator Download(string url,int version,string assetName,GameObject frameObject)
    {
        AssetBundleLoader assetBundleLoader = new AssetBundleLoader();
        yield return StartCoroutine(assetBundleLoader.LoadBundle<GameObject>(url, version, assetName, string.Empty));

        if (assetBundleLoader.Obj != null)
        {
            var Instantiate = UnityEngine.Object.Instantiate(assetBundleLoader.Obj, new Vector3(1f, 1f, 1f), Quaternion.identity) as GameObject;
            if (Instantiate != null)
            {
                // Setting transform.parent keeps the world transform, so the local position and
                // scale are set again after parenting.
                Instantiate.transform.parent = frameObject.transform.GetChild(0);
                Instantiate.transform.localPosition = new Vector3(0f, 0f, 0f);

                // オブジェクト生成後にローカルスケール指定しなおし
                Instantiate.transform.localScale = new Vector3(1f, 1f, 1f);

                // 強制破棄用オブジェクトに追加
                mDestroyTargets.Add(Instantiate);
            }
        }
    }

    /// <summary>
    /// Sets the header text, takes the leader fighter's id as the starting selection, builds the
    /// carousel around it and starts the ticker.
    /// </summary>
    public void startCharacterSelect() {
        JsonManager.Create("CharacterMenuMessage.json", "message", null);
        UILabel mHeaderTitle = GameObject.Find("TopAnchor/TopMenuButtonBg/Header_Label").GetComponent<UILabel>();
        mHeaderTitle.text = JsonManager.GetDictionary("CHARA_MENU_MSG_CHANGE_HEADER_TITLE")["jp"].ToString();

        Dictionary<string, object> leaderFighter = ViewCommon.dbGetLeaderFighter();
        mMstSelectFighterId = (long)leaderFighter["mst_fighter_id"] ;
        setCharacters(mMstSelectFighterId);

        StartCoroutine(SetTickerMessage("CharacterSelect"));
    }

    /// <summary>
    /// Sends the selected fighter as the new leader. On success it loads the TopMenu scene and
    /// destroys the downloaded models; on failure nothing changes. The local mSceneResources hides
    /// the field of the same name.
    /// </summary>
    public void onCharacterSelectDecisionButton() {
        mButtonProvision = false;
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        List<object> fighters = Network.NetworkTask<Network.Fighter>.instance.getFighters() as List<object>;
        Dictionary<string, object> fighter = Misc.recordSearch(fighters, "mst_fighter_id", mMstSelectFighterId) as Dictionary<string, object>;
        StartCoroutine(NetSequence.instance.setLeaderFighter((long)fighter["mst_fighter_id"], (success) =>
        {
            if (success)
            {
                GameObject parentObject = GameObject.Find("SceneResources");
                SceneResources mSceneResources = (SceneResources)parentObject.GetComponent(typeof(SceneResources));
                mSceneResources.ChangeScene("TopMenu");
                destroyTargets();
            }
            else
            {
            }
        },true));
    }

    /// <summary>
    /// Removes the carousel models, restores the menu and title, and sets the sub-scene back to
    /// Home.
    /// </summary>
    public void onCharacterSelectReturnButton() {

        ResetCharacter();
        MenuSetActive(true);
        RootChildSetActive("CharacterSelect", false);
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        SetCharacterTitle();
        mSubScene = SubScene.Home;
		TopMenuHeader.CheckHint();
    }

    /// <summary>
    /// Destroys the models under CharacterPos in each of the three frames, matching by the name
    /// prefix. Unity's Destroy takes effect at the end of the frame, so childCount and the child
    /// indices stay stable while the loop runs.
    /// </summary>
    private void ResetCharacter() {

        for (int i = 0; i < 3; i++)
        {
            GameObject frameObject = GameObject.Find("CenterAnchor/CharacterSelect/CharacterScrollView/pos/SimpleChaFrame0" + i);

            GameObject ModelPos = frameObject.transform.FindChild("CharacterPos").gameObject;
            for (int j = 0; j < ModelPos.transform.childCount; j++)
            {
                GameObject FighterModel = ModelPos.transform.GetChild(j).gameObject;

                if (FighterModel.name.StartsWith("Sch") || FighterModel.name.StartsWith("Cha"))
                {
                    Destroy(FighterModel);
                }
            }

        }
        // Frees assets that nothing references any more, such as those of the destroyed models.
        Resources.UnloadUnusedAssets();
    }
}
