// Stand-in members that the start, title and audio screens need, beside the rest of the engine stand-in.
using System;

namespace UnityEngine
{
	public partial class GUIStyle
	{
		// Whether the text may carry rich-text tags; the stand-in draws nothing, so it only holds the value.
		public bool richText { get; set; }
	}
}

namespace UnityEngine.SocialPlatforms
{
	public partial class LocalUser
	{
		// Lets a platform sign its player in or out, as Unity's own local user allows.
		public void SetAuthenticated(bool value) { authenticated = value; }
	}
}
