/*
 * Shows how much of one resource is still left to loot, as the total reward minus the amount taken
 * so far. The battle controller's current and total resource events update the two values, and
 * each handler ignores events for other resources. updateText is virtual so subclasses can show a
 * different figure.
 */
using System;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class BattleResourceCounter : MonoBehaviour
{
    public EResource _resource;
    public System.Collections.Generic.List<TID> _disableIfNotBuildings;
    public bool _removeIfMaxIsZero;

    protected TextMeshProUGUI _textAmount;
    protected int _curAmount;
    protected int _maxAmount;

    public virtual void init(BattleManager attackManager)
    {
        // Reactivated first, so a counter hidden by an earlier init can show again.
        gameObject.SetActive(true);

        // The counter hides as soon as any one of the listed building types has no instance on the
        // battle map. Every listed type must be present for it to show.
        if (_disableIfNotBuildings != null && _disableIfNotBuildings.Count > 0)
        {
            for (int i = 0; i < _disableIfNotBuildings.Count; i++)
            {
                if (SingletonMono<BattleMap>.Instance.getAllBuidingsByType(_disableIfNotBuildings[i]).Count <= 0)
                {
                    gameObject.SetActive(false);
                    return;
                }
            }

        }

        _textAmount = transform.Find("Text").GetComponent<TextMeshProUGUI>();
        BattleController battleController = attackManager.getBattleController();
        battleController.OnCurResourceChanged += handleCurrentResourceChange;
        battleController.OnTotResourceChanged += handleMaxResourceChange;
        _maxAmount = battleController.getBattleInfo().getTotalResourceReward(_resource);
        // The first draw runs before any current-amount event, so it shows the full reward:
        // _curAmount starts at 0.
        updateText();
    }

    void handleCurrentResourceChange(EResource res, int amount)
    {
        if (res == _resource)
        {
            _curAmount = amount;
            updateText();
        }
    }

    void handleMaxResourceChange(EResource res, int max)
    {
        if (res == _resource)
        {
            _maxAmount = max;
            updateText();
        }
    }

    protected virtual void updateText()
    {
        // Example: a total reward of 5000 with 1200 taken shows "3800".
        _textAmount.text = (_maxAmount - _curAmount).ToString();
    }

    void OnDestroy()
    {
        if (GarnoVik.Loading.StartGameFlow.reLoading || GameApplication.quitting)
        {
            return;
        }
        // Unsubscribes through the BattleMap singleton's attack manager, and only when that
        // singleton and its manager still exist.
        if ((SingletonMono<BattleMap>.Instance != null) && (SingletonMono<BattleMap>.Instance.getAttackManager() != null))
        {
            SingletonMono<BattleMap>.Instance.getAttackManager().getBattleController().OnCurResourceChanged -= handleCurrentResourceChange;
            SingletonMono<BattleMap>.Instance.getAttackManager().getBattleController().OnTotResourceChanged -= handleMaxResourceChange;
        }
    }
}
