/*
 * A two-click confirmation for ending the battle. The first click switches the button to a green
 * "Are You Sure?" state and schedules a timer that switches it back. A second click while
 * confirming cancels that timer, disables the button and, shortly after, asks AttackGUIManager to
 * end the battle.
 */
using UnityEngine;
 
public class EndBattleButton : MonoBehaviour
{
    bool _confirmation;
    /// <summary>
    /// The ID of the planner currently pending, either the revert timer or the end call. It is used
    /// to cancel the revert.
    /// </summary>
    int _invokeId;

    public void click()
    {
        if (_confirmation)
        {
            // Cancels the pending revert so the button cannot flip back to red after being
            // confirmed.
            SingletonMono<GlobalTimePlanner>.Instance.unRegisterPlanner(_invokeId);
            // Disabled so that further clicks cannot schedule the end call again.
            GetComponent<UnityEngine.UI.Button>().interactable = false;
            _invokeId = SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), 0.1f, new InvokeTimeFinish(SingletonMono<AttackGUIManager>.Instance.clickInEndBattleHUD), 0.1f).id;
        }
        else
        {
            changeState();
            _invokeId = SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), 10f, new InvokeTimeFinish(changeState), 1f).id;
        }
        
    }

    /// <summary>
    /// Switches between the red "End battle" state and the green confirmation state. The
    /// confirmation flag, label and sprite change together.
    /// </summary>
    public void changeState()
    {
        if (_confirmation)
        {
            _confirmation = false;
            GetComponentInChildren<TMPro.TextMeshProUGUI>().text = "End battle";
            var redSprite = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite("gui_long_red_button");
            GetComponent<UnityEngine.UI.Image>().sprite = redSprite;
        }
        else
        {
            _confirmation = true;
            GetComponentInChildren<TMPro.TextMeshProUGUI>().text = "Are You Sure?";
            var greenSprite = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite("gui_long_green_button");
            GetComponent<UnityEngine.UI.Image>().sprite = greenSprite;

        }
    }


}
