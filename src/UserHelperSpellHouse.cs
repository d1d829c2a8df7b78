/*
 * Two tutorial states for the spell house that share a bobbing GUIArrow: one points at the first
 * spell house in the world, and the other follows the spells button. The button state waits for
 * the button to exist, hides the arrow while the button is inactive, and restarts it only when the
 * button is idle.
 */
using UnityEngine;
using Cocos2D;

public class UHSpellHouseArrowOnBuilding : UserHelperState
{
    private GUIArrow _arrow;
    private Building _spellHouse;
    private Vector3 _spellHousePos;
    private float _offset = 1.4f;
    private float _movement = 0.5f;
    private float _time = 0.5f;
        
    public UHSpellHouseArrowOnBuilding(UserHelperStateMachine stateMachine)
        : base(stateMachine)
    {

    }

    public override void init()
    {
        _arrow = SingletonMono<BothGUIManager>.Instance.getOtherGUIByName(BothGUIManager.GUIElements.GUIArrowWorld).GetComponent<GUIArrow>();
        // Takes the first spell house, as the manager's checks do.
        _spellHouse = SingletonMono<BattleMap>.Instance.getAllBuidingsByType(TID.TID_BUILDING_SPELL_HOUSE)[0];
        _spellHousePos = (Vector3)_spellHouse.getCenter();
        
        //Update the position
        SingletonMono<CCActionManager>.Instance.RemoveAllActionsFromTarget(_arrow.transform);
        // The arrow sits 1.4 world units above the building center and bobs 0.5 upward.
        _arrow.setPosition(_spellHousePos + _offset * Vector3.up);
        _arrow.setMovements(Vector3.up * _movement);
        _arrow.setTime(_time);
        _arrow.startAnimation();
    }

    public override void update(float time)
    {
        base.update(time);        
    }

    public override void finish()
    {
        _arrow.finishAnimation();
    }
}

public class UHSpellHouseArrowOnButton : UserHelperState
{
    private GUIArrow _arrow;
    private GUIBuildingButton _spellsButton;    
    /// <summary>
    /// Set once the SpellsButton object and its GUIBuildingButton are found; update keeps retrying
    /// init until then.
    /// </summary>
    private bool _initialized;
    
    private float _offset = 1.1f;
    private float _movement = 0.25f;
    private float _time = 0.4f;

    public UHSpellHouseArrowOnButton(UserHelperStateMachine stateMachine)
        : base(stateMachine)
    {

    }

    public override void init()
    {
        _arrow = SingletonMono<BothGUIManager>.Instance.getOtherGUIByName(BothGUIManager.GUIElements.GUIArrowWorld).GetComponent<GUIArrow>();
        GameObject go = GameObject.Find("SpellsButton");
        if (go != null)
        {
            _spellsButton = go.GetComponent<GUIBuildingButton>();
            if (_spellsButton != null)
                _initialized = true;
        }
    }

    public override void update(float time)
    {
        base.update(time);
        if (!_initialized)
        {
            init();
        }
        if (_spellsButton == null)
        {
            GameObject go = GameObject.Find("SpellsButton");
            if (go == null)
                return;
            _spellsButton = go.GetComponent<GUIBuildingButton>();
            if (_spellsButton == null)
                return;
        }
        // While the button is inactive the arrow is stopped, and the else branch restarts it once
        // the button is active again.
        if (!_spellsButton.isActiveAndEnabled)
        {
            //We hide the help
            if (_arrow.isAnimated())
                _arrow.finishAnimation();
        }
        else
        {
            // The arrow restarts only when it is not already animating, the button is active and
            // the button has no running Cocos2D actions, so it is placed 1.1 units above the
            // button after the button stops moving.
            if (!(_arrow.isAnimated()) && SingletonMono<CCActionManager>.Instance.NumberOfRunningActionsInTarget(_spellsButton.transform) <= 0
                && _spellsButton.gameObject.activeSelf)
            {
                _arrow.setPosition(_spellsButton.transform.position + _offset * Vector3.up);
                _arrow.setMovements(Vector3.up * _movement);
                _arrow.setTime(_time);
                _arrow.startAnimation();
            }
        }
    }

    public override void finish()
    {
        _arrow.finishAnimation();
    }
}
