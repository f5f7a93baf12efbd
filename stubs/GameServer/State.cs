// The stand-in game server's state: the master tables and the players, held in memory as the JSON-shaped records
// the client reads (lists of maps, integers as long), seeded from the files under data/ (master/, new_player/, players/).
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

		// data/master/*.json hold the master tables; data/players/*.json parts of the seeded players, joined by
		// user.user_id; data/new_player/*.json the parts of a new player's record. Each part of the game keeps its own files.
		public static State Load(string dataDir)
		{
			var state = new State { Master = new Dictionary<string, object>(), Players = new List<object>(), NewPlayer = new Dictionary<string, object>() };
			foreach (var part in Parts(Path.Combine(dataDir, "master"))) Join(state.Master, part);
			foreach (var part in Parts(Path.Combine(dataDir, "new_player"))) Join(state.NewPlayer, part);
			foreach (var part in Parts(Path.Combine(dataDir, "players")))
				foreach (Dictionary<string, object> p in (List<object>)part["players"])
				{
					long id = (long)((Dictionary<string, object>)p["user"])["user_id"];
					var player = state.Players.Cast<Dictionary<string, object>>().FirstOrDefault(x => (long)User(x)["user_id"] == id);
					if (player == null) state.Players.Add(p); else Join(player, p);
				}
			return state;
		}
		static IEnumerable<Dictionary<string, object>> Parts(string dir)
		{
			if (!Directory.Exists(dir)) yield break;
			foreach (string file in Directory.GetFiles(dir, "*.json").OrderBy(f => f, StringComparer.Ordinal))
			{
				var part = Json.Deserialize(File.ReadAllText(file)) as Dictionary<string, object>;
				if (part == null) throw new InvalidDataException("not a JSON object: " + file);
				yield return part;
			}
		}
		// Joins a part into a record: maps key by key (the user record of a player is one map made of parts), lists row
		// after row (a table that several parts add rows to).
		static void Join(Dictionary<string, object> into, Dictionary<string, object> part)
		{
			foreach (var kv in part)
			{
				if (into.TryGetValue(kv.Key, out object have) && have is Dictionary<string, object> a && kv.Value is Dictionary<string, object> b) Join(a, b);
				else if (have is List<object> rows && kv.Value is List<object> more) rows.AddRange(more);
				else into[kv.Key] = kv.Value;
			}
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
