/*
 * Fills an image bar with a building's removal progress, read from the controller's bar helper,
 * while the building is being removed, and hides the bar otherwise. LateUpdate polls that progress
 * every frame once a helper is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class BHUDRemoveBar : BHUD
{

    private Image _bar;

    private float _factor;

    public Color _defaultColor = Color.magenta;


    private Regulator _regulator;

    private BarHelper removeBarHelper;

    public override void init()
    {
        base.init();
        _bar = GetComponent<Image>();
        _bar.color = _defaultColor;
        // LateUpdate does nothing until this regulator exists, so polling only starts after init.
        _regulator = new Regulator(60, true);
        if (_bmEntity.getController().isRemoving())
        {
            startRemove();
        }
        else
        {
            hide();
        }
    }

    private void startRemove()
    {
        if (_bmEntity.getController().isRemoving())
        {
            removeBarHelper = (_bmEntity.getController().getBarHelper());
            if (removeBarHelper == null)
            {
                // Without a helper the bar stays as it was, and LateUpdate never polls it.
                return;
            }
            _factor = 0;
            resetBar();
            checkBar();
            show();
        }
    }

    private void finishRemove()
    {
        // Stays visible if an upgrade or creation is running when removal ends.
        if (!_bmEntity.getController().isUpgrading() && !_bmEntity.getController().isCreating())
        {
            hide();
        }
    }



    private void resetBar()
    {
        _bar.fillAmount = 0;
    }

    private void checkBar()
    {
        var _factorInversed = removeBarHelper.getPertentageCompletedInversed();
        // Updates only when progress has risen by more than 0.01 over the shown value, so checkBar
        // never lowers the fill; starting from 0.30, a reading of 0.305 is skipped and 0.32 is
        // shown.
        if (_factorInversed - _factor > 0.01f)
        {
            _factor = _factorInversed;
            _bar.fillAmount = _factor;
        }
    }


    void LateUpdate()
    {
        if (_regulator == null)
        {
            return;
        }

        if (removeBarHelper != null)
        {
            checkBar();
        }
    }
}
