// Stand-in for the game's server: the commands of CMD posted to /api/v1/cmd, applied to the stored game state.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public partial class Game
	{
		public struct Reply
		{
			public int status;
			public JsonNode body;

			public Reply(int status, JsonNode body)
			{
				this.status = status;
				this.body = body;
			}
		}

		static Reply ok(JsonNode body)
		{
			return new Reply(200, body.DeepClone());
		}

		static Reply fail(int status, string why)
		{
			return new Reply(status, new JsonObject { ["e"] = why });
		}

		static readonly string[] resourceKeys = { "TID_GOLD:g", "TID_FOOD:f", "TID_GEMS:ge", "TID_STONES:s", "TID_MANA:ma" };

		/// <summary>Player-info key ("g", "f", "ge", "s", "ma") of a resource TID number.</summary>
		string resKey(string resTid)
		{
			foreach (string rk in resourceKeys)
			{
				string[] p = rk.Split(':');
				if (tid(p[0]) == resTid)
					return p[1];
			}
			return null;
		}

		void pay(JsonObject pi, string resTid, string amount, int sign)
		{
			string key = resKey(resTid);
			if (key != null)
				J.add(pi, key, sign * J.dbl(J.val(amount)));
		}

		JsonObject resources(JsonObject pi)
		{
			var r = new JsonObject();
			foreach (string key in new[] { "g", "f", "ge", "s", "ma", "b" })
				r[key] = pi[key]?.DeepClone();
			return r;
		}

		public Reply command(string uid, JsonObject user, string c, string a)
		{
			string name = enums.cmdName(c);
			a = a ?? string.Empty;
			string[] args = a.Split(',');
			string arg(int i) => i < args.Length ? args[i] : string.Empty;
			JsonObject st = state(user);
			JsonObject p = pi(user);
			JsonObject bm = J.obj(st, "bm");
			JsonArray buildings = J.arr(bm, "b"), traps = J.arr(bm, "t"), envs = J.arr(bm, "e");
			long now = J.now();

			switch (name)
			{
				case "saveSysGet":
					return ok(J.obj(user, "save"));
				case "saveSysSet":
				{
					int comma = a.IndexOf(',');
					string key = comma < 0 ? a : a.Substring(0, comma);
					J.obj(user, "save")[key] = comma < 0 ? string.Empty : a.Substring(comma + 1);
					return ok(new JsonObject { [key] = J.obj(user, "save")[key]?.DeepClone() });
				}
				case "GetPlayerGameState":
				{
					string id = arg(0);
					if (id == string.Empty || id == uid)
						return ok(settledState(user, true));
					if (db.user(id) is JsonObject other)
						return ok(settledState(other, false));
					if (db.Nodes[id] is JsonObject npc)
						return ok(pveState(J.str(npc["t"]), J.str(npc["l"]), id, J.str(npc["n"]), npc["m"]));
					return fail(404, "no player " + id);
				}
				case "GetGameStateByTypeAndLevel":
					return ok(pveState(arg(0), arg(1), null, null, null));
				case "GetReplay":
					return db.Replays[arg(0)] is JsonNode replay ? ok(replay) : fail(404, "no replay " + arg(0));

				case "UpgradeBuilding":
					// A new defense army gets its squad entry with the building's default unit (Data/rules.json), as the client saves it.
					if (J.byId(buildings, arg(0)) == null && dataFile("rules.json")?["defenseArmyUnit"]?[arg(1)] is JsonNode unit)
						J.arr(bm, "du").Add(new JsonObject { ["i"] = arg(0), ["t"] = J.str(unit), ["is"] = new JsonArray() });
					return upgrade(buildings, p, args, false);
				case "UpgradeTrap":
					return upgrade(traps, p, args, true);
				case "CancelConstruction":
				case "CancelTrap":
				{
					JsonArray list = name == "CancelTrap" ? traps : buildings;
					JsonObject e = J.byId(list, arg(0));
					if (e == null)
						return fail(404, "no entity " + arg(0));
					if (J.num(e["l"]) == 0)
					{
						list.Remove(e);
						J.arr(bm, "du").Remove(J.byId(J.arr(bm, "du"), arg(0)));
					}
					e.Remove("nl");
					e["ct"] = "0";
					pay(p, arg(1), arg(2), 1);
					return ok(e);
				}
				case "FinishNowBuilding":
				case "FinishNowTrap":
				{
					JsonObject e = J.byId(name == "FinishNowTrap" ? traps : buildings, arg(0));
					if (e == null)
						return fail(404, "no entity " + arg(0));
					finishUpgrade(e);
					pay(p, tid("TID_GEMS"), arg(1), -1);
					return ok(e);
				}
				case "UpgradeMultipleBuildings":
				{
					var walls = new JsonArray();
					foreach (JsonNode id in J.parse(a) as JsonArray ?? new JsonArray())
						if (J.byId(buildings, J.str(id)) is JsonObject wall)
						{
							wall["l"] = J.val(J.num(wall["l"]) + 1);
							walls.Add(wall.DeepClone());
						}
					return ok(new JsonObject { ["b"] = walls });
				}
				case "UPDATE_BUILDINGS_CELLS":
				case "UPDATE_ENVIORMENT_CENTER":
				{
					int moved = 0;
					foreach (JsonObject cell in (J.parse(a) as JsonArray ?? new JsonArray()).OfType<JsonObject>())
					{
						string id = J.str(cell["i"]);
						JsonObject e = name == "UPDATE_BUILDINGS_CELLS" ? J.byId(buildings, id) : J.byId(envs, id) ?? J.byId(traps, id);
						if (e == null)
							continue;
						e["x"] = J.val(J.str(cell["x"]));
						e["y"] = J.val(J.str(cell["y"]));
						moved++;
					}
					return ok(new JsonObject { ["n"] = moved });
				}
				case "ClearObstacle":
				{
					JsonObject e = J.byId(envs, arg(0));
					if (e == null)
						return fail(404, "no obstacle " + arg(0));
					e["ct"] = arg(1);
					pay(p, arg(2), arg(3), -1);
					if (J.dbl(e["ct"]) <= now)
						envs.Remove(e);
					return ok(e);
				}
				case "CancelClearing":
				case "FinishNowClearing":
				{
					JsonObject e = J.byId(envs, arg(0));
					if (e == null)
						return fail(404, "no obstacle " + arg(0));
					if (name == "CancelClearing")
					{
						e["ct"] = "0";
						pay(p, arg(1), arg(2), 1);
					}
					else
					{
						envs.Remove(e);
						pay(p, tid("TID_GEMS"), arg(1), -1);
					}
					return ok(e);
				}
				case "RepairTownHall":
				case "CancelRepair":
				case "FinishNowRepair":
				{
					JsonObject th = J.byId(buildings, arg(0));
					if (th == null)
						return fail(404, "no building " + arg(0));
					if (name == "RepairTownHall")
					{
						th["rct"] = arg(1);
						th["rl"] = arg(2);
						pay(p, arg(3), arg(4), -1);
					}
					else if (name == "CancelRepair")
					{
						th["rct"] = "0";
						th.Remove("rl");
						pay(p, arg(1), arg(2), 1);
					}
					else
					{
						finishRepair(th);
						pay(p, tid("TID_GEMS"), arg(1), -1);
					}
					return ok(th);
				}
				case "CollectResources":
				case "BoostBuilding":
				{
					JsonObject b = J.byId(buildings, arg(0));
					if (b == null)
						return fail(404, "no building " + arg(0));
					if (name == "CollectResources")
					{
						b["v"] = "0";
						b["s"] = J.val(now);
					}
					return ok(b);
				}
				case "UnlockBuilding":
					return ok(new JsonObject { ["t"] = arg(0) });

				case "TrainUnit":
				{
					JsonObject prod = production(st, arg(0));
					int count = Math.Max(1, J.num(J.val(arg(2))));
					for (int i = 0; i < count; i++)
						J.arr(prod, "q").Add(new JsonObject { ["t"] = arg(1), ["l"] = researchLevel(st, arg(1)), ["c"] = "1" });
					return ok(prod);
				}
				case "CancelUnitProduction":
				{
					JsonObject cancel = J.parse(a) as JsonObject ?? new JsonObject();
					JsonObject prod = production(st, J.str(cancel["i"]));
					JsonArray q = J.arr(prod, "q");
					foreach (JsonObject u in J.arr(cancel, "u").OfType<JsonObject>())
						for (int n = J.num(u["c"]); n > 0; n--)
							if (q.OfType<JsonObject>().LastOrDefault(x => J.str(x["t"]) == J.str(u["t"])) is JsonObject queued)
								q.Remove(queued);
					return ok(prod);
				}
				case "FinishNowTrainUnit":
				{
					JsonObject prod = production(st, arg(0));
					toArmy(st, prod);
					J.arr(J.obj(st, "pq"), "aq").Remove(prod);
					return ok(new JsonObject { ["au"] = J.arr(st, "au").DeepClone() });
				}
				case "TrainMana":
				case "CancelManaProduction":
				case "FinishNowTrainMana":
				{
					JsonObject rq = J.obj(J.obj(st, "pq"), "rq");
					rq["i"] = arg(0);
					int n = J.num(rq["n"]);
					// Brewing fills the room left in the mana storages; finishing it now adds the brewed mana.
					if (name == "FinishNowTrainMana")
						J.add(p, "ma", n);
					n = name == "TrainMana" ? manaCapacity(st) - J.num(p["ma"]) : name == "CancelManaProduction" ? n - Math.Max(1, J.num(J.val(arg(1)))) : 0;
					rq["n"] = J.val(Math.Max(0, n));
					rq["tl"] = rq["tl"] ?? "0";
					rq["ct"] = rq["ct"] ?? "0";
					return ok(rq);
				}
				case "Research":
				{
					var entry = new JsonObject { ["i"] = arg(0), ["t"] = arg(1), ["l"] = arg(2), ["ty"] = arg(3), ["ct"] = "0" };
					st["rq"] = new JsonArray(entry);
					return ok(entry);
				}
				case "FinishNowResearch":
					setResearch(st, arg(1), arg(2));
					st["rq"] = new JsonArray();
					return ok(J.arr(st, "ri"));
				case "ChangeDefenseArmyTid":
				{
					JsonArray du = J.arr(bm, "du");
					JsonObject d = J.byId(du, arg(0));
					if (d == null)
						du.Add(d = new JsonObject { ["i"] = arg(0), ["is"] = new JsonArray() });
					d["t"] = arg(1);
					return ok(d);
				}
				case "SetSpell":
					st["se"] = new JsonArray(args.Where(t => J.num(J.val(t)) != 0).Select(t => (JsonNode)t).ToArray());
					return ok(st["se"]);

				case "OpenItem":
				case "UseItem":
				case "DestroyItem":
				{
					JsonArray items = J.arr(J.obj(st, "ii"), "i");
					JsonObject item = J.byId(items, arg(0));
					if (item == null)
						return fail(404, "no item " + arg(0));
					if (name != "UseItem")
					{
						// OpenItem `chestId,itemId,tid,level`: the chest gives way to the item it held, under the client's id.
						items.Remove(item);
						if (name == "OpenItem")
							items.Add(item = new JsonObject { ["i"] = arg(1), ["t"] = arg(2), ["l"] = arg(3), ["ct"] = "0" });
					}
					else
					{
						item["ct"] = arg(1);
						item["ei"] = new JsonArray(args.Skip(2).Select(id => (JsonNode)id).ToArray());
						// A summon card's units join the army (Data/rules.json).
						if (dataFile("rules.json")?["summonItem"]?[J.str(item["t"])] is JsonObject summon)
							addUnits(J.arr(st, "au"), J.str(summon["t"]), J.num(summon["c"]));
					}
					return ok(item);
				}

				case "AddResource":
				{
					// [gold, food, gems, stones], as ResourceManager.resourceRewardsAsArr orders them
					string[] keys = { "g", "f", "ge", "s" };
					for (int i = 0; i < keys.Length; i++)
						J.add(p, keys[i], J.dbl(J.val(arg(i))));
					return ok(resources(p));
				}
				case "BuyResources":
					pay(p, arg(0), arg(1), 1);
					return ok(resources(p));
				case "BuyBuilder":
					J.add(p, "b", 1);
					return ok(resources(p));
				case "BuyGems":
					// No purchase can be verified here, so none is paid.
					return fail(402, "purchase not verified");
				case "BuyShield":
					return ok(new JsonObject { ["sct"] = p["sct"]?.DeepClone() });
				case "RemoveShield":
					p["sct"] = "0";
					hub?.broadcast("NodeUpdate", new JsonObject { ["n"] = node(uid, user) });
					return ok(new JsonObject { ["sct"] = "0" });
				case "ChangeName":
					p["pn"] = a;
					hub?.broadcast("NodeUpdate", new JsonObject { ["n"] = node(uid, user) });
					return ok(new JsonObject { ["pn"] = a });
				case "FinishTutorialStep":
					user["tut"] = arg(0);
					return ok(new JsonObject { ["ts"] = arg(0), ["n"] = arg(1) });
				case "DebugQuestStatus":
				case "DebugAreaQuestStatus":
				{
					JsonNode quests = J.parse(a);
					if (quests == null)
						return fail(400, "not JSON");
					st[name == "DebugQuestStatus" ? "qst" : "aqst"] = quests;
					return ok(quests);
				}
				case "CollectCaravan":
				{
					JsonArray caravans = J.arr(st, "c");
					JsonObject cv = J.byId(caravans, arg(0));
					if (cv == null)
						return fail(404, "no caravan " + arg(0));
					foreach (string key in new[] { "g", "f", "s", "ge" })
						J.add(p, key, J.dbl(cv[key]));
					if (cv["tt"] != null)
						addChest(st, J.str(cv["tt"]), J.str(cv["cl"]));
					caravans.Remove(cv);
					return ok(resources(p));
				}
				case "EndBattle":
					return endBattle(uid, st, a);
				case "StartScout":
					return ok(new JsonObject { ["i"] = arg(0) });
				case "EndScout":
					return ok(new JsonObject());

				case "IdToCell":
				{
					JsonObject n = nodeById(arg(0));
					return ok(n != null ? n["m"] : cellNode((-1, -1)));
				}
				case "Teleport":
				{
					// The map has one area: the village goes to the free cell nearest the template's village cell.
					var cell = villageCell();
					moveNode(uid, user, cell);
					return ok(cellNode(cell));
				}
				case "FinishNowMoveBaseColdDownTime":
					st["mbcdct"] = "0";
					return ok(new JsonObject { ["mbcdct"] = "0" });
				case "BoostMove":
				{
					JsonObject move = J.byId(db.Moves, arg(0));
					if (move == null)
						return fail(404, "no move " + arg(0));
					hub?.broadcast("BoostMove", (JsonObject)move.DeepClone());
					return ok(move);
				}
				case "RequestSupportDetails":
					return supportDetails(arg(0));

				case "CheckTagAvailable":
					return ok(new JsonObject { ["status"] = clanByTag(arg(0)) == null ? 0 : -1 });
				case "CreateClan":
					return createClan(uid, user, args);
				case "ChangeClanInfo":
				{
					if (!(db.Clans[arg(0)] is JsonObject clan))
						return fail(404, "no clan " + arg(0));
					clan["cd"] = string.Join(",", args.Skip(1).Take(args.Length - 3));
					clan["c"] = arg(args.Length - 2);
					clan["crr"] = arg(args.Length - 1);
					return ok(clan);
				}
				case "RequestClanInfo":
					return db.Clans[arg(0)] is JsonObject info ? ok(new JsonObject { ["c"] = refreshClan(info).DeepClone() }) : fail(404, "no clan " + arg(0));
				case "ChangeClanMemberRole":
				case "KickOutClanMember":
					return changeClanMember(uid, name == "KickOutClanMember", arg(0), arg(1), arg(2));
				case "GetLeaderBoard":
				case "GetClanLeaderBoard":
					return leaderBoard(user, name == "GetClanLeaderBoard", J.num(J.val(arg(0))));
				case "ReportBadBehaviour":
					Console.WriteLine("[server] report from " + uid + ": " + a);
					return ok(new JsonObject());
			}
			return fail(501, "command not handled: " + (name ?? c));
		}

		Reply upgrade(JsonArray list, JsonObject p, string[] args, bool trap)
		{
			string arg(int i) => i < args.Length ? args[i] : string.Empty;
			JsonObject e = J.byId(list, arg(0));
			if (e == null)
			{
				e = new JsonObject { ["i"] = arg(0), ["t"] = arg(1), ["l"] = "0", ["x"] = arg(3), ["y"] = arg(4) };
				if (trap)
					e["tr"] = "1";
				else
				{
					e["h"] = "1";
					e["u"] = "0";
				}
				list.Add(e);
			}
			e["nl"] = arg(2);
			e["ct"] = arg(5);
			pay(p, arg(6), arg(7), -1);
			if (J.dbl(e["ct"]) <= J.now())
				finishUpgrade(e);
			return ok(e);
		}

		static JsonObject production(JsonObject st, string buildingId)
		{
			JsonArray aq = J.arr(J.obj(st, "pq"), "aq");
			JsonObject prod = J.byId(aq, buildingId);
			if (prod == null)
				aq.Add(prod = new JsonObject { ["i"] = buildingId, ["tl"] = "0", ["ct"] = "0", ["q"] = new JsonArray() });
			return prod;
		}

		/// <summary>A chest (a ChestModel TID) goes into the inventory as its item (Data/rules.json "chestItem").</summary>
		void addChest(JsonObject st, string chestTid, string l)
		{
			JsonArray items = J.arr(J.obj(st, "ii"), "i");
			JsonArray[] idLists = { items, J.arr(J.obj(st, "bm"), "b"), J.arr(J.obj(st, "bm"), "t"), J.arr(J.obj(st, "bm"), "e") };
			items.Add(new JsonObject { ["i"] = J.val(Db.nextId(idLists)), ["t"] = J.str(dataFile("rules.json")?["chestItem"]?[chestTid]), ["l"] = l, ["ct"] = "0" });
		}

		/// <summary>
		/// EndBattle's report (BattleAttackMode.endBattle): loot "r" ("l" won by the attacker; "g","f","s" taken from the
		/// defender's storages and "b" from its collectors), crowns "acr"/"dcr", mana "ma", spent units "u", chest "r.ch",
		/// replays "ry" ("lry" kept for GetReplay, "sry" added to both players' logs; both get the crown changes "bi.cr").
		/// </summary>
		Reply endBattle(string uid, JsonObject st, string a)
		{
			if (!(J.parse(a) is JsonObject report))
				return fail(400, "not JSON");
			JsonObject p = J.obj(st, "pi");
			JsonObject r = report["r"] as JsonObject ?? new JsonObject();
			JsonObject won = r["l"] as JsonObject ?? new JsonObject();
			foreach (string key in new[] { "g", "f", "s" })
				J.add(p, key, J.dbl(won[key]));
			if (report["acr"] != null)
				p["cr"] = J.val(J.str(report["acr"]));
			if (report["ma"] != null)
				p["ma"] = J.val(J.str(report["ma"]));
			foreach (JsonObject u in (report["u"] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
				addUnits(J.arr(st, "au"), J.str(u["t"]), -J.num(u["s"]));
			if (r["ch"] is JsonObject chest)
				addChest(st, J.str(chest["t"]), J.str(chest["l"]));

			JsonObject ry = report["ry"] as JsonObject ?? new JsonObject();
			// The crown changes the battle log shows: the new crowns against those the replay's players had.
			foreach (JsonObject replay in new[] { ry["lry"], ry["sry"] }.OfType<JsonObject>())
				J.obj(replay, "bi")["cr"] = new JsonObject
				{
					["a"] = J.val(report["acr"] == null ? 0 : J.num(report["acr"]) - J.num(replay["ai"]?["pi"]?["cr"])),
					["d"] = J.val(report["dcr"] == null ? 0 : J.num(report["dcr"]) - J.num(replay["dgs"]?["pi"]?["cr"])),
				};
			if (ry["lry"] is JsonObject longReplay && longReplay["i"] != null)
				db.Replays[J.str(longReplay["i"])] = longReplay.DeepClone();
			var logs = new List<JsonArray> { J.arr(st, "ry") };

			string di = J.str(report["di"]);
			if (di != uid && db.user(di) is JsonObject defender)
			{
				JsonObject dst = state(defender), dp = pi(defender);
				foreach (string key in new[] { "g", "f", "s" })
					J.add(dp, key, -J.dbl(r[key]));
				if (report["dcr"] != null)
					dp["cr"] = J.val(J.str(report["dcr"]));
				foreach (JsonObject stolen in (r["b"] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
					if (J.byId(J.arr(J.obj(dst, "bm"), "b"), J.str(stolen["i"])) is JsonObject collector)
						J.add(collector, "v", -J.dbl(stolen["v"]));
				logs.Add(J.arr(dst, "ry"));
			}
			if (ry["sry"] is JsonNode shortReplay && !(shortReplay is JsonValue))
				foreach (JsonArray log in logs)
				{
					log.Insert(0, shortReplay.DeepClone());
					while (log.Count > MAX_REPLAYS)
						log.RemoveAt(log.Count - 1);
				}
			JsonObject result = resources(p);
			result["cr"] = p["cr"]?.DeepClone();
			return ok(result);
		}

		/// <summary>Support room of a player: "occupied" units already in its support buildings, "total" their capacity (Data/rules.json).</summary>
		Reply supportDetails(string id)
		{
			JsonObject target = db.user(id);
			if (target == null)
				return fail(404, "no player " + id);
			var camps = supportCamps(target);
			return ok(new JsonObject { ["occupied"] = camps.Sum(c => J.arr(c.camp, "p").Count), ["total"] = camps.Sum(c => c.room) });
		}

		/// <summary>
		/// ChangeClanMemberRole `clanId,memberId,newRoleId` / KickOutClanMember `clanId,memberId`, by a member who outranks
		/// the other (a lower role id) and gives no role above its own; a kick tells the clan's "clan.leave:&lt;tag&gt;".
		/// </summary>
		Reply changeClanMember(string uid, bool kick, string clanId, string memberId, string role)
		{
			if (!(db.Clans[clanId] is JsonObject clan))
				return fail(404, "no clan " + clanId);
			JsonArray roster = J.arr(clan, "roster");
			JsonObject me = roster.OfType<JsonObject>().FirstOrDefault(m => J.str(m["pid"]) == uid);
			JsonObject member = roster.OfType<JsonObject>().FirstOrDefault(m => J.str(m["pid"]) == memberId);
			if (member == null)
				return fail(404, "no member " + memberId);
			if (me == null || J.num(me["cro"]) >= J.num(member["cro"]) || (!kick && J.num(J.val(role)) < J.num(me["cro"])))
				return fail(403, "not allowed");
			if (kick)
			{
				roster.Remove(member);
				if (db.user(memberId) is JsonObject kicked)
				{
					state(kicked).Remove("clan");
					hub?.broadcast("NodeUpdate", new JsonObject { ["n"] = node(memberId, kicked) });
				}
				hub?.broadcast(SocketHub.eventName("LeaveClan") + ":" + J.str(clan["ct"]), new JsonObject { ["ci"] = clanId, ["pid"] = memberId });
			}
			else
				member["cro"] = J.val(role);
			return ok(new JsonObject { ["c"] = refreshClan(clan).DeepClone() });
		}

		JsonObject clanByTag(string tag)
		{
			return db.Clans.Select(c => c.Value as JsonObject).FirstOrDefault(c => string.Equals(J.str(c?["ct"]), tag, StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>CreateClan args (GUICreateClanDialog.createClanConfirm): pid, name, crowns, honor, level, clan name, description, country, required crowns, tag, banner colour, symbol, symbol colour.</summary>
		Reply createClan(string uid, JsonObject user, string[] args)
		{
			if (args.Length < 13)
				return fail(400, "CreateClan needs 13 args");
			int n = args.Length;
			string tag = args[n - 4];
			if (clanByTag(tag) != null)
				return fail(409, "tag taken");
			string id = "c" + (db.Clans.Count + 1);
			JsonObject p = pi(user);
			var clan = new JsonObject
			{
				["ci"] = id,
				["cn"] = args[5],
				["ct"] = tag,
				["cd"] = string.Join(",", args.Skip(6).Take(n - 12)),
				["c"] = args[n - 6],
				["crr"] = args[n - 5],
				["cbc"] = args[n - 3],
				["cic"] = args[n - 2],
				["cicc"] = args[n - 1],
				["ccr"] = p["cr"]?.DeepClone(),
				["ch"] = p["h"]?.DeepClone(),
				["m"] = "1",
				["roster"] = new JsonArray(new JsonObject
				{
					["pid"] = uid, ["pn"] = p["pn"]?.DeepClone(), ["cr"] = p["cr"]?.DeepClone(), ["h"] = p["h"]?.DeepClone(),
					["l"] = p["l"]?.DeepClone(), ["cro"] = J.val(J.str(dataFile("rules.json")?["clanLeaderRole"]) ?? "0"), ["dhs"] = "0",
				}),
			};
			db.Clans[id] = clan;
			state(user)["clan"] = new JsonObject
			{
				["cn"] = clan["cn"]?.DeepClone(), ["ct"] = tag, ["cbc"] = clan["cbc"]?.DeepClone(), ["cic"] = clan["cic"]?.DeepClone(),
				["cicc"] = clan["cicc"]?.DeepClone(), ["ch"] = clan["ch"]?.DeepClone(), ["ci"] = id,
			};
			hub?.broadcast("NodeUpdate", new JsonObject { ["n"] = node(uid, user) });
			return ok(new JsonObject { ["result"] = new JsonObject { ["ci"] = id } });
		}
	}
}
