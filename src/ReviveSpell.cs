/*
 * Sends every entity the trigger touches a revive message carrying the whole spell model.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class ReviveSpell : Spell {
	protected override void onTriggerHandler( BattleMapGameEntity mapGameEntity ) {
        SingletonMono<MessageDispatcher>.Instance.DispatchMsg( 0, 0, mapGameEntity.getID(), MessageType.Msg_Revive, spellModel, true, true );
	}
}
