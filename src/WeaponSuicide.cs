/*
 * Self-destruct weapon for a unit, built with the fixed weapon id 340001. Firing ignores the
 * target position and damages the owning unit.
 */
using System.Xml.Serialization;

using UnityEngine;
using UnityEngine.UI;

public class WeaponSuicide : Weapon
{
    #region Constructor

    public WeaponSuicide(Unit owner,
                         int nShoots,
                         int maxShoots, 
                         int damage,
                         int criticalHitProb,
                         float criticalHitDamageMult,
                         bool showDamageFloatingNumberOnInpact,float rateOfFire)
        : base(340001, nShoots, maxShoots, owner, damage, criticalHitProb, criticalHitDamageMult, showDamageFloatingNumberOnInpact,rateOfFire)
    {
    }
    #endregion // Constructor

    #region Implementation of IWeapon

    public override void shootAt(Vector2 pos)
    {
        if (numShootsRemaining() > 0)
        {
            if (isReadyForNextShot())
            {
                // When shots remain and the weapon is ready, a take-hit-points message with a very
                // large amount is dispatched to the owner's own id.
                MessageDispatcher.Instance.DispatchMsg(0, 0, unitOwner.getID(), MessageType.Msg_TakeHitPoints, 99999999, true, true);  
            }
        }
    }
    #endregion // Implementation of IWeapon
}
