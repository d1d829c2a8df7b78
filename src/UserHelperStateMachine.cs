/// <summary>
/// Runs a graph of UserHelperState objects: set the first state, then call init, which clears the
/// finished flag and enters that state. Each update runs the current state's update, then checks
/// its transitions in list order, and the first one that returns true calls nextState, with its
/// position kept in _index. nextState finishes the old state and stops if that finish ended the
/// machine. Otherwise it enters the transition's target, or finishes the machine when the target is
/// null. finish sets the flag, exits the current state and clears it, after which update does
/// nothing.
/// </summary>
public class UserHelperStateMachine
{
    protected UserHelperState _currentState;
    protected bool _finished;
    private int _index;

    public UserHelperStateMachine()
    {
    }

    public virtual void init()
    {
        _finished = false;
        if (_currentState != null)
        {
            _currentState.init();
        }
    }

    public virtual void update(float time)
    {
        if (isFinish() || _currentState == null) { return; }
        {
            _currentState.update(time);

            _index = 0;
            while (_index < _currentState.getTransitions().Count)
            {
                if (_currentState.getTransitions()[_index].checkChangeState())
                {
                    nextState();
                    return;                    
                }

                _index++;
            }
        }
    }

    public virtual void nextState()
    {
        _currentState.finish();
        
        if (isFinish()) { return; }

        _currentState = _currentState.getTransitions()[_index].getNextState();

        if (_currentState != null) 
        { 
            _currentState.init(); 
        } 
        else 
        {
            finish(); 
        }
    }

    public virtual void finish()
    {
        _finished = true;

        if (_currentState != null)
        {
            _currentState.finish();
        }

        _currentState = null;
    }
    
    public void setFirstState(UserHelperState currentState) { _currentState = currentState; }
    public void setFinish(bool finished) { _finished = finished; }

    public bool isFinish() { return _finished; }
}
