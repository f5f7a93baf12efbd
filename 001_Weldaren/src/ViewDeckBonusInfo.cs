/*
 * Static helpers drive the deck formation bonus info dialog, showing one of five bonus categories
 * (rarity, attribute, fighter, grade, level). Button handlers play a sound and call
 * ViewDeckBonusInfoDialog with a category name. That method first resets icons and labels to a
 * locked default through ViewDeckBonusInfoInit. It then scans the master deck bonus list from
 * NetworkTask for the entry matching the deck's current values, fills the level, ability and
 * condition labels and icon, and uses the next master entry as the next-tier hint. Grade bonuses
 * also merge the explanations of every achieved tier per bonus type, and all controls are reached
 * by fixed transform paths under the dialog.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Network;

/// <summary>
/// 編成ボーナス情報詳細
/// </summary>
public static class ViewDeckBonusInfo
{
	#region property
	/// <summary>
	/// 編成ボーナス名
	/// </summary>
	private static Dictionary<string, int> bonusNameDictionary;
	/// <summary>
	/// ステータス表示用ボーナス名
	/// </summary>
	private static Dictionary<string, int> attrNameDictionary;
	#endregion
	#region UI_Event
	/// <summary>
	///  ボーナス情報ダイアログを表示処理
	/// </summary>
	/// <param name='bonusInfoDialog'>
	/// ボーナス情報ダイアログ
	/// </param>
	/// <param name='deckBonusExercise'>
	///  mDeckBonusExercise
	/// </param>
	public static void ButtonInfo(GameObject bonusInfoDialog, Dictionary<string, Dictionary<string, object>> deckBonusExercise)
	{
		// Plays the open sound effect; the tab handlers below use a different effect.
		AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
		// ボーナス情報ダイアログを表示
		bonusInfoDialog.SetActive(true);

		// The dialog must already be active here, because GetTabsStatus tests activeInHierarchy,
		// which is false for every tab marker while the dialog is inactive. Reopening therefore
		// renders whichever tab marker object is active at that moment.
		var ac = GetTabsStatus(bonusInfoDialog);

		// The tab name chosen above decides which entry of deckBonusExercise is rendered.
		ViewDeckBonusInfoDialog(bonusInfoDialog, deckBonusExercise, ac);
	}
	/// <summary>
	/// ボーナス情報ダイアログを非表示処理
	/// </summary>
	/// <param name='bonusInfoDialog'>
	/// ボーナス情報ダイアログ
	/// </param>
	public static void ButtonInfoClose(GameObject bonusInfoDialog)
	{
		AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
		var ac = GetTabsStatus(bonusInfoDialog);

		// BonusIconのActiveをfalseにする
		ViewDeckBonusInfoInitIcon(bonusInfoDialog);
		// Icons are hidden before deactivation, so the inactive dialog keeps no icon from the last
		// render; the next render turns on only the icons it needs.
		bonusInfoDialog.SetActive(false);
	}

	/// <summary>
	/// ボーナス情報：レアリティ別
	/// </summary>
	/// <param name='bonusInfoDialog'>
	/// ボーナス情報ダイアログ
	/// </param>
	/// <param name='deckBonusExercise'>
	///  mDeckBonusExercise
	/// </param>
	public static void ButtonTabRarelity(GameObject bonusInfoDialog, Dictionary<string, Dictionary<string, object>> deckBonusExercise)
	{
		AudioToolkitRequest.PlaySE("CALLERO_SE_0070");
		// The category is passed as a literal. It must equal both a case in ViewDeckBonusInfoInit
		// and a key of deckBonusExercise, or only the locked default state appears.
		ViewDeckBonusInfoDialog(bonusInfoDialog, deckBonusExercise, "Rarelity");
	}
	/// <summary>
	/// ボーナス情報：属性別
	/// </summary>
	/// <param name='bonusInfoDialog'>
	/// ボーナス情報ダイアログ
	/// </param>
	/// <param name='deckBonusExercise'>
	///  mDeckBonusExercise
	/// </param>
	public static void ButtonTabAttribute(GameObject bonusInfoDialog, Dictionary<string, Dictionary<string, object>> deckBonusExercise)
	{
		AudioToolkitRequest.PlaySE("CALLERO_SE_0070");
		// Same as the rarity tab, with the attribute category.
		ViewDeckBonusInfoDialog(bonusInfoDialog, deckBonusExercise, "Attribute");
	}
	/// <summary>
	/// ボーナス情報：ファイター別
	/// </summary>
	/// <param name='bonusInfoDialog'>
	/// ボーナス情報ダイアログ
	/// </param>
	/// <param name='deckBonusExercise'>
	///  mDeckBonusExercise
	/// </param>
	public static void ButtonTabFighter(GameObject bonusInfoDialog, Dictionary<string, Dictionary<string, object>> deckBonusExercise)
	{
		AudioToolkitRequest.PlaySE("CALLERO_SE_0070");
		// Same as the rarity tab, with the fighter category.
		ViewDeckBonusInfoDialog(bonusInfoDialog, deckBonusExercise, "Fighter");
	}
	/// <summary>
	/// ボーナス情報：アビリティ（グレード）別
	/// </summary>
	/// <param name='bonusInfoDialog'>
	/// ボーナス情報ダイアログ
	/// </param>
	/// <param name='deckBonusExercise'>
	///  mDeckBonusExercise
	/// </param>
	public static void ButtonTabGrade(GameObject bonusInfoDialog, Dictionary<string, Dictionary<string, object>> deckBonusExercise)
	{
		AudioToolkitRequest.PlaySE("CALLERO_SE_0070");
		// Same as the rarity tab, with the grade category.
		ViewDeckBonusInfoDialog(bonusInfoDialog, deckBonusExercise, "Grade");
	}
	/// <summary>
	/// ボーナス情報：レベル別
	/// </summary>
	/// <param name='bonusInfoDialog'>
	/// ボーナス情報ダイアログ
	/// </param>
	/// <param name='deckBonusExercise'>
	///  mDeckBonusExercise
	/// </param>
	public static void ButtonTabLevel(GameObject bonusInfoDialog, Dictionary<string, Dictionary<string, object>> deckBonusExercise)
	{
		AudioToolkitRequest.PlaySE("CALLERO_SE_0070");
		// Same as the rarity tab, with the level category.
		ViewDeckBonusInfoDialog(bonusInfoDialog, deckBonusExercise, "Level");
	}
	#endregion
	/// <summary>
	/// 編成ボーナス情報ダイアログ 初期化
	/// </summary>
	/// <param name='bonusInfoDialog'>
	/// ボーナス情報ダイアログ
	/// </param>
	private static void InitBonusInfoTab(GameObject bonusInfoDialog)
	{
		// レアリティ別情報
		bonusInfoDialog.transform.Find ("CommonWindow/Tabs/TabDeckBonus01").GetComponent<UIToggle>().value = true;
		// 属性別情報
		bonusInfoDialog.transform.Find ("CommonWindow/Tabs/TabDeckBonus02").GetComponent<UIToggle>().value = false;
		// ファイター別情報
		bonusInfoDialog.transform.Find ("CommonWindow/Tabs/TabDeckBonus03").GetComponent<UIToggle>().value = false;
		// アビリティ（グレード）別情報
		bonusInfoDialog.transform.Find ("CommonWindow/Tabs/TabDeckBonus04").GetComponent<UIToggle>().value = false;
		// レベル別情報
		bonusInfoDialog.transform.Find ("CommonWindow/Tabs/TabDeckBonus05").GetComponent<UIToggle>().value = false;

	}
	/// <summary>
	/// ボーナス情報ダイアログのタブ選択状態取得
	/// </summary>
	/// <param name='bonusInfoDialog'>
	/// ボーナス情報ダイアログ
	/// </param>
	private static string GetTabsStatus (GameObject bonusInfoDialog)
	{
		// レアリティ別情報
		if (bonusInfoDialog.transform.Find ("CommonWindow/Tabs/TabDeckBonus01/TabDeckBonus01Act").gameObject.activeInHierarchy) return "Rarelity";
		// 属性別情報
		else if (bonusInfoDialog.transform.Find ("CommonWindow/Tabs/TabDeckBonus02/TabDeckBonus02Act").gameObject.activeInHierarchy) return "Attribute";
		// ファイター別情報
		else if (bonusInfoDialog.transform.Find ("CommonWindow/Tabs/TabDeckBonus03/TabDeckBonus03Act").gameObject.activeInHierarchy) return "Fighter";
		// アビリティ（グレード）別情報
		else if (bonusInfoDialog.transform.Find ("CommonWindow/Tabs/TabDeckBonus04/TabDeckBonus04Act").gameObject.activeInHierarchy) return "Grade";
		// レベル別情報
		else if (bonusInfoDialog.transform.Find ("CommonWindow/Tabs/TabDeckBonus05/TabDeckBonus05Act").gameObject.activeInHierarchy) return "Level";
		// 以上以外
		else return string.Empty;
	}
	/// <summary>
	/// ボーナス情報ダイアログ　アイコン削除処理
	/// </summary>
	/// <param name='bonusInfoDialog'>
	/// ボーナス情報ダイアログ
	/// </param>
	private static void ViewDeckBonusInfoInitIcon(GameObject bonusInfoDialog)
	{
		// Turns off each category icon and then the BonusIcon parent; ViewDeckBonusInfoInit turns
		// the parent and the locked icon back on.
		bonusInfoDialog.transform.Find ("SkillInfoSet/BonusIcon/IconDis").gameObject.SetActive (false);	// 未開放
		bonusInfoDialog.transform.Find ("SkillInfoSet/BonusIcon/IconRB").gameObject.SetActive (false);	// ブロンズ
		bonusInfoDialog.transform.Find ("SkillInfoSet/BonusIcon/IconA").gameObject.SetActive (false);	// シルバー
		bonusInfoDialog.transform.Find ("SkillInfoSet/BonusIcon/IconS").gameObject.SetActive (false);	// ゴールド
		bonusInfoDialog.transform.Find ("SkillInfoSet/BonusIcon/IconR").gameObject.SetActive (false);	// レッド属性
		bonusInfoDialog.transform.Find ("SkillInfoSet/BonusIcon/IconG").gameObject.SetActive (false);	// グリーン属性
		bonusInfoDialog.transform.Find ("SkillInfoSet/BonusIcon/IconB").gameObject.SetActive (false);	// ブルー属性
		bonusInfoDialog.transform.Find ("SkillInfoSet/BonusIcon/IconChara").gameObject.SetActive (false);	// ファイター
		bonusInfoDialog.transform.Find ("SkillInfoSet/BonusIcon/IconGrade").gameObject.SetActive (false);	// アビリティ
		bonusInfoDialog.transform.Find ("SkillInfoSet/BonusIcon/IconLv").gameObject.SetActive (false);	// レベル

		bonusInfoDialog.transform.Find ("SkillInfoSet/BonusIcon").gameObject.SetActive (false);			// デフォルト画像
	}
	/// <summary>
	/// ボーナス情報ダイアログ デフォルト表示
	/// </summary>
	/// <param name='bonusInfoDialog'>
	/// ボーナス情報ダイアログ
	/// </param>
	/// <param name='condition'>
	/// 条件
	/// </param>
	private static void ViewDeckBonusInfoInit(GameObject bonusInfoDialog, string condition)
	{
		// Runs before any of the JsonManager.GetDictionary lookups below, which read the "jp" text
		// of message entries.
		JsonManager.Create ("CharacterMenuMessage.json", "message", null);

		// アイコンを表示
		bonusInfoDialog.transform.Find ("SkillInfoSet/BonusIcon").gameObject.SetActive (true);		// デフォルト画像
		// The render starts from the locked icon alone; ViewDeckBonusInfoDialog hides it again
		// once a master entry matches the deck.
		bonusInfoDialog.transform.Find ("SkillInfoSet/BonusIcon/IconDis").gameObject.SetActive (true);	// 未開放
		bonusInfoDialog.transform.Find ("SkillInfoSet/BonusIcon/IconRB").gameObject.SetActive (false);	// ブロンズ
		bonusInfoDialog.transform.Find ("SkillInfoSet/BonusIcon/IconA").gameObject.SetActive (false);	// シルバー
		bonusInfoDialog.transform.Find ("SkillInfoSet/BonusIcon/IconS").gameObject.SetActive (false);	// ゴールド
		bonusInfoDialog.transform.Find ("SkillInfoSet/BonusIcon/IconR").gameObject.SetActive (false);	// レッド属性
		bonusInfoDialog.transform.Find ("SkillInfoSet/BonusIcon/IconG").gameObject.SetActive (false);	// グリーン属性
		bonusInfoDialog.transform.Find ("SkillInfoSet/BonusIcon/IconB").gameObject.SetActive (false);	// ブルー属性
		bonusInfoDialog.transform.Find ("SkillInfoSet/BonusIcon/IconChara").gameObject.SetActive (false);	// ファイター
		bonusInfoDialog.transform.Find ("SkillInfoSet/BonusIcon/IconGrade").gameObject.SetActive (false);	// アビリティ
		bonusInfoDialog.transform.Find ("SkillInfoSet/BonusIcon/IconLv").gameObject.SetActive (false);	// レベル

		// レベル
		bonusInfoDialog.transform.Find("SkillInfoSet/LvVar").GetComponent<UILabel>().text = JsonManager.GetDictionary("CHARA_MENU_MSG_DECK_BONUS_NONE")["jp"].ToString();
		// ボーナス能力
		bonusInfoDialog.transform.Find("SkillInfoSet/BonusAbilityVar").GetComponent<UILabel>().text = string.Empty;
		// ボーナス条件
		bonusInfoDialog.transform.Find("SkillInfoSet/ConditionsVar").GetComponent<UILabel>().text = "-";
		// 次回条件
		bonusInfoDialog.transform.Find("SkillInfoSet/NextConditions").GetComponent<UILabel>().text = JsonManager.GetDictionary("CHARA_MENU_MSG_DECK_BONUS_CONDITION_HINT")["jp"].ToString();
		// Each case sets a preview icon plus the name, info and hint labels for its tab. For a
		// category with no case, those three labels keep whatever text they held before.
		switch (condition) {
		// Silver is the preview here; a later rarity match hides bronze, silver and gold before
		// turning one of them on.
		case "Rarelity":		// レアリティ別タブ
			// アイコンを表示
			bonusInfoDialog.transform.Find ("SkillInfoSet/BonusIcon/IconA").gameObject.SetActive (true);	// シルバー

			// 能力名
			bonusInfoDialog.transform.Find("SkillInfoSet/BonusName").GetComponent<UILabel>().text = JsonManager.GetDictionary("CHARA_MENU_MSG_DECK_BONUS_RARELITY")["jp"].ToString();
			// 項目名
			bonusInfoDialog.transform.Find("SkillInfoSet/BonusInfo").GetComponent<UILabel>().text = JsonManager.GetDictionary("CHARA_MENU_MSG_DECK_BONUS_INFO_RARELITY")["jp"].ToString();
			// 次回条件
			bonusInfoDialog.transform.Find("SkillInfoSet/NextConditionsVar").GetComponent<UILabel>().text = JsonManager.GetDictionary("CHARA_MENU_MSG_DECK_BONUS_HINT_RARELITY")["jp"].ToString();
			break;
		// Red is the preview here; a later attribute match hides red, green and blue before
		// choosing one.
		case "Attribute":		// 属性別タブ
			// アイコンを表示
			bonusInfoDialog.transform.Find ("SkillInfoSet/BonusIcon/IconR").gameObject.SetActive (true);	// レッド属性

			// 能力名
			bonusInfoDialog.transform.Find("SkillInfoSet/BonusName").GetComponent<UILabel>().text = JsonManager.GetDictionary("CHARA_MENU_MSG_DECK_BONUS_ATTRIBUTE")["jp"].ToString();
			// 項目名
			bonusInfoDialog.transform.Find("SkillInfoSet/BonusInfo").GetComponent<UILabel>().text = JsonManager.GetDictionary("CHARA_MENU_MSG_DECK_BONUS_INFO_ATTRIBUTE")["jp"].ToString();
			// 次回条件
			bonusInfoDialog.transform.Find("SkillInfoSet/NextConditionsVar").GetComponent<UILabel>().text = JsonManager.GetDictionary("CHARA_MENU_MSG_DECK_BONUS_HINT_ATTRIBUTE")["jp"].ToString();
			break;
		case "Fighter":		// ファイター別タブ
			// アイコンを表示
			bonusInfoDialog.transform.Find ("SkillInfoSet/BonusIcon/IconChara").gameObject.SetActive (true);	// ファイタ

			// 能力名
			bonusInfoDialog.transform.Find("SkillInfoSet/BonusName").GetComponent<UILabel>().text = JsonManager.GetDictionary("CHARA_MENU_MSG_DECK_BONUS_FIGHTER")["jp"].ToString();
			// 項目名
			bonusInfoDialog.transform.Find("SkillInfoSet/BonusInfo").GetComponent<UILabel>().text = JsonManager.GetDictionary("CHARA_MENU_MSG_DECK_BONUS_INFO_FIGHTER")["jp"].ToString();
			// 次回条件
			bonusInfoDialog.transform.Find("SkillInfoSet/NextConditionsVar").GetComponent<UILabel>().text = JsonManager.GetDictionary("CHARA_MENU_MSG_DECK_BONUS_HINT_FIGHTER")["jp"].ToString();
			break;
		case "Grade":			// アビリティ（グレード）別タブ
			// アイコンを表示
			bonusInfoDialog.transform.Find ("SkillInfoSet/BonusIcon/IconGrade").gameObject.SetActive (true);	// アビリティ

			// 能力名
			bonusInfoDialog.transform.Find("SkillInfoSet/BonusName").GetComponent<UILabel>().text = JsonManager.GetDictionary("CHARA_MENU_MSG_DECK_BONUS_GRADE")["jp"].ToString();
			// 項目名
			bonusInfoDialog.transform.Find("SkillInfoSet/BonusInfo").GetComponent<UILabel>().text = JsonManager.GetDictionary("CHARA_MENU_MSG_DECK_BONUS_INFO_GRADE")["jp"].ToString();
			// 次回条件
			bonusInfoDialog.transform.Find("SkillInfoSet/NextConditionsVar").GetComponent<UILabel>().text = JsonManager.GetDictionary("CHARA_MENU_MSG_DECK_BONUS_HINT_GRADE")["jp"].ToString();
			break;
		case "Level":			// レベル別タブ
			// アイコンを表示
			bonusInfoDialog.transform.Find ("SkillInfoSet/BonusIcon/IconLv").gameObject.SetActive (true);	// レベル

			// 能力名
			bonusInfoDialog.transform.Find("SkillInfoSet/BonusName").GetComponent<UILabel>().text = JsonManager.GetDictionary("CHARA_MENU_MSG_DECK_BONUS_LEVEL")["jp"].ToString();
			// 項目名
			bonusInfoDialog.transform.Find("SkillInfoSet/BonusInfo").GetComponent<UILabel>().text = JsonManager.GetDictionary("CHARA_MENU_MSG_DECK_BONUS_INFO_LEVEL")["jp"].ToString();
			// 次回条件
			bonusInfoDialog.transform.Find("SkillInfoSet/NextConditionsVar").GetComponent<UILabel>().text = JsonManager.GetDictionary("CHARA_MENU_MSG_DECK_BONUS_HINT_LEVEL")["jp"].ToString();
			break;
		}

	}
	/// <summary>
	/// ボーナス情報ダイアログ 表示処理
	/// </summary>
	/// <param name='bonusInfoDialog'>
	/// ボーナス情報ダイアログ
	/// </param>
	/// <param name='mDeckBonusExercise'>
	/// m デッキボーナス運動
	/// </param>
	/// <param name='condition'>
	/// 条件
	/// </param>
	public static void ViewDeckBonusInfoDialog(GameObject bonusInfoDialog, Dictionary<string, Dictionary<string, object>> mDeckBonusExercise, string condition)
	{
		Debug.Log ("ViewDeckBonusInfo : start");

		// 初期化
		ViewDeckBonusInfoInit (bonusInfoDialog, condition);
		// ボーナスリスト取得
		var mstBonusList = Network.NetworkTask<Network.Card>.instance.getMstDeckBonuses();

		// 条件：アビリティ のみ抽出
		var mstBonusGradeDataList = new List<Dictionary<string, object>>();
		// Copies every master entry in enumeration order, so an index in this list is the same as
		// a position in the foreach over mstBonusList below. countData + 1 then addresses the
		// entry that follows a match.
		foreach (Dictionary<string, object> item in mstBonusList) {
			mstBonusGradeDataList.Add(item);
		}
		// Keeps only the entries with a non-null condition_grade for SetGradeBonusInfo. Indexing
		// by key requires every master entry to contain a "condition_grade" key, even a null one.
		var mstBonusGradeDataList2 = new List<Dictionary<string, object>>();
		for (var i = 0; i < mstBonusGradeDataList.Count; i++) {
			if (mstBonusGradeDataList[i]["condition_grade"] != null) {
				mstBonusGradeDataList2.Add(mstBonusGradeDataList[i]);
			}
		}
		Debug.Log ("mstBonusGradeDataList.Count : " + mstBonusGradeDataList2.Count);

		// Only the deck bonus whose key equals the requested category is processed. Because
		// dictionary keys are unique, at most one entry is rendered per call.
		foreach (var deckBonus in mDeckBonusExercise) {
			if (deckBonus.Key != condition)	continue;
			Debug.Log ("deckBonus.Key == condition : ");
			// targetFlg, cntLv and the two condition key names are filled by the first matching
			// master entry. countData tracks the position of the entry being tested.
			var targetFlg = false;
			var cntLv = string.Empty;
			var bonusConditionCodeA = string.Empty;
			var bonusConditionCodeB = string.Empty;
			var countData = 0;
			// Scans the master entries in order. The first entry whose condition fields equal the
			// deck's values wins, and the scan stops there.
			foreach (Dictionary<string, object> bonus in mstBonusList) {
				switch (deckBonus.Key) {
				case "Rarelity":
					// Both rarity and rarity amount must match exactly. The (long) casts require
					// these fields to be boxed long values, and the deck value must contain both
					// keys.
					if (	(bonus.ContainsKey("condition_rarelity")) &&
						(bonus["condition_rarelity"] != null) &&
						((long)bonus["condition_rarelity"] == (long)deckBonus.Value["condition_rarelity"])	&&
						(bonus["condition_rarelity_amount"] != null) &&
						((long)bonus["condition_rarelity_amount"] == (long)deckBonus.Value["condition_rarelity_amount"])
					) {
						targetFlg = true;
						bonusConditionCodeA = "condition_rarelity";
						bonusConditionCodeB = "condition_rarelity_amount";

						// アイコンを非表示
						bonusInfoDialog.transform.Find ("SkillInfoSet/BonusIcon/IconRB").gameObject.SetActive (false);	// ブロンズ
						// Init already turned on silver as a preview, so all three rarity icons
						// are cleared before cntLv picks one.
						bonusInfoDialog.transform.Find ("SkillInfoSet/BonusIcon/IconA").gameObject.SetActive (false);	// シルバー
						bonusInfoDialog.transform.Find ("SkillInfoSet/BonusIcon/IconS").gameObject.SetActive (false);	// ゴールド

						// Rarity 3, 4 and 5 select bronze, silver and gold respectively; any other
						// rarity leaves cntLv unchanged.
						switch ((long)bonus["condition_rarelity"]) {
						case 3:
							cntLv = "IconRB";
							break;
						case 4:
							cntLv = "IconA";
							break;
						case 5:
							cntLv = "IconS";
							break;
						}
					}
					break;
				case "Attribute":
					// The attribute and amount must match exactly, with the same long-typed field
					// requirements as rarity.
					if (	(bonus.ContainsKey("condition_attribute")) &&
						(bonus["condition_attribute"] != null) &&
						((long)bonus["condition_attribute"] == (long)deckBonus.Value["condition_attribute"])	&&
						(bonus["condition_attribute_amount"] != null) &&
						((long)bonus["condition_attribute_amount"] == (long)deckBonus.Value["condition_attribute_amount"])
					) {
						targetFlg = true;
						bonusConditionCodeA = "condition_attribute";
						bonusConditionCodeB = "condition_attribute_amount";

						// アイコンを非表示
						bonusInfoDialog.transform.Find ("SkillInfoSet/BonusIcon/IconR").gameObject.SetActive (false);	// レッド属性
						// Init turned on red as a preview, so all three attribute icons are
						// cleared before one is chosen.
						bonusInfoDialog.transform.Find ("SkillInfoSet/BonusIcon/IconG").gameObject.SetActive (false);	// グリーン属性
						bonusInfoDialog.transform.Find ("SkillInfoSet/BonusIcon/IconB").gameObject.SetActive (false);	// ブルー属性

						// Attribute 0, 1 and 2 select the red, green and blue icons; any other
						// value leaves cntLv unchanged.
						switch ((long)bonus["condition_attribute"]) {
						case 0:
							cntLv = "IconR";
							break;
						case 1:
							cntLv = "IconG";
							break;
						case 2:
							cntLv = "IconB";
							break;
						}
					}
					break;
				case "Fighter":
					// Same exact match on condition and amount; the fighter icon is fixed rather
					// than chosen by value.
					if (	(bonus.ContainsKey("condition_fighter")) &&
						(bonus["condition_fighter"] != null) &&
						((long)bonus["condition_fighter"] == (long)deckBonus.Value["condition_fighter"])	&&
						(bonus["condition_fighter_amount"] != null) &&
						((long)bonus["condition_fighter_amount"] == (long)deckBonus.Value["condition_fighter_amount"])
					) {
						targetFlg = true;
						bonusConditionCodeA = "condition_fighter";
						bonusConditionCodeB = "condition_fighter_amount";

						// アイコン設定
						cntLv = "IconChara";
					}
					break;
				case "Grade":
					// An exact amount match here picks the displayed tier. SetGradeBonusInfo later
					// also counts lower amounts as achieved.
					if (	(bonus.ContainsKey("condition_grade")) &&
						(bonus["condition_grade"] != null) &&
						((long)bonus["condition_grade"] == (long)deckBonus.Value["condition_grade"])	&&
						(bonus["condition_grade_amount"] != null) &&
						((long)bonus["condition_grade_amount"] == (long)deckBonus.Value["condition_grade_amount"])
					) {
						targetFlg = true;
						bonusConditionCodeA = "condition_grade";
						bonusConditionCodeB = "condition_grade_amount";

						// アイコン設定
						cntLv = "IconGrade";
					}
					break;
				case "Level":
					// Level entries are matched on the level alone, since they carry no amount
					// field.
					if (	(bonus.ContainsKey("condition_level")) &&
						(bonus["condition_level"] != null) &&
						((long)bonus["condition_level"] == (long)deckBonus.Value["condition_level"])
					) {
						targetFlg = true;
						bonusConditionCodeA = "condition_level";
						// The second key name repeats the level key, so the lookups through
						// bonusConditionCodeB below still find a field for level entries.
						bonusConditionCodeB = "condition_level";

						// アイコン設定
						cntLv = "IconLv";
					}
					break;
				}

				// On a match, the level label becomes bonus_name plus " Lv." plus
				// deck_bonus_icon_level; for example, a name X at icon level 2 gives "X Lv.2". The
				// locked icon is hidden here.
				if (targetFlg) {
					var bonusLv = (long)bonus["deck_bonus_icon_level"];
					// アイコンを表示
					bonusInfoDialog.transform.Find ("SkillInfoSet/BonusIcon/IconDis").gameObject.SetActive (false);	// 未開放

					// レベル
					bonusInfoDialog.transform.Find("SkillInfoSet/LvVar").GetComponent<UILabel>().text = (string)bonus["bonus_name"] + " Lv." + (long)bonus["deck_bonus_icon_level"];
					// ボーナス能力
					bonusInfoDialog.transform.Find("SkillInfoSet/BonusAbilityVar").GetComponent<UILabel>().text = (string)bonus["bonus_explanation"];
					// ボーナス条件
					bonusInfoDialog.transform.Find("SkillInfoSet/ConditionsVar").GetComponent<UILabel>().text = (string)bonus["bonus_condition_explanation"];
					// 次回条件
					bonusInfoDialog.transform.Find("SkillInfoSet/NextConditions").GetComponent<UILabel>().text = JsonManager.GetDictionary("CHARA_MENU_MSG_DECK_BONUS_CONDITION_NEXT")["jp"].ToString();
					// The next tier is taken to be the master entry directly after the match. If
					// the match is the last entry, the best-tier message is shown instead.
					if (mstBonusList.Count > countData + 1) {
						// The following entry counts as the next tier only when both its condition
						// fields are present and its main condition equals the deck's. For
						// example, with rarity 4 matched, the next entry must also have rarity 4.
						if (	(mstBonusGradeDataList[countData + 1][bonusConditionCodeA] != null) &&
							(mstBonusGradeDataList[countData + 1][bonusConditionCodeB] != null) &&
							((long)mstBonusGradeDataList[countData + 1][bonusConditionCodeA] == (long)deckBonus.Value[bonusConditionCodeA])
						) {
							bonusInfoDialog.transform.Find("SkillInfoSet/NextConditionsVar").GetComponent<UILabel>().text = (string)mstBonusGradeDataList[countData + 1]["bonus_condition_explanation"];
						}else {
							// The following entry belongs to another condition or lacks a field,
							// so the current tier is reported as the best and the hint is cleared.
							bonusInfoDialog.transform.Find("SkillInfoSet/NextConditions").GetComponent<UILabel>().text = JsonManager.GetDictionary("CHARA_MENU_MSG_DECK_BONUS_CONDITION_BEST")["jp"].ToString();
							bonusInfoDialog.transform.Find("SkillInfoSet/NextConditionsVar").GetComponent<UILabel>().text = string.Empty;
						}
					}else {
						bonusInfoDialog.transform.Find("SkillInfoSet/NextConditions").GetComponent<UILabel>().text = JsonManager.GetDictionary("CHARA_MENU_MSG_DECK_BONUS_CONDITION_BEST")["jp"].ToString();
						bonusInfoDialog.transform.Find("SkillInfoSet/NextConditionsVar").GetComponent<UILabel>().text = string.Empty;
					}

					Debug.Log (deckBonus);
					// レアリティ別編成ボーナスは、情報を上書く仕様
					if (deckBonus.Key == "Rarelity") {
						// These rarity overrides replace the decision above. At rarity 3 or 4 with
						// amount 5, the following entry's explanation is shown even when its
						// rarity differs, which the check above rejects. Rarity 5 with amount 5
						// gets no override.
						if (	((long)deckBonus.Value[bonusConditionCodeA] == 3) &&
							((long)deckBonus.Value[bonusConditionCodeB] == 5)
						) {
							// 次回条件、情報を上書き
							if (mstBonusList.Count > countData + 1) {
								// Restores the next-condition heading, because the check above may
								// have set the best-tier message.
								bonusInfoDialog.transform.Find("SkillInfoSet/NextConditions").GetComponent<UILabel>().text = JsonManager.GetDictionary("CHARA_MENU_MSG_DECK_BONUS_CONDITION_NEXT")["jp"].ToString();
								bonusInfoDialog.transform.Find("SkillInfoSet/NextConditionsVar").GetComponent<UILabel>().text = (string)mstBonusGradeDataList[countData + 1]["bonus_condition_explanation"];
							}
						}else if (	((long)deckBonus.Value[bonusConditionCodeA] == 4) &&
							((long)deckBonus.Value[bonusConditionCodeB] == 5)
						) {
							// 次回条件、情報を上書き
							if (mstBonusList.Count > countData + 1) {
								bonusInfoDialog.transform.Find("SkillInfoSet/NextConditions").GetComponent<UILabel>().text = JsonManager.GetDictionary("CHARA_MENU_MSG_DECK_BONUS_CONDITION_NEXT")["jp"].ToString();
								bonusInfoDialog.transform.Find("SkillInfoSet/NextConditionsVar").GetComponent<UILabel>().text = (string)mstBonusGradeDataList[countData + 1]["bonus_condition_explanation"];
							}
						}
					}
					// アビリティ（グレード）別編成ボーナスは、情報を上書く仕様
					if (deckBonus.Key == "Grade") {
						// Replaces the ability text with the merged explanations of every achieved
						// grade tier, passing the grade-only list built earlier.
						SetGradeBonusInfo (bonusInfoDialog, mstBonusGradeDataList2, deckBonus);
					}
					// レベル別編成ボーナスは、情報を上書く仕様
					if (deckBonus.Key == "Level") {
						// This replaces the earlier equality check, which for levels would compare
						// the next entry's level with the deck's own level. For example, with a
						// deck level of 20 and a next entry requiring 30, the next entry's
						// explanation is shown; if it required 20, the best-tier message is shown.
						if (mstBonusList.Count > countData + 1) {
							// Level tiers have no amount. If the next entry has no required level,
							// or its level is already at or below the deck's level, the deck is
							// treated as top tier. Otherwise the next entry's condition is shown.
							if (	(mstBonusGradeDataList[countData + 1][bonusConditionCodeB] == null) ||
								((long)mstBonusGradeDataList[countData + 1][bonusConditionCodeB] <= (long)deckBonus.Value[bonusConditionCodeB])
							) {
								// 次回条件、情報を上書き
								bonusInfoDialog.transform.Find("SkillInfoSet/NextConditions").GetComponent<UILabel>().text = JsonManager.GetDictionary("CHARA_MENU_MSG_DECK_BONUS_CONDITION_BEST")["jp"].ToString();
								bonusInfoDialog.transform.Find("SkillInfoSet/NextConditionsVar").GetComponent<UILabel>().text = string.Empty;
							}else {
								// 次回条件、情報を上書き
								bonusInfoDialog.transform.Find("SkillInfoSet/NextConditions").GetComponent<UILabel>().text = JsonManager.GetDictionary("CHARA_MENU_MSG_DECK_BONUS_CONDITION_NEXT")["jp"].ToString();
								bonusInfoDialog.transform.Find("SkillInfoSet/NextConditionsVar").GetComponent<UILabel>().text = (string)mstBonusGradeDataList[countData + 1]["bonus_condition_explanation"];
							}
						}else {
							// 次回条件、情報を上書き
							bonusInfoDialog.transform.Find("SkillInfoSet/NextConditions").GetComponent<UILabel>().text = JsonManager.GetDictionary("CHARA_MENU_MSG_DECK_BONUS_CONDITION_BEST")["jp"].ToString();
							bonusInfoDialog.transform.Find("SkillInfoSet/NextConditionsVar").GetComponent<UILabel>().text = string.Empty;
						}
					}
					// アイコン表示
					bonusInfoDialog.transform.Find ("SkillInfoSet/BonusIcon/" + cntLv).gameObject.SetActive (true);
					// Leaving the scan here keeps the first match and skips the countData
					// increment, so countData stays at the matched entry's index.
					break;
				}

				// Advanced only for entries that did not match, keeping countData equal to the
				// position in both mstBonusList and its copy.
				countData++;
			}
		}
	}
	/// <summary>
	/// アビリティ（グレード）別編集ボーナス情報が複数あるので。データ作り、ボーナス情報たちを表示
	/// </summary>
	/// <param name='bonusInfoDialog'>
	/// ボーナス情報ダイアログ
	/// </param>
	/// <param name='mstBonusGradeDataList'>
	/// アビリティ（グレード）ボーナス情報リスト
	/// </param>
	/// <param name='deckBonus'>
	/// 編成ボーナス
	/// </param>
	private static void SetGradeBonusInfo(
		GameObject bonusInfoDialog,
		List<Dictionary<string,object>> mstBonusGradeDataList,
		KeyValuePair<string, Dictionary<string, object>> deckBonus
	) {
		// ボーナス種類の配列データ
		var gradeBonusTypeList = new List<string> ();
		// ボーナスの配列データ
		var gradeBonusData = new List<Dictionary<string,object>> ();
		// ボーナス種類で配列分けするデータ
		var gradeBonusDataType = new List<Dictionary<string, Dictionary<string, object>>> ();

		// ボーナス種類配列登録、ボーナスデータ登録、現編成で達成されているボーナス情報だけ登録
		for (var cntGrade = 0; cntGrade < mstBonusGradeDataList.Count; cntGrade++) {
			// 編成で達成されているボーナス情報を登録
			if (((long)mstBonusGradeDataList[cntGrade]["condition_grade"] == (long)deckBonus.Value["condition_grade"]) &&
				((long)mstBonusGradeDataList[cntGrade]["condition_grade_amount"] <= (long)deckBonus.Value["condition_grade_amount"]))
				gradeBonusData.Add(mstBonusGradeDataList[cntGrade]);

			// ボーナス種類配列登録
			var findTypeFlg = false;
			// Linear search for the current entry's bonus_type in the list of types seen so far.
			// Types are compared as decimal strings of the long value.
			for (var cntType = 0; cntType < gradeBonusTypeList.Count; cntType++) {
				if (gradeBonusTypeList[cntType] == ((long)mstBonusGradeDataList[cntGrade]["bonus_type"]).ToString()) {
					findTypeFlg = true;
				}
			}
			// ボーナスの種類が同じでない場合、配列登録
			if (!findTypeFlg) gradeBonusTypeList.Add(((long)mstBonusGradeDataList[cntGrade]["bonus_type"]).ToString());
		}
		// Logs the counts of distinct bonus types and of achieved tiers.
		Debug.Log ("gradeBonusTypeList.Count : " + gradeBonusTypeList.Count);
		Debug.Log ("gradeBonusData.Count : " + gradeBonusData.Count);

		// Groups the achieved tiers by bonus_type. Each group is a one-entry dictionary, and the
		// groups are kept in first-seen order.
		for (var cntBonus = 0; cntBonus < gradeBonusData.Count; cntBonus++) {
			var findKeyFlg = false;

			// ボーナスの種類で配列を分想う
			for (var cntBonusType = 0; cntBonusType < gradeBonusDataType.Count; cntBonusType++) {
				// Each group holds a single key, so finding the key identifies the group for this
				// type.
				if (gradeBonusDataType[cntBonusType].ContainsKey(((long)gradeBonusData[cntBonus]["bonus_type"]).ToString())) {
					findKeyFlg = true;
					// A later achieved tier of the same type overwrites the earlier one. Each type
					// therefore ends up holding the last achieved entry in list order.
					gradeBonusDataType [cntBonusType] [((long)gradeBonusData [cntBonus] ["bonus_type"]).ToString ()] = gradeBonusData [cntBonus];
					break;
				}
			}
			// ボーナスの種類で配列を分想う
			if (!findKeyFlg) {
				// The first achieved tier of a new type starts a new group at the end of the list.
				var gradeBonusTypeDict = new Dictionary<string, Dictionary<string, object>>{
					{((long)gradeBonusData[cntBonus]["bonus_type"]).ToString(), gradeBonusData[cntBonus]}
				};
				gradeBonusDataType.Add(gradeBonusTypeDict);
			}
		}
		// Dictionary内容追加
		// bonus_typeごとにループし、ボーナスの種類ごとに、ボーナスToStringに入れて改行記号で改行する
		var strViewBonusExplanation = string.Empty;
		Debug.Log ("gradeBonusDataType.Count : " + gradeBonusDataType.Count);
		// Builds one explanation line per bonus type. If no tier is achieved, the loop adds
		// nothing and the ability label is cleared.
		for (var cntData = 0; cntData < gradeBonusDataType.Count; cntData++) {
			// A newline goes before every group but the first, so the text has neither a leading
			// nor a trailing line break.
			if (cntData > 0) strViewBonusExplanation += System.Environment.NewLine;	// 改行文字列
			// Each type dictionary holds a single entry, whose explanation is appended. For example,
			// with a deck amount of 3 and
			// entries (type 1, amount 2), (type 1, amount 3), (type 2, amount 2), the text is the
			// type 1 amount 3 explanation, a newline, then the type 2 explanation.
			foreach (var typeBonus in gradeBonusDataType[cntData].Values) strViewBonusExplanation += (string)typeBonus["bonus_explanation"];
		}
		// ボーナス能力詳細
		bonusInfoDialog.transform.Find("SkillInfoSet/BonusAbilityVar").GetComponent<UILabel>().text = strViewBonusExplanation;
	}
}
