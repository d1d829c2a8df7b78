using System.Collections.Generic;
using UnityEngine;

namespace GarnoVik.Replay
{
	/// <summary>
	/// The main player's battle logs, the recorder of the attack being fought and the replay being
	/// played. The last replay played is kept, so playing it again needs no download.
	/// </summary>
	public class ReplaySys
	{
		private IList<ReplayLog> replays = new List<ReplayLog>();
		private MediaRecorder mediaRecorder;
		private MediaReplay mediaReplay;
		private ReplayLog replayCached;

		public void addReplayLog(ReplayLog replayLog)
		{
			replays.Add(replayLog);
		}

		public IList<ReplayLog> getReplays()
		{
			return replays;
		}

		public IList<IShortReplayLog> getDefenderReplaysLog()
		{
			string mainPlayerID = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID();
			IList<IShortReplayLog> logs = new List<IShortReplayLog>();
			for (int i = 0; i < replays.Count; i++)
			{
				if (replays[i].getDefenderID() == mainPlayerID) logs.Add(replays[i]);
			}
			return logs;
		}

		public IList<IShortReplayLog> getAttackReplaysLog()
		{
			string mainPlayerID = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID();
			IList<IShortReplayLog> logs = new List<IShortReplayLog>();
			for (int i = 0; i < replays.Count; i++)
			{
				if (replays[i].getAttackerID() == mainPlayerID) logs.Add(replays[i]);
			}
			return logs;
		}

		/// <summary>
		/// Crowns lost in the defences not yet acknowledged (state Alert).
		/// </summary>
		public int getCrownsLostInDefenderBattles()
		{
			int lost = 0;
			IList<IShortReplayLog> logs = getDefenderReplaysLog();
			for (int i = 0; i < logs.Count; i++)
			{
				if (logs[i].getState() != ReplayLog.State.Alert) continue;
				int defDiff, atkDiff;
				logs[i].getCrownsBattleDiff(out defDiff, out atkDiff);
				if (defDiff < 0) lost -= defDiff;
			}
			return lost;
		}

		public void setAllReplaysState(ReplayLog.State from, ReplayLog.State to)
		{
			for (int i = 0; i < replays.Count; i++)
			{
				if (replays[i].getState() == from) replays[i].setState(to);
			}
		}

		/// <summary>
		/// Recording is on only in an attack; a new recorder drops the listeners of the old one.
		/// </summary>
		public void setMediaRecorder(bool on)
		{
			if (mediaRecorder != null)
			{
				mediaRecorder.clear();
			}
			mediaRecorder = on ? new MediaRecorder() : null;
		}

		public MediaRecorder getMediaRecorder()
		{
			return mediaRecorder;
		}

		/// <summary>
		/// Called when a replay's game state arrives; the player is made when the replay scene asks
		/// for it, once the battle mode exists.
		/// </summary>
		public void aboutToPlayReplay(ReplayLog replayLog)
		{
			replayCached = replayLog;
			mediaReplay = null;
		}

		public MediaReplay getMediaReplay()
		{
			if (mediaReplay == null)
			{
				mediaReplay = new MediaReplay(replayCached);
			}
			return mediaReplay;
		}

		public ReplayLog getReplayCached()
		{
			return replayCached;
		}

		public void downloadAndPlayReplay(string replayID, double expireTime = 0)
		{
			if (expireTime > 0 && SingletonMono<GlobalTimePlanner>.Instance.isComplete(expireTime))
			{
				Debug.Log("Replay " + replayID + " has expired");
				return;
			}
			SingletonMono<SceneManager>.Instance.loadScene(new BattleMapScene(replayID, EScene.Replay));
		}
	}
}
