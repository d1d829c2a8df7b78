using UnityEngine;

/// <summary>
/// Shakes the ground: each defender unit and building in the area takes the spell's damage once (the trigger reaches
/// each entity once). The spell is the sender, so a building it destroys is reported through Msg_YouKillMe.
/// </summary>
public class EarthQuakeSpell : Spell {
	protected override void onTriggerHandler( BattleMapGameEntity mapGameEntity ) {
		SingletonMono<MessageDispatcher>.Instance.DispatchMsg( 0, id, mapGameEntity.getID(), MessageType.Msg_TakeHitPoints, spellModel.Damage, true, true );
	}
}
