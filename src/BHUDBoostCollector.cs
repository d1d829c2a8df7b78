/*
 * Shows a boost indicator above a resource building and hides it after init; the building's
 * OnBoost event then shows it on true and hides it on false.
 */
using UnityEngine;
using UnityEngine.UI;
using GarnoVik.Loading;

public class BHUDBoostCollector : BHUD
{
    public override void init()
    {
        base.init();
        setPositionInMiddleTop();
        hide();
    }

    protected override void registerAllListeners()
    {
        BuildingResource collector = (BuildingResource)_bmEntity;
        // Removing before adding keeps repeated registration from subscribing setShow twice.
        collector.OnBoost -= setShow;
        collector.OnBoost += setShow;
    }

    public void setShow(bool showSignal)
    {
        if (showSignal)
        {
            show();
        }
        else
        {
            hide();
        }
    }

    protected override void OnDestroy()
    {
        if (StartGameFlow.reLoading || GameApplication.quitting)
        {
            return;
        }
        // Unsubscribing runs after base cleanup, and is skipped during a reload or quit.
        base.OnDestroy();
        BuildingResource collector = (BuildingResource)_bmEntity;
        collector.OnBoost -= setShow;
    }
}
