/*
 * Describes a hero equipment item as plain serializable data with no methods: its slot, the
 * required hero level, build and decompose durations split into days, hours and minutes, six
 * material amounts for each, which of three heroes it fits, and minimum and maximum bounds for
 * each stat bonus.
 */
using UnityEngine;
using System;

[Serializable]
public class HeroItemModel : BaseModel<HeroItemModel> 
{
	/// <summary>
	/// Stored as a byte: None is 0, Helmet through Ring are 1 to 6, and Size is 7, one past the
	/// last slot.
	/// </summary>
	public enum SlotName : byte {
        None = 0, 
        Helmet, 
        Body, 
        Boots, 
        Necklace, 
        Gloves, 
        Ring, 
        Size
    };

	public string Name;
	public string ExportName;
	public SlotName Slot;
	public string ItemType;
	public int HeroLevelReq;
	public int BuildTimeD;
	public int BuildTimeH;
	public int BuildTimeM;
	public int BuildCostMaterialA;
	public int BuildCostMaterialB;
	public int BuildCostMaterialC;
	public int BuildCostMaterialD;
	public int BuildCostMaterialE;
	public int BuildCostMaterialF;
	public int DecomposeTimeD;
	public int DecomposeTimeH;
	public int DecomposeTimeM;
	public int DecomposeMaterialA;
	public int DecomposeMaterialB;
	public int DecomposeMaterialC;
	public int DecomposeMaterialD;
	public int DecomposeMaterialE;
	public int DecomposeMaterialF;
	public bool FitHeroA;
	public bool FitHeroB;
	public bool FitHeroC;
	public int MinHeroHitpoints;
	public int MaxHeroHitpoints;
	public int MinHeroAttackSpeedPercent;
	public int MaxHeroAttackSpeedPercent;
	public int MinHeroDamage;
	public int MaxHeroDamage;
	public int MinCriticalHitProbPercent;
	public int MaxCriticalHitProbPercent;
	public int MinAbility;
	public int MaxAbility;
	public string AffectUnit;
	public int MinHitpoints;
	public int MaxHitpoints;
	public int MinAttackSpeedPercent;
	public int MaxAttackSpeedPercent;
	public int MinDamage;
	public int MaxDamage;
	public string SpecialEffect;
	public int MinSpecialEffectLevel;
	public int MaxSpecialEffectLevel;
}
