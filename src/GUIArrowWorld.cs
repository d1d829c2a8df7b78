/*
 * Subclass of GUIArrow; its init just calls the base, hiding the arrow.
 */
using UnityEngine;

public class GUIArrowWorld : GUIArrow
{
    public override void init()
    {
        base.init();
    }
}
