using System.Collections.Generic;

/// <summary>
/// The area an attack-building spell lays around its target building: every attacker unit that
/// enters it is told (Msg_AffectedByABTrigger, with the spell) to go for that building, once, until
/// triggerAgain lets the trigger reach the unit again.
/// </summary>
public class AttackBuildingTrigger : GameTrigger
{
	private Building target;
	private Spell spell;
	private readonly HashSet<int> affectedUnits = new HashSet<int>();

	public void init(BattleMap world, Spell spell, Building target, int tileRange)
	{
		setup(world, AffectToTeam.Defender, AffectToEntities.Unit, true, spell.spellModel.TID);
		this.spell = spell;
		this.target = target;
		affectedUnits.Clear();
		addCircularTileRegion(target.cell, target.cellsCollW, target.cellsCollH, tileRange);
	}

	public Building getTarget()
	{
		return target;
	}

	public bool isActive()
	{
		return !toBeRemoved;
	}

	public void triggerAgain(int unitID)
	{
		affectedUnits.Remove(unitID);
	}

	public override void update(float dt, IList<Unit> defenderUnits, IList<Building> defenderBuildings, IList<Unit> attackerUnits, IList<DeadCharacter> deadCharacters)
	{
		if (toBeRemoved)
		{
			return;
		}
		if (target.isDead())
		{
			setToBeRemovedFromGame();
			return;
		}
		for (int i = 0; i < attackerUnits.Count; i++)
		{
			Unit unit = attackerUnits[i];
			if (isValidTriggerForEntity(unit) && isTouchingGameTrigger(unit.cell, unit.cellsCollW, unit.cellsCollH) && affectedUnits.Add(unit.getID()))
			{
				SingletonMono<MessageDispatcher>.Instance.DispatchMsg(0d, 0, unit.getID(), MessageType.Msg_AffectedByABTrigger, spell, true, true);
			}
		}
	}
}
