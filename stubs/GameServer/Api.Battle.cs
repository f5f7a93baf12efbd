// The stand-in game server's endpoints for battle.
using System.Collections.Generic;

namespace GameServer
{
	public partial class Api
	{
		void RegisterBattle()
		{
		}
	}
}
