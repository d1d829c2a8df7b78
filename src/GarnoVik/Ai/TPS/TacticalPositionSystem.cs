using System.Collections.Generic;
using Cocos2D;
using UnityEngine;

namespace GarnoVik.Ai.TPS
{
	/// <summary>
	/// Spots around targets from which units attack. For each unit size, range and target size the
	/// spots are worked out once, as offsets from the target's pivot cell: the outer ring of the cells
	/// within range, ordered around the target. A query picks, for one unit and one target, the free
	/// spot nearest the unit; a unit attacking from a spot locks it for the others.
	/// </summary>
	public class TacticalPositionSystem
	{
		private const string SIDES_KEY = "sides_from_attentionTarget";
		private const string SIDE_QUERY_KEY = "side_query";

		private BattleMap battleMap;
		private CombatCombination combatCombination = new CombatCombination();
		private HrchyAttackRangeHelper hrchyAttackRangeHelper = new HrchyAttackRangeHelper();
		private Dictionary<long, List<PointMetadata>> normalizedPoints = new Dictionary<long, List<PointMetadata>>();
		private List<Query> queries;
		private Dictionary<string, int> queryIDs;
		// target id -> spot index -> id of the unit holding it
		private Dictionary<int, Dictionary<int, int>> lockedSpots = new Dictionary<int, Dictionary<int, int>>();
		// unit id -> target id and spot index of the spot last chosen for it
		private Dictionary<int, KeyValuePair<int, int>> unitSpots = new Dictionary<int, KeyValuePair<int, int>>();
		private Dictionary<string, CCBezierConfig> bezierConfigs = new Dictionary<string, CCBezierConfig>();

		public TacticalPositionSystem(BattleMap battleMap)
		{
			this.battleMap = battleMap;
		}

		/// <summary>
		/// Queries are made on first request, so an id handed out stays valid for the whole game.
		/// </summary>
		public void initQueryLibrary()
		{
			if (queries == null)
			{
				queries = new List<Query>();
				queryIDs = new Dictionary<string, int>();
			}
		}

		public int getQueryID(string queryName)
		{
			initQueryLibrary();
			int id;
			if (!queryIDs.TryGetValue(queryName, out id))
			{
				Query q = new Query();
				q.genericShortDic[SIDES_KEY] = (short)Side.ALL;
				q.genericShortDic[SIDE_QUERY_KEY] = (short)(queryName.Contains("_Side_") ? 1 : 0);
				id = queries.Count;
				queries.Add(q);
				queryIDs.Add(queryName, id);
			}
			return id;
		}

		public Query getQuery(int queryID)
		{
			return queries[queryID];
		}

		public void generateTacPoints(IList<UnitModel> unitModels, IList<BuildingModel> buildingModels)
		{
			for (int i = 0; i < unitModels.Count; i++)
			{
				if (unitModels[i] != null)
				{
					combatCombination.addUnitVsBuilding(unitModels[i].AttackRange, unitModels[i].Width);
				}
			}
			List<CombatCombination.CombatData> data = combatCombination.getUnitVsBuildingCombatData();
			for (int i = 0; i < data.Count; i++)
			{
				for (int j = 0; j < buildingModels.Count; j++)
				{
					retrieveNormalizedPoints(data[i].ownerSize, data[i].ownerRange, buildingModels[j].BuildingW);
				}
			}
		}

		public CombatCombination getCombatCombination()
		{
			return combatCombination;
		}

		public HrchyAttackRangeHelper getHrchAttackRangeHelper()
		{
			return hrchyAttackRangeHelper;
		}

		/// <summary>
		/// The spots from which an ownerSize unit with the given range reaches a square targetSize
		/// footprint, ordered around it.
		/// </summary>
		public IList<PointMetadata> retrieveNormalizedPoints(int ownerSize, int ownerRange, int targetSize)
		{
			ownerSize = Mathf.Max(ownerSize, 1);
			ownerRange = Mathf.Max(ownerRange, 0);
			long key = ((long)ownerSize << 40) | ((long)ownerRange << 20) | (long)targetSize;
			List<PointMetadata> ring;
			if (normalizedPoints.TryGetValue(key, out ring))
			{
				return ring;
			}
			ring = new List<PointMetadata>();
			int reach = ownerRange + ownerSize + 1;
			for (int dy = -reach; dy <= targetSize + reach; dy++)
			{
				for (int dx = -reach; dx <= targetSize + reach; dx++)
				{
					if (!reaches(dx, dy, ownerSize, ownerRange, targetSize) || overlaps(dx, dy, ownerSize, targetSize))
					{
						continue;
					}
					if (!reaches(dx - 1, dy, ownerSize, ownerRange, targetSize) || !reaches(dx + 1, dy, ownerSize, ownerRange, targetSize)
						|| !reaches(dx, dy - 1, ownerSize, ownerRange, targetSize) || !reaches(dx, dy + 1, ownerSize, ownerRange, targetSize))
					{
						Point offset = new Point(dx, dy);
						ring.Add(new PointMetadata(offset, SideExtensions.sideOf(offset + new Point(ownerSize / 2, ownerSize / 2), targetSize, targetSize)));
					}
				}
			}
			float c = targetSize * 0.5f - ownerSize * 0.5f;
			ring.Sort((a, b) => Mathf.Atan2(a.offset.y - c, a.offset.x - c).CompareTo(Mathf.Atan2(b.offset.y - c, b.offset.x - c)));
			normalizedPoints.Add(key, ring);
			return ring;
		}

		private static bool reaches(int dx, int dy, int ownerSize, int range, int targetSize)
		{
			return TileUtils.insideRangeEllipse(dx, dy, ownerSize, ownerSize, 0, 0, targetSize, targetSize, range, Comparation.lessOrEqual);
		}

		private static bool overlaps(int dx, int dy, int ownerSize, int targetSize)
		{
			return dx < targetSize && dx + ownerSize > 0 && dy < targetSize && dy + ownerSize > 0;
		}

		private static Point pivotOf(BattleMapGameEntity target)
		{
			Building b = target as Building;
			return b != null ? b.getBlockingPivotCell() : target.cell;
		}

		public Point getCellOf(PointMetadata spot, BattleMapGameEntity target)
		{
			return pivotOf(target) + spot.offset;
		}

		/// <summary>
		/// The free spot around the target, nearest the owner, from which the owner can attack it; null
		/// when there is none. A side query only takes spots on the sides set in its
		/// "sides_from_attentionTarget".
		/// </summary>
		public PointMetadata query(int queryID, BattleMapGameEntity owner, BattleMapGameEntity target)
		{
			Query q = getQuery(queryID);
			Side sides = q.genericShortDic[SIDE_QUERY_KEY] != 0 ? (Side)q.genericShortDic[SIDES_KEY] : Side.ALL;
			Unit unit = owner as Unit;
			CombatRangeBehavior range = unit != null ? unit.convatRangeBehavior : null;
			Point pivot = pivotOf(target);
			NavGrid grid = battleMap.map.navGrid;
			Dictionary<int, int> locks;
			lockedSpots.TryGetValue(target.getID(), out locks);

			IList<PointMetadata> ring = retrieveNormalizedPoints(owner.cellsCollW, range != null ? range.attackRange : 1, target.cellsCollW);
			PointMetadata best = null;
			int bestDist = int.MaxValue;
			for (int i = 0; i < ring.Count; i++)
			{
				PointMetadata spot = ring[i];
				if ((spot.side & sides) == 0)
				{
					continue;
				}
				int holder;
				if (locks != null && locks.TryGetValue(spot.normalizedIndx, out holder) && holder != owner.getID())
				{
					continue;
				}
				Point cell = pivot + spot.offset;
				if (!GridExtensions.footprintFits(grid, cell.x, cell.y, owner.cellsCollH, owner.cellsCollW, null))
				{
					continue;
				}
				if (range != null && !range.isTargetAttackable(cell, owner.cellsCollW, owner.cellsCollH, pivot, target.cellsCollW, target.cellsCollH))
				{
					continue;
				}
				int d = cell.distSq(owner.cell);
				if (d < bestDist)
				{
					bestDist = d;
					best = spot;
				}
			}
			if (best != null)
			{
				unitSpots[owner.getID()] = new KeyValuePair<int, int>(target.getID(), best.normalizedIndx);
			}
			return best;
		}

		/// <summary>
		/// A new unit holds no spot.
		/// </summary>
		public void generateUnitPointStates(BattleMapGameEntity unit)
		{
			unitSpots.Remove(unit.getID());
		}

		/// <summary>
		/// Locking takes the spot last chosen for the unit around this target; unlocking frees every spot
		/// the unit holds around it.
		/// </summary>
		public void setPointStateOfTarget(Unit unit, BattleMapGameEntity target, byte state)
		{
			int unitID = unit.getID();
			int targetID = target.getID();
			Dictionary<int, int> locks;
			if (state == (byte)TPointState.POINT_STATE_LOCK)
			{
				KeyValuePair<int, int> spot;
				if (unitSpots.TryGetValue(unitID, out spot) && spot.Key == targetID)
				{
					if (!lockedSpots.TryGetValue(targetID, out locks))
					{
						locks = new Dictionary<int, int>();
						lockedSpots.Add(targetID, locks);
					}
					locks[spot.Value] = unitID;
				}
			}
			else if (lockedSpots.TryGetValue(targetID, out locks))
			{
				List<int> held = new List<int>();
				foreach (KeyValuePair<int, int> kv in locks)
				{
					if (kv.Value == unitID)
					{
						held.Add(kv.Key);
					}
				}
				for (int i = 0; i < held.Count; i++)
				{
					locks.Remove(held[i]);
				}
			}
		}

		/// <summary>
		/// The arc a ballistic projectile flies for a cell displacement, relative to its start: raised
		/// by half its length times the projectile's HeightMult.
		/// </summary>
		public CCBezierConfig getBezierConfig(string projectileName, Point cellDelta)
		{
			string key = projectileName + cellDelta;
			CCBezierConfig config;
			if (bezierConfigs.TryGetValue(key, out config))
			{
				return config;
			}
			Vector2 end = TileUtils.convertCellInUnitDist(cellDelta);
			float heightMult = ProjectileModel.FindByName(projectileName).HeightMult;
			Vector2 lift = new Vector2(0f, end.magnitude * 0.5f * (heightMult > 0f ? heightMult : 1f));
			config = new CCBezierConfig();
			config.ControlPoint1 = end / 3f + lift;
			config.ControlPoint2 = end * (2f / 3f) + lift;
			config.EndPosition = end;
			Vector2 prev = Vector2.zero;
			for (int i = 1; i <= 10; i++)
			{
				Vector2 p = config.lerp(i / 10f, 0f, 0f);
				config.nPointsLen += (p - prev).magnitude;
				prev = p;
			}
			config.startAngleD = Mathf.Atan2(config.ControlPoint1.y, config.ControlPoint1.x) * Mathf.Rad2Deg;
			bezierConfigs.Add(key, config);
			return config;
		}

		public void clear()
		{
			lockedSpots.Clear();
			unitSpots.Clear();
			hrchyAttackRangeHelper.clear();
			combatCombination = new CombatCombination();
		}
	}
}
