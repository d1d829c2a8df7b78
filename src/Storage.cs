/*
 * Holds a capacity and a maximum capacity as ObscuredInt through plain getters and setters, with
 * no clamping between the two values.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class Storage
{
	private ObscuredInt _capacity;
	private ObscuredInt _maxCapacity;

	public Storage (int maxCapacity)
	{
		_maxCapacity = maxCapacity;
	}

	public int getCapacity ()
	{
		return _capacity;
	}

	public void setCapacity (int newCapacity)
	{
		_capacity = newCapacity;
	}

	public int getMaxCapacity ()
	{
		return _maxCapacity;
	}

	public void setMaxCapacity (int newCapacity)
	{
		_maxCapacity = newCapacity;
	}
}
