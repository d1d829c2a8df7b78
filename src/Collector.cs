/*
 * Holds a resource amount against a capacity, both stored as ObscuredInt. add caps the amount at
 * the capacity and take floors it at zero. setAmount stores any value without clamping.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

[Serializable]
public class Collector
{
	private ObscuredInt _currentAmount;
	private ObscuredInt _maxCapacity;

	public Collector (int maxCapacity)
	{
		_maxCapacity = maxCapacity;
		_currentAmount = 0;
	}
	
	public int getAmount ()
	{
		return _currentAmount;
	}

	public int getRemaining ()
	{
		// For example, a capacity of 100 holding 30 gives 70.
		return (int)_maxCapacity - (int)_currentAmount;
	}

	public void setAmount (int newAmount)
	{
		_currentAmount = newAmount;
	}
	
	public void clear ()
	{
		_currentAmount = 0;
	}
	
	public int getMaxCapacity ()
	{
		return _maxCapacity;
	}
	
	public void setMaxCapacity (int newMaxCapacity)
	{
		_maxCapacity = newMaxCapacity;
	}
	
	public bool isFull ()
	{
		// This is exact equality; add caps the amount at the capacity, so filling through add can
		// make it true.
		return (int)_currentAmount == (int)_maxCapacity;
	}
	
	public bool canTake (int amount)
	{
		return (_currentAmount - amount >= 0);
	}

	public bool canAdd (int amount)
	{
		return (_currentAmount + amount <= getMaxCapacity ());
	}
	
	public void take (int amount)
	{
		_currentAmount -= amount;
		if (_currentAmount <= 0) {
			_currentAmount = 0;
		}
	}
	
	/// <summary>
	/// Returns the whole current amount and leaves the collector at 0.
	/// </summary>
	public int takeAll ()
	{
		int amount = Mathf.FloorToInt ((int)_currentAmount);
		_currentAmount -= amount;
		return amount;
	}
	
	/// <summary>
	/// For example, an amount of 90 plus 25 against a capacity of 100 is capped at 100.
	/// </summary>
	public void add (int amount)
	{
		_currentAmount += amount;
		if (_currentAmount >= (int)_maxCapacity) {
			_currentAmount = _maxCapacity;
		}
	}
}
