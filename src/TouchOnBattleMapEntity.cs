/// <summary>
/// Handles the interaction with any battlemap entity.
/// </summary>
public class TouchOnBattleMapEntity : TouchDelegate {
    /// <summary>
    /// Signature of the handlers told through OnBattleMapEntityChangedCell, after setGridPosition
    /// has moved the selected entity to a new cell.
    /// </summary>
    public delegate void BattleMapEntityChangedCell(BattleMapGameEntity entity);

    private BattleMap _prototypeGame;
    /// <summary>
    /// True while a touch that began on the selected entity, or on the building being created, may
    /// drag it. Reset at every touch begin and release, and returned by onTouchMoved so that a drag
    /// keeps the gesture.
    /// </summary>
    private bool _moveBuilding;
    /// <summary>
    /// The selected entity: the one that is dragged, blocked in the map, given GUI buttons and
    /// reported to the server. It is public and is also read through getBuildingSelect.
    /// </summary>
    public BattleMapGameEntity _battleMapEntitySelected;
    /// <summary>
    /// The candidate found under the latest touch by the hit tests. onTouchReleased either promotes
    /// it to _battleMapEntitySelected or clears it.
    /// </summary>
    private BattleMapGameEntity _battleMapEntity;

    /// <summary>
    /// World position where the gesture began; the hit tests and the nearest-entity comparison
    /// measure against it.
    /// </summary>
    private UnityEngine.Vector2 _worldPosClick;
    private UnityEngine.Vector2 _pivotOffset;
    /// <summary>
    /// Cell where the selected entity last stood at a buildable spot. It is recorded on selection
    /// and after a valid drop, and setBattleMapEntitySelection(false) puts the entity back there.
    /// </summary>
    private Point _lastPostitionValid;
    private BuildingManager _buildingManager;
    /// <summary>
    /// Coarse cell (hierarchy grid space) that the drag is measured from; each move step advances
    /// it, so every step applies only the newest delta.
    /// </summary>
    private Point _gridMovingReference;
    private bool _canBuild;
    private Point _auxPoint;
    private Map _map;
    /// <summary>
    /// True while the selected entity's footprint is blocked in the map. The first drag step
    /// unblocks it, and a valid drop or a deselection blocks it again; the flag keeps these calls
    /// paired.
    /// </summary>
    private bool _buildingSelBlockedInMap;
    /// <summary>
    /// Cached at init; while it is true, onTouchMoved returns false and nothing is dragged.
    /// </summary>
    private bool _isScouting;

    public event BattleMapEntityChangedCell OnBattleMapEntityChangedCell;

    /// <summary>
    /// Makes movingEntity collect and hide HUD elements once per drag rather than on every move
    /// step.
    /// </summary>
    private bool _alreadyMoving;
    /// <summary>
    /// HUD elements hidden during a drag, kept so that movingEntity(…, false) can show them again.
    /// </summary>
    private System.Collections.Generic.List<BHUD> _elementsToShow;
    public override void init ()
    {
        base.init ();
        _isScouting = SingletonMono<SceneManager>.Instance.isScout ();
        _prototypeGame = SingletonMono<BattleMap>.Instance;
        _buildingManager = Singleton<BuildingManager>.Instance;
        _map = _prototypeGame.map;
        _buildingSelBlockedInMap = true;

        if (_elementsToShow == null)
        {
            _elementsToShow = new System.Collections.Generic.List<BHUD>();
        }

        // Removing the handler before adding it keeps a single subscription when init runs more
        // than once.
        SingletonMono<SceneManager>.Instance.OnBattleMapSceneStartLoading -= onBattleMapChange;
        SingletonMono<SceneManager>.Instance.OnBattleMapSceneStartLoading += onBattleMapChange;
    }

    private void onBattleMapChange (IScene oldScene, IScene newScene)
    {
        // Entering the battle map scene clears any selection left over from before.
        if (newScene.getTID () == TID.TID_SCENE_BATTLEMAP) {
            setEntitySelect (null);
        }
    }

    /// <summary>
    /// Decides whether this touch starts a drag. caught is never set, so the method returns false
    /// and other delegates still receive the gesture.
    /// </summary>
    public override bool onTouchBegan (TouchData[] touch, TouchController.TouchState state, int numberTouches)
    {	
        _moveBuilding = false;
        bool caught = false;

        // A multi-touch gesture such as a pinch never starts a drag.
        if (numberTouches > 1) {
            return false;
        }

        _worldPosClick = UnityEngine.Camera.main.ScreenToWorldPoint (touch [0].position);

        // While a new building is being placed, only a touch on that building grabs it, and it
        // becomes the selection.
        if (state == TouchController.TouchState.CREATING_BUILDING) {
            if (checkClickInBattleMapEntity (Singleton<BuildingManager>.Instance.getCurrentBuilding ())) {
                _battleMapEntity = Singleton<BuildingManager>.Instance.getCurrentBuilding ();
                _battleMapEntitySelected = _battleMapEntity;
                _moveBuilding = true;
                // The drag reference uses the coarser hierarchy grid; onTouchMoved scales its
                // delta to fine cells with SMALL_TILE_PER_BIG_TILE.
                _gridMovingReference = _worldPosClick.worldSpaceToGridSpace (Constants.BATTLE_MAP_HRCHY_GRID_SPACE);

            }
        } else {
            // The hit test stores what was touched in _battleMapEntity. A drag starts only when
            // that is the entity already selected, or, for walls, when the touch lands on the
            // selected wall group.
            if (checkClickInBattleMapEntity (touch [0])) { //Is it a building or a enviorment
                if (_battleMapEntitySelected != null) { 
                    
                    // With a wall group selected, touching any wall of the group drags the whole
                    // group.
                    if (_wallsSelector != null) {
                        if (checkingEntities (_wallsSelector.getWallsSelectedGameEntities ())) {
                            _moveBuilding = true;
                            _gridMovingReference = _worldPosClick.worldSpaceToGridSpace (Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
                        }
                    } else if (_battleMapEntitySelected == _battleMapEntity) {				
                        // Only buildings and traps can be dragged; environment entities can be
                        // selected but not moved.
                        if (_battleMapEntitySelected.getCommonModel ().getTID ().isBuilding () || _battleMapEntitySelected.getCommonModel ().getTID ().isTrap ()) {
                            _moveBuilding = true;
                            _gridMovingReference = _worldPosClick.worldSpaceToGridSpace (Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
                        }
                    }
                }

            } else if (_battleMapEntity != null) {
                // A touch on empty ground forgets the candidate, so the release that follows
                // deselects.
                _battleMapEntity = null;
            }
        }
        return caught;
    }

    /// <summary>
    /// Wall group helper. checkWallSelector creates it only when the selected entity is a wall and
    /// clears it otherwise.
    /// </summary>
    MultipleWallsSelection _wallsSelector;

    public override bool onTouchMoved (TouchData[] touch, TouchController.TouchState state, int numberTouches)
    {	
        // Scouting blocks dragging, and so does an army camp as the current candidate. The check
        // reads _battleMapEntity, not the selection.
        if (_isScouting || (_battleMapEntity != null && _battleMapEntity.getCommonModel().getTID() == TID.TID_BUILDING_ARMY_CAMP)) {
            return false;
        }
        if (numberTouches > 1) {            
            return _moveBuilding;
        }
        
        if (_moveBuilding) {

            _auxPoint = UnityEngine.Camera.main.ScreenToWorldPoint (touch [0].position).worldSpaceToGridSpace (Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
            // Example: reference (10,4) and finger now on (11,4) give a delta of (1,0); the entity
            // then moves SMALL_TILE_PER_BIG_TILE fine cells in x.
            Point gridDelta = _auxPoint - _gridMovingReference;
            
            // Moves that stay inside the same coarse cell do nothing, so the entity steps one
            // coarse cell at a time.
            if (gridDelta.x != 0 || gridDelta.y != 0) {
                EffectManager.Instance.addEffectAndPlay ("Moving", 0, 0, 0);

                movingEntity (_battleMapEntitySelected, true);

                // The footprint is unblocked only on the first step, and only for entities that
                // are not pre-creating or that are upgrading.
                if (!_battleMapEntitySelected.getController().isPreCreating () || _battleMapEntitySelected.getController().isUpgrading ())
                if (_buildingSelBlockedInMap) {
                    _buildingSelBlockedInMap = false;
                    blockGrid (false);
                }
                // Switching to MOVING_BUILDING sends the next release down the drop path.
                SingletonMono<TouchController>.Instance.setState (TouchController.TouchState.MOVING_BUILDING);
                _gridMovingReference = _auxPoint;

                if (_wallsSelector != null) {                    
                    _canBuild = _wallsSelector.moveWalls (gridDelta);
                } else {
                    setGridPosition (_battleMapEntitySelected.getCell () + gridDelta * Constants.SMALL_TILE_PER_BIG_TILE);

                    // Buildability is checked after every step so the controller can show a valid
                    // or invalid placement while the entity is dragged.
                    _canBuild = _buildingManager.checkIfCanBuild (_battleMapEntitySelected);
                    _battleMapEntitySelected.getController ().setCanBuild (_canBuild);

                }

                if (SingletonMono<GUIManager>.Instance != null) {
                    SingletonMono<GUIManager>.Instance.hideButtons ();
                }
            }
        }
        return _moveBuilding;
    }
    
    /// <summary>
    /// Returns true only when a drop lands on an illegal spot, so the caller can give feedback.
    /// </summary>
    public override bool onTouchReleased (TouchData[] touch, TouchController.TouchState state, int numberTouches)
    {	
        _moveBuilding = false;
        
        bool playFeedbackSound = false;

        if (numberTouches > 1) {
            return _moveBuilding;
        }
        if (state == TouchController.TouchState.MOVING_BUILDING) {
            // Restores the state that was active before MOVING_BUILDING.
            SingletonMono<TouchController>.Instance.returnToLastState ();
            if (_wallsSelector != null) {
                _canBuild = _wallsSelector.moveWallsRelease ();
            } else {
                _canBuild = _buildingManager.checkIfCanBuild (_battleMapEntitySelected);
                _battleMapEntitySelected.getController ().setCanBuild (_canBuild);
            }

            if (_canBuild) {
                EffectManager.Instance.addEffectAndPlay (_battleMapEntitySelected.getCommonEffectModel ().getPlacingEffect (), 0, 0, 0);
                _lastPostitionValid = _battleMapEntitySelected.getCell ();
                // While a building is still being created, the footprint is not blocked here.
                if (!_buildingSelBlockedInMap && SingletonMono<TouchController>.Instance.getState() != TouchController.TouchState.CREATING_BUILDING) {
                    blockGrid (true);
                    _buildingSelBlockedInMap = true;

                    _battleMapEntitySelected.getController().getListeners().executeBuildingLeftInARightPositionListeners();

                }

                // Pre-creating entities are not reported. Others send their new cells: buildings
                // use the building-cells command, and any other TID uses the environment-center
                // command.
                if (!_battleMapEntitySelected.getController().isPreCreating()) {
                    Warlanders.Networking.CMD cmd = _battleMapEntitySelected.getCommonModel ().getTID ().isBuilding () ? Warlanders.Networking.CMD.UPDATE_BUILDINGS_CELLS : Warlanders.Networking.CMD.UPDATE_ENVIORMENT_CENTER;
                    SimpleJSON.JSONArray array = new SimpleJSON.JSONArray ();
                    SimpleJSON.JSONNode node;


                    if (_wallsSelector != null) {
                        // Each wall of the group becomes one entry holding its id and fine cell,
                        // e.g. [{"i":12,"x":40,"y":18}].
                        for (int i = _wallsSelector.getWallsSelected ().Count - 1; i >= 0; i--) {
                            node = SimpleJSON.JSONNode.Parse ("{}");
                            node ["i"].AsInt = _wallsSelector.getWallsSelected () [i].getID ();
                            node ["x"].AsInt = _wallsSelector.getWallsSelected () [i].getCell ().x;
                            node ["y"].AsInt = _wallsSelector.getWallsSelected () [i].getCell ().y;
                            array.Add (node);
                        }
                    } else {
                        node = SimpleJSON.JSONNode.Parse ("{}");
                        node ["i"].AsInt = _battleMapEntitySelected.getID ();
                        node ["x"].AsInt = _battleMapEntitySelected.getCell ().x;
                        node ["y"].AsInt = _battleMapEntitySelected.getCell ().y;
                        array.Add (node);
                    }

                    Warlanders.Networking.Client.sendCmd (cmd, new System.String[]{array.ToString ()});
                }
                if (SingletonMono<GUIManager>.Instance != null && !_battleMapEntitySelected.getController ().isPreCreating()) {
                    SingletonMono<GUIManager>.Instance.showButtons(_battleMapEntitySelected);
                }
                
                // Shows the HUD elements hidden at the start of the drag.
                movingEntity (_battleMapEntitySelected, false);
            } else {
                // An illegal drop leaves the entity where it was dropped, with the HUD still
                // hidden; the last valid cell is restored only when the entity is deselected.
                playFeedbackSound = true;
                EffectManager.Instance.addEffectAndPlay ("Illegal Position", 0, 0, 0);
            }
        } else if (state == TouchController.TouchState.CREATING_BUILDING) {
        } else if (state == TouchController.TouchState.MOVING || state == TouchController.TouchState.ZOOMING) {
            // After a pan or zoom the candidate is dropped, so the camera gesture changes no
            // selection.
            _battleMapEntity = null;
        } else {
            // A plain tap: restore any hidden HUD, then toggle or switch the selection.
            if (_battleMapEntitySelected != null) {
                if (_battleMapEntitySelected.getCommonModel ().getTID ().isBuilding () || _battleMapEntitySelected.getCommonModel ().getTID ().isTrap ()) {
                    movingEntity (_battleMapEntitySelected, false);
                }
            }
            if (_battleMapEntity != null) {
                if (_battleMapEntitySelected != null) {
                    // Tapping the selected entity again deselects it, unless a building is moving
                    // or being created.
                    if (_battleMapEntitySelected == _battleMapEntity) {	
                        if (SingletonMono<TouchController>.Instance.getState() != TouchController.TouchState.MOVING_BUILDING && SingletonMono<TouchController>.Instance.getState() != TouchController.TouchState.CREATING_BUILDING) {
                            setBattleMapEntitySelection (false);
                            _battleMapEntity = null;
                        }
                    } else {
                        // Tapping another entity deselects the old one first, which restores its
                        // position and blocking, and then selects the new one.
                        setBattleMapEntitySelection (false);
                        _battleMapEntitySelected = _battleMapEntity;
                        _battleMapEntity = null;
                        
                        // checkWallSelector must run after the selection field changes, because it
                        // builds the wall group from that field.
                        checkWallSelector ();
                        
                        setBattleMapEntitySelection (true);
                        
                        if (_battleMapEntitySelected != null) {
                            EffectManager.Instance.addEffectAndPlay (_battleMapEntitySelected.getCommonEffectModel ().getPickUpEffect (), 0, 0, 0);
                        }
                    }
                } else {
                    _battleMapEntitySelected = _battleMapEntity;
                    _battleMapEntity = null;
                    
                    checkWallSelector ();
                    
                    // The pick-up effect plays only when the controller accepts the selection.
                    if (setBattleMapEntitySelection (true)) {
                        if (!SingletonMono<SceneManager>.Instance.isScout ()) {
                            EffectManager.Instance.addEffectAndPlay (_battleMapEntitySelected.getCommonEffectModel ().getPickUpEffect (), 0, 0, 0);
                        } else {
                            EffectManager.Instance.addEffectAndPlay ("Scout Pick Up", 0, 0, 0);
                        }
                    }
                }
            } else {
                // A tap on empty ground deselects.
                if (_battleMapEntitySelected != null) {
                    setBattleMapEntitySelection (false);
                }
            }
        }

        return playFeedbackSound;
    }

    /// <summary>
    /// Keeps _wallsSelector in step with the selection. A new group is made when a wall becomes
    /// selected, unless the current group already starts at that wall; in every other case the
    /// group is cancelled and cleared.
    /// </summary>
    public void checkWallSelector()
    {
        if (_battleMapEntitySelected != null) {

            if (_wallsSelector == null || _wallsSelector.getFirtsWall() != _battleMapEntitySelected) {
                if (_battleMapEntitySelected.getCommonModel().getTID() == TID.TID_BUILDING_WALL) {
                    _wallsSelector = new MultipleWallsSelection(_battleMapEntitySelected as Wall);
                } else {
                    if (_wallsSelector != null) {
                        _wallsSelector.cancel();
                    }
                    _wallsSelector = null;
                }
            }
        } else {
            if (_wallsSelector != null) {
                _wallsSelector.cancel();
            }
            _wallsSelector = null;
        }
    }

    public bool checkClickInBattleMapEntity (TouchData touch)
    {
        // A 2D raycast on the Building layer is tried first, and its hit becomes the candidate;
        // otherwise the distance tests run over all entities.
        UnityEngine.Ray ray = UnityEngine.Camera.main.ScreenPointToRay (touch.position);

        UnityEngine.RaycastHit2D hit = UnityEngine.Physics2D.Raycast (ray.origin, ray.direction, 20f, 1 << UnityEngine.LayerMask.NameToLayer ("Building"));           
        if (hit.collider != null) {
            _battleMapEntity = hit.transform.GetComponentInParent<Building> ();
            return true;
        }
        System.Collections.Generic.IList<BattleMapGameEntity> bmEntities = BattleMapGameEntity.getAllEntities ();

        return checkingEntities (bmEntities);
    }

    /// <summary>
    /// Picks, among the entities whose ellipse contains the click, the one whose center is nearest
    /// to _worldPosClick, and stores it as the candidate.
    /// </summary>
    bool checkingEntities (System.Collections.Generic.IList<BattleMapGameEntity> bmEntities)
    {
        float distanceInSquare = float.MaxValue;	
        BattleMapGameEntity containerBuilding = null;
        
        bool isVillage = SingletonMono<SceneManager>.Instance.isVillage ();
        bool isScout = SingletonMono<SceneManager>.Instance.isScout();
        
        for (int i = 0; i < bmEntities.Count; i++) {
            
            BattleMapGameEntity entity = bmEntities [i];
            // Environment entities count only in the village, and only when they are interactable.
            if (entity.getCommonModel ().getTID ().isEnvirorment ()
                && (!isVillage || !(entity as EnvironmentEntity).envModel.Interactuable
                    )) {
                continue;
            }
            
            // While scouting, disabled traps cannot be picked.
            if (entity.getCommonModel().getTID().isTrap() && isScout && entity.isDisabled())
            {
                continue;
            }
            
            if (checkClickInBattleMapEntity (entity)) {
                UnityEngine.Vector2 pos = entity.getCenter ();		
                
                if (containerBuilding != null) { //if there are more than one building we are gonna catch the nearest one
                    // The selected entity replaces an earlier candidate whatever its distance. The
                    // distance is not updated, though, so a nearer entity met later can still
                    // replace it; the result depends on list order.
                    if (entity == _battleMapEntitySelected) { //if the entity touch is the entitySelect we are going to keep the entity selected instead of changing this
                        containerBuilding = _battleMapEntitySelected;
                    } else if ((_worldPosClick - pos).sqrMagnitude < distanceInSquare) {						
                        // Squared distances keep the same order as real ones: 3 and 4 compare as 9
                        // and 16.
                        distanceInSquare = (_worldPosClick - pos).sqrMagnitude;  //calculate distance in square avoiding sqrt
                        containerBuilding = entity;				
                    }
                } else {
                    distanceInSquare = (_worldPosClick - pos).sqrMagnitude;  //calculate distance in square avoiding sqrt
                    containerBuilding = entity;
                }
            }
        }

        if (containerBuilding != null) {
            _battleMapEntity = containerBuilding;
            return true;
        }

        return containerBuilding != null;
    }
    
    /// <summary>
    /// Tests whether the click's fine cell lies within an elliptic range around the entity's center
    /// cell. The radius comes from the entity's size and a per-type multiplier.
    /// </summary>
    private bool checkClickInBattleMapEntity (BattleMapGameEntity entity)
    {
        UnityEngine.Vector2 buildingPosition = entity.getCenter ();
        Point buildingPos = buildingPosition.worldSpaceToGridSpace (Constants.BATTLE_MAP_GRID_SPACE);
        Point clickPos = _worldPosClick.worldSpaceToGridSpace (Constants.BATTLE_MAP_GRID_SPACE);
        
        float distance;
        float multiplier = 1f;

        // The army camp's radius is shrunk, walls and traps get a larger one, and wide environment
        // entities (width 20 or more) a smaller one.
        if (entity.getCommonModel ().getTID () == TID.TID_BUILDING_ARMY_CAMP) {
            multiplier = 0.85f;
        } else if (entity.getCommonModel().getTID() == TID.TID_BUILDING_WALL
            || entity.getCommonModel().getTID().isTrap()) { // Walls are easy to make problems clicking on walls after placed
            multiplier = 1.75f;
        } else if (entity.getCommonModel ().getTID ().isEnvirorment ()) {         // The environment clicks makes some problems to the tents
            if (entity.getWidth() >= 20) {
                multiplier = 0.75f;
            }
        }

        // Example: width 6, height 4 gives 0.6·6·0.5 + 4·0.5 = 3.8; as a wall, ×1.75 gives 6.65,
        // and the int cast below truncates it to 6 cells.
        distance = (0.6f * entity.getWidth() * 0.5f + entity.getHeight() * 0.5f);
        distance *= multiplier;
        return TileUtils.insideRangeEllipse (buildingPos, 0, 0, clickPos, 0, 0, (int)distance);
    }
    
    /// <summary>
    /// Deselects without needing to know what is selected; nothing happens when nothing is
    /// selected.
    /// </summary>
    public void unselectAll ()
    {
        if (_battleMapEntitySelected != null) {
            setBattleMapEntitySelection (false);
        }
    }

    /// <summary>
    /// Marks the footprint as blocked and rebuilds the battle map's spawn protection area.
    /// </summary>
    public void onEntityTick()
    {
        _buildingSelBlockedInMap = true;

        SingletonMono<BattleMap>.Instance.recreateSpawnProtectionArea();
    }

    /// <summary>
    /// A wall group blocks or unblocks all its walls. A single entity that is blocked also tells
    /// the workers manager it moved and rebuilds spawn protection; unblocking only clears the map.
    /// </summary>
    public void blockGrid (bool block)
    {
        if (_wallsSelector != null) {
            _wallsSelector.blockGrid (block);
        } else if (block) {

            _buildingManager.getWorkersManager().entityMoved(_battleMapEntitySelected);
            
            _map.blockFromCenter (_battleMapEntitySelected, true);
            SingletonMono<BattleMap>.Instance.recreateSpawnProtectionArea();
        } else {
            _map.unblockFromCenter (_battleMapEntitySelected, true);			
        }
    }

	/// <summary>
	/// Order matters: the cell first, then the world position derived from it, then the center,
	/// then the listeners, who see the final state.
	/// </summary>
	public void setGridPosition(Point gridPosition)
	{
		_battleMapEntitySelected.setCell(gridPosition);
        // An entity whose position update throws keeps its old world position but still gets the
        // new cell and center.
        try {
		    _battleMapEntitySelected.updatePosFromCell(Constants.BATTLE_MAP_GRID_SPACE);
        } catch (System.Exception)
        {
            // Some environment entities can't be set, but just dont update the pos and go ahead.
        }
		_battleMapEntitySelected.updateCenter();
        if(OnBattleMapEntityChangedCell != null) {
            OnBattleMapEntityChangedCell(_battleMapEntitySelected);
        }

	}
    
    /// <summary>
    /// Applies or removes the selection and returns true only when a selection was applied. If the
    /// controller refuses the selection, it is forced off and handled as a deselection with
    /// deselected set, which skips restoring the position.
    /// </summary>
    public bool setBattleMapEntitySelection (bool select)
    {
        
        bool deselected = false;
        
        if (_battleMapEntitySelected == null) {
            return false;
        }

        // The shared name and level texts are hidden before deselecting.
        if (!select && SingletonMono<GUIManager>.Instance != null) {
            SingletonMono<GUIManager>.Instance.showSharedNameText (_battleMapEntitySelected, false);
            SingletonMono<GUIManager>.Instance.showSharedLevelText (_battleMapEntitySelected, false);
        }
        
        if (!_battleMapEntitySelected.getController().setSelected (select)) {
            _battleMapEntitySelected.getController().setSelected (false);
            select = false;
            deselected = true;
        }

        if (select) {
            // Recorded so that a later illegal drop can be undone on deselection.
            _lastPostitionValid = _battleMapEntitySelected.getCell ();
            
            if (SingletonMono<SceneManager>.Instance.isVillage () && SingletonMono<GUIManager>.Instance != null) {
                SingletonMono<GUIManager>.Instance.setEntity (_battleMapEntitySelected);
                SingletonMono<GUIManager>.Instance.setModel (_battleMapEntitySelected.getCommonModel ());
                SingletonMono<GUIManager>.Instance.showSharedNameText (_battleMapEntitySelected, true);
                SingletonMono<GUIManager>.Instance.showSharedLevelText (_battleMapEntitySelected, true);

                if (_battleMapEntitySelected.getCommonModel().getTID().isBuilding()) {
                    SingletonMono<GUIManager>.Instance.showSharedBuildingMoveArrow(_battleMapEntitySelected, true);
                }
            }

            if (! _battleMapEntitySelected.getController().isPreCreating() && SingletonMono<GUIManager>.Instance != null) {
                SingletonMono<GUIManager>.Instance.showButtons (_battleMapEntitySelected);
            }

            return true;
            
        } else {
            if (_wallsSelector != null) {
                // The wall group receives the offset from the current cell back to the last valid
                // one: last valid (10,10) and now (12,10) give (-2,0).
                _canBuild = _wallsSelector.finishMovementAndRotation (deselected, _lastPostitionValid - _battleMapEntitySelected.getCell ());
            } else {
                //Durty but neccesary, when we move the building we where lowering the z plane. Now when we stop aniamtion or when we are going to animate. 
                //We reset the Z component to 0 here. Now buildings are waiting to ahve this value here.
                UnityEngine.Transform t = _battleMapEntitySelected.transform;
                t.setZ(0);



                // Unless the controller refused the selection, the entity returns to its last
                // valid cell and its footprint is blocked again.
                if (!deselected) {
                    setGridPosition (_lastPostitionValid);

                    _battleMapEntitySelected.updateCenter();

                    if (!_buildingSelBlockedInMap) {
                        blockGrid (true);                        
                        _buildingSelBlockedInMap = true;
                    }
                }
                if (_battleMapEntitySelected.getCommonModel().getTID().isBuilding() ||
                    _battleMapEntitySelected.getCommonModel().getTID().isTrap()) {
                    // Refreshes the controller's can-build flag at the restored cell.
                    _canBuild = _buildingManager.checkIfCanBuild (_battleMapEntitySelected);
                    _battleMapEntitySelected.getController().setCanBuild (_canBuild);
                }
            }

            if (SingletonMono<GUIManager>.Instance != null) {
                SingletonMono<GUIManager>.Instance.hideButtons ();
                SingletonMono<GUIManager>.Instance.showSharedBuildingMoveArrow(_battleMapEntitySelected, false);
            }
            // Clearing the selection before checkWallSelector makes it cancel any wall group.
            _battleMapEntitySelected = null;
            checkWallSelector ();
            return false;
        }
    }
    
    
    
    /// <summary>
    /// Replaces the selection. Passing null only deselects, because setBattleMapEntitySelection
    /// returns at once when nothing is selected.
    /// </summary>
    public void setEntitySelect (BattleMapGameEntity entity)
    {
        if (_battleMapEntitySelected != null)
            setBattleMapEntitySelection (false);
        _battleMapEntitySelected = entity;
        setBattleMapEntitySelection (true);
    }
    
    public BattleMapGameEntity getBuildingSelect ()
    {
        return _battleMapEntitySelected;
    }
    
    /// <summary>
    /// With moving true, the first call of a drag hides the visible HUD bars of all other buildings
    /// and the visible shared upgrade bars, and remembers them. With false, they are shown again
    /// and the list is emptied.
    /// </summary>
    public void movingEntity (BattleMapGameEntity entitySel, bool moving)
    {
        if (moving) {
            if (!_alreadyMoving) {
                _alreadyMoving = true;
                _elementsToShow.Clear ();

                string tag;

                System.Collections.Generic.IList<Building> buildings = SingletonMono<BattleMap>.Instance.getAllBuidings ();
                foreach (Building building in buildings) {

                    // The dragged entity's own bars stay visible; entities are matched by ID.
                    if (entitySel.getID () == building.getID ()) continue;

                    BHUD[] bars = building.GetComponentsInChildren<BHUD> ();
                    foreach (BHUD bar in bars) {

                        if (bar.isVisible ()) {
                            tag = bar.name.ToLower();
                            // A visible bar whose lowercase name matches the first pair of
                            // substrings is hidden only if it also matches the second pair; every
                            // other visible bar is hidden.
                            if (tag.Contains("rodu") || tag.Contains("stora"))
                            {
                                if (tag.Contains("tra") || tag.Contains("storagefu"))
                                {
                                    _elementsToShow.Add(bar);
                                    bar.hide();
                                }
                            }

                            else {
                            _elementsToShow.Add (bar);
                            bar.hide ();
                        }
                    }
                }
                }

                if (SingletonMono<GUIManager>.Instance != null) {
                    System.Collections.Generic.IList<BHUDUpgradeBarParent> sharedUpgradeBar = SingletonMono<GUIManager>.Instance.getAllSharedUpgradeBar ();
                    foreach (BHUDUpgradeBarParent sB in sharedUpgradeBar) {
                        if (sB.isVisible ()) {
                            _elementsToShow.Add (sB);
                            sB.hide ();
                        }
                    }
                }
            }
        } else {
            foreach (BHUD bar in _elementsToShow) {
                // Entries that are null are skipped; for Unity objects this includes ones
                // destroyed during the drag.
                if (bar != null) {
                    bar.show ();
                }
            }
            _elementsToShow.Clear ();

            _alreadyMoving = false;
        }
    }

    public MultipleWallsSelection getWallsSelection ()
    {
        return _wallsSelector;
    }

    /// <summary>
    /// Lets other code mark the selected entity's footprint as blocked or unblocked, which changes
    /// whether a drag or drop calls blockGrid.
    /// </summary>
    public void setBuildingSelBlockedInMap (bool blocked)
    {
        _buildingSelBlockedInMap = blocked;
    }
}
