/*
 * Displays the time left on the main player's shield, or a no-shield text when none remains. When
 * the main player loads, it draws the current shield end time and subscribes to its changes. For
 * each change it swaps in a fresh planner from the global time planner, which feeds ticks to
 * onTimeChanged.
 */
using GarnoVik.Loading;
using TMPro;
using UnityEngine;

public class GUIShieldCounter : MonoBehaviour
{
	private TextMeshProUGUI _text;

	private TimePlanner timePlanner;

	// Use this for initialization
	private void Awake()
	{
		this._text = this.GetComponentInChildren<TextMeshProUGUI>();

		Singleton<DataPersistent>.Instance.OnPlayerWasLoaded += this.handlePlayerLoaded;
	}

	private void handlePlayerLoaded(Player p, bool isMainPlayer)
	{
		if (isMainPlayer)
		{
			this.handleOnShieldTimeChanged(p.getPlayerInfo().getShieldCT());
			// Removing and then adding leaves one subscription across repeated player loads.
			p.getPlayerInfo().OnShieldTimeChanged -= this.handleOnShieldTimeChanged;
			p.getPlayerInfo().OnShieldTimeChanged += this.handleOnShieldTimeChanged;
		}
	}

	private void handleOnShieldTimeChanged(double cTime)
	{
		double remaining = SingletonMono<GlobalTimePlanner>.Instance.remainingTimeSec(cTime);
		// Any running planner is dropped first, so only one counts down at a time.
		if (this.timePlanner != null)
		{
			SingletonMono<GlobalTimePlanner>.Instance.unRegisterPlanner(this.timePlanner.id);
			this.timePlanner = null;
		}

		if (remaining > 0)
		{
			this.timePlanner = SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanner(this.GetHashCode(), remaining, cTime);
			this.timePlanner.onTimeChanged = new TimePlanner.TimeChanged(this.onTimeChanged);
		}
		// Updates the label immediately, including the no-shield case when remaining is zero or
		// less.
		this.onTimeChanged(remaining);
	}

	private void onTimeChanged(double remaining)
	{
		if (remaining > 0)
		{
			this._text.text = TimeUtils.getTimeString(remaining,false, 2);
		}
		else
		{
			// Once the countdown reaches zero, the planner is unregistered.
			this._text.text = TextModel.findByNameAndReplaceLbs(TID.TID_NO_SHIELD_TEXT);
			if (this.timePlanner != null)
			{
				SingletonMono<GlobalTimePlanner>.Instance.unRegisterPlanner(this.timePlanner.id);
				this.timePlanner = null;
			}
		}
	}

	/// <summary>
	/// Removes the listeners on destroy
	/// </summary>
	private void OnDestroy()
	{
		if (StartGameFlow.reLoading || GameApplication.quitting)
			return;

		if (Singleton<DataPersistent>.Instance.getMainPlayer() != null)
			Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().OnShieldTimeChanged -= this.handleOnShieldTimeChanged;
		Singleton<DataPersistent>.Instance.OnPlayerWasLoaded -= this.handlePlayerLoaded;
	}
}
