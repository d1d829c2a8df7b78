/*
 * Implements a melee hit: shootAt ignores the position and sends damage straight to the owner's
 * current target as a message.
 */
using UnityEngine;

/// <summary>
/// Melee weapon: the hit lands on the unit's target at once.
/// </summary>
public class WeaponSword : Weapon
{
	public WeaponSword(Unit owner, int nShoots, int maxShoots, int damage, int criticalHitProb, float criticalHitDamageMult, bool showDamageFloatingNumberOnInpact, float rateOfFire)
		: base((int)WeaponType.Sword, nShoots, maxShoots, owner, damage, criticalHitProb, criticalHitDamageMult, showDamageFloatingNumberOnInpact, rateOfFire)
	{
	}

	public override void shootAt(Vector2 pos)
	{
		BattleMapGameEntity target = unitOwner.getTargetSys().getTarget();
		// Does nothing without a target, with no shots left, or while the weapon is not ready for
		// the next shot.
		if (target == null || numShootsRemaining() <= 0 || !isReadyForNextShot())
		{
			return;
		}
		// The shot count and the next-available time are updated before the damage, so the delay
		// counts from this hit.
		numShootsLeft--;
		UpdateTimeWeaponIsNextAvailable();

		int dmg = damage;
		// The critical multiplier is applied first, and the preferred-target modifier then applies
		// to that result.
		bool critical = tryCriticalHit(ref dmg);
		tryPreferedTarget(ref dmg);
		MessageDispatcher.Instance.DispatchMsg(0, unitOwner.getID(), target.getID(), MessageType.Msg_TakeHitPoints, dmg);
		sendDamageFloatingNumberMSG(critical, dmg);
		EffectManager.Instance.addEffectAndPlay(unitOwner.unitModel.AttackEffect);
	}
}
