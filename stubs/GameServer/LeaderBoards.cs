// Stand-in for the game's server: the crown leaderboards of players and clans and the weekly honor payout.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public partial class Game
	{
		const long DAY = 86400, WEEK = 7 * DAY;
		// 1970-01-01 was a Thursday: the first Monday 00:00 UTC is four days later.
		const long FIRST_MONDAY = 4 * DAY;

		/// <summary>Players with crowns, most crowns first.</summary>
		List<KeyValuePair<string, JsonObject>> rankedPlayers()
		{
			return db.Users.Select(u => new KeyValuePair<string, JsonObject>(u.Key, (JsonObject)u.Value))
				.Where(u => J.num(pi(u.Value)["cr"]) > 0).OrderByDescending(u => J.num(pi(u.Value)["cr"])).ToList();
		}

		/// <summary>Clans with crowns (their members' sum), most crowns first.</summary>
		List<JsonObject> rankedClans()
		{
			return db.Clans.Select(c => refreshClan((JsonObject)c.Value)).Where(c => J.num(c["ccr"]) > 0).OrderByDescending(c => J.num(c["ccr"])).ToList();
		}

		JsonObject playerEntry(KeyValuePair<string, JsonObject> u)
		{
			JsonObject p = pi(u.Value);
			JsonObject clan = state(u.Value)["clan"] as JsonObject;
			return new JsonObject
			{
				["pid"] = u.Key, ["pn"] = p["pn"]?.DeepClone(), ["ci"] = J.str(clan?["ci"]) ?? string.Empty,
				["cn"] = J.str(clan?["cn"]) ?? string.Empty, ["cr"] = p["cr"]?.DeepClone(),
			};
		}

		static JsonObject clanEntry(JsonObject clan)
		{
			return new JsonObject { ["pid"] = string.Empty, ["pn"] = string.Empty, ["ci"] = clan["ci"]?.DeepClone(), ["cn"] = clan["cn"]?.DeepClone(), ["cr"] = clan["ccr"]?.DeepClone() };
		}

		/// <summary>
		/// GetLeaderBoard / GetClanLeaderBoard `capacity`: the top entries, the own (or own clan's) 0-based place or -1,
		/// last week's top three and the time of the next payout.
		/// </summary>
		Reply leaderBoard(JsonObject user, bool clans, int capacity)
		{
			payHonorIfDue();
			JsonArray lb;
			int rank;
			if (clans)
			{
				List<JsonObject> ranked = rankedClans();
				string ci = J.str(state(user)["clan"]?["ci"]);
				lb = new JsonArray(ranked.Take(capacity).Select(c => (JsonNode)clanEntry(c)).ToArray());
				rank = ranked.FindIndex(c => J.str(c["ci"]) == ci);
			}
			else
			{
				var ranked = rankedPlayers();
				lb = new JsonArray(ranked.Take(capacity).Select(u => (JsonNode)playerEntry(u)).ToArray());
				rank = ranked.FindIndex(u => u.Value == user);
			}
			return ok(new JsonObject
			{
				["lb"] = lb, ["r"] = J.val(rank), ["lw"] = J.arr(J.obj(db.Root, "lw"), clans ? "c" : "p").DeepClone(), ["hpct"] = db.Root["hpct"]?.DeepClone(),
			});
		}

		/// <summary>
		/// Every Monday 00:00 UTC: last week's top three players and clans are kept, each ranked player gets the
		/// HonorPayout of its place, each ranked clan the ClanHonorPayout and its members the ClanIndividualHonorPayout
		/// (the client's honor_payouts table). The first call only sets the next payout time.
		/// </summary>
		public bool payHonorIfDue()
		{
			long now = J.now();
			long due = (long)J.dbl(db.Root["hpct"]);
			if (due > now)
				return false;
			if (due > 0)
			{
				var players = rankedPlayers();
				List<JsonObject> clans = rankedClans();
				db.Root["lw"] = new JsonObject
				{
					["p"] = new JsonArray(players.Take(3).Select(u => (JsonNode)playerEntry(u)).ToArray()),
					["c"] = new JsonArray(clans.Take(3).Select(c => (JsonNode)clanEntry(c)).ToArray()),
				};
				for (int i = 0; i < players.Count; i++)
					J.add(pi(players[i].Value), "h", honorPayout(i + 1, "HonorPayout"));
				for (int i = 0; i < clans.Count; i++)
				{
					J.add(clans[i], "ch", honorPayout(i + 1, "ClanHonorPayout"));
					foreach (JsonObject m in J.arr(clans[i], "roster").OfType<JsonObject>())
						if (db.user(J.str(m["pid"])) is JsonObject member)
						{
							J.add(pi(member), "h", honorPayout(i + 1, "ClanIndividualHonorPayout"));
							if (state(member)["clan"] is JsonObject clan)
								clan["ch"] = clans[i]["ch"]?.DeepClone();
						}
				}
			}
			db.Root["hpct"] = J.val(now - (now - FIRST_MONDAY) % WEEK + WEEK);
			return true;
		}

		/// <summary>A column of the client's honor_payouts.csv row whose RankFrom..RankTo holds the 1-based rank; 0 outside every row.</summary>
		int honorPayout(int rank, string column)
		{
			string path = Path.Combine(enums.srcDir, "Resources", "tables", "honor_payouts.csv");
			if (!File.Exists(path))
				return 0;
			string[] lines = File.ReadAllLines(path);
			List<string> head = lines[0].Trim().Split(',').ToList();
			foreach (string line in lines.Skip(1))
			{
				string[] cells = line.Trim().Split(',');
				if (cells.Length == head.Count && int.TryParse(cells[head.IndexOf("RankFrom")], out int from)
					&& int.TryParse(cells[head.IndexOf("RankTo")], out int to) && rank >= from && rank <= to)
					return J.num(J.val(cells[head.IndexOf(column)]));
			}
			return 0;
		}

		/// <summary>
		/// The clan with its roster's names, crowns, honor and levels as its players have them now; the clan's crowns
		/// are its members' sum, "m" their number.
		/// </summary>
		JsonObject refreshClan(JsonObject clan)
		{
			JsonArray roster = J.arr(clan, "roster");
			int crowns = 0;
			foreach (JsonObject m in roster.OfType<JsonObject>())
			{
				if (db.user(J.str(m["pid"])) is JsonObject u)
				{
					JsonObject p = pi(u);
					foreach (string key in new[] { "pn", "cr", "h", "l" })
						m[key] = p[key]?.DeepClone();
				}
				crowns += J.num(m["cr"]);
			}
			clan["ccr"] = J.val(crowns);
			clan["m"] = J.val(roster.Count);
			return clan;
		}
	}
}
