// The scene table's part for characters and cards (see Scenes.cs and SceneTable.cs).
using UnityEngine;

namespace Player
{
	public static partial class Scenes
	{
		static void TableCharacter()
		{
			sTable["Character"] = () =>
			{
				Add<MenuCharacterSceneManager>("UI Root/CenterAnchor");
				Add<TopMenuHeader>("UI Root/TopAnchor");
				Add<MenuButtons>("UI Root/BottomAnchor");
				// the three model frames of the leader select, each holding its model under CharacterPos
				for (int i = 0; i < 3; i++) Obj("UI Root/CenterAnchor/CharacterSelect/CharacterScrollView/pos/SimpleChaFrame0" + i + "/CharacterPos");
				Hidden("DialogPanel/CommonOkDialog", "DialogPanel/CommonOkCancelDialog", "DialogPanel/EquipmentPowerUpItemDialog",
					"DialogPanel/SaleEquipmentPowerUpItemDialog", "DialogPanel/PowerUpItemSortListDialog", "UI Root/CenterAnchor/StageEffects");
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
					return true;
			}
			return false;
		}

		static GameObject Child(GameObject parent, string name) { return parent.transform.FindChild(name).gameObject; }
	}
}
