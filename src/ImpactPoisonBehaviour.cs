/*
 * Poisons a single target that still has its launch ID and is neither dead nor disabled. It sends
 * Msg_GetPoison with PoisonProps built from the shooter's unit-model Projectile2Damage and
 * PoisonInterval.
 */
using System;
using UnityEngine;

public class ImpactPoisonBehaviour : Projectile.IProjImpactBehaviour
{
    public ImpactPoisonBehaviour() { }

    //KERNEL
    public void impact(Projectile projectile)
    {
        if (projectile.damageRadius == 0)
        {
            if (projectile.entityTarget != null && projectile.entityTarget.getID() == projectile.entityTargetId
                && (!projectile.entityTarget.isDead() && !projectile.entityTarget.isDisabled()))
            {
                // The model is read when the projectile lands, not when it was fired, and the
                // shooter must be a Unit or the cast throws.
                UnitModel uModel = ((Unit)projectile.shooter).unitModel;
                MessageDispatcher.Instance.DispatchMsg(0.0f, projectile.shooter.getID(), projectile.entityTarget.getID(), MessageType.Msg_GetPoison,
                    new PoisonProps(uModel.Projectile2Damage, uModel.PoisonInterval), true, true);
            }
        }
        else
        {
            throw new NotImplementedException("revive for agro projectiles is not implemented");
        }
    }
}
