/*
 * Holds the Attack and Scout open modes; the constructor and methods are empty.
 */
using UnityEngine;

public class OpenBigMapNodeMode {

    public enum OpenMode { Attack , Scout }
    public OpenBigMapNodeMode(BigMapGraphNode node) {
        
    }
    
	void Start () {
		
	}
	
	void Update () {
		
	}
}
