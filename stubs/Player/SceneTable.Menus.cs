// The scene table's part for home and menus (see Scenes.cs and SceneTable.cs).
using UnityEngine;

namespace Player
{
	public static partial class Scenes
	{
		static void TableMenus()
		{
		}

		static bool PrefabMenus(string path, GameObject prefab)
		{
			return false;
		}
	}
}
