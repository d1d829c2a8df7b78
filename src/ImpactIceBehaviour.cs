/*
 * Damages the target and then sends it a RageProfile built from the ice settings of the shooting
 * building's model, as Msg_StartRage. It goes to a target that still matches its launch ID and is
 * alive and enabled, or through the AOE helper when the projectile has a radius.
 */
using GarnoVik;
using UnityEngine;

public class ImpactIceBehaviour : Projectile.IProjImpactBehaviour
{
    public ImpactIceBehaviour()
    {
    }

    //mockup
    public void impact(Projectile projectile)
    {

        // Damage is dispatched first, so it has already landed if the Building cast below throws.
        new ImpactDamageBehaviour().impact(projectile);
        // The shooter must be a Building; any other entity makes this cast throw.
        Building info = (Building)projectile.shooter;
        RageSpell.RageProfile profile = new RageSpell.RageProfile(info.buildingModel.IceTime, 0, 0, info.buildingModel.IceSpeedInc, info.buildingModel.IceAttackSpeedInc);
        Debug.Log("kt check recycle id. Look the code from impactDamageBehavior");
        if (projectile.damageRadius == 0)
        {
            // Sends only to the same live target, as the other impacts do.
            if (projectile.entityTarget != null && projectile.entityTarget.getID() == projectile.entityTargetId
                && (!projectile.entityTarget.isDead() && !projectile.entityTarget.isDisabled()))
                MessageDispatcher.Instance.DispatchMsg(0.0f, projectile.shooter.getID(), projectile.entityTarget.getID(), MessageType.Msg_StartRage, profile, true, true);
        }
        else
        {
            AOE.createProjectileAOE(projectile, MessageType.Msg_StartRage, profile);
        }
    }
}
