using UnityEngine;

public class InvokeTimeFinish : TimePlanner.ITimePlannerComplete
{
    private Building _building;

    public event Battle _functionToCall;

    public InvokeTimeFinish(Battle functionToCall)
    {
        _functionToCall = functionToCall;
    }

    public void onTimeComplete()
    {
        // Skips delegates whose target prints as "null", which covers Unity objects that have
        // already been destroyed.
        if (_functionToCall != null && _functionToCall.Target.ToString().CompareTo("null") != 0) // adding this to not call this function when someone has not subscribed to the event
        {
            _functionToCall();
        }

    }
}
