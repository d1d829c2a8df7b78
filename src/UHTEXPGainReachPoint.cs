/*
 * Fires when the UHEXPGain image is within 0.5 units of the final point on x and on y separately,
 * which makes the zone a square rather than a circle.
 */
using UnityEngine;

public class UHTEXPGainReachPoint : UserHelperTransition
{
    private UHEXPGain _stateMachineCasted;

    private float temp;

    private float _errorRange = 0.5f;

    public UHTEXPGainReachPoint(UserHelperStateMachine stateMachine) : base(stateMachine)
    {
    }

    public override bool checkChangeState()
    {
        if (_stateMachineCasted == null)
        {
            _stateMachineCasted = _stateMachine as UHEXPGain;
        }


        bool reach = false;

        // With the final point at (3, 4) and the image at (3.4, 4.6), x passes but y is 0.6 away,
        // so the result stays false.
        reach = Mathf.Abs(_stateMachineCasted.getFinalPoint().x - _stateMachineCasted.getImage().position.x) < _errorRange;
        reach &= Mathf.Abs(_stateMachineCasted.getFinalPoint().y - _stateMachineCasted.getImage().position.y) < _errorRange;

        return reach;
    }

}
