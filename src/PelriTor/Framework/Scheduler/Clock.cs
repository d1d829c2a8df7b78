/*
 * Measures wall-clock milliseconds from DateTime.UtcNow, adding the size of each step between
 * readings into a running system time. It also derives a simulated time that leaves out the spans
 * spent stopped. Run folds each stopped span into an offset, and BeginFrame subtracts that offset
 * to set the next frame's end. AdvanceTo and AdvanceToEnd then move simulated time inside those
 * bounds.
 */
using System;
using UnityEngine;
namespace PelriTor.Framework.Scheduler
{
	public class Clock {
    public Clock(Logger logger) {
		this.logger = logger;
        Reset();
    }
	public void Reset() {
        // Reset stops the clock and zeroes all counters but keeps the current wall reading, so the
        // next Update measures only from here.
        m_running = false;
		m_thisTime = timeGetTime();
		m_lastTime = m_thisTime;
		m_systemTime = 0;
		m_pauseTime = 0;
		m_frameCount = 0;
		m_frameStart = 0;
		m_frameEnd = 0;
		m_simTime = 0;
		m_simOffset = 0;
	}
	public bool IsRunning() {
		return m_running;
	}

	public void Run() {
		if (!m_running) {
			Update();
			// While stopped, systemTime kept growing past pauseTime, and that gap joins the offset
			// so simulated time resumes where it stopped. For example, after Reset, a Run at
			// systemTime 40 makes the offset 40, so the first frame ends near 0.
			m_simOffset = m_simOffset + m_systemTime - m_pauseTime;
			logger.Log("Clock: started, " + (m_systemTime - m_pauseTime) + " ms elapsed since last stop\n");
		}
		m_running = true;
	}

	public void Stop()
	{
		if (m_running) {
			Update();
			m_pauseTime = m_systemTime;
			logger.Log("Clock: stopped, paused at " + m_pauseTime + " ms\n");
		}
		m_running = false;
	}

	public void Update()
	{
		long delta = 0;
		m_lastTime = m_thisTime;
		m_thisTime = timeGetTime();
		// A backward wall-clock step is counted by its size, so systemTime never decreases.
		if (m_thisTime < m_lastTime) {
			delta = m_lastTime - m_thisTime;
		}
		else {
			delta = m_thisTime - m_lastTime;
		}
		m_systemTime += delta;
	}

	public void BeginFrame()
	{
		// The frame count rises even while stopped, but the frame bounds only move while running.
		// Each frame starts where the previous one ended.
		++m_frameCount;
		Update();
		if (m_running) {
			m_frameStart = m_frameEnd;
			m_frameEnd = m_systemTime - m_simOffset;
			m_simTime = m_frameStart;
		}
	}

	public long GetSystemTime()
	{
		Update();
		return m_systemTime;
	}
	public long GetTime() { return m_simTime; }
	public long GetFrame() { return m_frameCount; }
	public long GetFrameStart() { return m_frameStart; }
	public long GetFrameEnd() { return m_frameEnd; }

	public void AdvanceTo(long newTime)
	{
		// Within a frame, simulated time only moves forward, and earlier targets are ignored.
		if (m_running && newTime >= m_simTime)
		{
			m_simTime = newTime;
		}
	}

	public void AdvanceToEnd()
	{
		if (m_running)
		{
			m_simTime = m_frameEnd;
		}
	}

	private long timeGetTime()
	{
		return System.DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond;
	}
	
		[System.NonSerialized]
    private bool m_running;
		
		[System.NonSerialized]
    private long m_thisTime;
		[System.NonSerialized]
    private long m_lastTime;
    [System.NonSerialized]
		private long m_systemTime;
    [System.NonSerialized]
		private long m_pauseTime;
		[System.NonSerialized]
    private long m_frameCount;
		[System.NonSerialized]
    private long m_frameStart;
		[System.NonSerialized]
    private long m_frameEnd;
		[System.NonSerialized]
    private long m_simTime;
		[System.NonSerialized]
    private long m_simOffset;
		
		private Logger logger;

	
	}
}
