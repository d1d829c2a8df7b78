/*
 * Drives the barrack's unit-training dialog. init builds one button for each attack unit that has
 * a training resource and pads the row to ten slots with placeholder entries. updateData refreshes
 * the buttons for the barrack's level and subscribes to each training resource, and hide
 * unsubscribes. Clicks arrive through clickInUnit, which queues a unit, offers to buy the missing
 * resource with gems, or shows a throttled error. Units queued during one press are counted in
 * unitsToBeSent and sent to the barrack as one train command by stopClickInUnit, while
 * _lastUnitModel and _gems carry the chosen unit and its price from a click to the confirmation
 * dialog's callbacks.
 */
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using Warlanders.Networking;


    public class GUIBarrackDialog : GUIDialogContent
    {
        public GUIBarrackDialogElemnt _prefabElemnt;
        public GUIBarrackProductionElemnt _prefabProductionElemnt;
        public GameObject _prefabCommingSoonUnit;

        private Barrack _barrack;
        private List<GUIBarrackDialogElemnt> _elements;
        private List<Transform> _elementsCoomingSoon;
        private GUIBarrackProduction _barrackProduction;
        private UnitModel _lastUnitModel;
        private UIList _list;
        /// <summary>
        /// _gems holds the price of the confirmation dialog that is open now; getGemsCost returns
        /// it for the button label and the accept callback spends it. ObscuredInt keeps the value
        /// encoded in memory.
        /// </summary>
        private ObscuredInt _remainingRes, _gems;
        /// <summary>
        /// Minimum number of real-time seconds before the same unit's error message is shown again.
        /// </summary>
        private float _timeIntervalErrorMessage = 0.5f;
        private bool _enableInfo;
        private List<EResource> _listResToListen;
        /// <summary>
        /// _lastTimeTID and _lastTimeShowMessage record which unit's error was shown last and when,
        /// for the throttle in clickInUnit.
        /// </summary>
        private TID _lastTimeTID;
        private float _lastTimeShowMessage;
        /// <summary>
        /// Filled by clickInFinishNowWithFull with one entry for each queued unit that would pass
        /// the population limit; these are removed from production when that dialog is accepted.
        /// </summary>
        private List<UnitModel> _unitsToRemove;
        private GUIHoldElement _holdingElement;
        private int _holdingNumberUnits;
        /// <summary>
        /// Number of units added to production for each model since the press began;
        /// stopClickInUnit drains it.
        /// </summary>
        private Dictionary<UnitModel, int> unitsToBeSent;

        protected override void init()
        {
            base.init();

            // These child paths must exist in the dialog prefab; if one is missing, Find returns
            // null and the GetComponent call on it throws.
            _list = transform.Find("UnitButtons/UnitList").GetComponent<UIList>();
            _barrackProduction = transform.Find("UnitProduction").GetComponent<GUIBarrackProduction>();
            _barrackProduction.init(this, _prefabProductionElemnt);

            _elements = new List<GUIBarrackDialogElemnt>();
            _elementsCoomingSoon = new List<Transform>();
            _enableInfo = true;

            unitsToBeSent = new Dictionary<UnitModel, int>();
            // generateUnits must run first, because the number of placeholder entries is computed
            // from _elements.Count.
            generateUnits();
            generateCommingSoonUnits();
        }

        private void generateUnits()
        {
            UnitModel[] listModels = UnitModel.getAllExcelRowsFirstLevel();

            _listResToListen = new List<EResource>();

            for (int i = 0; i < listModels.Length; i++)
            {
                UnitModel model = listModels[i];

                // A unit with no training resource cannot be trained here, so it gets no button.
                if (string.IsNullOrEmpty(model.TrainingResource))
                {
                    continue;
                }

                if (!string.IsNullOrEmpty(model.UnitType) && model.UnitType.CompareTo("Attack") == 0)
                {
                    _elements.Add(generateElement(model, _list.transform));
                    // The resource is found by upper-casing the TrainingResource text and parsing
                    // it as an EResource member name; Enum.Parse throws if no member matches. The
                    // same parsing is repeated wherever a unit's resource is needed.
                    EResource resource = (EResource)(int)System.Enum.Parse(typeof(EResource), model.TrainingResource.ToUpper());
                    _listResToListen.Add(resource);
                }
            }
            _list.Reposition(true);
        }

        private void generateCommingSoonUnits()
        {
            // Pads the list to ten entries. With ten or more real units the count is zero or
            // negative and no placeholder is made; for example, 7 attack units give 3
            // placeholders.
            int numCommingSoon = 10 - _elements.Count;

            for (int j = 0; j < numCommingSoon;j++)
            {
                _elementsCoomingSoon.Add(generateCommingSoonElement(_list.transform));
            }

            _list.Reposition(true);
        }

        private void clearAllUnits()
        {
            for (int i = 0; i < _elements.Count; i++)
            {
                // DestroyImmediate removes the objects at once rather than at the end of the
                // frame.
                DestroyImmediate(_elements[i].gameObject);
            }
            _elements.Clear();

            for (int i = 0; i < _elementsCoomingSoon.Count; i++)
            {
                DestroyImmediate(_elementsCoomingSoon[i].gameObject);
            }
            _elements.Clear();
            _elementsCoomingSoon.Clear();
        }

        protected override void updateData()
        {
            // _entity is cast with as, so an entity that is not a Barrack leaves _barrack null and
            // the next line throws.
            _barrack = _entity as Barrack;

            int buildingLevel = _barrack.buildingModel.Level;
            for (int i = 0; i < _elements.Count; i++)
            {
                _elements[i].updateData(buildingLevel, true);
            }

            _barrackProduction.updateData(_entity);

            // Each resource in _listResToListen gets changeInResource as a listener, so a change
            // to any of them re-checks every button's cost; hide removes the same listeners.
            for (int i = _listResToListen.Count - 1; i >= 0; i--)
            {
                Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().addListener(_listResToListen[i], changeInResource);
            }
        }

        public override void hide()
        {
            base.hide();
            for (int i = _listResToListen.Count - 1; i >= 0; i--)
            {
                Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().removeListener(_listResToListen[i], changeInResource);
            }
            _barrackProduction.removeListener();
        }

        private Transform generateCommingSoonElement(Transform parent)
        {
            Transform elem = Instantiate(_prefabCommingSoonUnit).transform;
            elem.transform.SetParent(parent);
            // SetParent keeps the world transform by default, so the local scale is reset to one
            // to match the parent's scale.
            elem.transform.localScale = Vector3.one;

            return elem;
        }

        private GUIBarrackDialogElemnt generateElement(UnitModel info, Transform parent)
        {
            GUIBarrackDialogElemnt elem = Instantiate(_prefabElemnt);
            elem.transform.SetParent(parent);
            elem.transform.localScale = Vector3.one;
            elem.init(this, info);
            return elem;
        }


        /// <summary>
        /// Accept callback of the buy-resource dialog. Only if the gem spend succeeds does it
        /// recompute the amount with the same rule as clickInUnit, credit that amount to the
        /// player's resource locally, queue _lastUnitModel through createUnit, and report the
        /// purchase to the server as a BuyResources command with the resource's TID and the amount.
        /// </summary>
        private void spendGemsAndCreateUnit()
        {
            if (GUIManager.Instance != null && GUIManager.Instance.spendGems(_gems, _dialog))
            {
                EResource resource = (EResource)(int)System.Enum.Parse(typeof(EResource), _lastUnitModel.TrainingResource.ToUpper());
                // Amount rule: buy 10% of the resource's maximum, raised to 50% when that 10% does
                // not exceed the unit's cost. For example, max 1000 and cost 150 give 100, which
                // is too little, so 500 is bought; with cost 80 the amount stays 100.
                int amount = Mathf.FloorToInt(Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getMaxValue(resource) * 0.1f);
                if (amount <= _lastUnitModel.TrainingCost)
                {
                    amount = Mathf.FloorToInt(Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getMaxValue(resource) * 0.5f);
                }
                Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().modifyCurrentValue(resource, amount, null);
                createUnit();
                Client.sendCmd(CMD.BuyResources, this, ResourceManager.EResourceToTID(resource).ToStringAsInt(), amount.ToString());
            }
        }


        private void createUnit()
        {
            // This check also covers the path from spendGemsAndCreateUnit, which has no housing
            // check of its own.
            if (_barrack.canAddToProduction(_lastUnitModel.HousingSpace))
            {
                // Counts the unit for the next stopClickInUnit. Repeated adds during one press
                // raise the count, so three adds send one command for 3 units.
                if (!unitsToBeSent.ContainsKey(_lastUnitModel))
                    unitsToBeSent.Add(_lastUnitModel, 1);
                else
                    unitsToBeSent[_lastUnitModel] += 1;

                _barrack.addUnitToProduction(_lastUnitModel);

                // Buttons re-check their costs here as well as on the resource-change events that
                // reach changeInResource.
                checkAllCost();
            }
        }

        private void checkAllCost()
        {
            for (int i = 0; i < _elements.Count; i++)
            {
                _elements[i].checkCost();
            }
        }

        /// <summary>
        /// Matches the resource listener signature; it ignores current and max and re-checks all
        /// costs.
        /// </summary>
        public void changeInResource(int current, int max)
        {
            checkAllCost();
        }

        /// <summary>
        /// When block is true, only the level-required message is shown. Otherwise enoughtRes
        /// chooses between queuing the unit at once and offering a gem purchase. _lastUnitModel is
        /// set first because createUnit and the confirmation callback both read it.
        /// </summary>
        public void clickInUnit(UnitModel unitInfo, bool block, bool enoughtRes)
        {
            _lastUnitModel = unitInfo;

            if (!block)
            {
                if (_barrack.canAddToProduction(_lastUnitModel.getHousingSpace()))
                {
                    if (enoughtRes)
                    {
                        createUnit();
                    }
                    else
                    {
                        EResource resource = (EResource)(int)System.Enum.Parse(typeof(EResource), unitInfo.TrainingResource.ToUpper());
                        int amount = Mathf.FloorToInt(Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getMaxValue(resource) * 0.1f);
                        if (unitInfo.TrainingCost >= amount)
                        {
                            amount = Mathf.FloorToInt(Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getMaxValue(resource) * 0.5f);
                        }
                        // The price is kept in _gems so that the dialog's amount button and
                        // spendGemsAndCreateUnit use the same value.
                        _gems = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().gemsForResource(resource, amount);

                        GUIConfirmationDialogInfo confirmInfo = new GUIConfirmationDialogInfo();
                        confirmInfo.oneButton = true;
                        confirmInfo.headerText = TID.TID_BARRACK_CONFIRMATION_BUY_10_PERCENT_RESOURCE_HEADER;
                        confirmInfo.headerParameters.Add(new KeyValuePair<string, string>("<resource>", ResourceManager.EresourceToString(resource)));
                        confirmInfo.mainText = TID.TID_BARRACK_CONFIRMATION_BUY_10_PERCENT_RESOURCE;
                        confirmInfo.mainTextParameters.Add(new KeyValuePair<string, string>("<current>", amount.ToString()));
                        confirmInfo.mainTextParameters.Add(new KeyValuePair<string, string>("<resource>", ResourceManager.EresourceToString(resource)));
                        confirmInfo.buttonAmountMethod = getGemsCost;
                        confirmInfo.acceptMethod = spendGemsAndCreateUnit;
                        BothGUIManager.Instance.showConfirmationDialog(confirmInfo);
                    }
                }
                else
                {
                    // Throttle: the message is shown at once for a different unit, and for the
                    // same unit only after more than _timeIntervalErrorMessage seconds. For
                    // example, two clicks on the same unit at 10.0 s and 10.3 s show it once; a
                    // third at 10.6 s shows it again.
                    if ((_lastTimeTID == unitInfo.TID && Time.realtimeSinceStartup - _lastTimeShowMessage > _timeIntervalErrorMessage) ||
                        _lastTimeTID != unitInfo.TID)
                    {
                        _lastTimeShowMessage = Time.realtimeSinceStartup;
                        _lastTimeTID = unitInfo.TID;
                        string text = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_BARRACK_CAPACITY_FULL);
                        BothGUIManager.Instance.showMessage(text, Color.red);
                    }
                    // A full barrack ends any hold that is running on the buttons.
                    finishHold();
                }
            }
            else
            {
                if ((_lastTimeTID == unitInfo.TID && Time.realtimeSinceStartup - _lastTimeShowMessage > _timeIntervalErrorMessage) ||
                        _lastTimeTID != unitInfo.TID)
                {
                    _lastTimeShowMessage = Time.realtimeSinceStartup;
                    _lastTimeTID = unitInfo.TID;

                    KeyValuePair<string, string> pair = new KeyValuePair<string, string>("<level>", unitInfo.BuildingUnlockLevel.ToString());
                    string text = TextModel.findByNameAndReplaceLbs(TID.TID_BARRACK_DIALOG_BARRACK_LEVEL_REQUIRED, pair);
                    BothGUIManager.Instance.showMessage(text, Color.red);
                }
            }
        }

        /// <summary>
        /// Called when the press on a unit ends. It sends all units counted for that unit as one
        /// train command and drops the count; if none were added, nothing is sent.
        /// </summary>
        public void stopClickInUnit(UnitModel unitInfo)
        {
            if (unitsToBeSent.ContainsKey(unitInfo))
            {
                int amount = unitsToBeSent[unitInfo];
                unitsToBeSent.Remove(unitInfo);
                _barrack.sendCommandTrainUnits(unitInfo, amount);
            }
        }

        /// <summary>
        /// Prices finishing the queue under the population limit. It walks the queue in order and
        /// adds each unit's housing space to a running total. A unit whose total would pass the
        /// maximum is marked for removal, and the others add their training time. Example: at
        /// population 18 of 20, a queue of two units of space 1 and then one of space 2 gives
        /// totals 19 and 20, which fit, and 22, which does not, so the third unit is removed. The
        /// total still counts removed units, so once the limit is passed every later unit with
        /// positive space is removed too.
        /// </summary>
        public void clickInFinishNowWithFull()
        {
            _unitsToRemove = new List<UnitModel>();

            int poblationActual = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getCurrentValue(EResource.POBLATION);
            int poblationMax = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getMaxValue(EResource.POBLATION);
            Productions.UnitProduction production = UnitProductionManager.Instance.getProduction(_barrack.getID()) as Productions.UnitProduction;

            List<UnitProfiles.UnitP> prot = production.getUnitPrototypes();
            int len = prot.Count;
            UnitModel model;
            int housingSpace = 0;
            double totalTime = 0.0;
            for (int i = 0; i < len; i++)
            {
                model = BaseModel<UnitModel>.getByTID(prot[i].tid, prot[i].level);

                // Each prototype stands for count units of one model and level, so the inner loop
                // handles them one at a time.
                for (int j = (int)prot[i].count - 1; j >= 0; j--)
                {
                    housingSpace += model.getHousingSpace();

                    if (poblationActual + housingSpace > poblationMax)
                    {
                        _unitsToRemove.Add(model);
                    }
                    else
                    {
                        // Only the first unit counted, the one in training, uses the remaining
                        // seconds; every other unit uses its full TrainingTime.
                        totalTime += (i > 0 || j < (int)prot[i].count - 1) ? (float)model.TrainingTime : (float)production.getTimeProtoypeInProgress().remainingSecPerUnit;
                    }

                }

            }

            // The gem price is based only on the time of the units that fit.
            _gems = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().gemsForTime((float)totalTime);

            GUIConfirmationDialogInfo info = new GUIConfirmationDialogInfo();
            info.headerText = TID.TID_BARRACK_FINISH_NOW_REMOVING_QUEUE_HEADER;
            info.mainText = TID.TID_BARRACK_FINISH_NOW_REMOVING_QUEUE;
            info.oneButton = true;
            info.acceptMethod = spendGemsTrainPosibleAndRemoveNoPosibleUnits;
            info.buttonAmountMethod = getGemsCost;
            BothGUIManager.Instance.showConfirmationDialog(info);
        }

        /// <summary>
        /// Spends _gems, removes the units marked as not fitting, then finishes production with the
        /// same gem amount.
        /// </summary>
        private void spendGemsTrainPosibleAndRemoveNoPosibleUnits()
        {
            if (GUIManager.Instance.spendGems(_gems, _dialog))
            {
                _barrack.removeFromProduction(_unitsToRemove);
                clickInFinishNow(_gems);
            }
        }

        public int getGemsCost()
        {
            return _gems;
        }

        /// <summary>
        /// Calls finish on each button's GUIHoldElement in list order and stops after the first one
        /// that returns true, so later buttons are not called. Every button must carry a
        /// GUIHoldElement component.
        /// </summary>
        public void finishHold()
        {
            bool blocked = false;
            int index = 0;
            while (!blocked && index < _elements.Count)
            {
                blocked = _elements[index].GetComponent<GUIHoldElement>().finish();
                index++;
            }

        }

        public void clickInInfo(UnitModel unitInfo)
        {
            // While enableInfoButton has turned info off, the click is ignored; otherwise the
            // dialog data is refreshed before the info dialog opens.
            if (!_enableInfo)
            {
                return;
            }
            updateData();
            if (GUIManager.Instance != null)
                GUIManager.Instance.openDialog(GUIManager.EDialogs.InfoDataDialog, unitInfo, null);
        }

        public void clickInRemove(UnitModel unitInfo)
        {
            _barrack.removeUnitToProduction(unitInfo);
        }

        public void clickInFinishNow(int gemsToFinish)
        {
            _barrack.finishProduction(gemsToFinish);
        }

        public void enableInfoButton(bool setEnable)
        {
            _enableInfo = setEnable;
        }

		
	}
