/*
 * Tracks a countdown toward an absolute completion time. The constructor and update ask the shared
 * GlobalTimePlanner how many seconds remain until completeTimeSec. When that drops to zero or
 * below, update fires onFinish once and latches _finished, after which later updates do nothing.
 * totalSec only turns the remaining time into a completed fraction for a progress bar.
 */
using CodeStage.AntiCheat.ObscuredTypes;

public class BarHelper
{
    /// <summary>
    /// ObscuredDouble keeps these values masked in memory and converts implicitly to and from
    /// double.
    /// </summary>
    protected ObscuredDouble remainingSec;
    protected ObscuredDouble totalSec;

    protected bool _finished;
    protected bool _creating;
    private System.Action onFinish;
    private ObscuredDouble completeTimeSec;
    private GlobalTimePlanner globalTimeP;
    public BarHelper(System.Action onFinish, double completeTimeSec, int totalS)
    {
        this.globalTimeP = SingletonMono<GlobalTimePlanner>.Instance;
        this.onFinish = onFinish;
        this.completeTimeSec = completeTimeSec;
        this.totalSec = (double)totalS;
        this.remainingSec = globalTimeP.remainingTimeSec(completeTimeSec);
    }

    /// <summary>
    /// Completed fraction is one minus remaining over total, e.g. total 100 and remaining 25 give 1
    /// - 0.25 = 0.75.
    /// </summary>
    public float getPertentageCompletedInversed()
    {
        return (float)(1 - (remainingSec / totalSec));
    }

    public void update(float dt)
    {
        if (_finished)
        {
            return;
        }

        this.remainingSec = globalTimeP.remainingTimeSec(this.completeTimeSec);
        if (remainingSec <= 0)
        {
            this.updateFinish();
            this._finished = true;
        }
    }

    protected virtual void updateFinish()
    {
        if (this.onFinish != null)
        {
            this.onFinish();
        }
    }

    public virtual void finishNow()
    {
        this.remainingSec = 0;
    }

    public bool isFinished()
    {
        return _finished;
    }

    public float getRemainingTime()
    {
        return ((float)remainingSec);
    }

    public double getCompletedTimeSec()
    {
        return (double)this.completeTimeSec;
    }

    public bool getCreating()
    {
        return _creating;
    }

    public void setCreating(bool creating)
    {
        this._creating = creating;
    }

    /// <summary>
    /// Recomputes remainingSec from the new time before storing it, so getRemainingTime is current
    /// before the next update.
    /// </summary>
    public void setCompleteTimeSec(double completeTimeSec)
    {
        this.remainingSec = globalTimeP.remainingTimeSec(completeTimeSec);
        this.completeTimeSec = completeTimeSec;
    }
    public void setTotalSec(double totalS)
    {
        this.totalSec = totalS;
    }
}
