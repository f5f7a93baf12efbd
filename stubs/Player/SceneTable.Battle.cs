// The scene table's part for battle (see Scenes.cs and SceneTable.cs): the tutorial, quest select, the puzzle
// battle, its result, the arena and the rankings.
using UnityEngine;

namespace Player
{
	public static partial class Scenes
	{
		static void TableBattle()
		{
			sTable["Tutorial"] = () =>
			{
				Add<TutorialManager>("UI Root/CenterAnchor");
				// the tutorial pages the scene holds: "Tutorial<NN>-<PP>", hidden until shown
				foreach (string page in new[] { "Tutorial01-01", "Tutorial01-02", "Tutorial07-01" }) Hidden("UI Root/CenterAnchor/" + page);
				Engine.ListChildren(Obj("UI Root/CenterAnchor"));
			};

			sTable["Puzzle"] = () =>
			{
				// the pooled puzzle objects (cells, masks, effects) live under the pool's object, in the UI's space
				Add<PrefabPoolManager>("UIRoot/PrefabPoolManager");
				// the managers, in the order their set-ups read each other (each also makes the ones it needs first)
				Add<BattleManager>("BattleManager");
				Add<HpGaugeManager>("HpGaugeManager");
				Add<BattleMessageManager>("BattleMessageManager");
				Add<TurnEffectManager>("TurnEffectManager");
				Add<TargetManager>("TargetManager");
				// six skill gauges, each with its button (SkillButton reads its slot from the gauge's name), in a row below the
				// board where the absorb particles end: they burst downwards from the erased cells, then home in on a gauge
				for (int i = 1; i <= 6; i++)
				{
					string gauge = "UIRoot/SkillGaugeManager/SkillGauge" + i.ToString("D2");
					Obj(gauge).AddComponent<Animator>();
					Obj(gauge).transform.localPosition = new Vector3(-225 + 90 * (i - 1), -1059, 0);
					Add<UISlider>(gauge + "/Gauge");
					Obj(gauge + "/Seal/TurnVar"); Obj(gauge + "/IconRoot");
					Hidden(gauge + "/Full", gauge + "/Seal", gauge + "/Mask");
					Add<BoxCollider>(gauge + "/Button");
					Add<SkillButton>(gauge + "/Button");
				}
				Obj("UIRoot/SkillGaugeManager/BuffIcon/ATKUp"); Obj("UIRoot/SkillGaugeManager/BuffIcon/CRIUp");
				Hidden("UIRoot/SkillGaugeManager/SkillInfoDialog");
				Add<SkillGaugeManager>("UIRoot/SkillGaugeManager");
				Add<SignalEvent>("UIRoot/RootCharacter/EventPositionControl/Event");
				Add<SignalEvent>("UIRoot/RootCharacter/EventPositionControl/EnemySkill");
				Add<BackgroundManager>("UIRoot/RootBackground/PositionControl");
				Add<LoadPlayer>("UIRoot/RootCharacter/PositionControl/Player");
				Add<LoadEnemy>("UIRoot/RootCharacter/PositionControl/Enemy");
				// the tutorial's full-screen mask: while a step shows it, a tap anywhere moves the step on
				Add<AllMask>("UIRoot/AllMask");
				Add<PuzzleSceneManager>("PuzzleSceneManager");
			};

			sTable["BattleSelect"] = () =>
			{
				MenuBars();
				BattleSelectManager manager = Add<BattleSelectManager>("UI Root/CenterAnchor");
				foreach (string frame in new[] { "MissionSelect", "RoundSelectStory", "RoundSelectEvent", "RoundSelectLimited", "FriendSelect", "StartConfirm" })
					Hidden("UI Root/CenterAnchor/" + frame);
				// the stage lists start empty: the code looks a plate up by name before it makes one
				foreach (string grid in new[] { "WindowStory/ScrollView/GridStory", "WindowEvent/ScrollView/GridEvent", "WindowLimited/ScrollView/GridLimited" })
					Engine.ListChildren(Obj("UI Root/CenterAnchor/MissionSelect/" + grid));
				// the six SP items of the start screen, by their item_file_name; "Disable" marks one chosen
				string spGrid = "UI Root/CenterAnchor/StartConfirm/SpecialItem/ScrollView/GridSPItem";
				for (int i = 1; i <= 6; i++) { Obj(spGrid + "/SPItem0" + i + "/ButtonStock/StockVer"); Hidden(spGrid + "/SPItem0" + i + "/Disable"); }
				Engine.ListChildren(Obj(spGrid));
				// of the round plates only the key that covers a closed EX round holds a Key00 (the unlock looks for it)
				Absent("Key00");
				Hidden("DialogPanel/BuySPItemDialog", "DialogPanel/BonusInfoDialog", "DialogPanel/SkillLimitOverDialog", "DialogPanel/RoundDetailedInfoDialog",
					"DialogPanel/SkillInfoDialog", "DialogPanel/RoundReleaseDialog", "DialogPanel/CharacterListDialog", "DialogPanel/CommonOkDialog",
					"DialogPanel/BuyStaminaDialog", "DialogPanel/LackGemDialog", "DialogPanel/KeyLockDialog", "DialogPanel/LoadingDialog");
			};

			sTable["Arena"] = () =>
			{
				Add<ArenaManager>("UI Root/CenterAnchor");
				MenuBars();
				string home = "UI Root/CenterAnchor/ArenaStartConfirm";
				// the grade icons, one shown for the player's grade; the start button until the arena's state is known
				foreach (string dan in new[] { "Dan06", "Dan07", "Dan08", "Dan09", "Master", "Master02", "Master03", "Champion" }) Hidden(home + "/ButtonDan/DanIcon/" + dan);
				Hidden(home + "/ButtonStart/ButtonStartDis");
				Obj(home + "/SpecialItem/SPItem07/ButtonStock/StockVer");
				Hidden("UI Root/CenterAnchor/ArenaRanking");
				Engine.ListChildren(Obj("UI Root/CenterAnchor/ArenaRanking/ArenaRankList/ScrollWindow/ScrollView/GridRanking"));
				Hidden("DialogPanel/LoadingDialog", "DialogPanel/CommonOkDialog", "DialogPanel/DialogOnOkCancelDialog", "DialogPanel/BuySPItemDialog",
					"DialogPanel/DanListDialog", "DialogPanel/RankingRewardDialog", "DialogPanel/BonusInfoDialog", "DialogPanel/CharacterListDialog",
					"DialogPanel/BuyStaminaDialog", "DialogPanel/SkillInfoDialog");
			};

			sTable["Ranking"] = () =>
			{
				Add<RankingManager>("UI Root/CenterAnchor");
				MenuBars();
				// the two lists, each with its five plates: rank badges and grade icons hidden until a plate shows its player
				Add<ArenaRanking>("UI Root/CenterAnchor/ArenaRanking");
				Add<MissionRanking>("UI Root/CenterAnchor/MissionRanking");
				foreach (string list in new[] { "ArenaRanking", "MissionRanking" })
				{
					string window = "UI Root/CenterAnchor/" + list + "/RankList/ScrollWindow";
					Hidden(window + "/Rank00");
					for (int i = 1; i <= 5; i++)
					{
						string plate = window + "/ScrollView/GridRanking/RankPlate0" + i;
						Add<UIButton>(plate);
						for (int r = 1; r <= 4; r++) Hidden(plate + "/Rank/Rank0" + r);
						foreach (string dan in new[] { "Dan06", "Dan07", "Dan08", "Dan09", "Master", "Master02", "Master03", "Champion" }) Hidden(plate + "/DanIcon/" + dan);
					}
				}
				Hidden("UI Root/CenterAnchor/MissionRanking");
				Hidden("DialogPanel/LoadingDialog", "DialogPanel/RankingRewardDialog", "DialogPanel/CommonOkDialog");
			};

			sTable["Result"] = () =>
			{
				Add<ResultSceneManager>("UI Root/CenterAnchor");
				Obj("UI Root/CenterAnchor/ResultWindow"); Obj("UI Root/CenterAnchor/UserInfoWindow");
			};
		}

		static bool PrefabBattle(string path, GameObject prefab)
		{
			switch (path)
			{
				// the puzzle's pools: each prefab carries the pooled component (an ObjectBehaviour)
				case "Prefab/SpiritCell": prefab.AddComponent<Animator>(); prefab.AddComponent<Renderer>(); prefab.AddComponent<BoxCollider>(); prefab.AddComponent<Cell>(); return true;
				case "Prefab/SpiritMask": prefab.AddComponent<Animator>(); prefab.AddComponent<CellMask>(); return true;
				case "Prefab/Hint": prefab.AddComponent<Animator>(); prefab.AddComponent<Hint>(); return true;
				case "Prefab/AbsorbEffect": prefab.AddComponent<Animator>(); prefab.AddComponent<AbsorbEffect>(); return true;
				case "Prefab/PuzzleBg": prefab.AddComponent<PuzzleBg>(); return true;
				case "Prefab/PuzzleSkill": prefab.AddComponent<System.ObjectBehaviour>(); return true;
				case "Prefab/ComboArea": prefab.AddComponent<Animator>(); prefab.AddComponent<ComboArea>(); return true;
				case "Prefab/FireCell": prefab.AddComponent<Animator>(); prefab.AddComponent<FireCell>(); return true;
				case "Prefab/SkillFire": prefab.AddComponent<Animator>(); prefab.AddComponent<SkillFire>(); return true;
				// a limited stage's plate: its name, the price to open it in coins (or gems), when open the countdown instead
				case "Mission/MissionPlateGoldRound":
					Child(prefab, "MissionName"); Child(prefab, "TimeVar");
					Child(prefab, "Conditions/ConditionsTxt"); Child(prefab, "Conditions/Gold"); Child(prefab, "Conditions/GoldVar");
					Child(prefab, "Conditions/Gem").SetActive(false); Child(prefab, "Conditions/GemVar").SetActive(false);
					Child(prefab, "Conditions2/MinuteVar"); Child(prefab, "Conditions2/SecondVar"); Child(prefab, "Conditions2").SetActive(false);
					return true;
				case "Mission/RoundPlateLimited": Child(prefab, "RoundName"); Child(prefab, "TimeVar"); return true;
				case "Mission/VKey": Child(prefab, "Key00/VVar"); return true;
			}
			return false;
		}
	}
}
