/// <summary>
/// Shows the stones counter only where the base scene rules allow it and the main player's stone
/// capacity is above zero.
/// </summary>
public class GUISceneActivationStonesCounter : GUISceneActivation
{
    protected override void Awake()
    {
		base.Awake();
		
		if (!SingletonMono<SceneManager>.Instance.isAttack())
		{
			// Removing the handler first keeps it from being attached twice.
			Singleton<DataPersistent>.Instance.OnPlayerWasLoaded -= this.onPlayerLoaded;
			Singleton<DataPersistent>.Instance.OnPlayerWasLoaded += this.onPlayerLoaded;
		}
	}
	
	private void onPlayerLoaded(Player p, bool mainP)
	{
		// Stone changes are watched only while the main player's stone maximum is zero or less, so
		// the counter can appear once a maximum above zero arrives.
		if (mainP && Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getMaxValue(EResource.STONES) <= 0)
		{
			p.getResourceM().removeListener(EResource.STONES, this.onChangeInStones);
			p.getResourceM().addListener(EResource.STONES, this.onChangeInStones);	
		}
	}

	public override void sceneLoaded()
	{
		base.sceneLoaded();

		if (this.gameObject.activeSelf)
		{
			bool isActive =  Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getMaxValue(EResource.STONES) > 0;
			this.gameObject.SetActive(isActive);
		}
	}
	
	private void onChangeInStones(int currentValue, int maxValue)
	{
		// A maximum of 0 hides the counter, and any positive maximum shows it.
		bool isActive = maxValue > 0;		
		if (this.gameObject != null)
			this.gameObject.SetActive(isActive);
	}

	private new void OnDestroy()
	{
		if (Singleton<DataPersistent>.Instance != null)
			Singleton<DataPersistent>.Instance.OnPlayerWasLoaded -= this.onPlayerLoaded;

		if (Singleton<DataPersistent>.Instance != null && Singleton<DataPersistent>.Instance.getMainPlayer() != null)
			Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().removeListener(EResource.STONES, onChangeInStones);

		base.OnDestroy();
	}
}
