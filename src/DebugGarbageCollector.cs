/*
 * Holds an inspector frequency field; cleanGarbageCollector logs the time since the level loaded.
 */
using UnityEngine;

public class DebugGarbageCollector : MonoBehaviour {
	
	public float _frecuency;
    private int _idTime;

    public DebugGarbageCollector ()
	{
	}

	void Start ()
	{
	}

	void cleanGarbageCollector ()
	{
        Debug.Log("testing " + Time.timeSinceLevelLoad);
	}
}
