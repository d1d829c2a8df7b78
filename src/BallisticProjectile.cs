/*
 * Sets up a projectile that follows a ballistic curve and turns it to the curve's start angle once
 * the base setup has run. SaveState writes four floats for replay in a fixed order: target x,
 * target y, position x, position y. AssertState checks the same four values in that same order
 * against the replay stream, so the two methods must change together.
 */
using UnityEngine;
using GarnoVik.MemStream;
using GarnoVik.Replay;

public class BallisticProjectile : Projectile
{


    public BallisticProjectile()
        : base()
    {
    }

    //KERNEL
    protected override void Awake()
    {
        base.Awake();
    }

    public override bool init(BattleMap world, BattleMapGameEntity shooter, Vector2 target, int damage, int damageRadius, 
        ProjectileModel projectileInfo, bool showDamageFloatingNumberOnInpact , bool criticalHit ,IProjImpactBehaviour impBehaviour)
    {

        base.init(world, shooter, target, damage, damageRadius, projectileInfo,showDamageFloatingNumberOnInpact, criticalHit, impBehaviour);
        // Must come after base.init, which sets up the locomotion that is read here. The cast
        // needs that locomotion to be a BallisticLocomotion, or it throws.
        gameObject.transform.setRotationZ(((BallisticLocomotion)locomotion).bezConfig.startAngleD);

        // Returns true whatever base.init returned.
        return true;
    }

    public override void SaveState(TMemoryStream memStream)
    {
        // The order of these writes is the replay format; AssertState reads values back in this
        // exact order.
        memStream.WriteFloat(targetPos.x);
        memStream.WriteFloat(targetPos.y);
        memStream.WriteFloat(position.x);
        memStream.WriteFloat(position.y);
    }

    public override void RestoreState(TMemoryStream memStream)
    {
        throw new System.NotImplementedException();
    }

    public override void AssertState(TMemoryStream memStream)
    {
        memStream.LogAssertValue(targetPos.x, "BallisticProjectile::targetPos.x", MediaReplay.sb);
        memStream.LogAssertValue(targetPos.y, "BallisticProjectile::targetPos.y", MediaReplay.sb);
        memStream.LogAssertValue(position.x, "BallisticProjectile::position.x", MediaReplay.sb);
        memStream.LogAssertValue(position.y, "BallisticProjectile::position.x", MediaReplay.sb);
    }  
}
