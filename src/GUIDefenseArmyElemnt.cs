/*
 * Draws one unit card in the defense-army dialog and forwards its clicks to that dialog. init
 * finds the child widgets, sets the unit icon and hides the selection highlight. updateData then
 * checks, for a given defense-army building, whether the unit is locked by building level or is
 * the one already chosen, and fills in the maximum unit count and level label. setChoosen and
 * blockLevel each toggle a fixed set of child widgets, so the order they run in decides what stays
 * visible.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
public class GUIDefenseArmyElemnt : MonoBehaviour 
{
    //SV
    UnitModel _unitInfo;
    GUIDefenseArmyDialog _defenseArmyDialog;
    Image _bgSelected;
    //UI
    Image _backGround;
    Image _unitImage;
    TextMeshProUGUI _level;
    Image _poblationImage;
    TextMeshProUGUI _poblation;
    TextMeshProUGUI _levelRequired;
    TextMeshProUGUI _alreadyChoosen;
    Image _downImage;
    DefenseArmy _defenseArmy;

    /// <summary>
    /// Must run before updateData, which uses every widget found here.
    /// </summary>
    public void init(GUIDefenseArmyDialog parent, UnitModel info)
    {
        _defenseArmyDialog = parent;
        _unitInfo = info;
        _bgSelected = GetComponent<Image>();
        //UI def
        _backGround = transform.Find("BG").GetComponent<Image>();
        
        _unitImage = transform.Find("UnitImage").GetComponent<Image>();
        _unitImage.sprite = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite(info.IconExportName);
        _poblationImage = transform.Find("PoblationImage").GetComponent<Image>();
        _poblation = transform.Find("Poblation").GetComponent<TextMeshProUGUI>();
        _levelRequired = transform.Find("LevelRequired").GetComponent<TextMeshProUGUI>();
        _level = transform.Find("Level").GetComponent<TextMeshProUGUI>();
        _alreadyChoosen = transform.Find("AlreadyChoosen").GetComponent<TextMeshProUGUI>();
        _downImage = transform.Find("downImage").GetComponent<Image>();
        

        setSelected(false);
    }

    //Método de compatibilidad con un componente que necesita lo mismo.. Cada uno con Models diferentes
    public void updateData(BattleMapGameEntity entity)
    {
        _defenseArmy = (DefenseArmy)entity;
        // A unit counts as locked when its required building level is above this building's level,
        // for example required 3 against level 2.
        var unitAssignedInOtherBuilding = _unitInfo.BuildingUnlockLevel > entity.getCommonModel().getLevel();
        // Only an unlocked unit can be chosen, and only when its TID equals the defense army's
        // current unit.
        bool isTheChosenElement = !unitAssignedInOtherBuilding && _defenseArmy.getUnitModel().TID == _unitInfo.TID;
        setChoosen(isTheChosenElement);

        //Si lo pones en True siempre está bloquedado!!!!
        blockLevel(unitAssignedInOtherBuilding);

        // The level model is looked up by the building level written as a name. Its max-unit value
        // for this unit fills the population text even when blockLevel has hidden it.
        var defArmyLevelModel = BaseModel<DefenseArmyLevelModel>.FindByName(entity.getCommonModel().getLevel().ToString(), 1);
        int maxunits = defArmyLevelModel.getMaxUnits(_unitInfo.Name);
        _poblation.text = "" + maxunits;
        int level = _unitInfo.Level;
        var replacement = new[]{
                    new System.Collections.Generic.KeyValuePair<string, string>("<level>", level.ToString())
                };
        // The level label comes from a text template whose <level> token is replaced by the unit's
        // level.
        _level.text = TextModel.findByNameAndReplaceLbs(TID.TID_UNIT_LEVEL_GUI, replacement);
    }
    
    public void blockButton(bool block)
    {
    }
    /// <summary>
    /// Locking first forces the unchosen state, then hides the population, level, already-chosen
    /// and down widgets, grays the background and multiplies the icon by 0.6 on every channel, so
    /// alpha drops to 0.6 as well. Unlocking restores the colours and the level label but leaves
    /// population visibility to the earlier setChoosen call.
    /// </summary>
    public void blockLevel(bool block)
    {
        if (block)
        {
            setChoosen(false);
            _backGround.color = new Vector4(0.5764f, 0.6039f, 0.66666f, 1f);
            var replacement = new[]{
                    new System.Collections.Generic.KeyValuePair<string, string>("<level>", _unitInfo.BuildingUnlockLevel.ToString())
                };
            _levelRequired.text = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_DEF_ARMY_DIALOG_LEVEL_REQUIRED, replacement);

            _poblation.gameObject.SetActive(false);
            _poblationImage.gameObject.SetActive(false);
            _level.gameObject.SetActive(false);
            _alreadyChoosen.gameObject.SetActive(false);
            _downImage.gameObject.SetActive(false);
            _unitImage.color = Vector4.one * 0.6f;
        }
        else
        {
            _backGround.color = Color.white;
            _level.gameObject.SetActive(true);
            _levelRequired.gameObject.SetActive(false);
            _unitImage.color = Vector4.one;
        }

    }
    /// <summary>
    /// Chosen shows the already-chosen label in place of the population icon and count; not chosen
    /// reverses all three.
    /// </summary>
    public void setChoosen(bool choosen)//Cuando estas ya seleccionada como unidad
    {
        if (choosen)
        {
            _alreadyChoosen.gameObject.SetActive(true);
            _poblationImage.gameObject.SetActive(false);
            _poblation.gameObject.SetActive(false);
        }
        else
        {
            _alreadyChoosen.gameObject.SetActive(false);
            _poblationImage.gameObject.SetActive(true);
            _poblation.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// The root Image acts as the selection highlight and is toggled without touching any other
    /// widget.
    /// </summary>
    public void setSelected(bool selected)
    {
        _bgSelected.enabled = selected;
    }
    #region InputManagement
    /// <summary>
    /// Both click handlers pass this card's unit model, so the dialog needs no index.
    /// </summary>
    public void clickInButton() 
    {
        _defenseArmyDialog.clickInUnit(_unitInfo);
    }
    public void clickInInfo()
    {
        _defenseArmyDialog.clickInInfo(_unitInfo);
    }
    public UnitModel getUnitModel() 
    {
        return _unitInfo;
    }
    #endregion

}
