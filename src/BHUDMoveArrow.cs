/*
 * Places a directional arrow beside a building and moves it again whenever the building's
 * can-build state is reported. The unit vector from the building's center toward its position is
 * rotated by _angle according to the chosen side, then pushed out by half the building's width
 * (top/bottom) or height (left/right) in tile-hypotenuse units, scaled by _mod.
 */
using UnityEngine;

public class BHUDMoveArrow : BHUD
{
    public enum EARROW_POS
    {
        TOP,
        BOT,
        LEFT,
        RIGHT
    }

    /// <summary>
    /// Which side of the building this arrow sits on; as a public field it is set per instance.
    /// </summary>
    public EARROW_POS _pos;

    public float _angle = 30f;

    public float _mod = 1.2f;

    public override void init()
    {
        // Army camps skip init entirely, so their arrow is never placed or shown here.
        if (_bmEntity.getCommonModel().getTID() != TID.TID_BUILDING_ARMY_CAMP)
        {
            base.init();
            setPositionInMiddleTop();
            show();
        }

    }

    protected override void registerAllListeners()
    {
        (_bmEntity as Building).getController().getListeners().addCanBuildListener(moveBuilding, 0);
    }

    public override void unRegisterAllListeners()
    {
        if (_bmEntity != null)
        {
            (_bmEntity as Building).getController().getListeners().removeCanBuildListener(moveBuilding);
        }
    }

    public override void setPositionInMiddleTop()
    {

        Vector3 position = Vector3.zero;
        // delta points from the center to the position; starting position at -delta and adding
        // getPos at the end makes the offset start from the center.
        Vector3 delta = (_bmEntity.getPos() - _bmEntity.getCenter());
        position = -delta; // pos
        delta.Normalize();

        switch (_pos)
        {
            // Example with the defaults: TOP rotates delta by -30 degrees, and a width of 4 pushes
            // the arrow 4 * 0.5 * 1.2 = 2.4 tile hypotenuses from the center.
            case EARROW_POS.TOP:
                delta = Quaternion.Euler(0, 0, -_angle) * delta;
                position = position + delta * _bmEntity.getWidth() * 0.5f * Constants.HYPOTENUSE_TILE_SIZE * _mod;
                break;
            case EARROW_POS.BOT:
                delta = Quaternion.Euler(0, 0, -180 - _angle) * delta;
                position = position + delta * _bmEntity.getWidth() * 0.5f * Constants.HYPOTENUSE_TILE_SIZE * _mod;
                break;
            case EARROW_POS.RIGHT:
                delta = Quaternion.Euler(0, 0, 180 + _angle) * delta;
                position = position + delta * _bmEntity.getHeight() * 0.5f * Constants.HYPOTENUSE_TILE_SIZE * _mod;
                break;
            case EARROW_POS.LEFT:
                delta = Quaternion.Euler(0, 0, +_angle) * delta;
                position = position + delta * _bmEntity.getHeight() * 0.5f * Constants.HYPOTENUSE_TILE_SIZE * _mod;
                break;
        }

        transform.position = (Vector3)_bmEntity.getPos() + position;
    }

    /// <summary>
    /// The canBuild value is ignored; the listener always returns true after repositioning.
    /// </summary>
    private bool moveBuilding(bool canBuild)
    {
        setPositionInMiddleTop();
        return true;
    }

    public bool setShow(bool showSignal)
    {
        if (showSignal)
        {
            show();
        }
        else
        {
            hide();
        }
        return true;
    }
}
