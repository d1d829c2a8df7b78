/// <summary>
/// Units of one kind and level, pre-spawned off the map with the given ids; each spawn deploys
/// the next of them.
/// </summary>
public class UnitItem : AttackItem
{
	private readonly int[] unitIDs;
	private readonly UnitModel unitModel;

	public UnitItem(int[] unitIDs, UnitModel unitModel)
	{
		this.unitIDs = unitIDs;
		this.unitModel = unitModel;
		startCount = unitIDs.Length;
	}

	public override TID getAttackItemTID() { return TID.TID_ATTACK_ITEM_UNIT; }
	public override TID getTID() { return unitModel.TID; }
	public override int getLevel() { return unitModel.Level; }

	/// <summary>
	/// Id of the unit the next spawn deploys.
	/// </summary>
	public int getNextId()
	{
		return unitIDs[spawnCount];
	}
}
