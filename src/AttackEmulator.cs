using UnityEngine;

/// <summary>
/// Component with empty Start and Update; adding it changes nothing.
/// </summary>
public class AttackEmulator : MonoBehaviour {
    void Start () {
    }

    // Update is called once per frame
    void Update () {
	
	}
}
