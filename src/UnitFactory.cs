/*
 * Builds battle units from pooled GameObjects. Each UnitModel supplies stats, a combat-range type,
 * weapons and projectiles. createUnit takes an object from the unit pool, sets up its Unit
 * component with a weapon, a combat range and a search policy, and offsets the sprite to fit the
 * unit's cell footprint. It then attaches an HP bar, which is created the first time the object is
 * used and reused afterwards. The Unit's recycled flag tracks whether an object has been through
 * this setup before.
 */
using System;
using UnityEngine;

public class UnitFactory {

	public const int TEST_HERO_ID = 9999999;

    private const int POOL_MAX_SIZE = 200;
    private const int POOL_STARTS_OBJECTS = 0;

    private BattleMap world;
    private Sprite sprite;
    private GameObject unitRef;
    private ComplementFactory complementFactory;
    private GameObject refPrefab;
    
    public UnitFactory(BattleMap world, ComplementFactory complementFactory, Transform container)
    {
        this.world = world;
        this.complementFactory = complementFactory;

        refPrefab = Resources.Load<GameObject>("items/units/Unit");
        // The pool is capped at 200 objects and starts empty, so objects are created on demand.
        PoolSystem.initUnitPrefabPool(refPrefab, container, POOL_MAX_SIZE, POOL_STARTS_OBJECTS);
    }

    public Unit createUnit(UnitModel unitModel, Team team, int id)
    {
		GameObject unitStructure = null;
		unitStructure = PoolSystem.unitPrefabPool.newObject();
		unitStructure.name = unitModel.Name;

		Unit unit = unitStructure.GetComponent<Unit>();
		// The flag is read before setup, so the first pass creates an HP bar. It is set to true at
		// the end, so later pool reuses look up the existing bar instead.
		bool recycled = unit.recycled;
		unit = initUnitComponent(unitStructure, team, unitModel, unit, id);

		Transform spriteT = unitStructure.transform.FindChild("Sprite");
		SpriteRenderer unitSpriteRenderer = spriteT.GetComponent<SpriteRenderer>();

		// The sprite offset is computed once and shared: it positions the sprite here and is
		// subtracted from the HP bar position below.
		Vector3 spriteLocalPos = getSpriteLocalPosition(unitModel.Width, unitModel.Height, 
			unitSpriteRenderer.sprite, unitModel);
		spriteT.localPosition = spriteLocalPos;

		setHPBarProperties(recycled, false, unitStructure.transform, unit, team, spriteLocalPos);

		unit.recycled = true;
        return unit;
    }

	private void setHPBarProperties(bool wasUnitRecycled, bool newUnitIsHero, Transform unitT, Unit unit, Team team, Vector3 spriteLocalPos)
    {
		GameObject hpBarObj = null;
		HPBar hpBar = null;
        if (wasUnitRecycled)
        {
			// A recycled unit already carries the HP bar created on its first use, found by the
			// child name "HPBar".
			Transform unitHPBarT = unitT.Search("HPBar");
			hpBarObj = unitHPBarT.gameObject;
			hpBar = unitHPBarT.GetComponent<HPBar>();
        }
        else
        {
            hpBarObj = complementFactory.createHPBar();
			hpBar = hpBarObj.transform.Search<HPBar>("HPBar");
        }

		complementFactory.setHPBarPosition(unitT, unit, hpBarObj, true, newUnitIsHero);
		// After the complement factory positions the bar, the bar is shifted back by the sprite's
		// local offset.
		hpBarObj.transform.localPosition -= spriteLocalPos;

		unit.setHPBar(hpBar);
	}

    private Transform setTeamColor(GameObject unitStructure, UnitModel unitModel, Team team)
    {
        Transform spriteT = unitStructure.transform.FindChild("Sprite");
        SpriteRenderer unitSpriteRenderer = spriteT.GetComponent<SpriteRenderer>();

        /* LOADING POSITION*/
        spriteT.localPosition = getSpriteLocalPosition(unitModel.Width, unitModel.Height, unitSpriteRenderer.sprite, unitModel);
        return spriteT;
    }

    public Vector3 getSpriteLocalPosition(int cellWidth, int cellHeight, Sprite sprite, UnitModel unitModel)
    {
		// x is half the width in cells times the tile X size, minus half a tile. For example, a
		// width of 2 gives one full tile minus half a tile. y is lowered by the same half-width
		// scaled by the tile Y size.
		float x = (float)cellWidth / 2f*Constants.BATTLE_MAP_TILE_SIZE_X - Constants.HALF_TILE_SIZE_X;
		float yOffset = (float)cellWidth / 2f * Constants.BATTLE_MAP_TILE_SIZE_Y;
		return new Vector3(x, -yOffset, 0);
    }

    private Unit initUnitComponent(GameObject gameObject, Team team, UnitModel unitModel, Unit unit, int id)
    {
		Weapon weapon = null;
		CombatRangeBehavior combatRange = null;
		IUnitSearchTerminationPolices searchTP = null;

        // Defender status is passed into weapon creation for the primary weapon and for an
        // optional second weapon.
        bool isDefender = team.action == TeamAction.defender;

        int maxLife = unitModel.Hitpoints;
        int damageTotal = unitModel.Damage;
        // Critical probability is always 0 for weapons built here.
        int criticalProbTotal = 0;
        float attackSpeedTotal = unitModel.AttackSpeed;

        // A maxShoots of 0 is passed here, which createWeapon treats as unlimited.
        weapon = createWeapon(unit, unitModel, isDefender, damageTotal, criticalProbTotal, attackSpeedTotal, unitModel.Projectile,0);

        // The range type is matched case-insensitively against "small", "big" and "archer". Any
        // other value leaves both combatRange and searchTP null when they are passed to unit.init.
        if (unitModel.MeleeCombatRange.ToLower().Equals("small"))
        {
            combatRange = new SmallMeleeCombatRange(world, unitModel.Name, unitModel.AggroRange, unitModel.AttackRange);
            searchTP = new MeleeUnitSearchTerminationPolices(unit);
        }
        if (unitModel.MeleeCombatRange.ToLower().Equals("big"))
        {
            combatRange = new BigMeleeCombatRange(world, unitModel.Name, unitModel.AggroRange, unitModel.AttackRange);
            searchTP = new MeleeUnitSearchTerminationPolices(unit);
        }
        if (unitModel.MeleeCombatRange.ToLower().Equals("archer"))
        {
            combatRange = new ArcherCombatRange(world, unitModel.Name, unitModel.AggroRange, unitModel.AttackRange, 0);
            // Archers use a search policy bounded by the attack range, while both melee types use
            // the melee policy.
            searchTP = new RangeUnitSearchTerminationPolices(unit, unitModel.AttackRange);
        }

        unit.init(world, team, unitModel, combatRange, searchTP, weapon, maxLife,id);

        // A second projectile adds an extra weapon after init, with its own damage and shot limit,
        // through the unit's weapon system.
        if (!string.IsNullOrEmpty(unitModel.Projectile2))
        {
            Weapon secondWeapon = createWeapon(unit, unitModel, isDefender, unitModel.Projectile2Damage, criticalProbTotal, attackSpeedTotal, unitModel.Projectile2,unitModel.Projectile2MaxShots);
            unit.getWeaponSys().addWeapon(secondWeapon);
        }

        return unit;
    }

    private Weapon createWeapon(Unit unit, UnitModel unitModel, bool isDefender, int damageTotal, int criticalProbTotal, float attackSpeedTotal, string projectileName, int maxShoots)
    {
		Weapon weapon = null;
        // Without a projectile, the weapon is chosen in a fixed order: AttackCount 1 gives a
        // suicide weapon, then a mine controller gives an effect weapon, then extra mana per hit
        // gives a magic sword, and anything else gives a plain sword.
        if (String.IsNullOrEmpty(projectileName))
        {
            if(unitModel.AttackCount == 1)
            {
                // Any maxShoots of 0 or less becomes int.MaxValue for both shot counts; a positive
                // value such as 3 is used as given.
                weapon = new WeaponSuicide(unit, maxShoots > 0 ? maxShoots : int.MaxValue, maxShoots > 0 ? maxShoots : int.MaxValue, damageTotal, criticalProbTotal, 0, false, 0);
            }
            else if (unitModel.ImMineController)
            {

                weapon = new WeaponEffect(unit);
            }
            else if (unitModel.ExtraManaPerHit > 0)
            {
                weapon = new MagicWeaponSword(unit, maxShoots > 0 ? maxShoots : int.MaxValue, maxShoots > 0 ? maxShoots : int.MaxValue, damageTotal, criticalProbTotal, 0, false, 0);
            }
            else
            {
                weapon = new WeaponSword(unit, maxShoots > 0 ? maxShoots : int.MaxValue, maxShoots > 0 ? maxShoots : int.MaxValue, damageTotal, criticalProbTotal, 0, false, 0);
            }
        }
        else
        {
            // The projectile model is looked up by name, and the attack speed is not passed to
            // this weapon.
            weapon = new WeaponProjectile(unit, maxShoots > 0 ? maxShoots : int.MaxValue, maxShoots > 0 ? maxShoots : int.MaxValue,
                ProjectileModel.FindByName(projectileName),
                damageTotal, criticalProbTotal, 0, false);
        }
        return weapon;
    }

    private void addAttackRange(GameObject unitStructure, Unit unit, UnitModel unitModel, bool recycled)
    {
        RangeController rangeController = null;
        if (recycled)
        {
            rangeController = unitStructure.transform.Search<RangeController>("AttackRange");
        }
        else
        {
            GameObject rangeRef = Resources.Load<GameObject>("items/complements/attackrange/Range");

            GameObject rangeGO = GameObject.Instantiate(rangeRef);
            rangeGO.name = "AttackRange";
            rangeGO.transform.setPosition(unit.getCenter());
            rangeGO.transform.parent = unitStructure.transform;

            rangeController = rangeGO.GetComponent<RangeController>();
        }

        rangeController.init(unitModel.Width, unitModel.Height, unitModel.AttackRange);
        unit.setAttackRangeRef(rangeController);
        rangeController.setColor(new Color(1, .5f, 0.5f, .1f));
    }

    private void addAggroRange(GameObject unitStructure, Unit unit, UnitModel unitModel, bool recycled)
    {
        RangeController rangeController = null;
        if (recycled)
        {
            rangeController = unitStructure.transform.Search<RangeController>("AggroRange");
        }
        else
        {
            GameObject rangeRef = Resources.Load<GameObject>("items/complements/attackrange/Range");

            GameObject rangeGO = GameObject.Instantiate(rangeRef);
            rangeGO.name = "AggroRange";
            rangeGO.transform.setPosition(unit.getCenter());
            rangeGO.transform.parent = unitStructure.transform;

            rangeController = rangeGO.GetComponent<RangeController>();
        }

        rangeController.init(unitModel.Width, unitModel.Height, unitModel.AggroRange);
        unit.setAggroRangeRef(rangeController);
        rangeController.setColor(new Color(1f, 1, 1f, 0.1f));
    }
}
