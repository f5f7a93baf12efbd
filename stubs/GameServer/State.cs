// The stand-in game server's state: the master tables and the players, held in memory as the JSON-shaped records
// the client reads (lists of maps, integers as long), seeded from data/master.json and data/users.json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MiniJSON;

namespace GameServer
{
	public class Session
	{
		public Dictionary<string, object> Player;
		public byte[] Key;
	}

	public class State
	{
		public readonly object Lock = new object();
		public Dictionary<string, object> Master;
		public List<object> Players;
		public Dictionary<string, object> NewPlayer;
		// temporary session key → the raw common key handed out with it
		public readonly Dictionary<string, byte[]> TmpKeys = new Dictionary<string, byte[]>();
		public readonly Dictionary<string, Session> Sessions = new Dictionary<string, Session>();
		public readonly List<string> UnityLogs = new List<string>();

		public static State Load(string dataDir)
		{
			var master = (Dictionary<string, object>)Json.Deserialize(File.ReadAllText(Path.Combine(dataDir, "master.json")));
			var users = (Dictionary<string, object>)Json.Deserialize(File.ReadAllText(Path.Combine(dataDir, "users.json")));
			return new State
			{
				Master = master,
				Players = (List<object>)users["players"],
				NewPlayer = (Dictionary<string, object>)users["new_player"],
			};
		}

		public IList Table(string name) { return Master.TryGetValue(name, out object t) ? (IList)t : new List<object>(); }

		public Dictionary<string, object> PlayerByKey(string userKey)
		{
			return Players.Cast<Dictionary<string, object>>().FirstOrDefault(p => (string)p["user_key"] == userKey);
		}
		public Dictionary<string, object> PlayerById(long userId)
		{
			return Players.Cast<Dictionary<string, object>>().FirstOrDefault(p => (long)User(p)["user_id"] == userId);
		}
		public static Dictionary<string, object> User(Dictionary<string, object> player) { return (Dictionary<string, object>)player["user"]; }
		public static List<object> List(Dictionary<string, object> player, string name)
		{
			if (!player.TryGetValue(name, out object l) || l == null) player[name] = l = new List<object>();
			return (List<object>)l;
		}

		public long NextId(string table, string column)
		{
			long max = 0;
			foreach (Dictionary<string, object> p in Players)
				foreach (Dictionary<string, object> r in List(p, table))
					max = Math.Max(max, (long)r[column]);
			return max + 1;
		}

		// A deep copy, so that a template or a seeded record is never shared between players.
		public static object Copy(object o)
		{
			switch (o)
			{
				case Dictionary<string, object> d: return d.ToDictionary(kv => kv.Key, kv => Copy(kv.Value));
				case List<object> l: return l.Select(Copy).ToList();
				default: return o;
			}
		}

		public static string Now() { return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"); }
	}
}
