/*
 * Forwards a mouse-up-as-button on this object to the parent construction HUD, calling accept when
 * _accept is set and decline otherwise, with the parent looked up once in Start.
 */
using UnityEngine;

public class BHUDConstructionAcceptAndDecline : MonoBehaviour
{
    public bool _accept;
    private BHUDConstruction _construction;

    private void Start()
    {
        _construction = GetComponentInParent<BHUDConstruction>();
    }

    private void OnMouseUpAsButton()
    {
        if (_accept)
        {
            _construction.clickOnAcceptButton();
        }
        else
        {
            _construction.clickOnDeclineButton();
        }
    }
}
