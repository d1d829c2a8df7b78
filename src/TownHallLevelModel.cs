using System;
using System.Reflection;

/// <summary>
/// What a town hall level allows (Name = the level): LevelReq is the player level needed to
/// upgrade the town hall to it, ActiveItem* the category costs of items that may be active at once,
/// and each further column, named after a building or trap (its Name without spaces), how many of
/// it may be built.
/// </summary>
[Serializable]
public class TownHallLevelModel : BaseModel<TownHallLevelModel>
{
	public string Name;
	public int LevelReq;
	public int ActiveItemUnits;
	public int ActiveItemBuildings;

	public int TownHall;
	public int GoldMine;
	public int FoodCollector;
	public int GoldStorage;
	public int FoodStorage;
	public int StoneStorage;
	public int ManaStorage;
	public int Barrack;
	public int ArmyCamp;
	public int ResearchLab;
	public int SpellHouse;
	public int DefenseArmy;
	public int SupportArmy;
	public int ArcherTower;
	public int Cannon;
	public int Wall;

	/// <summary>
	/// 0 for a town hall level without a row or a building without a column.
	/// </summary>
	public static int getMaxBuildingPerTHLevel(ICommonModel model, int townHallLevel)
	{
		TownHallLevelModel row = FindByName(townHallLevel.ToString());
		FieldInfo column = typeof(TownHallLevelModel).GetField(model.getName().Replace(" ", string.Empty), BindingFlags.Public | BindingFlags.Instance);
		if (row == null || column == null || column.FieldType != typeof(int))
			return 0;
		return (int)column.GetValue(row);
	}
}
