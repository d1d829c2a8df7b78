using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The button bar of the selected village entity (the "BuildingsButtons" object): it shows the
/// buttons that apply to the entity and runs the ones that open no dialog. The tutorial can limit it
/// to some buildings and to some button types.
/// </summary>
public class GUIBuildingButtonsManager : MonoBehaviour
{
	public enum TYPE_BUTTON
	{
		INFO,
		UPGRADE,
		FINISH_NOW,
		BARRACK_TROOPS,
		SPELLS,
		RESEARCH,
		ARMY_CAMP,
		DEFENSE_ARMY,
		SUPPORT_ARMY,
		REPAIR,
		REMOVE
	}

	private List<GUIBuildingButton> _buttons;
	private BattleMapGameEntity _entity;
	private bool _showingButtons;

	private bool _showForAllBuildings = true;
	private List<TID> _buildingsAllowed = new List<TID>();
	private bool _allowAllButtons = true;
	private List<TYPE_BUTTON> _buttonsAllowed = new List<TYPE_BUTTON>();

	private void Awake()
	{
		_buttons = new List<GUIBuildingButton>(GetComponentsInChildren<GUIBuildingButton>(true));
		SingletonMono<GUIManager>.Instance.setGUIBuildingButtons(this);
		setButtonsActive(null);
	}

	/// <summary>
	/// While another pop-up is open the buttons are only remembered, unless forced; GUIManager shows
	/// them again when the pop-up closes.
	/// </summary>
	public void showButtons(BattleMapGameEntity entity, bool force)
	{
		_entity = entity;
		if (entity == null || (!_showForAllBuildings && !_buildingsAllowed.Contains(entity.getCommonModel().getTID())))
		{
			hideButtons(true);
			return;
		}
		_showingButtons = true;
		if (!force && SingletonMono<GUIManager>.Instance.isSomePopUpOpen())
		{
			setButtonsActive(null);
			return;
		}
		setButtonsActive(entity);
	}

	/// <summary>
	/// stopShowing false only hides the buttons for a while (a dialog opened over them), so
	/// isShowingButtons stays true and they come back when the dialog closes.
	/// </summary>
	public void hideButtons(bool stopShowing)
	{
		setButtonsActive(null);
		if (stopShowing)
		{
			_showingButtons = false;
		}
	}

	public bool isShowingButtons()
	{
		return _showingButtons;
	}

	private void setButtonsActive(BattleMapGameEntity entity)
	{
		for (int i = 0; i < _buttons.Count; i++)
		{
			GUIBuildingButton button = _buttons[i];
			bool active = entity != null && appliesTo(button.getTypeButton(), entity);
			if (button.gameObject.activeSelf != active)
			{
				button.gameObject.SetActive(active);
			}
			button.GetComponent<Button>().interactable = _allowAllButtons || _buttonsAllowed.Contains(button.getTypeButton());
		}
	}

	private bool appliesTo(TYPE_BUTTON type, BattleMapGameEntity entity)
	{
		ICommonModel model = entity.getCommonModel();
		TID tid = model.getTID();
		BattleMapEntityController controller = entity.getController();
		bool village = SingletonMono<SceneManager>.Instance.isVillage();
		bool building = TIDExtensions.isBuilding(tid) || TIDExtensions.isTrap(tid);
		bool working = controller.isCreating() || controller.isUpgrading() || controller.isRemoving() || controller.isRepairing();
		// A building under construction or being upgraded cannot be used yet.
		bool usable = village && !controller.isCreating() && !controller.isUpgrading();
		switch (type)
		{
			case TYPE_BUTTON.INFO: return true;
			case TYPE_BUTTON.UPGRADE: return village && building && !working && model.getNextLevel() != null;
			case TYPE_BUTTON.FINISH_NOW: return village && working;
			case TYPE_BUTTON.BARRACK_TROOPS: return usable && tid == TID.TID_BUILDING_BARRACK;
			case TYPE_BUTTON.SPELLS: return usable && tid == TID.TID_BUILDING_SPELL_HOUSE;
			case TYPE_BUTTON.RESEARCH: return usable && tid == TID.TID_BUILDING_RESEARCH_LAB;
			case TYPE_BUTTON.ARMY_CAMP: return usable && tid == TID.TID_BUILDING_ARMY_CAMP;
			case TYPE_BUTTON.DEFENSE_ARMY: return usable && (tid == TID.TID_BUILDING_DEFENSE_ARMY || tid == TID.TID_BUILDING_HERO_ALTAR);
			case TYPE_BUTTON.SUPPORT_ARMY: return usable && tid == TID.TID_BUILDING_SUPPORT_ARMY;
			case TYPE_BUTTON.REPAIR: return village && entity is Building && !working && entity.isDead();
			case TYPE_BUTTON.REMOVE: return village && TIDExtensions.isEnvirorment(tid) && !working;
		}
		return false;
	}

	/// <summary>
	/// For a button that GUIDialogManager maps to no dialog: the two actions, or the dialog that
	/// belongs to the button.
	/// </summary>
	public void clickInButton(TYPE_BUTTON type)
	{
		if (_entity == null)
		{
			return;
		}
		GUIManager guiManager = SingletonMono<GUIManager>.Instance;
		switch (type)
		{
			case TYPE_BUTTON.FINISH_NOW:
				askFinishNow();
				return;
			case TYPE_BUTTON.REMOVE:
				Singleton<BuildingManager>.Instance.checkRemoveEntity(_entity);
				guiManager.resetButtons();
				return;
		}
		guiManager.openDialog(dialogOf(type), _entity.getCommonModel(), _entity);
	}

	private GUIManager.EDialogs dialogOf(TYPE_BUTTON type)
	{
		switch (type)
		{
			case TYPE_BUTTON.UPGRADE: return GUIManager.EDialogs.UpgradeDataDialog;
			case TYPE_BUTTON.BARRACK_TROOPS: return GUIManager.EDialogs.BarrackDialog;
			case TYPE_BUTTON.SPELLS: return GUIManager.EDialogs.SpellDialog;
			case TYPE_BUTTON.RESEARCH: return GUIManager.EDialogs.ResearchLabDialog;
			case TYPE_BUTTON.ARMY_CAMP: return GUIManager.EDialogs.ArmyCampDataDialog;
			case TYPE_BUTTON.DEFENSE_ARMY: return GUIManager.EDialogs.DefArmyDialog;
			case TYPE_BUTTON.SUPPORT_ARMY: return GUIManager.EDialogs.SupportCampDataDialog;
			case TYPE_BUTTON.REPAIR: return GUIManager.EDialogs.RepairDialog;
		}
		return GUIManager.EDialogs.InfoDataDialog;
	}

	private void askFinishNow()
	{
		BattleMapEntityController controller = _entity.getController();
		GUIConfirmationDialogInfo info = new GUIConfirmationDialogInfo();
		info.oneButton = true;
		info.headerText = TID.TID_FINISH_NOW_HEADER;
		info.mainText = TID.TID_FINISH_NOW_UPGRADE;
		info.mainTextParameters.Add(new KeyValuePair<string, string>("<count>", controller.getCostToFinishNow().ToString()));
		info.buttonAmountMethod = controller.getCostToFinishNow;
		info.acceptMethod = finishNow;
		SingletonMono<GUIManager>.Instance.showConfirmationDialog(info);
	}

	private void finishNow()
	{
		// The price is read again, since the work went on while the dialog was open.
		if (_entity != null && SingletonMono<GUIManager>.Instance.spendGems(_entity.getController().getCostToFinishNow()))
		{
			_entity.getController().finishNow();
			SingletonMono<GUIManager>.Instance.resetButtons();
		}
	}

	public void showButtonsForAllBuildings(bool show)
	{
		_showForAllBuildings = show;
		if (!show)
		{
			_buildingsAllowed.Clear();
		}
	}

	public void enableButtonForBuilding(TID tid)
	{
		if (!_buildingsAllowed.Contains(tid))
		{
			_buildingsAllowed.Add(tid);
		}
	}

	public void enableAllButtonFuncionality(bool enable)
	{
		_allowAllButtons = enable;
		if (!enable)
		{
			_buttonsAllowed.Clear();
		}
	}

	public void enableButtonFuncionality(TYPE_BUTTON type)
	{
		if (!_buttonsAllowed.Contains(type))
		{
			_buttonsAllowed.Add(type);
		}
	}

	public bool isAllowAllButtons()
	{
		return _allowAllButtons;
	}

	public List<TYPE_BUTTON> getButtonsAllowed()
	{
		return _buttonsAllowed;
	}
}
