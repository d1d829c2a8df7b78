/*
 * Tracks each entity the trigger touches through three states. The first touch sends
 * Msg_AffectedByMoveToAreaTrigger, and a later touch while the entity overlaps the smaller circle
 * around the center sends Msg_TriggerEffectCompleted. The same state map decides
 * isValidSpellForEntity, so the spell stays valid for an entity from its first touch until
 * completion.
 */
using UnityEngine;
using System.Collections.Generic;

public class MoveToAreaSpell : Spell {
	private const byte STATE_UNIT_NOT_TRIGGERED = 0;//unit not yet triggered
	private const byte STATE_UNIT_TRIGGERED = 1;//unit triggered, but has not leaved the centerCell
	private const byte STATE_UNIT_COMPLETED = 2;//unit triggered, and has been left the centerCell

	private Dictionary<int, byte> targeted;
	private GameTriggerRegionTileCircle smallRegionOfInfluence;

	public override bool init( BattleMap world, SpellModel spellModel, Point centerCell, BattleMapGameEntity entityTarget, GameTrigger gameTrigger, Effect effect ) {
		base.init( world, spellModel, centerCell, entityTarget, gameTrigger, effect );

        // A second region built from MinRadius around the same center; reaching it is the
        // completion test, kept apart from the main trigger region.
        smallRegionOfInfluence = new GameTriggerRegionTileCircle( centerCell, 1, 1, spellModel.MinRadius );
        targeted = new Dictionary<int, byte>();
        return true;
	}

	protected override void onTriggerHandler( BattleMapGameEntity mapGameEntity ) {
		int mapGameEntityID = mapGameEntity.getID();
		byte mapGameEntityState;
        var alreadyTargeted = targeted.TryGetValue(mapGameEntityID, out mapGameEntityState);
		// An entity already marked completed matches neither branch, so further touches send
		// nothing.
		if ( !alreadyTargeted ) {
			setAffectedByMoveToAreaTrigger( mapGameEntityID );
			targeted[mapGameEntityID] = STATE_UNIT_TRIGGERED;
		} else if ( alreadyTargeted && mapGameEntityState == STATE_UNIT_TRIGGERED ) {
			//trigger completed
			if ( smallRegionOfInfluence.isTouching( mapGameEntity.cell, mapGameEntity.cellsCollW, mapGameEntity.cellsCollH ) ) {
				setCompletedMoveToAreaTrigger( mapGameEntityID );
				targeted[mapGameEntityID] = STATE_UNIT_COMPLETED;
			}
		}
	}

	private void setAffectedByMoveToAreaTrigger( int entityID ) {
        SingletonMono<MessageDispatcher>.Instance.DispatchMsg( 0d, 0, entityID, MessageType.Msg_AffectedByMoveToAreaTrigger, this, true, true );
	}

	private void setCompletedMoveToAreaTrigger( int entityID ) {
        SingletonMono<MessageDispatcher>.Instance.DispatchMsg( 0d, 0, entityID, MessageType.Msg_TriggerEffectCompleted, this, true, true );
	}

	public int getRadius(){
		return this.spellModel.MinRadius;
	}

	public override bool isValidSpellForEntity( BattleMapGameEntity entity ) {
		if ( base.isValidSpellForEntity( entity ) ) {
            byte mapGameEntityState;
            // Entities never touched, or already completed, are rejected even when the base
            // trigger accepts them.
            if (targeted.TryGetValue(entity.getID(), out mapGameEntityState) && mapGameEntityState != STATE_UNIT_COMPLETED)
                return true;
		}

		return false;
	}
}
