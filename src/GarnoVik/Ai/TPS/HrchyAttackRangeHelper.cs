using UnityEngine;
using System.Collections.Generic;
using System;

namespace GarnoVik.Ai.TPS
{
	/// <summary>
	/// Builds per-building attack-range maps on the hierarchical grid and groups each range's cells
	/// into packages split by walls or blocked cells.
	/// </summary>
	public class HrchyAttackRangeHelper
	{
		/// <summary>
		/// Package id used when a range has no blocked cells and so forms one unbroken package.
		/// </summary>
		public const byte ID_OF_ONLY_ONE_RANGE_PACKAGE = 0;
		private const int archerRangeFAKE = 1;
		
		// Build the Package filling rangeHrchCellToBuildings dictionary
		private IDictionary<int, Dictionary <int, RangePackage> > buildingToRangePacks;
		
		public HrchyAttackRangeHelper ()
		{
			buildingToRangePacks = new Dictionary<int, Dictionary <int, RangePackage>> ();
		}
		
		public void fillRange (IList<Building> buildings, TacticalPositionSystem TPS)
		{
			// We have to start from the longest range available so we can 
			// overlap shorter ranges to fill in the complete range space
			List<CombatCombination.CombatData> allCombatDataUnitVSBUilding = TPS.getCombatCombination ().getUnitVsBuildingCombatData ();
			// Sorted descending so longer ranges are painted first and shorter ones overwrite them
			// where they fall inside.
			allCombatDataUnitVSBUilding.Sort (new CombatCombination.CombatData.DesendingSortComp ());
			for (int i = 0; i < allCombatDataUnitVSBUilding.Count; ++i) {
				// Ranges of 4 or less are left out of the map.
				if (allCombatDataUnitVSBUilding [i].ownerRange <= 4) {
					continue;
				}
				for (int j = 0; j < buildings.Count; ++j) {
					TID tid = buildings [j].buildingModel.TID;
					// Walls and army camps get no range entries.
					if (tid == TID.TID_BUILDING_WALL || tid == TID.TID_BUILDING_ARMY_CAMP) {
						continue;
					}
					process (buildings [j], true, allCombatDataUnitVSBUilding [i]);
				}
			}
		}
		
		private void process (Building building, bool isFillingRange, CombatCombination.CombatData unitVSBuildingCombatData)
		{
			IDictionary<Point, List<Building>> rangeHrchCellToBuildings = building.battleMap.map.rangeHrchCellToBuildings;
			Grid navigationGrid = building.battleMap.map.hrchyNavGrid;
			Grid rangeGrid = building.battleMap.map.hrchyRangeGrid; 
			TacticalPositionSystem tps = building.battleMap.getTPS ();
			
			Point blockingPivotCell = building.getBlockingPivotCell ();
			// Grid index of the pivot cell, added to each normalized index to move the range shape
			// onto this building.
			int offsetFirstIndx = GridExtensions.cellToIndx (building.getBlockingPivotCell (), Constants.BATTLE_MAP_GRID_SPACE);
			Point positionCell = new Point ();
			IList<Point> hrchCellOverlaps = new List<Point> ();
			IList<Point> completedHrchCellToRangePackage = new List<Point> ();
			IList<Point> blockedHrchCells = new List<Point> ();
			Point centerCellInHrchGridSpace = GridExtensions.gridSpaceToGridSpace (building.getBlockingCenterCell (), Constants.BATTLE_MAP_GRID_SPACE,
				Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
			int rangeCode = building.buildingModel.TID.getRangeCodeOf (unitVSBuildingCombatData.ownerRange);
			IList<PointMetadata> cellsInRange = tps.retrieveNormalizedPoints (unitVSBuildingCombatData.ownerSize,
			                                       unitVSBuildingCombatData.ownerRange, building.cellsCollW);
			for (int i = 0, isize = cellsInRange.Count; i < isize; ++i) {
				GridExtensions.indxToCell (ref positionCell, cellsInRange [i].normalizedIndx + offsetFirstIndx, Constants.BATTLE_MAP_GRID_SPACE);
				// Squared distance, so 2500 cuts off cells 50 or more cells from the pivot.
				if (positionCell.distSq (blockingPivotCell) >= 2500) {
					// Important: skip range beyond max range!
					continue;
				}
				Point hrchCell = GridExtensions.gridSpaceToGridSpace (positionCell, Constants.BATTLE_MAP_GRID_SPACE,
					Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
				if (!GridExtensions.validCell (hrchCell.x, hrchCell.y, rangeGrid.nCols, rangeGrid.nRows)) {
					continue;
				}
				// Every hierarchical cell reached on the grid is recorded as one of the package's
				// candidate cells.
				if (!completedHrchCellToRangePackage.Contains (hrchCell)) {
					completedHrchCellToRangePackage.Add (hrchCell);
				}
				int rangeValue = rangeGrid.getValue (hrchCell.x, hrchCell.y);
				int rangeValueRange = TIDExtensions.getRangeOfRangeCode (rangeValue);
				if (isFillingRange) {
					// Zero means no range painted yet; a smaller range than the one stored wins
					// the cell outright.
					if (rangeValue == 0
						|| unitVSBuildingCombatData.ownerRange < rangeValueRange) {
						// Single empty cell or cell with a range value with greater range than the
						// current building being process:
						// Set current range and replace the building
						addRangeTIDAndBuilding (rangeGrid, rangeHrchCellToBuildings, rangeCode, hrchCell, building);
						fillFromHrchCellToHrchCellCenter (rangeGrid, rangeHrchCellToBuildings,
						                                 hrchCellOverlaps, rangeCode, hrchCell, centerCellInHrchGridSpace, building);
					} else {
						// Add overlap range for buildings that share one or more ranges
						bool alreadyIsOverlaidRange = TIDExtensions.isOverlapRangeCode (rangeValue);
						int idSingleBuildingInRangeCell = -1;
						// Looks up the cell's buildings only when it is not yet an overlap, where
						// it expects a single owner.
						if (!alreadyIsOverlaidRange && rangeHrchCellToBuildings [hrchCell].Count == 1) {
							idSingleBuildingInRangeCell = rangeHrchCellToBuildings [hrchCell] [0].getID ();
						}
						// An overlap is marked only when the cell is already shared or owned by a
						// different building; a building never overlaps itself.
						if (alreadyIsOverlaidRange || (idSingleBuildingInRangeCell != -1 && idSingleBuildingInRangeCell != building.getID ())) {
							setOverlapRangeAndAddBuilding (rangeGrid, rangeHrchCellToBuildings,
							                               hrchCellOverlaps, hrchCell, building, unitVSBuildingCombatData.ownerRange);
						}
					}
					

					// Walls and blocked cells are gathered so the package can be split at them.
					TID tid = (TID)navigationGrid.getValue (hrchCell.x, hrchCell.y);
					if (PathFinderExtensions.isTid (TID.TID_BUILDING_WALL, tid) || PathFinderExtensions.isTid (TID.TID_BLOCKED, tid)) {
						if (!blockedHrchCells.Contains (hrchCell)) {
							blockedHrchCells.Add (hrchCell);
						}
					}
					// Fills the line from this cell towards the building centre so no gaps are
					// left inside the range.
					fillFromHrchCellToHrchCellCenter (rangeGrid, rangeHrchCellToBuildings,
					                                 hrchCellOverlaps, rangeCode, hrchCell, centerCellInHrchGridSpace, building);
				}
			}

			// No package is made when no cells were reached, or when the count of reached cells
			// equals the count of overlap cells.
			if (isFillingRange && completedHrchCellToRangePackage.Count != 0 
			    && completedHrchCellToRangePackage.Count != hrchCellOverlaps.Count) {
				createRangePackage (hrchCellOverlaps, completedHrchCellToRangePackage, blockedHrchCells, building, unitVSBuildingCombatData.ownerRange);
			}
		}
		
		/// <summary>
		/// Adds the range the TID and building.
		/// </summary>
		/// <param name="hrchyRangeGrid">Hrchy range grid.</param>
		/// <param name="rangeHrchCellToBuildings">Range hrch cell to buildings.</param>
		/// <param name="rangeCode">Range code.</param>
		/// <param name="hrchCell">Hrch cell.</param>
		/// <param name="building">Building.</param>
		private void addRangeTIDAndBuilding (Grid hrchyRangeGrid, IDictionary <Point, List<Building>> rangeHrchCellToBuildings,
		                                           int rangeCode, Point hrchCell, Building building)
		{
			hrchyRangeGrid.setValue (hrchCell.x, hrchCell.y, rangeCode);
			if (!rangeHrchCellToBuildings.ContainsKey (hrchCell)) {
				var newBuildings = new List<Building> (1) { building };
				rangeHrchCellToBuildings.Add (hrchCell, newBuildings);
			} else {
				// Not allow building to overlapped itself:
				rangeHrchCellToBuildings [hrchCell].Clear ();
				rangeHrchCellToBuildings [hrchCell].Add (building);
			}
		}
		
		/// <summary>
		/// Sets the overlap range and add building.
		/// </summary>
		/// <param name="rangeHrchCellToBuildings">Range hrch cell to buildings.</param>
		/// <param name="hrchCellOverlaps">Hrch cell overlaps.</param>
		/// <param name="hrchCell">Hrch cell.</param>
		/// <param name="building">Building.</param>
		private void setOverlapRangeAndAddBuilding (Grid grid, IDictionary <Point, List<Building>> rangeHrchCellToBuildings,
		                                            IList<Point> hrchCellOverlaps, Point hrchCell, Building building, int range)
		{
			// The code combines the range with an overlap flag, so a later read still yields the
			// range.
			int overlapRangeCode = TIDExtensions.getOverlapRangeCode (range);
			grid.setValue (hrchCell.x, hrchCell.y, overlapRangeCode);
			if (!rangeHrchCellToBuildings [hrchCell].Contains (building)) {
				rangeHrchCellToBuildings [hrchCell].Add (building);
			}
				
			if (!hrchCellOverlaps.Contains (hrchCell)) {
				hrchCellOverlaps.Add (hrchCell);
			}
		}
		
		/// <summary>
		/// Fills from hierarchical cell to hierarchical cell center
		/// </summary>
		/// <param name="hrchyRangeGrid">Hrchy range grid.</param>
		/// <param name="rangeHrchCellToBuildings">Range hrch cell to buildings.</param>
		/// <param name="hrchCellOverlaps">Hrch cell overlaps.</param>
		/// <param name="rangeCode">Range code.</param>
		/// <param name="hrchCell">Hrch cell.</param>
		/// <param name="centerHrchCell">Center hrch cell.</param>
		/// <param name="building">Building.</param>
		private void fillFromHrchCellToHrchCellCenter (Grid hrchyRangeGrid, IDictionary <Point, List<Building>> rangeHrchCellToBuildings,
		                                              IList<Point> hrchCellOverlaps, int rangeCode, Point hrchCell, Point centerHrchCell,
		                                              Building building)
		{
			int diffX = hrchCell.x - centerHrchCell.x;
			int diffY = hrchCell.y - centerHrchCell.y;
			// Steps one cell at a time, diagonally while both deltas are nonzero; e.g. from (5,2)
			// to centre (2,2) it visits (4,2), (3,2), (2,2).
			while (Mathf.Abs (diffX) > 0 || Mathf.Abs (diffY) > 0) {
				if (diffX < 0) {
					hrchCell.x++;
				} else if (diffX > 0) {
					hrchCell.x--;
				}
				if (diffY < 0) {
					hrchCell.y++;
				} else if (diffY > 0) {
					hrchCell.y--;
				}
				int cellRangeCodeValue = hrchyRangeGrid.getValue (hrchCell.x, hrchCell.y);
				int cellRangeCodeValueRange = TIDExtensions.getRangeOfRangeCode (cellRangeCodeValue);
				int rangeCodeValueRage = TIDExtensions.getRangeOfRangeCode (rangeCode);
				// Same rule as in process: empty cells and longer stored ranges are overwritten.
				if (cellRangeCodeValue == 0 || rangeCodeValueRage < cellRangeCodeValueRange) {
					addRangeTIDAndBuilding (hrchyRangeGrid, rangeHrchCellToBuildings, rangeCode, hrchCell, building);
				} else {
					// Non-range values such as other grid codes are left untouched.
					if (TIDExtensions.isRangeCode (cellRangeCodeValue)) {
						bool alreadyIsOverlaidRange = TIDExtensions.isOverlapRangeCode (cellRangeCodeValue);
						int idSingleBuildingInRangeCell = -1;
						if (!alreadyIsOverlaidRange && rangeHrchCellToBuildings [hrchCell].Count == 1) {
							idSingleBuildingInRangeCell = rangeHrchCellToBuildings [hrchCell] [0].getID ();
						}
						if (alreadyIsOverlaidRange || (idSingleBuildingInRangeCell != -1 && idSingleBuildingInRangeCell != building.getID ())) {
							setOverlapRangeAndAddBuilding (hrchyRangeGrid, rangeHrchCellToBuildings,
							                               hrchCellOverlaps, hrchCell, building, rangeCodeValueRage);
						}
					}
				}
				diffX = hrchCell.x - centerHrchCell.x;
				diffY = hrchCell.y - centerHrchCell.y;
			}
		}
		
		/// <summary>
		/// Creates the planar attack range package.
		/// </summary>
		/// <param name="planarBuildingHrchSpace">Planar building hrch space.</param>
		/// <param name="building">Building.</param>
		/// <returns>The planar attack range package.</returns>
		private void createRangePackage (IList<Point> hrchCellOverlaps, IList<Point> possibleHrchCells, IList<Point> blocks, 
		                                  Building building, int range)
		{
			RangePackage rangePackage = null;
			Dictionary<int, RangePackage> rangeCodeToRangePackage = null;
			// Each building keeps one package per range; a range already packaged is kept and this
			// call adds nothing.
			if (buildingToRangePacks.TryGetValue (building.getID (), out rangeCodeToRangePackage)) {
				if (!rangeCodeToRangePackage.TryGetValue (range, out rangePackage)) {
					// healthy number of point info for allocation of memory: get total vs error against overlap conflicts
					rangePackage = new RangePackage (possibleHrchCells.Count - blocks.Count);
					rangeCodeToRangePackage.Add (range, rangePackage);
				} else {
					return;
				}
			} else {
				// healthy number of point info for allocation of memory: get total vs error against overlap conflicts
				rangePackage = new RangePackage (possibleHrchCells.Count - blocks.Count);
				
				rangeCodeToRangePackage = new Dictionary<int, RangePackage> (){{range, rangePackage}};
				buildingToRangePacks.Add (building.getID (), rangeCodeToRangePackage);
			}

			if (blocks.Count == 0) {
				// To build is empty
				for (int i = 0; i < possibleHrchCells.Count; ++i) {
					rangePackage.addPoint (possibleHrchCells [i], ID_OF_ONLY_ONE_RANGE_PACKAGE);
				}
			} else {
				// Walking starts at the first free cell after the first block, so a package id
				// never begins in the middle of a run.
				Point firstFilledPoint = blocks [0];
				int indxC = 0;
				int indxCSize = possibleHrchCells.Count;
				bool foundFirstFilledPoint = false;
				for (; indxC < indxCSize; ++indxC) {
					if (!foundFirstFilledPoint) {
						// Find starting indx
						foundFirstFilledPoint = firstFilledPoint.x == possibleHrchCells [indxC].x 
							&& firstFilledPoint.y == possibleHrchCells [indxC].y;
					} else {
						// Also start from a free space (wall are free) since the next range algorithm needs that
						// ( (curr != blocked) && (prev == blocked) ) // same as consecutive blocks to form a tile
						if (!blocks.Contains (possibleHrchCells [indxC])) {
							break;
						}
					}
				}
				// Found a free space after filled point, or none to reset loop
				if (indxC == indxCSize) {
					indxC = 0;
				}

				int blocksFound = 0;
				int currIDRangePacakge = 1;
				int size = indxCSize;
				int blocksCount = blocks.Count;
				// Walks every candidate cell once, wrapping round the list as a ring.
				while (size-- > 0) {
					bool contains = blocks.Contains (possibleHrchCells [indxC]);
					if (contains) {
						blocksFound++;
						// After the last block the id goes back to 1, so the final run joins the
						// first one across the wrap.
						if (blocksFound == blocksCount) {
							currIDRangePacakge = 1;
						} else {
							int indxNextCellAfterConsecutiveBlocks = indxC + 1;
							if (indxNextCellAfterConsecutiveBlocks == indxCSize) {
								indxNextCellAfterConsecutiveBlocks = 0;
							}
							int indxPrevCellAfterConsecutiveBlocks = indxC - 1;
							if (indxPrevCellAfterConsecutiveBlocks == -1) {
								indxPrevCellAfterConsecutiveBlocks = indxCSize - 1;
							}
							// A new id starts when a block follows another block or when the cells
							// on either side of it are not neighbours, which breaks the run.
							if (blocks.Contains (possibleHrchCells [indxPrevCellAfterConsecutiveBlocks]) 
								|| !possibleHrchCells [indxPrevCellAfterConsecutiveBlocks].isNeighbourOf (possibleHrchCells [indxNextCellAfterConsecutiveBlocks])) { 
								currIDRangePacakge++;
							}
						}
					} else {
						// Blocked cells get no point, so they belong to no package.
						rangePackage.addPoint (possibleHrchCells [indxC], (byte)currIDRangePacakge);
					}
					indxC++;
					if (indxC == indxCSize) {
						indxC = 0;
					}
				}
			}
		}
		
		public IDictionary<int, Dictionary<int, RangePackage>> getBuildingToRangePack ()
		{
			return buildingToRangePacks;
		}
		

		public void clear ()
		{
			buildingToRangePacks.Clear ();
		}
		
		public void onGUI ()
		{
			
		}
		
		#region NestedType
		/// <summary>
		/// Map from hierarchical cell to the id of the package it belongs to.
		/// </summary>
		public class RangePackage
		{
			private IDictionary<Point, byte> hrchPointToID;

			public Color colorDebug;

			public RangePackage (int nPoints)
			{
				hrchPointToID = new Dictionary<Point, byte> (nPoints);
				// Random colour used only to tell packages apart when drawn.
				colorDebug = ColorExtensions.getRandomColor ();
			}

			public void addPoint (Point newPoint, byte id)
			{
				// Dictionary.Add throws if the point is already present.
				hrchPointToID.Add (newPoint, id);
			}

			public void removePoint (Point newPoint)
			{
				hrchPointToID.Remove (newPoint);
			}

			public byte getPackID (Point p)
			{
				// Throws KeyNotFoundException if the point is absent; tryGetPackID returns 255
				// instead.
				return hrchPointToID [p];
			}

			public byte tryGetPackID (Point p)
			{
				byte outValue = 0;
				if (hrchPointToID.TryGetValue (p, out outValue)) {
					return outValue;
				}
				return 255;
			}

			public byte setPackID (Point p, byte id)
			{
				return hrchPointToID [p] = id;
			}

			public bool containsPoint (Point p)
			{
				return hrchPointToID.ContainsKey (p);
			}

			public bool tryGetValue (Point p, out byte id)
			{
				return hrchPointToID.TryGetValue (p, out id);
			}

			public ICollection<Point> getPoints ()
			{
				return hrchPointToID.Keys;
			}

			public ICollection<byte> getPackages ()
			{
				return hrchPointToID.Values;
			}
		}
		#endregion
	}
}
