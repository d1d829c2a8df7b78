/// <summary>
/// Last state of UHEXPGain: leaving it finishes the whole machine, unless a finish is already under
/// way, which stops the re-entry.
/// </summary>
public class UHSEXPGainRemovingEffect : UserHelperState
{
    public UHSEXPGainRemovingEffect(UserHelperStateMachine stateMachine) : base(stateMachine)
    {
    }

    public override void init()
    {
    }

    public override void finish()
    {
        if (!_stateMachine.isFinish())
        {
            (_stateMachine as UHEXPGain).finish();
        }

    }
}
