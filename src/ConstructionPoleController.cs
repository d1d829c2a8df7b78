/*
 * Shows construction poles around a map building while it is being upgraded, removed or repaired.
 * initListeners subscribes to the entity controller's events. Start events load poles through the
 * battle map's complement factory, and poles are stored through addPole. Finish events reset each
 * pole's scale and return it to the pool. initListeners must run before OnDestroy, which
 * dereferences the controller.
 */
using System.Collections.Generic;
using UnityEngine;

public class ConstructionPoleController : MonoBehaviour
{
    private List<Transform> _poles;
    private BattleMapEntityController _battleMapEntityController;

    /// <summary>
    /// The component starts disabled. The list is created here, and addPole recreates it if it is
    /// null.
    /// </summary>
    private void Awake()
    {
        enabled = false;	
        _poles = new List<Transform>();
    }

    /// <summary>
    /// Start of upgrade, removal and repair all map to startUpgrade. Finish of removal and repair
    /// map to finishRemove.
    /// </summary>
    public void initListeners (BattleMapEntityController battleMapEntityController)
    {
    	_battleMapEntityController = battleMapEntityController;
    	_battleMapEntityController.getListeners ().addCanBuildListener (moveBuilding, ListenerPriority.MEDIUM);
    	_battleMapEntityController.getListeners ().addStartUpgradeListener (startUpgrade);
    	_battleMapEntityController.getListeners ().addFinishUpgradeListener (finishUpgrade);
    	_battleMapEntityController.getListeners ().addStartRemoveListener (startUpgrade);
    	_battleMapEntityController.getListeners ().addFinishRemoveListener (finishRemove);
    	_battleMapEntityController.getListeners ().addStartRepairListener (startUpgrade);
    	_battleMapEntityController.getListeners ().addFinishRepairListener (finishRemove);
    }

    /// <summary>
    /// Restores poles for an entity that is already upgrading or being removed when the map loads.
    /// </summary>
    private void onBattleMapLoaded ()
    {
		if (_battleMapEntityController != null) {
			if (_battleMapEntityController.isUpgrading() || _battleMapEntityController.isRemoving()) {
				startUpgrade();
			}
		}
    }

    private void startUpgrade ()
    {
        loadPoles();
    }

    private void finishRemove ()
    {
    	finishUpgrade (true);
    }

    /// <summary>
    /// Poles are cleared whatever value successful has.
    /// </summary>
    private void finishUpgrade (bool successful)
    {
        clearPoles();
    }
    
    /// <summary>
    /// Loads poles only while upgrading or removing and only if none are held. It always returns
    /// true, so it never vetoes the can-build check.
    /// </summary>
    private bool moveBuilding (bool canBuild)
    {
    	if (_battleMapEntityController.isUpgrading() || _battleMapEntityController.isRemoving()) {
			if (_poles == null || _poles.Count == 0) {
				loadPoles();
			}
    	}
    	
    	return true;
    }

    public void addPole(Transform pole)
    {
        if (_poles == null)
        {
			_poles = new List<Transform>();
        }
        _poles.Add(pole);
    }
    /// <summary>
    /// Passes the entity and this component to the factory; poles enter _poles only through
    /// addPole.
    /// </summary>
    private void loadPoles()
    {
		SingletonMono<BattleMap>.Instance.getComplementFactory ().setupConstructionPosts (_battleMapEntityController.getBattleMapGameEntity (), this);
    }

    /// <summary>
    /// Each pole's scale is reset to 1 before it goes back to the pool, so a reused pole starts at
    /// normal size. Afterwards the list is emptied.
    /// </summary>
    private void clearPoles()
    {
        if (_poles != null)
        {
            for (var i = _poles.Count - 1; i >= 0; --i)
            {
				_poles [i].setScale (1f, 1f, 1f);
                PoolSystem.buildingConstructionPolesPrefabPool.free(_poles[i].gameObject);
            }
            _poles.Clear();
        }
    }
    
    /// <summary>
    /// Nothing is done during a reload or quit. Otherwise the poles are freed and every listener
    /// added in initListeners is removed.
    /// </summary>
    private void OnDestroy ()
    {
		if (GarnoVik.Loading.StartGameFlow.reLoading || GameApplication.quitting) {
			return;
		}
    	clearPoles ();
    	_battleMapEntityController.getListeners ().removeCanBuildListener (moveBuilding);
    	_battleMapEntityController.getListeners ().removeStartUpgradeListener (startUpgrade);
    	_battleMapEntityController.getListeners ().removeFinishUpgradeListener (finishUpgrade);
    	_battleMapEntityController.getListeners ().removeStartRemoveListener (startUpgrade);
    	_battleMapEntityController.getListeners ().removeFinishRemoveListener (finishRemove);
    	_battleMapEntityController.getListeners ().removeStartRepairListener (startUpgrade);
    	_battleMapEntityController.getListeners ().removeFinishRepairListener (finishRemove);
    }
}
