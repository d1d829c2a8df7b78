using GarnoVik.Ai.TPS;

/// <summary>
/// When a unit's path search may stop: at a building it can attack from the side reached, or, for
/// ranged units, at a cell within their range of it.
/// </summary>
public interface IUnitSearchTerminationPolices
{
	bool satisfiesBuilding(NavGrid grid, Building building, int height, int width, bool includeCorners, Side sides);

	bool takeAccountRanges();

	bool satisfiesRange(int range);
}
