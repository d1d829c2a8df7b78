/// <summary>
/// Which entities an effect reaches: units, units and buildings, or all.
/// </summary>
public enum AffectToEntities
{
	Unit,
	UnitAndBuilding,
	ALL
}
