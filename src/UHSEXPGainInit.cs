/*
 * Entry state of UHEXPGain; its init activates the image given to UHEXPGain.setImage, which must
 * be set first.
 */
using UnityEngine;

public class UHSEXPGainInit : UserHelperState
{
    public UHSEXPGainInit(UserHelperStateMachine stateMachine) : base(stateMachine)
    {
    }

    public override void init()
    {
        ((_stateMachine as UHEXPGain).getImage()).gameObject.SetActive(true);
    }

    public override void finish()
    {
    }
}
