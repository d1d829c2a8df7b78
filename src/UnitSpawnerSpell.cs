/*
 * Spawns units of the model's Unit type at the spell center on a schedule driven by Msg_SpawnUnit
 * telegrams addressed to itself, optionally alongside a companion unit created at init. A separate
 * Msg_DestroyEntity telegram ends the spell after DurationActive. The telegram handles are kept so
 * destroy can cancel whichever are still pending, and handleMessage clears a handle once its
 * telegram arrives.
 */
using UnityEngine;

public class UnitSpawnerSpell : Spell {
	private int unitSpawnCount;
	private Unit unitOnSpawn;

	private int unitOnSpawnId;

	private C5.IPriorityQueueHandle<Telegram> scheduleNextSpawnTelegram;
    private C5.IPriorityQueueHandle<Telegram> destroyTelegram;

	private double destroyTS;

	public override bool init( BattleMap world, SpellModel spellModel, Point centerCell, BattleMapGameEntity entityTarget, GameTrigger gameTrigger, Effect effect ) {
		base.init( world, spellModel, centerCell, entityTarget, gameTrigger, effect );
		
		destroyTS = SingletonMono<GlobalTimePlanner>.Instance.nowSec() + spellModel.DurationActive;

		if ( !string.IsNullOrEmpty( spellModel.UnitOnSpawn ) ) {
			UnitModel unitOnSpawnModel = BaseModel<UnitModel>.FindByName( spellModel.UnitOnSpawn, 1 );
			unitOnSpawn = spawnUnit( unitOnSpawnModel, false );
			unitOnSpawnId = unitOnSpawn.getID();
			unitSpawnCount--; //the unit on spawn, has not been intended to be spawned.
		}

		if ( spellModel.StartDelay > 0 ) {
            scheduleNextSpawnTelegram = SingletonMono<MessageDispatcher>.Instance.DispatchMsg(spellModel.StartDelay, 0, id, MessageType.Msg_SpawnUnit, null, true, true);
		} else {
			spawnUnitsAndScheduleNext();
		}
        destroyTelegram = SingletonMono<MessageDispatcher>.Instance.DispatchMsg(spellModel.DurationActive, 0, id, MessageType.Msg_DestroyEntity, null, true, true);

		return true;
	}

	private void spawnUnitsAndScheduleNext() {
		bool activeTimeOver = SingletonMono<GlobalTimePlanner>.Instance.isComplete( destroyTS );
		// Stops when the active time is over or, with DestroyWhenSpawnUnitDies, when the companion
		// is dead or its ID no longer matches the one saved at init.
		if ( activeTimeOver || ( spellModel.DestroyWhenSpawnUnitDies && ( !unitOnSpawn.isAlive() || unitOnSpawnId != unitOnSpawn.getID() ) ) ) {
			battleMap.removeSpell( this );
			return; //stop spawing units
		}

		UnitModel unitModel = BaseModel<UnitModel>.FindByName( spellModel.Unit, spellModel.UnitLevel );
		//unit duration must be set instantaneous if trigger target per second is 0
		if ( spellModel.TriggerTargetPerSec == 0 ) {
			// A rate of 0 spawns all MaxUnits at once and schedules nothing further.
			for ( int unitCount = 0; unitCount < spellModel.MaxUnits; unitCount++ ) {
				spawnUnit( unitModel, true );
			}
		} else {
			spawnUnit( unitModel, true );
			// The count is companion-adjusted: with MaxUnits 3 it reaches 1, 2 and 3, rescheduling
			// after the first two, so three units appear.
			if ( unitSpawnCount < spellModel.MaxUnits )
                scheduleNextSpawnTelegram = SingletonMono<MessageDispatcher>.Instance.DispatchMsg(spellModel.TriggerTargetPerSec, 0, id, MessageType.Msg_SpawnUnit, null, true, true);
		}
	}

	private Unit spawnUnit( UnitModel unitModel, bool useUnitDuration ) {
		int unitID = AdminID.getNextValidID();
		Unit unit = battleMap.preSpawnUnitForBattle( unitModel, unitID );

		unit.spawn( centerCell );
		unit.setCreatedFromSpell( true );

		if ( useUnitDuration ) {
            // A delayed hit of int.MaxValue points after UnitDuration seconds limits each
            // scheduled unit's lifetime; the companion is spawned without it.
            SingletonMono<MessageDispatcher>.Instance.DispatchMsg( spellModel.UnitDuration, 0, unitID, MessageType.Msg_TakeHitPoints, int.MaxValue, true, true );
		}

		unitSpawnCount++;

		return unit;
	}

	public override void destroy() {
		base.destroy();
        if (destroyTelegram != null) { SingletonMono<MessageDispatcher>.Instance.DeleteMsg(destroyTelegram, true); destroyTelegram = null; }
        if (scheduleNextSpawnTelegram != null) { SingletonMono<MessageDispatcher>.Instance.DeleteMsg(scheduleNextSpawnTelegram, true); scheduleNextSpawnTelegram = null; }
	}

	public override bool handleMessage( Telegram msg ) {
		switch ( msg.msg ) {
		case MessageType.Msg_SpawnUnit:
			scheduleNextSpawnTelegram = null;
			spawnUnitsAndScheduleNext();
			return true;
		case MessageType.Msg_DestroyEntity:
			destroyTelegram = null;
			// The companion is hit only if it is still the same living unit; then the base handler
			// removes the spell.
			if ( spellModel.DestroyWhenSpawnUnitDies && unitOnSpawn.isAlive() && unitOnSpawnId == unitOnSpawn.getID() ) {
                SingletonMono<MessageDispatcher>.Instance.DispatchMsg( 0, 0, unitOnSpawn.getID(), MessageType.Msg_TakeHitPoints, int.MaxValue, true, true );
			}
			base.handleMessage( msg );
			return true;
		default:
			return base.handleMessage( msg );
		}
	}
}
