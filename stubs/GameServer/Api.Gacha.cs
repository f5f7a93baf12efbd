// The stand-in game server's endpoints for gacha, shop and the partner account.
using System.Collections.Generic;

namespace GameServer
{
	public partial class Api
	{
		void RegisterGacha()
		{
		}
	}
}
