/*
 * Shows the units a defense army building can field and lets the player pick one. updateData
 * builds one entry for each eligible unit, adds placeholder entries, sets scrolling from the
 * list's size and selects the army's current unit. selectUnit fills the right panel and decides
 * whether the choose button is available. clickInChoose then applies the selection to the
 * DefenseArmy or reports why it cannot. Entries are rebuilt on every updateData and destroyed in
 * OnDisable, so the two must alternate.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;


    /// <summary>
    /// Generate the object of item in the Panels with the units in DefenceArmy
    /// </summary>
    public class GUIDefenseArmyDialog : GUIDialogContent
    {
        public GUIDefenseArmyElemnt _prefabElemnt;

        private DefenseArmy _defArmy;

        private UIList _list;

        /// <summary>
        /// Keyed by the model each entry was built with. selectUnit may later re-initialise an
        /// entry with another level while its key stays the same.
        /// </summary>
        private Dictionary<UnitModel, GUIDefenseArmyElemnt> _elements;

        private GUIDefenseArmyElemnt _unitSelected;
        /// <summary>
        /// _unitModelSelected is the unit shown in the right panel, and _defArmyUnitInfoSelected is
        /// the unit the army uses now; clickInChoose compares the two.
        /// </summary>
        private UnitModel _unitModelSelected;
        private UnitModel _defArmyUnitInfoSelected;

        private Image _unitImage;
        private TMPro.TextMeshProUGUI _unitDescription;
        private TMPro.TextMeshProUGUI _chooseButtonText;
        private TMPro.TextMeshProUGUI _defArmyLevelRequired;
        private Image _chooseButton;
        /// <summary>
        /// Set by selectUnit; it is false while the shown unit needs a higher building level.
        /// </summary>
        private bool _canChoose;

        public GameObject _prefabCommingSoonUnit;
        private List<Transform> _elementsCoomingSoon;
        private int _numCommingSoon;

        protected override void init()
        {
            base.init();

            _elementsCoomingSoon = new List<Transform>();
            _list = transform.Find("LeftPanel/Scroll/List").GetComponent<UIList>();
            _elements = new Dictionary<UnitModel, GUIDefenseArmyElemnt>();

            _unitImage = transform.Find("RightPanel/BigImage").GetComponent<Image>();
            _unitDescription = transform.Find("RightPanel/UnitDesc").GetComponent<TMPro.TextMeshProUGUI>();
            _chooseButtonText = transform.Find("RightPanel/ChooseButton/Text").GetComponent<TMPro.TextMeshProUGUI>();

            _chooseButton = transform.Find("RightPanel/ChooseButton").GetComponent<Image>();
            _defArmyLevelRequired = transform.Find("RightPanel/DefenseArmyLevelRequired").GetComponent<TMPro.TextMeshProUGUI>();
            
        }

        private void generateUnits()
        {
            // The units listed depend on the building. The defense army lists research-lab defense
            // units at the player's research level, TID_BUILDING_PVE_DEFENSE_ARMY lists the
            // Monster rows, and any other building gets no entries.
            if (_defArmy.buildingModel.TID == TID.TID_BUILDING_DEFENSE_ARMY)
            {
                UnitModel[] listUnitModels = null;
                listUnitModels = UnitModel.getAllExcelRowsFirstLevel();

                for (int i = 0; i < listUnitModels.Length; i++)
                {
                    UnitModel excelModel = listUnitModels[i];

                    bool isValid = true;
                    isValid &= excelModel.showInResearchLab() && excelModel.UnitType.CompareTo("Defense") == 0;

                    if (isValid)
                    {
                        // A research level above 1 swaps in that level's row; for example, level 3
                        // makes both the entry and its key the level-3 model. At level 0 or 1 the
                        // first-level row is kept.
                        int researchLevel = (int)Singleton<DataPersistent>.Instance.getMainPlayer().getReserachInfo().getLevel(listUnitModels[i].TID);

                        if (researchLevel > 1)
                        {
                            excelModel = UnitModel.getByTID(listUnitModels[i].TID, researchLevel);
                        }
                        _elements.Add(excelModel, generateElement(excelModel, _list.transform));
                    }
                }
            }
            else if (_defArmy.buildingModel.TID == TID.TID_BUILDING_PVE_DEFENSE_ARMY)
            {
                // Unlike the branch above, no research level is applied here; every row of type
                // Monster gets an entry.
                UnitModel[] listUnitModels = UnitModel.getAllExcelRows();

                foreach (UnitModel unitModel in listUnitModels)
                {
                    bool isValid = unitModel.UnitType.CompareTo("Monster") == 0;

                    if (isValid)
                    {
                        _elements.Add(unitModel, generateElement(unitModel, _list.transform));
                    }
                }
            }
        }

        private GUIDefenseArmyElemnt generateElement(UnitModel info, Transform parent)
        {
            GUIDefenseArmyElemnt elem = Instantiate(_prefabElemnt);
            elem.transform.SetParent(parent);
            elem.transform.localScale = Vector3.one;
            elem.init(this, info);
            return elem;
        }

        private void generateCommingSoonUnits()
        {
            for (int j = 0; j < _numCommingSoon; j++)
            {
                _elementsCoomingSoon.Add(generateCommingSoonElement(_list.transform));
            }
        }

        private Transform generateCommingSoonElement(Transform parent)
        {
            Transform elem = Instantiate(_prefabCommingSoonUnit).transform;
            elem.SetParent(parent);
            elem.localScale = Vector3.one;
            // Anchors and pivot at the top-left corner place the placeholder relative to the
            // top-left of the list.
            elem.GetComponent<RectTransform>().anchorMin = new Vector2(0.0f, 1.0f);
            elem.GetComponent<RectTransform>().anchorMax = new Vector2(0.0f, 1.0f);
            elem.GetComponent<RectTransform>().pivot = new Vector2(0.0f, 1.0f);

            return elem;
        }

        protected override void updateData()
        {
            _defArmy = (DefenseArmy)_entity;

            generateUnits();
            generateCommingSoonUnits();

            // Layout and resize run before the size check below, which reads the list's sizeDelta.
            _list.Reposition(reverse: false);
            _list.resize(0, 0);

            // if it hasn't enough size to be scrollable
            if (_list.transform.parent.GetComponent<RectTransform>().sizeDelta.y > _list.transform.GetComponent<RectTransform>().sizeDelta.y)
            {
                // A verticalNormalizedPosition of 1 is the top of a ScrollRect, so the list always
                // opens at its start. Scrolling is turned off when the viewport is taller than the
                // list.
                _list.transform.parent.GetComponent<ScrollRect>().verticalNormalizedPosition = 1.0f;
                _list.transform.parent.GetComponent<ScrollRect>().vertical = false;
            }
            else
            {
                _list.transform.parent.GetComponent<ScrollRect>().vertical = true;
                _list.transform.parent.GetComponent<ScrollRect>().verticalNormalizedPosition = 1.0f;
            }

            foreach (KeyValuePair<UnitModel, GUIDefenseArmyElemnt> kvp in _elements)
            {
                kvp.Value.updateData(_defArmy);
            }

            // Unmarks the previous selection before selecting the unit the army uses now.
            if (_unitSelected != null)
            {
                _unitSelected.setSelected(false);
            }
            _defArmyUnitInfoSelected = _defArmy.getUnitModel();
            selectUnit(_defArmyUnitInfoSelected);
        }

        /// <summary>
        /// Unity calls this when the dialog is disabled. Destroying every child of the list,
        /// placeholders included, and clearing _elements lets the next updateData rebuild the list
        /// without duplicate keys, which Dictionary.Add would reject.
        /// </summary>
        private void OnDisable()
        {
            base.onDisable();
            if (_list != null)
            {
                foreach (Transform elem in _list.transform)
                {
                    Destroy(elem.gameObject);
                }
                _elements.Clear();
            }

        }

        public override void hide()
        {
            base.hide();
        }

        /// <summary>
        /// marks in the panel the model and showes the image and text about the unit.
        /// </summary>
        private void selectUnit(UnitModel unitInfo)
        {
            /// Sets the model to be applied
            _unitModelSelected = unitInfo;

            // When the exact model is not a key, the entry is found by TID. If that entry's model
            // has a different level, the entry is re-initialised with the row at unitInfo's level
            // so the panel shows the army's actual level, while the dictionary key keeps the old
            // model.
            if (!_elements.ContainsKey(unitInfo))
            {

                foreach (KeyValuePair<UnitModel, GUIDefenseArmyElemnt> kvp in _elements)
                {
                    if (unitInfo.TID == kvp.Key.TID)
                    {
                        if (unitInfo.Level == kvp.Value.getUnitModel().Level)
                        {
                            _unitSelected = kvp.Value;
                            _unitSelected.updateData(_defArmy);
                        }
                        else
                        {
                            _elements[kvp.Key].init(this, UnitModel.getByTID(kvp.Key.TID, unitInfo.Level));
                            _unitSelected = _elements[kvp.Key];
                            _unitSelected.updateData(_defArmy);
                        }

                    }
                }
            }
            else
            {
                _unitSelected = _elements[unitInfo];
            }



            _unitSelected.setSelected(true);
            _unitImage.sprite = GarnoVikSpriteCache.Instance.spriteByName(unitInfo.BigPicture, unitInfo.ExportNameBase);

            _unitDescription.text = TextModel.findByNameAndReplaceLbs(unitInfo.InfoTID);

            // The button reads as already chosen when the shown unit is the army's current one.
            if (_defArmyUnitInfoSelected == unitInfo)
            {
                TID tid = TID.TID_TEXT_DEF_ARMY_DIALOG_ALREADY_CHOOSE;
                _chooseButtonText.text = TextModel.findByNameAndReplaceLbs(tid);
            }
            else
            {
                TID tid = TID.TID_TEXT_DEF_ARMY_DIALOG_CHOOSE;
                _chooseButtonText.text = TextModel.findByNameAndReplaceLbs(tid);
            }

            // A unit whose BuildingUnlockLevel is above the building's level hides the button and
            // shows the required level instead. For example, a unit with unlock level 4 is locked
            // on a level-3 building.
            if (unitInfo.BuildingUnlockLevel > _defArmy.getCommonModel().getLevel())
            {
                _chooseButton.gameObject.SetActive(false);
                _canChoose = false;
                _defArmyLevelRequired.gameObject.SetActive(true);
                KeyValuePair<string, string> pair = new KeyValuePair<string, string>("<level>", unitInfo.BuildingUnlockLevel.ToString());
                _defArmyLevelRequired.text = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_DEF_ARMY_DIALOG_LEVEL_REQUIRED, pair);
            }
            else
            {
                _chooseButton.gameObject.SetActive(true);
                _chooseButton.color = Color.white;
                _canChoose = true;
                _defArmyLevelRequired.gameObject.SetActive(false);
            }
        }

        public void clickInUnit(UnitModel unitInfo)
        {
            // Unmarks the old entry first, because selectUnit only marks the new one.
            if (_unitSelected != null)
            {
                _unitSelected.setSelected(false);
            }
            selectUnit(unitInfo);
        }

        public void clickInInfo(UnitModel unitInfo)
        {
            if (GUIManager.Instance != null)
                GUIManager.Instance.openDialog(GUIManager.EDialogs.InfoDataDialog, unitInfo, null);
        }

        /// <summary>
        /// Three outcomes: a locked unit gives an error, choosing the army's current unit again
        /// gives an error, and any other unit is applied to the army and the dialog closes.
        /// </summary>
        public void clickInChoose()
        {
            if (_canChoose)
            {
                if (_unitModelSelected == _defArmyUnitInfoSelected)
                {
                    string text = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_DEF_ARMY_DIALOG_UNIT_ALREADY_SELECTED);
                    BothGUIManager.Instance.showMessage(text, Color.red);
                }
                else
                {
                    _defArmy.changeUnitModel(_unitModelSelected);
                    hide();
                }
            }
            else
            {
                string text = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_DEF_ARMY_DIALOG_CANNOT_EQUIP_UNIT);
                BothGUIManager.Instance.showMessage(text, Color.red);
            }
        }
    }
