/*
 * Builds a battle spell from its model: spellClass maps the spell's TID to a Spell component type,
 * and createSpell adds that component to a new GameObject under the container and picks the
 * attacker's or defender's team. Except for spawner and transform spells, it builds an area
 * trigger from the model. It then plays the named effect at the cell's world position and passes
 * world, model, cell, target, trigger and effect to spell.init, so those two types get a null
 * trigger.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Makes a spell object of the class that plays the spell's TID, with its area effect and, for the
/// spells that act through an area, the game trigger built from the spell model.
/// </summary>
public class SpellFactory
{
	private readonly BattleMap world;
	private readonly Transform container;

	public SpellFactory(BattleMap world, Transform container)
	{
		this.world = world;
		this.container = container;
	}

	/// <summary>
	/// fromDefender puts the spell in the defender's team instead of the attacker's.
	/// </summary>
	public Spell createSpell(SpellModel model, Point cell, bool fromDefender, Building target = null)
	{
		Type spellType = spellClass(model.TID);
		GameObject go = new GameObject(model.Name);
		go.transform.SetParent(container);
		Spell spell = (Spell)go.AddComponent(spellType);
		spell.team = fromDefender ? world.getDefenderTeam() : world.getAttackerTeam();

		GameTrigger trigger = null;
		if (spellType != typeof(UnitSpawnerSpell) && spellType != typeof(UnitTransformSpell))
		{
			// The smoke bomb's trigger reaches EXTRA_TILE_RANGE tiles past the model's Radius,
			// while the effect below still uses Radius alone.
			int tileRange = spellType == typeof(SmokeBombSpell) ? model.Radius + SmokeBombSpell.EXTRA_TILE_RANGE : model.Radius;
			trigger = world.map.getTriggerFactory().createGameTrigger(new GameTrigger.TriggerProfile(model.AffectTeam, model.AffectEntities,
				model.Shared, model.TID, model.TriggerTargetPerSec, model.StartDelay, model.DurationActive, tileRange, cell));
		}
		Vector2 pos = GridExtensions.gridSpaceToWorldSpace(cell, Constants.BATTLE_MAP_GRID_SPACE);
		// The effect lasts for the delay plus the active time; for example, a StartDelay of 0.5
		// and a DurationActive of 4 give 4.5.
		Effect effect = EffectManager.Instance.addEffectAndPlay(model.Name, model.StartDelay + model.DurationActive, pos.x, pos.y, model.Radius, 0f, model);
		spell.init(world, model, cell, target, trigger, effect);
		return spell;
	}

	private static Type spellClass(TID tid)
	{
		// Two TIDs share MoveToAreaSpell and two share UnitSpawnerSpell.
		switch (tid)
		{
			case TID.TID_SPELL_MOVE_TO_AREA:
			case TID.TID_SPELL_ATTACK_BUILDING:
				return typeof(MoveToAreaSpell);
			case TID.TID_SPELL_EARTH_QUAKE:
				return typeof(EarthQuakeSpell);
			case TID.TID_SPELL_EMPOWER:
				return typeof(RageSpell);
			case TID.TID_SPELL_RESURRECTION:
				return typeof(ReviveSpell);
			case TID.TID_SPELL_TIME_FREEZE:
				return typeof(SleepSpell);
			case TID.TID_SPELL_SMOKE_BOMB:
				return typeof(SmokeBombSpell);
			case TID.TID_SPELL_UNDETECTABLE_BUILDING:
				return typeof(UndetectectableBuildingSpell);
			case TID.TID_SPELL_DIE_FOR_MANA:
				return typeof(DieForManaSpell);
			case TID.TID_SPELL_DEMON_GATE:
			case TID.TID_SPELL_SUMMON_DOGS:
				return typeof(UnitSpawnerSpell);
			case TID.TID_SPELL_UNIT_TRANSFORM:
				return typeof(UnitTransformSpell);
			default:
				// A TID without a case throws here, so createSpell fails before it creates any
				// object.
				throw new UnityException("No spell class plays " + tid);
		}
	}
}
