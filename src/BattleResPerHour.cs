/*
 * Shows how much gold or food a captured PvE node yields per hour. It is shown only for capturable
 * PvE nodes outside the tutorial, and deactivated otherwise.
 */
using System.Collections.Generic;
using UnityEngine;
 
public class BattleResPerHour : MonoBehaviour
{
    public EResource _res;
    public TMPro.TextMeshProUGUI _text;
	// Use this for initialization
	void Start ()
	{
	    BigMapNodeInfo nodeInfo = SingletonMono<BigMap>.Instance.getLastVisitedNodeInfo();

	    if ((nodeInfo.model.isPVE() && !nodeInfo.model.CanCapture) || 
            (nodeInfo.model.isPVP() || SingletonMono<GameInfo>.Instance.playingTutorial))
	    {
	        gameObject.SetActive(false);
            return;
	    }

	    // Resources other than gold and food stay at 0.
	    int resAmount = 0;

	    if (_res == EResource.GOLD)
	    {
	        resAmount = nodeInfo.model.GoldCaptureH;
	    }
        else if(_res == EResource.FOOD)
        {
            resAmount = nodeInfo.model.FoodCaptureH;
        }
	    setResPerHour(resAmount.ToString());
	}

    /// <summary>
    /// Fills the localized per-hour text by putting the amount in place of its "&lt;count&gt;"
    /// token.
    /// </summary>
    public void setResPerHour(string amount)
    {
        var _replacePair = new KeyValuePair<string, string>("<count>", amount);
        amount = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_BATTLE_RES_PER_HOUR, new[] { _replacePair });
        _text.text = amount;
    }
}
