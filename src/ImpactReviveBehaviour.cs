/// <summary>
/// On impact of a single-target projectile, sends Msg_ReviveTo from the shooter to the target. It
/// does so only if the target still exists, is alive and still has the ID recorded at launch. The
/// shooter is cast to Unit, and projectiles with a damage radius throw.
/// </summary>
public class ImpactReviveBehaviour:Projectile.IProjImpactBehaviour
{

	public ImpactReviveBehaviour()
	{
	}
	
	public void impact (Projectile projectile)
	{
		if(projectile.damageRadius == 0)	{
			if(projectile.entityTarget != null && projectile.entityTarget.getID()== projectile.entityTargetId && projectile.entityTarget.isAlive()){
				Unit shooter = (Unit)projectile.shooter;
				SingletonMono<MessageDispatcher>.Instance.DispatchMsg(0.0,projectile.shooter.getID(),projectile.entityTarget.getID(),MessageType.Msg_ReviveTo,(object)shooter,true,true);
			}
		}
		else	{
			throw new System.NotImplementedException("revive for agro projectiles is not implemented");
		}
	}
}
