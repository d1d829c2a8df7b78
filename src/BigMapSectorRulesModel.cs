using System;

/// <summary>
/// Rules of an area of the big map: the rectangle of map cells FromX..ToX, FromY..ToY. A cell
/// belongs to the first row that covers it. Areas of one AreaGroup can act on each other (attack,
/// scout, send troops); bases may move into an area when AllowMoveBase and the player's level is
/// within MoveToMinLevel..MoveToMaxLevel. Action/FireTeleportMinPlayerLevel set when the teleport
/// to the next area opens.
/// </summary>
[Serializable]
public class BigMapSectorRulesModel : BaseModel<BigMapSectorRulesModel>
{
	public string Name;
	public int FromX;
	public int FromY;
	public int ToX;
	public int ToY;
	public string AreaGroup;
	public bool IsVolcano;
	public bool AllowMoveBase;
	public int MoveToMinLevel;
	public int MoveToMaxLevel;
	public string Action;
	public int FireTeleportMinPlayerLevel;

	public static BigMapSectorRulesModel getSectorRuleModel(Point cell)
	{
		foreach (BigMapSectorRulesModel rules in getAllExcelRows())
		{
			if (cell.x >= rules.FromX && cell.x <= rules.ToX && cell.y >= rules.FromY && cell.y <= rules.ToY)
				return rules;
		}
		return null;
	}

	public static bool isMovingToDifferentAreaGroup(Point origin, Point dest)
	{
		return getSectorRuleModel(origin).AreaGroup != getSectorRuleModel(dest).AreaGroup;
	}

	public bool canOperate(BigMapSectorRulesModel other)
	{
		return AreaGroup == other.AreaGroup;
	}

	public bool canOperate(int playerLevel)
	{
		return playerLevel >= MoveToMinLevel && playerLevel <= MoveToMaxLevel;
	}

	public bool allowOperate()
	{
		return AllowMoveBase;
	}
}
