// The stand-in game server's endpoints for characters and cards.
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public partial class Api
	{
		void RegisterCharacter()
		{
			On("fighter/set_leader", c =>
			{
				long id = c.Long("mst_fighter_id");
				if (!State.List(c.Player, "fighter").Cast<Dictionary<string, object>>().Any(f => (long)f["mst_fighter_id"] == id))
					throw new ApiError(Errors.INVALID, "fighter not owned");
				State.User(c.Player)["mst_leader_fighter_id"] = id;
				return Reply("user", State.User(c.Player));
			});
		}
	}
}
