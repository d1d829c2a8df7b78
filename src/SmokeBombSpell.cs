/*
 * Smokes entities inside its radius and keeps, in the map's shared blackboard, a list of smoke
 * spell IDs per entity. Leaving the radius or the spell ending only removes this spell's ID. The
 * remove-smoke message goes out only when an entity has no sources left, so overlapping bombs do
 * not clear each other's smoke.
 */
using UnityEngine;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

public class SmokeBombSpell : Spell {

	public const int EXTRA_TILE_RANGE = 10; 
	SpellBlackBoard spellBlackBoard;

	public override bool init( BattleMap world, SpellModel spellModel, Point centerCell, BattleMapGameEntity entityTarget, GameTrigger gameTrigger, Effect effect ) {
		spellBlackBoard = world.getSpellBlackBoard();
		return base.init( world, spellModel, centerCell, entityTarget, gameTrigger, effect );
	}

	protected override void onTriggerHandler( BattleMapGameEntity mapGameEntity ) {
		int rr = spellModel.Radius * spellModel.Radius;
		int rangeSquared = centerCell.distSq( mapGameEntity.getBlockingCenterCell() );

		int entityID = mapGameEntity.getID();
		List<int> soures = null;
		bool findEntity = spellBlackBoard.entiesSpellsCount.TryGetValue( entityID, out soures );

		// Strict comparison of squared distances: with Radius 3 the limit is 9, so an entity at
		// squared distance 9 counts as outside.
		if ( rangeSquared < rr ) {
            SingletonMono<MessageDispatcher>.Instance.DispatchMsg( 0, id,
				entityID,
				MessageType.Msg_BeSmoke,
				null, true, true );

			if ( findEntity ) {
				if ( !soures.Contains( id ) ) {
					soures.Add( id );
				}
			} else {
				spellBlackBoard.entiesSpellsCount.Add( entityID, new List<int>( 1 ) { id } );
			}
		} else {
			if ( findEntity ) {
				soures.Remove( id );
				if ( soures.Count == 0 ) {
                    SingletonMono<MessageDispatcher>.Instance.DispatchMsg(0, id, entityID, MessageType.Msg_RemoveSmoke, null, true, true);
					spellBlackBoard.entiesSpellsCount.Remove( entityID );
				}
			}

		}
	}

	protected override void onRemoveTrigger() {
		base.onRemoveTrigger();

		// The keys are copied first because the loop removes entries, which would break
		// enumeration of the live dictionary.
		List<int> entitieIDs = new List<int>( spellBlackBoard.entiesSpellsCount.Keys );
		int count = entitieIDs.Count;

		List<int> soures = null;
		while ( count-- > 0 ) {
			if ( spellBlackBoard.entiesSpellsCount.TryGetValue( entitieIDs[count], out soures ) ) {
				if ( soures.Count == 1 && soures[0] == id ) {
                    SingletonMono<MessageDispatcher>.Instance.DispatchMsg(0, id, entitieIDs[count], MessageType.Msg_RemoveSmoke, true, true, true);
					spellBlackBoard.entiesSpellsCount.Remove( entitieIDs[count] );
				} else {
					soures.Remove( id );
				}
			}
		}
	}
}
