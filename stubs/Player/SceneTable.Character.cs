// The scene table's part for characters and cards (see Scenes.cs and SceneTable.cs).
using UnityEngine;

namespace Player
{
	public static partial class Scenes
	{
		static void TableCharacter()
		{
		}

		static bool PrefabCharacter(string path, GameObject prefab)
		{
			return false;
		}
	}
}
