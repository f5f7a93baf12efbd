// The start's scene table: Unity's scenes are not here, so for each scene name that the code loads this says which
// objects stand at which paths, which of the project's components they carry, which start hidden, and the few
// references the scene would have wired. Everything else that the code looks up is a blank placeholder (Engine).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Player
{
	public static partial class Scenes
	{
		static readonly Dictionary<string, Action> sTable = new Dictionary<string, Action>(StringComparer.OrdinalIgnoreCase);
		// what every scene does before its own objects stand
		static Action<string> sEveryScene;

		public static void Register()
		{
			Table();
			Engine.SceneNames = sTable.Keys.ToList();
			Engine.SceneBuilder = name =>
			{
				Console.WriteLine("[scene] " + name);
				sEveryScene?.Invoke(name);
				if (sTable.TryGetValue(name, out Action build)) build();
				else Debug.LogError("scene not in the table: " + name);
			};
			Resources.PrefabBuilder = Prefab;
		}

		// The boot scene: the objects that live for the whole game. SceneResources.Start goes on to "Title".
		public static void Boot()
		{
			Engine.BuildScene("Boot");
		}

		// ---- helpers the table uses ----
		// An object of the scene at a path (made if the path does not stand yet).
		static GameObject Obj(string path) { return Engine.SceneObject(path); }
		static T Add<T>(string path) where T : Component { return Obj(path).AddComponent<T>(); }
		// Paths the scene does not hold: the code's existence checks find nothing there.
		static void Absent(params string[] paths) { foreach (string p in paths) Engine.Absent(p); }
		// Objects that the scene holds hidden until the code shows them.
		static void Hidden(params string[] paths) { foreach (string p in paths) Obj(p).SetActive(false); }
	}
}
