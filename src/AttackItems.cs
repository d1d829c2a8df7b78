/*
 * Holds the attacker's list of deployable items, one selected index, and a current and total mana
 * pair, and reports each change through events. Adding an item selects it. Spawning goes either
 * through the selected item or, in reduceAllSpawn, through every unit item measured against a
 * shared food counter. Mana is stored as ObscuredInt and converted implicitly to and from int.
 * clear empties the items and detaches the selection, spawn and clear listeners, while dispose
 * detaches all four events.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class AttackItems {
	public delegate void ItemChanged(int selected);
	public delegate void ItemSpawn(int selected,Point cell);
	public delegate void ManaChanged(int current,int modified);

	public event ItemChanged OnItemSelectedChanged;
	public event ItemSpawn OnItemSpawn;
	public event ItemChanged OnItemsClear;
	public event ManaChanged OnUpdateManaCounter;

	protected System.Collections.Generic.IList<AttackItem> items = null;
	/// <summary>
	/// Defaults to 0, so getItemSelected and spawnSelectedItem read the first slot; the list needs
	/// at least one item before either is called.
	/// </summary>
	protected int selected;

	protected ObscuredInt curMana;
	protected ObscuredInt totalMana;

	public AttackItems() {
		items = new System.Collections.Generic.List<AttackItem>(  );
	}

	public void addItem(AttackItem item) {
		items.Add( item );

		switchItemSelection( items.Count - 1 ); //always switch to the last item added
	}

	public int getNumItems() {
		return items.Count;
	}

	public System.Collections.Generic.IList<AttackItem> getItems() {
		return items;
	}

	public AttackItem getItem(int sel) {
		return items[ sel ];
	}

	public AttackItem getItemSelected() {
		if ( selected >= 0 ) {
			return items[ selected ];
		}
		return null;
	}

	public int getSelectedIndx() {
		return selected;
	}

	/// <summary>
	/// Unlike performAction, this raises OnItemSelectedChanged even when num equals the current
	/// selection.
	/// </summary>
	public void setSelectedIndx(int num) {
		selected = num;

		if ( OnItemSelectedChanged != null ) {
			OnItemSelectedChanged( selected );
		}
	}

	public void spawnSelectedItem(Point cell) {
		// Each listed type calls spawn the same way; a type outside the three cases spawns
		// nothing, but OnItemSpawn is still raised with the selected index.
		switch ( items[ selected ].getAttackItemTID() ) {
			case TID.TID_ATTACK_ITEM_UNIT:
				items[ selected ].spawn();
				break;
			case TID.TID_ATTACK_ITEM_SPELL:
				items[ selected ].spawn();
				break;
			case TID.TID_ATTACK_ITEM_SQUAD:
				items[ selected ].spawn();
				break;
		}

		if ( OnItemSpawn != null ) {
			OnItemSpawn( selected, cell );
		}
	}

	public void performAction(int sel) {
		if ( selected == sel ) {
		} else {
			switchItemSelection( sel );
		}
	}

	void switchItemSelection(int newSel) {
		selected = newSel;
		if ( OnItemSelectedChanged != null ) {
			OnItemSelectedChanged( selected );
		}
	}

	public void clear() {
		items.Clear();
		selected = 0;
		OnItemSelectedChanged = null;
		OnItemSpawn = null;
		// The handler is copied before the event is nulled, so the listeners registered at clear
		// time run once, with selected already reset to 0.
		var temp = OnItemsClear;
		OnItemsClear = null;

		if ( temp != null) 
			temp( selected );
	}
		
	public void setTotalMana(int mana) {
		totalMana = mana;
	}

	public void setCurrentMana(int mana) {
		curMana = mana;
		if ( OnUpdateManaCounter != null ) {
			// Both arguments carry the new value, since a direct set has no separate change
			// amount.
			OnUpdateManaCounter( mana, mana );
		}
	}

	public void addMana(int mana) {
		curMana = curMana + mana;
		if ( OnUpdateManaCounter != null ) {
			// Passes the new total first and the delta second; for example, 5 current plus 3
			// reports 8 and 3.
			OnUpdateManaCounter( curMana, mana );
		}
	}

	public int getCurrentMana() {
		return curMana;
	}

	public int getTotalMana() {
		return totalMana;
	}

    public bool areUnitsLeft()
    {
        for (var c = 0; c < items.Count; c++)
        {
            // Returns true as soon as one unit item has a remaining count above zero; spell and
            // squad items are not counted.
            if (items[c].getAttackItemTID() == TID.TID_ATTACK_ITEM_UNIT && items[c].getRemainingCount() > 0) return true;
        }
        return false;
    }

	/// <summary>
	/// Takes the dropped unit's housing space off the food counter, then spawns from every unit item
	/// whose remaining count exceeds what the counter still affords, until the two match.
	/// </summary>
	public void reduceAllSpawn(TID tid, int level, Point cell) {

		int droppedUnit = BaseModel<UnitModel>.getByTID(tid, level).HousingSpace;
		SingletonMono<DebugSquads>.Instance.foodCounter -= droppedUnit;

		for(int i = 0; i < items.Count; i++) {

			if(items[i].getAttackItemTID() == TID.TID_ATTACK_ITEM_UNIT) {

				var item = (UnitItem)items[i];

				TID miniTid = item.getTID();
				int miniLvl = item.getLevel();
				float miniFC = BaseModel<UnitModel>.getByTID(miniTid, miniLvl).HousingSpace;
				// Float division then truncation: a counter of 15 over a housing space of 2 gives
				// 7.5, stored as 7.
				int remainingCount = (int)(SingletonMono<DebugSquads>.Instance.foodCounter / miniFC);
				// Only a count above the target triggers spawns; a gap of 3 spawns 3 units.
				int itemsToSpawn = items[i].getRemainingCount() - remainingCount;
                
				while(itemsToSpawn-- > 0) {
					items[i].spawn();//spawns the units
					if ( OnItemSpawn != null ) {
						OnItemSpawn(i, cell);
					}
				}


			}
		}
	}
	

	public void dispose() {
		OnItemSelectedChanged = null;
		OnItemSpawn = null;
		OnItemsClear = null;
		OnUpdateManaCounter = null;
	}
}
