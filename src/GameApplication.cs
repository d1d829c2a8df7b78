using System;
using GarnoVik.Loading;
using UnityEngine;

/// <summary>
/// Relays the application's pause, resume and quit to the game. A reload asked for with setReload
/// runs on the next frame the application is running, so one asked for while paused happens on
/// resume.
/// </summary>
public class GameApplication : SingletonMono<GameApplication>
{
	public class GameAppEventArgs : EventArgs
	{
		public bool pause;
		public double pausedSec;

		public GameAppEventArgs(bool pause, double pausedSec)
		{
			this.pause = pause;
			this.pausedSec = pausedSec;
		}
	}

	public static bool quitting;

	public event EventHandler<GameAppEventArgs> OnAppPauseEvent;
	public event EventHandler<EventArgs> OnAppQuitEvent;

	private bool _reload;
	private bool _purchasing;
	private float _pausedAt;

	public override void Awake()
	{
		base.Awake();
		quitting = false;
	}

	private void Update()
	{
		if (_reload)
		{
			_reload = false;
			SingletonMono<StartGameFlow>.Instance.reload();
		}
	}

	private void OnApplicationPause(bool pause)
	{
		double pausedSec = 0;
		if (pause)
		{
			// Real time, because the game's own clocks stand still while paused.
			_pausedAt = Time.realtimeSinceStartup;
		}
		else
		{
			pausedSec = Time.realtimeSinceStartup - _pausedAt;
			// Start-up tasks dropped by the pause cannot be resumed, so the game starts over.
			if (SingletonMono<StartGameFlow>.Instance.needsToReloadOnUnpause())
			{
				_reload = true;
			}
		}
		if (OnAppPauseEvent != null)
		{
			OnAppPauseEvent(this, new GameAppEventArgs(pause, pausedSec));
		}
	}

	private void OnApplicationQuit()
	{
		quitting = true;
		if (OnAppQuitEvent != null)
		{
			OnAppQuitEvent(this, EventArgs.Empty);
		}
	}

	public void setReload(bool reload)
	{
		_reload = reload;
	}

	public bool willReloadOnUnpause()
	{
		return _reload;
	}

	public void setPurchasing(bool purchasing)
	{
		_purchasing = purchasing;
	}

	public bool isPurchasing()
	{
		return _purchasing;
	}

	private void OnDestroy()
	{
		OnAppPauseEvent = null;
		OnAppQuitEvent = null;
	}
}
