/// <summary>
/// Builds one spawn button per attack item on the attack screen and keeps the buttons' selection,
/// troop counts and mana-based enabled state in step with the AttackItems model. Awake fetches the
/// model and the parent AttackGUIManager and, outside scout mode, finds the UIList containers and
/// calls loadButtons. loadButtons creates the buttons through loadAllButtons and generateButton,
/// subscribes to the model's selection, spawn and mana events, lays the lists out and selects the
/// first button. Because buttons are appended in item order, _buttons[i] belongs to item i, and the
/// event handlers index it directly with the item index the model passes. Clicks go back to the
/// model through clickInUnitButton, and OnDestroy unsubscribes.
/// </summary>
public class UnitsButtonsManager : UnityEngine.MonoBehaviour
{
	public UnityEngine.GameObject	_spawnButtonBigPrefab;
	public UnityEngine.GameObject	_spawnButtonSmallPrefab;
	
	private UIList							_list;
	private UIList							_buttonsSquads;
	private UIList							_buttonsSpells;
	private System.Collections.Generic.List<SpawnButton> _buttons;
	private SpawnButton			 			_buttonSelected;
	
	private AttackGUIManager				_attackGUIManager;
	private AttackItems						_attackItems;
	/// <summary>
	/// Number of non-spell items; it sizes the squad column count when squads and spells are laid
	/// out separately.
	/// </summary>
	private int								_numTypeUnits = 0;
	/// <summary>
	/// When true, layout and initial selection go through _list; when false, squads and spells are
	/// laid out in their own lists.
	/// </summary>
	public bool								_together = true;
	
	//Awake
	public void Awake()
	{
		// The model and the list are set before the scout check, so in scout mode getSapwnButtons
		// returns an empty list rather than null.
		_attackItems = SingletonMono<BattleMap>.Instance.getAttackManager().getAttackItems();
		_attackGUIManager = base.gameObject.GetComponentInParent<AttackGUIManager>();
		_attackGUIManager.setUnitButtonsManagers(this);

		_buttons = new System.Collections.Generic.List<SpawnButton>();
		// Scout mode builds no buttons and looks up no containers.
		if (SingletonMono<SceneManager>.Instance.isScout())
			return;
		
		_list = this.transform.Find("List").GetComponent<UIList>();
		_buttonsSquads = this.transform.Find("SquadsScroll/Squads").GetComponent<UIList>();
		_buttonsSpells = this.transform.Find("Spells").GetComponent<UIList>();
		
		loadButtons();
	}
	
	public void loadButtons()
	{
		// With no items, nothing is built and no events are subscribed, so OnDestroy's unsubscribe
		// is harmless.
		if (_attackItems == null || _attackItems.getItems().Count == 0)
			return;

		// Counts every item whose type is not a spell; for example, 3 units and 2 spells give 3.
		for (int i = _attackItems.getItems().Count - 1; i >= 0; --i)
			_numTypeUnits += _attackItems.getItems()[i].getAttackItemTID() != TID.TID_ATTACK_ITEM_SPELL ? 1 : 0;
		
		loadAllButtons();

		_attackItems.OnItemSelectedChanged += new AttackItems.ItemChanged(onSquadSelectedChanged);
		_attackItems.OnItemSpawn += new AttackItems.ItemSpawn(onSquadSpawn);
		_attackItems.OnUpdateManaCounter += new AttackItems.ManaChanged(onUpdateManaCounter);
		// Applies the current mana once so spell buttons start correctly enabled or disabled
		// before any mana event arrives.
		onUpdateManaCounter(_attackItems.getCurrentMana(), 0);
		
		// In separate mode the squads get max(4, ceil(n/2)) buttons per column: 10 troop items
		// give 5, and 5 give ceil(2.5)=3, which is raised to 4.
		if (_together)
		{
			_list.Reposition(true);
		}
		else
		{
			//Squads Buttons
			_buttonsSquads.setNumPerColumns(UnityEngine.Mathf.Max(4, UnityEngine.Mathf.CeilToInt(_numTypeUnits / 2.0f)));
			_buttonsSquads.Reposition(false);
			_buttonsSquads.resize(0.0f, 0.0f);
			
			if (!SingletonMono<SceneManager>.Instance.isReplay())
			{
				// Outside replays the squad scroll starts at the left, and horizontal scrolling is
				// turned off when the content is narrower than its viewport.
				_buttonsSquads.transform.parent.GetComponent<UnityEngine.UI.ScrollRect>().horizontalNormalizedPosition = 0.0f;
				if (_buttonsSquads.GetComponent<UnityEngine.RectTransform>().sizeDelta.x < _buttonsSquads.transform.parent.GetComponent<UnityEngine.RectTransform>().sizeDelta.x){
					_buttonsSquads.transform.parent.GetComponent<UnityEngine.UI.ScrollRect>().horizontal = false;
				}		
			}
		
			// In separate mode the squad scroll area stops taking input and raycasts, whether or
			// not this is a replay.
			_buttonsSquads.transform.parent.GetComponent<UnityEngine.CanvasGroup>().interactable = false;
			_buttonsSquads.transform.parent.GetComponent<UnityEngine.CanvasGroup>().blocksRaycasts = false;
				
			//Spells Buttons	
			_buttonsSpells.Reposition(false);
			_buttonsSpells.resize(0.0f, 0.0f);
		}
		
		if (_together)
		{	
			// The first child of the container becomes the selected button, and the model is told
			// its item index.
			if (_list.transform.childCount > 0)
			{
				_buttonSelected = _list.transform.GetChild(0).GetComponent<SpawnButton>() as SpawnButton;
				_attackItems.setSelectedIndx(_buttonSelected.getIndex());
			}
		}
		else	
		{
			if (_buttonsSquads.transform.childCount > 0)
			{
				_buttonSelected = _buttonsSquads.transform.GetChild(0).GetComponent<SpawnButton>() as SpawnButton;
				_attackItems.setSelectedIndx(_buttonSelected.getIndex());
			}
		}
	}
	
	//loadAllButtons
	public void loadAllButtons()
	{
		System.Collections.Generic.IList<AttackItem> attackItems = _attackItems.getItems();
		
		for (int i = 0; i < attackItems.Count; ++i)
		{
			generateButton(attackItems[i], i);
		}	
	}
		
	/// <summary>
	/// Every item type uses the big prefab. Items that cannot spawn are deactivated and left
	/// unparented but are still added to _buttons, which keeps indices aligned with the items. An
	/// unknown item type throws.
	/// </summary>
	private void generateButton(AttackItem item, int index)
	{
		UnityEngine.GameObject parent;
		SpawnButton button = null;
		UnityEngine.Sprite sprite = null;
		int level = 0;
		string labelName = string.Empty;
		bool hasSpawn = item.getHasSpawn();

		switch (item.getAttackItemTID())
		{
			//Spell
			case TID.TID_ATTACK_ITEM_SPELL:
			{ 
				parent = UnityEngine.Object.Instantiate(_spawnButtonBigPrefab) as UnityEngine.GameObject;
				
				button = parent.AddComponent<SpawnSpellButton>();
				button.init(this, index, item);
				button.setTextColor(UnityEngine.Color.white);
				button.setSelected(false);
			
				TID tidSpell = item.getTID();
				level = item.getLevel();
				
				SpellModel modelSpell = null;
				modelSpell = SpellModel.getByTID(tidSpell, level);
				// A spell button's label shows its mana cost, looked up from the spell model at
				// the item's level.
				labelName = modelSpell.ManaCost.ToString();
				sprite = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite(modelSpell.IconExportName);
				button.setBackroundSprite(sprite);
				// Clearing sprite makes the shared setSprite call below receive null for spells,
				// whose icon goes to the background instead.
				sprite = null;
				
				if (hasSpawn)
				{
					parent.transform.SetParent(_buttonsSpells.transform);
				}
				else
				{
					button.gameObject.SetActive(false);
				}

				parent.transform.localScale = UnityEngine.Vector3.one;
				// In the attack scene, spell buttons are pinned bottom-right; in other scenes they
				// are pinned left-middle.
				if (SingletonMono<SceneManager>.Instance.isAttack()){
					parent.GetComponent<UnityEngine.RectTransform>().pivot = new UnityEngine.Vector2(1.0f, 0.0f);
					parent.GetComponent<UnityEngine.RectTransform>().anchorMin = new UnityEngine.Vector2(1.0f, 0.0f);
					parent.GetComponent<UnityEngine.RectTransform>().anchorMax = new UnityEngine.Vector2(1.0f, 0.0f);
				}else{
					parent.GetComponent<UnityEngine.RectTransform>().pivot = new UnityEngine.Vector2(0.0f, 0.5f);
					parent.GetComponent<UnityEngine.RectTransform>().anchorMin = new UnityEngine.Vector2(0.0f, 0.5f);
					parent.GetComponent<UnityEngine.RectTransform>().anchorMax = new UnityEngine.Vector2(0.0f, 0.5f);
				}
			}
			break;
			
			//Troop
			case TID.TID_ATTACK_ITEM_UNIT:
			case TID.TID_ATTACK_ITEM_SQUAD:
			{ 
				parent = UnityEngine.Object.Instantiate(_spawnButtonBigPrefab) as UnityEngine.GameObject;
				
				bool isUnit = item.getAttackItemTID() == TID.TID_ATTACK_ITEM_UNIT;
				button = parent.AddComponent<SpawnUnitButton>();
				button.init(this, index, item);

				// A troop button's label shows how many of that item remain.
				labelName = item.getRemainingCount().ToString();
				
				if (isUnit)
				{
					TID tidUnit = item.getTID();
					level = item.getLevel();
					UnitModel modelUnit = null;
					modelUnit = UnitModel.getByTID(tidUnit, level);
					sprite = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite(modelUnit.IconExportName);
				}
				else//Squad
				{
					// Every squad item shows the same fixed sprite rather than a per-unit icon.
					sprite = SpriteCache<GarnoVikSpriteCache>.Instance.spriteFrameByName("support_army_lvl1", "textures/buildings");
				}
				
				((SpawnUnitButton)button).setSpriteUnselect(sprite);
				
				if (hasSpawn)
				{
					parent.transform.SetParent(_buttonsSquads.transform);
				}
				else
				{
					button.gameObject.SetActive(false);
				}

				parent.transform.localScale = UnityEngine.Vector3.one;
				// Troop buttons are pinned to the bottom-left corner.
				parent.GetComponent<UnityEngine.RectTransform>().pivot = new UnityEngine.Vector2(0.0f, 0.0f);
				parent.GetComponent<UnityEngine.RectTransform>().anchorMin = new UnityEngine.Vector2(0.0f, 0.0f);
				parent.GetComponent<UnityEngine.RectTransform>().anchorMax = new UnityEngine.Vector2(0.0f, 0.0f);
			}
			break;
			
			default:
				throw new UnityEngine.UnityException("ATTACK ITEM TID not specified");
		}

		// The replay flag is passed to setLevel for both button kinds.
		bool isReplay = SingletonMono<SceneManager>.Instance.isReplay();
		button.setLevel(level, isReplay);
		button.setSprite(sprite);
		button.setText(labelName);
		button.setSelected(false);
		
		_buttons.Add(button);		
	}
	
	//Clicked in unit button
	public void clickInUnitButton(SpawnButton unitButton)
	{
		// The click only forwards the item index; the highlight changes later through the model's
		// selection event.
		_attackItems.performAction(unitButton.getIndex());
	}
	
	/// <summary>
	/// Clears the old highlight first; a negative index means nothing is selected, and any other
	/// value must be a valid index into _buttons.
	/// </summary>
	private void onSquadSelectedChanged(int selected)
	{		
		if (_buttonSelected != null)
		{
			_buttonSelected.setSelected(false);
		}
		
		if (selected >= 0)
		{
			_buttonSelected = _buttons[selected];
			_buttonSelected.setSelected(true);
		}
		else
		{
			_buttonSelected = null;
		}
	}
	
	/// <summary>
	/// Only troop buttons refresh their count after a spawn; spell availability follows the mana
	/// events instead.
	/// </summary>
	private void onSquadSpawn(int selected, Point cell)
	{
		AttackItem item = _attackItems.getItem(selected);
		TID tid = item.getAttackItemTID();
		if (tid ==  TID.TID_ATTACK_ITEM_UNIT || tid == TID.TID_ATTACK_ITEM_SQUAD)
		{
			((SpawnUnitButton)_buttons[selected]).changeInNumUnits(item);
		}
	}
	
	private void onUpdateManaCounter(int amount, int modify)
	{
		haveEnoughMana(amount);
	}
	
	/// <summary>
	/// Tints spell buttons only.
	/// </summary>
	public void drawAllManaButtonsToColor(UnityEngine.Color color)
	{
		foreach (SpawnButton button in _buttons)
		{
			if (button is SpawnSpellButton)
			{
				button.drawColorToIcon(color);
			}
		}
	}
	
	/// <summary>
	/// A spell button is enabled only when mana is at least its cost: with mana 5, a cost of 6
	/// disables it and a cost of 5 enables it.
	/// </summary>
	public void haveEnoughMana(int mana)
	{
		SpellModel sm;
		foreach (SpawnButton button in _buttons)
		{
			if (button is SpawnSpellButton)
			{
				sm = SpellModel.getByTID(_attackItems.getItem(button.getIndex()).getTID(), _attackItems.getItem(button.getIndex()).getLevel());
				
				if (mana < sm.ManaCost)
				{
					button.disableButton();
				}
				else
				{
					button.enableButton();
				}
			}
		}
	}
	
	/// <summary>
	/// Tints troop buttons; with onlyIfSpawn set, only the selected ones are tinted.
	/// </summary>
	public void drawAllAbilityButtonsToColor(UnityEngine.Color color, bool onlyIfSpawn)
	{
		foreach (SpawnButton button in _buttons)
		{
			if (button is SpawnUnitButton) // Don't draw a color to spell abilties
			{
				if (onlyIfSpawn)
				{
					SpawnUnitButton sb = (SpawnUnitButton)button;
					if (!sb.isSelected())
						continue;
				}
				
				button.drawColorToIcon(color);
			}
		}
	}
	
	public void hide()
	{
		this.gameObject.SetActive(false);
	}
	
	private void OnDestroy()
	{
		// Unsubscribing is skipped while the game is reloading or quitting.
		if (GarnoVik.Loading.StartGameFlow.reLoading || GameApplication.quitting)
			return;
		
		if (_attackItems != null)
		{
			// Removing a new delegate works because delegate equality compares the target and the
			// method, so this matches the one added in loadButtons.
			_attackItems.OnItemSelectedChanged -= new AttackItems.ItemChanged(onSquadSelectedChanged);
			_attackItems.OnItemSpawn -= new AttackItems.ItemSpawn(onSquadSpawn);
			_attackItems.OnUpdateManaCounter -= new AttackItems.ManaChanged(onUpdateManaCounter);
		}
	}
	
	public System.Collections.Generic.List<SpawnButton> getSapwnButtons()
	{
		return _buttons;
	}
	
	/// <summary>
	/// Linear search returning the first button whose item matches both the item type and the
	/// contained TID, or null if none matches.
	/// </summary>
	public SpawnButton getSpawnButton(TID atkTitemTID, TID containsTid)
	{
		for (int i = 0; i < _buttons.Count; i++)
		{
			if (_buttons[i].getAttackItem().getAttackItemTID() == atkTitemTID && _buttons[i].getAttackItem().getTID() == containsTid)
			{
				return _buttons[i];
			}
		}
		return null;
	}
}
