/*
 * Hides and shows a Transform hierarchy by switching its SpriteRenderer, Canvas and UIBehaviour
 * components on or off, visiting children before their parent. The instance form remembers, by
 * instance ID, which components were already disabled when hiding, so showing again leaves them
 * disabled. The static form sets each component directly and keeps no memory. It also touches
 * Canvas and UIBehaviours only when the node has no SpriteRenderer, and it leaves
 * ContentSizeFitter alone.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SwapVisibilityHelper
{
    /// <summary>
    /// Instance IDs of components found already disabled during the last hide. Only the keys
    /// matter; the byte values are never read.
    /// </summary>
    private IDictionary<int, byte> nonVisibleMem;
    /// <summary>
    /// Last visibility applied. Because setVisible ignores repeats, a second hide cannot record the
    /// helper's own disabled components as if they had been disabled beforehand.
    /// </summary>
    private bool visible;
    
    public SwapVisibilityHelper(bool startVisible)
    {
        nonVisibleMem = new Dictionary<int, byte>();
        this.visible = startVisible;
    }
    
    public void setVisible(Transform target, bool visible)
    {
        if(this.visible == visible)
        {
            return;
        }
        if(!visible)
        {
            // The memory is reset only when hiding, so it reflects the state at the moment of the
            // most recent hide. Without the reset, IDs from an earlier hide would keep components
            // hidden on the next show.
            nonVisibleMem.Clear();
        }
        this.visible = visible;
        setVisibleRecurisveMemorizing(target, visible);
    }
    
    private void setVisibleRecurisveMemorizing(Transform target, bool visible)
    {
        for (int i = 0; i < target.childCount; i++)
        {
            setVisibleRecurisveMemorizing(target.GetChild(i), visible);
        }
        setTargetVisibleMemorizing(target, visible);
    }
    
    private void setTargetVisibleMemorizing(Transform target, bool visible)
    {
        SpriteRenderer sprRend = target.GetComponent<SpriteRenderer>();
        enableDisableMemorizingBehavior(sprRend, visible);
        
        Canvas canvas = target.GetComponent<Canvas>();
        enableDisableMemorizingBehavior(canvas, visible);
        
        UIBehaviour[] rectTransform = target.GetComponents<UIBehaviour>();
        for (int i = 0; i < rectTransform.Length; i++)
        {
            enableDisableMemorizingBehavior(rectTransform[i], visible);
        }
    }
    
    /// <summary>
    /// On hide, an enabled component is disabled and an already disabled one is recorded. On show,
    /// every component that is not recorded is enabled. Example: a Canvas disabled before the hide
    /// is recorded and stays off after the show, while an enabled Image is turned off and then back
    /// on.
    /// </summary>
    private void enableDisableMemorizingBehavior(Behaviour behavior, bool visible)
    {
        if(behavior == null)
        {
            return;
        }
        if(visible)
        {
            if(nonVisibleMem.ContainsKey(behavior.GetInstanceID()))
            {
                return;
            }
            behavior.enabled = true;
        }
        else if(behavior.enabled)
        {
            behavior.enabled = false;
            return;
        }
        else
        {
            nonVisibleMem.Add(behavior.GetInstanceID(), new byte());    
        }
    }
    
    /// <summary>
    /// Applies the same rule to Renderers, which are not Behaviours and so need their own overload.
    /// </summary>
    private void enableDisableMemorizingBehavior(Renderer renderer, bool visible)
    {
        if(renderer == null)
        {
            return;
        }
        if(visible)
        {
            if(nonVisibleMem.ContainsKey(renderer.GetInstanceID()))
            {
                return;
            }
            renderer.enabled = true;
        }
        else if(renderer.enabled)
        {
            renderer.enabled = false;
            return;
        }
        else
        {
            nonVisibleMem.Add(renderer.GetInstanceID(), new byte());    
        }
    }

    /// <summary>
    /// Without any memory, showing enables every matching component whatever its earlier state. A
    /// null target returns at once.
    /// </summary>
    public static void setVisibleRecursive(Transform target, bool visible)
    {
        if(target == null)
            return;        
        for (int i = 0; i < target.childCount; i++)
        {
            setVisibleRecursive(target.GetChild(i), visible);
        }
        setTargetVisible(target, visible);
    }

    private static void setTargetVisible(Transform target, bool visible)
    {
        SpriteRenderer sprRend = target.GetComponent<SpriteRenderer>();
        if(sprRend != null)
        {
            sprRend.enabled = visible;
        }
        else
        {
            Canvas canvas = target.GetComponent<Canvas>();
            if(canvas != null)
            {
                canvas.enabled = visible;
            }
            
            UIBehaviour[] rectTransform = target.GetComponents<UIBehaviour>();
            for (int i = 0; i < rectTransform.Length; i++)
            {
                if(!(rectTransform[i] is ContentSizeFitter))
                {
                    rectTransform[i].enabled = visible;
                }
            }
        }
    }

    
}
