// The engine stand-in's part for the character screens: a scene may say that an object carries only the components
// it has now (Unity's scene object holds what its inspector lists; a look-up of any other finds none).
namespace UnityEngine
{
	public static partial class Engine
	{
		public static void ListComponents(GameObject g) { g.mPlaceholder = false; }
	}
}
