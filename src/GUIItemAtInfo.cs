/*
 * Runs one row of a unit list inside an info dialog. The row shows the unit's icon, a localized
 * level label and an "X<amount>" count. Holding its Remove child calls back into the owning dialog
 * with the stored TID and level. The level and amount are kept as obscured ints, and modifyAmount
 * changes the count in place without rebuilding the row.
 */
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GUIItemAtInfo : MonoBehaviour
{
    private IInfoDialogWithUnits _infoDialogWithUnits;
    private TID                  _tid;
    private ObscuredInt          _level;
    private ObscuredInt          _amount;

    public void updateData(IInfoDialogWithUnits armyCampDialog, TID TID, int amount, int level)
    {
        _infoDialogWithUnits = armyCampDialog;
        _tid = TID;
        _level = level;
        _amount = amount;

        // Hooks the hold element on the Remove child to removeUnit, which forwards this row's TID
        // and level to the dialog given here.
        transform.Find("Remove").GetComponent<GUIHoldElement>().init(removeUnit);
        setText("X" + amount);

        Sprite sprite = null;
        // The model is looked up at the given level, so the icon and the level label match that
        // level's row.
        ICommonModel model = BaseModel<UnitModel>.getByTID(TID, level);
        sprite = model.getUISprite();
        transform.Find("Image").GetComponent<Image>().sprite = sprite;
        // Replaces the "<level>" placeholder in the localized unit-level text with the model's
        // level, for example "3".
        KeyValuePair<string, string> pair = new KeyValuePair<string, string>("<level>", model.getLevel().ToString());
        string text = TextModel.findByNameAndReplaceLbs(TID.TID_UNIT_LEVEL_GUI, pair);
        transform.Find("LevelText").GetComponent<TextMeshProUGUI>().text = text;
    }

    public void modifyAmount(int modification)
    {
        // Adds a signed delta. For example, an amount of 3 with a modification of -1 shows "X2".
        _amount = _amount + modification;
        setText("X" + _amount);
    }

    public void setText(string text)
    {
        transform.Find("AmountText").GetComponent<TextMeshProUGUI>().text = text;
    }

    public void setTextColor(Color color)
    {
        transform.Find("AmountText").GetComponent<TextMeshProUGUI>().color = color;
    }

    public void removeUnit()
    {
        // Requires that updateData ran first, because the dialog reference is only set there.
        _infoDialogWithUnits.removeUnit(_tid, _level);
    }

    public int getAmount()
    {
        return _amount;
    }
}
