/*
 * Base class for tutorial states. A state owns an ordered list of transitions, which
 * UserHelperStateMachine checks in order after calling update; init runs on entry and finish on
 * exit.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class UserHelperState
{
    protected UserHelperStateMachine _stateMachine;

    /// <summary>
    /// Stays null until a transition is added or a list is set. The machine reads its Count on
    /// every update, so a running state needs a list.
    /// </summary>
    private List<UserHelperTransition> _transitions;
    private int _transitionAmount;

    public abstract void init();
    public abstract void finish();

    public UserHelperState(UserHelperStateMachine stateMachine)
    {
        _transitions = null;
        _stateMachine = stateMachine;
    }

    /// <summary>
    /// Leaves _stateMachine null and _transitionAmount at zero, even when the list is not empty.
    /// </summary>
    public UserHelperState(List<UserHelperTransition> transitions)
    {
        _transitions = transitions;
    }

    public virtual void update(float time)
    {
    }

    /// <summary>
    /// Replaces any earlier transitions with this single one, unlike addTransition.
    /// </summary>
    public void setTransition(UserHelperTransition transitions)
    {
        _transitions = new List<UserHelperTransition>();
        _transitions.Add(transitions);
        _transitionAmount = _transitions.Count;
    }

    public void addTransition(UserHelperTransition transitions)
    {
        if (_transitions == null) { _transitions = new List<UserHelperTransition>(); } 
        _transitions.Add(transitions);
        _transitionAmount = _transitions.Count;
    }

    public void setTransitions(List<UserHelperTransition> transitions)
    {
        _transitions = transitions;
        _transitionAmount = _transitions.Count;
    }

    public List<UserHelperTransition> getTransitions() { return _transitions; }
    public int getTransitionsAmount() { return _transitionAmount; }
}
