/// <summary>
/// Casts a spell at the tapped cell unless the camera panned during the gesture. Began and moved
/// store the touch's world position. Began clears the camera-moved flag, and moved sets it while
/// the touch controller's state is MOVING. Release converts the last stored position to a fine grid
/// cell and asks the battle map to try spawning the spell there. Every handler returns false, so
/// touches stay available to other delegates.
/// </summary>
public class TouchOnSpells : TouchDelegate
{
    private UnityEngine.Vector3 _touchWorldPos;
    private bool _cameraMoved;

    private void Start ()
    {
        _touchWorldPos = UnityEngine.Vector3.zero;
    }

    public override bool onTouchBegan (TouchData[] touch, TouchController.TouchState state, int numberTouches)
    {
        _touchWorldPos = UnityEngine.Camera.main.ScreenToWorldPoint(touch[0].position);
        setCameraMoved(false);
        return false;
    }

    public override bool onTouchMoved (TouchData[] touch, TouchController.TouchState state, int numberTouches)
    {
        _touchWorldPos = UnityEngine.Camera.main.ScreenToWorldPoint(touch[0].position);
        if (SingletonMono<TouchController>.Instance.getState() == TouchController.TouchState.MOVING) {
            setCameraMoved(true);
        }
        return false;
    }

    public override bool onTouchReleased (TouchData[] touch, TouchController.TouchState state, int numberTouches)
    {
        if (!cameraMoved()) {
            castSpell();
        }
        return false;
    }

    public void castSpell() 
    {
        Point spawnPosition = ((UnityEngine.Vector2)_touchWorldPos).worldSpaceToGridSpace (Constants.BATTLE_MAP_GRID_SPACE);
        SingletonMono<BattleMap>.Instance.tryToSpawnSpell (spawnPosition);
    }

    public void setCameraMoved(bool moved)
    {
        _cameraMoved = moved;
    }

    public bool cameraMoved()
    {
        return _cameraMoved;
    }
}
