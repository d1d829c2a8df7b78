/*
 * Shows the crowns won or lost in a battle, and only for PvP nodes in attack or scout mode. In
 * every other case the object deactivates itself.
 */
using GarnoVik.Loading;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class BattleCrownCounter : MonoBehaviour
{
    public void init(BattleManager attackManager)
    {
        bool childEnabled = false;

        if (SingletonMono<SceneManager>.Instance.isAttack() || SingletonMono<SceneManager>.Instance.isScout())
        {
            // The cast assumes the battle mode is a BattleScoutMode in both attack and scout
            // scenes. It yields the node info that decides PvP.
            BattleScoutMode battleScoutMode = (BattleScoutMode)attackManager.getBattleMode();
            BigMapNodeInfo nodeInfo = battleScoutMode.getNodeInfo();
            childEnabled = nodeInfo.model.isPVP();
        }

        if (!childEnabled)
        {
            this.gameObject.SetActive(false);
            return;
        }

        TextMeshProUGUI text = transform.Find("Text").GetComponent<TextMeshProUGUI>();
        int winCrowns = 0;
        int loseCrowns = 0;

        if (!SingletonMono<SceneManager>.Instance.isReplay())
        {
            winCrowns = attackManager.getBattleController().getBattleInfo().getAtkWinCrownsMax();
            loseCrowns = attackManager.getBattleController().getBattleInfo().getAtkLoseCrownsMax();
        }
        else
        {
            winCrowns = attackManager.getBattleController().getBattleInfo().getAtkWinCrownsMax();
            loseCrowns = attackManager.getBattleController().getBattleInfo().getAtkLoseCrownsMax();
        }

        string loseColor = "FF9C9C";
        // Builds rich text with the loss part tinted. With 30 crowns to win and 12 to lose, it
        // reads "+30/<color=#FF9C9C>-12</color>".
        text.text = "+" + winCrowns.ToString() + "/<color=#" + loseColor + ">-" + loseCrowns.ToString() + "</color>";
    }
}
