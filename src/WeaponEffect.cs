/*
 * A unit weapon that deals no damage; it sends Msg_StartPosses with the model's PossesDuration to
 * the current target and plays the attack effect.
 */
using UnityEngine;

public class WeaponEffect:Weapon
{
	public WeaponEffect (Unit owner)
		:base(340007, int.MaxValue, int.MaxValue ,owner,0,0,0f,false){
		
	}
	
	public override void shootAt (Vector2 pos)
	{
		// rateOfFire keeps its default of 0, so the cooldown never blocks. The target is read
		// straight from the target system and must be non-null.
		if (numShootsRemaining() > 0 && isReadyForNextShot())
		{			
			numShootsLeft --;
			UpdateTimeWeaponIsNextAvailable();
			BattleMapGameEntity tar = unitOwner.getTargetSys().getTarget();
			
			SingletonMono<MessageDispatcher>.Instance.DispatchMsg(0.0,unitOwner.getID(),tar.getID(),MessageType.Msg_StartPosses,unitOwner.unitModel.PossesDuration,true,true);

			EffectManager.Instance.addEffectAndPlay(unitOwner.unitModel.AttackEffect);
		}
	}
}
