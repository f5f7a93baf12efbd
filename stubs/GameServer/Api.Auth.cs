// auth/*: the common-key exchange, user creation, login with the key derived as the client derives it
// (Network.Auth.generateCommonKey), account transfer keys, and the boot log.
using System.Collections.Generic;
using System.Linq;
using Tools;

namespace GameServer
{
	public partial class Api
	{
		void RegisterAuth()
		{
			On("auth/version", c => Reply());
			On("auth/common_key", c =>
			{
				string tmp = NewKey(32), common = NewKey(32);
				mState.TmpKeys[tmp] = Misc.stringToByte(common);
				// decoded by the client with the key it held before, if any: sent plain
				c.Key = null;
				return Reply("tmp_session_key", tmp, "common_key", common);
			});
			On("auth/error_message", c => Reply(
				"mst_error_message", mState.Table("mst_error_message"),
				"mst_hint_message", mState.Table("mst_hint_message"),
				"mst_db_config", mState.Table("mst_db_config")));
			On("auth/unity_log", c =>
			{
				mState.UnityLogs.Add(c.Str("data_path") + " " + c.Str("system_duid"));
				return Reply();
			});
			On("auth/create_user", c =>
			{
				string name = c.Str("user_name");
				if (string.IsNullOrEmpty(name)) throw new ApiError(Errors.INVALID, "user_name is empty");
				var player = (Dictionary<string, object>)State.Copy(mState.NewPlayer);
				var user = State.User(player);
				long userId = mState.Players.Count == 0 ? 1 : mState.Players.Cast<Dictionary<string, object>>().Max(p => (long)State.User(p)["user_id"]) + 1;
				player["user_key"] = NewKey(40);
				player["user_public_id"] = userId.ToString("D9");
				user["user_id"] = userId;
				user["user_name"] = name;
				user["mst_leader_fighter_id"] = c.Long("mst_fighter_id");
				user["created_at"] = user["login_at"] = user["stamina_updated_at"] = State.Now();
				mState.Players.Add(player);
				return Reply("user_key", player["user_key"], "user_public_id", player["user_public_id"]);
			});
			On("auth/login", c =>
			{
				var player = mState.PlayerByKey(c.Str("user_key"));
				if (player == null) throw new ApiError(Errors.NO_USER, "no such user");
				string session = NewKey(40);
				var auth = new Network.Auth();
				mState.Sessions[session] = new Session { Player = player, Key = auth.generateCommonKey((string)player["user_key"], c.Key) };
				State.User(player)["login_at"] = State.Now();
				return Reply("status", 0L, "session_key", session, "mask_number", 0L,
					"weldaren_id", player.TryGetValue("weldaren_id", out object id) ? id : null,
					"weldaren_password", player.TryGetValue("weldaren_password", out object pw) ? pw : null,
					"user_id", State.User(player)["user_id"]);
			});
			On("user/loginbox", c => Reply("login_box", State.List(c.Player, "login_box")));
		}
	}
}
