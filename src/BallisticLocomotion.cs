/*
 * Moves a projectile along a Bezier curve picked by projectile name and by the grid offset from
 * start to target. The flight lasts the curve length divided by the model's Speed.
 */
using Cocos2D;

public class BallisticLocomotion:ProjectileLocomotion
{
	public CCBezierConfig bezConfig;

	public BallisticLocomotion (Projectile proj):base(proj)
	{
		Point target = GridExtensions.worldSpaceToGridSpace(proj.targetPos,Constants.BATTLE_MAP_GRID_SPACE);
		Point start = GridExtensions.worldSpaceToGridSpace(proj.origin,Constants.BATTLE_MAP_GRID_SPACE);
		bezConfig = proj.battleMap.getTPS().getBezierConfig(proj.projModel.Name,(target-start));
		duration = bezConfig.nPointsLen/proj.projModel.Speed;
	}

	public override void update (float dt)
	{
		elapsed += dt;
		// Once the duration has passed, the position is left as it is and Projectile.update sees
		// isDone and triggers the impact.
		if(elapsed < duration){
			proj.setPos(bezConfig.lerp(elapsed/duration,proj.origin.x,proj.origin.y));
			proj.updateCellFromPos(Constants.BATTLE_MAP_GRID_SPACE);
		}
	}
}
