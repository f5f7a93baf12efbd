// The scene table's part for gacha, shop and the partner account (see Scenes.cs and SceneTable.cs).
using UnityEngine;

namespace Player
{
	public static partial class Scenes
	{
		static void TableGacha()
		{
		}

		static bool PrefabGacha(string path, GameObject prefab)
		{
			return false;
		}
	}
}
