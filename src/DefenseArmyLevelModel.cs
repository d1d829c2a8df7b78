using System;

/// <summary>
/// Housing space a defense army building has at a level (Name = the level).
/// </summary>
[Serializable]
public class DefenseArmyLevelModel : BaseModel<DefenseArmyLevelModel>
{
	public string Name;
	public int HousingSpace;

	/// <summary>
	/// How many units of the named kind fill the housing space.
	/// </summary>
	public int getMaxUnits(string unitName)
	{
		return HousingSpace / UnitModel.FindByName(unitName).HousingSpace;
	}
}
