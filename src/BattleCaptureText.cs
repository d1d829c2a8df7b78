/*
 * Sets a loot caption from the attacker flag: stolen loot for the attacker, available loot
 * otherwise. On a capturable PvE node or in the tutorial, the caption says the resources are
 * gained by conquering, and the attacker's copy hides itself.
 */
using UnityEngine;
 
public class BattleCaptureText : MonoBehaviour
{
    public TMPro.TextMeshProUGUI _text;
    public bool attacker;

    void Start()
    {
        TID t = TID.TID_NONE;
        if (attacker)
        {
            t = TID.TID_REPLAY_SCENE_STOLEN_LOOT;
        }
        else
        {
            t = TID.TID_REPLAY_SCENE_AVAILABLE_LOOT;
        }
        BigMapNodeInfo nodeInfo = SingletonMono<BigMap>.Instance.getLastVisitedNodeInfo();
        // The && binds tighter than ||, so the tutorial alone is enough to pick the conquer text.
        if (nodeInfo.model.isPVE() && nodeInfo.model.CanCapture || SingletonMono<GameInfo>.Instance.playingTutorial)
        {
            t = TID.TID_TEXT_BATTLE_RES_IF_CONQUER;
            if(attacker) {
                this.gameObject.SetActive(false);
                return;
            }
        }
        _text.text = TextModel.findByNameAndReplaceLbs(t);
    }
}
