/*
 * Singleton list that collects Point values through addPoint until clear empties it; Awake
 * destroys its GameObject without calling the base Awake.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DebugGUIDijkstraVisitedOrder : SingletonMono<DebugGUIDijkstraVisitedOrder>
{
    public IList<Point> points = new List<Point>();
    
    public override void Awake()
	{
        Destroy(gameObject);
	}

    public void addPoint(Point p)
    {
        points.Add(p);
    }

    public void clear()
    {
        points.Clear();
    }
}
