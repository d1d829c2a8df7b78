/*
 * Fills prefab pools a little at a time: addPool queues a pool with a start count and a priority,
 * and the loadPools coroutine, after an initial wait, adds one object per frame to the
 * highest-priority entry. An entry leaves the queue once its pool reports full or its start count
 * is spent. When the queue empties, the singleton's _instance is set to null.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using C5;
using GarnoVik.Loading;

public class LoadPoolsAsync : Singleton<LoadPoolsAsync> {


	public class PoolPriority
	{
		public PrefabPool prefPool;
		public int priority;
		public int numStartObj;
		
		public PoolPriority( PrefabPool pool, int numStartObj, int priority ) {
			prefPool = pool;
			this.numStartObj = numStartObj;
			this.priority = priority;
		}
	}
	
	internal class ComparePoolPriority : IComparer<PoolPriority>
	{
		public int Compare( PoolPriority x, PoolPriority y )
		{
			// Equal priorities never compare as equal, so their order relative to each other is
			// not defined.
			return x.priority >= y.priority ? 1 : -1;
		}
	}
	
	private C5.IPriorityQueue<PoolPriority> priorityQ;
	
	public LoadPoolsAsync() 
	{
		priorityQ = new IntervalHeap<PoolPriority>(15, new ComparePoolPriority( ) );
		SingletonMono<StartGameFlow>.Instance.OnTaskCountChanged += onTaskCountChanged;
	}

	private void onTaskCountChanged (short tasksDone, short tasksTodo)
	{
		if(tasksDone == tasksTodo)
		{
			SingletonMono<StartGameFlow>.Instance.OnTaskCountChanged -= onTaskCountChanged;
		}
	}

	public void addPool( PrefabPool prefPool , int numStartObjs, int priority) 
	{
		priorityQ.Add(new PoolPriority(prefPool, numStartObjs, priority));
	}
	
	
	IEnumerator loadPools( float waitSec ) 
	{ 
		yield return new WaitForSeconds(waitSec);
		
		while ( priorityQ.Count > 0 )
		{
			PoolPriority pp = priorityQ.FindMax();
	
			// The count is post-decremented, so a start count of 3 passes at 3, 2 and 1 and adds
			// three objects over three frames. A full pool short-circuits the check before the
			// count is touched.
			if ( !pp.prefPool.isFull() && pp.numStartObj-- > 0 )
			{
				pp.prefPool.add();
				if ( pp.prefPool.isFull() || pp.numStartObj == 0 )	// pool isFull() and numStartObj is not nullified
				{
					// Removed once its pool is full or its count is used up.
					priorityQ.DeleteMax();
					if ( priorityQ.Count == 0 ) 
						_instance = null;
				}
			}
			else
			{
				// Already full or no objects to add: nothing to do for this entry.
				priorityQ.DeleteMax();
				if ( priorityQ.Count == 0 ) 
					_instance = null;
			}
			yield return null;
		}
	}
}
