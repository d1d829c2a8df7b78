/*
 * Builds area attacks for a unit or building. Each constructor gives Weapon type 14 and
 * int.MaxValue shots, then init fills one GameTrigger.TriggerProfile that every shot reuses.
 * shootAt spends a shot and starts the cooldown. It recenters the profile for non-static weapons,
 * picks a visual effect and passes itself to an IAoEOnShoot strategy, which creates the actual AOE
 * or spell. setShootBehaviour must be called before the first shot that passes the ready checks.
 */
using System;
using UnityEngine;


public class AoEWeapon : Weapon
{	
	/// <summary>
	/// Strategy run once per fired shot; it reads the profile, the damage and the owner fields from
	/// the weapon passed in.
	/// </summary>
	public interface IAoEOnShoot{
		void onShoot(AoEWeapon aoeWeapon);
	}
	
	/// <summary>
	/// Reused across shots and passed to each AOE the strategies create, so what shootAt writes
	/// into it here is what that shot's trigger sees.
	/// </summary>
	public GameTrigger.TriggerProfile profile;
	private bool isStatic;
	private IAoEOnShoot aoeShootEffect;
	
	/// <summary>
	/// The nShoots and maxShoots arguments do not reach the base constructor, which gets
	/// int.MaxValue for both the starting and the maximum shot count.
	/// </summary>
	public AoEWeapon (Unit owner,int nShoots,int maxShoots, int damage,int attackRange,int criticalHitProb, float criticalHitDamageMult, bool showDamageFloatingNumberOnInpact,
	                  float rateOfFire,
	                  GameTriggerRegion.Shape shape, float angleD,bool isStatic, Point eLowerLeft, int eWidth, int eHeight, AffectToTeam affectToTeam, AffectToEntities affectToEntities)
		:base(14, int.MaxValue,int.MaxValue ,owner, damage,criticalHitProb, criticalHitDamageMult, showDamageFloatingNumberOnInpact, rateOfFire)	{
		
		init(  nShoots, maxShoots,  damage, attackRange, criticalHitProb,  criticalHitDamageMult,  showDamageFloatingNumberOnInpact,
		       rateOfFire,
		       shape, angleD,isStatic, eLowerLeft, eWidth, eHeight, affectToTeam, affectToEntities) ;
		     
	}
	
	public AoEWeapon (Building owner,int nShoots,int maxShoots, int damage,int attackRange,int criticalHitProb, float criticalHitDamageMult, bool showDamageFloatingNumberOnInpact,
	                  float rateOfFire,
	                  GameTriggerRegion.Shape shape, float angleD,bool isStatic, Point eLowerLeft, int eWidth, int eHeight, 
	                  AffectToTeam affectToTeam, AffectToEntities affectToEntities)
		:base(14, int.MaxValue,int.MaxValue ,owner, damage,criticalHitProb, criticalHitDamageMult, showDamageFloatingNumberOnInpact, rateOfFire)	{
		
		init(  nShoots, maxShoots,  damage, attackRange, criticalHitProb,  criticalHitDamageMult,  showDamageFloatingNumberOnInpact,
		     rateOfFire,
		     shape, angleD,isStatic, eLowerLeft, eWidth, eHeight, affectToTeam, affectToEntities) ;
		
	}
	
	private void init(  int nShoots,int maxShoots, int damage,int attackRange,int criticalHitProb, float criticalHitDamageMult, bool showDamageFloatingNumberOnInpact,
	                    float rateOfFire,
	                    GameTriggerRegion.Shape shape, float angleD,bool isStatic, Point eLowerLeft, int eWidth, int eHeight,
	                    AffectToTeam affectToTeam, AffectToEntities affectToEntities)
	{
		// When isStatic is true, the trigger's lower-left cell is fixed here from eLowerLeft;
		// otherwise shootAt sets it from the owner's cell on every shot.
		this.isStatic = isStatic;
		profile = new GameTrigger.TriggerProfile();
		
		profile.affectTeam = affectToTeam;
		profile.affectEntities = affectToEntities;
		profile.shared = true;
		
		profile.TID = TID.TID_TRIGGER_AOE;
		
		profile.targetPerSec = 0;//has to be the default value so it is just executed once
		profile.startDelay = 0;//the default value
		profile.durationActive = 0;//the default value
		
		profile.tileRange = attackRange;
		
		profile.entityWidth = eWidth;
		profile.entityHeight = eHeight;

		profile.shape = shape;
		profile.angleD = angleD;
		
		if(this.isStatic){
			profile.entityLowerLeft = eLowerLeft;
		}
	}
	
	public void setShootBehaviour (IAoEOnShoot shootB)
	{
		aoeShootEffect = shootB;
	}
	
	public override void shootAt (Vector2 pos)
	{
		// The counter starts at int.MaxValue, so in practice the cooldown from rateOfFire is what
		// limits how often this passes.
		if (numShootsRemaining() > 0 && isReadyForNextShot())
		{
			numShootsLeft --;
			
			UpdateTimeWeaponIsNextAvailable();
			
			// Moving weapons recenter the trigger on the owning unit's current cell. This reads
			// unitOwner, so a non-static weapon needs a unit owner.
			if(!isStatic){
				profile.entityLowerLeft = unitOwner.cell;
			}
			
			string effName = null;
			if(isUnit)	{
				effName = "AOE Projectile";
			}
			else{
				// A building falls back to a fixed effect name when its model gives no
				// AttackEffect.
				effName = string.IsNullOrEmpty(buildingOwner.buildingModel.AttackEffect) ? "Pump Tower Hit" : buildingOwner.buildingModel.AttackEffect ;
			}
			
			float rotationZ = 0;
			Vector2 sourcePos = isUnit ? unitOwner.getCenter() : buildingOwner.getCenter();
			// Cone shots point profile.dir at the target and turn the effect to match. For
			// example, a target straight above the source gives dir (0,1) and Atan2 = π/2, so
			// rotationZ ≈ 90 degrees. The cone effect name replaces the earlier choice.
			if(profile.shape == GameTriggerRegion.Shape.Cone){
				profile.dir = (pos- sourcePos).normalized;

				float radians = Mathf.Atan2(profile.dir.y,profile.dir.x);
				rotationZ = radians*57.295f;

				effName = "Cone Tower Hit";
			}
			
			// The strategy runs after dir and the lower-left cell are written, so the AOE it
			// creates uses this shot's placement.
			aoeShootEffect.onShoot(this);
			
			// Plays the chosen effect at the source with the profile's tile range and the rotation
			// worked out above.
			EffectManager.Instance.addEffectAndPlay(effName,0.2f,sourcePos.x,sourcePos.y,profile.tileRange,rotationZ);
		}
	}
}

/// <summary>
/// Plain damage: one AOE sends Msg_TakeHitPoints with the weapon's current damage, raised by
/// whichever owner the weapon has.
/// </summary>
public class AoEDamageShoot:AoEWeapon.IAoEOnShoot
{

	public AoEDamageShoot ()
	{
	}
	
	public void onShoot (AoEWeapon aoeWeapon)
	{
		if(aoeWeapon.isUnit){
			new AOE(aoeWeapon.unitOwner,aoeWeapon.profile,MessageType.Msg_TakeHitPoints,aoeWeapon.damage);
		}
		else{
			new AOE(aoeWeapon.buildingOwner,aoeWeapon.profile,MessageType.Msg_TakeHitPoints,aoeWeapon.damage);
			
		}
	}
}
public class AoEUnitTransformShoot:AoEWeapon.IAoEOnShoot
{
	
	public AoEUnitTransformShoot ()
	{
	}
	
	public void onShoot (AoEWeapon aoeWeapon)
	{
		// Instead of an AOE, this casts the level-1 unit-transform spell at the owner's cell; a
		// building uses its center cell.
		SpellModel tmp = BaseModel<SpellModel>.getByTID(TID.TID_SPELL_UNIT_TRANSFORM,1);
		
		if(aoeWeapon.isUnit){
			aoeWeapon.unitOwner.battleMap.addSpell(tmp,aoeWeapon.unitOwner.cell);
		}
		else{
			aoeWeapon.buildingOwner.battleMap.addSpell(tmp,aoeWeapon.buildingOwner.centerCell);
		}
	}
}
public class AoEDamageAndSlowShoot:AoEWeapon.IAoEOnShoot
{
	public AoEDamageAndSlowShoot ()
	{
	}
	
	public void onShoot (AoEWeapon aoeWeapon)
	{
		if(aoeWeapon.isUnit){
			// Only building owners are supported; a unit-owned weapon throws on its first shot.
			throw new System.NotImplementedException("AoDamageAndSlowEffect Not implemented for units");
		}
		
		// Two AOEs share the same profile. The first deals damage; the second sends Msg_StartRage
		// with a RageProfile built from the building model's Ice fields.
		RageSpell.RageProfile rageP = new RageSpell.RageProfile(aoeWeapon.buildingOwner.buildingModel.IceTime,
		                                                        0,0,aoeWeapon.buildingOwner.buildingModel.IceSpeedInc,aoeWeapon.buildingOwner.buildingModel.IceAttackSpeedInc);
		
		new AOE(aoeWeapon.buildingOwner,aoeWeapon.profile,MessageType.Msg_TakeHitPoints,aoeWeapon.damage);
		new AOE(aoeWeapon.buildingOwner,aoeWeapon.profile,MessageType.Msg_StartRage,rageP);
		
	}
}

public class AoEPoisonShoot:AoEWeapon.IAoEOnShoot
{

	public AoEPoisonShoot ()
	{
	}
	
	public void onShoot (AoEWeapon aoeWeapon)
	{
		if(aoeWeapon.isUnit){
			throw new System.NotImplementedException();
		}
		
		// Units throw above. Poison strength comes from the model's Damage and 1/AttackSpeed, not
		// the weapon's damage field; for example, AttackSpeed 2 gives 0.5.
		new AOE(aoeWeapon.buildingOwner,aoeWeapon.profile,MessageType.Msg_GetPoison,new PoisonProps(aoeWeapon.buildingOwner.buildingModel.Damage,1.0f/aoeWeapon.buildingOwner.buildingModel.AttackSpeed));
		
	}
}
