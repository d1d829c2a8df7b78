/*
 * A battle-map entity that flies from its shooter toward a target position and resolves on
 * arrival. init records the shooter, target and damage data, picks a ballistic or straight-line
 * locomotion, offsets the start point and marks the entity alive. update then advances the
 * locomotion each frame, re-sorts the sprite when the grid cell changes and may rotate it. When
 * the locomotion reports done, setImpacted passes the projectile to its IProjImpactBehaviour.
 * Subclasses extend init and cellChanged.
 */
using Cocos2D;
using UnityEngine;

using GarnoVik.MemStream;

public class Projectile:BattleMapGameEntity, ITMemoryStream
{
	
	public ProjectileModel projModel;
	public BattleMapGameEntity shooter;
	public BattleMapGameEntity entityTarget;
	/// <summary>
	/// ID of the target at launch, kept so impact code can tell whether entityTarget still refers
	/// to the same entity.
	/// </summary>
	public int entityTargetId;
	public Vector2 targetPos;
	
	public BattleMap world;
	public Vector2 origin;
	public SpriteRenderer spRenderer;
	
	public int damageInflicted;
	
	/// <summary>
	/// Zero means a single-target hit. Above zero, impactCell is set at launch and
	/// createImpactTriggerProfile uses this value as the tile range.
	/// </summary>
	public int damageRadius;
	public bool bImpacted;
	public Point impactCell;
	public bool showDamageFloatingNumberOnInpact;
	public bool criticalHit;
	
	public float ownerRateOfFire;
	public IProjImpactBehaviour impactBehaviour;
	protected Point prevCell;
	
	public ProjectileLocomotion locomotion;
	
	private Regulator rotationRegulator;
	
	public interface IProjImpactBehaviour{
		void impact(Projectile projectile);
	}
	
	protected override void Awake ()
	{
		base.Awake();
		spRenderer = this.GetComponent<SpriteRenderer>();
	}
	
	public virtual bool init(BattleMap world,BattleMapGameEntity shooter,Vector2 targetPos, int damage ,
		int damageRadius, ProjectileModel projectileInfo,bool showDamageFloatingNumberOnInpact, bool criticalHit, IProjImpactBehaviour impBehaviour){
		
		// Assigns a fresh entity ID on every init.
		init(AdminID.getNextValidID(),world);
		
		this.targetPos = targetPos ;
		this.bImpacted = false;
		
		damageInflicted = damage;
		this.damageRadius = damageRadius;
		this.boundingRadius = projectileInfo.Radius;
		
		this.shooter = shooter;
		// The target comes from the shooter's target system, not from targetPos, and its ID is
		// read at once, so the shooter must have a target.
		entityTarget = shooter.getTargetSys().getTarget();
		entityTargetId = entityTarget.getID(); 
		this.showDamageFloatingNumberOnInpact = showDamageFloatingNumberOnInpact;
		this.criticalHit = criticalHit;
		
		this.ownerRateOfFire = shooter.getWeaponSys().getCurrentWeapon().getRateOfFire();
		
		projModel = projectileInfo;
		impactBehaviour = impBehaviour;
		origin = shooter.getCenter();
		
		// The locomotion is built while origin is still the shooter's center, so its path and
		// duration are measured from there. The offset below only moves the starting point.
		if(projModel.IsBallistic){
			locomotion = new BallisticLocomotion(this);
		}
		else	{
			locomotion = new LinealLocomotion(this);
		}

		Vector2 direction = targetPos-shooter.getCenter();
		// StartOffset is mirrored toward the side of travel. For example, StartOffset 0.3 with a
		// target to the left shifts the start 0.3 left, then raises it by StartHeight.
		int lateralOffsetDir = direction.x<0 ? -1:1;
		
		origin += new Vector2(projectileInfo.StartOffset*lateralOffsetDir,projectileInfo.StartHeight); 
		
		setPos(origin);
		updateCellFromPos(Constants.BATTLE_MAP_GRID_SPACE);
		// Seeding prevCell with the starting cell keeps the first update from calling cellChanged.
		prevCell = cell;
		
		if(this.damageRadius > 0){
			impactCell = GridExtensions.worldSpaceToGridSpace(targetPos,Constants.BATTLE_MAP_GRID_SPACE);
		}

		useTopLayer(projModel.UseTopLayer);
		
		onProjectileSpawn(this);

		// If init runs again on the same instance, the existing regulator is reset rather than
		// replaced; it limits how often rotation is updated.
		if(projModel.UseRotate){
			if(rotationRegulator == null){
				rotationRegulator = new Regulator(12f, true);
			}
			else{
				rotationRegulator.reset();
			}
		}
		else{
			rotationRegulator = null;
		}
		
		setAlive();	
		
		return true;
	}
	
	protected virtual void cellChanged ()
	{
		updateSortingOrder();
		prevCell = cell;
	}
	
	public override void update (float dt)
	{
		// Impact happens on the update after the locomotion finishes. The isDead check stops
		// setImpacted from running twice, since setImpacted marks the projectile dead.
		bool isDone = locomotion.isDone();
		
		if(isDone){
			if(!isDead()){
				setImpacted(true);
			}
		}
		else	{
			Vector2 prevPos = position;
			
			locomotion.update(dt);
			
			if(prevCell.x != cell.x || prevCell.y != cell.y){
				cellChanged();
			}

			// Rotation changes only when the regulator allows it and both x and y moved this
			// frame.
			if(projModel.UseRotate && rotationRegulator.isReady() && prevPos.x != position.x && prevPos.y != position.y){
				updateRotation(prevPos,position);
			}
			
		}
	}

	/// <summary>
	/// Converts the step vector to degrees (57.295 per radian) and folds negative angles into
	/// 0–360. For example, a step of (0,-1) gives -90, stored as 270.
	/// </summary>
	private void updateRotation(Vector2 from, Vector2 to){
		Vector2 diff = to-from;

		float angleInRads = Mathf.Atan2(diff.y,diff.x);
		float angleInDeg = angleInRads*57.295f;
		if(angleInDeg < 0){
			angleInDeg += 360; 
		}

		transform.setRotationZ(angleInDeg);
	}
	
	public override void render ()
	{
		base.render();
	}
	
	public override Vector2 getCenter ()
	{
		return position;
	}
	
	public bool hasImpacted ()
	{
		return bImpacted;
	}
	
	/// <summary>
	/// Marks the projectile dead before calling the behaviour, then raises the death event and
	/// plays the shooter's hit effect.
	/// </summary>
	protected virtual void setImpacted (bool impacted)
	{
		setDead();
		if(impactBehaviour != null){
			impactBehaviour.impact(this);
		}

		onProjectileDied(this);
		
		EffectManager.Instance.addEffectAndPlay(shooter.getCommonEffectModel().getHitEffect());
		
	}
	
	protected void updateSortingOrder(){
		// Order comes from the current cell, so it must be refreshed on each cell change, which
		// cellChanged does.
		spRenderer.sortingOrder = TileUtils.calculateLayerSortingOrder(cell,160) + 1000;
	}
	
	
	/// <summary>
	/// Top-layer projectiles stay on the Default sorting layer; the others move to BuildingGround.
	/// </summary>
	protected void useTopLayer (bool useTopLayer)
	{
		spRenderer.sortingLayerName = "Default";
		
		if(useTopLayer){
		}
		else{
			spRenderer.sortingLayerName = "BuildingGround";
		}
	}
	
	/// <summary>
	/// Builds a one-shot circular trigger at impactCell with damageRadius as its range. An
	/// attacking shooter gives affectTeam Attacker with units only; any other gives Defender with
	/// units and buildings. impactCell is only set when damageRadius &gt; 0.
	/// </summary>
	public GameTrigger.TriggerProfile createImpactTriggerProfile(){
		GameTrigger.TriggerProfile p=new GameTrigger.TriggerProfile();
		
		if(shooter.getTeamAction() == TeamAction.attack){
			p.affectTeam = AffectToTeam.Attacker;
			p.affectEntities = AffectToEntities.Unit;
		}
		else{
			p.affectTeam = AffectToTeam.Defender;
			p.affectEntities = AffectToEntities.UnitAndBuilding;
		}
		
		p.shared = true;
		
		p.TID = TID.TID_TRIGGER_AOE;
		
		p.targetPerSec = 0;//has to be the default value so it is just executed once
		p.startDelay = 0;//the default value
		p.durationActive = 0;//the default value
		
		p.entityLowerLeft = impactCell;
		p.entityWidth = 2;
		p.entityHeight = 2;
		p.tileRange = damageRadius;
		
		p.shape = GameTriggerRegion.Shape.Circular;

		return p;
	}
	
	//commonEffectModels
	public override ICommonEffectModel getCommonEffectModel(){
		return projModel;
	}

	public virtual void SaveState(TMemoryStream memStream)
	{
	}
	
	public virtual void RestoreState(TMemoryStream memStream)
	{
	}
	
	public virtual void AssertState(TMemoryStream memStream)
	{
	}
}
