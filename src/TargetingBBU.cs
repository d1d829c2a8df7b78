/*
 * Holds one shared list of targeting systems and, on update, updates each one whose allowUpdate
 * flag is set; the dt argument is not passed on.
 */
using UnityEngine;
using System.Collections.Generic;

public class TargetingBBU{
	IList<TargetingSystem> targSystems;
	public TargetingBBU() {
		targSystems = new List<TargetingSystem>(300);
	}
	
	static TargetingBBU instance = null;
	public static TargetingBBU Instance {
		get{
	    	if (instance == null)
				instance = new TargetingBBU();
	    	return instance;
		}
	}
	
	//registering
	public void register(TargetingSystem ts)
	{
		targSystems.Add (ts);
	}
	
	public void unRegister(TargetingSystem ts)
	{
		targSystems.Remove(ts);
	}
	
	public void update(float dt)
	{
		int number = targSystems.Count;
		// Iterates from the last index down, so a system removing itself during its update leaves
		// those still to visit in place.
		while (number -- > 0) {
			if (targSystems [number].allowUpdate) {
				targSystems [number].update ();
			}
		}
	}
	
	public void clear()
	{
		targSystems.Clear ();
	}
}
