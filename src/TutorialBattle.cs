/*
 * Runs a scripted tutorial attack. init places a tutorial enemy node two cells from the player's
 * map cell and registers an army move to it. It also clears the equipped spells, sets mana and
 * loads the attack scene. Once the battle map exists, startBattle subscribes to battle and unit
 * events and enables the component. Each frame, Update picks a current event from flags and the
 * selected attack item, and checkEvents runs the old event's finish method and the new one's start
 * method whenever that choice changes. The end of the battle clears the event, unsubscribes the
 * handlers and hides the tutorial visuals.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Resources = UnityEngine.Resources;
using Warlanders.Networking;

public class TutorialBattle : MonoBehaviour
{
    public enum Events
    {
        NONE,
        //Click barbarian icon
        EVENT1,
        //Click lighting spell icon
        EVENT2,
        //Monstrar con la flecha q hay q atacar a la torre
        EVENT3,
        //mostrar la flecha msotrando a la derecha
        EVENT4,
        //Enviar hand pointer animado izquierda derecha
        EVENT5
    }

    [Header("GUI Options")]
    private int _handIndex;
    /// <summary>
    /// Screen-space offset added to the arrow position before it is moved to a corner of the
    /// targeted icon in startEvent2 and startEvent4.
    /// </summary>
    public Vector3 _arrowOffset;
    /// <summary>
    /// Delay before handCycle runs again to move the hand to the next of the three positions.
    /// </summary>
    public float _startingHandDelay;
    public Vector3 _startingHandPosition01;
    public Vector3 _startingHandPosition02;
    public Vector3 _startingHandPosition03;
    public Vector3 _handOffset;

    [Header("GUI startTime")]
    public float _startBackgroundTime;
    public float _startOldGuyTime;
    public float _startTextBoxTime;

    [Header("GUI finishTime")]
    public float _finishBackgroundTime;
    public float _finishOldGuyTime;
    public float _finishTextBoxTime;

    [Header("Arrow BarbarianIcon")]
    public Vector3 _arrowPosOnBarbarianIcon;
    public Vector3 _arrowMovOnBarbarianIcon;
    [Header("Arrow LightingSpell")]
    public Vector3 _arrowPosOnLightingSpell;
    public Vector3 _arrowMovOnLightingSpell;

    #region private variables
    /// <summary>
    /// Set in startBattle and cleared by finishEvent1Delayed. While it is set, Update keeps EVENT1
    /// current and finishEvent1 does its work.
    /// </summary>
    private bool _event1;
    private bool _event4;
    private bool _event5;
    /// <summary>
    /// Event chosen on the previous frame. checkEvents compares it with _currentEvent so start and
    /// finish methods run only on a change.
    /// </summary>
    private TutorialBattle.Events _lastEvent = TutorialBattle.Events.NONE;
    private TutorialBattle.Events _currentEvent = TutorialBattle.Events.NONE;
    private TutorialDirector _tutDir;
    /// <summary>
    /// Recomputed by the spawn and death handlers from the two counters below. While it is true,
    /// the hand pointer of EVENT5 is not selected.
    /// </summary>
    private bool _anyBarbarianAlive = false;
    private bool _barbarianSelected = false;
    private AttackItems _attackItems;
    private bool _firstTime;
    private bool _finishBattle = false;
    private List<GameObject> _objectsToEnable;
    /// <summary>
    /// Gate for nextText. It is cleared while dialog animations play and set again by a scheduled
    /// enableClickable.
    /// </summary>
    public bool _clickable;
    private BattleManager attackManager;
    private GameObject _barbarianIcon;
    /// <summary>
    /// Id of the last callback registered in nextText or handCycle, kept so finishEvent5 can
    /// unregister it.
    /// </summary>
    private int _invokeId;
    private int unitDead = 0;
    private int unitSpawn = 0;
    #endregion
    
    #region battle info
    [Header("battle info")]
    public TID _unitsTID = TID.TID_FOOTMAN;
    public int _numUnits = 30;
    public int _unitLevel = 1;
    public int _initialMana = 2;
    #endregion


    /// <summary>
    /// The tutorial enemy base is placed at the player's map cell plus (0, 2).
    /// </summary>
    public const int TUT_BASE_OFFSET_FROM_MP_X = 0;
    public const int TUT_BASE_OFFSET_FROM_MP_Y = 2;

    /// <summary>
    /// Attacking-unit spawn count at which the hand pointer is no longer shown. The 29th spawn
    /// leaves _anyBarbarianAlive false, and the 30th sets it true.
    /// </summary>
    public const byte UNIT_HOLD_HAND_REMOVE_WHEN_SPAWN = 30;

    /// <summary>
    /// Fixed once per run from the next admin id and shared by the tutorial node, the move's target
    /// and the loaded battle scene.
    /// </summary>
    public static string tutorialPlayerID = AdminID.getNextValidID().ToString();

    public void init()
    {
        _tutDir = GetComponent<TutorialDirector>();
        Player player = DataPersistent.Instance.getMainPlayer();
        AttackSys attackSys = player.getAttackSys();
        SpellEquipped spellEquipped = player.getSpellEquipped();
        ManaSys manaSys = player.getAvaliableManaSys();
        ResourceManager resourceManagers = player.getResourceM();
       
        // Army for the tutorial attack: _numUnits units of _unitsTID at _unitLevel.
        UnitProfiles unitsOnBase = new UnitProfiles();
        unitsOnBase.addUnits(_unitsTID, _unitLevel, _numUnits);
        
        string playerId = player.getPlayerInfo().getPlayerID();
        Point mainPlayerCell = player.getPlayerInfo().getMapCell();
        Point enemyBaseCell = player.getPlayerInfo().getMapCell() + new Point(TUT_BASE_OFFSET_FROM_MP_X, TUT_BASE_OFFSET_FROM_MP_Y);

        BigMapNodeInfo enemyBase = createTutorialNode(enemyBaseCell);
        BigMap.Instance.getGraph().addNodeInfo(enemyBase);
        BigMap.Instance.setLastVisitedNodeInfo(enemyBase);

        int level = (int)DataPersistent.Instance.getMainPlayer().getReserachInfo().getLevel(TID.TID_BIG_MAP_MOVABLE_UNIT_ARMY);
        // Registers an army move from the player's cell to the tutorial node. Its time is now,
        // plus the global BIG_MAP_MOVE_WAIT_SEC value, plus a travel duration from research level,
        // both cells and the army's housing space.
        MovableItem move = BigMap.Instance.getMoveController().createAndRegisterUnitMove(AdminID.getNextValidID(), TID.TID_BIG_MAP_MOVABLE_UNIT_ARMY, (int)DataPersistent.Instance.getMainPlayer().getReserachInfo().getLevel(TID.TID_BIG_MAP_MOVABLE_UNIT_ARMY),
            DataPersistent.Instance.getMainPlayer().getPlayerInfo().getPlayerName(), playerId, playerId, tutorialPlayerID, mainPlayerCell, enemyBaseCell, BigMapMoveInfo.Action.SendInmediate, BigMapMoveInfo.Action.WaitThenReturn, 
            GlobalTimePlanner.Instance.nowSec() + BaseModel<GlobalsModel>.FindByName("BIG_MAP_MOVE_WAIT_SEC", 1).FloatValue + BigMapExtensions.getDuration(TID.TID_BIG_MAP_MOVABLE_UNIT_ARMY, level, mainPlayerCell, enemyBaseCell, unitsOnBase.getHousingSpace()),
            unitsOnBase, null, true, null);

        BigMapUnitMoveInfo unitMoveInfo = (BigMapUnitMoveInfo) move.getMoveInfo();
        // Hands the move to the attack system so the attack scene uses these units.
        attackSys.setBigMapMoveInfo(unitMoveInfo);
      
        // Unuip spell
        for (int i = 0; i < 4; i++)
        {
            spellEquipped.equipSpell(TID.TID_NONE, i, true);
        }
        // Mana is set here and again in startBattle once the battle map exists.
        manaSys.setSpellHouseIDAndLvl(0, 1);

        resourceManagers.setCurrentValue(EResource.MANA, _initialMana);
        resourceManagers.setMaxValue(EResource.MANA, _initialMana);

        SceneManager.Instance.loadScene(new BattleMapScene(tutorialPlayerID, EScene.Attack));
    }

    /// <summary>
    /// Builds the map node the tutorial attack targets. It uses the shared tutorial id and a
    /// destroyed PvE node model at the given cell.
    /// </summary>
    public static BigMapNodeInfo createTutorialNode(Point destCell)
    {
        return new BigMapNodeInfo
        {
            ID = tutorialPlayerID,
            cell = destCell,
            playerName = "Unknow",
            area = String.Empty,
            model = BaseModel<BigMapNodeModel>.getByTID(TID.TID_BIG_MAP_NODE_PVE_DESTROYED, 1)
        };
    }

    public void startBattle()
    {
        try
        {
            // Sets the battle clock to a fixed second before the tutorial starts.
            BattleMap.Instance.getAttackManager().getBattleController().getBattleInfo().setCurSec(2592000);
            Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().setCurrentValue(EResource.MANA, _initialMana);
            Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().setMaxValue(EResource.MANA, _initialMana);
            _attackItems = BattleMap.Instance.getAttackManager().getAttackItems();
            _event1 = true;
            _event4 = true;
            _event5 = true;
            // Update does nothing until this is set. The _event1 flag makes the first Update
            // switch from NONE to EVENT1.
            enabled = true;

            attackManager = BattleMap.Instance.getAttackManager();
            attackManager.getBattleController().OnEndBattle += onEndBattle;
            // These are static events, so onEndBattle must remove these handlers again.
            BattleMapGameEntity.UnitPostSpawnEvent += onUnitSpawnHandler;
            BattleMapGameEntity.UnitDiedEvent += onUnitDiedHandler;
        }
        catch (Exception)
        {
            // If any lookup above throws, every finish method runs to take down tutorial visuals.
            finishEvent1();
            finishEvent2();
            finishEvent3();
            finishEvent4();
            finishEvent5();
        }
    }

    private void onEndBattle()
    {
        _currentEvent = Events.NONE;
        _finishBattle = true;
        if (_tutDir != null)
        {
            _tutDir.onFinishBattle();
        }

        // Unsubscribes so the static unit events stop calling into this component after the
        // battle.
        attackManager.getBattleController().OnEndBattle -= onEndBattle;
        BattleMapGameEntity.UnitPostSpawnEvent -= onUnitSpawnHandler;
        BattleMapGameEntity.UnitDiedEvent -= onUnitDiedHandler;

        _tutDir.hideAll(true);
    }

    private void onUnitSpawnHandler(Unit u)
    {
        // Only attacking-side units are counted.
        if (u.getTeamAction() == TeamAction.attack)
        {
            unitSpawn++;
            _anyBarbarianAlive = (unitSpawn >= UNIT_HOLD_HAND_REMOVE_WHEN_SPAWN);
        }
    }

    private void onUnitDiedHandler(Unit u)
    {
        if (u.getTeamAction() == TeamAction.attack)
        {
            unitDead++;
            // Alive means some counted spawn has not died yet. For example, 5 spawned and 2 dead
            // gives true, while 30 spawned and 30 dead gives false.
            _anyBarbarianAlive = (unitDead != unitSpawn);
        }
    }


    void Update()
    {
        if (!enabled) return;

        if (_attackItems != null)
        {
            // A selected unit item sets the flag from whether it is a footman. A selected spell
            // clears it. With nothing selected, the previous value stays.
            UnitItem ui = _attackItems.getItemSelected() as UnitItem;
            if (ui != null)
            {
                _barbarianSelected = ui.getTID() == TID.TID_FOOTMAN;
            }
            else
            {
                SpellItem si = _attackItems.getItemSelected() as SpellItem;
                if (si != null)
                {
                    _barbarianSelected = false;
                }
            }
        }

        if (!_finishBattle)
        {
            // EVENT1 wins while _event1 is set. After that, EVENT5 shows only while a footman is
            // selected and no counted attacking unit is alive. Update never picks EVENT2, EVENT3
            // or EVENT4.
            if (_event1)
            {
                _currentEvent = Events.EVENT1;
            }
            else if (_event5 && _barbarianSelected && !_anyBarbarianAlive)
            {
                _currentEvent = Events.EVENT5;
            }
            else
            {
                _currentEvent = Events.NONE;
            }
        }

        checkEvents();
        _lastEvent = _currentEvent;
    }

    public void checkEvents()
    {
        if (_lastEvent != _currentEvent)
        {
            // The old event is finished before the new one starts, because events share the
            // tutorial director's arrow and hand. Starting first would let the finish hide what
            // was just shown.
            switch (_lastEvent)
            {
                case Events.EVENT1: finishEvent1(); break;
                case Events.EVENT2: finishEvent2(); break;
                case Events.EVENT3: finishEvent3(); break;
                case Events.EVENT4: finishEvent4(); break;
                case Events.EVENT5: finishEvent5(); break;
                default: break;
            }
            switch (_currentEvent)
            {
                case Events.EVENT1: startEvent1(); break;
                case Events.EVENT2: startEvent2(); break;
                case Events.EVENT3: startEvent3(); break;
                case Events.EVENT4: startEvent4(); break;
                case Events.EVENT5: startEvent5(); break;
                // Moving to NONE hides everything the director shows.
                case Events.NONE: noEvent(); break;
                default: break;
            }
        }
    }

    public void startEvent1()
    {
        // GameObject.Find only returns active objects, so each lookup is null-checked. Counters,
        // treasure, star and pre-battle panels end up hidden, and so does the end-battle button,
        // which is found twice.
        GameObject gameObject = GameObject.Find("EndBattleButton");
        if (gameObject != null) {
            gameObject.SetActive(true);
        }

        gameObject = GameObject.Find("GoldCounter");
        if (gameObject != null) {
            gameObject.SetActive(false);
        }

        gameObject = GameObject.Find("FoodCounter");
        if (gameObject != null) {
            gameObject.SetActive(false);
        }

        gameObject = GameObject.Find("ManaCounter");
        if (gameObject != null) {
            gameObject.SetActive(false);
        }

        gameObject = GameObject.Find("GoldCounterEnemy");
        if (gameObject != null) {
            gameObject.SetActive(false);
        }

        gameObject = GameObject.Find("FoodCounterEnemy");
        if (gameObject != null) {
            gameObject.SetActive(false);
        }

        gameObject = GameObject.Find("TreasureCounter01");
        if (gameObject != null) {
            gameObject.SetActive(false);
        }

        gameObject = GameObject.Find("TreasureCounter02");
        if (gameObject != null) {
            gameObject.SetActive(false);
        }

        gameObject = GameObject.Find("TreasureCounter03");
        if (gameObject != null) {
            gameObject.SetActive(false);
        }

        gameObject = GameObject.Find("StarCounter");
        if (gameObject != null) {
            gameObject.SetActive(false);
        }

        gameObject = GameObject.Find("PreBattle");
        if (gameObject != null) {
            gameObject.SetActive(false);
        }

        gameObject = GameObject.Find("EndBattleButton");
        if (gameObject != null) {
            gameObject.SetActive(false);
        }

		var attackGUIManager = GameObject.Find("AttackGUIManager");
		var hud = attackGUIManager.transform.Find("HUD");
		var texts = hud.Find("Texts").gameObject;
		texts.SetActive(false);


        // The HUD is kept in this list because once it is inactive, GameObject.Find can no longer
        // locate it for finishEvent1Delayed.
        _objectsToEnable = new List<GameObject>();

        UnitsButtonsManager unitsButtonsManagers = AttackGUIManager.Instance.getUnitButtonsManagers();
        SpawnButton barbarianImage = unitsButtonsManagers.getSpawnButton(TID.TID_ATTACK_ITEM_UNIT, TID.TID_FOOTMAN);
        _barbarianIcon = barbarianImage.gameObject;

        // Clicks the footman button before hiding it. Selection is then reset to -1 at the end of
        // this method.
        unitsButtonsManagers.clickInUnitButton(barbarianImage);
        _barbarianIcon.SetActive(false);

        gameObject = GameObject.Find("HUD");
        gameObject.SetActive(false);
        _objectsToEnable.Add(gameObject);

        gameObject = GameObject.Find("AttackingHUD");
        if (gameObject != null)
        {
            gameObject.SetActive(false);
        }

        // The same model name is the text key nextText passes to setText.
        TutorialEventModel tutorialEventModel = BaseModel<TutorialEventModel>.FindByName("Battle Caged old guy 1", 1);

        // Adds the model's start delay to the stored start times. These fields keep the sum, so
        // each call adds it again.
        _startBackgroundTime += tutorialEventModel.StartDelay;
        _startOldGuyTime += tutorialEventModel.StartDelay;
        _startTextBoxTime += tutorialEventModel.StartDelay;

        _tutDir.showBackground(true, _startBackgroundTime);
        _tutDir.showOldGuyRightImage(true, _startOldGuyTime);
        // enableClickable is scheduled 0.1 before nextText so that nextText passes its _clickable
        // gate. For example, with _startTextBoxTime at 1.0, the two callbacks are registered with
        // 0.9 and 1.0.
        GlobalTimePlanner.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _startTextBoxTime - 0.1f, enableClickable, _startTextBoxTime - 0.1f);
        GlobalTimePlanner.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _startTextBoxTime, nextText, _startTextBoxTime);
        _attackItems.setSelectedIndx(-1);
    }

    public void finishEvent1()
    {
        // Returns early once finishEvent1Delayed has cleared _event1, so the later EVENT1-to-NONE
        // switch in checkEvents does nothing here.
        if (!_event1) return;
        // Blocks nextText while the dialog fades out.
        _clickable = false;
        _tutDir.showTextBox(false, _finishTextBoxTime, false);
        _tutDir.showOldGuyRightImage(false, _finishOldGuyTime);

        _tutDir.getBackground().setAnimationTime(0.3f);
        _tutDir.showBackground(false, 0);
        // The rest of the teardown waits _finishBackgroundTime so the fade can finish first.
        GlobalTimePlanner.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _finishBackgroundTime, finishEvent1Delayed, _finishBackgroundTime);
        GameObject gameObject = GameObject.Find("AttackingHUD");
        if (gameObject != null)
        {
            gameObject.SetActive(false);
        }
    }

    public void finishEvent1Delayed()
    {
        _tutDir.getBackground().setAnimationTime(0.3f);
        _tutDir.showTextBoxRight(false, 0, true);

        foreach (GameObject gameObject in _objectsToEnable) {
            gameObject.SetActive(true);
        }

        // Clearing the flag lets the next Update leave EVENT1.
        _event1 = false;
        _clickable = true;
        GameObject gameObject1 = GameObject.Find("AttackingHUD");
        if (gameObject1 != null)
        {
            gameObject1.SetActive(false);
        }
        _barbarianIcon.SetActive(true);

		var unitButtonsManagers = AttackGUIManager.Instance.getUnitButtonsManagers();
		var spawnUnitButton = _barbarianIcon.GetComponent<SpawnUnitButton>();
		// Reselects the footman, so Update sets _barbarianSelected and EVENT5 can start while no
		// counted attacking unit is alive.
		unitButtonsManagers.clickInUnitButton(spawnUnitButton);
    }

    public void startEvent2()
    {
        UnitsButtonsManager unitsButtonsManagers = AttackGUIManager.Instance.getUnitButtonsManagers();
        SpawnButton lightingSpellImage = unitsButtonsManagers.getSpawnButton(TID.TID_ATTACK_ITEM_SPELL, TID.TID_SPELL_EARTH_QUAKE);
        RectTransform lightingSpellRT = lightingSpellImage.gameObject.transform as RectTransform;
        Vector3 position = _arrowOffset + lightingSpellRT.position;
        // Moves the arrow from the icon's position by half its scaled width to the left and half
        // its scaled height up. With sizeDelta (100, 80) and lossyScale 0.5, the shift is (-25,
        // +20).
        position += -Vector3.right * lightingSpellRT.sizeDelta.x * 0.5f * lightingSpellRT.lossyScale.x + Vector3.up * lightingSpellRT.sizeDelta.y * 0.5f * lightingSpellRT.lossyScale.y;

        // A zero movement vector keeps whatever arrow movement the director already has.
        if (_arrowMovOnLightingSpell.x != 0 || _arrowMovOnLightingSpell.y != 0)
        {
            _tutDir.setArrowScreenMovement(_arrowMovOnLightingSpell);
        }

        _tutDir.setArrowPosition(position + _arrowPosOnLightingSpell);
        _tutDir.showArrow(true, 0, false);
    }

    public void finishEvent2()
    {
        _tutDir.showArrow(false, 0, true);
    }

    public void startEvent3()
    {
        List<Building> towersTrees = BattleMap.Instance.getAllBuidingsByType(TID.TID_BUILDING_MINI_ARCHER_TOWER);
        // Requires at least one mini archer tower. Otherwise indexing [0] throws.
        Vector2 v1 = towersTrees[0].getCenter();
        List<Building> buildings = BattleMap.Instance.getAllBuidingsByType(TID.TID_BUILDING_PVE_DEFENSE_ARMY);

        Vector2 nearestDefenseCenter = Vector2.zero;

        float dist = float.MaxValue;
        float dist_id = 0;

        // Finds the enabled defense building closest to the first tower by squared distance, which
        // ranks the same as distance without a square root.
        for (int i = 0; i < buildings.Count; ++i)
        {
            if (!buildings[i].isDisabled())
            {
                dist_id = (v1 - buildings[i].getCenter()).sqrMagnitude;
                if (dist_id < dist) { dist = dist_id; nearestDefenseCenter = buildings[i].getCenter(); }
            }
        }

        // If no defense building is enabled, nearestDefenseCenter stays at zero and the midpoint is taken with the
        // origin.
        Vector2 position = nearestDefenseCenter + v1;

        
        // Halving the sum gives the midpoint. A tower at (4, 6) and a defense at (8, 2) put the
        // arrow at (6, 4).
        position *= 0.5f;

        // The world arrow is placed and shown only if it is not already visible.
        if (!_tutDir.getArrowWorld().isVisible())
        {
            _tutDir.setArrowWorldPosition(position);
            _tutDir.showArrowWorld(true, 0, false);
        }
    }

    public void finishEvent3()
    {
        _tutDir.showArrowWorld(false, 0, true);
        _barbarianIcon.SetActive(true);
    }

    public void startEvent4()
    {
        GameObject gameObject = GameObject.Find("AttackingHUD");
        if (gameObject != null)
        {
            gameObject.SetActive(false);
        }

        RectTransform barbarianIconRT = _barbarianIcon.transform as RectTransform;
        Vector3 position = _arrowOffset + barbarianIconRT.position;
        // Same as startEvent2 but shifted right, giving the icon's top-right corner instead of its
        // top-left.
        position += Vector3.right * barbarianIconRT.sizeDelta.x * 0.5f * barbarianIconRT.lossyScale.x + Vector3.up * barbarianIconRT.sizeDelta.y * 0.5f * barbarianIconRT.lossyScale.y;

        _tutDir.showArrow(true, 0, false);
        if (_arrowMovOnBarbarianIcon.x != 0 || _arrowMovOnBarbarianIcon.y != 0)
        {
            _tutDir.setArrowScreenMovement(_arrowMovOnBarbarianIcon);
        }

        _tutDir.setArrowPosition(position);
    }

    public void finishEvent4()
    {
        _tutDir.showArrow(false, 0, true);
    }

    public void startEvent5()
    {
        // The first position is set here, and index 1 is stored for handCycle.
        _handIndex = 1;

        _tutDir.setHandPosition(_startingHandPosition01);
        _tutDir.startHandAnimation();
        _tutDir.showHand(true);
    }

    public void finishEvent5()
    {
        _tutDir.showHand(false);
        // Cancels the last callback stored in _invokeId.
        GlobalTimePlanner.Instance.unRegisterPlanner(_invokeId);
        // The FinishTutorialStep command is sent only while the local save key is absent, so it
        // goes out once. The custom event below is sent on every call.
        if (!Singleton<SaveSys>.Instance.existKey("TUTORIAL_DEPLOY_UNITS", string.Empty))
        {
            Singleton<SaveSys>.Instance.setString("TUTORIAL_DEPLOY_UNITS", "true", SaveSys.Mode.Local);
            int tutorialState = -4;
            string registryType = "deployUnits";
            Client.sendCmd(CMD.FinishTutorialStep, new[] { tutorialState.ToString(), registryType });
        }
        CustomEventsSystem.sendEvent_tutorial_step01_deploy_units();
    }

    public void noEvent()
    {
        _tutDir.hideAll(true);
    }

    public void nextText()
    {
        if (!_clickable) return;
        if (_event1)
        {
            // setText returning false means the dialog text has run out, which ends EVENT1.
            if (!_tutDir.setText("Battle Caged old guy 1", 0.15f, true))
            {
                finishEvent1();
            }
            else
            {
                _clickable = false;
                _tutDir.showTextBoxRight(true, 0, false);
                // Clicks are allowed again only after the right text box animation, with a delay
                // of twice its animation time. The callback's id is kept in _invokeId.
                _invokeId = GlobalTimePlanner.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _tutDir.getTextBoxRight().getAnimationTime() * 2, enableClickable, _tutDir.getTextBoxRight().getAnimationTime()).id;
            }
        }
    }

    public TutorialBattle.Events getCurrentEvent()
    {
        return _currentEvent;
    }

    public void enableClickable()
    {
        _clickable = true;
    }

    /// <summary>
    /// Shows the hand at the position for _handIndex and advances the index through 1, 2, 3, then
    /// back to 1. It then reschedules itself after _startingHandDelay and stores the new id in
    /// _invokeId so finishEvent5 can stop the loop.
    /// </summary>
    private void handCycle()
    {
        if (_handIndex == 1)
        {
            _tutDir.setHandPosition(_startingHandPosition01);
        }
        else if (_handIndex == 2)
        {
            _tutDir.setHandPosition(_startingHandPosition02);
        }
        else if (_handIndex == 3)
        {
            _tutDir.setHandPosition(_startingHandPosition03);
        }
        // Wraps after three. An index of 3 shows position 03 and leaves the index at 1.
        _handIndex = _handIndex + 1 > 3 ? 1 : _handIndex + 1;
        _tutDir.startHandAnimation();
        _tutDir.showHand(true);
        _invokeId = GlobalTimePlanner.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _startingHandDelay, handCycle, _startingHandDelay).id;
    }
}
