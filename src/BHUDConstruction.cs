/*
 * Draws accept and decline buttons above a building being placed. init binds each button's click
 * to this component's handlers. setupWith attaches the HUD to an entity, positions it and enables
 * the buttons, or else detaches and hides it. While the entity is pre-creating in the
 * building-creation touch state, a can-build listener greys out and disables accept whenever
 * placement is invalid. Accept asks the building manager to add the current entity; decline hides
 * the shared confirmation and move-arrow widgets, then deletes it.
 */
using UnityEngine;
using UnityEngine.UI;
using GarnoVik.Loading;


public class BHUDConstruction : BHUD
{
    public override void init()
    {
        Button acceptButton = transform.FindChild("ConstructionAcceptSprite").GetComponent<Button>();
        Button declineButton = transform.FindChild("ConstructionDeclineSprite").GetComponent<Button>();

        // Clearing the old listeners, then assigning fresh event objects, leaves each button with
        // a single click handler however often init runs.
        acceptButton.onClick.RemoveAllListeners();
        declineButton.onClick.RemoveAllListeners();

        Button.ButtonClickedEvent buttonEvent = new Button.ButtonClickedEvent();
        buttonEvent.AddListener(clickOnAcceptButton);
        acceptButton.onClick = buttonEvent;

        buttonEvent = new Button.ButtonClickedEvent();
        buttonEvent.AddListener(clickOnDeclineButton);
        declineButton.onClick = buttonEvent;
    }

    public void setupWith(BattleMapGameEntity battleMapEntity, bool selected)
    {
        _bmEntity = battleMapEntity;
        if (selected)
        {
            setPositionInMiddleTop();
            // The buttons disabled by a previous accept or decline are switched back on here.
            this.registerAllListeners();
            setEnableButtons(true);
        }
        else
        {
            this.unRegisterAllListeners();
            this.hide();
        }
    }

    protected override void registerAllListeners()
    {
        // The can-build listener is added only while the entity is pre-creating and the touch
        // state is creating a building.
        if (_bmEntity.getController().isPreCreating() && SingletonMono<TouchController>.Instance.getState() == TouchController.TouchState.CREATING_BUILDING)
        {
            _bmEntity.getListenersInterface().addCanBuildListener(updateCanBuild, 1);
        }

        // Turning the GameObject off and on makes Unity run OnDisable and OnEnable for it and its
        // children.
        gameObject.SetActive(false);
        gameObject.SetActive(true);
    }

    public override void unRegisterAllListeners()
    {
        base.unRegisterAllListeners();
        if (_bmEntity != null)
        {
            _bmEntity.getListenersInterface().removeCanBuildListener(updateCanBuild);
        }
    }

    public override void setPositionInMiddleTop()
    {
        Point size = _bmEntity.getCommonModel().getTotalSize();
        float x = _bmEntity.getCenter().x;
        // The y offset is the building's height in tiles times 0.5 times 0.16375 times 0.5, plus
        // _offsetYPosition; a height of 4 gives 4 × 0.5 × 0.16375 × 0.5 ≈ 0.164 above the center.
        float y = _bmEntity.getCenter().y + size.y * 0.5f * 0.16375f * 0.5f + _offsetYPosition;
        CSTransform.setPosition(transform, x, y);
    }

    /// <summary>
    /// Called with each can-build result. It repositions first so the buttons stay over the
    /// building as it moves, and returns true in every path.
    /// </summary>
    private bool updateCanBuild(bool canBuild)
    {
        if (_bmEntity == null)
        {
            setupWith(null, false);
            return true;
        }

        setPositionInMiddleTop();
        // Colors change only while the entity is pre-creating or the touch state is creating a
        // building; otherwise only the position updates.
        if (!_bmEntity.getController().isPreCreating() && SingletonMono<TouchController>.Instance.getState() != TouchController.TouchState.CREATING_BUILDING)
        {
            return true;
        }

        Image acceptImage = transform.Find("ConstructionAcceptSprite/Button").GetComponent<Image>();
        Button accept = transform.Find("ConstructionAcceptSprite").GetComponent<Button>();
        if (canBuild)
        {
            acceptImage.color = Color.white;
            accept.interactable = true;
        }
        else
        {
            acceptImage.color = Color.grey;
            accept.interactable = false;
        }
        return true;
    }

    public void clickOnAcceptButton()
    {
        // Buttons are disabled first, so another tap cannot fire accept or decline again;
        // setupWith with selected set re-enables them.
        setEnableButtons(false);
        EffectManager.Instance.addEffectAndPlay("GUIButtonEffect", 0, 0, 0, 0, 0, null);
        Singleton<BuildingManager>.Instance.addCurrentEntity();
    }

    public void clickOnDeclineButton()
    {
        setEnableButtons(false);
        EffectManager.Instance.addEffectAndPlay("GUIButtonEffect", 0, 0, 0, 0, 0, null);
        SingletonMono<GUIManager>.Instance.showSharedConfirmationButtons(_bmEntity, false);
        SingletonMono<GUIManager>.Instance.showSharedBuildingMoveArrow(null, false);
        Singleton<BuildingManager>.Instance.deleteCurrentEntity();
    }

    private void setEnableButtons(bool enable)
    {
        foreach (Button button in GetComponentsInChildren<Button>())
        {
            button.enabled = enable;
        }
    }

    protected override void OnDestroy()
    {
        if (StartGameFlow.reLoading || GameApplication.quitting)
        {
            return;
        }
        base.OnDestroy();
        if (_bmEntity != null)
        {
            _bmEntity.getListenersInterface().removeCanBuildListener(updateCanBuild);
        }
    }
}
