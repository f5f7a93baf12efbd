// The stand-in game server's endpoints for home and menus.
using System.Collections.Generic;

namespace GameServer
{
	public partial class Api
	{
		void RegisterMenus()
		{
		}
	}
}
