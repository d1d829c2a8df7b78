/*
 * Runs one research at a time for this lab building. startResearch charges the costs, tells the
 * server and registers a time planner under the building's ID. finishResearch removes that
 * planner, applies the new level to units, records it in the player's research info and grants
 * experience. While the building itself upgrades, startUpgrade unregisters the research planner
 * and keeps it in _timePlanner, and finishUpgrade registers a new one for its remaining time.
 * _researching and _elemntResearching are shared by every method, so the researched model must be
 * set before anything reads it. canResearchSomething scans units, spells and misc researches for
 * one the lab can afford.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using GarnoVik.Loading;
using Warlanders.Networking;


public class ResearchLab : Building
{
  public delegate void ListenersDependencies();

  public delegate void BoolDelegate(bool paused);

  public delegate void TimePlannerDelegate(TID tid, TimePlanner time);

  public delegate void EmptyDelegate();

  /// <summary>
  /// Raised on each village map load right after OnUnRegisterListenersHandler, so listeners
  /// attached on an earlier load are detached before being attached again.
  /// </summary>
  public event ListenersDependencies OnRegisterListenersHandler;

  public event ListenersDependencies OnUnRegisterListenersHandler;

  /// <summary>
  /// Raised with the research TID and its planner both when research starts and when a paused
  /// research resumes after a building upgrade.
  /// </summary>
  public event TimePlannerDelegate OnResearchStart;

  /// <summary>
  /// Raised with true when a building upgrade pauses the research; nothing in this class raises it
  /// with false.
  /// </summary>
  public event BoolDelegate OnResearchPause;

  public event EmptyDelegate OnResearchFinish;

  /// <summary>
  /// True from startResearch until finishResearch and stays true while paused, which is what
  /// separates isResearchingPaused from isResearchingOn.
  /// </summary>
  private bool _researching;

  /// <summary>
  /// Model of the level currently being researched; finishResearch reads its next level, TID and
  /// type, so it must be set before research finishes.
  /// </summary>
  private ICommonModel _elemntResearching;

  public override bool init(BattleMap world, BuildingModel buildingModel, Team team, Point cell, int level, int id)
  {
    bool ok = base.init(world, buildingModel, team, cell, level, id);

    _researching = false;

    // Upgrade listeners are attached only in the village, while the scene-loaded subscription
    // below is made in every scene.
    if (SingletonMono<SceneManager>.Instance.isVillage())
    {
      this.getController().getListeners().addStartUpgradeListener(startUpgrade);

      this.getController().getListeners().addFinishUpgradeListener(finishUpgrade);
    }

    SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += new SceneManager.Loaded(onBattleMapSceneWasLoaded);

    // If no scene is loading, the loaded event has already passed, so the handler is run directly.
    if (!SingletonMono<SceneManager>.Instance.isLoadingScene())
    {
      onBattleMapSceneWasLoaded();
    }

    return ok;
  }

  private void startUpgrade()
  {
    if (_researching)
    {
      // The planner is kept in _timePlanner after being unregistered, so finishUpgrade and
      // getTimePlannerOnPaused can still read it.
      _timePlanner = SingletonMono<GlobalTimePlanner>.Instance.findTimePlanner(getID());
      SingletonMono<GlobalTimePlanner>.Instance.unRegisterPlanner(_timePlanner);
      if (OnResearchPause != null)
      {
        OnResearchPause(true);
      }
    }
  }

  private void finishUpgrade(bool finishOk)
  {
    if (_researching)
    {
      TimePlanner time = SingletonMono<GlobalTimePlanner>.Instance.findTimePlanner(getID());

      // A new planner is made only if none is registered and one was kept at pause, so a repeated
      // finish does not register a second planner.
      if (time == null && _timePlanner != null)
      {
        // The resumed planner runs for the kept planner's remainingTotalTimeSec and, as at start,
        // ends through a ResearchLabTimeFinish for this lab.
        time = SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(getID(), _timePlanner.remainingTotalTimeSec,
            new ResearchLabTimeFinish(this));

        if (OnResearchStart != null)
        {
          OnResearchStart(getTIDResearching(), time);
        }

        setTimePlanner(time);
      }
    }
  }

  private void onBattleMapSceneWasLoaded()
  {
    if (SingletonMono<SceneManager>.Instance.isVillage())
    {
      if (OnRegisterListenersHandler != null)
      {
        // Unregistering is only attempted when register handlers exist, and always before
        // registering.
        if (OnUnRegisterListenersHandler != null)
        {
          OnUnRegisterListenersHandler();
        }

        OnRegisterListenersHandler();
      }
    }
  }

  /// <summary>
  /// Start researching the next level of a model
  /// </summary>
  /// <param name="model">The model to research</param>
  public void startResearch(ICommonModel model)
  {
    EResource cost = model.getResourceCost();
    int costValue = model.getUpgradeCost();
    EResource cost2 = model.getResourceCost2();
    int costValue2 = model.getUpgradeCost2();
    double speedUpTimeSec = model.getTotalUpgradeInSec();

    _elemntResearching = model;

    // The command carries the building ID, the numeric TID, the level being reached and the
    // numeric research type, all as strings.
    Client.sendCmd(CMD.Research, this, getID().ToString(), ((int)model.getTID()).ToString(), model.getNextLevel().getLevel().ToString(), ((int)model.getTIDType()).ToString());

    // Costs and duration are read before this call; the private overload applies them locally
    // after the server command is sent.
    startResearch(model.getTID(), cost, costValue, cost2, costValue2, speedUpTimeSec);
  }

  private void startResearch(TID tid, EResource res, int cost, EResource res2, int cost2, double totalSec)
  {
    //decrease current resource
    Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().modifyCurrentValue(res, -cost, null);

    // The second resource is charged only when its cost is positive, while the first is always
    // charged, so a first cost of 0 subtracts nothing.
    if (cost2 > 0)
    {
      Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().modifyCurrentValue(res2, -cost2, null);
    }

    _researching = true;
    // The planner is keyed by the building ID, which is how findTimePlanner in the other methods
    // locates it again.
    _timePlanner = SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(getID(), totalSec, new ResearchLabTimeFinish(this));

    if (OnResearchStart != null)
    {
      OnResearchStart(tid, _timePlanner);
    }

    setTimePlanner(_timePlanner);
  }

  /// <summary>
  /// Finish research 
  /// </summary>
  /// <param name="finishNow"> true if the research finish by speed up time</param>
  public void finishResearch(bool finishNow, int gemsSpended = 0)
  {
    //	unregister time planner
    TimePlanner tp = SingletonMono<GlobalTimePlanner>.Instance.findTimePlanner(getID());

    // Stops the timer whether research ended by time or by speed-up, then reads XP and the next
    // level from the researched model.
    SingletonMono<GlobalTimePlanner>.Instance.unRegisterPlanner(tp);

    int xp = 0;

    xp = _elemntResearching.getConstructionXP();

    // Example: a model at level 4 gives newLevel 5, which is both sent to the server and stored in
    // research info.
    int newLevel = _elemntResearching.getLevel() + 1;

    // Only a speed-up sends a command here; gemsSpended is not read in this method.
    if (finishNow)
    {
      Warlanders.Networking.CMD cmd = Warlanders.Networking.CMD.FinishNowResearch;
      Client.sendCmd(cmd, this, getID().ToString(), ((int)_elemntResearching.getTID()).ToString(), newLevel.ToString(), ((int)_elemntResearching.getTIDType()).ToString());
    }

    // Unit research either notifies attack units or swaps defense models depending on UnitType;
    // spell research calls upgradeSpell, which has an empty body.
    if (_elemntResearching.getTIDType() == TID.TID_RESEARCH_TYPE_UNIT)
    {
      if (((UnitModel)_elemntResearching).UnitType == "Attack")
      {
        upgradeAttackUnit();
      }
      else
      {
        upgradeDefeseUnit();
      }
    }
    else if (_elemntResearching.getTIDType() == TID.TID_RESEARCH_TYPE_SPELL)
    {
      upgradeSpell();
    }
    else if (_elemntResearching.getTIDType() == TID.TID_RESEARCH_TYPE_SPELL)
    {
      upgradeMisc();
    }

    // The level is stored as an ObscuredInt in research info, which setTIDResearching and
    // canResearchSomething read back.
    Singleton<DataPersistent>.Instance.getMainPlayer().getReserachInfo().setLevel(_elemntResearching.getTID(), (ObscuredInt)newLevel);

    _researching = false;

    if (OnResearchFinish != null)
    {
      OnResearchFinish();
    }

    // Experience is added after OnResearchFinish listeners run, with this lab passed as the
    // source.
    Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().modifyCurrentValue(EResource.EXPERIENCE, xp, this);

    // Clearing the planner makes a later finishUpgrade skip resuming, since resuming needs a kept
    // planner.
    _timePlanner = null;

    Singleton<DataPersistent>.Instance.getMainPlayer().getTriggerSys().trigger(16777216, string.Empty, -1, -1);
  }

  /// <summary>
  /// 	send attack upgrade message to all team units	    
  /// </summary>
  private void upgradeAttackUnit()
  {
    // Sends a LevelUp message carrying the next-level model to the attacker team, with 0.0 as the
    // first argument.
    battleMap.getAttackerTeam().notifyTeam(0.0, this.id,
                                           MessageType.Msg_LevelUp, _elemntResearching.getNextLevel());
  }

  /// <summary>
  /// 	Find all defense army in team, and replace models if necessary
  /// </summary>
  private void upgradeDefeseUnit()
  {
    System.Collections.Generic.List<Building> listBuidgs = SingletonMono<BattleMap>.Instance.getAllBuidingsByType(TID.TID_BUILDING_DEFENSE_ARMY);
    DefenseArmy defenseArmyBuilg;
    // Walks every defense army building from the end and replaces its unit model with the next
    // level only where its TID matches the researched one.
    for (int i = listBuidgs.Count - 1; i >= 0; i--)
    {
      defenseArmyBuilg = listBuidgs[i] as DefenseArmy;

      if (defenseArmyBuilg.getUnitModel().getTID() == _elemntResearching.getTID())
      {
        defenseArmyBuilg.changeUnitModel(_elemntResearching.getNextLevel() as UnitModel);
      }
    }
  }

  private void upgradeSpell()
  {

  }

  private void upgradeMisc()
  {
    Debug.Log("some misc finish, upgrade data if necesary");
  }

  /// <summary>
  /// True only while research is active and the building is neither upgrading nor being created;
  /// isResearchingPaused covers the other case while researching.
  /// </summary>
  public bool isResearchingOn()
  {
    //check if building is resarching and is not in upgrade process or a creation process
    return _researching && !(getController().isUpgrading() || getController().isCreating());
  }

  /// <summary>
  /// Returns just the researching flag, paused or not.
  /// </summary>
  public bool hasSomethingToResearch()
  {
    return _researching;
  }

  public bool isResearchingPaused()
  {
    return _researching && (getController().isUpgrading() || getController().isCreating());
  }

  /// <summary>
  /// Changes only the flag; no planner, cost or event is touched.
  /// </summary>
  public void setResearching(bool res)
  {
    _researching = res;
  }

  public int getTimePlanningID()
  {
    return getID();
  }

  public TID getTIDResearching()
  {
    return _elemntResearching.getTID();
  }

  /// <summary>
  /// Rebuilds the researched model from a TID at the level stored in research info; any TID that is
  /// not a spell TID is looked up as a unit model.
  /// </summary>
  public void setTIDResearching(TID tid)
  {
    int lvl = (int)Singleton<DataPersistent>.Instance.getMainPlayer().getReserachInfo().getLevel(tid);

    if (tid.isSpellTid())
    {
      _elemntResearching = SpellModel.getByTID(tid, lvl);
    }
    else
    {
      _elemntResearching = UnitModel.getByTID(tid, lvl);
    }
  }

  public ICommonModel getElementResearching()
  {
    return _elemntResearching;
  }

  public void setElementResearching(ICommonModel model)
  {
    _elemntResearching = model;
  }

  /// <summary>
  /// Checks only the building upgrade, unlike isResearchingPaused, which also counts creation and
  /// requires active research.
  /// </summary>
  public bool isResearchPaused()
  {
    return this.getController().isUpgrading();
  }

  private void OnDestroy()
  {
    OnRegisterListenersHandler = null;
    OnUnRegisterListenersHandler = null;

    OnResearchStart = null;
    OnResearchPause = null;
    OnResearchFinish = null;

    // During a reload or on quit, the scene-manager unsubscribe below is skipped.
    if (StartGameFlow.reLoading || GameApplication.quitting)
    {
      return;
    }

    SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= new SceneManager.Loaded(onBattleMapSceneWasLoaded);

    if (OnUnRegisterListenersHandler != null)
    {
      OnUnRegisterListenersHandler();
    }
  }

  /// <summary>
  /// Returns true at the first unit, spell or misc research that is below its last level, whose lab
  /// level requirement the lab meets and whose costs the player can pay, and false if none
  /// qualifies.
  /// </summary>
  public bool canResearchSomething()
  {
    bool haveEnoghtResources = false;

    Requirements req = Singleton<Requirements>.Instance;

    int lvl = 1;

    foreach (UnitModel unitM in UnitModel.getAllExcelRowsFirstLevel())
    {
      UnitModel unitModelToCompare = unitM;

      // Level 1 keeps the first-level row; any other level loads the row for that level, whose
      // costs and requirement are the ones compared.
      lvl = (int)Singleton<DataPersistent>.Instance.getMainPlayer().getReserachInfo().getLevel(unitM.TID);

      if (lvl != 1)
      {
        unitModelToCompare = UnitModel.getByTID(unitM.TID, lvl);
      }

      // Maxed researches are skipped, for example level 10 when the last level is 10.
      if (unitModelToCompare.getLevel() >= unitModelToCompare.getLastLevel().getLevel())
      {
        continue;
      }

      if (unitM.showInResearchLab())
      {
        EResource cost = unitModelToCompare.getResourceCost();

        //find out if have enought research lab level
        haveEnoghtResources = getCommonModel().getLevel() >= unitModelToCompare.getResearchLevelReq();

        //check resource requirements
        if (haveEnoghtResources)
        {
          // Example: with lab level 3 and a requirement of 4 this check is never reached; at lab
          // level 4 the first cost is checked, then the second only if above 0.
          haveEnoghtResources = req.haveEnoughResource(cost, unitModelToCompare.getUpgradeCost());

          if (haveEnoghtResources && unitModelToCompare.getUpgradeCost2() > 0)
          {
            haveEnoghtResources &= req.haveEnoughResource(unitModelToCompare.getResourceCost2(), unitModelToCompare.getUpgradeCost2());
          }
          if (haveEnoghtResources)
          {
            return true;
          }
        }
      }
    }

    SpellModel spellModelToCompare;

    foreach (SpellModel spellM in SpellModel.getAllExcelRowsFirstLevel())
    {
      spellModelToCompare = spellM;

      lvl = (int)Singleton<DataPersistent>.Instance.getMainPlayer().getReserachInfo().getLevel(spellM.TID);

      if (lvl != 1)
      {
        spellModelToCompare = SpellModel.getByTID(spellM.TID, lvl);
      }

      if (spellModelToCompare.getLevel() >= spellModelToCompare.getLastLevel().getLevel())
      {
        continue;
      }

      if (spellModelToCompare.ShowInResearchLab)
      {
        EResource cost = spellModelToCompare.getResourceCost();
        //find out if have enought research lab level
        haveEnoghtResources = getCommonModel().getLevel() >= spellModelToCompare.getResearchLevelReq();
        //check resource requirements
        if (haveEnoghtResources)
        {
          haveEnoghtResources = req.haveEnoughResource(cost, spellModelToCompare.getUpgradeCost());

          if (haveEnoghtResources && spellModelToCompare.getUpgradeCost2() > 0)
          {
            haveEnoghtResources &= req.haveEnoughResource(spellModelToCompare.getResourceCost2(), spellModelToCompare.getUpgradeCost2());
          }
          if (haveEnoghtResources)
          {
            return true;
          }
        }
      }
    }

    //@@@@@ Checking misc

    ResearchesMiscModel resMiscModel;

    // Misc researches have no show-in-lab check, so every one below its last level is considered.
    foreach (ResearchesMiscModel resMiscM in ResearchesMiscModel.getAllExcelRowsFirstLevel())
    {

      resMiscModel = resMiscM;

      lvl = (int)Singleton<DataPersistent>.Instance.getMainPlayer().getReserachInfo().getLevel(resMiscM.TID);

      if (lvl != 1)
      {
        resMiscModel = ResearchesMiscModel.getByTID(resMiscM.TID, lvl);

      }

      if (resMiscModel.getLevel() >= resMiscModel.getLastLevel().getLevel())
      {
        continue;
      }

      EResource cost = resMiscModel.getResourceCost();
      //find out if have enought research lab level
      haveEnoghtResources = getCommonModel().getLevel() >= resMiscModel.getResearchLevelReq();
      //check resource requirements
      if (haveEnoghtResources)
      {
        haveEnoghtResources = req.haveEnoughResource(cost, resMiscModel.getUpgradeCost());

        if (haveEnoghtResources && resMiscModel.getUpgradeCost2() > 0)
        {
          haveEnoghtResources &= req.haveEnoughResource(resMiscModel.getResourceCost2(), resMiscModel.getUpgradeCost2());
        }
        if (haveEnoghtResources)
        {
          return true;
        }
      }
    }
    return false;
  }

  /// <summary>
  /// After a pause this is the unregistered planner; after finishResearch it is null.
  /// </summary>
  public TimePlanner getTimePlannerOnPaused()
  {
    return _timePlanner;
  }
}
