/*
 * Sends Msg_StartMagicHeal, with the shooter's unit model as payload, to a single target that
 * still has its launch ID and is neither dead nor disabled. Unlike the damage impacts, a target
 * that is spawning can still be healed.
 */
using GarnoVik;
using System;
using UnityEngine;

public class ImpactHealBehaviour : Projectile.IProjImpactBehaviour
{
    public ImpactHealBehaviour()
    {
    }

    /// Mockup
    public void impact(Projectile projectile)
    {
        if (projectile.damageRadius == 0)
        {
            if (projectile.entityTarget != null && projectile.entityTarget.getID() == projectile.entityTargetId && (!projectile.entityTarget.isDead() && !projectile.entityTarget.isDisabled()))
            {
                // The shooter must be a Unit; any other entity makes this cast throw.
                MessageDispatcher.Instance.DispatchMsg(0.0f, projectile.shooter.getID(), projectile.entityTarget.getID(), MessageType.Msg_StartMagicHeal, ((Unit)projectile.shooter).unitModel, true, true);
            }
        }
        else
        {
            throw new NotImplementedException("revive for agro projectiles is not implemented");
        }
    }
}
