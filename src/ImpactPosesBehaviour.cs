/*
 * Sends Msg_StartPosses with a null payload to a single target that still matches its launch ID
 * and is neither dead nor disabled. The receiver gets only the sender and receiver IDs.
 */
using System;
using UnityEngine;

public class ImpactPosesBehaviour : Projectile.IProjImpactBehaviour
{
    public ImpactPosesBehaviour()
    {
    }

    //KERNEL
    public void impact(Projectile projectile)
    {

       if (projectile.damageRadius == 0)
        {
            // Spawning targets are not excluded here, unlike the damage impacts.
            if (projectile.entityTarget != null && projectile.entityTarget.getID() == projectile.entityTargetId
                && (!projectile.entityTarget.isDead() && !projectile.entityTarget.isDisabled()))
            {
                MessageDispatcher.Instance.DispatchMsg(0.0f, projectile.shooter.getID(), projectile.entityTarget.getID(), MessageType.Msg_StartPosses, null, true, true);
            }
        }
        else
        {
            throw new NotImplementedException("revive for agro projectiles is not implemented");
        }
    }
}
