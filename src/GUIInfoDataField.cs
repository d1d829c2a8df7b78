/*
 * updateData takes one of three paths for a field. EMPTY_SPACE hides the icon, name and bar. A
 * text field from getText fills both bar layers and shows the text. Any other field becomes a
 * number: getValue sends the model by its runtime type to a per-type table, and fields a table
 * does not list read as 0. Numbers are formatted by field and multiplied by 100 before the integer
 * bars take them, so values keep two decimals of precision on the bar.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One stat row of the info and upgrade dialogs: icon, name (text "TID_INFO_&lt;field&gt;") and a
/// bar with the value. The bar is the value against the last level's; in upgrade mode the value
/// shows "+gain" of the next level and the upgrade layer reaches the next level's value. Texts
/// (damage type, favorite target) fill the bar. EMPTY_SPACE is a blank row.
/// </summary>
public class GUIInfoDataField : MonoBehaviour
{
	private Image _icon;
	private TextMeshProUGUI _nameText;
	private GUIFieldBarForDialogs _bar;

	public void init()
	{
		_icon = transform.Find("Icon").GetComponent<Image>();
		_nameText = transform.Find("NameText").GetComponent<TextMeshProUGUI>();
		_bar = transform.Find("Bar").GetComponent<GUIFieldBarForDialogs>();
		_bar.init();
	}

	public void updateData(EINFO_DATA_FIELD field, ICommonModel model, bool isUpgrade)
	{
		bool empty = field == EINFO_DATA_FIELD.EMPTY_SPACE;
		_icon.gameObject.SetActive(!empty);
		_nameText.gameObject.SetActive(!empty);
		_bar.gameObject.SetActive(!empty);
		if (empty)
		{
			return;
		}

		// The sprite name is the lower-cased field name, so HP gives "gui_info_hp", while the text
		// id keeps the enum name as it is.
		_icon.sprite = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite("gui_info_" + field.ToString().ToLower());
		_nameText.text = TextModel.findByNameAndReplaceLbs("TID_INFO_" + field);

		string text = getText(field, model);
		if (text != null)
		{
			// Setting both layers to 1 of 1 shows a full bar behind the text.
			_bar.setCurrentValueBar(1, 1);
			_bar.setUpgradeValueBar(1, 1);
			_bar.setText(text);
			return;
		}

		float value = getValue(field, model);
		// The bar's maximum is the larger of this level's and the last level's value, so a current
		// value of 80 against a last-level value of 60 uses 80 and still fits.
		float max = Mathf.Max(value, getValue(field, model.getLastLevel()));
		ICommonModel next = isUpgrade ? model.getNextLevel() : null;
		// Outside upgrade mode, or when there is no next level, the upgrade layer equals the
		// current value.
		float nextValue = next != null ? getValue(field, next) : value;

		string shown = format(field, value);
		// The gain is added only when the next value differs; 120 now and 150 next shows "120
		// +30".
		if (next != null && nextValue != value)
		{
			shown += " +" + format(field, nextValue - value);
		}
		_bar.setText(shown);
		// Values are multiplied by 100 and rounded, so 2.5 against a maximum of 4 gives 250 of
		// 400. The maximum is at least 1, so a field whose values are all 0 never gets a zero
		// maximum.
		_bar.setCurrentValueBar(Mathf.RoundToInt(value * 100), Mathf.Max(1, Mathf.RoundToInt(max * 100)));
		// The upgrade layer's maximum also takes in nextValue, so a next level above the last
		// level's value still fits.
		_bar.setUpgradeValueBar(Mathf.RoundToInt(nextValue * 100), Mathf.Max(1, Mathf.RoundToInt(Mathf.Max(max, nextValue) * 100)));
	}

	private static string format(EINFO_DATA_FIELD field, float value)
	{
		switch (field)
		{
			case EINFO_DATA_FIELD.TRAINING_TIME:
				// Training time goes through the shared time string formatter instead of a plain
				// number.
				return TimeUtils.getTimeString(value, false);
			case EINFO_DATA_FIELD.DURATION:
			case EINFO_DATA_FIELD.BUFF_DURATION:
				// "0.#" keeps at most one decimal, so 3 shows as "3s" and 1.5 as "1.5s".
				return value.ToString("0.#") + "s";
			case EINFO_DATA_FIELD.DAMAGE_INCREASE:
			case EINFO_DATA_FIELD.DAMAGE_TAKEN_DECREASE:
			case EINFO_DATA_FIELD.ATTACK_SPEED_INCREASE:
			case EINFO_DATA_FIELD.ATTACK_SPEED_REDUCTION:
			case EINFO_DATA_FIELD.SPEED_INCREASE:
			case EINFO_DATA_FIELD.SPEED_REDUCTION:
			case EINFO_DATA_FIELD.ARMY_MARCH_SPEED_INCREASE:
			case EINFO_DATA_FIELD.DONATION_MARCH_SPEED_INCREASE:
				// Percentage fields use the same one-decimal format followed by "%".
				return value.ToString("0.#") + "%";
			default:
				return value.ToString("0.#");
		}
	}

	/// <summary>
	/// The text of a field that is no number, else null.
	/// </summary>
	private static string getText(EINFO_DATA_FIELD field, ICommonModel model)
	{
		if (field == EINFO_DATA_FIELD.DAMAGE_TYPE)
		{
			// DAMAGE_TYPE has to be asked for with a BuildingModel; any other model makes the cast
			// throw InvalidCastException.
			BuildingModel b = (BuildingModel)model;
			// Damage counts as area damage when the entity class contains "AoE" or the building
			// has a chain lightning radius or a cone angle above 0. Otherwise it counts as single
			// target.
			bool area = b.EntityClass.Contains("AoE") || b.ChainLightingRad > 0 || b.ConeAngleD > 0;
			return TextModel.findByNameAndReplaceLbs(area ? "TID_INFO_DAMAGE_TYPE_AREA" : "TID_INFO_DAMAGE_TYPE_SINGLE");
		}
		if (field == EINFO_DATA_FIELD.FAVORITE_TARGET)
		{
			// This needs a UnitModel. The text id is "TID_INFO_TARGET_" followed by the name of
			// the TID that the unit's preferred building class maps to.
			TID target = TIDExtensions.buildingClassToTID(((UnitModel)model).PreferedTargetBuildingClass);
			return TextModel.findByNameAndReplaceLbs("TID_INFO_TARGET_" + target);
		}
		return null;
	}

	private static float getValue(EINFO_DATA_FIELD field, ICommonModel model)
	{
		// Type tests run in the order building, unit, spell, trap, research, and the first match
		// wins; an unknown model gives 0.
		BuildingModel b = model as BuildingModel;
		if (b != null)
			return getBuildingValue(field, b);
		UnitModel u = model as UnitModel;
		if (u != null)
			return getUnitValue(field, u);
		SpellModel s = model as SpellModel;
		if (s != null)
			return getSpellValue(field, s);
		TrapModel t = model as TrapModel;
		if (t != null)
			return getTrapValue(field, t);
		ResearchesMiscModel r = model as ResearchesMiscModel;
		// Research shows the time saved as a percentage: a TimeMultiplier of 0.8 gives 20.
		if (r != null)
			return (1f - r.TimeMultiplier) * 100f;
		return 0f;
	}

	private static float getBuildingValue(EINFO_DATA_FIELD field, BuildingModel b)
	{
		switch (field)
		{
			case EINFO_DATA_FIELD.HP: return b.Hitpoints;
			// LIFES reads a global value, so it is the same for every building level.
			case EINFO_DATA_FIELD.LIFES: return BaseModel<GlobalsModel>.FindByName(GlobalsModel.MAX_TOWN_HALL_LIVES).NumberValue;
			case EINFO_DATA_FIELD.GOLD_CAPACITY:
			case EINFO_DATA_FIELD.FOOD_CAPACITY: return b.ResourceMax;
			case EINFO_DATA_FIELD.GOLD_PRODUCTION:
			case EINFO_DATA_FIELD.FOOD_PRODUCTION: return b.ResourcePerHour;
			case EINFO_DATA_FIELD.GOLD_STORAGE: return b.MaxStoredGold;
			case EINFO_DATA_FIELD.FOOD_STORAGE: return b.MaxStoredFood;
			case EINFO_DATA_FIELD.STONE_STORAGE: return b.MaxStoredStone;
			case EINFO_DATA_FIELD.MANA_STORAGE:
			case EINFO_DATA_FIELD.SPELL_SPACE: return b.MaxMana;
			case EINFO_DATA_FIELD.UNIT_PRODUCTION_LIMIT: return b.UnitProduction;
			case EINFO_DATA_FIELD.HOUSING_SPACE: return b.HousingSpace;
			case EINFO_DATA_FIELD.MANA_THRESHOLD: return b.ManaChargeManaThreshold;
			case EINFO_DATA_FIELD.DMG: return b.Damage;
			case EINFO_DATA_FIELD.RANGE: return b.AttackRange;
			// Abs turns a negative increase into a positive reduction, so an IceSpeedInc of -30
			// shows as 30.
			case EINFO_DATA_FIELD.SPEED_REDUCTION: return Mathf.Abs(b.IceSpeedInc);
			case EINFO_DATA_FIELD.ATTACK_SPEED_REDUCTION: return Mathf.Abs(b.IceAttackSpeedInc);
			case EINFO_DATA_FIELD.ATTACK_SPEED_INCREASE: return b.BoosterTowerInc;
			default: return 0f;
		}
	}

	private static float getUnitValue(EINFO_DATA_FIELD field, UnitModel u)
	{
		switch (field)
		{
			case EINFO_DATA_FIELD.HP: return u.Hitpoints;
			case EINFO_DATA_FIELD.DMG:
			case EINFO_DATA_FIELD.DIE_DMG:
			case EINFO_DATA_FIELD.UNIQUE_DMG: return u.Damage;
			// Damage per interval becomes damage per second: 40 damage every 0.5 seconds gives 80.
			// An interval of 0 or less shows the raw damage.
			case EINFO_DATA_FIELD.POISON_DAMAGE_PER_SECOND: return u.PoisonInterval > 0f ? u.Projectile2Damage / u.PoisonInterval : u.Projectile2Damage;
			// Healing is divided by HealTriggerPerSec in the same way, with the same fallback when
			// it is 0 or less.
			case EINFO_DATA_FIELD.HEAL_PER_SEC: return u.HealTriggerPerSec > 0f ? u.Projectile2Damage / u.HealTriggerPerSec : u.Projectile2Damage;
			case EINFO_DATA_FIELD.BUFF_DURATION: return u.HealDuration;
			case EINFO_DATA_FIELD.DAMAGE_INCREASE: return u.HealDamageDoneInc;
			case EINFO_DATA_FIELD.RANGE: return u.AttackRange;
			// SIZE shows the unit's housing space.
			case EINFO_DATA_FIELD.SIZE: return u.HousingSpace;
			case EINFO_DATA_FIELD.TRAINING_COST: return u.TrainingCost;
			case EINFO_DATA_FIELD.TRAINING_TIME: return u.TrainingTime;
			case EINFO_DATA_FIELD.MOVEMENT_SPEED: return u.Speed;
			case EINFO_DATA_FIELD.MANA_PER_HIT: return u.ExtraManaPerHit;
			case EINFO_DATA_FIELD.SKELETON_LEVEL: return u.ReviveUnitLevel;
			default: return 0f;
		}
	}

	private static float getSpellValue(EINFO_DATA_FIELD field, SpellModel s)
	{
		// A spell that names a unit takes HP and damage from that unit at the spell's UnitLevel.
		// Other spells fall back to their own fields, and EXPLODER_HP reads 0.
		UnitModel unit = string.IsNullOrEmpty(s.Unit) ? null : BaseModel<UnitModel>.FindByName(s.Unit, s.UnitLevel);
		switch (field)
		{
			case EINFO_DATA_FIELD.HP: return unit != null ? unit.Hitpoints : s.ReviveHPPC;
			case EINFO_DATA_FIELD.DMG:
			case EINFO_DATA_FIELD.DIE_DMG: return unit != null ? unit.Damage : s.Damage;
			case EINFO_DATA_FIELD.EXPLODER_HP: return unit != null ? unit.Hitpoints : 0f;
			case EINFO_DATA_FIELD.EXPLODERS: return s.MaxUnits;
			case EINFO_DATA_FIELD.MANA_COST: return s.ManaCost;
			case EINFO_DATA_FIELD.RADIUS: return s.Radius;
			// DURATION prefers DurationActive and falls back to BuffTime when DurationActive is 0
			// or less.
			case EINFO_DATA_FIELD.DURATION: return s.DurationActive > 0f ? s.DurationActive : s.BuffTime;
			case EINFO_DATA_FIELD.BUFF_DURATION: return s.BuffTime;
			case EINFO_DATA_FIELD.DAMAGE_TAKEN_DECREASE: return s.DamageReducePC;
			case EINFO_DATA_FIELD.ATTACK_SPEED_INCREASE: return s.AttackSpeedIncPC;
			case EINFO_DATA_FIELD.SPEED_INCREASE: return s.MovSpeedIncPC;
			case EINFO_DATA_FIELD.HOUSING_PER_MANA: return s.HousingPerMana;
			default: return 0f;
		}
	}

	/// <summary>
	/// A trap acts through its unit (level 1, as Trap lets it out); the chicken trap's unit casts
	/// the unit-transform spell.
	/// </summary>
	private static float getTrapValue(EINFO_DATA_FIELD field, TrapModel t)
	{
		UnitModel unit = BaseModel<UnitModel>.FindByName(t.Unit, 1);
		// Only the chicken trap gets a level 1 transform spell, which then supplies the housing
		// affected, the duration and the effect radius. Other traps take these from their unit,
		// and MAX_HOUSING_EFFECTED reads 0 for them.
		SpellModel transformSpell = t.TID == TID.TID_TRAP_CHICKEN ? BaseModel<SpellModel>.getByTID(TID.TID_SPELL_UNIT_TRANSFORM, 1) : null;
		switch (field)
		{
			case EINFO_DATA_FIELD.MAX_HOUSING_EFFECTED: return transformSpell != null ? transformSpell.MaxUnits : 0f;
			case EINFO_DATA_FIELD.DURATION: return transformSpell != null ? transformSpell.UnitDuration : unit.EffectDuration;
			case EINFO_DATA_FIELD.EFFECT_RADIUS: return transformSpell != null ? transformSpell.Radius : unit.DamageRadius;
			case EINFO_DATA_FIELD.TRIGGER_RADIUS: return unit.AggroRange;
			case EINFO_DATA_FIELD.UNIQUE_DMG: return unit.Damage;
			// A negative movement change shows as a positive reduction, in the same way as the
			// building's ice values.
			case EINFO_DATA_FIELD.SPEED_REDUCTION: return Mathf.Abs(unit.MovementIncPC);
			default: return 0f;
		}
	}
}
