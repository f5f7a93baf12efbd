// The scene table's part for home and menus (see Scenes.cs and SceneTable.cs).
using UnityEngine;

namespace Player
{
	public static partial class Scenes
	{
		static void TableMenus()
		{
			sTable["TopMenu"] = () =>
			{
				Add<TopMenuManager>("UI Root/CenterAnchor");
				Add<TopMenuHeader>("UI Root/TopAnchor");
				Add<MenuButtons>("UI Root/BottomAnchor");
			};
		}

		static bool PrefabMenus(string path, GameObject prefab)
		{
			return false;
		}
	}
}
