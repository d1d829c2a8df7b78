/// <summary>
/// Always returns true, so UHSEXPGainRemovingEffect is left on its first transition check.
/// </summary>
public class UHTEXPGainFinish : UserHelperTransition
{
    public UHTEXPGainFinish(UserHelperStateMachine stateMachine) : base(stateMachine)
    {
    }

    public override bool checkChangeState()
    {
        return true;
    }

}
