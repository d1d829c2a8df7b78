/*
 * Scales a value bar and a separate upgrade bar by value-to-maximum ratios, shows a text label and
 * remembers the last current value. init must run before any setter, since it finds the three
 * children.
 */
using TMPro;
using UnityEngine;

public class GUIFieldBarForDialogs : MonoBehaviour
{
    //UI
    Transform _bar;
    Transform _upgradeBar;
    TextMeshProUGUI _text;

    //Logic
    int _currentValue;

    //Manager
    public void init()
    {
        _bar = transform.Find("bar");
        _upgradeBar = transform.Find("UpgradeBar");
        _text = transform.Find("Text").GetComponent<TextMeshProUGUI>();
    }
    public void setCurrentValueBar(int currentValue,int maxValue)
    {
        _currentValue = currentValue;
        // The value is cast to float before dividing, so 30 of 120 gives 0.25 instead of integer
        // 0.
        float percentage = (float)currentValue / maxValue;
        CSTransform.setScale(_bar,percentage,1);
    }
    public void setText(string text)
    {
        _text.text= text;
    }
    /// <summary>
    /// The upgrade bar is scaled on its own, and its value is not stored.
    /// </summary>
    public void setUpgradeValueBar(int upgradeValue, int maxValue) 
    {
        float percentage = (float)upgradeValue / maxValue;
        CSTransform.setScale(_upgradeBar, percentage, 1);
    }

    public int getCurrentValue() 
    {
        return _currentValue;
    }
}
