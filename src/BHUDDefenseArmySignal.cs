/*
 * Shows or hides a signal above a defense army in step with the army's OnShowSignal event; init
 * places it at the middle-top spot.
 */
using UnityEngine;
using UnityEngine.UI;

public class BHUDDefenseArmySignal : BHUD
{
    public override void init()
    {
        base.init();
        setPositionInMiddleTop();
    }

    private DefenseArmy _defenseArmy;
    private bool _hadTrained = false;


    protected override void registerAllListeners()
    {
        // The army is cast from the attached entity at registration and kept in _defenseArmy.
        _defenseArmy = (DefenseArmy)_bmEntity;
        _defenseArmy.OnShowSignal += setShow;
    }

    public void setShow(bool showGraphic)
    {
        if (showGraphic)
        {
            changeSpriteTotrainOrRefill();
            show();
        }
        else
        {
            hide();
        }
    }

    public void changeSpriteTotrainOrRefill()
    {
    }
}
