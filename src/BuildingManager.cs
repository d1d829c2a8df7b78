/*
 * Runs the village building workflow: placing new buildings and traps, upgrading them one at a
 * time or as a batch of walls, removing environment entities and repairing buildings. Each action
 * checks resources and then free builders. When one is short, the action shows a confirmation
 * dialog whose accept callback buys the gap with gems or finishes the fastest job early, then
 * re-enters the same check. Fields such as _state, _currentEntity, _checkSecondaryResources, _gems
 * and the wall totals carry the pending action across these dialog round trips. The class also
 * keeps per-TID build counts, spreads a resource total across storage buildings, validates
 * placement cells and tracks the town hall level.
 */
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using SimpleJSON;
using UnityEngine;
using Warlanders.Networking;

public class BuildingManager : Singleton<BuildingManager>
{
	/// <summary>
	/// Pending action kind that the dialog callbacks use to decide which check to re-run after gems
	/// are spent.
	/// </summary>
	public enum BuildingMState
	{
		creating,
		upgrading,
		removing,
		repairing
	}

	public delegate void ChangeInTownHallLevel(int level);

	/// <summary>
	/// Set by each check method before any dialog is shown, so callbacks resume the right action.
	/// </summary>
	private BuildingMState _state;

	/// <summary>
	/// Count of placed entities per TID in the village. It is rebuilt on scene load and adjusted as
	/// entities are added or cancelled. Missing keys read as zero.
	/// </summary>
	private Dictionary<TID, ObscuredInt> _amountUnitByTID;

	/// <summary>
	/// True while _currentEntity is a newly created entity whose placement has not been confirmed
	/// yet. Only then do the cancel paths destroy it.
	/// </summary>
	private bool _newEntity;

	/// <summary>
	/// Gem price last computed by notEnoughResource. The dialog button displays it and the accept
	/// callbacks spend it.
	/// </summary>
	private ObscuredInt _gems;

	public ObscuredInt _currentLevelMainBase = 1;

	/// <summary>
	/// Created by init and cleared by onGameClose. notFreeBuilder depends on it being present.
	/// </summary>
	private WorkersManager workersManager;

	private TouchOnBattleMapEntity _touchOnEntity;

	private BattleMapGameEntity _currentEntity;

	/// <summary>
	/// Entity with the soonest completion, chosen by notFreeBuilder. freeBuilderAndContinue
	/// finishes it when gems are paid.
	/// </summary>
	private BattleMapGameEntity _lastEntity;

	private BuildingPositionSetup _buildingPosSetup;

	private List<TID> _buildingNotShowWhenPopUpHide;

	/// <summary>
	/// Tells the buy-resource callbacks that the shortage was in the second cost/resource pair
	/// rather than the first. It is reset once it has been consumed.
	/// </summary>
	private bool _checkSecondaryResources;

	/// <summary>
	/// Summed wall upgrade costs and their resources, computed by checkUpgradeWalls and reused by
	/// getResourceAndUpgradeWalls.
	/// </summary>
	private ObscuredInt _lastCost;

	private EResource _lastRes;

	private ObscuredInt _lastCost2;

	private EResource _lastRes2;

	/// <summary>
	/// Makes freeBuilderAndContinue resume the multi-wall upgrade instead of the single-entity
	/// flow.
	/// </summary>
	private bool _workingWithWalls;

	public event ChangeInTownHallLevel OnTownLevelChange;

	/// <summary>
	/// TouchController must already exist, because its touch handler is cached here. Subscribing
	/// checkBuiltBuildings makes the per-TID counts rebuild every time the battle map scene loads.
	/// </summary>
	public BuildingManager()
	{
		_touchOnEntity = SingletonMono<TouchController>.Instance.getTouchOnBattleMapEntity();
		_amountUnitByTID = new Dictionary<TID, ObscuredInt>();
		_buildingPosSetup = new BuildingPositionSetup();
		_buildingNotShowWhenPopUpHide = new List<TID>();
		SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += checkBuiltBuildings;
	}

	/// <summary>
	/// Must run before any path reaches notFreeBuilder, which reads the workers manager.
	/// </summary>
	public void init(bool isVillage)
	{
		workersManager = new WorkersManager(isVillage);
	}

	/// <summary>
	/// Starts placing a building or trap. Any earlier unconfirmed placement is destroyed first, so
	/// at most one pending entity exists. The spawn cell comes from the position setup. The
	/// can-build flag is set from the overlap check, and the entity is left selected with confirm
	/// buttons until addCurrentEntity or a cancel resolves it.
	/// </summary>
	public BattleMapGameEntity createNewEntity(ICommonModel commonModel)
	{
		if (_newEntity && _currentEntity != null)
		{
			deleteCurrentEntity();
		}
		SingletonMono<TouchController>.Instance.setState(TouchController.TouchState.CREATING_BUILDING, true);
		Point availableWorldPosition = getAvailableWorldPosition(commonModel);
		if (commonModel.getTID().isBuilding())
		{
			_currentEntity = SingletonMono<BattleMap>.Instance.createBuilding(commonModel.getTID(), commonModel.getLevel(), availableWorldPosition, SingletonMono<BattleMap>.Instance.getDefenderTeam(), AdminID.getNextValidID());
		}
		else if (commonModel.getTID().isTrap())
		{
			_currentEntity = SingletonMono<BattleMap>.Instance.createTrap(BaseModel<TrapModel>.getByTID(commonModel.getTID(), commonModel.getLevel()), availableWorldPosition, SingletonMono<BattleMap>.Instance.getDefenderTeam(), AdminID.getNextValidID(), false);
		}
		SingletonMono<GUIManager>.Instance.showSharedConfirmationButtons(_currentEntity, true);
		_currentEntity.getController().setCanBuild(checkIfCanBuild(_currentEntity), 0f);
		_touchOnEntity.setEntitySelect(_currentEntity);
		_newEntity = true;
		return _currentEntity;
	}

	/// <summary>
	/// Confirms the pending placement. A defense building that comes from an item skips the cost
	/// and builder checks and starts its upgrade directly. Any other entity goes through
	/// checkUpgradeEntity with creating set. When that check returns false, a dialog is showing and
	/// the entity stays pending, so nothing below runs.
	/// </summary>
	public void addCurrentEntity()
	{
		bool isFromItem = false;
		DefenseBuilding defenseBuilding = _currentEntity as DefenseBuilding;
		if (defenseBuilding != null)
		{
			isFromItem = defenseBuilding.isFromItem();
		}
		if (!isFromItem && !checkUpgradeEntity(_currentEntity, true))
		{
			return;
		}
		if (isFromItem)
		{
			startUpgrade(_currentEntity, true);
		}
		incrementEntityCounter(_currentEntity.getCommonModel().getTID());
		SingletonMono<BattleMap>.Instance.addEntity(_currentEntity);
		_currentEntity.getController().setCanBuild(true, 0f);
		_currentEntity.getController().setSelected(true, 0f);
		SingletonMono<TouchController>.Instance.setState(TouchController.TouchState.NONE, true);
		_touchOnEntity.setEntitySelect(_currentEntity);
		_touchOnEntity.onEntityTick();
		SingletonMono<GUIManager>.Instance.updateShopData();
		// The wall flag and the cell are captured before _currentEntity is cleared, because the
		// chaining step below needs both.
		bool isWall = _currentEntity.getCommonModel().getTID() == TID.TID_BUILDING_WALL;
		Point cell = _currentEntity.cell;
		SingletonMono<GUIManager>.Instance.showSharedConfirmationButtons(_currentEntity, false);
		_currentEntity = null;
		_newEntity = false;
		// After a wall is placed, a new wall placement starts automatically while the wall limit
		// allows another. The position setup is told where the last wall went. Because _newEntity
		// is already false, createNewEntity will not destroy the wall just placed.
		if (!isWall)
		{
			return;
		}
		BuildingModel buildingModel = BaseModel<BuildingModel>.getByTID(TID.TID_BUILDING_WALL, 1);
		if (Singleton<Requirements>.Instance.haveEnoughBuildingAmount(buildingModel))
		{
			_buildingPosSetup.lastWallConstructedAt(cell);
			createNewEntity(buildingModel);
		}
	}

	/// <summary>
	/// _newEntity is cleared even when there is no current entity, so a later cancel cannot try to
	/// destroy anything again.
	/// </summary>
	public void deleteCurrentEntity()
	{
		if (_currentEntity != null)
		{
			_currentEntity.getController().destroy();
			SingletonMono<TouchController>.Instance.setState(TouchController.TouchState.NONE, true);
		}
		_newEntity = false;
	}

	/// <summary>
	/// Used as the cancel path of the dialogs. It only destroys the entity when it is an
	/// unconfirmed new placement. An existing building that was being upgraded, removed or repaired
	/// stays on the map; only its overlays are hidden.
	/// </summary>
	public void deleteBuildingIfCreating()
	{
		_checkSecondaryResources = false;
		if (SingletonMono<GUIManager>.Instance != null)
		{
			SingletonMono<GUIManager>.Instance.showSharedBuildingMoveArrow(_currentEntity, false);
			SingletonMono<GUIManager>.Instance.showSharedConfirmationButtons(_currentEntity, false);
		}
		if (_newEntity)
		{
			deleteCurrentEntity();
		}
	}

	/// <summary>
	/// An entity still under construction is uncounted so the shop limits free up again. It is then
	/// taken off the map, destroyed, and any move in progress is cleared.
	/// </summary>
	public void destroyEntity(BattleMapGameEntity battleMapEntity)
	{
		if (battleMapEntity.getController().isCreating())
		{
			removeEntityCount(battleMapEntity.getCommonModel().getTID());
		}
		if (SingletonMono<GUIManager>.Instance != null)
		{
			SingletonMono<GUIManager>.Instance.updateShopData();
			SingletonMono<GUIManager>.Instance.hideButtons();
		}
		SingletonMono<GUIManager>.Instance.showSharedBuildingMoveArrow(null, false);
		SingletonMono<GUIManager>.Instance.showSharedConfirmationButtons(battleMapEntity, false);
		SingletonMono<GUIManager>.Instance.showSharedNameText(battleMapEntity, false);
		SingletonMono<GUIManager>.Instance.showSharedLevelText(battleMapEntity, false);
		SingletonMono<GUIManager>.Instance.showSharedUpgradeBar(battleMapEntity, false);
		SingletonMono<BattleMap>.Instance.removeEntity(battleMapEntity);
		battleMapEntity.destroy();
		SingletonMono<TouchController>.Instance.getTouchOnBattleMapEntity().movingEntity(null, false);
	}

	/// <summary>
	/// Validates and starts a build (creating) or an upgrade. The primary cost is checked first,
	/// then the secondary pair only when its cost is above zero, and then a free builder. The order
	/// matters because every failure opens a dialog whose callback re-enters this method and meets
	/// the next check in turn. It returns false whenever a dialog was shown instead of starting the
	/// work.
	/// </summary>
	public bool checkUpgradeEntity(BattleMapGameEntity entity, bool creating = false)
	{
		_workingWithWalls = false;
		_state = (creating ? BuildingMState.creating : BuildingMState.upgrading);
		_currentEntity = entity;
		EResource entityLevelResources = entity.getCommonModel().getResourceCost();
		int entityLevelCost;
		if (_state == BuildingMState.creating)
		{
			entityLevelCost = entity.getCommonModel().getCost();
		}
		else
		{
			entityLevelCost = entity.getCommonModel().getUpgradeCost();
		}
		if (!Singleton<Requirements>.Instance.haveEnoughResource(entityLevelResources, entityLevelCost))
		{
			notEnoughResource(entityLevelResources, entityLevelCost, getResourceAndUpgrade);
			return false;
		}
		if (_state == BuildingMState.creating)
		{
			entityLevelCost = entity.getCommonModel().getCost2();
		}
		else
		{
			entityLevelCost = entity.getCommonModel().getUpgradeCost2();
		}
		if (entityLevelCost > 0)
		{
			entityLevelResources = entity.getCommonModel().getResourceCost2();
			if (!Singleton<Requirements>.Instance.haveEnoughResource(entityLevelResources, entityLevelCost))
			{
				// Marks that the gem purchase must cover the second resource, not the first.
				_checkSecondaryResources = true;
				notEnoughResource(entityLevelResources, entityLevelCost, getResourceAndUpgrade);
				return false;
			}
		}
		if (!Singleton<Requirements>.Instance.thereAreFreeBuilder())
		{
			notFreeBuilder(entity);
			return false;
		}
		startUpgrade(entity, creating);
		return true;
	}

	/// <summary>
	/// For TIDs listed in _buildingNotShowWhenPopUpHide, the GUI is told to skip the next automatic
	/// button opening before the controller begins the work.
	/// </summary>
	public void startUpgrade(BattleMapGameEntity entity, bool creating, bool sendCommand = true)
	{
		if (_buildingNotShowWhenPopUpHide.Contains(entity.getCommonModel().getTID()))
		{
			SingletonMono<GUIManager>.Instance.avoidNextOpenButton();
		}
		entity.getController().beginUpgrade(creating, sendCommand);
	}

	/// <summary>
	/// Checks run in this order: forest capacity, the town hall level required by the entity, the
	/// removal cost (the entity's getCost in its primary resource), and a free builder. Only the
	/// cost failure offers a gem purchase. The two forest failures just show a red message.
	/// </summary>
	public bool checkRemoveEntity(BattleMapGameEntity entity)
	{
		_workingWithWalls = false;
		_state = BuildingMState.removing;
		EResource resourceCost = entity.getCommonModel().getResourceCost();
		int cost = entity.getCommonModel().getCost();
		_currentEntity = entity;
		if (!Singleton<Requirements>.Instance.canRemoveEntityForestFull(entity))
		{
			string text = TextModel.findByNameAndReplaceLbs(TID.TID_CANT_REMOVE_FOREST_BLOCKED);
			SingletonMono<BothGUIManager>.Instance.showMessage(text, Color.red);
			return false;
		}
		if (!Singleton<Requirements>.Instance.canRemoveEntityForestTHLevel(entity, getMainBaseLevel()))
		{
			// This branch treats the entity as an EnvironmentEntity, since the town hall
			// requirement shown in the message comes from its envModel.
			int townHallLevel = ((EnvironmentEntity)entity).envModel.TownHallLevel;
			KeyValuePair<string, string> levelLabel = new KeyValuePair<string, string>("<level>", townHallLevel.ToString());
			string message = TextModel.findByNameAndReplaceLbs(TID.TID_CANT_REMOVE_REQUIRES_TOWNHALL_LEVEL, levelLabel);
			SingletonMono<BothGUIManager>.Instance.showMessage(message, Color.red);
			return false;
		}
		if (!Singleton<Requirements>.Instance.haveEnoughResource(resourceCost, cost))
		{
			notEnoughResource(resourceCost, cost, removeCallBack);
			return false;
		}
		if (!Singleton<Requirements>.Instance.thereAreFreeBuilder())
		{
			notFreeBuilder(entity);
			return false;
		}
		entity.getController().beginRemove();
		return true;
	}

	/// <summary>
	/// Works out the shortfall and its gem price, then opens a one-button purchase dialog. For
	/// example, cost 1000 with 700 held gives missingAmount 300, which is priced with
	/// gemsForResource. The price is kept in _gems so that getGemsByCost and the accept callback
	/// both use the same figure. Cancelling discards a pending new entity.
	/// </summary>
	public void notEnoughResource(EResource res, int cost, GUIConfirmationDialog.AcceptButton onAccept)
	{
		int missingAmount = cost - Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getCurrentValue(res);
		_gems = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().gemsForResource(res, missingAmount);
		GUIConfirmationDialogInfo dialogInfo = new GUIConfirmationDialogInfo();
		dialogInfo.oneButton = true;
		dialogInfo.headerText = TID.TID_BUY_MISSING_RESOURCE_HEADER;
		dialogInfo.headerParameters.Add(new KeyValuePair<string, string>("<resource>", res.ToString()));
		dialogInfo.mainText = TID.TID_BUY_MISSING_RESOURCE;
		dialogInfo.mainTextParameters.Add(new KeyValuePair<string, string>("<resource>", res.ToString()));
		dialogInfo.acceptMethod = onAccept;
		dialogInfo.buttonAmountMethod = getGemsByCost;
		dialogInfo.cancelMethod = deleteBuildingIfCreating;
		SingletonMono<BothGUIManager>.Instance.showConfirmationDialog(dialogInfo);
	}

	public int getGemsByCost()
	{
		return _gems;
	}

	/// <summary>
	/// Accept callback for single-entity build and upgrade shortages. It rebuilds the cost from
	/// _state and the secondary flag, so those fields must still match the dialog. If the
	/// maximum-resource check fails, a pending creation is discarded and a storage message is
	/// shown. Otherwise the gems are spent, the gap is bought from the server and credited locally,
	/// and the flow resumes.
	/// </summary>
	public void getResourceAndUpgrade()
	{
		if (SingletonMono<GUIManager>.Instance != null)
		{
			SingletonMono<GUIManager>.Instance.hideDialog();
		}
		EResource entityLevelResources;
		int cost;
		if (!_checkSecondaryResources)
		{
			entityLevelResources = _currentEntity.getCommonModel().getResourceCost();
			if (_state == BuildingMState.creating)
			{
				cost = _currentEntity.getCommonModel().getCost();
			}
			else
			{
				cost = _currentEntity.getCommonModel().getUpgradeCost();
			}
		}
		else
		{
			entityLevelResources = _currentEntity.getCommonModel().getResourceCost2();
			if (_state == BuildingMState.creating)
			{
				cost = _currentEntity.getCommonModel().getCost2();
			}
			else
			{
				cost = _currentEntity.getCommonModel().getUpgradeCost2();
			}
			_checkSecondaryResources = false;
		}
		if (!Singleton<Requirements>.Instance.haveEnoughResourceMaximum(entityLevelResources, cost))
		{
			if (_state == BuildingMState.creating)
			{
				deleteCurrentEntity();
			}
			if (SingletonMono<GUIManager>.Instance != null)
			{
				string text = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_UPGRADE_MAX_STORAGE);
				SingletonMono<BothGUIManager>.Instance.showMessage(text, Color.red);
			}
		}
		else if (!SingletonMono<GUIManager>.Instance.spendGems(_gems, null))
		{
			deleteBuildingIfCreating();
		}
		else
		{
			// The gap is recomputed from the current balance instead of reusing the dialog's
			// figure.
			int missingAmount = cost - Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getCurrentValue(entityLevelResources);
			Client.sendCmd(CMD.BuyResources, this, ResourceManager.EResourceToTID(entityLevelResources).ToStringAsInt(), missingAmount.ToString());
			Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().modifyCurrentValue(entityLevelResources, missingAmount, null);
			// A pre-creating entity resumes through addCurrentEntity, which re-runs the creation
			// check and, if it passes, finishes the placement. An existing entity re-runs
			// checkUpgradeEntity or checkRemoveEntity, which may open the next dialog, for example
			// for the secondary resource or a busy builder.
			bool isPreCreating = _currentEntity.getController().isPreCreating();
			if (!isPreCreating && (_state == BuildingMState.creating || _state == BuildingMState.upgrading))
			{
				checkUpgradeEntity(_currentEntity, (_state == BuildingMState.creating) ? true : false);
			}
			else if (_state == BuildingMState.removing)
			{
				checkRemoveEntity(_currentEntity);
			}
			else if (isPreCreating)
			{
				addCurrentEntity();
			}
		}
	}

	/// <summary>
	/// Prices an upgrade of every selected wall and asks for confirmation. The selection must hold
	/// at least one wall, because the primary resource is taken from its first element. A wall
	/// counts only when it is below its last level and its next level's town hall requirement is
	/// met. For example, two eligible walls costing 500 and 800 give _lastCost 1300.
	/// </summary>
	public bool checkUpgradeWalls()
	{
		_workingWithWalls = true;
		List<Wall> wallsSelected = SingletonMono<TouchController>.Instance.getTouchOnBattleMapEntity().getWallsSelection().getWallsSelected();
		_lastRes = wallsSelected[0].getCommonModel().getResourceCost();
		// Stays STONES unless a counted wall has a secondary cost. Because of the backward loop,
		// the lowest-index wall with one sets it last.
		_lastRes2 = EResource.STONES;
		_lastCost = 0;
		_lastCost2 = 0;
		int mainBaseLevel = Singleton<BuildingManager>.Instance.getMainBaseLevel();
		for (int i = wallsSelected.Count - 1; i >= 0; i--)
		{
			if (wallsSelected[i].getCommonModel().getLastLevel().getLevel() != wallsSelected[i].getCommonModel().getLevel() && wallsSelected[i].getCommonModel().getNextLevel().getTHLevel() <= mainBaseLevel)
			{
				_lastCost += wallsSelected[i].getCommonModel().getUpgradeCost();
				_lastCost2 += wallsSelected[i].getCommonModel().getUpgradeCost2();
				if (wallsSelected[i].getCommonModel().getUpgradeCost2() > 0)
				{
					_lastRes2 = wallsSelected[i].getCommonModel().getResourceCost2();
				}
			}
		}
		if (_lastCost <= 0 && _lastCost2 <= 0)
		{
			SingletonMono<BothGUIManager>.Instance.showMessage(TID.TID_TEXT_MSG_CANNOT_UPGRADE_SELECTED_WALLS, Color.red);
			return false;
		}
		if (!Singleton<Requirements>.Instance.haveEnoughResource(_lastRes, _lastCost))
		{
			notEnoughResource(_lastRes, _lastCost, getResourceAndUpgradeWalls);
			return false;
		}
		if (_lastCost2 > 0 && !Singleton<Requirements>.Instance.haveEnoughResource(_lastRes2, _lastCost2))
		{
			_checkSecondaryResources = true;
			notEnoughResource(_lastRes2, _lastCost2, getResourceAndUpgradeWalls);
			return false;
		}
		if (!Singleton<Requirements>.Instance.thereAreFreeBuilder())
		{
			// No entity is passed here. _workingWithWalls, set above, makes freeBuilderAndContinue
			// come back to this method.
			notFreeBuilder(null);
			return false;
		}
		GUIConfirmationDialogInfo dialogInfo = new GUIConfirmationDialogInfo();
		dialogInfo.headerText = TID.TID_UPGRADE_MULTIPLE_WALLS_CONFIRM_HEADER;
		List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();
		list.Add(new KeyValuePair<string, string>("<current>", _lastCost.ToString()));
		list.Add(new KeyValuePair<string, string>("<name>", ResourceManager.EresourceToString(_lastRes)));
		// The one-resource text is used when there is no secondary total. Otherwise the second
		// amount and resource name are added as <count> and <name1>.
		if (_lastCost2 <= 0)
		{
			dialogInfo.mainText = TID.TID_UPGRADE_MULTIPLE_WALLS_CONFIRM_ONE_RESOURCE;
		}
		else
		{
			list.Add(new KeyValuePair<string, string>("<count>", _lastCost2.ToString()));
			list.Add(new KeyValuePair<string, string>("<name1>", ResourceManager.EresourceToString(_lastRes2)));
			dialogInfo.mainText = TID.TID_UPGRADE_MULTIPLE_WALLS_CONFIRM_TWO_RESOURCE;
		}
		dialogInfo.mainTextParameters = list;
		dialogInfo.oneButton = false;
		dialogInfo.acceptMethod = acceptUpgradeMultipleWalls;
		SingletonMono<BothGUIManager>.Instance.showConfirmationDialog(dialogInfo);
		return true;
	}

	/// <summary>
	/// Reads the can-be-upgraded list from the selection, which can differ from the list priced
	/// above. Each wall is upgraded at once on the client, and all IDs are then sent in one
	/// UpgradeMultipleBuildings command rather than one command per wall.
	/// </summary>
	private void acceptUpgradeMultipleWalls()
	{
		List<Wall> wallsSelectedCanBeUpgraded = SingletonMono<TouchController>.Instance.getTouchOnBattleMapEntity().getWallsSelection().getWallsSelectedCanBeUpgraded();
		JSONArray wallIDs = new JSONArray();
		for (int i = wallsSelectedCanBeUpgraded.Count - 1; i >= 0; i--)
		{
			upgradeSingleWall(wallsSelectedCanBeUpgraded[i]);
			wallIDs.Add(wallsSelectedCanBeUpgraded[i].getID().ToString());
		}
		Client.sendCmd(CMD.UpgradeMultipleBuildings, wallIDs.ToString());
		SingletonMono<GUIManager>.Instance.resetButtons(true);
		SingletonMono<TouchController>.Instance.getTouchOnBattleMapEntity().getWallsSelection().updateWallsCanBeUpgraded();
	}

	/// <summary>
	/// Both costs are captured before entityLevelUp. These are the same per-wall values
	/// checkUpgradeWalls summed, so the charge matches the confirmed total. Experience and the
	/// resource types are read afterwards, from the levelled-up model. The finish listeners fire
	/// immediately, with no builder timer involved.
	/// </summary>
	private void upgradeSingleWall(Wall wall)
	{
		int upgradeCost = wall.getCommonModel().getUpgradeCost();
		int upgradeCost2 = wall.getCommonModel().getUpgradeCost2();
		wall.entityLevelUp();
		int constructionXP = wall.getCommonModel().getConstructionXP();
		if (constructionXP != 0)
		{
			Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().modifyCurrentValue(EResource.EXPERIENCE, constructionXP, wall);
		}
		wall.getController().getListeners().executeFinishUpgradeListener(true);
		Singleton<DataPersistent>.Instance.getMainPlayer().getTriggerSys().trigger(1048576, string.Empty, -1, -1);
		EResource entityLevelResources = wall.getCommonModel().getResourceCost();
		Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().modifyCurrentValue(entityLevelResources, -upgradeCost, null);
		if (upgradeCost2 > 0)
		{
			entityLevelResources = wall.getCommonModel().getResourceCost2();
			Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().modifyCurrentValue(entityLevelResources, -upgradeCost2, null);
		}
	}

	/// <summary>
	/// Accept callback for the wall purchase dialog. It chooses the primary or secondary total
	/// according to the flag and resets the flag. After buying the gap it runs checkUpgradeWalls
	/// again, which re-sums the selection and either shows the next shortage dialog or the final
	/// confirmation.
	/// </summary>
	private void getResourceAndUpgradeWalls()
	{
		if (SingletonMono<GUIManager>.Instance != null)
		{
			SingletonMono<GUIManager>.Instance.hideDialog();
		}
		int cost = (_checkSecondaryResources ? _lastCost2 : _lastCost);
		EResource resource = (_checkSecondaryResources ? _lastRes2 : _lastRes);
		_checkSecondaryResources = false;
		if (!Singleton<Requirements>.Instance.haveEnoughResourceMaximum(resource, cost))
		{
			if (SingletonMono<GUIManager>.Instance != null)
			{
				string text = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_UPGRADE_MAX_STORAGE);
				SingletonMono<BothGUIManager>.Instance.showMessage(text, Color.red);
			}
		}
		else if (!SingletonMono<GUIManager>.Instance.spendGems(_gems, null))
		{
			deleteBuildingIfCreating();
		}
		else
		{
			int missingAmount = cost - Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getCurrentValue(resource);
			Client.sendCmd(CMD.BuyResources, this, ResourceManager.EResourceToTID(resource).ToStringAsInt(), missingAmount.ToString());
			Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().modifyCurrentValue(resource, missingAmount, null);
			checkUpgradeWalls();
		}
	}

	/// <summary>
	/// Accept callback for a removal shortage. The resource TID sent to the server comes from
	/// looking up the ResourceModel by the cost name, not from EResourceToTID as in the other
	/// callbacks. After the purchase, the removal check re-runs and the entity's buttons are shown
	/// again.
	/// </summary>
	public void removeCallBack()
	{
		if (SingletonMono<GUIManager>.Instance != null)
		{
			SingletonMono<GUIManager>.Instance.hideDialog();
		}
		EResource resourceCost = _currentEntity.getCommonModel().getResourceCost();
		ResourceModel resourceModel = BaseModel<ResourceModel>.FindByName(_currentEntity.getCommonModel().getResourceCostStr(), 1);
		int cost = _currentEntity.getCommonModel().getCost();
		if (!Singleton<Requirements>.Instance.haveEnoughResourceMaximum(resourceCost, cost))
		{
			if (SingletonMono<GUIManager>.Instance != null)
			{
				string text = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_UPGRADE_MAX_STORAGE);
				SingletonMono<BothGUIManager>.Instance.showMessage(text, Color.red);
			}
		}
		else if (!SingletonMono<GUIManager>.Instance.spendGems(_gems, null))
		{
			deleteBuildingIfCreating();
		}
		else
		{
			int missingAmount = cost - Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getCurrentValue(resourceCost);
			Client.sendCmd(CMD.BuyResources, this, ((int)resourceModel.TID).ToString(), missingAmount.ToString());
			Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().modifyCurrentValue(resourceCost, missingAmount, null);
			checkRemoveEntity(_currentEntity);
			SingletonMono<GUIManager>.Instance.showButtons(_currentEntity, false);
		}
	}

	/// <summary>
	/// Offers to finish the job with the soonest completion time for gems. That entity is kept in
	/// _lastEntity. The price shown in the dialog and on its button is read live from that entity's
	/// cost-to-finish, so it keeps updating while the dialog is open.
	/// </summary>
	public void notFreeBuilder(BattleMapGameEntity entity)
	{
		_lastEntity = getWorkersManager().getEntityWithMinCompleteTime();
		GUIConfirmationDialogInfo dialogInfo = new GUIConfirmationDialogInfo();
		dialogInfo.headerText = TID.TID_BUILDER_BUSY_HEADER;
		int costToFinishNow = _lastEntity.getController().getCostToFinishNow();
		dialogInfo.mainText = TID.TID_BUILDER_BUSY;
		dialogInfo.mainTextParameters.Add(new KeyValuePair<string, string>("<numberToUpdate>", costToFinishNow.ToString()));
		dialogInfo.updateText = true;
		dialogInfo.methodUpdateText = _lastEntity.getController().getCostToFinishNow;
		dialogInfo.buttonAmountMethod = _lastEntity.getController().getCostToFinishNow;
		dialogInfo.acceptMethod = freeBuilderAndContinue;
		dialogInfo.cancelMethod = cancelInfoDialog;
		SingletonMono<GUIManager>.Instance.showConfirmationDialog(dialogInfo);
	}

	/// <summary>
	/// Cancelling the busy-builder dialog hides the confirm buttons and discards only an
	/// unconfirmed new placement.
	/// </summary>
	private void cancelInfoDialog()
	{
		SingletonMono<GUIManager>.Instance.showSharedConfirmationButtons(_currentEntity, false);
		deleteBuildingIfCreating();
	}

	/// <summary>
	/// The gem price is recomputed from the remaining time at the moment of acceptance, not taken
	/// from the dialog. Once the job is finished, the wall batch takes priority. Otherwise the
	/// branch order follows getResourceAndUpgrade, with repair checked last, so a repair resumes
	/// only when the entity is not pre-creating. A failed gem spend takes the cancel path.
	/// </summary>
	public void freeBuilderAndContinue()
	{
		int gems = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().gemsForTime(_lastEntity.getController().getRemainingTime());
		if (SingletonMono<GUIManager>.Instance.spendGems(gems, null))
		{
			_lastEntity.getController().finishNow();
			if (_workingWithWalls)
			{
				checkUpgradeWalls();
				return;
			}
			bool isPreCreating = _currentEntity.getController().isPreCreating();
			if (!isPreCreating && (_state == BuildingMState.creating || _state == BuildingMState.upgrading))
			{
				checkUpgradeEntity(_currentEntity, (_state == BuildingMState.creating) ? true : false);
			}
			else if (_state == BuildingMState.removing)
			{
				checkRemoveEntity(_currentEntity);
			}
			else if (isPreCreating)
			{
				addCurrentEntity();
			}
			else if (_state == BuildingMState.repairing)
			{
				checkRepairEntity(_currentEntity);
			}
		}
		else
		{
			deleteBuildingIfCreating();
		}
	}

	/// <summary>
	/// The repair price is RepairCost, paid in the resource of the building's first level. The
	/// entity's model must be a BuildingModel. As with upgrades, resources are checked before
	/// builders, and each failure hands off to a dialog that leads back here.
	/// </summary>
	public bool checkRepairEntity(BattleMapGameEntity entity)
	{
		_state = BuildingMState.repairing;
		_currentEntity = entity;
		BuildingModel buildingModel = entity.getCommonModel() as BuildingModel;
		EResource resourceCost = buildingModel.getBMFirstLevel().getResourceCost();
		int repairCost = buildingModel.RepairCost;
		if (!Singleton<Requirements>.Instance.haveEnoughResource(resourceCost, repairCost))
		{
			notEnoughResource(resourceCost, repairCost, getResourceAndRepair);
			return false;
		}
		if (!Singleton<Requirements>.Instance.thereAreFreeBuilder())
		{
			notFreeBuilder(entity);
			return false;
		}
		startRepair(entity);
		return true;
	}

	/// <summary>
	/// Applies the same pop-up suppression rule as startUpgrade before the controller begins the
	/// repair.
	/// </summary>
	public void startRepair(BattleMapGameEntity entity, bool sendCommand = true)
	{
		if (_buildingNotShowWhenPopUpHide.Contains(entity.getCommonModel().getTID()))
		{
			SingletonMono<GUIManager>.Instance.avoidNextOpenButton();
		}
		entity.getController().beginRepair();
	}

	/// <summary>
	/// Accept callback for a repair shortage. It follows the same storage check, gem spend, server
	/// purchase and local credit steps as the other callbacks, then re-runs checkRepairEntity.
	/// </summary>
	public void getResourceAndRepair()
	{
		if (SingletonMono<GUIManager>.Instance != null)
		{
			SingletonMono<GUIManager>.Instance.hideDialog();
		}
		BuildingModel buildingModel = _currentEntity.getCommonModel() as BuildingModel;
		EResource resourceCost = buildingModel.getBMFirstLevel().getResourceCost();
		int repairCost = buildingModel.RepairCost;
		if (!Singleton<Requirements>.Instance.haveEnoughResourceMaximum(resourceCost, repairCost))
		{
			if (SingletonMono<GUIManager>.Instance != null)
			{
				string text = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_UPGRADE_MAX_STORAGE);
				SingletonMono<BothGUIManager>.Instance.showMessage(text, Color.red);
			}
		}
		else if (!SingletonMono<GUIManager>.Instance.spendGems(_gems, null))
		{
			deleteBuildingIfCreating();
		}
		else
		{
			int missingAmount = repairCost - Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getCurrentValue(resourceCost);
			Client.sendCmd(CMD.BuyResources, this, ResourceManager.EResourceToTID(resourceCost).ToStringAsInt(), missingAmount.ToString());
			Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().modifyCurrentValue(resourceCost, missingAmount, null);
			checkRepairEntity(_currentEntity);
		}
	}

	/// <summary>
	/// Runs on every battle map load, and only does anything in the village. The counts are cleared
	/// and recounted from the map. Buildings that come from items are left out, while every trap is
	/// counted.
	/// </summary>
	private void checkBuiltBuildings()
	{
		if (SingletonMono<SceneManager>.Instance.isVillage())
		{
			_amountUnitByTID.Clear();
			foreach (Building building in SingletonMono<BattleMap>.Instance.getAllBuidings())
			{
				TID tid = building.getCommonModel().getTID();
				if (!ItemModel.isBuildingFromItem(tid))
				{
					incrementEntityCounter(tid);
				}
			}
			foreach (Trap trap in SingletonMono<BattleMap>.Instance.getAllTraps())
			{
				TID trapTid = trap.getCommonModel().getTID();
				incrementEntityCounter(trapTid);
			}
		}
	}

	/// <summary>
	/// Outside the village nothing is recorded. The ObscuredInt is read into an int, incremented
	/// and written back. The shop refresh is skipped while the game is still starting, so the
	/// initial recount does not refresh the shop once per building.
	/// </summary>
	public void incrementEntityCounter(TID buildingTid)
	{
		if (SingletonMono<SceneManager>.Instance.isVillage())
		{
			if (_amountUnitByTID.ContainsKey(buildingTid))
			{
				int value = _amountUnitByTID[buildingTid];
				value++;
				_amountUnitByTID[buildingTid] = value;
			}
			else
			{
				_amountUnitByTID.Add(buildingTid, 1);
			}
			if (!SingletonMono<SceneManager>.Instance.isStartingTheGame() && SingletonMono<GUIManager>.Instance != null)
			{
				SingletonMono<GUIManager>.Instance.updateShopData();
			}
		}
	}

	public int getAmountBuilt(TID buildingTid)
	{
		int result = 0;
		if (_amountUnitByTID.ContainsKey(buildingTid))
		{
			result = _amountUnitByTID[buildingTid];
		}
		return result;
	}

	/// <summary>
	/// Only TIDs that are already present are decremented. An unknown TID is ignored.
	/// </summary>
	public void removeEntityCount(TID buildingTid)
	{
		ObscuredInt value;
		if (_amountUnitByTID.TryGetValue(buildingTid, out value))
		{
			value -= 1;
			_amountUnitByTID[buildingTid] = value;
		}
	}

	/// <summary>
	/// Empties every storage of the resource and then refills them from amount. Mana also counts
	/// the first town hall as a storage, and resources without a storage type are ignored. Storages
	/// are filled smallest first with an equal floored share. One that cannot take the share is
	/// filled to capacity, dropped from the list, and the share is recomputed for the rest. For
	/// example, 1000 over capacities 200/500/800 gives 200, then 400 and 400.
	/// </summary>
	public void distributeResourcesAmoungStorages(EResource resource, int amount)
	{
		TID tidBuildingStorageByResource = getTidBuildingStorageByResource(resource);
		if (tidBuildingStorageByResource == TID.TID_NONE)
		{
			return;
		}
		IList<Building> storages = SingletonMono<BattleMap>.Instance.getAllBuidingsByType(tidBuildingStorageByResource);
		if (resource == EResource.MANA)
		{
			IList<Building> townHalls = SingletonMono<BattleMap>.Instance.getAllBuidingsByType(TID.TID_BUILDING_TOWN_HALL);
			if (townHalls.Count > 0)
			{
				storages.Add(townHalls[0]);
			}
		}
		if (storages.Count == 0)
		{
			return;
		}
		List<BuildingResource> list = new List<BuildingResource>(storages.Count);
		int minCapacity = int.MaxValue;
		for (int i = 0; i < storages.Count; i++)
		{
			BuildingResource buildingResource = (BuildingResource)storages[i];
			Collector collector = buildingResource.getCollector();
			int maxCapacity = collector.getMaxCapacity();
			collector.setAmount(0);
			if (maxCapacity < minCapacity)
			{
				minCapacity = maxCapacity;
			}
			list.Add(buildingResource);
		}
		// Sorting ascending lets small storages overflow first, so the recomputed share only grows
		// for the larger ones that remain.
		list.Sort(orderByCapacity);
		int share = Mathf.FloorToInt((float)amount / (float)list.Count);
		// Caps the loop at about 80 iterations in case the shares never settle; when it trips, an
		// error is logged.
		int guard = 80;
		int j = 0;
		while (j < list.Count)
		{
			Collector slotCollector = list[j].getCollector();
			if (slotCollector.canAdd(share))
			{
				list[j].addToCollector(share, false);
				amount -= share;
				j++;
			}
			else
			{
				list[j].addToCollector(slotCollector.getMaxCapacity(), false);
				amount -= slotCollector.getMaxCapacity();
				list.RemoveAt(j);
				share = Mathf.FloorToInt((float)amount / (float)list.Count);
			}
			if (guard-- < 0)
			{
				break;
			}
		}
		if (guard < 0)
		{
			Debug.LogError("error at distritube items");
		}
		if (amount <= 0)
		{
			return;
		}
		// Leftover units from flooring are handed out one per storage in sorted order. For
		// example, 1001 over three storages of 1000 gives 333 each, then one extra unit to each of
		// the first two. Each remaining storage gets at most one unit here.
		for (int k = 0; amount > 0 && k < list.Count; amount--, k++)
		{
			list[k].addToCollector(1, false);
		}
	}

	/// <summary>
	/// Comparer that sorts buildings by ascending level.
	/// </summary>
	private int orderByLevel(Building b1, Building b2)
	{
		if (b1.getCommonModel().getLevel() < b2.getCommonModel().getLevel())
		{
			return -1;
		}
		if (b1.getCommonModel().getLevel() > b2.getCommonModel().getLevel())
		{
			return 1;
		}
		return 0;
	}

	/// <summary>
	/// Comparer that sorts storages by ascending maximum capacity, used to fill small storages
	/// first.
	/// </summary>
	private int orderByCapacity(BuildingResource b1, BuildingResource b2)
	{
		if (b1.getCollector().getMaxCapacity() < b2.getCollector().getMaxCapacity())
		{
			return -1;
		}
		if (b1.getCollector().getMaxCapacity() > b2.getCollector().getMaxCapacity())
		{
			return 1;
		}
		return 0;
	}

	private TID getTidBuildingStorageByResource(EResource resource)
	{
		switch (resource)
		{
		case EResource.GOLD:
			return TID.TID_BUILDING_GOLD_STORAGE;
		case EResource.FOOD:
			return TID.TID_BUILDING_FOOD_STORAGE;
		case EResource.STONES:
			return TID.TID_BUILDING_STONE_STORAGE;
		case EResource.MANA:
			return TID.TID_BUILDING_MANA_STORAGE;
		default:
			return TID.TID_NONE;
		}
	}

	/// <summary>
	/// Uses the entity's current cell and footprint size and excludes the entity itself from the
	/// overlap test.
	/// </summary>
	public bool checkIfCanBuild(BattleMapGameEntity entity)
	{
		Point cell = entity.getCell();
		Point cellBuildSelSize = new Point(entity.width, entity.height);
		return checkIfCanBuild(cell, cellBuildSelSize, entity);
	}

	/// <summary>
	/// Army camps are always allowed. Otherwise the footprint must lie inside the buildable area: x
	/// from 8 up to 160 minus width minus 8, and y from 28 up to 180 minus height minus 8. For
	/// example, a width-3 footprint allows x from 8 to 149. It must also not overlap any other
	/// entity on the map.
	/// </summary>
	public bool checkIfCanBuild(Point cellBuildSel, Point buildSelecSize, BattleMapGameEntity entityToCheck = null)
	{
		if (entityToCheck != null && entityToCheck.getCommonModel().getTID() == TID.TID_BUILDING_ARMY_CAMP)
		{
			return true;
		}
		if (cellBuildSel.x < 8 || cellBuildSel.y < 28 || cellBuildSel.x > 160 - buildSelecSize.x - 8 || cellBuildSel.y > 180 - buildSelecSize.y - 8)
		{
			return false;
		}
		IList<BattleMapGameEntity> allEntities = BattleMapGameEntity.getAllEntities();
		for (int i = 0; i < allEntities.Count; i++)
		{
			BattleMapGameEntity other = allEntities[i];
			if (!(entityToCheck == other))
			{
				Point cell = other.getCell();
				Point otherSize = new Point(other.getWidth(), other.getHeight());
				if (TileUtils.cellGroupInCellGroup(cellBuildSel.x, cellBuildSel.y, buildSelecSize.x, buildSelecSize.y, cell.x, cell.y, otherSize.x, otherSize.y))
				{
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Stores the new town hall level and notifies any subscribers.
	/// </summary>
	public void setMainBaseLevelUp(int level)
	{
		_currentLevelMainBase = level;
		if (this.OnTownLevelChange != null)
		{
			this.OnTownLevelChange(level);
		}
	}

	public int getMainBaseLevel()
	{
		return _currentLevelMainBase;
	}

	public BattleMapGameEntity getCurrentBuilding()
	{
		return _currentEntity;
	}

	public WorkersManager getWorkersManager()
	{
		return workersManager;
	}

	/// <summary>
	/// The position setup also receives the last wall cell from addCurrentEntity.
	/// </summary>
	public Point getAvailableWorldPosition(ICommonModel commonModel)
	{
		return _buildingPosSetup.getAvaliableCell(commonModel);
	}

	/// <summary>
	/// Resets per-session state: the counts are cleared, every shared upgrade, remove and repair
	/// bar is detached, and the workers manager is dropped, so init must run again before builders
	/// are queried.
	/// </summary>
	public void onGameClose()
	{
		if (_amountUnitByTID != null)
		{
			_amountUnitByTID.Clear();
		}
		if (SingletonMono<GUIManager>.Instance)
		{
			BHUDUpgradeBarParent[] allSharedUpgradeBar = SingletonMono<GUIManager>.Instance.getAllSharedUpgradeBar();
			foreach (BHUDUpgradeBarParent bar in allSharedUpgradeBar)
			{
				bar.setupWith(null, false);
			}
			BHUDRemoveBarParent[] allSharedRemoveBar = SingletonMono<GUIManager>.Instance.getAllSharedRemoveBar();
			for (int i = 0; i < allSharedRemoveBar.Length; i++)
			{
				allSharedRemoveBar[i].setupWith(null, false);
			}
			BHUDRepairBarParent[] allSharedRepairBar = SingletonMono<GUIManager>.Instance.getAllSharedRepairBar();
			for (int j = 0; j < allSharedRepairBar.Length; j++)
			{
				allSharedRepairBar[j].setupWith(null, false);
			}
		}
		workersManager = null;
	}

	/// <summary>
	/// Drops every town-level subscriber so no handlers stay referenced after destruction.
	/// </summary>
	private void OnDestroy()
	{
		this.OnTownLevelChange = null;
	}
}
