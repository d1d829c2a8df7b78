/*
 * Base for all weapons. It holds the owner (a unit or a building, flagged by isUnit), the
 * ammunition, damage and cooldown state that subclasses read and update in shootAt. A typical shot
 * checks numShootsRemaining and isReadyForNextShot, decrements numShootsLeft and calls
 * UpdateTimeWeaponIsNextAvailable. It may then adjust a copy of damage through tryCriticalHit and
 * tryPreferedTarget. Cooldown times come from GlobalTimePlanner's battle clock.
 */
using UnityEngine;


public abstract class Weapon
{
	protected float dLastDesirabilityScore;
	
	public Building buildingOwner;
	public Unit unitOwner;
	/// <summary>
	/// True from the Unit constructor and false from the Building one; only the matching owner
	/// field is set.
	/// </summary>
	public bool isUnit;
	
	protected int type;
	protected int numShootsLeft;
	protected int maxShoots;
	/// <summary>
	/// Battle time in seconds before which isReadyForNextShot returns false, when a positive
	/// rateOfFire is set.
	/// </summary>
	protected double timeNextShootAvaliable;
	/// <summary>
	/// Used as seconds between shots; 0 or less turns the cooldown off.
	/// </summary>
	protected float rateOfFire = 0;
	public int damage;
	/// <summary>
	/// Captured at construction; setDefaultDamage restores damage from it.
	/// </summary>
	protected int defaultDamage;
	protected int incDamageTimes;
	private int criticalHitProb;
	private float criticalHitMult;
	
	protected bool showDamageFloatingNumberOnInpact;
	
	public abstract void shootAt(Vector2 pos);
	
	/// <summary>
	/// Shared by both public constructors, which then set the owner.
	/// </summary>
	private Weapon(int gunType,int numStartShoots,int maxShoots,int damage,int criticalHitProb, float criticalHitMult, bool showDamageFloatingNumberOnInpact,float rateOfFire = 0)
	{
		type = gunType;
		numShootsLeft = numStartShoots;
		this.maxShoots = maxShoots;
		this.damage = damage;
		defaultDamage = this.damage;
		this.criticalHitProb = criticalHitProb;
		this.criticalHitMult = criticalHitMult; 
		this.rateOfFire = rateOfFire;
		timeNextShootAvaliable = 0 ;
		dLastDesirabilityScore = 0 ;
		this.showDamageFloatingNumberOnInpact = showDamageFloatingNumberOnInpact;
	}
	
	public Weapon(int gunType,int numStartShoots,int maxShoots,Unit owner,int damage,int criticalHitProb, float criticalHitMult, bool showDamageFloatingNumberOnInpact,float rateOfFire = 0)
		:this(gunType,numStartShoots,maxShoots,damage,criticalHitProb,criticalHitMult,showDamageFloatingNumberOnInpact,rateOfFire){
		unitOwner = owner;
		isUnit = true;
	}
	
	public Weapon(int gunType,int numStartShoots,int maxShoots,Building owner,int damage,int criticalHitProb, float criticalHitMult , bool showDamageFloatingNumberOnInpact, float rateOfFire = 0)
		:this(gunType,numStartShoots,maxShoots,damage,criticalHitProb,criticalHitMult,showDamageFloatingNumberOnInpact,rateOfFire){
		buildingOwner = owner;
		isUnit = false;
	}
	
	public virtual void render() { }
	
	public virtual double getDesirability(double DistToTarget) {
		return 0;
	}
	
	public virtual float getDesirability(BattleMapGameEntity entity){
		return 0f;
	}
	
	public double getLastDesirabilityScore() {
		return dLastDesirabilityScore;
	}
	
	public int getNumShootsRemaining(){
		return numShootsLeft;
	}

	public void decrementNumRounds() {	
		if (numShootsLeft>0)
			numShootsLeft--;
		
	}
	
	public int getWeaponType(){
		return type;
	}
	
	protected bool isReadyForNextShot(){
		
		// For example, rateOfFire 1.5 and a shot at 10 s set the next time to 11.5; at 11 s this
		// returns false, and at 11.5 s true.
		if(rateOfFire > 0){
			return (timeNextShootAvaliable-SingletonMono<GlobalTimePlanner>.Instance.battleNowSec()) <= 0;
		}
		else{
			return true;
		}
	}
	
	protected void UpdateTimeWeaponIsNextAvailable(){
		if(rateOfFire > 0){
			timeNextShootAvaliable = SingletonMono<GlobalTimePlanner>.Instance.battleNowSec() + rateOfFire;
		}
	}
	
	public virtual bool AimAt(Vector2 target) {
		return true;
	}
	
	/// <summary>
	/// Adds num and clamps the result to 0..maxShoots, so a negative num removes shots without
	/// going below zero.
	/// </summary>
	public virtual void incrementShootsShooted(int num){
		numShootsLeft += num;
		numShootsLeft = Mathf.Clamp(numShootsLeft,0,maxShoots);
	}
	
	public int numShootsRemaining() {
		return numShootsLeft;
	}
	
	protected virtual void initializeFuzzyModule() {
	}
	
	public float getRateOfFire(){
		return rateOfFire;
	}
	
	/// <summary>
	/// Return true if a critical hit was made
	/// </summary>
	/// <returns>true if a critical hit was made</returns>
	public bool tryCriticalHit(ref int damage){
		bool critical = false;
		// With probability 0 no roll is made and damage is left as is; otherwise the helper may
		// change damage in place.
		if(criticalHitProb > 0){
			critical = CriticalHitHelper.tryCriticalHit(criticalHitProb,criticalHitMult,ref damage);
		}
		
		return critical;
	}
	
	protected bool tryPreferedTarget(ref int damage){
		//prefered target dmg increase
		int percentage = 0;
		
		// Uses the unit owner when one is set, otherwise the building owner; the target system
		// returns the bonus percentage through the ref.
		bool bonusApplied = unitOwner ? unitOwner.getTargetSys().isPreferedTarget(ref percentage) :
			buildingOwner.getTargetSys().isPreferedTarget(ref percentage);
		
		if(bonusApplied){
			damage = (int)(damage * percentage);
		}
		return bonusApplied;
	}
	
	public void sendDamageFloatingNumberMSG(bool criticalHit,int damageAsValue){
		if(showDamageFloatingNumberOnInpact){
			BattleMapGameEntity target = unitOwner? unitOwner.getTargetSys().getTarget() : buildingOwner.getTargetSys().getTarget() ;

			if(target != null){
				FloatingElementInfo info = new FloatingElementInfo();
				info.criticalHit = criticalHit;
				info.text = damageAsValue.ToString();
				// The number stays up for 1/rateOfFire seconds; for example, rateOfFire 0.5 gives
				// 2.
				info.lifeTime = 1.0f/rateOfFire;
				SingletonMono<MessageDispatcher>.Instance.DispatchMsg(0.0,unitOwner? unitOwner.getID() : buildingOwner.getID(),(unitOwner? unitOwner.getTargetSys().getTarget().getID() : buildingOwner.getTargetSys().getTarget().getID()),MessageType.Msg_ShowDamageFloatingNumber,info,true,true);
			}
		}
	}
	
	public void setDamage(int newDamage){
		damage = newDamage;
	}
	
	public int getDefaultDamage(){
		return defaultDamage;
	}
	
	public int getDamage(){
		return damage;
	}
	
	public void setDefaultDamage(){
		damage = defaultDamage;
		incDamageTimes = 0;
	}
	
	public void setRateOfFire(float rateOF){
		if(rateOF != rateOfFire){
			// Keeps the time already waited since the last shot when the rate changes, and delta
			// is that last shot time. For example, an old rate of 2 with the next shot at 12 gives
			// a last shot at 10. At 11, elapsed is 1, and a new rate of 4 moves the next shot to
			// 14.
			double currTime = SingletonMono<GlobalTimePlanner>.Instance.nowSec();
			
			double delta = timeNextShootAvaliable - rateOfFire;
			double elapsed = currTime - delta;
			
			rateOfFire = rateOF;
			timeNextShootAvaliable = currTime + rateOfFire - elapsed;
		}
	}
	
	public void setShoots(int shoots){
		numShootsLeft = shoots;
	}
	
	public int getMaxShoots(){
		return maxShoots;
	}
	
	public virtual void dispose(){
		
	}
}
