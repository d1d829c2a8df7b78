/*
 * Moves a projectile in a straight line at the model's Speed. With LifeTime 0 it goes exactly to
 * the target; with a LifeTime it goes a fixed distance along the aim direction.
 */
using UnityEngine;

public class LinealLocomotion:ProjectileLocomotion
{
	private Vector2 desplacement;

	public LinealLocomotion (Projectile proj):base(proj)
	{
		Vector2 dir = proj.targetPos-proj.origin;

		if(proj.projModel.LifeTime == 0)	{
			desplacement = dir;
		}
		else	{
			// For example, Speed 4 and LifeTime 2 travel 8 units whatever the target distance, so
			// duration is 8/4 = 2 seconds.
			float maxDist = proj.projModel.Speed*proj.projModel.LifeTime;
			desplacement = dir.normalized*maxDist;
		}

		duration = Utils.fastMagnitude(desplacement.sqrMagnitude)/proj.projModel.Speed;
	}

	public override void update (float dt)
	{
		elapsed += dt;
		if(elapsed <= duration){
			proj.setPos(proj.origin+(desplacement*elapsed/duration));
			proj.updateCellFromPos(Constants.BATTLE_MAP_GRID_SPACE);
		}
	}
}
