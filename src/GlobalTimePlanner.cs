using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


[Serializable]
public class TimePlanner
{
    public interface ITimePlannerComplete
    {
        void onTimeComplete();
    }

    public delegate void TimeChanged(double reamining);
    public ITimePlannerComplete timePlannerComplete;    // callback

    // 2 optional callbacks the 2nd is useful for destroying the planner (ex. complete barrack boost)
    public TimeChanged onTimeChanged;   
    public TimeChanged onTimeCompleted;

    public int id;
    public double totalTimeSec;
    public double remainingTotalTimeSec;
    /// <summary>
    /// Counts down from 1 each frame; when it reaches 0 one whole second has passed and remaining
    /// time is reduced.
    /// </summary>
    public float  oneSecElapsedSec;         // keeps going down until 0 which is exactly 1 sec

    public double completeTimeSec;
    public bool removeNextFrame;

    public TimePlanner(int id, double completeTimeSec, double totalTimeSec, ITimePlannerComplete timePlannerComplete, float oneSecElapsedSec = 1)
    {
        // Remaining time is taken from the global clock at construction, so the planner must be
        // built after the clock is started.
        remainingTotalTimeSec = (float)SingletonMono<GlobalTimePlanner>.Instance.remainingTimeSec(completeTimeSec); // we store the complete time related to current time
        this.totalTimeSec = totalTimeSec;
        this.timePlannerComplete = timePlannerComplete;
        this.oneSecElapsedSec = oneSecElapsedSec;
        this.id = id;
        this.completeTimeSec = completeTimeSec;
    }

    public void setId(int newId)
    {
        id = newId;
    }
}


public class GlobalTimePlanner : SingletonMono<GlobalTimePlanner>
{
    public delegate void TimeSetup(double serverTime);

    public event TimeSetup OnTimeSetup;

    IList<TimePlanner> timePlanners;

    double serverTimeSec; // server time in seconds
    double serverTimeOnStart;
    
    float prevTime;

    [NonSerialized]
    public float battleDtAccumulated; // is the accumlated time in BattleMap
    public float battleDt;
    [NonSerialized]
    public double battleTimeSec;

    private float elapsedSinceStartup;

    public double _debugTime;

    public override void Awake()
    {
        base.Awake();
        SingletonMono<GameApplication>.Instance.OnAppPauseEvent += handleOnAppPauseEvent;
        init();
    }

    public void init()
    {
        _debugTime = Time.realtimeSinceStartup;
        // Seeds the clock with local UTC Unix seconds until the server time arrives through
        // startWithServerTimeSec.
        startWithServerTimeSec((DateTime.UtcNow.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds);
        timePlanners = new List<TimePlanner>();
    }

    public void startWithServerTimeSec(double serverTimeSec)
    {
        float currTime = Time.time;
        // Stores the offset to Time.time, so later server time is offset plus game time, e.g.
        // server 1000 at Time.time 40 stores 960.
        serverTimeOnStart = serverTimeSec-currTime;
        this.serverTimeSec = serverTimeOnStart+currTime;
        if(OnTimeSetup!= null)
        {
            OnTimeSetup(serverTimeSec);
        }
    }

    public TimePlanner createAndRegisterTimePlanner(int id,double totalTimeSec, double completeTimeSec,TimePlanner.ITimePlannerComplete timePlannerComplete = null, float oneSecElapsedSec = 1)
    {
        TimePlanner timePlanner = new TimePlanner(id, completeTimeSec, totalTimeSec, timePlannerComplete, oneSecElapsedSec);
        timePlanners.Add(timePlanner);
        return timePlanner;
    }

    public TimePlanner createAndRegisterTimePlanerNow(int id,double totalTimeSec, TimePlanner.ITimePlannerComplete timePlannerComplete, float oneSecElapsedSec = 1)
    {
        // Completion is now plus the duration, so remaining time starts equal to totalTimeSec.
        return createAndRegisterTimePlanner(id, totalTimeSec, nowSec()+totalTimeSec,timePlannerComplete, oneSecElapsedSec);
    }

    public TimePlanner createAndRegisterTimePlanerNow(int id, double totalTimeSec, Battle onComplete, float oneSecElapsedSec = 1)
    {
        return createAndRegisterTimePlanerNow(id, totalTimeSec, new InvokeTimeFinish(onComplete), oneSecElapsedSec);
    }

    public TimePlanner findTimePlanner(int id)
    {
        TimePlanner tp = null;
        for (int i = 0; i < timePlanners.Count; i++)
        {
            if (timePlanners[i].id == id)
            {
                tp = timePlanners[i];
                break;
            }
        }
        return tp;
    }

    public bool unRegisterPlanner(TimePlanner planner)
    {
        // Removal is deferred to Update so the list is never changed while Update is walking it.
        planner.removeNextFrame = true;
        return true;
    }
    
    public bool unRegisterPlanner(int id)
    {
        if(timePlanners == null)
        {
            // Reports success when nothing was ever registered.
            return true;
        }
        for (int i = 0; i < timePlanners.Count; i++)
        {
            if (timePlanners[i].id == id)
            {
                timePlanners[i].removeNextFrame = true;
                return true;
            }
        }
        return false;
    }

    public void Update()
    {
        float t = Time.time;
        // prevTime starts at 0, so the first frame's delta is the whole time since startup.
        float elapsedDelta= t - prevTime;
        prevTime = t;

        serverTimeSec = serverTimeOnStart + t;


        // battleDt and battleDtAccu are used when refillingTheManaMeter
        // battleDt,battleDtAccumulated and battleTimeSec are related only, they have in common the time that has ellapsed since the battle has been set
        
        battleDt= elapsedDelta;

        battleDtAccumulated += battleDt;// this means the total time that has ellapsed since the start of the latest battle

        battleTimeSec = battleDtAccumulated;// the time passed in the booty battle

        int count = timePlanners.Count;

        // Walks backwards so RemoveAt does not shift entries that are still to be visited.
        while(count-->0)
        {
            TimePlanner tp = timePlanners[count];
            if (!tp.removeNextFrame)
            {
                tp.oneSecElapsedSec -= elapsedDelta;


                if (tp.oneSecElapsedSec <= 0f)
                {
                    // Adds the overshoot, e.g. oneSec at -0.2 takes 1.2 off remaining; the
                    // leftover is not carried over because the counter resets to exactly 1.
                    float extra = 1f - tp.oneSecElapsedSec;
                    tp.remainingTotalTimeSec -= extra;
                    tp.oneSecElapsedSec = 1f;
                    if (tp.onTimeChanged != null)
                    {
                        tp.onTimeChanged(tp.remainingTotalTimeSec);
                    }

                    // Completion callbacks fire once, then the planner is removed in this same
                    // pass.
                    if (tp.remainingTotalTimeSec <= 0) // this is for not letting an entityUpgrader stay if the building was destroyed
                    {
                        if (tp.timePlannerComplete != null)
                        {
                            tp.timePlannerComplete.onTimeComplete();
                        }
                        if (tp.onTimeCompleted != null)
                        {
                            tp.onTimeCompleted(tp.remainingTotalTimeSec);
                        }

                        tp.removeNextFrame = true;
                    }
                }
            }
            if (tp.removeNextFrame)
            {
                timePlanners.RemoveAt(count);
            }
        }
    }

    public bool isComplete(double completeTimeSec)
    {
        return nowSec() > completeTimeSec;
    }
    public int  remainingTimeSec(int completeTimeSec)
    {
        // Integer version truncates now to whole seconds before subtracting.
        return completeTimeSec - nowSecAsInt(); // the calls to isUpgrading in EntityRow require for some reason... if you change this method by remainingTime then see why
    }
    public double  remainingTimeSec(double completeTimeSec)
    {
        return completeTimeSec - nowSec(); 
    }

    public double nowSec()
    {
        return serverTimeSec;
    }
    public int nowSecAsInt()
    {
        return (int)serverTimeSec;
    }
    public double battleNowSec()
    {
        return battleTimeSec;
    }
    public void setBattleTimeScale(float newTimeScale)
    {
    }
    public void resetBattleTime()
    {
        battleTimeSec = 0;
        battleDtAccumulated = 0;
    }
    public void battleDtChanged(float prevDt, float afterDt)
    {
        // if prevDt was bigger than afterDt then we are taking out some time from our accumulator and current value of time.
        // otherwise if afterDt is bigger we are adding some time.
        battleDtAccumulated -= prevDt;
        // Swaps the last frame's delta for the new one, e.g. accumulated 10 with prev 0.1 and
        // after 0.05 gives 9.95.
        battleDtAccumulated += afterDt;

        battleDt = afterDt;                 // actual battleDt
        battleTimeSec = battleDtAccumulated;    // Battle time accumulated, not time since the start of the game
    }


    public void onGameClose()
    {
        init();
    }

    void handleOnAppPauseEvent(object sender,GameApplication.GameAppEventArgs e)
    {
        if (!e.pause)
        {
            // After a resume, moves the clock forward by the paused seconds and runs one Update so
            // timers catch up at once.
            SingletonMono<GlobalTimePlanner>.Instance.startWithServerTimeSec(nowSec()+e.pausedSec);
            for (int i = 0; i < timePlanners.Count; i++)
            {
                timePlanners[i].oneSecElapsedSec -= (float)e.pausedSec;
            }
            // Each planner's tick counter is lowered by the paused seconds first, so that Update
            // takes them off the remaining time in one tick.
            SingletonMono<GlobalTimePlanner>.Instance.Update();
        }
    }

    private void OnDestroy()
    {
        OnTimeSetup = null;
    }
}
