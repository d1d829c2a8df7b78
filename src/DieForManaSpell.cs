/*
 * Sends each entity caught by the trigger a die-for-mana message and adds that entity's housing
 * space to a running total. When the trigger is removed, the total is turned into mana for the
 * battle controller.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class DieForManaSpell : Spell {
	private int hsAcc;

	protected override void onTriggerHandler(BattleMapGameEntity mapGameEntity) {
        SingletonMono<MessageDispatcher>.Instance.DispatchMsg( 0, 0, mapGameEntity.getID(), MessageType.Msg_DieForMana, int.MaxValue, true, true );
		hsAcc += mapGameEntity.getCommonModel().getHousingSpace();
	}

	protected override void onRemoveTrigger() {
		base.onRemoveTrigger();

		// Rounds down: 25 housing with HousingPerMana 10 gives 2 mana, and a total below
		// HousingPerMana gives 0, so no mana or effect is shown.
		int mana = Mathf.FloorToInt( hsAcc / spellModel.HousingPerMana );

		if ( mana > 0 ) {
			battleMap.getAttackManager().getBattleController().gainMana( mana );
			FloatingElementInfo[] floatingElements = EffectLibrary.createFloatingElementInfoImageAndText( center.x, center.y, mana, ColorExtensions.GainManaBottleTextColor );
			battleMap.addFloatingElement( floatingElements[0] );
			battleMap.addFloatingElement( floatingElements[1] );

			EffectManager.Instance.addEffectAndPlay( "Steal Mana", 0, 0, 0, 0, 0, null );
		}
	}
}
