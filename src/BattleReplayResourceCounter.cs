/*
 * A resource counter that shows the main player's own storage instead of the remaining loot: the
 * starting amount plus the battle's current amount, capped at the storage maximum.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class BattleReplayResourceCounter : BattleResourceCounter
{
    Image _slider;
    int _initialAmount;
    int _maxValue;

    public override void init(BattleManager attackManager)
    {
        // _maxValue and _initialAmount are set before base.init, because base.init calls
        // updateText, which reads them.
        _maxValue = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getMaxValue(_resource);
        _initialAmount = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getCurrentValue(_resource);
        Transform maxValueTextTransform = this.transform.Find("MaxValue/Text");
        if (maxValueTextTransform != null)
        {
            maxValueTextTransform.GetComponent<TextMeshProUGUI>().text = "Max. " + _maxValue;
        }
        Transform barTransform = this.transform.Find("bar");
        if (barTransform != null)
        {
            _slider = barTransform.GetComponent<Image>();
        }
        base.init(attackManager);
        // Hidden after base.init when the player has no capacity for this resource.
        if (Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getMaxValue(_resource) <= 0)
            gameObject.SetActive(false);
    }

    protected override void updateText()
    {
        if (_maxValue > 0)
        {
            if (_slider != null)
            {
                // Example: 800 stored, 300 gained and a maximum of 1000 give min(1100, 1000) =
                // 1000, so the label reads 1000 and the bar is full at 1.0.
                float amountWithoutMoreThanMax = Mathf.Min(_initialAmount + _curAmount, _maxValue);
                _textAmount.text = amountWithoutMoreThanMax.ToString();
                _slider.fillAmount = (amountWithoutMoreThanMax) / _maxValue;
            }
            else
            {
                _textAmount.text = "" + _curAmount;
            }
        }
    }
}
