/*
 * Shows the attacker's current and total mana as a "current/total" label and a fill bar. It tracks
 * the attack items' mana event only in attack mode.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class BattleManaCounter : MonoBehaviour
{
    TextMeshProUGUI _textAmount;

    AttackItems _attackItems;
    Image _bar;

    void Awake()
    {
        _attackItems = SingletonMono<BattleMap>.Instance.getAttackManager().getAttackItems();

        _textAmount = transform.Find("Text").GetComponent<TextMeshProUGUI>();
        _bar = transform.Find("Bar").GetComponent<Image>();
        // In other modes it does not subscribe or set the text, so the label keeps whatever the
        // prefab holds.
        if (SingletonMono<SceneManager>.Instance.isAttack())
        {
            _attackItems.OnUpdateManaCounter += updateCounter;
            updateCounter(_attackItems.getCurrentMana(), 0);
        }

    }



    /// <summary>
    /// With 3 of 10 mana, for example, the label reads "3/10" and the bar fills to 0.3. The modify
    /// argument is not used.
    /// </summary>
    void updateCounter(int mana, int modify)
    {
        _textAmount.text = mana.ToString() + "/" + _attackItems.getTotalMana();
        _bar.fillAmount = (float)mana / (float)_attackItems.getTotalMana();
    }

    void OnDestroy()
    {
        if (GarnoVik.Loading.StartGameFlow.reLoading || GameApplication.quitting)
        {
            return;
        }
        if (_attackItems != null)
        {
            _attackItems.OnUpdateManaCounter -= updateCounter;
        }
    }


}
