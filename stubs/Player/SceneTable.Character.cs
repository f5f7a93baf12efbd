// The scene table's part for characters and cards (see Scenes.cs and SceneTable.cs).
using UnityEngine;

namespace Player
{
	public static partial class Scenes
	{
		static void TableCharacter()
		{
			TableSkillInfo();
			TablePowerUpItem();
			sTable["Character"] = () =>
			{
				MenuCharacterSceneManager manager = Add<MenuCharacterSceneManager>("UI Root/CenterAnchor");
				Add<TopMenuHeader>("UI Root/TopAnchor");
				Add<MenuButtons>("UI Root/BottomAnchor");
				// the three model frames of the leader select, each holding its model under CharacterPos
				for (int i = 0; i < 3; i++) Obj("UI Root/CenterAnchor/CharacterSelect/CharacterScrollView/pos/SimpleChaFrame0" + i + "/CharacterPos");
				// deck edit (DragDropRoot): the UI root the drag items look up, the drag root, the card box and the five
				// slots as drop containers (a slot takes the card into its grid)
				Add<UIRoot>("UI Root");
				Add<UIDragDropRoot>("UI Root/CenterAnchor/SkillSetting/DragDropRoot");
				CardBox("UI Root/CenterAnchor/SkillSetting/ItemStorage");
				for (int i = 1; i <= 5; i++) Slot("UI Root/CenterAnchor/SkillSetting/SkillSet/Box0" + i, "Grid0" + i);
				// fusion (SkillPowerUp): the same for its card box, the base card's box and the five material boxes
				Add<UIDragDropRoot>("UI Root/CenterAnchor/SkillPowerUp/DragDropRoot");
				CardBox("UI Root/CenterAnchor/SkillPowerUp/ItemStorage");
				Slot("UI Root/CenterAnchor/SkillPowerUp/BaseSkill/Box00", "Grid00");
				for (int i = 1; i <= 5; i++) Slot("UI Root/CenterAnchor/SkillPowerUp/ItemBoxs/Box0" + i, "Grid0" + i);
				// the boost screen's five boxes, each opening the boost item list
				for (int i = 1; i <= 5; i++) Add<UIButton>("UI Root/CenterAnchor/CharacterBoost/BoostBoxs/Box0" + i).onClick.Add(new EventDelegate(manager, "PushBoostBox"));
				// the skill collection's colour tabs: one group, red checked, each calling its colour
				string[] colours = { "Red", "Green", "Blue" };
				foreach (string colour in colours)
				{
					UIToggle tab = Add<UIToggle>("UI Root/CenterAnchor/SkillCollection/Tabs/Tab" + colour);
					tab.group = 21;
					tab.value = colour == "Red";
					tab.onChange.Add(new EventDelegate(manager, "changeTo" + colour + "Skill"));
				}
				Hidden("DialogPanel/CommonOkDialog", "DialogPanel/CommonOkCancelDialog", "DialogPanel/EquipmentPowerUpItemDialog",
					"DialogPanel/SaleEquipmentPowerUpItemDialog", "DialogPanel/PowerUpItemSortListDialog", "UI Root/CenterAnchor/StageEffects");
			};
		}

		static void TableSkillInfo()
		{
			// a skill of the collection: its card, stats and attack animation; its return goes back to "Character"
			sTable["SkillInfo"] = () =>
			{
				Add<SkillInfo>("UI Root/CenterAnchor");
				Add<TopMenuHeader>("UI Root/TopAnchor");
				Add<MenuButtons>("UI Root/BottomAnchor");
			};
		}

		static void TablePowerUpItem()
		{
			// the power-up item maker: cards are dragged from its card box into five material boxes
			sTable["PowerUpItem"] = () =>
			{
				Add<PowerUpItem>("UI Root/CenterAnchor");
				Add<TopMenuHeader>("UI Root/TopAnchor");
				Add<MenuButtons>("UI Root/BottomAnchor");
				Add<UIRoot>("UI Root");
				Add<UIDragDropRoot>("UI Root/CenterAnchor/MakePowerUpItemWindow/DragDropRoot");
				CardBox("UI Root/CenterAnchor/MakePowerUpItemWindow/ItemStorage");
				for (int i = 1; i <= 5; i++) Slot("UI Root/CenterAnchor/MakePowerUpItemWindow/ItemBoxs/Box0" + i, "Grid0" + i);
				Hidden("DialogPanel/CommonOkDialog", "DialogPanel/CommonOkCancelDialog", "UI Root/CenterAnchor/StageEffects");
			};
		}

		static bool PrefabCharacter(string path, GameObject prefab)
		{
			switch (path)
			{
				case "CharacterScene/SkillIcon":
					// a card icon: its picture, and the lock and the bulk-sale check hidden until the card has them
					prefab.AddComponent<BoxCollider>();
					Child(prefab, "SkillPic");
					Child(prefab, "Key").SetActive(false);
					Child(prefab, "Check").SetActive(false);
					Child(prefab, "Disable").SetActive(false);
					return true;
				case "CharacterScene/GridIconList":
					prefab.AddComponent<UIGrid>();
					return true;
			}
			return false;
		}

		// The card box a card is dragged back to: a drop container (a plain object) with its page buttons.
		static void CardBox(string path)
		{
			Engine.ListComponents(Obj(path));
			Add<UIDragDropContainer>(path);
			Obj(path + "/ButtonBack");
			Obj(path + "/ButtonNext");
		}

		// A slot a card is dropped on: a drop container that takes the card into its grid (a UIGrid and no more).
		static void Slot(string box, string grid)
		{
			GameObject g = Obj(box + "/" + grid);
			Engine.ListComponents(g);
			g.AddComponent<UIGrid>();
			Add<UIDragDropContainer>(box).reparentTarget = g.transform;
		}

		static GameObject Child(GameObject parent, string name) { return parent.transform.FindChild(name).gameObject; }
	}
}
