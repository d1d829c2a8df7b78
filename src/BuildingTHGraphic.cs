/*
 * Town-hall version of the building graphic that also manages three honor decoration sprites.
 * Their animation, sorting order, layer and resting positions are kept in step with the main
 * sprite. A change in the town hall's life count re-applies the honor setup and switches between
 * the normal sprite and the repair sprite. The life-change subscription is added in init and
 * removed in OnDestroy.
 */
using Cocos2D;
using System.Collections.Generic;
using UnityEngine;
using GarnoVik.Loading;

public class BuildingTHGraphic : BuildingGraphic {

    public SpriteRenderer _honorTHDecMiddleSprite;
    public SpriteRenderer _honorTHDecBackSprite;
    public SpriteRenderer _honorTHDecTopSprite;
    /// <summary>
    /// Resting local positions of the decorations, stored in the order middle, back, top, which is
    /// the order setOriginalPos reads them.
    /// </summary>
    List<Vector3> _decLocalsPos;

    int _lastLifes;

    /// <summary>
    /// The decorations are looked up before base.init, because base.init can call the overridden
    /// setSelected, and that method uses them.
    /// </summary>
    public override void init(BattleMapGameEntity entity) {
        _honorTHDecMiddleSprite = entity.transform.Search<SpriteRenderer>("HonorTHDecMiddleSprite");
        _honorTHDecBackSprite = entity.transform.Search<SpriteRenderer>("HonorTHDecBackSprite");
        _honorTHDecTopSprite = entity.transform.Search<SpriteRenderer>("HonorTHDecTopSprite");
        base.init(entity);

        _decLocalsPos = new List<Vector3>();
        _decLocalsPos.Add(_honorTHDecMiddleSprite.transform.localPosition);
        _decLocalsPos.Add(_honorTHDecBackSprite.transform.localPosition);
        _decLocalsPos.Add(_honorTHDecTopSprite.transform.localPosition);
        setupHonor();
        ((TownHall)entity).onChangeLifes += onChangeLifes;
    }

    /// <summary>
    /// Only a change in the current life count has an effect; maxLifes is not read. _lastLifes
    /// starts at 0.
    /// </summary>
    private void onChangeLifes(int currentLifes, int maxLifes) {
        if(_lastLifes != currentLifes) {
            _lastLifes = currentLifes;
            setupHonor();
            checkLifeGraphic();
        }
    }

    /// <summary>
    /// At full lives the normal sprite is reloaded through finishUpgrade(true); otherwise the
    /// half-destroyed repair sprite is shown.
    /// </summary>
    private void checkLifeGraphic() {
        if (((TownHall)_battleMapEntity).isFullLifes()) {
            finishUpgrade(ok: true);
        } else {
            setRepairGraphic();
        }
    }

    public override bool setSelected(bool selected) {
        if (_oldSelected == selected) {
            return true;
        }
        if (selected) {
            var selectSequence = ActionAnimLibrary.selectUpDownAction();
            var selectLDAction = ActionAnimLibrary.selectLightDarkAction();
            var selectScaleUD = ActionAnimLibrary.selectScaleUpDownAction();

            if (_honorTHDecMiddleSprite.enabled) {
                addActionTo(_honorTHDecMiddleSprite, selectSequence, selectScaleUD, selectLDAction);
            }
            if (_honorTHDecBackSprite.enabled) {
                // The middle sprite gets the original actions, and the back and top sprites get
                // copies, so each target runs its own action instance.
                addActionTo(_honorTHDecBackSprite, selectSequence.Copy(), selectScaleUD.Copy(), selectLDAction.Copy());
            }
            if (_honorTHDecTopSprite.enabled) {
                addActionTo(_honorTHDecTopSprite, selectSequence.Copy(), selectScaleUD.Copy(), selectLDAction.Copy());
            }
        } else {
            if (_honorTHDecMiddleSprite.enabled) {
                removeActionFrom(_honorTHDecMiddleSprite);
            }
            if (_honorTHDecBackSprite.enabled) {
                removeActionFrom(_honorTHDecBackSprite);
            }
            if (_honorTHDecTopSprite.enabled) {
                removeActionFrom(_honorTHDecTopSprite);
            }
        }

        // The base call handles the main sprite and updates _oldSelected.
        return base.setSelected(selected);
    }

    /// <summary>
    /// Reads the honor value of the player who owns the current battle map. The decorations are set
    /// up only while the town hall is at full lives.
    /// </summary>
    public void setupHonor()
    {
        int honor;
            honor = Singleton<DataPersistent>.Instance.getPlayerOfTheBattleMap().getPlayerInfo().getHonor();
        
        if (!((TownHall)_battleMapEntity).isFullLifes()) {
            return;
        }
        BuildingExtensions.setupHonor(honor, _honorTHDecMiddleSprite, _honorTHDecBackSprite, _honorTHDecTopSprite);
    }

    protected override void setOriginalPos(Vector3 localPos) {
        base.setOriginalPos(localPos);
        _honorTHDecMiddleSprite.transform.localPosition = _decLocalsPos[0];
        _honorTHDecBackSprite.transform.localPosition = _decLocalsPos[1];
        _honorTHDecTopSprite.transform.localPosition = _decLocalsPos[2];
    }

    /// <summary>
    /// Keeps the middle and top decorations one step above the main sprite and the back decoration
    /// one step below it. For example, an order of 20 gives back 19 and middle and top 21.
    /// </summary>
    public override void setSoringOrder(int order) {
        base.setSoringOrder(order);
        if (_honorTHDecMiddleSprite.enabled) {
            _honorTHDecMiddleSprite.sortingOrder = order + 1;
        }
        if (_honorTHDecBackSprite.enabled) {
            _honorTHDecBackSprite.sortingOrder = order - 1;
        }
        if (_honorTHDecTopSprite.enabled) {
            _honorTHDecTopSprite.sortingOrder = order + 1;
        }
    }

    public override void setLayeringName(string layer) {
        base.setLayeringName(layer);
        if (_honorTHDecMiddleSprite.enabled) {
            _honorTHDecMiddleSprite.sortingLayerName = layer;
        }
        if (_honorTHDecBackSprite.enabled) {
            _honorTHDecBackSprite.sortingLayerName = layer;
        }
        if (_honorTHDecTopSprite.enabled) {
            _honorTHDecTopSprite.sortingLayerName = layer;
        }
    }

    /// <summary>
    /// The destroyed town hall shows no decorations.
    /// </summary>
    public override void setDestroyedGraphic() {
        base.setDestroyedGraphic();
        _honorTHDecTopSprite.enabled
            = _honorTHDecBackSprite.enabled
            = _honorTHDecMiddleSprite.enabled
            = false;
    }

    protected override void OnDestroy() {
        if (StartGameFlow.reLoading || GameApplication.quitting) {
            return;
        }
        if (_oldSelected) {
            if (_honorTHDecMiddleSprite.enabled) removeActionFrom(_honorTHDecMiddleSprite); if (_honorTHDecBackSprite.enabled) removeActionFrom(_honorTHDecBackSprite);
            if (_honorTHDecTopSprite.enabled) removeActionFrom(_honorTHDecTopSprite);
        }
        ((TownHall)_battleMapEntity).onChangeLifes -= onChangeLifes;
		base.OnDestroy();
    }

    public override void setPosition(Vector3 finalPos)
    {
        base.setPosition(finalPos);
        // Puts the first child at local x 0 and at the negative of this object's local y, so a
        // local y of 2 places it at -2.
        CSTransform.setLocalPosition(transform.GetChild(0), 0, -transform.localPosition.y);
    }
}
