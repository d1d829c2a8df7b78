/*
 * A chain-lightning defence with a single weapon that takes its damage from the model, has
 * unlimited clip and ammo, and fires at an interval of 1 / AttackSpeed, for example 0.5 for a
 * speed of 2; the weapon is wrapped in the tower's weapon system.
 */
using UnityEngine;

//------------------------------------------------------------------------
public class ChainLightingDefenseBuilding : DefenseBuilding
{
    //--------------------------------------------------------------------
    public ChainLightingDefenseBuilding () {}

    //--------------------------------------------------------------------
    public override void initDefense ()
    {
        base.initDefense ();

        float shootRate = this.buildingModel.AttackSpeed;
        int bulletDamage = this.buildingModel.Damage;

        WeaponChainLighting chainLightingWeapon = new WeaponChainLighting
            (
                this, int.MaxValue, /* ammo clip*/int.MaxValue, /*total ammo*/
                bulletDamage,
                0, 0, false,
                1 / shootRate
            );

        this.weaponSys = new WeaponSystem (this, 0d, 1d, 0d, chainLightingWeapon);
    }
}
