/*
 * Keeps two singly linked lists of TaskInfo, each sorted by time.next: time tasks keyed in
 * simulated milliseconds and frame tasks keyed in frame counts. It also keeps one render slot that
 * ExecuteFrame does not run. ExecuteFrame starts a clock frame and runs every time task due by the
 * frame's end, moving the clock to each one's time first. It then runs the frame tasks due by the
 * frame count. Periodic tasks are put back in order after each run. Terminate only marks a task,
 * and SweepGarbage unlinks marked tasks at the end of each frame.
 */
using System;
using System.Linq;
using UnityEngine;
namespace PelriTor.Framework.Scheduler {
	/// <summary>
	/// A list node. Status 2 marks a terminated task, and the time fields count milliseconds or
	/// frames depending on which list holds the node.
	/// </summary>
	public class TaskInfo
	{
    public ITask pTask;
    public TaskInfo pNext;

    public int status;
    public int id;
    public object pUser;

    /// <summary>
    /// duration holds an absolute last time (start + duration - 1), or 0 for no end.
    /// </summary>
    public struct Time
    {
        public long start;
        public long period;
        public long duration;

        public long last;
        public long next;
    };
    public Time time;
	}
	public class Scheduler {
		public const int FPS = 60;
		public const int m_fixedFrameDuration = 1000/FPS; //trying to run game logic at 60fps, so have frames of 16ms
	public const int RENDER_TASK_ID = 1;
    public Scheduler(UnityEngine.Logger logger)
    {
			m_pTaskList = null;
			m_pFrameList = null;
			renderTask = new TaskInfo();
			renderTask.pTask = null;
			// Ids start at 2 because 1 is reserved for the render task.
			m_nextId = 2;
			m_clock = new Clock(logger);
			this.logger = logger;
    }

	// ---------------------------------------------------------------------
	// Run control

	public bool IsRunning()
	{
		return m_clock.IsRunning();
	}

	public void Run()
	{
		m_clock.Run();
	}

	public void Stop()
	{
		m_clock.Stop();
	}


	public Clock GetClock() { return m_clock; }

	// ---------------------------------------------------------------------
	// Task management

  public void InsertFrameTask(TaskInfo pTaskInfo)
  {
    if (m_pFrameList == null)
    {
      pTaskInfo.pNext = null;
      m_pFrameList = pTaskInfo;
    }
    else
    {
      // Comparisons are strict, so a task whose next equals existing ones goes after them. For
      // example, inserting 10 into 5,10,10 gives 5,10,10,10(new), which keeps ties in first-in
      // order.
      if (m_pFrameList.time.next > pTaskInfo.time.next)
      {
        pTaskInfo.pNext = m_pFrameList;
        m_pFrameList = pTaskInfo;
      }
      else
      {
        for (TaskInfo p = m_pFrameList; p != null; p = p.pNext)
        {
          if (p.pNext == null)
          {
            pTaskInfo.pNext = null;
            p.pNext = pTaskInfo;
            break;
          }
          else if (p.pNext.time.next > pTaskInfo.time.next)
          {
            pTaskInfo.pNext = p.pNext;
            p.pNext = pTaskInfo;
            break;
          }
        }
      }
    }
  }

  public void InsertTimeTask(TaskInfo pTaskInfo)
  {
    if (m_pTaskList == null)
    {
      pTaskInfo.pNext = null;
      m_pTaskList = pTaskInfo;
    }
    else
    {
      // Same ordered insertion as the frame list, keyed in simulated milliseconds.
      if (m_pTaskList.time.next > pTaskInfo.time.next)
      {
        pTaskInfo.pNext = m_pTaskList;
        m_pTaskList = pTaskInfo;
      }
      else
      {
        for (TaskInfo p = m_pTaskList; p != null; p = p.pNext)
        {
          if (p.pNext == null)
          {
            pTaskInfo.pNext = null;
            p.pNext = pTaskInfo;
            break;
          }
          else if (p.pNext.time.next > pTaskInfo.time.next)
          {
            pTaskInfo.pNext = p.pNext;
            p.pNext = pTaskInfo;
            break;
          }
        }
      }
    }
  }


  public void GetNextFrameTask(ref TaskInfo ppTaskInfo)
  {
    TaskInfo pNext = m_pFrameList;
    // Only the head is checked, because the list is sorted. A task is due once its next frame
    // number is at most the current frame count.
    if (pNext != null && pNext.time.next <= m_clock.GetFrame())
    {
      m_pFrameList = pNext.pNext;
      pNext.pNext = null;
      ppTaskInfo = pNext;
    }
    else
    {
      ppTaskInfo = null;
    }
  }

  public void GetNextTimeTask(ref TaskInfo ppTaskInfo)
  {
    TaskInfo pNext = m_pTaskList;
    // Due means at or before the current frame's end, so tasks falling anywhere inside the frame
    // run in this frame.
    if (pNext != null && pNext.time.next <= m_clock.GetFrameEnd())
    {
      m_pTaskList = pNext.pNext;
      pNext.pNext = null;
      ppTaskInfo = pNext;
    }
    else
    {
      ppTaskInfo = null;
    }
  }

  public int Schedule(TaskType type, long start, int period, int duration, ITask pTask, object pUser, ref int pID)
  {
    // A start of -1 means now: the frame count for frame tasks, or the clock's simulated
    // milliseconds otherwise, the time that due checks read.
    if (start == -1)
    {
      if (type == TaskType.TASK_FRAME)
      {
        start = m_clock.GetFrame();
      }
      else
      {
        start = m_clock.GetTime();
      }
    }
	// The render slot is simply overwritten. It gets no id from the counter, no timing, and pID is
	// left unchanged.
	if (type == TaskType.TASK_RENDER) {
		renderTask.pTask = pTask;
		renderTask.pUser = pUser;
		renderTask.id = RENDER_TASK_ID;
		return RENDER_TASK_ID;
	}
    TaskInfo pTaskInfo = new TaskInfo();
    if (pTaskInfo != null)
    {
      // Period 0 with a nonzero duration runs once. A nonzero period with duration 0 repeats with
      // no end.
      if (period == 0 && duration == 0)
      {
        throw new ArgumentException("Period= 0 and duration = 0 not allowed(endless loop)");
      }
      pTaskInfo.pTask = pTask;
      pTaskInfo.pNext = m_pTaskList;
      pTaskInfo.status = 0;
      pTaskInfo.id = m_nextId++;
      pID = pTaskInfo.id;

      pTaskInfo.pUser = pUser;
      pTaskInfo.time.start = start;
      pTaskInfo.time.period = period;
      if (duration == 0)
      {
        pTaskInfo.time.duration = 0;
      }
      else
      {
        // For example, start 100, duration 50 and period 20 store 149, so the task runs at 100,
        // 120 and 140, then expires because 160 exceeds 149.
        pTaskInfo.time.duration = start + duration - 1;
      }
      pTaskInfo.time.next = start;
      logger.Log("Scheduling " + (type == TaskType.TASK_TIME ? "time " : "frame") + " task " + pTaskInfo.id
              + " from " + pTaskInfo.time.start + " to " + pTaskInfo.time.duration + ", every "
              + pTaskInfo.time.period + (type == TaskType.TASK_TIME ? " ms" : " frames") + "\n");
      if (type == TaskType.TASK_TIME)
      {
        InsertTimeTask(pTaskInfo);
      }
      else if (type == TaskType.TASK_FRAME)
      {
        InsertFrameTask(pTaskInfo);
      }
      return 1;
    }

    return 0;
  }

  public void Terminate(int id)
  {
    bool found = false;

    // An unknown id is ignored. A matched task is only marked, so it stays linked until
    // SweepGarbage.
    if (id == RENDER_TASK_ID) {
			renderTask.pTask = null;
			found = true;
    }

    for (TaskInfo p = m_pTaskList; p != null && !found; p = p.pNext)
    {
      if (p.id == id)
      {
        p.status = 2;
        found = true;
        break;
      }
    }

    for (TaskInfo p = m_pFrameList; p != null && !found; p = p.pNext)
    {
      if (p.id == id)
      {
        p.status = 2;
        found = true;
        break;
      }
    }
  }

  public void SweepGarbage()
  {
    logger.Log("SWEEP BEGIN\n");
    TaskInfo pTask = m_pTaskList;
    TaskInfo pPrev = null;
    while (pTask != null)
    {
      // pPrev always points at the last kept node, so unlinking works at any position.
      if (pTask.status == 2)
      {
        TaskInfo pFree = pTask;
        pTask = pTask.pNext;
        if (pFree == m_pTaskList)
        {
          m_pTaskList = pTask;
        }
        else
        {
          pPrev.pNext = pTask;
        }
        logger.Log("Sched: Deleted " + pFree.id + "\n");
      }
      else
      {
        pPrev = pTask;
        pTask = pTask.pNext;
      }
    }

    pTask = m_pFrameList;
    pPrev = null;
    while (pTask != null)
    {
      if (pTask.status == 2)
      {
        TaskInfo pFree = pTask;
        pTask = pTask.pNext;
        if (pFree == m_pFrameList)
        {
          m_pFrameList = pTask;
        }
        else
        {
          pPrev.pNext = pTask;
        }
        logger.Log("Sched: Deleted " + pFree.id + "\n");
      }
      else
      {
        pPrev = pTask;
        pTask = pTask.pNext;
      }
    }
    logger.Log("SWEEP END\n");
  }

  public int ExecuteFrame()
  {
    logger.Log("EXEC BEGIN\n");
    // Sets this frame's bounds before tasks are taken, since GetNextTimeTask compares against the
    // new frame end.
    m_clock.BeginFrame();


    long start = m_clock.GetSystemTime();
    TaskInfo pNext = null;
    GetNextTimeTask(ref pNext);
    while (pNext != null)
    {
      // Executing tasks see their own scheduled time as the clock time, not the frame start.
      m_clock.AdvanceTo(pNext.time.next);
      if (pNext.status != 2)
      {
        pNext.pTask.Execute(pNext.id, m_clock.GetTime(), pNext.pUser);
        pNext.time.last = pNext.time.next;
        pNext.time.next += pNext.time.period;
        // The task is rescheduled only if periodic and its next time is within its end. If the new
        // next is still inside this frame, the task runs again in the same loop. For example, with
        // frame end 16 and period 10, it runs at 0 and 10.
        if (pNext.time.period != 0 && (pNext.time.duration == 0 || pNext.time.duration >= pNext.time.next))
        {
          InsertTimeTask(pNext);
        }
        else
        {
          logger.Log("Sched: Expired " + pNext.id + "\n");
        }
      }

      GetNextTimeTask(ref pNext);
    }

    // Frame tasks all see the frame's end as the current time.
    m_clock.AdvanceToEnd();
    pNext = m_pFrameList;
    GetNextFrameTask(ref pNext);
    while (pNext != null)
    {
      if (pNext.status != 2)
      {
        pNext.pTask.Execute(pNext.id, m_clock.GetTime(), pNext.pUser);
        pNext.time.last = pNext.time.next;
        pNext.time.next += pNext.time.period;
        if (pNext.time.period != 0 && (pNext.time.duration == 0 || pNext.time.duration >= pNext.time.next))
        {
          InsertFrameTask(pNext);
        }
        else
        {
          logger.Log("Sched: Expired " + pNext.id + "\n");
        }
      }
      GetNextFrameTask(ref pNext);
    }


    long busyTime = m_clock.GetSystemTime() - start;
    long frameLen = m_clock.GetFrameEnd() - m_clock.GetFrameStart();
    // idleTime goes negative when the work took longer than the frame.
    long idleTime = frameLen - busyTime;
    logger.Log("Busy " + busyTime + " ms, idle " + idleTime + " ms, frameLength " + frameLen + " ms\n");
    logger.Log("EXEC END\n");
    // Sweeping after both loops removes tasks that were terminated during execution.
    SweepGarbage();
    return 0;
  }
  
  Logger logger;
  /// <summary>
  /// Holds the single render task, replaced by a render Schedule and cleared by Terminate with id
  /// 1.
  /// </summary>
  TaskInfo renderTask;
  TaskInfo m_pTaskList;
  TaskInfo m_pFrameList;
  int m_nextId;
  Clock m_clock;
	}
}
