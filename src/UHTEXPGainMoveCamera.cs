/*
 * Fires whenever the main camera's x or y differs from the position seen at its last firing, so
 * the owning state restarts.
 */
using UnityEngine;

public class UHTEXPGainMoveCamera : UserHelperTransition
{
    private Vector3 _lastCameraPos;

    private Transform _cameraTransform;

    public UHTEXPGainMoveCamera(UserHelperStateMachine stateMachine) : base(stateMachine)
    {
    }

    public override bool checkChangeState()
    {
        if (_cameraTransform == null)
        {
            _cameraTransform = Camera.main.transform;
        }

        // Only x and y are compared. On the first check the stored position is zero, so it fires
        // unless the camera sits at the origin.
        if (_cameraTransform.position.x != _lastCameraPos.x || _cameraTransform.position.y != _lastCameraPos.y)
        {
            _lastCameraPos = _cameraTransform.position;
            return true;
        }
        return false;

    }

}
