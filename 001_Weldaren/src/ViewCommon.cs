/*
 * Gathers static helpers that turn the network layer's cached user, card, fighter and master
 * records, which are dictionaries keyed by column name, into UI state: prefab names, icon
 * instances under NGUI grids, card decoration toggles, sorting, filtering and deck bonus icons.
 * Most methods read those lists fresh through the Network.NetworkTask singletons on each call and
 * match rows with Tools.Misc.recordSearch, so results follow whatever the cache holds at call
 * time. Owned cards become SkillPrefabInfo objects in getSkillIconPrefabNames, and those objects
 * then feed sorting, filtering, deck slot filling and SetCardMaterialParam. SetDeckBonus and
 * CheckDeckBonus compute the earned deck bonuses, ViewDeckBonusSkillSetting draws them, and
 * GetFighterDeckBonus and GetFighterStatus fold them into fighter stats.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Holds no state of its own; each method works only from its arguments, the network caches and
/// Unity scene objects.
/// </summary>
public static class ViewCommon
{
	/// <summary>
	/// ニュース詳細の set_type (Def.DIALOG_SET_TYPE と同じ)
	/// </summary>
	public enum ContentSetType
	{
		/// <summary>
		/// Each member takes its value from the Def.DIALOG_SET_TYPE member of the same name, so
		/// casting between the two enums keeps the same number.
		/// </summary>
		Label = (int)Def.DIALOG_SET_TYPE.LABEL,
		Picture_S = (int)Def.DIALOG_SET_TYPE.PICTURE_S,
		Picture_M = (int)Def.DIALOG_SET_TYPE.PICTURE_M,
		Picture_L = (int)Def.DIALOG_SET_TYPE.PICTURE_L,
	}

	public static void setFighterParameter(System.Collections.Generic.Dictionary<string, object>fighter)
	{
	}

	/// <summary>
	/// GetComponentsInChildren also returns the object's own Transform, so the Where clause drops
	/// it. The result lists every descendant at any depth, not only direct children, and it
	/// includes inactive descendants only when includeInactive is true.
	/// </summary>
	public static GameObject[] getChildren(this GameObject self, bool includeInactive = false)
	{
		return self.GetComponentsInChildren<Transform>(includeInactive)
				.Where(c => c != self.transform)
				.Select(c => c.gameObject)
				.ToArray();
	}

	/// <summary>
	/// Same as the GameObject overload but starts from a component; self.transform is the transform
	/// of the component's GameObject, so that object is again excluded from the result.
	/// </summary>
	public static GameObject[] getChildren(this Component self, bool includeInactive = false)
	{
		return self.GetComponentsInChildren<Transform>(includeInactive)
				.Where(c => c != self.transform)
				.Select(c => c.gameObject)
				.ToArray();
	}

	public static System.Collections.Generic.Dictionary<string, object> dbGetLeaderFighter()
	{
		var user = Network.NetworkTask<Network.User>.instance.getUser() as System.Collections.Generic.Dictionary<string, object>;
		var fighters = Network.NetworkTask<Network.Fighter>.instance.getFighters() as System.Collections.Generic.List<object>;
		// The user field must be boxed as long for this cast; the owned fighter row whose
		// mst_fighter_id equals this leader id is returned.
		long fighter_id = (long)user["mst_leader_fighter_id"];
		return Tools.Misc.recordSearch(fighters, "mst_fighter_id", fighter_id) as System.Collections.Generic.Dictionary<string, object>;
	}

	/// <summary>
	/// キャラアイコンのプレハブ名を取得する.
	/// </summary>
	public static System.Collections.Generic.List<string> getFighterIconPrefabNames(string prefix, bool skill_relation = false)
	{
		// With skill_relation set, names come only from fighters equipped by at least one owned
		// card whose master card_type is 1, each fighter once, sorted; otherwise they come from
		// every owned fighter in list order, unsorted. Example: prefix "P" and fighter_file_name
		// "abc" give "Pabc".
		var names = new System.Collections.Generic.List<string>();
		if (skill_relation) {
			// skill 連動キャラアイコンの場合
			var mstFighters = Network.NetworkTask<Network.Fighter>.instance.getMstFighters() as System.Collections.Generic.List<object>;
			var mstCards = Network.NetworkTask<Network.Card>.instance.getMstCards() as System.Collections.Generic.List<object>;
			var cards = Network.NetworkTask<Network.Card>.instance.getCards() as System.Collections.Generic.List<object>;
			var pool = new System.Collections.Generic.List<long>();
			// Each owned card is resolved to its master card to read the equipped fighter and card
			// type; the master row must exist for every owned card.
			foreach (System.Collections.Generic.Dictionary<string, object> c in cards)
			{
				System.Collections.IDictionary m_card = Tools.Misc.recordSearch(mstCards, "mst_card_id", (long)c["mst_card_id"]);
				// pool holds each fighter id once; this check runs before the type test, so a
				// fighter already added is skipped whatever card comes next.
				if (pool.Contains((long)m_card["mst_equip_fighter_id"]))
				{
					continue;                    
				}

				if ((long)m_card["card_type"] == 1)
				{
					pool.Add((long)m_card["mst_equip_fighter_id"]);
				}
			}

			foreach (long k in pool)
			{
				System.Collections.Generic.Dictionary<string, object> res_card = Tools.Misc.recordSearch(mstFighters, "mst_fighter_id", k) as System.Collections.Generic.Dictionary<string, object>;
				names.Add(prefix + (string)res_card["fighter_file_name"]);
			}
			// string.Compare is culture-sensitive, so the order follows the current culture's
			// rules rather than raw character codes.
			names.Sort((a,b)=>string.Compare(a,b));
		}
		else
		{
			// 全てのキャラアイコンを取得する.
			var fighters = Network.NetworkTask<Network.Fighter>.instance.getFighters() as System.Collections.Generic.List<object>;
			foreach (object f in fighters)
			{
				var fighter = f as System.Collections.Generic.Dictionary<string, object>;
				names.Add(prefix + (string)fighter["fighter_file_name"]);
			}
		}
		return names;
	}

	/// <summary>
	/// card_type 1 yields a name built from the equipped fighter's file name and card_file_name;
	/// types 2 to 4 yield an "Ico" name with a one-digit prefix and a three-digit number; any other
	/// type logs "card error" and returns null.
	/// </summary>
	public static string getCardPrefabName(System.Collections.IDictionary card)
	{
		var mstf = Network.NetworkTask<Network.Fighter>.instance.getMstFighters() as System.Collections.Generic.List<object>;
		// The fighter lookup and its (long) cast run before the type check, so every card,
		// whatever its type, needs mst_equip_fighter_id boxed as long.
		System.Collections.IDictionary mstFighter = Tools.Misc.recordSearch(mstf, "mst_fighter_id", (long)card["mst_equip_fighter_id"]);

		string prefix = string.Empty;
		long cardType = (long)card["card_type"];
		if (1 <= cardType && cardType <= 4)
		{
			switch(cardType)
			{
				case 1:
					// Example: fighter_file_name "ab" and card_file_name "3" give "Iskab_3"; the
					// file name is used as is, with no padding.
					return "Isk" + mstFighter["fighter_file_name"] + "_" + (string)card["card_file_name"];
				case 2:
					prefix = "4";
					break;
				case 3:
					prefix = "6";
					break;
				case 4:
					prefix = "5";
					break;
			}
		}
		else
		{
			Debug.Log("card error");
			return null;
		}
		// Example: card_type 3 and card_file_name "7" give "Ico6_007". card_file_name must parse
		// as an int, or int.Parse throws FormatException.
		return "Ico" + prefix + "_" +
				string.Format("{0:D3}", (int.Parse((string)card["card_file_name"])));
	}

	/// <summary>
	/// Outside the arena the name uses the enemy's file name; in the arena the skill's
	/// mst_equip_fighter_id selects a master fighter whose file name is used instead, and enemy is
	/// not read. Either way the skill file number is padded to two digits: prefix "P", name "xy"
	/// and skill "5" give "Pxy_05".
	/// </summary>
	public static string getEnemyPrefabName(string prefix, System.Collections.IDictionary enemy, System.Collections.IDictionary skill, bool isArena = false)
	{
		if (!isArena)
		{
			return prefix + enemy["enemy_file_name"] + "_" + string.Format("{0:D2}", (int.Parse((string)skill["enemy_skill_file_name"])));
		}
		else
		{
			var mstFighters = Network.NetworkTask<Network.Fighter>.instance.getMstFighters() as System.Collections.Generic.List<object>;
			System.Collections.IDictionary mstFighter = Tools.Misc.recordSearch(mstFighters, "mst_fighter_id", (long)skill["mst_equip_fighter_id"]);
			Debug.Log("#################" + mstFighter["fighter_file_name"] + "###############");
			return prefix + mstFighter["fighter_file_name"] + "_" + string.Format("{0:D2}", (int.Parse((string)skill["enemy_skill_file_name"])));
		}
	}

	/// <summary>
	/// スキルアイコンのプレハブ名を取得する.
	/// </summary>
	public static System.Collections.Generic.List<SkillPrefabInfo> getSkillIconPrefabNames(string prefix, int offset = 1)
	{
		// Builds one SkillPrefabInfo per owned card in getCards order. Numeric fields must be
		// boxed as long and created_at as string, or the casts throw InvalidCastException.
		var prefabInfo = new System.Collections.Generic.List<SkillPrefabInfo>();
		var cards = Network.NetworkTask<Network.Card>.instance.getCards() as System.Collections.Generic.List<object>;
		// count starts at 1, so target names run "SkillIcon01", "SkillIcon02" and onward; the last
		// constructor argument starts at offset and also rises by one per card.
		int count = 1;
		foreach (object c in cards)
		{
			System.Collections.Generic.Dictionary<string, object> card
				= c as System.Collections.Generic.Dictionary<string, object>;
			// getCardPrefabName returns null for card types outside 1 to 4, and that null is
			// stored as the prefab name.
			prefabInfo.Add(new SkillPrefabInfo(ViewCommon.getCardPrefabName(card),
											   (long)card["card_id"],
											   (long)card["card_grade"],
											   (long)card["card_level"],
											   (long)card["card_cost"],
											   (long)card["card_attack"],
											   (long)card["card_rarelity"],
											   (long)card["card_attribute_main"],
											   (string)card["created_at"],
											   (long)card["is_twinkle"],
											   (long)card["is_protected"],
											   String.Format("SkillIcon{0:D2}", count++),
											   offset++));
		}
		return prefabInfo;
	}

	public static string GetSkillFighterName(System.Collections.IDictionary mstCard)
	{
		var mstFighters = Network.NetworkTask<Network.Fighter>.instance.getMstFighters() as System.Collections.Generic.List<object>;
		System.Collections.IDictionary mstFighter = Tools.Misc.recordSearch(mstFighters, "mst_fighter_id", (long)mstCard["mst_equip_fighter_id"]);
		// Returns an empty string instead of failing when no master fighter matches the card's
		// mst_equip_fighter_id.
		return mstFighter == null ? String.Empty : (string)mstFighter["fighter_name"];
	}

	/// <summary>
	/// Grades above 6 are clamped to 6, so the grade-6 text serves every higher grade.
	/// recordSearches narrows the grade table to this skill's rows, and recordSearch then picks the
	/// row for the grade; a missing row leaves the label empty.
	/// </summary>
	public static void ViewCardSkill(GameObject obj, long skillId, long grade)
	{
		if (grade > 6)
			grade = 6;
		var mstSkillGrades = Network.NetworkTask<Network.Card>.instance.getMstCardSkillGrades() as System.Collections.IList;
		var sameSkillGrades = Tools.Misc.recordSearches(mstSkillGrades, "mst_card_skill_id", skillId);
		var mstSkillGrade = Tools.Misc.recordSearch(sameSkillGrades, "card_grade", grade);
		// obj must carry a UILabel; otherwise GetComponent returns null and the text assignment
		// throws.
		var label = obj.GetComponent<UILabel>();
		if (mstSkillGrade != null)
			label.text = (string)mstSkillGrade["card_skill_explanation"];
		else
			label.text = String.Empty;
	}

	/// <summary>
	/// Same flow as ViewCardSkill, but uses the leader skill grade table keyed by
	/// mst_card_leader_skill_id; the text still comes from card_skill_explanation.
	/// </summary>
	public static void ViewLeaderSkill(GameObject obj, long leaderSkillId, long grade)
	{
		if (grade > 6)
			grade = 6;
		var mstLeaderSkillGrades = Network.NetworkTask<Network.Card>.instance.getMstCardLeaderSkillGrades() as System.Collections.IList;
		var sameSkillGrades = Tools.Misc.recordSearches (mstLeaderSkillGrades, "mst_card_leader_skill_id", leaderSkillId);
		var mstSkillGrade = Tools.Misc.recordSearch(sameSkillGrades, "card_grade", grade);
		var label = obj.GetComponent<UILabel>();
		if (mstSkillGrade != null)
			label.text = (string)mstSkillGrade["card_skill_explanation"];
		else
			label.text = String.Empty;
	}

	/// <summary>
	/// キャラアイコンをターゲット先に追加する.
	/// </summary>
	public static System.Collections.Generic.Dictionary<string, string> addFighterIconToTarget(
													string prefix,
													string iconButtonPath,
													string charIconPath,
													GameObject target, 
													System.Collections.Generic.List<GameObject> prefabList,
													bool AllIcon = false)
	{
		// Always uses every owned fighter, because skill_relation is false here.
		var prefabs = getFighterIconPrefabNames(prefix, false);
		var prefabsAndInstanceIDs = new System.Collections.Generic.Dictionary<string, string>();
		
		// With AllIcon, "Ich000" is put first; its icon is loaded from charIconPath like the
		// others, whatever prefix was passed.
		if (AllIcon)
			prefabs.Insert(0, "Ich000");
		
		foreach (string name in prefabs)
		{
			// ボタンのプレハブ
			GameObject resource = UnityEngine.Object.Instantiate(Resources.Load(iconButtonPath)) as GameObject;
			// The button is renamed to the icon name so callers can find each button by that name.
			resource.name = name;
			
			// キャラアイコンのプレハブをボタンの子に追加する
			GameObject go = UnityEngine.Object.Instantiate(Resources.Load(charIconPath + name)) as GameObject;
			// Assigning transform.parent keeps world position and scale, so the button's local
			// scale is then forced back to 1 under the grid.
			go.transform.parent = resource.transform;
			resource.transform.parent = target.transform;
			resource.transform.localScale = new Vector3(1f,1f,1f);
			// target must have a UIGrid; the flag asks it to lay out its children again, including
			// the button just added.
			target.GetComponent<UIGrid>().repositionNow = true;
			
			// Keys are icon instance IDs as strings and values are icon names, which carry the
			// "(Clone)" suffix that Instantiate adds.
			prefabsAndInstanceIDs.Add(go.GetInstanceID().ToString(), go.name);
			// prefabList receives the buttons, not the icons; each icon is a child of its button.
			prefabList.Add(resource);
		}
		
		return prefabsAndInstanceIDs;
	}

	public static void addSkillIconToTarget(string prefix,
											string skillIconPath,
											GameObject target,
											bool viewBg)
	{
		// Places at most ten icons, one per owned card in card order, into children of target
		// named by each info's target name (SkillIcon01 onward).
		var prefabInfo = getSkillIconPrefabNames(prefix);
		int skillCount = 0;
		// Indexed by mAttribute, so the attribute must be 0, 1 or 2, or the lookup throws
		// IndexOutOfRangeException.
		string[] skillElement = {"BgR", "BgG", "BgB"};
		foreach (SkillPrefabInfo info in prefabInfo)
		{
			if (skillCount >= 10)
				break;
			
			// Cards whose prefab is not found in Resources get no icon, but they still count
			// toward the limit of ten.
			if (Resources.Load(skillIconPath + info.mPrefabName) != null)
			{
				GameObject src = UnityEngine.Object.Instantiate(Resources.Load(skillIconPath + info.mPrefabName)) as GameObject;
				// A name without a slash matches direct children of target only; a missing slot
				// makes the .gameObject access throw.
				GameObject dest = target.transform.FindChild(info.mTargetPrefabName).gameObject;
				src.transform.parent = dest.transform;
				src.transform.localScale = new Vector3(1f,1f,1f);
				src.transform.localPosition = new Vector3(0f, 0f, 0f);

				//SimpleCardの背景を表示するか
				if(viewBg)
				{                    
					// Only the matching background is switched on, and the other two are left as
					// they were, unlike addSkillIconToTarget2, which turns all three off first.
					GameObject Bg = dest.transform.FindChild(skillElement[info.mAttribute]).gameObject;
					Bg.SetActive(true);
				}
			}
			skillCount++;
		}
	}

	// グリッド名がSkillIcon01～Skillicon05にいているスキルアイコンに対応
	public static void addSkillIconToTarget2(
		System.Collections.Generic.List<SkillPrefabInfo> PrefabInfo, 
		string SkillIconPath, 
		string GridPath, 
		GameObject target, 
		System.Collections.Generic.List<GameObject> PrefabList)
	{

		// Unlike addSkillIconToTarget, slot names come from the loop position rather than
		// info.mTargetPrefabName. Prefabs are instantiated without a null check, so a missing
		// resource makes Instantiate fail.
		int skillCount = 0;
		string[] skillElement = {"BgR", "BgG", "BgB"};
		foreach (SkillPrefabInfo info in PrefabInfo)
		{
			if (skillCount >= 10)
				break;
			
			GameObject src = UnityEngine.Object.Instantiate(Resources.Load(SkillIconPath + info.mPrefabName)) as GameObject;
			// Slots may be scene objects or instantiated copies; when GridPath plus "SkillIconNN"
			// is absent, the same name with the "(Clone)" suffix is tried. Example: the third icon
			// looks for "SkillIcon03", then "SkillIcon03(Clone)".
			string obj_name = string.Format("SkillIcon{0:D2}",skillCount+1);
			if(target.transform.FindChild(GridPath+obj_name.ToString()) == null)
				obj_name = string.Format("SkillIcon{0:D2}(Clone)",skillCount+1);
			
			GameObject dest = target.transform.FindChild(GridPath+obj_name.ToString()).gameObject;
			src.transform.parent = dest.transform;
			src.transform.localScale = new Vector3(1f,1f,1f);
			src.transform.localPosition = new Vector3(0f, 0f, 0f);

			// スキルアイコンのサイズがスロットのサイズと違う為分岐した処理
			GameObject ParentGrid = dest.transform.parent.gameObject;
			// The slot's parent must hold a UIGrid; the flag makes it lay out its slots again.
			ParentGrid.GetComponent<UIGrid>().repositionNow = true;

			// All three backgrounds are cleared before one is set, so a reused slot does not keep
			// the previous card's color.
			foreach (string element in skillElement)
			{
				GameObject Bg = dest.transform.FindChild(element).gameObject;
				Bg.SetActive(false);
			}

			// Same rule as above: mAttribute outside 0 to 2 throws here.
			GameObject obj = dest.transform.FindChild(skillElement[info.mAttribute]).gameObject;
			obj.SetActive(true);

			skillCount++;
		}
	}

	/// <summary>
	/// Returns true once owned cards equal or exceed max_card, and false otherwise. Only on true
	/// does it act: with errorDialog it plays a sound and clears
	/// MenuButtonsSceneData.mPushEntryButton, and unless moveDialogType is set it also shows an OK
	/// dialog whose callback does nothing.
	/// </summary>
	public static bool CheckSkillLimit(bool errorDialog = true, bool moveDialogType = false)
	{
		var user = Network.NetworkTask<Network.User>.instance.getUser() as System.Collections.IDictionary;
		// max_card must be boxed as long; the inner cast unboxes it and the outer one narrows it
		// to int.
		int limit = (int)(long)user["max_card"];
		int own = (Network.NetworkTask<Network.Card>.instance.getCards() as System.Collections.ICollection).Count;
		if (own >= limit)
		{
			if (errorDialog)
			{
				AudioToolkitRequest.PlaySE("CALLERO_SE_0003");
				if (!moveDialogType)
				{
					// The message JSON must be loaded before GetDictionary reads the title and
					// body keys; only the "jp" text is used.
					JsonManager.Create("BattleSelectMessage.json", "message", null);
					Dictionary<string, object> msg = new Dictionary<string, object>
						{
							{ "title" , JsonManager.GetDictionary("BATTLE_SELECT_MSG_SKILL_OVER_TITLE")["jp"].ToString()},
							{ "msg" ,   JsonManager.GetDictionary("BATTLE_SELECT_MSG_SKILL_OVER")["jp"].ToString()},
						};
					
					SingletonMonoBehaviour<ViewCommonMono>.instance.CreateCommonOkDialog((string)msg["title"],(string)msg["msg"],
						(ViewCommonMono.ButtonResultId buttonId)=>
						{
						}
					);                    
				}
				MenuButtonsSceneData.mPushEntryButton = false;
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Shows "owned/max" in one of two labels and hides the other. Example: 49 of 50 uses
	/// PossessionVar, while 50 of 50 switches to PossessionVarR.
	/// </summary>
	public static void SetSkillPossession(GameObject parentObj)
	{
		var user = Network.NetworkTask<Network.User>.instance.getUser() as System.Collections.Generic.Dictionary<string, object>;
		var cards = Network.NetworkTask<Network.Card>.instance.getCards() as System.Collections.Generic.List<object>;

		int cardNum = cards.Count;
		// Convert.ToInt32 accepts any boxed numeric type, unlike the (long) cast in
		// CheckSkillLimit.
		int cardMax = System.Convert.ToInt32(user["max_card"]);

		//所持over対策
		if(cardNum < cardMax)
		{
			parentObj.transform.FindChild("PossessionVarR").gameObject.SetActive(false);
			parentObj.transform.FindChild("PossessionVar").gameObject.SetActive(true);
			parentObj.transform.FindChild("PossessionVar").GetComponent<UILabel>().text = cardNum + "/" + cardMax;
		}
		else
		{
			parentObj.transform.FindChild("PossessionVar").gameObject.SetActive(false);
			parentObj.transform.FindChild("PossessionVarR").gameObject.SetActive(true);
			parentObj.transform.FindChild("PossessionVarR").GetComponent<UILabel>().text = cardNum + "/" + cardMax;
		}
	}

	public static void skillVoice(string skillName)
	{
		// Expects an underscore, and a first part of at least five characters. Characters 3 and 4
		// of that part pick the character, and the part after the first underscore is the index.
		// Example: "Xyzab_3" gives "MV_ab_03". Shorter names throw.
		string[] name = skillName.Split('_');
		string voice_index = name[1];
		string voice_character = name[0].Substring(3,2); //キャラクター名のインデックス
		string path = "MV_" + voice_character + "_0" + voice_index;
		AudioToolkitRequest.PlaySE(path);
	}

	public static void playerDamageVoice()
	{
		string character = (string)SingletonMonoBehaviour<BattleManager>.instance.getPlayerFighter()["fighter_file_name"];
		// With int arguments Random.Range excludes the maximum, so the suffix is 106 or 107; the
		// character key is the first two characters of the player fighter's file name.
		string path = "MV_" + character.Substring(0,2) + "_" + UnityEngine.Random.Range(106,108);
		AudioToolkitRequest.PlaySE(path);
	}

	public static void enemyDamageVoice()
	{
		// Same as playerDamageVoice, but reads enemy_file_name from the current enemy; the name
		// needs at least two characters.
		string character = (string)SingletonMonoBehaviour<BattleManager>.instance.getEnemyFighter()["enemy_file_name"];
		string path = "MV_" + character.Substring(0,2) + "_" + UnityEngine.Random.Range(106,108);
		AudioToolkitRequest.PlaySE(path);
	}

	/// <summary>
	/// Derives effect folder and prefab names from a skill name split on '_'. Example: "Xyzab_3"
	/// with attribute 1, grade 7 and color "c" gives character "ab", skill_color "2",
	/// skill_directory "Sklabc", skill_index_directory "Sklabc_30", skill_index_prefab_name
	/// "Sklabc_32_007" and skill_directory_path "Sklabc/Sklabc_30/".
	/// </summary>
	public static System.Collections.Generic.Dictionary<string, string> makeSkillPrefabNames(
			string skillName, int attribute, int grade, string color)
	{
		string[] name = skillName.Split('_');

		string skill_index = name[1]; //スキルのインデックス
		// The attribute is zero-based in data but one-based in names, so attribute 0 becomes "1".
		string skill_color = (attribute + 1).ToString(); //スキルの属性
		string character = name[0].Substring(3,2); //キャラクター名
		string skill_directory = "Skl" + character + color; //スキルエフェクトのディレクトリ
		string skill_index_directory = skill_directory + "_" + skill_index + "0"; //スキルエフェクトのスキルインデックスディレクトリ
		// grade.ToString("000") pads to three digits; grades of 1000 or more print in full.
		string skill_index_prefab_name = skill_directory + "_" + skill_index + skill_color + "_" + grade.ToString("000"); //スキルエフェクトのprefabnameのパス
		string skill_directory_path = skill_directory + "/" + skill_index_directory + "/"; //スキルエフェクトのprefabnameのパス

		return new System.Collections.Generic.Dictionary<string,string>
		{
			{ "skill_index", skill_index },
			{ "skill_color", skill_color },
			{ "character", character },
			{ "skill_directory", skill_directory },
			{ "skill_index_directory", skill_index_directory },
			{ "skill_index_prefab_name", skill_index_prefab_name },
			{ "skill_directory_path", skill_directory_path },
		};
	}

	/// <summary>
	/// Hides each direct child only; grandchildren keep their own active flags but are hidden
	/// through their parent.
	/// </summary>
	public static void InitCardMaterialParam(GameObject TargetParent)
	{
		for (int i = 0; i < TargetParent.transform.childCount; i ++)
		{
			Transform obj = TargetParent.transform.GetChild(i);
			obj.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Walks the direct children of TargetParent, hides each one, then shows it again when its name
	/// starts with a prefix the card selects. StartsWith means one rule can match several children.
	/// mAttribute must be 0 to 2 and a positive mCardRarelity at most 5, or the array lookups
	/// throw.
	/// </summary>
	public static void SetCardMaterialParam(SkillPrefabInfo SkillInfo, GameObject TargetParent, SkillPrefabInfo[] BoxConteainer = null, bool deckScene = false, long equipFighterId = 0)
	{
		string[] skillElement = {"BgR", "BgG", "BgB"};
		string[] kiraKiraElement = {"KiraBgR", "KiraBgG", "KiraBgB"};
		string[] soulElement = {"SoulR", "SoulG", "SoulB"};

		for (int i = 0; i < TargetParent.transform.childCount; i ++)
		{
			Transform obj = TargetParent.transform.GetChild(i);
			obj.gameObject.SetActive(false);

			//SimpleCard
			if (obj.gameObject.name.StartsWith(skillElement[SkillInfo.mAttribute]))
			{
				obj.gameObject.SetActive(true);
			}

			//KiraKiraCard
			if (obj.gameObject.name.StartsWith(kiraKiraElement[SkillInfo.mAttribute]) && SkillInfo.mIsTwinkle > 0)
			{
				obj.gameObject.SetActive(true);
			}

			//SoulCard
			if (obj.gameObject.name.StartsWith(soulElement[SkillInfo.mAttribute]))
			{
				obj.gameObject.SetActive(true);
			}

			//GradeCard
			if (SkillInfo.mGrade > 0 && SkillInfo.mGrade-1 > 0)
			{
				// Only children whose name starts with "Star01" take the grade sprite; that child
				// must have a UISprite and a "Label" child.
				if (obj.gameObject.name.StartsWith("Star01"))
				{
					if (SkillInfo.mGrade <= 16)
					{
						string obj_name = String.Format("Star{0:D2}",SkillInfo.mGrade-1);
						obj.gameObject.GetComponent<UISprite>().spriteName = obj_name;
						obj.FindChild ("Label").gameObject.SetActive (false);
					}
					else
					{
						obj.gameObject.GetComponent<UISprite>().spriteName = "Star16";
						obj.FindChild ("Label").gameObject.SetActive (true);
						obj.FindChild ("Label").GetComponent<UILabel> ().text = "x" + (SkillInfo.mGrade-1).ToString ();
					}
					obj.gameObject.SetActive(true);
				}
			}

			//RareCard
			if (SkillInfo.mCardRarelity > 0)
			{
				// Rarities 1 to 5 map to RareD through RareS; index 0 is never reached because
				// rarity must be above 0 here.
				string[] skillRare = {string.Empty, "RareD", "RareC", "RareB", "RareA", "RareS"};
				if (obj.gameObject.name.StartsWith(skillRare[SkillInfo.mCardRarelity]))				
				{
					obj.gameObject.SetActive(true);
				}
			}

			//KiraKira 
			if (SkillInfo.mIsTwinkle > 0)
			{
				if (obj.gameObject.name.StartsWith("KiraKira"))
				{
					obj.gameObject.SetActive(true);
				}
			}

			//Key 鍵の設定
			if (BoxConteainer != null)
			{
				if (obj.gameObject.name.StartsWith("Key"))
				{
					if (SkillInfo.mIsProtected > 0)
					{
						obj.gameObject.SetActive(true);
					}
					else if(CheckDeckSetting(SkillInfo))
					{
						obj.gameObject.SetActive(true);                    
					}
				}
			}
			
			//Chara 装備中のキャラクター判定
			if (deckScene)
			{
				if (obj.gameObject.name.StartsWith("CharaUp"))
				{
					if (CheckCardFighter(SkillInfo, equipFighterId))
					{
						obj.gameObject.SetActive(true);
					}
				}
			}
		}
	}

	/// <summary>
	/// A missing owned card, or a deck_enrollment of zero or less, gives false; deck_enrollment
	/// must be boxed as long.
	/// </summary>
	public static bool CheckDeckSetting(SkillPrefabInfo skillInfo)
	{
		var cards = Network.NetworkTask<Network.Card>.instance.getCards() as System.Collections.IList;
		System.Collections.IDictionary card = Tools.Misc.recordSearch(cards, "card_id", skillInfo.mCardId);
		if(card != null && (long)card["deck_enrollment"] > 0)
			return true;

		return false;
	}

	public static bool CheckCardFighter(SkillPrefabInfo skillInfo, long equipFighterId)
	{
		// The leader is looked up first, so both branches need the leader's fighter row to exist.
		var leaderFighter = ViewCommon.dbGetLeaderFighter();
		// With equipFighterId 0, the card's master row supplies mst_equip_fighter_id; otherwise
		// equipFighterId is compared directly.
		if (equipFighterId == 0)
		{
			var mstCards = Network.NetworkTask<Network.Card>.instance.getMstCards() as System.Collections.IList;
			var Cards = Network.NetworkTask<Network.Card>.instance.getCards() as System.Collections.IList;
			System.Collections.IDictionary card = Tools.Misc.recordSearch(Cards, "card_id", skillInfo.mCardId);
			System.Collections.IDictionary mstCard = Tools.Misc.recordSearch(mstCards, "mst_card_id", (long)card["mst_card_id"]);
			if ((long)leaderFighter["mst_fighter_id"] == (long)mstCard["mst_equip_fighter_id"])
				return true;
		}
		else
		{
			if ((long)leaderFighter["mst_fighter_id"] == equipFighterId)
				return true;
		}
		return false;
	}

	/// <summary>
	/// デバッグ用(debug["card_id"] : パラメータ がでる).
	/// </summary>
	public static void DebugForEach(System.Collections.Generic.Dictionary<string, object> datas, string msg)
	{
		// Logs a start banner, then each key-value pair, then an end banner; a null dictionary
		// logs a single note in place of the pairs.
		Debug.Log ("+-+-+-+-+-+-+-+-+-+-+-+-+- " + msg + " << Start >> +-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-");
		Debug.Log ("!!!!!!!!!! <<<<< " + datas + " >>>>> のデバッグ表示開始!!");

		if (datas != null)
		{
			foreach (KeyValuePair<string, object> data in datas)
			{
				Debug.Log ("key - value : " + data.Key + " - " + data.Value);
			}
		} else {
			Debug.Log ("DebugForEach関数 : dataが何もなかったよ！ ( data = null )");
		}

		Debug.Log ("+-+-+-+-+-+-+-+-+-+-+-+-+- " + msg + " << End >> +-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-");
	}
	public static void DebugForEach(System.Collections.Generic.List<object> datas, string msg)
	{
		Debug.Log ("DebugForEach(List) 関数 Start");
		if (datas != null)
		{
			foreach (object d in datas)
			{
				// Elements that are not Dictionary<string, object> become null and take the other
				// overload's null branch, so each element still logs its start and end banners.
				var datasl = d as System.Collections.Generic.Dictionary<string, object>;

				DebugForEach(datasl, msg);
			}
		} else {
			Debug.Log ("DebugForEach関数 : dataが何もなかったよ！ ( data = null )");
		}
		Debug.Log ("DebugForEach(List) 関数 End");
	}

	public static void ItemSort(System.Collections.Generic.List<ItemPrefabInfo> items)
	{
		items.Sort(
			(ItemPrefabInfo a, ItemPrefabInfo b) =>
			{
				// Sorts by mItemId in descending order. Example: a = 3 and b = 7 give 4, a
				// positive result, so b comes before a.
				return (int)b.mItemId - (int)a.mItemId;
			}
		);
	}

	/// <summary>
	/// Compares the single field chosen by sortType; for Desc the operands are swapped, so the same
	/// ascending comparison gives the reverse order. Sort types not listed return 0, meaning equal.
	/// </summary>
	private static int SkillSort(SkillPrefabInfo a, SkillPrefabInfo b, MenuCharacterSceneManager.SORT_TYPE sortType,
								MenuCharacterSceneManager.SORT_ORDER sortOrder)
	{
		// 降順の場合は swap
		if (sortOrder == MenuCharacterSceneManager.SORT_ORDER.Desc)
		{
			SkillPrefabInfo work = a;
			a = b;
			b = work;
		}

		switch (sortType)
		{
			// カードID順
			case MenuCharacterSceneManager.SORT_TYPE.CardID:
				// Example: with Asc, card IDs 5 and 9 give a negative result, keeping 5 first;
				// with Desc the swap makes it positive.
				return a.mCardId.CompareTo((int)b.mCardId);

			// レアリティ順
			case MenuCharacterSceneManager.SORT_TYPE.Rarelity:
				return a.mCardRarelity.CompareTo((int)b.mCardRarelity);

			// 属性順
			case MenuCharacterSceneManager.SORT_TYPE.Attribute:
				return a.mAttribute.CompareTo((int)b.mAttribute);

			// グレード順
			case MenuCharacterSceneManager.SORT_TYPE.Grade:
				return a.mGrade.CompareTo((int)b.mGrade);

			// 攻撃力順
			case MenuCharacterSceneManager.SORT_TYPE.Attack:
				return a.mAttack.CompareTo((int)b.mAttack);

			// レベル順
			case MenuCharacterSceneManager.SORT_TYPE.Level:
				return a.mLevel.CompareTo((int)b.mLevel);

			// 霊力順
			case MenuCharacterSceneManager.SORT_TYPE.Spirit:
				return a.mCost.CompareTo((int)b.mCost);

			// キャラ絞込順
			case MenuCharacterSceneManager.SORT_TYPE.CharacterSelect:
				// For card_type 1 the prefab name starts with "Isk" and the fighter's file name,
				// so this order groups those cards by character.
				return string.Compare(a.mPrefabName, b.mPrefabName);

			default:
				break;
		}
		return 0;
	}

	/// <summary>
	/// Sorts the list in place by the chosen key in sortOrder, then breaks ties by prefab name and
	/// by attribute or card ID, always ascending. An int that matches no SORT_TYPE case leaves the
	/// list untouched. List.Sort is unstable, so rows equal on every key may swap between calls.
	/// </summary>
	public static void SkillInfoSort(System.Collections.Generic.List<SkillPrefabInfo> SkillInfo, int SortType, MenuCharacterSceneManager.SORT_ORDER sortOrder)
	{
		switch ((MenuCharacterSceneManager.SORT_TYPE)SortType)
		{
			// カードID順
			case MenuCharacterSceneManager.SORT_TYPE.CardID:
				SkillInfo.Sort(
					(SkillPrefabInfo a, SkillPrefabInfo b) =>
					{
						return SkillSort(a, b, MenuCharacterSceneManager.SORT_TYPE.CardID, sortOrder);
					}
				);
				break;
			
			// レアリティ順
			case MenuCharacterSceneManager.SORT_TYPE.Rarelity:
				SkillInfo.Sort(
					(SkillPrefabInfo a, SkillPrefabInfo b) =>
					{
						int result = SkillSort(a, b, MenuCharacterSceneManager.SORT_TYPE.Rarelity, sortOrder);
						if (result != 0)
							return result;
						result = SkillSort(a, b, MenuCharacterSceneManager.SORT_TYPE.CharacterSelect, MenuCharacterSceneManager.SORT_ORDER.Asc);
						if (result != 0)
							return result;
						return SkillSort(a, b, MenuCharacterSceneManager.SORT_TYPE.Attribute, MenuCharacterSceneManager.SORT_ORDER.Asc);
					}
				);
				break;
			
			// 属性順
			case MenuCharacterSceneManager.SORT_TYPE.Attribute:
				SkillInfo.Sort(
					(SkillPrefabInfo a, SkillPrefabInfo b) =>
					{
						// 属性は昇順・降順逆
						int result = SkillSort(b, a, MenuCharacterSceneManager.SORT_TYPE.Attribute, sortOrder);
						if (result != 0)
							return result;
						result = SkillSort(a, b, MenuCharacterSceneManager.SORT_TYPE.CharacterSelect, MenuCharacterSceneManager.SORT_ORDER.Asc);
						if (result != 0)
							return result;
						// Ties here fall back to card ID rather than attribute, because attribute
						// is already equal.
						return SkillSort(a, b, MenuCharacterSceneManager.SORT_TYPE.CardID, MenuCharacterSceneManager.SORT_ORDER.Asc);
					}
				);
				break;
			
			// グレード順
			case MenuCharacterSceneManager.SORT_TYPE.Grade:
				SkillInfo.Sort(
					(SkillPrefabInfo a, SkillPrefabInfo b) =>
					{
						int result = SkillSort(a, b, MenuCharacterSceneManager.SORT_TYPE.Grade, sortOrder);
						if (result != 0)
							return result;
						result = SkillSort(a, b, MenuCharacterSceneManager.SORT_TYPE.CharacterSelect, MenuCharacterSceneManager.SORT_ORDER.Asc);
						if (result != 0)
							return result;
						return SkillSort(a, b, MenuCharacterSceneManager.SORT_TYPE.Attribute, MenuCharacterSceneManager.SORT_ORDER.Asc);
					}
				);
				break;
			
			// 攻撃力順
			case MenuCharacterSceneManager.SORT_TYPE.Attack:
				SkillInfo.Sort(
					(SkillPrefabInfo a, SkillPrefabInfo b) =>
					{
						int result = SkillSort(a, b, MenuCharacterSceneManager.SORT_TYPE.Attack, sortOrder);
						if (result != 0)
							return result;
						result = SkillSort(a, b, MenuCharacterSceneManager.SORT_TYPE.CharacterSelect, MenuCharacterSceneManager.SORT_ORDER.Asc);
						if (result != 0)
							return result;
						return SkillSort(a, b, MenuCharacterSceneManager.SORT_TYPE.Attribute, MenuCharacterSceneManager.SORT_ORDER.Asc);
					}
				);
				break;
			
			// レベル順
			case MenuCharacterSceneManager.SORT_TYPE.Level:
				SkillInfo.Sort(
					(SkillPrefabInfo a, SkillPrefabInfo b) =>
					{
						int result = SkillSort(a, b, MenuCharacterSceneManager.SORT_TYPE.Level, sortOrder);
						if (result != 0)
							return result;
						result = SkillSort(a, b, MenuCharacterSceneManager.SORT_TYPE.CharacterSelect, MenuCharacterSceneManager.SORT_ORDER.Asc);
						if (result != 0)
							return result;
						return SkillSort(a, b, MenuCharacterSceneManager.SORT_TYPE.Attribute, MenuCharacterSceneManager.SORT_ORDER.Asc);
					}
				);
				break;
			
			// 霊力順
			case MenuCharacterSceneManager.SORT_TYPE.Spirit:
				SkillInfo.Sort(
					(SkillPrefabInfo a, SkillPrefabInfo b) =>
					{
						int result = SkillSort(a, b, MenuCharacterSceneManager.SORT_TYPE.Spirit, sortOrder);
						if (result != 0)
							return result;
						result = SkillSort(a, b, MenuCharacterSceneManager.SORT_TYPE.CharacterSelect, MenuCharacterSceneManager.SORT_ORDER.Asc);
						if (result != 0)
							return result;
						return SkillSort(a, b, MenuCharacterSceneManager.SORT_TYPE.Attribute, MenuCharacterSceneManager.SORT_ORDER.Asc);
					}
				);
				break;
				
			// キャラクター絞込み
			case MenuCharacterSceneManager.SORT_TYPE.CharacterSelect:
				SkillInfo.Sort(
					(SkillPrefabInfo a, SkillPrefabInfo b) =>
					{
						// Plain name order; sortOrder is not applied for this type.
						return string.Compare(a.mPrefabName, b.mPrefabName);
					}
				);
				break;
		}
	}

	/// <summary>
	///1ページあたりの表示数以上のカードがあれば"次へ"ボタンの表示判定を行う
	/// </summary>
	public static bool IsNextPage(System.Collections.Generic.List<SkillPrefabInfo> PrefabInfo, int ICON_MAX, int NowPage)
	{
		// IconPageNum is 1 when the count divides evenly, so a full last page adds no extra page.
		// Pages are zero-based. Example with ICON_MAX 10: 25 cards give 2 − 0, so pages 0 and 1
		// return true; 20 cards give 2 − 1, so only page 0 does; 0 cards always give false.
		int IconPageNum = PrefabInfo.Count % ICON_MAX > 0 ? 0 : 1;

		return NowPage < PrefabInfo.Count/ICON_MAX - IconPageNum;
	}

	/// <summary>
	///キャラクタ絞込み処理
	/// </summary>
	public static void setFilteringCharacter(
		ref System.Collections.Generic.List<SkillPrefabInfo> PrefabInfo, 
		System.Collections.Generic.List<SkillPrefabInfo> SkillSetBoxList,
		string CharSelcetID,
		int SortType, int sortOrder)
	{
		// Rebuilds PrefabInfo from all owned cards and sorts it before filtering, and the caller's
		// variable is replaced through ref. "999" keeps names not starting with "Isk"; any other
		// nonempty ID except "000" keeps names starting with "Isk" plus the ID; "000" or empty
		// keeps all. Every branch refills SkillSetBoxList with the full sorted list; the first two
		// require it non-null.
		PrefabInfo = ViewCommon.getSkillIconPrefabNames((string)"Isk");
		ViewCommon.SkillInfoSort(PrefabInfo, SortType, (MenuCharacterSceneManager.SORT_ORDER)sortOrder);
		if (CharSelcetID == "999")
		{
			var commonSkill = new System.Collections.Generic.List<SkillPrefabInfo>();
			SkillSetBoxList.Clear();
			foreach (SkillPrefabInfo info in PrefabInfo)
			{
				if (!info.mPrefabName.StartsWith("Isk"))
				{
					commonSkill.Add(info);
				}
				SkillSetBoxList.Add(info);
			}
			// SkillSetBoxList already holds its own references to every entry, so clearing this
			// sorted list before swapping in the filtered one leaves it intact.
			PrefabInfo.Clear();
			PrefabInfo = commonSkill;
		}
		else if (CharSelcetID != "000" &&  CharSelcetID != string.Empty)
		{
			var skillInfo = new System.Collections.Generic.List<SkillPrefabInfo>();
			SkillSetBoxList.Clear();
			// Example: ID "02" keeps prefab names beginning with "Isk02".
			string characternumber = "Isk" + CharSelcetID;
			foreach (SkillPrefabInfo info in PrefabInfo)
			{
				if (info.mPrefabName.StartsWith(characternumber))
				{
					skillInfo.Add(info);
				}
				SkillSetBoxList.Add(info);
			}
			PrefabInfo.Clear();
			PrefabInfo = skillInfo;
		}
		else
		{
			//全てを表示する場合は全て入れる
			if (SkillSetBoxList != null)
			{
				SkillSetBoxList.Clear();
				SkillSetBoxList.AddRange(PrefabInfo);
			}
		}
	}

	/// <summary>
	///超恐ろしく長い文字の電光掲示板 
	/// </summary>
	public static void setTickerLabel(GameObject TickerFrame ,string Text)
	{
		// Moves the label left by 150 units per second scaled by Time.deltaTime, so that speed
		// holds only when called once per frame.
		UILabel Ticker = TickerFrame.GetComponent<UILabel> ();
		UIWidget TickerWidget = TickerFrame.GetComponent<UIWidget> ();
		Vector3 TickerPos = Ticker.transform.localPosition;

		//文字のセット
		Ticker.text = Text;
		
		//文字の表示位置の移動
		TickerPos.x-=150*Time.deltaTime;
		// Wraps once the text has scrolled fully past the left edge. Example: width 500 wraps when
		// x drops below −820, and the label restarts at x 320.
		if (TickerPos.x < -TickerWidget.width-320) 
			TickerPos.x = 320;
		
		Ticker.transform.localPosition = TickerPos;
	}

	/// <summary>
	///所持スキルなど余計な物が奥のパネルにいるので、余計な物だった場合はforを回さない 
	/// </summary>
	public static bool CheckInvalidDialog(GameObject child)
	{
		// Only exact names match; a true result tells the caller to skip that child.
		if (child.name == "SideWall" || child.name == "LoadingDialog")
			return true;

		return false;
	}

	/// <summary>
	///デバッグ用 LoadRecource.jsonの保存先を取得 
	/// </summary>
	public static List<string> getDevelopURLCode()
	{
		// Returns the headerPath of each listed environment in array order, five entries in all; a
		// data dictionary without "headerPath" throws KeyNotFoundException.
		var Envs = new string[] { "ASSETBUNDLE_ANDROID_DEVELOP", "ASSETBUNDLE_ANDROID_QC",
			"ASSETBUNDLE_ANDROID_STAGING", "ASSETBUNDLE_ANDROID_PRODUCTION", "ASSETBUNDLE_ANDROID_QCAUTO" };
		var pathString = new List<string>();

		// The header asset JSON must be loaded before GetDictionary can return the environment
		// entries.
		JsonManager.Create("HeaderAssetInfo.json", "message", null);

		foreach (string Env in Envs)
		{
			Dictionary<string, object> data = JsonManager.GetDictionary(Env);
			pathString.Add(data["headerPath"].ToString());
		}

		return pathString;
	}

	/// <summary>
	/// スワイプ領域を取得する.
	/// </summary>
	public static Rect GetSwipeArea(GameObject centerAnchor)
	{
		// Picks the scroll view by the loaded scene's name; any other scene, Friend included,
		// returns an empty Rect.
		string scene = Application.loadedLevelName;
		GameObject obj = null;
		switch (scene)
		{
			case "Character":
				obj = centerAnchor.transform.FindChild("CharacterSelect/CharacterScrollView").gameObject;
				break;
			case "Shop":
				obj = centerAnchor.transform.FindChild("BuyCharacterSelect/CharacterScrollView").gameObject;
				break;
			case "Friend":
				break;
		}

		if (obj == null)
		{
			return new Rect();
		}
		
		BoxCollider bc = obj.GetComponent<BoxCollider>();
		// Enables the collider as a side effect before its center and size are read.
		bc.enabled = true;
		Vector3 pos = bc.center;
		Vector3 siz = bc.size;
		// Scales from a 1136-unit-tall layout to screen pixels. Example: screen height 2272 gives
		// rate 2, so a collider 400 high centered at y 50 gives height 800 and top 1136 − 400 +
		// 100 = 836. x is the collider's unscaled center x, and the width spans the whole screen.
		float rate = (float)Screen.height / 1136f;
		float top  = Screen.height / 2 - (siz.y * rate) / 2f + pos.y * rate;
		Rect swipe = new Rect(pos.x, top, Screen.width, siz.y * rate);
		return swipe;
	}

	/// <summary>
	/// スワイプの検査.
	/// </summary>
	public static IList<Vector2> CheckSwipe(Rect mSwipeArea, System.Collections.Generic.IList<Vector2>pressPosList)
	{
		// Returns pressPosList as passed; nothing is added to it.
		Vector2 beganPos = new Vector2();
		if (Input.touchCount > 0)
		{
			foreach (Touch touch in Input.touches)
			{
				if (mSwipeArea.Contains(touch.position))
				{
					switch(touch.phase)
					{
						case TouchPhase.Began:
							beganPos = touch.position;
							break;
						case TouchPhase.Ended:
							Vector2 endPos = touch.position;
							break;
					}
				}
			}
		}
		return pressPosList;
	}

	/// <summary>
	/// Sets the five bonus icons to their default state before ViewDeckBonusSkillSetting lights the
	/// earned ones. Each optional IconDis child is checked with Find before use; the other children
	/// are required and must exist.
	/// </summary>
	static void InitDeckBonusView(GameObject deckBonusObj)
	{
		if (deckBonusObj.transform.Find("BonusIcon01/IconDis") != null)
		{
			deckBonusObj.transform.FindChild("BonusIcon01/IconDis").gameObject.SetActive(true);
		}
		deckBonusObj.transform.FindChild("BonusIcon01/IconRB").gameObject.SetActive(false);
		deckBonusObj.transform.FindChild("BonusIcon01/IconA").gameObject.SetActive(true);
		deckBonusObj.transform.FindChild("BonusIcon01/IconS").gameObject.SetActive(false);

		if (deckBonusObj.transform.Find("BonusIcon02/IconDis") != null)
		{
			deckBonusObj.transform.FindChild("BonusIcon02/IconDis").gameObject.SetActive(true);
		}
		deckBonusObj.transform.FindChild("BonusIcon02/IconR").gameObject.SetActive(true);
		deckBonusObj.transform.FindChild("BonusIcon02/IconG").gameObject.SetActive(false);
		deckBonusObj.transform.FindChild("BonusIcon02/IconB").gameObject.SetActive(false);

		if (deckBonusObj.transform.Find("BonusIcon03/IconDis") != null)
		{
			deckBonusObj.transform.FindChild("BonusIcon03/IconDis").gameObject.SetActive(true);
		}
		deckBonusObj.transform.FindChild("BonusIcon03/IconChara").gameObject.SetActive(true);

		if (deckBonusObj.transform.Find("BonusIcon04/IconDis") != null)
		{
			deckBonusObj.transform.FindChild("BonusIcon04/IconDis").gameObject.SetActive(true);
		}
		deckBonusObj.transform.FindChild("BonusIcon04/IconGrade").gameObject.SetActive(true);

		if (deckBonusObj.transform.Find("BonusIcon05/IconDis") != null)
		{
			deckBonusObj.transform.FindChild("BonusIcon05/IconDis").gameObject.SetActive(true);
		}
		deckBonusObj.transform.FindChild("BonusIcon05/IconLv").gameObject.SetActive(true);
	}

	/// <summary>
	/// Tallies the deck in slot container mDeckIndex − 1 by rarity, attribute and equipped fighter,
	/// sums grade − 1 and level over the filled slots, and tests each master deck bonus through
	/// CheckDeckBonus. The result maps a type name to the condition values of the last qualifying
	/// bonus of that type.
	/// </summary>
	public static System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, object>> SetDeckBonus(SceneResources sceneResources)
	{
		var mstDeckBonus = Network.NetworkTask<Network.Card>.instance.getMstDeckBonuses() as System.Collections.IList;
		Debug.Log("mstDeckBonus.Count : " + mstDeckBonus.Count);
		var card_datas = Network.NetworkTask<Network.Card>.instance.getCards() as System.Collections.Generic.List<object>;
		var mstCards = Network.NetworkTask<Network.Card>.instance.getMstCards() as System.Collections.IList;

		var mDeckBonusExercise = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, object>>();
		var SkillRarelity = new System.Collections.Generic.Dictionary<string, object>();
		var SkillAttribute = new System.Collections.Generic.Dictionary<string, object>();
		var SkillFighter = new System.Collections.Generic.Dictionary<string, object>();
		var SkillGrade = new System.Collections.Generic.Dictionary<string, object>();
		var SkillLevel = new System.Collections.Generic.Dictionary<string, object>();

		long sumGrade = 0;
		long sumLevel = 0;

		// 合成者数の取得
		foreach (SkillPrefabInfo info in sceneResources.mSkillBoxConteainer[sceneResources.mDeckIndex - 1])
		{
			// Empty slots are null and are skipped, so they add nothing to counts or sums.
			if (info == null)
			{
				continue;
			}

			// Counts are keyed by the value as a string. The first hit stores int 1 and later hits
			// store long, which is why reads go through Convert.ToInt64 rather than a cast.
			if (!SkillRarelity.ContainsKey(info.mCardRarelity.ToString()))
			{
				SkillRarelity.Add(info.mCardRarelity.ToString(), 1);
			}
			else
			{
				SkillRarelity[info.mCardRarelity.ToString()] = Convert.ToInt64(SkillRarelity[info.mCardRarelity.ToString()]) + 1;
			}

			if (!SkillAttribute.ContainsKey(info.mAttribute.ToString()))
			{
				SkillAttribute.Add(info.mAttribute.ToString(), 1);
			}
			else
			{
				SkillAttribute[info.mAttribute.ToString()] = Convert.ToInt64(SkillAttribute[info.mAttribute.ToString()]) + 1;
			}

			// Each deck card must be present in both the owned and the master card lists to find
			// its equipped fighter.
			System.Collections.IDictionary card = Tools.Misc.recordSearch(card_datas, "card_id", info.mCardId);
			System.Collections.IDictionary mstCard = Tools.Misc.recordSearch(mstCards, "mst_card_id", (long)card["mst_card_id"]);

			if (!SkillFighter.ContainsKey(mstCard["mst_equip_fighter_id"].ToString()))
			{
				SkillFighter.Add(mstCard["mst_equip_fighter_id"].ToString(), 1);
			}
			else
			{
				SkillFighter[mstCard["mst_equip_fighter_id"].ToString()] = Convert.ToInt64(SkillFighter[mstCard["mst_equip_fighter_id"].ToString()]) + 1;
			}

			// Grade contributes grade − 1. Example: grades 3, 1 and 2 sum to 2 + 0 + 1 = 3.
			sumGrade += (info.mGrade-1);
			sumLevel += info.mLevel;
		}
		// Grade and level are single totals under key "1". A grade bonus therefore needs
		// condition_grade 1 and an amount no greater than the sum, while level compares
		// condition_level directly with the sum.
		SkillGrade.Add("1", sumGrade);
		SkillLevel.Add("1", sumLevel);

		foreach(Dictionary<string, object> mstBonus in mstDeckBonus)
		{
			// Each master row must contain all five condition keys, or the indexer throws
			// KeyNotFoundException; a null value means no condition of that kind. A row with
			// several conditions is tested once for each.
			if (mstBonus["condition_rarelity"] != null)
			{
				mDeckBonusExercise = CheckDeckBonus(mDeckBonusExercise, mstBonus, SkillRarelity, "condition_rarelity");
			}
			if (mstBonus["condition_attribute"] != null)
			{
				mDeckBonusExercise = CheckDeckBonus(mDeckBonusExercise, mstBonus,  SkillAttribute, "condition_attribute");
			}
			if (mstBonus["condition_fighter"] != null)
			{
				mDeckBonusExercise = CheckDeckBonus(mDeckBonusExercise, mstBonus,  SkillFighter, "condition_fighter");
			}
			if (mstBonus["condition_grade"] != null)
			{
				mDeckBonusExercise = CheckDeckBonus(mDeckBonusExercise, mstBonus,  SkillGrade, "condition_grade");
			}
			if (mstBonus["condition_level"] != null)
			{
				mDeckBonusExercise = CheckDeckBonus(mDeckBonusExercise, mstBonus,  SkillLevel, "condition_level");
			}
		}
		return mDeckBonusExercise;
	}

	/// <summary>
	/// Maps the condition column to its amount column and a result type name; level uses
	/// condition_level as its own amount. A tally entry qualifies when its key equals the condition
	/// value and its count reaches the amount, and a later qualifying bonus replaces an earlier
	/// one. Example: tally {"4": 3} with a rarity 4, amount 2 bonus records Rarelity.
	/// </summary>
	static System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, object>> CheckDeckBonus(
		System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, object>> mDeckBonusExercise, 
		System.Collections.Generic.Dictionary<string, object> mstBonusData,  System.Collections.Generic.Dictionary<string, object> deckData, string conditionName)
	{
		string conName = String.Empty;
		string type = String.Empty;
		switch(conditionName)
		{
			case "condition_rarelity": conName = "condition_rarelity_amount";  type = "Rarelity";  break;
			case "condition_attribute": conName = "condition_attribute_amount";  type = "Attribute";  break;
			case "condition_fighter": conName = "condition_fighter_amount";   type = "Fighter";  break;
			case "condition_grade": conName = "condition_grade_amount";  type = "Grade";  break;
			case "condition_level": conName = "condition_level";  type = "Level";  break;
		}
			
		foreach (KeyValuePair<string, object> info in deckData)
		{
			// Entries with a null or empty key are ignored.
			if ((info.Key == null)||(info.Key == String.Empty))
			{
			}
			else if (conditionName == "condition_level")
			{
				if ((mstBonusData[conName] != null)&&((long)mstBonusData[conName] <= Convert.ToInt64(info.Value)))
				{
					if (!mDeckBonusExercise.ContainsKey(type))
					{
						// Level entries store only condition_level, so ViewDeckBonusSkillSetting
						// matches them by that one field.
						mDeckBonusExercise.Add(type, new Dictionary<string, object>{{conName , (long)mstBonusData[conName]}});
					}
					else 
					{
						mDeckBonusExercise[type] = new Dictionary<string, object>{{conName , (long)mstBonusData[conName]}};
					}
				}
			}
			else 
			{
				//レアリティ
				if ((mstBonusData[conditionName] != null)&&((long)mstBonusData[conditionName] == Convert.ToInt64(info.Key)))
				{
					//レアリティ人数
					if ((mstBonusData[conName] != null)&&((long)mstBonusData[conName] <= Convert.ToInt64(info.Value)))
					{
						if (!mDeckBonusExercise.ContainsKey(type))
						{
							//新しくdic作る場合は、キーも入れる
							mDeckBonusExercise.Add(type, new Dictionary<string, object>{ {conditionName, (long)mstBonusData[conditionName]}, {conName , (long)mstBonusData[conName]} });
						}
						else 
						{
							mDeckBonusExercise[type] = new Dictionary<string, object>{ {conditionName, (long)mstBonusData[conditionName]}, {conName , (long)mstBonusData[conName]} };
						}
					}
				}
			}
		}
		return mDeckBonusExercise;
	}

	public static void ViewDeckBonusSkillSetting(System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, object>> mDeckBonusExercise, GameObject deckBonusObj)
	{
		// Resets every icon first, so types absent from the earned map keep the default state.
		InitDeckBonusView(deckBonusObj);

		var mstDeckBonus = Network.NetworkTask<Network.Card>.instance.getMstDeckBonuses() as System.Collections.IList;
		// deckBonusが確定した時点で判定
		foreach (KeyValuePair<string, System.Collections.Generic.Dictionary<string, object>> target in mDeckBonusExercise)
		{
			// Becomes true once a master row matches this type's stored values; the search for
			// this type then stops.
			bool all_false = false;
			foreach (Dictionary<string, object> mstBonus in mstDeckBonus)
			{
				string target_type = "0";
				switch (target.Key)
				{
					case "Rarelity":
						target_type = "1";
						if (mstBonus.ContainsKey("condition_rarelity") && mstBonus["condition_rarelity"] != null
							&& (long)mstBonus["condition_rarelity"] == (long)target.Value["condition_rarelity"]
							&& mstBonus["condition_rarelity_amount"] != null
							&& (long)mstBonus["condition_rarelity_amount"] == (long)target.Value["condition_rarelity_amount"])
						{
							all_false = true;
							
							// When the layout has no IconDis child, the whole BonusIcon01 group is
							// shown; when it has one, that child is hidden after the switch.
							if (deckBonusObj.transform.Find("BonusIcon0" + target_type + "/IconDis") == null)
							{
								deckBonusObj.transform.FindChild("BonusIcon01").gameObject.SetActive(true);
							}
							deckBonusObj.transform.FindChild("BonusIcon01/IconRB").gameObject.SetActive(false);
							deckBonusObj.transform.FindChild("BonusIcon01/IconA").gameObject.SetActive(false);
							deckBonusObj.transform.FindChild("BonusIcon01/IconS").gameObject.SetActive(false);
							
							long Rarelity = (long)mstBonus["condition_rarelity"];
							// Only rarities 3, 4 and 5 light an icon: 3 gives IconRB, 4 IconA and
							// 5 IconS. Other values leave all three hidden after the lines above.
							if (Rarelity >= 3 && Rarelity <= 5)
							{
								switch (Rarelity - 3)
								{
									case 0:
										deckBonusObj.transform.FindChild("BonusIcon01/IconRB").gameObject.SetActive(true);
										break;
									case 1:
										deckBonusObj.transform.FindChild("BonusIcon01/IconA").gameObject.SetActive(true);
										break;
									case 2:
										deckBonusObj.transform.FindChild("BonusIcon01/IconS").gameObject.SetActive(true);
										break;
								}
							}
						}
						break;
					case "Attribute":
						target_type = "2";
						if (mstBonus.ContainsKey("condition_attribute") && mstBonus["condition_attribute"] != null
							&& (long)mstBonus["condition_attribute"] == (long)target.Value["condition_attribute"]
							&& mstBonus["condition_attribute_amount"] != null
							&& (long)mstBonus["condition_attribute_amount"] == (long)target.Value["condition_attribute_amount"])
						{
							all_false = true;
							
							if (deckBonusObj.transform.Find("BonusIcon0" + target_type + "/IconDis") == null)
							{
								deckBonusObj.transform.FindChild("BonusIcon02").gameObject.SetActive(true);
							}
							
							long attribute = (long)mstBonus["condition_attribute"];
							// Attributes 0, 1 and 2 select IconR, IconG and IconB; other values
							// leave the reset state, in which IconR is on.
							if (attribute >= 0 && attribute <= 2)
							{
								switch (attribute)
								{
									case 0:
										deckBonusObj.transform.FindChild("BonusIcon02/IconG").gameObject.SetActive(false);
										deckBonusObj.transform.FindChild("BonusIcon02/IconB").gameObject.SetActive(false);
										deckBonusObj.transform.FindChild("BonusIcon02/IconR").gameObject.SetActive(true);
										break;
									case 1:
										deckBonusObj.transform.FindChild("BonusIcon02/IconR").gameObject.SetActive(false);
										deckBonusObj.transform.FindChild("BonusIcon02/IconB").gameObject.SetActive(false);
										deckBonusObj.transform.FindChild("BonusIcon02/IconG").gameObject.SetActive(true);
										break;
									case 2:
										deckBonusObj.transform.FindChild("BonusIcon02/IconR").gameObject.SetActive(false);
										deckBonusObj.transform.FindChild("BonusIcon02/IconG").gameObject.SetActive(false);
										deckBonusObj.transform.FindChild("BonusIcon02/IconB").gameObject.SetActive(true);
										break;
								}
							}
						}
						break;
					case "Fighter":
						target_type = "3";
						if (mstBonus.ContainsKey("condition_fighter") && mstBonus["condition_fighter"] != null
							&& (long)mstBonus["condition_fighter"] == (long)target.Value["condition_fighter"]
							&& mstBonus["condition_fighter_amount"] != null
							&& (long)mstBonus["condition_fighter_amount"] == (long)target.Value["condition_fighter_amount"])
						{
							all_false = true;
							
							if (deckBonusObj.transform.Find("BonusIcon0" + target_type + "/IconDis") == null)
							{
								deckBonusObj.transform.FindChild("BonusIcon03").gameObject.SetActive(true);
							}
							deckBonusObj.transform.FindChild("BonusIcon03/IconChara").gameObject.SetActive(true);
						}
						break;
					case "Grade":
						target_type = "4";
						if (mstBonus.ContainsKey("condition_grade") && mstBonus["condition_grade"] != null
							&& (long)mstBonus["condition_grade"] == (long)target.Value["condition_grade"]
							&& mstBonus["condition_grade_amount"] != null
							&& (long)mstBonus["condition_grade_amount"] == (long)target.Value["condition_grade_amount"])
						{
							all_false = true;
							
							if (deckBonusObj.transform.Find("BonusIcon0" + target_type + "/IconDis") == null)
							{
								deckBonusObj.transform.FindChild("BonusIcon04").gameObject.SetActive(true);
							}
							deckBonusObj.transform.FindChild("BonusIcon04/IconGrade").gameObject.SetActive(true);
						}
						break;
					case "Level":
						target_type = "5";
						// Level is matched on condition_level alone, because CheckDeckBonus stores
						// no separate amount for it.
						if (mstBonus.ContainsKey("condition_level") && mstBonus["condition_level"] != null
							&& (long)mstBonus["condition_level"] == (long)target.Value["condition_level"])
						{
							all_false = true;
							
							if (deckBonusObj.transform.Find("BonusIcon0" + target_type + "/IconDis") == null)
							{
								deckBonusObj.transform.FindChild("BonusIcon05").gameObject.SetActive(true);
							}
							deckBonusObj.transform.FindChild("BonusIcon05/IconLv").gameObject.SetActive(true);
						}
						break;
				}

				if (all_false)
				{
					// Hides the matched type's IconDis child, for example BonusIcon03/IconDis for
					// Fighter, then stops scanning master rows for this type.
					if (deckBonusObj.transform.Find("BonusIcon0" + target_type + "/IconDis") != null)
					{
						deckBonusObj.transform.FindChild("BonusIcon0" + target_type + "/IconDis").gameObject.SetActive(false);
					}
					break;
				}
			}
		}
	}

	/// <summary>
	/// Setting DeckBox
	/// </summary>
	public static void setSlotPlayerCard(long deckId, SceneResources sceneResources)
	{
		// Plays a sound, then for each deck row with a card fills slot slot_id − 1 of container
		// deckId − 1 with the matching SkillPrefabInfo; both ids are one-based. Example: deck 2,
		// slot 3 writes mSkillBoxConteainer[1][2]. Slots with no row, or with a null card_id, are
		// left as they were.
		AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
		
		var decks = Network.NetworkTask<Network.Deck>.instance.getDecks() as System.Collections.Generic.List<object>;
		System.Collections.IList dbDecks = Tools.Misc.recordSearches(decks , "deck_id" , deckId);

		foreach (Dictionary<string, object> deck in dbDecks)
		{
			if(deck["card_id"] == null){
				Debug.Log ("Deck card_Id is Null  ");
				continue;
			}
			Debug.Log ("deck:"+ deck["deck_id"]+"slot: "+deck["slot_id"]+"card_id : "+deck["card_id"]);
			long slot_id = (long)deck["slot_id"] - 1;
			// The full card list is rebuilt for every deck row, so each row rescans all owned
			// cards.
			foreach (SkillPrefabInfo info in ViewCommon.getSkillIconPrefabNames("Isk"))
			{
				if ((long)deck["card_id"] == info.mCardId)
				{
					sceneResources.mSkillBoxConteainer[deckId - 1][slot_id] = info;
				}
			}
		}
	}

	/// <summary>
	/// Destroys up to five objects at SkillIconPos + (n + 1) + "/" + n for n from 0 to 4; for
	/// example, "Grid/Slot" gives "Grid/Slot1/0" first. Missing paths are skipped, and unused
	/// assets are unloaded afterwards.
	/// </summary>
	public static void onDestroySkillSet(Transform transform_, string SkillIconPos)
	{
		Debug.Log ("onDestroy");
		//SkillSet
		Transform targetGO = transform_;
		for (int count = 0; count < 5; count++)
		{
			string _count = (count + 1).ToString();
			string path = SkillIconPos + _count + "/" + count;
			Transform trManagerObject = targetGO.transform.FindChild(path);
			if (trManagerObject != null)
			{
				UnityEngine.Object.Destroy(trManagerObject.gameObject);
			}
		}
		Resources.UnloadUnusedAssets();                
	}

	/// <summary>
	/// Starts from base HP, attack and defence, then adds the sub values when powewUp, the collect
	/// values when collect, and the deck bonus (attack and defence only) when deckBonus. Example:
	/// attack 100, sub 20, collect 5 and bonus 10 with all flags give 135.
	/// </summary>
	public static Dictionary<string, object> GetFighterStatus(Dictionary<string, object> fighter, SceneResources sceneResources, bool powewUp=true, bool collect=true, bool deckBonus=true)
	{
		long statusHp = (long)fighter["fighter_base_hp"];
		long powerUpHp = (long)fighter["fighter_sub_hp"];
		long collectHp = (long)fighter["fighter_collect_hp"];
		
		long statusAtk = (long)fighter["fighter_base_attack"];
		long powerUpAtk = (long)fighter["fighter_sub_attack"];
		long collectAtk = (long)fighter["fighter_collect_attack"];
		
		long statusDef = (long)fighter["fighter_base_defence"];
		long powerUpDef = (long)fighter["fighter_sub_defence"];
		long collectDef = (long)fighter["fighter_collect_defence"];

		// The deck bonus is computed even when deckBonus is false, so sceneResources must hold a
		// valid deck in every case.
		Dictionary<string, object> deckBonusInfo = GetFighterDeckBonus(fighter, sceneResources);
		long deckBonusAtk = (long)deckBonusInfo["deckBonusAtk"];
		long deckBonusDef = (long)deckBonusInfo["deckBonusDef"];

		if (Convert.ToBoolean (powewUp)) 
		{
			statusHp += powerUpHp;
			statusAtk += powerUpAtk;
			statusDef += powerUpDef;
		}

		if (Convert.ToBoolean (collect)) 
		{
			statusHp += collectHp;
			statusAtk += collectAtk;
			statusDef += collectDef;
		}

		if (Convert.ToBoolean (deckBonus)) 
		{
			statusAtk += deckBonusAtk;
			statusDef += deckBonusDef;
		}

		return new Dictionary<string, object>{{ "hp" , statusHp } , { "atk" , statusAtk } , { "def" , statusDef }};
	}

	/// <summary>
	/// Recomputes the deck bonus from sceneResources. Only when the earned Fighter bonus names this
	/// fighter does it return that bonus row's attack and defence; otherwise both stay 0. If
	/// several rows match, the last one in master order sets the values.
	/// </summary>
	public static Dictionary<string, object> GetFighterDeckBonus(Dictionary<string, object> fighter, SceneResources sceneResources)
	{
		long deckBonusAtk = 0;
		long deckBonusDef = 0;

		var mstFighters = Network.NetworkTask<Network.Fighter>.instance.getMstFighters() as System.Collections.IList;
		// The fighter's master row must exist, because its mst_fighter_id is read in the condition
		// below.
		System.Collections.IDictionary fighter_data = Tools.Misc.recordSearch(mstFighters, "mst_fighter_id", (long)fighter["mst_fighter_id"]);
		Dictionary <string, Dictionary<string, object>> mDeckBonusExerciseData = ViewCommon.SetDeckBonus(sceneResources);
		
		if (mDeckBonusExerciseData.ContainsKey("Fighter") && (long)mDeckBonusExerciseData["Fighter"]["condition_fighter"] == (long)fighter_data["mst_fighter_id"])
		{
			var mstDeckBonus = Network.NetworkTask<Network.Card>.instance.getMstDeckBonuses() as System.Collections.IList;
			foreach (Dictionary<string, object> mstBonus in mstDeckBonus)
			{
				if (mstBonus["condition_fighter"] != null && (long)mstBonus["condition_fighter"] == (long)mDeckBonusExerciseData["Fighter"]["condition_fighter"]
					&& mstBonus["condition_fighter_amount"] != null && (long)mstBonus["condition_fighter_amount"] == (long)mDeckBonusExerciseData["Fighter"]["condition_fighter_amount"])
				{
					deckBonusAtk = (long)mstBonus["attack"];
					deckBonusDef = (long)mstBonus["defence"];
				}
			}
		}

		return new Dictionary<string, object>{{ "deckBonusAtk" , deckBonusAtk } , { "deckBonusDef" , deckBonusDef }};
	}

	/// <summary>
	/// 残りスキルスロット数によって処理
	/// </summary>
	public static void ScroolViewAndGridWindowReset(GameObject scroolWindow, int prefabNum)
	{
		// Counts how many cells fit in the panel's clip height, plus one, and shows the scroll bar
		// reset to 0 only when prefabNum reaches that count. Example: height 600 and cell height
		// 150 give 600/150 + 1 = 5, so 5 or more items show the bar and 4 or fewer hide it.
		UIPanel viewScrollWindow = scroolWindow.transform.FindChild("ScrollView").GetComponent<UIPanel>() as UIPanel;
		float viewHeight = viewScrollWindow.baseClipRegion.w;
		float viewSize = scroolWindow.transform.FindChild("ScrollView/Grid").GetComponent<UIGrid>().cellHeight;
		int viewScrollNumPrefab = (int)(viewHeight / viewSize) + 1;

		Debug.Log ("prefabNum : " + prefabNum);
		Debug.Log ("viewScrollNumPrefab : " + viewScrollNumPrefab);
		
		if (prefabNum >= viewScrollNumPrefab)
		{
			scroolWindow.transform.FindChild("ScrollBar").gameObject.GetComponent<UIScrollBar>().value = 0;
			scroolWindow.transform.FindChild("ScrollBar").gameObject.SetActive(true);
		}
		else
		{
			scroolWindow.transform.FindChild("ScrollBar").gameObject.SetActive(false);
		}
		// The flag is set and Reposition is also called directly, so the layout updates at once,
		// before the scroll view is reset to its start.
		scroolWindow.transform.FindChild("ScrollView/Grid").GetComponent<UIGrid>().repositionNow = true;
		scroolWindow.transform.FindChild("ScrollView/Grid").GetComponent<UIGrid>().Reposition();
		scroolWindow.transform.FindChild("ScrollView").GetComponent<UIScrollView>().ResetPosition();
	}
}
