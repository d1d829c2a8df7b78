/*
 * Shows one unit already picked for donation: its icon, level label and an "X" count taken from
 * the counter's number rather than its maximum. Only the Remove child reacts to holding, and it
 * asks the donate dialog to take this unit model out of the selection.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GUIDonateDialogElemntSelected : MonoBehaviour
{
    //SV
    GUIDonateTroopDialog _donateDialog;
    UnitModel _info;

    //UI
    Image _graphic;
    TextMeshProUGUI _level;
    TextMeshProUGUI _numberUnits;

    //Management
    public void init(GUIDonateTroopDialog donateDialog, GUIDonateTroopDialog.UnitCounter unitCounter)
    {
        _graphic = transform.Find("Graphic").GetComponent<Image>();
        _level = transform.Find("LevelText").GetComponent<TextMeshProUGUI>();
        _numberUnits = transform.Find("Number").GetComponent<TextMeshProUGUI>();

        var unitModel = BaseModel<UnitModel>.getByTID(unitCounter.tid, (int)unitCounter.level);

        _donateDialog = donateDialog;
        Sprite Img = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite(unitModel.IconExportName);
        var replacement = new[]{
                    new System.Collections.Generic.KeyValuePair<string, string>("<level>", unitModel.Level.ToString())
                };
        _level.text = TextModel.findByNameAndReplaceLbs(TID.TID_UNIT_LEVEL_GUI, replacement);
        updateNumberUnit((int)unitCounter.number);
        _graphic.sprite = Img;
        this.gameObject.name = "Unit " + unitModel.Name;
        _info = unitModel;

        transform.Find("Remove").GetComponent<GUIHoldElement>().init(clickInRemove);
    }
    public void updateNumberUnit(int newNumber) 
    {
        _numberUnits.text = "X" + newNumber.ToString();
    }
    #region Input

    /// <summary>
    /// Private, but still reachable because init passes it as the hold callback.
    /// </summary>
    private void clickInRemove()
    {
        _donateDialog.clickInRemoveUnit(_info);
    }
    #endregion
}
