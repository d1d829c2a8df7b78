/*
 * An area-of-effect defence whose single weapon is configured from the building model, using its
 * range, damage and a fire interval equal to the reciprocal of AttackSpeed. The hit region is
 * circular unless the model gives a positive cone angle. The shoot behaviour attached to the
 * weapon is chosen by the building's TID. init only forwards to the base class.
 */
using UnityEngine;



public class AoEDefenseBuilding : DefenseBuilding
{
    //------------------------------------
    public AoEDefenseBuilding() {}

    //------------------------------------
    public override bool init (BattleMap world, BuildingModel buildingInfo, Team team, Point cell, int level, int id)
    {
        bool res = base.init (world, buildingInfo, team, cell, level, id);

        return res;
    }

    //------------------------------------
    public override void initDefense ()
    {
        base.initDefense ();

        int range							 = this.buildingModel.AttackRange;
        float shootRate						 = this.buildingModel.AttackSpeed;
        int bulletDamage					 = this.buildingModel.Damage; 
        GameTriggerRegion.Shape regionShape  = GameTriggerRegion.Shape.Circular;

        // A ConeAngleD of 0 or less keeps the circular shape, while a value such as 90 switches to
        // a cone; the angle itself is passed to the weapon either way.
        if (this.buildingModel.ConeAngleD > 0)
        {
            regionShape = GameTriggerRegion.Shape.Cone;
        }

        // Clip and total ammo are both int.MaxValue, and the interval is 1 / shootRate, so an
        // AttackSpeed of 2 gives 0.5; the AffectToTeam.ALL_BUILDINGS and AffectToEntities.ALL
        // filters are passed as they stand.
        AoEWeapon turret = new AoEWeapon
            (
                this, int.MaxValue, /* ammo clip*/int.MaxValue, /*total ammo*/
                bulletDamage,
                range, 0, 0, false,
                1 / shootRate,
                regionShape, this.buildingModel.ConeAngleD, true,
                this.getBlockingPivotCell (), this.cellsCollW, this.cellsCollH,
                AffectToTeam.ALL_BUILDINGS,
                AffectToEntities.ALL
            );

        switch (this.buildingModel.TID)
        {
            case TID.TID_BUILDING_ANCIENT_ICE_TOWER:
                turret.setShootBehaviour (new AoEDamageAndSlowShoot ());
                break;
            case TID.TID_BUILDING_POISON_TOWER:
                turret.setShootBehaviour (new AoEPoisonShoot ());
                break;
            // Any TID other than the ancient ice tower and the poison tower gets the
            // unit-transform behaviour.
            default:
                turret.setShootBehaviour (new AoEUnitTransformShoot ());
                break;
        }

        // The weapon system is built after the shoot behaviour is set, and it wraps this one
        // turret.
        this.weaponSys = new WeaponSystem (this, 0d, 1d, 0d, turret);
    }
}
