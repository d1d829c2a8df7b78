/*
 * Tracks player achievements. Claimed names are loaded from local save data, the still-available
 * achievements are grouped by trigger action with their progress, and finish and claim events are
 * raised to listeners. Building the in-progress groups waits for a battle map scene in the village
 * or big map, and is redone on each player level-up and after each claim. For each action group a
 * trigger is registered with the main player's trigger system; when one fires, its nested response
 * calls updateAllPerAction, which recomputes that group's progress from live game state and raises
 * onFinishAchievement for finished entries. Claiming moves an achievement into the completed set
 * and saves that set and the points locally and to the server.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using PelriTor.Framework.TriggerSys;

using SimpleJSON;

public class AchievementSys
{
    public delegate void AchievementLoaded();
    /// <summary>
    /// Raised at the end of every calculateCurrentAchievement, so listeners hear it again after
    /// each level-up and each claim, not just once.
    /// </summary>
    public event AchievementLoaded onFinishLoad;

    public delegate void AchievementStatusChange(AchievementInfo info);
    /// <summary>
    /// Raised only from checkFinish, which loading skips, so it fires for achievements that become
    /// finished through later updates.
    /// </summary>
    public event AchievementStatusChange onFinishAchievement;
    public event AchievementStatusChange onClaimAchievement;

    /// <summary>
    /// Each saved name is followed by one separator, so saved data ends with a trailing separator
    /// that loading drops as an empty entry.
    /// </summary>
    private const char SEPARATOR = '$';
    private int _achievementsPoints;
    private bool _finishLoad;
    /// <summary>
    /// Names of claimed achievements. They also satisfy prerequisites of other achievements.
    /// </summary>
    private HashSet<string> _completedAchievements;
    /// <summary>
    /// In-progress achievements keyed by action. Null until the first calculateCurrentAchievement,
    /// so the methods that read it need a battle map load first.
    /// </summary>
    private Dictionary<PelriTor.Framework.TriggerSys.TAction, List<AchievementInfo>> _currentAchievements;
    
    /// <summary>
    /// Ids of the triggers this instance registered, kept so they can be removed before triggers
    /// are rebuilt and on dispose.
    /// </summary>
    private List<int> _triggerList;
    
    public AchievementSys(JSONNode completedAchievements,int currentPoints)
    {
        _finishLoad = false;
        _achievementsPoints = currentPoints;
        loadCompletedAchievements(completedAchievements);

        // Removing before adding ensures this instance's handler is attached only once.
        SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= onBattleMapLoaded;        
        SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += onBattleMapLoaded;
    }

    void loadCompletedAchievements(JSONNode completedAchievements)
    {
        _completedAchievements = new HashSet<string>();

        string Apoints = Singleton<SaveSys>.Instance.getString("ACHIEVEMENT_POINTS", string.Empty, SaveSys.Mode.Local);
        // A missing or empty saved value gives 0 points. A non-numeric value makes int.Parse
        // throw.
        _achievementsPoints = string.IsNullOrEmpty(Apoints) ? 0 : int.Parse(Apoints);
        string data = Singleton<SaveSys>.Instance.getString("ACHIEVEMENTS", string.Empty, SaveSys.Mode.Local);
        // For example "A$B$" splits into "A", "B" and "", and the empty entry is skipped after
        // trimming.
        string[] split = data.Split(SEPARATOR);
        for (int i = 0; i < split.Length; i++ )
        {
            split[i] = split[i].Trim();
            if (!string.IsNullOrEmpty(split[i]))
            {
                _completedAchievements.Add(split[i]);
            }
        }
    }

    /// <summary>
    /// Achievements are recalculated only in the village or big map scene. The level-up
    /// subscription is refreshed on every battle map load whatever the scene.
    /// </summary>
    void onBattleMapLoaded()
    {
        if (SingletonMono<SceneManager>.Instance.isVillage() 
            || SingletonMono<SceneManager>.Instance.isBigMapScene())
        {
            calculateCurrentAchievement();
        }


        Singleton<DataPersistent>.Instance.getMainPlayer().OnPlayerLevelUp -= OnPlayerLevelUp;
        Singleton<DataPersistent>.Instance.getMainPlayer().OnPlayerLevelUp += OnPlayerLevelUp;
    }

    void OnPlayerLevelUp(int level)
    {
        calculateCurrentAchievement();
    }

    /// <summary>
    /// Rebuilds the groups from scratch on every call. Progress is computed with checkIfFinish
    /// false, so building the groups raises no finish events; triggers are then rebuilt for the
    /// actions found, and only after that are loading marked done and onFinishLoad raised.
    /// </summary>
    void calculateCurrentAchievement()
    {
        _currentAchievements = new Dictionary<PelriTor.Framework.TriggerSys.TAction, List<AchievementInfo>>();

        List<AchievementInfo> list;
        AchievementInfo currentInfo;
        PelriTor.Framework.TriggerSys.TAction currentAction;
        HashSet<PelriTor.Framework.TriggerSys.TAction> createTrigger = new HashSet<PelriTor.Framework.TriggerSys.TAction>();
        foreach (AchievementModel model in BaseModel<AchievementModel>.getAllExcelRows())
        {
            if (checkIfIsCurrentAvailable(model))
            {
                currentInfo = new AchievementInfo(model);
                // Enum.Parse throws ArgumentException if the model's action text is not a TAction
                // name.
                currentAction = AchievementSys.stringToEAchivemenetActions(currentInfo.model.Action);

                if (_currentAchievements.TryGetValue(currentAction, out list))
                {
                    list.Add(currentInfo);
                }
                else
                {
                    list = new List<AchievementInfo>();
                    list.Add(currentInfo);
                    _currentAchievements.Add(currentAction, list);
                }

                // Collects each action once, however many achievements share it, so one trigger
                // serves a whole group.
                if (!createTrigger.Contains(currentAction))
                {
                    createTrigger.Add(currentAction);
                }

                updateCurrentStatus(currentInfo, false);

            }
        }

        createAllTriggers(createTrigger);
        _finishLoad = true;
        if (onFinishLoad != null)
        {
            onFinishLoad();
        }
    }

    /// <summary>
    /// Removes the previously registered triggers first, so repeated recalculation does not stack
    /// duplicate triggers in the player's trigger system.
    /// </summary>
    void createAllTriggers(HashSet<PelriTor.Framework.TriggerSys.TAction> createTrigger)
    {
        if (_triggerList == null)
        {
            _triggerList = new List<int>();
        }

        TriggerSys triggerS = Singleton<DataPersistent>.Instance.getMainPlayer().getTriggerSys();
        for (int a = _triggerList.Count - 1; a >= 0; --a)
        {
            triggerS.removeTrigger(_triggerList[a]);
        }
        _triggerList.Clear();

        PelriTor.Framework.TriggerSys.TriggerCondition condition;
        Trigger trigger = null;
        bool continueWithTrigger = false;

        foreach (PelriTor.Framework.TriggerSys.TAction action in createTrigger)
        {
            // Empty action data makes the condition accept any data. The -1 to -1 level range
            // matches only level -1, which is the default TriggerSys.trigger passes when no level
            // is given.
            condition = new PelriTor.Framework.TriggerSys.TriggerCondition(999999, action, string.Empty, -1, -1, 0);
            continueWithTrigger = true;
            switch (action)
            {
                case PelriTor.Framework.TriggerSys.TAction.ach_join_clan:
                    trigger = new Trigger(PelriTor.Framework.TriggerSys.Connector.AND, new TriggerResponseJoinClan(), condition, false);
                    break;
                case PelriTor.Framework.TriggerSys.TAction.ach_upgrade:
                    trigger = new Trigger(PelriTor.Framework.TriggerSys.Connector.AND, new TriggerResponseUpgradeBuilding(), condition, false);
                    break;
                case PelriTor.Framework.TriggerSys.TAction.ach_remove:
                    trigger = new Trigger(PelriTor.Framework.TriggerSys.Connector.AND, new TriggerResponseRemoveEnvironment(), condition, false);
                    break;
                case PelriTor.Framework.TriggerSys.TAction.ach_finish_daily_quest:
                    trigger = new Trigger(PelriTor.Framework.TriggerSys.Connector.AND, new TriggerResponseFinishDailyQuest(), condition, false);
                    break;
                case PelriTor.Framework.TriggerSys.TAction.ach_finish_quest:
                    trigger = new Trigger(PelriTor.Framework.TriggerSys.Connector.AND, new TriggerResponseFinishAreaDailyQuest(), condition, false);
                    break;
                case PelriTor.Framework.TriggerSys.TAction.ach_research:
                    trigger = new Trigger(PelriTor.Framework.TriggerSys.Connector.AND, new TriggerResponseResearch(), condition, false);
                    break;
                // Actions without a case here, such as ach_reach_crowns, get no trigger. Their
                // progress changes only when the groups are recalculated or updateAllPerAction is
                // called for them.
                default:
                    continueWithTrigger = false;
                    break;
            }

            if (continueWithTrigger)
            {
                _triggerList.Add(trigger.id);
                triggerS.addTrigger(trigger);
            }
        }
    }

    /// <summary>
    /// An achievement is available only if it is unclaimed, the player level reaches LevelRequired,
    /// and every non-empty comma-separated prerequisite is claimed. An empty PreRequisite splits
    /// into one empty entry and so requires nothing; "A,B" needs both A and B, compared as written
    /// without trimming.
    /// </summary>
    bool checkIfIsCurrentAvailable(AchievementModel model)
    {
        if (_completedAchievements.Contains(model.Name))
        {
            return false;
        }

        if (model.LevelRequired > Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerLevel())
        {
            return false;
        }

        string[] prerequisitesAchievement = model.PreRequisite.Split(',');
        for (int i = prerequisitesAchievement.Length - 1; i >= 0; --i)
        {
            if (!string.IsNullOrEmpty(prerequisitesAchievement[i]) && !_completedAchievements.Contains(prerequisitesAchievement[i]))
            {
                return false;
            }
        }

        return true;
    }

    void checkFinish(AchievementInfo info)
    {
        if (info.isFinish())
        {
            if (onFinishAchievement != null)
            {
                onFinishAchievement(info);
            }
        }
    }

    /// <summary>
    /// Parses the action the same way as stringToEAchivemenetActions and routes to the matching
    /// progress updater. Unknown actions leave currentStatus unchanged.
    /// </summary>
    void updateCurrentStatus(AchievementInfo info, bool checkIfFinish = true)
    {
        PelriTor.Framework.TriggerSys.TAction action = (PelriTor.Framework.TriggerSys.TAction)(int)System.Enum.Parse(typeof(PelriTor.Framework.TriggerSys.TAction), info.model.Action);
        switch (action)
        {
            case PelriTor.Framework.TriggerSys.TAction.ach_join_clan:
                updateJoinClanStatus(info,checkIfFinish);
                break;
            case PelriTor.Framework.TriggerSys.TAction.ach_upgrade:
                updateUpgradeStatus(info,checkIfFinish);
                break;
            case PelriTor.Framework.TriggerSys.TAction.ach_remove:
                updateRemoveStatus(info,checkIfFinish);
                break;
            case PelriTor.Framework.TriggerSys.TAction.ach_reach_crowns:
                updateReachCrownStatus(info,checkIfFinish);
                break;
            case PelriTor.Framework.TriggerSys.TAction.ach_research:
                updateResearchStatus(info,checkIfFinish);
                break;
            case PelriTor.Framework.TriggerSys.TAction.ach_finish_daily_quest:
                updateFinishDailyQuestStatus(info,checkIfFinish);
                break;
            case PelriTor.Framework.TriggerSys.TAction.ach_finish_quest:
                updateFinishAreaQuestStatus(info,checkIfFinish);
                break;
            default:
                break;
        }
    }

    void updateJoinClanStatus(AchievementInfo info, bool checkIfFinish = true)
    {
        info.currentStatus =  Singleton<DataPersistent>.Instance.getMainPlayer().getClanSys().hasClan()?1:0;
        if (checkIfFinish)
        {
            checkFinish(info);
        }
    }

    /// <summary>
    /// Counts the entities of the listed building or trap types whose level is at least
    /// ActionTarget, capped at ActionCount. For example, with ActionTarget 3 and ActionCount 5,
    /// four qualifying entities of one type and two of another give 1, 2, 3, 4, 5, 5.
    /// </summary>
    void updateUpgradeStatus(AchievementInfo info, bool checkIfFinish = true)
    {
        List<TID> buildingToCheck = updateUpgradeStatusActionDataBuildingToTID(info);
        info.currentStatus = 0;
        for (int a = buildingToCheck.Count - 1; a >= 0; --a)
        {
            List<BattleMapGameEntity> buildingList = new List<BattleMapGameEntity>();

            if (buildingToCheck[a].isBuilding())
            {
                List<Building> buildingAux = SingletonMono<BattleMap>.Instance.getAllBuidingsByType(buildingToCheck[a]);
                foreach (Building build in buildingAux)
                {
                    buildingList.Add(build);
                }
            }
            else
            {
                //is trap
                IList<Trap> trapList = SingletonMono<BattleMap>.Instance.getAllTraps();
                foreach (Trap traps in trapList)
                {
                    if (traps.getCommonModel().getTID() == buildingToCheck[a])
                    {
                        buildingList.Add(traps);
                    }
                }
            }

            for (int i = buildingList.Count - 1; i >= 0; --i)
            {
                // Entities still being created are left out of the count even if their level would
                // qualify.
                if (buildingList[i].getController().isCreating())
                {

                    continue;
                }
                if (buildingList[i].getCommonModel().getLevel() >= info.model.ActionTarget)
                {
                    info.currentStatus = Mathf.Min(info.currentStatus + 1, info.model.ActionCount);
                }
            }
        }

        if (checkIfFinish)
        {
            checkFinish(info);
        }
    }

    /// <summary>
    /// Each trimmed, non-empty name is looked up as a level-1 building first and then as a level-1
    /// trap. If either lookup throws, a warning is logged and only that name is skipped.
    /// </summary>
    List<TID> updateUpgradeStatusActionDataBuildingToTID(AchievementInfo info)
    {
        List<TID> tidResult = new List<TID>();
        string[] building = info.model.ActionData.Split(',');
        for (int i = building.Length - 1; i >= 0; --i)
        {
            building[i] = building[i].Trim();
            if (!string.IsNullOrEmpty(building[i]))
            {
                try
                {
                    BuildingModel buildingModel = BaseModel<BuildingModel>.FindByName(building[i], 1);
                    if (buildingModel != null)
                    {
                        tidResult.Add(buildingModel.TID);
                    }
                    else
                    {
                        TrapModel trapModle = BaseModel<TrapModel>.FindByName(building[i], 1);
                        if (trapModle != null)
                        {
                            tidResult.Add(trapModle.TID);
                        }
                    }
                }
                catch
                {
                    UnityEngine.Debug.LogWarning("buildnig |" + building[i] + "| not found");
                }
            }
        }
        return tidResult;
    }

    /// <summary>
    /// Runs the updaters with checkIfFinish true, so finished entries raise onFinishAchievement. An
    /// action with no in-progress group is ignored.
    /// </summary>
    public void updateAllPerAction(PelriTor.Framework.TriggerSys.TAction action)
    {
        List<AchievementInfo> list;
        if (_currentAchievements.TryGetValue(action, out list))
        {
            for (int a = list.Count - 1; a >= 0; --a)
            {
                updateCurrentStatus(list[a]);
            }
        }
    }

    /// <summary>
    /// Counts the big and small environment entities still on the map, subtracts each count from a
    /// fixed total, and caps the result at ActionCount. For example, 10 small entities left gives
    /// 13 - 10 = 3.
    /// </summary>
    void updateRemoveStatus(AchievementInfo info, bool checkIfFinish = true)
    {
        int envLeftSmall = 0,
         envLeftBig = 0;
        foreach (EnvironmentEntity env in SingletonMono<BattleMap>.Instance.getEnvEntities())
        {
            if (env.envModel.isBig())
            {
                envLeftBig++;
            }
            else
            {
                if (env.envModel.isSmall())
                {
                    envLeftSmall++;
                }
            }
        }
        envLeftSmall = 13 - envLeftSmall;
        envLeftBig = 52 - envLeftBig;
        // ActionData other than "small" or "big" leaves currentStatus unchanged.
        if (info.model.ActionData == "small")
        {
            info.currentStatus = Mathf.Min(envLeftSmall, info.model.ActionCount);
        }
        else if (info.model.ActionData == "big")
        {
            info.currentStatus = Mathf.Min(envLeftBig, info.model.ActionCount);
        }

        if (checkIfFinish)
        {
            checkFinish(info);
        }
    }

    void updateReachCrownStatus(AchievementInfo info, bool checkIfFinish = true)
    {
        int crowns = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getCrowns();
        // Crowns are capped at ActionTarget, where the other updaters cap at ActionCount or
        // getTargetCount.
        info.currentStatus = Mathf.Min(crowns, info.model.ActionTarget);

        if (checkIfFinish)
        {
            checkFinish(info);
        }
    }

    void updateFinishDailyQuestStatus(AchievementInfo info, bool checkIfFinish = true)
    {
        // Without a main player the status is left as it was and no finish check runs.
        if (Singleton<DataPersistent>.Instance.getMainPlayer() != null)
        {
            int counter = Singleton<DataPersistent>.Instance.getMainPlayer().getDailyQuestSys().getQuestCounter();

            info.currentStatus = Mathf.Min(counter, info.getTargetCount());
            if (checkIfFinish)
            {
                checkFinish(info);
            }
        }
    }

    void updateFinishAreaQuestStatus(AchievementInfo info, bool checkIfFinish = true)
    {
        if (Singleton<DataPersistent>.Instance.getMainPlayer() != null)
        {
            int counter = Singleton<DataPersistent>.Instance.getMainPlayer().getChapterPerArea().getQuestSys().getQuestCounter();

            info.currentStatus = Mathf.Min(counter, info.getTargetCount());

            if (checkIfFinish)
            {
                checkFinish(info);
            }
        }
    }

    void updateResearchStatus(AchievementInfo info, bool checkIfFinish = true)
    {
        if (Singleton<DataPersistent>.Instance.getMainPlayer() != null)
        {
            int counter = 0;

            // Each research entry adds its level minus one. For example, entries at levels 3 and 1
            // give 2 + 0 = 2.
            foreach (KeyValuePair<TID, CodeStage.AntiCheat.ObscuredTypes.ObscuredInt> finishedTechLvl in Singleton<DataPersistent>.Instance.getMainPlayer().getReserachInfo().getAllResearch())
            {
                counter += finishedTechLvl.Value - 1;
            }

            info.currentStatus = Mathf.Min(counter, info.getTargetCount());
            if (checkIfFinish)
            {
                checkFinish(info);
            }
        }
    }

    public void removeAchievements(AchievementInfo info, bool checkIfFinish = true)
    {
        // Turns the model's action text into the dictionary key and removes by model name.
        removeAchievements(AchievementSys.stringToEAchivemenetActions(info.model.Action), info.model.Name);
    }

    /// <summary>
    /// Moves each matching entry into the completed set, drops the group once it is empty, and
    /// rebuilds the groups and triggers. It then raises onClaimAchievement with the last match,
    /// which is null if none matched, and saves. If the action has no group, nothing happens at
    /// all.
    /// </summary>
    public void removeAchievements(PelriTor.Framework.TriggerSys.TAction action, string name)
    {
        AchievementInfo claimed = null;
        List<AchievementInfo> list;
        if (_currentAchievements.TryGetValue(action, out list))
        {
            for (int i = list.Count - 1; i >= 0; --i)
            {
                if (list[i].model.Name == name)
                {
                    claimed = list[i];
                    _completedAchievements.Add(name);
                    list.RemoveAt(i);
                    if (list.Count <= 0)
                    {
                        _currentAchievements.Remove(action);
                    }
                }
            }

            calculateCurrentAchievement();
            if (onClaimAchievement != null)
            {
                onClaimAchievement(claimed);
            }

            saveCompletedAchievementInPlayerPref();
        }
    }

    void saveCompletedAchievementInPlayerPref()
    {
        string data = string.Empty;
        foreach (string a in getAchivementsFinished())
        {
            // Builds "A$B$" style text, one separator after each name, which
            // loadCompletedAchievements splits back apart.
            data += a + SEPARATOR;
        }
        // Saved locally and to the server, while loading reads only the local copy.
        Singleton<SaveSys>.Instance.setString("ACHIEVEMENT_POINTS", _achievementsPoints.ToString(), SaveSys.Mode.LocalAndServer);
        Singleton<SaveSys>.Instance.setString("ACHIEVEMENTS", data, SaveSys.Mode.LocalAndServer);
    }

    public void addAchievementsPoints(int amount)
    {
        // Changes memory only. The new total is stored the next time a claim triggers
        // saveCompletedAchievementInPlayerPref.
        _achievementsPoints += amount;
    }

    public int getAchievementsPoints()
    {
        return _achievementsPoints;
    }

    public Dictionary<PelriTor.Framework.TriggerSys.TAction, List<AchievementInfo>> getAllAchivementsInProgress()
    {
        // Returns the live dictionary, not a copy, so caller changes alter this object's state.
        return _currentAchievements;
    }

    public List<string> getAchivementsFinishedList()
    {
        // Returns a new list, so callers may change it without touching the completed set.
        List<string> completedA = new List<string>();
        foreach (string model in _completedAchievements)
        {
            completedA.Add(model);
        }
        return completedA;
    }

    public HashSet<string> getAchivementsFinished()
    {
        // Returns the live set used for prerequisite checks and saving.
        return _completedAchievements;
    }

    public List<AchievementModel> getAchivementsModelsFinished()
    {
        List<AchievementModel> completedA = new List<AchievementModel>();
        foreach (string model in _completedAchievements)
        {
            completedA.Add(BaseModel<AchievementModel>.FindByName(model, 1));
        }
        return completedA;
    }

    public int getNumAchievementsToClaim()
    {
        int returnResult = 0;
        foreach (KeyValuePair<PelriTor.Framework.TriggerSys.TAction, List<AchievementInfo>> pair in _currentAchievements)
        {
            for (int i = pair.Value.Count - 1; i >= 0; --i)
            {
                // Counts every in-progress entry whose status reaches its target, across all
                // actions.
                if (pair.Value[i].currentStatus >= pair.Value[i].getTargetCount())
                {
                    returnResult++;
                }
            }
        }

        return returnResult;
    }



    public static PelriTor.Framework.TriggerSys.TAction stringToEAchivemenetActions(string actionStr)
    {
        // Throws ArgumentException when the text is not a TAction name.
        return (PelriTor.Framework.TriggerSys.TAction)(int)System.Enum.Parse(typeof(PelriTor.Framework.TriggerSys.TAction), actionStr);
    }

    public bool isLoading()
    {
        // True until the first calculation finishes, and false from then on, including during
        // later recalculations.
        return !_finishLoad;
    }

    /// <summary>
    /// Clears listeners, scene and level-up subscriptions, and the registered triggers.
    /// </summary>
    public void dispose()
    {
        onFinishAchievement = null;
        onClaimAchievement = null;
        onFinishLoad = null;

        SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= onBattleMapLoaded;
        // Without a main player, the level-up unsubscription and trigger removal are skipped and
        // the stored ids are kept.
        if (Singleton<DataPersistent>.Instance.getMainPlayer() != null)
        {
            Singleton<DataPersistent>.Instance.getMainPlayer().OnPlayerLevelUp -= OnPlayerLevelUp;
            if (_triggerList != null)
            {
                TriggerSys triggerS = Singleton<DataPersistent>.Instance.getMainPlayer().getTriggerSys();
                for (int a = _triggerList.Count - 1; a >= 0; --a)
                {
                    triggerS.removeTrigger(_triggerList[a]);
                }
                _triggerList.Clear();
            }
        }
    }

    #region triggerResponses
    /// <summary>
    /// Each response looks up the main player's AchievementSys when it fires rather than holding a
    /// reference, so it updates whichever instance the player currently owns.
    /// </summary>
    public class TriggerResponseJoinClan : PelriTor.Framework.TriggerSys.TriggerResponse
    {
        public TriggerResponseJoinClan()
            : base()
        {

        }

        public override void fire()
        {
            Singleton<DataPersistent>.Instance.getMainPlayer().getAchievementSys().updateAllPerAction(PelriTor.Framework.TriggerSys.TAction.ach_join_clan);

        }
    }

    public class TriggerResponseUpgradeBuilding : PelriTor.Framework.TriggerSys.TriggerResponse
    {
        public TriggerResponseUpgradeBuilding()
            : base()
        {

        }

        public override void fire()
        {
            Singleton<DataPersistent>.Instance.getMainPlayer().getAchievementSys().updateAllPerAction(PelriTor.Framework.TriggerSys.TAction.ach_upgrade);

        }
    }

    public class TriggerResponseRemoveEnvironment : PelriTor.Framework.TriggerSys.TriggerResponse
    {
        public TriggerResponseRemoveEnvironment()
            : base()
        {

        }

        public override void fire()
        {
            Singleton<DataPersistent>.Instance.getMainPlayer().getAchievementSys().updateAllPerAction(PelriTor.Framework.TriggerSys.TAction.ach_remove);

        }
    }

    public class TriggerResponseFinishDailyQuest : PelriTor.Framework.TriggerSys.TriggerResponse
    {

        public TriggerResponseFinishDailyQuest()
            : base()
        {

        }

        public override void fire()
        {
            Singleton<DataPersistent>.Instance.getMainPlayer().getAchievementSys().updateAllPerAction(PelriTor.Framework.TriggerSys.TAction.ach_finish_daily_quest);

        }
    }

    public class TriggerResponseFinishAreaDailyQuest : PelriTor.Framework.TriggerSys.TriggerResponse
    {
        public TriggerResponseFinishAreaDailyQuest()
            : base()
        {

        }

        public override void fire()
        {
            Singleton<DataPersistent>.Instance.getMainPlayer().getAchievementSys().updateAllPerAction(PelriTor.Framework.TriggerSys.TAction.ach_finish_quest);

        }
    }

    public class TriggerResponseResearch : PelriTor.Framework.TriggerSys.TriggerResponse
    {
        public TriggerResponseResearch()
            : base()
        {

        }

        public override void fire()
        {
            Singleton<DataPersistent>.Instance.getMainPlayer().getAchievementSys().updateAllPerAction(PelriTor.Framework.TriggerSys.TAction.ach_research);

        }
    }
    #endregion

}
