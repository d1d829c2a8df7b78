/*
 * Fires projectile weapons for either a unit or a building owner, and rates how worthwhile an
 * entity is as a target for each projectile kind. The unit constructor passes shot counts,
 * critical-hit settings and a zero rate of fire to the base. The building constructor passes
 * int.MaxValue shots, zero critical-hit values and a given rate of fire. shootAt checks remaining
 * shots and readiness, spends a shot, restarts the cooldown, then hands a projectile to the
 * owner's battle map and plays the owner's attack effect. getDesirability stores a 0, 0.5 or 1
 * score in dLastDesirabilityScore and returns it.
 */
using System.Xml.Serialization;

using UnityEngine;
using UnityEngine.UI;

public class WeaponProjectile : Weapon
{
    #region Members

    /// <summary>
    /// The projectile model's WeaponTID is cast into the base weapon id. The model is passed to
    /// every spawned projectile, and its Speed answers getMaxProjectileSpeed.
    /// </summary>
    private ProjectileModel projModel;

    #endregion // Members

    #region Constructor

    /// <summary>
    /// Unit constructor
    /// </summary>
    public WeaponProjectile(Unit owner,
                            int nShoots,
                            int maxShoots,
                            ProjectileModel projectileModel,
                            int damage,
                            int criticalHitProb,
                            float criticalHitDamageMult,
                            bool showDamageFloatingNumberOnInpact)
        : base((int)(projectileModel.WeaponTID), nShoots, maxShoots, owner, damage, criticalHitProb, criticalHitDamageMult, showDamageFloatingNumberOnInpact, 0)
    {
        projModel = projectileModel;
    }

    /// <summary>
    /// Building constructor
    /// </summary>
    public WeaponProjectile(Building owner,
                            ProjectileModel projectileModel,
                            int damage,
                            float rateOfFire,
                            bool showDamageFloatingNumberOnInpact)
        : base((int)(projectileModel.WeaponTID), int.MaxValue, int.MaxValue, owner, damage, 0, 0, showDamageFloatingNumberOnInpact, rateOfFire)
    {
        projModel = projectileModel;
    }

    #endregion // Constructor

    #region Implementation of IWeapon

    public override void shootAt(Vector2 pos)
    {
        if (numShootsRemaining() > 0)
        {
            if (isReadyForNextShot())
            {
                // The shot is counted and the next available time set before the projectile is
                // spawned.
                numShootsLeft--;
                UpdateTimeWeaponIsNextAvailable();

                // A local copy lets per-shot modifiers change this shot's damage without altering
                // the stored damage.
                int damageToUse = damage;
                if (isUnit == true)
                {
                    // Unit shots may adjust damage through tryPreferedTarget and use the unit
                    // model's DamageRadius. The critical flag passed on is always false.
                    tryPreferedTarget(ref damageToUse);
                    unitOwner.battleMap.addProjectile(projModel, unitOwner, damageToUse, unitOwner.unitModel.DamageRadius, pos, showDamageFloatingNumberOnInpact, false);
                    EffectManager.Instance.addEffectAndPlay(unitOwner.unitModel.AttackEffect, 0,0,0,0,0,null);
                }
                else
                {
                    // Building shots roll a critical hit instead, use a zero damage radius, and
                    // pass the roll result on to the projectile.
                    bool isCriticalHit = tryCriticalHit(ref damageToUse);
                    buildingOwner.battleMap.addProjectile(projModel, buildingOwner, damageToUse, 0, pos, showDamageFloatingNumberOnInpact, isCriticalHit);
                    EffectManager.Instance.addEffectAndPlay(buildingOwner.buildingModel.AttackEffect, 0,0,0,0,0,null);
                }
            }
        }
    }

    public override float getDesirability(BattleMapGameEntity entity)
    {
        // With no shots left, every entity scores 0 and no type checks run.
        if (numShootsLeft == 0)
        {
            dLastDesirabilityScore = 0.0f;
        }
        else
        {
            TID entityID = entity.getCommonModel().getTID();
            WeaponType weaponType = (WeaponType)getWeaponType();
            switch (weaponType)
            {
                // The shotgun scores 1 only for dead-character targets and 0 for everything else.
                case WeaponType.Projectile_Shotgun:
                    {
                        bool bWillBeViable = entityID.isDeadCharacter();
                        dLastDesirabilityScore = (bWillBeViable == true) ? 1.0f : 0.0f;
                        break;
                    }
                // The machinegun scores 1 only for units sharing the owner's team action. For
                // example, an allied unit scores 1, while an enemy unit or any non-unit scores 0.
                case WeaponType.Projectile_Machinegun:
                    {
                        if (entityID.isUnit())
                        {
                            if (entity.getTeamAction() == unitOwner.getTeamAction())
                            {
                                dLastDesirabilityScore = 1.0f;
                            }
                            else
                            {
                                dLastDesirabilityScore = 0.0f;
                            }
                        }
                        else
                        {
                            dLastDesirabilityScore = 0.0f;
                        }
                        break;
                    }
                // Poison scores 1 only for enemy units without an active poison substate, so
                // already-poisoned enemies, allies and non-units score 0.
                case WeaponType.Projectile_Poison:
                    {
                        if (entityID.isUnit())
                        {
                            if (entity.getTeamAction() != unitOwner.getTeamAction())
                            {
                                if (entity.isSubStateActive(BattleMapGameEntity.SubState.poison) == true)
                                {
                                    dLastDesirabilityScore = 0.0f;
                                }
                                else
                                {
                                    dLastDesirabilityScore = 1.0f;
                                }
                            }
                            else
                            {
                                dLastDesirabilityScore = 0.0f;
                            }
                        }
                        else
                        {
                            dLastDesirabilityScore = 0.0f;
                        }
                        break;
                    }
                // For other types, dead characters and allies score 0 and enemy non-units score 1.
                // Enemy units score 1 if poisoned and 0.5 otherwise, so an unpoisoned enemy unit
                // ranks below a poisoned one or a non-unit.
                default:
                    {
                        if (entityID.isDeadCharacter())
                        {
                            dLastDesirabilityScore = 0.0f;
                        }
                        else
                        {
                            bool bIsAlly = entity.getTeamAction() == unitOwner.getTeamAction();
                            if (bIsAlly == true)
                            {
                                dLastDesirabilityScore = 0.0f;
                            }
                            else
                            {
                                if (entityID.isUnit())
                                {
                                    if (entity.isSubStateActive(BattleMapGameEntity.SubState.poison) == true)
                                    {
                                        dLastDesirabilityScore = 1.0f;
                                    }
                                    else
                                    {
                                        dLastDesirabilityScore = 0.5f;
                                    }
                                }
                                else
                                {
                                    dLastDesirabilityScore = 1.0f;
                                }
                            }
                        }
                        break;
                    }
            }
        }

        // The same score stays in dLastDesirabilityScore after the call.
        return dLastDesirabilityScore;
    }

    #endregion // Implementation of IWeapon

    #region Getter

    public float getMaxProjectileSpeed()
    {
        return projModel.Speed;
    }
    #endregion // Getter
}
