/*
 * Base for battle spells: init gives the spell an ID, registers it, places it on the grid and
 * attaches its game trigger, whose touch and removal events call the overridable handlers. A
 * static SharedSpells registry, common to all spell instances, tracks which spell of each TID
 * affects a target, so a newer spell takes over from an older one. The battle end flags the
 * trigger for removal, and destroy drops the registry entry and the visual effect.
 */
using UnityEngine;

public abstract class Spell : BattleMapGameEntity {
	protected static SharedSpells sharedSpells = new SharedSpells();

	public SpellModel spellModel;
	protected GameTrigger gameTrigger;
	protected BattleMapGameEntity target;
	private Effect effect;

	public virtual bool init( BattleMap world, SpellModel spellModel, Point centerCell, BattleMapGameEntity entityTarget, GameTrigger gameTrigger, Effect effect ) {
		init( AdminID.getNextValidID(), world );
		Singleton<EntityManager>.Instance.registerEntity( this );
		target = entityTarget;
		this.spellModel = spellModel;
		this.centerCell = centerCell;
		center = GridExtensions.gridSpaceToWorldSpace( centerCell, Constants.BATTLE_MAP_GRID_SPACE );
		cell = centerCell;
		state = BattleMapGameEntity.Status.alive;
		this.effect = effect;
		setTrigger( gameTrigger );

		// When an older spell with the same TID already affects the target, its trigger is flagged
		// for removal and its registry slot is given to this spell, before this one is registered.
		if ( target != null ) {
			Spell sameSpell = sharedSpells.findSpellEqualAffectOnEntity( this, target.getID() );
			if ( sameSpell != null ) {
				sameSpell.gameTrigger.setToBeRemovedFromGame();
				sharedSpells.overrideEffectFromEntity( this, target.getID() );
			}
			sharedSpells.applyEffectOnEntity( this, target.getID() );
		}

		return true;
	}

	protected virtual void onRemoveTrigger() {
		setDisabled();
	}

	private void handleOnEndBattle() {
		gameTrigger.setToBeRemovedFromGame();
		// Unsubscribes itself so the battle end removes this trigger only once.
		battleMap.getAttackManager().getBattleController().OnEndBattle -= handleOnEndBattle;
	}

	public void setTrigger( GameTrigger gameTrigger ) {
		// A null trigger leaves the spell without touch handlers or battle-end cleanup.
		if ( gameTrigger != null ) {
			battleMap.getAttackManager().getBattleController().OnEndBattle += handleOnEndBattle;
			battleMap.map.registerGameTrigger( gameTrigger );
			this.gameTrigger = gameTrigger;
			this.gameTrigger.OnTrigger += onTriggerHandler;
			this.gameTrigger.OnRemoveTrigger += onRemoveTrigger;
		}
	}

	public override Vector2 getCenter() {
		return center;
	}

	protected virtual void onTriggerHandler( BattleMapGameEntity mapGameEntity ) {
	}

	public virtual bool isValidSpellForEntity( BattleMapGameEntity entity ) {
		return gameTrigger.isValidTriggerForEntity( entity );
	}

	public override void destroy() {
		base.destroy();

		if ( target != null ) {
			sharedSpells.removeEffectFromEntity( this, target.getID() );
		}

		if ( effect != null ) {
			EffectManager.Instance.removeEffect( effect, 0f );
		}
	}

	public override bool handleMessage( Telegram msg ) {
		switch ( msg.msg ) {
		case MessageType.Msg_YouKillMe:
			// The sender is cast to BattleMapGameEntity, and only a building killer is reported to
			// the attacking team.
			var killer = (BattleMapGameEntity) Singleton<EntityManager>.Instance.getEntityFromID( msg.sender );
			if ( TIDExtensions.isBuilding( killer.getCommonModel().getTID() ) ) {
				battleMap.getAttackerTeam().notifyTeamOfBuildingRemoval( (Building) killer, null );
			}
			return true;
		case MessageType.Msg_DestroyEntity:
			battleMap.removeSpell( this );
			return true;
		default:
			return false;
		}
	}

	public BattleMapGameEntity getTarget() {
		return target;
	}

	public static void clearShared() {
		sharedSpells.clear();
	}

	public override ICommonModel getCommonModel() {
		return spellModel;
	}
}
