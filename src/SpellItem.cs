/// <summary>
/// A spell; it can be cast while the battle's mana pays its ManaCost, and each cast spends it.
/// </summary>
public class SpellItem : AttackItem
{
	private readonly SpellModel spellModel;
	private readonly AttackItems attackItems;

	public SpellItem(SpellModel spellModel, AttackItems attackItems)
	{
		this.spellModel = spellModel;
		this.attackItems = attackItems;
	}

	public override TID getAttackItemTID() { return TID.TID_ATTACK_ITEM_SPELL; }
	public override TID getTID() { return spellModel.TID; }
	public override int getLevel() { return spellModel.Level; }

	public override bool isMoreThanZero() { return attackItems.getCurrentMana() > 0; }
	public override bool canSpawn() { return attackItems.getCurrentMana() >= spellModel.ManaCost; }

	public override void spawn()
	{
		attackItems.addMana(-spellModel.ManaCost);
		base.spawn();
	}
}
