/// <summary>
/// Holds a unit reference together with an isAtBuilding flag.
/// </summary>
public class UnitHolderInfo
{
	//Could be null
	public Unit unit;
	public bool isAtBuilding;

	public UnitHolderInfo(Unit u, bool isAtBuilding)
	{
		this.unit = u;
		this.isAtBuilding = isAtBuilding;
	}
}
