
/// <summary>
/// Keeps the main player's mana bookkeeping: the spell house's ID and level, and mana and queued
/// mana units saved before a battle. The constructor subscribes to unit production. Each mana unit
/// the spell house produces adds one mana to the main player's resources.
/// </summary>
public class ManaSys   {
	private bool hasSpellH = false;
	private int manaUnitsInQueueBeforeBattle;
	private int manaBeforeBattle;
	private int spellHouseID;
	private int spellHouseLvl;
	public ManaSys(){
		// Subscribes in the constructor; a reload of the main player unsubscribes the previous one (GameStateVP400).
		UnitProductionManager.Instance.OnProduceAUnit+= onProduceAUnitHandler;
	}
	
	public void onProduceAUnitHandler(int buildingID, TID tid, int level, int unitID)
	{
		// A mana unit from any other building adds nothing.
		if(spellHouseID == buildingID && tid == TID.TID_MANA)
		{
			Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().modifyCurrentValue(EResource.MANA, 1, null);
		}
	}
	
	public void setManaUnitsInQueueBeforeBattle(int mana)
	{
		manaUnitsInQueueBeforeBattle = mana;
	}
	
	public int getManaUnitsInQueueBeforeBattle()
	{
		return manaUnitsInQueueBeforeBattle;
	}
	
	//methods for the buidling house
	
	public bool hasSpellHouse()
	{
		return hasSpellH;
	}
	
	public void setSpellHouseIDAndLvl(int spellHouseID, int spellHouseLvl)
	{
		this.spellHouseID = spellHouseID;
		this.spellHouseLvl = spellHouseLvl;
		// Once set, hasSpellH stays true, since nothing here clears it.
		hasSpellH = true;
	}
	
	public int getSpellHouseID()
	{
		return spellHouseID;
	}
	
	public int getSpellHouseLvl()
	{
		return spellHouseLvl;
	}
		
	public int getManaBeforeBattle()
	{
		return manaBeforeBattle;
	}
	
	public void setManaBeforeBattle(int mana)
	{
		manaBeforeBattle = mana;
	}
}
