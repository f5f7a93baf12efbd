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
				Add<MenuButtons>("UI Root/BottomAnchor");
				// the three model frames of the leader select, each holding its model under CharacterPos
				for (int i = 0; i < 3; i++) Obj("UI Root/CenterAnchor/CharacterSelect/CharacterScrollView/pos/SimpleChaFrame0" + i + "/CharacterPos");
				Hidden("DialogPanel/CommonOkDialog", "DialogPanel/CommonOkCancelDialog", "DialogPanel/EquipmentPowerUpItemDialog",
					"DialogPanel/SaleEquipmentPowerUpItemDialog", "DialogPanel/PowerUpItemSortListDialog", "UI Root/CenterAnchor/StageEffects");
			};
		}

		static bool PrefabCharacter(string path, GameObject prefab)
		{
			return false;
		}
	}
}
