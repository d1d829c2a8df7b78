/// <summary>
/// A march of troops (scouts, an army, support, a moving base); the dead ones are counted on the
/// way back from a battle.
/// </summary>
public class BigMapUnitMoveInfo : BigMapMoveInfo
{
	public UnitProfiles army;
	public UnitProfiles supportArmy;
	public UnitProfiles armyDead;
	public bool supportArmyDead;

	public int getHousingSpace()
	{
		int hs = army != null ? army.getHousingSpace() : 0;
		return hs + (supportArmy != null ? supportArmy.getHousingSpace() : 0);
	}

	/// <summary>
	/// True when the march arrives home, at its owner's own node.
	/// </summary>
	public bool arrivedAtOwnerBase()
	{
		return nodeDestinationID == playerID;
	}
}
