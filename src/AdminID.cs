/// <summary>
/// Hands out entity, timer and item ids. Ids loaded from a game state are reported with
/// lastUsedID so new ones never repeat them. Units spawned in a battle take ids from a separate
/// counter that restarts every battle, so a replay hands out the same ids in the same order.
/// </summary>
public static class AdminID
{
	private const int FIRST_ID = 1;
	private const int FIRST_UNIT_BATTLE_ID = 10000000;

	private static int nextValidID = FIRST_ID;
	private static int nextUnitBattleID = FIRST_UNIT_BATTLE_ID;

	public static int getNextValidID()
	{
		return nextValidID++;
	}

	public static void lastUsedID(int id)
	{
		if (id >= nextValidID)
			nextValidID = id + 1;
	}

	public static void resetNextValidID()
	{
		nextValidID = FIRST_ID;
	}

	public static int getNextValidUnitBattleID()
	{
		return nextUnitBattleID++;
	}

	public static void resetNextUnitValidID()
	{
		nextUnitBattleID = FIRST_UNIT_BATTLE_ID;
	}

	/// <summary>
	/// The battle map is gone, and with it the units of its battle.
	/// </summary>
	public static void clear()
	{
		resetNextUnitValidID();
	}
}
