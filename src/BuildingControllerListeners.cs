/*
 * Keeps one listener list per building event (placement validity, selection, upgrade, load,
 * position, remove, repair) for a single battle-map entity, and gives each list add, remove and
 * execute methods. Each list stays null until its first add, and every execute method treats a
 * null list as having no listeners. The can-build, selection and position lists are ordered by a
 * priority index given at add time; the other lists keep the order in which listeners were added.
 * The can-build and selection lists can be run one second later through the global time planner,
 * which reads the current state from the controller. dispose empties every list and drops the
 * controller.
 */
using System.Collections.Generic;
public class BuildingControllerListeners : IListener {
    public delegate void BuildingLeftInARightPosition();

    public delegate bool CanBuildListener(bool var);

    public delegate void FinishLoadListener(bool finishOk);

    public delegate void FinishRemoveListener();

    public delegate void FinishRepairListener();

    public delegate void FinishUpgradeListener(bool finishOk);

    public delegate bool SelectedListener(bool var);

    public delegate void StartRemoveListener();

    public delegate void StartRepairListener();

    public delegate void StartUpgradeListener();

    /// <summary>
    /// Source of the state that the delayed can-build and selection runs read.
    /// </summary>
    private BattleMapEntityController _battleMapEntityController;
    private List<CanBuildListener> _canBuildListeners;
    private List<BuildingLeftInARightPosition> _buildingLeftInARightPosition;
    private List<SelectedListener> _selectedListeners;
    private List<StartUpgradeListener> _startUpgradeListeners;
    private List<FinishUpgradeListener> _finishUpgradeListeners;
    private List<FinishLoadListener> _finishLoadListener;
    private List<StartRemoveListener> _startRemoveListeners;
    private List<FinishRemoveListener> _finishRemoveListeners;
    private List<StartRepairListener> _startRepairListeners;
    private List<FinishRepairListener> _finishRepairListeners;

    public BuildingControllerListeners(BattleMapEntityController buildingController) {
        _battleMapEntityController = buildingController;
    }

    /// <summary>
    /// A null or empty list is replaced by a new one holding only this listener at index 0,
    /// whatever priority was passed. Otherwise the priority is the insert index: a priority above
    /// Count is lowered to Count - 1, so with 3 listeners a priority of 5 inserts at index 2, while
    /// a priority equal to Count appends. A negative priority makes Insert throw.
    /// </summary>
    public void addCanBuildListener(CanBuildListener newListener, int priority = 1) {
        if (_canBuildListeners == null || _canBuildListeners != null && _canBuildListeners.Count == 0) {
            _canBuildListeners = new List<CanBuildListener>();
            priority = 0;

            _canBuildListeners.Add(newListener);
            return;
        }
        if (priority > _canBuildListeners.Count) {
            priority = _canBuildListeners.Count - 1;
        }
        _canBuildListeners.Insert(priority, newListener);
    }

    public void removeCanBuildListener(CanBuildListener listener) {
        if (_canBuildListeners == null) {
            return;
        }
        _canBuildListeners.Remove(listener);
    }

    /// <summary>
    /// Runs from the last index down to index 0, so a listener inserted at a low priority index
    /// runs late. It stops at the first listener that returns false and reports false. A null list,
    /// or a list with no listeners, reports true.
    /// </summary>
    public bool executeCanBuildListeners(bool canBuild) {
        if (_canBuildListeners == null) {
            return true;
        }
        for (int i = _canBuildListeners.Count - 1; i >= 0; i--) {
            if (!_canBuildListeners[i](canBuild)) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// The canBuild and time arguments are not read. The state passed to the listeners is taken
    /// from the controller when the timer fires.
    /// </summary>
    public void executeCanBuildListenerInXSeconds(bool canBuild, float time) {
        // The global time planner holds the one-second wait and fires it on the main thread.
        SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), 1, executeCBL);
    }

    private void executeCBL() {
        executeCanBuildListeners(_battleMapEntityController.canBuild());
    }

    /// <summary>
    /// Unlike the can-build list, the priority is not clamped. It must be between 0 and Count, or
    /// Insert throws. A null or empty list starts fresh with the listener at index 0.
    /// </summary>
    public void addSelectedListener(SelectedListener newListener, int priority = 1) {
        if (_selectedListeners == null || _selectedListeners.Count == 0) {
            _selectedListeners = new List<SelectedListener>();
            priority = 0;
        }
        _selectedListeners.Insert(priority, newListener);
    }

    public void removeSelectedListener(SelectedListener listener) {
        if (_selectedListeners == null) {
            return;
        }
        _selectedListeners.Remove(listener);
    }

    /// <summary>
    /// Runs in index order, from 0 upward, which is the reverse of the can-build order. It stops at
    /// the first false result. A null list reports true.
    /// </summary>
    public bool executeSelectedListeners(bool selected) {
        if (_selectedListeners == null) {
            return true;
        }
        for (int i = 0; i < _selectedListeners.Count; i++) {
            if (!_selectedListeners[i](selected)) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Selection state is set on the controller right away; listeners run a second later, on the
    /// main thread, using whatever isSelected() returns at that moment.
    /// </summary>
    public void executeSelectedListenerInXSeconds(bool selected, float time) {
        // Setting the state before scheduling lets executeSL read this value back through
        // isSelected() when the timer fires.
        _battleMapEntityController.setSelected(selected);
        SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), 1, executeSL);
    }

    private void executeSL() {
        executeSelectedListeners(_battleMapEntityController.isSelected());
    }

    public void addStartUpgradeListener(StartUpgradeListener newListener) {
        if (_startUpgradeListeners == null) {
            _startUpgradeListeners = new List<StartUpgradeListener>();
        }
        _startUpgradeListeners.Add(newListener);
    }

    public void removeStartUpgradeListener(StartUpgradeListener listener) {
        if (_startUpgradeListeners == null) {
            return;
        }
        _startUpgradeListeners.Remove(listener);
    }

    /// <summary>
    /// This execute method and the other plain execute methods below walk the list backwards. A
    /// listener can therefore remove itself during the call without causing the next listener to be
    /// skipped.
    /// </summary>
    public void executeStartUpgradeListener() {
		if (_startUpgradeListeners == null) {
			return;
		}
        for (int i = _startUpgradeListeners.Count - 1; i >= 0; i--) {
            _startUpgradeListeners[i]();
        }
    }

    public void addFinishUpgradeListener(FinishUpgradeListener newListener) {
        if (_finishUpgradeListeners == null) {
            _finishUpgradeListeners = new List<FinishUpgradeListener>();
        }
        _finishUpgradeListeners.Add(newListener);
    }

    public void removeFinishUpgradeListener(FinishUpgradeListener listener) {
        if (_finishUpgradeListeners == null) {
            return;
        }
        _finishUpgradeListeners.Remove(listener);
    }

    public void executeFinishUpgradeListener(bool finishOk) {
		if (_finishUpgradeListeners == null) {
			return;
		}
        // The index check is needed because a listener may remove more than one entry during its
        // call. Without it, the next, lower index could then be past the end of the shrunk list.
        for (int i = _finishUpgradeListeners.Count - 1; i >= 0; i--) {
            if (i < _finishUpgradeListeners.Count) {
                _finishUpgradeListeners[i](finishOk);
            }
        }
    }

    public void addFinishLoadListener(FinishLoadListener newListener) {
		if (_finishLoadListener == null) {
			_finishLoadListener = new List<FinishLoadListener> ();
		}
		_finishLoadListener.Add (newListener);
	}

	public void removeFinishLoadListener(FinishLoadListener listener) {
		if (_finishLoadListener == null) {
			return;
		}
		_finishLoadListener.Remove(listener);
	}

	public void executeFinishLoadListener(bool finishOk){
		if (_finishLoadListener == null) {
			return;
		}
		for (int i = _finishLoadListener.Count - 1; i >= 0 ; i--) {
			_finishLoadListener [i](finishOk);
		}
	}

	/// <summary>
	/// Uses the same unclamped priority rule as addSelectedListener.
	/// </summary>
	public void addBuildingLeftInARightPositionListener(BuildingLeftInARightPosition newListener, int priority = 1) {
        if (_buildingLeftInARightPosition == null || _buildingLeftInARightPosition.Count == 0) {
            _buildingLeftInARightPosition = new List<BuildingLeftInARightPosition>();
            priority = 0;
        }
        _buildingLeftInARightPosition.Insert(priority, newListener);
    }

    public void removeBuildingLeftInARightPositionListener(BuildingLeftInARightPosition listener) {
        if (_buildingLeftInARightPosition == null) {
            return;
        }
        _buildingLeftInARightPosition.Remove(listener);
    }

    /// <summary>
    /// The listeners cannot veto anything, so the method reports true in every case.
    /// </summary>
    public bool executeBuildingLeftInARightPositionListeners() {
        if (_buildingLeftInARightPosition == null) {
            return true;
        }
        for (int i = _buildingLeftInARightPosition.Count - 1; i >= 0; i--) {
            _buildingLeftInARightPosition[i]();
        }
        return true;
    }

    /// <summary>
    /// The remove and repair lists follow the plain pattern: they are created lazily, listeners are
    /// appended, and execution runs from the last one added to the first.
    /// </summary>
    public void addStartRemoveListener(StartRemoveListener newListener) {
        if (_startRemoveListeners == null) {
            _startRemoveListeners = new List<StartRemoveListener>();
        }
        _startRemoveListeners.Add(newListener);
    }

    public void addFinishRemoveListener(FinishRemoveListener listener) {
        if (_finishRemoveListeners == null) {
            _finishRemoveListeners = new List<FinishRemoveListener>();
        }
        _finishRemoveListeners.Add(listener);
    }

    public void executeStartRemoveListener() {
		if (_startRemoveListeners == null) {
			return;
		}
        for (int i = _startRemoveListeners.Count - 1; i >= 0; i--) {
            _startRemoveListeners[i]();
        }
    }

    public void executeFinishRemoveListener() {
        if (_finishRemoveListeners != null) {
			for (int i = _finishRemoveListeners.Count - 1; i >= 0; i--) {
                _finishRemoveListeners[i]();
            }
        }
    }

    public void removeStartRemoveListener(StartRemoveListener listener) {
        if (_startRemoveListeners != null) {
            _startRemoveListeners.Remove(listener);
        }
    }

    public void removeFinishRemoveListener(FinishRemoveListener listener) {
        if (_finishRemoveListeners != null) {
            _finishRemoveListeners.Remove(listener);
        }
    }

    public void addStartRepairListener(StartRepairListener newListener) {
        if (_startRepairListeners == null) {
            _startRepairListeners = new List<StartRepairListener>();
        }
        _startRepairListeners.Add(newListener);
    }

    public void addFinishRepairListener(FinishRepairListener listener) {
        if (_finishRepairListeners == null) {
            _finishRepairListeners = new List<FinishRepairListener>();
        }
        _finishRepairListeners.Add(listener);
    }

    public void executeStartRepairListener() {
		if (_startRepairListeners == null) {
			return;
		}
        for (int i = _startRepairListeners.Count - 1; i >= 0; i--) {
            _startRepairListeners[i]();
        }
    }

    public void executeFinishRepairListener() {
        if (_finishRepairListeners != null) {
            for (int i = _finishRepairListeners.Count - 1; i >= 0; i--) {
                _finishRepairListeners[i]();
            }
        }
    }

    public void removeStartRepairListener(StartRepairListener listener) {
        if (_startRepairListeners != null) {
            _startRepairListeners.Remove(listener);
        }
    }

    public void removeFinishRepairListener(FinishRepairListener listener) {
        if (_finishRepairListeners != null) {
            _finishRepairListeners.Remove(listener);
        }
    }

    /// <summary>
    /// The lists are cleared, not set to null. After this call, an add goes straight to the
    /// non-null path: for the priority lists an empty list is rebuilt at index 0, and for the plain
    /// lists the listener is appended.
    /// </summary>
    public void dispose() {
        _battleMapEntityController = null;
        if (_canBuildListeners != null) {
            _canBuildListeners.Clear();
        }
        if (_buildingLeftInARightPosition != null) {
            _buildingLeftInARightPosition.Clear();
        }
        if (_selectedListeners != null) {
            _selectedListeners.Clear();
        }
        if (_startUpgradeListeners != null) {
            _startUpgradeListeners.Clear();
        }
        if (_finishUpgradeListeners != null) {
            _finishUpgradeListeners.Clear();
        }
        if (_finishLoadListener != null) {
            _finishLoadListener.Clear();
        }
        if (_startRemoveListeners != null) {
            _startRemoveListeners.Clear();
        }
        if (_finishRemoveListeners != null) {
            _finishRemoveListeners.Clear();
        }
        if (_startRepairListeners != null) {
            _startRepairListeners.Clear();
        }
        if (_finishRepairListeners != null) {
            _finishRepairListeners.Clear();
        }
    }
}
