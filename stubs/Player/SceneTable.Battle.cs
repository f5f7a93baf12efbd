// The scene table's part for battle (see Scenes.cs and SceneTable.cs).
using UnityEngine;

namespace Player
{
	public static partial class Scenes
	{
		static void TableBattle()
		{
		}

		static bool PrefabBattle(string path, GameObject prefab)
		{
			return false;
		}
	}
}
