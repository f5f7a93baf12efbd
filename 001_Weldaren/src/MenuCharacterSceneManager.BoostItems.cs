/*
 * Runs the boost screen of the character menu. It shows one fighter's model, base stats and the
 * bonuses of the items in its five boost boxes, and builds the lists of boost items in stock and
 * unused power-up items from which a box can be filled. InitSetUpBoost must run first because it
 * caches the window, grid and prefab references that the other methods use. SetBoostCharacter
 * stores the fighter in mSelectFighter, which SetEquipBoostItems reads. LoadBackground refills
 * mBoostItems and mPowerUpItems and spawns their plates through coroutines. PushBoostBox records
 * the chosen box number, and PushBoostItemPlate later uses it when it queues an equip entry.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Tools;
using Network;

public partial class MenuCharacterSceneManager : MonoBehaviour
{
	#region MenuCharacterSceneManagerBoost

	//初回起動処理
	private void InitSetUpBoost()
	{
		//ゲームオブジェクトの読み込み
		mCharacterBoost     	= transform.FindChild("CharacterBoost").gameObject;
		// Both plate prefabs are loaded once here and instantiated per list entry later; the boost
		// one is used by CreateBoostItemPrefabOne.
		mResBoostItem       	= Resources.Load("CharacterScene/BoostItemPlate");
		mResPowerUpItem     	= Resources.Load("CharacterScene/SyntheticItemPlate");
		mWindowBoost			= mBoostItemListDialog.transform.FindChild("WindowNormal").gameObject;
		// The grids are the parents of the spawned plates, so clearing and repositioning a list
		// works on these objects.
		mGridBoost  			= mBoostItemListDialog.transform.FindChild("WindowNormal/ScrollView/Grid").gameObject;
		mWindowPowerUp			= mBoostItemListDialog.transform.FindChild("WindowPowerUp").gameObject;
		mGridPowerUp  			= mBoostItemListDialog.transform.FindChild("WindowPowerUp/ScrollView/Grid").gameObject;

		//json読み込み、共通メッセージのセット
		JsonManager.Create("CharacterMenuMessage.json", "message");
		
		//共通メッセージのセット
		UILabel topMenu = GameObject.Find("TopAnchor/TopMenuButtonBg/Header_Label").GetComponent<UILabel>();
		// Every text is read from the "jp" field of a JsonManager entry, so the matching JSON file
		// must be created before its keys are looked up.
		topMenu.text = JsonManager.GetDictionary("CHARA_MENU_MSG_BOOST_HEADER_TITLE") ["jp"].ToString();
		
		NGUIMisc.setLabel("CenterAnchor/CharacterBoost/CharacterStatus/CharacterPara/Hp" ,JsonManager.GetDictionary("CHARA_MENU_MSG_STATUS_HP") ["jp"].ToString() + ":");
		NGUIMisc.setLabel("CenterAnchor/CharacterBoost/CharacterStatus/CharacterPara/Atk",JsonManager.GetDictionary("CHARA_MENU_MSG_STATUS_ATK")["jp"].ToString() + ":");
		NGUIMisc.setLabel("CenterAnchor/CharacterBoost/CharacterStatus/CharacterPara/Def",JsonManager.GetDictionary("CHARA_MENU_MSG_STATUS_DEF") ["jp"].ToString() + ":");
		NGUIMisc.setLabel("CenterAnchor/CharacterBoost/BoostBoxs/Label",JsonManager.GetDictionary("CHARA_MENU_MSG_BOOST_ITEM") ["jp"].ToString());
		NGUIMisc.setLabel("CenterAnchor/CharacterBoost/ButtonChaChange/Label",JsonManager.GetDictionary("CHARA_MENU_MSG_FIGHTER_CHANGE") ["jp"].ToString());
		
		//ファイター選択画面ウィンドウ
		mCharacterListDialog.transform.FindChild("CommonWindow/TiltleBg/HeaderText").GetComponent<UILabel>().text = JsonManager.GetDictionary("CHARA_MENU_MSG_FIGHTER_LIST") ["jp"].ToString();
		mCharacterListDialog.transform.FindChild("CommonWindow/TiltleBg/Message"   ).GetComponent<UILabel>().text = JsonManager.GetDictionary("CHARA_MENU_MSG_DIALOG_MSG_SELECT_FIGHTER") ["jp"].ToString();
		mCharacterListDialog.transform.FindChild("ButtonCancel/Label" ).GetComponent<UILabel>().text = JsonManager.GetDictionary("CHARA_MENU_MSG_DIALOG_BUTTON_CANCEL") ["jp"].ToString();
		
		//ブーストアイテムリストウィンドウ
		mBoostItemListDialog.transform.FindChild("CommonWindow/TiltleBg/HeaderText").GetComponent<UILabel>().text = JsonManager.GetDictionary("CHARA_MENU_MSG_BOOST_ITEM_LIST") ["jp"].ToString();
		mBoostItemListDialog.transform.FindChild("ButtonCancel/Label" ).GetComponent<UILabel>().text = JsonManager.GetDictionary("CHARA_MENU_MSG_DIALOG_BUTTON_BACK") ["jp"].ToString();
		
		//json読み込み
		JsonManager.Create("DialogMessage.json", "message");
		
		//ソートメッセージの設定
		string totalMes = JsonManager.GetDictionary("DIALOG_MSG_SORT_TOTAL") ["jp"].ToString();
		string hpMes 	= JsonManager.GetDictionary("DIALOG_MSG_SORT_HP") ["jp"].ToString();
		string atkMes 	= JsonManager.GetDictionary("DIALOG_MSG_SORT_ATTACK") ["jp"].ToString();
		string defMes 	= JsonManager.GetDictionary("DIALOG_MSG_SORT_DEFENSE") ["jp"].ToString();
		string order 	= JsonManager.GetDictionary("DIALOG_MSG_SORT_ORDER") ["jp"].ToString();
		
		// If mSortTypePowerUp matches none of the four cases, typeMes stays empty and the sort
		// button shows only the order text.
		string typeMes = string.Empty;
		switch((SORT_TYPE_POWER_UP)mSortTypePowerUp)
		{
			case SORT_TYPE_POWER_UP.Total:	typeMes = totalMes;	break;
			case SORT_TYPE_POWER_UP.Hp:		typeMes = hpMes;	break;
			case SORT_TYPE_POWER_UP.Attack:	typeMes = atkMes;	break;
			case SORT_TYPE_POWER_UP.Defence:typeMes = defMes;	break;
		}
		//ソートボタンのセット
		mBoostItemListDialog.transform.FindChild("SortButton/Label").GetComponent<UILabel>().text = typeMes + order;
	}

	//ファイターをブーストボックスに表示する
	private void SetBoostCharacter(Dictionary<string, object> fighter)
	{
		// This must be set before SetEquipBoostItems runs, because that method filters by
		// mSelectFighter rather than by its parameter.
		mSelectFighter = fighter;
		GameObject chaFrame = mCharacterBoost.transform.FindChild("ChaFrame").gameObject;
		GameObject chaPos   = mCharacterBoost.transform.FindChild("ChaFrame/CharacterPos").gameObject;
		// The model from any earlier fighter is destroyed first so that the frame does not show
		// two models.
		foreach (GameObject o in ViewCommon.getChildren(chaPos, false)) {
			Destroy(o);
		}
		// SelectPlayer must be set here because it later builds fighterPath, and the asset info is
		// read through mSceneResources.GetAssetID.
		mSceneResources.SelectPlayer = (string)fighter["fighter_file_name"];
		SetBoostCharacterStatus(fighter);			//ファイターのステータスをセットする
		SetEquipBoostItems(fighter);				//ファイターの装備中のブーストアイテム一覧を取得
		List<string> devArray = ViewCommon.getDevelopURLCode();
		JsonManager.Create("IconAssetInfo.json", "message");
		mSceneResources.BattoleAssetInfo = JsonManager.GetDictionary( mSceneResources.GetAssetID );
		// The model bundle is requested only while mCharaPrefab is null, so a fighter change does
		// not start a new load once a prefab exists.
		if(mCharaPrefab == null)
		{
			string fighterPath = "Sch" + mSceneResources.GetComponent<SceneResources>().SelectPlayer;
			string simplePath = mSceneResources.BattoleAssetInfo["simpleCharacterPath"].ToString();
			string extension = mSceneResources.BattoleAssetInfo["extension"].ToString();
			// The asset path is the list entry at mDevelopIndex, then simplePath, then "Sch" plus
			// the file name. For example, SelectPlayer "A01" gives fighterPath "SchA01". The
			// extension is appended only at the LoadAssetBundle call, not for the version check.
			string apath = devArray[mSceneResources.mDevelopIndex] + simplePath + fighterPath;
			int uassetVersion = mSceneResources.checkAssetVersion(apath);
			LoadAssetBundle( apath + extension, uassetVersion, fighterPath , chaFrame );
		}
	}

	private void SetBoostCharacterStatus(Dictionary<string, object> fighter)
	{
		GameObject chaStatusObject = mCharacterBoost.transform.FindChild("CharacterStatus").gameObject;
		NGUIMisc.setLabel("CenterAnchor/CharacterBoost/CharacterStatus/CharacterName",  (string)fighter["fighter_name"]);
		// Numeric fields are unboxed as long, so the fighter dictionary must hold boxed long
		// values; any other type throws InvalidCastException.
		NGUIMisc.setLabel("CenterAnchor/CharacterBoost/CharacterStatus/LabelLevel",  (long)fighter["fighter_level"]);
		NGUIMisc.setLabel("CenterAnchor/CharacterBoost/CharacterStatus/CharacterPara/HpVar",  (long)fighter["fighter_base_hp"]);
		NGUIMisc.setLabel("CenterAnchor/CharacterBoost/CharacterStatus/CharacterPara/AtkVar", (long)fighter["fighter_base_attack"]);
		NGUIMisc.setLabel("CenterAnchor/CharacterBoost/CharacterStatus/CharacterPara/DefVar", (long)fighter["fighter_base_defence"]);

		SetBoostCharacterStatusBoost(fighter);
	}

	//ブースト値の表示
	private void SetBoostCharacterStatusBoost(Dictionary<string, object> fighter)
	{
		// A zero bonus clears the label, and a nonzero bonus is prefixed with a plus sign. For
		// example, fighter_sub_hp 120 shows "+120".
		NGUIMisc.setLabel("CenterAnchor/CharacterBoost/CharacterStatus/CharacterPara/HpVarPlus", (long)fighter["fighter_sub_hp"]==0L ? string.Empty :"+"+ Convert.ToString((long)fighter["fighter_sub_hp"]));
		NGUIMisc.setLabel("CenterAnchor/CharacterBoost/CharacterStatus/CharacterPara/AtkVarPlus", (long)fighter["fighter_sub_attack"]==0L ? string.Empty :"+"+ Convert.ToString((long)fighter["fighter_sub_attack"]));
		NGUIMisc.setLabel("CenterAnchor/CharacterBoost/CharacterStatus/CharacterPara/DefVarPlus", (long)fighter["fighter_sub_defence"]==0L ? string.Empty :"+"+ Convert.ToString((long)fighter["fighter_sub_defence"]));
	}

	//装備中のブーストアイテムをセット
	private void SetEquipBoostItems(Dictionary<string, object> fighter)
	{
		//全ブーストボックスを初期化
		for(int i=0; i<5; i++){
			// With i from 0 to 4, the boxes Box01 to Box05 are reset: the texture is cleared and
			// the icon and all six bonus labels are hidden, so a box with no deck record stays
			// blank.
			string boostBoxNum = Convert.ToString(i+1);
			GameObject SkillPic = mCharacterBoost.transform.FindChild("BoostBoxs/Box0"+ boostBoxNum +"/BoostPic").gameObject;
			SkillPic.GetComponent<UITexture>().material = null;
			SkillPic.SetActive(false);
			mCharacterBoost.transform.FindChild("BoostBoxs/Box0"+ boostBoxNum +"/PlusLabel/HpPlus").gameObject.SetActive(false);
			mCharacterBoost.transform.FindChild("BoostBoxs/Box0"+ boostBoxNum +"/PlusLabel/AtkPlus").gameObject.SetActive(false);
			mCharacterBoost.transform.FindChild("BoostBoxs/Box0"+ boostBoxNum +"/PlusLabel/DefPlus").gameObject.SetActive(false);
			mCharacterBoost.transform.FindChild("BoostBoxs/Box0"+ boostBoxNum +"/PlusLabel/HpPlusVar").gameObject.SetActive(false);
			mCharacterBoost.transform.FindChild("BoostBoxs/Box0"+ boostBoxNum +"/PlusLabel/AtkPlusVar").gameObject.SetActive(false);
			mCharacterBoost.transform.FindChild("BoostBoxs/Box0"+ boostBoxNum +"/PlusLabel/DefPlusVar").gameObject.SetActive(false);
		}

		//ファイターが装備しているブーストアイテム情報をセットする
		System.Collections.IList boostDeckDataList    = NetworkTask<Fighter>.instance.getFighterBoostDecks();
		// Both the deck records and the boost item master are narrowed to the selected fighter's
		// mst_fighter_id before any lookups are made.
		System.Collections.IList boostDeckDataListOne = Misc.recordSearches(boostDeckDataList,"mst_fighter_id",(long)mSelectFighter["mst_fighter_id"]);
		System.Collections.IList boostItemList        = NetworkTask<Fighter>.instance.getMstFighterBoostItems();
		System.Collections.IList boostItemListOne     = Misc.recordSearches(boostItemList,"mst_fighter_id",(long)mSelectFighter["mst_fighter_id"]);
		System.Collections.IList itemList             = NetworkTask<Item>.instance.getMstItems();
		Debug.Log("++++++++++++++++++++++++++++++++++++++++++++++++++ boostDataList.Count : "+boostDeckDataListOne.Count );
		foreach(object val in boostDeckDataListOne)
		{
			Dictionary<string,object> boostData = val as Dictionary<string, object>;
			IDictionary boostItemData = null;
			
			long boostHp=0, boostAtk=0, boostDef=0;
			// The deck id picks the box by name. For example, boost_deck_id 3 gives
			// "BoostBoxs/Box03".
			string boostNumber = Convert.ToString( boostData["boost_deck_id"] );
			GameObject SkillPic = mCharacterBoost.transform.FindChild("BoostBoxs/Box0"+ boostNumber +"/BoostPic").gameObject;
			// A slot is treated as a regular boost item when it has a nonzero mst_item_id, and
			// otherwise as a power-up item when it has a nonzero fighter_powerup_item_id. If both
			// are absent or zero, all three gains stay 0.
			if( boostData.ContainsKey("mst_item_id") && (long)boostData["mst_item_id"]!=0 )
			{
				// The icon file name comes from the general item master, but the stat gains come
				// from the fighter-specific boost record found on the next lines.
				IDictionary itemData = Misc.recordSearch(itemList , "mst_item_id", (long)boostData["mst_item_id"]);
				string fileName = (string)itemData["item_file_name"];
				ViewCommonMono.instance.SetSkillAssetPath(SkillPic,fileName,"itemIconPath" ,mSceneResources);															//アセット画像の登録
				boostItemData = Misc.recordSearch(boostItemListOne , "mst_item_id", (long)boostData["mst_item_id"]) as Dictionary<string, object>;
				boostHp  		= (long)boostItemData["gain_fighter_hp"];
				boostAtk 		= (long)boostItemData["gain_fighter_attack"];
				boostDef 		= (long)boostItemData["gain_fighter_defence"];
			}else if( boostData.ContainsKey("fighter_powerup_item_id") && (long)boostData["fighter_powerup_item_id"]!=0 )
			{
				List<object> powerupItemDataList1 = NetworkTask<Fighter>.instance.getFighterPowerupItems() as List<object>;
				// The loop does not break, so if several power-up records share the id, the last
				// match sets the gains and the icon.
				foreach( IDictionary data in powerupItemDataList1 )
				{
					if((long)data["fighter_powerup_item_id"] == (long)boostData["fighter_powerup_item_id"])
					{
						boostItemData 	= data;
						boostHp  	  	= (long)data["hp"];
						boostAtk 	   	= (long)data["attack"];
						boostDef 		= (long)data["defence"];
						string fileName = (string)data["item_file_name"];
						ViewCommonMono.instance.SetSkillAssetPath(SkillPic,fileName,"itemIconPath" ,mSceneResources);														//アセット画像の登録
					}
				}
			}

			// This is called for every deck record, including empty ones, whose zero gains leave
			// the labels hidden.
			ViewBoostValue(boostNumber, boostHp, boostAtk, boostDef);
		}
	}

	//ブーストアイテムの上昇分表示
	private void ViewBoostValue(string num,long boostHp, long boostAtk, long boostDef)
	{
		// Only positive gains make their caption and value labels visible; the reset loop in
		// SetEquipBoostItems has already hidden all of them.
		if(boostHp>0){
			mCharacterBoost.transform.FindChild("BoostBoxs/Box0"+ num +"/PlusLabel/HpPlus").gameObject.SetActive(true);
			mCharacterBoost.transform.FindChild("BoostBoxs/Box0"+ num +"/PlusLabel/HpPlusVar").gameObject.SetActive(true);
		}
		if(boostAtk>0){
			mCharacterBoost.transform.FindChild("BoostBoxs/Box0"+ num +"/PlusLabel/AtkPlus").gameObject.SetActive(true);
			mCharacterBoost.transform.FindChild("BoostBoxs/Box0"+ num +"/PlusLabel/AtkPlusVar").gameObject.SetActive(true);
		}
		if(boostDef>0){
			mCharacterBoost.transform.FindChild("BoostBoxs/Box0"+ num +"/PlusLabel/DefPlus").gameObject.SetActive(true);
			mCharacterBoost.transform.FindChild("BoostBoxs/Box0"+ num +"/PlusLabel/DefPlusVar").gameObject.SetActive(true);
		}

		//json読み込み、共通メッセージのセット
		JsonManager.Create("DialogMessage.json", "message");
		
		// The HP caption reuses the sort-dialog key, while attack and defence use separate ATKPLUS
		// and DEFPLUS keys.
		string hpMes 	= JsonManager.GetDictionary("DIALOG_MSG_SORT_HP") ["jp"].ToString();
		string atkMes 	= JsonManager.GetDictionary("DIALOG_MSG_SORT_ATKPLUS") ["jp"].ToString();
		string defMes 	= JsonManager.GetDictionary("DIALOG_MSG_SORT_DEFPLUS") ["jp"].ToString();

		NGUIMisc.setLabel("CenterAnchor/CharacterBoost/BoostBoxs/Box0"+num+"/PlusLabel/HpPlus",hpMes);
		NGUIMisc.setLabel("CenterAnchor/CharacterBoost/BoostBoxs/Box0"+num+"/PlusLabel/AtkPlus",atkMes);
		NGUIMisc.setLabel("CenterAnchor/CharacterBoost/BoostBoxs/Box0"+num+"/PlusLabel/DefPlus",defMes);
		// The texts are set even for gains that stay hidden. For example, boostHp 0 writes "+0"
		// into a label that is not shown.
		NGUIMisc.setLabel("CenterAnchor/CharacterBoost/BoostBoxs/Box0"+num+"/PlusLabel/HpPlusVar","+"+boostHp);
		NGUIMisc.setLabel("CenterAnchor/CharacterBoost/BoostBoxs/Box0"+num+"/PlusLabel/AtkPlusVar","+"+boostAtk);
		NGUIMisc.setLabel("CenterAnchor/CharacterBoost/BoostBoxs/Box0"+num+"/PlusLabel/DefPlusVar","+"+boostDef);
	}

	//ブーストボックスを押したとき
	public void PushBoostBox()
	{
		//クリック音再生
		AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
		// When no boost item is in stock and no power-up item is unused, a notice dialog is shown
		// and the method returns before reading the box number or opening the list.
		if(!CheckPossessionItem())
		{
			JsonManager.Create("CharacterMenuMessage.json"	,"message");
			var messages = new Dictionary<string,object>(){
				{"title",JsonManager.GetDictionary("CHARA_MENU_MSG_DIALOG_NO_BOOST_ITEM_TITLE") ["jp"].ToString()},
				{"msg"	,JsonManager.GetDictionary("CHARA_MENU_MSG_DIALOG_NO_BOOST_ITEM_MSG") ["jp"].ToString()}
			};
			ViewCommonMono.instance.CreateCommonOkDialog((string)messages["title"],(string)messages["msg"],(ViewCommonMono.ButtonResultId buttonId)=>{
				if( buttonId == ViewCommonMono.ButtonResultId.ok )
				{
				}
			});
			return;
		}
		//選択ブーストボックスのシリアルIDを取得
		string name   = UIButton.current.gameObject.transform.name;
		// Only the last character of the pressed button's name is parsed. For example, "Box03"
		// gives '3', which becomes 3. This value later becomes boost_deck_id in
		// PushBoostItemPlate.
		mSelectBoostBox = long.Parse(Convert.ToString(name[name.Length-1]));

		//ブーストアイテムのリストウィンドウを開く
		mBoostItemListDialog.SetActive(true);
		
		//ブーストタブがオンの時のみソートボタンを表示する
		if( mBoostItemListDialog.transform.FindChild("Tabs/TabPowerUp").GetComponent<UIToggle>().value )
		{
			// With the power-up tab on, the sort button is shown and the power-up window is
			// refreshed; otherwise the boost window is refreshed.
			mBoostItemListDialog.transform.FindChild("SortButton").gameObject.SetActive(true);
			InitScrollWindow(false);
			ViewNoItemData(false);
		}else{
			mBoostItemListDialog.transform.FindChild("SortButton").gameObject.SetActive(false);
			InitScrollWindow(true);
			ViewNoItemData(true);
		}
	}

	//アイテム未所持のメッセージ表示（ダイアログ遷移前に処理
	private void ViewNoItemData(bool isBoost)
	{
		//ブーストアイテムのsetActive
		if(isBoost)
		{
			// The other window's empty-label is hidden first. The own label is shown only when
			// there is nothing to list; otherwise both labels end up hidden.
			mWindowPowerUp.transform.FindChild("NoItemLabel").gameObject.SetActive(false);
			if(!CheckPossessionBoostItem())
			{
				mWindowBoost.transform.FindChild("NoItemLabel").gameObject.SetActive(true);
				return;
			}
		}else{
			mWindowBoost.transform.FindChild("NoItemLabel").gameObject.SetActive(false);
			if(!CheckPossessionPowerUpItem())
			{
				mWindowPowerUp.transform.FindChild("NoItemLabel").gameObject.SetActive(true);
				return;
			}
		}
		mWindowBoost.transform.FindChild("NoItemLabel").gameObject.SetActive(false);
		mWindowPowerUp.transform.FindChild("NoItemLabel").gameObject.SetActive(false);
	}

	private void InitScrollWindow( bool isBoost )
	{
		GameObject obj = null;
		GameObject gridObj = null;
		List<object> items = null;

		if(isBoost){
			obj = mWindowBoost;
			gridObj = mGridBoost;
			items = mBoostItems;
		}else{
			obj = mWindowPowerUp;
			gridObj = mGridPowerUp;
			items = mPowerUpItems;
		}
		//ScrollViewのサイズからアイテム初期表示数を計算する
		UIPanel scroll = obj.transform.FindChild("ScrollView").GetComponent<UIPanel>();
		// The visible row count is the clip height divided by the cell height, plus one. For
		// example, a height of 400 and cells of 120 give 3 + 1 = 4, so 4 or more items turn on the
		// scrollbar, which is moved back to 0.
		float cyHeight = scroll.baseClipRegion.w;
		float itemSize = gridObj.GetComponent<UIGrid>().cellHeight;
		int dispItemNum = (int)(cyHeight / itemSize) + 1;

		//アイテム数がscroll内に収まらない場合はスクロールバーを活性化する
		if(items.Count >= dispItemNum)
		{
			obj.transform.FindChild("ScrollBar").gameObject.GetComponent<UIScrollBar>().value = 0;
			obj.transform.FindChild("ScrollBar").gameObject.SetActive(true);
		}else{
			obj.transform.FindChild("ScrollBar").gameObject.SetActive(false);
		}
		//リストウィンドウを再表示させる
		gridObj.GetComponent<UIGrid>().Reposition();
		obj.transform.FindChild("ScrollView").GetComponent<UIScrollView>().ResetPosition();
	}

	private IEnumerator LoadBackground()
	{
		// When nothing is held, the existing plates and lists are left as they are.
		if(!CheckPossessionItem() )
		{
			yield break;
		}
		//アイテム一覧をセットする
		onDestroyBoost();
		onDestroyPowerUp();
		mBoostItems.Clear();
		mPowerUpItems.Clear();
		mGridBoost.GetComponent<UIGrid>().Reposition();
		mWindowBoost.transform.FindChild("ScrollView").GetComponent<UIScrollView>().ResetPosition();
		// The scrollbar stays hidden until InitScrollWindow decides again from the new item count.
		mWindowBoost.transform.FindChild("ScrollBar").gameObject.SetActive(false);

		setPowerUpList();
		// All the work above runs synchronously in the first step; the yield only ends the
		// coroutine.
		yield  return null;
	}

	private void onDestroyBoost()
	{
		Debug.Log("onDestroy");
		//既存パーツの削除
		foreach(GameObject obj in mGridBoostList)
		{
			// Destroy takes effect at the end of the frame, and the tracking list is cleared so
			// that no stale plate references remain.
			Destroy(obj);
		}
		mGridBoostList.Clear();
		//プレハブ解放
		Resources.UnloadUnusedAssets();
	}

	private void onDestroyPowerUp()
	{
		Debug.Log("onDestroyPowerUp");
		//既存パーツの削除
		foreach(GameObject obj in mGridPowerUpList)
		{
			Destroy(obj);
		}
		mGridPowerUpList.Clear();
		// The power-up data list is cleared together with its plates, so the list and the grid
		// stay in step.
		mPowerUpItems.Clear();
		mGridPowerUp.GetComponent<UIGrid>().Reposition();
		mWindowPowerUp.transform.FindChild("ScrollView").GetComponent<UIScrollView>().ResetPosition();
		mWindowPowerUp.transform.FindChild("ScrollBar").gameObject.SetActive(false);
	}

	//持っているブーストアイテムが全くない場合はfalse
	private bool CheckPossessionItem()
	{
		// Boost stock is checked first, so the power-up list is read only when no boost item has a
		// positive amount.
		if(CheckPossessionBoostItem())	return true;
		if(CheckPossessionPowerUpItem())return true;
		return false;
	}

	//持っているブーストアイテムがあるかチェック
	private bool CheckPossessionBoostItem()
	{
		//ブーストアイテムを取得する
		List<object> itemList = NetworkTask<Item>.instance.getItems() as List<object>;
		// Items are kept only when their item_genre equals ITEM_TYPE_BOOST. The first one with a
		// positive item_amount returns true, and an empty result returns false.
		System.Collections.IList boostItemList = Misc.recordSearches(itemList,"item_genre", ITEM_TYPE_BOOST);
		foreach (object val in boostItemList)
		{
			Dictionary<string,object> item = val as Dictionary<string, object>;
			if((long)item["item_amount"] > 0)
			{
				return true;
			}
		}
		return false;
	}

	//未使用の強化アイテムがあるかチェック
	private bool CheckPossessionPowerUpItem()
	{
		//強化一覧を取得する

		List<object> itemList = NetworkTask<Fighter>.instance.getFighterPowerupItems() as List<object>;
		foreach( IDictionary item in itemList )
		{
			// Any record with is_use equal to 0 returns true at once; an empty list returns false.
			if((long)item["is_use"] == 0)
			{
				return true;
			}
		}
		return false;
	}
	
	//ブーストアイテムリスト、強化一覧をセットする
	private void setPowerUpList()
	{
		// The boost list is built before the power-up list. Each one starts its own plate
		// creation.
		SetBoostItemList();
		SetPowerUpItemList();
	}

	//ブーストアイテム一覧
	private void SetBoostItemList()
	{
		//ブーストアイテムを取得する
		List<object> itemList = NetworkTask<Item>.instance.getItems() as List<object>;
		//ソート指定保持のためここでソートをかける
		itemList.Sort((a,b) =>
		  {
			Dictionary<string, object> A = a as Dictionary<string, object>;
			Dictionary<string, object> B = b as Dictionary<string, object>;
			// List.Sort reorders the list object returned by getItems, in ascending mst_item_id
			// order. For example, ids 30 and 12 give a difference of 18, so 12 comes first.
			return (int)((long)A["mst_item_id"] - (long)B["mst_item_id"]);
		});
		System.Collections.IList boostItemList = Misc.recordSearches(itemList,"item_genre", ITEM_TYPE_BOOST);
		foreach (object val in boostItemList)
		{
			Dictionary<string,object> item = val as Dictionary<string, object>;
			if((long)item["item_amount"] > 0)
			{
				// Only items with a positive amount are added, and their position in mBoostItems
				// later maps to the plate name.
				mBoostItems.Add(val);
			}
		}
		StartCoroutine(CreateBoostItemPrefab());
	}

	//強化一覧
	private void SetPowerUpItemList()
	{
		//強化一覧を取得する
		List<object> itemList = NetworkTask<Fighter>.instance.getFighterPowerupItems() as List<object>;
		//ソートをかける
		PowerUpItemSort(itemList, (SORT_TYPE_POWER_UP)mSortTypePowerUp, (SORT_ORDER)mSortOrderPowerUp);
		//未使用のアイテム（is_useが0のもの）のみ表示する
		foreach( IDictionary itemData in itemList )
		{
			// The filter runs after PowerUpItemSort, so the unused items keep the chosen sort
			// order.
			if((long)itemData["is_use"] == 0)
			{
				mPowerUpItems.Add(itemData);
			}
		}
		CreatePowerUpItemPrefab();
	}

	private IEnumerator CreateBoostItemPrefab()
	{
		// StartCoroutine runs each plate coroutine up to its first yield right away. The plates
		// exist before InitScrollWindow runs, but their labels are filled about 0.1 seconds later.
		for(int i=0; i<mBoostItems.Count; i++)
		{
			StartCoroutine(CreateBoostItemPrefabOne(i));
		}
		//リストウィンドウを再表示させる
		InitScrollWindow(true);
		yield  return null;
	}

	private IEnumerator CreateBoostItemPrefabOne(int i)
	{
		Dictionary<string,object> boostItem= mBoostItems[i] as Dictionary<string, object>;

		GameObject prefab = Instantiate (mResBoostItem) as GameObject;
		// The plate name is the index plus one, padded to three digits. For example, i = 0 gives
		// "001". PushBoostItemPlate parses this name back to find the entry.
		prefab.name = string.Format("{0:D3}",i+1);
		prefab.transform.parent = mGridBoost.transform;
		prefab.transform.localScale = new Vector3(1,1,1);
		prefab.transform.localPosition = new Vector3(0,0,0);
		// This asks the grid to lay out again now that a new child has been added.
		mGridBoost.GetComponent<UIGrid>().repositionNow = true;

		GameObject SkillIcon = prefab.transform.FindChild("BoostIcon").gameObject;
		GameObject SkillPic  = SkillIcon.transform.FindChild("BoostPic").gameObject;
		SkillIcon.SetActive(true);		
		//アセット画像の登録
		string iconName = (string)boostItem["item_file_name"];
		ViewCommonMono.instance.SetSkillAssetPath(SkillPic,iconName,"itemIconPath" ,mSceneResources);
		//アセット読み込み待ち
	
		yield return new WaitForSeconds(0.1F);
		//アイテム数
		mGridBoost.transform.FindChild(prefab.name+"/BoostIcon/Number").GetComponent<UILabel>().text = "x" + Convert.ToString((long)boostItem["item_amount"]);
		
		//アイテム効果文、名称
		mGridBoost.transform.FindChild(prefab.name+"/ItemName").GetComponent<UILabel>().text = (string)boostItem["item_name"];
		// The labels are found by the plate's name under the grid, so that name must be unique
		// among the grid's children.
		mGridBoost.transform.FindChild(prefab.name+"/ItemInfo").GetComponent<UILabel>().text = (string)boostItem["item_explanation"];
		
		//Button 設定...prefabに「UIButton」が付いている前提
		UIButton button = prefab.GetComponent<UIButton>();
		// A plate click goes to PushBoostItemPlate, which reads the pressed plate through
		// UIButton.current.
		EventDelegate.Add( button.onClick , PushBoostItemPlate );
		
		//プレートをグリッドに格納 あとで削除するときとか便利
		mGridBoostList.Add(prefab);
	
		//リストを２番目まで表示したら先にリポジションをかけて修正させる
		if(i==1)
		{
			// The scroll view is reset once the second plate exists, so the list starts in a
			// correct position before all plates are ready.
			mWindowBoost.transform.FindChild("ScrollView").GetComponent<UIScrollView>().ResetPosition();
		}
		yield  return null;
	}
	
	private void PushBoostItemPlate()
	{
		//クリック音再生
		AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
		//ブーストアイテムのリストウィンドウを消す
		mBoostItemListDialog.SetActive(false);
		//ブーストアイテム変更確認ダイアログを表示
		mCommonOkCancelDialog.SetActive(true);
		
		//Jsonメッセージ読み込み
		JsonManager.Create("CharacterMenuMessage.json", "message");
		
		//共通メッセージのセット
		mCommonOkCancelDialog.transform.FindChild("CommonWindow/TiltleBg/HeaderText").GetComponent<UILabel>().text = JsonManager.GetDictionary("CHARA_MENU_MSG_DIALOG_TITLE_BOOST_EQUIP") ["jp"].ToString();
		mCommonOkCancelDialog.transform.FindChild("Message").GetComponent<UILabel>().text = JsonManager.GetDictionary("CHARA_MENU_MSG_DIALOG_MSG_BOOST_EQUIP") ["jp"].ToString();
		mCommonOkCancelDialog.transform.FindChild("ButtonCancel/Label").GetComponent<UILabel>().text = JsonManager.GetDictionary("CHARA_MENU_MSG_DIALOG_BUTTON_NO") ["jp"].ToString();
		mCommonOkCancelDialog.transform.FindChild("ButtonOk/Label").GetComponent<UILabel>().text = JsonManager.GetDictionary("CHARA_MENU_MSG_DIALOG_BUTTON_YES") ["jp"].ToString();
		
		UIButton button = mCommonOkCancelDialog.transform.FindChild("ButtonOk").GetComponent<UIButton>();
		// The OK and Cancel handlers are attached on every plate press, before the selected item
		// is worked out below.
		EventDelegate.Add( button.onClick , PushBoostItemSetOkButton );
		UIButton button2 = mCommonOkCancelDialog.transform.FindChild("ButtonCancel").GetComponent<UIButton>();
		EventDelegate.Add( button2.onClick , PushBoostItemSetCancelButton );
		
		//アイテムボタンのＩＤを把握する。
		mSelectPlateName = UIButton.current.gameObject.transform.name;
		// The plate name maps back to its list entry. For example, "007" gives 7, and the loop
		// stops at index 6 of mBoostItems.
		int boostItemNum = int.Parse (UIButton.current.gameObject.transform.name);
		long boostItemId = 0;
		if(mBoostItems != null)
		{
			int i = 0;
			foreach (object val in mBoostItems)
			{
				if( i == boostItemNum-1 )
				{
					Dictionary<string,object> boostItem = val as Dictionary<string,object>;
					boostItemId = (long)boostItem["mst_item_id"];
					// The stock count of the chosen item is kept in mSelectItemAmount for later
					// use.
					mSelectItemAmount = (long)boostItem["item_amount"];
					break;
				}
				i++;
			}
		}
		//ブーストアイテムのセットで使うデータを作っておく
		if(boostItemId!=0)
		{
			Dictionary<string,object> selectItem = new Dictionary<string, object>(){
				{"mst_item_id" , boostItemId},
				{"item_amount" , 1},
				{"boost_deck_id" , mSelectBoostBox}
			};
			var List = new List<object>(){selectItem};
			selectBoostItem.Add(List[0]);
		}
	}

	private void CreatePowerUpItemPrefab()
	{
		// Each power-up entry gets its own plate coroutine, in the order of mPowerUpItems after
		// sorting.
		for(int i=0; i<mPowerUpItems.Count; i++)
		{
			StartCoroutine(CreatePowerUpItemPrefabOne(i));
		}
	}
	#endregion
}
