/*
 * Applies plain damage on impact, using the projectile's damageInflicted. A single-target hit goes
 * only to a target that still has its launch ID and is not spawning, dead or disabled. A critical
 * hit also makes the shooter's current weapon show a floating number. A projectile with a damage
 * radius hands the amount to the AOE helper instead.
 */
using UnityEngine;
/// <summary>  
/// <para>  
/// Impaction damage behaviour.
/// </para> 
/// </summary> 
public class ImpactDamageBehaviour : Projectile.IProjImpactBehaviour
{
    public ImpactDamageBehaviour()
    {
    }

    //Kernel
    public void impact(Projectile projectile)
    {
        // Read once so the damage message and the floating number carry the same amount.
        int dmgInflicted = projectile.damageInflicted;
        if (projectile.damageRadius == 0)
        {
            if (projectile.entityTarget != null && projectile.entityTarget.getID() == projectile.entityTargetId )
            {
                if (!projectile.entityTarget.isSpawning() && !projectile.entityTarget.isDead() && !projectile.entityTarget.isDisabled())
                {
                    MessageDispatcher.Instance.DispatchMsg(0.0f, projectile.shooter.getID(), projectile.entityTarget.getID(), MessageType.Msg_TakeHitPoints, dmgInflicted, true, true);
                    // Only critical hits send the floating-number message from here. The AOE
                    // branch never sends it.
                    if (projectile.criticalHit) projectile.shooter.getWeaponSys().getCurrentWeapon().sendDamageFloatingNumberMSG(projectile.criticalHit, dmgInflicted);
                }
            }
        }
        else
        {
            AOE.createProjectileAOE(projectile, MessageType.Msg_TakeHitPoints, dmgInflicted);

        }
    }
}
