/*
 * Holds one shared list of steering behaviors and steps each by the same time on update; the
 * single instance is made on first access.
 */
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// Steering behavior big battery unit 
/// Singleton pattern
/// </summary>
public class SteeringBehaviorBBU {
	IList<SteeringBehavior2> steeringB;
	public SteeringBehaviorBBU() {
		steeringB = new List<SteeringBehavior2>(300);
	}

	static SteeringBehaviorBBU instance = null;
	public static SteeringBehaviorBBU Instance {
		get{
	    	if (instance == null)
				instance = new SteeringBehaviorBBU();
	    	return instance;
		}
	}

	//registering
	public void register(SteeringBehavior2 st)
	{
		steeringB.Add (st);
	}

	public void unRegister(SteeringBehavior2 st)
	{
		steeringB.Remove(st);
	}

	public void update(float dt)
	{
		int number = steeringB.Count;
		// Counting down from the end lets a behavior remove itself while stepping without shifting
		// the ones still to visit.
		while (number -- > 0) {
			steeringB [number].step (dt);
		}
	}

	public void clear()
	{
		steeringB.Clear ();
	}
}
