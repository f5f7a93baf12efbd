// Stand-in for the Unity engine members that the character, deck and power-up screens use beyond the shared
// stand-in: each holds its value, as Unity's does.
namespace UnityEngine
{
	public partial struct RaycastHit
	{
		// The surface normal at the hit point (the drag-and-drop items turn a dropped object to face it).
		public Vector3 normal { get; set; }
	}
}
