// The stand-in game server's endpoints for home and menus.
using System.Collections.Generic;

namespace GameServer
{
	public partial class Api
	{
		void RegisterMenus()
		{
			On("home/access", c => Reply(
				"news", State.List(c.Player, "news"),
				"unreceived_count", (long)State.List(c.Player, "box").Count,
				"friend_notify_count", 0L,
				"message", c.Player.TryGetValue("greeting", out object greeting) ? greeting : null));
		}
	}
}
