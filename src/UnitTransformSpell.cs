/*
 * After the base setup, builds a trigger profile from the spell model's team, entity, sharing,
 * timing and radius values. It hands that profile, with Msg_TransformTo and MaxUnits, to a new
 * AOEMaxCount; the spell keeps no reference to that object.
 */
using UnityEngine;

public class UnitTransformSpell : Spell {
	public override bool init( BattleMap world, SpellModel spellModel, Point centerCell, BattleMapGameEntity entityTarget, GameTrigger gameTrigger, Effect effect ) {
		base.init( world, spellModel, centerCell, entityTarget, gameTrigger, effect );

		GameTrigger.TriggerProfile profile = new GameTrigger.TriggerProfile( spellModel.AffectTeam,
			spellModel.AffectEntities,
			spellModel.Shared,
			spellModel.TID, spellModel.TriggerTargetPerSec, spellModel.StartDelay,
			spellModel.DurationActive, spellModel.Radius, centerCell );

		new AOEMaxCount( this, profile, MessageType.Msg_TransformTo, spellModel, centerCell, spellModel.MaxUnits );

		return true;
	}
}
