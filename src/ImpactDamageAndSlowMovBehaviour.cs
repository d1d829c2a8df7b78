/*
 * Damages and slows on impact. A single-target projectile sends Msg_TakeHitpointsAndSlow, with the
 * shooter as payload, only to a target that still has the ID it had at launch and is not spawning,
 * dead or disabled. A projectile with a damage radius passes the same message to the AOE helper.
 */
using GarnoVik;

public class ImpactDamageAndSlowMovBehaviour : Projectile.IProjImpactBehaviour
{
    public ImpactDamageAndSlowMovBehaviour()
    {
    }

    //KERNEL
    public void impact(Projectile projectile)
    {
        if (projectile.damageRadius == 0)
        {
            // The reference may now stand for a different entity, so the ID recorded at launch
            // must still match.
            if (projectile.entityTarget != null && projectile.entityTarget.getID() == projectile.entityTargetId &&
                (!projectile.entityTarget.isSpawning() && !projectile.entityTarget.isDead() && !projectile.entityTarget.isDisabled()))
            {
                MessageDispatcher.Instance.DispatchMsg(0.0f, projectile.shooter.getID(), projectile.entityTarget.getID(), MessageType.Msg_TakeHitpointsAndSlow, projectile.shooter, true, true);
            }
        }
        else
        {
            AOE.createProjectileAOE(projectile, MessageType.Msg_TakeHitpointsAndSlow, projectile.shooter);

        }
    }
}
