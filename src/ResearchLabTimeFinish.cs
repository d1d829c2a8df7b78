/*
 * On timer completion, finishes the held lab's research, then shows a white message built from a
 * text lookup when the current scene is village or big map.
 */
using UnityEngine;

public class ResearchLabTimeFinish : TimePlanner.ITimePlannerComplete
{
    private ResearchLab _reserachLab;
    public ResearchLabTimeFinish(ResearchLab reserachLab)
    {
        _reserachLab = reserachLab;
    }
    public void onTimeComplete()
    {
        if (_reserachLab != null)
        {
            _reserachLab.finishResearch(false,0);
        }
        // This check runs even when no lab is held, so the message can appear without a research
        // being finished.
        if(SingletonMono<SceneManager>.Instance.isVillage() || SingletonMono<SceneManager>.Instance.isBigMapScene())
        {
            string txt = TextModel.findByNameAndReplaceLbs(TID.TID_CARAVAN_EXPIRE);
            SingletonMono<BothGUIManager>.Instance.showMessage(txt, Color.white);
        }
    }
}
