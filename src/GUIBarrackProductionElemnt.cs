/*
 * Shows one queued unit type in the barrack production list: its icon and a count written as "x"
 * plus the number. A hold-to-remove child reports the unit model back to the barrack dialog.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;

public class GUIBarrackProductionElemnt : MonoBehaviour 
{
    //SV
    private GUIBarrackDialog    _barrackDialog;
    private UnitModel           _info;

    //UI
    private Image _graphic;
    private TextMeshProUGUI _amountText;
    private ObscuredInt _amount;

    //UI Other
    private Image _unlockButton;
    public GameObject _removeElement;

    /// <summary>
    /// Must run before any amount setter, since it finds the Amount text those setters write.
    /// _removeElement must be assigned before this call, because it is not looked up here.
    /// </summary>
    public void init(GUIBarrackDialog parent, UnitModel info) 
    {
        //Getters
        _graphic = transform.Find("Graphic").GetComponent<Image>();
        _amountText = transform.Find("Amount").GetComponent<TextMeshProUGUI>();

        _barrackDialog = parent;
        Sprite unitImg = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite(info.IconExportName);
        _graphic.sprite = unitImg;
        gameObject.name = "Unit " + info.Name;
        _info = info;
        _removeElement.GetComponent<GUIHoldElement>().init(clickInRemove);
    }
    public void updateData(int amount)
    {
        _amount = amount;
        _amountText.text = "x" + _amount;
    }
    public void setAmount(int amount)
    {
        _amount = amount;
        updateData(_amount);
    }
    /// <summary>
    /// Adds a signed delta to the stored count and redraws: 3 with -1 shows "x2".
    /// </summary>
    public void modifyAmount(int amountToAdd)
    {
        _amount = _amount + amountToAdd;
        updateData(_amount);
    }
    public int getAmount()
    {
        return _amount;
    }
    /// <summary>
    /// Passes the model given to init, so the dialog knows which unit type to take out of the
    /// queue.
    /// </summary>
    public void clickInRemove() 
    {
        _barrackDialog.clickInRemove(_info);
    }
}
