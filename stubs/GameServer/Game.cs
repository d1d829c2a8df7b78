// Stand-in for the game's server: players, their stored game state, the map nodes and moves.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace GameServer
{
	public partial class Game
	{
		public const string GAME_VERSION = "0.1.82";
		// Playable part of the 1369x1369 big map (Constants.BIG_MAP_LIMIT_SPACE) and its 37x37-cell sectors.
		const int MAP_MIN = 74, MAP_MAX = 1295, SECTOR = 37, SECTORS_PER_ROW = 37;
		const int MAX_REPLAYS = 20;

		public readonly Db db;
		readonly SourceEnums enums;
		readonly string dataDir;
		readonly Random rnd = new Random();
		public SocketHub hub;

		public Game(Db db, SourceEnums enums, string dataDir)
		{
			this.db = db;
			this.enums = enums;
			this.dataDir = dataDir;
		}

		public string tid(string name)
		{
			return enums.tid(name).ToString();
		}

		public string tidName(string number)
		{
			return enums.tids().FirstOrDefault(p => p.Value.ToString() == number).Key;
		}

		/// <summary>A data file of this stand-in with TID names ("TID_...") turned into the client's numbers.</summary>
		public JsonObject dataFile(string name)
		{
			string path = Path.Combine(dataDir, name);
			if (!File.Exists(path))
				return null;
			string text = Regex.Replace(File.ReadAllText(path), "\"(TID_[A-Z0-9_]+)\"", m => "\"" + tid(m.Groups[1].Value) + "\"");
			return JsonNode.Parse(text).AsObject();
		}

		public string bigMapTmplPath()
		{
			return Path.Combine(dataDir, "bigmaptmpl.txt");
		}

		public string bigMapTmplVersion()
		{
			string path = bigMapTmplPath();
			if (!File.Exists(path))
				return "0";
			byte[] hash = System.Security.Cryptography.SHA1.HashData(File.ReadAllBytes(path));
			return Convert.ToHexString(hash, 0, 4).ToLowerInvariant();
		}

		public JsonObject signUp(out string uid)
		{
			uid = Guid.NewGuid().ToString("N").Substring(0, 24);
			JsonObject state = dataFile("newplayer.json");
			JsonObject pi = J.obj(state, "pi");
			pi["pid"] = uid;
			pi["pn"] = "Player" + (db.Users.Count + 1);
			pi["m"] = cellNode(villageCell());
			var user = new JsonObject
			{
				["token"] = Guid.NewGuid().ToString("N"),
				["save"] = new JsonObject(),
				["social"] = new JsonObject(),
				["node"] = new JsonObject(),
				["state"] = state,
			};
			db.Users[uid] = user;
			return user;
		}

		// ---- the stored game state

		public static JsonObject state(JsonObject user)
		{
			return J.obj(user, "state");
		}

		public static JsonObject pi(JsonObject user)
		{
			return J.obj(state(user), "pi");
		}

		/// <summary>
		/// The state as GameStateVP400 reads it now: timers that ran out are finished (the server has no training or
		/// research times, so queued units, mana and research finish at the next read). Only the owner's read
		/// changes what is stored; a building finished while its owner was away is flagged "u" once.
		/// </summary>
		public JsonObject settledState(JsonObject user, bool owner)
		{
			JsonObject st = owner ? state(user) : (JsonObject)state(user).DeepClone();
			long now = J.now();
			JsonObject bm = J.obj(st, "bm");
			foreach (string list in new[] { "b", "t" })
				foreach (JsonObject e in J.arr(bm, list).OfType<JsonObject>())
				{
					if (list == "b")
						e["u"] = "0";
					double ct = J.dbl(e["ct"]);
					if (ct > 0 && ct <= now)
					{
						finishUpgrade(e);
						if (list == "b" && owner && wasAway(user, ct))
							e["u"] = "1";
					}
					double rct = J.dbl(e["rct"]);
					if (rct > 0 && rct <= now)
						finishRepair(e);
				}
			JsonArray envs = J.arr(bm, "e");
			foreach (JsonObject e in envs.OfType<JsonObject>().Where(e => J.dbl(e["ct"]) > 0 && J.dbl(e["ct"]) <= now).ToList())
				envs.Remove(e);

			JsonObject pq = J.obj(st, "pq");
			foreach (JsonObject prod in J.arr(pq, "aq").OfType<JsonObject>())
				toArmy(st, prod);
			pq["aq"] = new JsonArray();
			J.add(J.obj(st, "pi"), "ma", J.num(J.obj(pq, "rq")["n"]));
			pq["rq"] = new JsonObject();
			foreach (JsonObject r in J.arr(st, "rq").OfType<JsonObject>())
				setResearch(st, J.str(r["t"]), J.str(r["l"]));
			st["rq"] = new JsonArray();
			JsonArray items = J.arr(J.obj(st, "ii"), "i");
			foreach (JsonObject item in items.OfType<JsonObject>().Where(i => J.dbl(i["ct"]) > 0 && J.dbl(i["ct"]) <= now).ToList())
				items.Remove(item);

			JsonObject result = (JsonObject)st.DeepClone();
			J.obj(result, "meta")["s"] = J.val(now);
			return result;
		}

		static bool wasAway(JsonObject user, double ct)
		{
			double on = J.dbl(user["on"]);
			double off = user["off"] != null ? J.dbl(user["off"]) : J.now();
			return !(on > 0 && ct >= on && ct <= off);
		}

		static void finishUpgrade(JsonObject e)
		{
			if (e["nl"] != null)
				e["l"] = e["nl"].DeepClone();
			e.Remove("nl");
			e["ct"] = "0";
		}

		static void finishRepair(JsonObject e)
		{
			if (e["rl"] != null)
				e["thl"] = e["rl"].DeepClone();
			e.Remove("rl");
			e["rct"] = "0";
		}

		static void toArmy(JsonObject st, JsonObject prod)
		{
			foreach (JsonObject unit in J.arr(prod, "q").OfType<JsonObject>())
				addUnits(J.arr(st, "au"), J.str(unit["t"]), Math.Max(1, J.num(unit["c"])));
		}

		static void addUnits(JsonArray au, string t, int count)
		{
			JsonObject entry = au.OfType<JsonObject>().FirstOrDefault(u => J.str(u["t"]) == t);
			if (entry == null)
			{
				entry = new JsonObject { ["t"] = t, ["c"] = "0" };
				au.Add(entry);
			}
			J.add(entry, "c", count);
			if (J.num(entry["c"]) == 0)
				au.Remove(entry);
		}

		static void setResearch(JsonObject st, string t, string level)
		{
			JsonArray ri = J.arr(st, "ri");
			JsonObject r = ri.OfType<JsonObject>().FirstOrDefault(x => J.str(x["t"]) == t);
			if (r == null)
				ri.Add(r = new JsonObject { ["t"] = t });
			r["l"] = level;
		}

		static string researchLevel(JsonObject st, string t)
		{
			JsonObject r = J.arr(st, "ri").OfType<JsonObject>().FirstOrDefault(x => J.str(x["t"]) == t);
			return r != null ? J.str(r["l"]) : "1";
		}

		/// <summary>The base of a map node that belongs to no player (PVE), from Data/pve/&lt;TID name&gt;.json or default.json.</summary>
		public JsonObject pveState(string nodeTid, string level, string id, string name, JsonNode cell)
		{
			JsonObject st = dataFile("pve/" + tidName(nodeTid) + ".json") ?? dataFile("pve/default.json");
			JsonObject pi = J.obj(st, "pi");
			pi["t"] = nodeTid;
			pi["l"] = level;
			pi["pid"] = id ?? ("pve_" + nodeTid + "_" + level);
			pi["pn"] = name ?? string.Empty;
			if (cell != null)
				pi["m"] = cell.DeepClone();
			J.obj(st, "meta")["s"] = J.val(J.now());
			return st;
		}

		// ---- big-map nodes

		static JsonObject cellNode((int x, int y) c)
		{
			return new JsonObject { ["x"] = J.val(c.x), ["y"] = J.val(c.y) };
		}

		static (int x, int y) cellOf(JsonNode m)
		{
			return (J.num(m?["x"]), J.num(m?["y"]));
		}

		/// <summary>The cells of the nodes, and every sector's centre, where the sector's quest guy stands.</summary>
		HashSet<(int, int)> usedCells()
		{
			var used = new HashSet<(int, int)>(allNodes().Select(n => cellOf(n["m"])));
			for (int s = 0; s < SECTORS_PER_ROW * SECTORS_PER_ROW; s++)
				used.Add(questGuyCell(s));
			return used;
		}

		/// <summary>The centre of a sector (QuestGuy.getClossestCellTo).</summary>
		static (int x, int y) questGuyCell(int sector)
		{
			return (sector % SECTORS_PER_ROW * SECTOR + SECTOR / 2, sector / SECTORS_PER_ROW * SECTOR + SECTOR / 2);
		}

		(int x, int y) freeCell()
		{
			var used = usedCells();
			(int, int) c;
			do
				c = (rnd.Next(MAP_MIN, MAP_MAX + 1), rnd.Next(MAP_MIN, MAP_MAX + 1));
			while (used.Contains(c));
			return c;
		}

		/// <summary>Lines of the big-map template meant for the server ("village", "node"), split in words.</summary>
		List<string[]> templateLines(string kind)
		{
			string path = bigMapTmplPath();
			if (!File.Exists(path))
				return new List<string[]>();
			return File.ReadLines(path)
				.Select(line => line.Split('#')[0].Split(new[] { ' ', '\t', '\r' }, StringSplitOptions.RemoveEmptyEntries))
				.Where(words => words.Length > 0 && words[0] == kind).ToList();
		}

		/// <summary>A new village's cell: the template's "village" cell or the nearest free cell around it (random without one).</summary>
		(int x, int y) villageCell()
		{
			string[] v = templateLines("village").FirstOrDefault();
			if (v == null)
				return freeCell();
			int x0 = int.Parse(v[1]), y0 = int.Parse(v[2]);
			var used = usedCells();
			for (int r = 0; r <= MAP_MAX - MAP_MIN; r++)
				for (int x = x0 - r; x <= x0 + r; x++)
					for (int y = y0 - r; y <= y0 + r; y++)
						if (Math.Max(Math.Abs(x - x0), Math.Abs(y - y0)) == r && x >= MAP_MIN && x <= MAP_MAX && y >= MAP_MIN && y <= MAP_MAX && !used.Contains((x, y)))
							return (x, y);
			return freeCell();
		}

		/// <summary>
		/// Puts the template's "node TID_NAME level x y name" lines on the map as nodes of no player (id "tmpl_x_y"),
		/// once per template version, so a node removed later comes back only with a new template.
		/// </summary>
		public bool placeTemplateNodes()
		{
			string version = bigMapTmplVersion();
			if (J.str(db.Root["tmplv"]) == version)
				return false;
			var used = usedCells();
			foreach (string[] w in templateLines("node"))
			{
				(int x, int y) cell = (int.Parse(w[3]), int.Parse(w[4]));
				string id = "tmpl_" + cell.x + "_" + cell.y;
				if (db.Nodes[id] != null || used.Contains(cell))
					continue;
				var node = new JsonObject { ["_id"] = id, ["t"] = tid(w[1]), ["l"] = w[2], ["m"] = cellNode(cell), ["n"] = string.Join(" ", w.Skip(5)) };
				db.Nodes[id] = node;
				used.Add(cell);
				hub?.broadcast("NodeUpdate", new JsonObject { ["n"] = node.DeepClone() });
			}
			db.Root["tmplv"] = version;
			return true;
		}

		/// <summary>A player's village as a big-map node, in the shape setBigMapNodeInfoFromJSON reads.</summary>
		public JsonObject node(string uid, JsonObject user)
		{
			JsonObject p = pi(user);
			var n = new JsonObject
			{
				["_id"] = uid,
				["t"] = p["t"]?.DeepClone(),
				["l"] = p["l"]?.DeepClone(),
				["m"] = p["m"]?.DeepClone(),
				["n"] = p["pn"]?.DeepClone(),
				["sct"] = p["sct"]?.DeepClone(),
				["cr"] = p["cr"]?.DeepClone(),
				["h"] = p["h"]?.DeepClone(),
			};
			foreach (var prop in J.obj(user, "node"))
				n[prop.Key] = prop.Value?.DeepClone();
			if (state(user)["clan"] is JsonObject clan)
				n["clan"] = clan.DeepClone();
			return n;
		}

		public IEnumerable<JsonObject> allNodes()
		{
			foreach (var u in db.Users)
				yield return node(u.Key, (JsonObject)u.Value);
			foreach (var n in db.Nodes)
				yield return (JsonObject)n.Value.DeepClone();
		}

		public JsonObject nodeById(string id)
		{
			JsonObject user = db.user(id);
			if (user != null)
				return node(id, user);
			return db.Nodes[id]?.DeepClone() as JsonObject;
		}

		/// <summary>Sector index of a cell, as Player.PlayerInfo.getMapCellID computes it.</summary>
		public static int sectorOf(JsonNode m)
		{
			var c = cellOf(m);
			return (c.y / SECTOR) * SECTORS_PER_ROW + c.x / SECTOR;
		}

		/// <summary>
		/// A NodeUpdate emit: {"i":node id,"m":{x,y},"n":{props}}. A player's level and shield go into the player info,
		/// the rest (online "o", under attack "ua", ...) into the node; returns the whole node, or null.
		/// </summary>
		public JsonObject updateNode(JsonObject msg)
		{
			string id = J.str(msg["i"]);
			JsonObject props = msg["n"] as JsonObject ?? new JsonObject();
			JsonObject user = db.user(id);
			if (user != null)
			{
				foreach (var prop in props)
				{
					if (prop.Key == "l" || prop.Key == "sct")
						pi(user)[prop.Key] = J.val(J.str(prop.Value));
					else
						J.obj(user, "node")[prop.Key] = J.val(J.str(prop.Value));
				}
				return node(id, user);
			}
			if (db.Nodes[id] is JsonObject npc)
			{
				foreach (var prop in props)
					npc[prop.Key] = J.val(J.str(prop.Value));
				return (JsonObject)npc.DeepClone();
			}
			return null;
		}

		public void moveNode(string uid, JsonObject user, (int x, int y) cell)
		{
			JsonObject p = pi(user);
			JsonNode old = p["m"]?.DeepClone();
			p["m"] = cellNode(cell);
			hub?.broadcast("NodeRemoved", new JsonObject { ["n"] = old });
			hub?.broadcast("NodeUpdate", new JsonObject { ["n"] = node(uid, user) });
		}

		public JsonObject cellState(IEnumerable<int> sectors)
		{
			var cells = new JsonArray();
			List<JsonObject> nodes = allNodes().ToList();
			foreach (int s in sectors)
			{
				var inSector = new JsonArray();
				foreach (JsonObject n in nodes.Where(n => sectorOf(n["m"]) == s))
					inSector.Add(n);
				var qg = questGuyCell(s);
				if (qg.x >= MAP_MIN && qg.x <= MAP_MAX && qg.y >= MAP_MIN && qg.y <= MAP_MAX && !nodes.Any(n => cellOf(n["m"]) == qg))
					inSector.Add(new JsonObject { ["_id"] = "questguy_" + s, ["t"] = tid("TID_BIG_MAP_NODE_QUEST_GUY"), ["l"] = "1", ["m"] = cellNode(qg), ["n"] = "Quest Guy" });
				cells.Add(new JsonObject { ["i"] = J.val(s), ["n"] = inSector });
			}
			return new JsonObject { ["c"] = cells };
		}

		// ---- moves (getBigMapMoveInfoAsJSON shape)

		public JsonObject addMove(JsonObject move)
		{
			move = (JsonObject)move.DeepClone();
			string id = J.str(move["i"]);
			if (J.num(move["i"]) <= 0 || J.byId(db.Moves, id) != null)
				move["i"] = J.val(Db.nextId(db.Moves));
			db.Moves.Add(move);
			return move;
		}

		/// <summary>A player's support buildings, each with its room: the capacity of its level (Data/rules.json), 0 while it is built.</summary>
		List<(JsonObject camp, int room)> supportCamps(JsonObject user)
		{
			JsonArray capacity = dataFile("rules.json")?["supportCapacityPerLevel"] as JsonArray ?? new JsonArray();
			string supportTid = tid("TID_BUILDING_SUPPORT_ARMY");
			return J.arr(J.obj(state(user), "bm"), "b").OfType<JsonObject>().Where(b => J.str(b["t"]) == supportTid)
				.Select(b => (b, J.num(b["l"]) > 0 ? J.num(capacity[Math.Min(J.num(b["l"]), capacity.Count) - 1]) : 0)).ToList();
		}

		/// <summary>Mana that the player's built mana storages hold (Data/rules.json).</summary>
		int manaCapacity(JsonObject st)
		{
			JsonArray capacity = dataFile("rules.json")?["manaCapacityPerLevel"] as JsonArray ?? new JsonArray();
			string storageTid = tid("TID_BUILDING_MANA_STORAGE");
			return J.arr(J.obj(st, "bm"), "b").OfType<JsonObject>().Where(b => J.str(b["t"]) == storageTid && J.num(b["l"]) > 0)
				.Sum(b => J.num(capacity[Math.Min(J.num(b["l"]), capacity.Count) - 1]));
		}

		/// <summary>Donated units that arrived ({"t","l","c"} each) join the target's support armies ("p"), as far as their room goes.</summary>
		void houseSupport(JsonObject user, JsonArray units)
		{
			var camps = supportCamps(user);
			foreach (JsonObject u in units.OfType<JsonObject>())
				for (int i = 0; i < J.num(u["c"]); i++)
				{
					JsonObject camp = camps.FirstOrDefault(c => J.arr(c.camp, "p").Count < c.room).camp;
					if (camp == null)
						return;
					J.arr(camp, "p").Add(new JsonObject { ["t"] = J.str(u["t"]), ["l"] = J.str(u["l"]), ["ct"] = "0" });
				}
		}

		/// <summary>
		/// Places a new template's nodes, pays the weekly honor when due, and drops the moves that arrived (a base move
		/// that arrived moves its player's village, a support move houses its units in the target's village).
		/// </summary>
		public bool tick()
		{
			bool changed = placeTemplateNodes() | payHonorIfDue();
			long now = J.now();
			string baseTid = tid("TID_BIG_MAP_MOVABLE_BASE");
			var arrived = db.Moves.OfType<JsonObject>().Where(m => J.dbl(m["ct"]) <= now).ToList();
			foreach (JsonObject m in arrived)
			{
				db.Moves.Remove(m);
				string pid = J.str(m["pid"]);
				JsonObject user = db.user(pid);
				if (J.str(m["t"]) == baseTid && user != null)
					moveNode(pid, user, (J.num(m["dx"]), J.num(m["dy"])));
				if (J.str(m["t"]) == tid("TID_BIG_MAP_MOVABLE_UNIT_SUPPORT") && db.user(J.str(m["did"])) is JsonObject target)
					houseSupport(target, J.arr(m, "su"));
			}
			return changed || arrived.Count > 0;
		}
	}
}
