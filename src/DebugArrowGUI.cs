using UnityEngine;

/// <summary>
/// Start and Update are empty, so attaching this changes nothing.
/// </summary>
public class DebugArrowGUI : MonoBehaviour {
    public DebugArrowGUI ()
    {
    }

	void Start ()
    {
	    
	}
	
	// Update is called once per frame
	void Update ()
    {
	}
}
