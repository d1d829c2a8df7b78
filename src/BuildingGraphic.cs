/*
 * Draws a battle-map entity's main sprite, with an optional storage overlay and crystal overlay,
 * as a MonoBehaviour. init attaches handlers to the entity's listener object, choosing them by the
 * scene mode and by whether the entity is a building or a trap. Those handlers then drive the
 * selection animation, the sorting layer during placement, and the sprite swap after an upgrade.
 * Selection animations run as Cocos2D actions; clearing them restores the color, the scale and the
 * position saved in _originalLocalPos. The scene-load subscription made in Awake and the listeners
 * added in init are both removed in OnDestroy.
 */
using Cocos2D;
using GarnoVik.Loading;
using UnityEngine;

public class BuildingGraphic : MonoBehaviour {
    protected BattleMapGameEntity _battleMapEntity;
    protected SpriteRenderer _spriteRender;

    /// <summary>
    /// Set when an upgrade starts. It is cleared on a village reload once the building is no longer
    /// upgrading or being created.
    /// </summary>
    protected bool _showingConstructionPost;
    /// <summary>
    /// Last selection state that was applied, so repeated notifications with the same value do
    /// nothing.
    /// </summary>
    protected bool _oldSelected;

    /// <summary>
    /// Resting local position that removeActionFrom restores after the bounce animation.
    /// </summary>
    protected Vector3 _originalLocalPos;

    protected SpriteRenderer cristalSpRenderer = null;
    protected SpriteRenderer storageSpRenderer = null;

    protected Color _defaultColor = Color.white;

    private void Awake() {
        SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += OnLoadBattleMap;
    }

    /// <summary>
    /// In village or scout mode every entity follows selection, and buildings and traps also follow
    /// upgrades, position and placement validity. In attack or replay mode only the upgrade start
    /// and finish handlers are added, and only for buildings and traps. The resting position is
    /// captured at the end of the method.
    /// </summary>
    public virtual void init(BattleMapGameEntity bmEntity) {
        _spriteRender = GetComponent<SpriteRenderer>();
        _battleMapEntity = bmEntity;
        var TID = bmEntity.getCommonModel().getTID();
        bool isBuildingOrTrap = TIDExtensions.isBuilding(TID) || TIDExtensions.isTrap(TID);
        if (SingletonMono<SceneManager>.Instance.isVillage() || SingletonMono<SceneManager>.Instance.isScout()) {
            bmEntity.getListenersInterface().addSelectedListener(setSelected, 1);
            if (isBuildingOrTrap) {
                bmEntity.getListenersInterface().addFinishUpgradeListener(finishUpgrade);
                bmEntity.getListenersInterface().addBuildingLeftInARightPositionListener(checkLayer, 1);
                bmEntity.getListenersInterface().addCanBuildListener(canBuildHandler, 1);
                bmEntity.getListenersInterface().addStartUpgradeListener(startUpgrade);
                // The selected listener fires only on later changes, so an entity that is already
                // selected gets its animation started here.
                if (bmEntity.getController().isSelected()) {
                    setSelected(true);
                }
                // Resource buildings other than the three excluded TIDs must have a "StorageImage"
                // child. Without one, GetComponent is called on a null transform and throws.
                if (TIDExtensions.isBuildingResource(TID)) {
                    if (TID != global::TID.TID_BUILDING_TOWN_HALL && TID != global::TID.TID_BUILDING_MANA_STORAGE && TID != global::TID.TID_BUILDING_ARMY_CAMP) {
                        storageSpRenderer = transform.Find("StorageImage").GetComponent<SpriteRenderer>();
                    }
                }
                if (TID == global::TID.TID_BUILDING_MANA_CHARGE_TOWER) {
                    cristalSpRenderer = transform.Search("MCSprite").GetComponent<SpriteRenderer>();
                }
            }
        }
        else if (SingletonMono<SceneManager>.Instance.isAttackOrReplay()) {
            if (isBuildingOrTrap) {
                bmEntity.getListenersInterface().addStartUpgradeListener(startUpgrade);
                bmEntity.getListenersInterface().addFinishUpgradeListener(finishUpgrade);
            }
            // In attack or replay mode this storage lookup is not limited to buildings and traps.
            if (TIDExtensions.isBuildingResource(TID)) {
                if (TID != global::TID.TID_BUILDING_TOWN_HALL && TID != global::TID.TID_BUILDING_MANA_STORAGE && TID != global::TID.TID_BUILDING_ARMY_CAMP) {
                    storageSpRenderer = transform.Find("StorageImage").GetComponent<SpriteRenderer>();
                }
            }
        }
        _originalLocalPos = transform.localPosition;
    }
    public void setBattleMapEntity(BattleMapGameEntity entity) {
        _battleMapEntity = entity;
    }
    public void setDefaultColor(Color dfc) {
        _defaultColor = dfc;
    }

    private void startUpgrade() {
        _showingConstructionPost = true;
    }
    /// <summary>
    /// Moves the sprite and its construction posts to the "ItemsGUI" layer while placement is
    /// invalid or the building is being dragged, and to "Items" otherwise. It always returns true,
    /// so it never stops the rest of the can-build chain in executeCanBuildListeners.
    /// </summary>
    private bool canBuildHandler(bool canBuild) {
        if (!canBuild || SingletonMono<TouchController>.Instance.getState() == TouchController.TouchState.MOVING_BUILDING) {
            setLayeringName("ItemsGUI");
            SwapLayerAndOrder.setLayerAndOrderRecursive(_battleMapEntity.transform.Search("ConstructingPosts"), "ItemsGUI");
        } else {
            setLayeringName("Items");
            SwapLayerAndOrder.setLayerAndOrderRecursive(_battleMapEntity.transform.Search("ConstructingPosts"), "Items");
        }
        return true;
    }

    /// <summary>
    /// Does something only in the village, and only while the construction-post flag is set.
    /// </summary>
    public void OnLoadBattleMap() {
        if (SingletonMono<SceneManager>.Instance.isVillage()) {
            if (!_showingConstructionPost) {
                return;
            }
            if (_battleMapEntity != null &&
            TIDExtensions.isBuilding(_battleMapEntity.getCommonModel().getTID()) &&
                _battleMapEntity.getController() != null &&
                !_battleMapEntity.getController().isUpgrading() &&
                !_battleMapEntity.getController().isCreating()
            ) {
                _showingConstructionPost = false;
            }
        }
    }

    /// <summary>
    /// Walls skip the same-state early return, so selecting an already selected wall restarts its
    /// animation. Returning true lets executeSelectedListeners go on to the next listener.
    /// </summary>
    public virtual bool setSelected(bool selected) {
        if (_battleMapEntity.getCommonModel().getTID() != TID.TID_BUILDING_WALL && _oldSelected == selected) {
            return true;
        }
        if (selected) {
            var selectSequence = ActionAnimLibrary.selectUpDownAction();
            var selectLDAction = ActionAnimLibrary.selectLightDarkAction();
            var selectScaleUD = ActionAnimLibrary.selectScaleUpDownAction();

            addActionTo(_spriteRender, selectSequence, selectScaleUD, selectLDAction);
        } else {
            removeActionFrom(_spriteRender);
            // Keeps the boosted animation running on a boosted entity after the selection actions
            // are cleared.
            if (_battleMapEntity.isSubStateActive(BattleMapGameEntity.SubState.boosted)) {
                _battleMapEntity.getAnimSys().addAction(AnimatorSystem.ActionFlags.Boosted, 0f);
            }
        }
        _oldSelected = selected;
        return true;
    }

    /// <summary>
    /// Clears any running actions first so the new ones do not stack. The bounce and scale actions
    /// act on the transform, and the light/dark action acts on the renderer itself.
    /// </summary>
    protected void addActionTo(SpriteRenderer sp, CCAction upDownSeq, CCAction scaleUpDown, CCAction blackWhite) {
        if (CCActionManager.Instance.NumberOfRunningActionsInTarget(sp) > 0 || CCActionManager.Instance.NumberOfRunningActionsInTarget(sp.transform) > 0) {
            removeActionFrom(sp);
        }
        var spT = sp.transform;

        CCActionManager.Instance.AddAction(upDownSeq, spT, false);
        CCActionManager.Instance.AddAction(scaleUpDown, spT, false);
        CCActionManager.Instance.AddAction(blackWhite, sp, false);
    }

    /// <summary>
    /// Resets the color to white rather than to _defaultColor. The position reset goes through the
    /// virtual setOriginalPos, so subclasses can also restore their extra sprites.
    /// </summary>
    protected void removeActionFrom(SpriteRenderer sp, float defaultScale = 1) {
        var sampleT = sp.transform;
        CCActionManager.Instance.RemoveAllActionsFromTarget(sp);
        CCActionManager.Instance.RemoveAllActionsFromTarget(sampleT);

        sp.color = Color.white;
        CSTransform.setLocalScaleXY(sampleT, defaultScale);
        // restore local pos
        setOriginalPos(_originalLocalPos);
    }

    protected virtual void setOriginalPos(Vector3 localPos) {
        transform.localPosition = localPos;
    }
    public void checkLayer() {
        setLayeringName("Items");
    }

    /// <summary>
    /// On success, reloads the sprite from the model's export name, which gives the sprite for the
    /// model's current data. A failed upgrade keeps the current sprite.
    /// </summary>
    public virtual void finishUpgrade(bool ok) {
        if (ok) {
            var currentEntity = _battleMapEntity;
            Sprite sprite = SpriteCache<GarnoVikSpriteCache>.Instance.spriteFrameByName(currentEntity.getCommonModel().getExportName(), currentEntity.getCommonModel().getExportNameBase());
            setGraphic(sprite);
        }
    }

    public virtual void setRepairGraphic() {
        var currentEntity = _battleMapEntity;
        Sprite sprite = SpriteCache<GarnoVikSpriteCache>.Instance.spriteFrameByName(((BuildingModel)currentEntity.getCommonModel()).HalfDestroyedImg, currentEntity.getCommonModel().getExportNameBase());
        setGraphic(sprite);
    }

    /// <summary>
    /// The storage overlay's layer is left unchanged here; only the crystal overlay follows the
    /// main sprite.
    /// </summary>
    public virtual void setLayeringName(string layer) {
        _spriteRender.sortingLayerName = layer;
        if (cristalSpRenderer != null) cristalSpRenderer.sortingLayerName = layer;
    }
    public virtual void setSoringOrder(int order) {
        int oldOrder = _spriteRender.sortingOrder;
        _spriteRender.sortingOrder = order;
        // The storage overlay is always drawn one step above the main sprite.
        if (storageSpRenderer != null) {
            storageSpRenderer.sortingOrder = order + 1;
        }
        if (cristalSpRenderer != null) {
            // Keeps the crystal at the same gap from the base sprite it had before, e.g. base 10
            // with crystal at 8 gives dif -2, so a new order of 20 puts the crystal at 18.
            int curResOrder = cristalSpRenderer.sortingOrder;
            int dif = curResOrder - oldOrder;
            cristalSpRenderer.sortingOrder = order + dif;
        }
    }

    /// <summary>
    /// The destroyed sprite always comes from the "textures/buildings" folder. It moves to the
    /// "BuildingGround" layer so it is drawn with the ground.
    /// </summary>
    public virtual void setDestroyedGraphic() {
        Sprite sprite = SpriteCache<GarnoVikSpriteCache>.Instance.spriteFrameByName(_battleMapEntity.getCommonModel().getExportNameDestroyed(), "textures/buildings");
        _spriteRender.sprite = sprite;
        setLayeringName("BuildingGround");
    }

    /// <summary>
    /// Lets setGraphic work before init has run. In that case the renderer is fetched here and its
    /// current color becomes the default.
    /// </summary>
    public virtual void setGraphic(Sprite sprite) {
        if (_spriteRender == null) {
            _spriteRender = GetComponent<SpriteRenderer>();
            _defaultColor = _spriteRender.color;
        }
        _spriteRender.sprite = sprite;
    }

    /// <summary>
    /// Mirrors the registrations made in init. Removing a handler that was never added, as happens
    /// in attack mode, simply leaves the list as it is.
    /// </summary>
    public void removeListeners() {
        if (_battleMapEntity != null && _battleMapEntity.getController() != null) {
            _battleMapEntity.getListenersInterface().removeSelectedListener(setSelected);
            if (TIDExtensions.isBuilding(_battleMapEntity.getCommonModel().getTID()) ||
                TIDExtensions.isTrap(_battleMapEntity.getCommonModel().getTID())) {
                _battleMapEntity.getListenersInterface().removeFinishUpgradeListener(finishUpgrade);
                _battleMapEntity.getListenersInterface().removeBuildingLeftInARightPositionListener(checkLayer);
                _battleMapEntity.getListenersInterface().removeCanBuildListener(canBuildHandler);
                _battleMapEntity.getListenersInterface().removeStartUpgradeListener(startUpgrade);
            }
        }
    }
    protected virtual void OnDestroy() {
        // Cleanup is skipped while the game is reloading or the application is quitting.
        if (StartGameFlow.reLoading || GameApplication.quitting) {
            return;
        }
        if (_oldSelected)
            removeActionFrom(_spriteRender);

        removeListeners();

        SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= OnLoadBattleMap;
    }

    public BattleMapGameEntity getEntity() {
        return _battleMapEntity;
    }

    /// <summary>
    /// Stores the offset from the entity's world position as the resting position, so later resets
    /// return to this spot. With the entity at (10, 5, 0) and finalPos at (10, 7, 0), the stored
    /// value is (0, 2, 0).
    /// </summary>
    public virtual void setPosition(Vector3 finalPos) {
        _originalLocalPos = finalPos - _battleMapEntity.transform.position;
        _spriteRender.transform.position = finalPos;
    }
}
