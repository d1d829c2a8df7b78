/*
 * Sends every entity the trigger touches a sleep message carrying the model's buff time.
 */
using UnityEngine;

public class SleepSpell : Spell {
	protected override void onTriggerHandler( BattleMapGameEntity mapGameEntity ) {
        SingletonMono<MessageDispatcher>.Instance.DispatchMsg( 0, 0, mapGameEntity.getID(), MessageType.Msg_Sleep, spellModel.BuffTime, true, true );
	}
}
