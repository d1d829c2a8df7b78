/*
 * Holds a projectile's spreadsheet row: its motion and shape settings, the art exports and the
 * effect names. It is exposed through ICommonEffectModel, where getTravelingEffect returns the
 * TravelingEffect column.
 */
using System;

[System.Serializable]
public class ProjectileModel : BaseModel<ProjectileModel>, ICommonEffectModel
{
    public string Name;
    public TID WeaponTID;

    public string ProjectileClass;  // This is used to create a ProjectileController for the correct behaviour, assigned from <ProjectileClass> in Exported Model File
    public string ExportName;
    public string ExportNameBase;
    public string ParticleEmitter;
    public float Speed;
    public float StartHeight;
    public float StartOffset;
    public bool IsBallistic;
    public string ShadowExportName;
    public bool RandomHitPosition;
    public bool UseRotate;
    public bool UseTopLayer;
    public float Radius;
    public float LifeTime;
    public float HeightMult;
    public string ImpactBehaviour;
    public bool DrawDebug;

    //Efeito de ataque no rastro da flecha
    public string TravelingEffect;

    public ProjectileModel()
    {
    }

    #region ICommonEffectModel implementation

    public string getAttackEffect()
    {
        throw new NotImplementedException();
    }

    public string getHitEffect()
    {
        throw new NotImplementedException();
    }

    public string getDieEffect()
    {
        throw new NotImplementedException();
    }

    public string getPickUpEffect()
    {
        throw new NotImplementedException();
    }

    public string getPlacingEffect()
    {
        throw new NotImplementedException();
    }

    public string getAppearEffect()
    {
        throw new NotImplementedException();
    }

    public string getDestroyEffect()
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// Returns the TravelingEffect column unchanged, so an empty cell comes back as whatever the
    /// loader stored for it.
    /// </summary>
    public string getTravelingEffect()
    {
        return TravelingEffect;
    }

    #endregion
}
