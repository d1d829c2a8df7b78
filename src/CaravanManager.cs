/*
 * Keeps a fixed grid of parking slots for caravans on the battle map, and spawns, restores,
 * collects and removes the caravans in them. The constructor lays out every slot once. Each add
 * method goes through createCaravan, which takes the lowest free slot, instantiates the prefab,
 * registers it with the entity manager and drives it into place. Clicks are matched against
 * occupied slots, and a clickable caravan is collected according to its cart type. Collecting may
 * leave the caravan parked with what remains, or remove it and tell the server. The slot list and
 * the element count are the shared state that these paths read or update.
 */
using UnityEngine;
using System.Collections.Generic;
using Warlanders.Networking;

[System.Serializable]
public class CaravanManager
{
	private Vector3 _pointA;
	private Vector3 _pointB;
	
	private int _caravansPerLine;
	private int _numRows;
	
	public float 	_caravanTimeMoving;
	public float	_caravanDelay;
	public float	_caravanTimeFadeOut;	
	
	/// <summary>
	/// Count of occupied slots: raised in createCaravan, lowered in removeCaravan and returned by
	/// getNumCaravans.
	/// </summary>
	private int _numElements;	
	private List<CaravanSlot> _listCaravansSlots;
	
	private Transform _caravanContainer;
	
	private Vector3 _normal;
	/// <summary>
	/// Minimum and maximum seconds for the random drive-in time and the start delay of each new
	/// caravan.
	/// </summary>
	private Vector2 _rangeRandomMoving;
	private Vector2 _rangeRandomDelay;
	
	private bool _storageFull = false;
	/// <summary>
	/// Slot index of the most recent click that hit an occupied slot, used by openChest; it stays
	/// -1 until the first hit.
	/// </summary>
	private int _lastSlotClicked = -1;
	
	public CaravanManager(int caravansPerLine, int numRows, float caravanTimeMoving, float caravanTimeFadeOut)
	{		
		_caravansPerLine 	= caravansPerLine;
		_numRows			= numRows;
		_caravanTimeMoving  = caravanTimeMoving;
		_caravanTimeFadeOut = caravanTimeFadeOut;
		
		_rangeRandomMoving = new Vector2(1.5f, 2.0f);
		_rangeRandomDelay  = new Vector2(0f,  1.0f);
		
		// Spawned caravans are parented here, so onGameClose can destroy them all by walking the
		// container's children.
		_caravanContainer = SingletonMono<BattleMap>.Instance.transform.Find("SwapActive/Pools/CaravansPool");
		
		//calculate points to check clicks in the caravan
		_pointB = new Vector3(30.94f,  7.93f, 0.0f);
		_pointA = new Vector3(36.59f, 11.51f, 0.0f);
		
		//1. Create all caravan slots
		createAllCaravanSlots();		
	}
	
	private void createAllCaravanSlots()
	{		
		_listCaravansSlots = new List<CaravanSlot>();
		
		// Step between neighbouring slots in a row; with 4 per line, slot offsets run from 0 to 3
		// steps away from _pointA.
		Vector3 separation = (this._pointB - this._pointA) / (float)_caravansPerLine;					
		// Rotating 180 degrees about Y negates the x and z of the step and keeps its y, giving
		// both the offset from one row to the next and the direction caravans arrive from.
		_normal = Quaternion.Euler(0, -180, 0) * separation;
		
		Vector3 pos; //WorldPosition
		
		// Slots are filled from the centre outward: with 4 per line, middle is 2, and i = 0, 1, 2,
		// 3 map to offsets 2, 1, 3, 0, alternating between the two sides.
		int middle = _caravansPerLine / 2;
		for(int r = 0; r < _numRows; ++r)
		{
			for(int i = 0; i < _caravansPerLine; ++i)
			{
				if(i % 2 == 0) //par
				{
					pos = _pointA + (float)(middle + (int)((i + 1) * 0.5f)) * separation + r * _normal;						
				}
				else //impar
				{
					pos = _pointA + (float)(middle - (int)((i + 1) * 0.5f)) * separation + r * _normal;
				}
				
				// Slots are stored row by row, so the lowest free index is always in the
				// front-most row with space, nearest its centre.
				_listCaravansSlots.Add(new CaravanSlot(pos, false, null));
			}	
		}
	}	
	
	/* Chest Functions */
	public void addCaravanTreasure(CartModel model, TID chestTID, int treasureLvl)
	{		
		// A caravan started in this session gets a fresh ID and a completion time of now plus the
		// cart's lifetime.
		Caravan c = createCaravan(AdminID.getNextValidID());		
		
		if(c != null)
		{	
			double completedTime = SingletonMono<GlobalTimePlanner>.Instance.nowSec() + model.getLifeTimeSec();
			c.initTreasureCaravan(model, chestTID, treasureLvl, completedTime, c.getID());
		}
		else
		{
			Debug.Log("All slot occupies");	
		}
	}
	
	/* Resource Functions */
	public void addCaravanResource(CartModel model, Dictionary<EResource, int> loot) // called from starting caravan
	{
		Caravan c = createCaravan(AdminID.getNextValidID());		
		
		if(c != null)
		{				
			double completedTime = SingletonMono<GlobalTimePlanner>.Instance.nowSec() + model.getLifeTimeSec();
			c.initResourceCaravan(model, loot, completedTime, c.getID());
		}
		else
		{
			Debug.Log("All slot occupies");	
		}
	}	
	
	/// <summary>
	/// Restores a saved caravan with its own ID and completion time; it returns null when every
	/// slot is taken, so callers must check the result.
	/// </summary>
	public Caravan addCaravan(CartModel model, Dictionary<EResource, int> loot, int ID, double completedTime) //called from restarting a caravan in game start
	{		
		Caravan c = createCaravan(ID);
		
		if(c != null)
		{			
			c.initResourceCaravan(model, loot, completedTime, ID);
		}
		
		return c;
	}
	
	/* Treasure Functions */
	public Caravan addCaravan(CartModel model, TID chestTID, int chestLvl, int ID, double completedTime)
	{
		Caravan c = createCaravan(ID);
		
		if(c != null)
		{
			c.initTreasureCaravan(model, chestTID, chestLvl, completedTime, ID);
		}
		
		return c;
	}
	
	/* Support Army Functions */
	public Caravan addCaravan(CartModel model, int ID, UnitProfiles uph, double completedTime, string playerName)
	{
		Caravan c = createCaravan(ID);
		
		if(c != null)
		{
			c.initSupportArmyCaravan(model, uph, completedTime, playerName, ID);
		}
		
		return c;
	}	
	
	/* Delete Caravan */
	public void removeCaravan(int index)
	{		
		// Clearing the flag lets getFreeSlot reuse the slot; the old caravan reference stays until
		// setCaravan overwrites it.
		_listCaravansSlots[index].occupy = false;//clean pool
		
		Singleton<EntityManager>.Instance.removeEntity(_listCaravansSlots[index].caravan);
		_listCaravansSlots[index].caravan.destroy();
		
		_numElements--;
	}
	
	/* Common Functions */
	private Caravan createCaravan(int caravanID)
	{
		Caravan c = null;
		
		// When getFreeSlot finds no slot (-1), the method returns null and changes nothing.
		int slot = getFreeSlot();
		if(slot != -1)
		{
			CaravanSlot s 	= _listCaravansSlots[slot];
						
			string path = "items/caravan/Caravan";		
			// The loaded prefab is only a template; the Instantiate below creates the scene copy,
			// and the component is fetched again from that copy.
			c = Resources.Load<GameObject>(path).GetComponent<Caravan>();
		
			GameObject go = (GameObject)MonoBehaviour.Instantiate(c.gameObject);
			c = go.GetComponent<Caravan>();
		
			// The slot index is handed to the caravan, and the collect functions later pass
			// caravan.getPos() back to removeCaravan as that index.
			c.init(slot, SingletonMono<BattleMap>.Instance, caravanID);
						
			c.transform.SetParent(_caravanContainer);
						
			Singleton<EntityManager>.Instance.registerEntity(c);
			// Marks the slot occupied, because setCaravan derives occupy from a non-null caravan.
			s.setCaravan(c);
			
			// Random.Range with floats can return either bound: 1.5 to 2.0 seconds of movement and
			// 0 to 1 second of delay.
			float timeMoving  = UnityEngine.Random.Range(this._rangeRandomMoving.x, this._rangeRandomMoving.y);			
			float timeDelay   = UnityEngine.Random.Range(this._rangeRandomDelay.x,  this._rangeRandomDelay.y);
			
			s.caravan.setTimes(timeMoving, timeDelay);
			// The caravan starts 4.5 row-steps behind its slot along _normal and drives forward
			// into it.
			s.caravan.moveTo(s.position + _normal * 4.5f, s.position);
						
			_numElements++;
		}
		
		return c;
	}
	
	private int getFreeSlot()
	{
		// Returns the lowest unoccupied index, or -1 when every slot is full.
		for(int i = 0; i < _listCaravansSlots.Count; ++i)
		{
			if(!_listCaravansSlots[i].occupy)
			{
				return i;
			}
		}
		
		return -1;
	}	
	
	public void openChest()
	{
		if(_lastSlotClicked != -1)
		{
			removeCaravan(_lastSlotClicked);
		}
	}	
		
	public bool clickInAnyCaravan(Vector3 clickPosition, float distanceToDetectSqr)
	{
		bool itsClickInAnyCaravan = false;
		
		// The loop stops at the first occupied slot within the squared radius.
		for(int i = 0; i < _listCaravansSlots.Count && !itsClickInAnyCaravan; ++i)
		{
			itsClickInAnyCaravan = _listCaravansSlots[i].clickInSlot(clickPosition, distanceToDetectSqr);
			if(itsClickInAnyCaravan)
			{												
				// A hit on a caravan that is not yet clickable still counts as a hit and is still
				// recorded in _lastSlotClicked.
				if(_listCaravansSlots[i].caravan.canClick())
				{
					clickInCaravan(_listCaravansSlots[i].caravan);
				}
				_lastSlotClicked = i;
			}
		}
		return itsClickInAnyCaravan;
	}		
	
	public void clickInCaravan(Caravan caravan)
	{				
		// Cart types other than these four do nothing.
		switch(caravan._model.TID)
		{
			case TID.TID_CHEST_UNITS_KART:
			case TID.TID_CHEST_BUILDING_KART:
				collectTreasureCaravan(caravan);
			break;
			
			case TID.TID_RESOURCE_KART:
				collectResourceCaravan(caravan);
			break;
			
			case TID.TID_SUPPORT_ARMY_KART:				
				collectSupportArmyCaravan(caravan);
			break;
		}		
	}
		
	/* Collect Functions */
	private void collectTreasureCaravan(Caravan caravan)
	{
		bool itemInventoryFull = Singleton<DataPersistent>.Instance.getMainPlayer().getItemInventory().isFull();
		// With a full item inventory the caravan stays parked and only an error message is shown.
		if(!itemInventoryFull)
		{
			TID chestTID 		= caravan.getTreasure();
			int chestLevel 		= caravan.getTreasureLevel();
			
			ChestModel model 	= BaseModel<ChestModel>.getByTID(chestTID, chestLevel);
			
			TID treasureTID     = model.ItemAssociated;
			// The chest model for this TID and level names the item to create and add to the
			// inventory.
			SingletonMono<BattleMap>.Instance.createItemAndAddInventory(AdminID.getNextValidID(), caravan.getID(), treasureTID, chestLevel, true);
			
			Client.sendCmd(CMD.CollectCaravan, caravan, new string[]{caravan.getID().ToString()});
			removeCaravan(caravan.getPos());
			
			EffectManager.Instance.addEffectAndPlay("CollectCaravanTreasure");
		}
		else
		{
			string error = TextModel.findByNameAndReplaceLbs(TID.TID_ITEM_INVENTORY_INVENTORY_FULL);
			SingletonMono<BothGUIManager>.Instance.showMessage(error, Color.red);
		}
	}
	
	private void collectSupportArmyCaravan(Caravan caravan)
	{		
		UnitProfiles supportArmyProfile = caravan.getSquadRepresentation().getSupportArmy();		
		// The code treats -1 and -2 as building and housing failures and 0 as success; any other
		// value does nothing.
		int resultAddUnit = Singleton<DataPersistent>.Instance.getMainPlayer().getSupportSys().instantiateUnit(supportArmyProfile);
		switch (resultAddUnit)
		{
			case -1:
				string errorBuilding = TextModel.findByNameAndReplaceLbs(TID.TID_COLLECT_SUPPORT_ARMY_BUILDING_FAIL);
				SingletonMono<BothGUIManager>.Instance.showMessage(errorBuilding, Color.red);
			break;
			
			case -2:
				string errorHousing  = TextModel.findByNameAndReplaceLbs(TID.TID_COLLECT_SUPPORT_ARMY_HOUSING_FAIL);
				SingletonMono<BothGUIManager>.Instance.showMessage(errorHousing, Color.red);
			break;
			
			case 0: //Hired units and associated icon deleted
				Client.sendCmd(CMD.CollectCaravan, caravan, new string[]{caravan.getID().ToString()});
				EffectManager.Instance.addEffectAndPlay("CollectCaravanTreasure");
				GameObject.DestroyImmediate(caravan.getSquadRepresentation().gameObject);
			
			//Editing Caravan Menu
			if(supportArmyProfile.getUnitCount() == 0) 
			{					
				removeCaravan(caravan.getPos());
			}
			else 
			{				
				Vector2 from = caravan.getSquadRepresentation().getFrom();
				Vector2 to   = caravan.getSquadRepresentation().getTo();				
				caravan.createSquadRepresentation(supportArmyProfile, from, to);
			}
			break;
		}
	}
	
	private void collectResourceCaravan(Caravan caravan)
	{
		ResourceManager rm = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM();
		Dictionary<EResource, int> loot = new Dictionary<EResource, int>();
		Dictionary<EResource, int> resourceCollected = new Dictionary<EResource, int>();
		
		resourceCollected.Add(EResource.GOLD, 0);
		resourceCollected.Add(EResource.FOOD, 0);
		resourceCollected.Add(EResource.GEMS, 0);
		
		// During the tutorial the director receives the full loot before any of it is stored.
		if(SingletonMono<GameInfo>.Instance.playingTutorial)
		{
			GameObject.Find("TutorialDirector").GetComponent<TutorialDirector>().setCaravanLoot( caravan.getLoots() );			
		}
		
		bool showStorageFull = false;
		foreach(KeyValuePair<EResource, int> pair in caravan.getLoots())
		{
			// Starts as the whole amount, so a resource whose storage is already full keeps all of
			// it in the caravan.
			int collected = pair.Value;
			if(!rm.isFull(pair.Key))  
			{
				// The code treats the return value as the amount that did not fit: for 500 gold
				// with room for 300, it returns 200, so 300 is taken from the caravan and 200
				// stays.
				collected = rm.modifyCurrentValue(pair.Key, pair.Value);
			}
			
			if(collected != pair.Value) //Collect Pool
			{
				caravan.collectResource(pair.Key, pair.Value - collected);
				ResourceModel model = BaseModel<ResourceModel>.getByTID(ResourceManager.EResourceToTID(pair.Key));
				EffectManager.Instance.addEffectAndPlay(model.CollectEffect);
				resourceCollected[pair.Key] = (pair.Value - collected);
			}
			
			// Any leftover stays in the new loot and triggers the storage-full message, which is
			// shown only once per collection.
			if(collected > 0)
			{
				loot.Add(pair.Key, collected);
				if(!showStorageFull)
				{
					showStorageFull = true;
					string error = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_STORAGE_FULL);
					SingletonMono<BothGUIManager>.Instance.showMessage(error, Color.red);
				}
			}
		}
		
		
		caravan.setLoots(loot);
		
		// Only when everything fitted is the caravan removed and the server told; otherwise it
		// stays with the remaining loot.
		if(loot.Count <= 0)
		{
			removeCaravan(caravan.getPos());
			Client.sendCmd(CMD.CollectCaravan, caravan, new string[]{caravan.getID().ToString()});
		}
		
		caravan.collectFinished();
	}
	
	
	/* Common Functions */	
	public int getNumCaravans()
	{
		return this._numElements;
	}
	
	public void onGameClose()
	{
		// Nothing happens when the container path was not found in the constructor.
		if(_caravanContainer != null)
		{
			foreach(Transform t in _caravanContainer)
			{
				MonoBehaviour.Destroy(t.gameObject);
			}
			
			_listCaravansSlots.Clear();
		}
	}
	
	public List<CaravanSlot> getCaravanSlots()
	{
		return _listCaravansSlots;
	}
	
	public List<Caravan> getCaravans()
	{
		List<Caravan> caravans = new List<Caravan>();
		// Walks backwards, so caravans are returned from the highest slot index to the lowest.
		for (int i = _listCaravansSlots.Count-1; i >=0 ; i--) 
		{
			if(_listCaravansSlots[i].occupy)
			{
				caravans.Add(_listCaravansSlots[i].caravan);
			}
		}
		return caravans;
	}
}
