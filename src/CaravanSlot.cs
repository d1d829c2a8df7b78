/*
 * Holds one parking spot for a caravan: its world position, the caravan in it and an occupied flag
 * that setCaravan keeps in step with that caravan.
 */
using UnityEngine;

[System.Serializable]
public class CaravanSlot
{
	public Vector3 position;
	
	public bool occupy;
	public Caravan caravan;
	
	public CaravanSlot(Vector3 WorldPosition, bool isOccupy, Caravan caravanElement)
	{
		this.position = WorldPosition;
		this.occupy   = isOccupy;
		this.caravan  = caravanElement;
	}
	
	public void setCaravan(Caravan newCaravan)
	{
		this.caravan = newCaravan;
		if(caravan != null)
		{
			occupy = true;
		}
		else
		{
			occupy = false;
		}
	}

	public bool clickInSlot(Vector3 pos, float distanceSqr)
	{
		// Compares squared distances, so callers must pass a squared radius; empty slots never
		// register a click.
		return occupy && (pos - this.position).sqrMagnitude <= distanceSqr;
	}
}
