/*
 * On every trigger, sends the touched entity a start-rage message whose payload is a RageProfile
 * copied from the spell model's buff time, damage, movement speed and attack speed values.
 */
using UnityEngine;

public class RageSpell : Spell {
	public struct RageProfile {
		public float time;
		public int damageDoneInc;
		public int damageRecivedReduced;
		public int speed;
        public int attackSpeed;

        /// <summary>
        /// The argument order matches the call in onTriggerHandler: time, damage increase, damage
        /// reduction, movement speed, attack speed.
        /// </summary>
        public RageProfile( float time, int damageDoneInc, int damageRecivedRed, int speed, int attackSpeed ) {
			this.time = time;
			this.damageDoneInc = damageDoneInc;
			this.damageRecivedReduced = damageRecivedRed;
			this.speed = speed;
            this.attackSpeed = attackSpeed;
		}
	}

	protected override void onTriggerHandler( BattleMapGameEntity mapGameEntity ) {
        SingletonMono<MessageDispatcher>.Instance.DispatchMsg( 0, 0, mapGameEntity.getID(), MessageType.Msg_StartRage, new RageProfile( spellModel.BuffTime,
			spellModel.DamageIncPC,
			spellModel.DamageReducePC,
            spellModel.MovSpeedIncPC,
            spellModel.AttackSpeedIncPC ), true, true );
	}
}
