/// <summary>
/// Registration of the listeners of a village entity's controller (BuildingControllerListeners).
/// </summary>
public interface IListener
{
	/// <summary>
	/// Only the can-build, selected and left-in-a-right-position registrations take a priority,
	/// which defaults to 1 when omitted; the interface itself does not say how priorities order
	/// listeners.
	/// </summary>
	void addCanBuildListener(BuildingControllerListeners.CanBuildListener listener, int priority = 1);
	/// <summary>
	/// Every add has a matching remove for the same listener type, so a listener can unhook itself
	/// once it is done.
	/// </summary>
	void removeCanBuildListener(BuildingControllerListeners.CanBuildListener listener);
	void addSelectedListener(BuildingControllerListeners.SelectedListener listener, int priority = 1);
	void removeSelectedListener(BuildingControllerListeners.SelectedListener listener);
	void addBuildingLeftInARightPositionListener(BuildingControllerListeners.BuildingLeftInARightPosition listener, int priority = 1);
	void removeBuildingLeftInARightPositionListener(BuildingControllerListeners.BuildingLeftInARightPosition listener);
	/// <summary>
	/// Upgrade, remove and repair each have separate start and finish listener types, so following
	/// a whole upgrade, removal or repair takes two registrations and two matching removals.
	/// </summary>
	void addStartUpgradeListener(BuildingControllerListeners.StartUpgradeListener listener);
	void removeStartUpgradeListener(BuildingControllerListeners.StartUpgradeListener listener);
	void addFinishUpgradeListener(BuildingControllerListeners.FinishUpgradeListener listener);
	void removeFinishUpgradeListener(BuildingControllerListeners.FinishUpgradeListener listener);
	void addStartRemoveListener(BuildingControllerListeners.StartRemoveListener listener);
	void removeStartRemoveListener(BuildingControllerListeners.StartRemoveListener listener);
	void addFinishRemoveListener(BuildingControllerListeners.FinishRemoveListener listener);
	void removeFinishRemoveListener(BuildingControllerListeners.FinishRemoveListener listener);
	void addStartRepairListener(BuildingControllerListeners.StartRepairListener listener);
	void removeStartRepairListener(BuildingControllerListeners.StartRepairListener listener);
	void addFinishRepairListener(BuildingControllerListeners.FinishRepairListener listener);
	void removeFinishRepairListener(BuildingControllerListeners.FinishRepairListener listener);
}
