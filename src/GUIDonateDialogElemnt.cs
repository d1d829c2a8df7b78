/*
 * Shows one unit the player can donate: its icon, level label and an "X" count taken from the
 * counter's maxNumber. The whole element turns gray when the unit's first-level model does not
 * allow donating. Holding the element reports the unit model to the donate dialog.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
public class GUIDonateDialogElemnt : MonoBehaviour
{
    //SV
    GUIDonateTroopDialog _donateDialog;
    UnitModel _info;

    //UI
    Image _background;
    Image _graphic;
    TextMeshProUGUI _level;
    TextMeshProUGUI _numberUnits;

    //Management
    public void init(GUIDonateTroopDialog donateDialog,GUIDonateTroopDialog.UnitCounter unitCounter)
    {
        _background = GetComponent<Image>();
        _graphic = transform.Find("Graphic").GetComponent<Image>();
        _level = transform.Find("LevelText").GetComponent<TextMeshProUGUI>();
        _numberUnits = transform.Find("Number").GetComponent<TextMeshProUGUI>();

        // The model is looked up by the counter's TID and level, so the icon, name and level all
        // follow that level.
        var unitModel = BaseModel<UnitModel>.getByTID(unitCounter.tid, (int)unitCounter.level);

        _donateDialog = donateDialog;
        Sprite Img = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite(unitModel.IconExportName);
        var replacement = new[]{
                    new System.Collections.Generic.KeyValuePair<string, string>("<level>", unitModel.Level.ToString())
                };
        _level.text = TextModel.findByNameAndReplaceLbs(TID.TID_UNIT_LEVEL_GUI, replacement);

        _level.text = TextModel.findByNameAndReplaceLbs(TID.TID_UNIT_LEVEL_GUI, replacement);
        updateNumberUnits((int)unitCounter.maxNumber);
        _graphic.sprite = Img;
        this.gameObject.name = "Unit " +unitModel.Name;
        _info = unitModel;
        GetComponent<GUIHoldElement>().init(clickInElement);

        // Whether the unit can be donated is read from the first-level model of its TID, not from
        // the level shown.
        if (!_info.getBMFirstLevel(_info.getTID()).CanDonate)
        {
            _background.color = Color.gray;
        }
        else
        {
            _background.color = Color.white;
        }
    }
    /// <summary>
    /// Writes only the label, so 5 shows "X5"; the stored model does not change.
    /// </summary>
    public void updateNumberUnits(int newNumber) 
    {
        _numberUnits.text = "X" + newNumber;
    }

    #region Input
    public void clickInElement() 
    {
        _donateDialog.clickInUnit(_info);
    }
    #endregion
}
