/*
 * Shows a hero-dead signal above a defense army only while the army reports the signal and is not
 * selected. Two flags hold the latest signal and selection states, and each setter updates its own
 * flag before applying visibility from both. Selecting the army hides a showing signal, and
 * deselecting brings it back.
 */
using UnityEngine;
using UnityEngine.UI;

public class BHUDHeroDeadSignal : BHUD
{
    public bool _showing = false;
    public bool _selected = false;

    public override void init()
    {
        base.init();
        hide();
        setPositionInMiddleTop();
    }

    protected override void registerAllListeners()
    {
        // The army is found on a parent GameObject rather than taken from the attached entity.
        DefenseArmy defenseArmy = GetComponentInParent<DefenseArmy>();
        defenseArmy.OnShowSignal += setShowing;

        defenseArmy.getController().getListeners().addSelectedListener(setSelected, 1);
    }

    /// <summary>
    /// Selected-listener callback that returns true in every path. If _showing is true, selecting
    /// hides the signal and deselecting shows it again; if _showing is false, nothing is drawn.
    /// </summary>
    public bool setSelected(bool selected)
    {
        _selected = selected;

        if (selected)
        {
            if (_showing)
            {
                setShow(false);
            }
        }
        else
        {
            if (_showing)
            {
                setShow(true);
            }
        }

        return true;
    }

    public void setShowing(bool showing)
    {
        // While the army is selected, only the flag changes; setSelected(false) applies it to the
        // graphic later.
        _showing = showing;
        if (showing)
        {
            if (!_selected)
            {
                setShow(true);
            }
        }
        else
        {
            if (!_selected)
            {
                setShow(false);
            }
        }
    }

    public void setShow(bool showGraphic)
    {
        if (showGraphic)
        {
            show();
        }
        else
        {
            hide();
        }
    }
}
