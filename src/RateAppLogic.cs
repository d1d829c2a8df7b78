/// <summary>
/// Decides when to show the rate-app prompt. It waits for saved values from the server, then
/// listens for map and battle-map scene loads as long as the stored "later" count is below
/// MaxTimes. On each load it checks the count again and stops listening once the count reaches the
/// limit. The prompt opens only if the stored next time has passed, the previous scene was an
/// attack, and the current scene is the big map or the village.
/// </summary>
public class RateAppLogic
{
	/// <summary>
	/// 24 * 60 * 60 = 86400, one day in seconds.
	/// </summary>
	public const double Time = 24 * 60 * 60;
	public const int MaxTimes = 3;
	
	private bool _showAfterBattle = false;
	private bool _lastSceneWasBattle = false;
	
	public RateAppLogic()
	{
		SaveSys.OnGetValuesFromServer += checkLogicRateApp;
	}
	
	private void checkLogicRateApp()
	{
		// Runs once, on the first delivery of server values.
		SaveSys.OnGetValuesFromServer -= checkLogicRateApp;
		
		var later = Singleton<SaveSys>.Instance.getString("RATE_APP_CURRENT_LATER", string.Empty, SaveSys.Mode.Local);
		// int.Parse throws if the stored count is not numeric.
		if(string.IsNullOrEmpty(later) || int.Parse(later.Trim()) < MaxTimes)
		{
			SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += onBattleMapLoad;
			SingletonMono<SceneManager>.Instance.OnMapSceneWasLoaded += onBattleMapLoad;
		}
	}
	
	private void onBattleMapLoad()
	{
		var later = Singleton<SaveSys>.Instance.getString("RATE_APP_CURRENT_LATER", string.Empty, SaveSys.Mode.Local);
		// Once the "later" count reaches MaxTimes, the prompt stops listening.
		if(!string.IsNullOrEmpty(later) && int.Parse(later.Trim()) >= MaxTimes)
		{
			SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= onBattleMapLoad;
			SingletonMono<SceneManager>.Instance.OnMapSceneWasLoaded -= onBattleMapLoad;
			return;
		}
		
		var next = Singleton<SaveSys>.Instance.getString("RATE_APP_NEXT_TIME", string.Empty, SaveSys.Mode.Local);
		// With no next time stored the method returns before _lastSceneWasBattle is updated, so
		// that scene is not recorded.
		if(string.IsNullOrEmpty(next))
			return;
		
		var nextTime = double.Parse(next.Trim());
		// A remaining time of zero or less means the scheduled time has passed.
		_showAfterBattle = SingletonMono<GlobalTimePlanner>.Instance.remainingTimeSec(nextTime) <= 0;

		if(_showAfterBattle && _lastSceneWasBattle)
		{
			if(SingletonMono<SceneManager>.Instance.isBigMapScene()
			   || SingletonMono<SceneManager>.Instance.isVillage())
			{
				new RateApp(1f);
			}
		}
		
		// Recorded last, so the next scene load knows whether it follows an attack.
		_lastSceneWasBattle = SingletonMono<SceneManager>.Instance.isAttack();
	}
}
