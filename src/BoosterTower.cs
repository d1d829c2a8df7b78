/*
 * A booster tower that boosts the defence buildings within its attack range and draws a lighting
 * effect from itself to each one. boostAllBuildingsInRange tries every defender-team building.
 * tryBoost keeps only boostable, finished defences other than itself that lie inside the range
 * ellipse; it records each in boosterBuildings and adds an effect keyed by that building's id. In
 * the village, moving this tower or a state change of a boostable building rebuilds the whole set,
 * while moving another defence drops and retries only that defence. During scene loading the boost
 * waits until the buildings are loaded, and it is removed when the tower is deactivated or drops
 * to zero hit points.
 */
using System.Collections.Generic;
using UnityEngine;
using Sfx = EvtaDor.Sfx;

public class BoosterTower : DefenseBuilding
{
    //---------------------------------
	struct EffectMap
	{
        /// <summary>
        /// The id of a boosted building, paired with its lighting effect so the effect can be found
        /// and disposed when that building is unboosted.
        /// </summary>
        public int id;
		public Sfx.LightingSfx lSfx;
	}

    private List<EffectMap> effectList;

    //---------------------------------
    public BoosterTower ()
    {
    }

    //---------------------------------
	public override bool init (BattleMap world, BuildingModel buildingInfo, Team team, Point cell, int level, int id)
    {
		bool res = base.init (world, buildingInfo, team, cell, level, id);

        if (SingletonMono<SceneManager>.Instance.isVillage()) {
            SingletonMono<TouchController>.Instance.getTouchOnBattleMapEntity().OnBattleMapEntityChangedCell += this.handleOnBattleMapEntityChangedCell;
			BattleMapGameEntity.BuildingStateChangeEvent += this.onBuildingStateChangeHandler;
        }

        return res;
    }

	//-------------------------------------------------------------------------
	void onBuildingStateChangeHandler (Building building)
	{
		if (building.buildingModel.CanBeBoosted) {
			this.refreshBoost ();
		}
	}

    //---------------------------------
    public override void initDefense ()
    {
        // While a scene loads, the tower starts inactive and boosts only after the
        // buildings-loaded event fires; in the village it boosts at once, and in other scenes
        // base.initDefense is not called.
        if (SingletonMono<SceneManager>.Instance.isLoadingScene()) {
            base.initDefense ();       	

            this.stateMachine.setCurrentState (InactiveState.Instance);

            SingletonMono<JSONManager>.Instance.OnBuildingsWereLoaded += this.handleOnBuildingsWereLoaded;
        } else if (SingletonMono<SceneManager>.Instance.isVillage()) {
            base.initDefense ();
            boostAllBuildingsInRange ();
        }
    }

    //--------------------------------------------------------------------
    protected override void desactivateDefense ()
    {
        base.desactivateDefense ();

        // This mirrors initDefense: during loading only the pending subscription is removed, and
        // in the village the boosts are dropped.
        if (SingletonMono<SceneManager>.Instance.isLoadingScene()) {
            SingletonMono<JSONManager>.Instance.OnBuildingsWereLoaded -= this.handleOnBuildingsWereLoaded;
        } else if (SingletonMono<SceneManager>.Instance.isVillage()) {
            this.unBoostAll ();
        }
    }

    //---------------------------------
    public override void unBoostAll ()
    {
        base.unBoostAll ();
        // The effects are removed after the base unboost.
        this.removeAllEffects ();
    }

    //--------------------------------------------------------------------
    public override void destroy ()
    {
        base.destroy ();

        if (SingletonMono<SceneManager>.Instance.isVillage() || SingletonMono<SceneManager>.Instance.isBigMapScene()) {
            SingletonMono<TouchController>.Instance.getTouchOnBattleMapEntity().OnBattleMapEntityChangedCell -= this.handleOnBattleMapEntityChangedCell;
			BattleMapGameEntity.BuildingStateChangeEvent -= this.onBuildingStateChangeHandler;
        }
    }

    //---------------------------------
    private void handleOnBattleMapEntityChangedCell (BattleMapGameEntity entity)
    {
        // No boost changes are made while this tower itself is being built or upgraded.
        if (this.battleMapEntityController.isCreating() || this.battleMapEntityController.isUpgrading()) {
            return;
        }

        if (entity.getID() == this.id) {
			this.refreshBoost ();
        } else if (TIDExtensions.isBuildingDefense(entity.getCommonModel().getTID())) {
            DefenseBuilding dBuilding = (DefenseBuilding)entity;

            //Desboost the dBuilding from a previous boosterTower, if this was the previous boosterTower
            if (this.unBoost (dBuilding)) {
                dBuilding.unBoost (this);
            }

            // The moved defence is boosted again only if its new cell lies inside this tower's
            // range.
            this.tryBoost (dBuilding);
        }
    }

    //---------------------------------
	void refreshBoost() {
		// Every boost and effect is dropped before all buildings are scanned again, so the set
		// matches the current positions.
		this.unBoostAll ();
		this.boostAllBuildingsInRange ();
	}

    //---------------------------------
    void handleOnBuildingsWereLoaded ()
    {
        // Unsubscribing first makes this one-off boost run only once.
        SingletonMono<JSONManager>.Instance.OnBuildingsWereLoaded -= this.handleOnBuildingsWereLoaded;
        this.boostAllBuildingsInRange ();
    }

    //---------------------------------
    void boostAllBuildingsInRange ()
    {
        IList<Building> buildings = this.battleMap.getDefenderTeam ().getBuildings ();

        // The collections are created on the first scan; the effect list starts with room for 4
        // and grows as needed.
        if (this.boosterBuildings == null) {
            this.boosterBuildings = new LinkedList<DefenseBuilding> ();
			
			this.effectList = new List<EffectMap>(4);
        }

        for (int i = 0; i < buildings.Count; ++i) {
            this.tryBoost (buildings [i]);
        }
    }

    //---------------------------------
    bool tryBoost (Building b)
    {
		// Buildings that cannot be boosted, are being upgraded or built, are this tower, or are
		// not defences are rejected; the cast to DefenseBuilding below relies on the last test.
		if (!b.buildingModel.CanBeBoosted || b.getController ().isUpgrading() || b.getController ().isCreating() || b.getID () == this.id || !TIDExtensions.isBuildingDefense(b.buildingModel.TID)) {
			return false;
		}

		// The test uses both buildings' pivot cells and footprints and the tower's AttackRange,
		// and lessOrEqual counts a building at exactly the range as inside.
		bool booster = TileUtils.insideRangeEllipse (this.getBlockingPivotCell (),
				                this.buildingModel.BuildingW, this.buildingModel.BuildingH, 
				                b.getBlockingPivotCell (),
				                b.buildingModel.BuildingW, b.buildingModel.BuildingH,
				                this.buildingModel.AttackRange,
				                Comparation.lessOrEqual);

		if (booster) {
            DefenseBuilding df = (DefenseBuilding) b;
			df.boost (this);
			this.boosterBuildings.AddLast (df);
			this.createAndAddEffect (df);
		}

		return booster;
    }

    //---------------------------------
	void createAndAddEffect(DefenseBuilding df) {
		EffectMap em;
        em = new EffectMap ();
		em.id = df.getID ();

		Vector2 center = this.getCenter ();
		// The beam starts 0.2 above the tower's centre and ends at the boosted building's centre,
		// and it is drawn at 0.6 alpha.
		center.y += 0.2f;
		em.lSfx = Sfx.LightingSfx.create (center, df.getCenter ());
		Color c = em.lSfx.getColor ();
		c.a = 0.6f;
		em.lSfx.setColor (c);

		this.effectList.Add (em);
	}

    //---------------------------------
	bool removeEffect(DefenseBuilding df) {
		// The list is scanned from the end, and only the first match found is disposed and
		// removed.
		int c = this.effectList.Count;

		while (c-- > 0) {
			if (this.effectList [c].id == df.getID ()) {
				this.effectList [c].lSfx.dispose ();
				this.effectList.RemoveAt (c);
				return true;
			}
		}

		return false;
	}

    //---------------------------------
	void removeAllEffects() {
		// The list is null before the first scan, and then there is nothing to remove.
		if (this.effectList == null) {
			return;
		}

		int c = this.effectList.Count;

		while (c-- > 0) {
			// Every effect is disposed before the list is emptied.
			this.effectList [c].lSfx.dispose ();
		}

		this.effectList.Clear ();
	}

    //---------------------------------
    /// Take the damage ...
    protected override void takeHitPoints (int val)
    {
        // Boosts are removed only by the hit that takes hit points from above zero to zero or
        // below, so they are dropped once.
        if (this.hitPoints > 0) {

            base.takeHitPoints (val);

            if (this.hitPoints <= 0) {
				this.unBoostAll ();
            }
        }
    }

    //---------------------------------
	public override bool unBoost(DefenseBuilding defBuilding) {
		// One occurrence and its effect are removed; the method returns false when this tower was
		// not boosting that building.
		bool removed = this.boosterBuildings.Remove (defBuilding);
		if (removed) {
			this.removeEffect (defBuilding);
		}
		return removed;
	}
}
