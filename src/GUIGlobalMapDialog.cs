/*
 * Dialog wrapper for the global map. init finds the map generator under its content and passes
 * itself in, and updateData forwards each refresh to it.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GUIGlobalMapDialog : GUIDialog
{
    private GUIGlobalMapGenerator _mapGenerator;

    public override void init()
    {
        base.init();
        _mapGenerator = transform.Find("Dialog/Content/BigMapContent").GetComponent<GUIGlobalMapGenerator>();
        _mapGenerator.init( this );
    }

    public override void updateData()
    {
        _mapGenerator.updateData();
    }
}
