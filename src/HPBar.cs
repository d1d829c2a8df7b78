/*
 * Shows health as a bar whose transform is scaled across by a percentage, and fades its images in
 * or out. A state byte tracks visibility: 0 after creation or finalize, 3 when fully shown, 2
 * while a timed fade-out runs, and 4 once hidden or when the fade ends. The fade actions run on
 * the Cocos2D action manager and are keyed by each image and by the hit-point transform, so the
 * same targets are used to cancel them.
 */
using UnityEngine;
using UnityEngine.UI;
using Cocos2D;
using GarnoVik.MemStream;

public class HPBar : MonoBehaviour
{
    public Transform hitPointsTrans;
    public Image[] images = new Image[3];

    /// <summary>
    /// 0 = fresh, 2 = fading out, 3 = shown, 4 = hidden; show and hide branch on it.
    /// </summary>
    byte fadeState = 0;
    int value = 0;

    public void setValue(int value)
    {
        if (value < 0)
        {
            value = 0;
        }

        this.value = value;
        // The value is a percentage: 45 gives an x scale of 0.45. Negative values are clamped to 0
        // above; values over 100 are not clamped and stretch the bar past full.
        hitPointsTrans.localScale = new Vector3(value / 100.0f, hitPointsTrans.localScale.y, 1);

    }

    public void reset(BattleMapGameEntity entity)
    {
        setValue(100);
        // The attacking team gets the green fill and every other team the red one. The bar then
        // starts hidden at full health.
        setColor(entity.getTeamAction() == TeamAction.attack ? ColorExtensions.HPBarGreenColor : ColorExtensions.HPBarRedColor);
        hide();
    }

    public void show()
    {
        // At exactly 100 the bar is not made opaque; a fade-out is started instead.
        if (value == 100)
        {
            fadeOut();
        }
        else
        {
            // From fresh or hidden the bar becomes opaque at once. State 3 is left alone, so a bar
            // that is already shown gets no extra work.
            if (fadeState == 0 || fadeState == 4)
            {
                showNow();
                fadeState = 3;
            }
            // A fade in progress is cancelled on every image and on the transform's completion
            // timer before alpha is set back to 1. Without this, the pending fade would hide the
            // bar again.
            if (fadeState == 2)
            {
                for (uint i = 0; i < images.Length; i++)
                {
                    CCActionManager.Instance.RemoveAllActionsFromTarget(images[i]);
                }
                CCActionManager.Instance.RemoveAllActionsFromTarget(hitPointsTrans);
                showNow();
                fadeState = 3;
            }
        }
    }

    void showNow()
    {
        for (var i = 0; i < images.Length; i++)
        {
            Color color = images[i].color;
            color.a = 1;
            images[i].color = color;
        }
    }

    void hideNow()
    {
        for (var i = 0; i < images.Length; i++)
        {
            Color color = images[i].color;
            color.a = 0;
            images[i].color = color;
        }
    }

    void fadeOut()
    {
        fadeState = 2;
        var callFunc = new CCCallFunc(fadeOutComplete);
        // 3 seconds equals the images' 1-second delay plus their 2-second fade, so state 4 is set
        // just as the images become fully transparent.
        var cCSequence = new CCSequence(new CCDelayTime(3.0f), callFunc);
        CCActionManager.Instance.AddAction(cCSequence, hitPointsTrans, false);

        for (var i = 0; i < images.Length; i++)
        {
            var seq = new CCSequence(new CCDelayTime(1.0f), new CCFadeOut(2.0f));
            CCActionManager.Instance.AddAction(seq, images[i], false);
        }
    }

    void fadeOutComplete()
    {
        fadeState = 4;
    }

    public void hide()
    {
        // Every handled state ends hidden with state 4. Only state 2 also has running actions to
        // cancel.
        switch (fadeState)
        {
            case 0:
                hideNow();
                fadeState = 4;
                break;
            case 2:
                for (uint i = 0; i < images.Length; i++)
                {
                    CCActionManager.Instance.RemoveAllActionsFromTarget(images[i]);
                }
                hideNow();
                fadeState = 4;
                CCActionManager.Instance.RemoveAllActionsFromTarget(hitPointsTrans);
                break;
            case 4:
                hideNow();
                fadeState = 4;
                break;
            case 3:
                hideNow();
                fadeState = 4;
                break;
        }
    }

    public void setColor(Color c)
    {
        // Only images[1] takes the team colour, so the array needs at least two entries.
        images[1].color = c;
    }

    public void finalize()
    {
        hide();
        // hide leaves the state at 4; resetting it to 0 makes the next show or hide treat the bar
        // as new.
        fadeState = 0;
    }
}
