/*
 * Holds each resource's current amount and cap, and tells listeners after changes. Values live in
 * a 2 by SIZE array of obscured ints, indexed by the CUR or MAX row and the EResource value.
 * setCurrentValue, modifyCurrentValue, setMaxValue and modifyMaxValue each end with
 * updateListenerFor, which passes the current and max pair to every registered callback.
 * modifyCurrentValue clamps into 0..cap and returns the overflow. In the village, it and
 * modifyMaxValue hand the amount to BuildingManager to spread across storages, and experience
 * gains also trigger level-ups and an effect.
 */
using System;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;

public class ResourceManager {
	
	private const int CUR = 0;
	private const int MAX = 1;
	
	public delegate void ResourceListener( int currentValue, int maxValue );
	
	private ObscuredInt[,] _values;
	/// <summary>
	/// One callback list per resource, each created with room for one.
	/// </summary>
	private List<ResourceListener>[] _listeners;
	
	public ResourceManager()
	{
		int nRes = (int) EResource.SIZE;
		_values = new ObscuredInt[2, nRes];
		_listeners = new List<ResourceListener>[nRes];
		for ( int i = 0; i < nRes; ++i )
		{
			_listeners[i] = new List<ResourceListener>(1);
		}

		// Gems and experience start uncapped; every other resource starts with a cap of 0 until
		// setMaxValue or modifyMaxValue raises it (the storages add their capacities).
		_values[MAX, (int) EResource.EXPERIENCE] = int.MaxValue;
		_values[MAX, (int) EResource.GEMS] = int.MaxValue;

	}


	public bool isFull( EResource resource )
	{       
		int res = (int) resource;
		
		// Uses exact equality, so a resource with cap 0 and nothing held counts as full.
		return _values[CUR,res] == _values[MAX, res];
	}

	public int getCurrentValue( EResource resource )
    {
		int value = _values[CUR, (int) resource];
		return value;
	}


	public void setCurrentValue( EResource res, int value )
	{
		int resourceInt = (int) res;
		// Only the upper bound is enforced here: a negative value is stored as given, and no
		// storage redistribution happens.
		if ( value > _values[MAX, resourceInt] )
		{
			value = _values[MAX, resourceInt];
		}
		
		_values[CUR, resourceInt] = value;
		updateListenerFor( res );
	}

	public int modifyCurrentValue( EResource res, int value, BattleMapGameEntity gameObject = null)
	{
		int generosity = 0;
		int resourceInt = (int)res;
		// For example, cap 1000 with 900 held plus 250 gives 1150, so 150 is returned and 1000 is
		// kept. A drop below 0 is floored at 0 and the shortfall is not reported.
		_values[CUR, resourceInt] += value;
		if (_values[CUR, resourceInt] > _values[MAX, resourceInt])
		{
			generosity = _values[CUR, resourceInt] - _values[MAX, resourceInt];
			_values[CUR, resourceInt] = _values[MAX, resourceInt];
		}
		
		if (_values[CUR, resourceInt] < 0)
		{
			_values[CUR, resourceInt] = 0;
		}

		if (SingletonMono<SceneManager>.Instance.isVillage())
			distributeResourcesAmountStorages(res);

		if (res == EResource.EXPERIENCE)
		{
			int before = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerLevel();
			int level;
			int remaining;
			// The level is derived from the total experience; levelUp is called once per call,
			// even if the total crosses several levels.
			PowerLevelExperienceModel.getLevelAndRemainingXP(_values[CUR, (int)res], out level, out remaining);
			if (before < level)
			{
				Singleton<DataPersistent>.Instance.getMainPlayer().levelUp();
			}

			// The effect plays only in the village, and not while a scene is loading.
			if (!SingletonMono<SceneManager>.Instance.isLoadingScene() && SingletonMono<SceneManager>.Instance.isVillage())
			{
				if(gameObject != null) 
				{
					// walls get no effect
					if(gameObject.getCommonModel().getTID() != TID.TID_BUILDING_WALL)
					{
						EffectManager.Instance.addEffectAndPlay("EXP Gain", 0, gameObject.getCenter().x, gameObject.getCenter().y);
					}
				}
				else	// hardcoding the position of effect placement...
				{
					EffectManager.Instance.addEffectAndPlay("EXP Gain", 0, 0, 0);
				}
			}
		}

		updateListenerFor( res );
		
		return generosity;
	}
	
	public int getMaxValue( EResource resource )
	{
		return _values[MAX, (int) resource];
	}

	
	public void setMaxValue( EResource res, int value ) 
	{
		// The current amount is left untouched, so it can sit above a lowered cap until the next
		// modifyCurrentValue clamps it.
		_values[MAX, (int)res] = value;
		updateListenerFor( res );
	}


	public void modifyMaxValue( EResource res, int value ) 
	{
		_values[MAX, (int)res] += value;

		if (SingletonMono<SceneManager>.Instance.isVillage())
			distributeResourcesAmountStorages(res);
		
		updateListenerFor( res );
	}
	
	public int gemsForResource( EResource resource, int amount )
	{
		// The second argument is true only for STONES.
		return GlobalsModel.getGemsForResource( amount, resource == EResource.STONES);
	}
	
	public int gemsForTime( float time )
	{
		return GlobalsModel.getGemsForTime( time );
	}
	
	public void addListener( EResource resource, ResourceListener listener ) 
	{
		int i = (int) resource;
		// Duplicate registrations are ignored, compared by delegate equality.
		if ( !_listeners[i].Contains(listener) ) {
			_listeners[i].Add( listener );
		}
	}
	
	public void updateListenerFor( EResource resource ) 
	{
		int i = (int) resource;
		// Runs backwards, so a listener that removes itself during its call does not shift the
		// ones still to be called.
		for ( int j = _listeners[i].Count - 1; j >= 0; --j ) {
			_listeners[i][j](_values[CUR, i], _values[MAX, i]);
		}
	}
	
	public void updateAllListeners() 
	{
		// Steps through the enum from GEMS up to, but not including, SIZE.
		for ( EResource i = EResource.GEMS; i != EResource.SIZE; ++i ) {
			updateListenerFor( i );
		}
	}
	
	public void removeListener( EResource resource, ResourceListener listener ) 
	{
		int i = (int) resource;
		for( int j = _listeners[i].Count - 1; j >= 0; --j )
		{
			// Matches on target and method, so an equal new delegate removes the stored one; at
			// most one entry is removed.
			if( _listeners[i][j].Target == listener.Target && _listeners[i][j].Method == listener.Method )
			{
				_listeners[i].RemoveAt( j );
				break;
			}
		}
	}

	public static string EresourceToString(EResource res)
	{
		// Resources without a case here, including MANA and EXPERIENCE, return string.Empty.
		switch (res) {
		case EResource.GEMS:
			return "Gems";
		case EResource.GOLD:
			return "Gold";
		case EResource.FOOD:
			return "Food";
		
		
		case EResource.STONES:
			return "Stones";
		default:
			return string.Empty;
		}		
	}
	
	public static TID EResourceToTID(EResource res)
	{
		switch (res) {
		case EResource.GEMS:
			return TID.TID_GEMS;
		case EResource.GOLD:
			return TID.TID_GOLD;
		case EResource.FOOD:
			return TID.TID_FOOD;
		
		case EResource.MANA:
			return TID.TID_MANA;
		
		case EResource.STONES:
			return TID.TID_STONES;
		default:
			return TID.TID_NONE;
		}
	}

	public static EResource TIDToEResource(TID res)
	{
		switch (res) {
		case TID.TID_GEMS:
			return EResource.GEMS;
		case TID.TID_GOLD:
			return EResource.GOLD;
		case TID.TID_FOOD:
			return EResource.FOOD;
		
		case TID.TID_MANA:
			return EResource.MANA;
		
		case TID.TID_STONES:
			return EResource.STONES;
		// Unmapped TIDs give SIZE, which is also the array length, so the result must not be used
		// as an index.
		default:
			return EResource.SIZE;
		}
	}

	public void distributeResourcesAmountStorages(EResource resource)
	{
		Singleton<BuildingManager>.Instance.distributeResourcesAmoungStorages(resource, _values[0, (int)resource]);
	}

	private void resetListeners()
	{
		for(int i = 0; i < _listeners.Length; i++)
		{
			_listeners[i].Clear();
		}
	}
	
	/// <summary>
	/// Caps are zeroed, and gems and experience are made uncapped again; current amounts and
	/// listeners are kept.
	/// </summary>
	public void resetMaxResourcesOnly()
	{
		int n = (int) EResource.SIZE;
		for ( int i = 0; i < n; ++i ) 
		{
			_values[MAX, i] = 0;
		}

		_values[MAX, (int) EResource.EXPERIENCE] = int.MaxValue;
		_values[MAX, (int) EResource.GEMS] = int.MaxValue;
	}

	
	public static int[] resourceRewardsAsArr(IDictionary<TID, int> resRewardDic)
	{
		// Uses fixed slots for gold, food, gems and stones; other TIDs are skipped, and absent
		// ones stay 0.
		int[] resources = new int[4];
		foreach (TID tid in resRewardDic.Keys) 
		{
			switch (tid) {
			case TID.TID_GOLD:
				resources[0] = resRewardDic[tid];
				break;
				
			case TID.TID_FOOD:
				resources[1] = resRewardDic[tid];
				break;
				
			case TID.TID_GEMS:
				resources[2] = resRewardDic[tid];
				break;
				
			case TID.TID_STONES:
				resources[3] = resRewardDic[tid];
				break;
				
			default:
				break;
			}
		}

		return resources;
	}

	/// <summary>
	/// Unlike resetMaxResourcesOnly, this leaves gems and experience with a cap of 0 too, so later
	/// gains are clamped until a cap is set. Listeners are dropped without being notified.
	/// </summary>
	public void dispose()
	{
		int nRes = (int) EResource.SIZE;
		for ( int i = 0; i < nRes; ++i )
		{
			_values[MAX, i] = 0;
			_values[CUR, i] = 0;
		}
		
		resetListeners();
	}
	
}
