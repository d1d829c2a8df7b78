/// <summary>
/// Always returns true, so the machine leaves UHSEXPGainInit on its first update.
/// </summary>
public class UHTEXPGainNeedStart : UserHelperTransition
{
    public UHTEXPGainNeedStart(UserHelperStateMachine stateMachine) : base(stateMachine)
    {
    }

    public override bool checkChangeState()
    {
        return true;
    }

}
