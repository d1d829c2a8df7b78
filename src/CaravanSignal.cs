/*
 * Shows a floating signal over a caravan that marks it as collectable and shows whether there is
 * room for its contents. On Start it finds the parent caravan and subscribes to the caravan's
 * events. It also subscribes to inventory or resource changes according to the cart type, then
 * picks a sprite and hides itself. The signal appears when the caravan finishes moving and turns
 * red or white as storage or inventory fills. It picks a new sprite after a partial collection and
 * unsubscribes when the caravan or the signal is destroyed.
 */
using UnityEngine;
using System.Collections.Generic;
using GarnoVik.Loading;

public class CaravanSignal : MonoBehaviour
{		
	private UnityEngine.UI.Image _image;
	private Caravan _caravan;
	
	void Start()
	{
		// Requires a Caravan on this object or a parent; every listener reads it.
		_caravan = GetComponentInParent<Caravan>();
		_image   = GetComponent<UnityEngine.UI.Image>();

		registerAllListeners();
		initialGraphic();
	}
	
	protected void registerAllListeners()
    {		
        _caravan.OnDestroy 			+= onDestroyCaravan;
        _caravan.OnFinishMovement	+= onFinishMovement;
		_caravan.OnFinishCollect	+= onFinishCollect;
		
		// Chest carts follow inventory changes, and resource carts follow only gold and food, so a
		// change in gems alone does not recolour the signal; support army carts add no listener.
		switch(_caravan._model.TID)
		{
			case TID.TID_CHEST_UNITS_KART:
			case TID.TID_CHEST_BUILDING_KART:
			/* CHESTS HERE */	
				Singleton<DataPersistent>.Instance.getMainPlayer().getItemInventory().OnItemChange += changeInInventory;
			break;

			case TID.TID_RESOURCE_KART:
			/* RESOURCES HERE */
				ResourceManager rm = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM();
				rm.addListener(EResource.GOLD, changeInResource);
				rm.addListener(EResource.FOOD, changeInResource);
			break;
			
			case TID.TID_SUPPORT_ARMY_KART:
			/* Support Army here */
			break;
		}
    }
	
	private void initialGraphic()
	{
		switch(_caravan._model.TID)
		{
			case TID.TID_CHEST_UNITS_KART:
			case TID.TID_CHEST_BUILDING_KART:
			/* CHESTS HERE */	
				_image.sprite = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite("gui_chest_signal");
			break;

			case TID.TID_RESOURCE_KART:
			/* RESOURCES HERE */
				checkResourceGraphic();
			break;
			
			case TID.TID_SUPPORT_ARMY_KART:
			/* Support Army here */
				_image.sprite = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite("gui_collect_troops_signal");
			break;
		}
		
		_image.SetNativeSize();		
		// Starts hidden; onFinishMovement shows it once the caravan has parked.
		setShow(false);
	}
	
	void checkResourceGraphic()
	{
		// Gold and gems without food fall to the gold sprite, food and gems without gold fall to
		// the food sprite, and loot with neither gold nor food gets the gem sprite.
		string key = string.Empty;
		if(_caravan.getResourceLoot(EResource.GOLD) != 0)
		{			
			if(_caravan.getResourceLoot(EResource.FOOD) != 0)
			{
				if(_caravan.getResourceLoot(EResource.GEMS) != 0)
				{
					key = "gui_collect_food_gold_gem_signal";	
				}
				else
				{
					key = "gui_collect_food_gold_signal";
				}				
			}
			else
			{
				key = "gui_collect_gold_signal";
			}
		}
		else
		{
			if(_caravan.getResourceLoot(EResource.FOOD) != 0)
			{
				key = "gui_collect_food_signal";
			}
			else
			{
				key = "gui_collect_gem_signal";
			}
		}
		
		_image.sprite = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite(key);
		// changeInResource ignores its arguments; this call only recolours the signal for the
		// current loot.
		changeInResource(0, 0);		
	} 
	
	private void setShow(bool showSignal)
	{
		gameObject.SetActive(showSignal);
	}
	
	private void setGraphic(Sprite sp)
	{
		_image.sprite = sp;
	}
	
	private void setColor(Color color)
	{
		if(_image.color != color)
		{
			_image.color = color;
		}
	}	
	
	/* ==================== LISTENER ==================== */
    private void onFinishMovement()
    {
        setShow(true);
    }
	
    private void onDestroyCaravan()
    {
		setShow(false);

        ResourceManager rm = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM();
        // Resource listeners were added only for resource carts, so they are removed only for
        // caravans that are not treasure caravans.
        if (_caravan != null && !_caravan.isTreasureCaravan())
        {
            rm.removeListener(EResource.GOLD, changeInResource);
            rm.removeListener(EResource.FOOD, changeInResource);
        }

		// Removing a handler that was never added leaves a C# event unchanged, so this line runs
		// for every cart type.
		Singleton<DataPersistent>.Instance.getMainPlayer().getItemInventory().OnItemChange 	-= changeInInventory;
		if(_caravan != null)
		{ 
			_caravan.OnDestroy 			-= onDestroyCaravan;
			_caravan.OnFinishMovement	-= onFinishMovement;
			_caravan.OnFinishCollect	-= onFinishCollect;
		}
    }

    void OnDestroy()
    {
        // Skipped while reloading or quitting; otherwise it runs the same cleanup as when the
        // caravan is destroyed.
        if (StartGameFlow.reLoading || GameApplication.quitting) return;
		
        onDestroyCaravan();
    }
	
	private void onFinishCollect()
	{
		// After a partial collection the remaining loot may differ, so the sprite is chosen again
		// unless the caravan is being removed.
		if(!_caravan.isBeingRemoved())
		{
			checkResourceGraphic();
		}
	}	
	
	/* White while any looted resource still has room, red otherwise */
	private void changeInResource(int current, int max)
	{		
		ResourceManager rm = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM();
		
		Dictionary<EResource, bool> resourcesFull = new Dictionary<EResource, bool>();
		
		// Fullness is read for every EResource value from ITEM through XP by integer cast.
		for (int i = (int)EResource.ITEM; i <= (int)EResource.XP; ++i)
		{
			EResource resource = (EResource)i;
			resourcesFull.Add(resource, rm.isFull(resource));
		}		
		
		// Here the flag means "has room". It becomes true for the first looted resource whose
		// storage is not full, and the loop stops there; for example, gold full and food not full
		// gives white. Empty loot keeps the flag true, while a key missing from the map sets it
		// false through TryGetValue.
		bool isFull = true;
		foreach(KeyValuePair<EResource, int> pair in _caravan.getLoots())
		{			
			if(pair.Key == EResource.ITEM)
			{
				continue;
			}
			
			if(resourcesFull.TryGetValue(pair.Key, out isFull))
			{
				isFull = !isFull;
				if(isFull)
				{
					break;
				}
			}			
		}
		
		if(isFull)
		{
			setColor(Color.white);
		}		
		else
		{
			setColor(Color.red);
		}			
	}
	
	private void changeInInventory(int index, Item item)
	{
		// Chest signals turn red whenever the inventory is full, the same condition that blocks
		// collecting a treasure.
		if(Singleton<DataPersistent>.Instance.getMainPlayer().getItemInventory().isFull())
		{
			setColor(Color.red);
		}
		else
		{
			setColor(Color.white);
		}
	}

}
