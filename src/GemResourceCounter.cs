/*
 * A resource counter whose add-gems click opens the Treasure shop, except during the tutorial.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GemResourceCounter : ResourceCounter
{
    public void clickInAddGems()
    {
		if (SingletonMono<GameInfo>.Instance.playingTutorial)
			return;
		
		SingletonMono<GUIManager>.Instance.showShop("Treasure");
    }
}
