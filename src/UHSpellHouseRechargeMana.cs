/*
 * Tutorial state that points the screen arrow at the ButtonRechargeMana object. update hides the
 * arrow while the spell dialog is running actions, and restarts it once the dialog is still and
 * not hiding. finish hides the arrow on exit.
 */
using Cocos2D;
using UnityEngine;

public class UHSpellHouseRechargeMana : UserHelperState
{
    private GUIArrow _arrow;
    private GUIElement _spellsDialog;
    private Transform _buttonRechargeMana;
    private float _offset = 20f;
    private float _movement = 25f;
    private float _time = 0.4f;

    public UHSpellHouseRechargeMana(UserHelperStateMachine stateMachine) : base(stateMachine)
    {
    }

    public override void init()
    {
        _spellsDialog = SingletonMono<GUIManager>.Instance.getGUIDialogContent(GUIManager.EDialogs.SpellDialog).getDialog();
        _arrow = SingletonMono<BothGUIManager>.Instance.getOtherGUIByName(BothGUIManager.GUIElements.GUIArrowScreen).GetComponent<GUIArrow>();

        // The button may be absent, and without it update never starts the arrow.
        GameObject guiObject = GameObject.Find("ButtonRechargeMana");
        if (guiObject != null)
        {
            _buttonRechargeMana = guiObject.transform;
        }
    }

    public override void update(float time)
    {
        base.update(time);

        // startAnimation runs only when the arrow is not already animating, so only one looping
        // action is ever added to it.
        if (_arrow.isAnimated())
        {
            if (SingletonMono<CCActionManager>.Instance.NumberOfRunningActionsInTarget(_spellsDialog.transform) > 0)
            {
                _arrow.finishAnimation();
            }
        }
        else if (SingletonMono<CCActionManager>.Instance.NumberOfRunningActionsInTarget(_spellsDialog.transform) <= 0
            && !_spellsDialog.isHiding()
            && _buttonRechargeMana != null)
        {
            // The arrow starts 20 units above the button and bobs 25 units further up, taking 0.4
            // s each way.
            _arrow.setPosition(_buttonRechargeMana.position + _offset * Vector3.up);
            _arrow.setMovements(Vector3.up * _movement);
            _arrow.setTime(_time);
            _arrow.startAnimation();
        }
    }

    public override void finish()
    {
        _arrow.finishAnimation();
    }
}
