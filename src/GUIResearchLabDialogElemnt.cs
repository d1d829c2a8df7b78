/*
 * Runs one tile of the research lab list for one researchable model. Init caches the tile's child
 * components and sets its icon and object name. updateData first swaps the model for the row at
 * the player's current research level, then computes the costs, the max-level flag and the
 * required lab level. updateGUI uses these to show one of three states: maxed, lab level too low,
 * or researchable with costs. A click passes the current model back to the dialog.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GUIResearchLabDialogElemnt : MonoBehaviour
{
    private GUIResearchLabDialog _researchDialog;

    private ICommonModel _model;

    private Image _background;
    private Image _graphic;
    private TextMeshProUGUI _levelReq;
    private GameObject _maxLevel;
    private Image _resourceImage;
    private TextMeshProUGUI _cost;
    private Image _resourceImage2;
    private TextMeshProUGUI _cost2;
    private TextMeshProUGUI _level;
    private Image _downImage;

    /// <summary>
    /// Every child path here must exist in the prefab, because each lookup result is dereferenced
    /// at once.
    /// </summary>
    private void init(GUIResearchLabDialog parent)
    {
        _researchDialog = parent;
        _background = GetComponent<Image>();
        _graphic = transform.Find("Graphic").GetComponent<Image>();
        _levelReq = transform.Find("LevelReq").GetComponent<TextMeshProUGUI>();
        _cost = transform.Find("Cost/Cost/Text").GetComponent<TextMeshProUGUI>();
        _resourceImage = transform.Find("Cost/Cost/Symbol").GetComponent<Image>();
        _cost2 = transform.Find("Cost/Cost2/Text").GetComponent<TextMeshProUGUI>();
        _resourceImage2 = transform.Find("Cost/Cost2/Symbol").GetComponent<Image>();
        _downImage = transform.Find("downImage").GetComponent<Image>();
        _level = transform.Find("Level").GetComponent<TextMeshProUGUI>();
        _maxLevel = transform.Find("MaxLevel").gameObject;
    }

    public void init(GUIResearchLabDialog parent, ICommonModel data)
    {
        // The components must be cached before the parameterless init runs, since that init writes
        // to _graphic.
        init(parent);
        _model = data;
        init();
    }

    private void init()
    {
        _graphic.sprite = _model.getUISprite();
        gameObject.name = _model.getName();
    }

    public void updateData(ResearchLab researchLab, bool researchingAny, TID tidResearching)
    {
        // The level is read from the player's research info, not from the model, because the model
        // may be a stale row.
        int level = (int) Singleton<DataPersistent>.Instance.getMainPlayer().getReserachInfo().getLevel(_model.getTID());

        // For example, a tile built from the level-1 row after the player has researched level 3
        // reloads the level-3 row, so costs and the click use that level.
        if (level != _model.getLevel())
        {
            if (_model.getTID().isUnit())
            {
                _model = BaseModel<UnitModel>.getByTID(_model.getTID(), level);
            }
            else if (_model.getTID().isSpellTid())
            {
                _model = BaseModel<SpellModel>.getByTID(_model.getTID(), level);
            }
            else // research misc
            {
                _model = BaseModel<ResearchesMiscModel>.getByTID(_model.getTID(), level);
            }
        }

        EResource cost = _model.getResourceCost();
        int amount = _model.getUpgradeCost();

        int amount2 = _model.getUpgradeCost2();


        // SIZE is only a placeholder. updateGUI reads the second resource only when amount2 is
        // positive.
        EResource cost2 = EResource.SIZE;

        if (amount2 > 0)
        {
            cost2 = _model.getResourceCost2();
        }

        int maxLevel = _model.getLastLevel().getLevel();
        // For example, a last level of 10 with the player at level 10 gives true.
        bool maxedLvl = maxLevel <= level;
        // The lab level that is needed comes from the model row at the player's current level.
        int labLevel = _model.getCMLevel(level).getResearchLevelReq();

        bool isResearching = tidResearching == _model.getTID();

        updateGUI(researchLab, researchingAny, level, cost, amount, cost2, amount2, labLevel, maxedLvl, isResearching);
    }

    private void updateGUI(ResearchLab researchLab, bool researchingAny, int level, EResource resource, int cost,
        EResource resource2, int cost2, int labLevel, bool maxLevel, bool isResearching)
    {
        KeyValuePair<string, string> levelPair = new KeyValuePair<string, string>("<level>", level.ToString());
        _level.text = TextModel.findByNameAndReplaceLbs(TID.TID_UNIT_LEVEL_GUI, levelPair);

        // The tile in progress stays white while any other research greys the rest. The maxed and
        // lab-too-low branches below set gray again regardless.
        if (isResearching)
        {
            _background.color = Color.white;
        }
        else if (researchingAny || maxLevel)
        {
            _background.color = Color.gray;
        }
        else
        {
            _background.color = Color.white;
        }

        if (maxLevel)
        {
            _background.color = Color.gray;
            _levelReq.gameObject.SetActive(false);
            _resourceImage.gameObject.SetActive(false);
            _cost.gameObject.SetActive(false);
            _resourceImage2.gameObject.SetActive(false);
            _cost2.gameObject.SetActive(false);
            _maxLevel.gameObject.SetActive(true);
            _downImage.gameObject.SetActive(false);
            // Vector4.one * 0.6 converts to a Color of (0.6, 0.6, 0.6, 0.6), which dims the icon
            // and also lowers its alpha.
            _graphic.color = Vector4.one * 0.6f;
        }
        else if (researchLab.buildingModel.Level < labLevel)
        {
            KeyValuePair<string, string> levelPair2 = new KeyValuePair<string, string>("<level>", labLevel.ToString());
            _levelReq.text = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_RESEARCH_LAB_CANNOT_RESEARCH_NO_LEVEL, levelPair2);
            _background.color = Color.gray;
            _levelReq.gameObject.SetActive(true);
            _resourceImage.gameObject.SetActive(false);
            _cost.gameObject.SetActive(false);
            _resourceImage2.gameObject.SetActive(false);
            _cost2.gameObject.SetActive(false);
            _maxLevel.gameObject.SetActive(false);
            _downImage.gameObject.SetActive(false);
            _graphic.color = Vector4.one * 0.6f;
        }
        else // can research
        {
            Sprite sprite = ResourceModel.getResourceIcon(resource);
            _resourceImage.sprite = sprite;
            _cost.text = cost.ToString();

            // The cost turns red when the player cannot afford it. The tile is still shown as
            // researchable.
            if (!Singleton<Requirements>.Instance.haveEnoughResource(resource, cost))
            {
                _cost.color = Color.red;
            }
            else
            {
                _cost.color = Color.white;
            }

            // The second cost row appears only when the second cost is positive, so SIZE is never
            // looked up for an icon.
            if (cost2 > 0)
            {
                _cost2.gameObject.SetActive(true);
                _resourceImage2.gameObject.SetActive(true);
                sprite = ResourceModel.getResourceIcon(resource2);
                _resourceImage2.sprite = sprite;
                _cost2.text = cost2.ToString();

                if (!Singleton<Requirements>.Instance.haveEnoughResource(resource2, cost2))
                {
                    _cost2.color = Color.red;
                }
                else
                {
                    _cost2.color = Color.white;
                }
            }
            else
            {
                _cost2.gameObject.SetActive(false);
                _resourceImage2.gameObject.SetActive(false);
            }

            _levelReq.gameObject.SetActive(false);
            _resourceImage.gameObject.SetActive(true);
            _cost.gameObject.SetActive(true);
            _maxLevel.gameObject.SetActive(false);
            _downImage.gameObject.SetActive(true);
            _graphic.color = Vector4.one;
        }
    }

    public void clickInElement()
    {
        // It sends the model as refreshed by the last updateData, which is the row at the player's
        // current level.
        _researchDialog.clickInElement(_model);
    }
}
