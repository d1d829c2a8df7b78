/*
 * A MonoBehaviour whose Start and Update hooks do nothing.
 */
using UnityEngine;
public class ClearTMPRO : MonoBehaviour
{
    void Start()
    {
        

    }
    void Update()
    {
	
	}

}
