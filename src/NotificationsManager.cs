/*
 * Schedules local push notifications through the UTNotifications Manager. Start initialises at
 * once when the saved NOTIFICATION_ENABLE value is true; otherwise it waits for the main player to
 * load and then for quest ch01q02 to start. On app pause or quit, or when the battle map starts
 * loading from the village or big map, pending notifications are cancelled and rebuilt from
 * current game state, subject to the checks in isPausing. The come-back reminders use fixed IDs;
 * the construction, repair, research, army and quest timers take IDs from the static counter.
 * Resuming clears them, and so does entering the village.
 */
using System.Collections;
using System.Collections.Generic;
using UTNotifications;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class NotificationsManager : MonoBehaviour {


	/// <summary>
	/// Read by isPausing. It stays false until onBattleMapLoaded or one of the dialog choices sets
	/// it, so nothing is scheduled before then.
	/// </summary>
	public static bool NOTIFICATION_ENABLED;

	#region ID
	//It has to be an increment e.g. 0 ,1, 2, 3...
	public const int _idComeBackSmall = 1;
	public const int _idComeBackMedium = 2;
	public const int _idComeBackLarge = 3;
	#endregion ID

	public const bool NOTIFICATION_DEBUG = false;

	/// <summary>
	/// Saved values of NOTIFICATION_ENABLE. Any other stored text counts as disabled, except that
	/// onBattleMapLoaded ignores an empty value.
	/// </summary>
	private const string NOTIFICATION_TRUE = "NOTIFICATION_TRUE"; 
	private const string NOTIFICATION_FALSE = "NOTIFICATION_FALSE";

	public const int NUMBER_QUEST_TO_SHOW_DIALOG = 3;

	private Manager _notificationsManager;

	/// <summary>
	/// Title of every notification; filled by init, or by isPausing if it is still empty.
	/// </summary>
	private string _gameName;

	/// <summary>
	/// Passed as the last argument of every ScheduleNotification call here.
	/// </summary>
	public const string profiler = "pelritor";

	/// <summary>
	/// Set when the notification dialog is shown; nothing in this class clears it.
	/// </summary>
	public static bool _popUpOpen = false;

	/// <summary>
	/// Lets init run once, since both Start and onQuestStart can call it.
	/// </summary>
	private bool _init = false;

	void Start () {
		// A missing key reads as disabled here, so a new player is not initialised until the quest
		// below starts.
		string notificationEnable = Singleton<SaveSys>.Instance.getString("NOTIFICATION_ENABLE", NOTIFICATION_FALSE, SaveSys.Mode.Local);
		if (notificationEnable == NOTIFICATION_TRUE) {
			init ();
		} else {
			Singleton<DataPersistent>.Instance.OnPlayerWasLoaded += onPlayerLoaded;
		}


		// Registered on both paths, but isPausing does nothing while NOTIFICATION_ENABLED is
		// false.
		SingletonMono<GameApplication>.Instance.OnAppPauseEvent += handleOnAppPauseEvent;
		SingletonMono<GameApplication>.Instance.OnAppQuitEvent += handleOnAppQuitEvent;	
	}

	private void init() {
		if (_init) {
			return;
		}
		_init = true;
		Manager.Instance.Initialize(false, 0, false);

		_gameName = TextModel.findByNameAndReplaceLbs (TID.TID_GAME_NAME);
		
		// These scene hooks exist only after init, so battle map events before then are not seen.
		SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += onBattleMapLoaded;
		SingletonMono<SceneManager>.Instance.OnBattleMapSceneStartLoading += onBattleMapStartLoaded;
	}

	private void onBattleMapLoaded() {
		// Unsubscribes itself, so the saved setting is applied on the first battle map load after
		// init only.
		SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= onBattleMapLoaded;
		// Unlike Start, a missing key defaults to enabled here.
		string notificationEnable = Singleton<SaveSys>.Instance.getString("NOTIFICATION_ENABLE", NOTIFICATION_TRUE, SaveSys.Mode.Local);
		if (!string.IsNullOrEmpty (notificationEnable)) {
			if (notificationEnable.CompareTo (NOTIFICATION_TRUE) == 0) {
				Manager.Instance.SetNotificationsEnabled (true);
				NOTIFICATION_ENABLED = true;
			} else {
				Manager.Instance.SetNotificationsEnabled (false);
				NOTIFICATION_ENABLED = false;
			}
		}
	}

	private void onPlayerLoaded ( Player p, bool mainP) {
		if(mainP) { 
			// Removing before adding keeps a single subscription when the main player is loaded
			// more than once.
			p.getChapterPerArea().getQuestSys().OnQuestStart -= onQuestStart;
			p.getChapterPerArea().getQuestSys().OnQuestStart += onQuestStart;
		}
	}

	private void onQuestStart (Quest quest) {
		// Only the start of quest ch01q02 initialises notifications, after which the handler
		// removes itself from the main player's quest system.
		if (quest.getName() == "ch01q02") {
			Singleton<DataPersistent>.Instance.getMainPlayer().getChapterPerArea().getQuestSys().OnQuestStart -= onQuestStart;
			init ();
		}
	}

	private void onBattleMapStartLoaded (IScene oldScene, IScene newScene) {
		// Entering the village drops every pending notification. Leaving the village or big map
		// for another mode reschedules them as on quit.
		if(newScene.getOpenMode() == EScene.Village) {
			Manager.Instance.CancelAllNotifications();
		} else if (oldScene.getOpenMode() == EScene.Village || oldScene.getOpenMode() == EScene.Map) {
			handleOnAppQuitEvent(this, null);
		}
	}

	public void showNotificationDialog() {
		// The dialog appears through a timer of this wait rather than immediately.
		float wait = 1.0f;
		SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow (AdminID.getNextValidID(), wait, new InvokeTimeFinish(showNotificationDialogDelayed), wait);
	}

	public void showNotificationDialogDelayed() {
		GUIConfirmationDialogInfo info = new GUIConfirmationDialogInfo ();
		info.oneButton = false;
		info.headerText = TID.TID_NOTIFICATION_DIALOG_HEADER;
		info.mainText = TID.TID_NOTIFICATION_DIALOG;
		// Accepting or cancelling calls the static setters below, which persist the choice.
		info.acceptMethod = setNotificationEnable;
		info.cancelMethod = setNotificationDisable;
		info.buttonAcceptText = TID.TID_TEXT_YES;
		info.buttonCancelText = TID.TID_TEXT_DONT_CALL_ME;
		info.bgEnable = false;
		SingletonMono<BothGUIManager>.Instance.showConfirmationDialog (info);
		_popUpOpen = true;
	}

	/// <summary>
	/// Applies the choice to the library and the static flag, saves it locally and on the server,
	/// and reports it through CustomEventsSystem. setNotificationDisable mirrors this with false
	/// and "no".
	/// </summary>
	public static void setNotificationEnable() {
		Manager.Instance.SetNotificationsEnabled (true);
		NOTIFICATION_ENABLED = true;
		Singleton<SaveSys>.Instance.setString("NOTIFICATION_ENABLE", NOTIFICATION_TRUE, SaveSys.Mode.LocalAndServer);
		CustomEventsSystem.sendEvent_notifications("yes");
	}

	public static void setNotificationDisable() {
		Manager.Instance.SetNotificationsEnabled (false);
		NOTIFICATION_ENABLED = false;
		Singleton<SaveSys>.Instance.setString("NOTIFICATION_ENABLE", NOTIFICATION_FALSE, SaveSys.Mode.LocalAndServer);
		CustomEventsSystem.sendEvent_notifications("no");
	}

	/// <summary>
	/// Shared by all instances and never reset, so each scheduled reminder gets a new ID; it starts
	/// past the come-back reminders' IDs.
	/// </summary>
	private static int notificationId = _idComeBackLarge + 1;

	void handleOnAppPauseEvent(object sender, GameApplication.GameAppEventArgs e) { 
		isPausing(e.pause); 
	}

	private void isPausing(bool pausing) {
		// Nothing is scheduled or cleared while notifications are off or the current scene is
		// neither the village nor the big map.
		if (!NOTIFICATION_ENABLED || (!SingletonMono<SceneManager>.Instance.isVillage() && !SingletonMono<SceneManager>.Instance.isBigMapScene())) {
			return;
		}

		if (pausing) { //When the application is Paused or removed from background.
			// Everything pending is removed first, so each pause rebuilds the full set from
			// current state instead of adding to earlier ones.
			Manager.Instance.HideAllNotifications();
			Manager.Instance.CancelAllNotifications();
			// Without a main player only the clearing happens.
			if (Singleton<DataPersistent>.Instance.getMainPlayer() == null) {
				return ;
			}

			// init may not have run if notifications were enabled through the dialog, so the title
			// is looked up here when still empty.
			if (string.IsNullOrEmpty(_gameName)) {
				_gameName = TextModel.findByNameAndReplaceLbs(TID.TID_GAME_NAME);
			}

			setComeBackNotifications();

			// Each group below is switched on or off by a boolean entry in GlobalsModel.
			if (BaseModel<GlobalsModel>.FindByName("CONSTRUCTION_FINISH_NOTIFICATION").BoolValue) {
				setConstructionBuildingFinishNotifications();
				setConstructionTrapFinishNotifications();
				setRemoveEnviromentFinishNotifications();
			}
			if (BaseModel<GlobalsModel>.FindByName("REPAIR_NOTIFICATION").BoolValue) {
				setFinishRepairNotification();
			}
			if (BaseModel<GlobalsModel>.FindByName("RESEARCHLAB_FINISH_NOTIFICATION").BoolValue) {
				setResearchFinishNotifications();
			}
			if (BaseModel<GlobalsModel>.FindByName("ARMY_READY_NOTIFICATION").BoolValue) {
				setArmyReadyNotification();
			}
			if (BaseModel<GlobalsModel>.FindByName("NEXT_QUEST_AVAILABLE_NOTIFICATION").BoolValue) {
				setNextDailyQuestAvailableNotification();
			}
			if (BaseModel<GlobalsModel>.FindByName("NEXT_BANDIT_QUEST_AVAILABLE_NOTIFICATION").BoolValue) {
				setNextBanditQuestAvailableNotification();
			}
		} else {
			// On resume nothing is rescheduled; pending notifications are only cleared.
			Manager.Instance.HideAllNotifications();
			Manager.Instance.CancelAllNotifications();
		}
	}

	private void handleOnAppQuitEvent (object sender, System.EventArgs e) {
		// Quitting is handled exactly like a pause.
		isPausing(true);
	}


	#region Notifications Methods

	//SMALL
	public void setComeBackNotifications() {
		// Delays are stored in hours and converted to seconds: 24 hours becomes 24*60*60 = 86400.
		// These three reminders use the fixed IDs _idComeBackSmall to _idComeBackLarge instead of
		// the shared counter.
		int nextTimeSmallSec = BaseModel<GlobalsModel>.FindByName("COME_BACK_NOTIFICATION_DELAY_HOURS_SMALL").NumberValue;//hours
		nextTimeSmallSec = nextTimeSmallSec * 60 * 60;//to seconds
		string messageSmall = TextModel.findByNameAndReplaceLbs(TID.TID_COME_BACK_NOTIFICATION_DELAY_HOURS_SMALL);
		Manager.Instance.ScheduleNotification(nextTimeSmallSec, _gameName, messageSmall, _idComeBackSmall, null, profiler);

		//MEDIUM
		int nextTimeMediumSec = BaseModel<GlobalsModel>.FindByName("COME_BACK_NOTIFICATION_DELAY_HOURS_MEDIUM").NumberValue;//hours
		nextTimeMediumSec = nextTimeMediumSec * 60 * 60;//to seconds
		string messageMedium = TextModel.findByNameAndReplaceLbs(TID.TID_COME_BACK_NOTIFICATION_DELAY_HOURS_MEDIUM);
		Manager.Instance.ScheduleNotification(nextTimeMediumSec, _gameName, messageMedium, _idComeBackMedium, null, profiler);

		//LARGE
		int nextTimeLargeSec = BaseModel<GlobalsModel>.FindByName("COME_BACK_NOTIFICATION_DELAY_HOURS_LARGE").NumberValue;//hours
		nextTimeLargeSec = nextTimeLargeSec * 60 * 60;//to seconds
		string messageLarge = TextModel.findByNameAndReplaceLbs(TID.TID_COME_BACK_NOTIFICATION_DELAY_HOURS_LARGE);
		Manager.Instance.ScheduleNotification(nextTimeLargeSec, _gameName, messageLarge, _idComeBackLarge, null, profiler);
	}

	public void setConstructionBuildingFinishNotifications() {
		IList<Building> buildings = SingletonMono<BattleMap>.Instance.getAllBuidings ();
		// Walks the buildings from last to first and schedules one notification per building under
		// construction. Each fires at that building's remaining time, cast down to whole seconds.
		int i = buildings.Count - 1;
		string messageFinishUpgrading;
		KeyValuePair<string, string> buildingName;
		KeyValuePair<string, string> buildingLevel;
		bool isCreating;
		int level;
		while (i >= 0) {
			isCreating = buildings[i].getController().isCreating(); //creating or upgrading.
			if (buildings[i].getController().isUpgrading() || isCreating) { //It's under construction
				int remainingTime = (int) buildings[i].getController().getBarHelper().getRemainingTime();
				buildingName = new KeyValuePair<string, string>("<current>", TextModel.findByNameAndReplaceLbs(buildings[i].buildingModel.getNameTID()));
				level = (buildings[i].buildingModel.Level); 
				// An upgrade announces the level being reached, so a level 3 building being
				// upgraded shows 4. A building being created shows its stored level unchanged.
				if(!isCreating) {
					level++;
				}
				buildingLevel = new KeyValuePair<string, string>("<level>", level.ToString());
				messageFinishUpgrading = TextModel.findByNameAndReplaceLbs(TID.TID_PUSH_NOTIFICATION_CONSTRUCTION_FINISH, buildingName, buildingLevel);                  
				Manager.Instance.ScheduleNotification(remainingTime, _gameName, messageFinishUpgrading, notificationId++, null, profiler);
			}
			i--;
		}
	}

	public void setConstructionTrapFinishNotifications() { 
		IList<Trap> traps = SingletonMono<BattleMap>.Instance.getAllTraps();
		// Same walk and level rule as the building version, applied to traps.
		int i = traps.Count - 1;
		string messageFinishUpgrading;
		KeyValuePair<string, string> buildingName;
		KeyValuePair<string, string> buildingLevel;
		bool isCreating;
		int level;
		while (i >= 0) {
			isCreating = traps[i].getController().isCreating(); //creating or upgrading.
			if (traps[i].getController().isUpgrading() || isCreating) { //It's under construction
				int remainingTime = (int) traps[i].getController().getBarHelper().getRemainingTime();
				buildingName = new KeyValuePair<string, string>("<current>", TextModel.findByNameAndReplaceLbs(traps[i].getCommonModel().getNameTID()));
				level = (traps[i].getCommonModel().getLevel()); 
				if(!isCreating) {
					level++;
				}
				buildingLevel = new KeyValuePair<string, string>("<level>", level.ToString());
				messageFinishUpgrading = TextModel.findByNameAndReplaceLbs(TID.TID_PUSH_NOTIFICATION_CONSTRUCTION_FINISH, buildingName, buildingLevel);                    
				Manager.Instance.ScheduleNotification(remainingTime, _gameName, messageFinishUpgrading, notificationId++, null, profiler);

			}
			i--;
		}
	}

	public void setRemoveEnviromentFinishNotifications() { 
		IList<EnvironmentEntity> entities = SingletonMono<BattleMap>.Instance.getEnvEntities();
		int i = entities.Count - 1;
		string messageFinishUpgrading;
		KeyValuePair<string, string> buildingName;
		KeyValuePair<string, string> buildingLevel;
		int level;
		while (i >= 0) {
			// Only entities being removed get a notification. It uses the construction-finish text
			// with their current level.
			if (entities [i].getController().isRemoving()) {
				int remainingTime = (int)entities [i].getController().getBarHelper().getRemainingTime();
				buildingName = new KeyValuePair<string, string>("<current>", TextModel.findByNameAndReplaceLbs(entities [i].getCommonModel().getNameTID()));
				level = (entities [i].getCommonModel().getLevel());
				buildingLevel = new KeyValuePair<string, string>("<level>", level.ToString());
				messageFinishUpgrading = TextModel.findByNameAndReplaceLbs(TID.TID_PUSH_NOTIFICATION_CONSTRUCTION_FINISH, buildingName, buildingLevel);
				Manager.Instance.ScheduleNotification(remainingTime, _gameName, messageFinishUpgrading, notificationId++, null, profiler);

			}
			i--;
		}
	}

	public void setFinishRepairNotification() {
		// Uses the first town hall returned, and the message shows its current level rather than
		// one above.
		TownHall townHall = SingletonMono<BattleMap>.Instance.getAllBuidingsByType<TownHall>(TID.TID_BUILDING_TOWN_HALL) [0];
		if (townHall.getController().isRepairing()) {
			int remainingTime = (int) townHall.getController().getBarHelper().getRemainingTime();
			KeyValuePair<string, string> nameBuilding = new KeyValuePair<string, string>("<current>", TextModel.findByNameAndReplaceLbs(townHall.getCommonModel().getNameTID()));
			int level = townHall.getCommonModel().getLevel();
			KeyValuePair<string, string> levelBuilding = new KeyValuePair<string, string>("<level>", level.ToString());

			string messageFinishUpgrading = TextModel.findByNameAndReplaceLbs(TID.TID_PUSH_NOTIFICATION_CONSTRUCTION_FINISH, nameBuilding, levelBuilding);                  
			Manager.Instance.ScheduleNotification(remainingTime, _gameName, messageFinishUpgrading, notificationId++, null, profiler);
		}
	}

	public void setResearchFinishNotifications() {
		List<Building> researchLabs = SingletonMono<BattleMap>.Instance.getAllBuidingsByType(TID.TID_BUILDING_RESEARCH_LAB);
		// Only the first research lab is checked. With none, or one that is not a ResearchLab,
		// nothing is scheduled.
		if (researchLabs == null || researchLabs.Count <= 0) {
			return;
		}
		ResearchLab rLab = researchLabs[0] as ResearchLab;
		if (rLab == null) {
			return;
		}
		if (rLab.isResearchingOn()) { //Has to be done
			ICommonModel researchBeingDone = rLab.getElementResearching(); 
			string researchName = TextModel.findByNameAndReplaceLbs(researchBeingDone.getNameTID());
			// Time comes from the lab's time planner, cast to whole seconds. The level shown is
			// one above the researched element's current level.
			int remaining = (int) rLab.getTimePlanner().remainingTotalTimeSec;
			KeyValuePair<string, string> nameResearch = new KeyValuePair<string, string>("<current>", researchName);
			KeyValuePair<string, string> levelResearch = new KeyValuePair<string, string>("<level>", (researchBeingDone.getLevel() + 1).ToString());
			string messageFinishResearch = TextModel.findByNameAndReplaceLbs(TID.TID_PUSH_NOTIFICATION_RESEARCHLAB_FINISH, nameResearch, levelResearch);                  
			Manager.Instance.ScheduleNotification(remaining, _gameName, messageFinishResearch, notificationId++, null, profiler);
		}
	}


	/// <summary>
	/// One trained unit. relativeRemainingTime is its finish time within its production.
	/// relativeHousing starts as the unit's own housing and is later replaced by the running total
	/// over all units in finish order.
	/// </summary>
	private class UnitTrainingInfo {
		public int relativeHousing, relativeRemainingTime;//Relative Timers
		public UnitTrainingInfo(int newHousing, int newRemainingTime) {
			relativeHousing = newHousing;
			relativeRemainingTime = newRemainingTime;
		}
	}

	public void setArmyReadyNotification() {
		if (!SingletonMono<UnitProductionManager>.Instance.isAnyProductionOn()) {
			return;
		}
		//Get all productions
		IList<Productions.Production> productions = SingletonMono<UnitProductionManager>.Instance.getAllProductions ();
		int maxSpace = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getMaxValue (EResource.POBLATION);
		int currentSpace = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getCurrentValue (EResource.POBLATION);
		// Housing left for units still in training; for example, a maximum of 200 with 180 used
		// gives 20.
		int freeSpace = maxSpace - currentSpace;
		//Trainingings in Queue
		IList<TimePrototypeHelper.TimePrototype> timePrototypes;
		IList<UnitProfiles.UnitP> unitPrototypes;
		List<UnitTrainingInfo> unitTrainingInfos = new List<UnitTrainingInfo>();
		int unitHousing = 0;
		ObscuredInt queueRemainingTime = (ObscuredInt)0;
		int queueNeededHousing = 0;
		Productions.UnitProduction uProd = null;

		// Each unit production keeps its own time total, reset below; housing is added up once the
		// units of all productions are in the order they finish.
		for (int i = productions.Count - 1; i >= 0; i--) { 
			if (productions[i].isUnitProdution()) {
				uProd = productions[i] as Productions.UnitProduction;
				timePrototypes = uProd.getTimePrototypes();
				unitPrototypes = uProd.getUnitPrototypes();
				// Time is summed within each production, not carried across productions.
				queueRemainingTime = (ObscuredInt)0;
				// Paused productions add no units, so they never count toward the army being
				// ready.
				if(!uProd.isPaused()) {
					for (int j = 0; j < uProd.getUnitPrototypes().Count; j++) {
						unitHousing =  BaseModel<UnitModel>.getByTID(unitPrototypes[j].tid, unitPrototypes[j].level).getHousingSpace();
						// With count 3, remainingSecPerUnit 10 and totalSecPerUnit 30, the units
						// finish at 10, 40 and 70. The running time continues into the next
						// prototype entry of the same production.
						for(int unitCount = 0; unitCount < unitPrototypes[j].count; unitCount++) {
							//Currently in training: RemainingTime.
							//Next elements: total unitTime.
							queueRemainingTime = queueRemainingTime + (unitCount == 0 ? (int)timePrototypes[j].remainingSecPerUnit : (int)timePrototypes[j].totalSecPerUnit);
							unitTrainingInfos.Add(new UnitTrainingInfo(unitHousing, queueRemainingTime));
						}	
					}	
				}
			}
		}

		//Any training on queue ?
		if (unitTrainingInfos.Count <= 0) {
			return;
		}
		//Order you queue by time
		unitTrainingInfos.Sort(orderByTime);
		for (int i = 0; i < unitTrainingInfos.Count; i++) {
			queueNeededHousing += unitTrainingInfos[i].relativeHousing;
			unitTrainingInfos[i].relativeHousing = queueNeededHousing;
		}

		//Select just the trainings that completes the space disponible (Housing with extra)
		int relativeRemainingTime = 0;
		int relativeHousingTrainings = unitTrainingInfos[0].relativeHousing;
		int housingDif;
		bool anyTrainingCompleteSpace = false;
		// The test reduces to relativeHousing[i] <= freeSpace, so the loop keeps the time of the
		// last unit in finish order whose running housing still fits. Example: free space 20 and
		// housing 5, 5, 5, 10 give running totals 5, 10, 15, 25, and the third unit is kept with
		// 15.
		for (int i = 0; i < unitTrainingInfos.Count; i++) {
			housingDif = unitTrainingInfos[i].relativeHousing - relativeHousingTrainings;
			if (freeSpace - relativeHousingTrainings - housingDif >= 0) { //If the units are between the housing space that complete free space
				relativeHousingTrainings += (unitTrainingInfos[i].relativeHousing - relativeHousingTrainings);
				relativeRemainingTime += (unitTrainingInfos[i].relativeRemainingTime - relativeRemainingTime);
				anyTrainingCompleteSpace = true;
			}
		}

		//If there is some training on queue to complete the space, show notification.
		if (anyTrainingCompleteSpace && freeSpace - relativeHousingTrainings <= 5) { //If there is anyone training that complete the space.
			string messageArmyReady = TextModel.findByNameAndReplaceLbs(TID.TID_PUSH_NOTIFICATION_ARMY_READY);
			Manager.Instance.ScheduleNotification(relativeRemainingTime, _gameName, messageArmyReady, notificationId++, null, profiler);
		} else {  //No trainings on queue or there are no one training that complete the army space.
			//No notification
		}
	}

	/// <summary>
	/// Sorts ascending by finish time. List.Sort is not stable, so units with equal times may end
	/// up in any order.
	/// </summary>
	private int orderByTime (UnitTrainingInfo u1, UnitTrainingInfo u2) {
		if (u1.relativeRemainingTime < u2.relativeRemainingTime) {
			return -1;
		} else if (u1.relativeRemainingTime > u2.relativeRemainingTime) {
			return 1;
		}
		return 0;
	} 

	public void setNextDailyQuestAvailableNotification() { //Quest Guy
		DailyQuestSys dailyQuestSys = Singleton<DataPersistent>.Instance.getMainPlayer().getDailyQuestSys(); 
		if (dailyQuestSys == null || dailyQuestSys.getQuestGuyHistory() == null) {
			return;
		}
		// remainingTimeSec turns the stored point in time into seconds from now. Zero or less
		// schedules nothing.
		int nextTimeSec = SingletonMono<GlobalTimePlanner>.Instance.remainingTimeSec(dailyQuestSys.getQuestGuyHistory().getNextAvailableQuestCt()); //It's already in seconds	
		if (nextTimeSec > 0) {
			int remaining = nextTimeSec;	
			string messageFinishQuest = TextModel.findByNameAndReplaceLbs(TID.TID_PUSH_NOTIFICATION_NEXT_DAILY_QUEST_AVAILABLE);
			Manager.Instance.ScheduleNotification(remaining, _gameName, messageFinishQuest, notificationId++, null, profiler);
		}
	}

	public void setNextBanditQuestAvailableNotification() {
		if (Singleton<DataPersistent>.Instance.getMainPlayer().getChapterPerArea() == null) {
			return;
		}
		Chapter chapter = Singleton<DataPersistent>.Instance.getMainPlayer ().getChapterPerArea ().getChapter ();
		if (chapter == null || chapter.getDailyQuests() == null) {
			return;
		}
		int timeNextQuest = chapter.getDailyQuests().nextAvailable;
		// A nextAvailable of zero or less schedules nothing. Otherwise it is converted to seconds
		// from now, as the daily quest time is.
		if (timeNextQuest <= 0) {
			return;
		}
		int remaining = SingletonMono<GlobalTimePlanner>.Instance.remainingTimeSec(timeNextQuest);
		string messageFinishQuest = TextModel.findByNameAndReplaceLbs(TID.TID_PUSH_NOTIFICATION_NEXT_BANDIT_QUEST_AVAILABLE);
		Manager.Instance.ScheduleNotification(remaining, _gameName, messageFinishQuest, notificationId++, null, profiler);
	}

	#endregion Notifications Methods

	void OnDestroy() {
		// Pause and quit handlers are removed only while the GameApplication instance exists; the
		// player-loaded handler is removed in every case.
		if(SingletonMono<GameApplication>.Instance != null) {
			SingletonMono<GameApplication>.Instance.OnAppPauseEvent -= handleOnAppPauseEvent;
			SingletonMono<GameApplication>.Instance.OnAppQuitEvent -= handleOnAppQuitEvent;
		}
		Singleton<DataPersistent>.Instance.OnPlayerWasLoaded -= onPlayerLoaded;
	}

}
