/*
 * A component whose init removes the component itself straight away and does not use the grid
 * position.
 */
using UnityEngine;

public class BuildingInitial : MonoBehaviour {
    public void init(Point gridPos) {
        Destroy(this);
    }
}
