using System.Collections.Generic;

namespace GarnoVik.Ai.TPS
{
	/// <summary>
	/// The distinct (range, size) pairs of the units that may attack the buildings of a battle.
	/// </summary>
	public class CombatCombination
	{
		public class CombatData
		{
			public int ownerRange;
			public int ownerSize;

			public CombatData(int ownerRange, int ownerSize)
			{
				this.ownerRange = ownerRange;
				this.ownerSize = ownerSize;
			}

			/// <summary>
			/// Longest range first.
			/// </summary>
			public class DesendingSortComp : IComparer<CombatData>
			{
				public int Compare(CombatData a, CombatData b)
				{
					int c = b.ownerRange.CompareTo(a.ownerRange);
					return c != 0 ? c : b.ownerSize.CompareTo(a.ownerSize);
				}
			}
		}

		private List<CombatData> unitVsBuilding = new List<CombatData>();

		public void addUnitVsBuilding(int ownerRange, int ownerSize)
		{
			for (int i = 0; i < unitVsBuilding.Count; i++)
			{
				if (unitVsBuilding[i].ownerRange == ownerRange && unitVsBuilding[i].ownerSize == ownerSize)
				{
					return;
				}
			}
			unitVsBuilding.Add(new CombatData(ownerRange, ownerSize));
		}

		public List<CombatData> getUnitVsBuildingCombatData()
		{
			return unitVsBuilding;
		}
	}
}
