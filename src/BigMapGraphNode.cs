/*
 * Keeps one map node on screen in step with its BigMapNodeInfo record. It places itself from the
 * record's grid cell and schedules one delayed self-message per future completion time (shield,
 * repair, fire, dead, online, under attack, transform). When those messages arrive, or when
 * updateNode receives a newer record, it raises change events so UI listeners can redraw. It also
 * subscribes either to quest start or to quest claim/cancel, depending on whether it is a quest
 * badge target, and for generic nodes asks the graph to swap in a different model. finalize
 * cancels pending messages and quest subscriptions, and OnDestroy drops all event listeners first.
 */
using UnityEngine;
using C5;
using System;


public class BigMapGraphNode : GraphNodeEntity
{
    public const float BIG_MAP_GRAP_NODE_BOUNDING_RAD = .6f;
    /// <summary>
    /// This touch radius is the bounding radius passed to the base init in init.
    /// </summary>
    public const float BIG_MAP_GRAP_NODE_TOUCH_BOUNDING_RAD = .8f;
    //---------------------------------------------------------
    public delegate void NodePropChanged();
    public delegate void NodeColorChanged(Color color);
    public delegate void NodeRingChanged(bool show, Color color);
    public delegate void NodeStringPropChanged(string name);
    public delegate void NodeTileChanged(Point newTile);
    public delegate void NodeStateChanged(State state);
    public delegate void NodeBoolPropChanged(bool selected);
    public delegate void NodeIntPropChanged(int prop);
    public delegate void NodeDoublePropChanged(double prop);
    public delegate void NodeInfoChanged(BigMapNodeInfo nodeInfo);

    //---------------------------------------------------------
    private NodeState state = NodeState.Normal;
    /// <summary>
    /// init sets NotDoingAQuest before subscribing to quests; the private setters below change this
    /// field together with the matching nodeAnims entry.
    /// </summary>
    public enum NodeState {
        Normal,
        NotDoingAQuest,
        DoingAQuest,
        ClaimAQuest,
        waitForNextQuestAvaliable
    }


    protected BigMapNodeInfo bigMapNodeInfo;

    private bool selected = false;
    private bool questBadgeTarget = false;

    /// <summary>
    /// Suffixes appended to the model's ExportName plus "_" to form animation keys in the "Big_Map"
    /// sprite info, e.g. ExportName "tower" gives "tower_doing_quest"; entry 0 is the default shown
    /// after loading, and entries 0 to 2 pair with the three private state setters.
    /// </summary>
    private static readonly string[] nodeAnims = {
        "not_doing_quest",
        "doing_quest"  ,
        "claim_quest",
        "wait_quest"
    };
    /// <summary>
    /// Set when at least one suffixed animation exists; it decides between a scheduled animator
    /// update and a static sprite, and whether finalize tears the animator down.
    /// </summary>
    private bool isAnimation = false;
    private BuildingAnimatorSystem animSys;

    private Color nameColor;
    private Color levelColor;

    /// <summary>
    /// One slot per TeleGramIndx value holding the handle of a pending dispatcher message, so a
    /// time change can cancel and replace it; a null slot means nothing is pending, and for
    /// environment models the whole array stays null.
    /// </summary>
    private IPriorityQueueHandle<Telegram>[] telegramHandler;

    public event NodeStringPropChanged OnNodeNameChanged;
    public event NodeIntPropChanged OnNodeLevelChanged;
    public event NodeIntPropChanged OnNodeCrownsChanged;
    public event NodeBoolPropChanged OnNodeSelectedChanged;
    public event NodeStringPropChanged OnNodeCapturedChanged;
    public event NodeBoolPropChanged OnNodeTargetedByTargetSys;
    public event NodeDoublePropChanged OnNodeOnlineChanged;
    public event NodeDoublePropChanged OnShieldTimeChanged;
    public event NodeDoublePropChanged OnRepairTimeChanged;
    public event NodeDoublePropChanged OnDeadTimeChanged;
    public event NodeDoublePropChanged OnFireTimeChanged;
    public event NodeDoublePropChanged OnUnderAttackTimeChanged;
    public event NodeDoublePropChanged OnNodeTimeChanged;
    public event NodeInfoChanged OnClanInfoChanged;
    public event NodeIntPropChanged OnNodeStarsChanged;
    public event NodeIntPropChanged OnNodeLifeChanged;

    //----------------------------------------------------------------------------


	protected override void Awake() {
        base.Awake();

        // The child named "Sprite" is the root that the animator drives; loadAnimations also looks
        // it up to set a static sprite when no animation exists.
        Transform spriteRootTransform = Extensions.Search<Transform>(transform, "Sprite");
        animSys = new BuildingAnimatorSystem(spriteRootTransform);
        animSys.setTransform(spriteRootTransform);
    }
    
    /// <summary>
    /// Reads the record set by init, so it cannot be used before init runs.
    /// </summary>
    public string getNodeID() {
        return bigMapNodeInfo.ID;
    }

	//----------------------------------------------------------------------------


	public bool init(
            BigMap world,
            BigMapNodeInfo bigMapNodeInfo,
            bool questBadgeTarget,
            BigMapNodeInfo other
        )
    {
        // Base entity setup with the touch radius and a fresh admin ID; it runs first because the
        // timers scheduled below address their messages with getID().
        init(world, BIG_MAP_GRAP_NODE_TOUCH_BOUNDING_RAD, AdminID.getNextValidID());


        this.bigMapNodeInfo = bigMapNodeInfo;
        cell = bigMapNodeInfo.cell;
        
        // World position is derived from the grid cell using the big-map grid spacing, so the cell
        // must be copied before this.
        Vector2 pos = GridExtensions.gridSpaceToWorldSpace(cell, Constants.BIG_MAP_GRID_SPACE);
        setPos(pos);

        this.questBadgeTarget = questBadgeTarget;

        EntityManager.Instance.registerEntity(this);
        
        
        // Timers are scheduled only after registration, so a message that fires can reach a
        // registered entity.
        setupCompleteTimes(other);
        loadAnimations();

        QuestSys questSys = DataPersistent.Instance.getMainPlayer().getChapterPerArea().getQuestSys();

        // setState does not change this field; it only picks quest subscriptions from
        // questBadgeTarget.
        state = NodeState.NotDoingAQuest;
        setState(questSys);

        TouchController.Instance.getTouchOnBigMap().mayISelect(this);
        
        return true;
    }

    /// <summary>
    /// Environment models return before the array is allocated, so they never get timers. Every
    /// other model gets one attempt per completion time, and setupTimerFor leaves a slot empty when
    /// its time is already past.
    /// </summary>
    private void setupCompleteTimes(BigMapNodeInfo other)
    {
        if (bigMapNodeInfo.model.isEnv())
        {
            return;
        }

        // Len is the last enum member, so the array gets exactly one slot for each index below it
        // (8 slots).
        telegramHandler = new IPriorityQueueHandle<Telegram>[(byte)TeleGramIndx.Len];

        setupTimerFor(TeleGramIndx.RepairCt, bigMapNodeInfo.repairCompleteTime, MessageType.Msg_BMNodeRepairFinish);

        setupTimerFor(TeleGramIndx.ShieldCt, bigMapNodeInfo.shieldCompleteTime, MessageType.Msg_BMNodeShieldFinish);

        setupTimerFor(TeleGramIndx.FireCt, bigMapNodeInfo.fireCompleteTime, MessageType.Msg_BMNodeFireFinish);

        setupTimerFor(TeleGramIndx.DeadCt, bigMapNodeInfo.deadCompleteTime, MessageType.Msg_BMNodeDeadFinish);

        setupTimerFor(TeleGramIndx.OnlineCt, bigMapNodeInfo.online, MessageType.Msg_BMNodeOnlineFinish);

        setupTimerFor(TeleGramIndx.UnderAttack, bigMapNodeInfo.underAttack, MessageType.Msg_BMNodeUnderAttackFinish);

        // A destroyed PVE node schedules a TransformTo message at the other record's shield end,
        // carrying that record; handleMessage then hands it to transformTo. other must be non-null
        // in this case.
        if (bigMapNodeInfo.model.TID == TID.TID_BIG_MAP_NODE_PVE_DESTROYED)
        {
            setupTimerFor(TeleGramIndx.TransformTo, other.shieldCompleteTime, MessageType.Msg_TransformTo, other);
        }
    }

    public void triggerName() {
        if(OnNodeNameChanged != null) {
            OnNodeNameChanged(getBigMapNodeInfo().playerName);
        }
    }

    //triger all props on UI
    public void triggerAllVisuals() {
        // Quest-guy models report only selection. Unlike the setters, these calls are not
        // null-checked, so each event raised here needs at least one listener when this runs.
        if (!bigMapNodeInfo.model.isQuestGuy())
        {
            OnNodeNameChanged(bigMapNodeInfo.playerName);
            OnNodeLevelChanged(bigMapNodeInfo.model.Level);
            OnNodeCrownsChanged(bigMapNodeInfo.crowns);
            OnNodeOnlineChanged(bigMapNodeInfo.online);
            OnNodeCapturedChanged(bigMapNodeInfo.capturedId);
            OnNodeTargetedByTargetSys(isQuestBadgeTarget());
            OnShieldTimeChanged(bigMapNodeInfo.shieldCompleteTime);
            OnRepairTimeChanged(bigMapNodeInfo.repairCompleteTime);
            OnDeadTimeChanged(bigMapNodeInfo.deadCompleteTime);
            OnFireTimeChanged(bigMapNodeInfo.fireCompleteTime);
            OnUnderAttackTimeChanged(bigMapNodeInfo.underAttack);
            OnNodeLifeChanged(bigMapNodeInfo.lifes);
        }
      
        OnNodeSelectedChanged(selected);
    }

    public BigMapNodeInfo getBigMapNodeInfo() {
        return bigMapNodeInfo;
    }

    /// <summary>
    /// Replaces the record reference without raising events or rescheduling timers; updateNode is
    /// the path that does both.
    /// </summary>
    public void setBigMapNodeInfo(BigMapNodeInfo bigMapNodeInfo)
    {
        this.bigMapNodeInfo = bigMapNodeInfo;
    }

    public void setName(string name) {
        bigMapNodeInfo.playerName = name;

        if(OnNodeNameChanged != null) {
            OnNodeNameChanged(name);
        }
    }

    public void setLevel(int nodeLvl) {
        // Looks up the model with the same TID at the new level, so Level and export names follow
        // the new level; animations are not reloaded here.
        bigMapNodeInfo.model = BigMapNodeModel.getByTID(bigMapNodeInfo.model.TID, nodeLvl) as BigMapNodeModel;

        if (OnNodeLevelChanged != null) {
            OnNodeLevelChanged(nodeLvl);
        }
    }

    public void setSelected(bool sel) {
        // Returning on an unchanged value keeps the pick-up effect and the selection event from
        // repeating.
        if (selected == sel) return;

        selected = sel;

        if (selected) {
            EffectManager.Instance.addEffectAndPlay("Generic Pick Up", 0, 0, 0, 0, 0);
        }



        if (OnNodeSelectedChanged != null) {
            OnNodeSelectedChanged(selected);

        }

        // Constructed on every real change, both selecting and deselecting; the object is not
        // kept, so its constructor is the only effect here.
        new PVEBigMapNodeSelected(this);

    }

    public void setCell(Point newCell) {
        // Both the entity cell and the record cell change, but the world position set in init is
        // not recomputed.
        this.cell = newCell;
        bigMapNodeInfo.cell = newCell;
    }



    public bool isSelected() {
        return selected;
    }

    public bool isQuestBadgeTarget() {
        return questBadgeTarget; 
    }
    /// <summary>
    /// Record which quest events are currently subscribed, so finalize and the shield/repair
    /// handlers can unsubscribe exactly those.
    /// </summary>
    private bool qStartReg;
    private bool qClaimAndCancelReg;

    private void setNotDoingAQuest()
    {
        state = NodeState.NotDoingAQuest;
        // Index 0 is "not_doing_quest"; the state and the animation change together.
        animSys.setAnim(nodeAnims[0],0);
    }

    private void setDoingAQuest()
    {
        state = NodeState.DoingAQuest;
        animSys.setAnim(nodeAnims[1],0);
    }

    private void setClaimAQuest()
    {
        state = NodeState.ClaimAQuest;
        animSys.setAnim(nodeAnims[2], 0);
    }


    public bool isNormal() {
        return state == NodeState.Normal;
    }

    public bool isNotDoingAQuest() {
        return state == NodeState.NotDoingAQuest;
    }
    public bool isDoingAQuest() {
        return state == NodeState.DoingAQuest;
    }
    public bool isClaimAQuest() {
        return state == NodeState.ClaimAQuest;
    }


    /// <summary>
    /// Unsubscribes itself first, which makes each subscription fire once. It then recomputes the
    /// badge target and calls setState, which subscribes to claim/cancel if the node is now a
    /// target, or to start again if not.
    /// </summary>
    private void onQuestStart(Quest quest)
    {
        QuestSys qSys = DataPersistent.Instance.getMainPlayer().getChapterPerArea().getQuestSys();
        qSys.OnQuestStart -= onQuestStart;
        questBadgeTarget = qSys.isNodeATargetOfQuestSys(bigMapNodeInfo);

        setState(qSys);

        if(bigMapNodeInfo.model.IsGenericNode)
        {
            QuestModel qm = qSys.getCurQuest().getQuestModel();
            // Applies only when the current quest uses a generic node whose ActionData matches
            // this model's Name. A copy of the record then gets the model for that name at
            // ActionDataFromLevel, and the graph updates the node with it.
            if(qm.UsesGenericNode && qm.ActionData.Equals(bigMapNodeInfo.model.Name))
            {
                BigMapNodeInfo newCell = new BigMapNodeInfo(bigMapNodeInfo);
                newCell.model = BaseModel<BigMapNodeModel>.findByNameAndLevel(qm.ActionData, qm.ActionDataFromLevel);
                transformTo(newCell);
            }
        }
    }


    private void onQuestCancel(Quest quest)
    {
        // A cancelled quest takes the same path as a claimed one: subscriptions are reset, the
        // badge is cleared, and generic nodes revert.
        onQuestClaimed(quest);
    }

    private void onQuestClaimed(Quest quest)
    {
        QuestSys qSys = DataPersistent.Instance.getMainPlayer().getChapterPerArea().getQuestSys();
        // Both handlers are removed because setState had added them as a pair.
        qSys.OnQuestClaimed -= onQuestClaimed;
        qSys.OnQuestCancel -= onQuestCancel;
        // Clearing the target makes the following setState subscribe to OnQuestStart again.
        questBadgeTarget = false;

        setState(qSys);

        if (bigMapNodeInfo.model.IsGenericNode)
        {
            BigMapNodeInfo newCell = new BigMapNodeInfo(bigMapNodeInfo);
            // Generic nodes go back to level 1 of their own model name once the quest ends.
            newCell.model = BigMapNodeModel.findByNameAndLevel(bigMapNodeInfo.model.Name, 1);
            transformTo(newCell);
        }
    }

    public void setState(QuestSys questSys)
    {
        // Both flags are cleared and exactly one is set again below. This method only adds
        // handlers, so callers remove the current ones first, as the quest handlers and
        // handleMessage do.
        qStartReg = false;
        qClaimAndCancelReg = false;
        if (questBadgeTarget)
        {
            const string log = "subscribing to claim {0}";
            Log.i(log, bigMapNodeInfo.ID);
            questSys.OnQuestClaimed += onQuestClaimed;
            questSys.OnQuestCancel += onQuestCancel;
            qClaimAndCancelReg = true;
        }
        else
        {
            qStartReg = true;
            questSys.OnQuestStart += onQuestStart;
        }

        if (OnNodeTargetedByTargetSys != null)
        {
            OnNodeTargetedByTargetSys(questBadgeTarget);
        }
    }


    private void OnDestroy()
    {
        // Dropping every listener list releases the UI objects that subscribed to this node.
        OnNodeNameChanged = null;
        OnNodeLevelChanged = null;
        OnNodeCrownsChanged = null;
        OnNodeSelectedChanged = null;
        OnNodeCapturedChanged = null;
        OnNodeTargetedByTargetSys = null;
        OnNodeOnlineChanged = null;
        OnShieldTimeChanged = null;
        OnRepairTimeChanged = null;
        OnDeadTimeChanged = null;
        OnFireTimeChanged = null;
        OnUnderAttackTimeChanged = null;
        OnNodeTimeChanged = null;
        OnClanInfoChanged=null;
        OnNodeStarsChanged = null;
        OnNodeLifeChanged = null;

        // While the game is reloading or quitting, pending messages and quest subscriptions are
        // left alone.
        if (GarnoVik.Loading.StartGameFlow.reLoading || GameApplication.quitting) return;
        finalize();
    }
    /// <summary>
    /// Also callable directly. Nulling the handle array means a second call skips message cleanup.
    /// </summary>
    public void finalize()
    {
        
        if (telegramHandler != null && MessageDispatcher.Instance != null)
        {
            for (int i = 0; i < telegramHandler.Length; i++)
            {
                // Empty slots are timers that already fired or were never scheduled.
                if (telegramHandler[i] == null) continue;

                try {
                    MessageDispatcher.Instance.DeleteMsg(telegramHandler[i]);
                } catch (Exception) { }
            }
            telegramHandler = null;
        }

        // Only subscriptions recorded by the flags are removed; the flags are not reset here.
        if (qStartReg || qClaimAndCancelReg)
        { 
            //unreg from quest messages
            QuestSys qSys = DataPersistent.Instance.getMainPlayer().getChapterPerArea().getQuestSys();
            if(qStartReg)
            {
                qSys.OnQuestStart -= onQuestStart;
            }
                
            if(qClaimAndCancelReg)
            {
                qSys.OnQuestCancel -= onQuestCancel;
                qSys.OnQuestClaimed -= onQuestClaimed;
            }
            

            
        }

        if(isAnimation)
        {
            // The animator is finalized only when loadAnimations found at least one animation.
            animSys.finalize();
        }



    }

	//----------------------------------------------------------------------------

    public bool loadAnimations()
    {
        // The animator is bound to this entity before any animation is loaded into it.
        animSys.init(this);

        SpriteInfo spInfo = SpriteCache<GarnoVikSpriteCache>.Instance.spriteInfo("Big_Map");

        string buildingName = bigMapNodeInfo.model.ExportName;
        bool res = true;
        string buildingName_anim = null;
        isAnimation = false;
        SpriteInfo.AnimationInfo animInfo;
        Transform spriteGameObj = transform.Find("Sprite").transform;
        // Each suffix present in the sprite info is loaded. When the first suffix loads, it is set
        // and advanced by zero time so its first frame shows at once.
        for (int i = 0; i < nodeAnims.Length; i++)
        {
            buildingName_anim = buildingName + "_" + nodeAnims[i];
            if(spInfo.animationsDic.TryGetValue(buildingName_anim, out animInfo))
            {
                // res keeps the result of the last loaded suffix; loadAnimation returns true in
                // every path, so res stays true.
                res = loadAnimation(buildingName_anim, nodeAnims[i], spInfo, false);
                if(i == 0 && res)
                {
                    animSys.setAnim(nodeAnims[0], 0);
                    animSys.update(0f);
                }
                isAnimation = true;
            }
        }

        if(isAnimation)
        {
            animSys.scheduleUpdate();
        }
        else
        {
            // Without any suffixed animation, a single frame named by ExportName within
            // ExportNameBase is put on the Sprite child's renderer.
            Sprite sp = SpriteCache<GarnoVikSpriteCache>.Instance.spriteFrameByName(buildingName, bigMapNodeInfo.model.ExportNameBase);
            SpriteRenderer spRenderer = spriteGameObj.GetComponent<SpriteRenderer>();
            spRenderer.sprite = sp;
        }

        return res;
    }

    public bool loadAnimation(string buildingName_anim, string buildingAnim, SpriteInfo spInfo, bool looping)
    {
        // Fixed timing values passed to the animator: a 1/30 timing scale, 60 frames per second,
        // and -1 as the action frame.
        const float TIMING_SCALE = 1 / 30.0f;
        const short FPS = 60;
        const short actionFrame = -1;

        try
        {
            if(animSys.loadAnimation(buildingName_anim, buildingAnim, spInfo, looping, TIMING_SCALE, FPS, actionFrame))
            {
                Log.i("Building Animation Loaded" + buildingName_anim);
            }
        }
        catch(UnityException ex)
        {
            // A UnityException is logged and loading continues; other exception types propagate to
            // the caller.
            Debug.LogError(ex);
        }

        // Returns true whether or not the animator reported a successful load.
        return true;
    }

    ////----------------------------------------------------------------------------

    public override bool handleMessage(Telegram msg) {
        // Each case clears its slot because that message has already been delivered, so a later
        // setupTimerFor will not try to delete it.
        switch (msg.msg) {
            case MessageType.Msg_BMNodeShieldFinish:
                QuestSys questSys = DataPersistent.Instance.getMainPlayer().getChapterPerArea().getQuestSys();
                // Current quest handlers are removed before setState re-adds them from the current
                // questBadgeTarget, so no handler is attached twice.
                if (qStartReg) questSys.OnQuestStart -= onQuestStart;
                if (qClaimAndCancelReg) { questSys.OnQuestClaimed -= onQuestClaimed; questSys.OnQuestCancel -= onQuestCancel; }
                setState(questSys);
                if (OnShieldTimeChanged != null) {
                    OnShieldTimeChanged(bigMapNodeInfo.shieldCompleteTime);
                }

                telegramHandler[(byte)TeleGramIndx.ShieldCt] = null;
                break;
            case MessageType.Msg_BMNodeRepairFinish:
                QuestSys questSys2 = DataPersistent.Instance.getMainPlayer().getChapterPerArea().getQuestSys();
                if (qStartReg) questSys2.OnQuestStart -= onQuestStart;
                if (qClaimAndCancelReg) { questSys2.OnQuestClaimed -= onQuestClaimed; questSys2.OnQuestCancel -= onQuestCancel; }
                setState(questSys2);
                if(OnRepairTimeChanged != null)
                {
                    OnRepairTimeChanged(bigMapNodeInfo.repairCompleteTime);
                }
                if (OnNodeLifeChanged != null)
                {
                    // When a repair finishes, the UI is told the life count equals the global
                    // MAX_TOWN_HALL_LIVES value, not the record's lifes field.
                    OnNodeLifeChanged(BaseModel<GlobalsModel>.FindByName("MAX_TOWN_HALL_LIVES").NumberValue);
                }
                telegramHandler[(byte)TeleGramIndx.RepairCt] = null;
                break;
            case MessageType.Msg_BMNodeFireFinish:
                if (OnFireTimeChanged != null) {
                    OnFireTimeChanged(bigMapNodeInfo.fireCompleteTime);
                }
                telegramHandler[(byte)TeleGramIndx.FireCt] = null;
                break;
            case MessageType.Msg_BMNodeDeadFinish:
                // When death time ends, the graph removes this node's representation or destroys
                // the node by ID.
                SingletonMono<BigMap>.Instance.getGraph().removeRepresentationOrDestroyNode(getNodeID(), true);
                telegramHandler[(byte)TeleGramIndx.DeadCt] = null;
                break;
            case MessageType.Msg_BMNodeOnlineFinish:
                if (OnNodeOnlineChanged != null) {
                    OnNodeOnlineChanged(bigMapNodeInfo.online);
                }
                telegramHandler[(byte)TeleGramIndx.OnlineCt] = null;
                break;
            case MessageType.Msg_BMNodeUnderAttackFinish:
                if (OnUnderAttackTimeChanged != null) {
                    OnUnderAttackTimeChanged(bigMapNodeInfo.underAttack);
                }
                telegramHandler[(byte)TeleGramIndx.UnderAttack] = null;
                break;
            case MessageType.Msg_TransformTo:
                // The slot is cleared before transforming, because the graph update may replace
                // this node.
                telegramHandler[(byte)TeleGramIndx.TransformTo] = null;
                BigMapNodeInfo newCell = msg.extraInfo as BigMapNodeInfo;
                transformTo(newCell);
                break;
        }
        // Every message is reported as handled, including types this switch does not list.
        return true;
    }

    private void transformTo(BigMapNodeInfo newCell)
    {
        // The graph is looked up by the new record's ID; copies made with the BigMapNodeInfo copy
        // constructor in the quest handlers are passed here.
        SingletonMono<BigMap>.Instance.getGraph().updateNodeById(newCell.ID, newCell);
    }

    public void updateNode(BigMapNodeInfo newNodeInfo)
    {
        // A different model reference means a different kind of node, so the node is removed and
        // rebuilt from the new record instead of updated in place.
        if (bigMapNodeInfo.model != newNodeInfo.model)
        {
            SingletonMono<BigMap>.Instance.getGraph().removeRepresentationOrDestroyNode(bigMapNodeInfo.ID, true);
            SingletonMono<BigMap>.Instance.createAndAddBigMapNode(newNodeInfo);
            return;
        }
        if (bigMapNodeInfo.ID != newNodeInfo.ID)
            SingletonMono<BigMap>.Instance.getGraph().replaceNodeID(bigMapNodeInfo.ID, newNodeInfo.ID);


        // Each comparison below uses the old values, so all comparisons must run before the copy
        // block at the end; events fire only for fields that changed.
        if (!bigMapNodeInfo.playerName.Equals(newNodeInfo.playerName) && OnNodeNameChanged != null)
        {
            OnNodeNameChanged(newNodeInfo.playerName);
        }

        if (bigMapNodeInfo.model.Level != newNodeInfo.model.Level && OnNodeLevelChanged != null)
        {
            OnNodeLevelChanged(newNodeInfo.model.Level);
        }
        if (bigMapNodeInfo.shieldCompleteTime != newNodeInfo.shieldCompleteTime)
        {
            double remainingShield = SingletonMono<GlobalTimePlanner>.Instance.remainingTimeSec(newNodeInfo.shieldCompleteTime);
            // A PVE node whose new shield still has time left is rebuilt rather than updated.
            if (bigMapNodeInfo.model.isPVE() && remainingShield > 0)
            {//node was transform from destroyed state to alive state
                //so need to update without any animation
                SingletonMono<BigMap>.Instance.getGraph().removeRepresentationOrDestroyNode(bigMapNodeInfo.ID, true);
                SingletonMono<BigMap>.Instance.createAndAddBigMapNode(newNodeInfo);
                return;
            }
            // A new shield time replaces any pending shield message; a time already past leaves
            // the slot empty.
            setupTimerFor(TeleGramIndx.ShieldCt, newNodeInfo.shieldCompleteTime, MessageType.Msg_BMNodeShieldFinish);

            if (OnShieldTimeChanged != null)
            {
                OnShieldTimeChanged(newNodeInfo.shieldCompleteTime);
            }
        }
        if (bigMapNodeInfo.fireCompleteTime != newNodeInfo.fireCompleteTime)
        {
            setupTimerFor(TeleGramIndx.FireCt, newNodeInfo.fireCompleteTime, MessageType.Msg_BMNodeFireFinish);
            if (OnFireTimeChanged != null)
            {
                OnFireTimeChanged(newNodeInfo.fireCompleteTime);
            }
        }
        if (bigMapNodeInfo.deadCompleteTime != newNodeInfo.deadCompleteTime)
        {
            //no need in timer because time is evaluate on graph
            if (OnDeadTimeChanged != null)
            {
                OnDeadTimeChanged(newNodeInfo.deadCompleteTime);
            }
        }
        if (bigMapNodeInfo.online != newNodeInfo.online)
        {
            setupTimerFor(TeleGramIndx.OnlineCt, newNodeInfo.online, MessageType.Msg_BMNodeOnlineFinish);
            if (OnNodeOnlineChanged != null)
            {
                OnNodeOnlineChanged(newNodeInfo.online);
            }
        }
        if (bigMapNodeInfo.underAttack != newNodeInfo.underAttack)
        {
            setupTimerFor(TeleGramIndx.UnderAttack, newNodeInfo.underAttack, MessageType.Msg_BMNodeUnderAttackFinish);
            if (OnUnderAttackTimeChanged != null)
            {
                OnUnderAttackTimeChanged(newNodeInfo.underAttack);
            }
        }
        if (bigMapNodeInfo.crowns != newNodeInfo.crowns && OnNodeCrownsChanged != null)
        {
            OnNodeCrownsChanged(newNodeInfo.crowns);
        }
        if (bigMapNodeInfo.capturedId != newNodeInfo.capturedId && OnNodeCapturedChanged != null)
        {
            OnNodeCapturedChanged(newNodeInfo.capturedId);
        }

        // Any difference in the six clan fields raises one event carrying the whole new record.
        if (bigMapNodeInfo.clanId != newNodeInfo.clanId
            || bigMapNodeInfo.clanTag != newNodeInfo.clanTag
            || bigMapNodeInfo.clanHonor != newNodeInfo.clanHonor
            || bigMapNodeInfo.clanBannerColor != newNodeInfo.clanBannerColor
            || bigMapNodeInfo.clanIcon != newNodeInfo.clanIcon
            || bigMapNodeInfo.clanIconColor != newNodeInfo.clanIconColor
            )
        {
            if(OnClanInfoChanged != null)
            {
                OnClanInfoChanged(newNodeInfo);
            }
        }

        if(bigMapNodeInfo.stars != newNodeInfo.stars && OnNodeStarsChanged != null)
        {
            OnNodeStarsChanged(newNodeInfo.stars);
        }

        if (bigMapNodeInfo.lifes != newNodeInfo.lifes && OnNodeLifeChanged != null)
        {
            OnNodeLifeChanged(newNodeInfo.lifes);
        }

        if(bigMapNodeInfo.repairCompleteTime != newNodeInfo.repairCompleteTime)
        {
            setupTimerFor(TeleGramIndx.RepairCt, newNodeInfo.repairCompleteTime, MessageType.Msg_BMNodeRepairFinish);
            if (OnRepairTimeChanged != null)
            {
                OnRepairTimeChanged(newNodeInfo.repairCompleteTime);
            }
        }

        // Fields are copied into the existing record object rather than swapping the reference, so
        // other holders of this record see the new values.
        bigMapNodeInfo.ID = newNodeInfo.ID;
        bigMapNodeInfo.cell = newNodeInfo.cell;
        bigMapNodeInfo.playerName = newNodeInfo.playerName;
        bigMapNodeInfo.area = newNodeInfo.area;
        bigMapNodeInfo.shieldCompleteTime = newNodeInfo.shieldCompleteTime;
        bigMapNodeInfo.deadCompleteTime = newNodeInfo.deadCompleteTime;
        bigMapNodeInfo.fireCompleteTime = newNodeInfo.fireCompleteTime;
        bigMapNodeInfo.online = newNodeInfo.online;
        bigMapNodeInfo.underAttack = newNodeInfo.underAttack;
        bigMapNodeInfo.crowns = newNodeInfo.crowns;
        bigMapNodeInfo.model = newNodeInfo.model;
        bigMapNodeInfo.capturedId = newNodeInfo.capturedId;
        bigMapNodeInfo.capturedName = newNodeInfo.capturedName;
        bigMapNodeInfo.freeCt = newNodeInfo.freeCt;
        bigMapNodeInfo.clanId = newNodeInfo.clanId;
        bigMapNodeInfo.clanTag = newNodeInfo.clanTag;
        bigMapNodeInfo.clanHonor = newNodeInfo.clanHonor;
        bigMapNodeInfo.clanBannerColor = newNodeInfo.clanBannerColor;
        bigMapNodeInfo.clanIcon = newNodeInfo.clanIcon;
        bigMapNodeInfo.clanIconColor = newNodeInfo.clanIconColor;
        bigMapNodeInfo.lifes = newNodeInfo.lifes;
         bigMapNodeInfo.repairCompleteTime = newNodeInfo.repairCompleteTime;

    }

    /// <summary>
    /// Cancels any pending message in the slot, then converts the completion time to seconds left.
    /// If time remains, it schedules msgType to this entity after that delay and stores the handle.
    /// For example, a shield ending 90 seconds from now gets a message in 90 seconds and returns
    /// true; a past time leaves the slot null and returns false. The handle array must already
    /// exist.
    /// </summary>
    private bool setupTimerFor(TeleGramIndx indx,  double ct, MessageType msgType, object extraInfo = null)
    {
        byte indx_n = (byte)indx;
       
        if (telegramHandler[indx_n] != null)
        {
            MessageDispatcher.Instance.DeleteMsg(telegramHandler[indx_n]);
            telegramHandler[indx_n] = null;
        }
        double remainingSec = SingletonMono<GlobalTimePlanner>.Instance.remainingTimeSec(ct);
        if (remainingSec > 0.0f)
        {
            telegramHandler[indx_n] = MessageDispatcher.Instance.DispatchMsg(remainingSec,
                                                 getID(),
                                                 getID(),
                                                 msgType,
                                                 extraInfo);
            return true;
        }
        return false;
    }


    void onTimeChanged(double remaining) {
        // Forwards a remaining-time value to OnNodeTimeChanged listeners when any exist.
        if (OnNodeTimeChanged != null) {
            OnNodeTimeChanged(remaining);
        }
    }
    /// <summary>
    /// Byte-backed so each value indexes telegramHandler directly; member order fixes the slot
    /// indices, and Len, the slot count, must stay last.
    /// </summary>
    private enum TeleGramIndx : byte {
        ShieldCt,
        FireCt,
        DeadCt,
        UnderAttack,
        OnlineCt,
        QuestAvaliable,
        TransformTo,
        RepairCt,
        Len
    }
}
