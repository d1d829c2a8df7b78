/*
 * A building weapon that starts a chain lightning from its current target. The radius comes from
 * the building model, and the damage has critical and preferred-target bonuses applied.
 */
using UnityEngine;

public class WeaponChainLighting:Weapon
{
	private ChainLighting chLighting;
	
	
	public WeaponChainLighting (Building owner,int nShoots,int maxShoots, int damage,int criticalHitProb, float criticalHitDamageMult, bool showDamageFloatingNumberOnInpact, float rateOfFire)
		:base(340008, nShoots,maxShoots ,owner, damage, criticalHitProb, criticalHitDamageMult, showDamageFloatingNumberOnInpact, rateOfFire) {
		
		chLighting = new ChainLighting();
		
	}
	
	public override void shootAt (Vector2 pos)
	{
		if (numShootsRemaining() > 0 && isReadyForNextShot()){

			// The shot and the cooldown are spent even when no target is found below.
			numShootsLeft --;
			UpdateTimeWeaponIsNextAvailable();

			int dmg = damage;
			// Bonuses apply to a copy, so the damage field stays unchanged; the critical roll
			// comes first, then the preferred-target factor.
			tryCriticalHit(ref dmg);
			tryPreferedTarget(ref dmg);
			
			BattleMapGameEntity ent =  buildingOwner.getTargetSys().getTarget();
			
			if(ent != null){
				// The same ChainLighting instance is set up again for each shot.
				chLighting.init(buildingOwner,ent,dmg,buildingOwner.buildingModel.ChainLightingRad);
				
				EffectManager.Instance.addEffectAndPlay(buildingOwner.buildingModel.AttackEffect);
			}			
		}		
	}	
}
