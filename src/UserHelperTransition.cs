/*
 * Base class for a guarded edge: checkChangeState decides when the machine leaves its current
 * state, and _nextState is the state it enters.
 */
using UnityEngine;
public abstract class UserHelperTransition
{
    protected UserHelperStateMachine _stateMachine;
    /// <summary>
    /// Null means the machine finishes when this transition fires.
    /// </summary>
    protected UserHelperState _nextState;

    public abstract bool checkChangeState();

    public UserHelperTransition(UserHelperStateMachine stateMachine)
    {
        _nextState = null;
        _stateMachine = stateMachine;
    }

    public UserHelperTransition(UserHelperState nextState, UserHelperStateMachine stateMachine)
    {
        _nextState = nextState;
        _stateMachine = stateMachine;
    }

    public void setNextState(UserHelperState nextState) { _nextState = nextState; }

    public UserHelperState getNextState() { return _nextState; }
}
