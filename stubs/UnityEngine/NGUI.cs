// Stand-in members of the Unity engine that the NGUI stand-in (stubs/NGUI) needs.
namespace UnityEngine
{
	public partial struct RaycastHit
	{
		// The surface's facing at the hit point.
		public Vector3 normal { get; set; }
	}
}
