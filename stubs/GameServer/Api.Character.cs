// The stand-in game server's endpoints for characters and cards.
using System.Collections.Generic;

namespace GameServer
{
	public partial class Api
	{
		void RegisterCharacter()
		{
		}
	}
}
