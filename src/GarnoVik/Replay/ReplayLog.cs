/*
 * Wraps a replay's SimpleJSON tree and reads or writes it by its short keys. The getters pull
 * player, timing and result fields. saveReward, savePercentageDestroyed, saveAttackItems and
 * saveBattleCmdsSeq write the battle's outcome and recording into "bi". getAttackItems and
 * getBattleCMDSeq rebuild the recorded items and commands for playback. Commands store an index
 * into the item list, so both must be saved and read together, in the same order.
 */
using System.Collections.Generic;
using SimpleJSON;

namespace GarnoVik.Replay
{
	/// <summary>
	/// A battle's replay as JSON: "i" id, "s" state, "ex" expiry, "ai" attacker ("pi" player info,
	/// "clan"), "dgs" defender game state, "bi" battle info ("ts" start/complete times, "r" loot,
	/// "d" fraction destroyed, "ai" attack items, "sq" commands, "cr" crown changes). The short
	/// replay is the same without "bi"."sq".
	/// </summary>
	public class ReplayLog : IShortReplayLog
	{
		public enum State
		{
			Seen,
			NotSeen,
			Alert
		}

		/// <summary>
		/// getReplayData returns this same node, so the save methods change what every holder of
		/// that node sees.
		/// </summary>
		private JSONNode data;

		public ReplayLog(JSONNode data)
		{
			this.data = data;
		}

		public JSONNode getReplayData() { return data; }
		public string getReplayID() { return data["i"].Value; }
		/// <summary>
		/// In SimpleJSON a missing key reads as a lazy node that compares equal to null, so this is
		/// false for short replays, which lack "sq".
		/// </summary>
		public bool isLongReplay() { return data["bi"]["sq"] != null; }
		public double getExpireTime() { return data["ex"].AsDouble; }
		public double getBattleStartTime() { return data["bi"]["ts"]["st"].AsDouble; }
		public double getBattleCompleteTime() { return data["bi"]["ts"]["ct"].AsDouble; }
		public float getBattlePercentage() { return data["bi"]["d"].AsFloat; }
		public int getAttackerMana() { return data["ai"]["pi"]["ma"].AsInt; }

		/// <summary>
		/// Stored as the enum's int: 0 is Seen, 1 NotSeen, 2 Alert; a missing "s" reads as 0 and
		/// therefore as Seen.
		/// </summary>
		public State getState() { return (State)data["s"].AsInt; }
		public void setState(State state) { data["s"].AsInt = (int)state; }

		public void getCrownsBattleDiff(out int defenderDiff, out int attackerDiff)
		{
			// The defender's change comes from "cr"."d" and the attacker's from "cr"."a"; missing
			// values read as 0.
			defenderDiff = data["bi"]["cr"]["d"].AsInt;
			attackerDiff = data["bi"]["cr"]["a"].AsInt;
		}

		public string getAttackerName() { return data["ai"]["pi"]["pn"].Value; }
		public int getAttackerLevel() { return data["ai"]["pi"]["l"].AsInt; }
		public int getAttackerHonor() { return data["ai"]["pi"]["h"].AsInt; }
		public int getAttackerCrowns() { return data["ai"]["pi"]["cr"].AsInt; }
		public string getAttackerID() { return data["ai"]["pi"]["pid"].Value; }
		public ClanInfo getAtkClanInfo() { return GameStateVP400.getGameStateClanInfo(data["ai"]["clan"]); }

		public string getDefenderName() { return data["dgs"]["pi"]["pn"].Value; }
		public int getDefenderLevel() { return data["dgs"]["pi"]["l"].AsInt; }
		public int getDefenderHonor() { return data["dgs"]["pi"]["h"].AsInt; }
		public int getDefenderCrowns() { return data["dgs"]["pi"]["cr"].AsInt; }
		public string getDefenderID() { return data["dgs"]["pi"]["pid"].Value; }
		public ClanInfo getDefClanInfo() { return GameStateVP400.getGameStateClanInfo(data["dgs"]["clan"]); }

		public void saveReward(int gold, int food, int stones)
		{
			// Assigning through SimpleJSON keys that do not exist yet creates them, so this works
			// on a replay without an "r" object.
			data["bi"]["r"]["g"].AsInt = gold;
			data["bi"]["r"]["f"].AsInt = food;
			data["bi"]["r"]["s"].AsInt = stones;
		}

		public void savePercentageDestroyed(float fraction)
		{
			// Stored as given, and getBattlePercentage returns the same value unchanged.
			data["bi"]["d"].AsFloat = fraction;
		}

		/// <summary>
		/// Stores the attack items of the battle in their order, since the recorded commands refer
		/// to them by index.
		/// </summary>
		public void saveAttackItems()
		{
			// Reads the live battle's attack manager, so this must run while the BattleMap
			// instance still holds this battle's items.
			IList<AttackItem> items = SingletonMono<BattleMap>.Instance.getAttackManager().getAttackItems().getItems();
			JSONArray itemsN = new JSONArray();
			for (int i = 0; i < items.Count; i++)
			{
				JSONNode itemN = new JSONClass();
				TID itemTID = items[i].getAttackItemTID();
				// "t" holds the item kind and "h" holds 1 if the item had spawned, otherwise 0. A
				// squad nests its units under "u", while other items store their own "i", "l" and
				// "c".
				itemN["t"].AsInt = (int)itemTID;
				itemN["h"].AsInt = items[i].getHasSpawn() ? 1 : 0;
				if (itemTID == TID.TID_ATTACK_ITEM_SQUAD)
				{
					JSONArray unitsN = new JSONArray();
					IList<UnitItem> unitItems = ((SquadItem)items[i]).getUnitItems();
					for (int j = 0; j < unitItems.Count; j++)
					{
						unitsN.Add(getUnitItemNode(unitItems[j].getTID(), unitItems[j].getLevel(), unitItems[j].getSpawnCount()));
					}
					itemN["u"] = unitsN;
				}
				else
				{
					itemN["i"].AsInt = (int)items[i].getTID();
					itemN["l"].AsInt = items[i].getLevel();
					itemN["c"].AsInt = items[i].getSpawnCount();
				}
				itemsN.Add(itemN);
			}
			data["bi"]["ai"] = itemsN;
		}

		private JSONNode getUnitItemNode(TID tid, int level, int spawnCount)
		{
			JSONNode n = new JSONClass();
			n["i"].AsInt = (int)tid;
			n["l"].AsInt = level;
			n["c"].AsInt = spawnCount;
			return n;
		}

		/// <summary>
		/// Rebuilds the recorded attack items; each unit item holds the units that were spawned in
		/// the battle, already counted as spawned.
		/// </summary>
		public IList<AttackItem> getAttackItems(AttackItems attackItems)
		{
			// Walks the items in their saved order, so each rebuilt item keeps the index that
			// recorded commands use.
			JSONArray itemsN = data["bi"]["ai"].AsArray;
			IList<AttackItem> items = new List<AttackItem>(itemsN.Count);
			for (int i = 0; i < itemsN.Count; i++)
			{
				JSONNode itemN = itemsN[i];
				AttackItem item = null;
				switch ((TID)itemN["t"].AsInt)
				{
					case TID.TID_ATTACK_ITEM_UNIT:
						item = createUnitItem(itemN);
						break;
					case TID.TID_ATTACK_ITEM_SPELL:
						// A spell is rebuilt from its TID and level; its saved count is not read.
						item = new SpellItem(BaseModel<SpellModel>.getByTID((TID)itemN["i"].AsInt, itemN["l"].AsInt), attackItems);
						break;
					case TID.TID_ATTACK_ITEM_SQUAD:
						JSONArray unitsN = itemN["u"].AsArray;
						IList<UnitItem> unitItems = new List<UnitItem>(unitsN.Count);
						for (int j = 0; j < unitsN.Count; j++)
						{
							unitItems.Add(createUnitItem(unitsN[j]));
						}
						item = new SquadItem(unitItems);
						break;
				}
				// Restores the spawned flag from "h", where 1 means true and anything else means
				// false.
				item.setSpawn(itemN["h"].AsInt == 1);
				items.Add(item);
			}
			return items;
		}

		private UnitItem createUnitItem(JSONNode unitN)
		{
			int count = unitN["c"].AsInt;
			UnitItem unitItem = new UnitItem(new int[count], BaseModel<UnitModel>.getByTID((TID)unitN["i"].AsInt, unitN["l"].AsInt));
			for (int i = 0; i < count; i++)
			{
				// Spawning count times marks every recorded unit as spawned; for example, "c" 3
				// makes three spawn calls.
				unitItem.spawn();
			}
			return unitItem;
		}

		public void saveBattleCmdsSeq(IList<BattleCMD> battleCmds)
		{
			JSONArray seq = new JSONArray();
			for (int i = 0; i < battleCmds.Count; i++)
			{
				JSONNode cmdN = new JSONClass();
				// "i" is the index of the attack item the command used; the cell and the time
				// stamp are stored beside it.
				cmdN["i"].AsInt = battleCmds[i].atkItemIndx;
				cmdN["x"].AsInt = battleCmds[i].cell.x;
				cmdN["y"].AsInt = battleCmds[i].cell.y;
				cmdN["t"].AsDouble = battleCmds[i].timeStamp;
				seq.Add(cmdN);
			}
			// Writing "sq" is what makes isLongReplay true for this log.
			data["bi"]["sq"] = seq;
		}

		/// <summary>
		/// Returns the commands in their stored order, each pointing by index into the list from
		/// getAttackItems.
		/// </summary>
		public IList<BattleCMD> getBattleCMDSeq()
		{
			JSONArray seq = data["bi"]["sq"].AsArray;
			IList<BattleCMD> battleCmds = new List<BattleCMD>(seq.Count);
			for (int i = 0; i < seq.Count; i++)
			{
				BattleCMD cmd = new BattleCMD();
				cmd.atkItemIndx = seq[i]["i"].AsInt;
				cmd.cell = new Point(seq[i]["x"].AsInt, seq[i]["y"].AsInt);
				cmd.timeStamp = seq[i]["t"].AsDouble;
				battleCmds.Add(cmd);
			}
			return battleCmds;
		}
	}
}
