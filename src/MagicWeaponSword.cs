/*
 * A sword that, on top of WeaponSword's hit, gives the attacking side mana on each hit and shows a
 * floating mana image and text at the target.
 */
using UnityEngine;

public class MagicWeaponSword:WeaponSword
{

	public MagicWeaponSword (Unit owner, int nShoots,int maxShoots, int damage,int criticalHitProb, float criticalHitDamageMult, bool showDamageFloatingNumberOnInpact, float rateOfFire)
		:base(owner,nShoots,maxShoots,damage,criticalHitProb, criticalHitDamageMult, showDamageFloatingNumberOnInpact, rateOfFire)
	{
		
	}
	
	public override void shootAt(Vector2 pos)
	{
		// Checked here, before base.shootAt runs, so the mana bonus is only granted on a call that
		// meets the shot conditions.
		if (numShootsRemaining() > 0 && isReadyForNextShot()){
			
			base.shootAt(pos);	
			
			//gain mana flask bonus
			if(unitOwner.getTeamAction() == TeamAction.attack && unitOwner.unitModel.ExtraManaPerHit > 0){
				// Mana is granted only while the owner's team action is attack and the model gives
				// a positive ExtraManaPerHit.
				unitOwner.battleMap.getAttackManager().getBattleController().gainMana(unitOwner.unitModel.ExtraManaPerHit);
				
				// The helper returns two elements, image and text, and both are added to the map.
				FloatingElementInfo[] infos = EffectLibrary.createFloatingElementInfoImageAndText(pos.x,pos.y,unitOwner.unitModel.ExtraManaPerHit,ColorExtensions.GainManaBottleTextColor);
				unitOwner.battleMap.addFloatingElement(infos[0]);
				unitOwner.battleMap.addFloatingElement(infos[1]);
				
				EffectManager.Instance.addEffectAndPlay("Steal Mana");
			}
		}
	}
}
