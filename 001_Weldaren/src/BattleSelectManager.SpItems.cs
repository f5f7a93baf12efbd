/*
 * Fills the battle-select dialogs with round details and runs the special-item strip on the
 * start-confirm frame. Round data arrives as a dictionary and is joined against master tables from
 * the network tasks through Tools.Misc.recordSearch and recordSearches. The results are written
 * into fixed, numbered NGUI child objects that are found by path. For special items, setSpItem
 * binds each icon's click to pressSpItem when the item is owned and to buySpItem when it is not.
 * buySpItem stores the chosen record in mBuySPItem, and onPressBuySPItemOk later uses it to buy
 * the item and rebuild the strip. Fields such as mSpItemInfoDialogON, spItemEventSetFlag,
 * mSpItemBarStartPoint, mSpItemBarEndPoint and mSkillIconButtonCounter carry state between these
 * handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using UnityEngine;

using Network;


/// <summary>
/// バトル選択画面のマネージャ。
/// </summary>
public partial class BattleSelectManager:MonoBehaviour
{
	/// <summary>
	/// ラウンドの情報を表示する
	/// drop item
	/// </summary>
	/// <param name='this_round'>
	/// This_round.
	/// </param>
	private void SetDropSkillInfo(Dictionary<string,object> this_round)
	{
		// Every drop slot sits under this SkillList node and is addressed by name with a two-digit
		// index: SkillIcon01, SkillIcon02 and so on.
		GameObject roundDetailedInfoDialog_SkillList = mDialogPanel.transform.FindChild ("RoundDetailedInfoDialog/SkillList").gameObject;
		
		//初期化
		for(int i = 0;i < DROP_ITEM_VIEW_MAX;i++)
		{
			roundDetailedInfoDialog_SkillList.transform.FindChild ("SkillIcon" + (i + 1).ToString ("00")).gameObject.SetActive (false);
		}
		
		// The message table is loaded before the lookup below, and the label takes its jp entry.
		JsonManager.Create ("BattleSelectMessage.json", "message", null);
		NGUIMisc.setLabel("RoundDetailedInfoDialog/SkillList/GetSkill", JsonManager.GetDictionary ("BATTLE_SELECT_MSG_DROP_SKILL")["jp"].ToString ());
		
		var mstMissionDropItems = Network.NetworkTask<Mission>.instance.getMstMissionDropItemsAll ();
		
		// The round's drop group id selects every drop row of that group; each row names an object
		// type and an object id.
		long dropItemID = (long)this_round ["mst_around_mission_drop_item_group_id"];
		var dropItemList = Tools.Misc.recordSearches (mstMissionDropItems, "mst_mission_drop_item_group_id", dropItemID);
		
		var mstItem = Network.NetworkTask<Item>.instance.getMstItems ();
		var mstCard = Network.NetworkTask<Card>.instance.getMstCards ();	
		
		// cardCount counts filled slots, not rows. It advances only for rows that reach the end of
		// the loop, so it serves both as the next slot index (cardCount + 1) and as the stop check
		// against DROP_ITEM_VIEW_MAX.
		int cardCount = 0;

		foreach(IDictionary dropItem in dropItemList)
		{
			if(cardCount >= DROP_ITEM_VIEW_MAX)
			{
				break;
			}

			string skillIconFileName = string.Empty;
			string skillIconPathName = string.Empty;
			

			// Type 0 rows are skipped with continue and use no slot. Type 1 is an item and type 3
			// a card. Type 2 rows keep empty file and path names but still take a slot.
			long objectType = (long) dropItem ["object_type"];
			switch (objectType)
			{
			case 0:
				continue;
			case 1:
				var dropItemInfo = Tools.Misc.recordSearch (mstItem, "mst_item_id", (long)dropItem ["object_id"]) as Dictionary<string,object>; 
				// Only items of genre 100 get an icon file; other item genres keep empty names,
				// yet their slot is still shown and counted.
				if((long)dropItemInfo["item_genre"] == 100)
				{
					skillIconFileName = (string)dropItemInfo ["item_file_name"];
					skillIconPathName = "itemIconPath";
				}

				// Item slots have their card material initialised rather than set from card data.
				ViewCommon.InitCardMaterialParam(roundDetailedInfoDialog_SkillList.transform.FindChild ("SkillIcon" + (cardCount + 1).ToString ("00")).gameObject);
				
				break;
			case 2:
				//未対応
				break;
			case 3:
				var dropCardInfo = Tools.Misc.recordSearch (mstCard, "mst_card_id", (long)dropItem ["object_id"]);
				// Card type 1 uses the skill icon path and types 2 to 4 the item icon path; any
				// other type leaves the path empty.
				skillIconFileName = ViewCommon.getCardPrefabName(dropCardInfo);
				skillIconPathName = string.Empty;
				long cardType = (long)dropCardInfo ["card_type"];
				switch (cardType)
				{
				case 1:
					skillIconPathName = "skillIconPath";
					break;
				case 2:
					skillIconPathName = "itemIconPath";
					break;
				case 3:
					skillIconPathName = "itemIconPath";
					break;
				case 4:
					skillIconPathName = "itemIconPath";
					break;
				}
				
				// The card's info is appended to mPrefabInfo and then used to set this slot's card
				// material. The slot's collider is turned on and SetPressSkillIconButton is
				// started for it as a coroutine.
				SkillPrefabInfo newCardInfo = new SkillPrefabInfo(skillIconFileName,Convert.ToInt64(dropCardInfo["mst_card_id"]),1,1,0,0,
				                                                  Convert.ToInt64(dropCardInfo ["card_rarelity"]),Convert.ToInt64(dropCardInfo ["card_attribute_main"]),string.Empty,0,0,string.Empty,0);
				
				mPrefabInfo.Add(newCardInfo);
				
				GameObject skillObject = roundDetailedInfoDialog_SkillList.transform.FindChild ("SkillIcon" + (cardCount + 1).ToString ("00")).gameObject;
				skillObject.GetComponent<BoxCollider>().enabled = true;
				StartCoroutine (SetPressSkillIconButton (skillObject, true));
				
				ViewCommon.SetCardMaterialParam(newCardInfo,skillObject,null,false);

				break;
			}
			
			// Example: for rows of types 0, 3 and 1 (genre 100), the first row is skipped, the
			// card goes to SkillIcon01 and the item to SkillIcon02.
			roundDetailedInfoDialog_SkillList.transform.FindChild ("SkillIcon" + (cardCount + 1).ToString ("00")).gameObject.SetActive (true);
			ViewCommonMono.instance.SetSkillAssetPath (roundDetailedInfoDialog_SkillList.transform.FindChild ("SkillIcon" + (cardCount + 1).ToString ("00") + "/SkillPic").gameObject, skillIconFileName, skillIconPathName, mSceneResources);
			
			
			cardCount++;
		}
		
	}
	
	
	/// <summary>
	/// ラウンドの情報を表示する
	/// enemy
	/// </summary>
	/// <param name='this_round'>
	/// This_round.
	/// </param>
	/// <param name='missionInfo'>
	/// Mission info.
	/// </param>
	private void SetRoundInfoEnemy(Dictionary<string,object> this_round,Dictionary<string,object> missionInfo)
	{
		// Two dialog layouts are used: RoundInfo3 for special missions, which list extra enemies,
		// and RoundInfo2 for all others.
		JsonManager.Create ("BattleSelectMessage.json", "message", null);
		
		//敵情報スライダーの名前
		string roundInfoName = string.Empty;
		string roundSkillMessage = string.Empty;

		
		var mstEnemys = Network.NetworkTask<Network.Mission>.instance.getMstEnemys ();

		List<long> enemyList = new List<long> ();
		// The mission's own enemy always comes first in the list; for special rounds, the ids from
		// mst_enemy_ids follow in their listed order.
		enemyList.Add ((long)missionInfo ["mst_enemy_id"]);
	
		
		//mission_is_special==1の場合は追加の敵も表示させる
		//スキルは確率計算なので、必ずも発動するとは限らない
		if (this_round.ContainsKey ("mission_is_special") && (long)this_round ["mission_is_special"]==1)
		{
			roundInfoName = "RoundInfo3";
			roundSkillMessage = JsonManager.GetDictionary ("BATTLE_SELECT_MSG_USE_SKILL_ATTRIBUTE")["jp"].ToString ();
			// The overflow counter in slot 6 is hidden here and turned on again only when more
			// than six enemies are reached.
			mDialogPanel.transform.FindChild ("RoundDetailedInfoDialog/" + roundInfoName + "/CharacterIconPos06/Unknown").gameObject.SetActive (false);

			// mst_enemy_ids is a comma-separated string of numbers, so "12,15" adds two enemies; a
			// non-numeric piece makes Convert.ToInt64 throw.
			string mstEnemyIds = (string)this_round ["mst_enemy_ids"];
			string[] mstEnemyIdList = mstEnemyIds.Split (',');
			foreach (var mstEnemyId in mstEnemyIdList)
			{
				enemyList.Add (Convert.ToInt64 (mstEnemyId));
			}
		}
		else
		{
			roundInfoName = "RoundInfo2";
			roundSkillMessage = JsonManager.GetDictionary ("BATTLE_SELECT_MSG_USE_SKILL")["jp"].ToString ();
		}

		
		NGUIMisc.setLabel("RoundDetailedInfoDialog/" + roundInfoName + "/EnemyInfo", JsonManager.GetDictionary ("BATTLE_SELECT_MSG_INFO_ENEMY")["jp"].ToString ());
		
		int enemyCount = 0;
		
		//敵の人数分を表示する
		foreach(var mstEnemyId in enemyList)
		{
			// enemyCount is incremented before use, so it is the 1-based slot number behind
			// CharacterIconPos01 to 06.
			enemyCount++;
			
			//敵は６人以上表示できない
			if(enemyCount > 6)
			{
				// Slot 6 doubles as an overflow marker. When a seventh enemy is reached, the sixth
				// enemy's icon and skills are hidden and a count is shown instead. Example: with 8
				// enemies, slots 1 to 5 show enemies 1 to 5, and slot 6 shows "x3" for enemies 6
				// to 8.
				mDialogPanel.transform.FindChild ("RoundDetailedInfoDialog/" + roundInfoName + "/CharacterIconPos06/CharacterIcon").gameObject.SetActive(false);
				mDialogPanel.transform.FindChild ("RoundDetailedInfoDialog/" + roundInfoName + "/CharacterIconPos06/SkillIcon").gameObject.SetActive(false);
				
				//残り個数を表示
				mDialogPanel.transform.FindChild ("RoundDetailedInfoDialog/" + roundInfoName + "/CharacterIconPos06/Unknown").gameObject.SetActive(true);
				mDialogPanel.transform.FindChild ("RoundDetailedInfoDialog/" + roundInfoName + "/CharacterIconPos06/Unknown/Number").GetComponent<UILabel>().text = "x" + (enemyList.Count - 5).ToString();

				break;
			}
			
			var this_enemy = Tools.Misc.recordSearch (mstEnemys, "mst_enemy_id", mstEnemyId) as Dictionary<string,object>; 
			
			string enemyFileName = (string)this_enemy["enemy_file_name"];
			// The icon asset name is the first two characters of enemy_file_name plus "1",
			// prefixed with "Ich" below. A file name shorter than two characters makes Substring
			// throw.
			enemyFileName = enemyFileName.Substring(0,2);
			enemyFileName += "1";
			
			GameObject this_screen = mDialogPanel.transform.FindChild ("RoundDetailedInfoDialog/" + roundInfoName + "/CharacterIconPos" + enemyCount.ToString("00")).gameObject;
			GameObject enemyIconObject = this_screen.transform.FindChild("CharacterIcon").gameObject;
			enemyIconObject.SetActive(true);
			enemyIconObject.GetComponent<BoxCollider>().enabled = false;
			StartCoroutine (SetSkillAssetPath (enemyIconObject, "Ich" + enemyFileName, "characterIconPath"));
			
			this_screen.transform.FindChild("SkillIcon").gameObject.SetActive(true);
			
			JsonManager.Create ("BattleSelectMessage.json", "message", null);
			
			NGUIMisc.setLabel(roundInfoName + "/EnemyName",(string)this_enemy["enemy_name"]);
			
			NGUIMisc.setLabel(roundInfoName + "/HpVar",(long)this_enemy["enemy_hp"]);
			NGUIMisc.setLabel("RoundDetailedInfoDialog/" + roundInfoName + "/SkillInfo", roundSkillMessage + ":");

			
			// All three skill rows of this slot are cleared and their colour icons hidden before
			// the skills are written, so a slot reused from an earlier round keeps no old entries.
			for(int skillIndex = 0; skillIndex < 3; skillIndex++)
			{
				NGUIMisc.setLabel(roundInfoName + "/SkillIcon/SkillIcon0" + (skillIndex + 1).ToString() + "/SkillName0" + (skillIndex + 1).ToString(),string.Empty);
				
				mDialogPanel.transform.FindChild ("RoundDetailedInfoDialog/" + roundInfoName + "/CharacterIconPos" + enemyCount.ToString("00") + "/SkillIcon/SkillIcon0" + (skillIndex + 1).ToString() + "/SkillIconRed").gameObject.SetActive (false);
				mDialogPanel.transform.FindChild ("RoundDetailedInfoDialog/" + roundInfoName + "/CharacterIconPos" + enemyCount.ToString("00") + "/SkillIcon/SkillIcon0" + (skillIndex + 1).ToString() + "/SkillIconGreen").gameObject.SetActive (false);
				mDialogPanel.transform.FindChild ("RoundDetailedInfoDialog/" + roundInfoName + "/CharacterIconPos" + enemyCount.ToString("00") + "/SkillIcon/SkillIcon0" + (skillIndex + 1).ToString() + "/SkillIconBlue").gameObject.SetActive (false);
				
				NGUIMisc.setLabel(roundInfoName + "/CharacterIconPos" + enemyCount.ToString("00") + "/SkillIcon/SkillIcon0" + (skillIndex + 1).ToString() + "/SkillName0" + (skillIndex + 1).ToString(),string.Empty);
			}
			
			//発動スキルの情報
			var mstSkillInfo = Network.NetworkTask<Network.Mission>.instance.getMstEnemySkills();
			var mstSkillLotteryInfo = Network.NetworkTask<Network.Mission>.instance.getMstEnemySkillLotteryScene();
			// Candidate skills come from this enemy's lottery rows; rows with weight 0 can never
			// be drawn and are left out.
			var mstEnemySkillLotteryInfo = Tools.Misc.recordSearches(mstSkillLotteryInfo,"mst_enemy_id",(long)this_enemy["mst_enemy_id"]);
			
			var mstEnemySkillWaitList = new List<object>();
			foreach(Dictionary<string,object> mstSkillLotteryElement in mstEnemySkillLotteryInfo)
			{
				if((long)mstSkillLotteryElement["weight"] > 0)
				{
					mstEnemySkillWaitList.Add(mstSkillLotteryElement);
				}
			}
			
			// skillCount numbers the visible skill rows from 1. Several lottery rows can name the
			// same skill id, and mstEnemySkillIdList keeps each id to one row.
			int skillCount = 1;
			var mstEnemySkillIdList = new List<long>();
			
			foreach(Dictionary<string,object> waitList in mstEnemySkillWaitList)
			{
				if(mstEnemySkillIdList.Contains((long)waitList["mst_enemy_skill_id"]))
				{
					continue;
				}
				mstEnemySkillIdList.Add((long)waitList["mst_enemy_skill_id"]);
				
				var mstEnemySkillInfo = Tools.Misc.recordSearch(mstSkillInfo,"mst_enemy_skill_id",(long)waitList["mst_enemy_skill_id"]);
				string enemySkillMessage = string.Empty;
				
				// A skill with a puzzle name shows that name with both full-width and ASCII
				// exclamation marks removed; a skill without one shows the generic damage-skill
				// message.
				if(mstEnemySkillInfo["enemy_skill_puzzle_name"] != null)
				{
					enemySkillMessage = (string)mstEnemySkillInfo["enemy_skill_puzzle_name"];
					if(enemySkillMessage.Contains("！")|| enemySkillMessage.Contains("!"))
					{
						enemySkillMessage = enemySkillMessage.Replace("！",string.Empty);
						enemySkillMessage = enemySkillMessage.Replace("!",string.Empty);
					}
				}
				else
				{
					enemySkillMessage = JsonManager.GetDictionary("BATTLE_SELECT_MSG_DAMAGE_SKILL")["jp"].ToString();
				}
				
				NGUIMisc.setLabel(roundInfoName + "/CharacterIconPos"
				                  + enemyCount.ToString("00") + "/SkillIcon/SkillIcon0"
				                  + skillCount.ToString() + "/SkillName0"
				                  + skillCount.ToString(),enemySkillMessage);
				
				string enemySkillAttribute = string.Empty;
				
				long enemySkillAttributeMain = (long)mstEnemySkillInfo ["enemy_skill_attribute_main"];
				// Attributes 0, 1 and 2 select the Red, Green and Blue icon. Any other value
				// leaves the suffix empty, so the path ends in a plain SkillIcon child.
				switch (enemySkillAttributeMain)
				{
				case 0:
					enemySkillAttribute = "Red";
					break;
				case 1:
					enemySkillAttribute = "Green";
					break;
				case 2:
					enemySkillAttribute = "Blue";
					break;
				}
				
				mDialogPanel.transform.FindChild ("RoundDetailedInfoDialog/" + roundInfoName + "/CharacterIconPos" + enemyCount.ToString("00") + "/SkillIcon/SkillIcon0" + skillCount.ToString() + "/SkillIcon" + enemySkillAttribute).gameObject.SetActive (true);
				skillCount++;
			}
		}
		
		//special敵は6人以内でスキルが4つしか
		if(this_round.ContainsKey ("mission_is_special") && (long)this_round ["mission_is_special"]==1)
		{
			// For special rounds, slots above the enemy count are hidden, counting down from 6.
			// Example: with 4 enemies, slots 6 and 5 lose their icon and skill display; with 6 or
			// more, nothing is hidden here.
			for(int x=6;x>enemyList.Count;x--){
				mDialogPanel.transform.FindChild ("RoundDetailedInfoDialog/" + roundInfoName + "/CharacterIconPos" + x.ToString("00") + "/CharacterIcon").gameObject.SetActive(false);
				mDialogPanel.transform.FindChild ("RoundDetailedInfoDialog/" + roundInfoName + "/CharacterIconPos" + x.ToString("00") + "/SkillIcon").gameObject.SetActive(false);
			}
		}
		
	}

	/// <summary>
	/// SPアイテムのボタのリセット
	/// </summary>
	private void ResetSpItemStatus()
	{
		// Genre 15 marks the special items; each one has a grid child named after its
		// item_file_name.
		List<object> mstItems = Network.NetworkTask<Item>.instance.getMstItems() as List<object>;
		List<object> mstSPItems = Tools.Misc.recordSearches(mstItems, "item_genre", 15) as List<object>;
		
		foreach(Dictionary<string,object> mstSPItem in mstSPItems)
		{
			string buySPItemPath = "StartConfirm/SpecialItem/ScrollView/GridSPItem/" + (string)mstSPItem["item_file_name"];
			GameObject buySPItem = GameObject.Find(buySPItemPath);
			// Clearing the Disable overlay deselects every special item, which pressSpItem shows
			// as the full stock count.
			buySPItem.transform.FindChild("Disable").gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// SPアイテムを表示する
	/// </summary>
	private void setSpItem()
	{
		// The strip is reset to its leftmost position, where only the forward button is needed.
		mStartConfirmFrame.transform.FindChild("SpecialItem/ButtonBack").gameObject.SetActive(false);
		
		mStartConfirmFrame.transform.FindChild("SpecialItem/ScrollBar").GetComponent<UIScrollBar>().value = 0f;
		
		GameObject gridSPItemObject = mStartConfirmFrame.transform.FindChild("SpecialItem/ScrollView/GridSPItem").gameObject;
		
		int spItemNumber = gridSPItemObject.transform.childCount;
		float spItemSize = gridSPItemObject.transform.FindChild("SPItem01").GetComponent<UISprite>().drawingDimensions.x;
		float spItemSpace = gridSPItemObject.GetComponent<UIGrid>().cellWidth - spItemSize;
		// The start and end marks are the share of the strip's total width that 50 units take,
		// measured in from each end; SpItemSetButtonStatus compares the scroll value with them.
		// Example: with 7 icons, a read size of 100 and a cell width of 120, the width is 7*100 +
		// 6*20 = 820. That gives marks of about 0.061 and 0.939.
		mSpItemBarStartPoint = 0 + 50 / ((spItemSize * spItemNumber) + (spItemSpace * (spItemNumber - 1)));
		mSpItemBarEndPoint = 1 - 50 / ((spItemSize * spItemNumber) + (spItemSpace * (spItemNumber - 1)));
		
		List<object> mstItems = Network.NetworkTask<Item>.instance.getMstItems() as List<object>;
		List<object> mstSPItems = Tools.Misc.recordSearches(mstItems, "item_genre", 15) as List<object>;

		foreach(Dictionary<string,object> mstSpItem in mstSPItems)
		{
			// The user's item records decide the stock. An item with no record, a null amount or
			// an amount of 0 counts as not owned.
			var items = Network.NetworkTask<Item>.instance.getItems ();
			var thisItem = Tools.Misc.recordSearch (items, "mst_item_id", (long)mstSpItem ["mst_item_id"]);

			string buySPItemPath = "StartConfirm/SpecialItem/ScrollView/GridSPItem/" + (string)mstSpItem ["item_file_name"];
			string stockVer = buySPItemPath + "/ButtonStock/StockVer";

			GameObject buySPItem = GameObject.Find(buySPItemPath);
			GameObject thisSpItemIcon = GameObject.Find("StartConfirm/SpecialItem/ScrollView/GridSPItem/" + (string)mstSpItem ["item_file_name"]).gameObject; 
			UIButton thisSpItemIconButton = thisSpItemIcon.GetComponent<UIButton>();

			if(thisItem != null && thisItem["item_amount"] != null && (long)thisItem["item_amount"] > 0)
			{
				long spItemRestAmount = (long)thisItem["item_amount"];
				// An active Disable overlay means the item is already selected for this battle, so
				// one unit is shown as spent: an amount of 3 shows as 2.
				if(((buySPItem.transform.FindChild("Disable")).gameObject).activeInHierarchy == true)
				{
					spItemRestAmount--;
				}
				NGUIMisc.setLabel (stockVer,spItemRestAmount);
				// Owned items open pressSpItem on click. Items that are not owned show a shop
				// message in the stock label and open buySpItem instead.
				EventDelegate.Add(thisSpItemIconButton.onClick, new EventDelegate.Callback(pressSpItem));
			}
			else
			{
				JsonManager.Create ("ShopMessage.json", "message", null);
				NGUIMisc.setLabel (stockVer,JsonManager.GetDictionary("SHOP_MSG_GEM_BUYGEMDIALOG_20")["jp"].ToString());
				EventDelegate.Add(thisSpItemIconButton.onClick, new EventDelegate.Callback(buySpItem));
			}

			// spItemEventSetFlag is set after the first full pass, so the press and release
			// triggers are attached only on the first call, however often setSpItem runs, for
			// example again after each purchase.
			if(!spItemEventSetFlag)
			{
				EventDelegate eventDelegatePress = new EventDelegate();
				EventDelegate.Parameter paramPress = new EventDelegate.Parameter();
				
				// Each trigger passes the icon's own GameObject as the single parameter of the
				// method named in Set.
				paramPress.obj = thisSpItemIcon;
				
				eventDelegatePress.Set(this, "onPressSpItemIconButton");
				eventDelegatePress.parameters.SetValue(paramPress, 0);
				
				thisSpItemIcon.AddComponent<UIEventTrigger>();
				thisSpItemIcon.GetComponent<UIEventTrigger>().onPress.Add(eventDelegatePress);
				
				EventDelegate eventDelegateRelease = new EventDelegate();
				EventDelegate.Parameter paramRelease = new EventDelegate.Parameter();
				
				paramRelease.obj = thisSpItemIcon;
				
				eventDelegateRelease.Set(this, "onPressSpItemIconButton");
				eventDelegateRelease.parameters.SetValue(paramRelease, 0);
				
				thisSpItemIcon.AddComponent<UIEventTrigger>();
				thisSpItemIcon.GetComponent<UIEventTrigger>().onRelease.Add(eventDelegateRelease);
			}
		}
		spItemEventSetFlag = true;
		
		// The grid layout is recomputed last, after every icon has been updated.
		mStartConfirmFrame.transform.FindChild("SpecialItem/ScrollView/GridSPItem").GetComponent<UIGrid>().Reposition();
	}
	
	public void SpItemSetButtonStatus()
	{
		float scrollBarValue = mStartConfirmFrame.transform.FindChild("SpecialItem/ScrollBar").GetComponent<UIScrollBar>().value;
		
		// Shows only the forward button near the start, only the back button near the end, and
		// both in between. If the start mark is not below the end mark, the first branch wins.
		if(scrollBarValue <= mSpItemBarStartPoint)
		{
			mStartConfirmFrame.transform.FindChild("SpecialItem/ButtonBack").gameObject.SetActive(false);
			mStartConfirmFrame.transform.FindChild("SpecialItem/ButtonNext").gameObject.SetActive(true);
		}
		else if(scrollBarValue >= mSpItemBarEndPoint)
		{
			mStartConfirmFrame.transform.FindChild("SpecialItem/ButtonBack").gameObject.SetActive(true);
			mStartConfirmFrame.transform.FindChild("SpecialItem/ButtonNext").gameObject.SetActive(false);
		}
		else if(mSpItemBarStartPoint < scrollBarValue && scrollBarValue < mSpItemBarEndPoint)
		{
			mStartConfirmFrame.transform.FindChild("SpecialItem/ButtonBack").gameObject.SetActive(true);
			mStartConfirmFrame.transform.FindChild("SpecialItem/ButtonNext").gameObject.SetActive(true);
		}
	}
	
	/// <summary>
	/// スクロールバーの「←」を押して、スクロールバーの値を減少する
	/// </summary>
	public void SpItemLeftButton()
	{
		GameObject gridSPItemObject = mStartConfirmFrame.transform.FindChild("SpecialItem/ScrollView/GridSPItem").gameObject;
		
		// One step is sized as if three icons are visible at once: with 7 icons the step is 1/4,
		// so four presses cover the whole strip. The value is clamped at 0 below.
		float scrollStep = (float)1 / (gridSPItemObject.transform.childCount - 3);
		UIScrollBar uiScrollBar = mStartConfirmFrame.transform.FindChild("SpecialItem/ScrollBar").GetComponent<UIScrollBar>();
		
		uiScrollBar.value -= scrollStep;
		
		if(uiScrollBar.value <= 0)
		{
			uiScrollBar.value = 0;
		}
	}
	
	/// <summary>
	/// スクロールバーの「→」を押して、スクロールバーの値を増加する
	/// </summary>
	public void SpItemRightButton()
	{
		GameObject gridSPItemObject = mStartConfirmFrame.transform.FindChild("SpecialItem/ScrollView/GridSPItem").gameObject;
		
		
		// Mirrors SpItemLeftButton with the same step size and a clamp at 1.
		float scrollStep = (float)1 / (gridSPItemObject.transform.childCount - 3);
		UIScrollBar uiScrollBar = mStartConfirmFrame.transform.FindChild("SpecialItem/ScrollBar").GetComponent<UIScrollBar>();
		uiScrollBar.value += scrollStep;
		
		if(uiScrollBar.value >= 1)
		{
			uiScrollBar.value = 1;
		}
	}

	/// <summary>
	/// 購入済みの場合、在庫表示を管理する
	/// </summary>
	private void pressSpItem()
	{
		// mSpItemInfoDialogON swallows one click: while it is set, a click only clears it and
		// changes nothing else.
		if(mSpItemInfoDialogON)
		{
			mSpItemInfoDialogON = false;
		}
		else
		{
			
			// The clicked button's name is the item_file_name that identifies the master record.
			string spItemAssetName = UIButton.current.name;
			
			List<object> mstItems = Network.NetworkTask<Item>.instance.getMstItems() as List<object>;
			List<object> mstSPItems = Tools.Misc.recordSearches(mstItems, "item_genre", 15) as List<object>;
			
			var spItemInfo = Tools.Misc.recordSearch(mstSPItems,"item_file_name",spItemAssetName) as Dictionary<string,object>;
			
			var items = Network.NetworkTask<Item>.instance.getItems ();
			var thisItem = Tools.Misc.recordSearch (items, "mst_item_id", (long)spItemInfo ["mst_item_id"]);
			
			string buySPItemPath = "StartConfirm/SpecialItem/ScrollView/GridSPItem/" + spItemAssetName;
			GameObject buySPItem = GameObject.Find(buySPItemPath);
			
			// Toggles the selection. Hiding the overlay restores the full stock count; showing it
			// displays one unit fewer, matching what setSpItem shows.
			if(buySPItem.transform.FindChild("Disable").gameObject.activeSelf)
			{
				buySPItem.transform.FindChild("Disable").gameObject.SetActive(false);
				NGUIMisc.setLabel(buySPItemPath + "/ButtonStock/StockVer", (long)thisItem["item_amount"]);
			}
			else
			{
				buySPItem.transform.FindChild("Disable").gameObject.SetActive(true);
				NGUIMisc.setLabel(buySPItemPath + "/ButtonStock/StockVer", (long)thisItem["item_amount"] - 1);
			}
		}
		
	}
	
	/// <summary>
	/// 購入していない場合、購入ダイアログを出す。
	/// </summary>
	private void buySpItem()
	{
		// Same one-click guard as in pressSpItem.
		if(mSpItemInfoDialogON)
		{
			mSpItemInfoDialogON = false;
			return;
		}

		long gemAmount = Network.NetworkTask<User>.instance.getGoldAmount();
	
		// The purchase dialog opens only when the gem balance is above 0; otherwise the
		// lack-of-gem dialog is shown.
		if(gemAmount > 0)
		{
			string spItemAssetName = UIButton.current.name;
			
			List<object> mstItems = Network.NetworkTask<Item>.instance.getMstItems() as List<object>;
			List<object> mstSPItems;
			// SPItem07 is looked up in genre 16 instead of genre 15.
			if(spItemAssetName == "SPItem07"){
				mstSPItems = Tools.Misc.recordSearches(mstItems, "item_genre", 16) as List<object>;
			}else{
				mstSPItems = Tools.Misc.recordSearches(mstItems, "item_genre", 15) as List<object>;
			}
			
			var mstShops = Network.NetworkTask<Network.Shop>.instance.getMstShopItems();
			// The shop record is matched by shop_item_file_name. Its item set supplies
			// object_amount, the quantity shown in the dialog.
			var mstShopItem = Tools.Misc.recordSearch(mstShops, "shop_item_file_name", spItemAssetName) as Dictionary<string,object>;
			
			var mstShopItemSets =  Network.NetworkTask<Network.Shop>.instance.getMstShopItemSets();
			var mstShopItemSetInfo = Tools.Misc.recordSearch(mstShopItemSets, "mst_shop_item_set_id", (long)mstShopItem["mst_shop_item_set_id"]) as Dictionary<string,object>;
						
			// mBuySPItem holds the chosen item until onPressBuySPItemOk uses it or the next
			// buySpItem call replaces it.
			mBuySPItem = Tools.Misc.recordSearch(mstSPItems,"item_file_name",spItemAssetName) as Dictionary<string,object>;
			
			// Only the icon child named after this item is switched on. Ok and Cancel switch all
			// icon children off again, so the next dialog starts clean.
			mBuySpItemDialog.transform.FindChild("SPItemInfo/SPItemIcon/" + spItemAssetName).gameObject.SetActive(true);
			mBuySpItemDialog.transform.FindChild("SPItemInfo/SPItem/SPItemName").gameObject.GetComponent<UILabel>().text = (string)mBuySPItem["item_name"];
			mBuySpItemDialog.transform.FindChild("SPItemInfo/SPItem/AbilityVar").gameObject.GetComponent<UILabel>().text = (string)mBuySPItem["item_explanation"];
			mBuySpItemDialog.transform.FindChild("SPItemInfo/ItemNumber").gameObject.GetComponent<UILabel>().text = ((long)mstShopItemSetInfo["object_amount"]).ToString();
			
			mBuySpItemDialog.transform.FindChild("Price/GemNowVar").gameObject.GetComponent<UILabel>().text = gemAmount.ToString();
			mBuySpItemDialog.SetActive(true);

			//サウンド：決定
			AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
		}
		else
		{
			//購入ダイアログ
			mDialogPanel.transform.FindChild("LackGemDialog").gameObject.SetActive(true);
		}
	}
	
	/// <summary>
	/// アイテム購入ダイアログの決定ボタン
	/// </summary>
	public void onPressBuySPItemOk()
	{
		var mstShops = Network.NetworkTask<Network.Shop>.instance.getMstShopItems() as List<object>;
		// Here the shop record is matched by shop_item_name against the stored item_name, not by
		// file name as in buySpItem.
		var mstShopItem = Tools.Misc.recordSearch(mstShops, "shop_item_name", (string)mBuySPItem["item_name"]) as Dictionary<string,object>;
		
		GameObject spItemIcon = mBuySpItemDialog.transform.FindChild("SPItemInfo/SPItemIcon").gameObject;
		foreach(var item in ViewCommon.getChildren(spItemIcon,true))
		{
			item.SetActive(false);
		}
		mBuySpItemDialog.SetActive(false);
		
		// The purchase runs as a coroutine, and the strip is refreshed only in the success
		// callback; on failure nothing here is refreshed.
		StartCoroutine(NetSequence.instance.shopBuy(5,(long)mstShopItem["mst_shop_item_id"],(success)=> {
			if(success){
				// setSpItem re-reads the stock, so a bought item is now treated as owned and gets
				// pressSpItem on click.
				setSpItem();

				if((string)mBuySPItem["item_file_name"] != "SPItem07")				
				{
					string buySPItemPath = "StartConfirm/SpecialItem/ScrollView/GridSPItem/" + (string)mBuySPItem["item_file_name"];
					GameObject buySPItem = GameObject.Find(buySPItemPath).gameObject; 
					UIButton buySPItemButton = buySPItem.GetComponent<UIButton>();
					
					// The buy handler is removed from the bought icon, so a click no longer opens
					// the purchase dialog. SPItem07 keeps its handler and refreshes the combo item
					// display instead.
					EventDelegate.Remove(buySPItemButton.onClick, new EventDelegate.Callback(buySpItem));
				}
				else
				{
					//スキン
					refreshSpComboItem();
				}

				// The top-menu gem label is updated to the balance after the purchase.
				refreshGem();

				//サウンド：決定
				AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
			}
		},true));
	}
	
	/// <summary>
	/// アイテム購入ダイアログのキャンセルボタン
	/// </summary>
	public void onPressBuySPItemCancel()
	{
		// Cancel does the same dialog cleanup as Ok but makes no purchase and plays the cancel
		// sound.
		GameObject spItemIcon = mBuySpItemDialog.transform.FindChild("SPItemInfo/SPItemIcon").gameObject;
		foreach(var item in ViewCommon.getChildren(spItemIcon,true))
		{
			item.SetActive(false);
		}
		mBuySpItemDialog.SetActive(false);
		
		//サウンド：キャンセル
		AudioToolkitRequest.PlaySE("CALLERO_SE_0002");
	}
	
	/// <summary>
	/// 最新のGEM数に合わせて表示を更新する
	/// </summary>
	private void refreshGem()
	{
		long gemAmount = Network.NetworkTask<User>.instance.getGoldAmount();
		// The jewel label sits under this object's parent, at TopAnchor/TopMenu/Jewel.
		GameObject jewelObjects = transform.parent.transform.FindChild ("TopAnchor/TopMenu/Jewel").gameObject;
		UILabel jewelUILabel = jewelObjects.GetComponent<UILabel> ();
		jewelUILabel.text = gemAmount.ToString ();
	}
	
	/// <summary>
	/// 購入済みのイベントアイテムを表示しない
	/// </summary>
	private void SpItemIconReset()
	{
		List<object> mstItems = Network.NetworkTask<Item>.instance.getMstItems() as List<object>;
		List<object> mstSPItems = Tools.Misc.recordSearches(mstItems, "item_genre", 15) as List<object>;
	
		GameObject gridSPItemObject = mStartConfirmFrame.transform.FindChild("SpecialItem/ScrollView/GridSPItem").gameObject;
		
		foreach(Dictionary<string,object> mstSPItem in mstSPItems)
		{
			// Grid icons whose item id is in missionSpItems are hidden; all other icons are left
			// as they are, not reactivated.
			if(missionSpItems.Contains((long)mstSPItem["mst_item_id"]))
			{
				gridSPItemObject.transform.FindChild((string)mstSPItem["item_file_name"]).gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// ブロンズ・シルバー・ゴールドVの表示をリセットする
	/// </summary>
	private void VIconReset()
	{
		// Vicon0 to Vicon3 are hidden on each of the three mission name plates and on the first
		// round-info page.
		for (int i = 0; i < 4; i ++)
		{
			mStartConfirmFrame.transform.FindChild("MissionNamePlateStory/Vicon/Vicon" + i).gameObject.SetActive(false);
			mStartConfirmFrame.transform.FindChild("MissionNamePlateEvent/Vicon/Vicon" + i).gameObject.SetActive(false);
			mStartConfirmFrame.transform.FindChild("MissionNamePlateLimited/Vicon/Vicon" + i).gameObject.SetActive(false);
		}
		
		for (int i = 0; i < 4; i ++)
		{
			mDialogPanel.transform.FindChild ("RoundDetailedInfoDialog/RoundInfo1/Vicon/Vicon"+i).gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// スキルアイコン長押し
	/// (発動スキル詳細情報の表示)
	/// </summary>
	/// <param name='go'>
	/// GameObject
	/// </param>
	public void onPressSkillIconButton(GameObject go)
	{
		//同じアイコンを２回押下する場合、詳細情報を出さない
		if(mSkillIconButtonCounter > 0)
		{
			// mSkillIconButtonCounter makes presses alternate: a press while the counter is set
			// closes the skill info dialog and clears the selection instead of selecting.
			mSkillIconButtonCounter = 0;
			mSelectSkillIconNo = -1;
			
			GameObject backObject = mDialogPanel.transform.FindChild ("SkillInfoDialog").gameObject;
			backObject.SetActive(false);
			return ;
		}
		mSkillIconButtonCounter = 1;
		
		
		if(go.name.Contains ("SkillIcon"))
		{
			// Names of the form SkillIconNN give a 0-based index, so "SkillIcon03" gives 2. Any
			// other name must be a plain number and is used as is, so "4" gives 4; a non-numeric
			// name makes int.Parse throw.
			mSelectSkillIconNo = int.Parse(go.name.Substring("SkillIcon".Length)) -1;
		}
		else
		{
			mSelectSkillIconNo = int.Parse(go.name);
		}
	}
	
	/// <summary>
	/// スキルアイコンを離す
	/// </summary>
	public void onReleaseSkillIconButton()
	{
		// Release always clears the selection to -1 and closes the skill info dialog, whatever the
		// press did.
		mSkillIconButtonCounter = 0;
		mSelectSkillIconNo = -1;
		
		GameObject backObject = mDialogPanel.transform.FindChild ("SkillInfoDialog").gameObject;
		backObject.SetActive(false);
	}
}
