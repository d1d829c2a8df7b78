/*
 * Turns a building into an automatic defense: initDefense builds a sensor memory, targeting
 * system, weapon and state machine from the building model, and update runs the state machine each
 * frame while the defense is active. detectUnits and targetUnits run the vision and target updates
 * only when their regulators are ready, and attackUnit fires the weapon. An upgrade tears all of
 * this down when it starts and rebuilds it when it finishes. Messages the state machine leaves
 * unhandled deal with hits, lost targets, sleep and transformed targets, while booster towers
 * raise the attack rate. For replays, the building's name and current state are written and
 * checked.
 */
using System;
using System.Collections.Generic;
using GarnoVik.MemStream;
using GarnoVik.Replay;
using UnityEngine;

public class DefenseBuilding : Building, ITMemoryStream
{
    protected Regulator targetSelectionRegulator;
    protected Regulator visionUpdateRegulator;
    protected BuildingSensorMemory sensoryMem;
    protected BuildingTargetingSystem targSys;
    protected WeaponSystem weaponSys;
    protected DefenseBuildingStateMachine stateMachine;
    protected CombatRangeBehavior convatRangeBehavior;

    protected LinkedList<DefenseBuilding> boosterBuildings;
    /// <summary>
    /// False from the start of an upgrade until initDefense runs again; update, handleMessage,
    /// resetRegulators and boosting all check it because the components are null then.
    /// </summary>
    protected bool defenseActive = true; // cannot have two defenses usint the same sensor memory 

    public DefenseBuilding()
        : base()
    {
       
    }

    public override bool init(BattleMap world, BuildingModel buildingModel, Team team, Point cell, int level, int id)
    {
        var ret = base.init(world, buildingModel, team, cell, level, id);
        getListenersInterface().addStartUpgradeListener(startUpgrade);
        getListenersInterface().addFinishUpgradeListener(finishUpgrade);
        initDefense();
        return ret;
    }

    protected virtual void onEndBattleHandler()
    {
        // The end of a battle leaves the defense inactive.
        stateMachine.setCurrentState(InactiveState.Instance);
    }

    private void OnBuildingAttackFinishHandler()
    {
        animSys.setAnim("attack_cool_down");
    }

    protected void startUpgrade()
    {
        desactivateDefense();
    }

    protected void finishUpgrade(bool ok)
    {
        initDefense();
    }

    public virtual void initDefense()
    {
        int AttackRange = buildingModel.AttackRange;
        int MinAttackRange = buildingModel.MinAttackRange;
        float AttackSpeed = buildingModel.AttackSpeed;
        int Damage = buildingModel.Damage;

        // The attack range is passed for both range arguments, followed by the minimum range.
        convatRangeBehavior = new ArcherCombatRange(battleMap, string.Empty, AttackRange, AttackRange, MinAttackRange);

        sensoryMem = new BuildingSensorMemory(this, convatRangeBehavior);
        targSys = new BuildingTargetingSystem(this);
        targetSelectionRegulator = new Regulator(0, true);
        visionUpdateRegulator = new Regulator(0, true);

        //Define the WeaponSystem with the Weapon Projectile System
        WeaponProjectile projectile = new WeaponProjectile(this, ProjectileModel.FindByName(buildingModel.Projectile), Damage, 1 / AttackSpeed, false);
        // The projectile fires every 1 / AttackSpeed seconds, so AttackSpeed 2 gives 0.5; boosting
        // resets the rate with the same formula.
        weaponSys = new WeaponSystem(this, 0, 1, 0, projectile);

        stateMachine = new DefenseBuildingStateMachine(this);
        // Only attacks and replays start detecting; a defense that damages on destruction stays
        // inactive until takeHitPoints fires it on death.
        if (SceneManager.Instance.isAttackOrReplay())
        {
            if (buildingModel.DamageOnDestroy)
            {
                stateMachine.setCurrentState(InactiveState.Instance);
            }
            else
            {
                stateMachine.setCurrentState(DetectUnitsDefenseBuildingState.Instance);
            }
            // Unsubscribed again in desactivateDefense and finalize.
            battleMap.getAttackManager().getBattleController().OnEndBattle += onEndBattleHandler;
        }
        else
        {
            stateMachine.setCurrentState(InactiveState.Instance);
        }

        defenseActive = true;
    }

    protected virtual void desactivateDefense()
    {
        // Guarded so a second call does nothing; afterwards the targeting system, weapon and state
        // machine getters return null.
        if (defenseActive)
        {
            defenseActive = false; // cannot have two defenses using the same sensor memory changeing at random times the target
            sensoryMem.finalize();
            targSys.finalize();
            if (battleMap.getAttackManager() != null)
            {
                battleMap.getAttackManager().getBattleController().OnEndBattle -= onEndBattleHandler;
            }
            // Taken out of the team's defense list while inactive.
            team.removeDefenseBuilding(this);

            targetSelectionRegulator = null;
            visionUpdateRegulator = null;
            sensoryMem = null;
            targSys = null;
            weaponSys = null;
            stateMachine = null;
            convatRangeBehavior = null;
        }
    }

    /// <summary>
    /// Update each frame that the building is still alive
    /// </summary>
    /// <param name="dt"></param>
    public override void update(float dt)
    {
        if (defenseActive)
        {
            // The state machine runs before the base update in each frame.
            stateMachine.update(dt);
        }
        base.update(dt);
    }

    public int getAttackRange()
    {
        return buildingModel.AttackRange;
    }

    /// <summary>
    /// Returns the Target System of the entity
    /// </summary>
    /// <returns></returns>
    public override TargetingSystem getTargetSys()
    {
        return targSys;
    }

    /// <summary>
    /// Returns the weaponSystem of the entity
    /// </summary>
    /// <returns></returns>
    public override WeaponSystem getWeaponSys()
    {
        return weaponSys;
    }

    /// <summary>
    /// Returns the Sensory Memory System Ref
    /// </summary>
    /// <returns></returns>
    public override SensorMemory getSensorMem()
    {
        return sensoryMem;
    }

    /// <summary>
    /// DEfense Related funcions the attacking logic of the defense building
    /// </summary>
    public void detectUnits()
    {
        if (visionUpdateRegulator.isReady())
        {
            sensoryMem.updateVision();
        }
    }

    public void targetUnits()
    {
        if (targetSelectionRegulator.isReady())
        {
            targSys.update();
        }
    }

    public override void resetRegulators()
    {
        base.resetRegulators();
        if (defenseActive)
        {
            targetSelectionRegulator.reset();
            visionUpdateRegulator.reset();
        }
    }

    public void attackUnit()
    {
        weaponSys.takeAimAndShoot();
    }

    public DefenseBuildingStateMachine FSM
    {
        get
        {
            return stateMachine;
        }
    }

    public override void render()
    {
        base.render();
        //This removes the red circle not currently in use
        getController().getAttackRangeRef().show(false);

        if (weaponSys != null)
        {
            weaponSys.render();
        }
    }
    /// <summary>
    /// Handles Send() messages requested
    /// </summary>
    /// <param name="msg"></param>
    /// <returns></returns>
    public override bool handleMessage(Telegram msg)
    {

        // An inactive defense handles messages only as a plain building.
        if (!defenseActive)
        {
            return base.handleMessage(msg);
        }

        // The state machine sees each message first; the cases below apply only when it does not
        // handle it.
        bool ret = FSM.handleMessage(msg);

        if (ret == false)
        {
            //handle messages received by the basic entity
            switch (msg.msg)
            {
                case MessageType.Msg_TakeHitPoints:
                    // Breaks, so the method still returns false after applying the damage.
                    takeHitPoints((int)msg.extraInfo);
                    break;

                case MessageType.Msg_YouKillMe:
                    // Dropping the target and forcing both regulators ready makes the next detect
                    // and target steps run at once.
                    targSys.clearTarget();
                    visionUpdateRegulator.setReady();
                    targetSelectionRegulator.setReady();
                    return true;

                case MessageType.Msg_UnitRemoved:
                    BattleMapGameEntity Target = (BattleMapGameEntity)msg.extraInfo;
                    // Only the removal of the current target clears it; other removed units are
                    // ignored.
                    if (Target == targSys.getTarget())
                    {
                        targSys.clearTarget();
                        visionUpdateRegulator.setReady();
                        targetSelectionRegulator.setReady();
                    }
                    return true;

                case MessageType.Msg_Sleep:
                    // Defense army buildings ignore sleep, but the message still counts as
                    // handled; others freeze for the duration carried in extraInfo.
                    if (buildingModel.TID != TID.TID_BUILDING_DEFENSE_ARMY && buildingModel.TID != TID.TID_BUILDING_PVE_DEFENSE_ARMY)
                    {
                        stateMachine.changeState(new FreezeDefenseBuildingState((float) msg.extraInfo));
                    }
                    return true;
                case MessageType.Msg_IveBeenTransformed:
                    BattleMapGameEntity newUnit = (BattleMapGameEntity)msg.extraInfo;
                    BattleMapGameEntity targetMe = targSys.getTarget();
                    int senderId = msg.sender;
                    // When the sender was the current target, aim moves to the unit it turned
                    // into.
                    if (targetMe != null && targetMe.getID() == senderId)
                    {
                        targSys.setTarget(newUnit, false);
                    }
                    return true;

                default:
                    return base.handleMessage(msg);

            }
        }

        return false;
    }

    protected override void takeHitPoints(int val)
    {
        // A building with no hit points left ignores further damage.
        if (hitPoints > 0)
        {
            base.takeHitPoints(val);
            if (hitPoints <= 0)
            {
                // A defense that damages on destruction is pushed into detecting and run with zero
                // time before being left inactive.
                if (buildingModel.DamageOnDestroy && defenseActive)
                {
                    stateMachine.setCurrentState(DetectUnitsDefenseBuildingState.Instance);
                    // two f.s.m updates needed bring the state machine to the state in which is about to attack
                    stateMachine.update(0);
                    if (stateMachine.getCurrentState() == AttackUnitDefenseBuildingState.Instance)
                    {
                        stateMachine.update(0);
                    }
                    
                    stateMachine.setCurrentState(InactiveState.Instance);
                }
                // A destroyed defense releases the buildings it boosted.
                unBoostAll();
            }
        }
    }

    /// <summary>
    /// Call before destructor, use to free some resources. At this point private variables are still available.
    /// </summary>
    public override void finalize()
    {
        base.finalize();
        // Only an active defense still has components and an end-of-battle subscription to
        // release.
        if (defenseActive)
        {
            sensoryMem.finalize();
            targSys.finalize();
            if (battleMap.getAttackManager() != null && battleMap.getAttackManager().getBattleController() != null)
            {
                battleMap.getAttackManager().getBattleController().OnEndBattle -= onEndBattleHandler;
            }
        }
    }

    public override void destroy()
    {
        base.destroy();
        // The upgrade listeners added in init are removed here.
        getListenersInterface().removeStartUpgradeListener(startUpgrade);
        getListenersInterface().removeFinishUpgradeListener(finishUpgrade);

        unBoostAll();
    }

    public void boost(DefenseBuilding boosterTower)
    {
        if (boosterBuildings == null)
        {
            boosterBuildings = new LinkedList<DefenseBuilding>();
        }
        // The same tower added twice counts twice.
        boosterBuildings.AddLast(boosterTower);
        selectNextBoosterIfAny();
    }

    private void selectNextBoosterIfAny()
    {
        if (defenseActive)
        {
            // Rate is rebuilt from the base speed: base 2 with two boosters of 25 percent each
            // gives 2 + 0.5 + 0.5 = 3, so a shot every 1/3 second.
            float attackSpeed = buildingModel.AttackSpeed;
            if (boosterBuildings.Count > 0)
            {
                for (LinkedListNode<DefenseBuilding> current = boosterBuildings.First; current != null; current = current.Next)
                {
                    attackSpeed += buildingModel.AttackSpeed * current.Value.buildingModel.BoosterTowerInc / 100.0f;
                }

                setSubStateActive(true, SubState.boosted);
                animSys.addAction(AnimatorSystem.ActionFlags.Boosted);
            }
            // With no boosters left this restores the unboosted rate; an inactive defense is not
            // changed.
            weaponSys.getCurrentWeapon().setRateOfFire(1.0f / attackSpeed);
        }
    }

    public virtual bool unBoost(DefenseBuilding defBuilding)
    {
        // Returns false when the tower was not in the list; otherwise the boosted flag and
        // animation end and the rate is recomputed from the remaining boosters.
        if (boosterBuildings.Remove(defBuilding))
        {
            setSubStateActive(false, SubState.boosted);
            animSys.finishAction(AnimatorSystem.ActionFlags.Boosted);

            selectNextBoosterIfAny();
            return true;
        }
        return false;
    }

    public virtual void unBoostAll()
    {
        if (boosterBuildings != null)
        {
            // Each listed building that is not disabled gets unBoost(this), which removes this
            // building from that building's own list; this list is then cleared.
            for (LinkedListNode<DefenseBuilding> current = boosterBuildings.First; current != null; current = current.Next)
            {
                if (!current.Value.isDisabled())
                {
                    current.Value.unBoost(this);
                }
            }
            boosterBuildings.Clear();
        }
    }
    
    public void SaveState(TMemoryStream memStream)
    {
        // Writes the model name, then the current state's text, in the same order AssertState
        // checks them.
        memStream.WriteString(buildingModel.Name);
        memStream.WriteString(stateMachine.getCurrentState().ToString());
    }

    public void RestoreState(TMemoryStream memStream)
    {
        // NOT USED!!!
    }

    public void AssertState(TMemoryStream memStream)
    {
        // Checks the name and state against the stream in the order SaveState wrote them, logging
        // to the replay's shared log.
        memStream.LogAssertValue(buildingModel.Name, "DefenseBuilding::name", MediaReplay.sb);
        memStream.LogAssertValue(stateMachine.getCurrentState().ToString(), "DefenseBuilding::state", MediaReplay.sb);
    }
}
