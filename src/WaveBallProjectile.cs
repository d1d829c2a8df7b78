/*
 * A wave projectile that damages opponent units it passes through, rather than acting only on
 * impact. init snaps the target to a grid cell's world position, sizes the sprite from
 * boundingRadius and starts a traveling effect lasting the flight's duration. Each grid-cell
 * change then runs a radius check against opponent units, and each unit is hit at most once per
 * flight.
 */
using UnityEngine;
using Cocos2D;
using System.Collections.Generic;

public class WaveBallProjectile:Projectile
{
	private Effect effect;
	/// <summary>
	/// Used as a set of unit IDs already hit; the byte value is never read.
	/// </summary>
	private IDictionary<int,byte> collided = new Dictionary<int,byte>();
	
	
	public override bool init(BattleMap world, BattleMapGameEntity shooter, Vector2 target, int damage, int damageRadius, ProjectileModel projectileInfo, bool showDamageFloatingNumberOnInpact, bool criticalHit, IProjImpactBehaviour impB)
	{
		Point cell = GridExtensions.worldSpaceToGridSpace(target,Constants.BATTLE_MAP_GRID_SPACE);
		target = GridExtensions.gridSpaceToWorldSpace(cell,Constants.BATTLE_MAP_GRID_SPACE);
		base.init(world, shooter, target, damage, damageRadius, projectileInfo, showDamageFloatingNumberOnInpact, criticalHit, impB);
		
		// Cleared on every init so a reused instance can hit the same units again.
		collided.Clear();
		
		transform.setScale(boundingRadius*2,boundingRadius*2);
		
		//non rotating waves
		if(!projModel.UseRotate){
			Vector2 directionTarget = target-this.origin;
			// Non-rotating waves are turned once toward the target here, since update will not
			// rotate them.
			transform.setRotationZ(directionTarget);
		}
		
		effect = EffectManager.Instance.addEffectAndPlay(projModel.TravelingEffect, locomotion.duration);
		
		return true;
	}
	
	public override void finalize ()
	{
		base.finalize ();
	}
	
	public override void destroy ()
	{
		// Removes the traveling effect started in init.
		EffectManager.Instance.removeEffect(effect);
	}
	
	protected override void cellChanged ()
	{
		base.cellChanged();
		testForImpact();
	}
	
	private void testForImpact(){
		IList<Unit> opponents =  this.shooter.getTeam().getOpponent().getUnits();
		
		for(int j = 0;j< opponents.Count;j++ ){
			Unit unit =  opponents[j];
			
			// Units that are spawning, dead, sleeping, reviving, jumping or disabled are skipped,
			// and they can still be hit later in the flight.
			if(!unit.isSpawning() && !unit.isDead() && !unit.isSleeping()
				&& !unit.isReviving() && !unit.isJumping() && !unit.isDisabled()){
				
				int ID = unit.getID();
				
				if(collided.ContainsKey(ID)){
					continue;
				}
				
				// A unit is hit when its center lies within boundingRadius of the wave's position;
				// squared values are compared, so no square root is needed.
				if( Vector2Utils.distanceSq(unit.getCenter(), position) <= boundingRadius*boundingRadius)
				{
					collided.Add(ID,0);
					SingletonMono<MessageDispatcher>.Instance.DispatchMsg(0.0,shooter.getID(),ID,MessageType.Msg_TakeHitPoints,damageInflicted,true,true);
				}
			}
		}
	}
}
