/*
 * Replays a recorded battle. It starts with a 5-second pre-battle, and the battle length is set
 * from the replay log once the scene loads.
 */
using GarnoVik.Replay;
using GarnoVik;
using UnityEngine;

public class BattleReplayMode : BattleMode
{

	private ReplaySys replaySys;
	private MediaReplay mediaReplay;

	public BattleReplayMode(BattleManager atkM) : base(atkM, 5, -1)
	{
		SingletonMono<JSONManager>.Instance.OnBuildingsWereLoaded += prepareForBattle;
		SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += onBattleMapSceneWasLoaded;
	}

	void onBattleMapSceneWasLoaded() {
		replaySys = Singleton<DataPersistent>.Instance.getMainPlayer().getReplaySys();
		mediaReplay = replaySys.getMediaReplay();
		ReplayLog replayLog = mediaReplay.getReplayLog();
		double battleStartTime = replayLog.getBattleStartTime();
		double battleCompleteTime = replayLog.getBattleCompleteTime();
		// The recorded length is rounded up before the margin is added; e.g. start 100.2 and
		// complete 160.5 give 60.3, which becomes 61 and then 64.
		int battleTime = Mathf.CeilToInt((float)(battleCompleteTime - battleStartTime)) + 3; //3 sec of margin error/network latency
		battleCtrl.getBattleInfo().setTotalSec(battleTime);
		loadUnitInBattleCount();
	}

	#region implementation of IScene

	public override void onGameClose ()
	{
		base.onGameClose ();
		// These subscriptions mirror those made in the constructor.
		SingletonMono<JSONManager>.Instance.OnBuildingsWereLoaded -= prepareForBattle;
		SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= onBattleMapSceneWasLoaded;
	}
	#endregion
}
