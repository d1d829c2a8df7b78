/*
 * Builds the spell house dialog from the SpellHouse entity it opens for and keeps it current.
 * updateData fills a pooled list of spell buttons, each wired to clickInSpell. Update then calls
 * refresh every frame to redraw the equipped slots, mana, recharge button and production. Taps on
 * spells and slots change the main player's SpellEquipped directly, so the next refresh shows the
 * change. The recharge and finish-now buttons go to the SpellHouse, and finish-now first spends
 * gems through GUIManager.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The spell house dialog: the spells the town hall level unlocks (a tap puts one in the first free
/// battle slot), the four battle slots (a tap empties one), the player's mana, the recharge of the
/// missing mana and, while it brews, its time and finish-now price.
/// </summary>
public class GUISpellDialog : GUIDialogContent
{
	public Button _prefabSpellElemnt;

	private UIList _list;
	private readonly List<Button> _elements = new List<Button>();
	private TextMeshProUGUI[] _slots;
	private TextMeshProUGUI _mana;
	private GameObject _recharge;
	private TextMeshProUGUI _rechargeCost;
	private GameObject _production;
	private TextMeshProUGUI _time;
	private TextMeshProUGUI _finishCost;
	private SpellHouse _spellHouse;

	protected override void init()
	{
		base.init();
		_list = transform.Find("Spells/List").GetComponent<UIList>();
		_slots = new TextMeshProUGUI[SpellEquipped.MAX_SPELLS_EQUIPPED];
		for (int i = 0; i < _slots.Length; i++)
		{
			// Child names are 1-based and zero-padded, so slot index 0 reads SpellForBattle01.
			_slots[i] = transform.Find("SpellsForBattle/SpellForBattle0" + (i + 1) + "/Text").GetComponent<TextMeshProUGUI>();
		}
		_mana = transform.Find("Mana/Text").GetComponent<TextMeshProUGUI>();
		_recharge = transform.Find("ButtonRechargeMana").gameObject;
		_rechargeCost = transform.Find("ButtonRechargeMana/Cost").GetComponent<TextMeshProUGUI>();
		_production = transform.Find("Production").gameObject;
		_time = transform.Find("Production/Time").GetComponent<TextMeshProUGUI>();
		_finishCost = transform.Find("Production/FinishNowButton/Cost").GetComponent<TextMeshProUGUI>();
	}

	protected override void updateData()
	{
		// Setting _spellHouse here is also what turns on the per-frame refresh in Update.
		_spellHouse = _entity as SpellHouse;
		_spellHouse.getSpellSys().checkNewSpells();
		List<SpellInfo> spells = _spellHouse.getSpellSys().getAllSpellsInfo();
		// Buttons are pooled: new ones are made only when the list grows, and spare ones are
		// hidden. For example, 3 buttons and 5 spells adds 2; a later call with 4 spells hides the
		// fifth.
		for (int i = _elements.Count; i < spells.Count; i++)
		{
			_elements.Add(Instantiate(_prefabSpellElemnt, _list.transform));
		}
		for (int i = 0; i < _elements.Count; i++)
		{
			_elements[i].gameObject.SetActive(i < spells.Count);
			if (i < spells.Count)
			{
				setElement(_elements[i], spells[i].getTID());
			}
		}
		_list.Reposition(true);
		refresh();
	}

	private void setElement(Button element, TID tid)
	{
		// The model is read at the player's research level for this spell.
		SpellModel model = BaseModel<SpellModel>.getByTID(tid, Singleton<DataPersistent>.Instance.getMainPlayer().getReserachInfo().getLevel(tid));
		element.name = "Spell " + model.Name;
		element.transform.Find("Name").GetComponent<TextMeshProUGUI>().text = TextModel.findByNameAndReplaceLbs(model.NameTID);
		element.transform.Find("Mana").GetComponent<TextMeshProUGUI>().text = model.ManaCost.ToString();
		// A pooled button keeps its old listener, so that listener is removed before the new spell
		// is bound.
		element.onClick.RemoveAllListeners();
		element.onClick.AddListener(() => clickInSpell(tid));
	}

	private void Update()
	{
		if (_spellHouse != null)
		{
			refresh();
		}
	}

	private void refresh()
	{
		SpellEquipped equipped = Singleton<DataPersistent>.Instance.getMainPlayer().getSpellEquipped();
		for (int i = 0; i < _slots.Length; i++)
		{
			TID tid = equipped.getSpellByPos(i);
			// Empty slots show nothing; a filled slot takes its name from the level 1 model.
			_slots[i].text = tid == TID.TID_NONE ? string.Empty : TextModel.findByNameAndReplaceLbs(BaseModel<SpellModel>.getByTID(tid, 1).NameTID);
		}
		ResourceManager resM = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM();
		_mana.text = resM.getCurrentValue(EResource.MANA) + "/" + resM.getMaxValue(EResource.MANA);
		// The recharge price is the missing mana times the building's ManaTrainingCost, so 30
		// missing at 2 each shows 60. The button hides when no mana is missing.
		int missing = _spellHouse.getRemainingMana();
		_recharge.SetActive(missing > 0);
		_rechargeCost.text = (missing * _spellHouse.buildingModel.ManaTrainingCost).ToString();
		// The production section shows only while the manager holds a ResourceProduction for this
		// building.
		Productions.ResourceProduction production = SingletonMono<UnitProductionManager>.Instance.getProduction(_spellHouse.getID()) as Productions.ResourceProduction;
		_production.SetActive(production != null);
		if (production != null)
		{
			_time.text = TimeUtils.getTimeString(getRemainingSec(production));
			_finishCost.text = getGemsToFinish().ToString();
		}
	}

	/// <summary>
	/// The unit in progress plus a full brewing time for each unit after it.
	/// </summary>
	private float getRemainingSec(Productions.ResourceProduction production)
	{
		// The current unit's time is clamped at zero, and secPerUnit is cut to whole seconds.
		// Example: 12.5 s left, 4 units, 30.7 s each gives 12.5 + 3 * 30 = 102.5.
		return Mathf.Max(0f, production.remainingSecPerUnit) + (production.nResourceUnits - 1) * (int)production.secPerUnit;
	}

	private int getGemsToFinish()
	{
		// Callers first make sure a production is running, since this cast and getRemainingSec
		// need one.
		Productions.ResourceProduction production = (Productions.ResourceProduction)SingletonMono<UnitProductionManager>.Instance.getProduction(_spellHouse.getID());
		return Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().gemsForTime(getRemainingSec(production));
	}

	public void clickInSpell(TID tid)
	{
		SpellEquipped equipped = Singleton<DataPersistent>.Instance.getMainPlayer().getSpellEquipped();
		if (equipped.isEquipped(tid))
		{
			return;
		}
		// The spell goes into the lowest empty slot; when every slot is full, the tap does
		// nothing.
		for (int i = 0; i < SpellEquipped.MAX_SPELLS_EQUIPPED; i++)
		{
			if (equipped.getSpellByPos(i) == TID.TID_NONE)
			{
				equipped.equipSpell(tid, i);
				return;
			}
		}
	}

	public void clickInSlot(int pos)
	{
		SpellEquipped equipped = Singleton<DataPersistent>.Instance.getMainPlayer().getSpellEquipped();
		if (equipped.getSpellByPos(pos) != TID.TID_NONE)
		{
			equipped.unEquipSpell(pos);
		}
	}

	public void clickInRecharge()
	{
		if (_spellHouse.getRemainingMana() <= 0)
		{
			return;
		}
		// When the resource is short, a message names it instead of starting production.
		if (!_spellHouse.hasEnoughtResource())
		{
			SingletonMono<BothGUIManager>.Instance.showMessage(TID.TID_BUY_MISSING_RESOURCE_HEADER, Color.red, "<resource>", _spellHouse.buildingModel.ManaResource.ToUpper());
			return;
		}
		_spellHouse.onProduceButtonHandler();
	}

	public void clickInFinishNow()
	{
		if (!SingletonMono<UnitProductionManager>.Instance.isProductionOn(_spellHouse.getID()))
		{
			return;
		}
		int gems = getGemsToFinish();
		// The gem count is computed once. The same value is spent and then passed to
		// finishProduction, which runs only if spendGems succeeds.
		if (SingletonMono<GUIManager>.Instance.spendGems(gems, _dialog))
		{
			_spellHouse.finishProduction(gems);
		}
	}
}
