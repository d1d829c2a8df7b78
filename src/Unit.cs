/*
 * Runs one battle-map unit: init builds and schedules its steering, path planner, sensory memory,
 * targeting, weapons, goal brain and pooled animator, spawn places it on the navigation grid, and
 * update gates and drives them each tick. handleMessage reacts to telegrams, starting and ending
 * timed substates such as rage, slow, poison, heal, revive, smoke and possession, whose pending
 * telegrams are kept in telegramHandler for cancelling or extending. Transform, reverse transform
 * and possession spawn a replacement unit and disable this one. SaveState and AssertState cover
 * the same fields in the same order for replays.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using EvtaDor.Sfx;
using GarnoVik.Ai.TPS;
using GarnoVik.MemStream;
using GarnoVik.Replay;
using Orientation = Utils.Orientation;

/// <summary>
/// Implements ITMemoryStream so the replay code can write and check this unit's per-tick state.
/// </summary>
public class Unit : BattleMapGameEntity, ITMemoryStream
{
    /// <summary>
    /// Passed to every animSys.loadAnimation call in loadAnimations, although each animation only
    /// gets clips for five orientations there.
    /// </summary>
    public const byte NUM_ORIENTATIONS = 8;

    //goals
    GoalThink brain;

    //for Decision Making-------------------------
    UnitSensorMemory sensoryMem;
    /// <summary>
    /// Unregistered from the battle map's path manager on death, transform, reverse transform and
    /// finalize.
    /// </summary>
    PathPlanner pathPlanner;
    UnitTargetingSystem targSys;

    //-----------------------------------------
    WeaponSystem weaponSys;
    /// <summary>
    /// Taken from PoolSystem.unitAnimSysPool in Awake and replaced with another pooled instance in
    /// init, which is the one that gets initialised and scheduled.
    /// </summary>
    public UnitAnimatorSystem animSys;

    //
    //---
    Regulator goalArbitrationRegulator;
    /// <summary>
    /// Gates when the targeting system may update; setRegulatorsReady and
    /// setTargetSystemRegulatorReady make it ready so a new target is searched at once.
    /// </summary>
    Regulator targetSelectionRegulator;
    /// <summary>
    /// Gates sensory memory updates in update; setRegulatorsReady readies it together with target
    /// selection.
    /// </summary>
    Regulator visionUpdateRegulator;
    /// <summary>
    /// Only created in associateWithHouseBuilding; update only consults it while
    /// usingDefenseArmyFieldOfView is set, and resetRegulators checks it for null.
    /// </summary>
    Regulator targetOfDefenseArmyRegulator;

    //
    //---
    float deadSec;
    public SteeringBehavior2 steering;
    /// <summary>
    /// Holds the base stats: buffs change speed, coldDownSec, damageReductionPC or weapon damage
    /// instead of the model, and the reset methods restore those from it.
    /// </summary>
    public UnitModel unitModel;
    /// <summary>
    /// Set to null by init and finalize; getUnitHolderAssociated casts it to IUnitHolder, and the
    /// level-up and possession paths read its id or cast it to HouseBuilding.
    /// </summary>
    Building buildingAssociated;

    //
    //---
    RangeController attackRange;
    /// <summary>
    /// Set from outside through setAttackRangeRef; render only shows it for ArcherCombatRange
    /// behaviors.
    /// </summary>
    RangeController aggroRange;
    /// <summary>
    /// May be null, in which case init does not schedule sensory memory updates.
    /// </summary>
    public CombatRangeBehavior convatRangeBehavior;

    //
    //---
    bool usingDefenseArmyFieldOfView;

    //
    //---
    int hitPointsTotal;

    //
    //---
    public bool recycled;

    //
    //---
    UnitSpellSystem spellSys;
	/// <summary>
	/// Attackers are removed from this list when they are removed, leave attacking or are killed by
	/// this unit; init empties it before the unit starts again.
	/// </summary>
	public IList<BattleMapGameEntity> unitAttackingMe;
    //info
    int actionFrame;

    /// <summary>
    /// Seconds left before the next shot; update counts it down, each shot sets it to coldDownSec,
    /// and a failed possession zeroes it.
    /// </summary>
    float attackColdDownSec;
    /// <summary>
    /// init overwrites this starting value through calculateColdDownTime; startRage and resetRage
    /// recompute it.
    /// </summary>
    float coldDownSec = 10.0f;
    /// <summary>
    /// Set by Msg_UnitArrivedAtArmyCamp and read by isAtBuilding.
    /// </summary>
    bool arrivedAtBuilding;
    /// <summary>
    /// Percentage cut from incoming damage in takeHitPoints; in this class only startRage sets it
    /// and resetRage puts it back to 0.
    /// </summary>
    int damageReductionPC;
    /// <summary>
    /// Id of the unit trying to possess this one, -1 after init; used to send it the fail or
    /// success replies.
    /// </summary>
    int entityPosessorId;
    /// <summary>
    /// True while a house building has taken control of the unit; read by imControlledByDefArmy.
    /// </summary>
    bool imAtDefArmy;
    /// <summary>
    /// Set on the replacement unit that a transform spawns.
    /// </summary>
    bool createdFromSpell;

    /// <summary>
    /// Beam effect stretched from the possessor to this unit in Msg_StartPosses; removed when
    /// possession is stopped or the victim dies.
    /// </summary>
    Effect _____debugEffectBeam;
    //telegrams
    C5.IPriorityQueueHandle<Telegram>[] telegramHandler;

    //Animation
    //----------------
    public Orientation orientation;
    /// <summary>
    /// Current move speed; equals unitModel.Speed unless rage or a slowing hit changed it.
    /// </summary>
    public float speed;

    //Movement
    //----------------
    bool producesDeadBody;
    /// <summary>
    /// Index 0 must stay "walk": loadAnimations makes it the current animation when its east clip
    /// loads, and "death" gets no clips there.
    /// </summary>
    public static readonly string[] unitAnims = new string[5] { "walk", "attack", "die", "idle", "death" };

    /// <summary>
    /// Remaining heal ticks of a magic heal; set by Msg_StartMagicHeal and counted down in
    /// healAuto.
    /// </summary>
    protected int healTimes;

    //faster (or more consistent) than unity's Awake
    protected override void Awake()
    {
        base.Awake();

        // Created once here with room for eight entries; init only clears it.
        unitAttackingMe = new List<BattleMapGameEntity>(8);

        // Binds the animator to the child transform found under the name "Sprite"; init repeats
        // this with a fresh pooled animator.
        Transform spriteTr = transform.Search<Transform>("Sprite");
        animSys = PoolSystem.unitAnimSysPool.newObject();
        animSys.setTransform(spriteTr);

        // All three start ready; the float passed in is interpreted by Regulator. The defense-army
        // regulator is not made here but lazily in associateWithHouseBuilding.
        goalArbitrationRegulator = new Regulator(0f, true);
        targetSelectionRegulator = new Regulator(4f, true);
        visionUpdateRegulator = new Regulator(4f, true);
    }

    //--------------------------------------------------
    public bool init(BattleMap world, Team team, UnitModel unitModel, CombatRangeBehavior convatRangeBehavior, IUnitSearchTerminationPolices unitSearchTerminationPolices, Weapon defaultWeapon, int hitPoints, int id)
    {
        // Runs the base entity initialisation first; every subsystem below, and the battleMap
        // access further down, comes after it.
        init(id, world);

		// Empties any attackers still listed before the unit starts again.
		unitAttackingMe.Clear();
        //
        this.speed = unitModel.Speed;
        setBounds(unitModel.Width, unitModel.Height, unitModel.Width, unitModel.Height);
        this.convatRangeBehavior = convatRangeBehavior;
        this.unitModel = unitModel;
        this.team = team;
        // hitPointsTotal is what restoreHealthToMaximum returns to, and spawn calls that, so the
        // value given here is the full-health value.
        this.hitPoints = hitPoints;
        this.hitPointsTotal = hitPoints;
        this.usingDefenseArmyFieldOfView = false;
        // The spawn state keeps update inert and makes clearCell skip the grid until spawn calls
        // setAlive.
        state = Status.spawn;

        this.team = team;

        //
        //-------------------
        steering = new SteeringBehavior2(this);

        steering.init(this);
        steering.scheduleUpdate();

        pathPlanner = new PathPlanner(this, unitSearchTerminationPolices);

        sensoryMem = new UnitSensorMemory(this, convatRangeBehavior);

        // Without a combat range behavior the sensory memory is not scheduled here, so the unit
        // does not sense others by itself.
        if (convatRangeBehavior != null)
        {
            sensoryMem.scheduleUpdate();
        }

        //AI---
        brain = new GoalThink(this);

        targSys = new UnitTargetingSystem(this);

        targSys.scheduleUpdate();
        weaponSys = new WeaponSystem(this, 0d, 1d, 0d, defaultWeapon);

        // The spell system is made lazily by the first trigger message, so each use of spellSys in
        // this class checks it for null first.
        spellSys = null;

        //Animation--------------
        Transform spriteTr = transform.Search<Transform>("Sprite");
        animSys = PoolSystem.unitAnimSysPool.newObject();
        animSys.setTransform(spriteTr);
        animSys.init(this);
        animSys.scheduleUpdate();
        // Triggers are set up the defender way when the team's action is defender.
        initTriggers(team.action == TeamAction.defender, false);

        // Must run after animSys.init and before calculateColdDownTime, because loading the attack
        // clip sets actionFrame, which the cooldown calculation reads.
        initAnimationsAndEvents();

        // Starts walking toward the east, which also records orientation.
        setAnimAndOr("walk", Orientation.Or_E);

        setBuildingAssociated(null);
        setArrivedAtBuilding(false);

        this.usingDefenseArmyFieldOfView = false;

        // Battle-end handling and the telegram slots are only set up in attack or replay scenes;
        // resetTelegram checks for a missing array. Slots are indexed by substate, since
        // resetTelegram uses (byte)subState, so the literal indices in handleMessage must match
        // those values.
        if (SingletonMono<SceneManager>.Instance.isAttackOrReplay())
        {
            if (battleMap.getAttackManager() != null)
                battleMap.getAttackManager().getBattleController().OnEndBattle += onEndBattleHandler;
            telegramHandler = new C5.IPriorityQueueHandle<Telegram>[10];
        }

        // Uses the model's base attack speed. Example: if the attack clip reaches its action frame
        // after 0.4 s and AttackSpeed is 1, the cooldown is 0.6 s.
        calculateColdDownTime(this.unitModel.AttackSpeed);



        this.imAtDefArmy = false;
        this.createdFromSpell = false;
        this.entityPosessorId = -1;
        this.healTimes = 0;

        stateFlags = 0;
        //
        //----------

        producesDeadBody = true;

        return true;
    }

    /// <summary>
    /// Subscribed to the battle controller's OnEndBattle in init. Units still active are put to
    /// sleep in their idle pose, while spawned, disabled and dead units keep their state; in every
    /// case movement stops, sensing and targeting switch off and timed substates are cleared with
    /// their pending telegrams deleted.
    /// </summary>
    void onEndBattleHandler()
    {
        if (state != Status.spawn && state != Status.disabled && state != Status.dead)
        {
            state = Status.sleep;
            setAnimAndOr("idle", orientation);
        }

        steering.moveToOff();
        sensoryMem.allowUpdate = targSys.allowUpdate = false;

        resetSubState();
    }

    private void initAnimationsAndEvents()
    {
        loadAnimations();
    }

    /// <summary>
    /// Tears the unit down in order: unregisters the path planner, drops all goals, frees its grid
    /// cells unless still in the spawn state, finalizes the animator, sensors, targeting and
    /// steering, and ends disabled.
    /// </summary>
    public override void finalize()
    {
        base.finalize();

        buildingAssociated = null;

        resetSubState();

        battleMap.getPathManager().unRegister(pathPlanner);

        brain.removeAllSubgoals();

        //---------
        clearCell();

        //------------
        animSys.finalize();
        sensoryMem.finalize();
        targSys.finalize();
        steering.finalize();

        setDisabled();
    }

    /// <summary>
    /// Passing true deletes each substate's pending telegram, which fits resets that come from
    /// outside those telegrams; smoke has no telegram to delete.
    /// </summary>
    void resetSubState()
    {
        resetTransform(true);
        resetRage(true);
        resetPoison(true);
        resetHeal(true);
        resetSlow(true);
        resetRevive(true);
        resetGettingPossessed(true);
        resetSmoke();
    }
    //--------------------------------------------------
    public override void update(float dt)
    {
        // Cool down for your next shoot
        if (attackColdDownSec > 0f)
        {
            // The cooldown runs down even in inert states, because this check comes before the
            // state filter below.
            attackColdDownSec -= dt;

            if (attackColdDownSec <= 0f)
            {
                // Reaching zero resumes a paused attack clip from its start.
                coldDownReachedZero();
            }
            else if (state == Status.attack)
            {
                // While attacking with cooldown left, the rest of the tick is skipped: no brain,
                // sensing or targeting changes until the next shot is possible.
                return;
            }
        }

        // Sleep, defense-army control, dead, spawn, revive and both possession states are inert:
        // only the death countdown runs, and sensing and targeting are switched off.
        if (state == Status.sleep || state == Status.controlledByDefArmy ||
            state == Status.dead || state == Status.spawn || state == Status.revive || state == Status.gettingPossesed || state == Status.posessing)
        {
            if (state == Status.dead)
            {
                // deadSec is set from the die clip length when hit points reach 0. Example: 0.5 s
                // at dt 0.25 goes 0.5, 0.25, 0, so the unit turns disabled on the second dead tick
                // and may leave a corpse.
                if (deadSec > 0)
                {
                    deadSec -= dt;

                    if (deadSec <= 0f)
                    {
                        state = Status.disabled;

                        //body on the ground
                        if (unitModel.DeadBody.Length > 0 && this.producesDeadBody)
                        {
                            // A corpse is only made when the model names a dead body and the death
                            // did not come through Msg_DieForMana.
                            battleMap.createAndAddDeadCharacter(unitModel, team, cell, orientation);
                        }
                    }
                }
            }



            sensoryMem.allowUpdate = targSys.allowUpdate = false;
            return;
        }

        // Read once and reused for both process and arbitrate in this tick.
        bool brainActive = brain.isBrainActive();

        if (brainActive)
        {
            brain.process();
        }

        //
        bool attackingOrPlaying = isAttacking();
        //if state is attack or play does not update
        sensoryMem.allowUpdate = (!attackingOrPlaying || (attackingOrPlaying && (unitModel.DetectsWhileAttack || targSys.isTargetingABuilding()))) && sensoryMem.isActive()
                                && visionUpdateRegulator.isReady();

        // The sensing gate just above reduces to: not attacking, or attacking with
        // DetectsWhileAttack or a building target, plus active memory and a ready vision
        // regulator; short-circuit evaluation only reaches isReady when the earlier terms pass.
        // Targeting is frozen while jumping.
        if (isJumping())
        {
            targSys.allowUpdate = false;
        }
        else
        {
            // Targeting may update when its regulator is ready and either the unit attacks but may
            // look around (DetectsWhileAttack or a building target) or it has no target while
            // units are in view. Example: a walking unit with no target and two units in view
            // updates once the regulator is ready.
            targSys.allowUpdate = targetSelectionRegulator.isReady() && ((attackingOrPlaying && (unitModel.DetectsWhileAttack || targSys.isTargetingABuilding())) || (!targSys.isTargetPresent() && sensoryMem.getUnitsFieldOfViewCount() > 0));
        }

        //
        if (brainActive)
        {
            // Arbitration is skipped while the state is jump, even with the regulator ready.
            if (goalArbitrationRegulator.isReady() && state != Status.jump)
                brain.arbitrate();
        }




        // Hand-off from a target given by the defense army: once that target is inside the unit's
        // own field of view, normal targeting is switched on and the flag cleared. The regulator
        // is only consulted while the flag is set.
        if (usingDefenseArmyFieldOfView && targetOfDefenseArmyRegulator.isReady())
        {
            if (targSys.getTarget() != null && sensoryMem.isEntitytWithinFOV(targSys.getTarget()))
            {
                targSys.setActive(true);
                usingDefenseArmyFieldOfView = false;//unit's attack system will continue with 'normal' way
            }
        }

        //Attack-----------
        if (attackingOrPlaying && weaponSys.canShootNextFrameAndReset())
        {
            // The attack clip's action-frame event, registered in loadAnimations, calls
            // shootNextFrame; the condition above picks that signal up through
            // canShootNextFrameAndReset.
            weaponSys.selectWeapon();

            // The cooldown starts before the shot, so until it runs out attacking ticks return
            // early at the top of update.
            this.attackColdDownSec = coldDownSec;

            weaponSys.takeAimAndShoot();
        }
    }

    /// <summary>
    /// The cooldown is what remains of one second after the attack clip's action frame, divided by
    /// attack speed: 0.3 s and atkSpeed 2 give (1 - 0.3) / 2 = 0.35 s. The duration is always
    /// measured on the east attack clip.
    /// </summary>
    void calculateColdDownTime(float atkSpeed)
    {
        float duration = animSys.getAnimDurationUntilFrame((short)actionFrame, "attack", Orientation.Or_E);
        coldDownSec = (1f - duration) / atkSpeed;
    }

    //--------------------------------------------------
    public override bool handleMessage(Telegram msg)
    {
        // Base entity handling and then the brain see the message first; the switch only handles
        // messages both decline.
        if (base.handleMessage(msg))
        {
            return true;
        }
        
        if (getBrain().handleMessage(msg))
            return true;

        switch (msg.msg)
        {
            case MessageType.Msg_TakeHitPoints:
                {
                    // extraInfo carries the damage as a boxed int.
                    onTakeHitPoints(msg.sender, (int)msg.extraInfo);

                    return true;
                }
            case MessageType.Msg_DieForMana:
                {
                    // producesDeadBody is cleared before the damage, so a death here leaves no
                    // corpse when the dead countdown ends.
                    producesDeadBody = false;
                    onTakeHitPoints(msg.sender, (int)msg.extraInfo);

                    return true;
                }
            case MessageType.Msg_TakeHitpointsAndSlow:
                {
                    // Here extraInfo is the attacking Unit, and the damage is that unit's model
                    // Damage rather than a value in the message.
                    Unit senderUnit = (Unit)msg.extraInfo;

                    UnitModel senderUnitModel = senderUnit.unitModel;
                    int totalDamage = senderUnitModel.Damage;

                    onTakeHitPoints(msg.sender, totalDamage);

                    //set condition
                    if (!isDead())
                    {
                        //increament move
                        this.speed = unitModel.Speed + (unitModel.Speed * senderUnitModel.MovementIncPC / 100f);

                        // Speed was just set to the base speed plus the sender's MovementIncPC
                        // percent: base 4 with -25 gives 3. An older end-of-slow telegram is
                        // deleted so only one Msg_EndSlow is pending, which restarts the effect
                        // timer from now.
                        if (isSubStateActive(SubState.slow))
                        {
                            MessageDispatcher.Instance.DeleteMsg(telegramHandler[6]);
                        }

                        telegramHandler[6] = MessageDispatcher.Instance.DispatchMsg(senderUnitModel.EffectDuration, id, id, MessageType.Msg_EndSlow, null);

                        animSys.addAction(AnimatorSystem.ActionFlags.Slow, 0f);

                        setSubStateActive(true, SubState.slow);
                    }

                    return true;
                }
            //unit behaviors related messages
            case MessageType.Msg_ChainLightingHit:
                {
                    onTakeHitPoints(msg.sender, (int)msg.extraInfo);

                    return true;
                }
            // onTakeHitPoints sends this to the killer with the victim as sender, so this unit is
            // the killer and msg.sender is what it just destroyed.
            case MessageType.Msg_YouKillMe://and im not destroyed
                {
                    BattleMapGameEntity opponent = (BattleMapGameEntity)Singleton<EntityManager>.Instance.getEntityFromID(msg.sender);

                    bool isBuilding = opponent.getCommonModel().getTID().isBuilding();

                    Building building = null;
                    if (isBuilding)//the unit wasnt destroyed buy the building but he will be destroyed because !hp
                    {
                        building = (Building)opponent;

                        //note that target ref for archer would no be here anymore
                        team.notifyTeamOfBuildingRemoval(building, this);

                        // This unit's team and the opposing team are both notified that the
                        // building is gone.
                        team.getOpponent().notifyTeamOfBuildingRemoval(building, this);

                    }

                    if (isAttacking())//attackingCounter isn't 0 maybe building didnt cutAttack and cleanup, who knows but call it here to be sure
                    {
                        stopAttack();

                    }


                    //has some target? note that ATTACK_BUILDING spell will handle and cancel this when the spell has been done
                    bool somethingToAttackPresent = false;
                    // The target is cleared first, so the update below picks a fresh target for an
                    // attack-building spell rather than keeping the destroyed one.
                    targSys.clearTarget();
                    if (!isBuilding && spellSys != null && spellSys.isSpellPressent() && spellSys.getCurSpell().spellModel.TID == TID.TID_SPELL_ATTACK_BUILDING)
                    {
                        targSys.update();

                        somethingToAttackPresent = targSys.getTarget() != null;
                    }

                    //if it's a wall and the unit can still do damage try to attack entity behind the wall
                    if (isBuilding && !somethingToAttackPresent && building.isWall && getTeamAction() == TeamAction.attack)
                    {
                        // The destroyed wall is registered with the wall-destroyed system before
                        // looking for a building that stood behind it.
                        battleMap.getWallDestroyedSys().addDestroyedWall((Wall)building);

                        somethingToAttackPresent = tryToAttackEntityBeforeWall(building);
                    }

                    //something to attack not present and entity behind wall not present
                    if (!somethingToAttackPresent)
                    {
                        // Nothing left to attack: ready vision and target selection so a new
                        // target is sought on the next tick.
                        setRegulatorsReady();
                    }

                    //building removed, not notified by engine
                    unitAttackingMe.Remove(opponent);

                    return true;
                }
            case MessageType.Msg_GunshotSound:
                {
                    return true;
                }
            case MessageType.Msg_UnitRemoved:
            case MessageType.Msg_BuildingRemoved:
                {
                    // Handles both unit and building removal; extraInfo is the removed entity.
                    BattleMapGameEntity entityRemoved = (BattleMapGameEntity)msg.extraInfo;

                    //see if unit was in unreachables, high probability of current target is marked unreachable by a wall his in the list
                    bool removed = sensoryMem.checkRemoveFromUnreachables(entityRemoved);

                    // The list-updated notice is sent with no delay, addressed to this unit's own
                    // id.
                    if (removed)
                    {
                        //dispatch message letting watchers know the array has chanded if neccessary
                        MessageDispatcher.Instance.DispatchMsg(0f, 0, getID(), MessageType.Msg_UnReachableEntityListUpdated, null);
                    }

                    BattleMapGameEntity currentTarget = targSys.getTarget();
                    bool iWasAttackingWall = false;
                    //am I targeting the removed one?
                    if (entityRemoved == currentTarget)
                    {
                        // Only removal of the current target drops it and looks for the next one;
                        // removal of any other entity only updates the unreachables and the
                        // attacker list.
                        targSys.clearTarget();

                        if (isAttacking())//attacking counter isn't 0 maybe building didnt cutAttack and cleanup, who knows but call it here to be sure
                        {
                            stopAttack();
                        }

                        //has some target? note that ATTACK_BUILDING spell will handle and cancel this when the spell has been done
                        bool thereSomethingToAttack = false;

                        bool isTentityRemovedTypeBuilding = entityRemoved.getCommonModel().getTID().isBuilding();

                        if (!isTentityRemovedTypeBuilding && spellSys != null && spellSys.isSpellPressent() && spellSys.getCurSpell().spellModel.TID == TID.TID_SPELL_ATTACK_BUILDING)
                        {
                            targSys.update();

                            thereSomethingToAttack = targSys.getTarget() != null;
                        }
                        //if it's a wall and the unit can still do damage try to attack entity behind the wall
                        if (isTentityRemovedTypeBuilding && !thereSomethingToAttack && getTeamAction() == TeamAction.attack)
                        {
                            iWasAttackingWall = entityRemoved.getCommonModel().getTID() == TID.TID_BUILDING_WALL;

                            if (iWasAttackingWall)
                            {
                                thereSomethingToAttack = tryToAttackEntityBeforeWall((Building)entityRemoved);
                            }
                        }

                        //something to attack not present and entity behind wall not present
                        if (!thereSomethingToAttack)
                        {
                            setRegulatorsReady();
                        }
                    }

                    //building obviously removed
                    this.unitAttackingMe.Remove(entityRemoved);

                    //if TID_SPELL_ATTACK doesn't find any walls it is controlled by defence army at this point
                    if (iWasAttackingWall && isControlledByDefArmyState())
                    {
                        // A unit whose wall target vanished while under defense-army control is
                        // set alive again.
                        setAlive();
                    }

                    return true;
                }
            case MessageType.Msg_wallObstructingMyPath:
                {
                    // The blocking wall becomes the target, flagged as a building target.
                    targSys.setTarget((BattleMapGameEntity)msg.extraInfo, true);

                    return true;
                }
            case MessageType.Msg_WallDestroyedHasLowDensity:
                {
                    if (targSys.isTargetPresent())
                    {
                        BattleMapGameEntity target = targSys.getTarget();

                        if (target.getCommonModel().getTID() == TID.TID_BUILDING_WALL)
                        {
                            if (isAttacking())//attacking counter isn't 0 maybe building didnt cutAttack and cleanup, who knows but call it here to be sure
                            {
                                stopAttack();

                                // The tactical point held on the wall is only unlocked when an
                                // attack was under way.
                                battleMap.getTPS().setPointStateOfTarget(this, target, (byte)TPointState.POINT_STATE_UNLOCK);
                            }
                            targSys.clearTarget();
                        }
                    }

                    return true;
                }
            case MessageType.Msg_EntityDetected:

                BattleMapGameEntity detected = (BattleMapGameEntity)msg.extraInfo;

                BattleMapGameEntity currTargetBefore = targSys.getTarget();

                // If the detection switched the unit from attacking a building to going for a
                // unit, the team is told which entity it left.
                UnitTargetingSystem.DetectionResults detectionResult = targSys.entityDetected(detected);

                if (detectionResult == UnitTargetingSystem.DetectionResults.CHANGED_ATTACKING_BUILDING_TO_GO_TO_UNIT)
                {
                    team.notifyTeamILeftAttackingEntity(currTargetBefore, this);

                }

                return true;
            case MessageType.Msg_EntityLeftAttacking:

                BattleMapGameEntity entityGoneOutOfSensory = (BattleMapGameEntity)msg.extraInfo;

                // The entity in extraInfo leaves the attacker list and, if present, the
                // unreachables, which triggers the same list-updated notice as a removal.
                unitAttackingMe.Remove(entityGoneOutOfSensory);

                //see if unit was in unreachables, high probability of current target is marked unreachable by a wall his in the list
                bool removedFromUnreachables = sensoryMem.checkRemoveFromUnreachables(entityGoneOutOfSensory);

                if (removedFromUnreachables)
                {
                    //dispatch message letting watchers know the array has chanded if neccessary
                    MessageDispatcher.Instance.DispatchMsg(0f, 0, getID(), MessageType.Msg_UnReachableEntityListUpdated, null);
                }

                return true;

            case MessageType.Msg_AssociateWithAnyArmyCamp:
                // Associates with whichever army camp the battle map returns for this model's
                // housing space.
                Building assoBuilding = battleMap.getBuildingCanHoldUnit(TID.TID_BUILDING_ARMY_CAMP, unitModel.HousingSpace);

                setBuildingAssociated(assoBuilding);

                return true;

            case MessageType.Msg_HouseBuildingMoved:
                // When the house building moves, a unit under defense-army control resumes its own
                // control.
                if (isControlledByDefArmyState())
                {
                    iTakeControl();
                }

                return true;
            case MessageType.Msg_DefenseArmyGiveMeTargetToAttack:
                {
                    BattleMapGameEntity se = (BattleMapGameEntity)msg.extraInfo;

                    // The given target is not flagged as a building. Setting
                    // usingDefenseArmyFieldOfView makes update switch to normal targeting once
                    // that target is in this unit's own view.
                    targSys.setTarget(se, false);

                    if (isControlledByDefArmyState())
                    {
                        iTakeControl();
                    }

                    this.usingDefenseArmyFieldOfView = true;
                }

                return true;
            case MessageType.Msg_Sleep:
                {
                    // Falling asleep is announced to the opposing team, whose units drop this one
                    // as a target in Msg_IFallSleep.
                    team.getOpponent().notifyTeam(0, id, MessageType.Msg_IFallSleep, this);

                    return true;
                }
            case MessageType.Msg_IFallSleep:
                {
                    Unit sleepingUnit = (Unit)msg.extraInfo;

                    if (targSys.getTarget() == sleepingUnit)
                    {
                        targSys.clearTarget();
                    }

                    return true;
                }

            case MessageType.Msg_StartRage:
                {
                    // extraInfo is the rage profile; startRage restarts the timer if the unit is
                    // already raging.
                    startRage((RageSpell.RageProfile)msg.extraInfo);

                    return true;
                }
            case MessageType.Msg_EndRage:
                {
                    // false because this message is the rage telegram itself, so there is nothing
                    // pending to delete.
                    resetRage(false);

                    return true;
                }
            case MessageType.Msg_EndSlow:
                {
                    // false because this message is the slow telegram itself.
                    resetSlow(false);

                    return true;
                }
            case MessageType.Msg_MakeBuildingDetectable:
                {
                    BattleMapGameEntity building = (BattleMapGameEntity)msg.extraInfo;

                    buildingHasBeenDetectable(building, true);

                    return true;
                }
            case MessageType.Msg_MakeBuildingUndetectable:
                {
                    BattleMapGameEntity building = (BattleMapGameEntity)msg.extraInfo;

                    buildingHasBeenDetectable(building, false);

                    return true;
                }
            case MessageType.Msg_AddHitpoints:
                {
                    addHitPoints((int)msg.extraInfo);

                    animSys.addAction(AnimatorSystem.ActionFlags.Heal, 0.8f);

                    return true;
                }
            // Both trigger messages fall through to the same handler, which adds the Spell in
            // extraInfo.
            case MessageType.Msg_AffectedByABTrigger:
                //something has affected me
            case MessageType.Msg_AffectedByMoveToAreaTrigger:
                {
                    //create spell system if is null
                    if (spellSys == null)
                    {
                        spellSys = new UnitSpellSystem(this);
                    }

                    spellSys.addSpell((Spell)msg.extraInfo);

                    return true;
                }
            case MessageType.Msg_UnitArrivedAtArmyCamp:
                setArrivedAtBuilding(true);

                return true;
            case MessageType.Msg_IAttackYou:
                {
                    // A message landing after this unit died or was disabled in the same tick is
                    // ignored.
                    if (isDead() || isDisabled())
                    {
                        //spell or unit acting in the some tick, but action will be canceled here
                        return true;
                    }

                    Unit u = (Unit)msg.extraInfo;

                    // Counterattacks only if the attacker is already this unit's target and
                    // attackable, and this unit is neither attacking nor being possessed; the
                    // goals are then replaced by a single attack-target goal.
                    if (!isGettingPossessed() && !isAttacking() && targSys.getTarget() == u && targSys.isTargetAttackable())
                    {
                        attack();

                        brain.removeAllSubgoals();
                        brain.addGoalAttackTarget();
                    }
                        
                }

                return true;
            case MessageType.Msg_LevelUp:
                {
                    IUnitTransform levelUpSrcUnitModel = (IUnitTransform)msg.extraInfo;

                    // Looks up the model for the requested name and level; only an upgrade of the
                    // same TID to a higher level goes ahead.
                    UnitModel levelUpSrcModel = (UnitModel)BaseModel<UnitModel>.FindByName(levelUpSrcUnitModel.getUnitName(), levelUpSrcUnitModel.getUnitLevel());

                    if (unitModel.TID == levelUpSrcModel.TID && unitModel.Level < levelUpSrcUnitModel.getUnitLevel())
                    {

                        Point cuCell = cell;

                        Building myBuildingAssociated = this.getBuildingAssociated();

                        AttackSys attackSys = Singleton<DataPersistent>.Instance.getMainPlayer().getAttackSys();
                        // Removes one unit of the current TID and level from the player's attack
                        // system, instantiates the new level tied to the same building and spawns
                        // it on this unit's cell; this needs an associated building.
                        UnitProfiles p = new UnitProfiles();
                        p.addUnits(unitModel.TID, unitModel.Level, 1);
                        //one currently in the prot will be removed
                        attackSys.removeAnyUnitsProf(p);

                        int iid = AdminID.getNextValidID();

                        attackSys.instantiateUnit(iid, levelUpSrcModel.TID, levelUpSrcModel.Level, myBuildingAssociated.getID());

                        Unit levelUpSrcUnitRef = (Unit)Singleton<EntityManager>.Instance.getEntityFromID(iid);
                        levelUpSrcUnitRef.spawn(cuCell);
                    }

                    return true;
                }
            case MessageType.Msg_StartMagicHeal:
                // A new magic heal cancels the pending heal tick, so only one chain of
                // Msg_MagicHealAuto runs.
                if (isSubStateActive(SubState.heal))
                {
                    MessageDispatcher.Instance.DeleteMsg(telegramHandler[4]);
                }

                UnitModel healUnitModel = (UnitModel)msg.extraInfo;

                //number of time the unit will be healed
                healTimes = (int)(healUnitModel.HealDuration / healUnitModel.HealTriggerPerSec);

                // healTimes was just set to the duration divided by the tick interval, truncated:
                // 6 s at 1.5 s gives 4 heals. Damage is raised by HealDamageDoneInc percent while
                // healing, truncated: 40 with 25 gives 50.
                int unitOriginalDamage = unitModel.Damage;
                int unitBuffedDamage = (int)(unitOriginalDamage + (unitOriginalDamage * healUnitModel.HealDamageDoneInc / 100f));

                weaponSys.getDefaultWeapon().setDamage(unitBuffedDamage);//damage more

                //first action
                healAuto(healUnitModel);
                return true;
            case MessageType.Msg_MagicHealAuto:
                {
                    healAuto((UnitModel)msg.extraInfo);

                    return true;
                }
            case MessageType.Msg_StartRevive:
                {
                    // Ignored while already reviving. Sensing and targeting stop and the hit point
                    // bar hides until Msg_FinishRevive, sent to this unit after the given
                    // duration, sets it alive; resetRevive shows the bar again.
                    if (!isReviving())
                    {
                        setRevive();
                        setSubStateActive(true, SubState.revive);

                        float totalDuration = (float)msg.extraInfo;

                        sensoryMem.setActive(false);
                        targSys.setActive(false);

                        animSys.addAction(AnimatorSystem.ActionFlags.Revive, 0f);
                        telegramHandler[3] = MessageDispatcher.Instance.DispatchMsg(totalDuration, 0, id, MessageType.Msg_FinishRevive, null);

                        setAnimAndOr("idle", orientation);

                        hpBar.hide();
                    }

                    return true;
                }
            case MessageType.Msg_FinishRevive:
                {
                    if (isReviving())
                    {
                        setAlive();

                        // false because this message is the revive telegram itself.
                        resetRevive(false);
                    }

                    return true;
                }
            case MessageType.Msg_TransformTo:
                {
                    if (isDead() || isDisabled())
                    {
                        return true;
                    }


                    // A unit being possessed tells its possessor that the attempt failed before
                    // transforming.
                    if (isGettingPossessed())
                    {
                        MessageDispatcher.Instance.DispatchMsg(0f, id, entityPosessorId, MessageType.Msg_YouFailPossessingMe, null);
                    }

                    IUnitTransform transUnitModel = (IUnitTransform)msg.extraInfo;

                    UnitModel newUnitModel = (UnitModel)BaseModel<UnitModel>.FindByName(transUnitModel.getUnitName(), transUnitModel.getUnitLevel());



                    //same one?
                    if (unitModel.TID == newUnitModel.TID)
                    {
                        // Same TID again: the pending reverse-transform telegram is deleted and
                        // re-sent with the same sender, receiver, type and payload but the new
                        // duration, which restarts the transform timer; nothing else changes.
                        if (isSubStateActive(SubState.transform))
                        {
                            Telegram old = MessageDispatcher.Instance.DeleteMsg(telegramHandler[0]);
                            telegramHandler[0] = MessageDispatcher.Instance.DispatchMsg(transUnitModel.getTransfDuration(), old.sender, old.receiver, old.msg, old.extraInfo);
                        }
                        return true;
                    }

                    // The old unit frees its cells, becomes disabled and is reported dead before
                    // the replacement is spawned on the same cell.
                    clearCell();

                    state = Status.disabled;

                    onUnitDied(this);


                    int myNextID = AdminID.getNextValidID();

                    Unit newUnit = battleMap.preSpawnUnitForBattle(newUnitModel, myNextID);

                    newUnit.spawn(cell);

                    newUnit.getSensorMem().setActive(sensoryMem.isActive());

                    newUnit.getTargetSys().setActive(targSys.isActive());
                    newUnit.getTargetSys().setTarget(targSys.getTarget(), targSys.isTargetingABuilding());

                    //hp percentaje transformation
                    float hpPC = (float)hitPoints / unitModel.Hitpoints;
                    // Hit points keep their ratio, with a floor of 1: 30 of 120 is 0.25, so a 400
                    // HP model starts at 100. This comes after spawn, which would otherwise
                    // restore full health.
                    int newHp = (int)Math.Max(1, newUnit.unitModel.Hitpoints * hpPC);
                    newUnit.setHitPoints(newHp);

                    newUnit.getAnimSys().setAnim(animSys.animName, orientation);

                    newUnit.setCreatedFromSpell(true);

                    //telegram
                    C5.IPriorityQueueHandle<Telegram> th = MessageDispatcher.Instance.DispatchMsg(transUnitModel.getTransfDuration(), myNextID, myNextID, MessageType.Msg_ReverseTransform, unitModel);

                    // The reverse transform was just scheduled to the new unit, carrying this
                    // unit's model as payload. Opponents targeting this unit switch to the new one
                    // through Msg_IveBeenTransformed.
                    getTeam().getOpponent().notifyTeam(0f, id, MessageType.Msg_IveBeenTransformed, newUnit);

                    // Stored in the new unit's transform slot so a later same-TID transform or
                    // resetTransform can find it.
                    newUnit.setTelegramHandler(th, (byte)SubState.transform);


                    newUnit.setSubStateActive(true, SubState.transform);


                    //Destroy Pathplaner ref inside PahtManager
                    battleMap.getPathManager().unRegister(pathPlanner);
                }
                return true;
            case MessageType.Msg_StartPosses:
                {
                    if (isDead() || isDisabled())
                    {
                        return true;
                    }

                    // The reply defaults to failure and only becomes success when this unit is not
                    // already being possessed.
                    MessageType typAns = MessageType.Msg_YouFailPossessingMe;

                    if (!isGettingPossessed())
                    {
                        setGettingPossesed();

                        // The unit becomes a static obstacle on the nav grid and stops moving for
                        // the possession time.
                        becomeStatic(true);
                        steering.moveToOff();

                        float possessDuration = (float)msg.extraInfo;

                        entityPosessorId = msg.sender;
                        typAns = MessageType.Msg_YouStartedPossessingMe;

                        // Msg_YouGotPossed comes back to this unit after the possession duration;
                        // its handler ignores it if possession was stopped by then.
                        telegramHandler[5] = MessageDispatcher.Instance.DispatchMsg(possessDuration, 0, id, MessageType.Msg_YouGotPossed, null);
                        animSys.addAction(AnimatorSystem.ActionFlags.GettingPosses, 0f);

                        setAnimAndOr("idle", orientation);

                        setSubStateActive(true, SubState.gettingPossesed);

                        _____debugEffectBeam = EffectManager.Instance.addEffectAndPlay("ray", possessDuration, 0, 0, 0, 0);

                        // Center.
                        Transform cTr = _____debugEffectBeam.getEffectImage().transform;

                        //rotation
                        BattleMapGameEntity senderEntity = (BattleMapGameEntity)Singleton<EntityManager>.Instance.getEntityFromID(entityPosessorId);
                        float angl = Vector2Utils.angleDegree(senderEntity.getPos(), getPos());
                        // The beam sits at the midpoint of the two centers, lifted 0.1 on y:
                        // centers (0,0) and (2,1) put it at (1, 0.6). It is scaled along x by the
                        // distance between the two positions and rotated by the angle between
                        // them.
                        cTr.setPosition(senderEntity.getCenter() + (getCenter()-senderEntity.getCenter())/2 + new Vector2(0, 0.1f));

                        Vector2 disp = getPos() - senderEntity.getPos();
                        cTr.setScale(Utils.fastMagnitude(disp.x, disp.y) * 40f, 4f);
                        cTr.setRotationZ(angl);
                    }

                    // The sender always gets an answer, success or failure.
                    MessageDispatcher.Instance.DispatchMsg(0f, id, msg.sender, typAns, null);
                }
                return true;
            case MessageType.Msg_YouFailPossessingMe:
                {
                    if (isDead() || isDisabled())
                    {
                        //spell or unit acting in the some tick, but action will be canceled here
                        return true;
                    }

                    // Possessor side: with no possession possible it drops the target, forces a
                    // new search and clears its goals.
                    targSys.clearTarget();

                    setRegulatorsReady();//no Posses available, force search
                    brain.removeAllSubgoals();

                    // Zeroing the cooldown lets the next attack start without waiting.
                    attackColdDownSec = 0f;


                    if (isAttacking())
                    {
                        stopAttack();
                    }
                }
                return true;
            case MessageType.Msg_YouStartedPossessingMe:
                {
                    // Possessor side: the attacker stands as a static obstacle while possessing.
                    if (isDead() || isDisabled() || isPossing())
                    {
                        return true;
                    }

                    becomeStatic(true);
                    steering.moveToOff();

                    setPossing();
                }
                return true;
            // Victim side: the possession timer ran out while still being possessed.
            case MessageType.Msg_YouGotPossed:
                {
                    if (isDead() || isDisabled() || !isGettingPossessed())
                    {
                        return true;
                    }

                   

                    MessageDispatcher.Instance.DispatchMsg(0f, id, entityPosessorId, MessageType.Msg_YouPossesedMe, null);

                    // false because the telegram being answered is this one and is no longer
                    // pending.
                    resetGettingPossessed(false);//false  becausse delete telegram is this Invoke

                    animSys.finishAction(AnimatorSystem.ActionFlags.GettingPosses);

                    //let even destroy path planner
                    clearCell();

                    state = Status.disabled;

                    onUnitDied(this);

                    // The replacement takes the next free id.
                    int prevId = AdminID.getNextValidID();
                    Unit newUnit = null;

                    Unit senderUnit = (Unit)Singleton<EntityManager>.Instance.getEntityFromID(entityPosessorId);//original owner of the unit

                    // A victim on the attacking team is recreated through the possessor's house
                    // building at a cell the building gives for the possessor's id; otherwise it
                    // is pre-spawned for the opposing team and spawned on this cell.
                    if (getTeamAction() == TeamAction.attack)
                    {
                        HouseBuilding hB = (HouseBuilding)senderUnit.getBuildingAssociated();

                        newUnit = hB.createUnitAt(prevId, this.unitModel, cell, hB.getMyCell(senderUnit.getID()));
                    }
                    else
                    {
                        newUnit = battleMap.preSpawnUnitForBattle(this.unitModel, prevId, team.getOpponent());

                        newUnit.spawn(cell);
                    }

                    newUnit.getAnimSys().addAction(AnimatorSystem.ActionFlags.Possesed, 0f);
                }
                return true;
            case MessageType.Msg_YouPossesedMe:
                {
                    // Possessor side: the possessor plays its possessed effect, frees its cells
                    // and becomes disabled.
                    if (isDead() || isDisabled() || !isPossing())
                    {
                        return true;
                    }

                    //effect
                    EffectManager.Instance.addEffectAndPlay(unitModel.PossessedEffect, 0f, 0, 0, 0, 0);

                    clearCell();

                    state = Status.disabled;
                }
                return true;
            case MessageType.Msg_StopPosses:
                {
                    if (isDead() || isDisabled())
                    {
                        return true;
                    }

                    // Victim side: stops possession early without deleting the pending
                    // Msg_YouGotPossed, which then finds no possession and is ignored, and lets
                    // the unit move again.
                    if (isGettingPossessed())
                    {
                        resetGettingPossessed(false);

                        setAlive();//relax getting posses

                        becomeStatic(false);//let this things move

                        if (_____debugEffectBeam != null)
                            EffectManager.Instance.removeEffect(_____debugEffectBeam, 0f);
                    }
                }
                return true;
            case MessageType.Msg_IveBeenTransformed:
                {
                    // Retargets when the unit being followed was replaced by a transform.
                    int senderId = msg.sender;

                    BattleMapGameEntity curentTarget = targSys.getTarget();

                    //case my target was transformed, follow the new one
                    if (curentTarget != null && curentTarget.getID() == senderId)
                    {
                        targSys.setTarget((BattleMapGameEntity)msg.extraInfo, false);
                    }
                }
                return true;
            case MessageType.Msg_ReverseTransform:
                if (isDead() || isDisabled())
                {
                    return true;
                }

                // extraInfo is the model to return to. Same steps as a transform but with no new
                // timer; resetTransform gets false because this message is the transform telegram
                // itself.
                UnitModel newUnitModelR = (UnitModel)msg.extraInfo;

                clearCell();
                state = Status.disabled;

                int prevIdR = AdminID.getNextValidID();
                Unit newUnitR = battleMap.preSpawnUnitForBattle(newUnitModelR, prevIdR);

                newUnitR.spawn(cell);

                newUnitR.getSensorMem().setActive(sensoryMem.isActive());

                newUnitR.getTargetSys().setActive(targSys.isActive());
                newUnitR.getTargetSys().setTarget(targSys.getTarget(), targSys.isTargetingABuilding());

                //hp percentaje transformation
                float hpPCR = (float)hitPoints / unitModel.Hitpoints;
                int newHpR = (int)Math.Max(1, newUnitR.unitModel.Hitpoints * hpPCR);
                newUnitR.setHitPoints(newHpR);


                getTeam().getOpponent().notifyTeam(0f, id, MessageType.Msg_IveBeenTransformed, newUnitR);

                //Destroy Pathplaner ref inside PahtManager
                battleMap.getPathManager().unRegister(pathPlanner);

                resetTransform(false);

                return true;
            case MessageType.Msg_AffectedByPoison:
                {
                    PoisonProps poisonProps = (PoisonProps)msg.extraInfo;
                    // Each tick takes dmg percent of max hit points and reschedules itself: 5
                    // percent of 200 is 10 per interval until the unit dies or the poison is
                    // reset.
                    onPoison(poisonProps, true);

                    return true;
                }
            case MessageType.Msg_GetPoison:
                {
                    // Applying poison deals no damage at once; the first tick comes after
                    // poisonProps.interval. A new poison replaces a running one only if its dmg is
                    // strictly higher; an equal or weaker one is ignored.
                    if (hitPoints > 0)
                    {
                        PoisonProps newPoisonProps = (PoisonProps)msg.extraInfo;

                        //a stronger poison replaces the current one, a weaker one is ignored
                        if (isSubStateActive(SubState.poison))
                        {
                            Telegram pendingPoison = new Telegram();
                            // FindMsg reads the pending tick so the two strengths can be compared.
                            if (MessageDispatcher.Instance.FindMsg(telegramHandler[2], ref pendingPoison, true))
                            {
                                PoisonProps currentPoisonProps = (PoisonProps)pendingPoison.extraInfo;
                                if (currentPoisonProps.dmg < newPoisonProps.dmg)
                                {
                                    MessageDispatcher.Instance.DeleteMsg(telegramHandler[2]);
                                    telegramHandler[2] = null;
                                }
                                else
                                {
                                    return true;
                                }
                            }
                        }

                        onPoison(newPoisonProps, false);

                        animSys.addAction(AnimatorSystem.ActionFlags.Poison, 0f);

                        hpBar.setColor(ColorExtensions.PoisonColor);
                    }

                    return true;
                }
            case MessageType.Msg_YouReviveMe:
                {
                    return true;
                }
            case MessageType.Msg_BeSmoke:
                {
                    // Smoke has no timer; it lasts until Msg_RemoveSmoke or a substate reset, and
                    // while active isTargetable hides the unit from searches that do not detect
                    // smoke.
                    if (!isDead() && !isSubStateActive(SubState.smoke))
                    {
                        animSys.addAction(AnimatorSystem.ActionFlags.Smoke, 0f);
                        setSubStateActive(true, SubState.smoke);
                    }
                    return true;
                }
            case MessageType.Msg_RemoveSmoke:
                {
                    if (isSubStateActive(SubState.smoke))
                    {
                        resetSmoke();
                    }

                    return true;
                }
        }

        // Messages no case handles return false.
        return false;
    }
    //--------------------------------------------------
    public void iTakeControl()
    {
        // Ends defense-army control: targeting stays inactive, sensing only turns on in attack or
        // replay scenes, and the unit becomes alive again.
        targSys.setActive(false);
        sensoryMem.setActive(SingletonMono<SceneManager>.Instance.isAttackOrReplay());

        setAlive();

        this.imAtDefArmy = false;
    }
    //--------------------------------------------------
    public void houseBuildingWillTakeControl()
    {
        // Sensing and targeting switch off until iTakeControl hands control back.
        setControlledByDefArmy();

        targSys.setActive(false);
        sensoryMem.setActive(false);

        this.imAtDefArmy = true;
    }

    public void associateWithHouseBuilding(HouseBuilding hb)
    {
        setBuildingAssociated(hb);

        // Control only passes to the building if the unit is already at it; the regulator for the
        // defense-army hand-off is created once, on the first association.
        if (hb.isAtBuilding(this))
        {
            houseBuildingWillTakeControl();
        }

        if (targetOfDefenseArmyRegulator == null)
        {
            targetOfDefenseArmyRegulator = new Regulator(1f, true);
        }
    }

    void healAuto(UnitModel unitModelRef)
    {
        // Post-decrement: with healTimes 4 this heals four times, and the fifth call restores the
        // model's damage and resets the heal substate.
        if (healTimes-- > 0)
        {
            addHitPoints(unitModelRef.Projectile2Damage);

            animSys.addAction(AnimatorSystem.ActionFlags.Heal, 0.8f);

            //
            setSubStateActive(true, SubState.heal);

            // The next tick comes after HealTriggerPerSec seconds with the same model as payload,
            // stored in the heal slot so a new heal can cancel it.
            telegramHandler[4] = MessageDispatcher.Instance.DispatchMsg(unitModelRef.HealTriggerPerSec, 0, id, MessageType.Msg_MagicHealAuto, unitModelRef);
        }
        else
        {
            //reset damage
            weaponSys.getDefaultWeapon().setDamage(unitModel.Damage);

            //
            resetHeal(false);
        }
    }

    /// <summary>
    /// Only applies damage while hit points are above 0, so hits on a dead unit do nothing. On the
    /// killing hit it breaks possession links, lets a due shot fire, unregisters pathing, informs
    /// the killer and all units, plays the die clip, frees its cells, unlocks the target's tactical
    /// point and may create a death area effect.
    /// </summary>
    void onTakeHitPoints(int senderId, int val)
    {
        bool isAlive = hitPoints > 0;

        if (isAlive)
        {
            // The state before the damage decides which possession link to break, since
            // takeHitPoints switches the state to dead.
            Status prevState = state;
            takeHitPoints(val);

            if (isDead())
            {
                EffectManager.Instance.addEffectAndPlay(unitModel.DieEffect, 0f, 0f, 0f, 0f, 0f);

                BattleMapGameEntity target = this.targSys.getTarget();

                switch (prevState)
                {
                    case Status.posessing:
                        // A possessor's target is the victim, which is told to stop.
                        if (target != null)
                            MessageDispatcher.Instance.DispatchMsg(0f, 0, targSys.getTarget().getID(), MessageType.Msg_StopPosses, null);
                        break;
                    case Status.gettingPossesed:
                        MessageDispatcher.Instance.DispatchMsg(0f, 0, entityPosessorId, MessageType.Msg_YouFailPossessingMe, null);
                        //hide particles

                        if (_____debugEffectBeam != null)
                            EffectManager.Instance.removeEffect(_____debugEffectBeam, 0f);

                        resetGettingPossessed(true);
                        break;
                }

                //hp == 0 inside a shooter current frame, shoot and then die, 
                if (animSys.getCurFrameNumber() == actionFrame && weaponSys.canShootNextFrameAndReset())
                {
                    // A unit killed on its attack clip's action frame with a shot pending still
                    // fires it.
                    weaponSys.takeAimAndShoot();
                }


                battleMap.getPathManager().unRegister(pathPlanner);

                onUnitDied(this);
                // senderId is -1 for poison damage.
                MessageDispatcher.Instance.DispatchMsg(0f, getID(), senderId, MessageType.Msg_YouKillMe, null);



                battleMap.notifyAllUnitsOfUnitRemoval(this);

                //Animation---------
                setAnimAndOr("die", orientation, 1);


                steering.moveToOff();
                clearCell();

                //delete tps if any
                if (target != null && !target.isDisabled() && !target.isDead())
                {
                    battleMap.getTPS().setPointStateOfTarget(this, target, (byte)TPointState.POINT_STATE_UNLOCK);
                }

                targSys.clearTarget();



                // Only models with an AttackCount of exactly 1 create the death area effect.
                if (unitModel.AttackCount == 1)
                {
                    AOE.createDieAOE(this);
                }
            }
        }
    }

    /// <summary>
    /// takeDamage is true for ticks and false for the first application. On death the poison ends
    /// without deleting a telegram, since the tick being handled was the telegram or none had been
    /// dispatched yet.
    /// </summary>
    void onPoison(PoisonProps poisonProps, bool takeDamage)
    {
        if (takeDamage)
        {
            int totalDamage = (int)(unitModel.Hitpoints * poisonProps.dmg / 100f);
            onTakeHitPoints(-1, totalDamage);
        }

        if (!isDead())
        {
            setSubStateActive(true, SubState.poison);

            telegramHandler[2] = MessageDispatcher.Instance.DispatchMsg(poisonProps.interval, 0, id, MessageType.Msg_AffectedByPoison, poisonProps);
        }
        else
        {
            EffectManager.Instance.addEffectAndPlay("Poison Death");

            resetPoison(false);
        }
    }

    /// <summary>
    /// A repeated rage restarts the timer; stats are recomputed from the model, not stacked:
    /// AttackSpeed 1 with attackSpeed 50 gives 1.5, and Speed 2 with speed 20 gives 2.4.
    /// </summary>
    void startRage(RageSpell.RageProfile rage)
    {
        //call again to spell rage while is already rageing
        if (isSubStateActive(SubState.rage))
        {
            MessageDispatcher.Instance.DeleteMsg(telegramHandler[1]);
        }
        else
        {
            setSubStateActive(true, SubState.rage);
        }

        telegramHandler[1] = MessageDispatcher.Instance.DispatchMsg(rage.time, id, id, MessageType.Msg_EndRage, null);

        float attackVelUnit = unitModel.AttackSpeed;
        float unitSpeed = unitModel.Speed;

        float calcAtkSpeed = unitModel.AttackSpeed + (attackVelUnit * rage.attackSpeed / 100);
        float calcSpeed = unitModel.Speed + (unitSpeed * rage.speed / 100);

        calculateColdDownTime(calcAtkSpeed);
        this.speed = calcSpeed;

        this.damageReductionPC = rage.damageRecivedReduced;

        animSys.addAction(AnimatorSystem.ActionFlags.Rage, 0f);
    }

    /// <summary>
    /// Gets false from Msg_EndRage and true from resetSubState; restores speed, cooldown and damage
    /// reduction from the model.
    /// </summary>
    void resetRage(bool deleteTelegram)
    {
        if (isSubStateActive(SubState.rage))
        {
            //no sense to delete t if telegram is answering to himself.
            resetTelegram(deleteTelegram, SubState.rage);

            speed = unitModel.Speed;
            calculateColdDownTime(unitModel.AttackSpeed);

            damageReductionPC = 0;

            animSys.finishAction(AnimatorSystem.ActionFlags.Rage);

            //internal
            setSubStateActive(false, SubState.rage);
        }

    }

    void resetRevive(bool deleteTelegram)
    {
        if (isSubStateActive(SubState.revive))
        {
            //no sense to delete t if telegram is answering to himself.
            resetTelegram(deleteTelegram, SubState.revive);

            animSys.finishAction(AnimatorSystem.ActionFlags.Revive);

            hpBar.show();

            //internal
            setSubStateActive(false, SubState.revive);
        }

    }

    void resetTransform(bool deleteTelegram)
    {
        if (isSubStateActive(SubState.transform))
        {
            resetTelegram(deleteTelegram, SubState.transform);

            setSubStateActive(false, SubState.transform);
        }
    }

    void resetHeal(bool deleteT)
    {
        if (isSubStateActive(SubState.heal))
        {
            resetTelegram(deleteT, SubState.heal);

            setSubStateActive(false, SubState.heal);
        }
    }

    void resetPoison(bool deleteT)
    {
        if (isSubStateActive(SubState.poison))
        {
            resetTelegram(deleteT, SubState.poison);

            animSys.finishAction(AnimatorSystem.ActionFlags.Poison);

            setSubStateActive(false, SubState.poison);
        }
    }

    void resetGettingPossessed(bool deleteTelegram)
    {
        if (isSubStateActive(SubState.gettingPossesed))
        {
            resetTelegram(deleteTelegram, SubState.gettingPossesed);

            animSys.finishAction(AnimatorSystem.ActionFlags.GettingPosses);

            setSubStateActive(false, SubState.gettingPossesed);
        }
    }

    /// <summary>
    /// Speed returns to the model's base value, whatever else changed it.
    /// </summary>
    void resetSlow(bool deleteTelegram)
    {
        if (isSubStateActive(SubState.slow))
        {
            resetTelegram(deleteTelegram, SubState.slow);

            this.speed = unitModel.Speed;
            animSys.finishAction(AnimatorSystem.ActionFlags.Slow);

            setSubStateActive(false, SubState.slow);
        }
    }

    void resetSmoke()
    {
        if (isSubStateActive(SubState.smoke))
        {
            animSys.finishAction(AnimatorSystem.ActionFlags.Smoke);

            setSubStateActive(false, SubState.smoke);
        }
    }

    /// <summary>
    /// Indexes telegramHandler by the substate's numeric value and always clears the slot; deleting
    /// from the dispatcher is optional. Does nothing when the array was never allocated.
    /// </summary>
    void resetTelegram(bool deleteT, SubState subState)
    {
        if (telegramHandler  != null)
        {
            int posInd = (byte)subState;
            if (deleteT)
            {
                MessageDispatcher.Instance.DeleteMsg(telegramHandler[posInd]);
            }
            telegramHandler[posInd] = null;
        }
    }
    public void setArrivedAtBuilding(bool arrived)
    {
        arrivedAtBuilding = arrived;
    }

    /// <summary>
    /// Asks sensory memory for the building that stood behind the destroyed wall; if one exists and
    /// is not disabled, it clears the current path, targets it as a building and forgets the
    /// targeted wall. Returns whether a new target was set.
    /// </summary>
    bool tryToAttackEntityBeforeWall(Building wallDestroyed)
    {
        Building res = null;

        if (sensoryMem.tryGetEntityBeforeWall(wallDestroyed, ref res) && res != null && !res.isDisabled())
        {
            getPathPlanner().clearPath();
            targSys.setTarget(res, true);

            sensoryMem.clearTargetedWallMemory();
            return true;
        }

        return false;
    }

    public void setRegulatorsReady()
    {
        visionUpdateRegulator.setReady();
        targetSelectionRegulator.setReady();
    }

    //what sensory memory has back when FOV its active
    void buildingHasBeenDetectable(BattleMapGameEntity building, bool detectable)
    {
        // Detectable: the building leaves the unreachables, and if it was there while the unit
        // holds a building target but is not attacking, the target is dropped and arbitration runs
        // next tick. Undetectable: a building target equal to it, or one found behind a remembered
        // wall, is dropped, and the building is marked unreachable.
        if (detectable)
        {
            //if the point is in the unreachable list remove it
            bool removed = sensoryMem.checkRemoveFromUnreachables(building);

            if (removed && !isAttacking() && targSys.isTargetPresent() && targSys.isTargetingABuilding())
            {

                targSys.clearTarget();

                goalArbitrationRegulator.setReady();
            }
        }
        else
        {
            bool attackingABuilding = targSys.isTargetPresent() && targSys.isTargetingABuilding();
            if (attackingABuilding)
            {
                //if its my target
                if (targSys.getTarget() == building)
                {
                    targSys.clearTarget();

                    goalArbitrationRegulator.setReady();
                }
                else
                {
                    Building res = null;
                    if (sensoryMem.tryGetEntityBeforeWall((Building)targSys.getTarget(), ref res))
                    {
                        sensoryMem.clearTargetedWallMemory();

                        targSys.clearTarget();

                        goalArbitrationRegulator.setReady();
                    }
                }
            }

            sensoryMem.setEntityUnReachable(building);
        }
    }

    //API Methods

    public int getHealth()
    {
        return hitPoints;

    }

    protected override void addHitPoints(int val)
    {
        base.addHitPoints(val);
    }

    protected override void takeHitPoints(int val)
    {
        // The reduction truncates: 50 damage with 30 percent becomes 50 - 15 = 35, while 3 damage
        // loses (int)0.9 = 0, so small hits are not reduced.
        val -= (int)(val * damageReductionPC / 100f);

        base.takeHitPoints(val);

        if (hitPoints <= 0)
        {
            //Animation------
            setDead();

            // The die clip length on the east orientation becomes the dead countdown that update
            // runs down.
            deadSec = animSys.getAnimDurationSec("die", Orientation.Or_E);
        }
    }

    public override void restoreHealthToMaximum()
    {
        // Returns to the hit points given to init, not to the model's Hitpoints.
        this.hitPoints = hitPointsTotal;
    }

    public bool isAtPosition(Vector2 pos)
    {
        // True within 0.1 world units, compared squared to avoid a square root.
        return Vector2Utils.distanceSq(getPos(), pos) < 0.1 * 0.1;
    }

    public void fireWeapon(Vector2 pos)
    {
        weaponSys.shootAt(pos);
    }

    public void changeWeapon(int type)
    {
        weaponSys.changeWeapon(type);
    }

    /// <summary>
    /// Order matters: hooks run before and after, the cell is fixed for the unit's size before
    /// setCell and the position update, and health is restored to full near the end, so callers set
    /// custom hit points only after spawn. Attacking units start with sensing and targeting off.
    /// </summary>
    public void spawn(Point cell)
    {
        this.cell = cell;

        onUnitPreSpawn(this);

        setAlive();
        brain.removeAllSubgoals();
        targSys.clearTarget();

        //forceEndOfAnimation
        animSys.setAllowUpdate(true);
        
        //cannot spawn between but if here means is enough space to grow up
        GridExtensions.fixCellGivenSizeAndPos(battleMap.map.navGrid, ref cell, cellsCollH, cellsCollW, new TID[] { TID.TID_ENV_FOREST_1 });

        setCell(cell);

        //tp to position based on cell spawned
        updatePosFromCell(Constants.BATTLE_MAP_GRID_SPACE);

        if (getTeamAction() == TeamAction.attack)
        {
            sensoryMem.setActive(false);
            targSys.setActive(false);
        }
		
        hpBar.reset(this);
        
		
		restoreHealthToMaximum();

        animSys.updateSortingOrder();

        // Marks the occupied cells as a moving unit rather than a static obstacle.
        becomeStatic(false);

        onUnitPostSpawn(this);
    }

    // Accessor & mutator methods------------------
    public PathPlanner getPathPlanner()
    {
        return pathPlanner;
    }
    public GoalThink getBrain()
    {
        return brain;
    }
    public override TargetingSystem getTargetSys()
    {
        return targSys;
    }
    public override WeaponSystem getWeaponSys()
    {
        return weaponSys;
    }
    public override SensorMemory getSensorMem()
    {
        return sensoryMem;
    }
    public SteeringBehavior2 getSteering()
    {
        return steering;
    }

    /// <summary>
    /// Keeps orientation in step with the animator, since later calls pass orientation back in.
    /// </summary>
    public void setAnimAndOr(string newAnim, Orientation or, int mode = 0)
    {
        orientation = or;

        animSys.setAnim(newAnim, or, mode);
    }

    public bool isEnoughtTimeDead()
    {
        // Also true before any death, because deadSec is only set when hit points reach 0.
        return deadSec <= 0f;
    }

    public Vector2 getTargetPosition()
    {
        // Keeps the current y and picks a fixed x by team action.
        return team.action == TeamAction.attack ? new Vector2(43.175f, getPos().y) : new Vector2(0.82500005f, getPos().y);
    }

    /// <summary>
    /// Needs a current target. Makes the unit static, faces the target, starts the attack clip and
    /// attacking state, and with sendMsg tells the target through Msg_IAttackYou so it may
    /// counterattack. With cooldown left the clip is paused until coldDownReachedZero resumes it.
    /// </summary>
    public void attack(bool sendMsg = false)
    {
        sensoryMem.clearUnitsReachables();

        becomeStatic(true);

        face(getCenter(), targSys.getTarget().getCenter());

        setAnimAndOr("attack", orientation, 1);
        setAttacking();

        if (sendMsg)
            MessageDispatcher.Instance.DispatchMsg(0, getID(), targSys.getTarget().getID(), MessageType.Msg_IAttackYou, this);

        if (attackColdDownSec <= 0)
        {
            animSys.setAllowUpdate(true);
        }
        else
        {
            animSys.setAllowUpdate(false);

        }
    }

    public void stopAttack()
    {
        animSys.setAnim("walk", 0);
        setAlive();
    }
    void coldDownReachedZero()
    {
        //cut explosion firing
        if (isAttacking())
        {
            animSys.setAllowUpdate(true);
            //force current animation

            animSys.setStateTime(0f);
        }
    }

    public void becomeStatic(bool isStatic)
    {
        // Writes PATH_ID_STATIC or PATH_ID_UNIT over the cellsCollW by cellsCollH cells starting
        // at cell.
        GridExtensions.setValuesAtCells(battleMap.map.navGrid, cell.x, cell.y, cellsCollW, cellsCollH, isStatic ? TPID.PATH_ID_STATIC : TPID.PATH_ID_UNIT);
    }

    public void clearCell()
    {
        // Skipped in the spawn state, so a unit not yet spawned leaves the grid untouched.
        if (state != Status.spawn)
        {
            GridExtensions.setValuesAtCells(battleMap.map.navGrid, cell.x, cell.y, cellsCollW, cellsCollH, TPID.PATH_ID_FREE);
        }
    }
    public bool loadAnimations()
    {
        string expName;
        bool eastAnimLoaded;

        SpriteInfo sInfo = SpriteCache<GarnoVikSpriteCache>.Instance.spriteInfo(unitModel.ExportNameBaseTarget);

        //for all anims
        for (int i = 0; i < unitAnims.Length; i++)
        {
            try
            {
                //name and strip name are not null and index is valid the anim is read and loaded to the list
                AnimationModel animModel = AnimationModel.findByProperty("Name", unitModel.Name + "_" + unitAnims[i]);

                string levelStr = "_lvl" + unitModel.Level;
                //for all orientations


                //all one dir for attack
                if (unitAnims[i].Equals("attack") || unitAnims[i].Equals("die"))
                {
                    // Attack and die use one export, the model ExportName plus "_lvl" and the
                    // level, for all five orientations.
                    expName = animModel.ExportName + levelStr;

                    List<Orientation> orientations = new List<Orientation>() { Orientation.Or_N, Orientation.Or_NE, Orientation.Or_E, Orientation.Or_SE, Orientation.Or_S };

                    for (int ornt = 0; ornt < orientations.Count; ornt++)
                    {
                        animSys.loadAnimation(expName, unitAnims[i], sInfo, animModel.Looping, orientations[ornt], NUM_ORIENTATIONS);
                    }

                    if (unitAnims[i].Equals("attack"))
                    {
                        // actionFrame is read by calculateColdDownTime and by the last-shot check
                        // in onTakeHitPoints.
                        actionFrame = animModel.ActionFrame;

                        //action
                        Action act = getWeaponSys().shootNextFrame;
                        for (int o = 0; o < orientations.Count; o++)
                            loadAnimationsEvents(unitAnims[i], orientations[o], animModel.ActionFrame, act);
                    }

                    continue;
                }

                //die
                if (unitAnims[i] == "death")
                {
                    // "death" is listed in unitAnims but gets no clips.
                    continue;
                }
                //this is north east of iso map
                expName = animModel.ExportName + "_n_lvl" + unitModel.Level;

                // Other clips use three exports: N and NE share the _n one, E uses _e, and SE and
                // S share _s. With ExportName X and level 2 the east clip is X_e_lvl2.
                animSys.loadAnimation(expName, unitAnims[i], sInfo, animModel.Looping, Orientation.Or_N, NUM_ORIENTATIONS);


                //this is north  west of iso map
                expName = animModel.ExportName + "_n_lvl" + unitModel.Level;

                animSys.loadAnimation(expName, unitAnims[i], sInfo, animModel.Looping, Orientation.Or_NE, NUM_ORIENTATIONS);

                //this is east of iso map
                expName = animModel.ExportName + "_e_lvl" + unitModel.Level;
                eastAnimLoaded = animSys.loadAnimation(expName, unitAnims[i], sInfo, animModel.Looping, Orientation.Or_E, NUM_ORIENTATIONS);

                //this is south  east of iso map
                expName = animModel.ExportName + "_s_lvl" + unitModel.Level;

                animSys.loadAnimation(expName, unitAnims[i], sInfo, animModel.Looping, Orientation.Or_SE, NUM_ORIENTATIONS);

                //this is south  west of iso map
                expName = animModel.ExportName + "_s_lvl" + unitModel.Level;

                animSys.loadAnimation(expName, unitAnims[i], sInfo, animModel.Looping, Orientation.Or_S, NUM_ORIENTATIONS);


                // Only the first entry, walk, becomes current, and only if its east clip loaded.
                if (i == 0 && eastAnimLoaded)
                {
                    animSys.setAnim(unitAnims[0], Orientation.Or_E);
                }
            }
            catch (UnityException e)
            {
                // A failing animation is logged and the loop moves on to the next one.
                Debug.LogError(e);
            }


        }
        return true;

    }
    /// <summary>
    /// Registers the same single action at the given frame for each orientation, with a fresh event
    /// list per orientation.
    /// </summary>
    void loadAnimationsEvents(string animStr, IList<Orientation> orientations, int frame, Action action)
    {
        for (int ornt = 0; ornt < orientations.Count; ornt++)
        {
            IList<System.Action> evs = new List<System.Action>();

            evs.Add(action);

            animSys.setActionFrames(animStr, orientations[ornt], frame, evs);
        }

    }
    void loadAnimationsEvents(string animStr, Orientation orientation, int frame, Action action)
    {
        IList<Action> evs = new List<Action>();

        evs.Add(action);

        animSys.setActionFrames(animStr, orientation, frame, evs);
    }
    /// <summary>
    /// Casts the current target to Unit, so it needs a unit target.
    /// </summary>
    void preAttackEffectHandler()
    {
        EffectModel em = BaseModel<EffectModel>.FindByName(unitModel.PreAttackEffect, 1);

        HeartSeekerSfx.create(em, this, (Unit)targSys.getTarget());
    }

    //building associated sets-----------
    public void setBuildingAssociated(Building building)
    {
        buildingAssociated = building;
    }
    public Building getBuildingAssociated()
    {
        return buildingAssociated;
    }
    public bool hasBuildingAssociated()
    {
        return buildingAssociated != null;
    }
    public IUnitHolder getUnitHolderAssociated()
    {
        return (IUnitHolder)buildingAssociated;
    }


    /// <summary>
    /// Moves from position by half the unit's footprint in world units minus half a tile.
    /// </summary>
    public override Vector2 getCenter()
    {
        //NOTE: Be aware that entities that override this method will alter the pos2cell calculations.
        return position + ((TileUtils.convertCellInUnitDist(cellsCollH, cellsCollW) / 2) - (new Vector2(Constants.BATTLE_MAP_TILE_SIZE_X, Constants.BATTLE_MAP_TILE_SIZE_Y) / 2));
    }

    public override Point getBlockingCenterCell()
    {
        return cell;
    }
    public void setAttackRangeRef(RangeController attackRange)
    {
        this.attackRange = attackRange;
    }
    public void setAggroRangeRef(RangeController aggroRange)
    {
        this.aggroRange = aggroRange;
    }
    public RangeController getAttackRangeRef()
    {
        return attackRange;
    }
    public RangeController getAggroRangeRef()
    {
        return aggroRange;
    }
    /// <summary>
    /// Any other TID falls back to "thug".
    /// </summary>
    public static string getNameUnitByUnitTid(TID unitTid)
    {
        switch (unitTid)
        {
            case TID.TID_FOOTMAN:
                return "thug";
            case TID.TID_ARCHER:
                return "archer";
            case TID.TID_TANK:
                return "giant";
        }

        return "thug";
    }

    public void setTargetSystemRegulatorReady()
    {
        targetSelectionRegulator.setReady();
    }

    public UnitAnimatorSystem getAnimSys()
    {
        return animSys;
    }

    public UnitSpellSystem getSpellSys()
    {
        return spellSys;
    }

    public void setSpeed(float newSpeed)
    {
        speed = newSpeed;
    }

    /// <summary>
    /// Maps the eight orientations to direction vectors; any other value gives zero.
    /// </summary>
    public Vector2 getDir()
    {
        switch (orientation)
        {
            case Orientation.Or_NE:
                return Vector2.up;
            case Orientation.Or_SE:
                return Vector2.right;
            case Orientation.Or_NW:
                return -Vector2.up;
            case Orientation.Or_SW:
                return -Vector2.right;
            case Orientation.Or_N:
                return new Vector2(0.5f, 0.5f);
            case Orientation.Or_S:
                return new Vector2(-0.5f, -0.5f);
            case Orientation.Or_W:
                return new Vector2(-0.5f, 0.5f);
            case Orientation.Or_E:
                return new Vector2(0.5f, -0.5f);
        }
        return Vector2.zero;
    }

    /// <summary>
    /// Only E, S, W or N can result, since the second chain can override the first: (1,1) gives E
    /// and (-1,-1) gives W. A zero difference leaves orientation unchanged.
    /// </summary>
    public void face(Vector2 startPos, Vector2 nextPos)
    {
        Vector2 diff = nextPos - startPos;

        if (diff.x > 0 && diff.y < 0)
        {
            orientation = Orientation.Or_E;
        }
        else if (diff.x > 0 && diff.y == 0)
        {
            orientation = Orientation.Or_E;
        }
        else if (diff.x == 0 && diff.y < 0)
        {
            orientation = Orientation.Or_S;
        }

        if (diff.x < 0 && diff.y > 0)
        {
            orientation = Orientation.Or_W;
        }
        else if (diff.x > 0 && diff.y > 0)
        {
            orientation = Orientation.Or_E;
        }
        else if (diff.x < 0 && diff.y < 0)
        {
            orientation = Orientation.Or_W;
        }
        else if (diff.x == 0 && diff.y > 0)
        {
            orientation = Orientation.Or_N;
        }
        else if (diff.x < 0 && diff.y == 0)
        {
            orientation = Orientation.Or_W;
        }
    }

    /// <summary>
    /// Same mapping as face, but a zero difference returns E.
    /// </summary>
    public static Orientation getOrientation(Vector2 startPos, Vector2 nextPos)
    {
        Vector2 diff = nextPos - startPos;

        if (diff.x > 0 && diff.y < 0)
        {
            return Orientation.Or_E;
        }
        else if (diff.x > 0 && diff.y == 0)
        {
            return Orientation.Or_E;
        }
        else if (diff.x == 0 && diff.y < 0)
        {
            return Orientation.Or_S;
        }

        if (diff.x < 0 && diff.y > 0)
        {
            return Orientation.Or_W;
        }
        else if (diff.x > 0 && diff.y > 0)
        {
            return Orientation.Or_E;
        }
        else if (diff.x < 0 && diff.y < 0)
        {
            return Orientation.Or_W;
        }
        else if (diff.x == 0 && diff.y > 0)
        {
            return Orientation.Or_N;
        }
        else if (diff.x < 0 && diff.y == 0)
        {
            return Orientation.Or_W;
        }

        return Orientation.Or_E;
    }

    /// <summary>
    /// Same as face on two points, applied to the difference components directly.
    /// </summary>
    public void face(float diffx, float diffy)
    {
        if (diffx > 0 && diffy < 0)
        {
            orientation = Orientation.Or_E;
        }
        else if (diffx > 0 && diffy == 0)
        {
            orientation = Orientation.Or_E;
        }
        else if (diffx == 0 && diffy < 0)
        {
            orientation = Orientation.Or_S;
        }

        if (diffx < 0 && diffy > 0)
        {
            orientation = Orientation.Or_W;
        }
        else if (diffx > 0 && diffy > 0)
        {
            orientation = Orientation.Or_E;
        }
        else if (diffx < 0 && diffy < 0)
        {
            orientation = Orientation.Or_W;
        }
        else if (diffx == 0 && diffy > 0)
        {
            orientation = Orientation.Or_N;
        }
        else if (diffx < 0 && diffy == 0)
        {
            orientation = Orientation.Or_W;
        }
    }

    public static string orient2str(Orientation or)
    {
        return or.ToString();
    }

    public virtual void setOrientation(Orientation or)
    {
        this.orientation = or;
    }

    public bool isAtBuilding()
    {
        return arrivedAtBuilding;
    }

    public override ICommonModel getCommonModel()
    {
        return unitModel;
    }

    public override ICommonEffectModel getCommonEffectModel()
    {
        return unitModel;
    }

    /// <summary>
    /// indx is a substate's numeric value, matching resetTelegram's indexing; Msg_TransformTo uses
    /// this to give the new unit its reverse-transform telegram.
    /// </summary>
    public void setTelegramHandler(C5.IPriorityQueueHandle<Telegram> th, byte indx)
    {
        telegramHandler[indx] = th;
    }

    /// <summary>
    /// The defense-army regulator may not exist yet, hence the null check.
    /// </summary>
    public override void resetRegulators()
    {
        base.resetRegulators();

        goalArbitrationRegulator.reset();
        targetSelectionRegulator.reset();
        visionUpdateRegulator.reset();

        if (targetOfDefenseArmyRegulator != null)
            targetOfDefenseArmyRegulator.reset();
    }

    /// <summary>
    /// The id is only written for attacking units; AssertState must check the same fields in the
    /// same order so the stream lines up.
    /// </summary>
    public void SaveState(TMemoryStream memStream)
    {
        if (getTeamAction() == TeamAction.attack)
        {
            memStream.WriteInt(this.id);
        }

        memStream.WriteString(this.state.ToString());
        memStream.WriteFloat(this.position.x);
        memStream.WriteFloat(this.position.y);
        memStream.WriteInt(this.hitPoints);
        memStream.WriteFloat(this.deadSec);

        this.steering.SaveState(memStream);
    }

    public void RestoreState(TMemoryStream memStream)
    {
        memStream.ReadFloat();
        memStream.ReadFloat();
    }

    public void AssertState(TMemoryStream memStream)
    {
        if (getTeamAction() == TeamAction.attack)
        {
            memStream.LogAssertValue(this.id, "Unit::id", MediaReplay.sb);
        }

        memStream.LogAssertValue(this.state.ToString(), "Unit::state", MediaReplay.sb);
        memStream.LogAssertValue(this.position.x, "Unit::Postition.x", MediaReplay.sb);
        memStream.LogAssertValue(this.position.y, "Unit::Postition.y", MediaReplay.sb);
        memStream.LogAssertValue(this.hitPoints, "Unit::hitPoints", MediaReplay.sb);
        memStream.LogAssertValue(this.deadSec, "Unit::deadSec", MediaReplay.sb);

        this.steering.AssertState(memStream);
    }

    public bool imControlledByDefArmy()
    {
        return imAtDefArmy;
    }

    public void setCreatedFromSpell(bool createdFromSpell)
    {
        this.createdFromSpell = createdFromSpell;
    }

    public bool isCreatedFromSpell()
    {
        return createdFromSpell;
    }

    public override void onGUI()
    {
        base.onGUI();

        if (!isAlive())
        {
            return;
        }

        if (DebugConstants.Instance.drawUnitGoals)
        {
            brain.render();
            
            if (!isDisabled() && !isDead() && DebugConstants.Instance.drawUnitGoalsText)
            {
                if (!DebugEntityStates.Instance.isTestingSingle() || DebugEntityStates.Instance.isTestingEntity(this))
                {
                    // Goal text is drawn 15 pixels off the unit's screen position.
                    Vector3 screenPos = Camera.main.WorldToScreenPoint(getPos());
                    Vector2 pos = screenPos;
                    pos.y += 15f;
                    brain.renderAtPos(ref pos);
                }
            }
        }
    }

    public override void render()
    {
        base.render();

        if (DebugConstants.Instance.drawUnitGoals)
        {
            brain.render();
        }

        if (DebugConstants.Instance.drawUnitAggroRange)
        {
            if (aggroRange != null)
                aggroRange.show(true);
        }
        else
        {
            if (aggroRange != null)
                aggroRange.show(false);
        }

        // The attack range object is only shown for ArcherCombatRange behaviors.
        if (DebugConstants.Instance.drawUnitAttackRange && convatRangeBehavior is ArcherCombatRange)
        {
            if (attackRange != null)
                attackRange.show(true);
        }
        else
        {
            if (attackRange != null)
                attackRange.show(false);
        }

        if (DebugConstants.Instance.drawUnitAggroRange || DebugConstants.Instance.drawUnitAttackRange)
        {
            // Scans a square of AggroRange*4 cells per side starting 2*AggroRange cells before the
            // unit's cell: AggroRange 3 covers offsets -6 to 5. Red dots mark cells in the aggro
            // ellipse, blue dots cells the combat range counts as attackable.
            Point xy3 = new Point(-unitModel.AggroRange * 2, -unitModel.AggroRange * 2);
            int i, j;
            for (j = 0; j < unitModel.AggroRange * 4; j++)
            {
                for (i = 0; i < unitModel.AggroRange * 4; i++)
                {
                    Point tryCell = xy3 + new Point(i, j) + cell;

                    if (DebugConstants.Instance.drawUnitAggroRange && 
                        TileUtils.insideRangeEllipse(cell, cellsCollW, cellsCollH, tryCell, 1, 1, unitModel.AggroRange, Comparation.lessOrEqual))
                    {
                        DebugUtils.drawCircle((Vector2)GridExtensions.gridSpaceToWorldSpace(tryCell, Constants.BATTLE_MAP_GRID_SPACE), 0.02f, Color.red, 3);
                    }

                    if (DebugConstants.Instance.drawUnitAttackRange &&
                        convatRangeBehavior.isTargetAttackable(cell, cellsCollW, cellsCollH, tryCell, 1, 1))
                    {
                        DebugUtils.drawCircle((Vector2)GridExtensions.gridSpaceToWorldSpace(tryCell, Constants.BATTLE_MAP_GRID_SPACE), 0.02f, Color.blue, 3);
                    }
                }
            }
        }

        weaponSys.render();
    }

    /// <summary>
    /// Dead, disabled or reviving units are never targetable; smoked units only when the caller
    /// detects smoke.
    /// </summary>
    public override bool isTargetable(bool detectSmokeUnits)
    {
        return !isDead() && !isDisabled() && !isReviving() && (detectSmokeUnits || !isSubStateActive(SubState.smoke));
    }
}
