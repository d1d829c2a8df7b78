using System.Collections.Generic;

/// <summary>
/// The support army (troops donated by the clan), deployed at once around its flag carrier.
/// </summary>
public class SquadItem : AttackItem
{
	private readonly IList<UnitItem> unitItems;

	public SquadItem(IList<UnitItem> unitItems)
	{
		this.unitItems = unitItems;
		startCount = 1;
	}

	public IList<UnitItem> getUnitItems() { return unitItems; }

	public override TID getAttackItemTID() { return TID.TID_ATTACK_ITEM_SQUAD; }
	public override TID getTID() { return TID.TID_BUILDING_SUPPORT_ARMY; }
	public override int getLevel() { return 1; }
}
